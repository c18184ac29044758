/*
 * Runs a match: it counts the screen and unit animations still playing, steps through a state
 * machine of flow groups keyed by FlowState, and feeds that machine from a job queue that Update
 * drains once per frame. Callers push jobs such as state changes, screen animations and cookie
 * animations. PopGameJob releases a job only when the current state allows it and, for state jobs,
 * only after the current job has exited and CheckEndAni reports that no watched animation is
 * running. Flow-group callbacks push the next state job, which keeps the turn cycle going:
 * NEXT_TURN, WAIT_ALLSTOP, START_TURN, PLAYER_CONTROL, then SHOOT or SHOW_REPLAY, then END_TURN.
 * Loading must run CreateGameObjects, which calls InitGameFlow and InitAnimationManager, before
 * InitMainLoop. On rejoin, the room-state flags trigger StartSyncObject, which applies server
 * snapshots of the master values, ball, cookies and walls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 게임 상에서 유닛의 애니메이션과 화면상의 애니메이션의 모든 것을 관리하는 매니저 제어 방식
/// -> GameManager.AddPlayerAniCount(p, ani);
///    GameManager.AddScreenAniCount(ani);
///        -> 유닛 객체의 애니메이션이 끝나는 콜백에서 GameManager.SubPlayerAniCount(p, ani)
///        -> 화면 객체의 애니메이션이 끝나는 콜백에서 GameManager.SubScreenAniCount(ani)
/// </summary>
public class GameManager : PoolManager<GameManager>
{
    #region Support Native Animation by StateMachine Pattern
    /// <summary>
    /// Number of watched screen animations started and not yet ended; CheckEndAni needs it at zero,
    /// and decrements clamp it at zero.
    /// </summary>
    private int m_waitScreenCount = 0;
    /// <summary>
    /// Mask of screen animations that are counted at all; animations outside it are ignored by the
    /// Add and Sub methods.
    /// </summary>
    private ScreenAni m_waitScreenAni;
    /// <summary>
    /// Bit set of the watched screen animations now playing; set with OR on start and flipped with
    /// XOR on end.
    /// </summary>
    private ScreenAni m_curWaitScreenAni = ScreenAni.none;

    /// <summary>
    /// Number of units now in a watched PlayerAnimation; CheckEndAni needs it at zero before it
    /// reports that animations have ended.
    /// </summary>
    private int m_waitPlayerCount = 0;
    /// <summary>
    /// Extra hold on CheckEndAni that outside callers can set; it is cleared when the player count
    /// drops to zero, in ResetCookieAni, and whenever CheckEndAni returns true.
    /// </summary>
    public bool m_waitPlayerFlag
    {
        get;
        set;
    }


    /// <summary>
    /// Mask of unit animations that are waited on (SWING, WIN, CELEB); other animations never
    /// change m_waitPlayerCount.
    /// </summary>
    private PlayerAnimation m_waitPlayerAni;

    /// <summary>
    /// Indexed by (int)Team_Color, so both lists need team values 0 and 1; each dictionary maps a
    /// cookie id to the watched animation it is now playing, or None.
    /// </summary>
    private List<Dictionary<ushort, PlayerAnimation>> m_curWaitCookieAni; //애니메이션이 진행중인 List
    /// <summary>
    /// Ids registered per team by ObserveAnimation; ResetCookieAni walks these ids rather than the
    /// dictionary keys.
    /// </summary>
    private List<List<ushort>> m_CookieIds;  //애니메이션을 체크해야하는 List

    /// <summary>
    /// Seconds CheckEndAni has spent waiting; at 5 or more it forces an end and resets all
    /// counters.
    /// </summary>
    private float limiteTime;
    
    /// <summary>
    /// Called at the end of CreateGameObjects; it builds fresh per-team containers, so any earlier
    /// registrations are dropped.
    /// </summary>
    private void InitAnimationManager()
    {
        m_waitScreenCount = 0;
        // Only these screen animations are counted; any other ScreenAni passed to
        // AddScreenAniCount is ignored.
        m_waitScreenAni = ScreenAni.goal | ScreenAni.turn_panel | ScreenAni.goal_text | ScreenAni.turn_text
                            | ScreenAni.cry | ScreenAni.timeover | ScreenAni.extra_panel | ScreenAni.goal_panel;
        m_curWaitScreenAni = ScreenAni.none;

        m_waitPlayerCount = 0;
        m_waitPlayerFlag = false;
        m_waitPlayerAni = PlayerAnimation.SWING | PlayerAnimation.WIN | PlayerAnimation.CELEB;
        // Two entries are created, one per team index, matching the (int)player.m_MyColor lookups
        // below.
        m_curWaitCookieAni = new List<Dictionary<ushort, PlayerAnimation>>();
        m_CookieIds = new List<List<ushort>>();
        for (int team = 0; team < 2; team++)
        {
            m_curWaitCookieAni.Add(new Dictionary<ushort, PlayerAnimation>());
            m_CookieIds.Add(new List<ushort>());

        }
    }

    /// <summary>
    /// After this runs, methods that index the observer lists hit null until InitAnimationManager
    /// runs again.
    /// </summary>
    public void DestroyObserverObjects()
    {
        //애니메이션을 체크하는 Observe 대상들을 지운다.
        m_curWaitCookieAni = null;
        m_CookieIds = null;
        m_curWaitCookieAni = null;
    }

    /// <summary>
    /// Zeroes both counters and the screen bit set, and sets every observed cookie back to None
    /// while keeping its registration; CheckEndAni calls it on the five-second timeout and
    /// StartSyncObject calls it before applying snapshots.
    /// </summary>
    public void ResetWaitCount()
    {
        m_waitScreenCount = 0;
        m_waitPlayerCount = 0;
        m_curWaitScreenAni = ScreenAni.none;
        ResetCookieAni();
    }

    /// <summary>
    /// Writing through the dictionary indexer also re-adds an id that Init_AnimationObserver
    /// cleared, as long as it is still listed in m_CookieIds.
    /// </summary>
    private void ResetCookieAni()
    {
        m_waitPlayerFlag = false;
        for (int team = 0; team < m_CookieIds.Count; team++)
        {
            for (int i = 0; i < m_CookieIds[team].Count; i++)
            {
                // 해당 CookieID의 현재 Animation을 None으로 한다.
                m_curWaitCookieAni[team][m_CookieIds[team][i]] = PlayerAnimation.None;
            }
        }
    }

    #region Screen Animation
    /// <summary>
    /// Tests for any shared bit, not for equality; for example, goal|turn_panel against goal gives
    /// true.
    /// </summary>
    public bool EqualScreenAni(ScreenAni dest, ScreenAni src)
    {
        return (dest & src) != 0;
    }


    /// <summary>
    /// The count rises on every call, but the bit is only set; starting goal twice gives a count of
    /// 2 with the goal bit set once.
    /// </summary>
    public void AddScreenAniCount(ScreenAni ani)
    {
        if (EqualScreenAni(m_waitScreenAni, ani))
        {
            m_waitScreenCount++;
            m_curWaitScreenAni |= ani;
        }
    }

    /// <summary>
    /// XOR flips the bit, so an end with no matching start sets the bit. If the count then drops
    /// below zero, the clamp branch clears the bit with (x|a)^a. Example: count 0, ending goal
    /// gives count -1 and the goal bit on, then the clamp brings both back to 0 and off.
    /// </summary>
    public void SubScreenAniCount(ScreenAni ani)
    {

        if (EqualScreenAni(m_waitScreenAni, ani))
        {
            m_waitScreenCount--;
            m_curWaitScreenAni ^= ani;

            if (m_waitScreenCount < 0)
            {
                m_waitScreenCount = 0;
                m_curWaitScreenAni = (m_curWaitScreenAni | ani) ^ ani;
            }
        }
    }

    /// <summary>
    /// Same as SubScreenAniCount with goal fixed; the guard holds whenever goal is in
    /// m_waitScreenAni, which InitAnimationManager sets.
    /// </summary>
    public void SubScreenGoalAniCount()
    {

        if (EqualScreenAni(m_waitScreenAni, ScreenAni.goal))
        {
            m_waitScreenCount--;
            m_curWaitScreenAni ^= ScreenAni.goal;

            if (m_waitScreenCount < 0)
            {
                m_waitScreenCount = 0;
                mustRemoveCurScreenAnimation(ref m_curWaitScreenAni, ScreenAni.goal);
            }
        }
    }

    /// <summary>
    /// Same as SubScreenGoalAniCount, for turn_panel.
    /// </summary>
    public void SubScreenTurnAniCount()
    {

        if (EqualScreenAni(m_waitScreenAni, ScreenAni.turn_panel))
        {
            m_waitScreenCount--;
            m_curWaitScreenAni ^= ScreenAni.turn_panel;

            if (m_waitScreenCount < 0)
            {
                m_waitScreenCount = 0;
                mustRemoveCurScreenAnimation(ref m_curWaitScreenAni, ScreenAni.turn_panel);
            }
        }
    }
    #endregion

    #region Animation Observer

    //애니메이션 체크 상태를 초기화한다.
    public void Init_AnimationObserver()
    {
        m_waitScreenCount = 0;
        m_waitPlayerCount = 0;
        m_curWaitScreenAni = ScreenAni.none;
        // Only the dictionaries are cleared, so ObserveAnimation can register the same ids again
        // without the duplicate log; m_CookieIds is left unchanged.
        foreach (Dictionary<ushort, PlayerAnimation> dic in m_curWaitCookieAni)
        {
            dic.Clear();
        }
    }

    /// <summary>
    /// Any-bit test on PlayerAnimation flags, used both for the watched mask and for the MAX check
    /// in AddPlayerAniCount.
    /// </summary>
    private bool EqualCookieAnimation(PlayerAnimation dest, PlayerAnimation src)
    {
        return (dest & src) != 0;
    }

    //애니메이션을 체크할 쿠키를 추가한다.
    public void ObserveAnimation(Team_Color team,ushort id)
    {
        // Adds the id with None when Utility.CheckDictionary returns true; otherwise it logs the
        // duplicate message and keeps the existing value.
        if (Utility.CheckDictionary(id, m_curWaitCookieAni[(int)team]))
            m_curWaitCookieAni[(int)team].Add(id, PlayerAnimation.None);
        else
            Debug.LogError("AddWaitPlayerCookieID가 중복되었다. 초기화 되지 않았음.");
        
        // The id is appended in both branches, so repeated registration puts duplicate entries in
        // the team's id list.
        m_CookieIds[(int)team].Add(id);
    }

    //유닛이 한개 이상의 Animation을 실행시, 해당 Loop가 끝나는 지점에서 Call
    public void AddPlayerAniCount(Player player, PlayerAnimation ani)
    {
        // exist stops an unregistered unit from being written into the dictionary; such a unit is
        // only logged.
        bool exist = false;
        PlayerAnimation cur_ani = PlayerAnimation.None;
        if (!m_curWaitCookieAni[(int)player.m_MyColor].TryGetValue(player.ObjectID, out cur_ani))
        {
            Debug.Log(string.Format("{0} 이 waitPlayer 목록에 없습니다.", player.ObjectID));
        }
        else
        {
            // If the stored value shares a bit with PlayerAnimation.MAX, a watched ani replaces it
            // and the count stays the same, while an unwatched ani decrements the count and stores
            // None. Otherwise a watched ani increments the count and is stored, and an unwatched
            // one changes nothing. Example: stored None, ani SWING gives count +1 and stored
            // SWING.
            exist = true;
            //만약 현재 유닛이 Animation 처리를 하고 있다면...
            if (EqualCookieAnimation(cur_ani, PlayerAnimation.MAX))
            {
                //끝나는 Animation이 observe 대상이 아닐 때
                if (!EqualCookieAnimation(m_waitPlayerAni, ani))
                {
                    // This decrement is not clamped here; SubPlayerAniCount and
                    // ResetPlayerAniCount clamp at zero.
                    m_waitPlayerCount--;
                    cur_ani = PlayerAnimation.None;
                }
                else
                {
                    cur_ani = ani;
                }
            }
            else
            {//만약 현재 유닛이 Animation 처리를 하지 않는다면...
                //시작하는 Animation이 observe 대상일 떄
                if (EqualCookieAnimation(m_waitPlayerAni, ani))
                {
                    cur_ani = ani;
                    m_waitPlayerCount++;
                }
            }
        }

        if (exist)
        {
            // Writes back the updated animation for the unit's team and ObjectID; it is skipped
            // for unregistered units.
            m_curWaitCookieAni[(int)player.m_MyColor][player.ObjectID] = cur_ani;
        }
    }

    //모든 Animation 을 끝내야 할 때
    public void SubPlayerAniCount(Player player, PlayerAnimation ani)
    {
        // Unwatched animations return before the lookup, so they never affect the count or the
        // stored state.
        if (!EqualCookieAnimation(m_waitPlayerAni, ani))
        {
            return;
        }

        PlayerAnimation cur_ani = PlayerAnimation.None;

        if (!m_curWaitCookieAni[(int)player.m_MyColor].TryGetValue(player.ObjectID, out cur_ani))
        {
            Debug.Log(string.Format("{0} 이 waitPlayer 목록에 없습니다.", player.ObjectID));
        }
        else
        {
            // Any registered unit decrements the count, whatever its stored value was, and is then
            // reset to None.
            m_waitPlayerCount--;
            cur_ani = PlayerAnimation.None;

            m_curWaitCookieAni[(int)player.m_MyColor][player.ObjectID] = cur_ani;

            if (m_waitPlayerCount < 0)
            {
                m_waitPlayerCount = 0;
            }

            // Reaching zero also drops m_waitPlayerFlag, so CheckEndAni can succeed on its next
            // call.
            if (m_waitPlayerCount == 0)
                m_waitPlayerFlag = false;
        }
    }

    /// <summary>
    /// Unlike SubPlayerAniCount, this decrements only when the unit's stored animation is not None,
    /// so calling it on an idle or unregistered unit changes nothing.
    /// </summary>
    public void ResetPlayerAniCount(Player player)
    {
        PlayerAnimation cur_ani;

        if (!m_curWaitCookieAni[(int)player.m_MyColor].TryGetValue(player.ObjectID, out cur_ani))
        {
        }
        else
        {
            //현재 Animation중이었던 것들
            if (cur_ani != PlayerAnimation.None)
            {
                m_waitPlayerCount--;
                cur_ani = PlayerAnimation.None;

                m_curWaitCookieAni[(int)player.m_MyColor][player.ObjectID] = cur_ani;

                if (m_waitPlayerCount < 0)
                {
                    m_waitPlayerCount = 0;
                }

                if (m_waitPlayerCount == 0)
                    m_waitPlayerFlag = false;
            }
        }
    }

    /// <summary>
    /// Used as a check by OnWaitPlayerAnimation and by PopGameJob. It returns true when no player
    /// or screen animation is counted and the flag is clear, or once limiteTime reaches 5 seconds.
    /// Every false call adds Time.deltaTime, so two calls in one frame add that frame's time twice.
    /// </summary>
    public bool CheckEndAni()
    {
        bool res = false;

        //5초가 지나면 강제로 넘기게 한다
        if (limiteTime >= 5.0f ||
            (m_waitPlayerCount == 0 && !m_waitPlayerFlag && m_waitScreenCount == 0))
        {
            // Returning true clears the hold flag and the wait timer, so the next wait starts from
            // zero seconds.
            res = true;
            m_waitPlayerFlag = false;
            if (limiteTime >= 5.0f)
            {
                // Only the forced five-second exit wipes the counters; a normal exit already has
                // them at zero.
                ResetWaitCount();
            }
            limiteTime = 0;
        }
        else
        {
            limiteTime += UnityEngine.Time.deltaTime;
        }

        return res;
    }

    /// <summary>
    /// True if any bit of ani is among the watched screen animations now playing.
    /// </summary>
    public bool CheckExecutingScreenAnimation(ScreenAni ani)
    {
        return EqualScreenAni(m_curWaitScreenAni, ani);
    }

    //PlayerAnimation 진행 여부를 리턴한다.
    public bool isWaitForFinishPlayerAnimation(PlayerAnimation ani)
    {
        // Reports whether ani is in the watched mask, not whether any unit is playing it right
        // now.
        return EqualCookieAnimation(m_waitPlayerAni, ani);
    }

    /// <summary>
    /// (cur|r)^r always clears the bits of r and never sets them. Example: cur=goal|turn_panel,
    /// r=goal gives turn_panel; cur=turn_panel, r=goal stays turn_panel.
    /// </summary>
    private void mustRemoveCurScreenAnimation(ref ScreenAni curAni, ScreenAni removeAni)
    {
        curAni = (curAni | removeAni) ^ removeAni;
    }
    #endregion
    #endregion

    #region State Flow

    /// <summary>
    /// The group created last; the Create methods return it so the Set calls in InitGameFlow can
    /// chain on it.
    /// </summary>
    private FlowGroup m_Current;
    /// <summary>
    /// One group per FlowState; Dictionary.Add throws on a second registration, so each state may
    /// be created only once per InitGameFlow.
    /// </summary>
    private Dictionary<FlowState, FlowGroup> m_StateDic;
    /// <summary>
    /// Job executed every frame by Update until PopGameJob hands out a replacement.
    /// </summary>
    private BaseGameJob m_CurGameJob;
    /// <summary>
    /// Pending jobs; PopGameJob may move deferred jobs to the back, and OnGameEnd and the AI/LOCAL
    /// timeout path empty it.
    /// </summary>
    private Queue<BaseGameJob> m_JobQueue;

    /// <summary>
    /// While true, Update counts down game time and the turn timer; OnReadyGameEvent and
    /// OnStartGameEvent set it, and InitMainLoop and OnGameEnd clear it.
    /// </summary>
    public bool m_PlayTime
    {
        get;
        set;
    }

    /// <summary>
    /// Step groups hold Action lists and check-condition groups hold Func&lt;bool&gt; lists; the
    /// second Create argument is a FlowState mask stored with the group. The main groups hand off
    /// by pushing state jobs at their end: NEXT_TURN pushes WAIT_ALLSTOP, which pushes START_TURN,
    /// which pushes PLAYER_CONTROL. SHOOT, SHOW_REPLAY and TURN_TIME_OUT push END_TURN.
    /// </summary>
    private void InitGameFlow()
    {
        //상태별 동작방식 중에는 collider들의 이벤트 처리, return평가식을 기준으로 다음 진행을 실시
        //갯수 초기화, 애니메이션 처리 결과완료를 체크하는 방식 --> 다음상태로 넘어가기 위한 평가

        m_StateDic = new Dictionary<FlowState, FlowGroup>();
        // Created here rather than in InitMainLoop, so InitMainLoop can only clear it after
        // CreateGameObjects has run.
        m_JobQueue = new Queue<BaseGameJob>();
        // Static state starts at All after the groups are built; GetFlowGroup finds nothing for
        // All.
        m_State = FlowState.All;

        #region 상태별 동작방식 중에는 collider들의 이벤트 처리, return평가식을 기준으로 다음 진행을 실시 

        //TP>내부 굵은 뼈대 개념의 flow state 구성, 단계별 시작상태를 지정한다.
        CreateStepState(FlowState.NEXT_TURN, FlowState.All | FlowState.WAIT_ALLSTOP | FlowState.START_TURN)
            .SetInitFunc(OnNextTurn)// : <void>OnNextTurn(bool)
            .SetStepFlowGroup(OnPushJobWait_AllStop);  //: <void>OnPushJobWait_AllStop();
        //
        CreateCheckConditionState(FlowState.WAIT_ALLSTOP, FlowState.NEXT_TURN)
            .SetCheckConditionFlowGroup(OnGoalChecking)//<bool> OnGoalChecking();
            .SetCheckConditionFlowGroup(OnPlayTurnAnimation)//<bool> OnPlayTurnAnimation()
            .SetCheckConditionFlowGroup(OnPushJobStartTurn);//<bool> OnPushJobStartTurn()   
        //
        CreateCheckConditionState(FlowState.START_TURN, FlowState.WAIT_ALLSTOP | FlowState.TUTORIAL_END)
            .SetCheckConditionFlowGroup(OnStartTurnProcessAnimation)//<bool> OnStartTurnProcessAnimation()
            .SetCheckConditionFlowGroup(OnWaitPlayerAnimation)//<bool> OnWaitPlayerAnimation()
            .SetCheckConditionFlowGroup(OnDoneActivateSkillAnimation)//<bool> OnDoneActivateSkillAnimation()
            .SetCheckConditionFlowGroup(OnStartReturnProcessAnimation)//<bool> OnStartReturnProcessAnimation()
            .SetCheckConditionFlowGroup(OnWaitPlayerAnimation)//<bool> OnWaitPlayerAnimation()
            .SetCheckConditionFlowGroup(OnStartTurnProcess)//<bool> OnStartTurnProcess()
            .SetCheckConditionFlowGroup(OnEndStartTurnProcess);//<bool> OnEndStartTurnProcess()
        //
        CreateStepState(FlowState.PLAYER_CONTROL, FlowState.START_TURN)
            .SetStepFlowGroup(OnPlayerControlUnLock);//void OnPlayerControlUnLock() 
        //
        CreateCheckConditionState(FlowState.SHOOT, FlowState.PLAYER_CONTROL)
            .SetCheckConditionFlowGroup(OnGoalCheckStart)
            .SetCheckConditionFlowGroup(OnGoalChecking)
            .SetCheckConditionFlowGroup(OnGoalCheckEnd)
            .SetCheckConditionFlowGroup(OnCheckDestroyCookie);
        //
        CreateCheckConditionState(FlowState.SHOW_REPLAY, FlowState.PLAYER_CONTROL)
            .SetCheckConditionFlowGroup(OnGoalCheckStart)
            .SetCheckConditionFlowGroup(OnGoalChecking)
            .SetCheckConditionFlowGroup(OnCheckEndReplay)
            .SetCheckConditionFlowGroup(OnCheckDestroyCookie);
        //
        CreateStepState(FlowState.TURN_TIME_OUT, FlowState.PLAYER_CONTROL)
            .SetStepFlowGroup(OnTurnTimeoutEvent)//void OnTurnTimeoutEvent() 
            .SetStepFlowGroup(OnPushJobEndTurn);//void OnPushJobEndTurn()
        //
        CreateCheckConditionState(FlowState.END_TURN, FlowState.All | FlowState.START_TURN | FlowState.TURN_TIME_OUT | FlowState.SHOW_REPLAY | FlowState.SHOOT)
            .SetCheckConditionFlowGroup(OnEndTurnProcessAnimation)//bool OnEndTurnProcessAnimation
            .SetCheckConditionFlowGroup(OnWaitPlayerAnimation)//bool OnWaitPlayerAnimation
            .SetCheckConditionFlowGroup(OnDoneInactivateSkillAnimation)//bool OnDoneInactivateSkillAnimation
            .SetCheckConditionFlowGroup(OnEndTurnProcess);//bool OnEndTurnProcess  
        //
        CreateCheckConditionState(FlowState.CHANGE_ROOM_STATE, FlowState.All)
            .SetCheckConditionFlowGroup(OnGoalChecking)//bool OnGoalChecking
            .SetCheckConditionFlowGroup(OnEndTurnProcessAnimation)//bool OnEndTurnProcessAnimation
            .SetCheckConditionFlowGroup(OnWaitPlayerAnimation)//bool OnWaitPlayerAnimation
            .SetCheckConditionFlowGroup(OnDoneInactivateSkillAnimation)//bool OnDoneInactivateSkillAnimation
            .SetCheckConditionFlowGroup(OnEndTurnProcess);
        //
        CreateStepState(FlowState.GAME_TIME_OUT, FlowState.All | FlowState.WAIT_ALLSTOP)
            .SetStepFlowGroup(OnGameTimeoutAnimation)//void OnGameTimeoutAnimation()
            .SetStepFlowGroup(OnInactiveTimeOutCountDownAnimation)//void OnInactiveTimeOutCountDownAnimation()
            .SetStepFlowGroup(OnPushJobEndGame);//void OnPushJobEndGame()
        //
        CreateStepState(FlowState.GAME_END, FlowState.All)
            .SetStepFlowGroup(OnGameEndEvent)//void OnGameEndEvent()
            .SetStepFlowGroup(OnGameEndAnimation)//void OnGameEndAnimation()
            .SetStepFlowGroup(OnGameEnd);//void OnGameEnd()
        //
        CreateStepState(FlowState.GOAL_SIGN, FlowState.All)
            .SetStepFlowGroup(OnGoalSignEvent);//void OnGoalSignEvent()
        
        #region TUTORIAL STATE

        // Tutorial start turn: it skips the return-process animation and its wait, and ends by
        // pushing a TUTORIAL_PLAYER_CONTROL job instead of PLAYER_CONTROL.
        CreateCheckConditionState(FlowState.TUTORIAL_START_TURN, FlowState.All)//->TUTORIAL_PLAYER_CONTROL
            .SetCheckConditionFlowGroup(OnStartTurnProcessAnimation)//bool OnStartTurnProcessAnimation()
            .SetCheckConditionFlowGroup(OnWaitPlayerAnimation)//bool OnWaitPlayerAnimation()
            .SetCheckConditionFlowGroup(OnDoneActivateSkillAnimation)//bool OnDoneActivateSkillAnimation()
            .SetCheckConditionFlowGroup(OnStartTurnProcess)//bool OnStartTurnProcess()
            .SetCheckConditionFlowGroup(PushChangeFlowTutorialPlayerContorilStateJob);//bool PushChangeFlowTutorialPlayerContorilStateJob()

        // Ends with OnGoalCheckEnd, which pushes a plain END_TURN job, and it runs no
        // OnCheckDestroyCookie step.
        CreateCheckConditionState(FlowState.TUTORIAL_SHOOT, FlowState.All)
            .SetCheckConditionFlowGroup(OnGoalCheckStart)
            .SetCheckConditionFlowGroup(OnGoalChecking)
            .SetCheckConditionFlowGroup(OnGoalCheckEnd);

        // Same unlock step as PLAYER_CONTROL, registered under the tutorial state.
        CreateStepState(FlowState.TUTORIAL_PLAYER_CONTROL, FlowState.All)
            .SetStepFlowGroup(OnPlayerControlUnLock);//void OnPlayerControlUnLock() 

        // Its only step queues a TUTORIAL_START_TURN job, which closes the tutorial turn loop.
        CreateStepState(FlowState.TUTORIAL_NEXT_TURN, FlowState.All)//->TUTORIAL_START_TURN
            .SetStepFlowGroup(PushChangeFlowTutorialStartTurnStateJob);//void PushChangeFlowTutorialStartTurnStateJob

        #endregion

        #endregion
        
    }

    /// <summary>
    /// Exact comparison against the static state, unlike the any-bit checks in EqualGameState.
    /// </summary>
    public static bool EqualState(FlowState state)
    {
        return m_State == state;
    }

    public FlowGroup CreateStepState(FlowState state, FlowState startState)
    {
        // Step group with an empty Action list; the SetStepFlowGroup calls chained on the return
        // value fill it.
        m_Current = new StepFlowGroup(state, startState, new List<Action>());
        m_StateDic.Add(state, m_Current);
        return m_Current;
    }

    public FlowGroup CreateCheckConditionState(FlowState state, FlowState startState)
    {
        // Check-condition group with an empty Func<bool> list; the SetCheckConditionFlowGroup
        // calls fill it.
        m_Current = new CheckConditionFlowGroup(state, startState, new List<Func<bool>>());
        m_StateDic.Add(state, m_Current);
        return m_Current;
    }

    /// <summary>
    /// Returns null before InitGameFlow has built the dictionary, and for any state with no group,
    /// such as All.
    /// </summary>
    public FlowGroup GetFlowGroup(FlowState state)
    {
        FlowGroup group = null;

        if (m_StateDic == null)
            return group;

        if (m_StateDic.TryGetValue(state, out group))
        {
            return group;
        }
        return group;
    }

    public FlowState GetState()
    {
        return m_State;
    }

    public static void SetNextState(FlowState nextState)
    {
        m_NextState = nextState;
    }

    //그룹이 있는뇨 없는뇨 판단하여 플로우그룹 호출
    public void Invoke(FlowState state)
    {
        // m_State changes only when a group exists, so invoking an unregistered state leaves the
        // current state as it is.
        FlowGroup flow = GetFlowGroup(state);
        if (flow != null)
        {
            m_State = state;
            // Reset runs before Invoke on every entry, so a state that is entered again starts its
            // list from a fresh group state.
            flow.Reset();
            flow.Invoke();
        }
    }

    /// <summary>
    /// Same as Invoke but calls Init(turn); for NEXT_TURN this reaches the SetInitFunc callback,
    /// OnNextTurn.
    /// </summary>
    public void InitFuncFlow(FlowState state, bool turn)
    {
        FlowGroup flow = GetFlowGroup(state);
        if (flow != null)
        {
            m_State = state;
            flow.Reset();
            flow.Init(turn);
        }
    }
    #region MAIN LOOP

    /// <summary>
    /// Set in InitMainLoop when the account point is at or below the goal-guide point limit.
    /// </summary>
    private bool m_isGoalSign;
    /// <summary>
    /// Stops the game-timeout countdown animation from starting on every frame once remaining time
    /// is under m_LastTime.
    /// </summary>
    private bool m_isTimeoutCountdown;
    /// <summary>
    /// Remaining game seconds at which the countdown starts: 9 in a regular game and 5 in extra
    /// time, and it is set back to 5 when Update starts extra time.
    /// </summary>
    private float m_LastTime = 5.0f;

    /// <summary>
    /// Filled with the eight Player objects made in CreateGameObjects, in creation order.
    /// </summary>
    public List<Player> m_CookieObjectList
    {
        get;
        private set;
    }

    /// <summary>
    /// Loading step 3; it needs the queue created by InitGameFlow during step 2.
    /// </summary>
    private void InitMainLoop()
    {
        m_CurGameJob = null;
        m_PlayTime = false;
        m_State = FlowState.All;
        m_JobQueue.Clear();
        // With the regular 9, the countdown animation starts in Update once BaseMode.m_GameTime
        // falls to 9 seconds or less.
        m_LastTime = BaseMode.m_isExtraGame ? 5.0f : 9.0f;
        m_isGoalSign = AccountManager.point <= StaticData.ingame_config_goal_guide_limite_point;
        m_isTimeoutCountdown = false;
    }

    /// <summary>
    /// Runs once per frame. It pops a job, runs the current job, stops early while receiving rejoin
    /// sync, then updates timers, goal sign, UI, replay decoding and the game-timeout handling.
    /// </summary>
    private void Update()
    {
        // A null pop keeps the previous job, so a job runs its Execute every frame until another
        // job replaces it.
        BaseGameJob popedGameJob = PopGameJob();
        if(popedGameJob != null)
        {
            m_CurGameJob = popedGameJob;
        }
        //실패하면 다음번에 처리로 넘어감.
        if (m_CurGameJob != null)
        {
            m_CurGameJob.Execute();
        }

        // While a rejoin sync is being received, only jobs run; clocks, UI and timeout handling
        // pause until StartSyncObject sets SyncState back to NONE.
        if (isSyncState(eSyncState.RECEIVER))
            return;

        if (m_PlayTime)
        {
            //플레이 타임일때만 진행하는 update문
            BaseMode.m_GameTime -= Time.deltaTime;
            // Play time for the AI grows by the same frame time that game time loses.
            BaseMode.m_PlayTimeForAi += Time.deltaTime;
            // Game time is clamped at zero, so the timeout block further down keeps running every
            // frame once time has run out.
            if (BaseMode.m_GameTime < 0)
            {
                BaseMode.m_GameTime = 0;
            }
            //턴 타이머 update 및 강제 종료
            if (BaseMode.m_IngameUI.UpdateTurnTimer() > 0)
            {
                // A positive result from UpdateTurnTimer resets the timer before the mode raises
                // the timeout, so the event is raised once per expiry.
                BaseMode.m_IngameUI.ResetTurnTimer();
                m_ModeObject.RaiseTurnTimeoutEvent();
            }

            // Set through ResetLoadingPanel(true); once the end-turn wait passes
            // ingame_config_turn_end_loading_time seconds, the loading popup is opened, and
            // OpenPanel is called again on every later frame until ResetLoadingPanel clears the
            // flag.
            if (m_EndTurnFlag)
            {
                m_EndTurnTime += Time.deltaTime;
                if (StaticData.ingame_config_turn_end_loading_time < m_EndTurnTime)
                    UIManager.Instance.OpenPanel(UIKey.popup_loading);
            }
        }

        // 골 사인 연출
        m_ModeObject.ShowGoalSign();

        #region 게임 시간 표시
        //누적 게임 시간 표시
        BaseMode.m_IngameUI.UpdateGameTimerText();

        // Extra 전에 마지막 카운트다운
        BaseMode.m_IngameUI.UpdateTimeoutCountdownText();

        // Fires once when remaining time crosses m_LastTime; the flag is cleared again at timeout
        // and by StartExtraGame.
        if (BaseMode.m_GameTime <= m_LastTime && !m_isTimeoutCountdown)
        {
            BaseMode.m_IngameUI.StartGameTimeoutCountdownAnimation(true);
            m_isTimeoutCountdown = true;
        }
        #endregion

        //리플레이 데이터 풀어서 재생하는 것들.
        Singleton<ReplayController>.Instance.Decoding();

        //타임아웃
        if (BaseMode.m_GameTime <= 0)
        {
            //타임오버에 대한 클라이언트 연출(타이머 문구 사라지기)
            BaseMode.m_IngameUI.StartGameTimeoutCountdownAnimation(false);
            // Clearing the flag lets the countdown run again before extra time ends.
            m_isTimeoutCountdown = false;

            // Timeout is handled only in WAIT_ALLSTOP, START_TURN or PLAYER_CONTROL; in other
            // states it returns, and because game time stays at 0 the check repeats next frame.
            if (!PosibleStartExtra())   //종료
                return;
            //
            if (m_ModeObject.CheckExtraGame()) //경기종료? 또는연장,연장골인점?..
            {
                // Starts extra time with the rule's extra seconds and lowers the countdown
                // threshold to 5.
                m_ModeObject.StartExtraGame(BaseMode.m_Rule.rule_extra_time);
                m_LastTime = 5.0f;
            }
            else if (m_GameMode == eGameMode.AI || m_GameMode == eGameMode.LOCAL)
            {
                // m_IsCheckGameEnd makes CheckGameEnd run only once for AI and LOCAL games; the
                // queue is emptied first so pending state jobs do not run afterwards.
                if (!BaseMode.m_IsCheckGameEnd)
                {
                    BaseMode.m_IsCheckGameEnd = true;
                    m_JobQueue.Clear();
                    //모드에 따라 타임 오버에 대한 어떤 처리 -> 이펙트
                    m_ModeObject.CheckGameEnd();
                }
            }
        }
    }

    /// <summary>
    /// Looks at each job queued at entry once. RemoveJob drops the job, and Animation runs the job
    /// at once and drops it. Any other result returns the job if nothing is current, or if the
    /// current job has exited and CheckEndAni is true; otherwise the job goes to the back. Example:
    /// queue [anim, state] with the current job still active runs the anim, re-queues the state job
    /// and returns null.
    /// </summary>
    private BaseGameJob PopGameJob()
    {
        //Main State에 따라서 JOB을 처리할 수 있는지 결정한다.
        //처리를 하지 못한다면 다시 큐의 제일 뒤로 들어간다.
        BaseGameJob job = null;
        // The count is taken before the loop, so jobs re-queued during this call are not checked
        // again until the next frame.
        int count = m_JobQueue.Count;
        while (0 < count--)
        {
            job = m_JobQueue.Dequeue();
            CheckExecuteType res = job.CheckExecute(GameManager.m_State);

            if (res == CheckExecuteType.RemoveJob)
            {
                job.Log("Remove");
                job = null;
            }
            else if (res == CheckExecuteType.Animation)
            {
                job.Execute();
                job = null;
            }
            else
            {
                if (m_CurGameJob == null)
                {
                    break;
                }
                else
                {
                    // IsExit is checked first, so CheckEndAni, which moves its timer and can reset
                    // counters, runs only when the current job has finished.
                    if (m_CurGameJob.IsExit() && CheckEndAni())
                    {
                        break;
                    }
                    //처리하지 못한 job은 다시 큐의 뒤로 넣는다.
                    m_JobQueue.Enqueue(job);
                    job = null;
                }
            }
        }

        return job;
    }

    //State를 전환하는 Job을 넣는다.
    public void PushChangeFlowStateJob(object owner, FlowState startState)
    {
        // The job carries the owner and target state; when PopGameJob releases it and Update
        // executes it, the state changes.
        NextStateJob job = new NextStateJob(owner, startState);
        job.Log("push");
        m_JobQueue.Enqueue(job);
    }

    public void PushChangeFlowNextTurnStateJob(object owner, bool turn)
    {
        // Uses the NEXT_TURN state and carries the turn flag for that state's init function.
        NextTurnJob job = new NextTurnJob(owner, FlowState.NEXT_TURN, turn);
        job.Log("push");
        m_JobQueue.Enqueue(job);
    }

    //스크린 애니메이션 Job을 넣는다.
    public void PushShowScreenAniJob(object owner, ScreenAni ani)
    {
        // Created with FlowState.All as its state argument.
        ScreenAnimationJob job = new ScreenAnimationJob(owner, FlowState.All, ani);
        job.Log("push");
        m_JobQueue.Enqueue(job);
    }

    //Goal Sign 애니메이션 Job을 넣는다.
    public void PushShowGoalSignJob(object owner, ScreenAni ani, Vector3 pos, Vector3 scale, bool reverse = false)
    {
        // The goal-sign job is given the PLAYER_CONTROL and TUTORIAL_PLAYER_CONTROL states, unlike
        // the FlowState.All used for other screen animations.
        ScreenAnimationJob job = new ScreenAnimationJob(owner, FlowState.PLAYER_CONTROL | FlowState.TUTORIAL_PLAYER_CONTROL, ani, pos, scale, reverse);
        job.Log("push");
        m_JobQueue.Enqueue(job);
    }

    //쿠키 객체의 애니메이션 Job을 넣는다.
    public void PushCookieAnimationJob(object owner, FlowState startState, Player p, bool loop, PlayerAnimation ani, Spine.AnimationState.CompleteDelegate callBack)
    {
        // Carries the unit, loop flag, animation and Spine completion callback, whose end handler
        // can call SubPlayerAniCount.
        CookieAnimationJob job = new CookieAnimationJob(owner, startState, p, loop, ani, callBack);
        job.Log("push");
        m_JobQueue.Enqueue(job);
    }

    //State를 TUTORIAL_PLAYER_CONTROL로 전환한다.
    public bool PushChangeFlowTutorialPlayerContorilStateJob()
    {
        // Returns true so it can end the TUTORIAL_START_TURN check list.
        NextStateJob job = new NextStateJob(this, FlowState.TUTORIAL_PLAYER_CONTROL);
        job.Log("push");
        m_JobQueue.Enqueue(job);
        return true;
    }

    //State를 TUTORIAL_START_TURN 으로 전환한다.
    public void PushChangeFlowTutorialStartTurnStateJob()
    {
        NextStateJob job = new NextStateJob(this, FlowState.TUTORIAL_START_TURN);
        job.Log("push");
        m_JobQueue.Enqueue(job);
    }

    #endregion

    #region GameMode

    /// <summary>
    /// Any-bit comparison, so a multi-state mask matches if the current state is any one of its
    /// states.
    /// </summary>
    private bool EqualGameState(FlowState dest, FlowState src)
    {
        return (dest & src) != 0;
    }

    //플레이어가 조작이 필요한 상태인가.
    public bool isControl()
    {
        // True in either the normal or the tutorial player-control state.
        return EqualGameState(m_State, FlowState.PLAYER_CONTROL | FlowState.TUTORIAL_PLAYER_CONTROL);
    }

    //플레이어의 조작이 필요한 상태가 끝났는지 여부
    public bool isEqualGameStateAll()
    {
        return m_State == FlowState.All;
    }

    //연장 시작 조건을 체크한다.
    public bool PosibleStartExtra()
    {
        // Update lets the game timeout start extra time or end the game only in these three
        // states.
        return EqualGameState(m_State, FlowState.WAIT_ALLSTOP | FlowState.START_TURN | FlowState.PLAYER_CONTROL);
    }
    //
    public bool isGameEnd()
    {
        // GOAL_SIGN counts as game end here, and ReopenUI case 4 uses the same pair for AI games.
        return EqualGameState(m_State, FlowState.GAME_END | FlowState.GOAL_SIGN);
    }
    #endregion
    #region NETWORK_SYNC
    /// <summary>
    /// Static, so it is shared across instances; Update skips timers while the RECEIVER bit is set,
    /// and StartSyncObject resets it to NONE.
    /// </summary>
    public static eSyncState SyncState = eSyncState.NONE;

    public static bool isSyncState(eSyncState e)
    {
        // Any-bit test, so a value with several flags matches each of them.
        return (SyncState & e) == 0 ? false : true;
    }

    /// <summary>
    /// Sync nodes collected for a rejoin; StartSyncObject applies them in list order and then
    /// clears the list.
    /// </summary>
    public static List<JSONNode> m_SyncRoomData = new List<JSONNode>();
    #endregion

    public static eGameMode m_GameMode
    {
        get;
        set;
    }

    #region LOAD SCENE

    /// <summary>
    /// Created in loading step 1 by m_GameMode; the forwarding methods and most flow callbacks use
    /// it without a null check, so they need step 1 done.
    /// </summary>
    public static BaseMode m_ModeObject;

    public static bool m_isRejoinUI;

    /// <summary>
    /// Builds up CREATE, NEXTTURN and SYNC bits until ChangeCreateRoomState sets COMPLETE, after
    /// which further changes are ignored.
    /// </summary>
    public static eCreateRoomState m_CompleteState;

    public Action m_MultiTouchEvent;

    /// <summary>
    /// While true and play time runs, m_EndTurnTime grows and the loading popup opens after the
    /// configured delay.
    /// </summary>
    public static bool m_EndTurnFlag;
    public static float m_EndTurnTime;
    public static bool m_CheckGameResultPacket;
    public static bool m_isGameStart;

    /// <summary>
    /// Resets the end-turn timer and hides the loading popup; passing true starts the end-turn wait
    /// that Update measures.
    /// </summary>
    public static void ResetLoadingPanel(bool flag = false)
    {
        m_EndTurnFlag = flag;
        m_EndTurnTime = 0.0f;
        UIManager.Instance.InactivatePanel(UIKey.popup_loading);
    }

    //필요한 리소스 및 객체 생성 및 리스너 등록
    public void SetMode(eGameMode game_mode, int grade = 0)
    {
        // Set before any loading step, since step 1 chooses the mode object from it.
        m_GameMode = game_mode;
        // Clears the end-turn flag and timer and hides the loading popup before a new game loads.
        ResetLoadingPanel(false);

        BaseMode.m_DisconnectNetwork = false;
        m_CheckGameResultPacket = false;
        // A new game starts with no room-creation bits, so ChangeCreateRoomState builds them up
        // from scratch.
        m_CompleteState = eCreateRoomState.NONE;

        //
        m_isGameStart = false;
        
        // Tutorial games skip the pause panel and the matched sound effect.
        if (game_mode != eGameMode.TUTORIAL)
        {
            UIManager.Instance.OpenPanel(UIKey.PausePanel);

            SoundManager.Instance.PlayFX("fx_lobby_matched");
        }


        m_MultiTouchEvent = null;

        SystemManager.Instance.LoadGameResources((int)grade);
    }

    /// <summary>
    /// Runs one loading stage per call for step values 0 to 8; other values do nothing. The order
    /// matters: step 1 creates the mode object used by steps 4, 6, 7 and 8, and step 2 must come
    /// before step 3.
    /// </summary>
    public void LoadResources(int grade, int step)
    {
        switch (step)
        {
            case 0:
                {
                    Debug.Log("로딩 시작");
                    var pause = UIManager.Instance.GetPanel<PausePanel>(UIKey.PausePanel);
                }
                break;
            case 1:
                // A game mode outside these five leaves m_ModeObject as it was.
                switch (m_GameMode)
                {
                    case eGameMode.MULTI: m_ModeObject = new MultiMode(); break;
                    case eGameMode.LOCAL: m_ModeObject = new LocalMode(); break;
                    case eGameMode.AI: m_ModeObject = new AiMode(); break;
                    case eGameMode.REPLAY: m_ModeObject = new ReplayMode(); break;
                    case eGameMode.TUTORIAL: m_ModeObject = new TutorialMode(); break;
                }
                break;
            case 2:
                CreateGameObjects();
                break;
            case 3:
                InitMainLoop();
                break;
            case 4:
                //Mode에 따라 이벤트 등록
                m_ModeObject.Initialize(grade);
                break;
            case 5:
                EffectManager.Instance.LoadInGame();
                SoundManager.Instance.LoadInGame();

                break;
            case 6:
                //연출에 의한 UI 나오게 할것들
                m_ModeObject.OnOpenIngameUI();
                SetActive(true);
                SystemManager.GarbageClear();
                break;
            case 7:
                //골연출때 필요한 데이타 구성
                var goalPanel = UIManager.Instance.GetPanel<GoalPanel>(UIKey.GoalPanel);
                if (goalPanel)
                {
                    goalPanel.CreateSkeletonData(m_ModeObject.PlayerCookieDic);
                }
                break;
            case 8:
                Debug.Log("로딩 끝");
                // In a MULTI game, this marks the room CREATE and then either reports loading end
                // to the server or, if a result packet has already arrived, leaves the scene.
                if (m_GameMode == eGameMode.MULTI)
                {
                    //로딩이 끝나고 서버에 알림
                    ChangeCreateRoomState(eCreateRoomState.CREATE);
                    if (!m_CheckGameResultPacket)
                    {
                        ClientMGR.Instance.LoadingEnd();
                    }
                    else
                    {
                        OnExitGameSceneEvent();
                    }
                }
                else
                {
                    m_ModeObject.OnStartGameUI(); //스타디움 시작 //-> 페이즈에 대한 이벤트 리스너 등록
                }
                break;
        }
    }

    /// <summary>
    /// Coroutine form of the same stages, waiting one frame between them and adding
    /// 20+20+20+10+10+10+10 = 100 to the pause panel's loading gauge.
    /// </summary>
    private IEnumerator LoadingGameResourcesEnumerator(int grade)
    {
        Debug.Log("로딩 시작");
        var pause = UIManager.Instance.GetPanel<PausePanel>(UIKey.PausePanel);        

        yield return null;

        yield return null;
        //필요한 리소스를 불러오고 
        switch (m_GameMode)
        {
            case eGameMode.MULTI: m_ModeObject = new MultiMode(); break;
            case eGameMode.LOCAL: m_ModeObject = new LocalMode(); break;
            case eGameMode.AI: m_ModeObject = new AiMode(); break;
            case eGameMode.REPLAY: m_ModeObject = new ReplayMode(); break;
            case eGameMode.TUTORIAL: m_ModeObject = new TutorialMode(); break;
        }
        // Each gauge step is skipped when no pause panel exists, as in tutorial games.
        if (pause)
        {
            pause.AddLoadingGauge(20f);
        }

        yield return null;
        //생성
        CreateGameObjects();
        if (pause)
        {
            pause.AddLoadingGauge(20f);
        }

        yield return null;
        InitMainLoop();
        if (pause)
        {
            pause.AddLoadingGauge(20f);
        }

        yield return null;
        //Mode에 따라 이벤트 등록
        m_ModeObject.Initialize(grade);
        if (pause)
        {
            pause.AddLoadingGauge(10f);
        }

        yield return null;
        EffectManager.Instance.LoadInGame();
        SoundManager.Instance.LoadInGame();

        if (pause)
        {
            pause.AddLoadingGauge(10f);
        }

        yield return null;
        //연출에 의한 UI 나오게 할것들
        m_ModeObject.OnOpenIngameUI();
        SetActive(true);

        SystemManager.GarbageClear();

        if (pause)
        {
            pause.AddLoadingGauge(10f);
        }

        yield return null;
        //골연출때 필요한 데이타 구성
        var goalPanel = UIManager.Instance.GetPanel<GoalPanel>(UIKey.GoalPanel);
        if (goalPanel)
        {
            goalPanel.CreateSkeletonData(m_ModeObject.PlayerCookieDic);
        }

        if (pause)
        {
            pause.AddLoadingGauge(10f);
        }

        yield return null;
        Debug.Log("로딩 끝");
        if (m_GameMode == eGameMode.MULTI)
        {
            //로딩이 끝나고 서버에 알림
            ChangeCreateRoomState(eCreateRoomState.CREATE);
            if (!m_CheckGameResultPacket)
            {
                ClientMGR.Instance.LoadingEnd();
            }
            else
            {
                // Waits one more frame before leaving when a result packet came in during loading.
                yield return null;
                OnExitGameSceneEvent();
            }
        }
        else
        {
            m_ModeObject.OnStartGameUI(); //스타디움 시작 //-> 페이즈에 대한 이벤트 리스너 등록
        }
        yield return null;
    }

    /// <summary>
    /// Collects the CREATE, NEXTTURN and SYNC signals. Without rejoin, CREATE then NEXTTURN gives
    /// CREATE|NEXTTURN, which becomes COMPLETE. With rejoin, NEXTTURN is not recorded alone, CREATE
    /// plus SYNC starts the object sync, and a later NEXTTURN completes it. The checks compare
    /// exact values, so an extra bit stops a match.
    /// </summary>
    public void ChangeCreateRoomState(eCreateRoomState _state)
    {
        // Once COMPLETE, every signal is ignored, including NONE, until m_CompleteState is set
        // again elsewhere, as SetMode does.
        if (m_CompleteState == eCreateRoomState.COMPLETE)
        {
            return;
        }

        switch (_state)
        {
            case eCreateRoomState.CREATE:
                {
                    //재접속 Create방 씬로딩 끝, OtherCookie동기화 끝
                    if (EqualCompleteState(eCreateRoomState.NEXTTURN | eCreateRoomState.SYNC))
                    {
                        m_CompleteState = eCreateRoomState.COMPLETE;
                    }
                    else
                    {
                        m_CompleteState |= eCreateRoomState.CREATE;
                    }
                }
                break;
            case eCreateRoomState.NEXTTURN:
                {
                    //재접속 주인을 제외한 NextTurn 처리, 자신의 쿠키 동기화 끝
                    if (EqualCompleteState(eCreateRoomState.CREATE | eCreateRoomState.SYNC))
                    {
                        m_CompleteState = eCreateRoomState.COMPLETE;
                    }
                    else if (!ClientMGR.Instance.isRejoin)
                    {
                        m_CompleteState |= eCreateRoomState.NEXTTURN;
                    }
                }
                break;
            case eCreateRoomState.SYNC:
                {
                    //내 patcket 완료 Create방 씬로딩 끝
                    if (EqualCompleteState(eCreateRoomState.CREATE | eCreateRoomState.NEXTTURN))
                    {
                        m_CompleteState = eCreateRoomState.COMPLETE;
                    }
                    else
                    {
                        m_CompleteState |= eCreateRoomState.SYNC;
                    }
                }
                break;
            case eCreateRoomState.NONE:
                // NONE replaces the whole value, clearing any collected bits.
                m_CompleteState = _state;
                break;
        }
        // This check runs after every signal. For a normal join, CREATE|NEXTTURN completes here
        // even when neither branch above did.
        if (!ClientMGR.Instance.isRejoin)
        {
            if (EqualCompleteState(eCreateRoomState.CREATE | eCreateRoomState.NEXTTURN))
            {
                m_CompleteState = eCreateRoomState.COMPLETE;
            }
        }
        else
        {
            if (EqualCompleteState(eCreateRoomState.CREATE | eCreateRoomState.SYNC))
            {
                Debug.Log("eCreateRoomState.CREATE | eCreateRoomState.SYNC");
                // A rejoining client applies the stored sync data as soon as the state is exactly
                // CREATE|SYNC.
                StartSyncObject();
            }
        }
        Debug.LogFormat("isRejoin {0}  _state  {1}  ,  CompleteState  {2}", ClientMGR.Instance.isRejoin, _state, m_CompleteState);
        // On completion the rejoin flag is cleared and ReopenUI(2) closes the pause and title
        // panels if they are open.
        if (m_CompleteState == eCreateRoomState.COMPLETE)
        {
            if (ClientMGR.Instance.isRejoin)
            {
                ClientMGR.Instance.isRejoin = false;

            }
            ReopenUI(2);
        }
    }

    public bool EqualCompleteState(eCreateRoomState state)
    {
        // Exact match, not a bit test; ContainCompleteState below is the any-bit version.
        return m_CompleteState == state;
    }

    public bool ContainCompleteState(eCreateRoomState state)
    {
        return (m_CompleteState & state) != eCreateRoomState.NONE;
    }

    /// <summary>
    /// Loading step 2. If BaseMode.m_PlayerCookieDic already exists it returns at once, so
    /// InitGameFlow and InitAnimationManager also do not run.
    /// </summary>
    private void CreateGameObjects()
    {
        Debug.Log("CreateGameObjects");
        if (BaseMode.m_PlayerCookieDic != null)
        {
            Debug.Log("CreateObject가 두번 호출됐다 !!!");
            return;
        }
        //Create
        BaseMode.m_Manager = this;
        BaseMode.m_ReplayController = Singleton<ReplayController>.Instance;
        BaseMode.m_BaseTran = new GameObject("BaseTran").transform;
        BaseMode.m_ReverseTran = new GameObject("ReverseTran").transform;
        //부모를 옮김.
        Utility.MoveChildObject(transform, BaseMode.m_ReverseTran);
        Utility.MoveChildObject(transform, BaseMode.m_BaseTran);

        //컬러를 기준으로 쿠키들을 저장할 자료구조
        BaseMode.m_PlayerCookieDic = new Dictionary<ulong, Dictionary<ushort, Player>>();
        m_CookieObjectList = new List<Player>();

        UnityEngine.Object cookieObj = SingletonObject<ResourceManager>.Instance.LoadPrefab("PlayerUnit");

        // Eight units are built; the last four, i = 4 to 7, get raised sprite sorting orders of 4
        // and 5.
        for (int i = 0; i < 8; i++)  //오브젝트 아이디 1 ~ 8
        {
            Player player = SingletonObject<ResourceManager>.Instance.InstantiateObject<GameObject>(cookieObj).GetComponent<Player>();
            Utility.MoveChildObject(transform, player.transform);

            //정렬 순서를 수정시킴. - 맵 요소와 겹쳐서 안나올 경우가 생김.
            if (3 < i)
            {
                var sprites = player.GetComponentsInChildren<tk2dSprite>();
                for (int j = 0; j < sprites.Length; j++)
                    sprites[j].SortingOrder = 4;

                var clippedSprites = player.GetComponentsInChildren<tk2dClippedSprite>();
                for (int j = 0; j < clippedSprites.Length; j++)
                    clippedSprites[j].SortingOrder = 5;
            }

            // List order follows creation, so index i holds the i-th unit made here.
            m_CookieObjectList.Add(player);
        }

        GameObject ground = SingletonObject<ResourceManager>.Instance.PrefabInstantiate("Ground");
        ground.transform.parent = transform;

        GameObject ball = SingletonObject<ResourceManager>.Instance.PrefabInstantiate("Ball");
        BaseMode.m_Ball = ball.GetComponent<Ball>();
        BaseMode.m_Ball.Parent = transform;
        BaseMode.m_Ball.m_Manager = this;

        //쿠키들의 터치 이벤트를 다루는 객체
        BaseMode.m_TouchHelper = new GameObject("TouchHelper").AddComponent<TouchEventController>();
        BaseMode.m_TouchHelper.Parent = transform;

        GameObject arrowPlane = SingletonObject<ResourceManager>.Instance.PrefabInstantiate("ArrowGuide");
        BaseMode.m_ArrowPlane = arrowPlane.GetComponent<Arrow>();
        BaseMode.m_ArrowPlane.Parent = transform;

        GameObject screenAniController = SingletonObject<ResourceManager>.Instance.PrefabInstantiate("ScreenAni");
        BaseMode.m_ScreenAniController = screenAniController.GetComponent<ScreenAniController>();
        BaseMode.m_ScreenAniController.Parent = transform;

        BaseMode.InitCollType();
        // The collision queue and the ball and revive lists are replaced here on each game load.
        CookieBallBase.m_FirstCollisionQueue = new Queue<CookieBallBase>();
        BaseMode.m_BallList = new List<CookieBallBase>();
        BaseMode.m_ReviveCookie = new List<int>();

        //변경된 카메라에서의 쿠키의 위치정보
        m_transformCookiePos = new Vector3(0, 0, 30);

        // The flow groups and animation observers are built only after every object above exists,
        // and the job queue created here is what InitMainLoop clears in step 3.
        InitGameFlow();
        InitAnimationManager();
    }

    /// <summary>
    /// Takes a Ball from the pool, or clones BaseMode.m_Ball under the same parent when the pool
    /// returns nothing. A pooled object that is not a Ball is deactivated, pushed back and gives
    /// null.
    /// </summary>
    public Ball CreateBall()
    {
        PoolObject ball = PopObject("Ball");

        if (ball == null)
        {
            GameObject tmpObj = SingletonObject<ResourceManager>.Instance.InstantiateObject<GameObject>(BaseMode.m_Ball.gameObject);
            if (tmpObj == null)
            {
                return null;
            }

            Ball newBall = tmpObj.GetComponent<Ball>();
            if (newBall == null)
            {
                return null;
            }
            Utility.MoveChildObject(BaseMode.m_Ball.Parent, newBall.transform);

            return newBall;
        }
        else if (ball is Ball)
        {
            return ball as Ball;
        }

        Debug.LogFormat("<b><color=white>Pop(\"Ball\")을 했는데 Ball이 아니라고???  {0}</color></b>", ball);
        ball.SetActive(false);
        Push(ball);

        return null;
    }

    public bool isEnableAttack(Player p, int team_layer)
    {
        // This and the methods below it forward to m_ModeObject, so they need loading step 1 to
        // have run.
        return m_ModeObject.isEnableAttack(p, team_layer);
    }

    public bool isAttackTeam(CollisionObjectType object_type)
    {
        return m_ModeObject.isAttackTeam(object_type);
    }

    public bool isDamagedTeam(int team_layer)
    {
        return m_ModeObject.isDamagedPlayer(team_layer);
    }

    public bool isCheckSkillTarget(skillstartinfo info, BaseObject bo, Player skill_player)
    {
        return m_ModeObject.CheckSkillTarget(info, bo, skill_player);
    }
    public void SendDamageEvent(Player p, BaseObject bo, int damage)
    {
        m_ModeObject.SendDamageEvent(p, bo, damage);
    }

    public void OnCookieCollisionEnter2D(CookieBallBase bo, GameObject go, int layer)
    {
        m_ModeObject.OnCookieCollisionEnter2D(bo, go, layer);
    }

    public void OnBallCollisionEnter2D(CookieBallBase bo, GameObject go, int layer)
    {
        m_ModeObject.OnBallCollisionEnter2D(bo, go, layer);
    }

    public void OnBallTriggerEnter2D(CookieBallBase bo, GameObject go, int layer)
    {
        m_ModeObject.OnBallTriggerEnter2D(bo, go, layer);
    }

    public void OnBallTriggerExit2D(CookieBallBase bo, GameObject go, int layer)
    {
        m_ModeObject.OnBallTriggerExit2D(bo, go, layer);
    }

    public void OnEventCollsionEnter2D(Collision2D coll, Action<Collision2D> action)
    {
        m_ModeObject.OnEventCollsionEnter2D(coll, action);
    }

    public void OnReadyGameEvent()
    {
        m_ModeObject.ReadyGame();
        // Play time starts only after the mode's ReadyGame call returns.
        m_PlayTime = true;
    }

    public void OnStartGameEvent(bool isNextTurn)
    {
        m_ModeObject.StartGame(isNextTurn);
        // OnStartGameEvent(false) is also the rejoin path, called from StartSyncObject after the
        // master values are applied.
        m_PlayTime = true;
    }

    public void OnNextTurn(bool isNextTurn = true)
    {
        // NEXT_TURN's init callback; InitFuncFlow passes its turn flag through here to the mode.
        m_ModeObject.NextTurn(isNextTurn);
    }

    public bool StartExtraGame(float add_game_time)
    {
        // Clears the countdown flag so the countdown can start again inside the added time.
        m_isTimeoutCountdown = false;
        return m_ModeObject.StartExtraGame(add_game_time);
    }

    //시작상태의 시작---------------------------------
    public bool OnStartTurnProcessAnimation()
    {
        // The turn counter advances before the start-turn animation; the 1.5 animation scale set
        // next is put back to 1.0 by the skill-done step.
        m_ModeObject.AddTurnCount();    //필요한 플레이 조건 수치 변경
        m_ModeObject.SetPlayerAnimationScale(1.5f);
        m_ModeObject.StartTurnProcessAnimation();
        return true;
    }

    public bool OnStartReturnProcessAnimation()
    {
        // Same 1.5 scale for the return-process animation; OnStartTurnProcess resets it to 1.0.
        m_ModeObject.SetPlayerAnimationScale(1.5f);
        m_ModeObject.StartReturnProcessAnimation();
        return true;
    }
    //

    //체크조건으로 animation이 완전히 끝났는지 기다린다.
    public bool OnWaitPlayerAnimation()
    {
        // START_TURN and END_TURN put this between animation steps, so the list waits on
        // CheckEndAni, at most about five seconds.
        return CheckEndAni();
    }

    //스킬 이펙트를 다시 초기화시켜준다.
    public bool OnDoneActivateSkillAnimation()
    {
        // Animation scale goes back to 1.0 before the active-skill processing.
        m_ModeObject.SetPlayerAnimationScale(1.0f);
        m_ModeObject.StartTurnActiveSkillProcess();
        return true;
    }

    //쿠키들에 있는 각종 상태를 체크한다.
    public bool OnStartTurnProcess()
    {
        m_ModeObject.SetPlayerAnimationScale(1.0f);
        m_ModeObject.StartTurnProcess();
        return true;
    }

    public void OnPlayerControlUnLock()
    {
        m_ModeObject.CheckPlayerControl();
    }

    public bool OnPushJobStartTurn()
    {
        PushChangeFlowStateJob(this, FlowState.START_TURN);
        return true;
    }

    public bool OnPlayTurnAnimation()   //턴연출
    {
        // The turn panel job is pushed only while game time remains, so no turn animation plays
        // after time runs out.
        if (0 < BaseMode.m_GameTime)
        {
            PushShowScreenAniJob(this, ScreenAni.turn_panel);
        }
        return true;
    }

    public void OnPushJobWait_AllStop()
    {
        // NEXT_TURN's step action; it moves the flow to WAIT_ALLSTOP through the queue rather than
        // directly.
        PushChangeFlowStateJob(this, FlowState.WAIT_ALLSTOP);
    }

    public bool OnEndStartTurnProcess()
    {
        //끝날때 시작 턴 상태를 초기화 한다.
        BaseMode.DoActionOfAll(p => p.ResetStartTurnActive());
        // Queues PLAYER_CONTROL as the last step of START_TURN.
        PushChangeFlowStateJob(this, FlowState.PLAYER_CONTROL);
        return true;
    }

    //시작상태의 끝------------------
    //Goal Check Start~End 과정--------------
    public void OnGoalSignEvent()
    {
        m_ModeObject.ShowGoalSign();
    }

    //플레이어 드래그가 모두 멈췄을 때.
    public bool OnGoalCheckStart()
    {
        // Starts a shot: marks it shooting and resets the sync schedule (send time now, base
        // interval, type FIRST) that OnGoalChecking uses.
        BaseMode.m_isShoot = true;
        //골 정보 전송패킷을 위한..
        send_time = Time.time;
        interval_time = StaticData.SyncTime_BaseInterval;
        r_type = ReplayType.FIRST;
        InGameUI.StopTurnCountDownCommand();
        BaseMode.m_ArrowPlane.ShowCircle(false);
        return true;
    }
    #region SYNC SEND
    /// <summary>
    /// Time of the last scheduled sync send; OnGoalChecking moves it forward by interval_time on
    /// each send.
    /// </summary>
    protected float send_time;
    /// <summary>
    /// Gap before the next send; it shrinks by SyncTime_SubInterval after each send but not below
    /// that value.
    /// </summary>
    protected float interval_time = StaticData.SyncTime_BaseInterval;
    /// <summary>
    /// Replay packet type for the next send: FIRST until one send has happened, then MIDDLE.
    /// </summary>
    protected ReplayType r_type = ReplayType.FIRST;

    #endregion

    #region SHOOT
    /// <summary>
    /// True only when the ball and every unit have zero velocity. While anything moves, or a replay
    /// runs, data is sent whenever the interval has passed. With a base of 0.5 and a sub of 0.1,
    /// the gaps would be 0.5, 0.4, 0.3, 0.2, 0.1, 0.1 and so on.
    /// </summary>
    public bool OnGoalChecking()
    {
        //누가 드래그를 하면 풀릴 때까지 여기에 머물게 될 것이다.
        bool isAllZero = BaseMode.m_Ball.rigidbody2D.velocity == Vector2.zero;

        // Once one moving unit has been found, isAllZero stays false and later units are not
        // checked.
        Action<Player> act = (p) =>
        {
            if (isAllZero)
                isAllZero = p.rigidbody2D.velocity == Vector2.zero;
        };

        BaseMode.DoActionOfAll(act);

        // During a replay, sends continue on schedule even if everything has stopped.
        if (!isAllZero || BaseMode.m_ReplayController.isReplaying())
        {
            if ((send_time + interval_time) < Time.time)
            {//멈추지 않았는데 interval 시간이 흐른 경우 
                send_time += interval_time;
                interval_time = Mathf.Max(StaticData.SyncTime_SubInterval, interval_time - StaticData.SyncTime_SubInterval);
                //interval 시간 마다 보내는 packet임.
                m_ModeObject.SendData(r_type);

                if (r_type == ReplayType.FIRST)
                    r_type = ReplayType.MIDDLE;
            }
        }
        // The goal position check runs on every call, whether or not the objects are moving.
        m_ModeObject.BallPosCheckGoal();

        // If everything stopped before any scheduled send, one FIRST packet with the final
        // positions is sent.
        if (isAllZero && r_type == ReplayType.FIRST)        //아무도 드래그 하지 않았을 경우, 마지막 좌표를 보낸다.
            m_ModeObject.SendData(r_type);

        return isAllZero;
    }

    public bool OnGoalCheckEnd()
    {
        // Queues END_TURN and clears the shooting flag; the tutorial shoot state also ends here.
        PushChangeFlowStateJob(this, FlowState.END_TURN);
        BaseMode.m_isShoot = false;

        return true;
    }

    public bool OnCheckEndReplay()
    {
        // Returns false while a replay is still running and queues END_TURN once it has finished.
        bool isReplaying = BaseMode.m_ReplayController.isReplaying();

        if (!isReplaying)
        {
            PushChangeFlowStateJob(this, FlowState.END_TURN);
            return true;
        }

        return false;
    }
    #endregion

    public bool OnDamageEvent(Player p, BaseObject other_bo)
    {
        // Returns whatever the mode decides for this collision between a unit and another object.
        return m_ModeObject.SetCollisionPlayerEvent(p, other_bo);
    }

    #region EndStep of Main Loop_1
    public bool OnEndTurnProcessAnimation()
    {
        // First step of END_TURN and CHANGE_ROOM_STATE; OnWaitPlayerAnimation after it waits for
        // the animations it starts.
        m_ModeObject.EndTurnProcessAnimation();
        return true;
    }

    public bool OnDoneInactivateSkillAnimation()
    {
        m_ModeObject.InactivateSkillAnimation();
        return true;
    }

    public bool OnEndTurnProcess()
    {
        m_ModeObject.EndTurnProcess();
        return true;
    }

    #endregion

    #region EndStep of Main Loop_2

    public bool OnForceTurnEnd()
    {
        // Forwards a forced turn end to the mode and returns true.
        m_ModeObject.ForceTurnEnd();
        return true;
    }

    public void OnPushJobEndTurn()
    {
        PushChangeFlowStateJob(this, FlowState.END_TURN);
    }

    public void OnPushJobNextTurn(bool turn)
    {
        // Queues a NEXT_TURN job carrying the turn flag.
        PushChangeFlowNextTurnStateJob(this, turn);
    }

    #endregion

    #region EndStep of Main Loop_3
    //------
    public void OnTurnTimeoutEvent()
    {
        // TURN_TIME_OUT's first step; OnPushJobEndTurn then queues END_TURN.
        m_ModeObject.TurnTimeoutProcess();
    }

    public void OnGameTimeoutAnimation()
    {
        m_ModeObject.GameTimeoutAnimation();
    }

    public void OnInactiveTimeOutCountDownAnimation()
    {
        // Stops the game countdown UI; it is the middle step of GAME_TIME_OUT.
        InGameUI.StopGameCountDownCommand();
    }

    public void OnGameEndEvent()//게임 끝, 승자
    {
        // First step of GAME_END, before its animation and final cleanup.
        m_ModeObject.GameEndProcess();
    }

    public void OnGameEndAnimation()
    {
        m_ModeObject.GameEndAnimation();
    }

    public void OnGameEnd()
    {
        // Last GAME_END step: empties the queue and stops play time, so no later state job runs
        // and the clocks stop.
        m_JobQueue.Clear();
        m_PlayTime = false;
        BaseMode.m_GameIsFinished = true;
        BaseMode.m_ArrowPlane.SetActive(false);
        InGameUI.StopGameCountDownCommand();
    }
    #endregion
    #region PredefineStepState
    public void OnPushJobEndGame()
    {
        // The end type becomes TIME_OVER when extra time was played or when it was already
        // something other than NORMAL; a regular game ending with NORMAL keeps it.
        if (BaseMode.m_isExtraGame || BaseMode.m_GameEndType != GAME_END_TYPE.NORMAL)
        {
            BaseMode.m_GameEndType = GAME_END_TYPE.TIME_OVER;
        }
        PushChangeFlowStateJob(this, FlowState.GAME_END);
    }

    /// <summary>
    /// Without a mode object, it clears the network flags and goes back to the lobby panels itself.
    /// </summary>
    public void OnExitGameSceneEvent()
    {
        if (m_ModeObject != null)
        {
            m_ModeObject.ExitGameScene();
        }
        else
        {
            m_GameMode = eGameMode.NONE;

            BaseMode.m_DisconnectNetwork = false;
            BaseMode.m_IsRevResultPacket = false;

            UIManager.Instance.AllHidePanel(UIKey.None);

            //사용했던 캐쉬들을 지우고
            UIManager.Instance.CachingPanel();
            //홈화면 보여줌
            UIManager.Instance.OpenPanel(UIKey.BGPanel);
            UIManager.Instance.OpenPanel(UIKey.LobbyPanel);

            Debug.LogError("m_ModeObject가 없어서 ExitGameScene을 수행하지 못했습니다.");
        }
    }
    #endregion

    #endregion

    #region GAME LOGIC

    #region GAME LOGIC
    public static void OnEventArrow(Player player, bool isSkillActive)
    {
        m_ModeObject.OnEventArrow(player, isSkillActive);
    }

    /// <summary>
    /// The mode returns a nullable vector; only its x is used, and 0 is returned when there is no
    /// value.
    /// </summary>
    public static float OnStayArrow(Player player, float radius)
    {
        Vector2? result = m_ModeObject.OnStayArrow(player, radius);
        return result.HasValue ? result.Value.x : 0;
    }
    public static float OnStayArrow_ForAi(Player player, float radius, Vector3 dir, Vector3 touch_pos, float delta_angle)
    {
        Vector2? result = m_ModeObject.OnStayArrow_ForAi(player, radius, dir, touch_pos, delta_angle);
        return result.HasValue ? result.Value.x : 0;
    }
    public static void OnEndArrow(Player player, Team_Color color_name)
    {
        m_ModeObject.OnEndArrow(player, color_name);
    }

    public static int GetAiMode_GameReult()
    {
        return m_ModeObject.GetAiMode_GameResult();
    }
    #endregion

    #region MULTI SYNC
    public static void OnNextTurnEvent(bool isMyTurn)
    {
        m_ModeObject.NextTurn(isMyTurn);
    }

    //힌트 표시
    public static void OnShowIndicatorEvent(byte type, ushort c_id, float rot, float len)
    {
        m_ModeObject.ShowIndicator(type, c_id, rot, len);
    }

    public static void SetRoutineFlag(bool flag)
    {
        m_ModeObject.SetRoutineFlag(flag);
    }
    #endregion

    #region REPLAY SCREEN ANIMATION
    public static void OnReplayScreenAnimationEvent(ScreenAni aniName)
    {
        m_ModeObject.ReplayScreenAnimation(aniName);
    }
    #endregion

    #region AI DISCONNECT
    public static void Game_Disconect_ForAi()
    {
        // Called without a mode object, this does nothing.
        if (m_ModeObject != null)
            m_ModeObject.Game_Disconect_ForAi();
    }
    #endregion

    #endregion

    #region HELPER
    //파괴된 쿠키를 체크한다.
    public bool OnCheckDestroyCookie()
    {
        // Always returns false after the destroy check; it is the last entry of SHOOT and
        // SHOW_REPLAY.
        m_ModeObject.CheckDestroyCookie();
        return false;
    }

    /// <summary>
    /// Offset added to touch positions in FindNearCookie, set to (0,0,30) in CreateGameObjects.
    /// </summary>
    private Vector3 m_transformCookiePos;

    //------------------------------------------------------
    public Player FindNearCookie(Vector3 touchPos)
    {
        // Returns the nearest living unit of the team BaseMode.FindTeam gives, by squared
        // distance, or null if that distance is over MaxArrow050Len. Example: a closest squared
        // distance of 9 is 3 units away, so with a limit of 2 it gives null.
        Vector3 tmpTouch = touchPos + m_transformCookiePos;
        Dictionary<ushort, Player> players = BaseMode.FindTeam();
        if (players == null)
            return null;

        //찾는다.
        Dictionary<ushort, Player>.Enumerator enumer = players.GetEnumerator();
        float closestSqrDistance = float.MaxValue;
        float sqrDistance;
        Player player = null;

        while (enumer.MoveNext())
        {
            // Dead units are skipped, so a team with no living units gives null.
            if (enumer.Current.Value.isDead)
                continue;

            sqrDistance = Vector3.SqrMagnitude(tmpTouch - enumer.Current.Value.localPosition);
            if (sqrDistance < closestSqrDistance)
            {
                closestSqrDistance = sqrDistance;
                player = enumer.Current.Value;
            }
        }

        if (player && StaticData.MaxArrow050Len < Mathf.Sqrt(closestSqrDistance))
            player = null;

        return player;
    }
    #endregion

    //모든 쿠키 객체를 비활성화한다.
    public void CookieObjInactive()
    {
        // Deactivates all eight pooled units built in CreateGameObjects.
        for (int i = 0; i < m_CookieObjectList.Count; i++)
        {
            m_CookieObjectList[i].SetActive(false);
        }
    }

    #region UI REOPEN FUNCTION //재접속 및 인게임 진행전 과정..
    /// <summary>
    /// Handles five UI clean-up cases by opt (1 to 5); any other value does nothing.
    /// </summary>
    public void ReopenUI(int opt)
    {
        StadiumPanel stadiumPanel = null;
        BasePanel panel = null;

        #region 1 : reopenpaue
        switch (opt)
        {
            case 1:
                Debug.LogFormat("<color=yellow>UI정리 : pause -> active</color>");
                if (SystemManager.Instance.m_ingamePause)
                    UIManager.Instance.OpenPanel(UIKey.PausePanel);
                break;
            #endregion
            #region 2 : reopenpause2
            case 2:
                // Closes the pause and title panels only if they are active in the hierarchy.
                panel = UIManager.Instance.GetPanel(UIKey.PausePanel);
                if (panel && panel.gameObject.activeInHierarchy)
                {
                    panel.EndPanel();
                }
                panel = UIManager.Instance.GetPanel(UIKey.TitlePanel);
                if (panel && panel.gameObject.activeInHierarchy)
                {
                    panel.EndPanel();
                }
                break;
            #endregion
            #region 3 : create방 없이 게임씬 넘어왔을때
            case 3:
                Debug.LogFormat("<color=yellow>UI정리 : pause -> active -> 방이 없어서 -> 로비</color>");
                // While the manager object is active, it leaves through OnExitGameSceneEvent;
                // otherwise it sets up the lobby UI and music here.
                if (gameObject.activeInHierarchy)
                {
                    OnExitGameSceneEvent();
                    return;
                }

                UIManager.Instance.AllHidePanel(UIKey.None);

                //사용했던 캐쉬들을 지우고
                UIManager.Instance.CachingPanel();
                //홈화면 보여줌
                UIManager.Instance.OpenPanel(UIKey.BGPanel);
                UIManager.Instance.OpenPanel(UIKey.LobbyPanel);
                SoundManager.Instance.StopBGM();
                SoundManager.Instance.PlayBGM(BGMType.bgm_lobby);
                break;
            #endregion
            #region 4 : 소캣을 닫아야할 때
            case 4:
                Debug.LogFormat("<color=yellow>UI정리 -> socket  ClientMGR.Instance.m_RoomKey = {0} gameMode = {1} close</color>", ClientMGR.Instance.m_RoomKey, GameManager.m_GameMode);
                #region close socket
                // A MULTI game with a room key exits, is marked disconnected and for rejoin, and
                // shows the pause panel.
                if (!string.IsNullOrEmpty(ClientMGR.Instance.m_RoomKey) && m_GameMode == eGameMode.MULTI)
                {
                    BaseMode.ExitGame(false);
                    BaseMode.m_DisconnectNetwork = true;
                    ClientMGR.Instance.isRejoin = true;
                    UIManager.Instance.OpenPanel<BasePanel>(UIKey.PausePanel);
                }
                if (GameManager.m_GameMode == eGameMode.AI)
                {
                    // An AI game leaves at once unless it is in GAME_END or GOAL_SIGN after the
                    // game has started; the break also skips the stadium animation.
                    if (!EqualGameState(GameManager.m_State, FlowState.GAME_END | FlowState.GOAL_SIGN) || !GameManager.m_isGameStart)
                    {
                        OnExitGameSceneEvent();
                        BaseMode.m_DisconnectNetwork = true;
                        break;
                    }
                }
                // Unless the client is moving servers, an active stadium panel is set back to its
                // preidle animation.
                if (!ClientMGR.Instance.m_MoveServer)
                {
                    stadiumPanel = UIManager.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
                    if (stadiumPanel && stadiumPanel.gameObject.activeInHierarchy)
                    {
                        stadiumPanel.ChangeAnimation("preidle");
                    }
                }
                #endregion
                break;
            #endregion
            #region 5 : 재접속 동기화 끝났을 때
            case 5:
                Debug.LogFormat("<color=yellow>UI정리 : 재접속 -> 동기화 완료</color>");
                // After a rejoin sync, the gauge, in-game music, extra-time panel (with its
                // animation skipped) and score are rebuilt from the synced values.
                m_ModeObject.UpdatePlayerGuage();

                SoundManager.Instance.StopBGM();
                SoundManager.Instance.PlayBGM(SoundName.ingame_bgm(BaseMode.m_Grade));
                if (BaseMode.m_isExtraGame)
                {
                    ExtraPanel panel1 = UIManager.Instance.CreatePanel<ExtraPanel>(UIKey.ExtraPanel);
                    panel1.SkipAnimation();
                    UIManager.Instance.OpenPanel<ExtraPanel>(UIKey.ExtraPanel);
                    InGameUI.StartExtraGameCommand();
                }
                InGameUI.UpdateScoreCommand();
                break;
                #endregion
        };
    }
    #endregion

    #region SYNC CLIENT

    /*참조 데이타
     * 
     * 스코어값 Goals        //(byte)
     * 남은 턴수 Psv_count   //(byte)
     * 쿠키값                //(float)
     * 볼상태                //()
     * 골라인영역 라인상태    //()
     * */

    private void StartSyncObject()
    {
        // Runs when a rejoining client reaches CREATE|SYNC. It clears animation waits, applies
        // every stored node by type, tells the server the sync has ended, and clears SyncState so
        // Update's clocks resume.
        Debug.Log("동기화 시작 SyncRoomdata Count : " + m_SyncRoomData.Count);
        ResetWaitCount();
        for (int i = 0; i < m_SyncRoomData.Count; i++)
        {
            JSONNode node = m_SyncRoomData[i];
            switch (Utility.ConvertEnum<SyncType>(node["type"].Value))
            {
                case SyncType.Master:
                    {
                        //서버로부터 마스터의 데이터를 받는다.
                        string[] info = Utility.GetSplit(node["master"].Value, ',');

                        // The master string holds comma-separated fields in this order: turn
                        // count, game time, opponent goals, player goals, an extra-game flag and a
                        // goal-event flag, with 1 meaning true for the flags.
                        BaseMode.m_TurnCount = System.Convert.ToInt32(info[0]);
                        BaseMode.m_GameTime = System.Convert.ToSingle(info[1]);
                        BaseMode.m_OpponentGoals = System.Convert.ToByte(info[2]);
                        BaseMode.m_PlayerGoals = System.Convert.ToByte(info[3]);
                        BaseMode.m_isExtraGame = System.Convert.ToInt32(info[4]) == 1 ? true : false;
                        BaseMode.m_isGoalEvent = System.Convert.ToInt32(info[5]) == 1 ? true : false;

                        //서버에 받은 정보를 기준으로 내부 데이터 초기화
                        m_ModeObject.UpdateDestroyCookie();

                        // Reopening the UI and restarting the game here also sets m_PlayTime true
                        // through OnStartGameEvent.
                        SingletonObject<GameManager>.Instance.ReopenUI(5);
                        SingletonObject<GameManager>.Instance.OnStartGameEvent(false);

                        //scroe 갱신을 위하여...
                        Singleton<ReplayController>.Instance.ResetReplay();

                        Singleton<ReplayController>.Instance.SetRecording(false);

                        // Clears the rejoin UI flag once the master values have been applied.
                        m_isRejoinUI = false;
                    }
                    break;
                case SyncType.Ball:
                    {	//볼의 데이터를 받는다.
                        // Ball entries may create new ball objects; see BallDecode.
                        BallDecode(node["ball"]);
                    }
                    break;
                case SyncType.MyCookie:
                case SyncType.OtherCookie:
                    {
                        // Both cookie sync types go through the same decoder, which finds each
                        // object by user index and id.
                        CookieDecode(node["cookie"]);
                    }
                    break;
                case SyncType.Wall:
                    {   //Wall Object의 데이터를 받는다
                        // Wall data is matched to walls by position in the list.
                        WallDecode(node["wall"]);
                    }
                    break;
            }
        }

        // Tells the server the sync is done before the local state is cleared.
        ClientMGR.Instance.SyncEndRoom();

        SyncState = eSyncState.NONE;
        m_SyncRoomData.Clear();
        Debug.Log("동기화 끝");

    }

    private void WallDecode(JSONNode node)
    {
        // Entry j of the node goes to the j-th wall in BaseMode.m_Ground.Walls; the loop runs over
        // the walls, not the node.
        Debug.LogFormat("node Count : {0}", node.Count);
        List<Wall> whole_wall = BaseMode.m_Ground.Walls;
        for (int j = 0; j < whole_wall.Count; j++)
        {
            Wall tmp = whole_wall[j];
            tmp.DecodeJsonArrayData(node[j]);
        }
    }

    private void CookieDecode(JSONNode node)
    {
        Debug.LogFormat("CookieDecode Count : {0}", node.Count);
        // The third element of each entry is a "user_idx,object_id" string used to find the
        // object; unknown objects are skipped.
        for (int j = 0; j < node.Count; j++)
        {
            JSONNode tmpNode = node[j];
            string[] info = Utility.GetSplit(tmpNode[2].Value, ','); //user_idx,object_id
            ulong user_idx = System.Convert.ToUInt64(info[0]);
            ushort cookieID = System.Convert.ToUInt16(info[1]);

            CookieBallBase cCookie = BaseMode.FindObject(cookieID, user_idx);
            if (cCookie == null)
                continue;
            cCookie.DecodeJsonArrayData(tmpNode);
        }
    }

    private void BallDecode(JSONNode node)
    {
        Debug.LogFormat("Ball Count : {0}", node.Count);
        // Same "user_idx,object_id" lookup as CookieDecode; a missing object with user_idx 0 is
        // made with CreateBall, and other missing ones are skipped.
        for (int j = 0; j < node.Count; j++)
        {
            JSONNode tmpNode = node[j];
            string[] info = Utility.GetSplit(tmpNode[2].Value, ','); //user_idx,object_id
            ulong user_idx = System.Convert.ToUInt64(info[0]);
            ushort cookieID = System.Convert.ToUInt16(info[1]);

            CookieBallBase cCookie = BaseMode.FindObject(cookieID, user_idx);
            Debug.LogFormat(":BallDecode = object_id : {0} , user_idx : {1} , cbb == null : {2} ", cookieID, user_idx, cCookie == null);
            if (cCookie == null)
            {
                if (user_idx != 0)
                    continue;
                cCookie = SingletonObject<GameManager>.Instance.CreateBall();
            }

            cCookie.DecodeJsonArrayData(tmpNode);
        }
    }
    #endregion

    /// <summary>
    /// Static flow state read by the job checks in PopGameJob; Invoke, InitFuncFlow, InitGameFlow
    /// and InitMainLoop set it.
    /// </summary>
    private static FlowState m_State = FlowState.NONE;
    /// <summary>
    /// Written by SetNextState.
    /// </summary>
    private static FlowState m_NextState = FlowState.NONE;

    #endregion
}
