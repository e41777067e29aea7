/*
 * Adapts the game's UI layout to the screen shape and platform. It reads the main camera's aspect
 * ratio and, from it, sets the canvas scalers' reference height. It also moves back buttons, game
 * screens and VFX clips, which it reaches through GameManager's UI manager and board. Awake runs
 * first: it may lift the VFX clips and then hides every back button. The per-platform methods
 * write absolute positions and heights, so calling more than one leaves the last call's layout.
 */
using UnityEngine;
using UnityEngine.UI;
using GARTAREN.Eleven.Monopoly;
using TMPro;

public class PlatformManager : MonoBehaviour {
  public GameObject[] mBackButtons;
  public GameObject mGoogleAds;
  public CanvasScaler[] mCanvas;
  public TextMeshProUGUI mAspectRatio;
  public TextMeshProUGUI mAspectRatioSelected;
  public TextMeshProUGUI mValues;
  public Camera mainCam;
  public GameManager mGame;

  /// <summary>
  /// Aspects of 1.7 or more (16:9 ≈ 1.78) or between 0.5 and 0.6 (9:16 = 0.5625) keep the clips'
  /// scene positions. Any other aspect, such as 4:3 ≈ 1.33, lifts the salary and trade clips to y =
  /// 430.
  /// </summary>
  private void Awake() {
    if (mainCam.aspect >= 1.7f || (mainCam.aspect > 0.5f && mainCam.aspect < 0.6f)) {
    }
    else {
      mGame.mUIManager.mVFX.mSalary.transform.localPosition = new Vector3(0.0f, 430.0f, 0.0f);
      mGame.mUIManager.mVFX.mTradeAccepted.transform.localPosition = new Vector3(0.0f, 430.0f, 0.0f);
      mGame.mUIManager.mVFX.mTradeDeclined.transform.localPosition = new Vector3(0.0f, 430.0f, 0.0f);
    }
    DisableBackButtons();
  }


  void EnableBackButtons() {
    int size = mBackButtons.Length;
    for (int index = 0; index < size; ++index) {
      mBackButtons[index].SetActive(true);
    }
  }


  void DisableBackButtons() {
    int size = mBackButtons.Length;
    for (int index = 0; index < size; ++index) {
      mBackButtons[index].SetActive(false);
    }
  }


  /// <summary>
  /// Replaces only the y of each scaler's reference resolution and keeps its x.
  /// </summary>
  void ChangeUIRootHeight(int height) {
    int size = mCanvas.Length;
    for (int i = 0; i < size; ++i) {
      mCanvas[i].referenceResolution = new Vector2(mCanvas[i].referenceResolution.x, height);
    }
  }


  /// <summary>
  /// Besides laying out the UI, this writes the raw screen size, the computed ratio and the camera
  /// aspect into the three text fields.
  /// </summary>
  void LookForIOSResolution() {
    Debug.Log("Look For Resolution--------------------------");
    float aspect = (float)Screen.width / (float)Screen.height;
    mValues.text = "W: " + (float)(Screen.width) + "H: " + (float)(Screen.height);
    mAspectRatio.text = "Ratio: " + aspect;
    Debug.Log("Aspect: " + aspect);
    mAspectRatioSelected.text = "" + mainCam.aspect;
    Debug.Log("cam.aspect : " + mainCam.aspect);
    // The branches are tested in order. So 1.65 takes the "> 1.6" branch (height 1000, buttons
    // unmoved), and the equality branch catches only exactly 1.6 or 0.625. From 1.5 up to 1.6 the
    // height is 1000 with no moves, and below 1.5 the height is 1600.
    if (mainCam.aspect >= 1.7f || (mainCam.aspect > 0.5f && mainCam.aspect < 0.6f)) {
      ChangeUIRootHeight(900);
      // Only indices 0, 2 and 4 to 7 are written, so mBackButtons needs at least eight entries;
      // buttons 1 and 3 keep their positions.
      mBackButtons[0].transform.localPosition = new Vector3(369.0f, 710.0f, 0.0f); // To the Left Corner from Right
      mBackButtons[2].transform.localPosition = new Vector3(369.0f, 710.0f, 0.0f); // To the Left Corner from Left
      for (int i = 4; i < 8; ++i) {
        mBackButtons[i].transform.localPosition = new Vector3(369.0f, 710.0f, 0.0f); // Rest of the Back Buttons
      }
    }
    else if (mainCam.aspect > 1.6f) {
      ChangeUIRootHeight(1000);
    }
    else if (mainCam.aspect == 1.6f || mainCam.aspect == 0.625f) {
      ChangeUIRootHeight(1000);
      mBackButtons[0].transform.localPosition = new Vector3(420.0f, 710.0f, 0.0f); // To the Left Corner from Right
      mBackButtons[2].transform.localPosition = new Vector3(420.0f, 710.0f, 0.0f); // To the Left Corner from Left
      for (int i = 4; i < 8; ++i) {
        mBackButtons[i].transform.localPosition = new Vector3(420.0f, 710.0f, 0.0f); // Rest of the Back Buttons
      }
    }
    else if (mainCam.aspect >= 1.5f) {
      ChangeUIRootHeight(1000);
    }
    else {
      // Tallest reference height of the branches. In this layout the game screens are lowered 105
      // units and scaled by 1.1, and the preview region and for-sale overlay are moved as well.
      ChangeUIRootHeight(1600);

      // Back Buttons
      Vector3 distanceOfBackButton = new Vector3(525.0f, 725.0f, 0.0f);
      mBackButtons[0].transform.localPosition = distanceOfBackButton; // To the Left Corner from Right
      Debug.Log("mBackButton[0].transform.LocalPos: " + mBackButtons[0].transform.localPosition);
      mBackButtons[2].transform.localPosition = distanceOfBackButton; // To the Left Corner from Left
      for (int i = 4; i < 8; ++i) {
        mBackButtons[i].transform.localPosition = distanceOfBackButton; // Rest of the Back Buttons
      }

      // UI Screens
      mGame.mUIManager.mGameScreen.transform.localPosition = new Vector3(0.0f, -105.0f, 0.0f);
      mGame.mUIManager.mGame.transform.localPosition = new Vector3(0.0f, -105.0f, 0.0f);

      mGame.mUIManager.mPreviewRegion.localPosition = new Vector3(0.0f, 175.0f, 0.0f);

      mGame.mUIManager.mGameScreen.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
      mGame.mUIManager.mGame.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);

      mGame.mBoard.mBoardUI.mForSaleOtherOverlay.transform.localPosition = new Vector3(0.0f, 27.5f, 0.0f);
    }
  }


  /// <summary>
  /// Deactivates the ad object; nothing in this class activates it again.
  /// </summary>
  public void DisableAds() {
    mGoogleAds.SetActive(false);
  }


  /// <summary>
  /// Ignores the aspect ratio: the result is always height 1200 and the same back-button offset.
  /// </summary>
  void LookForWebGLResolution() {
    ChangeUIRootHeight(1200);

    Vector3 distanceOfBackButton = new Vector3(475.0f, 725.0f, 0.0f);
    mBackButtons[0].transform.localPosition = distanceOfBackButton; // To the Left Corner from Right
    mBackButtons[2].transform.localPosition = distanceOfBackButton; // To the Left Corner from Left
    for (int i = 4; i < 8; ++i) {
      mBackButtons[i].transform.localPosition = distanceOfBackButton; // Rest of the Back Buttons
    }
  }


  /// <summary>
  /// Both branches put the VFX clips at x = -360, except that trade-accepted goes to -345 on wide
  /// or narrow-portrait screens. Only other aspects also set height 1000 and lower both game
  /// screens by 50.
  /// </summary>
  void LookForMacOSResolution() {
    if (mainCam.aspect >= 1.7f || (mainCam.aspect > 0.5f && mainCam.aspect < 0.6f)) {
      mGame.mUIManager.mVFX.mSalary.transform.localPosition = new Vector3(-360.0f, 0.0f, 0.0f);
      mGame.mUIManager.mVFX.mTradeAccepted.transform.localPosition = new Vector3(-345.0f, 0.0f, 0.0f);
      mGame.mUIManager.mVFX.mTradeDeclined.transform.localPosition = new Vector3(-360.0f, 50.0f, 0.0f);
    }
    else {
      ChangeUIRootHeight(1000);
      mGame.mUIManager.mGameScreen.transform.localPosition = new Vector3(0.0f, -50.0f, 0.0f);
      mGame.mUIManager.mGameScreenx2.transform.localPosition = new Vector3(0.0f, -50.0f, 0.0f);

      mGame.mUIManager.mVFX.mSalary.transform.localPosition = new Vector3(-360.0f, 0.0f, 0.0f);
      mGame.mUIManager.mVFX.mTradeAccepted.transform.localPosition = new Vector3(-360.0f, 0.0f, 0.0f);
      mGame.mUIManager.mVFX.mTradeDeclined.transform.localPosition = new Vector3(-360.0f, 50.0f, 0.0f);
    }
  }
}
