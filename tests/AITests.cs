using System.Linq;
using GARTAREN.Eleven.Monopoly;
using Xunit;
using Rules = GARTAREN.Eleven.Monopoly.Game;

namespace Tests
{
    public class AITests : GameTest
    {
        /// <summary>Waits for the turn to come back to the player, folding in auctions and declining trade offers meanwhile.</summary>
        bool WaitForThePlayersTurn(int seconds)
        {
            // Each pass waits one game second, so seconds bounds the wait; ID 0 is the human
            // player.
            for (int i = 0; i < seconds && Game.GetActiveID() != 0; i++)
            {
                // Folds only on the player's own bid turn and only once, so an auction the
                // computer opened can end.
                if (Game.mBoard.mBoardUI.mAuctionHouseWindow.activeSelf && Game.mAuctionHouse.mCurrentBidSessionID == 0 && !Game.mAuctionHouse.mAuctionPlayers[0].folded)
                    Run("tap GameManager GameManager.Fold");
                if (Game.mBoard.mBoardUI.mTradeDecisionWindow.activeSelf)
                    Run("tap mTradeDecisionWindow TradeController.OnDeclineTradeOffer");
                Wait(1f);
            }
            // False means the turn did not come back within the given seconds.
            return Game.GetActiveID() == 0;
        }

        [Theory]
        [InlineData(2)]
        [InlineData(4)]
        public void TheComputerPlaysItsTurnsAndGivesTheTurnBack(int players)
        {
            StartGame("StartSingleplayer", players);
            Assert.Equal("Alice", P(0).mName);
            Assert.True(P(0).IsPlayer());
            Assert.All(Enumerable.Range(1, players - 1), i => Assert.True(P(i).IsAI()));

            // Fixed dice for each of the three rounds, so the landings are the same on every run.
            int[,] dice = { { 1, 3 }, { 2, 4 }, { 4, 5 } };
            for (int round = 0; round < 3; round++)
            {
                Assert.True(UI.mRollButton.enabled);
                Roll(dice[round, 0], dice[round, 1]);
                Wait(3f);
                // The landing may offer a site or the ten fine card, and either must be answered
                // before the turn can end.
                if (Game.mCardManager.mOptions.mBuySiteButton.activeSelf) Run("tap GameManager GameManager.BuySite");
                if (Game.mBoard.mBoardUI.mPayOrTakeChanceWindow.activeSelf) Run("tap GameManager GameManager.PayCC10Fine");
                Assert.True(Game.mCardManager.mOptions.mTurnComplete.activeSelf);
                Run("tap GameManager GameManager.EndTurn");
                Assert.True(WaitForThePlayersTurn(150));
            }
            // A computer still on tile 0 with no cards would sum to zero, so a nonzero sum shows
            // it played.
            Assert.All(Enumerable.Range(1, players - 1), i => Assert.NotEqual(0, P(i).mPiece.GetTileID() + P(i).mOwnedCards.Count));
            // Errors are tolerated only from AI.HandleDebt.
            Assert.DoesNotContain(Errors, e => !e.Contains("AI.HandleDebt"));
        }

        [Fact]
        public void TheComputerBuysWhatItCanPayForAndAuctionsTheRest()
        {
            StartGame("StartSingleplayer", 2);
            Game.SetActiveID(1);
            Game.mAI.OnPerformMove(TileAt(3));
            Wait(3f);
            Assert.Equal(Rules.Owner.Player2, TileAt(3).mTileOwner);
            // 1000 start money less the site's price leaves 940.
            Assert.Equal(940, P(1).mMoney);

            // Leaves 40, too little to buy tile 6, so the computer auctions it.
            Game.DeductMoney(1, 900);
            Game.mAI.OnPerformMove(TileAt(6));
            Wait(5f);
            Assert.Equal(Rules.Owner.Banker, TileAt(6).mTileOwner);
            Assert.True(Game.mBoard.mBoardUI.mAuctionHouseWindow.activeSelf);
            // The computer opened at 1, and session 0 means the player bids next.
            Assert.Equal(1, Game.mAuctionHouse.mAuctionPlayers[1].bidMoney);
            Assert.Equal(0, Game.mAuctionHouse.mCurrentBidSessionID);
            Run("tap GameManager GameManager.Fold");
            Wait(3f);
            Assert.Equal(Rules.Owner.Player2, TileAt(6).mTileOwner);
            // The player folded, so the computer paid its bid of 1: 40 - 1 = 39.
            Assert.Equal(39, P(1).mMoney);

            // The active computer goes from 9 by 1 + 2 to tile 12, which the player owns: 39 - 12
            // rent = 27.
            Own(0, 12);
            PlacePiece(9);
            Roll(1, 2);
            Assert.Equal(27, P(1).mMoney);
            Assert.Equal(P(1).mName + " paid Alice $12 in rent.", Game.mLogParent.GetChild(0).GetComponent<EventLog>().logEventLabel.text);
        }

        void OfferForTheComputersCard(int card, int money)
        {
            Run("tap GameManager GameManager.OnOfferTrade",
                "tap " + card + " Card.OnSelectForTrade",
                "set mSendInputField TMP_InputField.text " + money,
                "tap mTradeOfferWindow TradeController.OnOffer");
            Wait(3f);
        }

        [Fact]
        public void TheComputerAnswersATradeOffer()
        {
            StartGame("StartSingleplayer", 2);
            Own(1, 1);
            // $5 is refused, so the card stays with the computer and the player keeps 1000.
            OfferForTheComputersCard(1, 5);
            Assert.Equal(Rules.Owner.Player2, TileAt(1).mTileOwner);
            Assert.Equal(1000, P(0).mMoney);

            // $200 is taken: the player goes from 1000 to 800.
            OfferForTheComputersCard(1, 200);
            Assert.Equal(Rules.Owner.Player1, TileAt(1).mTileOwner);
            Assert.Equal(800, P(0).mMoney);
            Assert.Equal(1140, P(1).mMoney);
            NoErrors();
        }

        [Fact]
        public void ATradeBetweenComputersIsAnnouncedWithItsFigures()
        {
            StartGame("StartSingleplayer", 3);
            Own(2, 1);
            Game.SetActiveID(1);
            // Index 1 offers $200 for the card held by index 2, asking nothing else.
            Game.OfferTrade(1, new System.Collections.Generic.List<Card> { TileAt(1).mCard }, 200, 2, new System.Collections.Generic.List<Card>(), 0);
            Wait(2.5f);
            // Owner.Player2 is index 1, so the card moved to the offerer.
            Assert.Equal(Rules.Owner.Player2, TileAt(1).mTileOwner);
            NotificationController traded = Game.mBoard.mBoardNotifications.mTraded;
            Assert.True(traded.mObject.activeSelf);
            Assert.Equal("Player2", traded.mPlayerName.text);
            Assert.Equal("Player3", traded.mOtherPlayerName.text);
            // The offerer's side comes first: no cards and $200, for the one card.
            Assert.Equal("0 card(s) + $200 for 1 card(s) + $0", traded.mCardText.text);
        }

        [Fact]
        public void AnEvenDealIsTakenOnlyWhenTheComputerNeedsMoney()
        {
            StartGame("StartSingleplayer", 2);
            Own(1, 1);
            // $30 is refused while the computer has full funds and taken once 860 of it is gone.
            OfferForTheComputersCard(1, 30);
            Assert.Equal(Rules.Owner.Player2, TileAt(1).mTileOwner);
            Game.DeductMoney(1, 860);
            OfferForTheComputersCard(1, 30);
            Assert.Equal(Rules.Owner.Player1, TileAt(1).mTileOwner);
        }

        [Fact]
        public void TheComputerAsksMoreForACardThatBreaksItsGroup()
        {
            StartGame("StartSingleplayer", 2);
            // Tiles 1 and 3 make a group, so 36 is refused for tile 1 but 42 is taken.
            Own(1, 1, 3);
            OfferForTheComputersCard(1, 36);
            Assert.Equal(Rules.Owner.Player2, TileAt(1).mTileOwner);
            OfferForTheComputersCard(1, 42);
            Assert.Equal(Rules.Owner.Player1, TileAt(1).mTileOwner);
            // Tile 6 belongs to no group the computer holds, so 58 is enough.
            Own(1, 6);
            OfferForTheComputersCard(6, 58);
            Assert.Equal(Rules.Owner.Player1, TileAt(6).mTileOwner);
        }

        [Fact]
        public void TheComputerAsksOnceForEachCardItNeeds()
        {
            StartGame("StartSingleplayer", 2);
            Own(1, 6, 8);
            Own(0, 9);
            // Tiles 6 and 8 need only tile 9, and it is listed once.
            Assert.Equal(new[] { TileAt(9).mCard }, P(1).GetCardsNeededFromOtherPlayers());
        }

        [Fact]
        public void TheComputerInJailSometimesRollsForADouble()
        {
            StartGame("StartSingleplayer", 2);
            Game.SetActiveID(1);
            bool rolled = false;
            // The choice is random, so up to 20 tries, each from 1000 and in jail. Still being in
            // jail after the turn is what counts.
            for (int i = 0; i < 20 && !rolled; i++)
            {
                P(1).mMoney = 1000;
                P(1).mIsInJail = true;
                Game.mAI.OnCurrentTurn(P(1));
                rolled = P(1).mIsInJail;
            }
            Assert.True(rolled);
        }

        [Fact]
        public void AComputerInDebtMortgagesItsDearestSiteOrGoesBankrupt()
        {
            StartGame("StartSingleplayer", 3);
            Own(1, 1, 39);
            Own(2, 3);
            // Index 1 ends 100 in debt and index 2 ends 500 in debt.
            Game.DeductMoney(1, P(1).mMoney + 100);
            Game.DeductMoney(2, P(2).mMoney + 500);
            Run("tap GameManager GameManager.EndTurn");
            Wait(3f);
            // Mortgaging the dearer tile 39 alone turns -100 into 100, and tile 1 stays in play.
            Assert.True(TileAt(39).mCard.IsCardInMortgage());
            Assert.True(TileAt(1).mCard.IsCardInPlay());
            Assert.Equal(100, P(1).mMoney);
            Assert.False(P(1).mIsInDebt);

            // Index 2 may still hold the turn while it settles its debt.
            Assert.True(WaitForThePlayersTurn(60) || Game.GetActiveID() == 2);
            for (int i = 0; i < 30 && !P(2).mIsBankrupt; i++) Wait(1f);
            Assert.True(P(2).mIsBankrupt);
            Assert.Equal(Rules.Owner.Banker, TileAt(3).mTileOwner);
            Assert.True(WaitForThePlayersTurn(60) || UI.mWonGameScreen.activeSelf);
            // The bankruptcy is expected to log an error from AI.HandleDebt.
            Assert.Contains("AI.HandleDebt", Errors[0]);
        }

        [Fact]
        public void ThePlayerWhoGoesBankruptSeesTheLostScreen()
        {
            StartGame("StartSingleplayer", 2);
            // 1000 - 1100 leaves the player 100 in debt.
            Game.DeductMoney(0, 1100);
            Run("tap GameManager GameManager.EndTurn");
            Assert.True(WaitForThePlayersTurn(60));
            Assert.True(Game.mBoard.mBoardUI.mBankruptcyOrRepayWindow.activeSelf);
            Run("tap GameManager GameManager.DeclareBankruptcy");
            Assert.True(UI.mLostGameScreen.activeSelf);
            EndGamePlayerProfileHandler standing = UI.mLoseEndGameParent.GetChild(0).GetComponent<EndGamePlayerProfileHandler>();
            // With two players, the first one out stands 2nd.
            Assert.Equal("2nd", standing.mStandingLabel.text);
            Assert.Equal("Alice", standing.mNameLabel.text);
            Assert.False(UI.mLostGameScreen.GetComponent<LostGameController>().mDescription.gameObject.activeSelf);
        }
    }
}
