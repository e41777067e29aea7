/*
 * Tests buying, rent, building, selling and mortgaging in a local game with two players. Tiles are
 * given by board index. Own hands the listed tiles to a player index, and RentPaidLandingOn
 * measures what player 0 pays for one landing. The expected amounts follow from a starting balance
 * of 1000: for example, 940 after buying tile 3 means the site cost 60. The alias lets the Owner
 * values of the Game type be compared even though Game is also a member used in the tests.
 */
using GARTAREN.Eleven.Monopoly;
using UnityEngine.UI;
using Xunit;
using Rules = GARTAREN.Eleven.Monopoly.Game;

namespace Tests
{
    public class PropertyTests : GameTest
    {
        [Fact]
        public void LandingOnABankSiteOffersItAndBuyingMarksTheOwner()
        {
            // A roll of 1 + 2 from the start lands on tile 3, which the bank holds, so both Buy
            // and Auction are offered.
            StartLocalGame(2);
            Roll(1, 2);
            Options options = Game.mCardManager.mOptions;
            Assert.True(Game.mBoard.mBoardUI.mForSaleWindow.activeSelf);
            Assert.True(options.mBuySiteButton.activeSelf && options.mAuctionButton.activeSelf);
            Assert.True(options.mBuySiteButton.GetComponent<Button>().interactable);

            Run("tap GameManager GameManager.BuySite");
            Assert.Equal(940, P(0).mMoney);
            Assert.Equal(Rules.Owner.Player1, TileAt(3).mTileOwner);
            Assert.Contains(TileAt(3).mCard, P(0).mOwnedCards);
            Assert.False(Game.mBoard.mBoardUI.mForSaleWindow.activeSelf);
            Assert.True(options.mTurnComplete.activeSelf);
            NoErrors();
        }

        [Fact]
        public void StationsAndUtilitiesAreBoughtWithTheirOwnButtons()
        {
            StartLocalGame(2);
            // A roll of 2 + 3 lands on station tile 5. After the turn ends, the second player is
            // moved to tile 9 and rolls 1 + 2 onto utility tile 12. The balances show the prices
            // paid: 1000 − 800 = 200 for the station and 1000 − 850 = 150 for the utility.
            Roll(2, 3);
            Assert.True(Game.mCardManager.mOptions.mBuyStationButton.activeSelf);
            Run("tap GameManager GameManager.BuyStation", "tap GameManager GameManager.EndTurn");
            PlacePiece(9);
            Roll(1, 2);
            Assert.True(Game.mCardManager.mOptions.mBuyUtilityButton.activeSelf);
            Run("tap GameManager GameManager.BuyUtility");
            Assert.Equal(Rules.Owner.Player1, TileAt(5).mTileOwner);
            Assert.Equal(Rules.Owner.Player2, TileAt(12).mTileOwner);
            Assert.Equal(800, P(0).mMoney);
            Assert.Equal(850, P(1).mMoney);
        }

        [Fact]
        public void WithoutTheMoneyTheBuyButtonIsDisabled()
        {
            StartLocalGame(2);
            // Taking 950 leaves 50, which is below the 60 price. The Buy button still shows but
            // cannot be pressed.
            Game.DeductMoney(0, 950);
            Roll(1, 2);
            Assert.True(Game.mCardManager.mOptions.mBuySiteButton.activeSelf);
            Assert.False(Game.mCardManager.mOptions.mBuySiteButton.GetComponent<Button>().interactable);
        }

        /// <summary>
        /// Places the active piece die1 + die2 tiles before the target, rolls onto the target, and
        /// returns how much player 0's money fell. The result is player 0's rent only while player
        /// 0 is the one moving.
        /// </summary>
        int RentPaidLandingOn(int tile, int die1, int die2)
        {
            PlacePiece(tile - die1 - die2);
            int before = P(0).mMoney;
            Roll(die1, die2);
            Assert.Equal(tile, Active.mPiece.GetTileID());
            return before - P(0).mMoney;
        }

        [Fact]
        public void SiteRentIsBaseDoubledForTheWholeGroupThenByHousesAndHotel()
        {
            StartLocalGame(2);
            // Owning two tiles of the group gives a rent of 6 on tile 8. Owning all three doubles
            // it to 12.
            Own(1, 6, 8);
            Assert.Equal(6, RentPaidLandingOn(8, 1, 2));
            Own(1, 9);
            Assert.Equal(12, RentPaidLandingOn(8, 1, 2));
            // The expected balance reads as 1000, less 320 for the three sites handed over by Own,
            // plus the 6 + 12 received in rent.
            Assert.Equal(1000 - 320 + 18, P(1).mMoney);
            Game.OnBuildHousesAndHotel(TileAt(8), 8, 50, 50, 1, false, 1);
            Game.OnBuildHousesAndHotel(TileAt(8), 8, 50, 50, 1, false, 1);
            // Two houses raise the rent to 90. Two more houses, then the hotel call with a zero
            // house cost, raise it to 550.
            Assert.Equal(90, RentPaidLandingOn(8, 1, 2));
            Game.OnBuildHousesAndHotel(TileAt(8), 8, 50, 50, 1, false, 1);
            Game.OnBuildHousesAndHotel(TileAt(8), 8, 50, 50, 1, false, 1);
            Game.OnBuildHousesAndHotel(TileAt(8), 8, 0, 50, 0, true, 1);
            Assert.True(TileAt(8).mHasHotel);
            Assert.Equal(550, RentPaidLandingOn(8, 1, 2));
        }

        [Fact]
        public void StationRentGrowsWithTheStationsOwnedAndUtilitiesTakeFourOrTenTimesTheRoll()
        {
            StartLocalGame(2);
            Own(1, 5);
            // One station takes 25, and three stations (5, 15, 25) take 100. A roll of 3 + 4 = 7
            // on a utility costs 4 × 7 = 28 with one utility owned and 10 × 7 = 70 with both.
            Assert.Equal(25, RentPaidLandingOn(5, 1, 2));
            Own(1, 15, 25);
            Assert.Equal(100, RentPaidLandingOn(5, 1, 2));
            Own(1, 12);
            Assert.Equal(4 * 7, RentPaidLandingOn(12, 3, 4));
            Own(1, 28);
            Assert.Equal(10 * 7, RentPaidLandingOn(12, 3, 4));
        }

        [Fact]
        public void NoRentIsPaidOnAMortgagedSiteOrOnOnesOwn()
        {
            StartLocalGame(2);
            Own(1, 8);
            Game.OnMortgageCard(TileAt(8), 1);
            // Landing on the mortgaged tile 8 costs nothing, and so does landing on tile 3 once
            // player 0 owns it.
            Assert.Equal(0, RentPaidLandingOn(8, 1, 2));
            Own(0, 3);
            Assert.Equal(0, RentPaidLandingOn(3, 1, 2));
        }

        [Fact]
        public void BuildingIsOfferedOnWholeGroupsOnlyAndEvenly()
        {
            StartLocalGame(2);
            Own(0, 1, 3, 6, 8);
            // In build mode the overlay covers tiles that cannot be built on. Tiles 1 and 3 form a
            // whole group and stay open. Tile 6 is covered because tile 9 of its group is not
            // owned.
            Run("tap GameManager GameManager.BuildMode");
            Assert.False(TileAt(1).mTileOverlay.activeSelf);
            Assert.False(TileAt(3).mTileOverlay.activeSelf);
            Assert.True(TileAt(6).mTileOverlay.activeSelf);

            int money = P(0).mMoney;
            // One house on tile 1 costs 50 and covers tile 1 until tile 3 catches up, so a second
            // tap on tile 1 adds nothing.
            Run("tap 1 Tile.OnClick");
            Assert.Equal(1, TileAt(1).mHouses);
            Assert.Equal(money - 50, P(0).mMoney);
            Assert.True(TileAt(1).mTileOverlay.activeSelf);
            Run("tap 1 Tile.OnClick");
            Assert.Equal(1, TileAt(1).mHouses);

            // Seven alternating taps starting on tile 3 (3, 1, 3, 1, 3, 1, 3) bring both tiles to
            // 4 houses. The next tap on tile 3 builds the hotel, for 9 × 50 spent in all. Tile 3
            // is then covered, and tile 1 is open for its own hotel.
            for (int i = 0; i < 7; i++) Run("tap " + (i % 2 == 0 ? 3 : 1) + " Tile.OnClick");
            Assert.Equal(4, TileAt(1).mHouses);
            Assert.Equal(4, TileAt(3).mHouses);
            Run("tap 3 Tile.OnClick");
            Assert.True(TileAt(3).mHasHotel);
            Assert.True(TileAt(3).mHotelObject.activeSelf);
            Assert.Equal(money - 9 * 50, P(0).mMoney);
            Assert.True(TileAt(3).mTileOverlay.activeSelf);
            Assert.False(TileAt(1).mTileOverlay.activeSelf);
            NoErrors();
        }

        [Fact]
        public void SellingGoesBackEvenlyAtHalfTheBuildingCost()
        {
            StartLocalGame(2);
            Own(0, 1, 3);
            for (int i = 0; i < 4; i++)
            {
                // Both tiles get 4 houses, and tile 3 also gets a hotel. This is the starting
                // point for selling.
                Game.OnBuildHousesAndHotel(TileAt(1), 1, 50, 50, 1, false, 0);
                Game.OnBuildHousesAndHotel(TileAt(3), 3, 50, 50, 1, false, 0);
            }
            Game.OnBuildHousesAndHotel(TileAt(3), 3, 0, 50, 0, true, 0);
            int money = P(0).mMoney;

            Run("tap GameManager GameManager.SellMode");
            // In sell mode tile 1 is covered, because the hotel on tile 3 has to go first. Selling
            // the hotel returns 25, half of 50, and leaves 4 houses.
            Assert.True(TileAt(1).mTileOverlay.activeSelf);
            Assert.False(TileAt(3).mTileOverlay.activeSelf);
            Run("tap 3 Tile.OnClick");
            Assert.False(TileAt(3).mHasHotel);
            Assert.Equal(4, TileAt(3).mHouses);
            Assert.Equal(money + 25, P(0).mMoney);
            // Of the two taps on tile 1, only the first sells a house, since tile 3 must go down
            // first. The total gain is 25 + 25 + 25 = 75.
            Run("tap 1 Tile.OnClick", "tap 1 Tile.OnClick");
            Assert.Equal(3, TileAt(1).mHouses);
            Run("tap 3 Tile.OnClick");
            Assert.Equal(3, TileAt(3).mHouses);
            Assert.Equal(money + 75, P(0).mMoney);
        }

        [Fact]
        public void BuildingWithoutTheMoneyOpensTheInsufficientFundsWindow()
        {
            StartLocalGame(2);
            Own(0, 37, 39);
            // Cash is cut to exactly 150. The build tap on tile 39 adds no house, takes no money,
            // and opens the insufficient-funds window.
            Game.DeductMoney(0, P(0).mMoney - 150);
            Run("tap GameManager GameManager.BuildMode", "tap 39 Tile.OnClick");
            Assert.Equal(0, TileAt(39).mHouses);
            Assert.True(Game.mBoard.mBoardUI.mInsufficientMoneyWindow.activeSelf);
            Assert.Equal(150, P(0).mMoney);
        }

        [Fact]
        public void MortgagingPaysHalfThePriceAndRedeemingCostsTenPercentMore()
        {
            StartLocalGame(2);
            Own(0, 6, 39);
            int money = P(0).mMoney;
            Run("tap GameManager GameManager.MortgageMode");
            Assert.False(TileAt(39).mTileOverlay.activeSelf);
            // Mortgaging tile 39 pays 200 and marks the tile. Redeeming it costs 220, which is the
            // 200 plus ten percent. In redeem mode only mortgaged tiles are left open, so tile 6
            // is covered.
            Run("tap 39 Tile.OnClick");
            Assert.Equal(money + 200, P(0).mMoney);
            Assert.True(TileAt(39).mCard.IsCardInMortgage());
            Assert.True(TileAt(39).mTileMortgagedIndicator.activeSelf);
            Assert.True(TileAt(39).mTileOverlay.activeSelf);

            Run("tap GameManager GameManager.RedeemMode");
            Assert.False(TileAt(39).mTileOverlay.activeSelf);
            Assert.True(TileAt(6).mTileOverlay.activeSelf);
            Run("tap 39 Tile.OnClick");
            Assert.Equal(money + 200 - 220, P(0).mMoney);
            Assert.True(TileAt(39).mCard.IsCardInPlay());
            Assert.False(TileAt(39).mTileMortgagedIndicator.activeSelf);
            NoErrors();
        }

        [Fact]
        public void HousesMustBeSoldBeforeASiteOfTheGroupIsMortgaged()
        {
            StartLocalGame(2);
            Own(0, 1, 3, 5);
            // A house on tile 1 covers both tiles of its group in mortgage mode. Station tile 5,
            // outside that group, stays open.
            Game.OnBuildHousesAndHotel(TileAt(1), 1, 50, 50, 1, false, 0);
            Run("tap GameManager GameManager.MortgageMode");
            Assert.True(TileAt(1).mTileOverlay.activeSelf);
            Assert.True(TileAt(3).mTileOverlay.activeSelf);
            Assert.False(TileAt(5).mTileOverlay.activeSelf);
        }
    }
}
