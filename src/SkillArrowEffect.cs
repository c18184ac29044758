/*
 * Plays a one-shot heal animation on a target player and follows the target each frame. It uses
 * the enemy skin when damage is positive and the ally skin otherwise. Damage and heal are
 * percentages of the target's Max_Stamina, applied at once in StartAction.
 */
using Spine;
using UnityEngine;

public class SkillArrowEffect : MonoBehaviour
{
    public SkeletonAnimation ani;
    public EffectBehaviour effect;
    int m_damage;
    int m_heal;
    Player m_target;

    public void StartAction(int _damage, int _heal ,Player _target)
    {
        m_target = _target;
        
        if (_damage > 0){
            ani.initialSkinName = "enemy";
        }
        else{
            ani.initialSkinName = "ally";
        }
        ani.skeleton.SetSkin(ani.initialSkinName);

        ani.AnimationName = null;
        ani.loop = false;
        ani.AnimationName = "heal";

        m_target = _target;
        m_damage = _damage;
        m_heal = _heal;
        transform.position = _target.transform.position;
        
        if (m_damage > 0){
            // Multiplying before dividing keeps small percentages: Max_Stamina 250 at 10 gives
            // 2500/100 = 25, whereas 250*(10/100) would be 0 in integer maths.
            int damage= m_target.Max_Stamina * m_damage / 100;
            m_target.SubStamina(damage, m_target, eSkillHit.none, 1f, CollisionObjectType.Other_team_Cookie, false);
        }

        if (m_heal > 0){
            int heal = m_target.Max_Stamina * m_heal / 100;
            m_target.AddStamina(heal);
        }
    }

    void Update()
    {
        // The effect stays where it is while no target is set.
        if (null == m_target)
            return;
        transform.position = m_target.transform.position;
    }

    void AnimationComplete_main(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if (null == m_target)
            return;
   
        if (m_damage > 0){
            int damage= m_target.Max_Stamina * m_damage / 100;
            m_target.SubStamina(damage, m_target, eSkillHit.none, 1f, CollisionObjectType.Other_team_Cookie, false);
        }

        if (m_heal > 0){
            int heal = m_target.Max_Stamina * m_heal / 100;
            m_target.AddStamina(heal);
        }

        effect.HideEffect(false);
    }


}
