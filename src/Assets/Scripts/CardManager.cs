/*
 * Builds and manages every card in a Monopoly-style board game: a title-deed or tax card for each
 * board tile, plus Chance and Community Chest decks read from JSON text resources. InitCards sets
 * things up in a fixed order. It creates the random generator and hides the UI, then builds the
 * tile cards, then both decks, and finally shuffles the decks on the instance allowed to shuffle.
 * Tile cards sit in mCards at the same index as their tile, and the preview, mortgage and cost
 * lookups rely on that. Each deck is drawn from index 0; drawn cards go to a used pile until a
 * refill appends them back. The rest of the class drives the card preview panel and the buy,
 * auction and other option buttons.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using SimpleJSON;
using TMPro;
using UnityEngine;

namespace GARTAREN.Eleven.Monopoly {
    public class CardManager : MonoBehaviour {

        /// <summary>
        /// Reference to the game board object.
        /// </summary>
        public GameManager mGame;
        public PlayerCardsController mPlayerCardsController;
        public Options mOptions;
        public CardPrefabs mCardPrefabs;

        /// <summary>
        /// List of all card objects.
        /// </summary>
        public List<Card> mCards;
        public List<GameObject> mCardsObject;

        public List<Card> mChanceCards;
        public List<Card> mCommunityChestCards;
        public Card mGetOutOfJailChanceCard;
        public Card mGetOutOfJailCommunityChestCard;

        /// <summary>
        /// Discard piles for drawn cards, kept apart from the draw decks until RefillChanceCards or
        /// RefillCommunityCards moves them back.
        /// </summary>
        List<Card> mUsedChanceCards = new List<Card>();
        List<Card> mUsedCommunityChestCards = new List<Card>();

        private System.Random r;
        public GameObject mClosePreviewButton;

        /// <summary>
        /// Scale values handed to Card.SetParent when a card is previewed; which one is used
        /// depends on the skin.
        /// </summary>
        Vector2 mVectTwo        = new Vector2(2f, 2f);
        Vector2 mVectZero       = new Vector2(0f, 0f);
        Vector2 mVectTwoAndHalf = new Vector2(2.5f, 2.5f);

        public CardManager() {

        }

        /// <summary>
        /// Start the Card Manager Script.
        /// </summary>
        public void StartCardManager() {
            // The generator has to exist before ShuffleCards runs, which is why InitCards calls
            // this method first.
            r = new System.Random();

            HidePreviewCard();
            HideTileOptions();
        }

        /// <summary>
        /// Initialize the cards for use in-game.
        /// </summary>
        public void InitCards() {
            StartCardManager();
            InitPropertyCards();
            InitChanceCards();
            InitCommunityChestCards();

            // Shuffling happens only in local multiplayer, in singleplayer, or on the online
            // master client. Other online clients keep the decks in file order here.
            if (mGame.IsLocalMultiplayer() || (mGame.IsOnlineMultiplayer() && mGame.mPhoton.IsMasterClient()) || mGame.IsSingleplayer())
            {
                ShuffleCards();
            }
        }

        /// <summary>
        /// Loops over every tile index and adds exactly one mCards entry per tile, null included.
        /// This keeps mCards[i] matched to tile i, as long as mCards starts empty.
        /// </summary>
        void InitPropertyCards() {
            int numTiles = mGame.NumberOfTiles();
            Board board  = mGame.mBoard;

            for(int i = 0; i < numTiles; i++) {
                Color tileColor = Color.white;
                // Tiles without a color component fall back to white.
                if (board.mTiles[i] != null && board.mTiles[i].mTileColor != null) tileColor = board.mTiles[i].mTileColor.color;

                mGame.mBoard.LinkCardToTile(i, GenerateCard(i, tileColor, Game.Owner.Banker));

                if(board.mTiles[i].mCard != null){
                    // Attaches the tile's Property to the card. Later code reads it, for example
                    // the cost lookups and mortgage calls.
                    board.mTiles[i].mCard.mProperty = mGame.GetProperty(i);
                }
            }
        }

        void InitChanceCards() {
            // Picks the Business or Monopoly JSON resource based on the skin. The file must have a
            // "ChanceCards" array whose elements carry a "Description" string.
            TextAsset chanceDatabase   = MonopolyConstants.Skin == MonopolyConstants.Skins.Business ? (TextAsset)Resources.Load("Business_Chance") : (TextAsset)Resources.Load("Monopoly_Chance");
            JSONNode root              = JSON.Parse(chanceDatabase.text);
            JSONArray cards            = root["ChanceCards"].AsArray;
            int size                   = cards.Count;
            Card cardComponent         = null;

            for(int i = 0; i < size; i++) {
                cardComponent          = mPlayerCardsController.GenerateCard(mCardPrefabs.mChancePrefab).GetComponent<Card>();

                cardComponent.tileName.text = cards[i]["Description"];
                cardComponent.mCardID  = i;
                cardComponent.name     = "Chance" + i;
                // The card at JSON index 10 is also stored as the Chance get-out-of-jail card.
                // UsedChanceCard recognises it by that same ID.
                if(i == 10) mGetOutOfJailChanceCard = cardComponent;
                mChanceCards.Add(cardComponent);
            }
        }

        void InitCommunityChestCards() {
            TextAsset communityChestDatabase = MonopolyConstants.Skin == MonopolyConstants.Skins.Business ? (TextAsset)Resources.Load("Business_CommunityChest") : (TextAsset)Resources.Load("Monopoly_CommunityChest");
            JSONNode   root                  = JSON.Parse(communityChestDatabase.text);
            JSONArray  cards                 = root["CommunityChestCards"].AsArray;
            int        size                  = cards.Count;
            Card       cardComponent         = null;

            for(int i = 0; i < size; i++) {
                cardComponent          = mPlayerCardsController.GenerateCard(mCardPrefabs.mCommunityPrefab).GetComponent<Card>();

                cardComponent.tileName.text = cards[i]["Description"];
                cardComponent.mCardID       = i;
                cardComponent.name          = "CommunityChest" + i;
                // Same as for Chance, but the Community Chest get-out-of-jail card is at index 11.
                if (i == 11) mGetOutOfJailCommunityChestCard = cardComponent;
                mCommunityChestCards.Add(cardComponent);
            }
        }

        // fisher-yates
        void ShuffleCards()
        {
            ShuffleChanceCards();
            ShuffleCommunityChestCards();
        }

        /// <summary>
        /// Fisher-Yates over the first 16 entries, so the deck must hold at least 16 cards or
        /// indexing throws. r.Next(i, n) returns a value from i to n-1. At i = 0, k can be 0 to 15;
        /// at i = 15, k is always 15, so that step swaps the card with itself.
        /// </summary>
        void ShuffleChanceCards()
        {
            int     n = 16;
            int     k;
            Card   tmp;
            for (int i = 0; i < n; ++i )
            {
                k = r.Next(i, n);
                tmp = mChanceCards[k];
                mChanceCards[k] = mChanceCards[i];
                mChanceCards[i] = tmp;
            }
        }

        void ShuffleCommunityChestCards()
        {
            // Same fixed count of 16 as the Chance shuffle.
            int     n = 16;
            int     k;
            Card   tmp;
            for (int i = 0; i < n; ++i )
            {
                k = r.Next(i, n);
                tmp = mCommunityChestCards[k];
                mCommunityChestCards[k] = mCommunityChestCards[i];
                mCommunityChestCards[i] = tmp;
            }
        }

        /// <summary>
        /// Generate a card. 
        /// </summary>
        /// <param name="ID">Index</param>
        /// <param name="tileColor">The color of the tile.</param>
        /// <param name="owner">The owner of the tile.</param>
        public Card GenerateCard(int ID, Color tileColor, Game.Owner owner) {
            GameObject  cardObject    = null;
            Card        cardComponent = null;
            // Tile types not covered by the switch leave cardObject and cardComponent null.
            // OnCardGenerated still records that null entry.
            Property    property      = mGame.GetProperty(ID);

            switch(property.mType) {
                case Game.TileTypes.City:
                    cardObject          = mPlayerCardsController.GenerateCard(mCardPrefabs.mCityCardPrefab);
                    cardComponent       = cardObject.GetComponent<Card>();
                    cardComponent.LoadCityProperties(property.mName, tileColor, property.mRentValues, property.mConstruction, property.mBuyout, ID);
                    break;
                case Game.TileTypes.Station:
                    cardObject          = mPlayerCardsController.GenerateCard(mCardPrefabs.mStationCardPrefab);
                    cardComponent       = cardObject.GetComponent<Card>();
                    cardComponent.LoadStationProperties(property.mName, property.mRentValues, property.mBuyout);
                    break;
                case Game.TileTypes.ElectricCompany:
                    cardObject          = mPlayerCardsController.GenerateCard(mCardPrefabs.mElectricCompanyPrefab);
                    cardComponent       = cardObject.GetComponent<Card>();
                    // Integer division: a buyout of 150 passes 75, and 151 also passes 75.
                    cardComponent.LoadElectricProperties(property.mBuyout / 2);
                    break;
                case Game.TileTypes.Waterworks:
                    cardObject          = mPlayerCardsController.GenerateCard(mCardPrefabs.mWaterworksCompanyPrefab);
                    cardComponent       = cardObject.GetComponent<Card>();
                    cardComponent.LoadWaterworksProperties(property.mBuyout / 2);
                    break;
                case Game.TileTypes.IncomeTax:
                    cardObject          = mPlayerCardsController.GenerateCard(mCardPrefabs.mIncomeTaxPrefab);
                    cardComponent       = cardObject.GetComponent<Card>();
                    // The tax amount is copied from the text already shown on the tile, not taken
                    // from the Property.
                    cardComponent.LoadTaxProperties("INCOME TAX", mGame.mBoard.mTiles[ID].mTileValue.text);
                    break;
                case Game.TileTypes.SuperTax:
                    cardObject          = mPlayerCardsController.GenerateCard(mCardPrefabs.mSuperTaxPrefab);
                    cardComponent       = cardObject.GetComponent<Card>();
                    cardComponent.LoadTaxProperties("SUPER TAX", mGame.mBoard.mTiles[ID].mTileValue.text);
                    break;
            }

            OnCardGenerated(cardObject, cardComponent, ID);
            return cardComponent;
        }

        /// <summary>
        /// On card generated with successful configuration.
        /// </summary>
        void OnCardGenerated(GameObject cardObject, Card card, int cardIndex)
        {
            if (card != null)
            {
                // The GameObject is renamed to its tile index, for example "12". The card then
                // gets its ID, a reference to its own object, Banker ownership and the game
                // reference.
                cardObject.name = string.Empty + cardIndex;
                card.SetCardID(cardIndex);
                card.tileObject = cardObject; // ref to the gameobj itself
                card.SetOwner(Game.Owner.Banker);
                card.mGame = mGame;
            }
            // Added even when card is null, so list positions stay aligned with tile indices.
            mCards.Add(card);
            mCardsObject.Add(cardObject);
        }

        /// <param name="ID">Card index</param>
        /// <param name="tileColor">The color of the tile.</param>
        /// <param name="owner">Title deed owner.</param>
        /// <param name="isPreviewMode">Displays status or buy options. If true, shows status options.</param>
        public void PreviewCard(int ID, Color tileColor, Game.Owner owner, bool isPreviewMode) {
            // Clears any card already in the preview parent, so only one card is previewed at a
            // time.
            ClosePreview();

            Property property = mGame.GetProperty(ID);

            if (mCards[ID] == null) return;
            // Tiles 4 and 38 keep their existing tileName text; every other card has it reset to
            // the property name.
            if ((ID != 4) && (ID != 38)) mCards[ID].tileName.text = property.mName;
            // The Business skin passes (2, 2) and any other skin passes (2.5, 2.5).
            if (MonopolyConstants.Skin == MonopolyConstants.Skins.Business) mCards[ID].SetParent(mGame.mBoard.mBoardUI.mPreviewParent, mVectTwo);
            else mCards[ID].SetParent(mGame.mBoard.mBoardUI.mPreviewParent, mVectTwoAndHalf);

            // Trade markers are hidden before display. Any exception while doing this is
            // swallowed, so the preview still finishes.
            try
            {
                if (mCards[ID].inComingTrade.activeInHierarchy == true)
                {
                    mCards[ID].inComingTrade.SetActive(false);
                }

                if (mCards[ID].outGoingTrade.activeInHierarchy == true)
                {
                    mCards[ID].outGoingTrade.SetActive(false);
                }
            }
            catch (Exception)
            {
            }

            // In preview mode the close button and the card's backdrop, if it has one, are shown.
            // Otherwise the backdrop is hidden.
            if (isPreviewMode) {
                mClosePreviewButton.SetActive(true);

                if (mCards[ID].mPreviewBackdrop != null) mCards[ID].mPreviewBackdrop.SetActive(true);
            }
            else
            {
                if (mCards[ID].mPreviewBackdrop != null) mCards[ID].mPreviewBackdrop.SetActive(false);
            }
        }

        public void ClosePreview() {
            HidePreviewCard();

            mClosePreviewButton.SetActive(false);
        }

        /// <summary>
        /// Sets the card's state to mortgage.
        /// </summary>
        public void MortgageCard(Card card, int ID) {
            card.SetCardState(Game.CardState.InMortgage);
            // The game is notified after the state change and receives the property's name, its
            // mortgage value and the tile ID.
            mGame.OnMortgagedCard(card.mProperty.mName, card.mProperty.mMortgageValue, ID);
        }

        /// <summary>
        /// Redeems the card.
        /// </summary>
        public void RedeemCard(Card card, int ID) {
            card.SetCardState(Game.CardState.InPlay);
            // Tile eligibility is switched off before the game is told about the redemption and
            // its redeem value.
            mGame.mBoard.ToggleTilesEligibility(false);
            mGame.OnRedeemedCard(card.mProperty.mName, card.mProperty.mRedeemValue, ID);
        }

        public void Hide()
        {
            HidePreviewCard();
            HideTileOptions();
        }

        public void HidePreviewCard() {
            Transform       oldParent = mGame.mBoard.mBoardUI.mPreviewParent;
            Transform       newParent = mGame.mBoard.mBoardUI.mHiddenParent;

            // Always takes child 0, because reparenting removes that child from oldParent and the
            // next one moves up to index 0.
            while(oldParent.childCount > 0) {
                oldParent.GetChild(0).SetParent(newParent);
            }

            mClosePreviewButton.SetActive(false);
        }

        public void OnShowTileOptions(Piece piece, Tile tile, Game.TileTypes tileType) {
            // Earlier buttons are cleared first. Then one buy button is shown based on the tile
            // type. The auction button is shown for every type, including ones that get no buy
            // button.
            HideTileOptions();

            // Generic Tiles.
            if (tileType == Game.TileTypes.City) {
                PullUpCityTileOptions  (tile);
            }
            else if (tileType == Game.TileTypes.Station) {
                PullUpStationTileOptions(tile);
            }
            else if ((tileType == Game.TileTypes.ElectricCompany) ||
                    (tileType == Game.TileTypes.Waterworks)) {
                PullUpEEWWTileOptions(tile);
            }

            mOptions.mAuctionButton.SetActive(true);
        }

        void PullUpCityTileOptions(Tile tile) {
            mOptions.mBuySiteButton.SetActive(true);

            // Equal money counts as enough. With 200 against a buyout of 200 the button is
            // enabled; with 199 it is disabled and its label is dimmed to 0.5 alpha.
            bool hasEnoughMoney = mGame.mPlayers[mGame.GetActiveID()].mMoney >= tile.mCard.mProperty.mBuyout;
            mOptions.mBuySiteButton.GetComponent<UnityEngine.UI.Button>().interactable = hasEnoughMoney;
            mOptions.mBuySiteButton.GetComponentInChildren<TextMeshProUGUI>().alpha    = hasEnoughMoney ? 1.0f : 0.5f;

            // The sale window shows the tile's displayed value text, not the numeric buyout.
            mGame.mBoard.mBoardUI.mForSaleCost.text = tile.mTileValue.text;
        }

        void PullUpStationTileOptions(Tile tile) {
            mOptions.mBuyStationButton.SetActive(true);

            bool hasEnoughMoney = mGame.mPlayers[mGame.GetActiveID()].mMoney >= tile.mCard.mProperty.mBuyout;
            mOptions.mBuyStationButton.GetComponent<UnityEngine.UI.Button>().interactable = hasEnoughMoney;
            mOptions.mBuyStationButton.GetComponentInChildren<TextMeshProUGUI>().alpha    = hasEnoughMoney ? 1.0f : 0.5f;

            mGame.mBoard.mBoardUI.mForSaleCost.text = tile.mTileValue.text;
        }

        void PullUpEEWWTileOptions(Tile tile) {
            mOptions.mBuyUtilityButton.SetActive(true);

            bool hasEnoughMoney = mGame.mPlayers[mGame.GetActiveID()].mMoney >= tile.mCard.mProperty.mBuyout;
            mOptions.mBuyUtilityButton.GetComponent<UnityEngine.UI.Button>().interactable = hasEnoughMoney;
            mOptions.mBuyUtilityButton.GetComponentInChildren<TextMeshProUGUI>().alpha    = hasEnoughMoney ? 1.0f : 0.5f;

            mGame.mBoard.mBoardUI.mForSaleCost.text = tile.mTileValue.text;
        }

        /// <summary>
        /// Each group of buttons is hidden only when its own window is inactive. Buttons belonging
        /// to an open window stay as they are.
        /// </summary>
        public void HideTileOptions() {
            Debugger.Log("HideTileOptions", Debugger.UI);

            if(!mGame.mBoard.mBoardUI.mForSaleWindow.activeInHierarchy) {
                mOptions.mBuySiteButton.SetActive(false);
                mOptions.mBuyStationButton.SetActive(false);
                mOptions.mBuyUtilityButton.SetActive(false);
                mOptions.mAuctionButton.SetActive(false);
            }

            if(!mGame.mBoard.mBoardUI.mPayOrTakeChanceWindow.activeInHierarchy) {
                mOptions.mPayFineButton.SetActive(false);
                mOptions.mTakeAChance.SetActive(false);
            }

            if(!mGame.mBoard.mBoardUI.mInJailWindow.activeInHierarchy) {
                mOptions.mPay100FineButton.SetActive(false);
                mOptions.mUseCardButton.SetActive(false);
                mOptions.mRollForDouble.SetActive(false);
            }

            if(!mGame.mBoard.mBoardUI.mTradedMortgagedAssetsWindow.activeInHierarchy) {
                mOptions.mRedeemAllMortgagedTiles.SetActive(false);
                mOptions.mKeepItMortgaged.SetActive(false);
            }

            if(!mGame.mBoard.mBoardUI.mBankruptcyOrRepayWindow.activeInHierarchy) {
                mOptions.mDeclareBankruptcy.SetActive(false);
                mOptions.mRepayDebt.SetActive(false);
            }
        }

        public int GetConstructionCost(int id) {
            // Relies on mCards being indexed by tile ID and on the card having a Property set
            // during InitPropertyCards.
            return mCards[id].mProperty.mConstruction;
        }

        public int GetMortgageCost(int id) {
            return mCards[id].mProperty.mMortgageValue;
        }

        public Card OnPlayerSiteBought(int playerActive, int id) {
            return mCards[id];
        }

        /// <summary>
        /// Clears the in-trade flag on each card in the list; an empty list does nothing.
        /// </summary>
        public void SetCardsPlayable(List<Card> cardList)
        {
            int listLength = cardList.Count;
            for (int i = 0; i < listLength; i++)
            {
                cardList[i].mIsInTrade = false;
            }
        }

        /// <summary>
        /// Sets the in-trade flag on each listed card; SetCardsPlayable reverses it.
        /// </summary>
        public void SetCardsTrade(List<Card> cardList)
        {
            int listLength = cardList.Count;
            for (int i = 0; i < listLength; i++)
            {
                cardList[i].mIsInTrade = true; 
            }
        }

        public void UsedChanceCard() {
            // Draws from the front of the deck, so the deck must not be empty. A drawn card goes
            // to the used pile unless its ID is 10, the get-out-of-jail card, which stays out
            // until UsedGetOutOfJailChanceCard returns it.
            Card card = mChanceCards[0];
            mChanceCards.Remove(card);

            if(card.mCardID != 10) mUsedChanceCards.Add(card);
        }

        public void RefillChanceCards() {
            // Used cards go back onto the end of the deck in the order they were drawn, without
            // reshuffling. A fresh list replaces the used pile.
            mChanceCards.AddRange(mUsedChanceCards);
            mUsedChanceCards = new List<Card>();
        }

        public void UsedGetOutOfJailChanceCard() {
            // Puts the held jail card back into the used pile, so the next RefillChanceCards
            // returns it to the deck.
            mUsedChanceCards.Add(mGetOutOfJailChanceCard);
        }

        public void UsedCommunityCard() {
            // Same draw rule as the Chance deck, but the card with ID 11 is the one held back.
            Card card = mCommunityChestCards[0];
            mCommunityChestCards.Remove(card);

            if(card.mCardID != 11) mUsedCommunityChestCards.Add(card);
        }

        public void RefillCommunityCards() {
            // Same as the Chance refill: cards are appended in draw order with no reshuffle.
            mCommunityChestCards.AddRange(mUsedCommunityChestCards);
            mUsedCommunityChestCards = new List<Card>();
        }

        public void UsedGetOutOfJailCommunityCard() {
            // Makes the held Community Chest jail card eligible to return on the next refill.
            mUsedCommunityChestCards.Add(mGetOutOfJailCommunityChestCard);
        }
    }
}
