/*
 * Checks startup for each edition: the version label, a canvas reference height of 900, and the
 * first back button hidden. Also checks that the command runner answers with text starting "error"
 * when a member cannot take the value given.
 */
using TMPro;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Theory]
        [InlineData("Business", "Version 1.3")]
        [InlineData("Monopoly", "Version 1.0")]
        public void TheScreenFittingAndVersionPartsRunAtStart(string edition, string version)
        {
            StartWithProfile("Alice", edition);
            Assert.Equal(version, Find<TextMeshProUGUI>("mVersionLabel").text);
            Assert.Equal(900f, Find<CanvasScaler>("Canvas").referenceResolution.y);
            Assert.False(Find<PlatformManager>("PlatformManager").mBackButtons[0].activeSelf);
            NoErrors();
        }

        [Fact]
        public void ACommandWithAValueTheMemberCannotTakeIsReported()
        {
            Start();
            // Both commands must come back as an "error" reply: one gives mPlayerCount an
            // oversized number, the other sets mKOOrder to 1.
            Assert.StartsWith("error", Host.Program.Execute("set GameManager GameManager.mPlayerCount 99999999999"));
            Assert.StartsWith("error", Host.Program.Execute("set GameManager GameManager.mKOOrder 1"));
        }
    }
}
