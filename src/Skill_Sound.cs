/*
 * Plays one named sound at a skill's start or end, depending on its effect point. Start_Target,
 * Start_Center and Start_Player play it when SkillEffectAnimation runs, and End_Target, End_Center
 * and End_Player play it when EndSkill runs.
 */
using System.Collections.Generic;

public class Skill_Sound : BaseSkillEffect{
	string m_SoundName;

	public Skill_Sound(skillinfo _info, int idx) : base(_info, idx){ }

	public override void	Init(skillinfo _info, int idx){
		base.Init(_info, idx);
		// effect_name is used as the sound name passed to SoundManager.PlayFX.
		m_SoundName = m_info.effect_name[m_idx];
	}

	public override void SkillEffectAnimation(){
		switch(m_info.effect_point[m_idx]){
		case SkillEffectPoint.Start_Target:
		case SkillEffectPoint.Start_Center:
		case SkillEffectPoint.Start_Player:
			SingletonObject<SoundManager>.Instance.PlayFX(m_SoundName);
			break;
		}
	}

	public override void EndSkill(List<BaseObject> targetObjs){
		base.EndSkill(targetObjs);
		switch(m_info.effect_point[m_idx]){
		case SkillEffectPoint.End_Target:
		case SkillEffectPoint.End_Center:
		case SkillEffectPoint.End_Player:
			SingletonObject<SoundManager>.Instance.PlayFX(m_SoundName);
			break;
		}
	}
}
