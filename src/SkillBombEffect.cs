/*
 * Plays a one-shot idle Spine animation; when it completes, the effect hides, damages each target
 * in a copied list, shows a bomb effect on each target hit, and heals the casting player.
 * StartAction must be called first; it subscribes the completion handler and resets the hide
 * timer.
 */
using System.Collections.Generic;
using Spine;
using UnityEngine;

public class SkillBombEffect : MonoBehaviour
{
    public SkeletonAnimation ani;
    public EffectBehaviour effect;
    Player m_player;
    List<Player> m_targetList = new List<Player>();

    int m_damage;
    bool m_isNeedHide;
    float m_time;
    public string bomb_name = "fx_batoman_bomb";

    public void StartAction(Player _player ,int _damage ,List<Player>  _targetList)
    {
        m_player = _player;
        ani.SetActive(true);
        ani.AnimationName = null;
        ani.loop = false;
        ani.AnimationName = "idle";

        ani.state.Complete += AnimationComplete_main;
        
        // The targets are copied, so later changes to the caller's list don't alter who is hit.
        m_targetList.Clear();
        for (int i = 0; i < _targetList.Count; i++)
        {
            m_targetList.Add(_targetList[i]);
        }
        m_damage = _damage;

        m_isNeedHide = false;
        m_time = 0f;
    }

    void Update()
    {
        if (m_isNeedHide)
        {
            m_time += Time.deltaTime;

            if (m_time > 1.0f)
            {
            }
        }
    }

    void AnimationComplete_main(Spine.AnimationState state, int trackIndex, int loopCount)
    {

        m_isNeedHide = true;

        // Detaching here stops a reused effect from collecting a second handler on its next
        // StartAction.
        ani.state.Complete -= AnimationComplete_main;
        ani.SetActive(false);

        // 쿠키에 데미지 처리

        if(null != m_player && null != m_targetList)
        {
            for (int i = 0; i < m_targetList.Count; i++)
            {


                var target = m_targetList[i];
                if (target == null)
                    continue;
                // Targets that are null or flagged IsChangeBall are skipped but still count toward
                // the heal below.
                if (target.IsChangeBall)
                    continue;

                target.SubStamina(m_damage, target, eSkillHit.none, 0.4f, CollisionObjectType.Other_team_Cookie, false);

                var bombPosition = target.transform.position;

                string effectName = bomb_name;
                EffectManager.Instance.ShowEffect(effectName, bombPosition, null, new object[] { target.m_MyColor });



            }

            // The heal is 40% of the damage per listed target, skipped ones included: 3 targets at
            // 50 damage give 3*50*40/100 = 60.
            int HealStamina = m_targetList.Count * m_damage * 40 / 100;

            m_player.AddStamina(HealStamina);
        }
    }
}
