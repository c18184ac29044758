/// <summary>
/// Adds the truncated efficacy value to a living Player's stamina and queues CheckIdleCondition;
/// the heal sound plays once per Apply, and the turn check is skipped.
/// </summary>
public class SkillHeal : SkillEfficacy {

	public SkillHeal() : base(false){}

	public override void ApplySkillEffect(BaseObject bo){
		if(!(bo is Player))
			return;

		Player p = (bo as Player);

		if(p.isDead)
			return;

		p.AddStamina(m_EfficacyValueToInt);
		p.AddCondition(PlayerConditon.CheckIdleCondition);
	}
	
	public override void SkillEffectAnimation(){
		SingletonObject<SoundManager>.Instance.PlayFX("fx_game_heal");
	}
}
