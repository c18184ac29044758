/// <summary>
/// Calls SetAddAttack with the target's Attack times the efficacy value, truncated (Attack 50 at
/// 0.2 gives 10); ending calls ResetAttack.
/// </summary>
public class SkillAddPercentAttack : SkillEfficacy {

	public SkillAddPercentAttack() {}

	public override void ApplySkillEffect(BaseObject bo){
		bo.SetAddAttack((int)(bo.Attack * m_EfficacyValue));
	}

	public override void EndSkillTarget(BaseObject bo){
		bo.ResetAttack();
	}
}
