/*
 * Subtracts m_EfficacyValue stamina from each player in range, skipping those containCollisionDic
 * reports; EndSubSkillDuration clears that record so players can be hit again.
 */
using UnityEngine;

/// <summary>
/// 범위내 적에게 스킬발동시 스테미나 감소
/// </summary>
public class SkillHitDamage : SkillEfficacy
{
	public SkillHitDamage() : base(false)
	{
		
	}
	
	public override void ApplySkillEffect(BaseObject bo)
	{
		Player target = bo as Player;
		if(target == null)
			return;
		
		if(containCollisionDic(target))
			return;
		
		target.SubStamina((int)m_EfficacyValue, target , eSkillHit.none, 1f, CollisionObjectType.Bomb, false);
	}	
	
	public override void EndSubSkillDuration()
	{
		ClearCollisionDic();
	}

}
