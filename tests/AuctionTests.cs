/*
 * Drives an auction through scripted taps: a player lands on an unowned tile and opens the
 * auction, then players bid or fold in turn. mCurrentBidSessionID shows whose turn it is to bid.
 * Afterwards the test checks the winner's payment, the tile's new owner and how the board is left.
 * Bid only works once the auction window is open, because it types into that window's input and
 * taps its bid button.
 */
using GARTAREN.Eleven.Monopoly;
using TMPro;
using Xunit;
using Rules = GARTAREN.Eleven.Monopoly.Game;

namespace Tests
{
    public class AuctionTests : GameTest
    {
        /// <summary>
        /// The amount is set before the tap because the tap is what submits the bid.
        /// </summary>
        void Bid(int amount)
        {
            Run("set mBidInput TMP_InputField.text " + amount, "tap GameManager GameManager.Bid");
        }

        [Fact]
        public void BidsAndFoldsGoRoundAndTheWinnerPaysAndOwns()
        {
            StartLocalGame(3);
            Roll(1, 2);
            Run("tap GameManager GameManager.AuctionSite");
            AuctionHouse auction = Game.mAuctionHouse;
            Assert.True(Game.mBoard.mBoardUI.mAuctionHouseWindow.activeSelf);
            Assert.Equal(0, auction.mCurrentBidSessionID);

            // Player 0 bids 10 and the bidding turn passes to 1. Player 1 then enters 5, below the
            // highest bid, and the asserted 11 shows it is raised to one above the current highest
            // (10 + 1).
            Bid(10);
            Assert.Equal(1, auction.mCurrentBidSessionID);
            Assert.Equal(1, Game.GetLocalID());
            Bid(5);
            Assert.Equal(11, auction.mAuctionPlayers[1].bidMoney);
            Assert.Equal(2, auction.mCurrentBidSessionID);
            // Player 2 folds and the bidding wraps round to 0. Player 0 then folds, leaving player
            // 1 as the only bidder.
            Run("tap GameManager GameManager.Fold");
            Assert.Equal(0, auction.mCurrentBidSessionID);
            Run("tap GameManager GameManager.Fold");
            // Waits for the auction to close. Player 1 pays its 11 (1000 - 11 = 989) and owns tile
            // 3 as Player2, while player 0's money is untouched.
            Wait(3f);

            Assert.Equal(Rules.Owner.Player2, TileAt(3).mTileOwner);
            Assert.Equal(989, P(1).mMoney);
            Assert.Equal(1000, P(0).mMoney);
            Assert.False(Game.mBoard.mBoardUI.mAuctionHouseWindow.activeSelf);
            Assert.Equal(0, Game.GetLocalID());
            Assert.True(Game.mCardManager.mOptions.mTurnComplete.activeSelf);
            NoErrors();
        }

        [Fact]
        public void ABidIsKeptAboveTheHighestAndWithinTheBiddersMoney()
        {
            StartLocalGame(2);
            Roll(1, 2);
            Run("tap GameManager GameManager.AuctionSite");
            // A bid of 2000 from a player holding 1000 is expected to be capped at 1000, the
            // bidder's whole money.
            Bid(2000);
            Assert.Equal(1000, Game.mAuctionHouse.mAuctionPlayers[0].bidMoney);
        }

        [Fact]
        public void WhenAllFoldTheAuctionIsCancelled()
        {
            StartLocalGame(2);
            Roll(1, 2);
            // Both players fold with no bid, so the tile stays with the banker and the turn goes
            // back to player 0, who then ends it normally.
            Run("tap GameManager GameManager.AuctionSite",
                "tap GameManager GameManager.Fold",
                "tap GameManager GameManager.Fold");
            Assert.Equal("Auction cancelled.", Game.mAuctionHouse.mAuctionLogParent.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text);
            Wait(3f);
            Assert.Equal(Rules.Owner.Banker, TileAt(3).mTileOwner);
            Assert.False(Game.mBoard.mBoardUI.mAuctionHouseWindow.activeSelf);
            Assert.Equal(Rules.IngameMode.None, Game.GetIngameMode());
            Assert.Equal(0, Game.GetLocalID());
            Assert.True(Game.mCardManager.mOptions.mTurnComplete.activeSelf);
            Run("tap GameManager GameManager.EndTurn");
            Assert.Equal(1, Game.GetActiveID());
            NoErrors();
        }
    }
}
