/*
 * Runs every menu and match screen from one MonoBehaviour. It turns screen GameObjects on and off
 * and records the top screen in mCurrentScreen, so the Escape key, polled each frame in Update,
 * can be sent to the right back action by BackButtonHandler. Start resets everything to the title
 * screen, restores the player profile from PlayerPrefs or asks for one, checks the build against a
 * remote version and initializes ads. Menu buttons set the game mode on the GameManager and lead
 * through player selection, matchmaking or the private-room screens to StartGame, which plays the
 * board spawn animation before the first turn. During play it restyles the player tabs, and at the
 * end it builds the standings from the knock-out order.
 */
using FTRuntime;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UI = GARTAREN.Eleven.Monopoly.UI;

namespace GARTAREN.Eleven.Monopoly
{
    /// <summary>
    /// Owns screen navigation. Each method that opens or closes a screen must also update
    /// mCurrentScreen, because BackButtonHandler decides what Escape does from that value alone,
    /// not from which GameObjects are active.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public GameManager mGame;
        public Matchmaker mMatchMaker;
        public TradeController mTrade;
        public Board mBoard;
        /// <summary>
        /// One tab per player seat, indexed by player ID. SetMoneyStats, SetPlayerName and the
        /// turn-indicator code index it directly, so it needs at least as many entries as
        /// mGame.mPlayerCount.
        /// </summary>
        public PlayerProfileHandler[] mPlayerObject;
        /// <summary>
        /// The screen that currently receives back presses. It starts as Title in
        /// ResetScreensAndWindows, and the open/close methods below keep it in step with the
        /// visible screen.
        /// </summary>
        private UI.ScreenID mCurrentScreen;
        public GameObject mTitleScreen;
        public GameObject mVersusPlayerScreen;
        public GameObject mMatchMakerScreen;
        public GameObject mLeaveMMScreen;
        public GameObject mGameScreen;
        public GameObject mGameScreenx2;
        public GameObject mPauseScreen;
        public GameObject mLostGameScreen;
        public GameObject mWonGameScreen;
        public GameObject mWonLostScreenx2;
        public GameObject mExitGameScreen;
        public GameObject mProfileScreen;
        public GameObject mCreateOrJoinRoomScreen;
        public GameObject mCreatingRoomScreen;
        public GameObject mRoomCreationFailedScreen;
        public GameObject mRoomCreatedScreen;
        public GameObject mWaitingForOthersScreen;
        public GameObject mJoinPrivateRoomScreen;
        public GameObject mJoiningRoomScreen;
        public GameObject mInvalidRoomCodeScreen;
        public GameObject mNoInternetScreen;
        public GameObject mSettingsScreen;
        public GameObject mLostConnectionScreen;
        public GameObject mProfileCreateScreen;
        public GameObject mLatestBuildScreen;
        public Transform mPreviewRegion;
        public Button mRollButton;
        public Image mRollButtonImage;
        public TextMeshProUGUI mRollText;
        public GameObject mProfileBackButtonObject;
        public VFXComponents mVFX;
        public GameObject mHelpWindow;
        public GameObject mHelpWindow2;
        public Button mEditProfileButton;
        public ProfileHandler mProfileHandler;
        public Image mTitleProfilePhoto;
        public TextMeshProUGUI mTitleProfileName;
        public Sprite mDefaultAvatar;
        public Color mActiveColorText;
        public Color mActiveDebtColorText;
        public Color mInactiveColorText;
        public Material mActiveMaterial;
        public Material mInactiveMaterial;
        /// <summary>
        /// mMode, mName and mID hold the local profile loaded at startup and are handed to the
        /// PlayFab login. mMode is compared against "Facebook" and "Guest", and in Guest mode mID
        /// is parsed as an index into mGuestPictures.
        /// </summary>
        public string mMode = string.Empty;
        public string mName = string.Empty;
        public string mID = string.Empty;
        public SelectPlayerController mSelectPlayerController;
        public PrivateRoomCreatedController mPrivateRoomCreatedController;
        public WaitingController mWaitingController;
        public InvalidRoomController mInvalidRoomController;
        /// <summary>
        /// Holds the screen that was on top when the NoInternet or UpdateGame overlay opened, so
        /// closing the overlay can restore it. It holds only one value, so opening a second such
        /// overlay over the first replaces the saved screen.
        /// </summary>
        private UI.ScreenID mPreviousScreen;
        private Vector3 mVectAdditional = new Vector3(300.0f, 0.0f, 0.0f);
        /// <summary>
        /// Scale targets for the spawn animations: tiles, board buttons and player tabs start at
        /// mVectZero; each tab pops to mVectMidPoint (1.5 times taller) and then settles at
        /// mVectOne.
        /// </summary>
        private Vector3 mVectZero = new Vector3(0.0f, 0.0f, 0.0f);
        private Vector3 mVectMidPoint = new Vector3(1.0f, 1.5f, 1.0f);
        private Vector3 mVectOne = new Vector3(1.0f, 1.0f, 1.0f);
        public GameObject mAdHelperObject;
        public GameObject mEndGamePlayerProfile;
        public Transform mWinEndGameParent;
        public Transform mLoseEndGameParent;
        /// <summary>
        /// Shared random source used only to pick a guest avatar in FetchRandomGuestPicture.
        /// </summary>
        System.Random r = new System.Random();
        /// <summary>
        /// Guest avatars. A guest's profile ID is stored as the decimal index of the chosen sprite
        /// in this array.
        /// </summary>
        public Sprite[] mGuestPictures;
        public Sprite[] mPictures;
        /// <summary>
        /// Sets the state to Help so that Escape closes this window through CloseHelpWindow.
        /// </summary>
        public void OpenHelpWindow()
        {
            mCurrentScreen = UI.ScreenID.Help;
            mHelpWindow.SetActive(true);
        }
        /// <summary>
        /// Always returns the state to Settings, whatever screen opened the window, so it assumes
        /// the first help window is opened from the settings screen.
        /// </summary>
        public void CloseHelpWindow()
        {
            mCurrentScreen = UI.ScreenID.Settings;
            mHelpWindow.SetActive(false);
        }
        /// <summary>
        /// Sets the state to Help2 so that Escape reaches CloseHelp2Window.
        /// </summary>
        public void OpenHelp2Window()
        {
            mCurrentScreen = UI.ScreenID.Help2;
            mHelpWindow2.SetActive(true);
        }
        /// <summary>
        /// Always returns the state to Pause, so it assumes the second help window sits on the
        /// in-game pause screen.
        /// </summary>
        public void CloseHelp2Window()
        {
            mCurrentScreen = UI.ScreenID.Pause;
            mHelpWindow2.SetActive(false);
        }
        /// <summary>
        /// Order matters here. Screens are reset first so that ShowSetupProfile, or the
        /// outdated-build message raised through mGame.OnNotLatestBuild, can then open on top of a
        /// known state.
        /// </summary>
        void Start()
        {
            ResetScreensAndWindows();
            ProfileSetupActivity();
            if (!IsLatestVersion())
            {
                mGame.OnNotLatestBuild();
            }
            LoadUnityAds();
        }
        private void LoadUnityAds()
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
        }
        /// <summary>
        /// Shows the rewarded video placement when it is ready. Otherwise it falls back to an
        /// interstitial through the AdHelper singleton, and does nothing if no AdHelper exists in
        /// the scene.
        /// </summary>
        public void ShowRewardedAd()
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                var options = new ShowOptions { resultCallback = HandleShowResult };
                Advertisement.Show("rewardedVideo", options);
            }
            else
            {
                if (AdHelper.instance != null)
                {
                    AdHelper.instance.ShowInterstitial();
                }
            }
        }
        /// <summary>
        /// Only logs the outcome; nothing in this class grants anything for a finished ad.
        /// </summary>
        private void HandleShowResult(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    Debug.Log("The ad was successfully shown.");
                    break;
                case ShowResult.Skipped:
                    Debug.Log("The ad was skipped before reaching the end.");
                    break;
                case ShowResult.Failed:
                    Debug.LogError("The ad failed to be shown.");
                    break;
            }
        }
        /// <summary>
        /// Compares a hard-coded local version string, chosen by skin, with a Remote Settings value
        /// read under a key that also depends on the skin. When the key is missing the default
        /// "None" is returned and the build counts as latest, so an unreachable or unset remote
        /// value never blocks play. For example, local "1.3" against remote "1.3" gives true, and
        /// against "1.4" gives false.
        /// </summary>
        public bool IsLatestVersion()
        {
            string localVer = MonopolyConstants.Skin == MonopolyConstants.Skins.Business ? "1.3" : "1.0";
            string remoteVer = MonopolyConstants.Skin == MonopolyConstants.Skins.Business ? RemoteSettings.GetString("GameVersion", "None") : RemoteSettings.GetString("GameVersion_ReSkin1", "None");
            Debug.Log("Local: " + localVer + "; Remote: " + remoteVer);
            // This is a plain string equality check, so a remote value of "1.30" would not match a
            // local "1.3".
            if (localVer == remoteVer)
            {
                Debug.Log("Latest build");
                return true;
            }
            else if (remoteVer == "None")
            {
                return true;
            }
            Debug.Log("Not latest");
            return false;
        }
        /// <summary>
        /// Saves the current screen before switching to UpdateGame, so that closing the message
        /// through OnBackFromUpdateGame returns to it.
        /// </summary>
        public void OpenLatestBuildMessage()
        {
            mPreviousScreen = mCurrentScreen;
            mCurrentScreen = UI.ScreenID.UpdateGame;
            mLatestBuildScreen.SetActive(true);
        }
        public void HideLatestBuildMessage()
        {
            OnBackFromUpdateGame();
        }
        /// <summary>
        /// Opens the game's store page in the platform browser or store app.
        /// </summary>
        public void UpdateGame()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=business.monopoly.city&hl=en");
        }
        /// <summary>
        /// Puts the UI into its launch layout: only the title screen is visible and the state is
        /// Title. All player tabs are hidden until SetPlayerName shows a profile, and the board UI
        /// is reset.
        /// </summary>
        private void ResetScreensAndWindows()
        {
            mCurrentScreen = UI.ScreenID.Title;
            mTitleScreen.SetActive(true);
            mVersusPlayerScreen.SetActive(false);
            mMatchMakerScreen.SetActive(false);
            mLeaveMMScreen.SetActive(false);
            mGameScreen.SetActive(false);
            mGameScreenx2.SetActive(false);
            mPauseScreen.SetActive(false);
            mLostGameScreen.SetActive(false);
            mWonGameScreen.SetActive(false);
            mWonLostScreenx2.SetActive(false);
            mExitGameScreen.SetActive(false);
            mProfileScreen.SetActive(false);
            mCreateOrJoinRoomScreen.SetActive(false);
            mCreatingRoomScreen.SetActive(false);
            mRoomCreationFailedScreen.SetActive(false);
            mRoomCreatedScreen.SetActive(false);
            mWaitingForOthersScreen.SetActive(false);
            mJoinPrivateRoomScreen.SetActive(false);
            mJoiningRoomScreen.SetActive(false);
            mInvalidRoomCodeScreen.SetActive(false);
            mNoInternetScreen.SetActive(false);
            mSettingsScreen.SetActive(false);
            mLostConnectionScreen.SetActive(false);
            mProfileCreateScreen.SetActive(false);
            mLatestBuildScreen.SetActive(false);
            ResetPlayerObjects();
            mBoard.OnResetBoardUI();
        }
        /// <summary>
        /// Returning players skip profile creation. Their details come from the in-memory
        /// LocalPlayerProfile cache when it holds a non-default photo, and otherwise from
        /// PlayerPrefs through LoadProfile. Either path fills mName, mMode and mID before the
        /// PlayFab login call that follows.
        /// </summary>
        private void ProfileSetupActivity()
        {
            if (IsProfileSetup())
            {
                // The edit button stays disabled until a profile photo has been resolved; each
                // loading path turns it back on.
                mEditProfileButton.enabled = false;
                Debugger.Log("IsProfileSetup", Debugger.UI);
                //Load From Cache.
                if (LocalPlayerProfile.IsProfileLoaded && LocalPlayerProfile.Photo != mDefaultAvatar)
                {
                    Debug.Log("LocalPlayerProfile.Photo : photo != default; " + (LocalPlayerProfile.Photo != mDefaultAvatar));
                    LoadProfileFromCache();
                }
                else
                {
                    LoadProfile();
                }
                // Runs straight after loading. In Facebook mode the picture download is still
                // pending at this point, but the login only needs the name, mode and ID, which are
                // already set.
                mProfileHandler.mPlayFab.Login(mName, mMode, mID);
            }
            else
            {
                Debugger.Log("OnSetupProfile", Debugger.UI);
                // First launch with no saved profile: the title screen is replaced by profile
                // creation.
                ShowSetupProfile();
            }
        }
        private void ShowSetupProfile()
        {
            mCurrentScreen = UI.ScreenID.ProfileCreate;
            mTitleScreen.SetActive(false);
            mProfileCreateScreen.SetActive(true);
        }
        private void LoadProfileFromCache()
        {
            Debug.Log("Loading From Cache");
            mName = LocalPlayerProfile.Name;
            mMode = LocalPlayerProfile.LoginMode;
            mID = LocalPlayerProfile.ProfileID;
            Sprite photo = LocalPlayerProfile.Photo;
            // Logs this.name, the Unity object's name, not mName.
            Debug.Log("Name: " + this.name);
            mGame.SetPlayerProfile(mName, mMode, mID, photo);
            SetTitleProfile(mName, photo);
            mEditProfileButton.enabled = true;
        }
        /// <summary>
        /// Opens the profile editor. The back button is offered only once a profile has been saved,
        /// because OnBackFromGuestSetup ignores back presses until then.
        /// </summary>
        public void OnSetupProfile()
        {
            mCurrentScreen = UI.ScreenID.ProfileEdit;
            mTitleScreen.SetActive(false);
            mProfileCreateScreen.SetActive(false);
            mProfileScreen.SetActive(true);
            mProfileBackButtonObject.SetActive(IsProfileSetup());
        }
        /// <summary>
        /// The setup flag is the string "True" under the "ProfileSetup" key. A missing key reads as
        /// an empty string, so a first launch counts as not set up.
        /// </summary>
        public bool IsProfileSetup()
        {
            return PlayerPrefs.GetString("ProfileSetup") == "True";
        }
        /// <summary>
        /// Called when profile creation finishes. It sets the persistent flag, pushes the profile
        /// to the GameManager and the title bar, and saves mode, ID and name to PlayerPrefs so
        /// LoadProfile can restore them on the next launch.
        /// </summary>
        public void OnProfileSetupComplete(string mode, string id, string name, Sprite photo)
        {
            PlayerPrefs.SetString("ProfileSetup", "True");
            mCurrentScreen = UI.ScreenID.Title;
            mGame.SetPlayerProfile(name, mode, id, photo);
            SetTitleProfile(name, photo);
            SaveProfileDetails(mode, id, name);
            mProfileScreen.SetActive(false);
            mTitleScreen.SetActive(true);
        }
        public void SetTitleProfile(string name, Sprite photo)
        {
            mTitleProfileName.text = name;
            mTitleProfilePhoto.sprite = photo;
        }
        private void SaveProfileDetails(string mode, string id, string name)
        {
            Debug.Log("Save Profile Details: Mode - " + mode + "; ID - " + id + "; Name - " + name);
            PlayerPrefs.SetString("LocalPlayer_Mode", mode);
            PlayerPrefs.SetString("LocalPlayer_ID", id);
            PlayerPrefs.SetString("LocalPlayer_Name", name);
        }
        /// <summary>
        /// Rebuilds the profile from the three PlayerPrefs keys written by SaveProfileDetails.
        /// Facebook profiles first show the default avatar and then swap in the downloaded picture.
        /// Guest profiles look up their picture at once. Any other mode leaves the fields filled
        /// but sets no profile.
        /// </summary>
        private void LoadProfile()
        {
            mMode = PlayerPrefs.GetString("LocalPlayer_Mode");
            mName = PlayerPrefs.GetString("LocalPlayer_Name");
            mID = PlayerPrefs.GetString("LocalPlayer_ID");
            Debug.Log("ID in Load Profile: " + mID);
            if (mMode == "Facebook")
            {
                mGame.SetPlayerProfile(mName, mMode, mID, mDefaultAvatar);
                SetTitleProfile(mName, mDefaultAvatar);
                Debugger.Log("Facebook Mode", Debugger.UI);
                StartCoroutine(FetchFacebookPicture(mID, mName));
            }
            else if (mMode == "Guest")
            {
                Debugger.Log("Guest Mode: " + mID, Debugger.UI);
                // int.Parse throws on an ID that is not a number, and an index outside
                // mGuestPictures throws as well. A stored ID of "3" picks the fourth guest sprite.
                Sprite photo = mGuestPictures[int.Parse(mID)];
                mGame.SetPlayerProfile(mName, mMode, mID, photo);
                SetTitleProfile(mName, photo);
                mEditProfileButton.enabled = true;
            }
        }
        /// <summary>
        /// Downloads the player's profile picture from the Facebook Graph picture endpoint at
        /// 500x500. On success it turns the texture into a full-size sprite with a bottom-left
        /// pivot. On any error it keeps the default avatar. Both branches re-enable the edit
        /// button, so editing is never left disabled by a failed download.
        /// </summary>
        private IEnumerator FetchFacebookPicture(string id, string name)
        {
            Debug.Log("ID to fetch: " + id);
            string url = "https://graph.facebook.com/" + id + "/picture?width=500&height=500";
            WWW www = new WWW(url);
            yield return www;
            if (www.error == null)
            {
                Texture2D texture = www.texture;
                Sprite photo = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.0f, 0.0f));
                mGame.SetPlayerProfile(name, mMode, id, photo);
                SetTitleProfile(name, photo);
                mEditProfileButton.enabled = true;
            }
            else
            {
                mGame.SetPlayerProfile(name, mMode, id, mDefaultAvatar);
                SetTitleProfile(name, mDefaultAvatar);
                Debugger.Log("www : " + www.error, Debugger.UI);
                Debugger.Log("Failed loading image: " + id, Debugger.UI);
                mEditProfileButton.enabled = true;
            }
        }
        /// <summary>
        /// Opens the editor already filled with the profile the GameManager currently holds,
        /// including the loaded Facebook photo, rather than the values saved in PlayerPrefs.
        /// </summary>
        public void OnEditProfile()
        {
            mCurrentScreen = UI.ScreenID.ProfileEdit;
            AudioManager.instance.PlayButtonTap();
            mTitleScreen.SetActive(false);
            mProfileScreen.SetActive(true);
            Debug.Log("Editing Profile: " + mGame.mPlayerProfile.loginMode + "; ID: " + mGame.mPlayerProfile.id);
            mProfileHandler.LoadProfile(mGame.mPlayerProfile.name, mGame.mPlayerProfile.photo, mGame.mPlayerProfile.id, mGame.mPlayerProfile.loginMode);
            mProfileBackButtonObject.SetActive(IsProfileSetup());
        }
        private void ResetPlayerObjects()
        {
            int _count = mPlayerObject.Length;
            for (int i = 0; i < _count; ++i)
            {
                mPlayerObject[i].gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Escape is the Android hardware back button in Unity, so both keyboard and device back
        /// presses reach BackButtonHandler.
        /// </summary>
        void Update()
        {
            if (IsEscapeKeyDown())
            {
                BackButtonHandler();
            }
        }
        private bool IsEscapeKeyDown()
        {
            return Input.GetKeyDown(KeyCode.Escape);
        }
        private void OnRestart()
        {
            PhotonNetwork.Disconnect();
            Application.LoadLevel(0);
        }
        /// <summary>
        /// Central back-press router. Every ScreenID that can be current needs a case here; a
        /// screen with no case ignores Escape. Several cases depend on extra game state, such as
        /// whether the room is private or the match is ready.
        /// </summary>
        public void BackButtonHandler()
        {
            Debugger.Log("Back Button Called", Debugger.UI);
            switch (mCurrentScreen)
            {
                case UI.ScreenID.ProfileEdit:
                    OnBackFromGuestSetup();
                    break;
                case UI.ScreenID.Title:
                    OnBackFromTitle();
                    break;
                case UI.ScreenID.VersusPlayer:
				// The VersusPlayer screen is shared. In a private room it was reached from the
				// create-or-join screen through OnCreateRoom, so back returns there instead of to
				// the title.
				if(mGame.mIsPrivateRoom)
				{
					OnBackFromCreateRoom();
				}
				else
				{
					OnBackFromVersusPlayer();
				}
                    break;
                case UI.ScreenID.MatchMaker:
                    // Once a match is ready, back may only close an open leave prompt; it can't
                    // open a new one. Before that, it toggles the leave prompt through
                    // OnBackFromMatchMaking.
                    if (mGame.mPhoton.mMatchReady)
                    {
                        if (mLeaveMMScreen.activeInHierarchy)
                        {
                            mLeaveMMScreen.SetActive(false);
                        }
                        else
                        {
                            //do nothing.
                        }
                    }
                    else
                    {
                        OnBackFromMatchMaking();
                    }
                    break;
                case UI.ScreenID.Game:
                    OnBackFromGame();
                    break;
                case UI.ScreenID.Pause:
                    OnBackFromPause();
                    break;
                case UI.ScreenID.PostGame:
                    OnBackFromPostGame();
                    break;
                case UI.ScreenID.Exit:
                    OnHideQuitDialog();
                    break;
                case UI.ScreenID.CreateOrJoinPrivateRoom:
                    OnBackFromCreateOrJoinRoom();
                    break;
                case UI.ScreenID.CreatingRoom:
                    OnBackFromCreatingRoom();
                    break;
                case UI.ScreenID.PrivateRoomCreated:
                    OnBackFromPrivateRoomCreated();
                    break;
                case UI.ScreenID.RoomCreationFailed:
                    OnBackFromPrivateRoomCreationFailed();
                    break;
                case UI.ScreenID.WaitingForOthers:
                    OnBackFromWaitingForOthers();
                    break;
                case UI.ScreenID.JoinPrivateRoom:
                    OnBackFromJoinPrivateRoom();
                    break;
                case UI.ScreenID.JoiningRoom:
                    OnBackFromJoiningPrivateRoom();
                    break;
                case UI.ScreenID.InvalidRoomCode:
                    BackFromJoinRoomFailed();
                    break;
                case UI.ScreenID.NoInternet:
                    BackFromNoInternet();
                    break;
                case UI.ScreenID.Settings:
                    OnBackFromSettings();
                    break;
                // Losing the connection is handled like leaving a finished game: the scenes are
                // reloaded.
                case UI.ScreenID.LostConnection:
                    OnBackFromPostGame();
                    break;
                case UI.ScreenID.UpdateGame:
                    OnBackFromUpdateGame();
                    break;
                case UI.ScreenID.Help:
                    CloseHelpWindow();
                    break;
                case UI.ScreenID.Help2:
                    CloseHelp2Window();
                    break;
            }
        }
        /// <summary>
        /// Ignored until a profile exists, so a new player can't back out of profile creation to an
        /// empty title screen.
        /// </summary>
        private void OnBackFromGuestSetup()
        {
            if (!IsProfileSetup())
            {
                return;
            }
            mCurrentScreen = UI.ScreenID.Title;
            mProfileScreen.SetActive(false);
            mTitleScreen.SetActive(true);
        }
        /// <summary>
        /// Updates one player's money label. Unless overrideFlag is set, the active player gets the
        /// active material, coloured by sign. An inactive player with non-negative money keeps the
        /// active material in the inactive colour, and an inactive player in debt gets the inactive
        /// material in the debt colour. The text then tweens from oldmoney to newmoney over half a
        /// second, or is written at once when overrideAnimateFlag is set.
        /// </summary>
        public void SetMoneyStats(int id, int oldmoney, int newmoney, bool overrideFlag = false, bool overrideAnimateFlag = false)
        {
            if (!overrideFlag)
            {
                if (id == mGame.GetActiveID())
                {
                    mPlayerObject[id].mMoneyLabel.material = mActiveMaterial;
                    mPlayerObject[id].mMoneyLabel.color = newmoney >= 0 ? mActiveColorText : mActiveDebtColorText;
                }
                else
                {
                    if (newmoney >= 0)
                    {
                        mPlayerObject[id].mMoneyLabel.material = mActiveMaterial;
                        mPlayerObject[id].mMoneyLabel.color = mInactiveColorText;
                    }
                    else
                    {
                        mPlayerObject[id].mMoneyLabel.material = mInactiveMaterial;
                        mPlayerObject[id].mMoneyLabel.color = mActiveDebtColorText;
                    }
                }
            }
            if (!overrideAnimateFlag)
            {
                // Each tween update writes the truncated value, so going from 1500 to 1200 counts
                // down through the numbers in between. A negative value is shown with the minus
                // sign before the currency symbol, for example -50 appears as "-" + Currency +
                // "50".
                LeanTween.value(this.gameObject, oldmoney, newmoney, 0.5f)
                .setOnUpdate((float val) =>
                {
                    mPlayerObject[id].mMoneyLabel.text = val >= 0 ? MonopolyConstants.Currency + (int)val : "-" + MonopolyConstants.Currency + Mathf.Abs((int)val);
                });
            }
            else
            {
                mPlayerObject[id].mMoneyLabel.text = newmoney >= 0 ? MonopolyConstants.Currency + newmoney : "-" + MonopolyConstants.Currency + Mathf.Abs(newmoney);
            }
        }
        /// <summary>
        /// Fills a player tab and makes its profile visible. An empty name shows as "Guest". The
        /// tab and pawn take the colour of mGame.mPlayers[id], so that player must already exist.
        /// </summary>
        public void SetPlayerName(int id, string name, Sprite picture)
        {
            mPlayerObject[id].mNameLabel.text = name != string.Empty ? name : "Guest";
            mPlayerObject[id].mProfileObject.SetActive(true);
            mPlayerObject[id].mNameTab.color = mGame.mPlayers[id].mColor;
            mPlayerObject[id].mPawnPart1.color = mGame.mPlayers[id].mColor;
            mPlayerObject[id].mProfilePicture.sprite = picture;
        }
        /// <summary>
        /// Shared by all public (non-private) modes. The play button reads "PLAY" here, while
        /// OnCreateRoom relabels it "SET" for private rooms.
        /// </summary>
        private void OnOpenSelectPlayer()
        {
            mCurrentScreen = UI.ScreenID.VersusPlayer;
            mTitleScreen.SetActive(false);
            mVersusPlayerScreen.SetActive(true);
            mSelectPlayerController.mPlayText.text = "PLAY";
        }
        private void OnBackFromVersusPlayer()
        {
            Debugger.Log("OnBackFromVersusPlayer", Debugger.UI);
            mCurrentScreen = UI.ScreenID.Title;
            mVersusPlayerScreen.SetActive(false);
            mTitleScreen.SetActive(true);
        }
        /// <summary>
        /// Back on the title screen doesn't quit. It opens the exit dialog and tries to show an ad
        /// alongside it.
        /// </summary>
        private void OnBackFromTitle()
        {
            mCurrentScreen = UI.ScreenID.Exit;
            ShowRewardedAd();
            mExitGameScreen.SetActive(true);
        }
        /// <summary>
        /// Restores whatever screen was current when OpenLatestBuildMessage saved it.
        /// </summary>
        private void OnBackFromUpdateGame()
        {
            mCurrentScreen = mPreviousScreen;
            mLatestBuildScreen.SetActive(false);
        }
        public void OnQuitGame()
        {
            AudioManager.instance.PlayButtonTap();
            Application.Quit();
        }
        /// <summary>
        /// Closing the exit dialog also hides any native ad that AdHelper may be showing with it.
        /// </summary>
        public void OnHideQuitDialog()
        {
            AudioManager.instance.PlayButtonTap();
            mCurrentScreen = UI.ScreenID.Title;
            if(AdHelper.instance != null)
            {
                AdHelper.instance.HideNativeAd();
            }
            mExitGameScreen.SetActive(false);
        }
        /// <summary>
        /// Each start method resets mIsPrivateRoom before setting the mode, because the
        /// VersusPlayer back action reads that flag.
        /// </summary>
        public void StartLocalMultiplayer()
        {
            AudioManager.instance.PlayButtonTap();
            mGame.mIsPrivateRoom = false;
            mGame.SetGameMode(Game.GameMode.LocalMultiplayer);
            OnOpenSelectPlayer();
        }
        /// <summary>
        /// Online play needs both an internet connection and the latest build. Without a connection
        /// the no-internet overlay opens; an outdated build goes to the GameManager's not-latest
        /// handling instead of player selection.
        /// </summary>
        public void StartOnlineMultiplayer()
        {
            AudioManager.instance.PlayButtonTap();
            if (mGame.IsConnectedToInternet())
            {
                if (IsLatestVersion())
                {
                    mGame.mIsPrivateRoom = false;
                    mGame.SetGameMode(Game.GameMode.OnlineMultiplayer);
                    OnOpenSelectPlayer();
                }
                else
                {
                    mGame.OnNotLatestBuild();
                }
            }
            else
            {
                OnNoInternet();
            }
        }
        public void StartSingleplayer()
        {
            AudioManager.instance.PlayButtonTap();
            mGame.mIsPrivateRoom = false;
            mGame.SetGameMode(Game.GameMode.Singleplayer);
            OnOpenSelectPlayer();
        }
        /// <summary>
        /// Same checks as public online play, but it marks the room private and goes to the
        /// create-or-join screen rather than player selection.
        /// </summary>
        public void StartPrivateOnlineMultiplayer()
        {
            AudioManager.instance.PlayButtonTap();
            if (mGame.IsConnectedToInternet())
            {
                if (IsLatestVersion())
                {
                    mGame.mIsPrivateRoom = true;
                    mGame.SetGameMode(Game.GameMode.OnlineMultiplayer);
                    OnCreateOrJoinRoom();
                }
                else
                {
                    mGame.OnNotLatestBuild();
                }
            }
            else
            {
                OnNoInternet();
            }
        }
        private void OnCreateOrJoinRoom()
        {
            mCurrentScreen = UI.ScreenID.CreateOrJoinPrivateRoom;
            mTitleScreen.SetActive(false);
            mCreateOrJoinRoomScreen.SetActive(true);
        }
        private void OnBackFromCreateOrJoinRoom()
        {
            mCurrentScreen = UI.ScreenID.Title;
            mCreateOrJoinRoomScreen.SetActive(false);
            mTitleScreen.SetActive(true);
        }
        /// <summary>
        /// Reuses the player-selection screen to choose the private room's size, so the play button
        /// is relabelled "SET".
        /// </summary>
        public void OnCreateRoom()
        {
            mCurrentScreen = UI.ScreenID.VersusPlayer;
            mCreateOrJoinRoomScreen.SetActive(false);
            mVersusPlayerScreen.SetActive(true);
            mSelectPlayerController.mPlayText.text = "SET";
        }
        private void OnBackFromCreateRoom()
        {
            mCurrentScreen = UI.ScreenID.CreateOrJoinPrivateRoom;
            mVersusPlayerScreen.SetActive(false);
            mCreateOrJoinRoomScreen.SetActive(true);
        }
        public void OnCreatingPrivateRoom()
        {
            mCurrentScreen = UI.ScreenID.CreatingRoom;
            mVersusPlayerScreen.SetActive(false);
            mCreatingRoomScreen.SetActive(true);
        }
        /// <summary>
        /// Backing out of room creation, of the created-room screen, of waiting for others, of the
        /// join screens and of an invalid code all disconnect Photon before returning to
        /// create-or-join, so no half-made room or join attempt is left open.
        /// </summary>
        private void OnBackFromCreatingRoom()
        {
            mCurrentScreen = UI.ScreenID.CreateOrJoinPrivateRoom;
            mGame.mPhoton.Disconnect();
            mCreatingRoomScreen.SetActive(false);
            mCreateOrJoinRoomScreen.SetActive(true);
        }
        /// <summary>
        /// Shows the new room code once creation succeeds. The code is passed on to the controller
        /// that displays it.
        /// </summary>
        public void OnPrivateRoomCreated(int roomCode)
        {
            mCurrentScreen = UI.ScreenID.PrivateRoomCreated;
            mPrivateRoomCreatedController.SetRoomCode(roomCode);
            mCreatingRoomScreen.SetActive(false);
            mRoomCreatedScreen.SetActive(true);
        }
        private void OnBackFromPrivateRoomCreated()
        {
            mCurrentScreen = UI.ScreenID.CreateOrJoinPrivateRoom;
            mGame.mPhoton.Disconnect();
            mRoomCreatedScreen.SetActive(false);
            mCreateOrJoinRoomScreen.SetActive(true);
        }
        public void OnPrivateRoomCreationFailed()
        {
            mCurrentScreen = UI.ScreenID.RoomCreationFailed;
            mCreatingRoomScreen.SetActive(false);
            mRoomCreationFailedScreen.SetActive(true);
        }
        private void OnBackFromPrivateRoomCreationFailed()
        {
            mCurrentScreen = UI.ScreenID.CreateOrJoinPrivateRoom;
            mRoomCreationFailedScreen.SetActive(false);
            mCreateOrJoinRoomScreen.SetActive(true);
        }
        /// <summary>
        /// The waiting screen shows the room code and a count of joined players against
        /// mGame.mPlayerCount. Any exception while setting it up, including one from reading
        /// PhotonNetwork.room, is treated as a dropped connection: Photon is disconnected and the
        /// lost-connection screen opens.
        /// </summary>
        public void OnCreatorJoinedRoom(int roomCode)
        {
            Debug.Log("OnCreatorJoinedRoom: " + roomCode);
            try
            {
                mCurrentScreen = UI.ScreenID.WaitingForOthers;
                mRoomCreatedScreen.SetActive(false);
                mWaitingForOthersScreen.SetActive(true);
                mWaitingController.SetRoomCode(roomCode);
                mWaitingController.SetPlayerJoined(PhotonNetwork.room.PlayerCount, mGame.mPlayerCount);
            }
            catch (Exception)
            {
                mGame.mPhoton.Disconnect();
                OnLostConnection();
            }
        }
        private void OnBackFromWaitingForOthers()
        {
            mCurrentScreen = UI.ScreenID.CreateOrJoinPrivateRoom;
            mGame.mPhoton.Disconnect();
            mWaitingForOthersScreen.SetActive(false);
            mCreateOrJoinRoomScreen.SetActive(true);
        }
        public void OnJoinPrivateRoom()
        {
            mCurrentScreen = UI.ScreenID.JoinPrivateRoom;
            mCreateOrJoinRoomScreen.SetActive(false);
            mJoinPrivateRoomScreen.SetActive(true);
        }
        private void OnBackFromJoinPrivateRoom()
        {
            mCurrentScreen = UI.ScreenID.CreateOrJoinPrivateRoom;
            mGame.mPhoton.Disconnect();
            mJoinPrivateRoomScreen.SetActive(false);
            mCreateOrJoinRoomScreen.SetActive(true);
        }
        public void OnJoiningPrivateRoom()
        {
            mCurrentScreen = UI.ScreenID.JoiningRoom;
            mJoinPrivateRoomScreen.SetActive(false);
            mJoiningRoomScreen.SetActive(true);
        }
        private void OnBackFromJoiningPrivateRoom()
        {
            mCurrentScreen = UI.ScreenID.CreateOrJoinPrivateRoom;
            mGame.mPhoton.Disconnect();
            mJoiningRoomScreen.SetActive(false);
            mCreateOrJoinRoomScreen.SetActive(true);
        }
        /// <summary>
        /// A failed join moves from the joining screen to the invalid-code screen and shows the
        /// code that was entered.
        /// </summary>
        public void OnJoinRoomFailed(int roomCode)
        {
            mCurrentScreen = UI.ScreenID.InvalidRoomCode;
            mInvalidRoomController.SetRoomCode(roomCode);
            mJoiningRoomScreen.SetActive(false);
            mInvalidRoomCodeScreen.SetActive(true);
        }
        private void BackFromJoinRoomFailed()
        {
            mCurrentScreen = UI.ScreenID.CreateOrJoinPrivateRoom;
            mGame.mPhoton.Disconnect();
            mInvalidRoomCodeScreen.SetActive(false);
            mCreateOrJoinRoomScreen.SetActive(true);
        }
        /// <summary>
        /// Opens as an overlay without hiding the current screen, and saves it in mPreviousScreen
        /// so BackFromNoInternet can restore the back-press state.
        /// </summary>
        public void OnNoInternet()
        {
            mPreviousScreen = mCurrentScreen;
            mCurrentScreen = UI.ScreenID.NoInternet;
            mNoInternetScreen.SetActive(true);
        }
        private void BackFromNoInternet()
        {
            mCurrentScreen = mPreviousScreen;
            mNoInternetScreen.SetActive(false);
        }
        public void OnSettingsMenu()
        {
            AudioManager.instance.PlayButtonTap();
            mCurrentScreen = UI.ScreenID.Settings;
            mTitleScreen.SetActive(false);
            mSettingsScreen.SetActive(true);
        }
        private void OnBackFromSettings()
        {
            mCurrentScreen = UI.ScreenID.Title;
            mTitleScreen.SetActive(true);
            mSettingsScreen.SetActive(false);
        }
        /// <summary>
        /// Local and single-player games have no chat, so the chat button is hidden and the log
        /// button moves to x = 0 to take its place. The game is started on the GameManager before
        /// the screens swap and the spawn animation begins.
        /// </summary>
        public void StartGame()
        {
            mCurrentScreen = UI.ScreenID.Game;
            if (mGame.IsLocalMultiplayer() || mGame.IsSingleplayer())
            {
                mBoard.mBoardUI.mChatButton.gameObject.SetActive(false);
                mBoard.mBoardUI.mLogButton.transform.localPosition = new Vector3(0.0f, mBoard.mBoardUI.mLogButton.transform.localPosition.y, 0.0f);
            }
            mGame.OnGameStarted();
            mVersusPlayerScreen.SetActive(false);
            mGameScreen.SetActive(true);
            InitAnimate();
        }
        /// <summary>
        /// Zero scales must be applied before the spawn animations start, otherwise tiles and tabs
        /// would appear at full size and then snap to zero. The first turn begins only when the
        /// board's spawn callback fires.
        /// </summary>
        private void InitAnimate()
        {
            LoadAnimateStartState();
            mBoard.AnimateSpawn(mBoard.mTiles.Count, OnInitAnimationComplete);
            AnimatePlayerTabSpawn();
            mGameScreenx2.SetActive(true);
        }
        private void LoadAnimateStartState()
        {
            int _count = mBoard.mTiles.Count;
            for (int i = 0; i < _count; ++i)
            {
                mBoard.mTiles[i].mTileTransform.localScale = mVectZero;
            }
            mBoard.mBoardUI.mCommuntyCards.transform.localScale = mVectZero;
            mBoard.mBoardUI.mChanceCards.transform.localScale = mVectZero;
            mBoard.mBoardUI.mMenuButton.transform.localScale = mVectZero;
            mBoard.mBoardUI.mBuildButton.transform.localScale = mVectZero;
            mBoard.mBoardUI.mSellButton.transform.localScale = mVectZero;
            mBoard.mBoardUI.mMortgageButton.transform.localScale = mVectZero;
            mBoard.mBoardUI.mRedeemButton.transform.localScale = mVectZero;
            mBoard.mBoardUI.mTradeButton.transform.localScale = mVectZero;
            mBoard.mBoardUI.mLogButton.transform.localScale = mVectZero;
            mBoard.mBoardUI.mChatButton.transform.localScale = mVectZero;
            mBoard.mBoardUI.mRollObject.transform.localScale = mVectZero;
        }
        /// <summary>
        /// The canvas layout is forced up to date before the first turn, so turn UI is placed
        /// against the final layout after the spawn animation.
        /// </summary>
        private void OnInitAnimationComplete()
        {
            Canvas.ForceUpdateCanvases();
            mGame.OnCurrentTurn();
        }
        /// <summary>
        /// Only seats up to mPlayerCount are shrunk and animated; unused tabs were already hidden
        /// by ResetPlayerObjects.
        /// </summary>
        private void AnimatePlayerTabSpawn()
        {
            int _count = mGame.mPlayerCount;
            for (int i = 0; i < _count; ++i)
            {
                mPlayerObject[i].transform.localScale = mVectZero;
            }
            StartCoroutine(AnimatePlayerTabs(_count));
        }
        /// <summary>
        /// Each tab grows to 1.5 times its height in 0.1 s, then settles to normal size in another
        /// 0.1 s before the next tab starts. With four players the sequence takes about 0.8 s.
        /// </summary>
        IEnumerator AnimatePlayerTabs(int count)
        {
            for (int i = 0; i < count; ++i)
            {
                AnimatePlayerTab(mPlayerObject[i].transform, mVectMidPoint, 0.1f);
                yield return new WaitForSeconds(0.1f);
                AnimatePlayerTab(mPlayerObject[i].transform, mVectOne, 0.1f);
                yield return new WaitForSeconds(0.1f);
            }
        }
        /// <summary>
        /// Starts a linear GoKit scale tween on the given transform. Any tween already running on
        /// it is not stopped here.
        /// </summary>
        private void AnimatePlayerTab(Transform trans, Vector3 scale, float time)
        {
            ScaleTweenProperty prop = new ScaleTweenProperty(scale);
            GoTweenConfig scaleConfig = new GoTweenConfig();
            scaleConfig.setEaseType(GoEaseType.Linear);
            scaleConfig.addTweenProperty(prop);
            Go.to(trans, time, scaleConfig);
        }
        /// <summary>
        /// Back during play first closes board windows. With none open, it either pauses (no
        /// in-game mode active) or cancels the current selection mode and clears tile highlighting.
        /// An auction can't be cancelled this way, and neither can an open bankruptcy-or-repay
        /// window, so the player must resolve both.
        /// </summary>
        private void OnBackFromGame()
        {
            Debugger.Log("OnBackFromGame", Debugger.UI);
            int _count = mBoard.mOpenWindows.Count;
            if (_count == 0)
            {
                if (mGame.GetIngameMode() == Game.IngameMode.None)
                {
                    Debugger.Log("Pause State", Debugger.UI);
                    mCurrentScreen = UI.ScreenID.Pause;
                    mPauseScreen.SetActive(true);
                }
                else
                {
                    if (mGame.GetIngameMode() != Game.IngameMode.Auction)
                    {
                        mGame.SetIngameMode(Game.IngameMode.None);
                        mGame.mBoard.ToggleTilesEligibility(false);
                    }
                    else
                    {
                        //do nothing;
                    }
                }
            }
            else
            {
                if (!mBoard.mOpenWindows.Contains(mBoard.mBoardUI.mBankruptcyOrRepayWindow))
                {
                    Debugger.Log("OpenWindowsCount: " + _count, Debugger.UI);
                    // The board decides which of the open windows to close, using the current
                    // count.
                    mBoard.OnCloseBoardWindow(_count);
                }
                else
                {
                    //do nothing.
                }
            }
        }
        /// <summary>
        /// Disconnects online games, then alternates ad types between leaves using the "AdFlag"
        /// PlayerPrefs value. A missing key reads as 0, so the first leave shows an interstitial
        /// and the next a rewarded video. The scene reload then starts by coroutine name, which
        /// must match the NewGame method.
        /// </summary>
        public void OnLeaveGame()
        {
            AudioManager.instance.PlayButtonTap();
            if (mGame.IsOnlineMultiplayer())
            {
                PhotonNetwork.Disconnect();
            }
            if (PlayerPrefs.GetInt("AdFlag") == 0)
            {
                PlayerPrefs.SetInt("AdFlag", 1);
                if (AdHelper.instance != null)
                {
                    AdHelper.instance.ShowInterstitial();
                }
            }
            else
            {
                PlayerPrefs.SetInt("AdFlag", 0);
                ShowRewardedAd();
            }
            StartCoroutine("NewGame");
        }
        /// <summary>
        /// Starts loading scene 1, then loads scene 0 additively and waits for it, and finally
        /// unloads scene 1. The scene with build index 0 is what the player ends up in.
        /// </summary>
        IEnumerator NewGame()
        {
            SceneManager.LoadSceneAsync(1);
            AsyncOperation async = SceneManager.LoadSceneAsync(0, LoadSceneMode.Additive);
            while (!async.isDone)
            {
                yield return null;
            }
            SceneManager.UnloadScene(1);
        }
        /// <summary>
        /// Post-game and lost-connection back presses both lead here and leave the match
        /// completely.
        /// </summary>
        private void OnBackFromPostGame()
        {
            Debugger.Log("OnBackFromPostGame", Debugger.UI);
            mCurrentScreen = UI.ScreenID.Title;
            OnLeaveGame();
        }
        private void OnBackFromPause()
        {
            Debugger.Log("OnBackFromPause", Debugger.UI);
            mCurrentScreen = UI.ScreenID.Game;
            mPauseScreen.SetActive(false);
        }
        /// <summary>
        /// Highlights the tab at index and dims the others. Each tab's money is then restyled by
        /// passing the same value as old and new, so the labels change colour without any visible
        /// count animation.
        /// </summary>
        public void ReflectTurnIndicatorChanges(int index, int count)
        {
            for (int i = 0; i < count; ++i)
            {
                if (i == index)
                {
                    mPlayerObject[i].OnActivePlayer();
                }
                else
                {
                    mPlayerObject[i].OnInactivePlayer();
                }
                SetMoneyStats(i, mGame.mPlayers[i].mMoney, mGame.mPlayers[i].mMoney);
            }
        }
        /// <summary>
        /// When the dice become usable a roll-dice tip is shown first. The roll button, the dice
        /// and their VFX object are then all switched to the same state.
        /// </summary>
        public void ToggleDice(bool isEnabled)
        {
            if (isEnabled)
            {
                mBoard.ShowTip(Board.Tips.RollDice);
            }
            mRollButton.enabled = isEnabled;
            mGame.mDice.ToggleDices(isEnabled);
            mBoard.mBoardUI.mDiceVFX.SetActive(isEnabled);
        }

        /// <summary>
        /// Switches to the matchmaking screen and starts the search. It prepares mPlayerCount - 1
        /// remote profile slots, one for each opponent, next to the local player's name and photo.
        /// </summary>
        public void FindOnlineMatch()
        {
            mCurrentScreen = UI.ScreenID.MatchMaker;
            mVersusPlayerScreen.SetActive(false);
            mMatchMakerScreen.SetActive(true);
            mMatchMaker.StartFindingMatch();
            mMatchMaker.LoadFindingMatchProfiles(mGame.mPlayerCount -1, mGame.mPlayerProfile.name, mGame.mPlayerProfile.photo);
        }
        /// <summary>
        /// Toggles the leave prompt, so a second back press closes it again. Leaving for real goes
        /// through LeaveMMQueue.
        /// </summary>
        private void OnBackFromMatchMaking()
        {
            mLeaveMMScreen.SetActive(!mLeaveMMScreen.activeInHierarchy);
        }
        public void LeaveMMQueue()
        {
            mCurrentScreen = UI.ScreenID.VersusPlayer;
            mGame.mPhoton.Disconnect();
            mLeaveMMScreen.SetActive(false);
            mMatchMakerScreen.SetActive(false);
            mVersusPlayerScreen.SetActive(true);
        }
        /// <summary>
        /// Maps a remote player's ID to a remote slot. A lower ID gives (local - remote) - 1, and a
        /// higher ID gives remote - 1. With local ID 2, remote 0 maps to slot 1, remote 1 to slot
        /// 0, and remote 3 to slot 2. A null or empty name shows as "Guest".
        /// </summary>
        public void FoundPlayer(string name, string loginMode, string id, int localID)
        {
            Debug.Log("FOundPlayer: " + localID);
            int _profileID = localID < mGame.GetLocalID() ? (mGame.GetLocalID() - localID) - 1 : (localID - 1);
            Debug.Log("FindingMatchProfileID: " + _profileID);
            mMatchMaker.mRemoteProfileNames[_profileID].text = name == null || name == string.Empty ? "Guest" : name;
            FetchPlayerPhoto(mMatchMaker.mRemoteProfileControllers[_profileID].mProfilePicture, loginMode, id, mMatchMaker.mRemoteProfileControllers[_profileID]);
        }
        /// <summary>
        /// Uses the same slot mapping as FoundPlayer to clear a departed player's slot back to "?".
        /// </summary>
        public void FindPlayerAgain(int localID)
        {
            int _profileID = localID < mGame.GetLocalID() ? (mGame.GetLocalID() - localID) - 1 : (localID - 1);
            mMatchMaker.mRemoteProfileControllers[_profileID].PlayerLeft();
            mMatchMaker.mRemoteProfileNames[_profileID].text = "?";
        }
        /// <summary>
        /// Facebook pictures are downloaded in the background; guest pictures are looked up by
        /// index at once. Only these two modes mark the slot as found, so any other mode leaves the
        /// slot waiting.
        /// </summary>
        public void FetchPlayerPhoto(Image destination, string loginMode, string id, ProfileController pc)
        {
            if(loginMode == "Facebook")
            {
                StartCoroutine(LoadFacebookProfile(destination, id, pc));
            }
            else if(loginMode == "Guest")
            {
                destination.sprite = mGuestPictures[int.Parse(id)];
                pc.FoundPlayer();
            }
        }
        /// <summary>
        /// Like FetchFacebookPicture, but it writes into a matchmaking slot's image. It marks the
        /// player as found whether the download succeeds or falls back to the default avatar.
        /// </summary>
        private IEnumerator LoadFacebookProfile(Image destination, string id, ProfileController pc)
        {
            string url = "https://graph.facebook.com/" + id + "/picture?width=500&height=500";
            WWW www = new WWW(url);
            yield return www;
            if (www.error == null)
            {
                Texture2D texture = www.texture;
                Sprite photo = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.0f, 0.0f));
                destination.sprite = photo;
                pc.FoundPlayer();
            }
            else
            {
                destination.sprite = mDefaultAvatar;
                pc.FoundPlayer();
            }
        }
        /// <summary>
        /// The matchmaking screen is hidden before StartGame, which then hides player selection and
        /// shows the board.
        /// </summary>
        public void OnlineMatchFound()
        {
            mMatchMakerScreen.SetActive(false);
            StartGame();
        }

        public void UpdateRollText(int roll)
        {
            mRollText.text = string.Empty + roll;
        }

        /// <summary>
        /// Each new entry goes first among its siblings, so when the list is filled worst place
        /// first, the last entry added (1st place) ends up on top.
        /// </summary>
        private EndGamePlayerProfileHandler CreatePlayerLog(Transform parent)
        {
            GameObject _gameObject = Instantiate(mEndGamePlayerProfile, parent);
            Transform _transform = _gameObject.transform;
            _transform.SetAsFirstSibling();
            _transform.localPosition = mVectZero;
            return _gameObject.GetComponent<EndGamePlayerProfileHandler>();
        }
        /// <summary>
        /// Shows the end-of-game screen. A win lists every player by knock-out order, which empties
        /// mGame.mKOOrder. A loss shows only the most recently knocked-out player and that player's
        /// placing, and causeOfDC shows the description text on the loss screen.
        /// </summary>
        public void OnGameEnded(bool isAWin, bool causeOfDC = false)
        {
            mCurrentScreen = UI.ScreenID.PostGame;
            mPauseScreen.SetActive(false);
            mWonLostScreenx2.SetActive(true);
            if (isAWin)
            {
                AudioManager.instance.PlayWonGame();
                mWonGameScreen.SetActive(true);
                WonGameController _wonGame = mWonGameScreen.GetComponent<WonGameController>();
                if (mGame.mPlayerCount == 2)
                {
                    // With only two rows, extra top padding on the grid moves the short list down.
                    mWinEndGameParent.GetComponent<GridLayoutGroup>().padding.top = 90;
                }
                // The first entry of mKOOrder was knocked out first, so its placing equals the
                // number of entries still left. With four entries, the first is listed "4th" and
                // the last survivor "1st", and each is then removed from the front.
                while (mGame.mKOOrder.Count != 0)
                {
                    int _playerID = mGame.mKOOrder[0];
                    EndGamePlayerProfileHandler p = CreatePlayerLog(mWinEndGameParent);
                    if (mGame.mKOOrder.Count == 1)
                    {
                        // The local player's entry gets the highlight flag except in local
                        // multiplayer, where every player shares the device. Names are passed
                        // through NormalizeLength with a length of 7.
                        p.SetProperties(_wonGame.m1stPlaceCircleColor, GetStandings(mGame.mKOOrder.Count), _wonGame.m1stPlaceStandingColor, mGame.mPlayers[_playerID].mPicture, _playerID == mGame.GetLocalID() && !mGame.IsLocalMultiplayer(), mGame.mPlayers[_playerID].mColor, GameManager.NormalizeLength(mGame.mPlayers[_playerID].mName, 7));
                    }
                    else if (mGame.mKOOrder.Count == 2)
                    {
                        p.SetProperties(_wonGame.m2ndPlaceCircleColor, GetStandings(mGame.mKOOrder.Count), _wonGame.m2ndPlaceStandingColor, mGame.mPlayers[_playerID].mPicture, _playerID == mGame.GetLocalID() && !mGame.IsLocalMultiplayer(), mGame.mPlayers[_playerID].mColor, GameManager.NormalizeLength(mGame.mPlayers[_playerID].mName, 7));
                    }
                    else if (mGame.mKOOrder.Count == 3)
                    {
                        p.SetProperties(_wonGame.m3rdPlaceCircleColor, GetStandings(mGame.mKOOrder.Count), _wonGame.m3rdPlaceStandingColor, mGame.mPlayers[_playerID].mPicture, _playerID == mGame.GetLocalID() && !mGame.IsLocalMultiplayer(), mGame.mPlayers[_playerID].mColor, GameManager.NormalizeLength(mGame.mPlayers[_playerID].mName, 7));
                    }
                    else
                    {
                        p.SetProperties(_wonGame.mOtherPlaceCircleColor, GetStandings(mGame.mKOOrder.Count), _wonGame.mOtherPlaceStandingColor, mGame.mPlayers[_playerID].mPicture, _playerID == mGame.GetLocalID() && !mGame.IsLocalMultiplayer(), mGame.mPlayers[_playerID].mColor, GameManager.NormalizeLength(mGame.mPlayers[_playerID].mName, 7));
                    }
                    mGame.mKOOrder.Remove(_playerID);
                }
            }
            else
            {
                Debugger.Log("LostGameScreen", Debugger.UI);
                AudioManager.instance.PlayLostGame();
                mLostGameScreen.SetActive(true);
                LostGameController _lostGame = mLostGameScreen.GetComponent<LostGameController>();
                EndGamePlayerProfileHandler p = CreatePlayerLog(mLoseEndGameParent);
                // The loser is the last entry in mKOOrder, and their placing counts back from the
                // player total. For example, with 4 players and 1 entry the placing is 4, and with
                // 2 entries it is 3.
                int _standing = mGame.mPlayerCount - (mGame.mKOOrder.Count - 1);
                Debugger.Log("Standing", Debugger.UI);
                int _playerID = mGame.mKOOrder[mGame.mKOOrder.Count - 1];
                if (_standing == 1)
                {
                    p.SetProperties(_lostGame.m1stPlaceCircleColor, GetStandings(_standing), _lostGame.m1stPlaceStandingColor, mGame.mPlayers[_playerID].mPicture, false, mGame.mPlayers[_playerID].mColor, GameManager.NormalizeLength(mGame.mPlayers[_playerID].mName, 7));
                }
                else if (_standing == 2)
                {
                    p.SetProperties(_lostGame.m2ndPlaceCircleColor, GetStandings(_standing), _lostGame.m2ndPlaceStandingColor, mGame.mPlayers[_playerID].mPicture, false, mGame.mPlayers[_playerID].mColor, GameManager.NormalizeLength(mGame.mPlayers[_playerID].mName, 7));
                }
                else if (_standing == 3)
                {
                    p.SetProperties(_lostGame.m3rdPlaceCircleColor, GetStandings(_standing), _lostGame.m3rdPlaceStandingColor, mGame.mPlayers[_playerID].mPicture, false, mGame.mPlayers[_playerID].mColor, GameManager.NormalizeLength(mGame.mPlayers[_playerID].mName, 7));
                }
                else
                {
                    p.SetProperties(_lostGame.mOtherPlaceCircleColor, GetStandings(_standing), _lostGame.mOtherPlaceStandingColor, mGame.mPlayers[_playerID].mPicture, false, mGame.mPlayers[_playerID].mColor, GameManager.NormalizeLength(mGame.mPlayers[_playerID].mName, 7));
                }
                Debugger.Log("LoseScreenComplete: causeOfDC - " + causeOfDC, Debugger.UI);
                mLostGameScreen.GetComponent<LostGameController>().mDescription.gameObject.SetActive(causeOfDC);
            }
        }
        /// <summary>
        /// Turns a placing into its ordinal label. Only 1 to 6 are mapped; any other number gives
        /// an empty string.
        /// </summary>
        private string GetStandings(int placing)
        {
            Debugger.Log("Placing: " + placing, Debugger.UI);
            switch (placing)
            {
                case 1: return "1st";
                case 2: return "2nd";
                case 3: return "3rd";
                case 4: return "4th";
                case 5: return "5th";
                case 6: return "6th";
            }
            return string.Empty;
        }
        /// <summary>
        /// Random.Next excludes its upper bound, so every index of mGuestPictures can be picked. An
        /// empty array makes the indexing throw.
        /// </summary>
        public Sprite FetchRandomGuestPicture()
        {
            return mGuestPictures[r.Next(0, mGuestPictures.Length)];
        }
        /// <summary>
        /// Reads from mPictures, a separate array from the guest avatars in mGuestPictures.
        /// </summary>
        public Sprite FetchGuestPicture(int i)
        {
            return mPictures[i];
        }
        /// <summary>
        /// The salary, trade-accepted and trade-declined effects are queued as board notifications
        /// with only the type and VFX set, so the board decides when they play.
        /// </summary>
        public void ShowSalaryVFX()
        {
            mBoard.AddNotification(BoardNotifications.NotificationType.Salary, null, null, null, 0, string.Empty, mVFX.mSalary ,null);
        }
        public void ShowTradeAcceptedVFX()
        {
            Debug.Log("Added Trade Accepted VFX To Notification List");
            mBoard.AddNotification(BoardNotifications.NotificationType.TradeAccepted, null, null, null, 0, string.Empty, mVFX.mTradeAccepted, null);
        }
        public void ShowTradeDeclinedVFX()
        {
            Debug.Log("Added Trade Declined VFX To Notification List");
            mBoard.AddNotification(BoardNotifications.NotificationType.TradeDeclined, null, null, null, 0, string.Empty, mVFX.mTradeDeclined, null);
        }
        public void ShowReachedJailVFX()
        {
        }
        private void OnJailVFX1Complete(SwfClipController clip)
        {
            Debug.Log("OnJailVFX1Complete");
            clip.gameObject.SetActive(false);
        }
        private void OnJailVFX2Complete(SwfClipController clip)
        {
            Debug.Log("OnJailVFX2Complete");
            clip.gameObject.SetActive(false);
        }
        /// <summary>
        /// Opens the Android share sheet with an invitation that holds the store link, the join
        /// steps and mGame.mRoomCode. The wording and store link depend on the active skin.
        /// </summary>
        public void ShareCode()
        {
            if (MonopolyConstants.Skin == MonopolyConstants.Skins.Business)
            {
                AndroidNativeFunctions.ShareText("I want to play Business with you!\n\nPlease install\n\nAndroid App: https://play.google.com/store/apps/details?id=business.monopoly.city&hl=en \n\n After installing the game, tap on \"Play With Friends\" and select \"Join Room\" and enter this Room Code " + mGame.mRoomCode + ".\n\n Thanks!",
                                                  "Invitation to play Business",
                                                  "Share Text");
            }
            else
            {
                AndroidNativeFunctions.ShareText("I want to play Monopoly with you!\n\nPlease install\n\nAndroid App: https://play.google.com/store/apps/details?id=monopoly.rento.empire&hl=en \n\n After installing the game, tap on \"Play With Friends\" and select \"Join Room\" and enter this Room Code " + mGame.mRoomCode + ".\n\n Thanks!",
                                                  "Invitation to play Monopoly",
                                                  "Share Text");
            }
        }

        /// <summary>
        /// Opens as an overlay on top of the current screen; back from it leaves the game through
        /// OnBackFromPostGame.
        /// </summary>
        public void OnLostConnection()
        {
            mCurrentScreen = UI.ScreenID.LostConnection;
            mLostConnectionScreen.SetActive(true);
        }
    }
}
