/*
 * Keeps the last player passed in and plays an effect on that player's transform; the effect's
 * Attack callback then removes a fraction of the target's maximum stamina, credited to the casting
 * player.
 */
using UnityEngine;

public class SkillCountAttack : SkillEfficacy
{
	Player m_Target = null;	

	public SkillCountAttack() : base(false)
	{

	}

	public override void ApplySkillEffect(BaseObject bo)
	{
		Player player = bo as Player;
		if(player == null) 
			return;

		m_Target = player;
	}
	
	public override void SkillEffectAnimation()
	{
		if (m_Target == null) 
			return;

		string effect = "fx_batoman";
		PoolObject po = SingletonObject<EffectManager>.Instance.ShowEffect(effect, Vector3.zero, null, m_Target.transform, Attack, m_Player.m_MyColor);
	}
	
	void Attack()
	{	
		Debug.Log ("attack");
		if( m_Target == null )
			return;
		
		CollisionObjectType type = CollisionObjectType.Bomb;
		// Damage is Max_Stamina times m_EfficacyValue, truncated: 1000 with 0.3 removes 300.
		m_Target.SubStamina( (int)(m_Target.Max_Stamina * m_EfficacyValue ), m_Player , eSkillHit.none, 1f, type, true);
		// A repeated callback does nothing until ApplySkillEffect sets a new target.
		m_Target = null;
	}
}
