/// <summary>
/// Grants a living Player a truncated percentage of its maximum skill energy (max 200 at value 15
/// gives 30); the turn check is skipped.
/// </summary>
public class SkillAddPercentEnergy : SkillEfficacy {

	public SkillAddPercentEnergy() : base(false){}

	public override void ApplySkillEffect(BaseObject bo){
		if(!(bo is Player))
			return;

		Player p = (bo as Player);

		if(p.isDead)
			return;

		int energy = (int)(p.Max_SkillEnergy * m_EfficacyValue / 100); 
		p.AddSkillEnergy(energy);
		p.ShowEnergyFx(energy);
	}
}
