using System;

// Match, flow, skill and AI enums. Values not fixed by server data are in declaration order.

/// <summary>
/// Bit flags: GameManager tests them with &amp;, | and ^. Only none, hit1..hit6 and critical go
/// into replays, which send the value as a byte, so they hold the low bits.
/// </summary>
[Flags]
public enum ScreenAni {
	none = 0,
	hit1 = 1 << 0,
	hit2 = 1 << 1,
	hit3 = 1 << 2,
	hit4 = 1 << 3,
	hit5 = 1 << 4,
	hit6 = 1 << 5,
	critical = 1 << 6,
	critical_accent = 1 << 7,
	doublekill = 1 << 8,
	triplekill = 1 << 9,
	allkill = 1 << 10,
	foul = 1 << 11,
	goal = 1 << 12,
	goal_sign = 1 << 13,
	ball_sign = 1 << 14,
	goal_text = 1 << 15,
	goal_panel = 1 << 16,
	turn_text = 1 << 17,
	turn_panel = 1 << 18,
	timeup = 1 << 19,
	timeover = 1 << 20,
	extra_panel = 1 << 21,
	cry = 1 << 22,
	count = 1 << 23,
	max = 1 << 24,
	// Masks: the kill animations (SoundName.ingame_kill) and the goal animations blocked at league_grade 0.
	doublekillAni = doublekill | triplekill | allkill,
	goalAction = goal | goal_text | goal_panel,
}

/// <summary>
/// Bit flags: a flow group starts when the current state shares a bit with its start mask. All
/// holds every bit, so it matches any state (FlowControl.cs, PKT_C_JOIN_ROOM.cs isControl check).
/// </summary>
[Flags]
public enum FlowState {
	NONE = 0,
	NEXT_TURN = 1 << 0,
	WAIT_ALLSTOP = 1 << 1,
	START_TURN = 1 << 2,
	PLAYER_CONTROL = 1 << 3,
	SHOOT = 1 << 4,
	SHOW_REPLAY = 1 << 5,
	TURN_TIME_OUT = 1 << 6,
	END_TURN = 1 << 7,
	CHANGE_ROOM_STATE = 1 << 8,
	GAME_TIME_OUT = 1 << 9,
	GAME_END = 1 << 10,
	GOAL_SIGN = 1 << 11,
	TUTORIAL_START_TURN = 1 << 12,
	TUTORIAL_SHOOT = 1 << 13,
	TUTORIAL_PLAYER_CONTROL = 1 << 14,
	TUTORIAL_NEXT_TURN = 1 << 15,
	TUTORIAL_END = 1 << 16,
	All = ~0,
}

/// <summary>
/// Bit flags read through byte casts (Extensions.CheckEnum/AndEnum, the replay packet), so the
/// kinds that collision tests look for hold the 8 low bits. Kinds above 255 match no flag test.
/// Blue is layer Player1, the local side.
/// </summary>
[Flags]
public enum CollisionObjectType {
	None = 0,
	Ball = 1 << 0,
	Wall = 1 << 1,
	BlueCookie = 1 << 2,
	RedCookie = 1 << 3,
	BlueGoalPost = 1 << 4,
	RedGoalPost = 1 << 5,
	BlueCookieBallBody = 1 << 6,
	RedCookieBallBody = 1 << 7,
	BlueGoal = 1 << 8,
	RedGoal = 1 << 9,
	DimensionPlayer = 1 << 10,
	DimensionBall = 1 << 11,
	Bomb = 1 << 12,
	Skill = 1 << 13,
	Drain = 1 << 14,
	pine_tree = 1 << 15,
	GoalPost1 = BlueGoalPost,
	GoalPost2 = RedGoalPost,
	// The turn's side (m_MyTurn: My_team, else Other_team) may shoot its cookies and every cookie it
	// touches takes collision damage (LocalMode/AiMode/MultiMode isAttackTeam, isDamagedPlayer); both
	// names cover both colours, and differ in the ball-body bits (SkillAddEventAttack switches on them).
	My_team_Cookie = BlueCookie | RedCookie,
	Other_team_Cookie = BlueCookie | RedCookie | BlueCookieBallBody | RedCookieBallBody,
	cookie = BlueCookie | RedCookie,
	Player = BlueCookie | RedCookie,
	// What a cookie reacts to (walls and posts too: Player.CollisonEvent replays them).
	TeamCookie = Ball | Wall | BlueCookie | RedCookie | BlueGoalPost | RedGoalPost | BlueCookieBallBody | RedCookieBallBody,
	BallCollsionTarget = Wall | BlueCookie | RedCookie | BlueGoalPost | RedGoalPost | BlueCookieBallBody | RedCookieBallBody,
}

/// <summary>
/// Bit flags in a byte (Extensions.cs). Skill data sends the number (Skill_SendEffect); the
/// beshot effects loop from none to boscap. Values are a guess.
/// </summary>
[Flags]
public enum eSkillHit {
	none = 0,
	blue = 1 << 0,
	Magic = 1 << 1,
	Ice = 1 << 2,
	boscap = 1 << 3,
	ex_skill = 1 << 4,
	cookie_web_shoot = 1 << 5,
	cookie_web_damage = 1 << 6,
}

/// <summary>
/// blue and red index the per-team lists (0 and 1). Self is the own side, which is always blue
/// (BaseMode.CreateCookies; Player compares its colour with Self for the owner's user_idx).
/// </summary>
public enum Team_Color {
	blue = 0,
	red = 1,
	Self = blue,
}

public enum PlayerConditon {
	CheckNoneConditon,
	CheckIdleCondition,
	CheckShootCondition,
	CheckShoot1Condition,
	CheckShoot2Condition,
	CheckShootCancelConditon,
	CheckDamageCondition,
	CheckDeadConditon,
	CheckActiveSkillCondition,
	CheckEmotionCondition,
	CheckWinCondtion,
	CheckLoseCondtion,
	CheckDrawCondtion,
}

/// <summary>
/// Names are Spine animation names. Bit flags: GameManager waits for the animations in
/// SWING | WIN | CELEB; MAX holds every bit ("any animation running").
/// SWING = the skill animations the turn start waits for; WIN and CELEB are a guess (own bits).
/// </summary>
[Flags]
public enum PlayerAnimation {
	None = 0,
	idle = 1 << 0,
	shoot1 = 1 << 1,
	shoot2 = 1 << 2,
	shoot3 = 1 << 3,
	shoot_cancel = 1 << 4,
	beshot1 = 1 << 5,
	beshot2 = 1 << 6,
	beshot3 = 1 << 7,
	dead = 1 << 8,
	dead_ago = 1 << 9,
	fail1 = 1 << 10,
	fail2 = 1 << 11,
	success = 1 << 12,
	success_none = 1 << 13,
	activate_skill = 1 << 14,
	activate_skill2 = 1 << 15,
	auto_skill = 1 << 16,
	angry = 1 << 17,
	attack = 1 << 18,
	WIN = 1 << 19,
	CELEB = 1 << 20,
	SWING = activate_skill | activate_skill2 | auto_skill,
	MAX = ~0,
}

/// <summary>
/// NONE, LOGIN and DEFAULT are one value: the lobby and mail polling check LOGIN, leaving a match
/// sets NONE.
/// </summary>
public enum eGameMode {
	NONE = 0,
	LOGIN = 0,
	DEFAULT = 0,
	SINGLE,
	LOCAL,
	AI,
	MULTI,
	REPLAY,
	TUTORIAL,
}

public enum eAiStep {
	READY,
	MOUSE_DOWN,
	MOUSE_ROTATE,
	MOUSE_PULL,
	SHOOT,
	STRAIGHT_SHOOT,
}

public enum eAiState {
	STAY,
	FIND_COOKIE,
	SKILL_PROCESS,
	ARROW_PULL,
	ROTATION_SHOOT,
	STRAIGHT_SHOOT,
	SELF_SHOOT,
}

public enum eAiSkillType {
	SKIP,
	SHOOT,
	SELF_SHOOT,
	THROUGH_SHOOT,
	ATTACK,
	HEAL,
	LASER,
	CHANGE_BALL,
}

public enum eHitPoint {
	NONE,
	LEFT,
	RIGHT,
}

// Skill table values (skillinfo.cs casts the numbers); the numbering is a guess.
public enum SkillTarget {
	me,
	myself,
	my_team,
	my_team_except_myself,
	op_team,
	all_players,
	all_cookie,
	ball,
	wall,
	goal,
	item,
	all,
}

public enum SkillStartCondition {
	start_turn,
	end_turn,
	shoot,
	hit,
	shoot_hit,
	damage,
	die,
}

public enum SkillStartTurn {
	all,
	my_turn,
	op_turn,
}

public enum SkillTargetCondition {
	none,
	hit,
	last_hit,
	inner,
	dead,
	best_stamina,
	worst_stamina,
	best_hit_point,
}

/// <summary>
/// 0 marks the targets (Skill_SendEffect); the others place effects.
/// </summary>
public enum SkillEffectPoint {
	Apply_Target = 0,
	Start_Player,
	Start_Target,
	Start_Center,
	End_Player,
	End_Target,
	End_Center,
}

/// <summary>
/// Bit flags: the room is COMPLETE once all three parts have arrived.
/// </summary>
[Flags]
public enum eCreateRoomState {
	NONE = 0,
	CREATE = 1 << 0,
	NEXTTURN = 1 << 1,
	SYNC = 1 << 2,
	COMPLETE = CREATE | NEXTTURN | SYNC,
}

/// <summary>
/// Bit flags; TRANSFER and RECEIVER match the start-sync result codes 1 and 2.
/// </summary>
[Flags]
public enum eSyncState {
	NONE = 0,
	TRANSFER = 1,
	RECEIVER = 2,
}

public enum ReplayType {
	FIRST,
	MIDDLE,
	LAST,
}

/// <summary>
/// The sender walks Ball..UiUpper with ++; Master comes after the object parts because it
/// completes the room sync when it arrives.
/// </summary>
public enum SyncType {
	Ball,
	MyCookie,
	OtherCookie,
	Wall,
	Master,
	UiUpper,
}

public enum GAME_END_TYPE {
	END_NONE = 0,
	NORMAL,
	GOAL,
	GOLDEN_GOAL,
	TIME_OVER,
	COOKIE_DESTRUCT,
	PLAYER_OUT,
	PLAYER_OUT_BEFORE_COIN_FLIP,
}

public enum CheckExecuteType {
	FlowState,
	Animation,
	Remove,
	// The job's check answers Remove and the queue drops on RemoveJob: one value under two names.
	RemoveJob = Remove,
}

/// <summary>
/// Names are Spine animation names; stop_* are built from "stop_" + the shoot direction.
/// </summary>
public enum BallAniamtion {
	idle,
	shoot_cw,
	shoot_ccw,
	strong_shoot_cw,
	strong_shoot_ccw,
	stop_cw,
	stop_ccw,
	activate_skill,
}

/// <summary>
/// Cast from the skill value (SkillChangeBallSkin).
/// </summary>
public enum Ball_skin {
	ball_none = 0,
	ball_stone = 1,
}

public enum GoalOpenType {
	Normal,
	Extra,
	goal,
	goldengoal,
	goodshot,
	niceshot,
	excellent,
	wonderful,
	amazing,
	super,
	bigjar,
	kijar,
}

public enum GoalPostAniamtion {
	Normal,
	GoalPost1,
	GoalPost2,
	GoalIn,
}

/// <summary>
/// Sent as a byte; the receiver takes type % 3, so START_SKILL is a START.
/// </summary>
public enum SYNC_INDICATOR_TYPE {
	START = 0,
	ROUTINE = 1,
	END = 2,
	START_SKILL = 3,
}

public enum SYNC_INDICATOR_TYPE_LIGHT {
	START = 0,
	ROUTINE = 1,
	END = 2,
}

/// <summary>
/// Cookie type of the cookie table; ToString names the type sprite.
/// </summary>
public enum CookieType {
	None = 0,
}

/// <summary>
/// Cookie table rarity: 1 normal, 2 rare, 3 hero, 4 legend (as Grade).
/// </summary>
public enum CookieRarity {
	rare = 2,
	hero = 3,
	legend = 4,
}

/// <summary>
/// Oven cookie grades 1..4; NONE is the loop bound.
/// </summary>
public enum Grade {
	NORMAL = 1,
	RARE = 2,
	HERO = 3,
	LEGEND = 4,
	NONE = 5,
}

/// <summary>
/// tuto_type of the tutorial table; the numbering is a guess.
/// </summary>
public enum Tutorial_Type {
	Message,
	Info,
	Execute_Method,
	Execute_Class,
}

/// <summary>
/// Offset added to a non-player object's id in the damage sync (players send id * 10000 + level);
/// the value is a guess.
/// </summary>
public enum GAME_OBJECT_ID {
	KEEPER0_OBJECT_ID = 1000,
}
