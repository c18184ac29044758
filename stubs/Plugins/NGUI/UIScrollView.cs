// Stand-in for NGUI's UIScrollView: a panel's scroller that keeps its settings and returns to its start.
using UnityEngine;

public class UIScrollView : BaseMonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
    }

    public enum DragEffect
    {
        None,
        Momentum,
        MomentumAndSpring,
    }

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;

    bool mStartSaved;
    Vector3 mStartPosition;
    Vector2 mStartClipOffset;

    public bool isDragging { get; internal set; }

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    void Start()
    {
        SaveStart();
    }

    void SaveStart()
    {
        if (mStartSaved)
        {
            return;
        }
        mStartSaved = true;
        mStartPosition = transform.localPosition;
        UIPanel p = panel;
        mStartClipOffset = p != null ? p.clipOffset : Vector2.zero;
    }

    /// <summary>Stops any spring and puts the view back where it started.</summary>
    public void ResetPosition()
    {
        if (!mStartSaved)
        {
            SaveStart();
            return;
        }
        // This restores the local position and clip offset saved at Start. NGUI's version instead
        // recalculates bounds and sets the drag amount from the panel's pivot.
        DisableSpring();
        transform.localPosition = mStartPosition;
        UIPanel p = panel;
        if (p != null)
        {
            p.clipOffset = mStartClipOffset;
        }
    }

    public void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null)
        {
            sp.enabled = false;
        }
    }
}
