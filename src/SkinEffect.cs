/*
 * For Spine effects, uses args[0] as the initial skin only if the skeleton data has a skin of that
 * name, then defers to the base display.
 */
using System;
using Spine;

public class SkinEffect : EffectBehaviour
{
    public override void ShowEffectObject(UnityEngine.Transform _parent, Action end_action, params object[] args)
    {
        if(m_Type == EffectType.SpineAnimation)
        {
            var skinData = m_EffectAnimation.state.Data.skeletonData.FindSkin(args[0].ToString());
            if (skinData != null)
                m_EffectAnimation.initialSkinName = args[0].ToString();
        }

        base.ShowEffectObject(_parent, end_action, args);
    }
}
