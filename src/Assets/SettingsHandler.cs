/*
 * Shows the music and sound-effect on or off state by setting matching sprites on both the
 * title-screen and pause-screen icons, so the two screens agree.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsHandler : MonoBehaviour
{
	public Sprite mBGOn;
	public Sprite mBGOff;
	public Sprite mSFXOn;
	public Sprite mSFXOff;
	public Image mTitleScreen_BGStatus;
	public Image mTitleScreen_SFXStatus;
	public Image mPauseScreen_BGStatus;
	public Image mPauseScreen_SFXStatus;

    public void SetAudioStatus( bool isMusicOn, bool isSfxOn )
	{
		mTitleScreen_BGStatus.sprite = ( isMusicOn ) ? mBGOn : mBGOff;
		mPauseScreen_BGStatus.sprite = ( isMusicOn ) ? mBGOn : mBGOff;
		mTitleScreen_SFXStatus.sprite = ( isSfxOn) ? mSFXOn : mSFXOff;
		mPauseScreen_SFXStatus.sprite = ( isSfxOn) ? mSFXOn : mSFXOff;
	}
}
