/// <summary>
/// Cuts a living Player's stamina by a percentage, truncated: stamina 80 at value 25 becomes 60;
/// the turn check is skipped.
/// </summary>
public class SkillPercentDamage : SkillEfficacy {

	public SkillPercentDamage() : base(false){}

	public override void ApplySkillEffect(BaseObject bo){
		if(!(bo is Player))
			return;

		Player p = bo as Player;

		//적용 시작 
		if(p.isDead)
			return;

		float subStamina = p.Stamina * (100 - m_EfficacyValue) / 100; 
		p.SetStamina((int)subStamina);
	}
}
