/*
 * Fills in one player's entry on the end-of-game screen: SetProperties writes the standing circle
 * colour, standing text and colour, picture, name tab colour and name into the linked UI elements,
 * and shows the local-player marker only when isLocalPlayer is true.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EndGamePlayerProfileHandler : MonoBehaviour
{
    public Image mStandingCircle;
    public TextMeshProUGUI mStandingLabel;
    public Image mProfilePicture;
    public GameObject mLocalPlayerIndicator;
    public Image mNameTab;
    public TextMeshProUGUI mNameLabel;

    public void SetProperties(Color circleColor, string standing, Color standingColor, Sprite picture, bool isLocalPlayer, Color playerColor, string name)
    {
        mStandingCircle.color = circleColor;
        mStandingLabel.text = standing;
        mStandingLabel.color = standingColor;
        mProfilePicture.sprite = picture;
        mLocalPlayerIndicator.SetActive(isLocalPlayer);
        mNameTab.color = playerColor;
        mNameLabel.text = name;
    }
}
