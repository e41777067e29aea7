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

    public void SetAudioStatus( bool flag1, bool flag2 )
	{
		mTitleScreen_BGStatus.sprite = ( flag1 ) ? mBGOn : mBGOff;
		mPauseScreen_BGStatus.sprite = ( flag1 ) ? mBGOn : mBGOff;
		mTitleScreen_SFXStatus.sprite = ( flag2) ? mSFXOn : mSFXOff;
		mPauseScreen_SFXStatus.sprite = ( flag2) ? mSFXOn : mSFXOff;
	}
}
