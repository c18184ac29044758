/*
 * Shows a Spine shield that counts down remaining hits. A collision lowers the count only when the
 * effect's team is not the one taking its turn, and plays hitNN_active for the old count. When
 * that animation completes, the effect switches to hitNN_idle for the new count, or hides at zero.
 * ShowEffectObject must run first to pick the team, skin and starting count.
 */
using System;
using Spine;

public class GoalEffect : EffectBehaviour
{
    private int m_ProtectCount = 0;

    public int ProtectCount
    {
        get { return m_ProtectCount; }
        protected set
        {
            if (m_ProtectCount == value)
                return;

            // Only a decrease from a positive count animates, and the animation is named by the
            // old count: going from 3 to 2 plays hit03_active, while increases are just stored.
            if (m_ProtectCount > value && m_ProtectCount > 0)
            {
                m_EffectAnimation.state.Complete += AnimationComplete;
                m_EffectAnimation.AnimationName = string.Format("hit{0:00}_active", m_ProtectCount);
            }
            
            m_ProtectCount = value;
        }
    }

    public Action m_HitAction;
    CollisionObjectType m_CheckOBjectType;

    public override void ShowEffectObject(UnityEngine.Transform _parent, Action end_action, params object[] args)
    {
        // args[0] must be a boxed int: 0 means my team, any other value means the other team, and
        // its text also names the skin.
        m_CheckOBjectType = (int)args[0]==0? CollisionObjectType.My_team_Cookie : CollisionObjectType.Other_team_Cookie;
        m_EffectAnimation.initialSkinName = args[0].ToString();
        m_EffectAnimation.skeleton.SetSkin(m_EffectAnimation.initialSkinName);

        base.ShowEffectObject(_parent, end_action, args);
    
        // Set on the field rather than the property, so the starting count plays no hit animation.
        m_ProtectCount = (int)args[1];
    }

    protected override void AnimationComplete(AnimationState state, int trackIndex, int loopCount)
    {
        m_EffectAnimation.state.Complete -= AnimationComplete;
        if (m_ProtectCount == 0)
        {
            HideEffect(true);
            return;
        }

        string animation = string.Format("hit{0:00}_idle", m_ProtectCount);
        var data = state.Data.skeletonData.FindAnimation(animation);
        if (data == null)
            return;
        m_EffectAnimation.AnimationName = null;
        m_EffectAnimation.AnimationName = animation;
    }

    public void SetCount(int count)
    {
        ProtectCount = count;
    }

    void OnCollisionEnter2D(UnityEngine.Collision2D collision)
    {
        GameManager.Instance.OnEventCollsionEnter2D(collision, HitEvent);
    }

    void HitEvent(UnityEngine.Collision2D collision)
    {
        if (collision == null)
        {
            return;
        }

        if (IsMyCookie() == false)
        {
            ProtectCount--;
            if (m_HitAction != null)
                m_HitAction();
        }
    }

    bool IsMyCookie()
    {
        return (BaseMode.m_MyTurn && m_CheckOBjectType == CollisionObjectType.My_team_Cookie) ||
                (BaseMode.m_MyTurn==false && m_CheckOBjectType == CollisionObjectType.Other_team_Cookie);
    }

    public void EndEffect()
    {
        // With protection left, end plays and the object returns to EffectManager when it
        // completes; otherwise any pending hit handler is detached and the object returns at once.
        if (m_ProtectCount > 0)
        {

            m_EffectAnimation.AnimationName = null;
            m_EffectAnimation.state.Complete += EndAnimationComplete;
            m_EffectAnimation.AnimationName = "end";

        }
        else
        {
            m_EffectAnimation.state.Complete -= AnimationComplete;
            m_EffectAnimation.AnimationName = null;
            EffectManager.Instance.EffectPush(this);
        }
    }

    void EndAnimationComplete(AnimationState state, int trackIndex, int loopCount)
    {
        m_EffectAnimation.state.Complete -= EndAnimationComplete;
        m_EffectAnimation.AnimationName = null;
        EffectManager.Instance.EffectPush(this);
    }
}
