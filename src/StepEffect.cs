/*
 * Moves a Spine effect from start or active into a looping idle, and finishes with end before
 * hiding. HideEffect(bool) plays end instead of hiding at once; the parameterless HideEffect runs
 * the base hide once end completes.
 */
using System;
using Spine;

public class StepEffect : SkinEffect
{
    protected override void AnimationComplete(AnimationState state, int trackIndex, int loopCount)
    {
        m_EffectAnimation.state.Complete -= AnimationComplete;

        // A completed event animation, named by m_EventKey, clears the key and returns to looping
        // idle.
        if(string.IsNullOrEmpty(m_EventKey)==false && m_EffectAnimation.AnimationName == m_EventKey)
        {
            m_EventKey = null;
            loop = true;

            m_EffectAnimation.AnimationName = null;
            m_EffectAnimation.loop = true;
            m_EffectAnimation.AnimationName = "idle";
        }
        else
        {
            switch (m_EffectAnimation.AnimationName)
            {
                case "start":
                    loop = true;
                    m_EffectAnimation.AnimationName = null;
                    m_EffectAnimation.loop = true;
                    m_EffectAnimation.AnimationName = "idle";
                    break;
                case "active":
                    loop = true;
                    m_EffectAnimation.AnimationName = null;
                    m_EffectAnimation.loop = true;
                    m_EffectAnimation.AnimationName = "idle";
                    break;
                case "end":
                    loop = false;
                    m_EffectAnimation.AnimationName = null;
                    m_EffectAnimation.loop = false;

                    HideEffect();
                    break;
            }
        }
    }

    public override void HideEffect(bool isPush)
    {
        m_EffectAnimation.AnimationName = "end";
        // The handler is attached after end starts, so its completion reaches the end case above.
        m_EffectAnimation.state.Complete += AnimationComplete;
    }

    public void HideEffect()
    {
        base.HideEffect(false);
    }

    public override void EffectEvent(string key)
    {
        // Events are ignored while end plays or when the requested animation is already playing.
        if (m_EffectAnimation.AnimationName == "end")
            return;

        if (m_EffectAnimation.AnimationName.CompareTo(key) == 0)
            return;

        PlaySpineAninmation(key, false);
    }
}
