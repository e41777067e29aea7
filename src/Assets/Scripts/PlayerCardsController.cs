/*
 * Clones a card prefab as a child of this object's transform and returns the clone.
 */
using UnityEngine;

namespace GARTAREN.Eleven.Monopoly
{
    public class PlayerCardsController : MonoBehaviour
    {
        public GameObject GenerateCard(GameObject cardPrefab)
        {
            return Instantiate(cardPrefab, transform);
        }
    }
}
