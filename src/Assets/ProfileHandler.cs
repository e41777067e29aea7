/*
 * Lets the player set up a profile either as a guest, with a typed name and a picture chosen from
 * a grid built from UIManager's guest pictures, or through Facebook login, which supplies name, id
 * and photo. mIsFacebookLogin decides which path OnDoneComplete takes, and the two paths also
 * switch the login/logout buttons and lock or unlock the name field and picture scroll. The Done
 * button is disabled while a Facebook login or photo download is pending and re-enabled when it
 * finishes or fails. The finished profile goes to UIManager and then to PlayFab login.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using GARTAREN.Eleven.Monopoly;

public class ProfileHandler : MonoBehaviour
{
	public string mLoginMode = string.Empty;
	public string mName = string.Empty;
	/// <summary>
	/// Guest mode holds the selected picture's index as text; Facebook mode holds the Facebook id.
	/// Both are passed unchanged to UIManager and PlayFab.
	/// </summary>
	public string mID = string.Empty;
	public UIManager mUIManager;
	public GameObject mProfileObject;
	public Transform mProfilePictureList;
	public ProfileController[] mProfileControllers;
	public Image mSelectedProfileImage;
	public TMP_InputField mNameInputField;
	public GameObject mLoginButton;
	public GameObject mLogoutButton;
	public bool mIsFacebookLogin;
	public GameObject mAttachedToFB;
	public ScrollRect mGuestPicturesScroll;
	public Sprite mPhotoSprite;
	private Sprite[] mProfilePictures;
	private int mCount;
	public Button mDoneButton;
    public FacebookManager mFacebookManager;
    public PlayFabManager mPlayFab;

	private void Awake()
	{
		Init();
	}

	public void Init()
	{
		mIsFacebookLogin = false;
		// Pictures must be built before selecting index 0, because selection indexes into
		// mProfileControllers.
		InitProfilePictures();
		OnSelectProfilePicture( 0 );
	}

	public void LoadProfile( string name, Sprite photo, string id, string mode )
	{
        Debug.Log("Mode: " + mode + "; ID: " + id);
		mName = name;
		mPhotoSprite = photo;
		mNameInputField.text = mName;

		// Facebook mode shows the saved photo, locks the name field and picture scroll, and swaps
		// login for logout.
		if( mode == "Facebook" )
		{
			mIsFacebookLogin = true;
			mSelectedProfileImage.sprite = mPhotoSprite;
			mLoginButton.SetActive( false );
			mLogoutButton.SetActive( true );
			mAttachedToFB.SetActive( true );
			mGuestPicturesScroll.enabled = false;
			mNameInputField.enabled = false;
		}
		else
		{
			mIsFacebookLogin = false;
			// Any mode other than "Facebook" needs id to parse as an int index into the guest
			// pictures, else int.Parse throws or the index goes out of range.
			OnSelectProfilePicture( int.Parse( id ) );
			mLoginButton.SetActive( true );
			mLogoutButton.SetActive( false );
			mAttachedToFB.SetActive( false );
			mGuestPicturesScroll.enabled = true;
			mNameInputField.enabled = true;
		}
	}

	private void InitProfilePictures()
	{
		// One controller is built per guest sprite under mProfilePictureList; each keeps its index
		// and this handler so a tap can call back OnSelectProfilePicture.
		mProfilePictures = mUIManager.mGuestPictures;
		mCount = mProfilePictures.Length;
		mProfileControllers = new ProfileController[ mCount ];

		for( int i = 0; i < mCount; i++ )
		{
			mProfileControllers[i] = Instantiate( mProfileObject, mProfilePictureList ).GetComponent<ProfileController>();
			mProfileControllers[i].SetProfilePicture( mProfilePictures[i] );
            mProfileControllers[i].mID = i;
			mProfileControllers[i].mProfilePictureHandler = this;
		}

        // Hides ten fixed entries (5 to 9 and 15 to 19); they still exist, so mCount and indexes
        // are unchanged, and this needs at least 20 pictures.
        mProfileControllers[5].gameObject.SetActive(false);
        mProfileControllers[6].gameObject.SetActive(false);
        mProfileControllers[7].gameObject.SetActive(false);
        mProfileControllers[8].gameObject.SetActive(false);
        mProfileControllers[9].gameObject.SetActive(false);
        mProfileControllers[19].gameObject.SetActive(false);
        mProfileControllers[15].gameObject.SetActive(false);
        mProfileControllers[16].gameObject.SetActive(false);
        mProfileControllers[17].gameObject.SetActive(false);
        mProfileControllers[18].gameObject.SetActive(false);
    }

	public void OnSelectProfilePicture( int id )
	{
		// Every controller is deselected first so exactly one shows as selected.
		for( int i = 0; i < mCount; i++ )
		{
			mProfileControllers[i].OnProfilePhotoDeselect();
		}

		mProfileControllers[id].OnProfilePhotoSelect();
		mSelectedProfileImage.sprite = mProfilePictures[id];
		mPhotoSprite = mProfilePictures[id];
		// Stores the index as text, e.g. picture 3 gives "3", which LoadProfile later parses back.
		mID = string.Empty + id;
	}

	public void OnFacebookLogin()
	{
        AudioManager.instance.PlayButtonTap();

        // Done stays disabled until the login callback or photo download finishes; with no
        // connection it stays enabled and UIManager shows the no-internet state.
        if (mUIManager.mGame.IsConnectedToInternet())
        {
            mDoneButton.enabled = false;
            mFacebookManager.CallFBInit(OnFacebookLoginSuccessful);
        }
        else
        {
            mDoneButton.enabled = true;
            mUIManager.OnNoInternet();
        }
    }

	/// <summary>
	/// Runs on focus gain and loss; while no Facebook login is recorded it re-enables Done, so a
	/// login flow left outside the app does not keep it disabled.
	/// </summary>
	private void OnApplicationFocus( bool focus )
	{
		if( !mIsFacebookLogin )
		{
			mDoneButton.enabled = true;
		}
	}

	private void OnFacebookLoginSuccessful( bool isSuccess, string fbid, string name, string photoURL )
	{
		if( isSuccess )
		{
            Debug.Log( "FacebookLogin Successfully" );
			mIsFacebookLogin = true;
			mName = name;
			mID = fbid;
			mNameInputField.text = mName;
			mLoginButton.SetActive( false );
			mLogoutButton.SetActive( true );
			mAttachedToFB.SetActive( true );
			mNameInputField.enabled = false;
			mGuestPicturesScroll.enabled = false;
			// Done stays disabled here; FetchProfilePicture re-enables it after the download, then
			// OnPlayerPhotoDownloaded shows the photo.
			StartCoroutine( FetchProfilePicture( photoURL, OnPlayerPhotoDownloaded ) );
		}
		else
		{
			mDoneButton.enabled = true;
			Debug.Log( "FacebookLogin Unsuccessful" );
			mIsFacebookLogin = false;
        }
	}

	private void OnPlayerPhotoDownloaded()
	{
		mSelectedProfileImage.sprite = mPhotoSprite;
	}

	private IEnumerator FetchProfilePicture( string url, OnPhotoDownloaded onPhotoDownloaded )
	{
		WWW www = new WWW( url );
		yield return www;

		if( www.error == null )
		{
			Texture2D avatar = www.texture;
			// The sprite covers the whole texture with its pivot at the bottom-left corner.
			mPhotoSprite = Sprite.Create( avatar, new Rect( 0, 0, avatar.width, avatar.height ), new Vector2( 0, 0 ) );
			mDoneButton.enabled = true;
		}
		else
		{
			// On error the default avatar replaces the photo, so mPhotoSprite is not left holding
			// the earlier guest picture.
			mPhotoSprite = mUIManager.mDefaultAvatar;
			mDoneButton.enabled = true;
			Debug.Log( "Failed loading image" );
		}

		www.Dispose();

		if( onPhotoDownloaded != null )
		{
			onPhotoDownloaded.Invoke();
		}
	}

	public void OnFacebookLogout()
	{
        AudioManager.instance.PlayButtonTap();
		System.Random rand = new System.Random();
		mIsFacebookLogin = false;
		int id;
		// Picks random indexes until one lands on an active controller, so hidden entries are
		// never chosen.
		do { id = rand.Next( 0, mProfileControllers.Length ); } while( !mProfileControllers[id].gameObject.activeSelf );
		OnSelectProfilePicture( id );
        mFacebookManager.OnLogout();
        mLogoutButton.SetActive( false );
		mLoginButton.SetActive( true );
		mGuestPicturesScroll.enabled = true;
		mAttachedToFB.SetActive( false );
		mNameInputField.enabled = true;
	}

	public void OnDoneComplete()
	{			
		AudioManager.instance.PlayButtonTap();

		if( mIsFacebookLogin )
		{
            Debug.Log("isFacebookLogin");
			mUIManager.OnProfileSetupComplete( "Facebook", mID, mName, mPhotoSprite );
			mPlayFab.Login( mName, "Facebook", mID );
		}
		else
		{
            Debug.Log("isGuestLogin");
			string name = mNameInputField.text;
			// Only spaces are trimmed; e.g. "  Ann " becomes "Ann", and an all-space name falls
			// back to "Guest".
			name = name.TrimStart( new char[] { ' ' } );
			name = name.TrimEnd( new char[] { ' ' } );

			if( name == string.Empty )
			{
				name = "Guest";
			}

			// The field itself is reset to "Guest" only when it was literally empty; an all-space
			// entry stays in the field while "Guest" is sent.
			if( mNameInputField.text == string.Empty )
			{
				mNameInputField.text = "Guest";
			}

			mUIManager.OnProfileSetupComplete( "Guest", mID, name, mPhotoSprite );
			mPlayFab.Login( name, "Guest", mID );
        }
    }
}
