/*
 * Builds the board screen for a property-trading game and then drives its windows, tips and
 * notifications. InitBoard runs SpawnTiles, then LoadTiles, then SpawnPieces, and that order
 * matters: LoadTiles writes into the tiles SpawnTiles created, and SpawnPieces places pieces on
 * tile 0's contents. Layout starts from four corner tiles, and every other tile is placed by
 * stepping a fixed width along the row between two corners. Many windows are pushed onto
 * mOpenWindows so OnCloseBoardWindow can close the most recent one. Notifications go through a
 * queue: AddNotification enqueues, PlayNotification shows the head, and OnNotificationComplete
 * dequeues it and plays the next.
 */
using FTRuntime;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GARTAREN.Eleven.Monopoly
{
    /// <summary>
    /// Scene component that owns the list of tiles, indexed by tile ID, and the UI references
    /// around it. Other classes reach tiles through its helpers, such as GetCityName, IsBankOwned
    /// and LinkCardToTile.
    /// </summary>
    public class Board : MonoBehaviour
    {
        public MovementManager mMovement;
        public GameManager mGame;
        public BoardTweenController mTweenController;
        /// <summary>
        /// Indexed by tile ID. After SpawnTiles it holds (mNumberOfTilesInEachRow + 1) * 4 entries,
        /// with the corner tiles at every multiple of mNumberOfTilesInEachRow + 1.
        /// </summary>
        public List<Tile> mTiles;
        public GameObject mTilePrefab, mPiecePrefab;
        /// <summary>
        /// Number of non-corner tiles on each side. With 9 the board has (9 + 1) * 4 = 40 tiles.
        /// LoadTiles loads a layout file only for 9 or 8.
        /// </summary>
        public int mNumberOfTilesInEachRow = 9;
        /// <summary>
        /// Z-axis rotations used to turn whole rows and their child parts in SpawnTiles, and to
        /// counter-rotate those parts.
        /// </summary>
        private Quaternion mAngle180 = Quaternion.Euler(new Vector3(0f, 0f, 180f));
        private Quaternion mAngleNegativeRight = Quaternion.Euler(new Vector3(0f, 0f, -90));
        private Quaternion mAngleRight = Quaternion.Euler(new Vector3(0f, 0f, 90));

        /// <summary>
        /// Local offsets and grid spacing applied only in SpawnTiles: the house position for the
        /// top row, the pawn positions for the two side rows, and the house spacing for the side
        /// rows.
        /// </summary>
        Vector3 mVectRegion2HousePosition = new Vector3(0f, 55.5f, 0f);
        Vector3 mVectRegion3PawnsPosition = new Vector3(-4f, -19.6f, 0f);
        Vector3 mVectRegion1PawnsPosition = new Vector3(4f, -19.6f, 0f);
        Vector3 mVectSpacing = new Vector3(-30.7f, -34.1f, 0f);

        /// <summary>
        /// Indexed by the integer group ID that mGame.FetchGroup returns for a City tile.
        /// </summary>
        public Color[] mGroupColors;
        /// <summary>
        /// Each OnLoad* method reads its own fixed slot here; slots 0 through 10 are read.
        /// </summary>
        public Sprite[] mSpecialTileSprites;
        /// <summary>
        /// One row parent per side, indexed by the same region number (0 to 3) as mCornerTiles.
        /// ArrangeBoard positions these parents.
        /// </summary>
        public Transform[] mRowGridTransform;
        /// <summary>
        /// The four corner tiles, in region order. SpawnTiles places them at IDs 0, N+1, 2(N+1) and
        /// 3(N+1).
        /// </summary>
        public Tile[] mCornerTiles;
        [SerializeField]
        private int[] mTileGroupCounts;
        public BoardUI mBoardUI;
        public BoardNotifications mBoardNotifications;
        /// <summary>
        /// Used as a stack: OnCloseBoardWindow closes the entry at the caller-given count minus
        /// one. Only the Display/Open methods that call AddOpenWindows put windows here.
        /// </summary>
        public List<GameObject> mOpenWindows = new List<GameObject>();
        public RectTransform mBoardRectTransform;
        /// <summary>
        /// Shown while tiles are selectable (ToggleTilesEligibility) and while the for-sale window
        /// is open.
        /// </summary>
        public GameObject mExtraBoardOverlay;
        public ScrollRect mLogScrollRect;
        Quaternion mAngleZero = Quaternion.Euler(Vector3.zero);
        /// <summary>
        /// Peak scales for the button pop in AnimatePlayerOptions. These Vector2 values widen to
        /// Vector3 with z = 0.
        /// </summary>
        Vector2 mVectMidPoint = new Vector2(1f, 1.3f);
        Vector2 mVectRollObjectSize = new Vector2(1.3f, 1.3f);
        Vector3 mVectZero = Vector3.zero;
        Vector3 mVectOne = Vector3.one;
        /// <summary>
        /// Scale for the card shown in the for-sale window; the first is for the Business skin and
        /// the second for any other skin.
        /// </summary>
        Vector3 mVectForSaleCard = new Vector3(1.8f, 1.8f, 1f);
        Vector3 mVectForSaleCard_Skin2 = new Vector3(2.3f, 2.3f, 1f);

        /// <summary>
        /// The notification at the head stays in the queue while it is on screen. Only
        /// OnNotificationComplete removes it.
        /// </summary>
        public Queue<NotificationDetails> mNotificationQueue = new Queue<NotificationDetails>();
        /// <summary>
        /// True from PlayNotification until OnNotificationComplete. AddNotification checks it so it
        /// does not start a second notification over one already playing.
        /// </summary>
        public bool mIsPlayingNotification;

        /// <summary>
        /// Maps the tip to its text. None clears the label at once on any turn. Any other tip
        /// starts a new typing animation only on the local player's turn; on another player's turn
        /// the label is left as it is.
        /// </summary>
        public void ShowTip(Tips tip)
        {
            string tips = string.Empty;
            switch (tip)
            {
                case Tips.None:
                    tips = string.Empty;
                    break;
                case Tips.RollDice:
                    tips = "Roll the dice";
                    break;
                case Tips.MakeADecision:
                    tips = "Make a decision";
                    break;
                case Tips.TurnComplete:
                    tips = "Click Done to end your turn";
                    break;
                case Tips.InDebt:
                    tips = "You cannot roll until you repay the bank. (Sell/Mortgage)";
                    break;
            }

            if (tip == Tips.None)
            {
                // AnimateTip is started by name, so only a stop by name can halt an earlier run
                // before the label is cleared or replaced.
                StopCoroutine("AnimateTip");
                mBoardUI.mTipLabel.text = string.Empty;
            }
            else
            {
                if (mGame.IsLocalPlayerTurn())
                {
                    StopCoroutine("AnimateTip");
                    StartCoroutine("AnimateTip", tips);
                }
            }
        }

        /// <summary>
        /// Types the tip one character per wait. Each wait lasts one frame's deltaTime, so "Roll
        /// the dice" (13 characters) takes about 13 frames at a steady frame rate.
        /// </summary>
        IEnumerator AnimateTip(string tipText)
        {
            // Clears the label first, so a restarted tip does not add to the text left by an
            // interrupted run.
            mBoardUI.mTipLabel.text = string.Empty;
            char[] characters = tipText.ToCharArray();

            int charCount = characters.Length;
            for (int i = 0; i < charCount; i++)
            {
                mBoardUI.mTipLabel.text += characters[i];
                yield return new WaitForSeconds(1f * Time.deltaTime);
            }
        }

        /// <summary>
        /// count is the number of pieces to spawn. It must not exceed the entries in mGame.mPlayers
        /// or mGame.mPlayerColor, because SpawnPieces indexes both with 0 to count-1.
        /// </summary>
        public void InitBoard(int count)
        {
            SpawnTiles();
            LoadTiles();
            SpawnPieces(count);
            // Tints the local-player marker with that player's colour. mPlayers must already be
            // filled before the board is initialised.
            mBoardUI.mLocalPlayerIndicator.color = mGame.mPlayers[mGame.GetLocalID()].mColor;
        }

        /// <summary>
        /// Hides every window and notification panel, then schedules AfterAllCanvasLoad to run one
        /// second later.
        /// </summary>
        public void OnResetBoardUI()
        {
            mBoardUI.mLogWindow.SetActive(false);
            mBoardUI.mTradeOfferWindow.SetActive(false);
            mBoardUI.mTradeDecisionWindow.SetActive(false);
            mBoardUI.mAuctionHouseWindow.SetActive(false);
            mBoardUI.mForSaleWindow.SetActive(false);
            mBoardUI.mMortgageWindow.SetActive(false);
            mBoardUI.mRedeemWindow.SetActive(false);
            mBoardUI.mPayOrTakeChanceWindow.SetActive(false);
            mBoardUI.mBuildWindow.SetActive(false);
            mBoardUI.mSellWindow.SetActive(false);
            mBoardUI.mInJailWindow.SetActive(false);
            mBoardUI.mTradedMortgagedAssetsWindow.SetActive(false);
            mBoardUI.mInvalidTradeWindow.SetActive(false);
            mBoardUI.mInsufficientMoneyWindow.SetActive(false);
            mBoardUI.mBankruptcyOrRepayWindow.SetActive(false);
            mBoardUI.mChatWindow.SetActive(false);
            mBoardUI.mForSaleOtherOverlay.SetActive(false);

            mBoardNotifications.mBoughtSite.mObject.SetActive(false);
            mBoardNotifications.mPaidRent.mObject.SetActive(false);
            mBoardNotifications.mChance.mObject.SetActive(false);
            mBoardNotifications.mCommunityChest.mObject.SetActive(false);
            mBoardNotifications.mPaidOffDebt.mObject.SetActive(false);
            mBoardNotifications.mOverspeeding.mObject.SetActive(false);
            mBoardNotifications.mGoToJail.mObject.SetActive(false);
            mBoardNotifications.mJustVisiting.mObject.SetActive(false);
            mBoardNotifications.mPaidTax.mObject.SetActive(false);
            mBoardNotifications.mPaid100Fine.mObject.SetActive(false);
            mBoardNotifications.mUseCard.mObject.SetActive(false);
            mBoardNotifications.mBankruptcy.mObject.SetActive(false);
            mBoardNotifications.mDisconnected.mObject.SetActive(false);
            mBoardNotifications.mTimedOut.mObject.SetActive(false);
            mBoardNotifications.mKickedOut.mObject.SetActive(false);
            mBoardNotifications.mLeftGame.mObject.SetActive(false);
            mBoardNotifications.mTraded.mObject.SetActive(false);

            // Invoke finds the method by its name string, so renaming AfterAllCanvasLoad would
            // silently stop this call.
            Invoke("AfterAllCanvasLoad", 1f);
            mGame.mCardManager.mOptions.mTurnComplete.SetActive(false);
        }

        /// <summary>
        /// Moves the shown windows and every notification panel to the world position of the board
        /// background, and puts the roll object on the dice effect. It reads that position one
        /// second after OnResetBoardUI.
        /// </summary>
        private void AfterAllCanvasLoad()
        {
            Vector3 boardPosition = mBoardUI.mBoardBackgroundTransform.transform.position;

            mBoardUI.mBuildWindow.transform.position = boardPosition;
            mBoardUI.mSellWindow.transform.position = boardPosition;
            mBoardUI.mMortgageWindow.transform.position = boardPosition;
            mBoardUI.mRedeemWindow.transform.position = boardPosition;
            mBoardUI.mForSaleWindow.transform.position = boardPosition;

            mBoardNotifications.mBoughtSite.transform.position = boardPosition;
            mBoardNotifications.mPaidRent.transform.position = boardPosition;
            mBoardNotifications.mChance.transform.position = boardPosition;
            mBoardNotifications.mCommunityChest.transform.position = boardPosition;
            mBoardNotifications.mPaidOffDebt.transform.position = boardPosition;
            mBoardNotifications.mOverspeeding.transform.position = boardPosition;
            mBoardNotifications.mGoToJail.transform.position = boardPosition;
            mBoardNotifications.mJustVisiting.transform.position = boardPosition;
            mBoardNotifications.mPaidTax.transform.position = boardPosition;
            mBoardNotifications.mPaid100Fine.transform.position = boardPosition;
            mBoardNotifications.mUseCard.transform.position = boardPosition;
            mBoardNotifications.mBankruptcy.transform.position = boardPosition;
            mBoardNotifications.mDisconnected.transform.position = boardPosition;
            mBoardNotifications.mTimedOut.transform.position = boardPosition;
            mBoardNotifications.mKickedOut.transform.position = boardPosition;
            mBoardNotifications.mLeftGame.transform.position = boardPosition;
            mBoardNotifications.mTraded.transform.position = boardPosition;

            mBoardUI.mRollObject.transform.position = mBoardUI.mDiceVFX.transform.position;
        }

        /// <summary>
        /// Picks a square board size from height divided by width. Portrait screens therefore give
        /// ratios above 1, and taller screens get smaller boards. For example, 1080x1920 gives 1.78
        /// and returns 900; 1200x1920 gives 1.6 and returns 1000. Any ratio under 1.5, including
        /// landscape, returns 1600.
        /// </summary>
        private Vector2 FetchBoard(float screenWidth, float screenHeight)
        {
            float aspectRatio = screenHeight / screenWidth;

            Debug.Log("Aspect Ratio : " + aspectRatio);
            if (aspectRatio >= 1.7)
            {
                Debug.Log("16:9");
                return new Vector2(900f, 900f);
            }
            else if (aspectRatio >= 1.59)
            {
                Debug.Log("16:10");
                return new Vector2(1000f, 1000f);
            }
            else if (aspectRatio >= 1.5)
            {
                Debug.Log("3:2");
                return new Vector2(1200f, 1200f);
            }
            else
            {
                Debug.Log("4:3");
                return new Vector2(1600, 1600f);
            }
        }

        /// <summary>
        /// Sizes the board, then places the four corners symmetrically at plus or minus anchorPoint
        /// on both axes. anchorPoint is half the screen width minus half the corner width; a
        /// 1080-wide screen with a 120-wide corner gives 540 - 60 = 480.
        /// </summary>
        private void PresetSpawns()
        {
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;

            Vector2 boardSize = FetchBoard(screenWidth, screenHeight);
            mBoardUI.mBoardRectTransform.sizeDelta = boardSize;

            float cornerWidth = mCornerTiles[0].GetComponent<RectTransform>().rect.width;
            Debug.Log("ScreenWidth : " + screenWidth);
            Debug.Log("Width : " + cornerWidth);

            float anchorPoint = screenWidth / 2f - cornerWidth / 2f;
            Debug.Log("ArchorPointValue : " + anchorPoint);

            // The corners go bottom-right, bottom-left, top-left, top-right, so their order runs
            // clockwise on screen.
            mCornerTiles[0].mTileTransform.localPosition = new Vector3(anchorPoint, -anchorPoint);
            mCornerTiles[1].mTileTransform.localPosition = new Vector3(-anchorPoint, -anchorPoint);
            mCornerTiles[2].mTileTransform.localPosition = new Vector3(-anchorPoint, anchorPoint);
            mCornerTiles[3].mTileTransform.localPosition = new Vector3(anchorPoint, anchorPoint);
        }

        /// <summary>
        /// Puts each row parent on its corner's line: rows 0 and 2 take their corner's y, and rows
        /// 1 and 3 take their corner's x. The other axis is 0. Tiles inside each row then need only
        /// an offset along one axis.
        /// </summary>
        private void ArrangeBoard()
        {
            mRowGridTransform[0].localPosition = new Vector2(0, mCornerTiles[0].mTileTransform.localPosition.y);
            mRowGridTransform[1].localPosition = new Vector2(mCornerTiles[1].mTileTransform.localPosition.x, 0);
            mRowGridTransform[2].localPosition = new Vector2(0, mCornerTiles[2].mTileTransform.localPosition.y);
            mRowGridTransform[3].localPosition = new Vector2(mCornerTiles[3].mTileTransform.localPosition.x, 0);
        }

        /// <summary>
        /// Fills mTiles with the corner tiles and newly spawned tiles, laying out each side from
        /// its corner. It then fixes IDs, names and the upright rotations of tile parts. It uses
        /// the corner positions as they are, so they must be set before this runs.
        /// </summary>
        private void SpawnTiles()
        {
            // The list is pre-filled with nulls so that the indexer can assign corners and row
            // tiles by ID in any order.
            mTiles = new List<Tile>();
            int count = (mNumberOfTilesInEachRow + 1) * 4;

            for (int i = 0; i < count; i++)
            {
                mTiles.Add(null);
            }

            ArrangeBoard();

            float cornerWidth = mCornerTiles[0].GetComponent<RectTransform>().rect.width;
            // Corners are treated as square: height equals width.
            float cornerHeight = cornerWidth;

            // sideLength is the distance between corner centres. Taking away half a corner at each
            // end leaves the room for the row. For example, corner x = 480 and width 120 give (960
            // - 120) / 9 = 93.33 per tile.
            float sideLength = Mathf.Abs(mCornerTiles[0].mTileTransform.localPosition.x) * 2f;
            float widthEachTileInItsRow = (sideLength - cornerWidth) / mNumberOfTilesInEachRow;

            for (int i = 0; i < 4; i++)
            {
                // For N = 9, the corner IDs are 0, 10, 20 and 30. Region 1 then spawns IDs 11
                // through 19.
                int cornerIndex = (mNumberOfTilesInEachRow + 1) * i;
                mTiles[cornerIndex] = mCornerTiles[i];
                mTiles[cornerIndex].SetID(cornerIndex);

                int startIndex = cornerIndex + 1;
                int endIndex = cornerIndex + mNumberOfTilesInEachRow;

                Vector2 startPos = FetchTileStartAddress(i, cornerWidth, widthEachTileInItsRow);
                Vector2 offset = FetchTileOffset(i, widthEachTileInItsRow);

                for (int tileID = startIndex; tileID <= endIndex; tileID++)
                {
                    Tile tile = Instantiate(mTilePrefab, mRowGridTransform[i]).GetComponent<Tile>();

                    OnTileResize(tile, widthEachTileInItsRow, cornerHeight);

                    // Each tile is placed and then the offset is subtracted. For region 0 in the
                    // example above, x starts at 480 - 60 - 46.67 = 373.33 and ends at 373.33 - 8
                    // * 93.33 = -373.33, which is symmetric about the centre.
                    tile.mTileTransform.localPosition = startPos;
                    startPos -= offset;

                    if (i != 2)
                    {
                        // In rows 0, 1 and 3 each new tile becomes the first sibling, so UI draws
                        // them in reverse spawn order. The top row (region 2) keeps spawn order.
                        tile.mTileTransform.SetAsFirstSibling();
                        if (i == 1)
                        {
                            // The left row turns each tile by -90 degrees. The house grid and the
                            // pawn grid are then turned back by +90 and given side-row spacing and
                            // a constraint count of three.
                            tile.mTileTransform.localRotation = mAngleNegativeRight;

                            GridLayoutGroup glg = tile.mHousesObjects[0].transform.parent.GetComponent<GridLayoutGroup>();
                            glg.spacing = mVectSpacing;
                            Transform htf = tile.mHousesObjects[0].transform.parent;
                            htf.localRotation = mAngleRight;

                            GridLayoutGroup glgp = tile.mTileContents.GetComponent<GridLayoutGroup>();
                            glgp.constraintCount = 3;
                            tile.mTileContents.localPosition = mVectRegion1PawnsPosition;
                            tile.mTileContents.localRotation = mAngleRight;
                        }
                        else if (i == 3)
                        {
                            // The right row keeps its labels at -90 degrees while the tile turns
                            // +90. Construction and destruction markers are flipped 180 degrees,
                            // and the house and pawn grids are turned to -90.
                            tile.mTileCityName.transform.localRotation = mAngleNegativeRight;
                            tile.mTileName.transform.localRotation = mAngleNegativeRight;
                            tile.mTileValue.transform.localRotation = mAngleNegativeRight;

                            tile.mTileTransform.localRotation = mAngleRight;

                            // Swaps the local positions of the city-name and value labels.
                            if (MonopolyConstants.Skin == MonopolyConstants.Skins.Business)
                            {
                                Vector3 temp = tile.mTileCityName.transform.localPosition;
                                tile.mTileCityName.transform.localPosition = tile.mTileValue.transform.localPosition;
                                tile.mTileValue.transform.localPosition = temp;
                            }
                            else
                            {
                                Vector3 temp = tile.mTileCityName.transform.localPosition + new Vector3(0, 0);
                                tile.mTileCityName.transform.localPosition = tile.mTileValue.transform.localPosition + new Vector3(0, 0);
                                tile.mTileValue.transform.localPosition = temp;
                            }

                            GridLayoutGroup glg = tile.mHousesObjects[0].transform.parent.GetComponent<GridLayoutGroup>();
                            glg.spacing = mVectSpacing;
                            tile.mConstructionObject.transform.localRotation = mAngle180;
                            tile.mDestructionObject.transform.localRotation = mAngle180;
                            Transform htf = tile.mHousesObjects[0].transform.parent;
                            htf.localRotation = mAngleNegativeRight;
                            GridLayoutGroup glgp = tile.mTileContents.GetComponent<GridLayoutGroup>();
                            glgp.constraintCount = 3;
                            tile.mTileContents.localPosition = mVectRegion3PawnsPosition;
                            tile.mTileContents.localRotation = mAngleNegativeRight;
                        }
                    }
                    else
                    {
                        // The top row turns the whole tile 180 degrees. The house grid and pawn
                        // container are turned 180 degrees again so they sit upright inside it.
                        tile.transform.localRotation = mAngle180;

                        //placing name tag to the bottom
                        tile.mTileCityName.transform.localRotation = mAngleNegativeRight;
                        tile.mTileName.transform.localRotation = mAngleNegativeRight;
                        tile.mTileValue.transform.localRotation = mAngleNegativeRight;

                        if (MonopolyConstants.Skin == MonopolyConstants.Skins.Business)
                        {
                            Vector3 temp = tile.mTileCityName.transform.localPosition;
                            tile.mTileCityName.transform.localPosition = tile.mTileValue.transform.localPosition;
                            tile.mTileValue.transform.localPosition = temp;
                        }
                        else
                        {
                            Vector3 temp = tile.mTileCityName.transform.localPosition + new Vector3(0, 0);
                            tile.mTileCityName.transform.localPosition = tile.mTileValue.transform.localPosition + new Vector3(0, 0);
                            tile.mTileValue.transform.localPosition = temp;
                        }

                        Transform htf = tile.mHousesObjects[0].transform.parent;
                        htf.localRotation = mAngle180;
                        htf.localPosition = mVectRegion2HousePosition;
                        tile.mTileContents.localRotation = mAngle180;
                    }

                    // Resets the local rotation of the mortgage marker in every row.
                    tile.mTileMortgagedIndicator.transform.localRotation = mAngleZero;

                    mTiles[tileID] = tile;
                    mTiles[tileID].mID = tileID;
                }
            }

            // Runs over all tiles, corners included, to give each one its final ID and use that ID
            // as its GameObject name. The upright fixes below are for non-corner tiles only.
            for (int i = 0; i < mTiles.Count; i++)
            {
                mTiles[i].SetID(i);
                mTiles[i].gameObject.name = string.Empty + i;
                if (i % (mNumberOfTilesInEachRow + 1) != 0)
                {
                    // Sets world rotation, not local, so the image, houses, effects and hotel stay
                    // upright whatever rotation the row gave the tile.
                    mTiles[i].mTileImage.transform.rotation = mAngleZero;

                    for (int imageIndex = 0; imageIndex < 4; imageIndex++)
                    {
                        // Four house slots are expected. A missing slot is skipped rather than
                        // rotated.
                        if (mTiles[i].mHousesObjects[imageIndex] != null)
                        {
                            mTiles[i].mHousesObjects[imageIndex].transform.rotation = mAngleZero;
                        }
                    }

                    mTiles[i].mHouseVFX.transform.rotation = mAngleZero;
                    mTiles[i].mHotelVFX.transform.rotation = mAngleZero;

                    // For N = 9 this range is IDs 11 to 19, the left row, whose house and hotel
                    // effects get an offset of -12 on both axes.
                    if (i > mNumberOfTilesInEachRow + 1 && i < 2 * (mNumberOfTilesInEachRow + 1))
                    {
                        mTiles[i].mHouseVFX.transform.localPosition = new Vector3(-12f, -12f, 0);
                        mTiles[i].mHotelVFX.transform.localPosition = new Vector3(-12f, -12f, 0);
                    }

                    // For N = 9 this range is IDs 31 to 39, the right row, whose effects are
                    // offset by +12 on x and -12 on y.
                    if (i > 3 * (mNumberOfTilesInEachRow + 1))
                    {
                        mTiles[i].mHouseVFX.transform.localPosition = new Vector3(12f, -12f, 0);
                        mTiles[i].mHotelVFX.transform.localPosition = new Vector3(12f, -12f, 0);
                    }

                    if (mTiles[i].mHotelObject != null)
                    {
                        mTiles[i].mHotelObject.transform.rotation = mAngleZero;
                    }
                }
            }
        }

        /// <summary>
        /// Sizes one row tile. The border, root, button and overlay fill the full cell; the
        /// background and colour strip are scaled to 0.966 of it. For a 93.33 x 120 cell the
        /// background is about 90.16 x 115.92.
        /// </summary>
        private void OnTileResize(Tile tile, float widthEachTile, float height)
        {
            float width = widthEachTile * 0.966f;
            float scaledHeight = height * 0.966f;

            tile.mTileBackground.rectTransform.sizeDelta = new Vector2(width, scaledHeight);
            tile.mTileBorder.rectTransform.sizeDelta = new Vector2(widthEachTile, height);
            tile.GetComponent<RectTransform>().sizeDelta = new Vector2(widthEachTile, height);
            tile.mTileColor.rectTransform.sizeDelta = new Vector2(width, tile.mTileColor.rectTransform.sizeDelta.y);
            tile.mTileColorBorder.rectTransform.sizeDelta = new Vector2(width, tile.mTileColorBorder.rectTransform.sizeDelta.y);
            tile.mTileOverlay.GetComponent<RectTransform>().sizeDelta = new Vector2(width + 2, height);
            tile.mTileButtonImage.sizeDelta = new Vector2(widthEachTile, height);

            // The tile image is a square half the background's width, about 45.08 in the example.
            float prefered = tile.mTileBackground.rectTransform.sizeDelta.x / 2f;

            tile.mTileImage.rectTransform.sizeDelta = new Vector2(prefered, prefered);

            float textWidth = tile.mTileBackground.rectTransform.sizeDelta.x / 2f;
            float textHeight = tile.mTileBackground.rectTransform.sizeDelta.y / 1.5f;
            // The text box takes the background's height divided by 1.5 as its width and half the
            // background's width as its height, so the axes are swapped. In the example that is
            // about 77.28 x 45.08.
            Vector2 textSize = new Vector2(textHeight, textWidth);

            // On skins other than Business, the city-name box is 14 units wider than the other two
            // labels.
            tile.mTileCityName.rectTransform.sizeDelta = MonopolyConstants.Skin == MonopolyConstants.Skins.Business ? textSize : textSize + new Vector2(14, 0);
            tile.mTileValue.rectTransform.sizeDelta = textSize;
            tile.mTileName.rectTransform.sizeDelta = textSize;
        }

        /// <summary>
        /// Returns the centre of the first tile after a corner: half a corner plus half a tile
        /// inward from that corner along the row. The other axis is 0 because the row parent
        /// already sits on the corner's line. Any region outside 0 to 3 returns zero.
        /// </summary>
        private Vector2 FetchTileStartAddress(int region, float width, float widthEachTile)
        {
            switch (region)
            {
                case 0:
                    return new Vector2(mCornerTiles[region].mTileTransform.localPosition.x - width / 2f - widthEachTile / 2f, 0);
                case 1:
                    return new Vector2(0, mCornerTiles[region].mTileTransform.localPosition.y + width / 2f + widthEachTile / 2f);
                case 2:
                    return new Vector2(mCornerTiles[region].mTileTransform.localPosition.x + width / 2f + widthEachTile / 2f, 0);
                case 3:
                    return new Vector2(0, mCornerTiles[region].mTileTransform.localPosition.y - width / 2f - widthEachTile / 2f);
                default:
                    return Vector2.zero;
            }
        }

        /// <summary>
        /// SpawnTiles subtracts this value after each tile, so each sign points against the
        /// direction of travel. Row 0 steps left, row 1 up, row 2 right and row 3 down, so IDs
        /// increase clockwise.
        /// </summary>
        private Vector2 FetchTileOffset(int region, float widthEachTile)
        {
            switch (region)
            {
                case 0:
                    return new Vector2(widthEachTile, 0);
                case 1:
                    return new Vector2(0, -widthEachTile);
                case 2:
                    return new Vector2(-widthEachTile, 0);
                case 3:
                    return new Vector2(0, widthEachTile);
                default:
                    return Vector2.zero;
            }
        }

        /// <summary>
        /// Chooses a JSON board by side length and skin, registers each entry with the game, and
        /// dresses the matching tile. Only the 9-tile Business or Monopoly boards, and the 8-tile
        /// board, have a file here. SpawnTiles must already have filled mTiles.
        /// </summary>
        private void LoadTiles()
        {
            TextAsset file = null;
            
            if (mNumberOfTilesInEachRow == 9)
            {
                if (MonopolyConstants.Skin == MonopolyConstants.Skins.Business)
                {
                    file = Resources.Load("Business_OriginalBoard") as TextAsset;
                }
                else if (MonopolyConstants.Skin == MonopolyConstants.Skins.Monopoly)
                {
                    file = Resources.Load("Monopoly_OriginalBoard") as TextAsset;
                }
            }
            else if (mNumberOfTilesInEachRow == 8)
            {
                file = Resources.Load("8Board") as TextAsset;
            }

            // Each node needs Index, Type, Name, Buyout, Rent, Construction and Group. Tax tiles
            // also need Cost.
            var boardJson = JSON.Parse(file.text);
            var tileNodes = boardJson["Tiles"].AsArray;

            int count = tileNodes.Count;
            mTileGroupCounts = new int[8] { 0, 0, 0, 0, 0, 0, 0, 0 };

            for (int i = 0; i < count; i++)
            {
                // The game data is registered under the node's Index, while OnLoadTile dresses the
                // tile at array position i. The file's entries must therefore be in tile-ID order
                // for the two to match.
                mGame.OnAddProperty(tileNodes[i]["Index"].AsInt,
                                    tileNodes[i]["Type"],
                                    tileNodes[i]["Name"],
                                    tileNodes[i]["Buyout"].AsInt,
                                    tileNodes[i]["Rent"],
                                    tileNodes[i]["Construction"].AsInt,
                                    tileNodes[i]["Group"]);
                OnLoadTile(tileNodes[i], i);
            }
        }

        /// <summary>
        /// Shows the loading screen, then runs the tile pop-in and the button pop-in at the same
        /// time. animateComplete fires only when the tile sequence ends.
        /// </summary>
        public void AnimateSpawn(int tileDataCount, AnimateComplete animateComplete)
        {
            Debugger.Log("mInitGameScreen SetActive", Debugger.UI);
            mBoardUI.mInitGameScreen.SetActive(true);
            StartCoroutine(AnimateTilesSpawn(tileDataCount, animateComplete));
            StartCoroutine(AnimatePlayerOptions());
        }

        /// <summary>
        /// Scales in one tile every 0.1 seconds and changes the caption on every fifth tile. After
        /// that it scales in the card stacks and counts down before hiding the loading screen.
        /// </summary>
        private IEnumerator AnimateTilesSpawn(int tileDataCount, AnimateComplete animateComplete)
        {
            List<string> initText = new List<string>();
            initText.Add("Setting Up Economy");
            
            if (MonopolyConstants.Skin == MonopolyConstants.Skins.Business)
            {
                initText.Add("Planning Construction Architecture");
            }
            else
            {
                initText.Add("Planning Structure");
            }

            initText.Add("Manufacturing Materials");
            initText.Add("Laying Roads");
            initText.Add("Electrifying Streets");
            initText.Add("Funding Banks");
            initText.Add("Electing Mayor");
            initText.Add("Establishing Economy");

            int count = 0;

            for (int i = 0; i < tileDataCount; i++)
            {
                Animate(mTiles[i].mTileTransform, mVectOne, 0.1f);

                // Captions are taken at i = 0, 5, 10 and so on. The eight entries cover up to 40
                // tiles: the last caption, index 7, is used at i = 35.
                if (i % 5 == 0)
                {
                    mBoardUI.mInitLoadingText.text = initText[count++];
                }

                yield return new WaitForSeconds(0.1f);
            }

            AnimateSpecialCards();

            // The closing captions take four waits of 0.4 seconds, 1.6 seconds in total, after the
            // last tile.
            mBoardUI.mInitLoadingText.text = "Waking Up Players";
            yield return new WaitForSeconds(0.4f);
            mBoardUI.mInitLoadingText.text = "Game Starting in \n3";
            yield return new WaitForSeconds(0.4f);
            mBoardUI.mInitLoadingText.text = "Game Starting in \n2";
            yield return new WaitForSeconds(0.4f);
            mBoardUI.mInitLoadingText.text = "Game Starting in \n1";
            yield return new WaitForSeconds(0.4f);
            Debugger.Log("Turning off InitAnim", Debugger.UI);
            mBoardUI.mInitGameScreen.SetActive(false);

            // The callback may be null, in which case the sequence simply ends.
            if (animateComplete != null)
            {
                animateComplete();
            }
        }

        private void AnimateSpecialCards()
        {
            Transform tr = mBoardUI.mChanceCards.transform;

            Animate(tr, mVectOne, 0.1f);

            tr = mBoardUI.mCommuntyCards.transform;

            Animate(tr, mVectOne, 0.1f);
        }

        /// <summary>
        /// Pops each of the eight option buttons up to mVectMidPoint and back to one. Each button
        /// takes 0.2 seconds, so the row takes 1.6 seconds. The roll object then gets a longer
        /// pulse.
        /// </summary>
        private IEnumerator AnimatePlayerOptions()
        {
            Transform[] optionsTrans = new Transform[8];
            optionsTrans[0] = mBoardUI.mMenuButton.transform;
            optionsTrans[1] = mBoardUI.mBuildButton.transform;
            optionsTrans[2] = mBoardUI.mSellButton.transform;
            optionsTrans[3] = mBoardUI.mMortgageButton.transform;
            optionsTrans[4] = mBoardUI.mRedeemButton.transform;
            optionsTrans[5] = mBoardUI.mTradeButton.transform;
            optionsTrans[6] = mBoardUI.mLogButton.transform;
            optionsTrans[7] = mBoardUI.mChatButton.transform;

            for (int i = 0; i < 8; i++)
            {
                Animate(optionsTrans[i], mVectMidPoint, 0.1f);
                yield return new WaitForSeconds(0.1f);
                Animate(optionsTrans[i], mVectOne, 0.1f);
                yield return new WaitForSeconds(0.1f);
            }

            Animate(mBoardUI.mRollObject.transform, mVectRollObjectSize, 0.1f);
            yield return new WaitForSeconds(0.3f);
            Animate(mBoardUI.mRollObject.transform, mVectOne, 0.2f);
        }

        /// <summary>
        /// Starts a linear scale tween on the transform toward the given scale over the given time.
        /// It returns at once without waiting for the tween.
        /// </summary>
        private void Animate(Transform trans, Vector3 scale, float time)
        {
            var scaleProperty = new ScaleTweenProperty(scale, false);
            var goConfig = new GoTweenConfig();
            goConfig.setEaseType(GoEaseType.Linear);
            goConfig.addTweenProperty(scaleProperty);

            Go.to(trans, time, goConfig);
        }

        /// <summary>
        /// Every tile in the file is first reset to its ID, linked to the game and owned by the
        /// banker. A Type string with no case here leaves the tile with only these defaults.
        /// "Restroom" tiles use the parking loader.
        /// </summary>
        private void OnLoadTile(JSONNode tile, int index)
        {
            
            mTiles[index].SetID(index);
            mTiles[index].mGame = mGame;
            mTiles[index].mTileOwner = Game.Owner.Banker;

            switch ((string)tile["Type"])
            {
                case "City":
                    OnLoadCityTile(index, tile["Name"], tile["Buyout"].AsInt, tile["Rent"], tile["Construction"].AsInt, tile["Group"]);
                    break;
                case "CommunityChest":
                    OnLoadCommunityChest(index);
                    break;
                case "Chance":
                    OnLoadChance(index);
                    break;
                case "IncomeTax":
                    OnLoadIncomeTax(index, tile["Cost"].AsInt);
                    break;
                case "Station":
                    OnLoadStation(index, tile["Buyout"].AsInt);
                    break;
                case "ElectricCompany":
                    OnLoadElectric(index, tile["Buyout"].AsInt);
                    break;
                case "Waterworks":
                    OnLoadWaterworks(index, tile["Buyout"].AsInt);
                    break;
                case "SuperTax":
                    OnLoadSuperTax(index, tile["Cost"].AsInt);
                    break;
                case "Go":
                    OnLoadGoTile(index);
                    break;
                case "Jail":
                    OnLoadJailTile(index);
                    break;
                case "Restroom":
                    OnLoadParkingTile(index);
                    break;
                case "GotoJail":
                    OnLoadGoToJailTile(index);
                    break;
            }
        }

        /// <summary>
        /// Corner loaders only set the tile type and its fixed sprite slot; their labels are left
        /// as the prefab or scene set them.
        /// </summary>
        private void OnLoadGoTile(int ID)
        {
            mTiles[ID].mTileType = Game.TileTypes.Go;
            mTiles[ID].mTileImage.sprite = mSpecialTileSprites[7];
        }

        private void OnLoadJailTile(int ID)
        {
            mTiles[ID].mTileType = Game.TileTypes.Jail;
            mTiles[ID].mTileImage.sprite = mSpecialTileSprites[8];
        }

        private void OnLoadParkingTile(int ID)
        {
            mTiles[ID].mTileType = Game.TileTypes.Restroom;
            mTiles[ID].mTileImage.sprite = mSpecialTileSprites[9];
        }

        private void OnLoadGoToJailTile(int ID)
        {
            mTiles[ID].mTileType = Game.TileTypes.GotoJail;
            mTiles[ID].mTileImage.sprite = mSpecialTileSprites[10];
        }

        /// <summary>
        /// Shows the name, buyout and construction cost, and a destruction value of half the
        /// construction cost with integer division: 150 shows 75, and 75 shows 37. The name and
        /// image are hidden, the colour strip takes the group colour, and the group count goes up
        /// by one.
        /// </summary>
        private void OnLoadCityTile(int ID, string name, int buyoutPrice, string rentString, int constructValue, string group)
        {
            int groupID = (int)mGame.FetchGroup(group);

            mTiles[ID].mTileCityName.text = string.Empty + name;

            mTiles[ID].mTileValue.text = MonopolyConstants.Currency + buyoutPrice;
            mTiles[ID].mConstructionValue.text = MonopolyConstants.Currency + constructValue;
            mTiles[ID].mDestructionValue.text = MonopolyConstants.Currency + constructValue / 2;
            mTiles[ID].mGroup = (Game.Group)groupID;

            mTiles[ID].mTileName.gameObject.SetActive(false);
            mTiles[ID].mTileColor.color = mGroupColors[groupID];
            mTiles[ID].mTileImage.gameObject.SetActive(false);
            mTileGroupCounts[groupID] += 1;
        }

        /// <summary>
        /// Card tiles hide the value, colour strip and city label and show only the name label,
        /// with no group.
        /// </summary>
        private void OnLoadCommunityChest(int index)
        {
            mTiles[index].mTileImage.sprite = mSpecialTileSprites[2];
            mTiles[index].mTileValue.gameObject.SetActive(false);
            mTiles[index].mTileColor.gameObject.SetActive(false);
            mTiles[index].mTileCityName.gameObject.SetActive(false);
            mTiles[index].mTileName.text = "CHEST";
            mTiles[index].mTileType = Game.TileTypes.CommunityChest;
            mTiles[index].mGroup = Game.Group.None;
        }

        private void OnLoadChance(int index)
        {
            mTiles[index].mTileImage.sprite = mSpecialTileSprites[0];
            mTiles[index].mTileValue.gameObject.SetActive(false);
            mTiles[index].mTileColor.gameObject.SetActive(false);
            mTiles[index].mTileCityName.gameObject.SetActive(false);
            mTiles[index].mTileName.text = ("CHANCE");
            mTiles[index].mTileType = Game.TileTypes.Chance;
            mTiles[index].mGroup = Game.Group.None;
        }

        /// <summary>
        /// Tax tiles hide the colour strip and name label. The city label shows the tax title and
        /// the value label shows "PAY" with the Cost from the file.
        /// </summary>
        private void OnLoadIncomeTax(int index, int payoff)
        {
            mTiles[index].mTileImage.sprite = mSpecialTileSprites[3];
            mTiles[index].mTileColor.gameObject.SetActive(false);
            mTiles[index].mTileName.gameObject.SetActive(false);
            mTiles[index].mTileCityName.text = ("INCOME TAX");
            mTiles[index].mTileType = Game.TileTypes.IncomeTax;
            mTiles[index].mTileValue.text = "PAY " + MonopolyConstants.Currency + payoff;
            mTiles[index].mGroup = Game.Group.None;
        }

        /// <summary>
        /// Station, electric and water tiles share one layout: a fixed title, the buyout price and
        /// no group. Only the sprite slot and tile type differ.
        /// </summary>
        private void OnLoadStation(int index, int buyout)
        {
            mTiles[index].mTileImage.sprite = mSpecialTileSprites[1];
            mTiles[index].mTileName.gameObject.SetActive(false);
            mTiles[index].mTileColor.gameObject.SetActive(false);
            mTiles[index].mTileCityName.text = ("STATION");
            mTiles[index].mTileType = Game.TileTypes.Station;
            mTiles[index].mTileValue.text = MonopolyConstants.Currency + buyout;
            mTiles[index].mGroup = Game.Group.None;
        }

        private void OnLoadElectric(int index, int buyout)
        {
            mTiles[index].mTileImage.sprite = mSpecialTileSprites[4];
            mTiles[index].mTileName.gameObject.SetActive(false);
            mTiles[index].mTileColor.gameObject.SetActive(false);
            mTiles[index].mTileCityName.text = ("ELECTRIC");
            mTiles[index].mTileType = Game.TileTypes.ElectricCompany;
            mTiles[index].mTileValue.text = MonopolyConstants.Currency + buyout;
            mTiles[index].mGroup = Game.Group.None;
        }

        private void OnLoadWaterworks(int index, int buyout)
        {
            mTiles[index].mTileImage.sprite = mSpecialTileSprites[6];
            mTiles[index].mTileName.gameObject.SetActive(false);
            mTiles[index].mTileColor.gameObject.SetActive(false);
            mTiles[index].mTileCityName.text = ("WATER");
            mTiles[index].mTileType = Game.TileTypes.Waterworks;
            mTiles[index].mTileValue.text = MonopolyConstants.Currency + buyout;
            mTiles[index].mGroup = Game.Group.None;
        }

        private void OnLoadSuperTax(int index, int payoff)
        {
            mTiles[index].mTileImage.sprite = mSpecialTileSprites[5];
            mTiles[index].mTileName.gameObject.SetActive(false);
            mTiles[index].mTileColor.gameObject.SetActive(false);
            mTiles[index].mTileCityName.text = ("SUPER TAX");
            mTiles[index].mTileType = Game.TileTypes.SuperTax;
            mTiles[index].mTileValue.text = "PAY " + MonopolyConstants.Currency + payoff;
            mTiles[index].mGroup = Game.Group.None;
        }

        /// <summary>
        /// Returns how many City tiles the last LoadTiles gave that group; groupIndex must be 0 to
        /// 7.
        /// </summary>
        public int GetGroupCounts(int groupIndex)
        {
            return mTileGroupCounts[groupIndex];
        }

        /// <summary>
        /// Creates one piece per player inside tile 0's contents container. Each piece takes the
        /// colour, owner value and name from its index i, so Game.Owner values 0 to count-1 must
        /// match the player order.
        /// </summary>
        private void SpawnPieces(int count)
        {
            Vector3 val = Vector3.zero;
            Quaternion angle = Quaternion.Euler(val);

            for (int i = 0; i < count; i++)
            {
                Piece piece = Instantiate(mPiecePrefab, mTiles[0].mTileContents).GetComponent<Piece>();
                piece.pieceColor.color = mGame.mPlayerColor[i];
                piece.mGame = mGame;
                piece.PieceOwner = (Game.Owner)i;
                piece.pieceObject.name = "Player" + (i + 1);
                mGame.mPlayers[i].mPiece = piece;

                piece.pieceTrans.localPosition = val;
                piece.pieceTrans.rotation = angle;
            }
        }

        /// <summary>
        /// Passes the current tile plus the roll as the target without wrapping. For example, tile
        /// 37 plus 5 asks MovementManager for 42.
        /// </summary>
        public void PlayPiece(int roll, Piece piece, JobQueueComplete OnJobComplete)
        {
            mMovement.Move(piece, piece.GetTileID() + roll, true, OnJobComplete);
        }

        /// <summary>
        /// Closes the window at index openWindowsCount - 1. The caller supplies the count, which
        /// should equal mOpenWindows.Count; 0 would index -1 and throw. Pawns are shown again in
        /// either case.
        /// </summary>
        public void OnCloseBoardWindow(int openWindowsCount)
        {
            Debugger.Log("OnCloseBoardWindow", Debugger.UI);
            GameObject go = mOpenWindows[openWindowsCount - 1];
            mGame.ShowPawns();
            // The chat window closes through CloseChatBoard, which also returns the chat log to
            // its inactive parent. Other windows reset the in-game mode and leave the stack.
            if (go != mBoardUI.mChatWindow)
            {
                go.SetActive(false);
                mGame.SetIngameMode(Game.IngameMode.None);
                mOpenWindows.Remove(go);
                // Tile selection is turned off unless the for-sale window is still open, because
                // that window handles tile overlays itself.
                if (mBoardUI.mForSaleWindow.activeInHierarchy == false)
                {
                    ToggleTilesEligibility(false);
                }
            }
            else
            {
                CloseChatBoard();
            }
        }

        public string GetCityName(int tileID)
        {
            return mTiles[tileID].mTileCityName.text;
        }

        /// <summary>
        /// Reads the price from the linked card, so the tile must have been given a Card through
        /// LinkCardToTile.
        /// </summary>
        public int GetTileValue(int tileID)
        {
            return mTiles[tileID].mCard.mProperty.mBuyout;
        }

        public string GetTileName(int tileID)
        {
            return mTiles[tileID].mTileName.text;
        }

        public bool IsACityTile(int tileID)
        {
            return mTiles[tileID].mTileType == Game.TileTypes.City;
        }

        public bool IsAStationTile(int tileID)
        {
            return mTiles[tileID].mTileType == Game.TileTypes.Station;
        }

        /// <summary>
        /// Links both ways. A null card clears only the tile's side, and any card that pointed at
        /// this tile keeps its reference.
        /// </summary>
        public void LinkCardToTile(int tileID, Card card)
        {
            mTiles[tileID].mCard = card;

            if (card != null)
            {
                card.mTile = mTiles[tileID];
            }
        }

        /// <summary>
        /// Applies to every tile, corners included, and shows or hides the extra board overlay to
        /// match.
        /// </summary>
        public void ToggleTilesEligibility(bool isEligible)
        {
            int count = mTiles.Count;
            for (int i = 0; i < count; i++)
            {
                mTiles[i].ToggleEligibility(isEligible);
            }

            mExtraBoardOverlay.SetActive(isEligible);
        }

        /// <summary>
        /// Adds one house while there are fewer than four; mHouses 2 becomes 3 and shows slot 2. At
        /// four it hides the houses and shows the hotel, and mHouses stays 4.
        /// </summary>
        public void OnBuildMode(Tile tile, Property propertyData)
        {
            ToggleTilesEligibility(false);

            if (tile.mHouses < 4)
            {
                tile.mHouses++;
                tile.mHousesObjects[tile.mHouses - 1].SetActive(true);
            }
            else if (tile.mHouses == 4)
            {
                for (int i = 0; i < 4; i++)
                {
                    tile.mHousesObjects[i].SetActive(false);
                }
                tile.mHasHotel = true;
                tile.mHotelObject.SetActive(true);
            }
        }

        /// <summary>
        /// Reverses one build step: a hotel turns back into four shown houses, leaving mHouses at
        /// 4. Otherwise one house is removed; mHouses 3 becomes 2 and hides slot 2. With no houses
        /// and no hotel nothing changes.
        /// </summary>
        public void OnSellMode(Tile tile, Property propertyData)
        {
            ToggleTilesEligibility(false);

            if (tile.mHasHotel)
            {
                tile.mHasHotel = false;
                tile.mHotelObject.SetActive(false);
                for (int i = 0; i < 4; i++)
                {
                    tile.mHousesObjects[i].SetActive(true);
                }
            }
            else if (tile.mHouses > 0)
            {
                tile.mHouses--;
                tile.mHousesObjects[tile.mHouses].SetActive(false);
            }
        }

        /// <summary>
        /// True for the four purchasable types: city, station, electric company and waterworks.
        /// </summary>
        public bool IsAPropertyTile(int propertyID)
        {
            return mTiles[propertyID].mTileType == Game.TileTypes.City || mTiles[propertyID].mTileType == Game.TileTypes.Station || mTiles[propertyID].mTileType == Game.TileTypes.ElectricCompany || mTiles[propertyID].mTileType == Game.TileTypes.Waterworks;
        }

        public bool IsBankOwned(int tileID)
        {
            return mTiles[tileID].mTileOwner == Game.Owner.Banker;
        }

        public void AddOpenWindows(GameObject window)
        {
            mOpenWindows.Add(window);
        }

        /// <summary>
        /// Resets the game mode, pushes the log window and jumps its scrollbar to 1. That is the
        /// opposite end from the 0 that ScrollBottom uses for chat.
        /// </summary>
        public void DisplayLogBoard()
        {
            AudioManager.instance.PlayButtonTap();
            mGame.ResetMode();
            Debugger.Log("Display Log Board", Debugger.UI);
            AddOpenWindows(mBoardUI.mLogWindow);
            mBoardUI.mLogWindow.SetActive(true);
            mLogScrollRect.verticalScrollbar.value = 1.0f;
            Debug.Log("mLogScrollRect.verticalScrollbar: " + mLogScrollRect.verticalScrollbar.value);
        }

        public void CloseLogBoard()
        {
            mOpenWindows.Remove(mBoardUI.mLogWindow);
            mBoardUI.mLogWindow.SetActive(false);   
        }

        /// <summary>
        /// Requires a card linked to the tile. The card is moved into the for-sale window at the
        /// current skin's scale. Every tile button is disabled, and every tile except the one on
        /// sale gets a dark overlay.
        /// </summary>
        public void DisplayForSaleBoard(int tileID)
        {
            Debugger.Log("Display For Sale Board", Debugger.UI);
            mBoardUI.mForSaleWindow.SetActive(true);

            Card card = mTiles[tileID].mCard;

            if (MonopolyConstants.Skin == MonopolyConstants.Skins.Business)
            {
                card.SetParent(mBoardUI.mForSaleParent, mVectForSaleCard);
            }
            else
            {
                card.SetParent(mBoardUI.mForSaleParent, mVectForSaleCard_Skin2);
            }

            mBoardUI.mForSaleOtherOverlay.SetActive(true);
            mExtraBoardOverlay.SetActive(true);

            int count = mTiles.Count;

            for (int i = 0; i < count; i++)
            {
                if (mTiles[i].mTileButton != null)
                {
                    mTiles[i].mTileButton.enabled = false;
                }
                mTiles[i].mTileOverlay.SetActive(i == tileID ? false : true);
            }
        }

        /// <summary>
        /// Undoes DisplayForSaleBoard for every tile: buttons come back on where present and every
        /// overlay is hidden.
        /// </summary>
        public void CloseForSaleBoard()
        {
            Debugger.Log("Close For Sale Board", Debugger.UI);
            mBoardUI.mForSaleWindow.SetActive(false);
            mBoardUI.mForSaleOtherOverlay.SetActive(false);
            mExtraBoardOverlay.SetActive(false);
            int count = mTiles.Count;

            for (int i = 0; i < count; i++)
            {
                if (mTiles[i].mTileButton != null)
                {
                    mTiles[i].mTileButton.enabled = true;
                }
                mTiles[i].mTileOverlay.SetActive(false);
            }
        }

        /// <summary>
        /// Display/Close pairs that call AddOpenWindows can also be closed by OnCloseBoardWindow.
        /// Pairs that only toggle the window are not on the stack and must be closed directly.
        /// </summary>
        public void DisplayPlayerCardBoard()
        {
            Debugger.Log("Display Player Card Board", Debugger.UI);
            AddOpenWindows(mBoardUI.mPlayerCardsWindow);
            mBoardUI.mPlayerCardsWindow.SetActive(true);
        }

        public void ClosePlayerCardBoard()
        {
            mOpenWindows.Remove(mBoardUI.mPlayerCardsWindow);
            mBoardUI.mPlayerCardsWindow.SetActive(false);
        }

        public void DisplayMortgageBoard()
        {
            Debugger.Log("Display Mortgage Board", Debugger.UI);
            AddOpenWindows(mBoardUI.mMortgageWindow);
            mBoardUI.mMortgageWindow.SetActive(true);
        }

        public void CloseMortgageBoard()
        {
            Debugger.Log("Close Mortgage Board", Debugger.UI);
            mOpenWindows.Remove(mBoardUI.mMortgageWindow);
            mBoardUI.mMortgageWindow.SetActive(false);
        }

        public void DisplayRedeemBoard()
        {
            Debugger.Log("Display Redeem Board", Debugger.UI);
            AddOpenWindows(mBoardUI.mRedeemWindow);
            mBoardUI.mRedeemWindow.SetActive(true);
        }

        public void CloseRedeemBoard()
        {
            Debugger.Log("Close Redeem Board", Debugger.UI);
            mOpenWindows.Remove(mBoardUI.mRedeemWindow);
            mBoardUI.mRedeemWindow.SetActive(false);
        }

        /// <summary>
        /// In online play the trade-open RPC is sent before the local window opens. Any card
        /// preview is closed first.
        /// </summary>
        public void OnOfferTrade()
        {
            if (mGame.IsOnlineMultiplayer() == true)
            {
                mGame.mPhoton.OnOpenTrading_RPC();
            }

            mGame.mCardManager.ClosePreview();

            Debugger.Log("Display Trade Offer", Debugger.UI);
            AddOpenWindows(mBoardUI.mTradeOfferWindow);
            mBoardUI.mTradeOfferWindow.SetActive(true);
        }

        /// <summary>
        /// Sends the trade-close RPC in online play, then removes and hides the offer window.
        /// </summary>
        public void OnCloseTrade()
        {
            if (mGame.IsOnlineMultiplayer() == true)
            {
                mGame.mPhoton.OnCloseTrading_RPC();
            }
            Debugger.Log("Close Trade Offer", Debugger.UI);
            mOpenWindows.Remove(mBoardUI.mTradeOfferWindow);
            mBoardUI.mTradeOfferWindow.SetActive(false);
        }

        public void OnLoadTradeDecision()
        {
            Debugger.Log("Display Trade Decision", Debugger.UI);
            mBoardUI.mTradeDecisionWindow.SetActive(true);
        }

        /// <summary>
        /// Closing a trade decision also sends the trade-close RPC online, the same as
        /// OnCloseTrade.
        /// </summary>
        public void OnCloseTradeDecision()
        {
            if (mGame.IsOnlineMultiplayer() == true)
            {
                mGame.mPhoton.OnCloseTrading_RPC();
            }
            Debugger.Log("Close Trade Decision", Debugger.UI);
            mBoardUI.mTradeDecisionWindow.SetActive(false);
        }

        public void DisplayBuildBoard()
        {
            Debugger.Log("Display Build Board", Debugger.UI);
            AddOpenWindows(mBoardUI.mBuildWindow);
            mBoardUI.mBuildWindow.SetActive(true);
        }

        public void CloseBuildBoard()
        {
            Debugger.Log("Close Build Board", Debugger.UI);
            mOpenWindows.Remove(mBoardUI.mBuildWindow);
            mBoardUI.mBuildWindow.SetActive(false);
        }

        public void DisplaySellBoard()
        {
            Debugger.Log("Display Sell Board", Debugger.UI);
            AddOpenWindows(mBoardUI.mSellWindow);
            mBoardUI.mSellWindow.SetActive(true);
        }

        public void CloseSellBoard()
        {
            Debugger.Log("Close Sell Board", Debugger.UI);
            mOpenWindows.Remove(mBoardUI.mSellWindow);
            mBoardUI.mSellWindow.SetActive(false);
        }

        public void OnOpenAuctionHouse()
        {
            Debugger.Log("Display Auction House", Debugger.UI);
            mBoardUI.mAuctionHouseWindow.SetActive(true);
        }

        public void OnCloseAuctionHouse()
        {
            Debugger.Log("Close Auction House", Debugger.UI);
            mBoardUI.mAuctionHouseWindow.SetActive(false);
        }

        public void DisplayInJailBoard()
        {
            Debugger.Log("Display In Jail Board", Debugger.UI);
            mBoardUI.mInJailWindow.SetActive(true);
        }

        public void CloseInJailBoard()
        {
            AudioManager.instance.PlayButtonTap();
            Debugger.Log("Close In Jail Board", Debugger.UI);
            mBoardUI.mInJailWindow.SetActive(false);
        }

        /// <summary>
        /// Removes the pay-or-take-chance window from the stack if it is there, then hides it.
        /// </summary>
        public void ClosePayOrTakeChanceBoard()
        {
            mOpenWindows.Remove(mBoardUI.mPayOrTakeChanceWindow);
            mBoardUI.mPayOrTakeChanceWindow.SetActive(false);
        }

        public void DisplayTradedMortgagesBoard()
        {
            Debugger.Log("Display Trade Mortgages Board", Debugger.UI);
            mBoardUI.mTradedMortgagedAssetsWindow.SetActive(true);
        }

        public void CloseTradeMortgagesBoard()
        {
            Debugger.Log("Close Trade Mortgages Board", Debugger.UI);
            mBoardUI.mTradedMortgagedAssetsWindow.SetActive(false);
        }

        public void DisplayInvalidTradeBoard()
        {
            Debugger.Log("Display Invalid Trade Board", Debugger.UI);
            AddOpenWindows(mBoardUI.mInvalidTradeWindow);
            mBoardUI.mInvalidTradeWindow.SetActive(true);
        }

        public void CloseInvalidTradeBoard()
        {
            Debugger.Log("Close Invalid Trade Board", Debugger.UI);
            mOpenWindows.Remove(mBoardUI.mInvalidTradeWindow);
            mBoardUI.mInvalidTradeWindow.SetActive(false);
        }

        /// <summary>
        /// Moves the chat log under the visible viewport and resets its local position. The scroll
        /// to the newest message is deferred to a coroutine.
        /// </summary>
        public void DisplayChatBoard()
        {
            AudioManager.instance.PlayButtonTap();
            Debugger.Log("Display Chat Board", Debugger.UI);
            Debugger.Log("Name: " + mGame.mChatHandler.mViewPort.name, Debugger.UI);
            AddOpenWindows(mBoardUI.mChatWindow);
            mBoardUI.mChatWindow.SetActive(true);
            mGame.mChatHandler.mLogParent.SetParent(mGame.mChatHandler.mViewPort);
            Debugger.Log("Parent Name: " + mGame.mChatHandler.mLogParent.parent.name, Debugger.UI);
            mGame.mChatHandler.mLogParent.localPosition = mVectZero;
            // Started by name; ScrollBottom waits for the end of the frame and then sets the
            // scrollbar to 0.
            StartCoroutine("ScrollBottom");
        }

        IEnumerator ScrollBottom()
        {
            yield return new WaitForEndOfFrame();
            mGame.mChatHandler.mScrollRect.verticalScrollbar.value = 0f;
        }

        /// <summary>
        /// Returns the chat log to its inactive parent and clears the new-message marker. Anything
        /// reparenting the log expects these two to be used in pairs.
        /// </summary>
        public void CloseChatBoard()
        {
            Debugger.Log("Close Chat Board", Debugger.UI);
            mOpenWindows.Remove(mBoardUI.mChatWindow);
            mGame.mChatHandler.mLogParent.SetParent(mGame.mChatHandler.mInActiveLogParent);
            mGame.mChatHandler.mLogParent.localPosition = mVectZero;
            mGame.mChatHandler.mNewChatRecievedObject.SetActive(false);
            mBoardUI.mChatWindow.SetActive(false);
        }

        public void OpenBankruptcyOrRepayBoard()
        {
            Debugger.Log("Display BankruptcyOrRepay Board", Debugger.UI);
            AddOpenWindows(mBoardUI.mBankruptcyOrRepayWindow);
            mBoardUI.mBankruptcyOrRepayWindow.SetActive(true);
        }

        public void CloseBankruptcyOrRepayBoard()
        {
            Debugger.Log("Close BankruptcyOrRepay Board", Debugger.UI);
            mOpenWindows.Remove(mBoardUI.mBankruptcyOrRepayWindow);
            mBoardUI.mBankruptcyOrRepayWindow.SetActive(false);
        }

        /// <summary>
        /// Tile selection is off while this window is open. Closing the window turns it back on and
        /// shows the extra overlay.
        /// </summary>
        public void OpenInsufficientFundBoard()
        {
            Debugger.Log("Display Insufficient Fund Board", Debugger.UI);
            AddOpenWindows(mBoardUI.mInsufficientMoneyWindow);
            mBoardUI.mInsufficientMoneyWindow.SetActive(true);
            ToggleTilesEligibility(false);
        }

        public void CloseInsufficientFundBoard()
        {
            Debugger.Log("Close Insufficient Fund Board", Debugger.UI);
            mOpenWindows.Remove(mBoardUI.mInsufficientMoneyWindow);
            mBoardUI.mInsufficientMoneyWindow.SetActive(false);
            ToggleTilesEligibility(true);
        }

        /// <summary>
        /// CALL THIS TO ADD A NEW NOTIFICATION
        /// </summary>
        public void AddNotification(BoardNotifications.NotificationType type, Player player1, Player player2 = null, Card card = null, int rentValue = 0, string text = "", SwfClipController vfxClip = null, List<int> vals = null)
        {
            // Builds a notification and enqueues it. It plays at once only if nothing is playing
            // and it is the only entry. A second call during playback leaves Count at 2, so that
            // entry waits for OnNotificationComplete.
            Debugger.Log("AddNotification", Debugger.PhotonCalls);
            NotificationDetails notification = new NotificationDetails();

            notification.type = type;
            notification.player1 = player1;
            notification.player2 = player2;
            notification.card = card;
            notification.cost = rentValue;
            notification.text = text;
            notification.clip = vfxClip;
            notification.additionalOpts = vals;

            mNotificationQueue.Enqueue(notification);
            if (mIsPlayingNotification == false && mNotificationQueue.Count == 1)
            {
                PlayNotification();
            }
        }

        /// <summary>
        /// Shows the queued head without removing it. Each case must end in OnNotificationComplete,
        /// directly or through a clip's stop event; a type with no case here leaves the flag set
        /// and the queue stuck on that entry.
        /// </summary>
        public void PlayNotification()
        {
            Debugger.Log("PlayNotification", Debugger.PhotonCalls);
            mIsPlayingNotification = true;
            NotificationDetails notification = mNotificationQueue.Peek();
            mGame.mCardManager.ClosePreview();
            switch (notification.type)
            {
                case BoardNotifications.NotificationType.BoughtSite:
                    mBoardNotifications.mBoughtSite.ShowBoughtSite(this, notification.player1.mName, notification.player1.mColor, notification.cost, notification.card, notification.text, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.PaidRent:
                    // Paid rent and traded notifications read player2, so callers must pass it for
                    // these types.
                    mBoardNotifications.mPaidRent.ShowPaidRent(this, notification.player1.mName, notification.player1.mColor, notification.cost, notification.player2.mName, notification.player2.mColor, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.PaidOffDebt:
                    mBoardNotifications.mPaidOffDebt.ShowPaidOffDebt(this, notification.player1.mName, notification.player1.mColor, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.Overspeeding:
                    mBoardNotifications.mOverspeeding.ShowOverspeeding(this, notification.player1.mName, notification.player1.mColor, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.GoToJail:
                    mBoardNotifications.mGoToJail.ShowGoToJail(this, notification.player1.mName, notification.player1.mColor, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.JustVisiting:
                    mBoardNotifications.mJustVisiting.ShowJustVisiting(this, notification.player1.mName, notification.player1.mColor, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.PaidTax:
                    mBoardNotifications.mPaidTax.ShowTaxPaid(this, notification.player1.mName, notification.player1.mColor, notification.cost, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.Salary:
                    AudioManager.instance.PlaySuccess();
                    // Salary and trade results need a non-null clip. OnVFXComplete unsubscribes
                    // itself so a clip reused later does not complete twice.
                    notification.clip.gameObject.SetActive(true);
                    notification.clip.OnStopPlayingEvent += OnVFXComplete;
                    notification.clip.Play(true);
                    break;
                case BoardNotifications.NotificationType.TradeAccepted:
                    AudioManager.instance.PlayTradeAccepted();
                    notification.clip.gameObject.SetActive(true);
                    notification.clip.OnStopPlayingEvent += OnVFXComplete;
                    notification.clip.Play(true);
                    break;
                case BoardNotifications.NotificationType.TradeDeclined:
                    AudioManager.instance.PlayTradeDeclined();
                    notification.clip.gameObject.SetActive(true);
                    notification.clip.OnStopPlayingEvent += OnVFXComplete;
                    notification.clip.Play(true);
                    break;
                case BoardNotifications.NotificationType.ReachedJail:
                    // Only the first police light raises the stop event. OnJailVFXComplete hides
                    // both lights when it fires.
                    mGame.mUIManager.mVFX.mGoToJailPoliceLight.OnStopPlayingEvent += OnJailVFXComplete;
                    mGame.mUIManager.mVFX.mGoToJailPoliceLight.gameObject.SetActive(true);
                    mGame.mUIManager.mVFX.mGoToJailPoliceLight2.gameObject.SetActive(true);
                    mGame.mUIManager.mVFX.mGoToJailPoliceLight.Play(true);
                    mGame.mUIManager.mVFX.mGoToJailPoliceLight2.Play(true);
                    break;
                case BoardNotifications.NotificationType.Paid100Fine:
                    mBoardNotifications.mPaid100Fine.ShowPaidFine(this, notification.player1.mName, notification.player1.mColor, 0, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.UseCard:
                    mBoardNotifications.mUseCard.ShowUsedCard(this, notification.player1.mName, notification.player1.mColor, 0, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.DeclaredBankruptcy:
                    mBoardNotifications.mBankruptcy.ShowBankruptcy(this, notification.player1.mName, notification.player1.mColor, 0, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.Disconnected:
                    mBoardNotifications.mDisconnected.ShowBankruptcy(this, notification.player1.mName, notification.player1.mColor, 0, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.TimedOut:
                    mBoardNotifications.mTimedOut.ShowBankruptcy(this, notification.player1.mName, notification.player1.mColor, 0, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.KickedOut:
                    mBoardNotifications.mKickedOut.ShowBankruptcy(this, notification.player1.mName, notification.player1.mColor, 0, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.LeftGame:
                    mBoardNotifications.mLeftGame.ShowBankruptcy(this, notification.player1.mName, notification.player1.mColor, 0, OnNotificationComplete);
                    break;
                case BoardNotifications.NotificationType.Traded:
                    mBoardNotifications.mTraded.ShowTraded(this, notification.player1.mName, notification.player1.mColor, notification.player2.mName, notification.player2.mColor, notification.additionalOpts, OnNotificationComplete);
                    break;
            }
        }

        /// <summary>
        /// Unsubscribes, hides both lights, and finishes the notification by passing null, which
        /// skips the clip cleanup in OnVFXComplete.
        /// </summary>
        private void OnJailVFXComplete(SwfClipController clip)
        {
            mGame.mUIManager.mVFX.mGoToJailPoliceLight.OnStopPlayingEvent -= OnJailVFXComplete;
            mGame.mUIManager.mVFX.mGoToJailPoliceLight.gameObject.SetActive(false);
            mGame.mUIManager.mVFX.mGoToJailPoliceLight2.gameObject.SetActive(false);
            OnVFXComplete(null);
        }

        private void OnVFXComplete(SwfClipController clip)
        {
            if (clip != null)
            {
                clip.OnStopPlayingEvent -= OnVFXComplete;
                clip.gameObject.SetActive(false);
            }
            OnNotificationComplete();
        }

        /// <summary>
        /// Drops the finished head, clears the flag, and plays the next entry if one remains. The
        /// emptiness check keeps a stray extra call from throwing on Dequeue.
        /// </summary>
        private void OnNotificationComplete()
        {
            if (mNotificationQueue.Count != 0)
            {
                Debugger.Log("OnNotificationComplete: " + mNotificationQueue.Peek().type, Debugger.PhotonCalls);
                mNotificationQueue.Dequeue();
            }

            mIsPlayingNotification = false;
            if (mNotificationQueue.Count == 0)
            {
                return;
            }

            PlayNotification();
        }

        /// <summary>
        /// Value type, so the copy in the queue is separate from the local variable AddNotification
        /// filled. The lists and objects inside are shared references.
        /// </summary>
        public struct NotificationDetails
        {
            public BoardNotifications.NotificationType type;
            public Player player1, player2;
            public Card card;
            public int cost;
            public string text;
            public SwfClipController clip;
            public List<int> additionalOpts;
        }

        public void HandlePlayerOptions()
        {
            TogglePlayerOptionButtons(mGame.IsLocalPlayerTurn());
        }

        /// <summary>
        /// Text labels of the five option buttons in the order build, sell, mortgage, redeem,
        /// trade. They are found on the first call and reused after that.
        /// </summary>
        TextMeshProUGUI[] playerOptionsText;
        /// <summary>
        /// Enables the four asset buttons on the given state. Trade is enabled only when
        /// interactable and the local player is not in debt. Labels fade to 0.5 alpha when
        /// disabled, and the trade label stays faded while in debt even on the player's own turn.
        /// </summary>
        public void TogglePlayerOptionButtons(bool interactable)
        {
            Debugger.Log("HandlePlayerOptions : " + interactable + " because mActiveID : " + mGame.GetActiveID() + "; mLocalID : " + mGame.GetLocalID(), Debugger.UI);
            bool inDebt = mGame.mPlayers[mGame.GetLocalID()].mIsInDebt;
            mBoardUI.mBuildButton.interactable = interactable;
            mBoardUI.mSellButton.interactable = interactable;
            mBoardUI.mMortgageButton.interactable = interactable;
            mBoardUI.mRedeemButton.interactable = interactable;
            mBoardUI.mTradeButton.interactable = interactable == true ? inDebt == false : false;

            if (playerOptionsText == null)
            {
                playerOptionsText = new TextMeshProUGUI[5];
                playerOptionsText[0] = mBoardUI.mBuildButton.GetComponentInChildren<TextMeshProUGUI>();
                playerOptionsText[1] = mBoardUI.mSellButton.GetComponentInChildren<TextMeshProUGUI>();
                playerOptionsText[2] = mBoardUI.mMortgageButton.GetComponentInChildren<TextMeshProUGUI>();
                playerOptionsText[3] = mBoardUI.mRedeemButton.GetComponentInChildren<TextMeshProUGUI>();
                playerOptionsText[4] = mBoardUI.mTradeButton.GetComponentInChildren<TextMeshProUGUI>();
            }

            float alpha = interactable == true ? 1f : 0.5f;

            for (int i = 0; i < 5; i++)
            {
                if (i != 4)
                {
                    playerOptionsText[i].alpha = alpha;
                }
                else
                {
                    playerOptionsText[i].alpha = inDebt ? 0.5f : alpha;
                }
            }
        }

        public void OnHelp()
        {
        }

        /// <summary>
        /// Values that ShowTip maps to text; None clears the tip label.
        /// </summary>
        public enum Tips
        {
            None = 0,
            RollDice = 1,
            MakeADecision = 2,
            TurnComplete = 3,
            InDebt = 4,
        }
    }
}
