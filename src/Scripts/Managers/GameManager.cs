using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace GARTAREN.Eleven.Monopoly
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Signed-in identity of the person on this device, filled by SetPlayerProfile. Online
        /// setup copies name and photo into the mLocalID seat, and singleplayer setup copies them
        /// into seat 0.
        /// </summary>
        public struct PlayerProfile
        {
            public string name;
            public string loginMode;
            public string id;
            public Sprite photo;
        }

        /// <summary>
        /// Game phase: PreGame until OnGameStarted, Game during play, PostGame after OnGameEnded.
        /// OnCurrentTurn checks IsPostGame so the AI does not act once the game has ended.
        /// </summary>
        public enum State
        {
            PreGame,
            Game,
            PostGame
        }

        /*************************
            TIL    : Understanding the use of static.
                     Since static fields belong to the class, values remain same across different instances of the class.
        **************************/
        public static bool mJailSkipDouble = false;

        /**************
            TIL    : Random() object must be instantiated only once.
        ***************/
        private System.Random mRandom = new System.Random();

        /// <summary>
        /// Distance the active piece moves in OnPiecePlayed and the multiplier in utility rent.
        /// OnRollDisplay sets it to the sum of the two dice, so 2 and 6 give 8.
        /// </summary>
        public int mRoll;
        /// <summary>
        /// Compared with mRollOnDice2 by IsDoubles; both are written from the values passed to
        /// OnRollDisplay so that the roller and every receiver of the roll RPC hold the same pair.
        /// </summary>
        public int mRollOnDice1;
        /// <summary>
        /// Starts at 1 while mRollOnDice1 starts at 0, so IsDoubles is false before the first roll
        /// of the game.
        /// </summary>
        public int mRollOnDice2 = 1;

        /// <summary>
        /// Scene collaborators assigned in the Inspector. GameManager keeps the rules and the turn
        /// order and hands display, piece movement, networking, card decks, auctions and AI
        /// decisions to these objects.
        /// </summary>
        public Board mBoard;
        public CardManager mCardManager;
        public MovementManager mMovement;
        public UIManager mUIManager;
        public PhotonManager mPhoton;
        public TradeController mTrade;
        /// <summary>
        /// Second TradeController, used for the decider's view of an offer: OnLoadTrade calls
        /// OnLoadTradeOffer on it, while mTrade builds the initiator's offer in OnOfferTrade.
        /// </summary>
        public TradeController mTradeDecision;
        public AuctionHouse mAuctionHouse;
        public Dice mDice;
        public BankruptcyController mBankruptcy;
        public ChatHandler mChatHandler;
        public AI mAI;
        /**************
            TIL    : SerializeField to expose private fields
        ***************/
        [SerializeField]
        private int mActiveID;
        /// <summary>
        /// mActiveID above is the seat whose turn it is; mLocalID below is the seat this device
        /// acts for. In local multiplayer HandleLocalPlayer copies mActiveID into mLocalID, and the
        /// auction and post-trade mortgage code moves mLocalID to other seats for a while.
        /// </summary>
        [SerializeField]
        private int mLocalID;
        /// <summary>
        /// Tile that BuySite, AuctionSite, OnMortgage and the OnBuy methods act on.
        /// OnShowPossibleOptions sets it on landing, and OnAuctionSite sets it from the auctioned
        /// tile ID.
        /// </summary>
        [SerializeField]
        private int mCurrentTileID = 0;

        /// <summary>
        /// Indexed by seat ID, which is also the integer value of Game.Owner for that seat. Only
        /// the first mPlayerCount entries are used by the loops in this class.
        /// </summary>
        public Player[] mPlayers;
        public int mPlayerCount;
        /// <summary>
        /// Chooses the local, online or singleplayer branch through IsLocalMultiplayer,
        /// IsOnlineMultiplayer and IsSingleplayer. It must be set with SetGameMode before
        /// InitPlayers runs, because no branch matches an unset mode.
        /// </summary>
        [SerializeField]
        private Game.GameMode mMode;
        /// <summary>
        /// Selects what OnTileClick does: None previews the card, and Build, Sell, Mortgage and
        /// Redeem apply that action to the tapped tile. Each Close*Mode method sets it back to
        /// None.
        /// </summary>
        [SerializeField]
        private Game.IngameMode mIngameMode = Game.IngameMode.None;
        /// <summary>
        /// In OnPreGameDisconnect, selects between stopping matchmaking (public match) and leaving
        /// the room (private room).
        /// </summary>
        public bool mIsPrivateRoom = false;
        /// <summary>
        /// Colour per seat, copied to each Player at setup and used to tint log entries, pawns and
        /// debt and jail panels.
        /// </summary>
        public Color[] mPlayerColor;

        /// <summary>
        /// LogEvent spawns one instance of this prefab per event under mLogParent.
        /// </summary>
        public GameObject mLogPrefab;
        public Transform mLogParent;
        /// <summary>
        /// Indexed by tile ID, as in mProperties[mCurrentTileID], and filled in call order by
        /// OnAddProperty.
        /// </summary>
        public List<Property> mProperties;

        // Trading - Used to make sure multiple trade windows are not opened at the same time.
        public bool mIsTradeOngoing = false;
        /// <summary>
        /// True on the device that rolled this turn, set in OnRolledDice and cleared in OnEndTurn.
        /// OnTurnComplete and OnCompletedMove only show options, end turns or prompt the AI when it
        /// is true, so devices that merely replay a remote roll do not act for the mover.
        /// </summary>
        public bool mIsLocalPlayerMove = false;

        /// <summary>
        /// Consecutive doubles rolled by the active player. AutomateMove sends the player to jail
        /// when it reaches 3; a non-double roll or GoToJail resets it to 0.
        /// </summary>
        private int mDoublesCount = 0;

        /**************
            TIL    : Issue - mIsTimeOut not handled properly when the player is AI. 
                     Resolution - Let AI decide to end turn or not and pass the mTimedOut boolean to the GameManager
        ***************/
        public static bool mTimedOut = false;

        /**************
            TIL    : Fake Multiplayer - to fast forward move animation on reaching Jail.
                     This is done in MovementManager.
        ***************/
        public bool mFastForward = false;
        /**************
            TIL    : To indicate that the player has been removed from the game
        ***************/
        public bool mIsKickedOut = false;

        /// <summary>
        /// Round and auction countdowns. OnCurrentTurn starts a round, and the Reflect*TimeChanges
        /// methods receive its ticks.
        /// </summary>
        public TimeController mTimeController;

        /// <summary>
        /// Local multiplayer only: mortgaged cards received by the decider (Player1) and by the
        /// initiator (Player2) in the last accepted trade. They wait here until
        /// OnTradedMortgagedInLocalMultiplayer shows each side its redeem-or-keep choice in turn.
        /// </summary>
        private List<Card> mPlayer1MortgagedCards = null;
        private List<Card> mPlayer2MortgagedCards = null;

        /// <summary>
        /// Label components cached on first use by OweBankActivity and InJailActivity so
        /// GetComponentInChildren is not repeated every turn.
        /// </summary>
        private TextMeshProUGUI mTradeButtonText;
        private TextMeshProUGUI mRepayDebtText;
        private TextMeshProUGUI mPay100FineButtonText;
        private TextMeshProUGUI mUseCardButtonText;

        /// <summary>
        /// Prices shown on the post-trade mortgage buttons, computed in OnTradedMortgagedTiles and
        /// sent by RedeemAllMortgagedSites and KeepSitesMortgaged.
        /// </summary>
        private int mRedeemAllCost;
        private int mKeepMortgagedCost;

        /// <summary>
        /// Button labels for the post-trade redeem and keep choices, cached on first use.
        /// </summary>
        private TextMeshProUGUI mRedeemAllMortgagedTilesText;
        private TextMeshProUGUI mKeepItMortgagedTilesText;

        /// <summary>
        /// Current phase; see the State enum.
        /// </summary>
        public State mState = State.PreGame;
        /// <summary>
        /// Set on the first OnlineMatchFound call so repeated match-found messages do not set up
        /// the players and board twice.
        /// </summary>
        private bool mGameStarted = false;
        /// <summary>
        /// Singleplayer game that still runs the round timer, auction timeout and chat the way
        /// online play does.
        /// </summary>
        public bool IsFakeMultiplayer = false;

        /// <summary>
        /// Preset scale vectors; mVectTwo is the scale given to the drawn card when it is placed in
        /// the pay-or-take-chance window.
        /// </summary>
        private Vector3 mVectTwo = new Vector3(2, 2, 2);
        private Vector3 mVectZero = Vector3.zero;
        private Vector3 mVectThree = new Vector3(3, 3, 3);

        // Multiplayer
        public bool mIsDrawingCard = false;
        /// <summary>
        /// True after OnCreateRoom and false after OnJoinPrivateRoom, marking whether this device
        /// is creating or joining a private room; mRoomCode holds that room's code.
        /// </summary>
        public bool mIsCreateMode = false;
        public int mRoomCode;
        public PlayerProfile mPlayerProfile;


        /// <summary>
        /// Makes the master client handle a round timeout only once per round.
        /// ReflectRoundTimeChanges sets it when time runs out, and OnCurrentTurn clears it when a
        /// new round starts.
        /// </summary>
        private bool mHandleTimeOutFlag = false;
        /// <summary>
        /// Same guard for the auction countdown in ReflectAuctionTimeChanges.
        /// </summary>
        public bool mHandleBidTimeOutFlag = false;
        /// <summary>
        /// Reset to -1 on every accepted trade. In local multiplayer mPostTradeLocalID records
        /// mLocalID, and mPlayer1InTrade and mPlayer2InTrade record the decider and initiator seats
        /// whose queued mortgaged cards belong with mPlayer1MortgagedCards and
        /// mPlayer2MortgagedCards.
        /// </summary>
        private int mPostTradeLocalID = -1;
        private int mPlayer1InTrade = -1;
        private int mPlayer2InTrade = -1;

        /// <summary>
        /// Seats in the order they went out. When one seat remains it is appended last, so the list
        /// runs from first eliminated to winner.
        /// </summary>
        public List<int> mKOOrder = new List<int>(); // for leaderboard in the post game screen.

        // Fake Player Data
        public PlayFabManager mPlayFab;

        /// <summary>
        /// Mortgaged cards awaiting the redeem-or-keep choice, and the same cards as a
        /// space-separated ID string (see RetrieveSyntax) for sending over RPC.
        /// </summary>
        private List<Card> mTradedMortgagedTile = new List<Card>();
        private string mTradeMortgageSyntax = string.Empty;

        /// <summary>
        /// Local roll by the active player. It draws both dice here and, online, sends them with
        /// the current doubles flag so other clients replay the same values; offline it shows them
        /// directly.
        /// </summary>
        public void OnRollDice()
        {
            Debugger.Log("OnRollDice", Debugger.GameEvent);
            OnRolledDice();
            mRoll = mRandom.Next(2, 13);
            // Random.Next excludes its upper bound, so each die is 1 to 6 and the sum ranges from
            // 2 to 12.
            mRollOnDice1 = mRandom.Next(1, 7);
            mRollOnDice2 = mRandom.Next(1, 7);
            mCardManager.Hide();

            // OnRollDisplay is not called locally in the online branch; the display is expected to
            // come back through the RPC handler.
            if (IsOnlineMultiplayer())
                mPhoton.OnRollDice_RPC(mRollOnDice1, mRollOnDice2, IsDoubles());
            else
                OnRollDisplay(mRollOnDice1, mRollOnDice2, false);
        }

        /// <summary>
        /// Prepares this device as the mover: takes the flag that lets OnTurnComplete act, hides
        /// the tip and dice button, and leaves any build, sell, mortgage or redeem mode.
        /// </summary>
        private void OnRolledDice()
        {
            mIsLocalPlayerMove = true;
            mBoard.ShowTip(Board.Tips.None);
            mUIManager.ToggleDice(false);
            // ResetMode must run before ShowPawns, because entering those modes hides every pawn
            // and leaving them does not bring the pawns back.
            ResetMode();

            ShowPawns();
        }

        /*************
            TIL    : Delegate used to update animation and then call GameManager
        **************/
        public void OnRollDisplay(int diceValue1, int diceValue2, bool overrideDouble = false, JobQueueComplete OnJobComplete = null)
        {
            // Takes the dice from the arguments rather than from mRandom, so the roller and RPC
            // receivers end with the same mRoll; for example, 4 and 4 give mRoll 8, logged as
            // RolledDouble unless mJailSkipDouble is already set.
            mRollOnDice1 = diceValue1;
            mRollOnDice2 = diceValue2;
            mRoll = mRollOnDice1 + mRollOnDice2;

            if (IsDoubles())
            {
                LogEvent(Game.LogType.RolledDouble, (Game.Owner)mActiveID, string.Empty, mRoll);
            }
            else
            {
                LogEvent(Game.LogType.Roll, (Game.Owner)mActiveID, string.Empty, mRoll);
            }


            // OnRollComplete is handed to the dice as their completion callback, so movement
            // starts only after the dice animation, and OnJobComplete is passed along so the
            // caller's job finishes at the end of the chain.
            mDice.OnRolled(mRollOnDice1, mRollOnDice2, OnRollComplete, OnJobComplete);
        }

        /// <summary>
        /// Decides whether the rolled player moves. A player allowed to move has any jail state
        /// cleared and goes through AutomateMove; a jailed player who may not move uses up one
        /// attempt and the turn ends where they stand.
        /// </summary>
        public void OnRollComplete(JobQueueComplete OnJobComplete = null)
        {
            if (IsAValidMove())
            {
                // Reached only when IsAValidMove has accepted a jail double or charged the 100
                // fine, so the player is released here before moving.
                if (IsInJail())
                {
                    mPlayers[mActiveID].mWasInJailTurns = 0;
                    mPlayers[mActiveID].mIsInJail = false;
                }

                AutomateMove(OnJobComplete);
            }
            else
            {
                // Counts failed escape attempts. From 0 a miss gives 1 and a second miss gives 2;
                // on the next non-double roll IsAValidMove sees 2 and charges the fine instead of
                // refusing the move.
                mPlayers[mActiveID].mWasInJailTurns++;
                OnTurnComplete();

                if (OnJobComplete != null)
                {
                    OnJobComplete.Invoke();
                }
            }
        }

        private bool IsInJail() { return mPlayers[mActiveID].mIsInJail; }

        /// <summary>
        /// Has side effects beyond the result: a jailed player's double sets mJailSkipDouble, and a
        /// third non-double attempt deducts 100. A player who is not in jail may always move.
        /// </summary>
        private bool IsAValidMove()
        {
            if (IsInJail())
            {
                if (IsDoubles())
                {
                    // With mJailSkipDouble set, IsDoubles returns false for the rest of this turn,
                    // so AutomateMove does not count the escaping double and the player gets no
                    // extra roll.
                    mJailSkipDouble = true;
                    return true;
                }
                else
                {
                    // Two earlier misses are required. DeductMoney does not check the balance, so
                    // a player with less than 100 goes negative and is flagged as in debt.
                    if (mPlayers[mActiveID].mWasInJailTurns >= 2)
                    {
                        LogEvent(Game.LogType.JailFine100, (Game.Owner)mActiveID, string.Empty, 0);
                        DeductMoney(mActiveID, 100);
                        return true;
                    }

                    return false;
                }
            }
            return true;
        }

        // Game.
        private void AutomateMove(JobQueueComplete OnJobComplete)
        {
            // Runs after IsAValidMove, so a jail-escaping double is already hidden by
            // mJailSkipDouble. Three doubles in a row count 1, 2, 3, and the third sends the piece
            // to jail instead of moving it by the roll.
            if (IsDoubles())
            {
                mDoublesCount++;
                if (mDoublesCount == 3)
                {
                    GoToJail(Game.LogType.Overspeeding, OnJobComplete);
                    mBoard.AddNotification(BoardNotifications.NotificationType.Overspeeding, mPlayers[mActiveID]);
                }
                else
                    OnPiecePlayed(OnJobComplete);
            }
            else
            {
                // Any non-double roll breaks the streak.
                mDoublesCount = 0;
                OnPiecePlayed(OnJobComplete);
            }
        }

        /// <summary>
        /// Puts the active player in jail before the piece moves, so the move's landing handling
        /// sees mIsInJail set. Setting mJailSkipDouble makes IsDoubles false, so a double that led
        /// here grants no extra roll.
        /// </summary>
        private void GoToJail(Game.LogType log, JobQueueComplete OnJobComplete)
        {
            AudioManager.instance.PlayPoliceSiren();
            mUIManager.ShowReachedJailVFX();
            mJailSkipDouble = true;

            PutInJail();

            mFastForward = true; // fast forwards the piece movement

            // Looks up the jail tile by type rather than by a fixed index; the direction flag
            // passed to Move is whether that tile's index is above the piece's current tile.
            int goToJailIndex = mBoard.mTiles.Find(t => t.mTileType == Game.TileTypes.Jail).GetID();
            mMovement.Move(mPlayers[mActiveID].mPiece, goToJailIndex, (mPlayers[mActiveID].mPiece.GetTileID() < goToJailIndex), OnJobComplete);

            LogEvent(log, (Game.Owner)mActiveID, string.Empty, 0);

            // Clears the doubles streak so the player's next free turn starts from zero.
            mDoublesCount = 0;
        }

        /// <summary>
        /// Builds one log line for the event and adds it to the top of the log list. The player
        /// argument is cast to an index into mPlayers and mPlayerColor, so it must be a seat ID.
        /// Cost carries the roll total for Roll and RolledDouble entries and an amount of money for
        /// most others; text carries a tile name, a player name or a detail.
        /// </summary>
        public void LogEvent(Game.LogType logType, Game.Owner player, string text, int cost)
        {
            string playerName = mPlayers[(int)player].mName;

            EventLog log = Instantiate<GameObject>(mLogPrefab, mLogParent).GetComponent<EventLog>();

            // A log type with no case below leaves the message empty, and an empty entry is still
            // added.
            string logMessage = string.Empty;
            switch (logType)
            {
                case Game.LogType.Roll:
                    logMessage = playerName + " rolled a " + cost + ".";
                    break;
                case Game.LogType.RolledDouble:
                    logMessage = playerName + " rolled a " + cost + "(DOUBLE).";
                    break;
                case Game.LogType.BoughtCity:
                    logMessage = playerName + " bought " + text + " for " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.BuiltHouse:
                    logMessage = playerName + " has built a house on " + text + ".";
                    break;
                case Game.LogType.BuiltHotel:
                    logMessage = playerName + " has built a hotel on " + text + ".";
                    break;
                case Game.LogType.BoughtStation:
                    logMessage = playerName + " bought " + text + " for " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.BoughtUtility:
                    logMessage = playerName + " bought " + text + " for " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.CommunityChest:
                    logMessage = playerName + " drew a COMMUNITY CHEST card.";
                    break;
                case Game.LogType.Chance:
                    logMessage = playerName + " drew a CHANCE card.";
                    break;
                case Game.LogType.IncomeTax:
                    logMessage = playerName + " paid " + MonopolyConstants.Currency + cost + " in INCOME TAX.";
                    break;
                case Game.LogType.SuperTax:
                    logMessage = playerName + " paid " + MonopolyConstants.Currency + cost + " in SUPER TAX.";
                    break;
                case Game.LogType.Salary:
                    logMessage = playerName + " was paid SALARY of " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.Jail:
                    logMessage = playerName + " got put into jail.";
                    break;
                case Game.LogType.GoToJail:
                    logMessage = playerName + " got sent to the JAIL.";
                    break;
                case Game.LogType.Restroom:
                    logMessage = playerName + " checked into a rest room.";
                    break;
                case Game.LogType.PayRent:
                    logMessage = playerName + " paid " + text + " " + MonopolyConstants.Currency + cost + " in rent.";
                    break;
                case Game.LogType.Overspeeding:
                    logMessage = playerName + " got sent to JAIL for OVERSPEEDING.";
                    break;
                // Card entries begin with a TextMeshPro bold tag, so card effects stand out in the
                // log.
                case Game.LogType.Chance0:
                    logMessage = "<b>" + playerName + " had to advance to GO.";
                    break;
                case Game.LogType.Chance1:
                    // The place name in this and the other skin-dependent cases is chosen from
                    // MonopolyConstants.Skin, so each board skin gets its own wording.
                    logMessage = MonopolyConstants.Skin == MonopolyConstants.Skins.Business ? "<b>" + playerName + " took a trip to HOWRAH STATION." : "<b>" + playerName + " took a trip to MARYLEBONE STATION.";
                    break;
                case Game.LogType.Chance2:
                    logMessage = "<b>" + playerName + " got paid " + MonopolyConstants.Currency + "50 by the bank.";
                    break;
                case Game.LogType.Chance3:
                    logMessage = "<b>" + playerName + " got assessed for STREET REPAIRS for a total of " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.Chance4:
                    logMessage = "<b>" + playerName + " had to make GENERAL REPAIRS for " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.Chance5:
                    logMessage = MonopolyConstants.Skin == MonopolyConstants.Skins.Business ? "<b>" + playerName + " had to advance to JAIPUR." : "<b>" + playerName + " had to advance to TRAFALGAR SQUARE.";
                    break;
                case Game.LogType.Chance6:
                    logMessage = "<b>" + playerName + " won a crossword competition with a prize of " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.Chance7:
                    logMessage = "<b>" + playerName + " had to go back three places.";
                    break;
                case Game.LogType.Chance8:
                    logMessage = "<b>" + playerName + " got sent to JAIL.";
                    break;
                case Game.LogType.Chance9:
                    logMessage = "<b>" + playerName + " got fined " + MonopolyConstants.Currency + cost + " for SPEEDING.";
                    break;
                case Game.LogType.Chance10:
                    logMessage = "<b>" + playerName + " got a GET OUT OF JAIL FREE card.";
                    break;
                case Game.LogType.Chance11:
                    logMessage = "<b>" + playerName + " had to pay school fees of " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.Chance12:
                    logMessage = MonopolyConstants.Skin == MonopolyConstants.Skins.Business ? "<b>" + playerName + " had advance to MUMBAI." : "<b>" + playerName + " had advance to MAYFAIR.";
                    break;
                case Game.LogType.Chance13:
                    logMessage = "<b>" + playerName + " received " + MonopolyConstants.Currency + cost + " on a building loan maturity.";
                    break;
                case Game.LogType.Chance14:
                    logMessage = "<b>" + playerName + " fined for " + MonopolyConstants.Currency + cost + " for drunk in charge.";
                    break;
                case Game.LogType.Chance15:
                    logMessage = MonopolyConstants.Skin == MonopolyConstants.Skins.Business ? "<b>" + playerName + " had to advance to LUDHIANA." : "<b>" + playerName + " had to advance to PALL MALL.";
                    break;
                case Game.LogType.CommunityChest0:
                    logMessage = "<b>" + playerName + " received " + MonopolyConstants.Currency + cost + " because of a Bank error.";
                    break;
                case Game.LogType.CommunityChest1:
                    logMessage = "<b>" + playerName + " received " + MonopolyConstants.Currency + cost + " for Birthday celebrations from each player.";
                    break;
                case Game.LogType.CommunityChest2:
                    logMessage = "<b>" + playerName + " has to pay a " + MonopolyConstants.Currency + cost + " FINE or TAKE A CHANCE.";
                    break;
                case Game.LogType.CommunityChest3:
                    logMessage = "<b>" + playerName + " won " + MonopolyConstants.Currency + cost + " by finishing second in a Beauty Contest.";
                    break;
                case Game.LogType.CommunityChest4:
                    logMessage = "<b>" + playerName + " had to advance to GO.";
                    break;
                case Game.LogType.CommunityChest5:
                    logMessage = "<b>" + playerName + " had to pay insurance premium of " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.CommunityChest6:
                    logMessage = "<b>" + playerName + " had to pay the hospital " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.CommunityChest7:
                    logMessage = "<b>" + playerName + " had to pay the doctor " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.CommunityChest8:
                    logMessage = "<b>" + playerName + " inherited " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.CommunityChest9:
                    logMessage = "<b>" + playerName + " received " + MonopolyConstants.Currency + cost + " from sale of Stock.";
                    break;
                case Game.LogType.CommunityChest10:
                    logMessage = "<b>" + playerName + " received interest of " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.CommunityChest11:
                    logMessage = "<b>" + playerName + " got a GET OUT OF JAIL FREE card.";
                    break;
                case Game.LogType.CommunityChest12:
                    logMessage = "<b>" + playerName + " received an Income Tax refund of " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.CommunityChest13:
                    logMessage = "<b>" + playerName + " got sent to JAIL.";
                    break;
                case Game.LogType.CommunityChest14:
                    logMessage = MonopolyConstants.Skin == MonopolyConstants.Skins.Business ? "<b>" + playerName + " had to go back to GUWAHATI." : "<b>" + playerName + " had to go back to OLD KENT ROAD.";
                    break;
                case Game.LogType.CommunityChest15:
                    logMessage = "<b>" + playerName + " received " + MonopolyConstants.Currency + cost + " on Annuity Maturity.";
                    break;
                case Game.LogType.Mortgage:
                    logMessage = playerName + " mortgaged " + text + " for " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.Redeem:
                    logMessage = playerName + " redeemed " + text + " for " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.SoldHouse:
                    // No words are added between name and text here; OnSellHousesAndHotel passes
                    // text already starting with " sold a house at " or " sold N houses at ",
                    // followed by the city name.
                    logMessage = playerName + text + " for " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.SoldHotel:
                    logMessage = playerName + " sold a Hotel at " + text + " for " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.Pay10:
                    logMessage = playerName + " choose to pay the " + MonopolyConstants.Currency + "10 FINE.";
                    break;
                case Game.LogType.TookAChance:
                    logMessage = playerName + " took a CHANCE card.";
                    break;
                case Game.LogType.AuctionWon:
                    logMessage = playerName + " won the auction on " + text + " for " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.JailFine100:
                    logMessage = playerName + " paid a fine of " + MonopolyConstants.Currency + "100 to get out of JAIL.";
                    break;
                case Game.LogType.JailFine50:
                    logMessage = playerName + " had to pay " + MonopolyConstants.Currency + "50 for leaving JAIL.";
                    break;
                case Game.LogType.JailCardUse:
                    logMessage = playerName + " used a GET OUT OF JAIL FREE card " + text + ".";
                    break;
                case Game.LogType.RedeemAll:
                    logMessage = playerName + " redeemed all Sites they received from the previous trade for " + MonopolyConstants.Currency + cost + ".";
                    break;
                case Game.LogType.KeepMortgaged:
                    logMessage = playerName + " decided to keep the Sites mortgaged and paid " + MonopolyConstants.Currency + cost + " to the Bank.";
                    break;
                case Game.LogType.TradedCard:
                    logMessage = playerName + " is the new owner of " + text + ".";
                    break;
            }

            // Moving the new entry to the first sibling puts the newest event at the top of the
            // log.
            log.transform.SetAsFirstSibling();
            log.SetLogProperties(logMessage, null, mPlayerColor[(int)player]);
        }

        // Trading
        public void OnOfferTrade()
        {
            // Leaves any build, sell, mortgage or redeem mode first, so their boards and
            // eligibility highlights are closed before the trade window opens.
            ResetMode();
            mBoard.OnOfferTrade();
            mTrade.LoadIntialTrade();
        }

        public void OnCancelTrade()
        {
            // Only closes the board window; trade flags on players and cards are cleared
            // elsewhere, in the decline and accept paths.
            mBoard.OnCloseTrade();
        }

        // Buy At Auction
        public void BuySite()
        {
            // Only the tile ID goes over the network; buyer and price are left at their defaults
            // so each receiver charges the active player the listed tile value.
            if (IsOnlineMultiplayer())
                mPhoton.OnBuySite_RPC(mCurrentTileID);
            else
                OnBuySite();
        }

        /// <summary>
        /// Buys mCurrentTileID for a player. The -1 defaults mean a normal purchase by mActiveID at
        /// the board price, and OnAuctionClosed passes the winner and winning bid instead; for
        /// example, seat 2 winning at 120 pays 120 whatever the listed value is. The balance is not
        /// checked, so DeductMoney can put the buyer into debt.
        /// </summary>
        public void OnBuySite(int activeID = -1, int auctionCost = -1, JobQueueComplete OnJobComplete = null)
        {
            Debugger.Log("OnBuySite called", Debugger.UI);
            int cost = (auctionCost == -1) ? mBoard.GetTileValue(mCurrentTileID) : auctionCost;
            int ID = (activeID == -1) ? mActiveID : activeID;

            DeductMoney(ID, cost);
            mBoard.ShowTip(Board.Tips.None);

            Tile tile = mBoard.mTiles[mCurrentTileID];

            // Ownership is recorded in three places (the tile, its card and the player's owned
            // list), and the rent and trade code reads all of them.
            tile.OnSiteBought((Game.Owner)ID);
            tile.mCard.SetOwner((Game.Owner)ID);
            tile.DimTileText();

            mPlayers[ID].BoughtTile(tile);

            // Handling Notifications and Logs
            mBoard.CloseForSaleBoard();
            mBoard.AddNotification(BoardNotifications.NotificationType.BoughtSite, mPlayers[ID], null, tile.mCard, cost, "LAND BOUGHT");
            LogEvent(Game.LogType.BoughtCity, (Game.Owner)ID, mBoard.GetCityName(mCurrentTileID), cost);

            // Buying ends the decision phase; OnTurnComplete then either shows the Done button,
            // ends the turn on a double, or lets the AI continue.
            OnTurnComplete();

            if (OnJobComplete != null)
                OnJobComplete.Invoke();
        }

        // Buy At Auction
        public void BuyStation()
        {
            // Station counterpart of BuySite.
            if (IsOnlineMultiplayer())
                mPhoton.OnBuyStation_RPC(mCurrentTileID);
            else
                OnBuyStation();
        }

        /// <summary>
        /// Same steps as OnBuySite, but the tile is flagged with OnStationBought and the log uses
        /// the name stored in mProperties instead of the board's city name.
        /// </summary>
        public void OnBuyStation(int activeID = -1, int auctionCost = -1, JobQueueComplete OnJobComplete = null)
        {
            int cost = (auctionCost == -1) ? mBoard.GetTileValue(mCurrentTileID) : auctionCost;
            int ID = (activeID == -1) ? mActiveID : activeID;

            DeductMoney(ID, cost);
            mBoard.ShowTip(Board.Tips.None);

            Tile tile = mBoard.mTiles[mCurrentTileID];

            tile.OnStationBought((Game.Owner)ID);
            tile.mCard.SetOwner((Game.Owner)ID);
            tile.DimTileText();

            mPlayers[ID].BoughtTile(tile);

            // Handling Notifications and Logs
            mBoard.CloseForSaleBoard();
            mBoard.AddNotification(BoardNotifications.NotificationType.BoughtSite, mPlayers[ID], null, tile.mCard, cost, "STATION BOUGHT");
            LogEvent(Game.LogType.BoughtStation, (Game.Owner)ID, mProperties[mCurrentTileID].mName, cost);

            OnTurnComplete();

            if (OnJobComplete != null)
                OnJobComplete.Invoke();
        }

        public void BuyUtility()
        {
            // Utility counterpart of BuySite; electric company and waterworks tiles both use it.
            if (IsOnlineMultiplayer())
                mPhoton.OnBuyUtility_RPC(mCurrentTileID);
            else
                OnBuyUtility();
        }

        /// <summary>
        /// Same steps as OnBuySite, with OnUtilityBought and the mProperties name.
        /// </summary>
        public void OnBuyUtility(int activeID = -1, int auctionCost = -1, JobQueueComplete OnJobComplete = null)
        {
            int cost = (auctionCost == -1) ? mBoard.GetTileValue(mCurrentTileID) : auctionCost;
            int ID = (activeID == -1) ? mActiveID : activeID;

            DeductMoney(ID, cost);
            mBoard.ShowTip(Board.Tips.None);

            Tile tile = mBoard.mTiles[mCurrentTileID];

            tile.OnUtilityBought((Game.Owner)ID);
            tile.mCard.SetOwner((Game.Owner)ID);
            tile.DimTileText();

            mPlayers[ID].BoughtTile(tile);

            // Handling Notifications and Logs
            mBoard.CloseForSaleBoard();
            mBoard.AddNotification(BoardNotifications.NotificationType.BoughtSite, mPlayers[ID], null, tile.mCard, cost, "UTILITY BOUGHT");
            LogEvent(Game.LogType.BoughtUtility, (Game.Owner)ID, mProperties[mCurrentTileID].mName, cost);

            OnTurnComplete();

            if (OnJobComplete != null)
                OnJobComplete.Invoke();
        }

        /// <summary>
        /// Takes money with no lower limit, so a balance can go below zero; any negative result
        /// sets mIsInDebt, which OweBankActivity turns into the repay-or-bankrupt prompt. A zero
        /// cost still updates the money display but skips the spending effect and coin sound.
        /// </summary>
        public void DeductMoney(int ID, int cost, bool overrideAnimation = false)
        {
            int previousMoneyStat = mPlayers[ID].mMoney;
            mPlayers[ID].mMoney -= cost;

            mUIManager.SetMoneyStats(ID, previousMoneyStat, mPlayers[ID].mMoney, false, overrideAnimation);

            if (cost != 0)
            {
                mUIManager.mPlayerObject[ID].OnSpendingMoney();
                AudioManager.instance.PlayCoinExchange();
            }
            /********************
                TIL    : If done here, this will be called for local players and observers. Seems like over work but it's easier this way rather than sending the remote id while performing actions on tiles and cards
            *********************/
            if (mPlayers[ID].mMoney < 0)
            {
                mPlayers[ID].mIsInDebt = true;
            }
        }

        /// <summary>
        /// Adds money and clears the debt flag once the balance is zero or more. For example, a
        /// balance of -50 credited 80 becomes 30; if that seat is this device's mLocalID,
        /// PaidOffDebts also restores the controls that debt disabled.
        /// </summary>
        public void CreditMoney(int ID, int cost, bool overrideAnimation = false)
        {
            int previousMoneyStat = mPlayers[ID].mMoney;
            mPlayers[ID].mMoney += cost;

            mUIManager.SetMoneyStats(ID, previousMoneyStat, mPlayers[ID].mMoney, false, overrideAnimation);

            if (cost != 0)
            {
                mUIManager.mPlayerObject[ID].OnEarningMoney();
                AudioManager.instance.PlayCoinExchange();
            }

            // The in-debt check must come before the flag is cleared on the next lines, otherwise
            // PaidOffDebts would never be reached.
            if (mPlayers[ID].mIsInDebt && mPlayers[ID].mMoney >= 0 && ID == mLocalID)
            {
                PaidOffDebts(ID);
            }

            // Seats other than mLocalID also lose the flag here, but only the local seat gets its
            // controls restored.
            if (mPlayers[ID].mMoney >= 0)
                mPlayers[ID].mIsInDebt = false;
        }

        /// <summary>
        /// Undoes OweBankActivity for the local seat: enables trading, shows a notification, brings
        /// back the dice button and reruns InJailActivity, so a jailed player gets the jail options
        /// that the debt prompt had closed.
        /// </summary>
        private void PaidOffDebts(int ID)
        {
            mPlayers[ID].mIsInDebt = false;
            mBoard.mBoardUI.mTradeButton.interactable = true;
            mBoard.mBoardUI.mTradeButton.GetComponentInChildren<TextMeshProUGUI>().alpha = 1;
            mBoard.AddNotification(BoardNotifications.NotificationType.PaidOffDebt, mPlayers[ID]);

            mUIManager.ToggleDice(true);
            InJailActivity();
        }

        // Game
        // Callback In GameManager.OnRollComplete
        public void OnPiecePlayed(JobQueueComplete OnJobComplete)
        {
            // Hands the move to the board using the stored roll total, so mRoll must already be
            // set by OnRollDisplay.
            mBoard.PlayPiece(mRoll, mPlayers[mActiveID].mPiece, OnJobComplete);
        }

        public void OnTurnComplete()
        {
            // Runs after the landing tile has been handled, and only on the mover's device. A
            // double ends the turn at once, which keeps the same active player because OnEndTurn
            // skips HandleTurns for doubles. A human gets the Done button unless the round already
            // timed out, and an AI is told to carry on.
            Debugger.Log("OnTurnComplete", Debugger.GameEvent);
            mCardManager.Hide();
            mBoard.ShowTip(Board.Tips.TurnComplete);

            if (mIsLocalPlayerMove)
            {
                if (IsDoubles())
                {
                    // Gives the extra roll: OnEndTurn sees IsDoubles true, does not advance
                    // mActiveID, and OnCurrentTurn starts another turn for the same player.
                    EndTurn();
                }
                else if (mPlayers[mActiveID].IsPlayer())
                {
                    if (IsLocalPlayerTurn())
                    {
                        mBoard.TogglePlayerOptionButtons(true);
                    }

                    if (!mTimedOut)
                    {
                        Debug.Log("This is turning the Done button on");
                        mCardManager.mOptions.mTurnComplete.SetActive(true);
                    }
                    else
                    {
                        // The timeout flag is cleared here, and the turn then ends without waiting
                        // for the Done button.
                        mTimedOut = false;
                        EndTurn();
                    }
                }
                else if (mPlayers[mActiveID].IsAI())
                {
                    mAI.OnTurnComplete();
                }
            }
        }

        /// <summary>
        /// Sets mJailSkipDouble before ending the turn, so a double rolled in a timed-out turn does
        /// not earn another roll; online the flag and the away-from-keyboard marker travel with the
        /// RPC.
        /// </summary>
        public void TimeOut(bool isAfk = false)
        {
            Debug.Log("Time Out detected");
            mJailSkipDouble = true;
            if (IsOnlineMultiplayer())
                mPhoton.OnTimeOut_RPC(mJailSkipDouble, isAfk);
            else
                OnTimeOut(mJailSkipDouble, isAfk);
        }

        /// <summary>
        /// Timeouts use the same turn-ending path as a normal end of turn.
        /// </summary>
        public void OnTimeOut(bool skipDouble, bool isAfk, JobQueueComplete OnJobComplete = null)
        {
            OnEndTurn(skipDouble, isAfk, OnJobComplete);
        }
        /// <summary>
        /// Used by the human Done button; sends the current mJailSkipDouble so all clients agree
        /// whether the last roll counts as a double.
        /// </summary>
        public void EndTurn(bool isAfk = false)
        {
            PlayButtonTapSound();

            if (IsOnlineMultiplayer()) mPhoton.OnEndTurn_RPC(mJailSkipDouble, isAfk);
            else OnEndTurn(mJailSkipDouble, isAfk);
        }

        /// <summary>
        /// Same as EndTurn without the button sound, for AI-driven seats.
        /// </summary>
        public void AIEndTurn(bool isAfk = false)
        {
            if (IsOnlineMultiplayer()) mPhoton.OnEndTurn_RPC(mJailSkipDouble, isAfk);
            else OnEndTurn(mJailSkipDouble, isAfk);
        }

        /// <summary>
        /// Applies the end of a turn. It copies skipDouble from the sender first so IsDoubles gives
        /// the same answer on every receiver, moves to the next seat unless the roll was a double,
        /// hands the local seat to the new active player in local multiplayer, and starts the next
        /// turn. An away-from-keyboard end also records the miss and may remove the player.
        /// </summary>
        public void OnEndTurn(bool skipDouble, bool isAfk, JobQueueComplete OnJobComplete = null)
        {
            mJailSkipDouble = skipDouble;
            int previousActiveID = -1;

            // The seat must be captured before HandleTurns changes mActiveID, or the wrong player
            // would be charged with the miss.
            if (isAfk)
                previousActiveID = mActiveID;

            Debugger.Log("OnEndTurn - mRoll1 : " + mRollOnDice1 + "; mRoll2 : " + mRollOnDice2, Debugger.GameEvent);
            mIsLocalPlayerMove = false;

            mCardManager.mOptions.mTurnComplete.SetActive(false);
            mBoard.ShowTip(Board.Tips.None);

            if (!IsDoubles())
            {
                HandleTurns();
            }
            else
            {
                Debugger.Log("IsADouble", Debugger.GameEvent);
            }

            if (IsLocalMultiplayer()) HandleLocalPlayer();

            OnCurrentTurn();

            // The AFK handling runs after OnCurrentTurn has already started the next player's
            // turn, so removing the idle player does not hold up play.
            if (isAfk)
            {
                mPlayers[previousActiveID].OnAFK();
                if (mPlayers[previousActiveID].IsEligibleForKick())
                {
                    // Tells OnDeclareBankruptcy to label the removal as kicked rather than
                    // disconnected; that method clears the flag again.
                    mIsKickedOut = true;
                    OnDeclareBankruptcy(previousActiveID, true, OnJobComplete);
                }
                else
                {
                    mBoard.AddNotification(BoardNotifications.NotificationType.TimedOut, mPlayers[previousActiveID], null, null, 0, string.Empty);
                    if (OnJobComplete != null)
                        OnJobComplete.Invoke();
                }
            }
            else
            {
                if (OnJobComplete != null)
                    OnJobComplete.Invoke();
            }
        }

        /// <summary>
        /// Closes any trade, card, sale, jail, debt or pay-or-take-chance window left open, so the
        /// new active player starts with a clear board.
        /// </summary>
        private void CloseOtherWindows()
        {
            if (mBoard.mOpenWindows.Contains(mBoard.mBoardUI.mTradeOfferWindow))
                OnCancelTrade();

            if (mBoard.mOpenWindows.Contains(mBoard.mBoardUI.mPlayerCardsWindow))
                mBoard.ClosePlayerCardBoard();

            if (mBoard.mBoardUI.mForSaleWindow.activeInHierarchy)
                mBoard.CloseForSaleBoard();

            if (mBoard.mBoardUI.mInJailWindow.activeInHierarchy)
                mBoard.CloseInJailBoard();

            if (mBoard.mBoardUI.mBankruptcyOrRepayWindow.activeInHierarchy)
                mBoard.CloseBankruptcyOrRepayBoard();

            if (mBoard.mBoardUI.mPayOrTakeChanceWindow.activeInHierarchy)
                mBoard.ClosePayOrTakeChanceBoard();
        }

        /// <summary>
        /// Starts a turn for mActiveID. It closes leftover modes and windows, clears
        /// mJailSkipDouble so doubles count again, and in online or fake multiplayer starts a round
        /// timer. A human seat then gets the jail and debt prompts if they apply; an AI seat is
        /// told to take its turn unless the game is over.
        /// </summary>
        public void OnCurrentTurn()
        {
            ResetMode();
            CloseOtherWindows();
            // Must come after OnEndTurn has used the skip flag to choose the next player, and
            // before any new roll.
            mJailSkipDouble = false;
            mUIManager.ReflectTurnIndicatorChanges(mActiveID, mPlayerCount);

            if (IsOnlineMultiplayer() || (IsSingleplayer() && IsFakeMultiplayer))
            {
                Debugger.Log("Time Controller: Start Round", Debugger.GameEvent);
                mHandleTimeOutFlag = false;
                mTimeController.StartRound();
            }

            UpdateRollButton();
            mBoard.HandlePlayerOptions();

            Debugger.Log("OnCurrentTurn: " + mActiveID, Debugger.GameEvent);
            if (mPlayers[mActiveID].IsPlayer())
            {
                InJailActivity();
                OweBankActivity();
            }
            else if (mPlayers[mActiveID].IsAI() && !IsPostGame())
                mAI.OnCurrentTurn(mPlayers[mActiveID]);
        }

        /// <summary>
        /// Shown only on this device's own turn while its balance is negative. It shuts the jail,
        /// log and chat windows, opens the repay-or-bankrupt board, disables trading and shows the
        /// debt as a positive figure (a balance of -230 shows 230). Repay is enabled only when
        /// Player.CanRepayDebt allows it.
        /// </summary>
        private void OweBankActivity()
        {
            if (IsLocalPlayerTurn() && mPlayers[mLocalID].mMoney < 0)
            {
                if (mPlayers[mLocalID].mIsInJail)
                    mBoard.mBoardUI.mInJailWindow.SetActive(false);

                if (mBoard.mOpenWindows.Contains(mBoard.mBoardUI.mLogWindow))
                    mBoard.CloseLogBoard();

                if (mBoard.mOpenWindows.Contains(mBoard.mBoardUI.mChatWindow))
                    mBoard.CloseChatBoard();

                mBoard.OpenBankruptcyOrRepayBoard();
                mPlayers[mLocalID].mIsInDebt = true;
                mBoard.mBoardUI.mTradeButton.interactable = false;
                if (mTradeButtonText == null)
                {
                    mTradeButtonText = mBoard.mBoardUI.mTradeButton.GetComponentInChildren<TextMeshProUGUI>();
                }
                mTradeButtonText.alpha = 0.5f;

                mBankruptcy.mPawn.color = mPlayers[mLocalID].mColor;
                mBankruptcy.mDebt.text = MonopolyConstants.Currency + Mathf.Abs(mPlayers[mLocalID].mMoney);
                mBoard.ShowTip(Board.Tips.MakeADecision);
                mCardManager.mOptions.mDeclareBankruptcy.SetActive(true);
                mCardManager.mOptions.mRepayDebt.SetActive(true);

                bool canRepayDebt = mPlayers[mLocalID].CanRepayDebt();
                mCardManager.mOptions.mRepayDebt.GetComponent<Button>().interactable = canRepayDebt;
                if (mRepayDebtText == null)
                {
                    mRepayDebtText = mCardManager.mOptions.mRepayDebt.GetComponentInChildren<TextMeshProUGUI>();
                }
                mRepayDebtText.alpha = canRepayDebt ? 1 : 0.5f;
            }
        }

        /// <summary>
        /// Jail options for the local seat on its own turn. Because IsLocalPlayerTurn makes
        /// mActiveID equal to mLocalID, GetActiveID() and mLocalID name the same player here. The
        /// 100 fine is enabled only with at least 100 (99 leaves it disabled at half alpha), the
        /// card button needs either jail card, and rolling for a double is always offered.
        /// </summary>
        private void InJailActivity()
        {
            if (IsLocalPlayerTurn() && mPlayers[mLocalID].mIsInJail)
            {
                ResetMode();
                mBoard.DisplayInJailBoard();
                mBoard.mBoardUI.mInJailPiece.color = mPlayers[mLocalID].mColor;
                mCardManager.mOptions.mPay100FineButton.SetActive(true);
                Debugger.Log("InJailActivity - Money: " + mPlayers[GetActiveID()].mMoney, Debugger.GameEvent);
                bool canPay = mPlayers[GetActiveID()].mMoney >= 100;
                mCardManager.mOptions.mPay100FineButton.GetComponent<Button>().interactable = canPay;
                if (mPay100FineButtonText == null)
                {
                    mPay100FineButtonText = mCardManager.mOptions.mPay100FineButton.GetComponentInChildren<TextMeshProUGUI>();
                }
                mPay100FineButtonText.alpha = canPay ? 1 : 0.5f;

                bool canUseJailCard = mPlayers[mLocalID].mHasGetOutOfJailChanceCard || mPlayers[mLocalID].mHasGetOutOfJailCommunityChestCard;

                mCardManager.mOptions.mUseCardButton.SetActive(true);
                mCardManager.mOptions.mUseCardButton.GetComponent<Button>().interactable = canUseJailCard;
                if (mUseCardButtonText == null)
                {
                    mUseCardButtonText = mCardManager.mOptions.mUseCardButton.GetComponentInChildren<TextMeshProUGUI>();
                }
                mUseCardButtonText.alpha = canUseJailCard ? 1 : 0.5f;

                mBoard.ShowTip(Board.Tips.MakeADecision);
                mCardManager.mOptions.mRollForDouble.SetActive(true);
            }
        }

        // Game
        public void HandleTurns()
        {
            // Moves to the next seat, wrapping from the last seat to 0, and recurses past bankrupt
            // seats; with 4 players, seat 3 goes to 0, or to 1 if seat 0 is bankrupt. It relies on
            // at least one seat not being bankrupt.
            Debugger.Log("HandleTurns", Debugger.GameEvent);
            if (mActiveID < mPlayerCount - 1)
                mActiveID++;
            else
                SetActiveID(0);

            if (mPlayers[mActiveID].mIsBankrupt)
                HandleTurns();
        }

        /// <summary>
        /// Compares against the active seat by the owner's integer value.
        /// </summary>
        public bool IsPieceTurn(Game.Owner piece) { return mActiveID == (int)piece; }
        
        /// <summary>
        /// True when the owner is the seat this device acts for.
        /// </summary>
        public bool IsLocalPlayerOwned(Game.Owner owner) { return mLocalID == (int)owner; }

        /// <summary>
        /// Applies the top Community Chest card to the piece's owner. The deck is refilled when
        /// empty, and the card is read before UsedCommunityCard runs, so this is the same card
        /// OnMovementComplete displayed. The effect is chosen by card ID. The return value is true
        /// when the turn continues elsewhere (a move, jail, or the pay-or-take-chance choice), so
        /// the caller must not end it.
        /// </summary>
        public bool OnCommunityChestDraw(Piece piece, JobQueueComplete OnJobComplete)
        {
            /***************
                TIL    : Even though these functions are short, don't converge routines. Keep them different and break it to call the same sub routine if they are similar.
            ***************/
            mCardManager.HidePreviewCard();
            int playerID = (int)piece.PieceOwner;

            int CC_Index = 0;

            if (mCardManager.mCommunityChestCards.Count == 0)
                mCardManager.RefillCommunityCards();
            CC_Index = mCardManager.mCommunityChestCards[0].mCardID;

            Card card = mCardManager.mCommunityChestCards[0];
            mCardManager.UsedCommunityCard();

            bool turnNotComplete = false;

            switch (CC_Index)
            {
                case 0: CreditMoney(playerID, 200); LogEvent(Game.LogType.CommunityChest0, (Game.Owner)playerID, string.Empty, 200); break;
                // Every other seat that is not bankrupt pays 10 to the drawer; with four active
                // players the drawer gains 30. The animation override is set because several
                // transfers happen at once.
                case 1:
                    for (int i = 0; i < mPlayerCount; i++)
                    {
                        if (i != playerID)
                        {
                            if (!mPlayers[i].mIsBankrupt)
                            {
                                DeductMoney(i, 10, true);
                                CreditMoney(playerID, 10, true);
                            }
                        }
                    }
                    LogEvent(Game.LogType.CommunityChest1, piece.PieceOwner, string.Empty, 10);
                    break;
                // Opens the fine-or-chance choice only on the drawer's device; an AI drawer
                // decides through mAI, and other devices wait for the chosen action. Returning
                // true keeps OnCompletedMove from ending the turn before the choice is made.
                case 2:
                    mCardManager.HideTileOptions();
                    if (IsLocalPlayerTurn())
                    {
                        mCardManager.mOptions.mPayFineButton.SetActive(true);
                        // The fine button is enabled only with at least 10; at 9 it is shown but
                        // disabled and dimmed.
                        bool canPay = mPlayers[playerID].mMoney >= 10;
                        mCardManager.mOptions.mPayFineButton.GetComponent<Button>().interactable = canPay;
                        mCardManager.mOptions.mPayFineButton.GetComponentInChildren<TextMeshProUGUI>().alpha = canPay ? 1 : 0.5f;
                        mCardManager.mOptions.mTakeAChance.SetActive(true);
                        mBoard.mBoardUI.mPayOrTakeChanceWindow.SetActive(true);
                        if (MonopolyConstants.Skin == MonopolyConstants.Skins.Business)
                        {
                            card.SetParent(mBoard.mBoardUI.mPayOrTakeChanceWindow.transform.GetChild(1), mVectTwo);
                        }
                        else
                        {
                            card.SetParent(mBoard.mBoardUI.mPayOrTakeChanceWindow.transform.GetChild(1), mVectTwo);
                        }
                    }
                    else
                    {
                        if (mPlayers[playerID].IsAI())
                            mAI.DecideOnPayOrTakeAChance();
                    }
                    turnNotComplete = true;

                    break;
                case 3: CreditMoney(playerID, 10); LogEvent(Game.LogType.CommunityChest3, piece.PieceOwner, string.Empty, 10); break;
                // Moves to tile 0 with fast-forward. The turn carries on in the movement's own
                // completion rather than ending here.
                case 4:
                    mFastForward = true; // fast forwards the piece movement
                    mMovement.Move(piece, 0, true, OnJobComplete);
                    turnNotComplete = true;
                    LogEvent(Game.LogType.CommunityChest4, piece.PieceOwner, string.Empty, 0);
                    break;
                case 5: DeductMoney(playerID, 50); LogEvent(Game.LogType.CommunityChest5, piece.PieceOwner, string.Empty, 50); break;
                case 6: DeductMoney(playerID, 100); LogEvent(Game.LogType.CommunityChest6, piece.PieceOwner, string.Empty, 100); break;
                case 7: DeductMoney(playerID, 50); LogEvent(Game.LogType.CommunityChest7, piece.PieceOwner, string.Empty, 50); break;
                case 8: CreditMoney(playerID, 100); LogEvent(Game.LogType.CommunityChest8, piece.PieceOwner, string.Empty, 100); break;
                case 9: CreditMoney(playerID, 50); LogEvent(Game.LogType.CommunityChest9, piece.PieceOwner, string.Empty, 50); break;
                case 10: CreditMoney(playerID, 25); LogEvent(Game.LogType.CommunityChest10, piece.PieceOwner, string.Empty, 25); break;
                // The card is granted only if no player already holds it; the ownership flag is
                // cleared again when OnUseJailFreeCard spends the card.
                case 11:
                    {
                        if (!card.mIsPlayerOwned)
                        {
                            card.mIsPlayerOwned = true;
                            mPlayers[playerID].mHasGetOutOfJailCommunityChestCard = true;
                            LogEvent(Game.LogType.CommunityChest11, piece.PieceOwner, string.Empty, 0);
                        }
                        break;
                    }
                case 12: CreditMoney(playerID, 20); LogEvent(Game.LogType.CommunityChest12, piece.PieceOwner, string.Empty, 20); break;
                // GoToJail handles the move, the log and the doubles reset; returning true stops
                // the draw from also ending the turn.
                case 13:
                    {
                        turnNotComplete = true;
                        GoToJail(Game.LogType.CommunityChest13, OnJobComplete);
                        break;
                    }
                // Moves to tile 1 with the direction flag false, unlike the forward moves to tile
                // 0.
                case 14:
                    mFastForward = true; // fast forwards the piece movement
                    mMovement.Move(piece, 1, false, OnJobComplete);
                    turnNotComplete = true;
                    LogEvent(Game.LogType.CommunityChest14, piece.PieceOwner, string.Empty, 0);
                    break;
                case 15: CreditMoney(playerID, 100); LogEvent(Game.LogType.CommunityChest15, piece.PieceOwner, string.Empty, 100); break;
            }

            return turnNotComplete;
        }

        /// <summary>
        /// Chance counterpart of OnCommunityChestDraw, with the same refill, draw, effect and
        /// return rules; OnTakeAChance also reaches it through DrawChance.
        /// </summary>
        public bool OnChanceDraw(Piece piece, JobQueueComplete OnJobComplete)
        {
            mCardManager.HidePreviewCard();
            int playerID = (int)piece.PieceOwner;

            int C_Index = 0;

            if (mCardManager.mChanceCards.Count == 0)
                mCardManager.RefillChanceCards();
            C_Index = mCardManager.mChanceCards[0].mCardID;

            Card card = mCardManager.mChanceCards[0];
            mCardManager.UsedChanceCard();

            bool turnNotComplete = false;

            switch (C_Index)
            {
                case 0:
                    mFastForward = true; // fast forwards the piece movement
                    mMovement.Move(piece, 0, true, OnJobComplete);
                    turnNotComplete = true;
                    LogEvent(Game.LogType.Chance0, (Game.Owner)playerID, string.Empty, 0);
                    break;
                // Fast-forward move to tile index 15. Like every movement card it returns true so
                // the move's completion decides the rest of the turn.
                case 1: mFastForward = true; mMovement.Move(piece, 15, true, OnJobComplete); turnNotComplete = true; LogEvent(Game.LogType.Chance1, (Game.Owner)playerID, string.Empty, 200); break;
                case 2: CreditMoney(playerID, 50); LogEvent(Game.LogType.Chance2, (Game.Owner)playerID, string.Empty, 50); break;
                // Street repairs: four houses are taken off the house count for each hotel, then
                // houses cost 40 each and hotels 115. With 10 houses and 1 hotel: (10 - 4) × 40 +
                // 115 = 355.
                case 3:
                    {
                        int houses = mPlayers[playerID].GetHouseCount();
                        int hotels = mPlayers[playerID].GetHotelCount();
                        int cost = ((houses - (4 * hotels)) * 40) + (hotels * 115);
                        DeductMoney(playerID, cost);
                        LogEvent(Game.LogType.Chance3, (Game.Owner)playerID, string.Empty, cost);
                        break;
                    }
                // General repairs use the same formula at 25 per house and 100 per hotel; 10
                // houses and 1 hotel give 6 × 25 + 100 = 250.
                case 4:
                    {
                        int houses = mPlayers[playerID].GetHouseCount();
                        int hotels = mPlayers[playerID].GetHotelCount();
                        int cost = ((houses - (4 * hotels)) * 25) + (hotels * 100);
                        DeductMoney(playerID, cost);
                        LogEvent(Game.LogType.Chance4, (Game.Owner)playerID, string.Empty, cost);
                    }
                    break;
                case 5: mFastForward = true; mMovement.Move(piece, 24, true, OnJobComplete); turnNotComplete = true; LogEvent(Game.LogType.Chance5, (Game.Owner)playerID, string.Empty, 0); break;
                case 6: CreditMoney(playerID, 100); LogEvent(Game.LogType.Chance6, (Game.Owner)playerID, string.Empty, 100); break;
                // Goes back three tiles by index, from tile 7 to tile 4, with the direction flag
                // false.
                case 7: mFastForward = true; mMovement.Move(piece, piece.GetTileID() - 3, false, OnJobComplete); turnNotComplete = true; LogEvent(Game.LogType.Chance7, (Game.Owner)playerID, string.Empty, 0); break;
                case 8:
                    {
                        turnNotComplete = true;
                        GoToJail(Game.LogType.Chance8, OnJobComplete);
                    }
                    break;
                case 9: DeductMoney(playerID, 15); LogEvent(Game.LogType.Chance9, (Game.Owner)playerID, string.Empty, 15); break;
                // As with the Community Chest jail card, only one holder is allowed at a time.
                case 10:
                    {
                        if (!card.mIsPlayerOwned)
                        {
                            card.mIsPlayerOwned = true;
                            mPlayers[playerID].mHasGetOutOfJailChanceCard = true;
                            LogEvent(Game.LogType.Chance10, (Game.Owner)playerID, string.Empty, 0);
                        }
                        break;
                    }
                case 11: DeductMoney(playerID, 150); LogEvent(Game.LogType.Chance11, (Game.Owner)playerID, string.Empty, 150); break;
                case 12: mFastForward = true; mMovement.Move(piece, 39, true, OnJobComplete); turnNotComplete = true; LogEvent(Game.LogType.Chance12, (Game.Owner)playerID, string.Empty, 0); break;
                case 13: CreditMoney(playerID, 150); LogEvent(Game.LogType.Chance13, (Game.Owner)playerID, string.Empty, 150); break;
                case 14: DeductMoney(playerID, 20); LogEvent(Game.LogType.Chance14, (Game.Owner)playerID, string.Empty, 20); break;
                case 15: mFastForward = true; mMovement.Move(piece, 11, true, OnJobComplete); turnNotComplete = true; LogEvent(Game.LogType.Chance15, (Game.Owner)playerID, string.Empty, 0); break;
            }

            return turnNotComplete;
        }
        // Game
        // Callback In GameManager.OnCompletedMove
        public void OnShowPossibleOptions(Piece piece)
        {
            // Records the landing tile as mCurrentTileID so a later BuySite or AuctionSite acts on
            // it. A bank-owned property shows its card, options and sale board unless the round
            // has timed out; an owned property ends the turn. Other tile types do nothing here.
            int tileID = piece.GetTileID();

            // Tiles without a colour image fall back to white for the preview.
            Color tileColor = (mBoard.mTiles[tileID].mTileColor != null) ? mBoard.mTiles[tileID].mTileColor.color : Color.white;

            SetCurrentTileID(tileID);

            if (mBoard.IsAPropertyTile(tileID))
            {
                if (mBoard.IsBankOwned(tileID) && !mTimedOut)
                {
                    mCardManager.PreviewCard(tileID, tileColor, mBoard.mTiles[tileID].mTileOwner, false);
                    mCardManager.OnShowTileOptions(piece, mBoard.mTiles[tileID], mBoard.mTiles[tileID].mTileType);
                    mBoard.DisplayForSaleBoard(tileID);
                }
                else
                {
                    OnTurnComplete();
                }
            }
        }
        // Game
        // Callback In GameManager.OnCompletedMove
        public void OnPayRent(Piece piece)
        {
            // Rent applies only while the tile's card is in play; otherwise nothing is paid.
            // Either way the turn moves on to OnTurnComplete. rentValue goes in as 0, and the
            // helpers work out the real amount.
            int tileID = piece.GetTileID();

            int rentValue = 0;

            Tile tile = mBoard.mTiles[tileID];
            Game.TileTypes tileType = tile.mTileType;

            if (tile.mCard.IsCardInPlay())
            {
                if (tileType == Game.TileTypes.City)
                {
                    PayCityRent(tile, rentValue, tileID);
                }
                else if (tileType == Game.TileTypes.ElectricCompany || tileType == Game.TileTypes.Waterworks)
                {
                    PayECWWRent(rentValue, tileID);
                }
                else if (tileType == Game.TileTypes.Station)
                {
                    PayStationRent(rentValue, tileID);
                }
            }

            OnTurnComplete();
        }

        /// <summary>
        /// Chooses the rent column: index 5 with a hotel, index equal to the house count with
        /// houses, and index 0 otherwise, doubled when the owner holds every card of the colour
        /// group. With rents 10, 50, 150, 450, 625, 750: 2 houses charge 150, and a full group with
        /// no houses charges 20. The active player pays the tile owner.
        /// </summary>
        private void PayCityRent(Tile tile, int rentValue, int tileID)
        {
            int indexBasedOwnerID = (int)(tile.mTileOwner);

            if (tile.mHasHotel)
            {
                rentValue = mProperties[tileID].mRentValues[5];
            }
            else if (tile.mHouses > 0)
            {
                rentValue = mProperties[tileID].mRentValues[tile.mHouses];
            }
            else if (tile.mHouses == 0)
            {
                if (mPlayers[indexBasedOwnerID].IsOwnerOfAllCardsInGroup(mBoard.GetGroupCounts((int)tile.mGroup), tile.mGroup))
                {
                    rentValue = mProperties[tileID].mRentValues[0] * 2;
                }
                else
                {
                    rentValue = mProperties[tileID].mRentValues[0];
                }
            }
            // The notification is raised with the computed amount before any money moves.
            mBoard.AddNotification(BoardNotifications.NotificationType.PaidRent, mPlayers[GetActiveID()], mPlayers[indexBasedOwnerID], rentValue: rentValue);

            DeductMoney(GetActiveID(), rentValue);
            CreditMoney(indexBasedOwnerID, rentValue);

            /**************
               TIL   : Log could be handled in this class due to the existence of required data, no need for an explicit callback.
            ***************/
            LogEvent(Game.LogType.PayRent, (Game.Owner)mActiveID, mPlayers[(int)mBoard.mTiles[tileID].mTileOwner].mName, rentValue);
        }

        /// <summary>
        /// Counts the owner's in-play utilities of both kinds. Owning both charges 10 times the
        /// roll, otherwise 4 times; a roll of 7 costs 70 or 28.
        /// </summary>
        private void PayECWWRent(int rentValue, int id)
        {
            int indexBasedOwnerID = (int)(mBoard.mTiles[id].mTileOwner);

            int count = GetTypeCount(id, Game.TileTypes.ElectricCompany);
            count += GetTypeCount(id, Game.TileTypes.Waterworks);

            if (count == 2)
            {
                rentValue = 10 * mRoll;
            }
            else
            {
                rentValue = 4 * mRoll;
            }

            mBoard.AddNotification(BoardNotifications.NotificationType.PaidRent, mPlayers[GetActiveID()], mPlayers[indexBasedOwnerID], rentValue: rentValue);

            DeductMoney(GetActiveID(), rentValue);
            CreditMoney(indexBasedOwnerID, rentValue);

            LogEvent(Game.LogType.PayRent, (Game.Owner)mActiveID, mPlayers[indexBasedOwnerID].mName, rentValue);
        }

        /// <summary>
        /// Charges the rent at index (stations the owner has in play - 1); with rents 25, 50, 100,
        /// 200, an owner with 3 stations charges 100.
        /// </summary>
        private void PayStationRent(int rentValue, int id)
        {
            int indexBasedOwnerID = (int)(mBoard.mTiles[id].mTileOwner);

            rentValue = mProperties[id].mRentValues[GetTypeCount(id, Game.TileTypes.Station) - 1];
            mBoard.AddNotification(BoardNotifications.NotificationType.PaidRent, mPlayers[GetActiveID()], mPlayers[indexBasedOwnerID], rentValue: rentValue);

            DeductMoney(GetActiveID(), rentValue);
            CreditMoney(indexBasedOwnerID, rentValue);

            LogEvent(Game.LogType.PayRent, (Game.Owner)mActiveID, mPlayers[indexBasedOwnerID].mName, rentValue);
        }

        /// <summary>
        /// Counts cards of the given tile type owned by the owner of the tile at index that are
        /// still in play, so mortgaged-out or inactive cards do not raise utility or station rent.
        /// </summary>
        private int GetTypeCount(int index, Game.TileTypes type)
        {
            int totalCards = mPlayers[(int)(mBoard.mTiles[index].mTileOwner)].mOwnedCards.Count;
            int count = 0;

            for (int i = 0; i < totalCards; i++)
            {
                if (mPlayers[(int)(mBoard.mTiles[index].mTileOwner)].mOwnedCards[i].mTile.mTileType == type && mPlayers[(int)(mBoard.mTiles[index].mTileOwner)].mOwnedCards[i].IsCardInPlay())
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Resolves the tile a piece has just stopped on. It clears fast-forward, leaves modes,
        /// closes trade and card windows, and places the piece in the right container of its tile.
        /// Special tiles are handled on the spot (salary tile, jail or visiting, rest room,
        /// go-to-jail, both taxes). Card tiles show the top card at once and apply it two seconds
        /// later in a coroutine; all other tiles go straight to OnCompletedMove.
        /// </summary>
        public void OnMovementComplete(Piece piece, bool collectSalary = false, JobQueueComplete OnJobComplete = null)
        {
            bool goToJail = false;
            bool isAutomatedMove = false;
            bool isChanceTile = false;
            bool isChestTile = false;
            mFastForward = false;

            Game.Owner currentTurn = piece.PieceOwner;
            int playerID = (int)currentTurn;

            ResetMode();
            ShowPawns();

            if (mBoard.mOpenWindows.Contains(mBoard.mBoardUI.mTradeOfferWindow))
                mBoard.OnCloseTrade();

            if (mBoard.mOpenWindows.Contains(mBoard.mBoardUI.mPlayerCardsWindow))
                mBoard.ClosePlayerCardBoard();

            if (mBoard.mTiles[piece.GetTileID()].mTileType == Game.TileTypes.Go)
            {
                // The piece is always placed in tile 0's container, so the Go tile is taken to be
                // tile 0.
                piece.pieceTrans.SetParent(mBoard.mTiles[0].mTileContents);
                isAutomatedMove = true;
            }
            else if (mBoard.mTiles[piece.GetTileID()].mTileType == Game.TileTypes.Jail)
            {
                // An inmate and a visitor stand in different containers on the jail tile, so they
                // are shown apart.
                if (mPlayers[playerID].mIsInJail)
                {
                    AudioManager.instance.PlayGoToJail();
                    piece.pieceTrans.SetParent(mBoard.mTiles[piece.GetTileID()].mTileContents);
                }
                else
                {
                    piece.pieceTrans.SetParent(mBoard.mTiles[piece.GetTileID()].mTileContentsOther);
                    mBoard.AddNotification(BoardNotifications.NotificationType.JustVisiting, mPlayers[playerID]);
                }

                isAutomatedMove = true;
            }
            else if (mBoard.mTiles[piece.GetTileID()].mTileType == Game.TileTypes.Restroom)
            {
                piece.pieceTrans.SetParent(mBoard.mTiles[piece.GetTileID()].mTileContents);
                LogEvent(Game.LogType.Restroom, (Game.Owner)playerID, string.Empty, 0);
                isAutomatedMove = true;
            }
            else if (mBoard.mTiles[piece.GetTileID()].mTileType == Game.TileTypes.GotoJail)
            {
                // goToJail = true tells OnCompletedMove not to end the turn, because GoToJail has
                // just started another move.
                GoToJail(Game.LogType.GoToJail, OnJobComplete);
                mBoard.AddNotification(BoardNotifications.NotificationType.GoToJail, mPlayers[playerID]);

                isAutomatedMove = true;
                goToJail = true;
            }
            else if (mBoard.mTiles[piece.GetTileID()].mTileType == Game.TileTypes.IncomeTax)
            {
                // Tax is charged to mActiveID rather than to the piece's owner; both are the same
                // seat on a normal turn.
                DeductMoney(GetActiveID(), 200);
                mBoard.AddNotification(BoardNotifications.NotificationType.PaidTax, mPlayers[playerID], null, null, 200);
                LogEvent(Game.LogType.IncomeTax, (Game.Owner)playerID, string.Empty, 200);
                piece.pieceTrans.SetParent(mBoard.mTiles[piece.GetTileID()].mTileContents);
                isAutomatedMove = true;
            }
            else if (mBoard.mTiles[piece.GetTileID()].mTileType == Game.TileTypes.SuperTax)
            {
                DeductMoney(GetActiveID(), 100);
                mBoard.AddNotification(BoardNotifications.NotificationType.PaidTax, mPlayers[playerID], null, null, 100);
                LogEvent(Game.LogType.SuperTax, (Game.Owner)playerID, string.Empty, 100);
                piece.pieceTrans.SetParent(mBoard.mTiles[piece.GetTileID()].mTileContents);
                isAutomatedMove = true;
            }
            else if (mBoard.mTiles[piece.GetTileID()].mTileType == Game.TileTypes.CommunityChest)
            {
                LogEvent(Game.LogType.CommunityChest, (Game.Owner)playerID, string.Empty, 0);

                piece.pieceTrans.SetParent(mBoard.mTiles[piece.GetTileID()].mTileContents);
                isChestTile = true;

                // Looks at the top card without removing it, so the card shown now is the one
                // DrawChest applies. The fine-or-chance card is logged early because it leads to a
                // choice instead of an instant effect.
                if (mCardManager.mCommunityChestCards.Count == 0)
                    mCardManager.RefillCommunityCards();
                Card card = mCardManager.mCommunityChestCards[0];
                if (card.mCardID == 2) LogEvent(Game.LogType.CommunityChest2, piece.PieceOwner, string.Empty, 10);

                mBoard.mBoardNotifications.mCommunityChest.ShowCommunityChest(mBoard, card, null);
            }
            else if (mBoard.mTiles[piece.GetTileID()].mTileType == Game.TileTypes.Chance)
            {
                LogEvent(Game.LogType.Chance, (Game.Owner)playerID, string.Empty, 0);

                piece.pieceTrans.SetParent(mBoard.mTiles[piece.GetTileID()].mTileContents);
                isChanceTile = true;

                if (mCardManager.mChanceCards.Count == 0)
                    mCardManager.RefillChanceCards();
                Card card = mCardManager.mChanceCards[0];

                mBoard.mBoardNotifications.mChance.ShowChance(mBoard, card, null);
            }
            else
            {
                isAutomatedMove = false;
                piece.pieceTrans.SetParent(mBoard.mTiles[piece.GetTileID()].mTileContents);
            }

            // Rebuilds the board layout after this frame so the piece settles in its new
            // container.
            StartCoroutine(ForceBoardUpdate(piece));

            if (!isChestTile && !isChanceTile)
            {
                OnCompletedMove(piece, isAutomatedMove, goToJail, currentTurn, OnJobComplete);
            }
            else
            {
                Debugger.Log("IsChestTile : " + isChestTile + "; IsChanceTile : " + isChanceTile, Debugger.SpecialCard);
                // Card draws wait inside a coroutine, so OnCompletedMove runs only after the
                // card's effect has been applied.
                if (isChestTile)
                {
                    /**********
                        TIL    : Sequence of function to ensure complete execution before the other one.
                    ************/
                    StartCoroutine(DrawChest(piece, isAutomatedMove, goToJail, currentTurn, OnJobComplete));
                }
                else if (isChanceTile)
                {
                    StartCoroutine(DrawChance(piece, isAutomatedMove, goToJail, currentTurn, OnJobComplete));
                }
            }
        }

        /// <summary>
        /// Marks a card draw in progress, waits two seconds while the card is shown, then applies
        /// it. isAutomatedMove is forced true, so OnCompletedMove either ends the turn or, when the
        /// card started a move or a choice, only signals the job. The drawing flag stays set in
        /// that second case.
        /// </summary>
        private IEnumerator DrawChest(Piece piece, bool isAutomatedMove, bool turnNotComplete, Game.Owner currentTurn, JobQueueComplete OnJobComplete = null)
        {
            mIsDrawingCard = true;
            yield return new WaitForSeconds(2);

            turnNotComplete = OnCommunityChestDraw(piece, OnJobComplete);

            isAutomatedMove = true;
            if (turnNotComplete == false)
            {
                mIsDrawingCard = false;
            }

            OnCompletedMove(piece, isAutomatedMove, turnNotComplete, currentTurn, OnJobComplete);
        }

        /// <summary>
        /// Chance version of DrawChest, with the same timing and completion rules.
        /// </summary>
        private IEnumerator DrawChance(Piece piece, bool isAutomatedMove, bool turnNotComplete, Game.Owner currentTurn, JobQueueComplete OnJobComplete = null)
        {
            mIsDrawingCard = true;
            yield return new WaitForSeconds(2);

            turnNotComplete = OnChanceDraw(piece, OnJobComplete);
            isAutomatedMove = true;

            if (turnNotComplete == false)
            {
                mIsDrawingCard = false;
            }
            OnCompletedMove(piece, isAutomatedMove, turnNotComplete, currentTurn, OnJobComplete);
        }

        /// <summary>
        /// Final step of a move. An automated tile with nothing pending ends the turn. On an
        /// ordinary tile, a bank-owned property goes to the human's buy options or the AI's
        /// decision (only on the mover's device), the mover's own property ends the turn, and
        /// another player's property triggers rent. When a card left work pending, only the drawing
        /// flag and the job callback are handled.
        /// </summary>
        private void OnCompletedMove(Piece piece, bool isAutomatedMove, bool turnNotComplete, Game.Owner currentTurn, JobQueueComplete OnJobComplete = null)
        {
            if (isAutomatedMove && !turnNotComplete)
            {
                mBoard.ShowTip(Board.Tips.TurnComplete);

                OnTurnComplete();
            }
            else if (!isAutomatedMove)
            {
                // Banker ownership marks a tile still for sale.
                if (mBoard.mTiles[piece.GetTileID()].mTileOwner == Game.Owner.Banker)
                {
                    /************
                        TIL    : if, else-if and else and the way it is being used here.
                    ************/
                    if (mIsLocalPlayerMove)
                    {
                        if (mPlayers[mActiveID].IsPlayer())
                        {
                            mBoard.ShowTip(Board.Tips.MakeADecision);
                            OnShowPossibleOptions(piece);
                        }
                        else if (mPlayers[mActiveID].IsAI())
                            mAI.OnPerformMove(mBoard.mTiles[piece.GetTileID()]);
                    }
                }
                else if (mBoard.mTiles[piece.GetTileID()].mTileOwner == currentTurn)
                {
                    mBoard.ShowTip(Board.Tips.TurnComplete);
                    OnTurnComplete();
                }
                else if (mBoard.mTiles[piece.GetTileID()].mTileOwner != currentTurn)
                {
                    mBoard.ShowTip(Board.Tips.TurnComplete);
                    OnPayRent(piece);
                }
            }

            // The drawing flag is cleared only when no move or choice is still pending.
            if (turnNotComplete == false)
            {
                mIsDrawingCard = false;
            }

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        // Handling Piece Movement Positioning
        private IEnumerator ForceBoardUpdate(Piece piece)
        {
            // Waits for end of frame so the reparenting from OnMovementComplete is in place, then
            // forces the board's layout to rebuild at once.
            yield return new WaitForEndOfFrame();

            /***********
                TIL    : This is done as the WaitForEndOfFrame line spirals the updation after the rest of the line executes correctly, meaning it won't be done within the buffer for the multiplayer and will lead to error. (Refer which order does the GridLayoutGroup work). Also this way there won't be difference in speed for different variations of Android phones with different configurations.
                        1. Overlapping Issue
                        2. Realtime Multiplayer Issue
                        3. Compatible with Singleplayer and Multiplayer.
            ************/
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(mBoard.mBoardRectTransform);

            Tile tile = mBoard.mTiles[piece.GetTileID()];

            // Turning each tile's GridLayoutGroup off and back on after about one frame's wait
            // makes it lay out the pieces again with the new child included.
            if (tile.mTileContentsOther != null)
                tile.mTileContentsOther.GetComponent<GridLayoutGroup>().enabled = false;
            tile.mTileContents.GetComponent<GridLayoutGroup>().enabled = false;

            // Waiting Time.deltaTime seconds is about one frame's length at the current frame
            // rate.
            yield return new WaitForSeconds(1 * Time.deltaTime);

            if (tile.mTileContentsOther != null)
                tile.mTileContentsOther.GetComponent<GridLayoutGroup>().enabled = true;
            tile.mTileContents.GetComponent<GridLayoutGroup>().enabled = true;
        }
        // Game
        public void OnOpenTrading()
        {
            // While mIsTradeOngoing is true a second trade cannot be opened; OnCloseTrading clears
            // the flag and re-enables the trade button.
            mIsTradeOngoing = true;
            mBoard.mBoardUI.mTradeButton.interactable = false;

        }
        public void OnCloseTrading()
        {
            mIsTradeOngoing = false;
            mBoard.mBoardUI.mTradeButton.interactable = true;
        }

        /// <summary>
        /// A human declares for mLocalID online, and for the active seat offline where the
        /// declaring seat is the one in play.
        /// </summary>
        public void DeclareBankruptcy()
        {
            if (IsOnlineMultiplayer()) mPhoton.OnDeclareBankruptcy_RPC(mLocalID);
            else OnDeclareBankruptcy(mActiveID);
        }

        /// <summary>
        /// AI seats always declare for the active seat, in every mode.
        /// </summary>
        public void AIDeclareBankruptcy()
        {
            if (IsOnlineMultiplayer()) mPhoton.OnDeclareBankruptcy_RPC(mActiveID);
            else OnDeclareBankruptcy(mActiveID);
        }

        /// <summary>
        /// Removes a seat from play. A second call for a seat already out only signals the job.
        /// Otherwise the seat is marked bankrupt, mJailSkipDouble is set so a pending double gives
        /// no extra roll, the seat is labelled Kicked, Disconnected or Bankrupt, added to mKOOrder
        /// and folded out of any auction. The rest depends on the mode: the turn passes on, the
        /// game ends for this device, or the last remaining seat wins.
        /// </summary>
        public void OnDeclareBankruptcy(int ID, bool causeOfDC = false, JobQueueComplete OnJobComplete = null)
        {
            if (mPlayers[ID].mIsBankrupt)
            {
                if (OnJobComplete != null)
                {
                    OnJobComplete.Invoke();
                }
                return;
            }

            Debug.Log("Cause Of DC: " + causeOfDC);

            Debugger.Log("OnDeclareBankruptcy : " + ID, Debugger.GameEvent);
            mJailSkipDouble = true;
            mPlayers[ID].mIsBankrupt = true;
            mBoard.CloseBankruptcyOrRepayBoard();
            mCardManager.HideTileOptions();

            mPlayers[ID].OnBankrupt();


            string text = string.Empty;
            // A disconnect caused by the AFK check, marked through mIsKickedOut, is shown as
            // Kicked; other disconnects as Disconnected.
            if (causeOfDC)
            {
                if (mIsKickedOut)
                {
                    text = "Kicked";
                    mBoard.AddNotification(BoardNotifications.NotificationType.KickedOut, mPlayers[ID]);
                }
                else
                {
                    text = mIsKickedOut ? "Kicked" : "Disconnected";
                    mBoard.AddNotification(BoardNotifications.NotificationType.Disconnected, mPlayers[ID]);
                }
            }
            else
            {
                text = "Bankrupt";
                mBoard.AddNotification(BoardNotifications.NotificationType.DeclaredBankruptcy, mPlayers[ID]);
            }

            mIsKickedOut = false;

            mUIManager.mPlayerObject[ID].OnBankrupt(text);

            mKOOrder.Add(ID);

            // Folding the seat keeps the auction from waiting for a bid that cannot come.
            if (mPlayers[ID].mIsInAuction) OnFold(ID);

            // Online, the turn moves on first if the bankrupt seat was active. Then the device of
            // the removed player ends its own game, and the others check whether a single seat
            // remains.
            if (IsOnlineMultiplayer())
            {
                if (ID == mActiveID)
                    OnEndTurn(mJailSkipDouble, false);
                if (ID == mLocalID)
                    OnEndGame(causeOfDC);
                else if (IsOnlyPlayerIngame())
                {
                    mKOOrder.Add(GetOnlyPlayerIngame());
                    OnWonGame();
                }
            }
            else if (IsLocalMultiplayer())
            {
                // Local multiplayer checks for a winner before passing the turn, so the game does
                // not start a turn for the last seat left.
                if (IsOnlyPlayerIngame())
                {
                    mKOOrder.Add(GetOnlyPlayerIngame());
                    OnWonGame();
                }
                else if (ID == mActiveID)
                    OnEndTurn(mJailSkipDouble, false);
            }
            else if (IsSingleplayer())
            {
                // In singleplayer, losing the human seat ends the game even if several AI seats
                // remain.
                if (ID == mLocalID)
                    OnEndGame();
                else if (IsOnlyPlayerIngame())
                {
                    mKOOrder.Add(GetOnlyPlayerIngame());
                    OnWonGame();
                }
                else if (ID == mActiveID)
                    OnEndTurn(mJailSkipDouble, false);
            }

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        public void RepayDebt()
        {
            if (IsOnlineMultiplayer()) mPhoton.OnRepayDebt_RPC(mActiveID);
            else OnRepayDebt(mActiveID);
        }

        /// <summary>
        /// Choosing to repay does not move money. It closes the prompt, shows the in-debt tip and
        /// hides the dice so the player must raise funds; CreditMoney's PaidOffDebts brings the
        /// dice back once the balance is no longer negative.
        /// </summary>
        public void OnRepayDebt(int ID, JobQueueComplete OnJobComplete = null)
        {
            mBoard.CloseBankruptcyOrRepayBoard();
            mBoard.ShowTip(Board.Tips.InDebt);
            mUIManager.ToggleDice(false);
            mCardManager.HideTileOptions();

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        public void UseJailFreeCard()
        {
            if (IsOnlineMultiplayer()) mPhoton.OnUseJailFreeCard_RPC(mActiveID);
            else OnUseJailFreeCard(mActiveID);
        }

        /// <summary>
        /// Spends the Chance jail card first when the player holds both. The card's ownership flag
        /// is cleared so it can be granted again, the piece moves to the visiting side of the jail
        /// tile, and the player is released without rolling.
        /// </summary>
        public void OnUseJailFreeCard(int ID, JobQueueComplete OnJobComplete = null)
        {
            if (mBoard.mBoardUI.mInJailWindow.activeInHierarchy)
                mBoard.mBoardUI.mInJailWindow.SetActive(false);

            if (mPlayers[ID].mHasGetOutOfJailChanceCard)
            {
                mPlayers[ID].mHasGetOutOfJailChanceCard = false;
                mCardManager.mGetOutOfJailChanceCard.mIsPlayerOwned = false;
                mCardManager.UsedGetOutOfJailChanceCard();
                LogEvent(Game.LogType.JailCardUse, (Game.Owner)ID, "(CHANCE)", 0);
            }
            else if (mPlayers[ID].mHasGetOutOfJailCommunityChestCard)
            {
                mPlayers[ID].mHasGetOutOfJailCommunityChestCard = false;
                mCardManager.mGetOutOfJailCommunityChestCard.mIsPlayerOwned = false;
                mCardManager.UsedGetOutOfJailCommunityCard();
                LogEvent(Game.LogType.JailCardUse, (Game.Owner)ID, "(CHEST)", 0);
            }

            mPlayers[ID].mPiece.pieceTrans.SetParent(mBoard.mTiles[mPlayers[ID].mPiece.GetTileID()].mTileContentsOther);
            mBoard.AddNotification(BoardNotifications.NotificationType.UseCard, mPlayers[ID]);
            mBoard.ShowTip(Board.Tips.None);
            mPlayers[ID].mIsInJail = false;
            mBoard.CloseInJailBoard();
            mCardManager.HideTileOptions();

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        public void PayJail100Fine()
        {
            if (IsOnlineMultiplayer()) mPhoton.OnPayJail100Fine_RPC(mActiveID);
            else OnPayJail100Fine(mActiveID);
        }

        /// <summary>
        /// No balance check here; InJailActivity only enables the button at 100 or more. Release
        /// follows the same steps as using a card.
        /// </summary>
        public void OnPayJail100Fine(int ID, JobQueueComplete OnJobComplete = null)
        {
            if (mBoard.mBoardUI.mInJailWindow.activeInHierarchy)
                mBoard.mBoardUI.mInJailWindow.SetActive(false);

            LogEvent(Game.LogType.JailFine100, (Game.Owner)ID, string.Empty, 0);
            DeductMoney(ID, 100);

            mPlayers[ID].mPiece.pieceTrans.SetParent(mBoard.mTiles[mPlayers[ID].mPiece.GetTileID()].mTileContentsOther);
            mBoard.AddNotification(BoardNotifications.NotificationType.Paid100Fine, mPlayers[ID]);
            mBoard.ShowTip(Board.Tips.None);
            mPlayers[ID].mIsInJail = false;
            mBoard.CloseInJailBoard();
            mCardManager.HideTileOptions();

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        public void PayCC10Fine()
        {
            if (IsOnlineMultiplayer()) mPhoton.OnPayCC10Fine_RPC(mActiveID);
            else OnPayCC10Fine();
        }

        /// <summary>
        /// Overload without arguments, applied to mActiveID; it does not hide tile options or
        /// signal a job, unlike the overload below that takes a seat.
        /// </summary>
        public void OnPayCC10Fine()
        {
            if (mBoard.mBoardUI.mPayOrTakeChanceWindow.activeInHierarchy)
                mBoard.mBoardUI.mPayOrTakeChanceWindow.SetActive(false);

            LogEvent(Game.LogType.Pay10, (Game.Owner)mActiveID, string.Empty, 0);
            DeductMoney(mActiveID, 10);
            mBoard.ShowTip(Board.Tips.None);
            OnTurnComplete();
        }

        /// <summary>
        /// Seat-specific version with a job callback. It charges 10, logs it and ends the turn.
        /// </summary>
        public void OnPayCC10Fine(int playerID, JobQueueComplete OnJobComplete = null)
        {
            if (mBoard.mBoardUI.mPayOrTakeChanceWindow.activeInHierarchy)
                mBoard.mBoardUI.mPayOrTakeChanceWindow.SetActive(false);

            mCardManager.HideTileOptions();

            LogEvent(Game.LogType.Pay10, (Game.Owner)playerID, string.Empty, 0);
            DeductMoney(playerID, 10);

            OnTurnComplete();

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        public void TakeAChance()
        {
            if (IsOnlineMultiplayer()) mPhoton.OnTakeAChance_RPC(mActiveID);
            else OnTakeAChance(mActiveID);
        }

        /// <summary>
        /// Takes a Chance card instead of the fine. The top Chance card is shown at once and
        /// applied by DrawChance after its delay. Since DrawChance treats the move as automated,
        /// the turn then ends unless the card sends the piece elsewhere.
        /// </summary>
        public void OnTakeAChance(int playerID, JobQueueComplete OnJobComplete = null)
        {
            if (mBoard.mBoardUI.mPayOrTakeChanceWindow.activeInHierarchy)
                mBoard.mBoardUI.mPayOrTakeChanceWindow.SetActive(false);

            mCardManager.HideTileOptions();
            LogEvent(Game.LogType.TookAChance, (Game.Owner)playerID, string.Empty, 0);

            if (mCardManager.mChanceCards.Count == 0)
                mCardManager.RefillChanceCards();

            Card card = mCardManager.mChanceCards[0];

            Debug.Log("Play Show Chance Notification");
            mBoard.mBoardNotifications.mChance.ShowChance(mBoard, card, null);

            StartCoroutine(DrawChance(mPlayers[playerID].mPiece, false, false, (Game.Owner)mActiveID, OnJobComplete));
        }
        // Game
        public void PutInJail()
        {
            // Clears the attempt count so the three-turn jail limit in IsAValidMove starts fresh.
            mPlayers[mActiveID].mIsInJail = true;
            mPlayers[mActiveID].mWasInJailTurns = 0;
        }

        public void OnMortgage(JobQueueComplete OnJobComplete = null)
        {
            string logName = string.Empty;
            int cost = 0;

            // Both branches charge the same mortgage value; only the name used in the log differs,
            // a city name for city tiles and the tile name for others.
            if (mBoard.IsACityTile(mCurrentTileID))
            {
                logName = mBoard.GetCityName(mCurrentTileID);
                cost = mCardManager.GetMortgageCost(mCurrentTileID);
            }
            else
            {
                logName = mBoard.GetTileName(mCurrentTileID);
                cost = mCardManager.GetMortgageCost(mCurrentTileID);
            }

            LogEvent(Game.LogType.Mortgage, (Game.Owner)mActiveID, logName, cost);

            // Mortgaging returns the tile to the Banker and removes houses and hotel, both in the
            // data and in the four house objects and the hotel object.
            mBoard.mTiles[mCurrentTileID].mTileOwner = Game.Owner.Banker;
            mBoard.mTiles[mCurrentTileID].mHouses = 0;
            mBoard.mTiles[mCurrentTileID].mHasHotel = false;

            for (int i = 0; i < 4; i++)
            {
                mBoard.mTiles[mCurrentTileID].mHousesObjects[i].SetActive(false);
            }
            mBoard.mTiles[mCurrentTileID].mTileOwnerObject.SetActive(false);
            mBoard.mTiles[mCurrentTileID].mHotelObject.SetActive(false);

            CreditMoney(mActiveID, cost);

            mCardManager.HidePreviewCard();

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        /// <summary>
        /// True when both dice match and the skip flag is clear; a 3 and 3 rolled while
        /// mJailSkipDouble is set count as an ordinary roll.
        /// </summary>
        public bool IsDoubles() { return mRollOnDice1 == mRollOnDice2 && !mJailSkipDouble; }

        public void SetActiveID(int ID) { mActiveID = ID; }
        public int GetActiveID() { return mActiveID; }

        public void SetCurrentTileID(int ID) { mCurrentTileID = ID; }

        /// <summary>
        /// mPlayerCount must be set before InitPlayers and InitBoard, which both loop over it, and
        /// the game mode must already be local multiplayer for InitPlayers to pick the right setup.
        /// </summary>
        public void LaunchLocalMultiplayerGame(int count)
        {
            mPlayerCount = count;

            InitPlayers();
            mBoard.InitBoard(mPlayerCount);
            mCardManager.InitCards();
            mUIManager.StartGame();
        }

        // Fake Multiplayer
        public void LaunchSingleplayerGame(int count)
        {
            // Same start-up order as local multiplayer; InitPlayers picks the singleplayer setup
            // from the mode.
            mPlayerCount = count;

            InitPlayers();
            mBoard.InitBoard(mPlayerCount);
            mCardManager.InitCards();
            mUIManager.StartGame();
        }

        public void FindOnlineMatch(int count)
        {
            // Only records the seat count and starts connecting; players and board are set up
            // later in OnlineMatchFound.
            mPlayerCount = count;
            mUIManager.FindOnlineMatch();
            mPhoton.Connect();
        }

        private void InitPlayers()
        {
            // Selects the seat setup from the game mode.
            if (IsLocalMultiplayer())
                SetLocalMultiplayerPlayerProperties();
            else if (IsOnlineMultiplayer())
                SetOnlineMultiplayerPlayerProperties();
            else if (IsSingleplayer())
                SetSingleplayerPlayerProperties();
        }

        private void SetLocalMultiplayerPlayerProperties()
        {
            // Hot-seat setup: every seat gets a numbered name, a guest picture, its colour and
            // 1000 to start; the money panel is set with the same starting value as old and new,
            // so no change animation plays.
            for (int i = 0; i < mPlayerCount; i++)
            {
                mPlayers[i].mName = "Player" + (i + 1);
                mPlayers[i].mID = i;
                mPlayers[i].mColor = mPlayerColor[i];
                mPlayers[i].mPicture = mUIManager.FetchGuestPicture(i);
                mUIManager.SetPlayerName(i, mPlayers[i].mName, mPlayers[i].mPicture);
                mPlayers[i].mOwner = (Game.Owner)i;
                mPlayers[i].mMoney = 1000;
                mPlayers[i].mIsInJail = false;
                mPlayers[i].mGame = this;

                // The variables present in that file is set again as new in the first turn.
                mUIManager.SetMoneyStats(i, mPlayers[i].mMoney, mPlayers[i].mMoney, true, false);
            }
        }

        private void SetOnlineMultiplayerPlayerProperties()
        {
            Debugger.Log("SetOnlineMultiplayer", Debugger.GameEvent);
            for (int i = 0; i < mPlayerCount; i++)
            {

                // The local seat uses the signed-in profile; other seats take name and photo from
                // the Photon player list at the same index.
                if (i == mLocalID)
                {
                    mPlayers[i].mName = mPlayerProfile.name;
                    mPlayers[i].mPicture = mPlayerProfile.photo;
                }
                else
                {
                    // A name that is null, empty or only spaces is replaced by Guest, and a
                    // missing photo by the default avatar.
                    if (mPhoton.mPhotonPlayers[i].name != null && mPhoton.mPhotonPlayers[i].name != string.Empty && mPhoton.mPhotonPlayers[i].name.Trim(new char[] { ' ' }).Length != 0)
                    {
                        Debug.Log("Found a name: " + mPhoton.mPhotonPlayers[i].name);
                        mPlayers[i].mName = mPhoton.mPhotonPlayers[i].name;
                    }
                    else
                    {
                        Debug.Log("Found a empty name and replaced it as Guest");
                        mPlayers[i].mName = "Guest";
                    }
                    if (mPhoton.mPhotonPlayers[i].photo == null)
                        mPlayers[i].mPicture = mUIManager.mDefaultAvatar;
                    else
                        mPlayers[i].mPicture = mPhoton.mPhotonPlayers[i].photo;
                }
                mPlayers[i].mID = i;
                mPlayers[i].mColor = mPlayerColor[i];
                mUIManager.SetPlayerName(i, mPlayers[i].mName, mPlayers[i].mPicture);
                mPlayers[i].mOwner = (Game.Owner)i;
                mPlayers[i].mMoney = 1000;
                mPlayers[i].mIsInJail = false;
                mPlayers[i].mGame = this;

                // The variables present in that file is set again as new in the first turn.
                mUIManager.SetMoneyStats(i, mPlayers[i].mMoney, mPlayers[i].mMoney, true, false);
            }
        }

        private void SetSingleplayerPlayerProperties()
        {
            for (int i = 0; i < mPlayerCount; i++)
            {
                // Seat 0 is always the human with the local profile; every other seat becomes an
                // AI with a numbered name and a guest picture.
                if (i == 0)
                {
                    mPlayers[i].mName = mPlayerProfile.name;
                    mPlayers[i].mPicture = mPlayerProfile.photo;
                    mPlayers[i].mController = Player.Controller.Player;
                    mPlayers[i].mMoney = 1000;
                }
                else
                {
                    mPlayers[i].mName = "Player" + (i + 1);
                    mPlayers[i].mController = Player.Controller.AI;
                    mPlayers[i].mMoney = 1000;
                    mPlayers[i].mPicture = mUIManager.FetchGuestPicture(i);
                }

                mPlayers[i].mID = i;
                mPlayers[i].mColor = mPlayerColor[i];
                mUIManager.SetPlayerName(i, mPlayers[i].mName, mPlayers[i].mPicture);
                mPlayers[i].mOwner = (Game.Owner)i;
                mPlayers[i].mIsInJail = false;
                mPlayers[i].mGame = this;

                // The variables present in that file is set again as new in the first turn.
                mUIManager.SetMoneyStats(i, mPlayers[i].mMoney, mPlayers[i].mMoney, true, false);
            }
        }

        public void OnGameStarted()
        {
            // Only changes the phase; setup is done by the launch and match-found methods.
            mState = State.Game;
        }

        public void OnGameEnded()
        {
            // Stopping the timer keeps round timeouts from firing after the game has ended.
            mState = State.PostGame;
            mTimeController.StopTimer();
        }

        public void SetGameMode(Game.GameMode gameMode)
        {
            mMode = gameMode;
        }

        public bool IsLocalMultiplayer()
        {
            return mMode == Game.GameMode.LocalMultiplayer;
        }

        public bool IsOnlineMultiplayer()
        {
            return mMode == Game.GameMode.OnlineMultiplayer;
        }

        public bool IsSingleplayer()
        {
            return mMode == Game.GameMode.Singleplayer;
        }

        public bool IsLocalPlayerTurn()
        {
            return mActiveID == mLocalID;
        }


        public void SetPlayerID(int ID)
        {
            mLocalID = ID;
        }

        /// <summary>
        /// Sets up an online match exactly once. Seat 0 starts, and only the master client sends
        /// its deck order, so every client uses that order. Seats that no real player filled are
        /// then handed to AI.
        /// </summary>
        public void OnlineMatchFound()
        {
            // To handle multiple "thrown" messages.
            if (mGameStarted) return;
            mGameStarted = true;

            InitPlayers();
            mBoard.InitBoard(mPlayerCount);
            SetActiveID(0);
            mCardManager.InitCards();

            // Show gameplay screen like the player list
            mUIManager.OnlineMatchFound();
            mBoard.HandlePlayerOptions();

            if (IsOnlineMultiplayer() && mPhoton.IsMasterClient()) // should need to done by Master Client only and then replicated thru all the other players.
                SendShuffleListsSyntax();

            HandleFakePlayers();
        }

        /// <summary>
        /// Fills seats no real player took. A full room changes nothing. A room with only this
        /// player switches Photon to offline mode and makes every other seat AI. A partly filled
        /// room gives the empty seats to AI on the master client only, and to Player control
        /// elsewhere; with 4 seats and 2 players, seats 2 and 3 are affected. Not being in a room
        /// is treated as a lost connection.
        /// </summary>
        private void HandleFakePlayers()
        {
            if (mPhoton.IsInRoom())
            {
                int currentPlayerCount = PhotonNetwork.room.PlayerCount;
                int maxPlayerCount = PhotonNetwork.room.MaxPlayers;

                if (currentPlayerCount == maxPlayerCount) return;

                if ((mPhoton.IsInRoom() && currentPlayerCount == 1) || !mPhoton.IsInRoom())
                {
                    Debug.Log("Setting it to offline mode.");
                    mPhoton.SetOfflineMode();
                    for (int i = 1; i < mPlayerCount; i++)
                    {
                        mPlayers[i].mController = Player.Controller.AI;
                    }
                }
                else if (mPhoton.IsInRoom() && currentPlayerCount != maxPlayerCount)
                {
                    int diff = maxPlayerCount - currentPlayerCount;
                    for (int i = 0; i < diff; i++)
                    {
                        // Empty seats follow the joined ones, so seat currentPlayerCount + i for i
                        // from 0.
                        mPlayers[currentPlayerCount + i].mController = mPhoton.IsMasterClient() ? Player.Controller.AI : Player.Controller.Player;
                    }
                }
            }
            else
            {
                mUIManager.OnLostConnection();
            }
        }

        /// <summary>
        /// Hides every lobby screen before running the shared match setup with the private room's
        /// seat count.
        /// </summary>
        public void PrivateMatchFound(int count)
        {
            mPlayerCount = count;
            mUIManager.mJoiningRoomScreen.SetActive(false);
            mUIManager.mWaitingForOthersScreen.SetActive(false);
            mUIManager.mRoomCreatedScreen.SetActive(false);
            OnlineMatchFound();
        }

        /// <summary>
        /// Receiving side of SendShuffleListsSyntax; rebuilds both decks in the sender's order.
        /// </summary>
        public void SendShuffleLists(int[] communityChestList, int[] chanceList)
        {
            int count = communityChestList.Length;
            LoadCommunityChest(communityChestList, count);
            count = chanceList.Length;
            LoadChanceChest(chanceList, count);
        }

        /// <summary>
        /// Each entry in list is a card ID from the sender, used here as an index into a copy of
        /// the local deck, so the local deck must be ordered with each card at the position of its
        /// ID. The copy is needed because writing into the deck in place would overwrite cards not
        /// yet read; for example, list 3, 0 puts the old card 3 first and the old card 0 second.
        /// </summary>
        private void LoadCommunityChest(int[] list, int count)
        {
            List<Card> rootList = new List<Card>();
            rootList.AddRange(mCardManager.mCommunityChestCards);

            for (int i = 0; i < count; i++)
            {
                mCardManager.mCommunityChestCards[i] = rootList[list[i]];
            }
        }

        /// <summary>
        /// Chance version of LoadCommunityChest, with the same ordering rule.
        /// </summary>
        private void LoadChanceChest(int[] list, int count)
        {
            List<Card> rootList = new List<Card>();
            rootList.AddRange(mCardManager.mChanceCards);

            for (int i = 0; i < count; i++)
            {
                mCardManager.mChanceCards[i] = rootList[list[i]];
            }
        }
        /// <summary>
        /// Sends the current order of both decks as card IDs, which receivers turn back into cards
        /// in LoadCommunityChest and LoadChanceChest.
        /// </summary>
        private void SendShuffleListsSyntax()
        {
            int count = mCardManager.mCommunityChestCards.Count;
            int[] communityChestList = new int[count];

            for (int i = 0; i < count; i++)
            {
                communityChestList[i] = mCardManager.mCommunityChestCards[i].mCardID;
            }

            count = mCardManager.mChanceCards.Count;
            int[] chanceList = new int[count];

            for (int i = 0; i < count; i++)
            {
                chanceList[i] = mCardManager.mChanceCards[i].mCardID;
            }
            mPhoton.SendShuffleLists_RPC(communityChestList, chanceList);
        }

        /// <summary>
        /// Online, only the active device sees the dice button; in hot-seat play it is always
        /// shown; in singleplayer it is shown only on human turns.
        /// </summary>
        public void UpdateRollButton()
        {
            if (IsOnlineMultiplayer())
            {
                if (IsLocalPlayerTurn())
                    mUIManager.ToggleDice(true);
                else
                    mUIManager.ToggleDice(false);
            }
            else if (IsLocalMultiplayer())
            {
                mUIManager.ToggleDice(true);
            }
            else if (IsSingleplayer())
            {
                if (mPlayers[mActiveID].IsPlayer())
                    mUIManager.ToggleDice(true);
                else
                    mUIManager.ToggleDice(false);
            }
        }

        /// <summary>
        /// In hot-seat play the device always acts for whoever's turn it is.
        /// </summary>
        public void HandleLocalPlayer() { mLocalID = mActiveID; }
        
        /// <summary>
        /// Passes the local seat to the next bidder who has not folded, wrapping past the last
        /// seat, so a shared device can take bids from each seat in turn; with 4 seats, 3 moves to
        /// 0, or to 1 if seat 0 folded. It relies on at least one bidder not having folded.
        /// </summary>
        public void HandleLocalPlayerInAuction()
        {
            int nextPlayerInBiddingID = mLocalID + 1;
            Debugger.Log("HandleLocalPlayerInAuction: " + nextPlayerInBiddingID, Debugger.GameEvent);
            if (nextPlayerInBiddingID == mPlayerCount) nextPlayerInBiddingID = 0;
            
            // Traversal of local IDs.
            mLocalID = nextPlayerInBiddingID;
            Debugger.Log("LocalID: " + mLocalID, Debugger.GameEvent);

            if (mAuctionHouse.mAuctionPlayers[nextPlayerInBiddingID].folded)
                HandleLocalPlayerInAuction();
        }

        /// <summary>
        /// Sends a trade offer to the decider. Card lists become ID strings for the network and
        /// local calls; a singleplayer offer to an AI seat goes to mAI with the card lists
        /// themselves.
        /// </summary>
        public void OfferTrade(int initiatorID, List<Card> deciderCards, int initiatorMoney, int deciderID, List<Card> initiatorCards, int deciderMoney)
        {
            mBoard.OnCloseTrade();

            string deciderSyntax = RetrieveSyntax(deciderCards);
            string initiatorSyntax = RetrieveSyntax(initiatorCards);

            if (IsOnlineMultiplayer())
                mPhoton.OnLoadTrade_RPC(initiatorID, deciderSyntax, initiatorMoney, deciderID, initiatorSyntax, deciderMoney);
            else if (IsLocalMultiplayer())
                OnLoadTrade(initiatorID, deciderSyntax, initiatorMoney, deciderID, initiatorSyntax, deciderMoney);
            else if (IsSingleplayer())
            {
                if (deciderID == mLocalID)
                    OnLoadTrade(initiatorID, deciderSyntax, initiatorMoney, deciderID, initiatorSyntax, deciderMoney);
                else
                {
                    mAI.DecideOnTrade(initiatorID, deciderCards, initiatorMoney, deciderID, initiatorCards, deciderMoney);
                }
            }
        }

        public void InvalidTrade()
        {
            mBoard.OnCloseTrade();
            mBoard.DisplayInvalidTradeBoard();
        }

        /// <summary>
        /// Joins card IDs with single spaces, so IDs 5, 12 and 19 give "5 12 19". A null or empty
        /// list gives an empty string, which the parsers read back as no cards.
        /// </summary>
        private string RetrieveSyntax(List<Card> cards)
        {
            if (cards == null)
                return string.Empty;

            int len = cards.Count;
            string syntax = string.Empty;

            for (int i = 0; i < len; i++)
            {
                if (i == 0)
                    syntax = string.Empty + cards[0].GetCardID();
                else
                    syntax += " " + cards[i].GetCardID();
            }

            return syntax;
        }

        /// <summary>
        /// Puts both sides' cards back into play and clears the trade flag on both seats.
        /// </summary>
        public void OnPutCardsPlayable(List<Card> incomingCards, List<Card> outgoingCards, int localID, int remoteID, JobQueueComplete OnJobComplete = null)
        {
            mCardManager.SetCardsPlayable(incomingCards);
            mCardManager.SetCardsPlayable(outgoingCards);
            mPlayers[localID].mIsInTrade = false;
            mPlayers[remoteID].mIsInTrade = false;

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        /// <summary>
        /// Marks both sides' cards as in a trade.
        /// </summary>
        public void OnPutCardsInTrade(List<Card> incomingCardList, List<Card> outgoingCardList, JobQueueComplete OnJobComplete = null)
        {
            mCardManager.SetCardsTrade(incomingCardList);
            mCardManager.SetCardsTrade(outgoingCardList);

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        /// <summary>
        /// Rebuilds an offer from ID strings and opens the decider's window. An empty string gives
        /// an empty list, and an entry that does not parse or has no card at that ID is skipped.
        /// Each card loaded is marked in trade with its trade markers hidden.
        /// </summary>
        public void OnLoadTrade(int initiatorID, string deciderCardSyntax, int initiatorMoney, int deciderID, string initiatorCardSyntax, int deciderMoney, JobQueueComplete OnJobComplete = null)
        {
            mBoard.OnCloseTrade();
            mPlayers[initiatorID].mIsInTrade = true;
            mPlayers[deciderID].mIsInTrade = true;
            string[] deciderCardsSplits = null;
            string[] initiatorCardSplits = null;

            if (deciderCardSyntax != string.Empty)
                deciderCardsSplits = deciderCardSyntax.Split(' ');

            if (initiatorCardSyntax != string.Empty)
                initiatorCardSplits = initiatorCardSyntax.Split(' ');

            int splitsLength;

            splitsLength = 0;
            if (deciderCardsSplits != null) splitsLength = deciderCardsSplits.Length;

            List<Card> deciderOfferCards = new List<Card>();
            List<Card> initiatorOfferCards = new List<Card>();

            for (int i = 0; i < splitsLength; i++)
            {
                try
                {
                    int cardID = int.Parse(deciderCardsSplits[i]);
                    Card card = mCardManager.mCards[cardID];
                    card.outGoingTrade.SetActive(false);
                    card.inComingTrade.SetActive(false);
                    card.mIsInTrade = true;
                    deciderOfferCards.Add(card);
                }
                catch (Exception)
                {
                }
            }

            splitsLength = 0;
            if (initiatorCardSplits != null) splitsLength = initiatorCardSplits.Length;

            for (int i = 0; i < splitsLength; i++)
            {
                try
                {
                    int cardID = int.Parse(initiatorCardSplits[i]);
                    Card card = mCardManager.mCards[cardID];
                    card.outGoingTrade.SetActive(false);
                    card.inComingTrade.SetActive(false);
                    card.mIsInTrade = true;
                    initiatorOfferCards.Add(card);
                }
                catch (Exception)
                {
                }
            }

            mBoard.OnLoadTradeDecision();
            mTradeDecision.OnLoadTradeOffer(initiatorID, deciderOfferCards, initiatorMoney, deciderID, initiatorOfferCards, deciderMoney);

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        /// <summary>
        /// Online, the card lists go over the network as ID strings; elsewhere they are passed as
        /// they are.
        /// </summary>
        public void AcceptTrade(List<Card> incoming, int initiatorTransferAmount, int initiatorID, List<Card> outgoing, int deciderTransferAmount, int deciderID)
        {
            if (IsOnlineMultiplayer())
            {
                string incomingSyntax = RetrieveSyntax(incoming);
                string outgoingSyntax = RetrieveSyntax(outgoing);
                mPhoton.OnAcceptTrade_RPC(incomingSyntax, initiatorTransferAmount, initiatorID, outgoingSyntax, deciderTransferAmount, deciderID);
            }
            else
                OnAcceptTrade(incoming, initiatorTransferAmount, initiatorID, outgoing, deciderTransferAmount, deciderID);
        }

        /// <summary>
        /// Completes an accepted trade. Money moves both ways, outgoing cards pass from the
        /// initiator to the decider and incoming cards from the decider to the initiator, and each
        /// side's mortgaged cards lead to a redeem-or-keep choice for its new owner. The cards then
        /// return to play, and everyone sees a result.
        /// </summary>
        public void OnAcceptTrade(List<Card> incoming, int initiatorTransferAmount, int initiatorID, List<Card> outgoing, int deciderTransferAmount, int deciderID, JobQueueComplete OnJobComplete = null)
        {

            mBoard.OnCloseTradeDecision();
            mPlayers[initiatorID].mIsInTrade = false;
            mPlayers[deciderID].mIsInTrade = false;

            // Each amount is credited to one side and deducted from the other; with the initiator
            // paying 100 and the decider 0, the decider gains 100 and the initiator loses 100.
            CreditMoney(deciderID, initiatorTransferAmount);
            DeductMoney(initiatorID, initiatorTransferAmount);

            CreditMoney(initiatorID, deciderTransferAmount);
            DeductMoney(deciderID, deciderTransferAmount);

            mPostTradeLocalID = -1;
            mPlayer1InTrade = -1;
            mPlayer2InTrade = -1;
            List<Card> mortgagedCards = new List<Card>();

            int len = outgoing.Count;
            for (int i = 0; i < len; i++)
            {
                mPlayers[initiatorID].mOwnedCards.Remove(outgoing[i]);
                // The Contains check stops a card from being added twice to the receiver's list.
                if (!mPlayers[deciderID].mOwnedCards.Contains(outgoing[i]))
                {
                    mPlayers[deciderID].mOwnedCards.Add(outgoing[i]);
                }
                outgoing[i].mTile.OnSiteBought((Game.Owner)deciderID);
                LogEvent(Game.LogType.TradedCard, (Game.Owner)deciderID, outgoing[i].mProperty.mName, 0);

                if (outgoing[i].mCardState == Game.CardState.InMortgage)
                    mortgagedCards.Add(outgoing[i]);
            }

            // The receiver's choice goes to whichever device or AI controls that seat: shown at
            // once for this device's own seat, handed to the AI in singleplayer, or queued in
            // hot-seat play.
            if (mLocalID == deciderID && !IsLocalMultiplayer())
            {
                OnTradedMortgagedTiles(mortgagedCards);
            }
            else if (mLocalID != deciderID && IsSingleplayer())
            {
                mKeepMortgagedCost = GetMortgagedValue(mortgagedCards);
                mTradedMortgagedTile = mortgagedCards;
                mTradeMortgageSyntax = RetrieveSyntax(mortgagedCards);
                // The AI is asked only when the keep fee is not zero; an empty list of mortgaged
                // cards gives 0.
                if (mKeepMortgagedCost != 0)
                    mAI.OnTradedMortgagedProperty(deciderID);
            }
            else if (IsLocalMultiplayer())
            {
                mPostTradeLocalID = mLocalID;
                mPlayer1InTrade = deciderID;
                this.mPlayer1MortgagedCards = mortgagedCards;
            }

            // A new list is made so the decider's list, still held in mPlayer1MortgagedCards for
            // hot-seat play, is not mixed with the initiator's cards.
            mortgagedCards = new List<Card>();

            len = incoming.Count;
            for (int i = 0; i < len; i++)
            {
                mPlayers[deciderID].mOwnedCards.Remove(incoming[i]);
                if (!mPlayers[initiatorID].mOwnedCards.Contains(incoming[i]))
                {
                    mPlayers[initiatorID].mOwnedCards.Add(incoming[i]);
                }
                incoming[i].mTile.OnSiteBought((Game.Owner)initiatorID);
                LogEvent(Game.LogType.TradedCard, (Game.Owner)initiatorID, incoming[i].mProperty.mName, 0);

                if (incoming[i].mCardState == Game.CardState.InMortgage)
                    mortgagedCards.Add(incoming[i]);
            }
            if (mLocalID == initiatorID && !IsLocalMultiplayer())
            {
                OnTradedMortgagedTiles(mortgagedCards);
            }
            else if (mLocalID != initiatorID && IsSingleplayer())
            {
                mKeepMortgagedCost = GetMortgagedValue(mortgagedCards);
                mTradedMortgagedTile = mortgagedCards;
                mTradeMortgageSyntax = RetrieveSyntax(mortgagedCards);
                if (mKeepMortgagedCost != 0)
                    mAI.OnTradedMortgagedProperty(initiatorID);
            }
            else if (IsLocalMultiplayer())
            {
                mPostTradeLocalID = mLocalID;
                mPlayer2InTrade = initiatorID;
                this.mPlayer2MortgagedCards = mortgagedCards;
            }

            mCardManager.SetCardsPlayable(incoming);
            mCardManager.SetCardsPlayable(outgoing);

            // In hot-seat play the queued choices are shown one after the other, starting with the
            // decider's.
            if (IsLocalMultiplayer())
            {
                OnTradedMortgagedInLocalMultiplayer();
            }



            // The two traders see the accepted effect; other devices get a notification with the
            // card counts and money amounts.
            if (mLocalID == initiatorID || mLocalID == deciderID)
            {
                mUIManager.ShowTradeAcceptedVFX();
            }
            else
            {
                Debug.Log("Param Count 1: " + incoming.Count);
                Debug.Log("Param Count 2: " + outgoing.Count);

                List<int> vals = new List<int>();
                vals.Add(incoming.Count);
                vals.Add(outgoing.Count);
                vals.Add(initiatorTransferAmount);
                vals.Add(deciderTransferAmount);

                mBoard.AddNotification(BoardNotifications.NotificationType.Traded, mPlayers[initiatorID], mPlayers[deciderID], vals: vals);
            }

            Debug.Log("LocalID: " + initiatorID + "; RemoteID: " + deciderID);

            if (IsSingleplayer() && mPlayers[initiatorID].IsAI())
            {
                Debug.Log("Is AI");
                mAI.OnTradeStatusComplete();
            }
            else Debug.Log("Is Not AI");

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        /// <summary>
        /// Shows one queued side at a time, switching mLocalID to that side's receiver. The list is
        /// cleared before it is shown, so the next call, made by the redeem or keep handler after
        /// it sets mLocalID back to the active seat, moves on to the other side and finally finds
        /// nothing left.
        /// </summary>
        private void OnTradedMortgagedInLocalMultiplayer()
        {
            if (mPlayer1MortgagedCards != null && mPlayer1MortgagedCards.Count != 0)
            {
                mLocalID = mPlayer1InTrade;
                List<Card> cards = this.mPlayer1MortgagedCards;
                this.mPlayer1MortgagedCards = null;
                OnTradedMortgagedTiles(cards);
            }
            else if (mPlayer2MortgagedCards != null && mPlayer2MortgagedCards.Count != 0)
            {
                mLocalID = mPlayer2InTrade;
                List<Card> cards = this.mPlayer2MortgagedCards;
                this.mPlayer2MortgagedCards = null;
                OnTradedMortgagedTiles(cards);
            }
        }

        /// <summary>
        /// Opens the redeem-or-keep board for mLocalID with the player's balance (shown as debt
        /// when negative) and both prices, and stores the cards for whichever choice is made. An
        /// empty list shows nothing.
        /// </summary>
        private void OnTradedMortgagedTiles(List<Card> cards)
        {
            int count = cards.Count;
            if (count == 0) return;

            mBoard.DisplayTradedMortgagesBoard();
            mBoard.mBoardUI.mTradedMortgagePiece.color = mPlayers[mLocalID].mColor;
            mBoard.mBoardUI.mTradedMortgageNameTab.color = mPlayers[mLocalID].mColor;
            mBoard.mBoardUI.mTradedMortgageNameLabel.text = mPlayers[mLocalID].mName;
            mBoard.mBoardUI.mTradedMortgageCostLabel.text = mPlayers[mLocalID].mMoney >= 0 ? MonopolyConstants.Currency + mPlayers[mLocalID].mMoney : MonopolyConstants.Currency + mPlayers[mLocalID].mMoney + " in debt.";
            mCardManager.mOptions.mRedeemAllMortgagedTiles.SetActive(true);
            mCardManager.mOptions.mKeepItMortgaged.SetActive(true);

            mRedeemAllCost = GetRedeemValue(cards);
            if (mRedeemAllMortgagedTilesText == null)
            {
                mRedeemAllMortgagedTilesText = mCardManager.mOptions.mRedeemAllMortgagedTiles.GetComponentInChildren<TextMeshProUGUI>();
            }
            // The label wording depends on whether one card or several are involved.
            mRedeemAllMortgagedTilesText.text = count == 1 ? "REDEEM MORTGAGED TILE: " + MonopolyConstants.Currency + mRedeemAllCost : "REDEEM ALL MORTGAGED TILES: " + MonopolyConstants.Currency + mRedeemAllCost;

            mKeepMortgagedCost = GetMortgagedValue(cards);
            if (mKeepItMortgagedTilesText == null)
            {
                mKeepItMortgagedTilesText = mCardManager.mOptions.mKeepItMortgaged.GetComponentInChildren<TextMeshProUGUI>();
            }
            mKeepItMortgagedTilesText.text = "KEEP IT MORTGAGED: " + MonopolyConstants.Currency + mKeepMortgagedCost;

            mTradedMortgagedTile = cards;
            mTradeMortgageSyntax = RetrieveSyntax(cards);
        }

        /// <summary>
        /// Sum of each card's redeem value, which OnAddProperty sets to 1.1 times its mortgage
        /// value; one card mortgaged at 100 costs 110.
        /// </summary>
        private int GetRedeemValue(List<Card> cards)
        {
            int count = cards.Count;
            int value = 0;

            for (int i = 0; i < count; i++)
            {
                value += cards[i].mProperty.mRedeemValue;
            }

            return value;
        }

        /// <summary>
        /// Fee for keeping cards mortgaged: 10 percent of each card's mortgage value, truncated per
        /// card before adding, so 100 gives 10 and 75 gives 7.
        /// </summary>
        private int GetMortgagedValue(List<Card> cards)
        {
            int count = cards.Count;
            int value = 0;

            for (int i = 0; i < count; i++)
            {
                value += (int)(cards[i].mProperty.mMortgageValue * 0.1f);
            }

            return value;
        }

        /// <summary>
        /// Acts for mLocalID with the cost worked out when the board opened; online the cards
        /// travel as the stored ID string.
        /// </summary>
        public void RedeemAllMortgagedSites()
        {
            if (IsOnlineMultiplayer()) mPhoton.OnRedeemAllMortgagedSites_RPC(mLocalID, mRedeemAllCost, mTradeMortgageSyntax);
            else OnRedeemAllMortgagedSites(mLocalID, mRedeemAllCost, mTradedMortgagedTile);
        }
        
        /// <summary>
        /// Clears the mortgage on every card, frees the cards from trade and charges the total.
        /// Hot-seat play then moves on to any other queued side.
        /// </summary>
        public void OnRedeemAllMortgagedSites(int ID, int cost, List<Card> cards, JobQueueComplete OnJobComplete = null)
        {
            int count = cards.Count;

            mBoard.CloseTradeMortgagesBoard();
            mCardManager.HideTileOptions();

            for (int i = 0; i < count; i++)
            {
                cards[i].mTile.PaidOffMortgage();
                cards[i].mIsInTrade = false;
            }

            LogEvent(Game.LogType.RedeemAll, (Game.Owner)ID, string.Empty, cost);
            DeductMoney(ID, cost);

            if (IsLocalMultiplayer())
            {
                mLocalID = mActiveID;
                OnTradedMortgagedInLocalMultiplayer();
            }

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        public void KeepSitesMortgaged()
        {
            // Keep choice for the local seat at the stored 10 percent fee.
            if (IsOnlineMultiplayer()) mPhoton.OnKeepSitesMortgaged_RPC(mLocalID, mKeepMortgagedCost, mTradeMortgageSyntax);
            else OnKeepSitesMortgaged(mLocalID, mKeepMortgagedCost, mTradedMortgagedTile);
        }

        /// <summary>
        /// Same as KeepSitesMortgaged, for a given seat; used when an AI keeps its cards mortgaged.
        /// </summary>
        public void OnAIKeepSitesMortgaged(int id)
        {
            if (IsOnlineMultiplayer()) mPhoton.OnKeepSitesMortgaged_RPC(id, mKeepMortgagedCost, mTradeMortgageSyntax);
            else OnKeepSitesMortgaged(id, mKeepMortgagedCost, mTradedMortgagedTile);
        }

        public void AIKeepSitesMortgaged(int id)
        {
            Debug.Log("AI wants to keep the tiles mortgaged");
            OnAIKeepSitesMortgaged(id);
        }

        /// <summary>
        /// Charges the fee and frees the cards from trade while leaving them mortgaged, then
        /// continues the hot-seat queue as the redeem path does.
        /// </summary>
        public void OnKeepSitesMortgaged(int ID, int cost, List<Card> cards, JobQueueComplete OnJobComplete = null)
        {
            mBoard.CloseTradeMortgagesBoard();
            mCardManager.HideTileOptions();

            DeductMoney(ID, cost);
            LogEvent(Game.LogType.KeepMortgaged, (Game.Owner)ID, string.Empty, cost);

            int len = cards.Count;

            for (int i = 0; i < len; i++)
            {
                cards[i].mIsInTrade = false;
            }

            if (IsLocalMultiplayer())
            {
                mLocalID = mActiveID;
                OnTradedMortgagedInLocalMultiplayer();
            }

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        /// <summary>
        /// Turns an ID string back into cards, with the same skipping of bad entries as
        /// OnLoadTrade, but without marking the cards as in trade.
        /// </summary>
        public List<Card> RetrieveCardList(string syntax)
        {
            List<Card> cardList = new List<Card>();
            string[] cardSplits = null;

            if (syntax != string.Empty)
                cardSplits = syntax.Split(' ');

            int splitsLength = 0;

            if (cardSplits != null) splitsLength = cardSplits.Length;

            for (int i = 0; i < splitsLength; i++)
            {
                try
                {
                    int cardID = int.Parse(cardSplits[i]);
                    Card card = mCardManager.mCards[cardID];
                    card.outGoingTrade.SetActive(false);
                    card.inComingTrade.SetActive(false);
                    cardList.Add(card);
                }
                catch (Exception)
                {
                }
            }
            return cardList;
        }
        public void DeclineTrade(List<Card> incoming, List<Card> outgoing, int initiatorID, int deciderID)
        {
            if (IsOnlineMultiplayer())
            {
                string incomingSyntax = RetrieveSyntax(incoming);
                string outgoingSyntax = RetrieveSyntax(outgoing);
                mPhoton.OnDeclineTrade_RPC(incomingSyntax, outgoingSyntax, initiatorID, deciderID);
            }
            else
                OnDeclineTrade(incoming, outgoing, initiatorID, deciderID);
        }

        /// <summary>
        /// Returns both sides' cards to play and clears both seats' trade flags. Participants, or
        /// every singleplayer device, see the declined effect, and an AI initiator is told the
        /// trade is over.
        /// </summary>
        public void OnDeclineTrade(List<Card> incoming, List<Card> outgoing, int initiatorID, int deciderID, JobQueueComplete OnJobComplete = null)
        {
            mBoard.OnCloseTradeDecision();

            mCardManager.SetCardsPlayable(incoming);
            mCardManager.SetCardsPlayable(outgoing);

            mPlayers[initiatorID].mIsInTrade = false;
            mPlayers[deciderID].mIsInTrade = false;
            Debugger.Log("DeclineTrade LocalID: " + initiatorID + "; remoteID: " + deciderID, Debugger.GameEvent);
            if (mLocalID == initiatorID || mLocalID == deciderID || IsSingleplayer())
                mUIManager.ShowTradeDeclinedVFX();

            if (IsSingleplayer() && mPlayers[initiatorID].IsAI())
            {
                Debug.Log("Trade complete");
                mAI.OnTradeStatusComplete();
            }

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        public int GetLocalID()
        {
            return mLocalID;
        }

        public void SetIngameMode(Game.IngameMode ingameMode)
        {
            mIngameMode = ingameMode;
        }

        public Game.IngameMode GetIngameMode()
        {
            return mIngameMode;
        }

        /// <summary>
        /// Closes all four modes; each one sets the mode back to None and closes its board, and
        /// none of them brings pawns back.
        /// </summary>
        public void ResetMode()
        {
            CloseBuildMode();
            CloseSellMode();
            CloseMortgageMode();
            CloseRedeemMode();
        }

        /// <summary>
        /// Hides every pawn, bankrupt or not; ShowPawns brings back only those not bankrupt.
        /// </summary>
        private void HidePawns()
        {
            for (int i = 0; i < mPlayerCount; i++)
            {
                mPlayers[i].mPiece.pieceObject.SetActive(false);
            }
        }

        public void ShowPawns()
        {
            Debugger.Log("ShowPawns", Debugger.UI);
            for (int i = 0; i < mPlayerCount; i++)
            {
                if(!mPlayers[i].mIsBankrupt)
                    mPlayers[i].mPiece.pieceObject.SetActive(true);
            }
        }

        /// <summary>
        /// Enters build mode for mLocalID. ResetMode first closes any other mode, and pawns are
        /// hidden while eligible tiles are highlighted.
        /// </summary>
        public void BuildMode()
        {
            PlayButtonTapSound();

            Debugger.Log("BuildMode : localID " + mLocalID, Debugger.Features);

            ResetMode();
            HidePawns();
            SetIngameMode(Game.IngameMode.Build);

            mBoard.ToggleTilesEligibility(true);
            mBoard.DisplayBuildBoard();
            mPlayers[mLocalID].LoadEligibleProperties(Game.IngameMode.Build);
        }

        public void CloseBuildMode()
        {
            SetIngameMode(Game.IngameMode.None);
            mBoard.ToggleTilesEligibility(false);
            mBoard.CloseBuildBoard();
        }

        public void SellMode()
        {
            PlayButtonTapSound();

            Debugger.Log("SellMode", Debugger.Features);

            ResetMode();
            HidePawns();
            SetIngameMode(Game.IngameMode.Sell);

            mBoard.ToggleTilesEligibility(true);
            mBoard.DisplaySellBoard();
            mPlayers[mLocalID].LoadEligibleProperties(Game.IngameMode.Sell);
        }

        public void CloseSellMode()
        {
            SetIngameMode(Game.IngameMode.None);
            mBoard.ToggleTilesEligibility(false);
            mBoard.CloseSellBoard();
        }

        public void MortgageMode()
        {
            PlayButtonTapSound();

            Debugger.Log("MortgageMode", Debugger.Features);

            ResetMode();
            HidePawns();
            SetIngameMode(Game.IngameMode.Mortgage);

            mBoard.ToggleTilesEligibility(true);
            mBoard.DisplayMortgageBoard();
            mPlayers[mLocalID].LoadEligibleProperties(Game.IngameMode.Mortgage);
        }

        public void CloseMortgageMode()
        {
            SetIngameMode(Game.IngameMode.None);
            mBoard.ToggleTilesEligibility(false);
            mBoard.CloseMortgageBoard();
        }

        /// <summary>
        /// Pays out a mortgage, logs it and, on the owner's device, refreshes the eligible tiles so
        /// more can be mortgaged without leaving the mode.
        /// </summary>
        public void OnMortgagedCard(string text, int cost, int ID)
        {
            Debugger.Log("OnMortgagedCard", Debugger.Features);

            CreditMoney(ID, cost);
            LogEvent(Game.LogType.Mortgage, (Game.Owner)ID, text, cost);

            if (ID == mLocalID)
            {
                mBoard.ToggleTilesEligibility(true);
                mPlayers[mLocalID].LoadEligibleProperties(Game.IngameMode.Mortgage);
            }
        }

        public void RedeemMode()
        {
            PlayButtonTapSound();

            Debugger.Log("RedeemMode", Debugger.Features);

            ResetMode();
            HidePawns();
            SetIngameMode(Game.IngameMode.Redeem);
            mBoard.ToggleTilesEligibility(true);
            mBoard.DisplayRedeemBoard();
            mPlayers[mLocalID].LoadEligibleProperties(Game.IngameMode.Redeem);
        }

        public void CloseRedeemMode()
        {
            SetIngameMode(Game.IngameMode.None);
            mBoard.ToggleTilesEligibility(false);
            mBoard.CloseRedeemBoard();
        }

        /// <summary>
        /// Redeem counterpart of OnMortgagedCard: charges the cost and refreshes eligibility for
        /// the local owner.
        /// </summary>
        public void OnRedeemedCard(string text, int cost, int ID)
        {
            Debugger.Log("OnRedeemCard", Debugger.Features);

            DeductMoney(ID, cost);
            LogEvent(Game.LogType.Redeem, (Game.Owner)ID, text, cost);

            if (ID == mLocalID)
            {
                mBoard.ToggleTilesEligibility(true);
                mPlayers[mLocalID].LoadEligibleProperties(Game.IngameMode.Redeem);
            }
        }

        /// <summary>
        /// Routes a tile tap according to mIngameMode; with no mode set it previews the card.
        /// </summary>
        public void OnTileClick(Tile tile)
        {
            if (mIngameMode == Game.IngameMode.None)
            {
                mCardManager.PreviewCard(tile.GetID(), tile.mTileColor.color, tile.mTileOwner, true);
            }
            else if (mIngameMode == Game.IngameMode.Build)
            {
                BuildHousesAndHotel(tile);
            }
            else if (mIngameMode == Game.IngameMode.Sell)
            {
                SellHousesAndHotel(tile);
            }
            else if (mIngameMode == Game.IngameMode.Mortgage)
            {
                MortgageCard(tile);
            }
            else if (mIngameMode == Game.IngameMode.Redeem)
            {
                RedeemCard(tile);
            }
        }

        /// <summary>
        /// A tile with 4 houses builds a hotel next: houses becomes 0, the house cost 0, and the
        /// construction price goes in as the hotel cost. Otherwise one house is built at the
        /// construction price. With construction 100, a tile with 2 or 4 houses costs 100 either
        /// way. Funds are checked against the active seat, and too little money opens the
        /// insufficient-funds board.
        /// </summary>
        public void BuildHousesAndHotel(Tile tile)
        {
            Property property = mProperties[tile.GetID()];
            int houses = tile.mHouses == 4 ? 0 : 1;
            int cost = property.mConstruction;

            if (mPlayers[mActiveID].mMoney >= cost)
            {
                BuildHousesAndHotel(tile, tile.GetID(), houses * property.mConstruction, property.mConstruction, houses, tile.mHouses == 4);
            }
            else
            {
                mBoard.CloseBuildBoard();
                mBoard.OpenInsufficientFundBoard();
            }
        }

        /// <summary>
        /// Online, the tile goes as its index together with the active seat.
        /// </summary>
        public void BuildHousesAndHotel(Tile tile, int tileIndex, int houseCost, int hotelCost, int houses, bool buildHotel)
        {
            if (IsOnlineMultiplayer()) mPhoton.OnBuildHousesAndHotel_RPC(tileIndex, houseCost, hotelCost, houses, buildHotel, mActiveID);
            else OnBuildHousesAndHotel(tile, tileIndex, houseCost, hotelCost, houses, buildHotel, mActiveID);
        }

        /// <summary>
        /// Total charge is the house cost plus the hotel cost when building a hotel. Every house or
        /// hotel built calls OnConstructionVFXComplete once its effect finishes.
        /// </summary>
        public void OnBuildHousesAndHotel(Tile tile, int tileIndex, int houseCost, int hotelCost, int houses, bool buildHotel, int ID, JobQueueComplete OnJobComplete = null)
        {
            int cost = houseCost;
            if (buildHotel)
                cost += hotelCost;

            DeductMoney(ID, cost);

            if (!buildHotel)
            {
                for (int i = 0; i < houses; i++)
                {
                    tile.OnHouseBuilt(OnConstructionVFXComplete);
                }
            }

            if (houses > 0)
            {
                LogEvent(Game.LogType.BuiltHouse, (Game.Owner)ID, mBoard.GetCityName(tileIndex), cost);
            }

            if (buildHotel)
            {
                tile.OnHotelBuilt(OnConstructionVFXComplete);
                LogEvent(Game.LogType.BuiltHotel, (Game.Owner)ID, mBoard.GetCityName(tileIndex), cost);
            }

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        /// <summary>
        /// After an effect, refreshes the eligible tiles only if this device is still in build mode
        /// on its own turn.
        /// </summary>
        private void OnConstructionVFXComplete()
        {
            if (IsLocalPlayerTurn() && GetIngameMode() == Game.IngameMode.Build)
            {
                mBoard.ToggleTilesEligibility(true);
                mPlayers[mLocalID].LoadEligibleProperties(Game.IngameMode.Build);
            }
        }

        /// <summary>
        /// Sells the hotel if there is one, otherwise one house, each at half the construction
        /// price with integer division: construction 150 refunds 75, and 125 refunds 62.
        /// </summary>
        public void SellHousesAndHotel(Tile tile)
        {
            Property property = mProperties[tile.GetID()];
            int houses = tile.mHasHotel ? 0 : 1;
            int hotelCost = tile.mHasHotel ? property.mConstruction / 2 : 0;

            SellHousesAndHotel(tile, tile.GetID(), houses * property.mConstruction / 2, hotelCost, houses, houses == 0);
        }

        public void SellHousesAndHotel(Tile tile, int tileIndex, int houseCost, int hotelCost, int houses, bool sellHotel)
        {
            if (IsOnlineMultiplayer()) mPhoton.OnSellHousesAndHotel_RPC(tileIndex, houseCost, hotelCost, houses, sellHotel, mActiveID);
            else OnSellHousesAndHotel(tile, tileIndex, houseCost, hotelCost, houses, sellHotel, mActiveID);
        }

        /// <summary>
        /// Credits the refund, removes the building and logs it; the house message is built here
        /// and becomes the text of the SoldHouse log entry. The local owner's eligible tiles are
        /// then refreshed.
        /// </summary>
        public void OnSellHousesAndHotel(Tile tile, int tileIndex, int houseCost, int hotelCost, int houses, bool sellHotel, int ID, JobQueueComplete OnJobComplete = null)
        {
            Debug.Log("OnSellHousesAndHotel: " + ID + "; mLocalID: " + mLocalID);

            int cost = houseCost + hotelCost;
            CreditMoney(ID, cost);

            if (houses > 0)
            {
                tile.OnHouseSold();
                string text = " sold ";

                if (houses == 1)
                    text += "a house at ";
                else
                    text += houses + " houses at ";

                text += mBoard.GetCityName(tileIndex);

                LogEvent(Game.LogType.SoldHouse, (Game.Owner)ID, text, cost);
            }

            if (sellHotel)
            {
                tile.OnHotelSold(ID);
                LogEvent(Game.LogType.SoldHotel, (Game.Owner)ID, mBoard.GetCityName(tileIndex), cost);
            }

            if (ID == mLocalID)
            {
                mBoard.ToggleTilesEligibility(true);
                mPlayers[mLocalID].LoadEligibleProperties(Game.IngameMode.Sell);
            }

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        /// <summary>
        /// Online, only the tile ID and the active seat are sent.
        /// </summary>
        public void MortgageCard(Tile tile)
        {
            if (IsOnlineMultiplayer()) mPhoton.OnMortgageCard_RPC(tile.GetID(), mActiveID);
            else OnMortgageCard(tile, mActiveID);
        }

        /// <summary>
        /// The card manager handles the card and its payout, then the tile shows the mortgage.
        /// </summary>
        public void OnMortgageCard(Tile tile, int ID, JobQueueComplete OnJobComplete = null)
        {
            mCardManager.MortgageCard(tile.mCard, ID);
            tile.PutOnMortgage();

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        /// <summary>
        /// Redeeming needs at least the card's redeem value on the active seat; otherwise the
        /// redeem board closes and the insufficient-funds board opens.
        /// </summary>
        public void RedeemCard(Tile tile)
        {
            int cost = tile.mCard.mProperty.mRedeemValue;

            if (mPlayers[mActiveID].mMoney >= cost)
            {
                if (IsOnlineMultiplayer()) mPhoton.OnRedeemCard_RPC(tile.GetID(), mActiveID);
                else OnRedeemCard(tile, mActiveID);
            }
            else
            {
                mBoard.CloseRedeemBoard();
                mBoard.OpenInsufficientFundBoard();
            }
        }

        public void OnRedeemCard(Tile tile, int ID, JobQueueComplete OnJobComplete = null)
        {
            mCardManager.RedeemCard(tile.mCard, ID);
            tile.PaidOffMortgage();

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }


        public void AuctionSite()
        {
            if (IsOnlineMultiplayer()) mPhoton.OnAuctionSite_RPC(mCurrentTileID, mActiveID);
            else OnAuctionSite(mBoard.mTiles[mCurrentTileID], mCurrentTileID, mActiveID);
        }

        /// <summary>
        /// Opens an auction for the tile. Every seat that is not bankrupt enters auction mode,
        /// mCurrentTileID is set so OnAuctionClosed buys the right tile, and the auction house gets
        /// both the local and the starting seat.
        /// </summary>
        public void OnAuctionSite(Tile tile, int tileID, int ID, JobQueueComplete OnJobComplete = null)
        {
            mBoard.mBoardUI.mForSaleWindow.SetActive(false);
            mCardManager.HideTileOptions();
            mBoard.CloseForSaleBoard();

            for (int i = 0; i < mPlayerCount; i++)
            {
                mPlayers[i].ToggleAuctionMode(!mPlayers[i].mIsBankrupt);
            }

            mBoard.ShowTip(Board.Tips.None);
            SetIngameMode(Game.IngameMode.Auction);
            mBoard.OnOpenAuctionHouse();

            mCurrentTileID = tileID;
            mAuctionHouse.OnOpenAuction(tile, tileID, mLocalID, ID, OnJobComplete);
        }

        public void OnCloseAuctionSite()
        {
            SetIngameMode(Game.IngameMode.None);
            mBoard.OnCloseAuctionHouse();
        }

        public void Bid()
        {
            // The bid amount is read from the input field's text as a whole number.
            int money = int.Parse(mAuctionHouse.mBidInput.text);

            if (IsOnlineMultiplayer()) mPhoton.OnBid_RPC(money, mLocalID);
            else OnBid(money, mLocalID);
        }

        public void AIBid(int id, int money)
        {
            if (IsOnlineMultiplayer()) mPhoton.OnBid_RPC(money, id);
            else OnBid(money, id);
        }

        /// <summary>
        /// Bids, including AI bids, all go through the auction house.
        /// </summary>
        public void OnBid(int money, int ID, JobQueueComplete OnJobComplete = null)
        {
            mAuctionHouse.AddBid(money, ID, OnJobComplete);
        }

        public void Fold()
        {
            if (IsOnlineMultiplayer()) mPhoton.OnFold_RPC(mLocalID);
            else OnFold(mLocalID);
        }

        public void AIFold(int id)
        {
            // Since it's a fold on the side of the AI, we pass its id
            if (IsOnlineMultiplayer()) mPhoton.OnFold_RPC(id);
            else OnFold(id);
        }

        /// <summary>
        /// Folds, including the one OnDeclareBankruptcy makes, all go through the auction house.
        /// </summary>
        public void OnFold(int ID, JobQueueComplete OnJobComplete = null)
        {
            mAuctionHouse.OnPlayerFolded(ID, OnJobComplete);
        }

        public void AuctionWon(int money, int ID)
        {
            Debug.Log("Auction Won: " + ID);
            if (IsOnlineMultiplayer()) mPhoton.OnAuctionWon_RPC(money, ID);
            else OnAuctionWon(money, ID);
        }

        /// <summary>
        /// Ends auction mode for every seat and lets the auction house finish; OnAuctionClosed is
        /// the callback that carries out the purchase.
        /// </summary>
        public void OnAuctionWon(int money, int ID, JobQueueComplete OnJobComplete = null)
        {
            for (int i = 0; i < mPlayerCount; i++)
            {
                mPlayers[i].ToggleAuctionMode(false);
            }

            mAuctionHouse.OnAuctionWon(money, ID, OnAuctionClosed, OnJobComplete);
            LogEvent(Game.LogType.AuctionWon, (Game.Owner)ID, mProperties[mCurrentTileID].mName, money);
        }

        /// <summary>
        /// Buys the auctioned tile for the winner at the winning bid through the OnBuy method for
        /// its tile type, which also ends the turn. It then stops the auction timer and closes the
        /// auction house.
        /// </summary>
        private void OnAuctionClosed(JobQueueComplete OnJobComplete, int ID, int money)
        {
            Debugger.Log("OnAuctionClosed called", Debugger.GameEvent);
            switch (mBoard.mTiles[mCurrentTileID].mTileType)
            {
                case Game.TileTypes.City:
                    OnBuySite(ID, money);
                    break;
                case Game.TileTypes.Station:
                    OnBuyStation(ID, money);
                    break;
                case Game.TileTypes.ElectricCompany:
                case Game.TileTypes.Waterworks:
                    OnBuyUtility(ID, money);
                    break;
            }

            mTimeController.OnAuctionComplete();
            SetIngameMode(Game.IngameMode.None);
            mBoard.OnCloseAuctionHouse();

            if (OnJobComplete != null)
            {
                OnJobComplete.Invoke();
            }
        }

        /// <summary>
        /// No sale. Clears auction mode, stops the timer, gives the local seat back to the active
        /// player in hot-seat play (bidding moved it) and ends the turn.
        /// </summary>
        public void AuctionCancelled()
        {
            for (int i = 0; i < mPlayerCount; i++)
            {
                mPlayers[i].ToggleAuctionMode(false);
            }

            mTimeController.OnAuctionComplete();
            SetIngameMode(Game.IngameMode.None);
            mBoard.OnCloseAuctionHouse();
            if (IsLocalMultiplayer()) HandleLocalPlayer();
            OnTurnComplete();
        }

        // Project Data Management
        public void OnAddProperty(int ID, string type, string name, int buyout, string rentString, int construction, string group)
        {
            // Mortgage value is half the price and redeem value 1.1 times that, truncated; a price
            // of 200 gives 100 and 110. Properties are appended in call order, so they must be
            // added in tile ID order for mProperties[tileID] to match the board.
            Property property = new Property();
            property.mType = FetchTileType(type);
            property.mName = name;
            property.mBuyout = buyout;
            property.mMortgageValue = buyout / 2;
            property.mRedeemValue = (int)(property.mMortgageValue * 1.1f);
            property.mID = ID;

            int count;

            // Rents are given as a comma-separated list, such as "2,10,30", one entry per rent
            // level. A null or empty string leaves mRentValues unset.
            if (rentString != string.Empty && rentString != null)
            {
                string[] rentValueStrings = rentString.Split(',');
                count = rentValueStrings.Length;
                property.mRentValues = new int[count];

                for (int i = 0; i < count; i++)
                {
                    property.mRentValues[i] = int.Parse(rentValueStrings[i]);
                }
            }

            property.mConstruction = construction;
            property.mDemolition = construction / 2;
            property.mGroup = FetchGroup(group);

            mProperties.Add(property);
        }

        /// <summary>
        /// Matches the name exactly against each enum member and falls back to City when none
        /// matches.
        /// </summary>
        public Game.TileTypes FetchTileType(string type)
        {
            foreach (Game.TileTypes t in Enum.GetValues(typeof(Game.TileTypes)))
            {
                if (type == t.ToString()) return t;
            }

            // Returns the first type of property if it isn't found.
            return Game.TileTypes.City;
        }

        /// <summary>
        /// Same matching for colour groups, falling back to Brown.
        /// </summary>
        public Game.Group FetchGroup(string group)
        {
            foreach (Game.Group g in Enum.GetValues(typeof(Game.Group)))
            {
                if (group == g.ToString())
                {
                    return g;
                }
            }
            return Game.Group.Brown;
        }

        private void OnWonGame()
        {
            // Ends the game and shows the win screen.
            Debug.Log("EndScreen");
            OnGameEnded();
            CallEndScreen();
        }

        /*********
            TIL    : Just for consistency in code flow. 
        *********/
        private void CallEndScreen()
        {
            // Calls DisconnectFromGame by name four seconds later, leaving time for the end screen
            // to show.
            Debug.Log("End Screen called");
            mUIManager.OnGameEnded(true, false);
            Invoke("DisconnectFromGame", 4);
        }

        private void OnEndGame(bool causeOfDC = false)
        {
            /****************
                TIL    : Assigning a new MasterClient when the MasterClient is the only one being DC'ed.
            *****************/
            if (mPhoton.IsMasterClient()) mPhoton.SetNewMasterClient();
            // Marks the game as ended, shows the loss screen (with the disconnect reason) and
            // leaves four seconds later.
            Debug.Log("OnEndGame causeOfDC: " + causeOfDC);
            OnGameEnded();
            mUIManager.OnGameEnded(false, causeOfDC);
            Invoke("DisconnectFromGame", 4);
        }

        /// <summary>
        /// True when exactly one seat in play is not bankrupt.
        /// </summary>
        private bool IsOnlyPlayerIngame()
        {
            int count = 0;
            for (int i = 0; i < mPlayerCount; i++)
            {
                if (!mPlayers[i].mIsBankrupt)
                {
                    count++;
                }
            }
            return count == 1;
        }

        /// <summary>
        /// Lowest seat not bankrupt, or -1 when every seat is out.
        /// </summary>
        private int GetOnlyPlayerIngame()
        {
            for (int i = 0; i < mPlayerCount; i++)
            {
                if (!mPlayers[i].mIsBankrupt)
                {
                    return i;
                }
            }
            return -1;
        }

        private void DisconnectFromGame()
        {
            // Only online games have a connection to close.
            if (IsOnlineMultiplayer()) mPhoton.Disconnect();
        }

        public void SendChat(string text)
        {
            // Chat is sent only in online or fake multiplayer; hot-seat and plain singleplayer
            // send nothing.
            if (IsOnlineMultiplayer() || (IsSingleplayer() && IsFakeMultiplayer))
                mPhoton.OnSendChat_RPC(mLocalID, text);
        }

        public void OnSendChat(int ID, string chatText)
        {
            mChatHandler.OnSendChat(ID, chatText);
        }

        public bool IsPreGame() { return mState == State.PreGame; }
        public bool IsInGame() { return mState == State.Game; }
        public bool IsPostGame() { return mState == State.PostGame; }

        public Property GetProperty(int id) { return mProperties[id]; }

        /// <summary>
        /// Counts the loaded property entries, one per tile added through OnAddProperty.
        /// </summary>
        public int NumberOfTiles() { return mProperties.Count; }

        /// <summary>
        /// Makes a four-digit room code from digits 1 to 9, least significant first, so it never
        /// contains 0; draws 3, 7, 1, 9 give 3 + 70 + 100 + 9000 = 9173.
        /// </summary>
        public void OnCreateRoom()
        {
            PlayButtonTapSound();
            if (IsConnectedToInternet())
            {
                int digits = 0, multiplier = 1;
                System.Random randomGenerator = new System.Random();
                for (int i = 0; i < 4; i++)
                {
                    digits += randomGenerator.Next(1, 10) * multiplier;
                    multiplier *= 10;
                }
                mRoomCode = digits;

                mIsCreateMode = true;
                mUIManager.OnCreateRoom();
            }
            else
            {
                mUIManager.OnNoInternet();
            }
        }

        /// <summary>
        /// Records the seat count and starts connecting for the room created above.
        /// </summary>
        public void OnCreatPrivateRoom(int count)
        {
            mPlayerCount = count;
            mUIManager.OnCreatingPrivateRoom();
            mPhoton.Connect();
        }

        public void OnRoomSuccessfullyCreated()
        {
            mUIManager.OnPrivateRoomCreated(mRoomCode);
        }

        public void OnRoomCreationUnsuccessful()
        {
            mUIManager.OnPrivateRoomCreationFailed();
        }

        public void OnCreatorJoinRoom()
        {
            PlayButtonTapSound();
            mUIManager.OnCreatorJoinedRoom(mRoomCode);
        }

        /// <summary>
        /// Button entry point: checks connectivity and opens the code entry screen; the overload
        /// below joins once a code is given.
        /// </summary>
        public void OnJoinPrivateRoom()
        {
            PlayButtonTapSound();
            if (IsConnectedToInternet())
            {
                mIsCreateMode = false;
                mUIManager.OnJoinPrivateRoom();
            }
            else
                mUIManager.OnNoInternet();
        }

        public void OnJoinPrivateRoom(int roomCode)
        {
            // The code is stored before connecting so OnJoinRoomFailed can report it.
            mRoomCode = roomCode;
            mPhoton.Connect();
            mUIManager.OnJoiningPrivateRoom();
        }

        public void OnJoinRoomFailed()
        {
            mUIManager.OnJoinRoomFailed(mRoomCode);
        }

        /// <summary>
        /// A null photo is replaced by the default avatar in the in-memory profile, but
        /// LocalPlayerProfile receives the photo as passed.
        /// </summary>
        public void SetPlayerProfile(string name, string loginMode, string id, Sprite photo)
        {
            Debug.Log("Name: " + name + "; LoginMode: " + loginMode + "; Photo: " + photo);
            mPlayerProfile.name = name;
            mPlayerProfile.loginMode = loginMode;
            mPlayerProfile.id = id;
            mPlayerProfile.photo = (photo == null) ? mUIManager.mDefaultAvatar : photo;

            LocalPlayerProfile.SetLocalPlayerProfile(name, loginMode, id, photo);
        }

        public void GetPlayerProfile()
        {
            string mode = PlayerPrefs.GetString("LocalPlayer_Mode");
            string id = PlayerPrefs.GetString("LocalPlayer_ID");
            string name = PlayerPrefs.GetString("LocalPlayer_Name");
        }

        /// <summary>
        /// Fills the active seat's timer ring with the fraction left; 15 of 30 seconds gives 0.5.
        /// Only the master client acts on time running out, once per round.
        /// </summary>
        public void ReflectRoundTimeChanges(float currentTime, float fullTime)
        {
            mUIManager.mPlayerObject[mActiveID].SetFill(currentTime / fullTime);

            if (mPhoton.IsMasterClient())
            {
                if (currentTime < 0 && !mHandleTimeOutFlag)
                {
                    mHandleTimeOutFlag = true;
                    HandleRoundTimeOuts();
                }
            }
        }

        /// <summary>
        /// Sets the skip flag when the roll was a double, so a player who timed out gets no extra
        /// roll, then ends the turn as away from keyboard.
        /// </summary>
        private void HandleRoundTimeOuts()
        {
            if (IsDoubles())
                mJailSkipDouble = true;

            TimeOut(true);
        }

        /// <summary>
        /// Shows whole seconds only while above zero, so 0.7 is not shown. The master client, or a
        /// fake-multiplayer device, folds the current bidder once when time runs out.
        /// </summary>
        public void ReflectAuctionTimeChanges(float currentTime, float fullTime)
        {
            if ((int)currentTime > 0)
            {
                mAuctionHouse.ReflectAuctionTimeChanges((int)currentTime);
            }
            if (mPhoton.IsMasterClient() || (IsSingleplayer() && IsFakeMultiplayer))
            {
                if (currentTime < 0 && !mHandleBidTimeOutFlag)
                {
                    mHandleBidTimeOutFlag = true;
                    HandleBidTimeOuts();
                }
            }
        }

        private void HandleBidTimeOuts()
        {
            // Folds the bidder whose turn it is, through the RPC.
            mPhoton.OnFold_RPC(mAuctionHouse.mCurrentBidSessionID);
        }

        public void PlayButtonTapSound()
        {
            AudioManager.instance.PlayButtonTap();
        }

        /*******
            TIL    : Coroutine to check Internet Connectivity
        ********/
        private IEnumerator checkInternetConnection(Action<bool> action)
        {
            WWW www = new WWW("http://google.com");
            yield return www;
            if (www.error != null)
            {
                action(false);
            }
            else
            {
                action(true);
            }
        }

        public bool IsConnectedToInternet()
        {
            // Reachability only reports whether a network route exists, not whether a server can
            // actually be reached.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        /// <summary>
        /// Highest balance among the other bidders still in the auction, or 0 when none remain.
        /// </summary>
        public int GetHighestMoney(int id)
        {
            int money = 0;

            for (int i = 0; i < mPlayerCount; i++)
            {
                if (i != id && !mAuctionHouse.mAuctionPlayers[i].folded)
                    if (money < mPlayers[i].mMoney) money = mPlayers[i].mMoney;
            }
            return money;
        }

        /// <summary>
        /// When matchmaking times out, a master client in a room closes it and fills the empty
        /// seats with fake players. An online device that is not in a room disconnects and reports
        /// the lost connection; otherwise the match is forced to start.
        /// </summary>
        public void OnExceededTimeToFindPlayers()
        {
            Debug.Log("OnExceededTimeToFindPlayers");
            // If there is only one player in the room
            if (mPhoton.IsMasterClient() && mPhoton.IsInRoom())
            {
                Debug.Log("IsInRoom and IsTheMasterClient");
                mPhoton.CloseRoom();
                int currentPlayerCount = PhotonNetwork.room.PlayerCount;
                int difference = mPlayerCount - currentPlayerCount;
                LoadFakePlayers(difference, currentPlayerCount);
            }
            if (IsOnlineMultiplayer() && !mPhoton.IsInRoom())
            {
                mPhoton.Disconnect();
                mUIManager.mMatchMaker.StopFindingMatch();
                mUIManager.OnLostConnection();
            }
            else
            {
                mPhoton.ForceStartMatch();
            }
        }

        /// <summary>
        /// Fake player data is read from index 1 upward, and the fakes take seats right after the
        /// real players; with 4 seats and 1 player, entries 1 to 3 go to seats 1 to 3.
        /// </summary>
        private void LoadFakePlayers(int count, int currentPlayerCount)
        {
            Debug.Log("Count Of Fake Players: " + count);
            for (int i = 0; i < count; i++)
            {
                Debug.Log("i + 1:" + (i + 1));

                PlayFabManager.FakePlayerData data = mPlayFab.mFakePlayersData[i + 1];
                mPhoton.LoadFakePlayer_RPC(data, currentPlayerCount + i);
            }
        }

        /// <summary>
        /// For a public match, reports the lost connection and stops matchmaking; for a private
        /// room, leaves the room if still in it.
        /// </summary>
        public void OnPreGameDisconnect()
        {
            mUIManager.OnLostConnection();
            if (!mIsPrivateRoom)
            {
                mUIManager.mMatchMaker.StopFindingMatch();
            }
            else
            {
                if (mPhoton.IsInRoom())
                {
                    mPhoton.Disconnect();
                    mUIManager.OnLostConnection();
                }
            }
        }

        /// <summary>
        /// Cuts a string to maxLength characters and adds two dots; "Longname" with 4 gives
        /// "Long..", and strings no longer than the limit are returned as they are.
        /// </summary>
        public static string NormalizeLength(string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength) + "..";
        }

        public void OnNotLatestBuild()
        {
            mUIManager.OpenLatestBuildMessage();
        }
    }
}
