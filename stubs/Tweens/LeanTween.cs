// Stand-in for the LeanTween plug-in's LeanTween.value: the value moves linearly over the duration on
// the frame loop and each frame's value goes to the update handler; the last update gives the end value.
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class LTDescr
{
    internal GameObject owner;
    internal float from, to, duration, elapsed;
    internal Action<float> onUpdate;
    public LTDescr setOnUpdate(Action<float> handler) { onUpdate = handler; return this; }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        Frames.AfterUpdate += Update;
        Frames.OnReset += tweens.Clear;
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var tween = new LTDescr { owner = gameObject, from = from, to = to, duration = time };
        tweens.Add(tween);
        return tween;
    }

    static void Update()
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (tween.owner == null) { tweens.Remove(tween); continue; }
            tween.elapsed += Time.deltaTime;
            float t = tween.duration <= 0f ? 1f : Mathf.Clamp01(tween.elapsed / tween.duration);
            tween.onUpdate?.Invoke(Mathf.Lerp(tween.from, tween.to, t));
            if (t >= 1f) tweens.Remove(tween);
        }
    }
}
