/// <summary>
/// Sets an event attack on each target, keyed by a cookie type derived from the caster's layer, and
/// resets that same key when the skill ends.
/// </summary>
public class SkillAddEventAttack : SkillEfficacy {

	public SkillAddEventAttack() {}

	public override void ApplySkillEffect(BaseObject bo){
		CollisionObjectType type = BaseMode.GetCollisionObjectType(m_Player.LayerNum);
		// The two team types are swapped, so a caster on My_team_Cookie keys Other_team_Cookie and
		// the reverse; any other type passes through unchanged.
		switch(type){
		case CollisionObjectType.My_team_Cookie:
			type = CollisionObjectType.Other_team_Cookie;
			break;
		case CollisionObjectType.Other_team_Cookie:
			type = CollisionObjectType.My_team_Cookie;
			break;
		}
		bo.SetEventAttack(type, m_EfficacyValueToInt);
	}

	public override void EndSkillTarget(BaseObject bo){
		// This must repeat the mapping in ApplySkillEffect, or the reset would hit a different key
		// than the one that was set.
		CollisionObjectType type = BaseMode.GetCollisionObjectType(m_Player.LayerNum);
		switch(type){
		case CollisionObjectType.My_team_Cookie:
			type = CollisionObjectType.Other_team_Cookie;
			break;
		case CollisionObjectType.Other_team_Cookie:
			type = CollisionObjectType.My_team_Cookie;
			break;
		}
		bo.ResetEventAttack(type);
	}
}
