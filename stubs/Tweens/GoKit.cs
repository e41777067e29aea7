// Stand-in for the GoKit tween plug-in (Go, GoTween, GoTweenConfig, scale and position properties):
// each tween moves its values linearly over its duration on the frame loop, ends at the end value,
// then runs its complete handler.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GoEaseType { Linear }

public abstract class AbstractTweenProperty
{
    internal abstract void Begin(Transform target);
    internal abstract void Apply(Transform target, float t);
}

public sealed class ScaleTweenProperty : AbstractTweenProperty
{
    readonly Vector3 end;
    readonly bool relative;
    Vector3 start;
    public ScaleTweenProperty(Vector3 endValue, bool isRelative = false) { end = endValue; relative = isRelative; }
    internal override void Begin(Transform target) { start = target.localScale; }
    internal override void Apply(Transform target, float t) { target.localScale = Vector3.Lerp(start, relative ? start + end : end, t); }
}

public sealed class PositionTweenProperty : AbstractTweenProperty
{
    readonly Vector3 end;
    readonly bool relative;
    readonly bool local;
    Vector3 start;

    public PositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false)
    {
        end = endValue;
        relative = isRelative;
        local = useLocalPosition;
    }

    internal override void Begin(Transform target) { start = local ? target.localPosition : target.position; }

    internal override void Apply(Transform target, float t)
    {
        Vector3 value = Vector3.Lerp(start, relative ? start + end : end, t);
        if (local) target.localPosition = value;
        else target.position = value;
    }
}

public sealed class GoTweenConfig
{
    internal readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();
    public GoTweenConfig addTweenProperty(AbstractTweenProperty property) { properties.Add(property); return this; }
    /// <summary>
    /// The ease type is ignored and every tween here moves linearly; in GoKit, setEaseType chooses
    /// the easing curve the tween follows.
    /// </summary>
    public GoTweenConfig setEaseType(GoEaseType easeType) { return this; }
}

public abstract class AbstractGoTween
{
    internal Action<AbstractGoTween> onComplete;
    public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> handler) { onComplete = handler; return this; }
}

public sealed class GoTween : AbstractGoTween
{
    internal Transform target;
    internal float duration;
    internal float elapsed;
    internal GoTweenConfig config;
}

public static class Go
{
    static readonly List<GoTween> tweens = new List<GoTween>();

    static Go()
    {
        Frames.AfterUpdate += Update;
        Frames.OnReset += tweens.Clear;
    }

    public static GoTween to(Transform target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween { target = target, duration = duration, config = config };
        foreach (AbstractTweenProperty p in config.properties) p.Begin(target);
        tweens.Add(tween);
        return tween;
    }

    static void Update()
    {
        foreach (GoTween tween in tweens.ToArray())
        {
            if (tween.target == null) { tweens.Remove(tween); continue; }
            tween.elapsed += Time.deltaTime;
            float t = tween.duration <= 0f ? 1f : Mathf.Clamp01(tween.elapsed / tween.duration);
            foreach (AbstractTweenProperty p in tween.config.properties) p.Apply(tween.target, t);
            if (t < 1f) continue;
            tweens.Remove(tween);
            tween.onComplete?.Invoke(tween);
        }
    }
}
