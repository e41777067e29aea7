/*
 * A Unity component holding one log entry's label, icon and background references, and setting the
 * label's text from a given string.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EventLog : MonoBehaviour {

	public TextMeshProUGUI logEventLabel;
	public Image logEventImage;
	public Image logEventBackground;

	public void SetLogProperties(string logEventString, Sprite logEventSprite, Color logEventColor){
		logEventLabel.text = logEventString;
	}
	
}
