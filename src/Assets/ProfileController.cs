/*
 * Drives one profile-picture tile: it swaps the shown sprite and toggles two indicator objects.
 * The selection mark turns on when the tile is selected and off when it is deselected. The
 * searching mark turns off when a player is found and back on when that player leaves.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileController : MonoBehaviour
{
    public int mID;
    public ProfileHandler mProfilePictureHandler;
    public Image mProfilePicture;
    public GameObject mSelectedIndicator;
    public GameObject mSearchingIndicator;

    public void SetProfilePicture(Sprite picture)
    {
        mProfilePicture.sprite = picture;
    }

    public void OnProfilePhotoSelect()
    {
        mSelectedIndicator.SetActive(true);
    }

    public void OnProfilePhotoDeselect()
    {
        mSelectedIndicator.SetActive(false);
    }

    public void FoundPlayer()
    {
        mSearchingIndicator.SetActive(false);
    }

    public void PlayerLeft()
    {
        mSearchingIndicator.SetActive(true);
    }
}
