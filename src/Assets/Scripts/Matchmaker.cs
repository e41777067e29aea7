/*
 * Times matchmaking and fills in the waiting screen's profiles. StartFindingMatch stops any
 * running FindingMatch before it starts one, so only one timer runs. Unless StopFindingMatch comes
 * first, mGame.OnExceededTimeToFindPlayers runs after mTimeToFindPlayers seconds.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GARTAREN.Eleven.Monopoly
{
    public class Matchmaker : MonoBehaviour
    {
        public GameManager mGame;
        public float mTimeToFindPlayers;
        public TextMeshProUGUI mLocalProfileName;
        public Image mLocalProfilePicture;
        public TextMeshProUGUI[] mRemoteProfileNames;
        public ProfileController[] mRemoteProfileControllers;

        public void StartFindingMatch()
        {
            StopCoroutine("FindingMatch");
            StartCoroutine("FindingMatch");
        }

        public void StopFindingMatch()
        {
            StopCoroutine("FindingMatch");
        }

        IEnumerator FindingMatch()
        {
            yield return new WaitForSeconds(mTimeToFindPlayers);
            mGame.OnExceededTimeToFindPlayers();
        }

        /// <summary>
        /// Shows the local name and photo, then shows only the remote slots whose index is below
        /// count. It calls PlayerLeft and writes a "?" name on every slot; with count 2 and four
        /// slots, slots 0 and 1 show.
        /// </summary>
        public void LoadFindingMatchProfiles(int count, string name, Sprite photo)
        {
            mLocalProfileName.text = name;
            mLocalProfilePicture.sprite = photo;

            for (int i = 0; i < mRemoteProfileControllers.Length; i++)
            {
                mRemoteProfileControllers[i].gameObject.SetActive(i < count);
                mRemoteProfileControllers[i].PlayerLeft();
                mRemoteProfileNames[i].text = "?";
            }
        }
    }
}
