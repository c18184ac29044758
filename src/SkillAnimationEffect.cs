/*
 * Starts a one-shot idle Spine animation, subscribes AnimationComplete to its Complete event, and
 * keeps the damage, target list and defence flag given to StartAnimation.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class SkillAnimationEffect : EffectBehaviour
{
    [SerializeField]
    SkeletonAnimation m_SkeletonAni;

    List<Player> m_TargetObjs;
    int m_Damage;
    bool m_IgnoreDefence;
    
    public void StartAnimation(int damage, List<Player> targetList, bool IgnoreDefence)
    {
        m_SkeletonAni.SetActive(true);
        m_SkeletonAni.AnimationName = null;
        m_SkeletonAni.loop = false;
        m_SkeletonAni.AnimationName = "idle";

        m_SkeletonAni.state.Complete += AnimationComplete;

        m_Damage = damage;
        // The list is stored by reference, so later changes made by the caller are visible here.
        m_TargetObjs = targetList;
        m_IgnoreDefence = IgnoreDefence;
    }

    void AnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
    }
}
