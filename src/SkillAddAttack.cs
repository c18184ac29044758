/// <summary>
/// Passes the truncated efficacy value to each target's SetAddAttack, and calls ResetAttack when
/// the skill ends.
/// </summary>
public class SkillAddAttack : SkillEfficacy {

	public SkillAddAttack() {}

	public override void ApplySkillEffect(BaseObject bo){
		bo.SetAddAttack(m_EfficacyValueToInt);
	}

	public override void EndSkillTarget(BaseObject bo){
		bo.ResetAttack();
	}
}
