/*
 * Tests the local profile: creating it on first start, filling in a blank name, and keeping edits
 * across restarts. Each Start() call is a fresh launch that reads whatever profile was saved
 * before. A finished profile shows its name and picture on the title screen and logs a PlayFab
 * guest login under that name. The picture sprite is "Guest" followed by the index passed to
 * OnSelectProfilePicture: 3 gives "Guest3".
 */
using GARTAREN.Eleven.Monopoly;
using TMPro;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ProfileTests : GameTest
    {
        [Fact]
        public void FirstStartMakesTheProfileAndShowsItOnTheTitle()
        {
            Start();
            Assert.True(UI.mProfileCreateScreen.activeSelf);
            Assert.False(UI.mTitleScreen.activeSelf);

            Run("tap UIManager UIManager.OnSetupProfile",
                "set mNameInputField TMP_InputField.text Alice",
                "tap mProfileScreen ProfileHandler.OnSelectProfilePicture 3",
                "tap mProfileScreen ProfileHandler.OnDoneComplete");

            Assert.True(UI.mTitleScreen.activeSelf);
            Assert.Equal("Alice", Find<TextMeshProUGUI>("mTitleProfileName").text);
            Assert.Equal("Guest3", Find<Image>("mTitleProfilePhoto").sprite.name);
            Assert.NotNull(Find<PlayFabManager>("PlayFabManager").mFakePlayersData);
            // Finishing the profile also loads the fake players' data and logs the login line
            // under the new name.
            Assert.Contains(Logs, line => line.StartsWith("PlayFab Login: Name - Alice; Mode - Guest"));
            NoErrors();
        }

        [Fact]
        public void AnEmptyNameBecomesGuest()
        {
            // The name given is a single space wrapped in quotes, and the title shows "Guest"
            // instead.
            StartWithProfile("\" \"");
            Assert.Equal("Guest", Find<TextMeshProUGUI>("mTitleProfileName").text);
        }

        [Fact]
        public void ALaterStartOpensTheSavedProfileAndKeepsAnEdit()
        {
            StartWithProfile("Alice");
            Run("tap mProfileScreen ProfileHandler.OnSelectProfilePicture 4");

            // A second launch goes straight to the title with the saved name, without showing the
            // create screen.
            Start();
            Assert.True(UI.mTitleScreen.activeSelf);
            Assert.False(UI.mProfileCreateScreen.activeSelf);
            Assert.Equal("Alice", Find<TextMeshProUGUI>("mTitleProfileName").text);

            // Editing opens with the saved name filled in. Saving "Bob" logs a new PlayFab login
            // under that name.
            Run("tap UIManager UIManager.OnEditProfile");
            Assert.Equal("Alice", Find<TMP_InputField>("mNameInputField").text);
            Run("set mNameInputField TMP_InputField.text Bob",
                "tap mProfileScreen ProfileHandler.OnSelectProfilePicture 2",
                "tap mProfileScreen ProfileHandler.OnDoneComplete");
            Assert.Equal("Bob", Find<TextMeshProUGUI>("mTitleProfileName").text);
            Assert.StartsWith("PlayFab Login: Name - Bob; Mode - Guest", Logs.FindLast(line => line.StartsWith("PlayFab Login")));

            // A third launch shows Bob with picture 2, so the edit was saved.
            Start();
            Assert.Equal("Bob", Find<TextMeshProUGUI>("mTitleProfileName").text);
            Assert.Equal("Guest2", Find<Image>("mTitleProfilePhoto").sprite.name);
            NoErrors();
        }
    }
}
