/// <summary>
/// Sets each cookie or ball's rigidbody mass from SkillFunc.GetMass and the efficacy value, then
/// restores GetBaseMass when the skill ends; other objects are ignored both times.
/// </summary>
public class SkillMass : SkillEfficacy {

	public SkillMass(){}

	public override void ApplySkillEffect(BaseObject bo){
		if(!(bo is CookieBallBase))
			return;

		CookieBallBase c_bo = bo as CookieBallBase;

		c_bo.rigidbody2D.mass = SkillFunc.GetMass(bo, m_EfficacyValue);
	}

	public override void EndSkillTarget(BaseObject bo){
		if(!(bo is CookieBallBase))
			return;

		CookieBallBase c_bo = bo as CookieBallBase;
		c_bo.rigidbody2D.mass = c_bo.GetBaseMass();
	}
}
