/*
 * Plays the basic turn cycle of a pass-and-play game: each edition's board, deeds and decks,
 * rolling and moving, salary for passing tile 0, and doubles ending in jail on the third. It also
 * checks the event log and the notification queue. Dice are fixed through Roll, except in one test
 * that taps the real roll button and reads back the dice it produced.
 */
using System.Linq;
using GARTAREN.Eleven.Monopoly;
using TMPro;
using Xunit;
using Rules = GARTAREN.Eleven.Monopoly.Game;

namespace Tests
{
    public class LocalGameTests : GameTest
    {
        /// <summary>
        /// Each edition is identified by the names of its first and last streets, and the other
        /// counts are expected to match for both.
        /// </summary>
        [Theory]
        [InlineData("Business", "GUWAHATI", "MUMBAI")]
        [InlineData("Monopoly", "OLD KENT ROAD", "MAYFAIR")]
        public void APassAndPlayGameSetsUpTheEditionsBoardDeedsAndDecks(string edition, string first, string last)
        {
            StartLocalGame(4, edition);

            Assert.Equal(40, Game.mBoard.mTiles.Count);
            Assert.Equal(first, Game.mBoard.GetCityName(1));
            Assert.Equal(last, Game.mBoard.GetCityName(39));
            Assert.Equal(Rules.TileTypes.GotoJail, TileAt(30).mTileType);
            // mCards holds 30 non-null deeds among its entries, and entries are named by tile
            // index, as entry 39 shows.
            Assert.Equal(30, Game.mCardManager.mCards.Count(c => c != null));
            Assert.Equal("39", Game.mCardManager.mCards[39].name);
            Assert.Equal(16, Game.mCardManager.mChanceCards.Count);
            Assert.Equal(16, Game.mCardManager.mCommunityChestCards.Count);
            Assert.Equal(16, Game.mCardManager.mChanceCards.Select(c => c.mCardID).Distinct().Count());
            Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(1000, P(i).mMoney));
            Assert.Equal("$1000", UI.mPlayerObject[3].mMoneyLabel.text);
            Assert.Equal(0, Game.GetActiveID());
            Assert.True(UI.mRollButton.enabled);
            // Four players fill profile slots 0 to 3, so slot 4 stays hidden.
            Assert.False(UI.mPlayerObject[4].gameObject.activeSelf);
            NoErrors();
        }

        [Fact]
        public void RollingMovesThePieceAndDoneGivesTheNextPlayerTheTurn()
        {
            StartLocalGame(3);
            // The real roll gives random dice, so the test reads the values back to know how far
            // to wait and where the piece should be.
            Run("tap GameManager GameManager.OnRollDice");
            int moved = Game.mRollOnDice1 + Game.mRollOnDice2;
            WaitForTheMove(moved);
            Assert.Equal(moved, P(0).mPiece.GetTileID());
            Wait(4f);

            // A double gives another roll, and a total of 7 lands on tile 7, which draws a card,
            // so the test stops there. An unowned tile offering an auction is cleared with three
            // folds so the turn can end.
            if (Game.IsDoubles() || moved == 7) return;
            if (Game.mCardManager.mOptions.mAuctionButton.activeSelf) Run("tap GameManager GameManager.AuctionSite", "tap GameManager GameManager.Fold", "tap GameManager GameManager.Fold", "tap GameManager GameManager.Fold");
            Wait(3f);
            Assert.True(Game.mCardManager.mOptions.mTurnComplete.activeSelf);
            Run("tap GameManager GameManager.EndTurn");
            Assert.Equal(1, Game.GetActiveID());
            Assert.Equal(1, Game.GetLocalID());
            Assert.False(Game.mCardManager.mOptions.mTurnComplete.activeSelf);
            NoErrors();
        }

        [Fact]
        public void PassingGoPaysTheSalary()
        {
            StartLocalGame(2);
            PlacePiece(36);
            // From 36 a roll of 7 wraps to tile 3 and pays 200 (1000 + 200 = 1200).
            Roll(3, 4);
            Assert.Equal(3, P(0).mPiece.GetTileID());
            Assert.Equal(1200, P(0).mMoney);
        }

        [Fact]
        public void ADoubleGivesAnotherRollAndTheThirdGoesToJail()
        {
            StartLocalGame(2);
            // 2+2 lands on tile 4's tax, leaving 800, and the turn stays with player 0. 3+3
            // reaches 10 only visiting, and the third double, 1+1, sends the player to jail.
            Roll(2, 2);
            Assert.Equal(800, P(0).mMoney);
            Assert.Equal(0, Game.GetActiveID());
            Roll(3, 3);
            Assert.Equal(0, Game.GetActiveID());
            Assert.False(P(0).mIsInJail);
            Roll(1, 1);
            Assert.True(P(0).mIsInJail);
            Assert.Equal(10, P(0).mPiece.GetTileID());
            Assert.True(Game.mCardManager.mOptions.mTurnComplete.activeSelf);
            Run("tap GameManager GameManager.EndTurn");
            Assert.Equal(1, Game.GetActiveID());
        }

        [Fact]
        public void TheLogListsWhatHappenedAndNotificationsPlayInTurn()
        {
            StartLocalGame(2);
            // Player 0 rolls 3 and buys tile 3, then player 1 rolls 3 onto it and pays $4 rent.
            Roll(1, 2);
            Run("tap GameManager GameManager.BuySite");
            Run("tap GameManager GameManager.EndTurn");
            Roll(1, 2);
            Board board = Game.mBoard;
            NotificationController paidRent = board.mBoardNotifications.mPaidRent;
            Assert.True(paidRent.mObject.activeSelf);
            Assert.Equal("$4", paidRent.mAmount.text);
            Assert.Equal("Player2", paidRent.mPlayerName.text);
            Assert.Equal("Player1", paidRent.mOtherPlayerName.text);

            Run("tap Board Board.DisplayLogBoard");
            Assert.True(board.mBoardUI.mLogWindow.activeSelf);
            string[] log = Game.mLogParent.Cast<UnityEngine.Transform>().Select(t => t.GetComponent<EventLog>().logEventLabel.text).ToArray();
            // The log lists the newest entry first, so the rent comes before the rolls and the
            // purchase that led to it.
            Assert.Equal(new[] { "Player2 paid Player1 $4 in rent.", "Player2 rolled a 3.", "Player1 bought BHUBANESWAR for $60.", "Player1 rolled a 3." }, log);
            // After five seconds every queued notification has played and none is still running.
            Wait(5f);
            Assert.Empty(board.mNotificationQueue);
            Assert.False(board.mIsPlayingNotification);
            NoErrors();
        }
    }
}
