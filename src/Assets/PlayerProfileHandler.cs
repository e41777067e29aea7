/*
 * Drives one player's profile panel: it swaps between active and inactive looks, shows a turn fill
 * bar, raises a bankruptcy overlay with its reason, and plays earn and spend clips that hide
 * themselves when they stop. Background tint and outline colour change only under the Monopoly
 * skin, so other skins keep the colours already on the images.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FTRuntime;

public class PlayerProfileHandler : MonoBehaviour
{
	public GameObject mProfileObject;
	public Image mNameTab;
	public TextMeshProUGUI mNameLabel;
	public Image mPawnPart1;
	public Image mPawnPart2;
    public GameObject mTurnIndicator;
	public Image mTurn;
	public Image mProfilePicture;
	public TextMeshProUGUI mMoneyLabel;
	public GameObject mGameOverIndicator;
	public TextMeshProUGUI mGameOverReasonText;
	public SwfClipController mEarnedMoney;
	public SwfClipController mSpentMoney;
    /// <summary>
    /// Restores the background's full tint on becoming active, after OnInactivePlayer tinted it
    /// with colorInactive.
    /// </summary>
    private Color colorWhite = Color.white;

    public Image mBackground;
    public Image mNameTag;
    public Sprite mActiveBackgroundImage;
    public Sprite mInactiveBackgroundImage;
    public Color colorInactive;
    public Image mOutlineSprite;
    public Color mSelectedColor;
    public Color mUnselectedColor;

    public void OnBankrupt( string cause )
	{
		mGameOverIndicator.SetActive( true );
		mGameOverReasonText.text = cause;
	}

	public void OnEarningMoney()
	{
		mEarnedMoney.gameObject.SetActive( true );
		// The completion handler removes itself and hides the clip, so each play shows the clip
		// once and leaves no subscription behind.
		mEarnedMoney.OnStopPlayingEvent += EarntAnimComplete;
		mEarnedMoney.Play( true );
	}

	private void EarntAnimComplete( SwfClipController clips )
	{
		mEarnedMoney.OnStopPlayingEvent -= EarntAnimComplete;
		mEarnedMoney.gameObject.SetActive( false );
	}

	public void OnSpendingMoney()
	{
		mSpentMoney.gameObject.SetActive( true );
		// Same pattern as earning: SpendAnimComplete unsubscribes and hides the clip once it
		// raises OnStopPlayingEvent.
		mSpentMoney.OnStopPlayingEvent += SpendAnimComplete;
		mSpentMoney.Play( true );
	}

	private void SpendAnimComplete( SwfClipController clip )
	{
		mSpentMoney.OnStopPlayingEvent -= SpendAnimComplete;
		mSpentMoney.gameObject.SetActive( false );
	}

	public void OnActivePlayer()
	{
        mBackground.sprite = mActiveBackgroundImage;
        mNameTab.enabled = true;
        mTurnIndicator.SetActive(true);
        // Both state changes reset the bar to full; SetFill then lowers it in between, with Unity
        // clamping fillAmount to the 0 to 1 range.
        mTurn.fillAmount = 1;
        if (MonopolyConstants.Skin == MonopolyConstants.Skins.Monopoly)
        {
            mBackground.color = colorWhite;
            mOutlineSprite.color = mSelectedColor;
        }
	}

	public void OnInactivePlayer()
	{
        mBackground.sprite = mInactiveBackgroundImage;
        mNameTab.enabled = false;
        mTurnIndicator.SetActive(false);
        mTurn.fillAmount = 1;
        if (MonopolyConstants.Skin == MonopolyConstants.Skins.Monopoly)
        {
            mBackground.color = colorInactive;
            mOutlineSprite.color = mUnselectedColor;
        }
	}

    public void SetFill(float fill)
    {
        mTurn.fillAmount = fill;
    }

}
