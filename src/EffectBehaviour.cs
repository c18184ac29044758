/*
 * Drives a pooled visual effect that m_Type makes a Spine animation, a Unity Animator clip or a
 * legacy ellipsoid particle system. ShowEffectObject reparents and activates the object, stores an
 * end callback and starts playback. A non-looping Spine run subscribes AnimationComplete, and an
 * Animator run waits through Utility.CheckStopAnimationEnumerator; both paths end in HideEffect.
 * HideEffect pushes the object back to the EffectManager pool, reparents it under the manager and
 * fires the end callback once. SetScale multiplies the particle sizes captured in Awake.
 */
using System;
using UnityEngine;

public class EffectBehaviour : PoolObject
{
    public enum EffectType
    {
        SpineAnimation,
        UnityAnimator,
        EllipsoidParticle,
        Trail,
    }

    [SerializeField]
    protected EffectType m_Type = EffectType.SpineAnimation;

    [SerializeField]
    EllipsoidParticleEmitter m_ParticleEmitter;
    [SerializeField]
    ParticleRenderer m_ParticleRenderer;
    //start 사이즈
    [SerializeField]
    float m_fBaseSize;

    [SerializeField]
    float m_fBaseLengthScale;

    [SerializeField]
    float m_fBaseMAXSize;

    [SerializeField]
    protected SkeletonAnimation m_EffectAnimation;
    //start 애니메이션 값
    [SerializeField]
    string m_Animation_Name;
    [SerializeField]
    string m_SoundFXName;
    [SerializeField]
    bool m_isLoop;

    public bool m_isFollow;
    protected Action m_endAction;
    public Action<GameObject> m_TriggerEnter;
    protected string m_EventKey;

    public EffectType GetEffectType
    {
        get
        {
            return m_Type;
        }
    }

    public bool loop { get { return m_isLoop; } set {  m_isLoop = value; } }

    protected void Awake()
    {
        // Records the inspector particle sizes once, so SetScale always scales from the originals.
        // Scale 2 on a base size of 0.5 gives 1, however many times it is applied.
        if (m_Type == EffectType.EllipsoidParticle)
        {
            m_fBaseSize = m_ParticleEmitter.maxSize;
            m_fBaseLengthScale = m_ParticleRenderer.lengthScale;
            m_fBaseMAXSize = m_ParticleRenderer.maxParticleSize;
        }
    }

    public virtual void ShowEffectObject(Transform _parent, Action end_action, params System.Object[] args)
    {
        if (_parent != null)
        {
            this.Parent = _parent;
        }

        this.m_endAction = end_action;

        SetActive(true);
        // EllipsoidParticle and Trail effects are only activated here; they get no playback step
        // and no automatic hide.
        switch (m_Type)
        {
            case EffectType.UnityAnimator:
                StartCoroutine(Utility.CheckStopAnimationEnumerator(animator, m_Animation_Name, HideEffect));
                break;
            case EffectType.SpineAnimation:
                PlaySpineAninmation(m_Animation_Name, m_isLoop);
                break;
        }
    }

    protected void PlaySpineAninmation(string animation_name, bool loop)
    {
        if (m_Type != EffectType.SpineAnimation || m_EffectAnimation == null)
        {
            return;
        }

        if (m_EffectAnimation.state == null)
        {
            Debug.LogError(animation_name + "의 state 가 없습니다.");
            return;
        }

        if (m_EffectAnimation.state.Data == null)
        {
            Debug.LogError(animation_name + " 가 없습니다.");
            return;
        }

        var animationData = m_EffectAnimation.state.Data.skeletonData.FindAnimation(animation_name);
        if (animationData == null)
        {
            Debug.Log("animationData 가 없다.");
            return;
        }

        // loop here is the parameter, which shadows the loop property. A "start" animation
        // therefore never loops for this call, while m_isLoop stays unchanged.
        if (animation_name.CompareTo("start") == 0)
        {
            loop = false;
        }

        // Clearing the name first makes the next assignment count as a change, so the same
        // animation restarts from the beginning.
        m_EffectAnimation.AnimationName = null;
        m_EffectAnimation.loop = loop;
        m_EffectAnimation.AnimationName = animation_name;

        // A skin other than "default", such as one set by CollisionEffect, needs Reset to rebuild
        // the skeleton with initialSkinName.
        if (m_EffectAnimation.initialSkinName.CompareTo("default") != 0)
            m_EffectAnimation.Reset();

        // AnimationComplete removes this handler on its first call, so each non-looping play hides
        // the effect once.
        if (!loop)
            m_EffectAnimation.state.Complete += this.AnimationComplete;
    }

    public override void SetScale(float scale)
    {
        switch (m_Type)
        {
            case EffectType.UnityAnimator:
            case EffectType.SpineAnimation:
                base.SetScale(scale);
                break;
            case EffectType.EllipsoidParticle:
                float fSize = m_fBaseSize * scale;
                // Particles get one fixed size, with min and max both set to the scaled base size.
                m_ParticleEmitter.minSize = m_ParticleEmitter.maxSize = fSize;
                m_ParticleRenderer.lengthScale = m_fBaseLengthScale * scale;
                m_ParticleRenderer.maxParticleSize = m_fBaseMAXSize * scale;
                break;
        }
    }
    
    public void PlayFxSound(string sound_name)
    {
        // An explicit sound_name takes priority; otherwise the inspector m_SoundFXName plays, and
        // with neither nothing happens.
        if (string.IsNullOrEmpty(sound_name) == false)
        {
            SingletonObject<SoundManager>.Instance.PlayFX(sound_name);
        }
        else if (string.IsNullOrEmpty(m_SoundFXName) == false)
        {
            SingletonObject<SoundManager>.Instance.PlayFX(m_SoundFXName);
        }
        else
        {
            return;
        }
    }

    protected virtual void AnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        m_EffectAnimation.state.Complete -= this.AnimationComplete;
        HideEffect();
    }
    void HideEffect()
    {
        HideEffect(false);
    }
    public virtual void HideEffect(bool isPush)
    {
        var eff_mgr = SingletonObject<EffectManager>.Instance;
        // With isPush true the push into the EffectManager pool is skipped, but the reparenting
        // and the callback still happen.
        if (isPush == false)
        {
            eff_mgr.Push(this);
        }

        Parent = eff_mgr.transform;
        if (m_endAction != null)
        {
            // The callback is cleared before it runs, so it fires only once, even if it shows the
            // effect again and stores a new callback.
            var temp_action = m_endAction;
            m_endAction = null;
            temp_action();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Forwards the other collider's GameObject to the handler assigned to m_TriggerEnter.
        if (m_TriggerEnter != null)
            m_TriggerEnter(collision.gameObject);
    }

    public virtual void EffectEvent(string key)
    {

    }
}
