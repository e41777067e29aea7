/*
 * Covers the corner and tax tiles and the ways out of jail: paying the fine, using a kept card,
 * rolling a double, and being made to pay after the third turn without a double.
 * GoToJailAndWaitForTheNextTurn puts player 0 in jail and brings the turn back round.
 * JailButtonsOffered reports whether any jail option shows, and it is checked both while jailed
 * and after leaving.
 */
using GARTAREN.Eleven.Monopoly;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class JailTests : GameTest
    {
        [Fact]
        public void TaxesRestRoomAndJustVisiting()
        {
            StartLocalGame(2);
            // A roll of 4 from tile 0 lands on tile 4, whose tax takes 200 (1000 - 200 = 800).
            Roll(1, 3);
            Assert.Equal(800, P(0).mMoney);
            Assert.True(Game.mBoard.mBoardNotifications.mPaidTax.mObject.activeSelf);
            Run("tap GameManager GameManager.EndTurn");
            // Player 1 moves from 35 to 38 and pays 100. Player 0 then moves from 17 to 20, a rest
            // room that costs nothing, so its money stays 800.
            PlacePiece(35);
            Roll(1, 2);
            Assert.Equal(900, P(1).mMoney);
            Run("tap GameManager GameManager.EndTurn");
            PlacePiece(17);
            Roll(1, 2);
            Assert.Equal(800, P(0).mMoney);
            Assert.Contains("checked into a rest room", Game.mLogParent.GetChild(0).GetComponent<EventLog>().logEventLabel.text);
            Run("tap GameManager GameManager.EndTurn");
            // From 7 a roll of 3 lands on 10 without being sent there. The piece goes to the
            // tile's other contents slot and the player stays free.
            PlacePiece(7);
            Roll(1, 2);
            Assert.False(P(1).mIsInJail);
            Assert.Equal(TileAt(10).mTileContentsOther, P(1).mPiece.pieceTrans.parent);
            // The just-visiting notice may still be queued behind earlier ones.
            Assert.True(Game.mBoard.mBoardNotifications.mJustVisiting.mObject.activeSelf || Game.mBoard.mNotificationQueue.Count > 0);
            Assert.True(Game.mCardManager.mOptions.mTurnComplete.activeSelf);
            NoErrors();
        }

        /// <summary>
        /// activeInHierarchy is false for a button inside a closed window, so such a button does
        /// not count as offered.
        /// </summary>
        static bool JailButtonsOffered()
        {
            Options options = Game.mCardManager.mOptions;
            return options.mPay100FineButton.activeInHierarchy || options.mUseCardButton.activeInHierarchy || options.mRollForDouble.activeInHierarchy;
        }

        void GoToJailAndWaitForTheNextTurn()
        {
            // From 27 a roll of 3 lands on 30, the go-to-jail tile checked in LocalGameTests,
            // which moves the piece to 10. Two ends of turn then return the turn to player 0 in a
            // two-player game.
            PlacePiece(27);
            Roll(1, 2);
            Wait(2f);
            Assert.True(P(0).mIsInJail);
            Assert.Equal(10, P(0).mPiece.GetTileID());
            Run("tap GameManager GameManager.EndTurn", "tap GameManager GameManager.EndTurn");
            Assert.Equal(0, Game.GetActiveID());
        }

        [Fact]
        public void InJailThePlayerPaysTheFine()
        {
            StartLocalGame(2);
            GoToJailAndWaitForTheNextTurn();
            Options options = Game.mCardManager.mOptions;
            Assert.True(Game.mBoard.mBoardUI.mInJailWindow.activeSelf);
            Assert.True(options.mPay100FineButton.activeSelf && options.mRollForDouble.activeSelf && options.mUseCardButton.activeSelf);
            // The card button shows but is disabled because player 0 holds no get-out-of-jail
            // card.
            Assert.False(options.mUseCardButton.GetComponent<Button>().interactable);

            // Paying 100 frees the player before the roll, and the roll of 3 then goes from 10 to
            // 13.
            Run("tap GameManager GameManager.PayJail100Fine");
            Assert.False(P(0).mIsInJail);
            Assert.Equal(900, P(0).mMoney);
            Assert.False(Game.mBoard.mBoardUI.mInJailWindow.activeSelf);
            Assert.False(JailButtonsOffered());
            Roll(1, 2);
            Assert.Equal(13, P(0).mPiece.GetTileID());
            NoErrors();
        }

        [Fact]
        public void InJailThePlayerUsesTheCard()
        {
            StartLocalGame(2);
            // Puts the kept Chance card on top, then removes the copy found by LastIndexOf.
            // Because Insert runs first, LastIndexOf finds the original entry rather than the new
            // top one, so the deck keeps a single copy.
            Game.mCardManager.mChanceCards.Insert(0, Game.mCardManager.mGetOutOfJailChanceCard);
            Game.mCardManager.mChanceCards.RemoveAt(Game.mCardManager.mChanceCards.LastIndexOf(Game.mCardManager.mGetOutOfJailChanceCard));
            // Drawing it before going to jail gives player 0 the card to use later.
            Game.OnChanceDraw(P(0).mPiece, null);
            GoToJailAndWaitForTheNextTurn();
            Assert.True(Game.mCardManager.mOptions.mUseCardButton.GetComponent<Button>().interactable);

            Run("tap GameManager GameManager.UseJailFreeCard");
            Assert.False(P(0).mIsInJail);
            Assert.False(P(0).mHasGetOutOfJailChanceCard);
            Assert.Equal(1000, P(0).mMoney);
            Assert.False(JailButtonsOffered());
            // Once used, the card is expected back in the deck after a refill, unlike while it is
            // held in CardTests.
            Game.mCardManager.RefillChanceCards();
            Assert.Contains(Game.mCardManager.mGetOutOfJailChanceCard, Game.mCardManager.mChanceCards);
        }

        [Fact]
        public void ADoubleLeavesJailWithoutAnotherRoll()
        {
            StartLocalGame(2);
            GoToJailAndWaitForTheNextTurn();
            // A double of 2+2 from 10 frees the player at 14 and gives no extra roll. Buying and
            // ending the turn therefore passes it to player 1.
            Run("tap Board Board.CloseInJailBoard");
            Roll(2, 2);
            Assert.False(P(0).mIsInJail);
            Assert.Equal(14, P(0).mPiece.GetTileID());
            Assert.False(JailButtonsOffered());
            Run("tap GameManager GameManager.BuySite", "tap GameManager GameManager.EndTurn");
            Assert.Equal(1, Game.GetActiveID());
        }

        [Fact]
        public void TheThirdTurnWithoutADoublePaysTheFineAndMoves()
        {
            StartLocalGame(2);
            GoToJailAndWaitForTheNextTurn();
            // On each of two turns, a roll of 3 leaves the player on 10 and mWasInJailTurns counts
            // up. The jail buttons hide after the turn ends and appear again when it comes back.
            for (int turn = 1; turn <= 2; turn++)
            {
                // The first roll through the jail window's own roll button, the second through the board's.
                if (turn == 1) Run("tap Board Board.CloseInJailBoard");
                Roll(1, 2);
                Assert.True(P(0).mIsInJail);
                Assert.Equal(10, P(0).mPiece.GetTileID());
                Assert.Equal(turn, P(0).mWasInJailTurns);
                Assert.True(Game.mCardManager.mOptions.mTurnComplete.activeSelf);
                // On the first pass the jail window was closed before the roll, so no buttons
                // show. On the second it was left open, so its buttons are still visible.
                Assert.Equal(turn == 2, JailButtonsOffered());
                Run("tap GameManager GameManager.EndTurn");
                Assert.False(JailButtonsOffered());
                Run("tap GameManager GameManager.EndTurn");
                Assert.True(JailButtonsOffered());
            }
            // The third roll without a double charges the 100 fine and moves the piece from 10 to
            // 13, leaving 900.
            Run("tap Board Board.CloseInJailBoard");
            Roll(1, 2);
            Assert.False(P(0).mIsInJail);
            Assert.Equal(13, P(0).mPiece.GetTileID());
            Assert.Equal(900, P(0).mMoney);
            Assert.False(JailButtonsOffered());
        }
    }
}
