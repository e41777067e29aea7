/*
 * Runs the win screen. The background, the win clip and both confetti clips start together, and
 * the sun-ray clip stays hidden until the win clip raises its stop event.
 */
using UnityEngine;
using TMPro;
using FTRuntime;

public class WonGameController : MonoBehaviour
{
    public SwfClipController mBackgroundVFX;
    public SwfClipController mYouWonVFX;
    public SwfClipController mConfetti1;
    public SwfClipController mConfetti2;
    public SwfClipController mSunrayVFX;

    public TextMeshProUGUI mDescription;

    public Color m1stPlaceCircleColor;
    public Color m1stPlaceStandingColor;
    public Color m2ndPlaceCircleColor;
    public Color m2ndPlaceStandingColor;
    public Color m3rdPlaceCircleColor;
    public Color m3rdPlaceStandingColor;
    public Color mOtherPlaceCircleColor;
    public Color mOtherPlaceStandingColor;

    // Use this for initialization
    void Start ()
    {
        mBackgroundVFX.Play(true);

        mSunrayVFX.gameObject.SetActive(false);

        mYouWonVFX.OnStopPlayingEvent += OnVFXComplete;
        mYouWonVFX.Play(true);

        mConfetti1.Play(true);
        mConfetti2.Play(true);
    }

    /// <summary>
    /// Runs each time the win clip raises its stop event; it shows and plays the sun rays.
    /// </summary>
    private void OnVFXComplete(SwfClipController clip)
    {
        mSunrayVFX.gameObject.SetActive(true);
        mSunrayVFX.Play(true);
    }
}
