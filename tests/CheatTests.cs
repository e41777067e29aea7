/*
 * Checks that the cheat panel's draw buttons do nothing until the cheat toggle is on, and that
 * once on they draw for the player whose turn it is. The turn is handed to player 1 first, so the
 * log entry naming Player2 and player 0's unmoved piece tell the two players apart.
 */
using Xunit;

namespace Tests
{
    public class CheatTests : GameTest
    {
        [Fact]
        public void WithTheCheatOnACardIsDrawnForThePlayerWhoseTurnItIs()
        {
            StartLocalGame(2);
            Run("tap GameManager GameManager.EndTurn", "tap CheatPanel CheatController.OnCheatChance");
            Assert.Equal(16, Game.mCardManager.mChanceCards.Count);

            Run("set mCheatEnabled Toggle.isOn true", "tap CheatPanel CheatController.OnToggleCheat",
                "tap CheatPanel CheatController.OnCheatChance");
            Wait(5f);
            Assert.Equal(15, Game.mCardManager.mChanceCards.Count);
            Run("tap CheatPanel CheatController.OnCheatCommunityChest");
            Wait(5f);
            Assert.Equal(15, Game.mCardManager.mCommunityChestCards.Count);
            Assert.Contains("Player2", Game.mLogParent.GetChild(0).GetComponent<EventLog>().logEventLabel.text);
            Assert.Equal(0, P(0).mPiece.GetTileID());
        }
    }
}
