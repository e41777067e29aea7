using UnityEngine;
using TMPro;

public class VersionHandler : MonoBehaviour
{
	public TextMeshProUGUI mVersionLabel;
	public string AndroidString;
    public string iOSString;

    private void OnEnable()
	{
		DisplayVersion();
	}

	private void DisplayVersion()
	{
		mVersionLabel.text = "Version " + AndroidString;
	}
}
