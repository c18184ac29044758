/*
 * Runs a match in which one device plays both teams, so the second team is built from the player's
 * own deck and the turn flag decides which side acts. CreateCookies fills in the second team
 * before the base setup runs. Attack, damage and skill-target checks follow m_MyTurn.
 * CheckExtraGame, CheckVictoryConditionProcess and GameEndAnimation share m_result. When a turn
 * ends, EndTurnProcess checks for victory, sets the next side through ResetGoalEvent and then
 * pushes the next turn.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalMode : BaseMode
{
	/// <summary>
	/// Match outcome: 0 is a draw or no result yet, 1 means the player's team won and 2 means the
	/// other team won. CheckDeadPlayerResult writes it, and GameEndAnimation overwrites it from the
	/// goal counts unless the game ended by COOKIE_DESTRUCT.
	/// </summary>
	byte m_result;

	public LocalMode() : base() {
	}

	public override void Initialize(int grade)
	{
		base.Initialize(grade);
		// Cleared so a result from an earlier match cannot reach the reward panel.
		m_result = 0;
	}

	public override void CreateCookies() {
		UserDeck userDeck = AccountManager.GetCurrentDeck;

		// The second team gets the largest ulong as its id and the localized "offline_red" name,
		// and reuses the account's cookie id, country code and season medal.
		m_OtherUserInfo = new OtherGameUesrInfo(ulong.MaxValue, 1, Singleton<DataManager>.Instance.GetLanguage("offline_red"), AccountManager.cookie_id, SingletonObject<SystemManager>.Instance.CountryCode, AccountManager.season_medal, 0, 0ul, 0, string.Empty);

		// Both teams use the same cookie list and formation taken from the current deck.
		List<ushort> cookie_list = userDeck.CookieIDList;
		m_OtherUserInfo.CreateDeck (userDeck.formation_num, cookie_list);

		for (int i = 0; i < cookie_list.Count; i++)
		{
			// Each cookie's level is copied from the account's own cookie info, so the two sides
			// are matched level for level.
			m_OtherUserInfo.SetUserCookieInfo(cookie_list[i], AccountManager.GetUserCookieInfo(cookie_list[i]).level, 0);
		}

		// Called last, after the second team's deck and levels are set.
		base.CreateCookies();
	}

	public override bool isAttackTeam(CollisionObjectType object_type)
	{
		// The attacking team follows the turn: the player's cookies attack on their turn, and the
		// other team's cookies attack otherwise.
		return (m_MyTurn && object_type.CheckEnum(CollisionObjectType.My_team_Cookie)) || (!m_MyTurn && object_type.CheckEnum(CollisionObjectType.Other_team_Cookie));
	}

	public override bool isDamagedPlayer(int team_layer)
	{
		// Damage counts only when the rule enables it, the layer is not the dimension player
		// layer, and the layer belongs to the team whose turn it is.
		return m_Rule.rule_damage && team_layer != LayerNumber.DimensionPlayerLayer && ((m_MyTurn && CheckCollisionObjectType(team_layer, CollisionObjectType.My_team_Cookie)) || (!m_MyTurn && CheckCollisionObjectType(team_layer, CollisionObjectType.Other_team_Cookie)));
	}

	public override bool CheckSkillTarget(skillstartinfo info, BaseObject bo, Player skill_player)
	{
		if (m_MyTurn)
			return base.CheckSkillTarget(info, bo, skill_player);

		// On the other team's turn the team-relative targets are seen from the opposite side, so a
		// my_team skill matches objects marked op_team and the reverse. A team target that does
		// not match returns false, and all other target kinds fall through to the base check.
		if (bo != null)
		{
			if (info.start_target == SkillTarget.my_team && bo.m_MyTarget == SkillTarget.op_team)
				return true;

			if (info.start_target == SkillTarget.op_team && bo.m_MyTarget == SkillTarget.my_team)
				return true;
		}

		if (info.start_target == SkillTarget.my_team || info.start_target == SkillTarget.op_team)
			return false;

		return base.CheckSkillTarget(info, bo, skill_player);
	}

	public override void OnOpenIngameUI() {
		// Random.Range with int arguments excludes the upper bound, so the host flag is true or
		// false with even odds each match.
		m_isHost = Random.Range(0, 2) == 0 ? false : true;
		SingletonObject<SoundManager>.Instance.StopBGM();
		SingletonObject<UIManager>.Instance.AllHidePanel(UIKey.PausePanel);
		m_IngameUI = SingletonObject<UIManager>.Instance.OpenPanel<InGameUI>(UIKey.ingame);
		SingletonObject<UIManager>.Instance.CreatePanel<ReadyPanel>(UIKey.ReadyPanel);
		SingletonObject<UIManager>.Instance.CreatePanel<ResultPanel>(UIKey.RewardPanel);
		SingletonObject<UIManager>.Instance.CreatePanel<GoalPanel>(UIKey.GoalPanel);
		SingletonObject<UIManager>.Instance.CreatePanel<ExtraPanel>(UIKey.ExtraPanel);
	}

	public override void OnStartGameUI() {
		SingletonObject<UIManager>.Instance.OpenPanel(UIKey.ReadyPanel);
		SingletonObject<UIManager>.Instance.HidePanel(UIKey.PausePanel);
	}

	public override void ReadyGame()
	{
		// No peer is involved, so the game starts at once.
		StartGame(true);
	}

	public override bool CheckExtraGame()
	{
		// Runs first for its side effect: m_result and the end type stay set for GameEndAnimation
		// even when no extra game follows.
		m_result = CheckDeadPlayerResult();

		// Extra time needs all of these: no goal-count victory, tied goals, no wiped team, not
		// already in extra time, and the manager's permission. For example, a 2–2 score with both
		// teams alive qualifies.
		if (CheckVictoryGoalCount() || m_PlayerGoals != m_OpponentGoals || m_result != 0) return false;
		if (m_isExtraGame) return false;
		if (!m_Manager.PosibleStartExtra()) return false;

		return true;
	}

	bool CheckDeadTeam(bool is_my)
	{
		byte dead_count = 0;

		Dictionary<ushort, Player> team = GetTeam(is_my);
		DoActionOfTeam(team, p => {
			if (p.isDead)
				dead_count++;
		});

		// True when every player in the team is dead, and also when the team is empty, since 0
		// equals 0.
		return team.Count == dead_count;
	}

	protected virtual byte CheckDeadPlayerResult()
	{
		byte result = 0;

		// The player's team is checked first, so if both teams are wiped out the result is 2.
		if (CheckDeadTeam(true))
			result = 2;

		else if (CheckDeadTeam(false))
			result = 1;

		if (result != 0) {
			m_GameEndType = GAME_END_TYPE.COOKIE_DESTRUCT;
			InGameUI.UpdateScoreCommand();
		}

		return result;
	}

	public override bool StartExtraGame(float add_game_time)
	{
		return base.StartExtraGame(add_game_time);
	}

	public override void CheckPlayerControl()
	{
		base.CheckPlayerControl();

		// Counts players of FindTeam's team that are control-locked or dead. When that team is
		// null, only the base check runs.
		int count = 0;
		var team = FindTeam();
		if (team == null)
			return;

		DoActionOfAll(p => {
			if (team.ContainsValue(p) && (p.m_isControlLock || p.isDead))
				count++;
		});

		// Four or more such players end the turn at once through TURN_TIME_OUT.
		if (count >= 4)
			m_Manager.PushChangeFlowStateJob(this, FlowState.TURN_TIME_OUT);
	}

	public override void ShowGoalSign()
	{
		if (!m_MyTurn && m_Manager.m_PlayTime)
		{
			// On the other team's turn, play time accumulates here, and the goal and ball signs
			// repeat each time it passes 3 seconds. At 60 fps that is about every 181 frames,
			// after which the timer restarts at 0.
			m_GoalSignTime += Time.deltaTime;

			if (3.0f < m_GoalSignTime)
			{
				m_GoalSignTime = 0.0f;
				Vector3 pos = new Vector3(0.0f, -8.0f, 0.0f);

				m_Manager.PushShowGoalSignJob (this, ScreenAni.goal_sign, pos, Vector3.one, true);
				m_Manager.PushShowGoalSignJob (this, ScreenAni.ball_sign, m_Ball.localPosition, m_Ball.localScale, true);
			}
		}
		else
		{
			base.ShowGoalSign ();
		}
	}

	public override void GoalProcessAnimation(int team_layer)
	{
		base.GoalProcessAnimation (team_layer);

		// In sudden-death extra time the first goal ends the game.
		if (m_isExtraGame && m_Rule.rule_extra_sudden_death)
		{
			m_Manager.PushChangeFlowStateJob(this, FlowState.GAME_END);
			return;
		}
	}

	protected override void ResetGoalEvent()
	{
		// After a goal that was not a foul, m_MyTurn is set from the goal layer: false for
		// Player1GoalLayer and true for any other goal layer.
		if (m_isGoalEvent && !m_isFoulEvent)
			m_MyTurn = GetTeamLayerOfGoal() == LayerNumber.Player1GoalLayer ? false : true;

		base.ResetGoalEvent();
	}

	public override void RaiseTurnTimeoutEvent()
	{
		m_Manager.PushChangeFlowStateJob(this, FlowState.TURN_TIME_OUT);
	}

	public override void EndTurnProcess()
	{
		// The order matters. ResetGoalEvent may rewrite m_MyTurn, and the next turn is pushed as
		// its negation. For example, a goal on Player1GoalLayer sets m_MyTurn to false, so the
		// next turn is pushed with true.
		base.EndTurnProcess();
		if (m_GameIsFinished)
			return;

		CheckVictoryConditionProcess ();
		ResetGoalEvent();
		PlacedBackCookieAndBall();

		m_Manager.OnPushJobNextTurn(!m_MyTurn);
	}

	public void CheckVictoryConditionProcess()
	{
		m_result = CheckDeadPlayerResult();

		// The game ends on a goal-count victory or when either team is wiped out.
		if (CheckVictoryGoalCount() || m_result != 0) {
			m_Manager.PushChangeFlowStateJob (this, FlowState.GAME_END);
		}
	}

	public override void CheckGameEnd()
	{
		// For this mode the game-end check always moves to GAME_TIME_OUT.
		m_Manager.PushChangeFlowStateJob(this, FlowState.GAME_TIME_OUT);
	}

	public override void GameEndAnimation()
	{
		if (m_GameEndType != GAME_END_TYPE.COOKIE_DESTRUCT)
			m_result = (byte)(m_PlayerGoals == m_OpponentGoals ? 0 : (m_PlayerGoals > m_OpponentGoals ? 1 : 2));

		ShowRewardPanel();
	}

	void ShowRewardPanel() {
		ResultPanel rc = SingletonObject<UIManager>.Instance.OpenPanel<ResultPanel> (UIKey.RewardPanel);
		// Unity's object truth test skips the update when the panel could not be opened.
		if (rc)
			rc.updateInfo ((int)m_result);

		EndingCookieAnimation (m_result);

		// Each of the three missions is raised by one for every result shown, whatever the
		// outcome.
		SingletonObject<AchievementMgr>.Instance.SetMission (MissionId.Efforts_wont_be_wasted_1, SingletonObject<AchievementMgr>.Instance.GetResult (MissionId.Efforts_wont_be_wasted_1) + 1);
		SingletonObject<AchievementMgr>.Instance.SetMission (MissionId.Efforts_wont_be_wasted_2, SingletonObject<AchievementMgr>.Instance.GetResult (MissionId.Efforts_wont_be_wasted_2) + 1);
		SingletonObject<AchievementMgr>.Instance.SetMission (MissionId.Efforts_wont_be_wasted_3, SingletonObject<AchievementMgr>.Instance.GetResult (MissionId.Efforts_wont_be_wasted_3) + 1);
	}
}
