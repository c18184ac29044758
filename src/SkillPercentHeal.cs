/// <summary>
/// Heals a living Player by a percentage of maximum stamina, truncated (max 150 at value 10 adds
/// 15), then queues CheckIdleCondition and plays the heal sound; the turn check is skipped.
/// </summary>
public class SkillPercentHeal : SkillEfficacy {

	public SkillPercentHeal() : base(false){}

	public override void ApplySkillEffect(BaseObject bo){
		if(!(bo is Player))
			return;

		Player p = (bo as Player);

		if(p.isDead)
			return;

		float heal_stamina = p.Max_Stamina * m_EfficacyValue / 100;
		p.AddStamina((int)heal_stamina);
		p.AddCondition(PlayerConditon.CheckIdleCondition);
	}
	
	public override void SkillEffectAnimation(){
		SingletonObject<SoundManager>.Instance.PlayFX("fx_game_heal");
	}
}
