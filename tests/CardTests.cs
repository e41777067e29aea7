/*
 * Checks Chance and Community Chest cards by setting the deck order with OnTop, then either
 * landing on a card tile or calling the draw handlers directly through Draw. Each case compares a
 * player's money, piece tile or jail flags before and after, waiting long enough for the card to
 * play out. Tables of card ids with the expected money change or destination let one test cover
 * many cards in a row for the same player.
 */
using GARTAREN.Eleven.Monopoly;
using Xunit;

namespace Tests
{
    public class CardTests : GameTest
    {
        /// <summary>
        /// Skips the dice and the landing: the chosen card goes to the top of its deck and the draw
        /// handler is called for the active player's piece with null as its second argument. The
        /// five-second wait lets the card finish before the caller asserts.
        /// </summary>
        void Draw(bool chance, int id)
        {
            if (chance)
            {
                OnTop(Game.mCardManager.mChanceCards, id);
                Game.OnChanceDraw(Active.mPiece, null);
            }
            else
            {
                OnTop(Game.mCardManager.mCommunityChestCards, id);
                Game.OnCommunityChestDraw(Active.mPiece, null);
            }
            Wait(5f);
        }

        [Fact]
        public void LandingOnChanceOrCommunityChestDrawsTheTopCard()
        {
            StartLocalGame(3);
            // Card 6 is put on top and the piece placed at 4, so a roll of 3 lands on tile 7. The
            // asserted 1100 and a deck of 15 show the card was drawn and paid 100.
            OnTop(Game.mCardManager.mChanceCards, 6);
            PlacePiece(4);
            Roll(1, 2);
            Assert.True(Game.mBoard.mBoardNotifications.mChance.mObject.activeSelf);
            Wait(2f);
            Assert.Equal(1100, P(0).mMoney);
            Assert.Equal(15, Game.mCardManager.mChanceCards.Count);
            Assert.True(Game.mCardManager.mOptions.mTurnComplete.activeSelf);

            Run("tap GameManager GameManager.EndTurn");
            // Player 1 moves from 14 to 17. Card 1 adds 20 to player 1 and takes 10 from each
            // other player (1100 - 10 = 1090, 1000 - 10 = 990).
            OnTop(Game.mCardManager.mCommunityChestCards, 1);
            PlacePiece(14);
            Roll(1, 2);
            Wait(2f);
            Assert.Equal(1020, P(1).mMoney);
            Assert.Equal(1090, P(0).mMoney);
            Assert.Equal(990, P(2).mMoney);
            NoErrors();
        }

        [Fact]
        public void MoneyCardsPayOrCharge()
        {
            StartLocalGame(2);
            // Each entry is (from the Chance deck, card id, expected change to player 0's money).
            // Money carries over between draws, so each check compares against the amount read
            // just before that draw.
            var cards = new (bool chance, int id, int change)[]
            {
                (true, 2, 50), (true, 6, 100), (true, 9, -15), (true, 11, -150), (true, 13, 150), (true, 14, -20),
                (false, 0, 200), (false, 3, 10), (false, 5, -50), (false, 6, -100), (false, 7, -50), (false, 8, 100),
                (false, 9, 50), (false, 10, 25), (false, 12, 20), (false, 15, 100)
            };
            foreach (var card in cards)
            {
                int before = P(0).mMoney;
                Draw(card.chance, card.id);
                Assert.Equal(before + card.change, P(0).mMoney);
            }
            NoErrors();
        }

        [Fact]
        public void MoveCardsTakeThePieceThereAndPaySalaryPastGo()
        {
            StartLocalGame(2);
            // Each entry gives the starting tile, the card, the tile it should end on and the
            // money change. The 200 appears where the move ends past tile 0, such as 36 to 15.
            // Pairs like 22 to 19 and 17 to 1 expect no change.
            var cards = new (bool chance, int id, int from, int to, int change)[]
            {
                (true, 0, 7, 0, 200), (true, 1, 36, 15, 200), (true, 5, 7, 24, 0), (true, 7, 22, 19, 0),
                (true, 12, 22, 39, 0), (true, 15, 36, 11, 200), (false, 4, 33, 0, 200), (false, 14, 17, 1, 0)
            };
            foreach (var card in cards)
            {
                PlacePiece(card.from);
                int before = P(0).mMoney;
                Draw(card.chance, card.id);
                Assert.Equal(card.to, P(0).mPiece.GetTileID());
                Assert.Equal(before + card.change, P(0).mMoney);
            }
            // Card 7 again, this time from tile 7: three tiles back is tile 4. The 200 charged
            // matches the tax paid on tile 4 in JailTests.
            PlacePiece(7);
            int money = P(0).mMoney;
            Draw(true, 7);
            Assert.Equal(4, P(0).mPiece.GetTileID());
            Assert.Equal(money - 200, P(0).mMoney);
        }

        [Fact]
        public void JailCardsSendToJailOrAreKeptUntilUsed()
        {
            StartLocalGame(2);
            PlacePiece(7);
            // Card 8 puts player 0 in jail with the piece on tile 10.
            Draw(true, 8);
            Assert.True(P(0).mIsInJail);
            Assert.Equal(10, P(0).mPiece.GetTileID());

            // Card 10 stays with the player, so a refill must leave it out of the deck while the
            // player holds it.
            Draw(true, 10);
            Assert.True(P(0).mHasGetOutOfJailChanceCard);
            Game.mCardManager.RefillChanceCards();
            Assert.DoesNotContain(Game.mCardManager.mGetOutOfJailChanceCard, Game.mCardManager.mChanceCards);

            // Switches the active player by hand because PlacePiece and Draw both act on the
            // active player. The Community Chest jail cards are therefore tested on player 1.
            Game.SetActiveID(1);
            PlacePiece(33);
            Draw(false, 13);
            Assert.True(P(1).mIsInJail);
            Draw(false, 11);
            Assert.True(P(1).mHasGetOutOfJailCommunityChestCard);
        }

        [Fact]
        public void RepairsChargeForEveryHouseAndHotel()
        {
            StartLocalGame(2);
            // Player 0 buys tiles 1 and 3. Tile 1 gets one house, and tile 3 gets four houses
            // followed by a call with 0 and true that adds the hotel.
            Own(0, 1, 3);
            Game.OnBuildHousesAndHotel(TileAt(1), 1, 50, 50, 1, false, 0);
            for (int i = 0; i < 4; i++) Game.OnBuildHousesAndHotel(TileAt(3), 3, 50, 50, 1, false, 0);
            Game.OnBuildHousesAndHotel(TileAt(3), 3, 0, 50, 0, true, 0);
            int money = P(0).mMoney;
            Draw(true, 3);
            // The expected charges are written as sums, 40 + 115 for card 3 and 25 + 100 for card
            // 4. The second check includes the first charge.
            Assert.Equal(money - (40 + 115), P(0).mMoney);
            Draw(true, 4);
            Assert.Equal(money - (40 + 115) - (25 + 100), P(0).mMoney);
        }

        [Fact]
        public void TheTenFineCardIsPaidOrAChanceIsTaken()
        {
            StartLocalGame(2);
            // Card 2 opens a choice window with both buttons, which stays open until one is
            // tapped. Paying takes 10 (1000 - 10 = 990).
            OnTop(Game.mCardManager.mCommunityChestCards, 2);
            PlacePiece(14);
            Roll(1, 2);
            Wait(2f);
            Assert.True(Game.mBoard.mBoardUI.mPayOrTakeChanceWindow.activeSelf);
            Assert.True(Game.mCardManager.mOptions.mPayFineButton.activeSelf);
            Assert.True(Game.mCardManager.mOptions.mTakeAChance.activeSelf);
            Run("tap GameManager GameManager.PayCC10Fine");
            Assert.Equal(990, P(0).mMoney);
            Assert.False(Game.mBoard.mBoardUI.mPayOrTakeChanceWindow.activeSelf);
            Assert.True(Game.mCardManager.mOptions.mTurnComplete.activeSelf);

            Run("tap GameManager GameManager.EndTurn");
            // Both decks are set before the move, so taking a chance draws Chance card 13. The
            // asserted 1150 shows it pays player 1 150.
            OnTop(Game.mCardManager.mCommunityChestCards, 2);
            OnTop(Game.mCardManager.mChanceCards, 13);
            PlacePiece(14);
            Roll(1, 2);
            Wait(2f);
            Run("tap GameManager GameManager.TakeAChance");
            Wait(3f);
            Assert.Equal(1150, P(1).mMoney);
            Assert.True(Game.mCardManager.mOptions.mTurnComplete.activeSelf);
            NoErrors();
        }
    }
}
