/// <summary>
/// Adds the truncated efficacy value as skill energy to a living Player target and shows it;
/// base(false) skips the turn check.
/// </summary>
public class SkillAddEnergy : SkillEfficacy {

	public SkillAddEnergy() : base(false){}

	public override void ApplySkillEffect(BaseObject bo){
		if(!(bo is Player))
			return;

		Player p = (bo as Player);

		if(p.isDead)
			return;

		p.AddSkillEnergy(m_EfficacyValueToInt);
		p.ShowEnergyFx(m_EfficacyValueToInt);
	}
}
