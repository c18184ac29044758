/// <summary>
/// Subtracts the efficacy value, truncated, from a living Player's stamina as a Skill hit from the
/// caster.
/// </summary>
public class SkillDamage : SkillEfficacy {

	public SkillDamage(){}

	public override void ApplySkillEffect(BaseObject bo){
		if(!(bo is Player))
			return;

		Player p = bo as Player;

		if(p.isDead)
			return;

		p.SubStamina((int)m_EfficacyValue, m_Player, eSkillHit.none, 1f, CollisionObjectType.Skill, false);
	}
}
