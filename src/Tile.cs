/*
 * Represents one board square: its type, group, owner, house and hotel counts, and the UI objects
 * and effects that show them. The buy, build, sell, mortgage and redeem methods update those
 * values and visuals, and Player reads mHouses and mHasHotel for its symmetric-building and
 * valuation rules. ToggleEligibility, called by Player's eligibility loaders, shows or hides the
 * overlay and the build or sell markers for the current in-game mode. OnClick forwards a click to
 * GameManager.OnTileClick only when the overlay is hidden and no animation is flagged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FTRuntime;

namespace GARTAREN.Eleven.Monopoly {
    public class Tile : MonoBehaviour
    {
        /// <summary>
        /// Set and read through SetID and GetID, and kept separate from the public mID.
        /// </summary>
        [SerializeField]
        int mTileID;
        public Game.TileTypes mTileType;
        public Game.Group mGroup;
        public int mID;
        public Transform mTileTransform;

        public TextMeshProUGUI mTileValue;
        public TextMeshProUGUI mTileName;
        public Image mTileImage;
        public Image mTileColor;
        public TextMeshProUGUI mTileCityName;
        public Image mTileBorder;
        public Image mTileBackground;
        public Image mTileColorBorder;

        public GameManager mGame;
        public CardManager mCardManager;
        public Card mCard;

        public int mHouses;
        public bool mHasHotel;

        public GameObject[] mHousesObjects;
        public SwfClipController[] mHousesVFX;
        public SwfClipController mHouseVFX;
        public Image[] mHousesSprite;
        public GameObject mHotelObject;
        public SwfClipController mHotelVFX;
        public Image mHotelSprite;

        public Game.Owner mTileOwner = Game.Owner.Banker;
        public GameObject mTileOwnerObject;
        public Image mTileOwnerColor;

        public Button mTileButton;
        public RectTransform mTileButtonImage;
        public Transform mTileContents;
        public Transform mTileContentsOther;

        public SwfClipController mTileMortgageVFX;
        public GameObject mTileMortgagedIndicator;

        public GameObject mTileBuildSellInfo;
        public TextMeshProUGUI mTileBuildSellHouseLabel;
        public TextMeshProUGUI mTileBuildSellHotelLabel;

        public SwfClipController mTileBought1VFX;
        public SwfClipController mTileBought2VFX;
        public SwfClipController mTileBought3VFX;

        public GameObject mConstructionObject;
        public Image mConstructionSprite;
        public TextMeshProUGUI mConstructionValue;
        public GameObject mDestructionObject;
        public Image mDestructionSprite;
        public TextMeshProUGUI mDestructionValue;

        public Sprite mHouseImageSprite;
        public Sprite mHotelImageSprite;
        public Color mHouseImageColor;
        public Color mHotelImageColor;

        public GameObject mTileOverlay;

        /// <summary>
        /// OnClick ignores clicks while this is set. The build, hotel and mortgage methods raise
        /// and lower it within the same call, and OnMortgageVFXComplete also lowers it.
        /// </summary>
        public bool mIsAnimating = false;
        VFXComplete mVFXComplete;

        /// <summary>
        /// Opacity used by DimTileText for the Business skin; other skins dim to 0.6.
        /// </summary>
        float mDimTileTextValue = 0.3f;

        public void OnClick()
        {
            // An active overlay marks a tile that is not eligible in the current mode, so the
            // click is dropped.
            if (mTileOverlay.activeInHierarchy)
            {
                return;
            }

            if (mIsAnimating)
            {
                return;
            }

            mGame.OnTileClick(this);
        }

        public void DimTileText()
        {
            if(MonopolyConstants.Skin == MonopolyConstants.Skins.Business)
            {
                mTileCityName.alpha = mDimTileTextValue;
                mTileName.alpha = mDimTileTextValue;
                mTileValue.alpha = mDimTileTextValue;
            }
            else
            {
                mTileValue.alpha = 0.6f;
                mTileCityName.alpha = 0.6f;
                mTileName.alpha = 0.6f;
            }
        }

        /// <summary>
        /// Restores full opacity after DimTileText; Player.OnBankrupt calls this when a tile
        /// returns to the bank.
        /// </summary>
        public void ResetTileText()
        {
            mTileValue.alpha = 1f;
            mTileCityName.alpha = 1f;
            mTileName.alpha = 1f;
        }

        /// <summary>
        /// Records the owner on both the tile and its card, then colours the owner marker from
        /// mPlayers indexed by the Owner value, so Owner values must line up with player indices.
        /// Unlike the station and utility variants, it also sets the card owner and plays the three
        /// bought effects.
        /// </summary>
        public void OnSiteBought(Game.Owner player)
        {
            AudioManager.instance.PlayBoughtSite();
            mTileOwner = player;
            mCard.SetOwner(player);
            mTileOwnerObject.SetActive(true);
            mTileBought1VFX.Play(true);
            mTileBought2VFX.Play(true);
            mTileBought3VFX.Play(true);
            mTileOwnerColor.color = mGame.mPlayers[(int)player].mColor;
        }



        public void OnHouseBuilt(VFXComplete vfxComplete)
        {
            mIsAnimating = true;
            // Example: with 2 houses, object 2 is shown, mHouses becomes 3, and sprite 3 - 1 = 2
            // is enabled, so both indices point at the new house. The arrays need an entry for
            // each house up to four.
            int index = mHouses;
            ++mHouses;

            AudioManager.instance.PlayBuildHouse();
            mVFXComplete = vfxComplete;

            // enable
            mHousesObjects[index].SetActive(true);

            index = mHouses - 1;
            mHousesSprite[index].enabled = true;

            // Nothing waits on an animation, so the flag clears and the callback fires before this
            // method returns.
            mIsAnimating = false;

            if (mVFXComplete != null)
            {
                mVFXComplete.Invoke();
            }
        }

        /// <summary>
        /// The clip argument is not used; the shared house effect object is simply hidden.
        /// </summary>
        public void OnHouseFinishedAnimation(SwfClipController clip)
        {
            mHouseVFX.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the highest shown house and lowers the count; e.g. 3 houses hides object 2 and
        /// leaves 2. At zero it only hides object 0 and shows the owner marker.
        /// </summary>
        public void OnHouseSold()
        {
            if (mHouses > 0)
            {
                mHousesObjects[mHouses - 1].SetActive(false);
                --mHouses;
            }
            else if (mHouses == 0)
            {
                mHousesObjects[0].SetActive(false);
                mTileOwnerObject.SetActive(true);
            }
        }

        /// <summary>
        /// Hides the four house objects but leaves mHouses unchanged, so a hotel tile still counts
        /// its four houses in Player's checks, where houses plus hotel reach 5.
        /// </summary>
        public void OnHotelBuilt(VFXComplete vfxComplete)
        {
            mIsAnimating = true;
            mHasHotel = true;
            for (int i = 0; i < 4; ++i)
            {
                mHousesObjects[i].SetActive(false);
            }
            mVFXComplete = vfxComplete;

            mHotelObject.SetActive(true);
            mHotelSprite.enabled = false;

            AudioManager.instance.PlayBuildHouse();

            mHotelSprite.enabled = true;

            mIsAnimating = false;

            if (mVFXComplete != null)
            {
                mVFXComplete.Invoke();
            }
        }

        public void OnHotelFinishedAnimation(SwfClipController clip)
        {
            mHotelVFX.gameObject.SetActive(false);
        }

        // Stations only (repeatable)
        public void OnStationBought(Game.Owner player)
        {
            AudioManager.instance.PlayBoughtSite();
            mTileOwner = player;
            mTileOwnerObject.SetActive(true);
            mTileOwnerColor.color = mGame.mPlayers[(int)player].mColor;
        }

        /// <summary>
        /// Shows all four house objects again. mHouses was never lowered when the hotel was built,
        /// so the tile returns to its earlier house level. The ID argument is not used.
        /// </summary>
        public void OnHotelSold(int ID)
        {
            mHasHotel = false;
            for (int i = 0; i < 4; ++i)
            {
                mHousesObjects[i].SetActive(true);
            }
            mHotelObject.SetActive(false);
        }

        // Utilities only (repeatable)
        public void OnUtilityBought(Game.Owner player)
        {
            AudioManager.instance.PlayBoughtSite();
            mTileOwner = player;
            mTileOwnerObject.SetActive(true);
            mTileOwnerColor.color = mGame.mPlayers[(int)player].mColor;
        }

        public void SetID(int ID) { mTileID = ID; }
        public int GetID() { return mTileID; }

        /// <summary>
        /// Passing false hides the overlay, which is how Player's loaders make a tile clickable. In
        /// mode None both markers simply follow the flag. In Build mode the construction marker
        /// shows on eligible tiles, with the hotel icon once the tile has 4 houses. In Sell mode
        /// the destruction marker shows the hotel icon when a hotel stands.
        /// </summary>
        public void ToggleEligibility(bool isEligible)
        {
            mTileOverlay.SetActive(isEligible);

            if (mGame.GetIngameMode() == Game.IngameMode.None)
            {
                if (mConstructionObject != null)
                {
                    mConstructionObject.SetActive(isEligible);
                }
                if (mDestructionObject != null)
                {
                    mDestructionObject.SetActive(isEligible);
                }
            }
            else if (mGame.GetIngameMode() == Game.IngameMode.Build)
            {
                if (mConstructionObject != null)
                {
                    mConstructionObject.SetActive(!isEligible);
                    mConstructionSprite.sprite = mHouses == 4 ? mHotelImageSprite : mHouseImageSprite;
                    mConstructionSprite.color = mHouses == 4 ? mHotelImageColor : mHouseImageColor;
                }
            }
            else if (mGame.GetIngameMode() == Game.IngameMode.Sell)
            {
                if (mDestructionObject != null)
                {
                    mDestructionObject.SetActive(!isEligible);
                    mDestructionSprite.sprite = mHasHotel ? mHotelImageSprite : mHouseImageSprite;
                    mDestructionSprite.color = mHasHotel ? mHotelImageColor : mHouseImageColor;
                }
            }
        }

        /// <summary>
        /// Marks the card mortgaged and shows the indicator at once, without playing the mortgage
        /// effect.
        /// </summary>
        public void PutOnMortgage()
        {
            mIsAnimating = true;
            Debugger.Log("PutOnMortgage", Debugger.GameEvent);
            mCard.SetCardState(Game.CardState.InMortgage);
            mTileMortgagedIndicator.SetActive(true);
            mIsAnimating = false;
        }

        void OnMortgageVFXComplete(SwfClipController clip)
        {
            AudioManager.instance.PlayMortgageProperty();
            mIsAnimating = false;
            Debugger.Log("OnMortgageVFXComplete", Debugger.GameEvent);
            mTileMortgagedIndicator.SetActive(true);
            mTileMortgageVFX.gameObject.SetActive(false);
        }

        /// <summary>
        /// Undoes PutOnMortgage: hides the indicator and returns the card to InPlay.
        /// </summary>
        public void PaidOffMortgage()
        {
            AudioManager.instance.PlaySuccess();
            mTileMortgagedIndicator.SetActive(false);
            mCard.SetCardState(Game.CardState.InPlay);
        }

        /// <summary>
        /// True only for a fully built tile that has four houses and a hotel.
        /// </summary>
        public bool IsNotEligibleForBuild()
        {
            return mHouses == 4 && mHasHotel;
        }

    }
}
