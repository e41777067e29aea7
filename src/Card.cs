/*
 * Fills a card view for one board tile with its name, colors, rent and mortgage text, and tracks
 * the card's owner, state and trade selection. Each Load method writes the text and records the
 * tile type. All except LoadTaxProperties then activate tileObject through Show. OnSelectForTrade,
 * IsTradable and DoGroupCardsHaveHouses reach into the shared GameManager: the trade lists through
 * its UI manager, and the owner's other cards through mPlayers, indexed by this card's tile owner.
 * SetCardState keeps the mortgage indicator in step with the card state.
 */
using GARTAREN.Eleven.Monopoly;
using static GARTAREN.Eleven.Monopoly.Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Card : MonoBehaviour {
	/// <summary>
	/// Serialized ID read and written by GetCardID and SetCardID; it is a separate field from the
	/// public mCardID.
	/// </summary>
	[SerializeField] private int cardID;

	public CardState mCardState;
    public TileTypes mCardType;
    public Tile mTile;
	public TMPro.TextMeshProUGUI tileName;
	public Image tileColor;
	public Image tileBackground;
	public Image tileLine;
	public TMPro.TextMeshProUGUI[] titleDeeds;
	public TMPro.TextMeshProUGUI[] tileMortgage;
	public GameObject tileObject;
	public Transform tileTitle;
	public GameObject tileMortgageIndicator;
	public GameManager mGame;
	/// <summary>
	/// New cards start owned by the bank until SetOwner is called.
	/// </summary>
	public Owner mOwner = Owner.Banker;
	public GameObject outGoingTrade;
	public GameObject inComingTrade;

	public bool mIsInTrade = false;

	public int mCardID;
	public bool mIsPlayerOwned;
	public Property mProperty;
	public GameObject mPreviewBackdrop;
	Color colorBrown = new Color (0.61f, 0.31f, 0);
	Color colorWhite = Color.white;
	Vector3 vectorZero = Vector3.zero;
	/// <summary>
	/// Title offset used by the Chance and Community Chest text views; the preview methods move the
	/// title to the local origin instead.
	/// </summary>
	Vector3 vectorOriginal = new Vector3 (0, 47.5f, 0);
	private Transform mCardTransform;
	private Vector3 mVectZero = Vector3.zero;

	public void LoadCityProperties (string name, Color color, int[] tileRents, int construction, int buyout, int index) {
		tileName.text = name;
		tileColor.color = color;
		tileBackground.color = color;
		tileLine.color = color;
		mCardType = TileTypes.City;

		// titleDeeds must have at least as many entries as tileRents, or the loop throws
		// IndexOutOfRangeException; any extra deed labels keep their previous text.
		int lLength = tileRents.Length;
		for (int rentIndex = 0; rentIndex < lLength; rentIndex++) {
			titleDeeds[rentIndex].text = MonopolyConstants.Currency + tileRents[rentIndex];
		}

		tileMortgage[0].text = "Construction " + MonopolyConstants.Currency + construction + " each";
		tileMortgage[1].text = MonopolyConstants.Currency + construction + " plus 4 houses";
		// The mortgage is half the buyout using integer division, so 350 gives 175 and 75 gives
		// 37.
		tileMortgage[2].text = "Mortgage " + MonopolyConstants.Currency + buyout / 2;

		// These three index values get brown name text; every other index gets white.
		if (index == 26 || index == 27 || index == 29) {
			tileName.color = colorBrown;
		} else {
			tileName.color = colorWhite;
		}

		Show ();
	}

	public void LoadStationProperties (string name, int[] tileRents, int buyout) {
		tileName.text = name;
		mCardType = TileTypes.Station;

		int lLength = tileRents.Length;
		for (int index = 0; index < lLength; index++) {
			titleDeeds[index].text = MonopolyConstants.Currency + tileRents[index];
		}

		if (MonopolyConstants.Skin == MonopolyConstants.Skins.Business) {
			tileMortgage[0].text = "Mortgage Value - " + MonopolyConstants.Currency + buyout / 2;
		} else {
			tileMortgage[0].text = "Mortgage - " + MonopolyConstants.Currency + buyout / 2;
		}
		Show ();
	}

	public void LoadElectricProperties (int mortgageValue) {
		if (MonopolyConstants.Skin == MonopolyConstants.Skins.Business) {
			tileMortgage[0].text = "Mortgage Value - " + MonopolyConstants.Currency + mortgageValue;
		} else {
			tileMortgage[0].text = "Mortgage - " + MonopolyConstants.Currency + mortgageValue;
		}
		mCardType = TileTypes.ElectricCompany;

		Show ();
	}

	public void LoadWaterworksProperties (int mortgageValue) {
		if (MonopolyConstants.Skin == MonopolyConstants.Skins.Business) {
			tileMortgage[0].text = "Mortgage Value - " + MonopolyConstants.Currency + mortgageValue;
		} else {
			tileMortgage[0].text = "Mortgage - " + MonopolyConstants.Currency + mortgageValue;
		}
		mCardType = TileTypes.Waterworks;

		Show ();
	}

	/// <summary>
	/// Unlike the other Load methods this one does not call Show, and the name argument is not
	/// used.
	/// </summary>
	public void LoadTaxProperties (string name, string payoff) {
		tileMortgage[0].text = payoff;
		mCardType = TileTypes.IncomeTax;
	}

	public void ShowChancePreview () {
		// Previews move the title to the origin and hide the name label; ShowChance and
		// ShowCommunityChest move the title back but do not reactivate the label.
		tileTitle.localPosition = vectorZero;
		tileName.gameObject.SetActive (false);

		Show ();
	}

	public void ShowCommunityChestPreview () {
		tileTitle.localPosition = vectorZero;
		tileName.gameObject.SetActive (false);
		Show ();
	}

	public void ShowCommunityChest (string text) {
		tileTitle.localPosition = vectorOriginal;
		tileName.text = text;
		Show ();
	}

	public void ShowChance (string text, bool isCardObject = false) {
		tileTitle.localPosition = vectorOriginal;

		tileName.text = text;
		// The text is set either way, but the card object is only activated when isCardObject is
		// true.
		if (isCardObject)
			Show ();
	}

	public void ShowIncomeTaxPreview () {
		Show ();
	}

	public void ShowSuperTaxPreview () {
		Show ();
	}

	public void Show () {
		tileObject.SetActive (true);
	}

	public void Hide () {
		tileObject.SetActive (false);
	}

	public Owner GetOwner () {
		return mOwner;
	}

	public void SetOwner (Owner owner) {
		mOwner = owner;
	}

	public void OnSelectForTrade () {
		// Clicks do nothing unless the trade offer window is open.
		if(!mGame.mBoard.mBoardUI.mTradeOfferWindow.activeInHierarchy) {
			return;
		}
		// The local player's cards go to the outgoing list and all others to the incoming list.
		// The marker's active state is the toggle, so each click adds or removes the card and
		// flips the marker to match.
		if(mGame.IsLocalPlayerOwned(mOwner)) {
			if (outGoingTrade.activeInHierarchy) {
				mGame.mUIManager.mTrade.OnRemoveFromOutgoingList(this);
				outGoingTrade.SetActive (false);
			} else {
				mGame.mUIManager.mTrade.OnAddToOutgoingList(this);
				outGoingTrade.SetActive (true);
			}
		} else {
			if (inComingTrade.activeInHierarchy) {
				mGame.mUIManager.mTrade.OnRemoveFromIncomingList(this);
				inComingTrade.SetActive (false);
			} else {
				mGame.mUIManager.mTrade.OnAddToIncomingList(this);
				inComingTrade.SetActive (true);
			}
		}
	}

	public void SetCardID (int ID) {
		cardID = ID;
	}

	public int GetCardID () {
		return cardID;
	}

	public void SetCardState (CardState cardState) {
		mCardState = cardState;
		// Call this rather than assigning mCardState directly, so the mortgage indicator stays in
		// sync.
		if (IsCardInMortgage ()) {
			tileMortgageIndicator.SetActive (true);
		} else {
			tileMortgageIndicator.SetActive (false);
		}
	}

	public bool IsCardInPlay () {
		return mCardState == CardState.InPlay;
	}

    public bool IsCardInTrade()
    {
        return mIsInTrade;
    }

    public bool IsCardInMortgage () {
		return mCardState == CardState.InMortgage;
	}

	public bool IsTradable() {
		// Uses the tile owner as an index into mPlayers and gathers that player's cards of the
		// same group, of any tile type. The card is tradable only if their house total is zero;
		// for example, houses 0 and 1 sum to 1 and give false.
		List<Card> lCards = mGame.mPlayers[(int)mTile.mTileOwner].mOwnedCards.FindAll (t => t.mTile.mGroup == mTile.mGroup);
		int lCount = lCards.Count;
		int housecount = 0;

		for (int i = 0; i < lCount; i++) {
			housecount += lCards[i].mTile.mHouses;
		}
		return (housecount == 0) ? true : false;
	}

	public bool DoGroupCardsHaveHouses()
    {
		// Only city cards of the group count. Each card contributes 1 without houses and 0 with,
		// so the product stays 1 only when no card has a house. For example, houses 0, 2, 0 give
		// 1*0*1 = 0 and the method returns false; an empty list returns true.
		List<Card> lCards = mGame.mPlayers[(int)mTile.mTileOwner].mOwnedCards.FindAll(t => t.mTile.mGroup == mTile.mGroup && t.mTile.mTileType == TileTypes.City);
		int lCount = lCards.Count;
		int noHouses = 1;

		for(int i = 0; i < lCount; i++)
        {
			noHouses *= (lCards[i].mTile.mHouses > 0) ? 0 : (1);
		}
		Debugger.Log("DoGroupCardsHaveHouses : " + noHouses, Debugger.Features);
		return (noHouses == 1) ? true : false;
	}

	public void SetParent(Transform parent, Vector3 scale) {
		// Caches the transform on first use.
		if (mCardTransform == null)
			mCardTransform = transform;
		mCardTransform.SetParent(parent);
		mCardTransform.localScale = scale;
		// After reparenting, the card sits at the parent's origin with the given scale, and any
		// preview backdrop is hidden.
		mCardTransform.localPosition = mVectZero;
		if (mPreviewBackdrop != null)
			mPreviewBackdrop.SetActive(false);
	}

	public bool HasHotel () {
		return mTile.mHasHotel;
	}

	public bool HasHouses () {
		return mTile.mHouses > 0;
	}
}
