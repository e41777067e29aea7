/*
 * Groups eight serialized Card references, one for each card kind, into one object assigned in the
 * inspector.
 */
using UnityEngine;

namespace GARTAREN.Eleven.Monopoly
{
	[System.Serializable]
	public class Previews
	{
		public Card mCityCardHandler;
		public Card mStationCardHandler;
		public Card mElectricCompanyCardHandler;
		public Card mWaterworksCompanyCardHandler;
		public Card mChanceCardHandler;
		public Card mCommunityChestCardHandler;
		public Card mIncomeTaxCardHandler;
		public Card mSuperTaxCardHandler;
	}
}
