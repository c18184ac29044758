/// <summary>
/// Takes the truncated efficacy value off a living Player's stamina as a Skill hit from the caster,
/// on turns IsApplySkillEffect allows.
/// </summary>
public class SkillFixedDamage : SkillEfficacy {
	public SkillFixedDamage(){}

	public override void ApplySkillEffect(BaseObject bo){
		if(!(bo is Player))
			return;

		Player p = bo as Player;

		if(p.isDead)
			return;
		
		p.SubStamina(m_EfficacyValueToInt, m_Player, eSkillHit.none, 1f, CollisionObjectType.Skill, false);
	}
}
