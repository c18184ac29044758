/*
 * Runs a local match against the AI opponent on top of BaseMode, driving the AiMgr state machine
 * between STAY and FIND_COOKIE as turns alternate. The outcome is kept in m_result: 0 for a draw
 * or no result yet, 1 for the player's side and 2 for the opponent's. Goal counts, dead teams,
 * time-outs and disconnects all lead to AiGameEnd, and m_isSendPacketGameEnd makes the guarded
 * callers skip once it has run. Game time is measured from a real UTC start time, so any overrun
 * of regular time is carried into the extra period.
 */
using UnityEngine;
using System;

public class AiMode : BaseMode {

    byte m_result = 0;
    /// <summary>
    /// Set only by AiGameEnd and cleared in Initialize; once set, the end checks return early and
    /// EndTurnProcess stops queueing turns.
    /// </summary>
    bool m_isSendPacketGameEnd = false;
    DateTime m_startTime; // 게임을 시작한 실제 시간
    /// <summary>
    /// Seconds by which regular time was overrun, recorded by SetGameTime and subtracted from the
    /// extra period in StartExtraGame.
    /// </summary>
    float m_deltaExtraTime = 0;

    public AiMode() {
    }

    public override void Initialize(int grade)
    {
        base.Initialize(grade);

        m_result = 0;
        m_deltaExtraTime = 0;
        m_isSendPacketGameEnd = false;

        SingletonObject<AiMgr>.Instance.InitFSM();
        // The level goes into m_Level and the exp into m_Exp, as assigned here.
        SingletonObject<AiMgr>.Instance.m_Exp = AccountManager.exp;
        SingletonObject<AiMgr>.Instance.m_Level = AccountManager.level;
        SingletonObject<AiMgr>.Instance.SetState(eAiState.STAY);

        // The player always takes the first turn.
        m_MyTurn = true;
    }

    public override void CreateCookies()
    {
        if(m_OtherUserInfo == null)
        {
            UserDeck deck = AccountManager.GetCurrentDeck;
            // The opponent mirrors the player's own current deck, formation and cookie levels,
            // under the id ulong.MaxValue.
            m_OtherUserInfo = new OtherGameUesrInfo(ulong.MaxValue, 1, "AiTest", AccountManager.cookie_id, "WD", 0, 0, 0, 0, string.Empty);
            var cookieList = deck.CookieIDList;
            m_OtherUserInfo.CreateDeck(deck.formation_num, cookieList);

            for(int i = 0; i < cookieList.Count; i++) {
                m_OtherUserInfo.SetUserCookieInfo(cookieList[i], AccountManager.GetUserCookieInfo(cookieList[i]).level, 0);
            }
        }
            
        base.CreateCookies();
    }

    public override bool isAttackTeam(CollisionObjectType object_type)
    {
        // Only the player's cookies attack, and only on the player's turn.
        return m_MyTurn && object_type.CheckEnum(CollisionObjectType.My_team_Cookie);
    }

    public override bool isDamagedPlayer(int team_layer)
    {
        // Damage applies only under the damage rule, never on the dimension layer, and only to the
        // side whose turn it is.
        return m_Rule.rule_damage && team_layer != LayerNumber.DimensionPlayerLayer && ((m_MyTurn && CheckCollisionObjectType(team_layer, CollisionObjectType.My_team_Cookie)) || (!m_MyTurn && CheckCollisionObjectType(team_layer, CollisionObjectType.Other_team_Cookie)));
    }

    public override bool CheckSkillTarget(skillstartinfo info, BaseObject bo, Player skill_player)
    {
		// On the AI's turn the my_team and op_team targets are read from the other side: an object
		// whose m_MyTarget is the opposite of start_target counts as a hit, and any other object
		// is rejected for those two targets.
		if (m_MyTurn) {
			return base.CheckSkillTarget (info, bo, skill_player);
		}

		if (bo != null) {
			if ((info.start_target == SkillTarget.my_team && bo.m_MyTarget == SkillTarget.op_team) || (info.start_target == SkillTarget.op_team && bo.m_MyTarget == SkillTarget.my_team)) {
				return true;
			}
		}

		if (info.start_target == SkillTarget.my_team || info.start_target == SkillTarget.op_team) {
			return false;
		}

		return base.CheckSkillTarget (info, bo, skill_player);
	}

    public override void OnOpenIngameUI()
    {
        // Range(0, 2) on ints returns 0 or 1, so host status is a coin flip.
        m_isHost = UnityEngine.Random.Range(0, 2) == 0 ? false : true;

        SingletonObject<SoundManager>.Instance.StopBGM();
        SingletonObject<UIManager>.Instance.AllHidePanel(UIKey.PausePanel);
        m_IngameUI = SingletonObject<UIManager>.Instance.OpenPanel<InGameUI>(UIKey.ingame, null);
        SingletonObject<UIManager>.Instance.CreatePanel<ReadyPanel>(UIKey.ReadyPanel);
        SingletonObject<UIManager>.Instance.CreatePanel<ResultPanel>(UIKey.RewardPanel);
        SingletonObject<UIManager>.Instance.CreatePanel<GoalPanel>(UIKey.GoalPanel);
        SingletonObject<UIManager>.Instance.CreatePanel<ExtraPanel>(UIKey.ExtraPanel);
    }

    public override void OnStartGameUI()
    {
        if(GameManager.m_CheckGameResultPacket == false)
        {
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.ReadyPanel, null);
        }
        SingletonObject<UIManager>.Instance.HidePanel(UIKey.PausePanel);
    }

    public override void ReadyGame()
    {
        Singleton<ClientMGR>.Instance.StartAIMatch();
    }

    public override void StartGame(bool isNextTurn = true)
    {
        m_startTime = System.DateTime.UtcNow;
        base.StartGame(isNextTurn);
    }

	public override bool StartExtraGame(float add_game_time) {
		// Backdating the start by the recorded overrun makes elapsed time already count against
		// the extra period. For example, with 20 s of overrun, 60 s of extra time becomes 40 s.
		m_startTime = System.DateTime.UtcNow.AddSeconds (-m_deltaExtraTime);
		float game_time = add_game_time - m_deltaExtraTime;
		return base.StartExtraGame (game_time);
	}

	public override bool CheckExtraGame()
    {
        // Also refreshes m_result as a side effect.
        m_result = CheckDeadPlayerResult();
        // Extra time is offered only on an undecided tie with neither team wiped out, and only
        // once.
        if (CheckVictoryGoalCount() || m_PlayerGoals != m_OpponentGoals || m_result != 0) {
            return false;
        }

        if (m_isExtraGame) {
            return false;
        }

        return true;
    }

    protected virtual byte CheckDeadPlayerResult()
    {
        byte is_end = 0;
        // The player's team is checked first, so if both teams are dead the result is 2.
        if(CheckDeadTeam(true))
        {
            is_end = 2;
        }
        else if(CheckDeadTeam(false))
        {
            is_end = 1;
        }

        if (is_end != 0) {
            m_GameEndType = GAME_END_TYPE.COOKIE_DESTRUCT;
            InGameUI.UpdateScoreCommand();
        }

        return is_end;
    }

    bool CheckDeadTeam(bool is_my)
    {
        byte dead_count = 0;
        var team = GetTeam(is_my);
        DoActionOfTeam(team, (p) =>
        {
            if(p.isDead)
                dead_count++;
        });

        // The team is wiped out when its size equals the number of dead players counted.
        return team.Count == dead_count;
    }

    public override SimpleQue<SendStartTurnSkillInfo> StartTurnProcess()
    {
        SimpleQue<SendStartTurnSkillInfo> skillQue = base.StartTurnProcess();

        // On the AI's turn its state machine starts looking for a cookie to shoot; on the player's
        // turn it idles.
        if(m_MyTurn == false)
        {
            SingletonObject<AiMgr>.Instance.SetState(eAiState.FIND_COOKIE);
        }
        else
        {
            SingletonObject<AiMgr>.Instance.SetState(eAiState.STAY);
        }

        return skillQue;
    }

    public override void CheckPlayerControl()
    {
        base.CheckPlayerControl();

        int lockCount = 0;
        var team = FindTeam();

        if (team == null)
            return;

        DoActionOfAll((p) =>
        {
            if(team.ContainsValue(p))
            {
                if(p.m_isControlLock || p.isDead)
                    lockCount++;
            }
        });

        // When four or more of the current side's players are locked or dead, the turn ends at
        // once as a time-out.
        if (lockCount >= 4)
        {
            m_Manager.PushChangeFlowStateJob(this, FlowState.TURN_TIME_OUT);
        }
    }

    public override void GoalProcessAnimation(int team_layer)
    {
        base.GoalProcessAnimation(team_layer);
        // In sudden-death extra time the first goal ends the match with a result taken from the
        // goal comparison.
        if (m_isExtraGame && m_Rule.rule_extra_sudden_death) {
            if (m_isSendPacketGameEnd)
                return;

            m_result = (byte)(m_PlayerGoals == m_OpponentGoals ? 0 : (m_PlayerGoals > m_OpponentGoals ? 1 : 2));
            m_GameEndType = GAME_END_TYPE.GOLDEN_GOAL;
            AiGameEnd();
        }
    }

    protected override void ResetGoalEvent()
    {
        if (m_isGoalEvent && !m_isFoulEvent)
        {
            // After a clean goal, the side that conceded takes the next turn: a goal into
            // Player1GoalLayer passes the turn to the AI.
            m_MyTurn = GetTeamLayerOfGoal() == LayerNumber.Player1GoalLayer ? false : true;
        }
        base.ResetGoalEvent();
    }

    public override void RaiseTurnTimeoutEvent() 
    {
        m_Manager.PushChangeFlowStateJob(this, FlowState.TURN_TIME_OUT);
    }

    public override void EndTurnProcess()
    {
        base.EndTurnProcess();

        if (m_GameIsFinished)
            return;

        // Victory is checked before the goal event is reset and the pieces are placed back, and
        // the next turn is queued only if the game did not end.
        CheckVictoryConditionProcess();

        ResetGoalEvent();

        PlacedBackCookieAndBall();

        if (!m_isSendPacketGameEnd)
            m_Manager.OnPushJobNextTurn(!m_MyTurn);
    }

    public void CheckVictoryConditionProcess()
    {
        m_result = CheckDeadPlayerResult();

        if(CheckVictoryGoalCount() || m_result != 0)
        {
            if (m_isSendPacketGameEnd)
                return;

            if (m_result == 0)
                m_result = (byte)(m_PlayerGoals == m_OpponentGoals ? 0 : (m_PlayerGoals > m_OpponentGoals ? 1 : 2));

            AiGameEnd();
        }
    }

    public override void GameEndProcess()
    {
        base.GameEndProcess();
    }

    public override void GameEndAnimation()
    {
        ShowRewardPanel();
    }

    void ShowRewardPanel()
    {
        ResultPanel resultPanel = SingletonObject<UIManager>.Instance.OpenPanel<ResultPanel>(UIKey.RewardPanel, null);
        if (resultPanel)
        {
            resultPanel.updateInfo(m_EndData);
        }

        EndingCookieAnimation(m_EndData.result);
        // Cleared after use, so the end data is read once per game.
        m_EndData = null;
    }

    public override void ExitGameScene()
    {
        // The AI manager instance is destroyed before the base scene exit.
        SingletonObject<AiMgr>.Instance.DestroyInstance();
        Singleton<ClientMGR>.Instance.GameEnd();

        base.ExitGameScene();
    }

    public override bool OnEventArrow(Player player, bool isSkillActive)
    {
        // The arrow is attributed to whichever side is moving: the account on the player's turn,
        // the AI's user entry otherwise.
        m_UserIdx = m_MyTurn ? AccountManager.user_idx : m_OtherUserInfo.user_idx;
        m_CookieID = player.ObjectID;

        m_isCircleDefalut = true;
        m_DefaultTime += Time.deltaTime;

        m_ArrowPlane.SetSkillActive(isSkillActive);
        m_ArrowPlane.Position = player.Position;
        // The aiming circle is shown only for the player's own shots.
        if (m_MyTurn)
            m_ArrowPlane.ShowCircle(true);

        return true;
    }

    public override void OnEndArrow(Player player_char, Team_Color color_name)
    {
        base.OnEndArrow(player_char, color_name);
        m_CurrentDistance = 0;
    }

    public override int GetAiMode_GameResult()
    {
        return m_result;
    }

    public override void CheckGameEnd()
    {
        if (m_isSendPacketGameEnd)
            return;

        m_result = CheckDeadPlayerResult();
        // 타임오버 승패처리
        if (m_result == 0) {
            // At time-out a wiped-out team decides first; otherwise goals do.
            m_result = (byte)(m_PlayerGoals == m_OpponentGoals ? 0 : (m_PlayerGoals > m_OpponentGoals ? 1 : 2));
        }

        // The end type becomes TIME_OVER only for a draw in extra time after the clock has run
        // out.
        if (m_result == 0 && m_isExtraGame && m_GameTime <= 0) {
            m_GameEndType = GAME_END_TYPE.TIME_OVER;
        }
        AiGameEnd();
    }

    public override void Game_Disconect_ForAi()
    {
        if (m_isSendPacketGameEnd)
            return;

        // A lost play session ends the match as a draw.
        m_result = 0; // 무승부 이유로
        AiGameEnd();
    }

    public void AiGameEnd()
    {
        InGameUI.StopTurnCountDownCommand();
        m_ArrowPlane.SetActive(false);
        canShoot = false;

        Singleton<ClientMGR>.Instance.AIMatchEnd();
        // Set after the match-end call so that the guarded callers skip any later end request.
        m_isSendPacketGameEnd = true;
        SingletonObject<AiMgr>.Instance.SetState(eAiState.STAY);
    }

    public override void SetGameTime()
    {
        if (m_Rule == null) {
            return;
        }
        // If the manager reports play time as stopped, the match is ended as a disconnect rather
        // than having its time updated.
        if (m_Manager.m_PlayTime == false) {
            Game_Disconect_ForAi();
            return;
        }

        int game_time = m_Rule.game_time;
        if (m_isExtraGame) {
            game_time = m_Rule.rule_extra_time;
        }

        var addTime = DateTime.UtcNow - m_startTime;
        // Remaining seconds measured from the real start. For example, a game time of 180 with 200
        // s elapsed gives -20.
        long extra_time = game_time - (long)addTime.TotalSeconds;

        // Remaining time can't exceed the full period unless elapsed time is zero or negative.
        if (game_time <= extra_time)
            return; // 뭔가 꼬임

        // Remaining time never goes back up past the current clock.
        if (m_GameTime < extra_time)
            return; // 서버시간이 실제시간을 넘었음(뭔가 꼬임)

        if (!m_isExtraGame && extra_time < 0) // 연장경기 시간이 지나갔을경우 강제로 시간데이터 변경
        {
            // Continuing the example, an overrun of 20 s is stored as 20 and the extra-time intro
            // animation is skipped.
            m_deltaExtraTime = Mathf.Abs(extra_time);
            ExtraPanel extraPanel = SingletonObject<UIManager>.Instance.GetPanel<ExtraPanel>(UIKey.ExtraPanel);
            if (extraPanel)
            {
                extraPanel.SkipAnimation();
            }
        }

        m_GameTime = extra_time;
    }

}
