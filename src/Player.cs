/*
 * Holds one player's money, jail, auction, trade and bankruptcy flags and the list of owned
 * property cards, and answers the questions the game loop and AI ask about them.
 * LoadEligibleProperties picks a check by in-game mode and calls ToggleEligibility(false) on each
 * qualifying tile, which hides that tile's overlay so it can be clicked; tiles that fail are left
 * as they were. Building and selling go through symmetric checks that keep house levels within a
 * colour group even. Other methods value assets against debt, hand everything back to the bank on
 * bankruptcy, and find cards held by other players that share a group or kind with owned ones.
 */
using System.Collections.Generic; // List
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace GARTAREN.Eleven.Monopoly {
    [System.Serializable]
    public class Player {
        public enum Controller { Player, AI };

        public Sprite mPicture;
        public Piece mPiece;
        public int mID;
        public Controller mController;
        /// <summary>
        /// Compared with each card's mOwner when searching for cards held by other players; cards
        /// owned by Game.Owner.Banker are excluded separately.
        /// </summary>
        public Game.Owner mOwner;
        public bool mIsInJail;
        public int mWasInJailTurns;
        public bool mIsInAuction;
        public bool mHasGetOutOfJailChanceCard;
        public bool mHasGetOutOfJailCommunityChestCard;
        public Color mColor;
        public bool mIsBankrupt;
        public bool mIsInDebt;
        public bool mIsInTrade;
        public GameManager mGame;

        public string mName = "Player";
        public int mMoney = 1000;
        /// <summary>
        /// BoughtTile keeps this list free of duplicates; OnBankrupt replaces it with a new empty
        /// list.
        /// </summary>
        public List<Card> mOwnedCards = new List<Card>();

        /// <summary>
        /// Counts calls to HasRecentlyTraded and wraps back to zero on the third.
        /// </summary>
        private int countSinceTrade = 0;
        /// <summary>
        /// Raised by OnAFK and never lowered in this class; IsEligibleForKick compares it with 3.
        /// </summary>
        private int afkCount = 0;

        public Player() { }

        public void LoadProfile(TextMeshProUGUI nameLabel, Image pictureHolder)
        {
            LoadProfileName(nameLabel);
            LoadProfilePicture(pictureHolder);
        }

        /// <summary>
        /// Passed to Card.SetParent when a get-out-of-jail card is moved back to the bank's card
        /// list.
        /// </summary>
        private Vector3 mVectOne = new Vector3(1, 1, 1);

        private void LoadProfileName(TextMeshProUGUI nameLabel)
        {
            nameLabel.text = mName;
        }

        private void LoadProfilePicture(Image profilePicture)
        {
            profilePicture.sprite = mPicture;
        }

        public void BoughtTile(Tile tile)
        {
            // Buying the same tile twice leaves a single entry.
            if (!mOwnedCards.Contains(tile.mCard))
            {
                mOwnedCards.Add(tile.mCard);
            }
        }

        public int GetOwnedCards()
        {
            return mOwnedCards.Count;
        }

        public bool IsAI()
        {
            return mController == Controller.AI;
        }

        public bool IsPlayer()
        {
            return mController == Controller.Player;
        }

        public void LoadEligibleProperties(Game.IngameMode mode)
        {
            Debugger.Log("LoadEligibleProperties", Debugger.Features);

            // The build check ignores this count and loops over colour groups instead; the other
            // three checks walk the first count owned cards.
            int ownedCardCount = mOwnedCards.Count;

            switch (mode)
            {
                case Game.IngameMode.Build:
                    LoadBuildEligibleTiles(ownedCardCount);
                    break;

                case Game.IngameMode.Sell:
                    LoadSellEligibleTiles(ownedCardCount);
                    break;

                case Game.IngameMode.Mortgage:

                    LoadMortgageEligibleTiles(ownedCardCount);
                    break;

                case Game.IngameMode.Redeem:
                    LoadRedeemEligibleTiles(ownedCardCount);
                    break;
            }
        }


        private void LoadBuildEligibleTiles(int count)
        {
            // The parameter is overwritten, so the loop runs once per colour group index, each
            // index cast to Game.Group.
            count = mGame.mBoard.mGroupColors.Length;

            for (int i = 0; i < count; ++i)
            {
                // Only cards reporting IsCardInPlay and not in a trade count toward owning the
                // group, so the group is buildable only when every one of its cards passes both
                // tests.
                var cards = mOwnedCards.FindAll(t => t.mTile.mGroup == (Game.Group)i && t.IsCardInPlay() && !t.IsCardInTrade());

                // Owning all in a group means eligible to build
                if (cards.Count == mGame.mBoard.GetGroupCounts(i))
                {
                    // A card becomes clickable when its house count equals the group minimum and
                    // its hotel object is not shown; for example houses 1, 2, 2 leave only the
                    // first card eligible.
                    foreach (var card in cards)
                    {
                        if (IsHouseBuildSymmetricallyValid(card, cards) && !card.mTile.mHotelObject.activeInHierarchy)
                        {
                            Debug.Log("IsHouseBuildSymmetricallyValid");
                            card.mTile.ToggleEligibility(false);
                        }
                        else
                        {
                            Debug.Log("IsHouseBuildSymmetricallyInvalid");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when this card holds the fewest houses in the group. The minimum starts at
        /// 5 and drops to a card's house count (without the hotel) whenever houses plus hotel is
        /// below the current minimum. E.g. houses 4, 4, 3 give a minimum of 3, so only the 3-house
        /// card passes; houses 4, 4, 4 give 4, so all pass and the next build is a hotel. A hotel
        /// tile keeps 4 houses, so 4 + 1 never beats 5; if every card has a hotel, or the list is
        /// empty, the minimum stays 5 and nothing passes.
        /// </summary>
        public bool IsHouseBuildSymmetricallyValid(Card card, List<Card> groupCards)
        {
            int cardCount = groupCards.Count;
            var minimumHouseCount = 5;

            for (int index = 0; index < cardCount; ++index)
            {
                var hotelCount = groupCards[index].mTile.mHasHotel ? 1 : 0;

                if (groupCards[index].mTile.mHouses + hotelCount < minimumHouseCount)
                {
                    minimumHouseCount = groupCards[index].mTile.mHouses;
                    Debug.Log("new minimum set to " + minimumHouseCount);
                }
            }

            return card.mTile.mHouses == minimumHouseCount;
        }

        private void LoadSellEligibleTiles(int count)
        {
            for (int i = 0; i < count; ++i)
            {
                // Only city tiles that are not in a trade can lose buildings.
                if (mOwnedCards[i].mTile.mTileType == Game.TileTypes.City && !mOwnedCards[i].IsCardInTrade())
                {
                    Game.Group grp = mOwnedCards[i].mTile.mGroup;
                    // Group peers are filtered by in-play state only, so a peer that is in a trade
                    // still counts when comparing building levels.
                    var cards = mOwnedCards.FindAll(t => t.mTile.mGroup == grp && t.IsCardInPlay());

                    if (mOwnedCards[i].IsCardInPlay())
                    {
                        // Even if has hotel, will also need to go through the construction item
                        if (mOwnedCards[i].HasHouses() || mOwnedCards[i].HasHotel())
                        {
                            if (IsHouseSellSymmetricallyValid(mOwnedCards[i], cards))
                            {
                                mOwnedCards[i].mTile.ToggleEligibility(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when this card is at the group's highest building level. Any hotel in the
        /// group raises the maximum to 5, after which only hotel cards match. E.g. houses 3, 2, 3
        /// let both 3-house cards sell; with one hotel among 4-house cards only the hotel card
        /// passes, because the others' mHouses of 4 does not equal 5.
        /// </summary>
        public bool IsHouseSellSymmetricallyValid(Card card, List<Card> groupCards)
        {
            int cardCount = groupCards.Count;
            int maximumHouseCount = 0;

            for (int index = 0; index < cardCount; ++index)
            {
                if (groupCards[index].mTile.mHouses > maximumHouseCount)
                {
                    maximumHouseCount = groupCards[index].mTile.mHouses;
                }

                if (groupCards[index].mTile.mHasHotel)
                {
                    maximumHouseCount = 5;
                }
            }

            return (card.mTile.mHouses == maximumHouseCount) || ((maximumHouseCount == 5) && card.mTile.mHasHotel);
        }

        private void LoadMortgageEligibleTiles(int count)
        {
            Debugger.Log("LoadMortgageEligibleTiles", Debugger.Features);

            for (int i = 0; i < count; ++i)
            {
                Debug.Log("Tile name: " + mOwnedCards[i].name);

                if (mOwnedCards[i].IsCardInPlay())
                {
                    // A card qualifies when it is in play and is either a city without houses or
                    // hotel, or a station or utility; it then also needs
                    // Card.DoGroupCardsHaveHouses() to return true and must be out of any trade.
                    if ((mOwnedCards[i].mTile.mTileType == Game.TileTypes.City
                        && mOwnedCards[i].mTile.mHouses == 0 && !mOwnedCards[i].mTile.mHasHotel)
                        || (mOwnedCards[i].mTile.mTileType == Game.TileTypes.ElectricCompany
                            || mOwnedCards[i].mTile.mTileType == Game.TileTypes.Waterworks
                            || mOwnedCards[i].mTile.mTileType == Game.TileTypes.Station))
                    {
                        if (mOwnedCards[i].DoGroupCardsHaveHouses() && !mOwnedCards[i].IsCardInTrade())
                        {
                            Debug.Log("Enabled");
                            mOwnedCards[i].mTile.ToggleEligibility(false);
                            // Skips the "Disabled" log for a tile that was just enabled.
                            continue;
                        }
                    }
                }

                Debug.Log("Disabled");
            }
        }

        private void LoadRedeemEligibleTiles(int count)
        {
            Debugger.Log("LoadRedeemEligibileTiles", Debugger.Features);

            for (int i = 0; i < count; ++i)
            {
                // Only mortgaged cards outside a trade can be redeemed; every other card is only
                // logged.
                if (mOwnedCards[i].IsCardInMortgage() && !mOwnedCards[i].IsCardInTrade())
                {
                    Debug.Log("Tile name: " + mOwnedCards[i].name);
                    mOwnedCards[i].mTile.ToggleEligibility(false);
                }
                else
                {
                    Debug.Log("Disabled because: mortgage flag - " + mOwnedCards[i].IsCardInMortgage()
                        + "; in trade flag - " + mOwnedCards[i].IsCardInTrade());
                }
            }
        }

        public void ToggleAuctionMode(bool isInAuction)
        {
            mIsInAuction = isInAuction;
        }

        /// <summary>
        /// Sums mHouses over all owned cards, whatever their state. Tile.OnHotelBuilt does not
        /// reset mHouses, so a hotel tile still adds its houses here.
        /// </summary>
        public int GetHouseCount()
        {
            int ownedCardsCount = mOwnedCards.Count;
            int houseCount = 0;

            for (int i = 0; i < ownedCardsCount; ++i)
            {
                houseCount += mOwnedCards[i].mTile.mHouses;
            }

            return houseCount;
        }

        public int GetHotelCount()
        {
            return mOwnedCards.FindAll(t => t.HasHotel()).Count;
        }

        /// <summary>
        /// Counts owned in-play cards of the group and compares that with the size the caller
        /// passes in; cards that are not in play are not counted and so make the result false.
        /// </summary>
        public bool IsOwnerOfAllCardsInGroup(int cardInGroupCount, Game.Group group)
        {
            int ownedCount = 0;

            for (int i = 0, cnt = GetOwnedCards(); i < cnt; ++i)
            {
                if ((group == mOwnedCards[i].mTile.mGroup) && mOwnedCards[i].IsCardInPlay())
                {
                    ++ownedCount;
                }
            }

            return (ownedCount == cardInGroupCount);
        }

        /// <summary>
        /// -1 means no override, in which case the debt is the absolute value of mMoney; any other
        /// value is used as an absolute amount. For every in-play card, wealth adds half the
        /// construction cost per house, another half for a hotel, and half the buyout. E.g.
        /// construction 50, buyout 200, 3 houses gives 3 * 25 + 100 = 175, so a debt of 180 returns
        /// false. Integer division rounds odd costs down, and cards that are not in play add
        /// nothing.
        /// </summary>
        public bool CanRepayDebt(int overloadDebt = -1)
        {
            int debt = overloadDebt == -1 ? Mathf.Abs(mMoney) : Mathf.Abs(overloadDebt);
            int ownedCardCount = GetOwnedCards();
            int wealthValue = 0;

            for (int i = 0; i < ownedCardCount; ++i)
            {
                var card = mOwnedCards[i];
                if (card.IsCardInPlay())
                {
                    var prop = card.mProperty;
                    var houseValue = prop.mConstruction / 2;
                    var mortgageValue = prop.mBuyout / 2;

                    wealthValue += card.mTile.mHouses * houseValue;
                    wealthValue += card.mTile.mHasHotel ? houseValue : 0;
                    wealthValue += mortgageValue;
                }
            }

            Debug.Log("Wealth : " + wealthValue + "; Debt : " + debt);
            return wealthValue >= debt;
        }

        /// <summary>
        /// Returns every owned card to the bank and resets its tile: no houses or hotel, state
        /// InPlay, text opacity restored, and house, hotel, owner and mortgage markers hidden. The
        /// loop expects each tile to have at least four house objects. The list is replaced only
        /// after the foreach, because it is being enumerated there.
        /// </summary>
        public void OnBankrupt()
        {
            foreach (var item in mOwnedCards)
            {
                item.SetOwner(Game.Owner.Banker);
                item.mTile.mHouses = 0;
                item.mTile.mHasHotel = false;
                item.mTile.mTileOwner = Game.Owner.Banker;
                item.SetCardState(Game.CardState.InPlay);
                for (int i = 0; i < 4; ++i)
                {
                    item.mTile.mHousesObjects[i].SetActive(false);
                }
                item.mTile.ResetTileText();
                item.mTile.mHotelObject.SetActive(false);
                item.mTile.mTileOwnerObject.SetActive(false);
                item.mTile.mTileMortgagedIndicator.SetActive(false);
                item.mIsInTrade = false;
            }

            // A held get-out-of-jail card goes back to the bank card list, and the card manager is
            // told it was used.
            if (mHasGetOutOfJailChanceCard)
            {
                mHasGetOutOfJailChanceCard = false;
                var card = mGame.mCardManager.mGetOutOfJailChanceCard;
                card.mIsPlayerOwned = false;
                card.SetParent(mGame.mBoard.mBoardUI.mBankCardList, mVectOne);
                mGame.mCardManager.UsedGetOutOfJailChanceCard();
            }

            if (mHasGetOutOfJailCommunityChestCard)
            {
                mHasGetOutOfJailCommunityChestCard = false;
                var card = mGame.mCardManager.mGetOutOfJailCommunityChestCard;
                card.mIsPlayerOwned = false;
                card.SetParent(mGame.mBoard.mBoardUI.mBankCardList, mVectOne);
                mGame.mCardManager.UsedGetOutOfJailCommunityCard();
            }

            mOwnedCards = new List<Card>();

            // The piece is reparented under the GameManager and hidden rather than destroyed;
            // players without a piece skip this step.
            if (mPiece != null)
            {
                mPiece.pieceTrans.parent = mGame.transform;
                mPiece.pieceObject.SetActive(false);
            }
        }

        /// <summary>
        /// True for 0 to 19 inclusive; negative money returns false.
        /// </summary>
        public bool IsCloseToFallingInDebt()
        {
            return (mMoney < 20) && (mMoney >= 0);
        }

        /// <summary>
        /// Runs the same group scan as LoadBuildEligibleTiles, but returns at the first card that
        /// passes the symmetric check and whose construction cost mMoney covers; unlike the loader,
        /// it does not look at the hotel object.
        /// </summary>
        public bool IsBuildingHousesFeasible()
        {
            int count = mGame.mBoard.mGroupColors.Length;

            for (int i = 0; i < count; ++i)
            {
                var cards = mOwnedCards.FindAll(t => t.mTile.mGroup == (Game.Group)i && t.IsCardInPlay() && !t.IsCardInTrade());

                // Owning all in a group means eligible to build
                if (cards.Count == mGame.mBoard.GetGroupCounts(i))
                {
                    foreach (var card in cards)
                    {
                        if (IsHouseBuildSymmetricallyValid(card, cards)
                            && card.mProperty.mConstruction <= mMoney)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when at least one mortgaged card's redeem value is within current money.
        /// </summary>
        public bool HasRedeemableProperties()
        {
            var redeemCount = mOwnedCards.FindAll(t => t.IsCardInMortgage()
                                                                && t.mProperty.mRedeemValue <= mMoney).Count;

            return (redeemCount > 0);
        }

        /// <summary>
        /// Each call advances the counter, so successive calls return true, true, false and then
        /// repeat; only every third call reports false.
        /// </summary>
        public bool HasRecentlyTraded()
        {
            ++countSinceTrade;

            if (countSinceTrade == 3)
            {
                countSinceTrade = 0;
                return false;
            }

            return true;
        }

        public void OnAFK() { ++afkCount; }

        /// <summary>
        /// True only while OnAFK has been called exactly three times; nothing in this class resets
        /// the count.
        /// </summary>
        public bool IsEligibleForKick()
        {
            return afkCount == 3;
        }



        /// <summary>
        /// For each owned city, station or utility, searches the card manager's full card list for
        /// cards of the same kind (cities must also share the group) held by neither the bank nor
        /// this player. FindAll runs at once, so the captured i refers to the current card. The
        /// same card can be added more than once; the result depends only on whether the count is
        /// non-zero.
        /// </summary>
        public bool IsGroupableCardsOwnedByOtherPlayers()
        {
            Debug.Log("IsGroupableCardsOwnedByOtherPlayers");
            int cardCount = GetOwnedCards();
            List<Card> cards = mGame.mCardManager.mCards;
            Debug.Log("Cards count: " + cards.Count);
            List<Card> cardSubSet = new List<Card>();

            for (int i = 0; i < cardCount; ++i)
            {
                Debug.Log("mOwnedCards[i] Name: " + mOwnedCards[i].name);

                if (mOwnedCards[i].mTile != null)
                {
                    if (mOwnedCards[i].mTile.mTileType == Game.TileTypes.City)
                    {
                        Debug.Log("CityTile: " + mOwnedCards[i].name);

                        // Number of cards of the same group along with ownership outside the player
                        cardSubSet.AddRange(cards.FindAll(t =>
                                                            t != null
                                                            && t.mTile != null
                                                            && t.mTile.mTileType == Game.TileTypes.City
                                                            && t.mTile.mGroup == mOwnedCards[i].mTile.mGroup
                                                            && t != mOwnedCards[i]
                                                            && t.mOwner != Game.Owner.Banker
                                                            && t.mOwner != mOwner));
                    }
                    else if (mOwnedCards[i].mTile.mTileType == Game.TileTypes.Station)
                    {
                        Debug.Log("StationTile: " + mOwnedCards[i].name);
                        cardSubSet.AddRange(cards.FindAll(t =>
                                                            t != null
                                                            && t.mTile != null
                                                            && t.mTile.mTileType == Game.TileTypes.Station
                                                            && t != mOwnedCards[i]
                                                            && t.mOwner != Game.Owner.Banker
                                                            && t.mOwner != mOwner));
                    }
                    else if (mOwnedCards[i].mTile.mTileType == Game.TileTypes.ElectricCompany
                        || mOwnedCards[i].mTile.mTileType == Game.TileTypes.Waterworks)
                    {
                        Debug.Log("Utility: " + mOwnedCards[i].name);
                        cardSubSet.AddRange(cards.FindAll(t =>
                                                            t != null
                                                            && t.mTile != null
                                                            && (t.mTile.mTileType == Game.TileTypes.ElectricCompany
                                                            || t.mTile.mTileType == Game.TileTypes.Waterworks)
                                                            && t != mOwnedCards[i]
                                                            && t.mOwner != Game.Owner.Banker
                                                            && t.mOwner != mOwner));
                    }
                }
            }

            Debug.Log("CardSubSet: " + cardSubSet.Count);
            return cardSubSet.Count > 0;
        }

        /// <summary>
        /// Runs the same search as IsGroupableCardsOwnedByOtherPlayers, but each predicate also
        /// skips cards gathered in earlier iterations, so owning two stations does not list another
        /// player's station twice. Owned cards without a tile are skipped.
        /// </summary>
        public List<Card> GetCardsNeededFromOtherPlayers()
        {
            int cardCount = GetOwnedCards();
            List<Card> cards = mGame.mCardManager.mCards;

            Debug.Log("GetCardsNeededFromOtherPlayers");
            Debug.Log("Cards count: " + cards.Count);

            List<Card> cardSubSet = new List<Card>();

            for (int i = 0; i < cardCount; ++i)
            {
                if (mOwnedCards[i].mTile != null)
                {
                    if (mOwnedCards[i].mTile.mTileType == Game.TileTypes.City)
                    {
                        // Number of cards of the same group along with ownership outside the player
                        cardSubSet.AddRange(cards.FindAll(t =>
                                                            t != null
                                                            && t.mTile != null
                                                            && t.mTile.mTileType == Game.TileTypes.City
                                                            && t.mTile.mGroup == mOwnedCards[i].mTile.mGroup
                                                            && t != mOwnedCards[i]
                                                            && t.mOwner != Game.Owner.Banker
                                                            && t.mOwner != mOwner
                                                            && !cardSubSet.Contains(t)));
                    }
                    else if (mOwnedCards[i].mTile.mTileType == Game.TileTypes.Station)
                    {
                        cardSubSet.AddRange(cards.FindAll(t =>
                                                            t != null
                                                            && t.mTile != null
                                                            && t.mTile.mTileType == Game.TileTypes.Station
                                                            && t != mOwnedCards[i]
                                                            && t.mOwner != Game.Owner.Banker
                                                            && t.mOwner != mOwner
                                                            && !cardSubSet.Contains(t)));
                    }
                    else if (mOwnedCards[i].mTile.mTileType == Game.TileTypes.ElectricCompany
                        || mOwnedCards[i].mTile.mTileType == Game.TileTypes.Waterworks)
                    {
                        cardSubSet.AddRange(cards.FindAll(t =>
                                                            t != null
                                                            && t.mTile != null
                                                            && (t.mTile.mTileType == Game.TileTypes.ElectricCompany
                                                            || t.mTile.mTileType == Game.TileTypes.Waterworks)
                                                            && t != mOwnedCards[i]
                                                            && t.mOwner != Game.Owner.Banker
                                                            && t.mOwner != mOwner
                                                            && !cardSubSet.Contains(t)));
                    }
                }
            }

            Debug.Log("Returned cardSet");
            return cardSubSet;
        }

        public bool NeedsMoney()
        {
            // Below 100 counts as needing money, and that includes negative balances.
            return mMoney < 100;
        }
    }
}
