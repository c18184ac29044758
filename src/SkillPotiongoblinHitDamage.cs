/*
 * For each living player not in the collision record, spawns a potion effect at that player,
 * starts its SkillArrowEffect with the efficacy value, and switches the caster's Spine animation
 * to a one-shot throw that returns to looping idle when it completes. EndSkill clears the
 * collision record.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 포션고블린 공격용.
/// </summary>
public class SkillPotiongoblinHitDamage : SkillEfficacy
{
	public SkillPotiongoblinHitDamage() : base(false)
	{

	}

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player))
			return;

		Player target = bo as Player;
		if (target.isDead)
			return;

		if (containCollisionDic(target))
			return;

		string effectName = "fx_potiongoblin";
		PoolObject po = SingletonObject<EffectManager>.Instance.ShowEffect(effectName, target.transform.position, null, target.m_MyColor );

		SkillArrowEffect arrow = po.gameObject.GetComponent<SkillArrowEffect>();
		if( null != arrow )
		{
			arrow.StartAction( m_EfficacyValueToInt, 0, target );
		}

		// Skipping while throw is already playing keeps AnimationComplete_main from being
		// subscribed twice when several targets are hit together.
		if( m_Player.SpineAnimator.AnimationName != "throw" )
		{
			m_Player.SpineAnimator.AnimationName = null;
			m_Player.SpineAnimator.state.Complete += AnimationComplete_main;
			m_Player.SpineAnimator.loop = false;
			m_Player.SpineAnimator.AnimationName = "throw";
		}
	}

	void AnimationComplete_main(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		m_Player.SpineAnimator.AnimationName = null;
		// Unsubscribing here stops the handler from firing on later completions.
		m_Player.SpineAnimator.state.Complete -= AnimationComplete_main;
		m_Player.SpineAnimator.loop = true;
		m_Player.SpineAnimator.AnimationName = "idle";

	}

	public override void EndSkill(List<BaseObject> targetObjs)
	{
		ClearCollisionDic();
	}
}
