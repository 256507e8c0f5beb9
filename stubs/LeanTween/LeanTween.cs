// Stand-in for the LeanTween tween library: the tweens the scripts call, advanced by Time.deltaTime
// in the Update of one updater object; ease setters are accepted and interpolate linearly.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTween updater;

    static LTDescr Add(GameObject go, float time, Action<float> apply)
    {
        if (updater == null)
        {
            GameObject g = new GameObject("~LeanTween");
            DontDestroyOnLoad(g);
            updater = g.AddComponent<LeanTween>();
        }
        LTDescr d = new LTDescr { go = go, time = time, apply = apply };
        tweens.Add(d);
        return d;
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        Vector3 from = t.position;
        return Add(go, time, p => t.position = from + (to - from) * p);
    }

    public static LTDescr moveY(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        float from = t.position.y;
        return Add(go, time, p => { Vector3 v = t.position; v.y = from + (to - from) * p; t.position = v; });
    }

    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        float from = t.localPosition.y;
        return Add(go, time, p => { Vector3 v = t.localPosition; v.y = from + (to - from) * p; t.localPosition = v; });
    }

    public static LTDescr rotate(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        Vector3 from = t.eulerAngles;
        return Add(go, time, p => t.eulerAngles = from + (to - from) * p);
    }

    public static LTDescr rotateAround(GameObject go, Vector3 axis, float degrees, float time)
    {
        // Here both methods add the rotation in local Euler angles; LeanTween's own rotateAround
        // takes its axis in world space.
        return rotateAroundLocal(go, axis, degrees, time);
    }

    public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float degrees, float time)
    {
        Transform t = go.transform;
        Vector3 from = t.localEulerAngles;
        return Add(go, time, p => t.localEulerAngles = from + axis * (degrees * p));
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        Vector3 from = t.localScale;
        return Add(go, time, p => t.localScale = from + (to - from) * p);
    }

    void Update()
    {
        // A snapshot, so tweens started by an onComplete begin on the next frame.
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.go == null)
            {
                tweens.Remove(d);
                continue;
            }
            // t counts one-way runs; a time of zero (or NaN) finishes at once.
            float t = d.time > 0 ? (d.elapsed += Time.deltaTime) / d.time : float.PositiveInfinity;
            float cycle = d.pingPong ? 2 : 1;
            bool done = d.loops < 0 ? !(d.time > 0) : t >= d.loops * cycle;
            float c = t % cycle;
            d.apply(done ? (d.pingPong ? 0 : 1) : c <= 1 ? c : 2 - c);
            if (!done)
            {
                continue;
            }
            tweens.Remove(d);
            try
            {
                d.onComplete?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

public class LTDescr
{
    internal GameObject go;
    internal float time, elapsed;
    internal Action<float> apply;
    internal Action onComplete;
    // loops: runs (or there-and-back trips) before completing, -1 forever.
    internal int loops = 1;
    internal bool pingPong;

    public LTDescr setEaseInOutQuad() { return this; }
    public LTDescr setEaseOutQuint() { return this; }
    public LTDescr setEaseOutBounce() { return this; }
    public LTDescr setEaseInOutCubic() { return this; }
    public LTDescr setEaseInQuint() { return this; }

    public LTDescr setLoopPingPong(int count = -1)
    {
        pingPong = true;
        loops = count;
        return this;
    }

    public LTDescr setLoopClamp()
    {
        loops = -1;
        return this;
    }

    public LTDescr setOnComplete(Action action)
    {
        onComplete = action;
        return this;
    }
}
