/*
 * Tests trading in local games. Offer opens the offer window, runs the given commands (card taps,
 * partner switches, money fields), then presses Offer. An acceptable offer opens the decision
 * window, and nothing changes hands until Accept or Decline is pressed. Invalid offers open the
 * invalid-trade window instead. Balances start from 1000 less whatever the Own calls charged, so a
 * player who owns tile 1 or tile 3 has 940.
 */
using GARTAREN.Eleven.Monopoly;
using Xunit;
using Rules = GARTAREN.Eleven.Monopoly.Game;

namespace Tests
{
    public class TradeTests : GameTest
    {
        void Offer(params string[] taps)
        {
            Run("tap GameManager GameManager.OnOfferTrade");
            Assert.True(Game.mBoard.mBoardUI.mTradeOfferWindow.activeSelf);
            Run(taps);
            Run("tap mTradeOfferWindow TradeController.OnOffer");
        }

        [Fact]
        public void AnAcceptedOfferSwapsTheCardsAndTheMoney()
        {
            StartLocalGame(3);
            Own(0, 1);
            Own(2, 3);
            // LoadNextTrade moves the partner from player 1 to player 2. Player 0 gives tile 1 and
            // 50 for tile 3.
            Offer("tap mTradeOfferWindow TradeController.LoadNextTrade",
                "tap 1 Card.OnSelectForTrade",
                "tap 3 Card.OnSelectForTrade",
                "set mSendInputField TMP_InputField.text 50");
            Assert.True(Game.mBoard.mBoardUI.mTradeDecisionWindow.activeSelf);
            Assert.Equal(940 - 0, P(0).mMoney);

            // After the swap player 0 has 940 − 50 = 890, and player 2 has 940 + 50 = 990.
            Run("tap mTradeDecisionWindow TradeController.OnAcceptTradeOffer");
            Assert.Equal(Rules.Owner.Player3, TileAt(1).mTileOwner);
            Assert.Equal(Rules.Owner.Player1, TileAt(3).mTileOwner);
            Assert.Contains(TileAt(3).mCard, P(0).mOwnedCards);
            Assert.DoesNotContain(TileAt(1).mCard, P(0).mOwnedCards);
            Assert.Equal(890, P(0).mMoney);
            Assert.Equal(990, P(2).mMoney);
            Assert.False(Game.mBoard.mBoardUI.mTradeDecisionWindow.activeSelf);
            NoErrors();
        }

        [Fact]
        public void SwitchingThePartnerDropsTheCardsChosenBefore()
        {
            StartLocalGame(3);
            Own(0, 1);
            Own(1, 3);
            Own(2, 6);
            // Tile 3 is chosen while player 1 is the partner. Switching to player 2 drops it, so
            // only tiles 1 and 6 change hands and tile 3 stays with player 1.
            Offer("tap 3 Card.OnSelectForTrade",
                "tap mTradeOfferWindow TradeController.LoadNextTrade",
                "tap 1 Card.OnSelectForTrade",
                "tap 6 Card.OnSelectForTrade");
            Run("tap mTradeDecisionWindow TradeController.OnAcceptTradeOffer");
            Assert.Equal(Rules.Owner.Player2, TileAt(3).mTileOwner);
            Assert.Equal(Rules.Owner.Player1, TileAt(6).mTileOwner);
            Assert.Equal(Rules.Owner.Player3, TileAt(1).mTileOwner);
        }

        [Fact]
        public void ADeclinedOfferChangesNothing()
        {
            StartLocalGame(2);
            Own(0, 1);
            Offer("tap 1 Card.OnSelectForTrade",
                "set mAskInputField TMP_InputField.text 100");
            // Declining leaves owners and money as they were, and clears the in-trade mark from
            // the card.
            Run("tap mTradeDecisionWindow TradeController.OnDeclineTradeOffer");
            Assert.Equal(Rules.Owner.Player1, TileAt(1).mTileOwner);
            Assert.Equal(940, P(0).mMoney);
            Assert.Equal(1000, P(1).mMoney);
            Assert.False(TileAt(1).mCard.IsCardInTrade());
        }

        [Fact]
        public void OneSidedOrEmptyOffersAreInvalid()
        {
            StartLocalGame(2);
            Own(0, 1);
            Own(1, 3);
            // Four offers are each invalid: one with nothing in it, one with only player 0's card,
            // one with only the partner's card, and one with money going both ways. The window is
            // closed between attempts.
            Offer();
            Assert.True(Game.mBoard.mBoardUI.mInvalidTradeWindow.activeSelf);
            Run("tap Board Board.CloseInvalidTradeBoard");
            Offer("tap 1 Card.OnSelectForTrade");
            Assert.True(Game.mBoard.mBoardUI.mInvalidTradeWindow.activeSelf);
            Run("tap Board Board.CloseInvalidTradeBoard");
            Offer("tap 3 Card.OnSelectForTrade");
            Assert.True(Game.mBoard.mBoardUI.mInvalidTradeWindow.activeSelf);
            Run("tap Board Board.CloseInvalidTradeBoard");
            Offer("set mSendInputField TMP_InputField.text 10",
                "set mAskInputField TMP_InputField.text 20");
            Assert.True(Game.mBoard.mBoardUI.mInvalidTradeWindow.activeSelf);
            Assert.False(Game.mBoard.mBoardUI.mTradeDecisionWindow.activeSelf);
        }

        [Fact]
        public void MortgagedSitesReceivedAreRedeemedOrKeptMortgagedForTenPercent()
        {
            StartLocalGame(2);
            Own(0, 1);
            Own(1, 3, 39);
            Game.OnMortgageCard(TileAt(3), 1);
            Game.OnMortgageCard(TileAt(39), 1);
            // Receiving the mortgaged tile 3 opens a window offering to redeem all. Keeping it
            // mortgaged costs 3, which is ten percent of its 30 mortgage value.
            Offer("tap 1 Card.OnSelectForTrade", "tap 3 Card.OnSelectForTrade");
            Run("tap mTradeDecisionWindow TradeController.OnAcceptTradeOffer");
            Assert.True(Game.mBoard.mBoardUI.mTradedMortgagedAssetsWindow.activeSelf);
            Assert.True(Game.mCardManager.mOptions.mRedeemAllMortgagedTiles.activeSelf);
            Run("tap GameManager GameManager.KeepSitesMortgaged");
            Assert.Equal(940 - 3, P(0).mMoney);
            Assert.True(TileAt(3).mCard.IsCardInMortgage());
            Assert.False(Game.mBoard.mBoardUI.mTradedMortgagedAssetsWindow.activeSelf);

            // Tile 39 comes in mortgaged for 10 in cash. Redeeming all then costs 220 (the 200
            // mortgage plus ten percent), and tile 39 is back in play under player 0.
            Offer("tap 39 Card.OnSelectForTrade",
                "set mSendInputField TMP_InputField.text 10");
            Run("tap mTradeDecisionWindow TradeController.OnAcceptTradeOffer");
            int money = P(0).mMoney;
            Run("tap GameManager GameManager.RedeemAllMortgagedSites");
            Assert.Equal(money - 220, P(0).mMoney);
            Assert.True(TileAt(39).mCard.IsCardInPlay());
            Assert.Equal(Rules.Owner.Player1, TileAt(39).mTileOwner);
            NoErrors();
        }
    }
}
