/*
 * Shows args[0] as text, scaled uniformly by args[1], which must be a boxed float or the cast
 * throws.
 */
using System;

public class HpEffect : EffectBehaviour
{
    [UnityEngine.SerializeField]
    tk2dTextMesh m_hp_text = null;

    public override void ShowEffectObject(UnityEngine.Transform _parent, Action end_action, params object[] args)
    {
        base.ShowEffectObject(_parent, end_action, args);
        m_hp_text.text = args[0].ToString();
        m_hp_text.scale = UnityEngine.Vector3.one * (float)args[1];
    }
}
