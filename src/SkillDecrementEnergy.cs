/*
 * Immediately lowers a target player's skill energy by the efficacy value truncated to int, so
 * 25.7 subtracts 25.
 */
using UnityEngine;

/// <summary>
/// 그린보옴 즉발형 스킬 에너지 감소 
/// </summary>
public class SkillDecrementEnergy : SkillEfficacy
{
	Player m_Target = null;	
	
	public SkillDecrementEnergy() : base(false)
	{
		
	}
	
	public override void ApplySkillEffect(BaseObject bo)
	{
		Player player = bo as Player;
		if(player == null) 
			return;

		m_Target = player;
		m_Target.AddSkillEnergy((int)(-m_EfficacyValue));
	}
}
