// Stand-in for the LeanTween plug-in, written from the game's calls in src/ (not the plug-in's
// code): a small working tween engine with just the methods the game uses. Tweens advance once a
// frame on UnityEngine.Frames.afterUpdate; Frames.Reset drops them all.
//
// Timing: a tween counts Time.deltaTime (Time.unscaledDeltaTime with setIgnoreTimeScale(true))
// from the first afterUpdate after it was made, so one made in an Update has already run one frame
// by LateUpdate. The start value of a transform tween is read when its delay has passed; the final
// frame writes the exact end value, calls onUpdate and then onComplete once. A tween whose
// GameObject (or target component) was destroyed stops silently.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int lastId;

    static LeanTween()
    {
        Frames.afterUpdate += Update;
        Frames.onReset += () => { foreach (LTDescr d in tweens) d.done = true; tweens.Clear(); };
    }

    static void Update()
    {
        // Tweens made by callbacks during this pass first run next frame; ones they cancel stop at once.
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.done) continue;
            if (d.owner == null || d.target == null) { Remove(d); continue; }
            d.Advance();
        }
    }

    internal static void Remove(LTDescr d) { d.done = true; tweens.Remove(d); }

    static LTDescr Add(GameObject owner, Object target, float time)
    {
        var d = new LTDescr(++lastId, owner, target, time);
        tweens.Add(d);
        return d;
    }

    // ---- cancelling ----

    /// <summary>Stops every tween made on this GameObject (or on one of its components); with
    /// callOnComplete their onComplete callbacks run once they are all removed.</summary>
    public static void cancel(GameObject gameObject, bool callOnComplete = false)
    {
        if (ReferenceEquals(gameObject, null)) return;
        List<LTDescr> hit = tweens.FindAll(d => ReferenceEquals(d.owner, gameObject));
        foreach (LTDescr d in hit) Remove(d);
        if (callOnComplete) foreach (LTDescr d in hit) d.onComplete?.Invoke();
    }

    public static void cancel(RectTransform rect)
    {
        if (!ReferenceEquals(rect, null)) cancel(rect.gameObject);
    }

    /// <summary>Stops the tween with this uniqueId; unknown or finished ids are ignored.</summary>
    public static void cancel(int uniqueId)
    {
        LTDescr d = tweens.Find(x => x.uniqueId == uniqueId);
        if (d != null) Remove(d);
    }

    // ---- plain values ----

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = Add(gameObject, gameObject, time);
        d.apply = r => d.Report(Lerp(from, to, r));
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
        => value(gameObject, from, to, time).setOnUpdate(callOnUpdate);

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        LTDescr d = Add(gameObject, gameObject, time);
        d.apply = r => d.Report(Lerp(from, to, r));
        return d;
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        LTDescr d = Add(gameObject, gameObject, time);
        d.apply = r => d.Report(Lerp(from, to, r));
        return d;
    }

    // ---- position ----

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Tween(gameObject, t, time, () => t.position, v => t.position = v, f => to);
    }

    /// <summary>Moves a UI element's anchoredPosition3D.</summary>
    public static LTDescr move(RectTransform rect, Vector3 to, float time)
        => Tween(rect.gameObject, rect, time, () => rect.anchoredPosition3D, v => rect.anchoredPosition3D = v, f => to);

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Tween(gameObject, t, time, () => t.position.x, x => { Vector3 p = t.position; p.x = x; t.position = p; }, f => to);
    }

    /// <summary>Moves a UI element's anchoredPosition.x.</summary>
    public static LTDescr moveX(RectTransform rect, float to, float time)
        => Tween(rect.gameObject, rect, time, () => rect.anchoredPosition.x,
            x => { Vector2 p = rect.anchoredPosition; p.x = x; rect.anchoredPosition = p; }, f => to);

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Tween(gameObject, t, time, () => t.position.y, y => { Vector3 p = t.position; p.y = y; t.position = p; }, f => to);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Tween(gameObject, t, time, () => t.localPosition, v => t.localPosition = v, f => to);
    }

    /// <summary>Moves localPosition along the path (its points are local positions).</summary>
    public static LTDescr moveLocal(GameObject gameObject, LTBezierPath path, float time)
    {
        Transform t = gameObject.transform;
        LTDescr d = Add(gameObject, t, time);
        d.apply = r => { Vector3 v = path.point(r); t.localPosition = v; d.Report(v); };
        return d;
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Tween(gameObject, t, time, () => t.localPosition.x, x => { Vector3 p = t.localPosition; p.x = x; t.localPosition = p; }, f => to);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Tween(gameObject, t, time, () => t.localPosition.y, y => { Vector3 p = t.localPosition; p.y = y; t.localPosition = p; }, f => to);
    }

    // ---- scale ----

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Tween(gameObject, t, time, () => t.localScale, v => t.localScale = v, f => to);
    }

    // ---- rotation (Euler angles take the shorter way round on each axis) ----

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Tween(gameObject, t, time, () => t.eulerAngles, v => t.eulerAngles = v, f => ClosestAngles(f, to));
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Tween(gameObject, t, time, () => t.localEulerAngles, v => t.localEulerAngles = v, f => ClosestAngles(f, to));
    }

    public static LTDescr rotateX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Tween(gameObject, t, time, () => t.eulerAngles.x,
            x => { Vector3 e = t.eulerAngles; e.x = x; t.eulerAngles = e; }, f => f + Mathf.DeltaAngle(f, to));
    }

    public static LTDescr rotateY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Tween(gameObject, t, time, () => t.eulerAngles.y,
            y => { Vector3 e = t.eulerAngles; e.y = y; t.eulerAngles = e; }, f => f + Mathf.DeltaAngle(f, to));
    }

    /// <summary>Turns by add degrees about a world-space axis through the object's position.</summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
        => Turn(gameObject, axis, add, time, Space.World);

    /// <summary>Turns by add degrees about an axis in the object's own (local) space.</summary>
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
        => Turn(gameObject, axis, add, time, Space.Self);

    static LTDescr Turn(GameObject gameObject, Vector3 axis, float add, float time, Space space)
    {
        Transform t = gameObject.transform;
        LTDescr d = Add(gameObject, t, time);
        float turned = 0f; // degrees so far; each frame turns by the difference, so other tweens can run too
        d.start = () => turned = 0f;
        d.apply = r =>
        {
            float angle = Lerp(0f, add, r);
            t.Rotate(axis, angle - turned, space);
            turned = angle;
            d.Report(angle);
        };
        return d;
    }

    // ---- alpha ----

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
        => Tween(canvasGroup.gameObject, canvasGroup, time, () => canvasGroup.alpha, a => canvasGroup.alpha = a, f => to);

    /// <summary>Fades the alpha of the UI graphic (Image, Text...) on this RectTransform.</summary>
    public static LTDescr alpha(RectTransform rect, float to, float time)
    {
        UnityEngine.UI.Graphic g = rect.GetComponent<UnityEngine.UI.Graphic>();
        return Tween(rect.gameObject, rect, time, () => g != null ? g.color.a : 0f,
            a => { if (g != null) { Color c = g.color; c.a = a; g.color = c; } }, f => to);
    }

    // ---- helpers ----

    // A tween of a value read with get (at start) and written with set; end maps the start value to the end value.
    static LTDescr Tween(GameObject owner, Object target, float time, Func<float> get, Action<float> set, Func<float, float> end)
    {
        LTDescr d = Add(owner, target, time);
        float from = 0f, to = 0f;
        d.start = () => { from = get(); to = end(from); };
        d.apply = r => { float v = Lerp(from, to, r); set(v); d.Report(v); };
        return d;
    }

    static LTDescr Tween(GameObject owner, Object target, float time, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
    {
        LTDescr d = Add(owner, target, time);
        Vector3 from = Vector3.zero, to = Vector3.zero;
        d.start = () => { from = get(); to = end(from); };
        d.apply = r => { Vector3 v = Lerp(from, to, r); set(v); d.Report(v); };
        return d;
    }

    static Vector3 ClosestAngles(Vector3 from, Vector3 to) => new Vector3(
        from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));

    // Unclamped (eases may overshoot); r == 1 gives exactly b.
    static float Lerp(float a, float b, float r) => r == 1f ? b : a + (b - a) * r;
    static Vector3 Lerp(Vector3 a, Vector3 b, float r) => new Vector3(Lerp(a.x, b.x, r), Lerp(a.y, b.y, r), Lerp(a.z, b.z, r));
    static Color Lerp(Color a, Color b, float r) => new Color(Lerp(a.r, b.r, r), Lerp(a.g, b.g, r), Lerp(a.b, b.b, r), Lerp(a.a, b.a, r));
}
