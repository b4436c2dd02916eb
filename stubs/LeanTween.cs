// A small working replacement of the LeanTween tween library: only the calls the scripts make.
// Each tween runs from the value at its start to its target, advanced once a frame by its runner.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal Action<float> apply;
    internal float time, passed;
    int legs = 1;
    bool pingPong;
    Func<float, float> ease = p => p;
    Action complete;

    public LTDescr setLoopPingPong() => setLoopPingPong(-1);
    public LTDescr setLoopPingPong(int loops)
    {
        pingPong = true;
        legs = loops < 0 ? -1 : 2 * loops;
        return this;
    }
    public LTDescr setLoopClamp()
    {
        legs = -1;
        return this;
    }
    public LTDescr setEaseInCirc()
    {
        ease = p => 1 - (float)Math.Sqrt(1 - p * p);
        return this;
    }
    public LTDescr setEaseInBounce()
    {
        ease = p => 1 - OutBounce(1 - p);
        return this;
    }
    public LTDescr setOnComplete(Action onComplete)
    {
        complete = onComplete;
        return this;
    }

    static float OutBounce(float p)
    {
        const float n = 7.5625f, d = 2.75f;
        if (p < 1 / d) return n * p * p;
        if (p < 2 / d) return n * (p -= 1.5f / d) * p + 0.75f;
        if (p < 2.5f / d) return n * (p -= 2.25f / d) * p + 0.9375f;
        return n * (p -= 2.625f / d) * p + 0.984375f;
    }

    /// <summary>Returns true once the tween has finished.</summary>
    internal bool Step(float dt)
    {
        passed += dt;
        var leg = (int)(passed / time);
        if (legs >= 0 && leg >= legs) {
            apply(pingPong ? 0 : 1);
            complete?.Invoke();
            return true;
        }
        var p = passed % time / time;
        apply(ease(pingPong && leg % 2 == 1 ? 1 - p : p));
        return false;
    }
}

public class LeanTweenRunner : MonoBehaviour
{
    static LeanTweenRunner runner;
    readonly List<LTDescr> tweens = new List<LTDescr>();

    internal static LTDescr Add(GameObject target, float time, Action<float> apply)
    {
        if (!runner) runner = new GameObject("LeanTween").AddComponent<LeanTweenRunner>();
        var tween = new LTDescr { target = target, time = time, apply = apply };
        runner.tweens.Add(tween);
        return tween;
    }

    internal static void Cancel(GameObject target) => runner?.tweens.RemoveAll(t => t.target == target);

    void Update()
    {
        foreach (var tween in tweens.ToArray())
            if (tweens.Contains(tween) && (!tween.target || tween.Step(Time.deltaTime)))
                tweens.Remove(tween);
    }
}

public static class LeanTweenExtensions
{
    public static LTDescr LeanScale(this GameObject target, Vector3 to, float time)
    {
        var from = target.transform.localScale;
        return LeanTweenRunner.Add(target, time, p => target.transform.localScale = from + (to - from) * p);
    }

    public static LTDescr LeanMoveLocalY(this GameObject target, float to, float time)
    {
        var from = target.transform.localPosition;
        return LeanTweenRunner.Add(target, time, p => target.transform.localPosition = new Vector3(from.x, from.y + (to - from.y) * p, from.z));
    }

    public static LTDescr LeanRotateAround(this GameObject target, Vector3 axis, float degrees, float time)
    {
        var from = target.transform.localRotation;
        return LeanTweenRunner.Add(target, time, p => target.transform.localRotation = from * Quaternion.AngleAxis(degrees * p, axis));
    }

    public static void LeanCancel(this GameObject target) => LeanTweenRunner.Cancel(target);
}
