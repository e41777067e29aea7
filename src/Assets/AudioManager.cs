/*
 * Reads the music and sound-effect switches from PlayerPrefs, keeps one AudioManager alive across
 * scene loads, and plays each effect only while the effect switch is on. Awake reads both flags
 * and pushes them to the settings handler before the singleton check, so a duplicate in a newly
 * loaded scene still sets up its own settings panel. The duplicate then hands that panel to the
 * surviving instance and destroys itself. The toggle methods flip a flag, save it and refresh the
 * settings handler.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public static AudioManager instance = null;

	public AudioSource mBG;
	public AudioSource mButtonTap;
	public AudioSource mCoinExchange;
	public AudioSource mPreviewCard;
	public AudioSource mDialogBox;
	public AudioSource mRollDice;
	public AudioSource mWonGame;
	public AudioSource mLostGame;
	public AudioSource mPawnMovement;
	public AudioSource mTradeAccepted;
	public AudioSource mTradeDeclined;
	public AudioSource mBoughtSite;
	public AudioSource mBuildHouse;
	public AudioSource mMortgageProperty;
	public AudioSource mSuccess;
	public AudioSource mGoToJail;
    public AudioSource mPoliceSiren;
    public AudioSource mNewChatRecieved;
    public SettingsHandler mSettings;

    public bool mBGFlag;
    public bool mSFXFlag;

    private void Awake()
	{
        // A key that was never saved reads back as an empty string, so on first run both music and
        // effects start on.
        mBGFlag = PlayerPrefs.GetString("BGMusic") == "True" || PlayerPrefs.GetString("BGMusic") == string.Empty;
        mSFXFlag = PlayerPrefs.GetString("SfxMusic") == "True" || PlayerPrefs.GetString("SfxMusic") == string.Empty;

        // Music is silenced by disabling the AudioSource component; PlayBG does not check the flag
        // itself.
        mBG.enabled = mBGFlag;
		mSettings.SetAudioStatus( mBGFlag, mSFXFlag );

        if ( instance == null )
		{
			instance = this;
            DontDestroyOnLoad(gameObject);
        }
		else if ( instance != this )
		{
			// Later toggles on the surviving instance then update the settings panel of the scene
			// that was just loaded.
			instance.mSettings = mSettings;
			Destroy( gameObject );
		}
	}

	public void PlayBG()
	{
		mBG.Play();
	}

	public void PlayButtonTap()
	{
		// Each Play method below uses the same guard; with the flag off the call does nothing.
		if( mSFXFlag )
		{
			mButtonTap.Play();
		}
	}

	public void PlayCoinExchange()
	{
		if( mSFXFlag )
		{
			mCoinExchange.Play();
		}
	}

	public void PlayPreviewCard()
	{
		if( mSFXFlag )
		{
			mPreviewCard.Play();
		}
	}

	public void PlayDialogBox()
	{
		if( mSFXFlag )
		{
			mDialogBox.Play();
		}
	}

	public void PlayRollDice()
	{
		if( mSFXFlag )
		{
			mRollDice.Play();
		}
	}

	public void PlayWonGame()
	{
		if( mSFXFlag )
		{
			mWonGame.Play();
		}
	}

	public void PlayLostGame()
	{
		if( mSFXFlag )
		{
			mLostGame.Play();
		}
	}

	public void PlayPawnMovement()
	{
		if( mSFXFlag )
		{
			mPawnMovement.Play();
		}
	}

	public void PlayTradeAccepted()
	{
		if( mSFXFlag )
		{
			mTradeAccepted.Play();
		}
	}

	public void PlayTradeDeclined()
	{
		if( mSFXFlag )
		{
			mTradeDeclined.Play();
		}
	}

	public void PlayBoughtSite()
	{
		if( mSFXFlag )
		{
			mBoughtSite.Play();
		}
	}

	public void PlayBuildHouse()
	{
		if( mSFXFlag )
		{
			mBuildHouse.Play();
		}
	}

	public void PlayMortgageProperty()
	{
		if( mSFXFlag )
		{
			mMortgageProperty.Play();
		}
	}

	public void PlaySuccess()
	{
		if( mSFXFlag )
		{
			mSuccess.Play();
		}
	}

	public void PlayGoToJail()
	{
		if( mSFXFlag )
		{
			mGoToJail.Play();
		}
	}

    public void PlayPoliceSiren()
    {
        if (mSFXFlag)
        {
            mPoliceSiren.Play();
        }
    }

    public void PlayChatRecieved()
    {
        if (mSFXFlag)
        {
            mNewChatRecieved.Play();
        }
    }

    public void OnToggleMusic()
	{
        mBGFlag = !mBGFlag;
		mBG.enabled = mBGFlag;
        // bool.ToString gives "True" or "False", which is the form Awake compares against.
        PlayerPrefs.SetString("BGMusic", mBGFlag.ToString());
		mSettings.SetAudioStatus( mBGFlag, mSFXFlag );
    }

    public void OnToggleSFX()
	{
        mSFXFlag = !mSFXFlag;
        // Effects already playing are not stopped; only later Play calls are skipped.
        PlayerPrefs.SetString("SfxMusic", mSFXFlag.ToString());
		mSettings.SetAudioStatus( mBGFlag, mSFXFlag );
    }

}
