// Stand-in for NGUI's UIWidget: keeps colour, alpha, size and depth; no drawing.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum AspectRatioSource
    {
        Free,
        BasedOnWidth,
        BasedOnHeight,
    }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;
    [SerializeField] protected AspectRatioSource mKeepAspectRatio = AspectRatioSource.Free;
    [SerializeField] protected float mAspectRatio = 1f;

    /// <summary>
    /// These setters only store the value; NGUI's widget invalidates itself for redraw when colour,
    /// alpha, depth or size change.
    /// </summary>
    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public int width
    {
        get { return mWidth; }
        set
        {
            mWidth = Mathf.Max(value, 2);
            if (mKeepAspectRatio == AspectRatioSource.BasedOnWidth && mAspectRatio > 0f)
            {
                mHeight = Mathf.RoundToInt(mWidth / mAspectRatio);
            }
        }
    }

    public int height
    {
        get { return mHeight; }
        set
        {
            mHeight = Mathf.Max(value, 2);
            if (mKeepAspectRatio == AspectRatioSource.BasedOnHeight)
            {
                mWidth = Mathf.RoundToInt(mHeight * mAspectRatio);
            }
        }
    }

    /// <summary>Switching to a locked ratio takes the ratio of the current size.</summary>
    public AspectRatioSource keepAspectRatio
    {
        get { return mKeepAspectRatio; }
        set
        {
            mKeepAspectRatio = value;
            if (value != AspectRatioSource.Free && mHeight != 0)
            {
                mAspectRatio = (float)mWidth / mHeight;
            }
        }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    public void SetDimensions(int w, int h)
    {
        mWidth = Mathf.Max(w, 2);
        mHeight = Mathf.Max(h, 2);
        if (mKeepAspectRatio != AspectRatioSource.Free && mHeight != 0)
        {
            mAspectRatio = (float)mWidth / mHeight;
        }
    }

    /// <summary>Rounds the position to whole units; there are no source images to take a native size from.</summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        pos.z = Mathf.Round(pos.z);
        // NGUI's base version also sets the local scale to the sign of x and y, with z at 1; this
        // one leaves the scale alone.
        transform.localPosition = pos;
    }
}
