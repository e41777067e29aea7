/*
 * Slides board UI panels back and forth with the Go tween library. Each BoardUIComponent stores a
 * transform, its rest position, an offset, a duration and open and tweening flags. Tween(index)
 * ignores requests while that panel is still moving, and otherwise moves it between its rest
 * position and rest plus offset. OnLogListTween is the public trigger and drives component 0.
 */
using UnityEngine;

[System.Serializable]
public class BoardUIComponent
{
    public Transform trans;
    public Vector3 offset;
    public Vector3 original;
    public float timer;
    public bool isOpen;
    public bool isTweening;
}

public class BoardTweenController : MonoBehaviour {

    public BoardUIComponent[] components;

    void Start () {
		
	}

    void OnTween(Transform trans, Vector3 destination, float timer, int index)
    {
        var posTween = new PositionTweenProperty(destination, false, false);
        var config = new GoTweenConfig();
        config.addTweenProperty(posTween);
        config.setEaseType(GoEaseType.Linear);
        var regularTween = Go.to(trans, timer, config);
        // Set before the completion handler exists and cleared inside it, so Tween ignores this
        // panel until the linear move ends.
        components[index].isTweening = true;

        regularTween.setOnCompleteHandler(t =>
        {
            components[index].isTweening = false;
        });
    }

    void TweenIn(int index)
    {
        // Here "open" means resting at the original position, and closed means shifted by the
        // offset.
        components[index].isOpen = true;
        OnTween(
            components[index].trans,
            components[index].original,
            components[index].timer,
            index);
    }

    void TweenOut(int index)
    {
        components[index].isOpen = false;
        OnTween(
            components[index].trans,
            components[index].original + components[index].offset,
            components[index].timer,
            index);
    }

    bool IsTweening(int index) { return components[index].isTweening; }

    void Tween(int index)
    {
        if (IsTweening(index))
        {
            return;
        }

        if (components[index].isOpen)
        {
            TweenOut(index);
        }
        else
        {
            TweenIn(index);
        }
    }

    public void OnLogListTween()
    {
        Tween(0);
    }
}
