/*
 * Applies a percent attack and defence buff of the efficacy value to a target player;
 * EndSkillTarget runs the base handling, then resets both buffs on the player it receives.
 */
using UnityEngine;

public class SkillTempAblityUp : SkillEfficacy
{
	Player m_Target = null;	
	
	public SkillTempAblityUp() : base(false)
	{
	}
	
	public override void ApplySkillEffect(BaseObject bo)
	{
		Player player = bo as Player;
		if(player == null) 
			return;
		
		m_Target = player;
		m_Target.SetBuffPercentAttack(m_EfficacyValue);
		m_Target.SetBuffPercentDefence(m_EfficacyValue);

	}

	public override void EndSkillTarget(BaseObject bo)
	{
		base.EndSkillTarget (bo);

		Player player = bo as Player;
		// The test is false when bo is not a Player.
		if (player)
		{
			player.ResetAddAttackBuff();
			player.ResetDefenceBuff();
		}
	}
}
