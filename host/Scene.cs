// The scene as Unity's editor holds it: every object the scripts reference, wired as their fields say.
// Blank placeholders (named after their field) stand for the art; the game's own components, arrays,
// prefabs and values are set here by hand.
using System;
using System.Collections.Generic;
using System.Reflection;
using FTRuntime;
using GARTAREN.Eleven.Monopoly;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Creates the scene in code in a single Build call: it makes objects, attaches the game's
    /// components and wires their fields, and reflection helpers fill whatever the hand-written
    /// steps leave empty.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Fill creates a component for an empty field only when the field's type is defined in
        /// this assembly.
        /// </summary>
        static readonly Assembly engine = typeof(Object).Assembly;
        /// <summary>
        /// Fill recurses only into serializable classes that come from this assembly.
        /// </summary>
        static readonly Assembly game = typeof(GameManager).Assembly;

        /// <summary>
        /// Order matters throughout. Fill only sets empty fields, so any reference assigned by hand
        /// before a script's Fill call is kept. Anything hidden or configured after Fill depends on
        /// Fill having created it first.
        /// </summary>
        public static void Build()
        {
            // The skin chooses the logo text and the version string set further down.
            bool business = MonopolyConstants.Skin == MonopolyConstants.Skins.Business;
            var camera = Add<Camera>("Main Camera", null);
            var prefabs = Obj("Prefabs", null);
            // Templates are built under this object. Keeping it inactive keeps them out of view,
            // and Unity does not run Awake on their scripts until a clone is placed under an
            // active parent.
            prefabs.SetActive(false);

            // Managers
            var managers = Obj("Managers", null).transform;
            var gm = Add<GameManager>("GameManager", managers);
            var cards = Add<CardManager>("CardManager", managers);
            var movement = Add<MovementManager>("MovementManager", managers);
            var ai = Add<AI>("AI", managers);
            var time = Add<TimeController>("TimeController", managers);
            var photon = Add<PhotonManager>("PhotonManager", managers);
            var playFab = Add<PlayFabManager>("PlayFabManager", managers);
            var facebook = Add<FacebookManager>("FacebookManager", managers);
            // The shop gets an empty piece array, not null.
            Add<ShopManager>("ShopManager", managers).mPieces = new GameObject[0];

            var audio = Add<AudioManager>("AudioManager", null);
            // The audio manager's empty references become children of its own object. Its settings
            // handler is assigned by hand once the settings screen exists.
            Fill(audio, audio.transform);

            // Canvas and screens
            var canvas = Add<CanvasScaler>("Canvas", null);
            // The root scaler sits on the same object as the canvas, and its camera and three
            // heights are set by hand.
            var root = Add<UIRootScaler>(canvas.gameObject);
            root.uiCam = camera;
            root.tenXNinHeight = 900;
            root.tenXSixtenHeight = 1000;
            root.fourXThreeHeight = 1200;
            var ui = Add<UIManager>("UIManager", canvas.transform);
            Transform c = canvas.transform;
            // Each name must match a public UIManager field exactly, because SetField looks fields
            // up by name. Each screen is a direct child of the canvas.
            foreach (string screen in new[] { "mTitleScreen", "mProfileCreateScreen", "mProfileScreen", "mVersusPlayerScreen", "mMatchMakerScreen",
                "mLeaveMMScreen", "mGameScreen", "mGameScreenx2", "mPauseScreen", "mWonLostScreenx2", "mWonGameScreen", "mLostGameScreen",
                "mExitGameScreen", "mCreateOrJoinRoomScreen", "mCreatingRoomScreen", "mRoomCreationFailedScreen", "mRoomCreatedScreen",
                "mWaitingForOthersScreen", "mJoinPrivateRoomScreen", "mJoiningRoomScreen", "mInvalidRoomCodeScreen", "mNoInternetScreen",
                "mSettingsScreen", "mLostConnectionScreen", "mLatestBuildScreen", "mHelpWindow", "mHelpWindow2" })
            {
                var go = Obj(screen, c);
                // Only the title screen starts visible, and every other screen starts inactive.
                go.SetActive(screen == "mTitleScreen");
                SetField(ui, screen, go);
            }

            // Title
            Transform title = ui.mTitleScreen.transform;
            ui.mTitleProfilePhoto = Add<Image>("mTitleProfilePhoto", title);
            ui.mTitleProfileName = Text("mTitleProfileName", title);
            ui.mEditProfileButton = Button("mEditProfileButton", title, "EDIT");
            // The logo's text depends on the skin, and the label also carries a TestScript.
            Add<TestScript>(Text("Logo", c, business ? "BUSINESS" : "MONOPOLY").gameObject);
            var version = Add<VersionHandler>("VersionHandler", title);
            version.mVersionLabel = Text("mVersionLabel", version.transform);
            // Android and iOS get the same skin-dependent version string.
            version.AndroidString = business ? "1.3" : "1.0";
            version.iOSString = version.AndroidString;
            // The settings handler sits on the settings screen object, while its four status
            // images live on the title and pause screens.
            var settings = Add<SettingsHandler>(ui.mSettingsScreen);
            settings.mBGOn = Sprite("MusicOn");
            settings.mBGOff = Sprite("MusicOff");
            settings.mSFXOn = Sprite("SoundOn");
            settings.mSFXOff = Sprite("SoundOff");
            settings.mTitleScreen_BGStatus = Add<Image>("mTitleScreen_BGStatus", title);
            settings.mTitleScreen_SFXStatus = Add<Image>("mTitleScreen_SFXStatus", title);
            settings.mPauseScreen_BGStatus = Add<Image>("mPauseScreen_BGStatus", ui.mPauseScreen.transform);
            settings.mPauseScreen_SFXStatus = Add<Image>("mPauseScreen_SFXStatus", ui.mPauseScreen.transform);
            audio.mSettings = settings;

            ui.mGuestPictures = new Sprite[20];
            // Sprites are named Guest0 to Guest19, and the loop below names them Player1 to
            // Player6 because it uses i + 1.
            for (int i = 0; i < 20; i++) ui.mGuestPictures[i] = Sprite("Guest" + i);
            ui.mPictures = new Sprite[6];
            for (int i = 0; i < 6; i++) ui.mPictures[i] = Sprite("Player" + (i + 1));
            ui.mDefaultAvatar = Sprite("DefaultAvatar");
            ui.mActiveColorText = Color.white;
            ui.mActiveDebtColorText = new Color(0.92f, 0.04f, 0.04f);
            ui.mInactiveColorText = Color.grey;

            // Profile
            var profilePicture = Add<ProfileController>("ProfilePicture", prefabs.transform);
            // Fill creates the template's image and both indicators, which is why the next two
            // lines can hide them.
            Fill(profilePicture, profilePicture.transform);
            profilePicture.mSelectedIndicator.SetActive(false);
            profilePicture.mSearchingIndicator.SetActive(false);
            // The profile handler goes on the profile screen object itself. Its manager references
            // are set before Fill, and Fill then creates the rest, including the two objects
            // hidden below.
            var profile = Add<ProfileHandler>(ui.mProfileScreen);
            profile.mUIManager = ui;
            profile.mProfileObject = profilePicture.gameObject;
            profile.mFacebookManager = facebook;
            profile.mPlayFab = playFab;
            Fill(profile, ui.mProfileScreen.transform);
            profile.mLogoutButton.SetActive(false);
            profile.mAttachedToFB.SetActive(false);
            ui.mProfileHandler = profile;
            ui.mProfileBackButtonObject = Obj("mProfileBackButtonObject", ui.mProfileScreen.transform);
            playFab.mGame = gm;

            // Players, matchmaking and rooms
            var select = Add<SelectPlayerController>(ui.mVersusPlayerScreen);
            select.mGame = gm;
            Fill(select, select.transform);
            // The slider accepts only whole values from 2 to 6 and starts at 2, matching the six
            // player slots GameManager receives below.
            select.playerSlider.minValue = 2;
            select.playerSlider.maxValue = 6;
            select.playerSlider.wholeNumbers = true;
            select.playerSlider.value = 2;
            ui.mSelectPlayerController = select;

            var matchmaker = Add<Matchmaker>(ui.mMatchMakerScreen);
            matchmaker.mGame = gm;
            matchmaker.mTimeToFindPlayers = 10f;
            matchmaker.mRemoteProfileNames = new TextMeshProUGUI[5];
            matchmaker.mRemoteProfileControllers = new ProfileController[5];
            // There are five remote slots, one fewer than the six players. Each slot is a clone of
            // the profile template, renamed because Instantiate would append "(Clone)", with a
            // name label inside that starts as "?".
            for (int i = 0; i < 5; i++)
            {
                matchmaker.mRemoteProfileControllers[i] = Object.Instantiate(profilePicture, matchmaker.transform);
                matchmaker.mRemoteProfileControllers[i].name = "RemoteProfile" + (i + 1);
                matchmaker.mRemoteProfileNames[i] = Text("RemoteProfileName" + (i + 1), matchmaker.mRemoteProfileControllers[i].transform, "?");
            }
            // Fill runs after the slots exist and leaves the two arrays alone, since arrays are
            // none of the types it fills.
            Fill(matchmaker, matchmaker.transform);
            ui.mMatchMaker = matchmaker;
            // Each room controller sits on its own screen object and is filled with children of
            // that screen.
            ui.mPrivateRoomCreatedController = Add<PrivateRoomCreatedController>(ui.mRoomCreatedScreen);
            Fill(ui.mPrivateRoomCreatedController, ui.mRoomCreatedScreen.transform);
            ui.mWaitingController = Add<WaitingController>(ui.mWaitingForOthersScreen);
            Fill(ui.mWaitingController, ui.mWaitingForOthersScreen.transform);
            ui.mInvalidRoomController = Add<InvalidRoomController>(ui.mInvalidRoomCodeScreen);
            Fill(ui.mInvalidRoomController, ui.mInvalidRoomCodeScreen.transform);

            // End of game
            var won = Add<WonGameController>(ui.mWonGameScreen);
            Fill(won, won.transform);
            var lost = Add<LostGameController>(ui.mLostGameScreen);
            Fill(lost, lost.transform);
            // The description label exists only because Fill created it on the line above.
            lost.mDescription.text = "You were disconnected from the game, or removed for missing your turns.";
            // Both end-of-game controllers get the same eight colors through named fields.
            SetPlaceColors(won);
            SetPlaceColors(lost);
            ui.mWinEndGameParent = Add<GridLayoutGroup>("mWinEndGameParent", won.transform).transform;
            ui.mLoseEndGameParent = Add<GridLayoutGroup>("mLoseEndGameParent", lost.transform).transform;
            // The standing template lives under Prefabs, and UIManager keeps its object to clone
            // into the win and lose grids.
            var standing = Add<EndGamePlayerProfileHandler>("EndGamePlayerProfile", prefabs.transform);
            Fill(standing, standing.transform);
            ui.mEndGamePlayerProfile = standing.gameObject;

            // The game screen: board, tiles, windows and options
            Transform gameScreen = ui.mGameScreen.transform;
            var board = Add<Board>("Board", gameScreen);
            board.mGame = gm;
            board.mMovement = movement;
            board.mTiles = new List<Tile>();
            board.mBoardUI = new BoardUI();
            board.mBoardNotifications = new BoardNotifications();
            // With the four Row transforms and four corner tiles below, rows of 9 give 4 × 9 + 4 =
            // 40 tile positions.
            board.mNumberOfTilesInEachRow = 9;
            board.mBoardRectTransform = (RectTransform)board.transform;
            board.mGroupColors = new[] { new Color(0.55f, 0.27f, 0.07f), new Color(0.53f, 0.81f, 0.92f), new Color(0.85f, 0.22f, 0.59f), new Color(0.97f, 0.58f, 0.12f),
                new Color(0.93f, 0.11f, 0.14f), new Color(1f, 0.95f, 0f), new Color(0.12f, 0.7f, 0.35f), new Color(0f, 0.45f, 0.74f) };
            board.mSpecialTileSprites = new Sprite[11];
            // special[i] names sprite i, so the order of the names fixes which sprite each slot
            // holds. Both arrays have 11 entries.
            string[] special = { "Chance", "Station", "CommunityChest", "IncomeTax", "Electric", "SuperTax", "Water", "Go", "Jail", "RestRoom", "GoToJail" };
            for (int i = 0; i < 11; i++) board.mSpecialTileSprites[i] = Sprite(special[i]);
            board.mRowGridTransform = new Transform[4];
            // The four row parents are named Row0 to Row3 and sit under the board.
            for (int i = 0; i < 4; i++) board.mRowGridTransform[i] = Obj("Row" + i, board.transform).transform;

            var tile = Add<Tile>("Tile", prefabs.transform);
            tile.mTileTransform = tile.transform;
            tile.mHouseImageSprite = Sprite("House");
            tile.mHotelImageSprite = Sprite("Hotel");
            tile.mHouseImageColor = new Color(0.12f, 0.7f, 0.35f);
            tile.mHotelImageColor = new Color(0.93f, 0.11f, 0.14f);
            var houses = Add<GridLayoutGroup>("Houses", tile.transform).transform;
            // Four house images sit in a grid child, each hidden at first. The VFX array is empty
            // rather than null.
            tile.mHousesObjects = new GameObject[4];
            tile.mHousesSprite = new Image[4];
            tile.mHousesVFX = new SwfClipController[0];
            for (int i = 0; i < 4; i++)
            {
                tile.mHousesSprite[i] = Add<Image>("House" + i, houses);
                tile.mHousesObjects[i] = tile.mHousesSprite[i].gameObject;
                tile.mHousesObjects[i].SetActive(false);
            }
            tile.mTileContents = Add<GridLayoutGroup>("mTileContents", tile.transform).transform;
            tile.mTileContentsOther = Add<GridLayoutGroup>("mTileContentsOther", tile.transform).transform;
            tile.mHotelObject = Obj("mHotelObject", tile.transform);
            tile.mHotelSprite = Add<Image>("mHotelSprite", tile.mHotelObject.transform);
            // Fill runs after the hand-built parts so it keeps them. The loop below then hides the
            // hotel object set by hand plus six objects that Fill created.
            Fill(tile, tile.transform);
            foreach (GameObject hidden in new[] { tile.mHotelObject, tile.mTileOwnerObject, tile.mTileMortgagedIndicator, tile.mTileOverlay,
                tile.mConstructionObject, tile.mDestructionObject, tile.mTileBuildSellInfo })
                hidden.SetActive(false);
            board.mTilePrefab = tile.gameObject;

            ((RectTransform)board.transform).sizeDelta = new Vector2(1020f, 1020f);
            board.mCornerTiles = new Tile[4];
            float[,] corners = { { 450f, -450f }, { -450f, -450f }, { -450f, 450f }, { 450f, 450f } };
            for (int i = 0; i < 4; i++)
            {
                board.mCornerTiles[i] = Object.Instantiate(tile, board.transform);
                board.mCornerTiles[i].transform.localPosition = new Vector3(corners[i, 0], corners[i, 1], 0f);
                ((RectTransform)board.mCornerTiles[i].transform).sizeDelta = new Vector2(120f, 120f);
            }

            // The piece template points at its own transform and object before Fill adds the rest,
            // and the board keeps it as the piece prefab.
            var piece = Add<Piece>("Piece", prefabs.transform);
            piece.pieceTrans = piece.transform;
            piece.pieceObject = piece.gameObject;
            Fill(piece, piece.transform);
            board.mPiecePrefab = piece.gameObject;

            BoardUI boardUI = board.mBoardUI;
            var windows = Obj("Windows", board.transform).transform;
            // Each name must be a public BoardUI field. All windows go under a single Windows
            // child of the board and stay active.
            foreach (string window in new[] { "mLogWindow", "mTradeOfferWindow", "mTradeDecisionWindow", "mPlayerCardsWindow", "mAuctionHouseWindow",
                "mForSaleWindow", "mMortgageWindow", "mRedeemWindow", "mPayOrTakeChanceWindow", "mBuildWindow", "mSellWindow", "mInJailWindow",
                "mTradedMortgagedAssetsWindow", "mInvalidTradeWindow", "mInsufficientMoneyWindow", "mBankruptcyOrRepayWindow", "mChatWindow" })
                SetField(boardUI, window, Obj(window, windows));
            // A fixed message and an empty Card child are added to the pay-or-take window by hand.
            Text("Message", boardUI.mPayOrTakeChanceWindow.transform, "PAY A $10 FINE OR TAKE A CHANCE");
            Obj("Card", boardUI.mPayOrTakeChanceWindow.transform);
            // The hidden parent is inactive, so anything placed under it stays out of view. The
            // player-cards controller and both trade controllers' hidden transform use it.
            boardUI.mHiddenParent = Obj("mHiddenParent", board.transform).transform;
            boardUI.mHiddenParent.gameObject.SetActive(false);
            boardUI.mBankCardList = Obj("mBankCardList", board.transform).transform;
            boardUI.mBankCardList.gameObject.SetActive(false);
            boardUI.mPreviewParent = Obj("mPreviewParent", gameScreen).transform;
            // UIManager and BoardUI share one preview parent on the game screen.
            ui.mPreviewRegion = boardUI.mPreviewParent;
            boardUI.mForSaleParent = Obj("mForSaleParent", boardUI.mForSaleWindow.transform).transform;
            boardUI.mForSaleCost = Text("mForSaleCost", boardUI.mForSaleWindow.transform);
            boardUI.mInJailPiece = Add<Image>("mInJailPiece", boardUI.mInJailWindow.transform);
            Transform tradedMortgage = boardUI.mTradedMortgagedAssetsWindow.transform;
            boardUI.mTradedMortgagePiece = Add<Image>("mTradedMortgagePiece", tradedMortgage);
            boardUI.mTradedMortgageNameTab = Add<Image>("mTradedMortgageNameTab", tradedMortgage);
            boardUI.mTradedMortgageNameLabel = Text("mTradedMortgageNameLabel", tradedMortgage);
            boardUI.mTradedMortgageCostLabel = Text("mTradedMortgageCostLabel", tradedMortgage);
            var menu = Obj("Menu", gameScreen).transform;
            // mMenuButton stores the button's object, while the other menu fields store the Button
            // components.
            boardUI.mMenuButton = Button("mMenuButton", menu, "MENU").gameObject;
            boardUI.mBuildButton = Button("mBuildButton", menu, "BUILD");
            boardUI.mSellButton = Button("mSellButton", menu, "SELL");
            boardUI.mMortgageButton = Button("mMortgageButton", menu, "MORTGAGE");
            boardUI.mRedeemButton = Button("mRedeemButton", menu, "REDEEM");
            boardUI.mTradeButton = Button("mTradeButton", menu, "TRADE");
            boardUI.mLogButton = Button("mLogButton", menu, "LOG");
            boardUI.mChatButton = Button("mChatButton", menu, "CHAT");
            boardUI.mRollObject = Obj("mRollObject", gameScreen);
            ui.mRollButton = Button("mRollButton", boardUI.mRollObject.transform, "ROLL");
            // The button's existing Image is reused if GetComponent returns one; otherwise a new
            // Image is added.
            ui.mRollButtonImage = ui.mRollButton.GetComponent<Image>() ?? Add<Image>(ui.mRollButton.gameObject);
            ui.mRollText = Text("mRollText", boardUI.mRollObject.transform);
            boardUI.mInitGameScreen = Obj("mInitGameScreen", gameScreen);
            boardUI.mInitGameScreen.SetActive(false);
            boardUI.mInitLoadingText = Text("mInitLoadingText", boardUI.mInitGameScreen.transform);
            // BoardUI is a plain object, so Fill reaches it through reflection and places its
            // remaining references under the board.
            Fill(boardUI, board.transform);

            // The log entry template goes to GameManager together with the LogList parent inside
            // the log window.
            var log = Add<EventLog>("LogEntry", prefabs.transform);
            Fill(log, log.transform);
            gm.mLogPrefab = log.gameObject;
            board.mLogScrollRect = Add<ScrollRect>(boardUI.mLogWindow);
            // Fill reaches the ScrollRect's own public and serialized fields and gives the empty
            // ones children of the log window.
            Fill(board.mLogScrollRect, boardUI.mLogWindow.transform);
            gm.mLogParent = Obj("LogList", boardUI.mLogWindow.transform).transform;
            board.mTweenController = Add<BoardTweenController>("BoardTweenController", board.transform);
            // A single tween entry moves the log list, with an offset of (300, 0, 0) and a timer
            // of 0.3.
            board.mTweenController.components = new[] { new BoardUIComponent { trans = gm.mLogParent, offset = new Vector3(300f, 0f, 0f), timer = 0.3f } };
            board.mExtraBoardOverlay = Obj("mExtraBoardOverlay", board.transform);

            var notifications = Obj("Notifications", gameScreen).transform;
            // Each public NotificationController field of BoardNotifications gets its own object
            // named after the field. That object has a Panel child, which holds the filled
            // references and starts hidden. Fields of other types are skipped.
            foreach (FieldInfo f in typeof(BoardNotifications).GetFields())
            {
                if (f.FieldType != typeof(NotificationController)) continue;
                var n = Add<NotificationController>(f.Name, notifications);
                n.mObject = Obj("Panel", n.transform);
                Fill(n, n.mObject.transform);
                n.mObject.SetActive(false);
                // The controller is written into the board's BoardNotifications instance, not into
                // a copy.
                f.SetValue(board.mBoardNotifications, n);
            }

            // Cards
            cards.mGame = gm;
            cards.mCards = new List<Card>();
            cards.mCardsObject = new List<GameObject>();
            cards.mChanceCards = new List<Card>();
            cards.mCommunityChestCards = new List<Card>();
            // The player-cards controller sits on the hidden parent, so it is never shown.
            cards.mPlayerCardsController = Add<PlayerCardsController>(boardUI.mHiddenParent.gameObject);
            cards.mOptions = new Options();
            var options = Obj("Options", gameScreen).transform;
            // Each public field of Options receives a button object labelled with the field's
            // name, so every such field must be typed GameObject.
            foreach (FieldInfo f in typeof(Options).GetFields())
                f.SetValue(cards.mOptions, Button(f.Name, options, f.Name).gameObject);
            // These three option buttons are moved into the in-jail window. This SetParent
            // overload keeps their world position.
            foreach (GameObject jailButton in new[] { cards.mOptions.mPay100FineButton, cards.mOptions.mUseCardButton, cards.mOptions.mRollForDouble })
                jailButton.transform.SetParent(boardUI.mInJailWindow.transform);
            cards.mClosePreviewButton = Button("mClosePreviewButton", gameScreen, "CLOSE").gameObject;
            // The two numbers set how many Rent and Note labels a card gets. For example, the city
            // card gets Rent0 to Rent5 and Note0 to Note2, while the chance and community chest
            // cards get none.
            cards.mCardPrefabs = new CardPrefabs
            {
                mCityCardPrefab = CardPrefab("CityCard", prefabs.transform, 6, 3),
                mStationCardPrefab = CardPrefab("StationCard", prefabs.transform, 4, 1),
                mElectricCompanyPrefab = CardPrefab("ElectricCompanyCard", prefabs.transform, 0, 1),
                mWaterworksCompanyPrefab = CardPrefab("WaterworksCard", prefabs.transform, 0, 1),
                mIncomeTaxPrefab = CardPrefab("IncomeTaxCard", prefabs.transform, 0, 1),
                mSuperTaxPrefab = CardPrefab("SuperTaxCard", prefabs.transform, 0, 1),
                mChancePrefab = CardPrefab("ChanceCard", prefabs.transform, 0, 0),
                mCommunityPrefab = CardPrefab("CommunityChestCard", prefabs.transform, 0, 0)
            };

            // Players' tabs, dice, VFX
            ui.mPlayerObject = new PlayerProfileHandler[6];
            for (int i = 0; i < 6; i++)
            {
                // Tab i is named PlayerTab(i + 1) and sits under mGameScreenx2. Fill creates its
                // indicator and money labels before they are hidden.
                var tab = Add<PlayerProfileHandler>("PlayerTab" + (i + 1), ui.mGameScreenx2.transform);
                tab.mProfileObject = tab.gameObject;
                Fill(tab, tab.transform);
                tab.mGameOverIndicator.SetActive(false);
                tab.mEarnedMoney.gameObject.SetActive(false);
                tab.mSpentMoney.gameObject.SetActive(false);
                // Sprites and colors are neither objects nor components, so Fill leaves them and
                // they are set here by hand.
                tab.mActiveBackgroundImage = Sprite("ActiveTab");
                tab.mInactiveBackgroundImage = Sprite("InactiveTab");
                tab.colorInactive = Color.grey;
                tab.mSelectedColor = Color.white;
                tab.mUnselectedColor = Color.grey;
                ui.mPlayerObject[i] = tab;
            }
            var dice = Add<Dice>("Dice", gameScreen);
            Fill(dice, dice.transform);
            dice.mDiceSprites = new Sprite[6];
            // The six face sprites are named Dice1 to Dice6. Both animator objects are hidden
            // after Fill has created them.
            for (int i = 0; i < 6; i++) dice.mDiceSprites[i] = Sprite("Dice" + (i + 1));
            dice.mDice1AnimatorObject.SetActive(false);
            dice.mDice2AnimatorObject.SetActive(false);
            ui.mVFX = new VFXComponents();
            Fill(ui.mVFX, ui.mGameScreenx2.transform);
            // Hides the object of each public VFXComponents field. The cast expects every such
            // field to hold a SwfClipController set by the Fill above.
            foreach (FieldInfo f in typeof(VFXComponents).GetFields()) ((SwfClipController)f.GetValue(ui.mVFX)).gameObject.SetActive(false);

            // Trading, auction, debt, chat, cheats
            var tradeOffer = Add<TradeController>(boardUI.mTradeOfferWindow);
            var tradeDecision = Add<TradeController>(boardUI.mTradeDecisionWindow);
            // Both trade windows get the same setup. The foreach variable is fresh on each pass,
            // so each listener calls its own controller.
            foreach (var trade in new[] { tradeOffer, tradeDecision })
            {
                trade.mGame = gm;
                // These scroll views are added directly, not by Fill, so they get no scrollbar.
                trade.mInitiatorCardContentObject = Add<ScrollRect>("mInitiatorCardContentObject", trade.transform).gameObject;
                trade.mInitiatorCardContent = Obj("mInitiatorCardContent", trade.mInitiatorCardContentObject.transform).transform;
                trade.mDeciderCardContentObject = Add<ScrollRect>("mDeciderCardContentObject", trade.transform).gameObject;
                trade.mDeciderCardContent = Obj("mDeciderCardContent", trade.mDeciderCardContentObject.transform).transform;
                trade.mHiddenTransform = boardUI.mHiddenParent;
                Fill(trade, trade.transform);
                // The edited text is ignored, and the handler reads the field itself. The listener
                // is added after Fill because Fill creates the input field.
                trade.mSendInputField.onEndEdit.AddListener(text => trade.OnEditSendField());
                trade.mAskInputField.onEndEdit.AddListener(text => trade.OnEditAskField());
            }
            ui.mTrade = tradeOffer;

            var auction = Add<AuctionHouse>(boardUI.mAuctionHouseWindow);
            auction.mGame = gm;
            // The auction log template is an image holding a Text label, plus an OldText label, a
            // WinnerMark and a WinnerCrown that all start hidden.
            var auctionLog = Add<Image>("AuctionLog", prefabs.transform);
            Text("Text", auctionLog.transform);
            Text("OldText", auctionLog.transform).gameObject.SetActive(false);
            Obj("WinnerMark", auctionLog.transform).SetActive(false);
            Obj("WinnerCrown", auctionLog.transform).SetActive(false);
            auction.mAuctionLog = auctionLog.gameObject;
            auction.mOldLogColor = Color.grey;
            auction.mOldLogTextColor = Color.white;
            Fill(auction, auction.transform);
            // The bid listener is added after Fill, which creates mBidInput.
            auction.mBidInput.onEndEdit.AddListener(text => auction.OnEditAuctionField());

            var bankruptcy = Add<BankruptcyController>(boardUI.mBankruptcyOrRepayWindow);
            Fill(bankruptcy, bankruptcy.transform);

            var chat = Add<ChatHandler>(boardUI.mChatWindow);
            chat.mGame = gm;
            // The chat line template is a label under Prefabs.
            chat.mChatLogPrefab = Text("ChatLine", prefabs.transform).gameObject;
            chat.mViewPort = Obj("mViewPort", chat.transform).transform;
            // The inactive log parent holds the chat's log parent, so chat lines placed there stay
            // hidden.
            chat.mInActiveLogParent = Obj("mInActiveLogParent", gameScreen).transform;
            chat.mInActiveLogParent.gameObject.SetActive(false);
            chat.mLogParent = Obj("mLogParent", chat.mInActiveLogParent).transform;
            // The new-message marker rides on the chat button and starts hidden.
            chat.mNewChatRecievedObject = Obj("mNewChatRecievedObject", boardUI.mChatButton.transform);
            chat.mNewChatRecievedObject.SetActive(false);
            Fill(chat, chat.transform);

            var cheat = Add<CheatController>("CheatPanel", gameScreen);
            cheat.mGame = gm;
            Fill(cheat, cheat.transform);
            // The roll slider takes whole values from 2 to 12. The id slider keeps Unity's default
            // minimum of 0, so it runs from 0 to 5, which gives six values for the six player
            // slots.
            cheat.mCheatSlider.minValue = 2;
            cheat.mCheatSlider.maxValue = 12;
            cheat.mCheatSlider.wholeNumbers = true;
            cheat.mCheatIdSlider.maxValue = 5;
            cheat.mCheatIdSlider.wholeNumbers = true;

            Add<UIAnimator>("UIAnimator", canvas.transform);
            // The platform manager gets the camera, the single canvas and eight bare back-button
            // objects named BackButton0 to BackButton7.
            var platform = Add<PlatformManager>("PlatformManager", canvas.transform);
            platform.mGame = gm;
            platform.mainCam = camera;
            platform.mCanvas = new[] { canvas };
            platform.mBackButtons = new GameObject[8];
            for (int i = 0; i < 8; i++) platform.mBackButtons[i] = Obj("BackButton" + i, platform.transform);
            Fill(platform, platform.transform);

            // The managers' references
            gm.mBoard = board;
            gm.mCardManager = cards;
            gm.mMovement = movement;
            gm.mUIManager = ui;
            gm.mPhoton = photon;
            // The offer controller and the decision controller are separate instances, and both
            // report to this GameManager.
            gm.mTrade = tradeOffer;
            gm.mTradeDecision = tradeDecision;
            gm.mAuctionHouse = auction;
            gm.mDice = dice;
            gm.mBankruptcy = bankruptcy;
            gm.mChatHandler = chat;
            gm.mAI = ai;
            gm.mTimeController = time;
            gm.mPlayFab = playFab;
            // The property list starts empty. All six player slots hold new Player objects, and
            // colour i belongs to player i.
            gm.mProperties = new List<Property>();
            gm.mPlayers = new Player[6];
            for (int i = 0; i < 6; i++) gm.mPlayers[i] = new Player();
            gm.mPlayerColor = new[] { new Color(0.93f, 0.11f, 0.14f), new Color(0f, 0.45f, 0.74f), new Color(0.12f, 0.7f, 0.35f),
                new Color(1f, 0.78f, 0f), new Color(0.58f, 0.25f, 0.7f), new Color(0.97f, 0.58f, 0.12f) };
            movement.mBoard = board;
            movement.mGame = gm;
            // The free-roam transform is created under the board for the movement manager.
            movement.mFreeRoam = Obj("FreeRoam", board.transform).transform;
            ai.mGame = gm;
            time.mGame = gm;
            // The round time and the bid time are set by hand.
            time.mTimeEachRound = 30f;
            time.mTimeEachBidSession = 10f;
            photon.mGame = gm;
            // The PhotonView sits on the Photon manager's own object, and the connection label
            // sits on the matchmaker screen.
            photon.mPhotonView = Add<PhotonView>(photon.gameObject);
            photon.mConnectionLabel = Text("mConnectionLabel", ui.mMatchMakerScreen.transform);
            ui.mGame = gm;
            ui.mBoard = board;
            // This Fill runs last, so every UIManager field assigned above is kept and only
            // references that are still empty get objects under the canvas.
            Fill(ui, canvas.transform);
        }

        /// <summary>
        /// Builds each field name from a place prefix and a suffix, such as m1stPlace plus
        /// CircleColor. colors[i] goes to the circle, and the standing color is always white. The
        /// controller needs all eight public fields, or SetField fails.
        /// </summary>
        static void SetPlaceColors(object controller)
        {
            Color[] colors = { new Color(1f, 0.84f, 0f), new Color(0.75f, 0.75f, 0.75f), new Color(0.8f, 0.5f, 0.2f), Color.grey };
            string[] places = { "m1stPlace", "m2ndPlace", "m3rdPlace", "mOtherPlace" };
            for (int i = 0; i < 4; i++)
            {
                SetField(controller, places[i] + "CircleColor", colors[i]);
                SetField(controller, places[i] + "StandingColor", Color.white);
            }
        }

        /// <summary>
        /// Fill runs after the label arrays are built and creates the four marker objects that the
        /// loop below hides.
        /// </summary>
        static GameObject CardPrefab(string name, Transform parent, int rents, int notes)
        {
            var card = Add<Card>(name, parent);
            card.tileObject = card.gameObject;
            card.titleDeeds = new TextMeshProUGUI[rents];
            for (int i = 0; i < rents; i++) card.titleDeeds[i] = Text("Rent" + i, card.transform);
            card.tileMortgage = new TextMeshProUGUI[notes];
            for (int i = 0; i < notes; i++) card.tileMortgage[i] = Text("Note" + i, card.transform);
            Fill(card, card.transform);
            foreach (GameObject mark in new[] { card.tileMortgageIndicator, card.outGoingTrade, card.inComingTrade, card.mPreviewBackdrop })
                mark.SetActive(false);
            return card.gameObject;
        }

        // ---- helpers ----

        static GameObject Obj(string name, Transform parent)
        {
            // Passing false to SetParent keeps the new object's local position, rotation and scale
            // as they are. A null parent leaves the object at the scene root.
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// One overload makes a new object for the component, and the other adds the component to
        /// an existing object so that it can carry several components.
        /// </summary>
        static T Add<T>(string name, Transform parent) where T : Component { return Obj(name, parent).AddComponent<T>(); }
        static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

        static TextMeshProUGUI Text(string name, Transform parent, string text = "")
        {
            // The label text defaults to an empty string.
            var label = Add<TextMeshProUGUI>(name, parent);
            label.text = text;
            return label;
        }

        static Button Button(string name, Transform parent, string label)
        {
            var button = Add<Button>(name, parent);
            // The label is a child named Text, so every button made here carries its caption as a
            // separate object.
            Text("Text", button.transform, label);
            return button;
        }

        static Sprite Sprite(string name)
        {
            // Makes a 1×1 texture and a rect that covers all of it, with the pivot at the
            // lower-left corner. The name is the only thing that tells the sprites apart.
            var sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        static void SetField(object target, string field, object value)
        {
            // GetField finds only public instance fields by their exact name. For an unknown name
            // it returns null, so this call then throws.
            target.GetType().GetField(field).SetValue(target, value);
        }

        /// <summary>
        /// Gives every empty GameObject, Transform and engine or plug-in component reference of a script a
        /// blank object named after the field, under the parent; goes into the script's field groups too.
        /// </summary>
        static void Fill(object target, Transform parent)
        {
            // Private fields are included in the search so that those marked SerializeField can be
            // found. Static fields are not scanned.
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                Type type = f.FieldType;
                object value = f.GetValue(target);
                if (type == typeof(GameObject))
                {
                    // Only null fields get a new object, and anything set earlier is kept.
                    if (value == null) f.SetValue(target, Obj(f.Name, parent));
                }
                else if (type == typeof(Transform) || type == typeof(RectTransform))
                {
                    if (value == null) f.SetValue(target, Obj(f.Name, parent).transform);
                }
                else if (typeof(Component).IsAssignableFrom(type) && type.Assembly == engine)
                {
                    if (value != null) continue;
                    // A Button field gets a Button with an empty-labelled Text child through the
                    // Button helper, while any other type is added to a fresh object.
                    Component component = type == typeof(Button) ? Button(f.Name, parent, string.Empty) : Obj(f.Name, parent).AddComponent(type);
                    // Only a scroll view created here gets a Scrollbar child as its vertical
                    // scrollbar.
                    if (component is ScrollRect scroll) scroll.verticalScrollbar = Add<Scrollbar>("Scrollbar", scroll.transform);
                    f.SetValue(target, component);
                }
                else if (value != null && type.Assembly == game && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !(value is Player))
                {
                    // Non-null serializable classes from the game assembly, except Player, are
                    // filled in place under the same parent. Their objects therefore become
                    // siblings of the outer script's objects.
                    Fill(value, parent);
                }
            }
        }
    }
}
