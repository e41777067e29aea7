// Stand-in for the game's ad plug-in (interstitial and native ads): it shows nothing, and
// AdHelper.instance stays null unless a scene creates one.
using UnityEngine;

public class AdHelper : MonoBehaviour
{
    public static AdHelper instance;

    public void ShowInterstitial() { }
    public void HideNativeAd() { }
}
