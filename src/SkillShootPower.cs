/// <summary>
/// Overwrites a Player target's rigidbody velocity with SkillFunc.GetShootPower for the caster and
/// the efficacy value.
/// </summary>
public class SkillShootPower : SkillEfficacy {

	public SkillShootPower(){}

	public override void ApplySkillEffect(BaseObject bo){
		if(!(bo is Player))
			return;

		Player p = bo as Player;

		p.rigidbody2D.velocity = SkillFunc.GetShootPower(m_Player, m_EfficacyValue);
	}
}
