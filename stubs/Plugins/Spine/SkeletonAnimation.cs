// Stand-in for spine-unity's SkeletonAnimation (2.x, global namespace): plays its skeleton's animations in the frame loop.
using UnityEngine;

public class SkeletonAnimation : BaseMonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public string initialSkinName = "default";
    public bool loop;
    public float timeScale = 1f;

    [SerializeField] string _animationName;

    Spine.AnimationState m_State;
    Spine.Skeleton m_Skeleton;

    public Spine.AnimationState state
    {
        get
        {
            if (m_State == null)
            {
                Reset();
            }
            return m_State;
        }
    }

    public Spine.Skeleton skeleton
    {
        get
        {
            if (m_Skeleton == null)
            {
                Reset();
            }
            return m_Skeleton;
        }
    }

    /// <summary>
    /// The animation on track 0. Setting a new name plays it with the current loop; setting the
    /// same name again does nothing; null clears the track, so the next name plays from its start.
    /// </summary>
    public string AnimationName
    {
        get
        {
            Spine.TrackEntry entry = state.GetCurrent(0);
            return entry == null ? null : entry.Animation.name;
        }
        set
        {
            if (_animationName == value)
            {
                return;
            }
            _animationName = value;
            if (string.IsNullOrEmpty(value))
            {
                state.ClearTrack(0);
            }
            else
            {
                state.SetAnimation(0, value, loop);
            }
        }
    }

    void Awake()
    {
        if (m_State == null)
        {
            Reset();
        }
    }

    /// <summary>
    /// Rebuilds skeleton and state from skeletonDataAsset (a new state drops its Complete
    /// handlers), applies initialSkinName and plays AnimationName again from its start.
    /// </summary>
    public virtual void Reset()
    {
        Spine.SkeletonData data = skeletonDataAsset != null
            ? skeletonDataAsset.GetSkeletonData(false)
            : new Spine.SkeletonData(null);
        m_Skeleton = new Spine.Skeleton(data);
        if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
        {
            m_Skeleton.SetSkin(initialSkinName);
        }
        m_State = new Spine.AnimationState(new Spine.AnimationStateData(data));
        if (!string.IsNullOrEmpty(_animationName))
        {
            m_State.SetAnimation(0, _animationName, loop);
            Update(0f);
        }
    }

    public virtual void Update()
    {
        Update(Time.deltaTime);
    }

    public virtual void Update(float deltaTime)
    {
        deltaTime *= timeScale;
        skeleton.Update(deltaTime);
        state.Update(deltaTime);
    }
}
