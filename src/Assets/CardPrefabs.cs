/*
 * Groups the eight prefabs for card kinds (city, station, utilities, taxes, chance, community)
 * into one serializable object set in the inspector.
 */
using UnityEngine;

namespace GARTAREN.Eleven.Monopoly
{
	[System.Serializable]
	public class CardPrefabs
	{
		public GameObject mCityCardPrefab;
		public GameObject mStationCardPrefab;
		public GameObject mElectricCompanyPrefab;
		public GameObject mWaterworksCompanyPrefab;
		public GameObject mIncomeTaxPrefab;
		public GameObject mSuperTaxPrefab;
		public GameObject mChancePrefab;
		public GameObject mCommunityPrefab;
	}
}
