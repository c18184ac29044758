/*
 * Marks objects with a skill-hit type parsed from the effect name: targets when the effect point
 * is zero, or the caster for Start_Center and Start_Player points. EndSkill strips that type again
 * with SubEnum from every marked object. Marked objects stay in m_EffectObject until then.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Skill_SendEffect 자신이 발생시키는 이펙트
/// </summary>
public class Skill_SendEffect : BaseSkillEffect{
	eSkillHit m_skillHit;

	List<BaseObject> m_EffectObject;

	public Skill_SendEffect(skillinfo _info, int idx) : base(_info, idx){ }

	public override void	Init(skillinfo _info, int idx){
		base.Init(_info, idx);
		// effect_name holds a number here, e.g. '4' becomes eSkillHit value 4; Convert throws on
		// text that is not a number.
		m_skillHit = (eSkillHit)Convert.ToInt32(m_info.effect_name[m_idx]);
		Utility.NewList(ref m_EffectObject);
	}

	public override void ApplySkillEffect(BaseObject bo){
		// An effect point of zero marks the target itself.
		if((byte)m_info.effect_point[m_idx] == 0){
			bo.Send_Effect_Type = m_skillHit;
			m_EffectObject.Add(bo);
		}
	}

	public override void SkillEffectAnimation(){
		switch(m_info.effect_point[m_idx]){
		case SkillEffectPoint.Start_Center:
		case SkillEffectPoint.Start_Player:
			m_Player.Send_Effect_Type = m_skillHit;
			m_EffectObject.Add(m_Player);
			break;
		}
	}

	public override void EndSkill(List<BaseObject> targetObjs){
		// The base per-target ending runs first; then the hit type is removed from everything
		// marked, including the caster.
		base.EndSkill(targetObjs);
		for(int i = 0; i < m_EffectObject.Count; i++){
			m_EffectObject[i].Send_Effect_Type = m_EffectObject[i].Send_Effect_Type.SubEnum(m_skillHit);
		}
		m_EffectObject.Clear();
	}
}
