/*
 * Serializable group of GameObject references for the action buttons. Unity can show it as one
 * nested block in the Inspector, so each button can be assigned there.
 */
using UnityEngine;

namespace GARTAREN.Eleven.Monopoly
{
	[System.Serializable]
	public class Options
	{
		public GameObject mBuySiteButton;
		public GameObject mBuyStationButton;
		public GameObject mBuyUtilityButton;
		public GameObject mAuctionButton;
		public GameObject mPayFineButton;
		public GameObject mTakeAChance;
		public GameObject mPay100FineButton;
		public GameObject mUseCardButton;
		public GameObject mRollForDouble;
		public GameObject mRedeemAllMortgagedTiles;
		public GameObject mKeepItMortgaged;
		public GameObject mDeclareBankruptcy;
		public GameObject mRepayDebt;
		public GameObject mTurnComplete;
	}
}
