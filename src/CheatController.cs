/*
 * Debug controls that write a forced dice roll and a doubles flag into static fields, which other
 * code reads through IsCheatEnabled and IsDoublesEnabled without needing an instance. Start copies
 * the slider's starting value into cheatRoll and its label. The Chance and Community Chest buttons
 * make the GameManager draw a card for the active player's piece, but only while the cheat toggle
 * is on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GARTAREN.Eleven.Monopoly;

public class CheatController : MonoBehaviour {
    public GameManager mGame;
    public Slider mCheatSlider;
    public TextMeshProUGUI mCheatLabel;
    public Toggle mCheatEnabled;
    public Toggle mCheatDoubleEnabled;
    public Slider mCheatIdSlider;
    public TextMeshProUGUI mCheatIdLabel;
    public static bool cheatToggle = false;
    public static int cheatRoll;
    public static bool cheatIsDouble;

    void Start()
    {
        OnSliderChange();
        OnSliderIdChange();
    }

    public void OnSliderChange()
    {
        // The cast truncates, so a slider value of 6.9 gives a roll of 6.
        cheatRoll = (int)mCheatSlider.value;
        mCheatLabel.text = "" + cheatRoll;
    }

    public void OnSliderIdChange()
    {
    }

    public void OnToggleCheat()
    {
        cheatToggle = mCheatEnabled.isOn;
    }

    public void OnToggleIsDoubles()
    {
        cheatIsDouble = mCheatDoubleEnabled.isOn;
    }

    public static bool IsCheatEnabled() { return cheatToggle; }
    public static bool IsDoublesEnabled() { return cheatIsDouble; }

    public void OnCheatChance()
    {
        // Reads the toggle itself rather than the static cheatToggle.
        if (mCheatEnabled.isOn)
        {
            mGame.OnChanceDraw(mGame.mPlayers[mGame.GetActiveID()].mPiece, null);
        }
    }

    public void OnCheatCommunityChest()
    {
        if (mCheatEnabled.isOn)
        {
            mGame.OnCommunityChestDraw(mGame.mPlayers[mGame.GetActiveID()].mPiece, null);
        }
    }
}
