// Stand-in for NGUI's SpringPanel: moves a panel to a target position over a few frames.
using UnityEngine;

public class SpringPanel : BaseMonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 13f;
    public OnFinished onFinished;

    /// <summary>
    /// Springs the object to pos (local position), moving the panel's clip offset the other way
    /// so the clipped area stays put, then calls onFinished.
    /// </summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, OnFinished onFinished = null)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.onFinished = onFinished;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 before = transform.localPosition;
        float factor = 1f - (float)System.Math.Exp(-strength * Time.unscaledDeltaTime);
        Vector3 after = Vector3.Lerp(before, target, factor);
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done)
        {
            after = target;
        }
        transform.localPosition = after;

        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector3 offset = after - before;
            Vector2 clip = panel.clipOffset;
            clip.x -= offset.x;
            clip.y -= offset.y;
            panel.clipOffset = clip;
        }

        if (done)
        {
            enabled = false;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
}
