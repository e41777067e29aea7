/*
 * Holds the description label and the circle and text colours for first, second, third and other
 * standings; it has no behaviour of its own.
 */
using UnityEngine;
using TMPro;

public class LostGameController : MonoBehaviour
{
    public TextMeshProUGUI mDescription;

    public Color m1stPlaceCircleColor;
    public Color m1stPlaceStandingColor;
    public Color m2ndPlaceCircleColor;
    public Color m2ndPlaceStandingColor;
    public Color m3rdPlaceCircleColor;
    public Color m3rdPlaceStandingColor;
    public Color mOtherPlaceCircleColor;
    public Color mOtherPlaceStandingColor;
}
