/*
 * Runs one property auction: the game manager opens it for a tile with OnOpenAuction, then calls
 * AddBid and OnPlayerFolded as players act, and OnAuctionWon once a winner is reported. Each bid
 * or fold updates the per-player bid array, writes a log entry and either ends the auction or
 * advances mCurrentBidSessionID and starts a new bid session through OnBidSession. A session sets
 * the bid and fold buttons, the slider and the bidder indicator, starts the round timer in online
 * or fake multiplayer, and schedules the AI's move when the bidder is an AI. The result is passed
 * back to the game manager, which later calls OnAuctionWon or calls AuctionCancelled after a
 * two-second delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AuctionHouse : MonoBehaviour
{
    public GARTAREN.Eleven.Monopoly.GameManager mGame;
    public GameObject mAuctionLog;
    public Transform mAuctionLogParent;
    public Transform mCardParent;
    /// <summary>
    /// Lowest amount the next bid may have: 1 when an auction opens, then the last bid plus one.
    /// </summary>
    [HideInInspector]
    public int mCurrentBidAmount;

    //Bid Information
    public AuctionPlayers[] mAuctionPlayers;
    public Button mBidButton;
    public Button mFoldButton;
    public Color mOldLogColor;
    public Color mOldLogTextColor;

    //Inputs
    public TMP_InputField mBidInput;
    public TextMeshProUGUI mBidAmountLabel;
    public Slider mBidAmountSlider;
    public TextMeshProUGUI mBidTimerLabel;
    public Image mActivePlayerBiddingImage;
    public TextMeshProUGUI mActivePlayerBiddingLabel;

    /// <summary>
    /// Newest log entry; CreateLog restyles it as an older entry when a newer one is added.
    /// </summary>
    GameObject mPreviousLog;
    public Material mOldTextMaterial;
    /// <summary>
    /// Player who started the auction; in local multiplayer OnAuctionWon steps the local player
    /// until it matches this ID again.
    /// </summary>
    int mAuctionStartPlayerID;
    int mPlayerCount;
    TextMeshProUGUI mBidButtonText;
    TextMeshProUGUI mFoldButtonText;

    /// <summary>
    /// Index into mGame.mPlayers and mAuctionPlayers of the player whose turn it is to bid or fold.
    /// </summary>
    [HideInInspector]
    public int mCurrentBidSessionID;
    GARTAREN.Eleven.Monopoly.Tile mCurrentTile;

    Vector2 mVectZero = Vector2.zero;
    Vector2 mVect1_1 = new Vector2(1.1f, 1.1f);
    Vector2 mVectOne = Vector2.one;
    /// <summary>
    /// Card scales for the Business skin and for the other skin; the z of each Vector3 is dropped
    /// on conversion to Vector2.
    /// </summary>
    Vector2 mVectAuctionCard = new Vector3(1.8f, 1.8f, 1.0f);
    Vector2 mVectAuctionCardSkin2 = new Vector3(3f, 3f, 1.0f);

    /// <summary>
    /// Source of the AI's randomized bid amounts.
    /// </summary>
    System.Random r = new System.Random();

    /// <summary>
    /// Per-player auction state, indexed like mGame.mPlayers: the last amount bid and whether the
    /// player is out.
    /// </summary>
    public struct AuctionPlayers
    {
        public int bidMoney;
        public bool folded;
    }

    //===========UI Updates=============

    public void OnEditAuctionField()
    {
        // Clamps typed input: above the highest live bid, at most the local player's money, and at
        // least mCurrentBidAmount, with the last check winning. With highest bid 40, money 100 and
        // current 41, typing 20 gives 41 and typing 500 gives 100.
        int input = mBidInput.text != string.Empty ? int.Parse(mBidInput.text) : mCurrentBidAmount;

        if (GetHighestAmount() >= input)
        {
            input = GetHighestAmount() + 1;
        }
        if (input > mGame.mPlayers[mGame.GetLocalID()].mMoney)
        {
            input = mGame.mPlayers[mGame.GetLocalID()].mMoney;
        }
        if (input < mCurrentBidAmount)
        {
            input = mCurrentBidAmount;
        }

        mBidInput.text = string.Empty + input;
        mBidAmountSlider.value = input;
        mBidAmountLabel.text = MonopolyConstants.Currency + input;
    }

    /// <summary>
    /// Keeps the text field and label in step with the slider, truncating its value to an int.
    /// </summary>
    public void OnSliderValueChange()
    {
        int sliderValue = (int)mBidAmountSlider.value;
        mBidInput.text = string.Empty + sliderValue;
        mBidAmountLabel.text = MonopolyConstants.Currency + sliderValue;
    }

    /// <summary>
    /// Highest bid among players still in; folded players' bids don't count, and 0 means nobody
    /// live has bid.
    /// </summary>
    int GetHighestAmount()
    {
        int maxAmount = 0;
        for (int i = 0; i < mPlayerCount; i++)
        {
            if (maxAmount < mAuctionPlayers[i].bidMoney && !mAuctionPlayers[i].folded)
            {
                maxAmount = mAuctionPlayers[i].bidMoney;
            }
        }
        return maxAmount;
    }

    /// <summary>
    /// Index of the highest live bidder; the strict comparison keeps the lowest index on a tie, and
    /// the result is 0 when nobody has bid.
    /// </summary>
    int GetHighestID()
    {
        int maxID = 0;
        int maxAmount = 0;
        for (int i = 0; i < mPlayerCount; i++)
        {
            if (maxAmount < mAuctionPlayers[i].bidMoney && !mAuctionPlayers[i].folded)
            {
                maxID = i;
                maxAmount = mAuctionPlayers[i].bidMoney;
            }
        }

        return maxID;
    }

    /// <summary>
    /// Raises the pending bid by one while the local player is in the auction and the bid stays
    /// below their money.
    /// </summary>
    public void IncreaseAuctionBid()
    {
        if (mGame.mPlayers[mGame.GetLocalID()].mIsInAuction && mCurrentBidAmount < mGame.mPlayers[mGame.GetLocalID()].mMoney)
        {
            mCurrentBidAmount++;
        }
    }

    /// <summary>
    /// Lowers the pending bid by one but never below the highest live bid plus one.
    /// </summary>
    public void DecreaseAuctionBid()
    {
        if (mGame.mPlayers[mGame.GetLocalID()].mIsInAuction && GetHighestAmount() + 1 < mCurrentBidAmount)
        {
            mCurrentBidAmount--;
        }
    }
    //============UI Methods=============

    GameObject CreateLog(string text, Color color)
    {
        // Demotes the previous entry: old colours, normal scale, its text copied from child 0 to
        // child 1, which is shown instead. Unity treats a destroyed object as null, so the first
        // entry after ResetAuctionLogs skips this.
        if (mPreviousLog != null)
        {
            mPreviousLog.GetComponent<Image>().color = mOldLogColor;
            Transform previousLog = mPreviousLog.transform;
            previousLog.localScale = mVectOne;
            previousLog.GetChild(0).gameObject.SetActive(false);
            TextMeshProUGUI logText = previousLog.GetChild(1).GetComponent<TextMeshProUGUI>();
            logText.color = mOldLogTextColor;
            logText.text = mPreviousLog.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text;
            logText.gameObject.SetActive(true);
        }

        GameObject logGO = Instantiate(mAuctionLog, mAuctionLogParent);
        Transform logTransform = logGO.transform;

        if(MonopolyConstants.Skin == MonopolyConstants.Skins.Business)
        {
            logTransform.localScale = mVect1_1;
        }
        else
        {
            logTransform.localScale = mVectOne;
        }


        mPreviousLog = logGO;
        // First sibling puts the newest entry at the top of the list.
        logTransform.SetAsFirstSibling();
        logTransform.GetChild(0).GetComponent<TextMeshProUGUI>().text = text;
        logGO.GetComponent<Image>().color = color;

        return logGO;
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the children can be enumerated while being
    /// destroyed.
    /// </summary>
    void ResetAuctionLogs()
    {
        foreach (Transform log in mAuctionLogParent)
        {
            Destroy(log.gameObject);
        }
    }

    /// <summary>
    /// Besides the button, this locks the text field and slider and dims the label to half alpha.
    /// </summary>
    void ToggleBidButton(bool interactable)
    {
        mBidButton.interactable = interactable;
        mBidButtonText.alpha = interactable ? 1 : 0.5f;
        mBidInput.enabled = interactable;
        mBidAmountSlider.enabled = interactable;
    }

    void ToggleFoldButton(bool interactable)
    {
        mFoldButton.interactable = interactable;
        mFoldButtonText.alpha = interactable ? 1 : 0.5f;
    }

    void SetUpAuctionPlayers()
    {
        mPlayerCount = mGame.mPlayerCount;
        mAuctionPlayers = new AuctionPlayers[mPlayerCount];

        for (int i = 0; i < mPlayerCount; i++)
        {
            // Bankrupt players start as folded, so turn rotation and the remaining-player counts
            // skip them.
            mAuctionPlayers[i].folded = mGame.mPlayers[i].mIsBankrupt;
        }
    }

    public void OnOpenAuction(GARTAREN.Eleven.Monopoly.Tile tile, int tileID, int localID, int auctionStartID, GARTAREN.Eleven.Monopoly.JobQueueComplete OnJobComplete = null)
    {
        ResetAuctionLogs();

        mBidButtonText = mBidButton.GetComponentInChildren<TextMeshProUGUI>();
        mFoldButtonText = mFoldButton.GetComponentInChildren<TextMeshProUGUI>();

        Debugger.Log("OnOpenAuction : " + localID + "; auctionStartID : " + auctionStartID, Debugger.AuctionEvent);

        // A card left from a previous auction goes back to the bank card list before the new
        // tile's card is shown.
        if (mCardParent.childCount != 0)
        {
            mCardParent.GetChild(0).transform.SetParent(mGame.mBoard.mBoardUI.mBankCardList);
        }

        if(MonopolyConstants.Skin == MonopolyConstants.Skins.Business)
        {
            tile.mCard.SetParent(mCardParent, mVectAuctionCard);
        }    
        else
        {
            tile.mCard.SetParent(mCardParent, mVectAuctionCardSkin2);
        }

        // The auction starter bids first.
        mAuctionStartPlayerID = auctionStartID;
        mCurrentBidSessionID = auctionStartID;

        mCurrentTile = tile;

        SetUpAuctionPlayers();
        mBidInput.text = string.Empty + 1;
        mCurrentBidAmount = 1;
        mBidAmountLabel.text = MonopolyConstants.Currency + mCurrentBidAmount;

        // The countdown label is shown only in the modes where OnBidSession starts the auction
        // timer.
        mBidTimerLabel.gameObject.SetActive(mGame.IsOnlineMultiplayer() || (mGame.IsSingleplayer() && mGame.IsFakeMultiplayer)); 

        OnBidSession();

        if (OnJobComplete != null)
        {
            OnJobComplete();
        }
    }

    void HandleCurrentBidderIndicator(int ID)
    {
        mActivePlayerBiddingImage.color = mGame.mPlayers[ID].mColor;
        mActivePlayerBiddingLabel.text = mGame.mPlayers[ID].mName + " <size=20>is bidding...</size>";
    }


    /// <summary>
    /// Called with the local player's ID: both buttons are enabled only on the local player's turn,
    /// and bidding stays off when they can't afford mCurrentBidAmount.
    /// </summary>
    void HandleBidFoldButtons(int ID)
    {
        Debugger.Log("HandleBidFoldButtons: " + ID + "; currentID: " + mCurrentBidSessionID, Debugger.AuctionEvent);

        if (mAuctionPlayers[ID].folded)
        {
            ToggleBidButton(false);
            ToggleFoldButton(false);
        }
        else if (!mAuctionPlayers[ID].folded)
        {
            bool isCurrentBidder = ID == mCurrentBidSessionID;
            ToggleBidButton(isCurrentBidder);
            ToggleFoldButton(isCurrentBidder);

            if (mGame.mPlayers[ID].mMoney < mCurrentBidAmount)
            {
                ToggleBidButton(false);
            }
        }
    }

    void HandleSliderValues(int id)
    {
        mBidAmountSlider.minValue = mCurrentBidAmount;
        mBidAmountSlider.maxValue = mGame.mPlayers[id].mMoney;
        // Unity clamps the slider value into its range, so this sets it to the minimum,
        // mCurrentBidAmount.
        mBidAmountSlider.value = 0;
    }


    /// <summary>
    /// Refreshes the UI for the current bidder, restarts the round timer where one is used, then
    /// lets the AI act after two seconds or enables the buttons for a human who is the local
    /// player.
    /// </summary>
    void OnBidSession()
    {
        HandleBidFoldButtons(mGame.GetLocalID());
        HandleCurrentBidderIndicator(mCurrentBidSessionID);

        HandleSliderValues(mCurrentBidSessionID);

        if (mGame.IsOnlineMultiplayer() || (mGame.IsSingleplayer() && mGame.IsFakeMultiplayer))
        {
            mGame.mHandleBidTimeOutFlag = false;
            mGame.mTimeController.StartAuctionRound();
        }

        if (mGame.mPlayers[mCurrentBidSessionID].IsAI())
        {
            Invoke("OnAIBidSession", 2.0f);
        }
        else if (mGame.mPlayers[mCurrentBidSessionID].IsPlayer())
        {
            if (mGame.mPlayers[mCurrentBidSessionID].mMoney >= mCurrentBidAmount)
            {
                Debugger.Log("mCurrentBidSessionID: " + mCurrentBidSessionID + "; Money: " + mGame.mPlayers[mCurrentBidSessionID].mMoney + "; currentBid: " + mCurrentBidAmount, Debugger.AuctionEvent);
                bool isLocal = mCurrentBidSessionID == mGame.GetLocalID();
                ToggleBidButton(isLocal);
                ToggleFoldButton(isLocal);
                Debugger.Log("IsLocal: " + isLocal, Debugger.AuctionEvent);
            }
            else
            {
                // A human who can't afford the minimum bid is folded on their behalf.
                OnPlayerFolded(mCurrentBidSessionID);
            }
        }
    }

    /// <summary>
    /// An AI with no more money than the minimum bid folds; otherwise the case depends on the
    /// card's buyout price.
    /// </summary>
    void OnAIBidSession()
    {
        if (mGame.mPlayers[mCurrentBidSessionID].mMoney > mCurrentBidAmount)
        {
            int cost = mCurrentTile.mCard.mProperty.mBuyout;
            int secureCost = cost/2;
            int nextBidMoney = 0;

            int aiMoney = mGame.mPlayers[mCurrentBidSessionID].mMoney;
            int highestMoney = mGame.GetHighestMoney(mCurrentBidSessionID);

            // With buyout 200, half is 100. With 500 money and minimum bid 30, the bid is from 30
            // to 99; at minimum 150 it is from 150 to 199; at 250 the AI folds. With 180 money and
            // minimum 150 it is from 150 to 179.
            bool conservative = (secureCost < aiMoney) && (mCurrentBidAmount < secureCost);
            bool full = (cost < mCurrentBidAmount);
            bool other = (cost < aiMoney) && (mCurrentBidAmount < cost);
            bool outMatch = (aiMoney < cost);

            if (conservative)
            {
                nextBidMoney = r.Next(mCurrentBidAmount, secureCost);
            }
            else if (full)
            {
                mGame.AIFold(mCurrentBidSessionID);
            }
            else if (other)
            {
                nextBidMoney = r.Next(mCurrentBidAmount, cost);
            }
            else if (outMatch)
            {
                nextBidMoney = r.Next(mCurrentBidAmount, aiMoney);
            }
            else
            {
                mGame.AIFold(mCurrentBidSessionID);
            }

            // A zero amount here means the AI folded.
            if (nextBidMoney != 0)
            {
                // The opening bid is 1, and a bid above the value from mGame.GetHighestMoney is
                // cut to that value plus one.
                nextBidMoney = GetHighestAmount() == 0 ? 1 : nextBidMoney;
                nextBidMoney = nextBidMoney > highestMoney ? highestMoney + 1 : nextBidMoney;
                mGame.AIBid(mCurrentBidSessionID, nextBidMoney);
            }
        }
        else
        {
            mGame.AIFold(mCurrentBidSessionID);
        }
    }

    /// <summary>
    /// Records and logs the bid, raises the minimum to the bid plus one, then ends the auction or
    /// passes the turn.
    /// </summary>
    public void AddBid(int amount, int ID, GARTAREN.Eleven.Monopoly.JobQueueComplete OnJobComplete = null)
    {
        Debugger.Log("AddBid - amount : " + amount + "; ID : " + ID, Debugger.AuctionEvent);
        mAuctionPlayers[ID].bidMoney = amount;
        CreateLog(GARTAREN.Eleven.Monopoly.GameManager.NormalizeLength(mGame.mPlayers[ID].mName, 8) + " : " + MonopolyConstants.Currency + amount, mGame.mPlayers[ID].mColor);
        mCurrentBidAmount = amount + 1;
        mBidInput.text = string.Empty + mCurrentBidAmount;
        mBidAmountLabel.text = MonopolyConstants.Currency + mCurrentBidAmount;

        OnBidAdded(amount, ID, OnJobComplete);
    }

    /// <summary>
    /// Steps forward from ID, wrapping to 0 after the last player and skipping folded players.
    /// </summary>
    int GetNextBidder(int ID)
    {
        int nextID = ID;
        do
        {
            nextID++;
            Debugger.Log("nextID++ : " + nextID, Debugger.AuctionEvent);
            if (nextID >= mGame.mPlayerCount)
                nextID = 0;
            Debugger.Log("Do While : " + nextID, Debugger.AuctionEvent);
        } while (mAuctionPlayers[nextID].folded);

        Debugger.Log("Returning : " + nextID, Debugger.AuctionEvent);

        return nextID;
    }

    /// <summary>
    /// The turn stays put when one player is left who has already bid.
    /// </summary>
    void HandleNextBidder()
    {
        int nextID = mCurrentBidSessionID;
        if (mGame.IsLocalMultiplayer())
        {
            if(!IsOnlyPlayer() || (IsOnlyPlayer() && GetHighestAmount() == 0))
            {
                Debugger.Log("Handling Next Bidder", Debugger.AuctionEvent);
                // In local multiplayer the game manager switches the local player, and the new
                // local ID becomes the bidder.
                mGame.HandleLocalPlayerInAuction();
                nextID = mGame.GetLocalID();
            }          
            Debugger.Log("IsLocalMultiplayer localID : " + mGame.GetLocalID(), Debugger.AuctionEvent);
        }
        else if (mGame.IsOnlineMultiplayer() || mGame.IsSingleplayer())
        {
            if (!IsOnlyPlayer() || (IsOnlyPlayer() && GetHighestAmount() == 0))
            {
                Debugger.Log("Fetching next bidder", Debugger.AuctionEvent);
                nextID = GetNextBidder(mCurrentBidSessionID);
            }
        }
        mCurrentBidSessionID = nextID;
    }

    void OnBidAdded(int amount, int ID, GARTAREN.Eleven.Monopoly.JobQueueComplete OnJobComplete = null)
    {
        // A bid placed when only one player is still in wins the auction for that bidder.
        if (IsOnlyPlayer())
            OnAuctionEnded(ID);
        else
        {
            HandleNextBidder();
            OnBidSession();
        }

        if(OnJobComplete != null)
        {
            OnJobComplete();
        }
    }


    public void OnPlayerFolded(int ID, GARTAREN.Eleven.Monopoly.JobQueueComplete OnJobComplete = null)
    {
        // A repeat fold changes nothing but still runs the callback so the job queue can continue.
        if(mAuctionPlayers[ID].folded)
        {
            if(OnJobComplete != null)
            {
                OnJobComplete();
            }

            return;
        }

        Debugger.Log("OnPlayerFolded - ID : " + ID, Debugger.AuctionEvent);

        mAuctionPlayers[ID].folded = true;
        CreateLog(GARTAREN.Eleven.Monopoly.GameManager.NormalizeLength(mGame.mPlayers[ID].mName, 7) + " gives up.", mGame.mPlayers[ID].mColor);

        if (IsOnlyPlayer())
        {
            Debugger.Log("IsOnlyPlayer", Debugger.AuctionEvent);
            // With one player left and no bids yet, that player gets a turn, or folds at once if
            // they can't afford the minimum, which leads to cancellation. If bids exist, the
            // highest live bidder wins.
            if (GetHighestAmount() == 0)
            {
                Debugger.Log("Only player left in the auction", Debugger.AuctionEvent);
                if (mCurrentBidSessionID == ID)
                {
                    HandleNextBidder();
                }
                int OnlyID = GetOnlyPlayer();

                if (mGame.mPlayers[OnlyID].mMoney < mCurrentBidAmount)
                {
                    Debugger.Log("OnPlayer Automatic Fold", Debugger.AuctionEvent);
                    OnPlayerFolded(OnlyID);
                }
                else
                {
                    Debugger.Log("OnBidSession called", Debugger.AuctionEvent);
                    OnBidSession();
                }
            }
            else
            {
                Debugger.Log("OnAuctionEnded", Debugger.AuctionEvent);
                OnAuctionEnded(GetHighestID());
            }
        }
        else if (!IsOnlyPlayer() && !AllPlayersFolded())
        {
            Debugger.Log("!IsOnlyPlayer && !AllPlayersFolded", Debugger.AuctionEvent);
            // The turn moves on only if the player who folded was the one bidding.
            if (mCurrentBidSessionID == ID)
            {
                HandleNextBidder();
            }

            OnBidSession();
        }
        else if(AllPlayersFolded() && GetHighestAmount() == 0)
        {
            OnAuctionEnded(-1);
        }

        if (OnJobComplete != null)
        {
            OnJobComplete();
        }
    }

    bool AllPlayersFolded()
    {
        int notFolded = 0;
        for (int i = 0; i < mGame.mPlayerCount; i++)
        {
            if (!mAuctionPlayers[i].folded)
            {
                notFolded++;
            }
        }
        return notFolded == 0;
    }

    bool IsOnlyPlayer()
    {
        int notFolded = 0;
        for (int i = 0; i < mGame.mPlayerCount; i++)
        {
            if (!mAuctionPlayers[i].folded)
            {
                notFolded++;
            }
        }
        return notFolded == 1;
    }

    /// <summary>
    /// First player still in, or 0 when everyone has folded.
    /// </summary>
    int GetOnlyPlayer()
    {
        for (int i = 0; i < mGame.mPlayerCount; i++)
        {
            if (!mAuctionPlayers[i].folded)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// ID -1 cancels the auction; otherwise the winner is sent to the game manager.
    /// </summary>
    void OnAuctionEnded(int ID)
    {
        Debug.Log("OnAuctionEnded: " + ID);
        if (ID != -1)
        {
            // Online, only the master client reports the winner, so AuctionWon is issued from a
            // single client.
            if ((mGame.IsOnlineMultiplayer() && mGame.mPhoton.IsMasterClient()) || mGame.IsSingleplayer() || mGame.IsLocalMultiplayer())
            {
                mGame.mPlayers[ID].ToggleAuctionMode(false);
                mGame.AuctionWon(mAuctionPlayers[ID].bidMoney, ID);
            }
        }
        else
        {
            CreateLog("Auction cancelled.", Color.grey);
            mActivePlayerBiddingLabel.text = string.Empty;
            ToggleBidButton(false);
            ToggleFoldButton(false);

            // Cancellation is reported to the game manager after two seconds.
            StartCoroutine(CancelledAuctionRoutine());
        }
    }

    /// <summary>
    /// Shows the winner's entry with its two extra children enabled, locks the buttons, and hands
    /// over to OnAuctionComplete after two seconds.
    /// </summary>
    public void OnAuctionWon(int money, int ID, GARTAREN.Eleven.Monopoly.AuctionComplete OnAuctionComplete, GARTAREN.Eleven.Monopoly.JobQueueComplete OnJobComplete)
    {
        mActivePlayerBiddingLabel.text = string.Empty;
        Transform logTransform = CreateLog(mGame.mPlayers[ID].mName + " won.", mGame.mPlayers[ID].mColor).transform;
        logTransform.GetChild(2).gameObject.SetActive(true);
        logTransform.GetChild(3).gameObject.SetActive(true);
        ToggleBidButton(false);
        ToggleFoldButton(false);

        StartCoroutine(CloseAuctionRoutine(OnAuctionComplete, OnJobComplete, ID, money));

        if (mGame.IsLocalMultiplayer())
        {
            // Repeats HandleLocalPlayer until the local player is the auction starter again.
            while (mGame.GetLocalID() != mAuctionStartPlayerID)
            {
                mGame.HandleLocalPlayer();
            }
        }
    }

    /// <summary>
    /// Keeps the result on screen for two seconds before passing on the callback, winner and price.
    /// </summary>
    IEnumerator CloseAuctionRoutine(GARTAREN.Eleven.Monopoly.AuctionComplete OnAuctionComplete, GARTAREN.Eleven.Monopoly.JobQueueComplete OnJobComplete, int ID, int money)
    {
        yield return new WaitForSeconds(2.0f);

        Debugger.Log("CloseAuctionRoutinue: " + OnJobComplete, Debugger.AuctionEvent);

        if (OnAuctionComplete != null)
        {
            OnAuctionComplete(OnJobComplete, ID, money);
        }
    }

    IEnumerator CancelledAuctionRoutine()
    {
        yield return new WaitForSeconds(2.0f);
        mGame.AuctionCancelled();
    }

    /// <summary>
    /// Shows the seconds left in the bid round.
    /// </summary>
    public void ReflectAuctionTimeChanges(int timer)
    {
        mBidTimerLabel.text = "<size=20>Bid round ends in </size>" + (timer.ToString());
    }
}
