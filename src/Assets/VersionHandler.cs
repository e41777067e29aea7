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
#if UNITY_IOS
		mVersionLabel.text = "Version " + iOSString;
#else
		mVersionLabel.text = "Version " + AndroidString;
#endif
	}
}
