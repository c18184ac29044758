/*
 * Player states driven by PlayerFSM. Each state plays one Spine animation on Enter. A looping
 * state stays until a queued condition moves it, while a non-looping state leaves through
 * request_exit once its animation completes. Every Execute peeks the highest-priority condition
 * and asks Check_Execute, which subclasses override and usually chain to the base, for a target
 * state type. It then clears the whole condition queue and changes state if a type came back.
 * Shared helpers pick Idle or DeadAgo by stamina, one of three Beshot states by damage size, and a
 * shoot state by condition.
 */
using UnityEngine;
using System.Collections.Generic;
using ByTheTale.StateMachine;
using Spine;

public class PlayerStateBase : State<PlayerStateBase, PlayerFSM> {

	protected Player m_Player;
	protected PlayerAnimation m_Animation;
	protected bool m_Loop;

	/// <summary>
	/// ani names the Spine animation, which is looked up by its enum name. loop decides whether
	/// finishing the animation ends the state.
	/// </summary>
	public PlayerStateBase(PlayerAnimation ani, bool loop = false) {
		m_Animation = ani;
		m_Loop = loop;
	}

	protected PlayerConditon Condition {
		get {
			return m_Machine.ConditionPeek();
		}
	}

	public void SetPlayer(Player p) {
		m_Player = p;
	}

	public override void Enter () {
		ChangeAnimation();
	}

	/// <summary>
	/// The queue is cleared every update even when no transition happens, so a condition this state
	/// does not handle is lost rather than kept for the next state.
	/// </summary>
	public override void Execute () {
		End_Execute(Check_Execute(null, Condition));
	}

	/// <summary>
	/// t is a type preset by a subclass. Dead returns at once, draw, win and lose overwrite t, and
	/// any other condition passes t through unchanged.
	/// </summary>
	public virtual System.Type Check_Execute(System.Type t, PlayerConditon p_condition) {
		switch(p_condition) {
		case PlayerConditon.CheckDeadConditon:
			return DeadStateType;
		case PlayerConditon.CheckDrawCondtion:
			t = Fail2StateType;
			break;
		case PlayerConditon.CheckWinCondtion:
			t = SuccessStateType;
			break;
		case PlayerConditon.CheckLoseCondtion:
			t = Fail1StateType;
			break;
		}
		return t;
	}

	public void End_Execute(System.Type t) {
		SetDefalutCondition();
		if(t != null)
			m_Machine.ChangeState(t);
	}

	public override void Exit () {

	}

	/// <summary>
	/// A dead player without self revival keeps its current pose and gets no completion callback.
	/// </summary>
	void ChangeAnimation() {
		if(m_Player.isDead && !m_Player.isSelfRevival) {
			return;
		}

		var animator = m_Player.SpineAnimator;
        if (animator.state == null)
        {
            Debug.LogError("SpineAnimation State가 없다.");
            return;
        }

        // The lookup uses the enum name, so PlayerAnimation member names must match the skeleton's
        // animation names.
        var ani_stateData = animator.state.Data.skeletonData.FindAnimation(m_Animation.ToString());
		if(ani_stateData == null) {
			// A missing activate_skill falls back to auto_skill. m_Animation is overwritten, so
			// this state also uses auto_skill on every later entry.
			if(m_Animation == PlayerAnimation.activate_skill) {
				m_Animation = PlayerAnimation.auto_skill;
				ChangeAnimation();
				return;
			}
			// Any other missing animation completes immediately with zero arguments, so a
			// non-looping state exits at once and a looping one simply stays.
			CompleteAnimation(animator.state, 0, 0);
			return;
		}


		// The job is queued with CompleteAnimation as its callback.
		GameManager.Instance.PushCookieAnimationJob(this, FlowState.All, m_Player, m_Loop, m_Animation, CompleteAnimation);
	}

	protected System.Type GetIdle() {
		// The comparison is strict: a StaminaPercent exactly equal to DeadAgoPercent already picks
		// DeadAgo.
		return m_Player.StaminaPercent > StaticData.DeadAgoPercent ? IdleStateType : DeadAgoStateType;
	}

	/// <summary>
	/// Decrements the GameManager's animation count for this player and animation, and detaches
	/// itself from the Spine Complete event so it runs once. Only non-looping states then leave.
	/// </summary>
	protected void CompleteAnimation(Spine.AnimationState state, int trackIndex, int loopCount) {
		GameManager.Instance.SubPlayerAniCount(m_Player, m_Animation);
		m_Player.SpineAnimator.state.Complete -= CompleteAnimation;
		if(!m_Loop) {
			request_exit();
		}
	}
		
	protected virtual void request_exit() {
		// Zero or negative stamina goes to Dead. Otherwise GetIdle chooses Idle or DeadAgo.
		m_Machine.ChangeState(m_Player.Stamina <= 0 ? DeadStateType : GetIdle());
	}

	protected void SetDefalutCondition() {
		m_Machine.ClearCondition();
	}

	/// <summary>
	/// Maps the three indicator conditions to ShootState, Shoot1State and Shoot2State. Any other
	/// condition gives null.
	/// </summary>
	protected System.Type GetIndicatorType(PlayerConditon p_condition) {
		System.Type t = null;
		switch (p_condition) {
		case PlayerConditon.CheckShootCondition:
			t = ShootStateType;
			break;
		case PlayerConditon.CheckShoot1Condition:
			t = Shoot1StateType;
			break;
		case PlayerConditon.CheckShoot2Condition:
			t = Shoot2StateType;
			break;
		}
		
		return t;
	}

	protected System.Type GetShootType(PlayerConditon p_condition) {
		return p_condition == PlayerConditon.CheckShootCondition ? ShootStateType : null;
	}

	/// <summary>
	/// Only the damage condition yields a type. A BeforeDamage at or below DamageEventMin picks
	/// Beshot1, a value up to DamageEventMax picks Beshot2, and anything above picks Beshot3; for
	/// example, a value equal to DamageEventMax picks Beshot2. The stored damage is then cleared
	/// through ClearDamageValue.
	/// </summary>
	public System.Type GetDamagedType(PlayerConditon p_condition) {
		System.Type t = null;
		if(p_condition != PlayerConditon.CheckDamageCondition)
			return t;
		
		int stamina = m_Player.Stamina;
		int value = m_Player.BeforeDamage;
		if (value <= StaticData.DamageEventMin)
			t = Beshot1StateType;
		else if (value <= StaticData.DamageEventMax)
			t = Beshot2StateType;
		else
			t = Beshot3StateType;

		m_Player.ClearDamageValue();

		return t;
	}

	protected static readonly System.Type IdleStateType = typeof(IdleState);
	protected static readonly System.Type Shoot1StateType = typeof(Shoot1State);
	protected static readonly System.Type Shoot2StateType = typeof(Shoot2State);
	protected static readonly System.Type Shoot3StateType = typeof(Shoot3State);
	protected static readonly System.Type ShootCancelStateType = typeof(ShootCancelState);
	protected static readonly System.Type Beshot1StateType = typeof(Beshot1State);
	protected static readonly System.Type Beshot2StateType = typeof(Beshot2State);
	protected static readonly System.Type Beshot3StateType = typeof(Beshot3State);
	protected static readonly System.Type DeadStateType = typeof(DeadState);
	protected static readonly System.Type DeadAgoStateType = typeof(DeadAgoState);
	protected static readonly System.Type Fail1StateType = typeof(Fail1State);
	protected static readonly System.Type Fail2StateType = typeof(Fail2State);
	protected static readonly System.Type SuccessStateType = typeof(SuccessState);
	protected static readonly System.Type ActiveSkillStateType = typeof(ActiveSkillState);
	protected static readonly System.Type ShootStateType = typeof(ShootState);
	protected static readonly System.Type ActiveSkill2StateType = typeof(ActiveSkill2State);
	protected static readonly System.Type FreezeStateType = typeof(FreezeState);
	/// <summary>
	/// Must stay below the fields it lists, because static initializers run in textual order and
	/// placing it earlier would fill it with nulls. It lists the same 17 types that OnAddStates
	/// registers.
	/// </summary>
	public static readonly System.Type[] PlayerStateTypes = new System.Type[] {IdleStateType, Shoot1StateType, Shoot2StateType, Shoot3StateType, ShootCancelStateType, Beshot1StateType, Beshot2StateType, Beshot3StateType, DeadStateType, DeadAgoStateType, Fail1StateType, Fail2StateType, SuccessStateType, ActiveSkillStateType, ShootStateType, ActiveSkill2StateType, FreezeStateType};
}

public class IdleState : PlayerStateBase {
	
	public IdleState() : base(PlayerAnimation.idle, true) {
	}

	public IdleState(PlayerAnimation ani) : base(ani, true){
	}

	/// <summary>
	/// Checks in priority order: base outcomes, active skill, None (stay, returns null), damage,
	/// the shoot indicators, and finally GetIdle.
	/// </summary>
	public override System.Type Check_Execute (System.Type t, PlayerConditon p_condition) {
		t = base.Check_Execute(t, p_condition);
		if(t != null)
			return t;

		switch(p_condition) {
        case PlayerConditon.CheckActiveSkillCondition:
			return ActiveSkillStateType;
		case PlayerConditon.CheckNoneConditon:
			return t;
		}

		t = GetDamagedType(p_condition);
        if (t != null)
            return t;

        t = GetIndicatorType(p_condition);
        if (t != null)
            return t;

        t = GetIdle();
        if (t != null)
            return t;

		return t;
	}
		
}

public class ShootBaseState : PlayerStateBase {
	protected bool m_isEffect;
	/// <summary>
	/// This field is static, so one effect instance is shared by every shoot state of every player.
	/// It is created on first need and afterwards only moved and toggled.
	/// </summary>
	static EffectBehaviour m_ShootEffect;

	public ShootBaseState(PlayerAnimation ani, bool loop, bool isEffect = true) : base(ani, loop) {
		m_isEffect = isEffect;
	}

	public override void Enter () {
		base.Enter();
		if(!m_isEffect)
			return;
		if(m_ShootEffect == null) {
			var effect_obj = SingletonObject<EffectManager>.Instance.ShowEffect("cha_fx_shoot", m_Player.Position);
			if(effect_obj && (effect_obj is EffectBehaviour))
				m_ShootEffect = effect_obj as EffectBehaviour;
		}
		m_ShootEffect.Position = m_Player.Position;
		m_ShootEffect.SetActive(true);
	}

	/// <summary>
	/// Checks in order: base outcomes, cancel, idle through GetIdle, ShootState on the plain shoot
	/// condition, then the indicators. Anything else stays.
	/// </summary>
	public override System.Type Check_Execute (System.Type t, PlayerConditon p_condition) {
		t = base.Check_Execute(t, p_condition);
		if(t != null)
			return t;

		if(p_condition == PlayerConditon.CheckShootCancelConditon) {
			t = ShootCancelStateType;
			return t;
		}

        if (p_condition == PlayerConditon.CheckIdleCondition) 
        {
            t = GetIdle();
            if (t != null) 
            {
                return t;
            }
        }

        t = GetShootType(p_condition);
        if (t != null)
            return t;

        t = GetIndicatorType(p_condition);
        if (t != null)
            return t;

		return t;
	}

	public override void Exit () {
		base.Exit();
		// Hides the shared effect only in states that showed it.
		if(m_isEffect)
			m_ShootEffect.SetActive(false);
	}
}

public class Shoot1State : ShootBaseState {
	/// <summary>
	/// isEffect is false, so this state never shows the shared shoot effect.
	/// </summary>
	public Shoot1State() : base(PlayerAnimation.shoot1, true, false) {
		
	}

	/// <summary>
	/// Presets GetIdle for the idle condition before the base checks. The base returns it unless a
	/// death or result condition overrides it.
	/// </summary>
	public override System.Type Check_Execute (System.Type t, PlayerConditon p_condition) {
		if(p_condition == PlayerConditon.CheckIdleCondition)
			t = GetIdle();
		return base.Check_Execute(t, p_condition);
	}
}

public class Shoot2State : ShootBaseState {
	public Shoot2State() : base(PlayerAnimation.shoot2, true, true) {
		
	}
}

public class Shoot3State : ShootBaseState {
	public Shoot3State() : base(PlayerAnimation.shoot3, true, true) {
		
	}
}

public class ShootCancelState : PlayerStateBase {
	/// <summary>
	/// This state does not loop, so after the cancel animation it goes to Idle, DeadAgo or Dead
	/// through request_exit.
	/// </summary>
	public ShootCancelState() : base(PlayerAnimation.shoot_cancel, false) {
		
	}

	public override void Enter () {
		base.Enter();
		BaseMode.m_ArrowPlane.SetActive(false);

		SingletonObject<EffectManager>.Instance.ShowEffect("cha_fx_shoot_cancel", m_Player.Position);
	}
}

public class BaseBeshotState : PlayerStateBase {
	/// <summary>
	/// Built once by the first beshot constructor and shared by all beshot states. It maps a hit
	/// type to an effect-name pattern in which {0} takes the main key.
	/// </summary>
	static Dictionary<eSkillHit, string> m_EffectName;
	public BaseBeshotState(PlayerAnimation ani) : base(ani) {
		if(m_EffectName != null)
			return;
		m_EffectName = new Dictionary<eSkillHit, string>();
		m_EffectName.Add(eSkillHit.none, "cha_crash_spine_{0}");
		m_EffectName.Add(eSkillHit.blue, "cha_beshot_red_{0}");
		m_EffectName.Add(eSkillHit.boscap, "fx_ball_fire_activate_skill");
	}

	/// <summary>
	/// sound_key takes the cookie's gender at {0}. The effect is scaled by the cookie's scale and
	/// rotated to match the player. Effects flagged m_isFollow are parented to the player so they
	/// move with it.
	/// </summary>
	protected void DamageEffect(string effect_name, string sound_key) {
		var obj_e = SingletonObject<EffectManager>.Instance.ShowEffect(effect_name, m_Player.Position, string.Format(sound_key, m_Player.m_CookieInfo.gender));
		if(obj_e) {
			obj_e.localScale = Vector3.one * m_Player.m_CookieInfo.scale;
			obj_e.rotation = m_Player.rotation;

		}

		if(obj_e && (obj_e is EffectBehaviour)) {
			if((obj_e as EffectBehaviour).m_isFollow)
				obj_e.Parent = m_Player.transform;
		}
	}

	protected void ShowDamageEffect(string main_key, string sound_key) {
		// Walks hit types from none to boscap with Next(), showing one effect for each type set in
		// Show_Effect_Type. Depending on Utility.CheckDictionary, the name is either main_key as
		// is or the type's pattern filled with main_key; for example, blue with main key K gives
		// cha_beshot_red_K.
		for(eSkillHit iter = eSkillHit.none; iter <= eSkillHit.boscap; iter = iter.Next()) {
			if(m_Player.Show_Effect_Type.CheckEnum(iter)) {
				DamageEffect(Utility.CheckDictionary(iter, m_EffectName) ? main_key : string.Format(m_EffectName[iter], main_key), sound_key);
			}
		}
	}
}

public class Beshot1State : BaseBeshotState {
	public Beshot1State() : base(PlayerAnimation.beshot1) {
	}

	public override void Enter () {
		base.Enter();
		ShowDamageEffect(StaticData.DamageEffectSmall, "fx_game_tap_{0}");
	}
}

public class Beshot2State : BaseBeshotState {
	public Beshot2State() : base(PlayerAnimation.beshot2) {
	}

	public override void Enter () {
		base.Enter();
		ShowDamageEffect(StaticData.DamageEffectNormal, "fx_game_tap_{0}");
	}
}

public class Beshot3State : BaseBeshotState {
	public Beshot3State() : base(PlayerAnimation.beshot3) {
		
	}

	public override void Enter () {
		base.Enter();
		ShowDamageEffect(StaticData.DamageEffectLarge, "fx_game_crack_{0}");
	}
}

public class DeadState : PlayerStateBase {
	
	public DeadState() : base(PlayerAnimation.dead) {
	}

	/// <summary>
	/// Plays the break sound and reports both the death and the skill death. The dead animation
	/// does not loop, so it ends in the request_exit below.
	/// </summary>
	public override void Enter () {
		base.Enter();

		SingletonObject<SoundManager>.Instance.PlayFX("fx_broken_cookie");
		m_Player.CallDeadEnter();
		m_Player.SendCheckSkillDie();
	}

	/// <summary>
	/// Instead of changing state, the dead player resets its Spine time scale to 1 and is
	/// deactivated, so the machine stays in DeadState.
	/// </summary>
	protected override void request_exit () {
		m_Player.SetSpineAnimationTimeScale(1f);
		m_Player.SetActive(false);
	}
}

/// <summary>
/// Uses Idle's transition rules with the dead_ago loop. GetIdle returns it to Idle once
/// StaminaPercent rises above DeadAgoPercent.
/// </summary>
public class DeadAgoState : IdleState {
	
	public DeadAgoState() : base(PlayerAnimation.dead_ago) {
	}
}

public class Fail1State : PlayerStateBase {
	/// <summary>
	/// Fail1, Fail2 and Success loop without overrides, so only the base dead, draw, win and lose
	/// conditions move them on.
	/// </summary>
	public Fail1State() : base(PlayerAnimation.fail1, true) {
	}
}

public class Fail2State : PlayerStateBase {
	public Fail2State() : base(PlayerAnimation.fail2, true) {
	}
}

public class SuccessState : PlayerStateBase {
	public SuccessState() : base(PlayerAnimation.success, true) {
	}
}

public class ActiveSkillState : PlayerStateBase {
	public ActiveSkillState() : base(PlayerAnimation.activate_skill) {
	}

	/// <summary>
	/// The skin changes before base.Enter, so the skill animation plays on the _p skin.
	/// </summary>
	public override void Enter () {
		Utility.ChangeSpineSkin(m_Player.SpineAnimator, string.Format("{0}_p", m_Player.m_MyColor));
		Utility.ShowCharaterChat(string.Format("skill_{0}", m_Player.m_CookieInfo.skill01), m_Player.transform);
		SingletonObject<SoundManager>.Instance.PlayFX(m_Player.m_CookieInfo.ef_sound);
		base.Enter();
	}
}

public class ActiveSkill2State : PlayerStateBase {
	public ActiveSkill2State() : base(PlayerAnimation.activate_skill2) {
	}

	public override void Enter () {
		Utility.ChangeSpineSkin(m_Player.SpineAnimator, string.Format("{0}_p2", m_Player.m_MyColor));
		Utility.ShowCharaterChat(string.Format("skill_{0}_post", m_Player.m_CookieInfo.skill01), m_Player.transform);
		SingletonObject<SoundManager>.Instance.PlayFX(string.Format("cha_sp_start_{0}", m_Player.m_CookieInfo.name));
		base.Enter();
	}
}

public class ShootState : PlayerStateBase {
	public ShootState() : base(PlayerAnimation.angry, true) {
	}

	public override void Enter () {
		base.Enter();
		SingletonObject<SoundManager>.Instance.PlayFX("fx_game_shoot");
        // The cookie's own shoot sound plays only at full skill energy.
        if (!m_Player.isMaxSkillEnergy())
            return;
		SingletonObject<SoundManager>.Instance.PlayFX(m_Player.m_CookieInfo.ef_shoot_sound);
	}

	/// <summary>
	/// Only the base outcomes and the idle condition leave this state.
	/// </summary>
	public override System.Type Check_Execute (System.Type t, PlayerConditon p_condition) {
		t = base.Check_Execute (t, p_condition);
		if (t != null)
			return t;
		
		if(p_condition == PlayerConditon.CheckIdleCondition) {
			t = GetIdle();
		}

		return t;
	}
}

public class FreezeState : PlayerStateBase {
	public FreezeState() : base(PlayerAnimation.attack, true) {
	}

	public override void Enter () {
		base.Enter();
		// Stamina is an int, so under 1 means 0 or less, and request_exit then goes straight to
		// Dead.
		if(m_Player.Stamina < 1)
			request_exit();
	}

	public override void Execute () {
		base.Execute();
	}

	/// <summary>
	/// Besides the base outcomes, only the active-skill condition leaves the freeze.
	/// </summary>
	public override System.Type Check_Execute (System.Type t, PlayerConditon p_condition) {
		t = base.Check_Execute (t, p_condition);
		if (t != null)
			return t;

		if(p_condition == PlayerConditon.CheckActiveSkillCondition) {
			return ActiveSkillStateType;
		}

		return t;
	}
}
