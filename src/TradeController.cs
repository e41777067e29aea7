/*
 * Drives the trade screen in two roles: building an offer from the local player to another player,
 * and showing a received offer to accept or decline. When building, the local player is the
 * initiator and the decider is chosen by cycling through players who are not bankrupt. Each
 * player's tradable cards are moved into two scroll contents. Picked cards collect in the traded
 * lists through the public add and remove callbacks, and money comes from two sliders mirrored by
 * input fields. OnOffer checks both sides and hands everything to the game manager.
 * OnLoadTradeOffer fills the same fields from parameters, so accept and decline can send them
 * back.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using GARTAREN.Eleven.Monopoly;

public class TradeController : MonoBehaviour
{
    public GameManager mGame;
    public Slider mSendMoneySlider;
    public Slider mAskMoneySlider;

    public TextMeshProUGUI mInitiatorNameLabel;
    public TextMeshProUGUI mDeciderNameLabel;

    public TextMeshProUGUI mInitiatorTotalMoneyLabel;
    public TextMeshProUGUI mDeciderTotalMoneyLabel;

    /// <summary>
    /// Whole amounts last read from the sliders or fields. OnOffer sends these values.
    /// </summary>
    private int mInitiatorSliderValue = 0;
    private int mDeciderSliderValue = 0;

    /// <summary>
    /// Each player's money, cached when a trade loads. It sets the slider maxima and the total
    /// money labels.
    /// </summary>
    private int mInitiatorMoney;
    private int mDeciderMoney;

    public Transform mInitiatorCardContent;

    public Transform mDeciderCardContent;

    private int mInitiatorPlayerID;
    private int mDeciderPlayerID;

    public GameObject mInitiatorHasNoCards;
    public GameObject mDeciderHasNoCards;

    public GameObject mInitiatorCardContentObject;
    public GameObject mDeciderCardContentObject;

    public TextMeshProUGUI mInitiatorCardsTradedLabel;
    public TextMeshProUGUI mDeciderCardsTradedLabel;

    public Image mInitiatorNameTag;
    public Image mDeciderNameTag;

    /// <summary>
    /// Cards picked so far. Every load replaces these lists, and OnLoadTradeOffer uses the caller's
    /// own lists.
    /// </summary>
    public List<Card> mInitiatorCardsTraded = new List<Card>();
    public List<Card> mDeciderCardsTraded = new List<Card>();

    /// <summary>
    /// Amounts from a received offer, used by accept and by the money summary.
    /// </summary>
    private int mInitiatorAmount;
    private int mDeciderAmount;

    public GameObject mLeftArrowObject;
    public GameObject mRightArrowObject;

    /// <summary>
    /// Parent that holds cards taken out of both contents, so the contents can be refilled from
    /// empty.
    /// </summary>
    public Transform mHiddenTransform;

    public TextMeshProUGUI mAddOrRemoveLabel;

    public TMP_InputField mSendInputField;
    public TextMeshProUGUI mSendTextLabel;
    public TMP_InputField mAskInputField;
    public TextMeshProUGUI mAskTextLabel;

    private Vector3 mVectOne = new Vector3(1, 1, 1);
    /// <summary>
    /// Scale passed to Card.SetParent for every card placed in a trade content.
    /// </summary>
    private Vector3 mVectTwo = new Vector3(2, 2, 2);

    private Color mAddColor = new Color(0.16f, 0.59f, 0.10f);
    private Color mRemoveColor = new Color(0.92f, 0.04f, 0.04f);

    public GameObject mSelectSendMoneyObject;
    public GameObject mSelectAskMoneyObject;

    public TextMeshProUGUI mSendOrAskText;
    public TextMeshProUGUI mSendOrAskValue;

    /// <summary>
    /// Which money direction is open. Editing the other field switches it, and that switch zeroes
    /// both amounts.
    /// </summary>
    private bool mIsSending = true;

    /// <summary>
    /// Makes the local player the initiator and the next seat the decider, wrapping past the last
    /// seat; with 4 players, local ID 3 gives decider 0. When only two players are not bankrupt,
    /// the arrows are hidden, since there is no one else to cycle to. The screen opens in send
    /// mode, and a bankrupt default decider is skipped.
    /// </summary>
    public void LoadIntialTrade()
    {
        mInitiatorPlayerID = mGame.GetLocalID();
        mDeciderPlayerID = mGame.GetLocalID() + 1;

        if(mDeciderPlayerID == mGame.mPlayerCount)
        {
            mDeciderPlayerID = 0;
        }

        mInitiatorCardsTraded = new List<Card>();
        mDeciderCardsTraded = new List<Card>();
        mSendMoneySlider.value = 0;
        mAskMoneySlider.value = 0;

        int size = mGame.mPlayerCount;
        int playersInGame = 0;
        for (int i = 0; i < size; i++)
        {
            if(!mGame.mPlayers[i].mIsBankrupt)
            {
                playersInGame++;
            }
        }

        if (playersInGame == 2)
        {
            mLeftArrowObject.SetActive(false);
            mRightArrowObject.SetActive(false);
        }

        LoadProfiles();
        LoadTradeProperties(mInitiatorPlayerID, mDeciderPlayerID);

        // Must follow LoadTradeProperties, which reads mInitiatorMoney.
        mInitiatorTotalMoneyLabel.text = MonopolyConstants.Currency + mInitiatorMoney;
        OnSelectSendMoney();

        if(mGame.mPlayers[mDeciderPlayerID].mIsBankrupt)
        {
            LoadNextTrade();
        }
    }

    /// <summary>
    /// Moves the decider forward modulo the player count, then one seat further if it lands on the
    /// initiator. With 4 players and initiator 1, decider 0 goes to 1 and then to 2. The method
    /// calls itself while the decider is bankrupt, reloading the columns and playing the tap sound
    /// on each step.
    /// </summary>
    public void LoadNextTrade()
    {
        AudioManager.instance.PlayButtonTap();
        mDeciderPlayerID++;
        mDeciderPlayerID = mDeciderPlayerID % mGame.mPlayerCount;

        if(mDeciderPlayerID == mInitiatorPlayerID)
        {
            mDeciderPlayerID++;
            mDeciderPlayerID = mDeciderPlayerID % mGame.mPlayerCount;
        }

        LoadProfiles();
        LoadTradeProperties(mInitiatorPlayerID, mDeciderPlayerID);

        if (mGame.mPlayers[mDeciderPlayerID].mIsBankrupt)
        {
            LoadNextTrade();
        }
    }

    /// <summary>
    /// Moves the decider back, wrapping -1 to the last seat. If that lands on the initiator, it
    /// steps back once more. For initiator 0 the value is first raised to the player count, so the
    /// decrement gives the last seat: with 4 players, decider 1 goes to 0, then 4, then 3. Bankrupt
    /// players are skipped the same way as in LoadNextTrade.
    /// </summary>
    public void LoadPreviousTrade()
    {
        AudioManager.instance.PlayButtonTap();
        mDeciderPlayerID--;

        if (mDeciderPlayerID == -1)
        {
            mDeciderPlayerID = mGame.mPlayerCount - 1;
        }

        if (mDeciderPlayerID == mInitiatorPlayerID)
        {
            if(mDeciderPlayerID == 0)
            {
                mDeciderPlayerID = mGame.mPlayerCount;
            }

            mDeciderPlayerID--;
            mDeciderPlayerID = Mathf.Abs(mDeciderPlayerID);
            mDeciderPlayerID = mDeciderPlayerID % mGame.mPlayerCount;
        }

        LoadProfiles();
        LoadTradeProperties(mInitiatorPlayerID, mDeciderPlayerID);

        if (mGame.mPlayers[mDeciderPlayerID].mIsBankrupt)
        {
            LoadPreviousTrade();
        }
    }

    private void LoadProfiles()
    {
        mInitiatorNameTag.color = mGame.mPlayers[mInitiatorPlayerID].mColor;
        mDeciderNameTag.color = mGame.mPlayers[mDeciderPlayerID].mColor;
    }

    /// <summary>
    /// Collects the children first and moves them afterwards. Reparenting during the index loop
    /// would shift childCount and the indices.
    /// </summary>
    private void ResetCardList()
    {
        Debug.Log("ResetCardList");

        List<Transform> transList = new List<Transform>();
        int size = mInitiatorCardContent.childCount;

        for (int i = 0; i < size; i++)
        {
            transList.Add(mInitiatorCardContent.GetChild(i));
        }

        for (int i = 0; i < size; i++)
        {
            transList[i].parent = mHiddenTransform;
        }

        transList = new List<Transform>();
        size = mDeciderCardContent.childCount;

        for (int i = 0; i < size; i++)
        {
            transList.Add(mDeciderCardContent.GetChild(i));
        }

        for (int i = 0; i < size; i++)
        {
            transList[i].parent = mHiddenTransform;
        }
    }

    /// <summary>
    /// Refreshes both columns for one pair. It reads names and money, empties both contents and
    /// picked lists, and moves each player's tradable cards in. Then it updates the empty panels,
    /// slider limits and counters, and zeroes both sliders. HandleCards and the counters read
    /// childCount, so they must run after LoadPlayerCardList.
    /// </summary>
    private void LoadTradeProperties(int initiatorID, int deciderID)
    {
        Debug.Log("Load Trade Properties: initiatorID - " + initiatorID + "; deciderID: " + deciderID);

        mInitiatorMoney = mGame.mPlayers[initiatorID].mMoney;
        mInitiatorNameLabel.text = mGame.mPlayers[initiatorID].mName + " OFFERS";
        mDeciderMoney = mGame.mPlayers[deciderID].mMoney;
        mDeciderNameLabel.text = mGame.mPlayers[deciderID].mName;

        ResetCardList();
        mInitiatorCardsTraded = new List<Card>();
        mDeciderCardsTraded = new List<Card>();

        LoadPlayerCardList(initiatorID , mInitiatorCardContent);
        LoadPlayerCardList(deciderID , mDeciderCardContent);

        HandleCards();
        HandlePlayerSlider();

        mInitiatorCardsTradedLabel.text = "YOUR CARDS " + mInitiatorCardsTraded.Count + "/" + mInitiatorCardContent.childCount;
        mDeciderCardsTradedLabel.text = "OPPN. CARDS " + mDeciderCardsTraded.Count + "/" + mDeciderCardContent.childCount;

        mSendMoneySlider.value = 0;
        mAskMoneySlider.value = 0;
        // Both handlers run, so the shared add/remove label ends on the ask side with "+".
        OnSlider1Change();
        OnSlider2Change();
    }

    /// <summary>
    /// An empty content gets its scroll disabled and its no-cards panel shown; otherwise the
    /// reverse.
    /// </summary>
    private void HandleCards()
    {
        if (mInitiatorCardContent.childCount == 0)
        {
            mInitiatorCardContentObject.GetComponent<ScrollRect>().enabled = false;
            mInitiatorHasNoCards.SetActive(true);
        }
        else
        {
            mInitiatorHasNoCards.SetActive(false);
            mInitiatorCardContentObject.GetComponent<ScrollRect>().enabled = true;
        }

        if (mDeciderCardContent.childCount == 0)
        {
            mDeciderCardContentObject.GetComponent<ScrollRect>().enabled = false;
            mDeciderHasNoCards.SetActive(true);
        }
        else
        {
            mDeciderHasNoCards.SetActive(false);
            mDeciderCardContentObject.GetComponent<ScrollRect>().enabled = true;
        }
    }
    
    /// <summary>
    /// Caps each slider at that player's money, treating negative money as 0. A cap of 0 also locks
    /// the matching input field, so a decider at -50 gets max 0 and a locked ask field.
    /// </summary>
    private void HandlePlayerSlider()
    {
        mSendMoneySlider.maxValue = (mInitiatorMoney >= 0 ? mInitiatorMoney : 0);
        mAskMoneySlider.maxValue = (mDeciderMoney >= 0 ? mDeciderMoney : 0);
        mSendMoneySlider.minValue = 0;
        mAskMoneySlider.minValue = 0;

        if (mSendMoneySlider.maxValue == 0)
        {
            mSendInputField.interactable = false;
        }
        else
        {
            mSendInputField.interactable = true;
        }

        if (mAskMoneySlider.maxValue == 0)
        {
            mAskInputField.interactable = false;
        }
        else
        {
            mAskInputField.interactable = true;
        }

        OnSlider1Change();
        OnSlider2Change();
    }

    /// <summary>
    /// Walks the first GetOwnedCards() entries of mOwnedCards. A card is placed only if it is in
    /// play or mortgaged and also tradable. Both trade markers are cleared on every card walked,
    /// placed or not.
    /// </summary>
    private void LoadPlayerCardList(int ID , Transform trans)
    {
        int cardsCount = mGame.mPlayers[ID].GetOwnedCards();

        for (int i = 0; i < cardsCount; i++)
        {
            Card c = mGame.mPlayers[ID].mOwnedCards[i];

            if(c.IsCardInPlay() || c.IsCardInMortgage())
            {
                if (c.IsTradable())
                {
                    c.SetParent(trans, mVectTwo);
                }
            }

            c.inComingTrade.SetActive(false);
            c.outGoingTrade.SetActive(false);
        }
    }

    /// <summary>
    /// Mirrors the send slider into its field and label, leaving both blank at 0. The amount is
    /// shown as a red deduction, so 150 gives "-", then the currency, then 150.
    /// </summary>
    public void OnSlider1Change()
    {
        mInitiatorSliderValue = (int)mSendMoneySlider.value;

        if(mInitiatorSliderValue != 0)
        {
            mSendInputField.text = string.Empty + mInitiatorSliderValue;
            mSendTextLabel.text = MonopolyConstants.Currency + mInitiatorSliderValue;
        }
        else
        {
            mSendInputField.text = string.Empty;
            mSendTextLabel.text = string.Empty;
        }

        mAddOrRemoveLabel.text = "-" + MonopolyConstants.Currency + mInitiatorSliderValue;
        mAddOrRemoveLabel.color = mRemoveColor;
    }

    /// <summary>
    /// Same as the send side, but for the ask slider, shown as a green "+" amount.
    /// </summary>
    public void OnSlider2Change()
    {
        mDeciderSliderValue = (int)mAskMoneySlider.value;

        if (mDeciderSliderValue != 0)
        {
            mAskInputField.text = string.Empty + mDeciderSliderValue;
            mAskTextLabel.text = MonopolyConstants.Currency + mDeciderSliderValue;
        }
        else
        {
            mAskInputField.text = string.Empty;
            mAskTextLabel.text = string.Empty;
        }

        mAddOrRemoveLabel.text = "+" + MonopolyConstants.Currency + mDeciderSliderValue;
        mAddOrRemoveLabel.color = mAddColor;
    }

    public void OnCancelTrade()
    {
        mGame.OnCancelTrade();
    }

    public void OnAddToOutgoingList(Card card)
    {
        mInitiatorCardsTraded.Add(card);
        UpdateInitiatorListInfo();
    }

    public void OnRemoveFromOutgoingList(Card card)
    {
        mInitiatorCardsTraded.Remove(card);
        UpdateInitiatorListInfo();
    }

    public void OnAddToIncomingList(Card card)
    {
        mDeciderCardsTraded.Add(card);
        UpdateDeciderListInfo();
    }

    public void OnRemoveFromIncomingList(Card card)
    {
        mDeciderCardsTraded.Remove(card);
        UpdateDeciderListInfo();
    }

    private void UpdateInitiatorListInfo()
    {
        mInitiatorCardsTradedLabel.text = "YOUR CARDS " + mInitiatorCardsTraded.Count + "/" + mInitiatorCardContent.childCount;
    }

    private void UpdateDeciderListInfo()
    {
        mDeciderCardsTradedLabel.text = "OPPN. CARDS " + mDeciderCardsTraded.Count + "/" + mDeciderCardContent.childCount;
    }

    /// <summary>
    /// Three cases are rejected. The first two are one side giving nothing (no cards and zero
    /// money) while the other side gives something. The third is neither side picking a card,
    /// whatever the money. So 100 offered for 50 with no cards is invalid, and so is an empty
    /// offer. The argument order matches OnLoadTradeOffer's parameters.
    /// </summary>
    public void OnOffer()
    {
        AudioManager.instance.PlayButtonTap();
        if((mInitiatorCardsTraded.Count == 0) && (mInitiatorSliderValue == 0) && ((mDeciderCardsTraded.Count > 0) || (mDeciderSliderValue > 0)))
        {
            mGame.InvalidTrade();
        }
        else if((mDeciderCardsTraded.Count == 0) && (mDeciderSliderValue == 0) && ((mInitiatorCardsTraded.Count > 0) || (mInitiatorSliderValue > 0)))
        {
            mGame.InvalidTrade();
        }
        else if((mInitiatorCardsTraded.Count == 0) && (mDeciderCardsTraded.Count == 0))
        {
            mGame.InvalidTrade();
        }
        else
        {
            mGame.OfferTrade(mInitiatorPlayerID, mDeciderCardsTraded, mInitiatorSliderValue, mDeciderPlayerID, mInitiatorCardsTraded, mDeciderSliderValue);
        }
    }

    /// <summary>
    /// Shows a received offer. The given lists become the traded lists themselves, so accept and
    /// decline pass the same lists back. Cards are placed without the tradability filter used when
    /// building. Only one money line is shown: RECEIVE with the initiator's amount if it is
    /// non-zero, otherwise SEND with the decider's amount, otherwise SEND 0.
    /// </summary>
    public void OnLoadTradeOffer(int initiatorID,
        List<Card> deciderCards, int initiatorMoney,
        int deciderID, List<Card> initiatorCards, int deciderMoney)
    {
        // Reset Column
        mInitiatorMoney = mGame.mPlayers[initiatorID].mMoney;
        mInitiatorNameLabel.text = mGame.mPlayers[initiatorID].mName;
        mDeciderMoney = mGame.mPlayers[deciderID].mMoney;
        mDeciderNameLabel.text = mGame.mPlayers[deciderID].mName;

        mInitiatorNameTag.color = mGame.mPlayers[initiatorID].mColor;
        mDeciderNameTag.color = mGame.mPlayers[deciderID].mColor;

        ResetCardList();
        mInitiatorCardsTraded = initiatorCards;
        mDeciderCardsTraded = deciderCards;

        Debug.Log("Step 1");

        int size = initiatorCards.Count;

        if (size == 0)
        {
            mInitiatorHasNoCards.SetActive(true);
        }
        else
        {
            mInitiatorHasNoCards.SetActive(false);
            for (int i = 0; i < size; i++)
            {
                initiatorCards[i].SetParent(mInitiatorCardContent, mVectTwo);
            }
        }

        size = deciderCards.Count;

        if (size == 0)
        {
            mDeciderHasNoCards.SetActive(true);
        }
        else
        {
            mDeciderHasNoCards.SetActive(false);
            for (int i = 0; i < size; i++)
            {
                deciderCards[i].SetParent(mDeciderCardContent, mVectTwo);
            }
        }

        mInitiatorAmount = initiatorMoney;
        mDeciderAmount = deciderMoney;

        mInitiatorPlayerID = initiatorID;
        mDeciderPlayerID = deciderID;

        mInitiatorTotalMoneyLabel.text = MonopolyConstants.Currency + mInitiatorMoney;
        mDeciderTotalMoneyLabel.text = MonopolyConstants.Currency + mDeciderMoney;

        // The labels are swapped compared with building, because the viewer here is the decider.
        mDeciderCardsTradedLabel.text = "YOUR CARDS " + deciderCards.Count + "/" + mDeciderCardContent.childCount;
        mInitiatorCardsTradedLabel.text = "OPPN. CARDS " + initiatorCards.Count + "/" + mInitiatorCardContent.childCount;

        if(mInitiatorAmount != 0)
        {
            LoadTradeMoneyDetails(mInitiatorAmount, "RECEIVE");
        }
        else if(mDeciderAmount != 0)
        {
            LoadTradeMoneyDetails(mDeciderAmount, "SEND");
        }
        else
        {
            LoadTradeMoneyDetails(mInitiatorAmount, "SEND");
        }
    }

    /// <summary>
    /// Uses the amounts stored by OnLoadTradeOffer, not the sliders, so it must follow that call.
    /// </summary>
    public void OnAcceptTradeOffer()
    {
        AudioManager.instance.PlayButtonTap();
        mGame.AcceptTrade(mDeciderCardsTraded, mInitiatorAmount, 
           mInitiatorPlayerID,mInitiatorCardsTraded, mDeciderAmount, mDeciderPlayerID);
    }

    /// <summary>
    /// Returns both card lists and both IDs to the game manager; no amounts are passed.
    /// </summary>
    public void OnDeclineTradeOffer()
    {
        AudioManager.instance.PlayButtonTap();
        mGame.DeclineTrade(mDeciderCardsTraded, 
            mInitiatorCardsTraded, 
            mInitiatorPlayerID, mDeciderPlayerID);
    }

    /// <summary>
    /// Unity's Slider clamps an assigned value to its range, and OnSlider1Change reads it back. At
    /// 0, a decrease gives -1, the slider clamps it to 0, and the stored amount is 0 again.
    /// </summary>
    public void OnIncreaseSendAmount()
    {
        mInitiatorSliderValue++;
        mSendMoneySlider.value = mInitiatorSliderValue;
        OnSlider1Change();
    }

    public void OnDecreaseSendAmount()
    {
        mInitiatorSliderValue--;
        mSendMoneySlider.value = mInitiatorSliderValue;
        OnSlider1Change();
    }

    public void OnIncreaseRequestAmount()
    {
        mDeciderSliderValue++;
        mAskMoneySlider.value = mDeciderSliderValue;
        OnSlider2Change();
    }

    public void OnDecreaseRequestAmount()
    {
        mDeciderSliderValue--;
        mAskMoneySlider.value = mDeciderSliderValue;
        OnSlider2Change();
    }

    /// <summary>
    /// Opens send mode first if ask mode was open, which zeroes both amounts. A typed value above
    /// the initiator's live money is rewritten to that money, so 500 typed against 300 becomes
    /// "300". The text is then parsed, with empty text counting as 0, and drives the label and the
    /// slider.
    /// </summary>
    public void OnEditSendField()
    {
        if(!mIsSending)
        {
            OnSelectSendMoney();
        }

        if(mInitiatorSliderValue > mGame.mPlayers[mInitiatorPlayerID].mMoney)
        {
            mInitiatorSliderValue = mGame.mPlayers[mInitiatorPlayerID].mMoney;
        }

        if(mSendInputField.text != string.Empty)
        {
            if(int.Parse(mSendInputField.text) > mGame.mPlayers[mInitiatorPlayerID].mMoney)
            {
                mSendInputField.text = string.Empty + mGame.mPlayers[mInitiatorPlayerID].mMoney;
            }
        }


        mInitiatorSliderValue = mSendInputField.text != string.Empty ? int.Parse(mSendInputField.text) : 0;
        mSendTextLabel.text = mInitiatorSliderValue == 0 ? string.Empty : MonopolyConstants.Currency + mInitiatorSliderValue;
        mSendMoneySlider.value = mInitiatorSliderValue;

        mAddOrRemoveLabel.text = "-" + MonopolyConstants.Currency + mInitiatorSliderValue;
        mAddOrRemoveLabel.color = mRemoveColor;
    }

    /// <summary>
    /// Mirror of the send edit for the ask field: it opens ask mode, caps the value at the
    /// decider's live money, and updates the label and slider.
    /// </summary>
    public void OnEditAskField()
    {
        if(mIsSending)
        {
            OnSelectAskMoney();
        }

        if (mDeciderSliderValue >= mGame.mPlayers[mDeciderPlayerID].mMoney)
       {
           mDeciderSliderValue = mGame.mPlayers[mDeciderPlayerID].mMoney;
        }

       if(mAskInputField.text != string.Empty)
        {
            if(int.Parse(mAskInputField.text) > mGame.mPlayers[mDeciderPlayerID].mMoney)
            {
                mAskInputField.text = string.Empty + mGame.mPlayers[mDeciderPlayerID].mMoney;
            }
        }

        Debug.Log("localID: " + mInitiatorPlayerID + "; remoteID: " + mDeciderPlayerID);

        Debug.Log("mGame.RemoteID money: " + mGame.mPlayers[mDeciderPlayerID].mMoney);
        
        mDeciderSliderValue = mAskInputField.text != string.Empty ? int.Parse(mAskInputField.text) : 0;
        mAskTextLabel.text = mDeciderSliderValue == 0 ? string.Empty : MonopolyConstants.Currency + mDeciderSliderValue;
        mAskMoneySlider.value = mDeciderSliderValue;

        mAddOrRemoveLabel.text = "+" + MonopolyConstants.Currency + mDeciderSliderValue;
        mAddOrRemoveLabel.color = mAddColor;
    }

    /// <summary>
    /// Zeroing both amounts and sliders leaves money in only one direction at a time. It also plays
    /// the tap sound, including when LoadIntialTrade calls it.
    /// </summary>
    public void OnSelectSendMoney()
    {
        AudioManager.instance.PlayButtonTap();
        mIsSending = true;
        mInitiatorSliderValue = 0;
        mDeciderSliderValue = 0;
        mSendMoneySlider.value = 0;
        mAskMoneySlider.value = 0;

        SelectMoneyMode(true);
    }

    public void OnSelectAskMoney()
    {
        AudioManager.instance.PlayButtonTap();
        mIsSending = false;
        mInitiatorSliderValue = 0;
        mDeciderSliderValue = 0;
        mSendMoneySlider.value = 0;
        mAskMoneySlider.value = 0;

        SelectMoneyMode(false);
    }

    /// <summary>
    /// Exactly one of the two money panels is active.
    /// </summary>
    private void SelectMoneyMode(bool isSending)
    {
        mSelectSendMoneyObject.SetActive(isSending);
        mSelectAskMoneyObject.SetActive(!isSending);
    }

    public void LoadTradeMoneyDetails(int money, string text)
    {
        mSendOrAskText.text = text;
        mSendOrAskValue.text = MonopolyConstants.Currency + money;
    }
}
