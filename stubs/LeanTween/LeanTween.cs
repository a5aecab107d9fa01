// Stand-in for the LeanTween tween library (LeanTween, LTDescr), written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Headless there are no frames in between: the value a tween ends on is set at once, and the
// tween is remembered until its time is over, so isTweening answers true while it would run.
public class LTDescr
{
    internal GameObject target;
    internal float start, time;
    int legs = 1; // < 0: forever
    bool pingPong;
    readonly Action<bool> apply; // true: the end value, false: the start value

    internal LTDescr(GameObject target, float time, Action<bool> apply)
    {
        this.target = target; this.time = time; this.apply = apply;
        start = Time.time;
        apply(true);
    }

    internal bool running { get { return target != null && (legs < 0 || Time.time < start + time * legs); } }

    public LTDescr setLoopPingPong() { pingPong = true; legs = -1; apply(true); return this; }
    // A ping-pong with an even count comes back to where it started.
    public LTDescr setRepeat(int count) { legs = count; apply(!(pingPong && count % 2 == 0)); return this; }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject target, float time, Action<bool> apply)
    {
        tweens.RemoveAll(t => !t.running);
        LTDescr d = new LTDescr(target, time, apply);
        tweens.Add(d);
        return d;
    }

    static LTDescr Tint(Graphic g, GameObject go, Color to, float time)
    {
        Color from = g == null ? to : g.color;
        return Add(go, time, end => { if (g != null) g.color = end ? to : from; });
    }

    public static LTDescr color(RectTransform rect, Color to, float time) { return Tint(rect.GetComponent<Graphic>(), rect.gameObject, to, time); }
    public static LTDescr textColor(RectTransform rect, Color to, float time) { return Tint(rect.GetComponent<Text>(), rect.gameObject, to, time); }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        Vector3 from = go.transform.localScale;
        return Add(go, time, end => go.transform.localScale = end ? to : from);
    }

    public static bool isTweening(GameObject go) { return tweens.Exists(t => t.target == go && t.running); }
    public static void cancel(GameObject go) { tweens.RemoveAll(t => t.target == go); }
}
