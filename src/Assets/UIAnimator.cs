/*
 * Gives a button a short pop: a linear scale tween to (1, 1.3) over 0.05 s, then, after that same
 * delay, a tween back to (1, 1) over 0.05 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAnimator : MonoBehaviour
{
    Vector2 mVectButtonMid = new Vector2(1.0f, 1.3f);
    Vector2 mVectButtonFinal = Vector2.one;

    float mMidPointTimer = 0.05f;
    float mFinalPointTimer = 0.05f;

    public void AnimateButton(GameObject buttonObject)
    {
        StartCoroutine(AnimateButtonRoutine(buttonObject));
    }

    /// <summary>
    /// Runs as a coroutine on this component, so the button's scale-back step depends on this
    /// object staying active.
    /// </summary>
    IEnumerator AnimateButtonRoutine(GameObject buttonObject)
    {
        Transform buttonTrans = buttonObject.transform;
        AnimateScale(buttonTrans, mVectButtonMid, mMidPointTimer);

        yield return new WaitForSeconds(mMidPointTimer);

        AnimateScale(buttonTrans, mVectButtonFinal, mFinalPointTimer);
    }

    /// <summary>
    /// Builds a fresh linear scale tween config on each call and starts it on the given transform
    /// through Go.to.
    /// </summary>
    void AnimateScale(Transform trans, Vector2 scale, float time)
    {
        ScaleTweenProperty scaleTweenProp = new ScaleTweenProperty(scale);
        GoTweenConfig config = new GoTweenConfig();

        config.setEaseType(GoEaseType.Linear);
        config.addTweenProperty(scaleTweenProp);

        Go.to(trans, time, config);
    }
}
