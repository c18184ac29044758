/*
 * Ball spin skills: each subclass fixes one spin animation and its matching ushort skill ID.
 * Construction builds a one-entry replay record that targets the ball itself. Apply plays the spin
 * and hands that record to the ball's replay data. SkillEffectAnimation only replays the
 * animation. EndSkill switches to the stop animation for the ball's current rotation direction.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallBaseSpin : SkillEfficacy {

	private BallAniamtion m_ShootAnimation;
	private CookieBallBase m_this;
	private SimpleQue<Replay_Skill_info> m_sendList;

	/// <summary>
	/// The base constructor runs before a subclass constructor body, so m_sendList already exists
	/// when the subclass calls SetID.
	/// </summary>
	public BallBaseSpin(CookieBallBase _this, BallAniamtion ani_name) : base(false) {
		m_this = _this;
		m_ShootAnimation = ani_name;
		m_sendList = new SimpleQue<Replay_Skill_info>();
	}

	public static readonly ushort shoot_cw = 20000;
	public static readonly ushort shoot_ccw = 20001;
	public static readonly ushort strong_shoot_cw = 20002;
	public static readonly ushort strong_shoot_ccw = 20003;

	/// <summary>
	/// Maps the four shoot animations to their IDs. Any other animation yields 0.
	/// </summary>
	public static ushort GetAniNum(BallAniamtion ani_name) {
		switch(ani_name) {
		case BallAniamtion.shoot_cw:
			return shoot_cw;
		case BallAniamtion.shoot_ccw:
			return shoot_ccw;
		case BallAniamtion.strong_shoot_cw:
			return strong_shoot_cw;
		case BallAniamtion.strong_shoot_ccw:
			return strong_shoot_ccw;
		}
		return 0;
	}

	/// <summary>
	/// Besides recording the ID, appends one replay skill entry whose single target is this ball,
	/// identified by its UserIdx and ObjectID. Each call adds another entry to m_sendList.
	/// </summary>
	protected override void SetID (ushort _id) {
		base.SetID (_id);
		var target_info = Singleton<ReplayController>.Instance.NEW_Targetinfo(m_this.UserIdx, m_this.ObjectID);
		var targetlist = new SimpleQue<Target_info>();
		targetlist.Add(target_info);
		m_sendList.Add(Singleton<ReplayController>.Instance.NEW_ReplaySkillinfo(_id, targetlist));
	}

	public override void Apply (List<BaseObject> targetObjs) {
		m_this.SetBallAnimation(m_ShootAnimation);
		// The queue built in SetID is recorded as replay data with CollisionObjectType.None.
		m_this.AddReplaySkillData (CollisionObjectType.None, m_sendList);
	}

	public override void SkillEffectAnimation () {
		base.SkillEffectAnimation ();
		m_this.SetBallAnimation(m_ShootAnimation);
	}

	public override void EndSkill (List<BaseObject> targetObjs) {
		// ball_dir_rot is appended to "stop_" and parsed as a BallAniamtion, so a direction string
		// X selects stop_X. With no direction recorded, the current animation keeps running.
		if(!string.IsNullOrEmpty(m_this.ball_dir_rot)) {
			m_this.SetBallAnimation(Utility.ConvertEnum<BallAniamtion>(string.Format("stop_{0}", m_this.ball_dir_rot)));
		}
	}
}

public class BallCWSpin : BallBaseSpin {
	public BallCWSpin(CookieBallBase _this) : base(_this, BallAniamtion.shoot_cw) {
		SetID(shoot_cw);
	}
}

public class BallCCWSpin : BallBaseSpin {
	public BallCCWSpin(CookieBallBase _this) : base(_this, BallAniamtion.shoot_ccw) {
		SetID(shoot_ccw);
	}
}

public class BallCWSkillSpin : BallBaseSpin {
	public BallCWSkillSpin(CookieBallBase _this) : base(_this, BallAniamtion.strong_shoot_cw) {
		SetID(strong_shoot_cw);
	}
}

public class BallCCWSkillSpin : BallBaseSpin {
	public BallCCWSkillSpin(CookieBallBase _this) : base(_this, BallAniamtion.strong_shoot_ccw) {
		SetID(strong_shoot_ccw);
	}
}
