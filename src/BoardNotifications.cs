/*
 * Holds plain serializable groups of scene references that other game code reads from. BoardUI
 * gathers the board's windows, buttons, labels and container transforms; AuctionHouse, for one,
 * returns a displaced card to mBankCardList. BoardNotifications lists the kinds of board events
 * and a NotificationController for each on-screen notification.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GARTAREN.Eleven.Monopoly
{
    /// <summary>
    /// Serializable lets Unity save and edit this nested plain class inside a component's
    /// inspector.
    /// </summary>
    [Serializable]
    public class BoardUI
    {
        public TextMeshProUGUI mTipLabel;

        public RectTransform mBoardRectTransform;
        public GameObject mLogWindow;
        public GameObject mTradeOfferWindow;
        public GameObject mTradeDecisionWindow;
        public GameObject mPlayerCardsWindow;
        public GameObject mAuctionHouseWindow;
        public GameObject mForSaleWindow;
        public GameObject mMortgageWindow;
        public GameObject mRedeemWindow;
        public GameObject mPayOrTakeChanceWindow;
        public GameObject mBuildWindow;
        public GameObject mSellWindow;
        public GameObject mInJailWindow;
        public GameObject mTradedMortgagedAssetsWindow;
        public GameObject mInvalidTradeWindow;
        public GameObject mInsufficientMoneyWindow;
        public GameObject mBankruptcyOrRepayWindow;
        public GameObject mChatWindow;
        public Image mLocalPlayerIndicator;

        public Transform mHiddenParent;
        public Transform mPreviewParent;
        public Transform mForSaleParent;
        public GameObject mMenuButton;
        public Button mBuildButton;
        public Button mSellButton;
        public Button mMortgageButton;
        public Button mRedeemButton;
        public Button mTradeButton;
        public Button mLogButton;
        public Button mChatButton;
        public GameObject mRollObject;
        public Image mInJailPiece;

        public Image mTradedMortgagePiece;
        public Image mTradedMortgageNameTab;
        public TextMeshProUGUI mTradedMortgageNameLabel;
        public TextMeshProUGUI mTradedMortgageCostLabel;

        public GameObject mInitGameScreen;
        public TextMeshProUGUI mInitLoadingText;

        public GameObject mCommuntyCards;
        public GameObject mChanceCards;

        public GameObject mDiceVFX;

        public TextMeshProUGUI mForSaleCost;
        public GameObject mForSaleOtherOverlay;

        public Transform mBoardBackgroundTransform;
        /// <summary>
        /// Container for bank-owned cards; AuctionHouse moves a card from an earlier auction back
        /// here.
        /// </summary>
        public Transform mBankCardList;
    }

    [Serializable]
    public class BoardNotifications
    {
        /// <summary>
        /// Kinds of board events; the values don't match the fields one to one, since Salary has no
        /// field and mChance and mCommunityChest have no value.
        /// </summary>
        public enum NotificationType
        {
            BoughtSite,
            PaidRent,
            PaidOffDebt,
            Overspeeding,
            GoToJail,
            JustVisiting,
            PaidTax,
            Salary,
            TradeAccepted,
            TradeDeclined,
            ReachedJail,
            Paid100Fine,
            UseCard,
            DeclaredBankruptcy,
            Disconnected,
            TimedOut,
            KickedOut,
            LeftGame,
            Traded
        }

        /// <summary>
        /// Each field references a separate notification object.
        /// </summary>
        public NotificationController mBoughtSite;
        public NotificationController mPaidRent;
        public NotificationController mChance;
        public NotificationController mCommunityChest;
        public NotificationController mPaidOffDebt;
        public NotificationController mOverspeeding;
        public NotificationController mGoToJail;
        public NotificationController mJustVisiting;
        public NotificationController mPaidTax;
        public NotificationController mPaid100Fine;
        public NotificationController mUseCard;
        public NotificationController mBankruptcy;
        public NotificationController mDisconnected;
        public NotificationController mTimedOut;
        public NotificationController mKickedOut;
        public NotificationController mLeftGame;
        public NotificationController mTraded;
    }
}
