/*
 * Restores stamina to each player in range that containCollisionDic does not report and adds an
 * idle-check condition; EndSubSkillDuration clears the record.
 */
using UnityEngine;

/// <summary>
/// 범위내 대상에게 스킬발동시 스테미나 회복
/// </summary>
public class SkillHitHeal : SkillEfficacy
{
	public SkillHitHeal() : base(false)
	{

	}
	
	public override void ApplySkillEffect(BaseObject bo)
	{
		Player target = bo as Player;
		if (target == null)
			return;
		
		if (containCollisionDic(target))
			return;

		// The value is a percentage of maximum stamina: 2000 at 15 heals 300.
		float healamount = (target.Max_Stamina * m_EfficacyValue / 100f);

		target.AddStamina((int)healamount);

		target.AddCondition(PlayerConditon.CheckIdleCondition);
	}	
	
	public override void EndSubSkillDuration()
	{
		ClearCollisionDic();
	}
	
}
