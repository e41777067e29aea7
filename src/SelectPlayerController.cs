/*
 * Keeps the player count chosen on a slider. When play is pressed, it passes that count to the
 * game manager's launcher for the mode the manager reports: local multiplayer, online multiplayer
 * (a private room or matchmaking), or single player.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using GARTAREN.Eleven.Monopoly;

public class SelectPlayerController: MonoBehaviour
{
    public Slider playerSlider;
    public TextMeshProUGUI playerText;
    public GameManager mGame;
    public TextMeshProUGUI mPlayText;
    /// <summary>
    /// Starts at 2, so pressing play before the slider moves still sends a count of two.
    /// </summary>
    private int sliderValue = 2;

    public void UpdateSlider()
    {
        // The float slider value is truncated, so 3.7 would become 3.
        sliderValue = (int)playerSlider.value;
        playerText.text = string.Empty + sliderValue;
    }

    public void OnPlay()
    {
        AudioManager.instance.PlayButtonTap();
        if(mGame.IsLocalMultiplayer())
        {
            mGame.LaunchLocalMultiplayerGame(sliderValue);
        }
        else if(mGame.IsOnlineMultiplayer())
        {
            if(mGame.mIsPrivateRoom)
            {
                mGame.OnCreatPrivateRoom(sliderValue);
            }
            else
            {
                mGame.FindOnlineMatch(sliderValue);
            }
        }
        else if(mGame.IsSingleplayer())
        {
            mGame.LaunchSingleplayerGame(sliderValue);
        }
    }
}
