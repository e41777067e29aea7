/*
 * Sets its own scale to 2, then loops forever tweening the scale down to 1 and back to 2, one
 * second each way, with linear easing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestScript : MonoBehaviour
{
    Transform trans;

    void Awake()
    {
        trans = transform;

        trans.localScale = new Vector3(2.0f, 2.0f, 2.0f);
        StartCoroutine(AnimateText());
    }

    IEnumerator AnimateText()
    {
        while (true)
        {
            Animate(trans, new Vector3(1.0f, 1.0f, 1.0f), 1.0f);
            // Waiting as long as the tween runs lets each tween finish before the next one starts
            // in the opposite direction.
            yield return new WaitForSeconds(1.0f);
            Animate(trans, new Vector3(2.0f, 2.0f, 2.0f), 1.0f);
            yield return new WaitForSeconds(1.0f);
        }
    }

    void Animate(Transform trans, Vector2 scale, float time)
    {
        ScaleTweenProperty scaleTweenProp = new ScaleTweenProperty(scale);
        GoTweenConfig config = new GoTweenConfig();

        config.setEaseType(GoEaseType.Linear);
        config.addTweenProperty(scaleTweenProp);

        Go.to(trans, time, config);
    }
}
