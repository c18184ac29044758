// Stand-in for NGUI's UIPanel: keeps depth and clip region, and reports when it moves (onClipMove).
using UnityEngine;

public class UIPanel : UIRect
{
    public delegate void OnClippingMoved(UIPanel panel);

    public OnClippingMoved onClipMove;

    [SerializeField] int mDepth = 0;
    [SerializeField] string mSortingLayerName;
    [SerializeField] Vector4 mClipRange = Vector4.zero;
    [SerializeField] Vector2 mClipOffset = Vector2.zero;
    [SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);

    bool mTracked;
    Vector3 mLastPosition;
    Vector2 mLastClipOffset;

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public string sortingLayerName
    {
        get { return mSortingLayerName; }
        set { mSortingLayerName = value; }
    }

    /// <summary>Clip region: x, y centre and z, w size.</summary>
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    public Vector2 clipSoftness
    {
        get { return mClipSoftness; }
        set { mClipSoftness = value; }
    }

    /// <summary>Size of the clip region, or of the screen when the panel does not clip.</summary>
    public Vector2 GetViewSize()
    {
        if (mClipRange.z > 0f && mClipRange.w > 0f)
        {
            return new Vector2(mClipRange.z, mClipRange.w);
        }
        return new Vector2(Screen.width, Screen.height);
    }

    /// <summary>Calls onClipMove once a frame in which the panel's position or clip offset changed.</summary>
    void LateUpdate()
    {
        Vector3 pos = transform.localPosition;
        if (!mTracked)
        {
            mTracked = true;
            mLastPosition = pos;
            mLastClipOffset = mClipOffset;
            return;
        }
        if (pos != mLastPosition || mClipOffset != mLastClipOffset)
        {
            mLastPosition = pos;
            mLastClipOffset = mClipOffset;
            if (onClipMove != null)
            {
                onClipMove(this);
            }
        }
    }
}
