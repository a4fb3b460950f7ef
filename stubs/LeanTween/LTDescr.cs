// Stand-in for the LeanTween plug-in, written from the game's calls in src/ (not the plug-in's
// code): the tween description with the setters the game chains, the ease types it names (Penner
// formulas) and the Bézier path it moves blocks along. See LeanTween.cs for the engine.
using System;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeInQuad, easeOutQuad, easeInOutQuad,
    easeInCubic, easeOutCubic, easeInOutCubic,
    easeInSine, easeOutSine, easeInOutSine,
    easeInExpo, easeOutExpo,
    easeInCirc, easeOutCirc, easeInOutCirc,
    easeInBack, easeOutBack,
}

/// <summary>One running tween, returned by every LeanTween method so setters can be chained.</summary>
public class LTDescr
{
    const double Slack = 1e-5; // float frame times never add up exactly to the duration

    /// <summary>Unique for this tween (never reused); pass it to LeanTween.cancel(int).</summary>
    public int uniqueId { get; }

    internal readonly GameObject owner;       // cancel(GameObject) matches this
    internal readonly UnityEngine.Object target; // the tweened object; destroyed stops the tween
    internal Action start;                    // reads the start value when the delay has passed
    internal Action<float> apply;             // writes the value for an eased ratio, then Report()s it
    internal Action onComplete;
    internal bool done;

    readonly float time;
    float delay;
    LeanTweenType ease = LeanTweenType.linear;
    bool useUnscaledTime;
    int pingPongLoops;                        // 0: play once; < 0: forever; n: n there-and-back cycles
    double elapsed;
    bool started;
    Action<float> onUpdateFloat;
    Action<Vector3> onUpdateVector3;
    Action<Color> onUpdateColor;

    internal LTDescr(int uniqueId, GameObject owner, UnityEngine.Object target, float time)
    {
        this.uniqueId = uniqueId; this.owner = owner; this.target = target; this.time = time;
    }

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { useUnscaledTime = useUnScaledTime; return this; }
    /// <summary>Goes to the end value and back, loops times (0 or less: until cancelled).</summary>
    public LTDescr setLoopPingPong(int loops = -1) { pingPongLoops = loops <= 0 ? -1 : loops; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Vector3> onUpdate) { onUpdateVector3 = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Color> onUpdate) { onUpdateColor = onUpdate; return this; }

    internal void Report(float value) => onUpdateFloat?.Invoke(value);
    internal void Report(Vector3 value) => onUpdateVector3?.Invoke(value);
    internal void Report(Color value) => onUpdateColor?.Invoke(value);

    /// <summary>One frame: count time, wait out the delay, write the value, finish at the end.</summary>
    internal void Advance()
    {
        elapsed += useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        double run = elapsed - delay;
        if (run < -Slack) return;
        if (!started) { started = true; start?.Invoke(); }

        double legs = time > 0f ? Math.Max(run, 0.0) / time : double.PositiveInfinity; // ping-pong: 2 legs a cycle
        bool finished;
        float ratio;
        if (pingPongLoops == 0 || time <= 0f) { finished = legs >= 1 - Slack; ratio = finished ? 1f : (float)legs; }
        else if (pingPongLoops > 0 && legs >= 2 * pingPongLoops - Slack) { finished = true; ratio = 0f; }
        else { finished = false; double p = legs % 2; ratio = (float)(p <= 1 ? p : 2 - p); }

        apply?.Invoke(finished ? ratio : Ease(ease, ratio));
        if (finished && !done) // an onUpdate may have cancelled it
        {
            LeanTween.Remove(this);
            onComplete?.Invoke();
        }
    }

    /// <summary>Robert Penner's easing equations on a 0..1 ratio.</summary>
    internal static float Ease(LeanTweenType type, float t)
    {
        const float back = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInCirc: return 1f - Mathf.Sqrt(Math.Max(0f, 1f - t * t));
            case LeanTweenType.easeOutCirc: return Mathf.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f
                    ? (1f - Mathf.Sqrt(Math.Max(0f, 1f - 4f * t * t))) / 2f
                    : (Mathf.Sqrt(Math.Max(0f, 1f - (2f * t - 2f) * (2f * t - 2f))) + 1f) / 2f;
            case LeanTweenType.easeInBack: return t * t * ((back + 1f) * t - back);
            case LeanTweenType.easeOutBack: { float u = t - 1f; return u * u * ((back + 1f) * u + back) + 1f; }
            default: return t; // linear
        }
    }
}

/// <summary>A path of cubic Bézier curves. Points come in fours, in the plug-in's order:
/// start, control near the end, control near the start, end.</summary>
public class LTBezierPath
{
    public Vector3[] pts;

    public LTBezierPath(Vector3[] pts)
    {
        if (pts == null || pts.Length < 4 || pts.Length % 4 != 0)
            throw new ArgumentException("LTBezierPath needs points in groups of four");
        this.pts = (Vector3[])pts.Clone();
    }

    /// <summary>The point at this share (0..1) of the path; each curve takes an equal share.</summary>
    public Vector3 point(float ratio)
    {
        int curves = pts.Length / 4;
        int i = Math.Min(Math.Max((int)Math.Floor(ratio * curves), 0), curves - 1);
        float t = ratio * curves - i, u = 1f - t;
        Vector3 p0 = pts[4 * i], endControl = pts[4 * i + 1], startControl = pts[4 * i + 2], p1 = pts[4 * i + 3];
        return p0 * (u * u * u) + startControl * (3f * u * u * t) + endControl * (3f * u * t * t) + p1 * (t * t * t);
    }
}
