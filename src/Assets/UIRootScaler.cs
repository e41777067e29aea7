/*
 * Sets the CanvasScaler reference resolution from the UI camera's aspect ratio. This happens each
 * time the component is enabled, or when Refresh is chosen from the context menu. Init picks a
 * height from the three Inspector values by aspect band; a few bands replace the whole resolution.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class UIRootScaler : MonoBehaviour
{
    public Camera uiCam;
    public int tenXNinHeight;
    public int tenXSixtenHeight;
    public int fourXThreeHeight;

    CanvasScaler canvasScaler;

    private void OnEnable()
    {
        canvasScaler = GetComponent<CanvasScaler>();
        Init();
    }

    [ContextMenu("Refresh")]
    public void RefreshUI()
    {
        Init();
    }

    void ChangeUIRootHeight(int height)
    {
        // Only the height changes; the existing width is kept.
        canvasScaler.referenceResolution = new Vector2(canvasScaler.referenceResolution.x, height);
    }

    void Init()
    {
        Debug.Log("cam.aspect : " + uiCam.aspect);

        // A wide screen such as 16:9 (about 1.78) or a tall one such as 9:16 (0.5625) gets a fixed
        // 1600x900. This overwrites the height set just before.
        if (uiCam.aspect >= 1.7f || ( uiCam.aspect > 0.55f && uiCam.aspect < 0.6f ))
        {
            ChangeUIRootHeight(tenXNinHeight);
            canvasScaler.referenceResolution = new Vector2(1600f, 900f);
        }
        else if( uiCam.aspect > 0.5f && uiCam.aspect < 0.55f )
        {
            canvasScaler.referenceResolution = new Vector2(1600f, 1200f);
        }
        else if (uiCam.aspect > 1.6f)
        {
            ChangeUIRootHeight(tenXNinHeight);
        }
        else if (uiCam.aspect == 1.6f)
        {
            // Exact float comparison; an aspect of, say, 1.61 is caught by the branch above.
            ChangeUIRootHeight(tenXSixtenHeight);
        }
        else if (uiCam.aspect >= 1.5f)
        {
            // This band and the final else set the same height.
            ChangeUIRootHeight(fourXThreeHeight);
        }
        else
        {
            ChangeUIRootHeight(fourXThreeHeight);
        }
    }
}
