// Stand-in for NGUI's UISpriteAnimation: steps the sprite beside it through the atlas sprites named namePrefix*.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : BaseMonoBehaviour
{
    [SerializeField] protected int mFPS = 30;
    [SerializeField] protected string mPrefix = "";
    [SerializeField] protected bool mLoop = true;

    protected UISprite mSprite;
    protected float mDelta = 0f;
    protected int mIndex = 0;
    protected List<string> mSpriteNames = new List<string>();

    public int frameIndex
    {
        get { return mIndex; }
        set { mIndex = value; }
    }

    public string namePrefix
    {
        get { return mPrefix; }
        set
        {
            if (mPrefix != value)
            {
                mPrefix = value;
                RebuildSpriteList();
            }
        }
    }

    void Start()
    {
        RebuildSpriteList();
    }

    void Update()
    {
        if (mSprite == null || mSpriteNames.Count < 2 || mFPS <= 0)
        {
            return;
        }
        // This uses scaled Time.deltaTime, so a zero time scale stops the animation. NGUI's
        // version advances on real, unscaled time.
        mDelta += Time.deltaTime;
        float rate = 1f / mFPS;
        while (rate < mDelta)
        {
            mDelta -= rate;
            if (++mIndex >= mSpriteNames.Count)
            {
                // Without loop, this holds the last frame and keeps updating. NGUI's version wraps
                // to frame 0 and stops the animation, leaving the last shown sprite in place.
                mIndex = mLoop ? 0 : mSpriteNames.Count - 1;
            }
        }
        if (mIndex < 0 || mIndex >= mSpriteNames.Count)
        {
            mIndex = 0;
        }
        mSprite.spriteName = mSpriteNames[mIndex];
    }

    void RebuildSpriteList()
    {
        if (mSprite == null)
        {
            mSprite = GetComponent<UISprite>();
        }
        mSpriteNames.Clear();
        if (mSprite != null && mSprite.atlas != null)
        {
            List<UISpriteData> sprites = mSprite.atlas.spriteList;
            for (int i = 0; i < sprites.Count; ++i)
            {
                UISpriteData sprite = sprites[i];
                if (string.IsNullOrEmpty(mPrefix) || sprite.name.StartsWith(mPrefix))
                {
                    mSpriteNames.Add(sprite.name);
                }
            }
            mSpriteNames.Sort();
        }
    }
}
