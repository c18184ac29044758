/*
 * Collects living players passed to ApplySkillEffect, then plays one pooled effect whose Attack
 * callback subtracts stamina from each collected player and empties the list, so every target
 * gathered before the animation is hit once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 폭탄맨 자폭 연출 스킬.
/// </summary>
public class SkillBomb : SkillEfficacy
{
	private List<Player> m_targetPlayer = new List<Player>();

	public SkillBomb() : base(false)
	{
		
	}

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player))
			return;

		Player player = bo as Player;
		if(player.isDead) 
			return;

		m_targetPlayer.Add(player);
	}
	
	public override void SkillEffectAnimation()
	{	
		string effect = "fx_batoman";
		// The effect is placed at the GameManager's position and Attack is handed to ShowEffect as
		// its callback.
		PoolObject po = SingletonObject<EffectManager>.Instance.ShowEffect(effect, SingletonObject<GameManager>.Instance.transform.position, null, null, Attack, m_Player.m_MyColor);

		if (po == null)
			return;
		    
		// Red team's effect is turned 180 degrees about the z axis; other colors get identity set
		// explicitly rather than keeping whatever rotation the object had.
		if (m_Player.m_MyColor == Team_Color.red) 
		{
			po.transform.rotation = Quaternion.AngleAxis(180, Vector3.forward);
		} 
		else
		{
			po.transform.rotation = Quaternion.identity;
		}

	}

	void Attack()
	{
		for (int i = 0; i < m_targetPlayer.Count; i++) 
		{
			Player target = m_targetPlayer[i];
			if (target == null)
				continue;

			// Players with IsChangeBall set take no damage.
			if( target.IsChangeBall )
				continue;

			target.SubStamina((int)m_EfficacyValue, target , eSkillHit.none, 0.4f, CollisionObjectType.Bomb, false);
		}

		// After clearing, a later animation only hits players added after this one.
		m_targetPlayer.Clear ();
	}
}
