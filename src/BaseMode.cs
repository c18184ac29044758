/*
 * Holds the shared match state and the turn, collision, scoring and aiming logic that concrete
 * game modes build on; almost all state lives in static fields that other classes read directly.
 * Initialize loads the league rule, takes cookies from the manager's object pool into a per-user
 * dictionary, places both formations and builds the skill-order list. NextTurn, StartTurnProcess,
 * the turn animation helpers and EndTurnProcess then cycle each turn. Physics callbacks classify
 * layers through a table that InitCollType must fill first, then route cookie hits into stamina
 * damage and ball hits into goal checks. OnEventArrow, OnStayArrow and OnEndArrow turn a drag into
 * a shot, and ExitGame tears down the pools and static references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class BaseMode
{
    /// <summary>
    /// The shared game manager; Initialize, CreateCookieObject, SetCookiesFormation and the
    /// screen-animation pushes all dereference it, so it must be assigned before any of them run.
    /// </summary>
    public static GameManager m_Manager = null;

    /// ------------------------------ static변수 ------------------------------
    public static ScreenAniController m_ScreenAniController { get; set; }
    public static InGameUI m_IngameUI { get; set; }
    public static Ball m_Ball { get; set; }
    public static GroundController m_Ground { get; set; }
    public static OtherGameUesrInfo m_OtherUserInfo { get; set; }
    public static ReplayController m_ReplayController;
    // 매턴 시작시간 체크
    public static float m_TurnStartTime;
    // 매턴 증가
    public static int m_TurnCount;
    // 슛에 성공했는지 체크
    public static bool m_isShoot;
    // 내턴인지 체크
    public static bool m_MyTurn;
    // 내가 호스트인지 판별
    public static bool m_isHost;
    // 게임종료 되었는지
    public static bool m_GameIsFinished;
    // 1P 골 개수
    public static byte m_PlayerGoals;
    // 2P 골 개수
    public static byte m_OpponentGoals;
    // 슛을 쏜 캐릭터의 ID
    public static ushort m_ShooterID;
    // 플레이어 중 슈팅 사운드 진행여부 체크
    public static bool m_isShootSound;
    // 경기시간 체크
    public static float m_GameTime;
    // 실제 인증기 컨트롤
    public static float m_PlayTimeForAi;
    // 슛을 쏜 색상
    public static Team_Color m_ShooterColor;
    // 골을 넣은 팀
    public static Team_Color m_GoalTeamColor;
    // 레드 파괴 갯수
    public static int m_RedDestroyCount;
    // 블루 파괴 갯수
    public static int m_BlueDestroyCount;
    // 각 팀별로 셋팅된 게임오브젝트
    public static Transform m_BaseTran;
    // 각 팀별로 셋팅된 게임오브젝트
    public static Transform m_ReverseTran;
    // 게임을 종료 해야할때 네트워크 끊기까지 걸림
    public static bool m_DisconnectNetwork;
    // 최종 결과 패킷 수신했는지 체크
    public static bool m_IsRevResultPacket;
    // 게임중 게임 종료가 체크가 되었는지
    public static bool m_IsCheckGameEnd;
    // 쿠키 정보
    public static Dictionary<ulong, Dictionary<ushort, Player>> m_PlayerCookieDic;
    // 골 이벤트
    public static bool m_isGoalEvent;
    // 파울 이벤트
    public static bool m_isFoulEvent;
    // 게임 종료 시 정보
    public static GameResultInfo m_EndData;
    // 게임 종료 타입
    public static GAME_END_TYPE m_GameEndType;
    // 연장전 체크
    public static bool m_isExtraGame;
    // 게임 룰
    public static league_rule m_Rule;
    /// <summary>
    /// 턴이 시작될때 실행
    /// </summary>
    public static Action m_TurnStartAction;
    /// <summary>
    /// 턴이 종료될때 실행
    /// </summary>
    public static Action m_TurnEndAction;
    /// <summary>
    /// Arrow and aiming circle drawn under the selected cookie; OnEventArrow shows it, OnEndArrow
    /// hides it, and its isActive flag gates OnStayArrow and OnEndArrow.
    /// </summary>
    public static Arrow m_ArrowPlane;
    /// <summary>
    /// Source of the current touch position plus extra power and angle offsets that OnStayArrow
    /// adds to the raw drag.
    /// </summary>
    public static TouchEventController m_TouchHelper;
    /// <summary>
    /// 이게 켜져있을때만 화살표 생성과 쿠키 움직임이 가능
    /// </summary>
    public static bool canShoot = false;
    /// <summary>
    /// User index of the team whose cookie is being aimed, taken from m_MyTurn in OnEventArrow;
    /// OnStayArrow ignores any player whose UserIdx differs.
    /// </summary>
    public static ulong m_UserIdx;
    /// <summary>
    /// ObjectID of the cookie picked in OnEventArrow; OnStayArrow only aims that cookie, and
    /// RequestHitEvent uses it to add the shoot_hit skill check.
    /// </summary>
    public static ushort m_CookieID;
    /// <summary>
    /// Arrow length from OnStayArrow, clamped to the range 0 to StaticData.MaxArrow100Len.
    /// </summary>
    protected static float m_CurrentDistance;
    /// <summary>
    /// Squared output of the player's PowDistance for the current arrow length; OnEndArrow scales
    /// the shot by it and then resets it to 0.
    /// </summary>
    protected static float m_Power;
    /// <summary>
    /// Arrow length value returned by the arrow plane; OnEndArrow passes it to isShootCancel to
    /// decide whether the drag was too short, then clears it.
    /// </summary>
    protected float m_ArrowScale;
    /// <summary>
    /// Unit drag direction rotated by the touch angle offset; the shot in OnEndArrow goes opposite
    /// to it.
    /// </summary>
    public static Vector3 m_ShootDirection = Vector3.zero;
    // 공 리스트
    public static List<CookieBallBase> m_BallList;
    // 실시간 골대 LayerNumber
    public static int m_GoalLayer;
    // 부활 쿠키 아이디
    public static List<int> m_ReviveCookie;
    /// -----------------------------------------------------------------------------
    protected bool m_isCircleDefalut;
    /// <summary>
    /// Seconds spent holding the arrow, added each frame in OnEventArrow and OnStayArrow and reset
    /// in OnEndArrow; past 0.7 it clears m_isCircleDefalut.
    /// </summary>
    protected float m_DefaultTime;
    /// <summary>
    /// Timer for the repeating goal and ball hint shown in ShowGoalSign.
    /// </summary>
    protected float m_GoalSignTime;
    /// <summary>
    /// Next free index into the manager's cookie object pool; Initialize resets it to 0 and
    /// CreateCookieObject advances it once per cookie taken.
    /// </summary>
    protected static int m_CookieObjCount;
    public static int m_Grade;
    /// <summary>
    /// Queue that collects start-turn skill results in StartTurnActiveSkillProcess; while it is
    /// null, those results are neither queued nor passed to the replay controller.
    /// </summary>
    protected SimpleQue<SendStartTurnSkillInfo> m_SendAutoSkill;
    /// <summary>
    /// All cookies in the order in which start-turn and end-turn skills are checked, built in
    /// Initialize.
    /// </summary>
    List<Player> m_SortSkillPlayer;
    /// <summary>
    /// Maps physics layer numbers to collision categories; InitCollType fills it, and
    /// GetCollisionObjectType reads it.
    /// </summary>
    private static Dictionary<int, CollisionObjectType> m_CollTypeDic;
    #region virtual method

    public virtual void Initialize(int grade)
    {
        // The rule is loaded first because game time, goal stamina and the winning score all come
        // from it, and a missing rule stops setup with an exception before any state changes.
        m_Rule = DataManager.Instance.GetLeagueRuleData(grade);

        // 규정경기 데이터를 가져오지 못했으면..
        if (m_Rule == null)
        {
            throw new Exception("game rule error");
        }
        PopupChat.isIngameChat = false;
        m_Grade = grade;


        m_isGoalEvent = false;
        m_isFoulEvent = false;
        m_IsCheckGameEnd = false;
        // Chained assignment clears the finish, extra-time, shot, goal and result-packet flags in
        // one statement.
        m_GameIsFinished = m_isExtraGame = m_isShoot = m_isGoalEvent = m_IsRevResultPacket = false;
        m_OpponentGoals = m_PlayerGoals = 0;
        m_TurnCount = 0;
        m_CookieObjCount = 0;
        // The pool counter is reset before CreateCookies so that cookie objects are taken again
        // from the start of the manager's list.
        m_Manager.CookieObjInactive();
        m_GameTime = m_Rule.game_time;
        m_PlayTimeForAi = 0f;

        m_Ground.Init();
        m_ScreenAniController.Initialize();

        // Cookies must exist before SetFormation, because formation placement finds each cookie
        // with FindCookie and skips any it cannot find.
        CreateCookies();
        SetFormation();
        m_SortSkillPlayer = new List<Player>();
        List<Player> l = new List<Player>();
        // Splits every cookie from both teams: those with ObjectID 15 go to the front of the skill
        // order, and all others are sorted and appended after them.
        foreach (var item in m_PlayerCookieDic)
        {
            var dic = item.Value;
            foreach (var p in dic)
            {
                if (p.Value.ObjectID == 15)
                {
                    m_SortSkillPlayer.Add(p.Value);
                }
                else
                {
                    l.Add(p.Value);
                }
            }
        }
        // Sorts by ObjectID and breaks ties by team colour; for example, IDs 3 red, 3 blue and 1
        // blue end up as 1, then the two 3s ordered by the Team_Color enum values.
        l.Sort((data1, data2) =>
        {
            if (data1.ObjectID > data2.ObjectID)
                return 1;
            else if (data1.ObjectID < data2.ObjectID)
                return -1;
            else
            {
                if (data1.m_MyColor > data2.m_MyColor)
                    return 1;
                else if (data1.m_MyColor < data2.m_MyColor)
                    return -1;
                else
                    return 0;
            }
        });
        m_SortSkillPlayer.AddRange(l);


        // Aiming state is cleared so that a stale direction or power from a previous match cannot
        // feed the first shot.
        m_ShootDirection = Vector3.zero;
        m_Power = 0.1f;
        m_CurrentDistance = 0f;


        canShoot = false;
        m_ArrowPlane.ShowCircle(false);
        m_Ball.SetParameter();
        HideAllPlayerCircle();
        

        /// 공 리스트 초기화  
        m_BallList.Clear();
        // The main ball is registered first, so it gets ball ID 0.
        AddBallList(m_Ball);

        m_EndData = null;
        m_GameEndType = GAME_END_TYPE.END_NONE;
    }

    //사용된 오브젝트 안보이게 처리 
    public virtual void DestroyPoolObjects()
    {
        // Clears and then drops every per-match collection and static scene reference; after this
        // call, Initialize cannot run until these fields are assigned again.
        if (m_PlayerCookieDic != null)
            m_PlayerCookieDic.Clear();

        if (m_Ball != null)
        {
            m_Ball.SetActive(false);
        }

        if (m_BallList != null)
        {
            // Hides each pooled ball before the list is cleared, because once cleared the list no
            // longer reaches them.
            for (int i = 0; i < m_BallList.Count; i++)
            {
                m_BallList[i].SetActive(false);
            }

            m_BallList.Clear();
        }

        if (m_ReviveCookie != null)
        {
            m_ReviveCookie.Clear();
        }

        if (m_SendAutoSkill != null)
        {
            m_SendAutoSkill.Clear();
        }

        m_OtherUserInfo = null;
        m_PlayerCookieDic = null;
        m_BallList = null;
        m_ReviveCookie = null;
        m_SendAutoSkill = null;
        m_EndData = null;
        m_Ball = null;
        m_Ground = null;
        m_BaseTran = null;
        m_ReverseTran = null;
        m_ScreenAniController = null;
        m_TouchHelper = null;
        m_ArrowPlane = null;
        m_IngameUI = null;
    }

    /// <summary>
    /// 진형 선택값을 참조해 진형 보정
    /// </summary>
    public virtual void SetFormation()
    {
        SetCookiesFormation();
    }

    /// <summary>
    /// 쿠키 생성
    /// </summary>
    public virtual void CreateCookies()
    {
        // The local user's cookies join the blue team on player layer 1 and the opponent's join
        // the red team on layer 2; m_OtherUserInfo must be set before this runs.
        var deck = AccountManager.GetCurrentDeck;
        // Goes through the PlayerCookieDic property, so m_PlayerCookieDic must be non-null here.
        PlayerCookieDic.Clear();
        m_Manager.Init_AnimationObserver();
        CreateCookieObject(deck.CookieIDList, AccountManager.m_UserInfo, Team_Color.blue, 1);
        CreateCookieObject(m_OtherUserInfo.GetCurrentDeck.CookieIDList, m_OtherUserInfo, Team_Color.red, 2);        
    }

    /// <summary>
    /// A player may attack only when its layer is an attacking team for this mode, shooting is
    /// open, the game is not finished and the player is not control-locked.
    /// </summary>
    public bool isEnableAttack(Player p, int team_layer)
    {
        var type = GetCollisionObjectType(team_layer);
        return isAttackTeam(type) && canShoot && !m_GameIsFinished && !p.m_isControlLock;
    }

    public abstract bool isAttackTeam(CollisionObjectType object_type);

    public abstract bool isDamagedPlayer(int team_layer);

    /// <summary>
    /// Resets the replay, turn timer, arrow and circles and closes shooting before flipping
    /// m_MyTurn; every cookie then gets an idle-condition check.
    /// </summary>
    public virtual void NextTurn(bool isMyTurn)
    {
        // Revive IDs are gathered anew each turn and sent from StartTurnProcess during the next
        // turn.
        m_ReviveCookie.Clear();

        m_ReplayController.ResetReplay();
        m_ReplayController.SetRecording(false);

        InGameUI.StopTurnCountDownCommand();
        InGameUI.ResetTurnTimeCommand();

        m_ArrowPlane.OnTurnStartEvent();
        HidePlayerCircle();

        canShoot = false;
        CookieBallBase.ClearFirstCollsionQueue();
        m_MyTurn = isMyTurn;
        DoActionOfAll(p =>
        {
            p.AddCondition(PlayerConditon.CheckIdleCondition);
        });
    }

    /// <summary>
    /// Start턴에 발동 되는 애니매이션, 상대방은 Idle
    /// </summary>
    protected void AllPlaySkillAnimation(bool isTurnStart, bool isReturnStart = false)
    {
        // Does nothing once the game is finished, or when FindTeam returns null because the
        // opponent info or current team is missing.
        if (m_GameIsFinished)
        {
            return;
        }

        var dic = FindTeam();
        if (dic == null)
        {
            return;
        }

        // At turn start, only the team whose turn it is runs its turn-start event and activates
        // skills, and a returning turn skips the turn-start event; at turn end, every cookie
        // changes to its end animation.
        DoActionOfAll(p =>
        {
            if (isTurnStart == true)
            {
                if (dic.ContainsValue(p) == true)
                {
                    if (isReturnStart == false)
                    {
                        p.OnTurnStartEvent();
                    }

                    p.ActivateSkill();
                }
            }
            else
            {
                p.ChangeEndAnimation();
            }

            p.RunBarAfterAnimation(0);
        });

        if (isTurnStart == true)
        {
            m_Ground.OnTurnStartEvent();
        }
    }

    /// <summary>
    /// Counts cookies with stamina at or below zero per colour and returns the increase over the
    /// stored count; for example, stored red 1 and now 3 red at zero gives 2 and stores 3.
    /// </summary>
    public int UpdateDestroyCookie()
    {
        int red = 0, blue = 0;
        DoActionOfAll(p =>
        {
            if (p.m_MyColor == Team_Color.blue && p.Stamina <= 0)
            {
                blue++;
            }
            else if (p.m_MyColor == Team_Color.red && p.Stamina <= 0)
            {
                red++;
            }
        });

        int destroy_count = 0;

        // The red team is compared first; blue is compared and stored only on a call where the red
        // count did not change.
        if (m_RedDestroyCount != red)
        {
            destroy_count = red - m_RedDestroyCount;
            m_RedDestroyCount = red;
        }
        else if (m_BlueDestroyCount != blue)
        {
            destroy_count = blue - m_BlueDestroyCount;
            m_BlueDestroyCount = blue;
        }

        return destroy_count;
    }

    public void CheckDestroyCookie()
    {
        int destroy_count = UpdateDestroyCookie();
        OnDestroyCookies(destroy_count);

        // The sound plays for any new loss, while the screen animation in OnDestroyCookies needs
        // 2, 3 or 4 at once.
        if (destroy_count > 0)
        {
            SoundManager.Instance.PlayFX("fx_game_goal_fail");
        }
    }

    private void OnDestroyCookies(int destroy_count)
    {
        // Only losses of exactly 2, 3 or 4 in one check show a kill animation; a single loss, or
        // more than 4, shows none.
        if (destroy_count == 2)
        {
            m_Manager.PushShowScreenAniJob(this, ScreenAni.doublekill);
        }
        else if (destroy_count == 3)
        {
            m_Manager.PushShowScreenAniJob(this, ScreenAni.triplekill);
        }
        else if (destroy_count == 4)
        {
            m_Manager.PushShowScreenAniJob(this, ScreenAni.allkill);
        }
    }

    /// <summary>
    /// The team with fewer destroyed cookies is returned; equal counts give null.
    /// </summary>
    protected Team_Color? GetSurviveMoreTeam()
    {
        Team_Color? team_color = null;
        if (m_RedDestroyCount < m_BlueDestroyCount)
        {
            team_color = Team_Color.red;
        }
        else if (m_RedDestroyCount > m_BlueDestroyCount)
        {
            team_color = Team_Color.blue;
        }
        return team_color;
    }


    /// <summary>
    /// Refreshes every cookie's gauge through RunBarAfterAnimation with 30.
    /// </summary>
    public void UpdatePlayerGuage()
    {
        DoActionOfAll(p => p.RunBarAfterAnimation(30));
    }

    /// <summary>
    /// 공의 트리거 타격시 처리
    /// </summary>
    public void BallPosCheckGoal()
    {
        // Once a goal event is active, later checks return at once, so one shot cannot score
        // twice.
        if (m_isGoalEvent)
        {
            return;
        }

        for (int i = 0; i < m_BallList.Count; i++)
        {
            var b = m_BallList[i];
            // A ball counts as in a goal when it is more than 9 units from the centre line and
            // within 1.2 units of the centre in x; for example, (0.5, 9.3) selects
            // Player2GoalLayer and (0.5, -9.3) selects Player1GoalLayer.
            if (!m_isGoalEvent && Mathf.Abs(b.PositionY) > 9f)
            {
                if (Mathf.Abs(b.localPosition.x) < 1.2f)
                {
                    m_GoalLayer = b.PositionY > 0 ? LayerNumber.Player2GoalLayer : LayerNumber.Player1GoalLayer;
                    GoalEvent();
                    break;
                }
            }
        }
    }

    public virtual void SetGameTime()
    {
    }

    public virtual void GoalEvent()
    {
        // A goal recorded when m_TurnCount is 1 shows the foul animation instead of the goal
        // animation.
        if (m_TurnCount == 1)
        {
            m_Manager.PushShowScreenAniJob(null, ScreenAni.foul);
        }
        else
        {
            m_Manager.PushShowScreenAniJob(null, ScreenAni.goal);
        }
    }

    public void SetPlayerAnimationScale(float scale = 1.0f)
    {
        DoActionOfAll(p => p.SetSpineAnimationTimeScale(scale));
    }

    /// <summary>
    /// 쿠키 충돌시 처리
    /// </summary>
    public bool SetCollisionPlayerEvent(Player p, BaseObject other_bo)
    {
        // Returns true only when contact damage was applied; a same-team contact or a layer that
        // this mode says takes no damage returns false after the hit skills are checked.
        if (other_bo == null)
        {
            return false;
        }

        //충돌 오브젝트가 같은 팀인지 판별. 
        if (p.LayerNum == other_bo.LayerNum)
        {
            RequestHitEvent(p, other_bo);
            return false;
        }

        CollisionObjectType my_type = GetCollisionObjectType(p.LayerNum);
        // EventAttack gives the other object's flat damage against this player's category; any
        // positive amount is applied before the mode's damage rule is checked.
        var damage = other_bo.EventAttack(my_type);
        
        // 데미지를 입힌다
        if (damage > 0)
        {
            // 피해이벤트            
            p.CheckSkill(SkillStartCondition.damage, other_bo);
            p.SubStamina(damage, other_bo, other_bo.Send_Effect_Type, 1, GetCollisionObjectType(other_bo.LayerNum));

            RequestHitEvent(p, other_bo);
            // When the other object is also a player, it gets its hit checks with the roles
            // swapped.
            if (other_bo is Player)
            {
                RequestHitEvent(other_bo as Player, p);
            }
        }

        if (isDamagedPlayer(p.LayerNum) == false)
        {
            // 상태보고 처리
            RequestHitEvent(p, other_bo);
            return false;
        }

        // When the player that was struck is the local user's current shooter, the hit counter is
        // shown on screen.
        if (other_bo != null && other_bo is Player)
        {
            var scomp = other_bo as Player;
            if (scomp != null && scomp.UserIdx == m_UserIdx && scomp.ObjectID == m_ShooterID)
            {
                OnShowHitScreenAnimation(scomp);
            }
        }

        //팀 관계없이 바디충돌시에 처리
        p.CheckSkill(SkillStartCondition.damage, other_bo);
        var hitPowConversion = other_bo.DamagePercent(p);
        // A critical hit needs the hit factor to reach the configured minimum speed and a random
        // roll no greater than the configured chance; it then multiplies the factor, so with
        // Attack 10, factor 1.5 and a critical damage of 2, the cookie loses (int)(10 * 3) = 30
        // stamina.
        if (hitPowConversion >= StaticData.ingame_config_critical_min_speed && StaticData.ingame_config_critical_chance >= UnityEngine.Random.value)
        {
            /// 크리티컬 스크린 애니메이션 연출 
            ShowScreenAnimation(ScreenAni.critical);
            hitPowConversion *= StaticData.ingame_config_critical_damage;
        }

        p.SubStamina((int)(other_bo.Attack * hitPowConversion), other_bo, other_bo.Send_Effect_Type, hitPowConversion, GetCollisionObjectType(other_bo.LayerNum));
        
        if (other_bo is Player)
        {
            var cookie_comp = other_bo as Player;
            // 상대방 상태보고 처리
            RequestHitEvent(cookie_comp, p);
        }

        // 상태보고 처리
        RequestHitEvent(p, other_bo);

        return true;
    }

    /// <summary>
    /// 타격시에 발동 되는 상태들 체크
    /// </summary>
    public static void RequestHitEvent(Player p, BaseObject bo)
    {
        // Every contact checks hit skills; the cookie whose ObjectID equals the aimed m_CookieID
        // also checks shoot_hit skills, and the user index is not compared.
        p.CheckSkill(SkillStartCondition.hit, bo);

        if (p.ObjectID == m_CookieID)
        {
            p.CheckSkill(SkillStartCondition.shoot_hit, bo);
        }
    }

    /// <summary>
    /// 스킬 타게팅이 올바른지 체크
    /// </summary>
    public virtual bool CheckSkillTarget(skillstartinfo info, BaseObject bo, Player skill_player)
    {
        // Targeting passes when there is no object, when the skill targets everything, when the
        // object's own target kind matches, when a me-target hits the casting player itself, or
        // when an all_cookie skill hits a cookie of either team.
        bool isAccess = true;
        if (bo == null || info.start_target == SkillTarget.all)
        {
            return isAccess;
        }

        if (info.start_target == bo.m_MyTarget)
        {
            return isAccess;
        }

        Player p = bo as Player;
        if (info.start_target == SkillTarget.me && p != null && p.Compare(skill_player))
        {
            return isAccess;
        }

        if (info.start_target == SkillTarget.all_cookie && (bo.m_MyTarget == SkillTarget.op_team || bo.m_MyTarget == SkillTarget.my_team))
        {
            return isAccess;
        }

        return false;
    }

    /// <summary>
    /// 스킬 효과로 인하여 데미지가 들어가는 경우 발동 이벤트 전달 함수
    /// </summary>
    public virtual void SendDamageEvent(Player p, BaseObject bo, int damage)
    {
    }

    public virtual void OnShowHitScreenAnimation(Player p)
    {
        // The count is kept per player and grows with each shooter hit, so the popup shows a
        // running total.
        p.m_CollisionCount++;
        var pop = SingletonObject<UIManager>.Instance.PopObject("hit", true);
        var hit_count = pop.GetComponent<HitCount>();
        if (hit_count != null)
        {
            hit_count.Show(p.m_CollisionCount);
        }
    }

    public virtual void OnOpenIngameUI()
    {
    }

    /// <summary>
    /// 게임시작시 보여지는 UI. 상속Class 별 구현 필요.
    /// </summary>
    public virtual void OnStartGameUI()
    {

    }

    public virtual void StartGame(bool isNextTurn = true)
    {
        // Marks the game as started and, unless told not to, queues the first turn, which is the
        // host's own turn when this side is host.
        m_ReplayController.SetTime();
        GameManager.m_isGameStart = true;
        if (isNextTurn == true)
        {
            SingletonObject<GameManager>.Instance.OnPushJobNextTurn(m_isHost);
        }
    }

    /// <summary>
    /// 연장전의 경우 처리 해야함
    /// </summary>
    public virtual bool StartExtraGame(float add_game_time)
    {
        // Extra time can start only once per match; a second call returns false, and the game time
        // is replaced by the added time rather than extended.
        if (m_isExtraGame)
        {
            return false;
        }

        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.ExtraPanel);
        m_isExtraGame = true;
        m_GameTime = add_game_time;

        InGameUI.StartExtraGameCommand();
        InGameUI.StopGameCountDownCommand();


        Debug.LogFormat("연장전 추가 시간 {0}", add_game_time);

        return true;
    }

    /// <summary>
    /// 턴 시작시 연출되는 에니매이션, 룰이 달라서 상속 필요
    /// </summary>
    public virtual void StartTurnProcessAnimation()
    {
        if (m_TurnStartAction != null)
        {
            m_TurnStartAction();
        }

        AllPlaySkillAnimation(true);
    }

    /// <summary>
    /// 턴이 돌아왔을때 에니매이션 
    /// </summary>
    public virtual void StartReturnProcessAnimation()
    {
        if (m_TurnStartAction != null)
        {
            m_TurnStartAction();
        }

        AllPlaySkillAnimation(isTurnStart:true, isReturnStart:true);
    }

    /// <summary>
    /// Walks the skill order built in Initialize, so cookies with ObjectID 15 fire their start-turn
    /// skills first.
    /// </summary>
    public void StartTurnActiveSkillProcess()
    {
        for (int i = 0; i < m_SortSkillPlayer.Count; i++)
        {
            var info = m_SortSkillPlayer[i].CheckSkill(SkillStartCondition.start_turn);

            if (m_SendAutoSkill != null)
            {
                if (info != null && info.Count > 0)
                {
                    // Skill lists that are null or empty are not queued; an empty list is logged
                    // with the cookie's ID.
                    m_SendAutoSkill.AddRange(info);
                }
                else if (info != null)
                {
                    Debug.LogFormat("{0} count is zero", m_SortSkillPlayer[i].ObjectID);
                }

                m_ReplayController.DELETE_StartTurnSKillinfoList(info);
            }
        }
    }

    /// <summary>
    /// 턴시작시 처리
    /// </summary>
    public virtual SimpleQue<SendStartTurnSkillInfo> StartTurnProcess()
    {
        StartTurnActiveSkillProcess();

        // Revived cookies are sent to the server only on this side's own turn and only in
        // multiplayer mode.
        if (m_MyTurn && 0 < m_ReviveCookie.Count)
        {
            if (GameManager.m_GameMode == eGameMode.MULTI)
            {
                Singleton<ClientMGR>.Instance.SyncReviveCookie(m_ReviveCookie);
            }
        }

        InGameUI.UpdateTurnTimeCommand();
        m_Ball.OnTurnStartEvent();
        return null;
    }

    private void AutoSkillApply()
    {
    }

    /// <summary>
    /// Opens shooting and shows circles for the current team's unlocked cookies.
    /// </summary>
    public virtual void CheckPlayerControl()
    {
        canShoot = true;

        ShowPlayerCircle();
        SetRoutineFlag(false);
    }

    /// <summary>
    /// 골 에니매이션 실행
    /// </summary>
    public virtual void GoalProcessAnimation(int team_layer)
    {
        // Records the goal, then restores stamina to the living cookies of the team returned by
        // GetTeam; this is the local team when the goal layer is Player2GoalLayer.
        GoalEventAnimation(team_layer);

        var dic = GetTeam(team_layer == LayerNumber.Player2GoalLayer);
        DoActionOfTeam(dic, p =>
        {
            if (p.isDead)
            {
                return;
            }

            p.AddStamina(m_Rule.goal_stamina);
        });

        InGameUI.UpdateScoreCommand();

        m_Manager.PushShowScreenAniJob(this, ScreenAni.goal);
    }

    /// <summary>
    /// 골이 있는 턴이 끝났을때 영향을 준다
    /// </summary> 
    protected virtual void ResetGoalEvent()
    {
        // After a turn that held a goal, the turn count returns to 0.
        if (!m_isGoalEvent)
        {
            return;
        }

        // 턴 카운트를 변경시켜줌
        m_TurnCount = 0;
    }

    public virtual void TurnTimeoutProcess()
    {
    }

    public void EndTurnProcessAnimation()
    {
        AllPlaySkillAnimation(false);
    }

    public void InactivateSkillAnimation()
    {
        // End-turn skills are checked only for living cookies, but every cookie ends its running
        // skills and, if it changed the ball, its ball-spin skill.
        for (int i = 0; i < m_SortSkillPlayer.Count; i++)
        {
            if (m_SortSkillPlayer[i].isDead == false)
            {
                m_SortSkillPlayer[i].CheckSkill(SkillStartCondition.end_turn);
            }
            m_SortSkillPlayer[i].CheckEndSkill();
            if (m_SortSkillPlayer[i].IsChangeBall)
            {
                m_SortSkillPlayer[i].CheckEndBallSpinSkill();
            }
        }
        m_Ball.CheckEndBallSpinSkill();
        // Each ball's added attack from the last shot is cleared so the bonus lasts one turn.
        m_BallList.ForEach(ball => ball.ReSetBallAttaack());
    }


    /// <summary>
    /// 턴종료시 쿠키 애니매이션 처리
    /// </summary>
    public virtual void EndTurnProcess()
    {
        canShoot = false;

        if (m_TurnEndAction != null)
        {
            m_TurnEndAction();
        }
    }

    public virtual void ForceTurnEnd()
    {
    }

    /// <summary>
    /// 경기 시간이 종료되었을때 연출
    /// </summary>
    public void GameTimeoutAnimation()
    {
        SoundManager.Instance.PlayFX("fx_game_end");
        m_GameTime = 0f;
        m_Manager.PushShowScreenAniJob(this, ScreenAni.timeup);
    }

    /// <summary>
    /// 경기 자체가 종료되었을때 처리 부분
    /// </summary>
    public virtual void GameEndProcess()
    {
        // Destroy counters are cleared for the next match, since UpdateDestroyCookie compares
        // against them.
        m_RedDestroyCount = 0;
        m_BlueDestroyCount = 0;
        //턴 종료시 턴 카운트를 멈추기한다.
        InGameUI.StopTurnCountDownCommand();
    }

    /// <summary>
    /// 현재 게임을 종료하는 부분
    /// </summary>
    public virtual void ExitGameScene()
    {
        // Tears the match down, then brings back the background and lobby panels.
        ExitGame(true);
        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.BGPanel);
        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.LobbyPanel);
    }

    /// <summary>
    /// 인증기용 게임 디스트럭트 처리
    /// </summary>
    public virtual void Game_Disconect_ForAi()
    {
    }

    public virtual void CheckGameEnd()
    {
    }

    public virtual int GetAiMode_GameResult()
    {
        return -1;
    }

    public virtual void ShowGoalSign()
    {
        // Runs each frame only on this side's own turn while play time is active, and shows the
        // goal hint at (0, 8, 0) and the ball hint at the ball every time the timer passes 3
        // seconds.
        if (!m_MyTurn)
        {
            return;
        }

        if (!m_Manager.m_PlayTime)
        {
            return;
        }

        m_GoalSignTime += Time.deltaTime;

        var position = new Vector3(0f, 8f, 0f);
        if (m_GoalSignTime > 3f)
        {
            m_GoalSignTime = 0f;

             m_Manager.PushShowGoalSignJob(this, ScreenAni.goal_sign, position, Vector3.one, false);
             m_Manager.PushShowGoalSignJob(this, ScreenAni.ball_sign, m_Ball.localPosition, m_Ball.localScale, false);
        }
    }

    public virtual void ShowIndicator(byte type, ushort c_id, float rot, float len)
    {
    }

    public virtual void SetRoutineFlag(bool flag)
    {
    }
    #endregion

    #region abstract method

    /// <summary>
    /// 게임치는 방식 결정.Bluetooth / Wifi/ Local/ Ai 마다 다름
    /// </summary>
    public abstract void ReadyGame();

    /// <summary>
    /// 연장전이 필요한지 체크 .Ai,일반 1:1 사용안함
    /// </summary>
    public abstract bool CheckExtraGame();

    /// <summary>
    /// 턴타임이 0이 되어 멈출때  시행
    /// </summary>
    public abstract void RaiseTurnTimeoutEvent();

    /// <summary>
    /// 게임 종료 후 결과 창 에니메이션 출력 부분
    /// </summary> 
    public abstract void GameEndAnimation();

    /// <summary>
    /// 쿠키가 슛을 하면 처리 해야하는 부분
    /// </summary>
    protected virtual void ShootProcess(Player player)
    {
        // Shooting closes before the flow moves to the shoot state, so no second shot can start
        // during this one.
        canShoot = false;

        SingletonObject<GameManager>.Instance.PushChangeFlowStateJob(this, FlowState.SHOOT);
    }

    #endregion
    private bool CheckBallStop(bool flag)
    {
        if (!flag)
        {
            // A squared speed below 0.05, meaning a speed of about 0.22, counts as stopped; a flag
            // that is already true stays true.
            float sqr_Magnitude = m_Ball.rigidbody2D.velocity.sqrMagnitude;
            if (sqr_Magnitude < 0.05f)
            {
                flag = true;
            }
        }

        return flag;
    }

    public virtual bool SendData(ReplayType r_type)
    {
        return true;
    }

    public void ReplayScreenAnimation(ScreenAni aniName)
    {
        // After the game ends, only the time-up animation replays; goal and foul animations are
        // never replayed here.
        if (m_GameIsFinished && aniName != ScreenAni.timeup)
        {
            return;
        }

        if (aniName == ScreenAni.goal || aniName == ScreenAni.foul)
        {
            return;
        }

        m_Manager.PushShowScreenAniJob(this, aniName);
    }

    public virtual void ShowScreenAnimation(ScreenAni aniName)
    {
        m_Manager.PushShowScreenAniJob(this, aniName);
    }

    public void AddTurnCount()
    {
        ++m_TurnCount;
    }

    /// <summary>
    /// Must run before any collision lookup, because GetCollisionObjectType reads this dictionary;
    /// both wall layers map to the same Wall category.
    /// </summary>
    public static void InitCollType()
    {
        m_CollTypeDic = new Dictionary<int, CollisionObjectType>();

        m_CollTypeDic.Add(LayerNumber.Player1Layer, CollisionObjectType.BlueCookie);
        m_CollTypeDic.Add(LayerNumber.Player2Layer, CollisionObjectType.RedCookie);
        m_CollTypeDic.Add(LayerNumber.BallLayer, CollisionObjectType.Ball);
        m_CollTypeDic.Add(LayerNumber.WallLayer, CollisionObjectType.Wall);
        m_CollTypeDic.Add(LayerNumber.PlayerWallLayer, CollisionObjectType.Wall);        
        m_CollTypeDic.Add(LayerNumber.Player1GoalPostLayer, CollisionObjectType.BlueGoalPost);
        m_CollTypeDic.Add(LayerNumber.Player2GoalPostLayer, CollisionObjectType.RedGoalPost);        
        m_CollTypeDic.Add(LayerNumber.Player1GoalLayer, CollisionObjectType.BlueGoal);
        m_CollTypeDic.Add(LayerNumber.Player2GoalLayer, CollisionObjectType.RedGoal);        
        m_CollTypeDic.Add(LayerNumber.DimensionPlayerLayer, CollisionObjectType.DimensionPlayer);
        m_CollTypeDic.Add(LayerNumber.DimensionBallLayer, CollisionObjectType.DimensionBall);
        m_CollTypeDic.Add(LayerNumber.BallPlayer1Layer, CollisionObjectType.BlueCookieBallBody);
        m_CollTypeDic.Add(LayerNumber.BallPlayer2Layer, CollisionObjectType.RedCookieBallBody);
    }


    public static CollisionObjectType GetCollisionObjectType(int layer)
    {
        CollisionObjectType type = CollisionObjectType.None;
        // Layers missing from the table leave the type as None, so unknown layers match no
        // category.
        m_CollTypeDic.TryGetValue(layer, out type);
        return type;
    }

    public static bool CheckCollisionObjectType(int layer, CollisionObjectType check_type)
    {
        return GetCollisionObjectType(layer).CheckEnum(check_type);
    }

    public virtual void OnCookieCollisionEnter2D(CookieBallBase bo, GameObject go, int layer)
    {
        // Cookie hits are ignored during the end-turn state after a goal.
        if(GameManager.EqualState(FlowState.END_TURN) && m_isGoalEvent)
        {
            return;
        }

        var type = GetCollisionObjectType(layer);        
        // Only contacts with cookie categories go on; walls and the ball still pass if CheckEnum
        // counts them as TeamCookie.
        if( type.CheckEnum(CollisionObjectType.TeamCookie) == false)
        {
            return;
        }

        

        if (bo is Player == false)
        {
            return;
        }

        var p = bo as Player;
        var scomp = go.GetComponent<BaseObject>();
        // A cookie carrying a skill hit effect applies it to the object it touched before damage
        // is resolved.
        if(p.Send_Effect_Type != eSkillHit.none)
        {
            scomp.CollisonSkillHit(p, p.Send_Effect_Type, true);
        }

        p.AddReplaySkillData(type);

        // When the manager reports damage, only the wall effect is shown; otherwise the cookie
        // also gets a damage-condition check first.
        if (m_Manager.OnDamageEvent(p, scomp))
        {
            // 벽충돌
            Cookie_Wall_Collision_Effect(p, type);
        }
        else
        {
            Cookie_Not_Damage_Collision_Effect(p, type);
        }
    }

    public static void Cookie_Not_Damage_Collision_Effect(Player p, CollisionObjectType type= CollisionObjectType.None)
    {
        p.AddCondition(PlayerConditon.CheckDamageCondition);
        Cookie_Wall_Collision_Effect(p, type);
    }

    public static void Cookie_Wall_Collision_Effect(Player p, CollisionObjectType type)
    {
        // The crash effect appears only for the Wall category; other categories add nothing here.
        if (type == CollisionObjectType.Wall)
        {
            SingletonObject<EffectManager>.Instance.ShowEffect("cha_crash_spine_small", p.Position);
        }
        
    }

    public virtual void OnBallCollisionEnter2D(CookieBallBase bo, GameObject go, int layer)
    {
        // Ball collisions are counted only while no goal is being processed.
        if (!m_isGoalEvent)
        {
            bo.m_CollisionCount++;
        }

        CollisionObjectType isBallCollisionObejct = GetCollisionObjectType(layer);

        if (!isBallCollisionObejct.CheckEnum(CollisionObjectType.BallCollsionTarget))
        {
            return;
        }

        PlayBallCollisonSound();
        bo.RotationAnimation(go);
        bo.AddReplaySkillData(isBallCollisionObejct);
        // The offset from Player1GoalPostLayer picks the goal post; offset 0 plays GoalPost2,
        // offset 1 plays GoalPost1, and any other offset plays no post animation.
        var idx = layer - LayerNumber.Player1GoalPostLayer;
        BallCollisionGoalPostAnimation(idx);
        // The ball collider radius is set to 0.33 after any contact with a valid target.
        bo.collider2D.radius = 0.33f;

        var c_p = go.GetComponent<Player>();
        // When the local user's shooter touches the ball, the ball gets that cookie's
        // add_ball_attack bonus, which InactivateSkillAnimation clears at turn end.
        if (c_p != null && c_p.UserIdx == m_UserIdx && c_p.ObjectID == m_ShooterID)
        {
            bo.SetAddBallAttack(c_p.m_CookieInfo.add_ball_attack);
        }
    }

    public static void PlayBallCollisonSound()
    {
        SoundManager.Instance.PlayFX("fx_game_ball");
    }


    public static void BallCollisionGoalPostAnimation(int idx)
    {
        var posts = new GoalPostAniamtion[] { GoalPostAniamtion.GoalPost2, GoalPostAniamtion.GoalPost1 };
        if (0 <= idx && idx < posts.Length)
        {
            BaseMode.GoalPostAnimation(idx, posts[idx]);
        }
    }

    public virtual void OnBallTriggerEnter2D(CookieBallBase bo, GameObject go, int layer)
    {
        // Entering a goal trigger starts the position-based goal test rather than scoring
        // directly.
        if (layer == LayerNumber.Player1GoalLayer || layer == LayerNumber.Player2GoalLayer)
        {
            BallPosCheckGoal();
        }
    }

    public virtual void OnBallTriggerExit2D(CookieBallBase bo, GameObject go, int layer)
    {
        if (layer == LayerNumber.Player1GoalLayer || layer == LayerNumber.Player2GoalLayer)
        {
            // A ball leaving a goal trigger is stopped.
            bo.rigidbody2D.velocity = Vector2.zero;
        }
    }
    public virtual void OnEventCollsionEnter2D(Collision2D coll, Action<Collision2D> action)
    {
        if (action != null)
        {
            action(coll);
        }
    }

    public Dictionary<ulong, Dictionary<ushort, Player>> PlayerCookieDic
    {
        get
        {
            return m_PlayerCookieDic;
        }
    }

    public static void SetGoalCount(byte by_1p_goal_count, byte by_2p_goal_count)
    {
        // The host's first count is its own; a guest swaps them, so each side reads its own score
        // from m_PlayerGoals.
        if (m_isHost)
        {
            m_PlayerGoals = by_1p_goal_count;
            m_OpponentGoals = by_2p_goal_count;
        }
        else
        {
            m_OpponentGoals = by_1p_goal_count;
            m_PlayerGoals = by_2p_goal_count;
        }
    }

    public static Dictionary<ushort, Player> GetTeam(bool isMy)
    {
        // Uses the dictionary indexer, so a missing team throws rather than returning null, unlike
        // FindTeam.
        return isMy ? m_PlayerCookieDic[AccountManager.user_idx] : m_PlayerCookieDic[m_OtherUserInfo.user_idx];
    }

    public static Dictionary<ushort, Player> FindTeam()
    {
        if (m_OtherUserInfo == null) return null;
        // Picks the team of whoever has the current turn, based on m_MyTurn.
        var user_idx = m_MyTurn ? AccountManager.user_idx : m_OtherUserInfo.user_idx;
        Dictionary<ushort, Player> find = null;
        m_PlayerCookieDic.TryGetValue(user_idx, out find);
        return find;
    }

    public static Player FindCookie(ushort cookie_id, bool is_my_cookie = false)
    {
        var user_idx = is_my_cookie ? AccountManager.user_idx : m_OtherUserInfo.user_idx;
        return FindCookie(cookie_id, user_idx);
    }

    public static Player FindCookie(ushort cookie_id, ulong user_idx)
    {
        Dictionary<ushort, Player> team_find = null;
        if (!m_PlayerCookieDic.TryGetValue(user_idx, out team_find))
        {
            return null;
        }

        Player find = null;
        team_find.TryGetValue(cookie_id, out find);
        return find;
    }

    public static CookieBallBase FindObject(ushort id, ulong user_idx)
    {
        // User index 0 means a ball, and the id is its position in m_BallList, as assigned by
        // AddBallList; an id past the end is logged and gives null.
        if (user_idx == 0 && m_BallList != null)
        {
            if (id < m_BallList.Count)
            {
                return m_BallList[id];
            }
            else
            {
                Debug.LogError(id);
                return null;
            }
        }

        return FindCookie(id, user_idx);        
    }

    public static Vector3 FindEmptyPos(Player target_p)
    {
        if (target_p == null)
        {
            return Vector3.zero;
        }

        return CheckEmptyPos(target_p);
    }

    /// <summary>
    /// Picks a random point with x in [-4, 4] and y equal to the target's y times a factor of at
    /// most 0.8. The overlap test checks that point against current cookie positions, and a
    /// hit retries by recursion.
    /// </summary>
    static Vector3 CheckEmptyPos(Player target_p)
    {
        // The y factor is min(random, 0.8); for example, a target at y -6 with a roll of 0.9 gets
        // y -4.8, and x is anywhere from -4 to 4.
        float random_y = UnityEngine.Random.value;
        Vector3 dest = Vector3.right * UnityEngine.Random.Range(-4f, 4f) + Vector3.up * target_p.PositionY * ((random_y) > 0.8f ? 0.8f : random_y);

        bool isOverlap = false;
        DoActionOfAll(p =>
        {
            if (target_p == p || isOverlap == true)
            {
                return;
            }

            // A spot overlaps when its distance to another cookie is at most the sum of both radii
            // minus 1, so partial overlap up to 1 unit is allowed.
            isOverlap = Vector3.Distance(dest, p.localPosition) <= target_p.collider2D.radius + p.collider2D.radius - 1f;
        });

        // An overlapping spot draws a new random point by recursion until a free one is found.
        return isOverlap ? CheckEmptyPos(target_p) : dest;
    }

    /// <summary>
    /// For each team, every player runs the action first, then the optional team action runs once
    /// with that team's dictionary.
    /// </summary>
    public static void DoActionOfAll(Action<Player> action, Action<Dictionary<ushort, Player>> dic_action = null)
    {
        var e = m_PlayerCookieDic.GetEnumerator();
        while (e.MoveNext())
        {
            var dic = e.Current.Value;
            DoActionOfTeam(dic, action);

            if(dic_action != null)
            {
                dic_action(dic);
            }
        }
    }

    public static void DoActionOfTeam(Dictionary<ushort, Player> dic, Action<Player> action)
    {
        var e = dic.GetEnumerator();
        while (e.MoveNext())
        {
            action(e.Current.Value);
        }
    }

    /// <summary>
    /// When the chosen team is not in the dictionary, nothing runs.
    /// </summary>
    public static void DoActionOfTeam(Action<Player> action, bool is_my_cookie = true)
    {
        Dictionary<ushort, Player> find = null;
        var user_idx = is_my_cookie ? AccountManager.user_idx : m_OtherUserInfo.user_idx;
        if(m_PlayerCookieDic.TryGetValue(user_idx, out find) == false)
        {
            return;
        }

        var e = find.GetEnumerator();
        while (e.MoveNext())
        {
            action(e.Current.Value);
        }
    }

    public static void ShowPlayerCircle()
    {
        var dic = FindTeam();
        if (dic == null) return;
        DoActionOfTeam(dic, p =>
        {
            // Circles are shown only for cookies that are not control-locked, marking which ones
            // may be aimed.
            p.ActiveCircle(!p.m_isControlLock);
        });        
    }

    public static void HidePlayerCircle()
    {
        var dic = FindTeam();
        if (dic == null) return;
        DoActionOfTeam(dic, p => p.ActiveCircle(false));
    }

    public static void HideAllPlayerCircle()
    {
        DoActionOfAll(p => p.ActiveCircle(false));
    }

    /// <summary>
    /// 골대에 대한 애니매이션
    /// </summary>
    public static void GoalPostAnimation(int idx, GoalPostAniamtion animationName)
    {
        // Any post animation other than Normal also plays a sound effect.
        if(animationName != GoalPostAniamtion.Normal)
        {
            SingletonObject<SoundManager>.Instance.PlayFX("fx_game_goal_fail");
        }
        
        m_Ground.GoalPostAnimation(idx, animationName);
    }

    protected static void GoalEventAnimation(int team_layer)
    {
        // A ball in the Player1 goal adds to the opponent's count and plays post 0; a ball in the
        // Player2 goal adds to the player's count and plays post 1.
        if (team_layer == LayerNumber.Player1GoalLayer)
        {
            BaseMode.GoalPostAnimation(0, GoalPostAniamtion.GoalIn);
            m_GoalTeamColor = Team_Color.blue;
            m_OpponentGoals++;
        }
        else if (team_layer == LayerNumber.Player2GoalLayer)
        {
            BaseMode.GoalPostAnimation(1, GoalPostAniamtion.GoalIn);
            m_GoalTeamColor = Team_Color.red;
            m_PlayerGoals++;
        }
    }

    public static void AddBallList(Ball b)
    {
        // Balls already listed are skipped, so each keeps the ID it was first given.
        if (m_BallList.Contains(b))
        {
            return;
        }

        // 공 생성될때 ID 를 주어야하는 문제 
        m_BallList.Add(b);
        // The ID equals the ball's index in the list, which is how FindObject looks it up.
        b.SetBallID((ushort)(m_BallList.Count - 1));
    }

    /// <summary>
    /// 실시간 골대 LayerNumber랑 경기장 설정 위쪽L,
    /// </summary>
    public static int GetTeamLayerOfGoal()
    {
        return m_GoalLayer;
    }

    public static bool isGoalProcess()
    {
        // Acts as test-and-set: the first caller gets false and sets the goal flag, and every
        // later caller gets true until PlacedBackCookieAndBall clears it.
        bool goalFlag = m_isGoalEvent;
        if (!goalFlag)
        {
            m_isGoalEvent = true;
        }
        return goalFlag;
    }

    public static bool isShoot()
    {
        if (m_isShoot)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 목표 골에 도달했는지 판별
    /// </summary>
    protected static bool CheckVictoryGoalCount()
    {
        int gameGoalCnt = m_Rule.rule_match_score;
        // The match ends when either side reaches exactly the rule's score, and the end type is
        // set to GOAL.
        bool check_goal = (gameGoalCnt == m_PlayerGoals || gameGoalCnt == m_OpponentGoals);

        if(check_goal)
        {
            m_GameEndType = GAME_END_TYPE.GOAL;
        }

        return check_goal;
    }

    protected static void EndingCookieAnimation(byte result)
    {
        // The result is used as an index: 0 is a draw for both teams, 1 is a win for this side and
        // a loss for the other, and 2 is the reverse.
        PlayerConditon[] my_team_condition = { PlayerConditon.CheckDrawCondtion, PlayerConditon.CheckWinCondtion, PlayerConditon.CheckLoseCondtion };
        PlayerConditon[] other_team_condtion = { PlayerConditon.CheckDrawCondtion, PlayerConditon.CheckLoseCondtion, PlayerConditon.CheckWinCondtion };
        DoActionOfAll(p =>
        {
            // This side's cookies are the blue (Self) team.
            p.AddCondition(p.m_MyColor == Team_Color.Self ? my_team_condition[result] : other_team_condtion[result]);
        });
    }
    /// <summary>
    /// 쿠키 오브젝트 생성
    /// </summary>
    protected static void CreateCookieObject(List<ushort> c_ids, GameUserInfo user_info, Team_Color color, int player_num)
    {
        ulong user_idx = user_info.user_idx;
        if (Utility.CheckDictionary(user_idx, m_PlayerCookieDic))
        {
            m_PlayerCookieDic.Add(user_idx, new Dictionary<ushort, Player>());
        }

        for (int i = 0; i < c_ids.Count; i++)
        {
            var c_id = c_ids[i];
            UserCookie u_info = user_info.GetUserCookieInfo(c_id);
            // When the pool has no free object, the cookie is logged and skipped rather than
            // created.
            if(m_Manager.m_CookieObjectList.Count <= m_CookieObjCount)
            {
                Debug.LogError(string.Format("쿠키 생성할 수 없습니다. m_CookieObjCount : {0}", m_CookieObjCount));
                continue;
            }

            var c = m_Manager.m_CookieObjectList[m_CookieObjCount++];
            c.m_Manager = m_Manager;
            c.Initialize_cookieinfo(u_info, color);
            c.SetBaseLayer(player_num == 1 ? LayerNumber.Player1Layer : LayerNumber.Player2Layer);
            c.name = string.Format("Player{0}Unit-{1}", player_num, (i + 1));
            c.m_isControlLock = false;
            // Cookies are keyed by ObjectID within a user, and Dictionary.Add throws if the same
            // ID appears twice.
            m_PlayerCookieDic[user_idx].Add(c.ObjectID, c);
            c.SetActive(true);
            c.ShowGuage(true);

            m_Manager.ObserveAnimation(color, c.ObjectID);
        }

        
    }

    public static void SetTeamFormation(UserDeck deck, bool isReverse, ulong user_idx)
    {
        // Without formation data, the team is left where it is.
        var def = DataManager.Instance.GetFormationData(deck.formation_num);
        if(def == null)
        {
            return;
        }
        Vector3 defaultPos = Vector3.zero;

        var ids = deck.CookieIDList;
        for (int i = 0; i < ids.Count; i++)
        {
            var id = ids[i];
            var member = FindCookie(id, user_idx);
            
            if(member == null)
            {
                Debug.LogFormat("<color=red>쿠키를 찾을수 없습니다, 쿠키아이디 {0}</color>", id);
                continue;
            }

            // Formation slot i is used for deck cookie i and scaled down by 70; for example, a
            // setting of (140, -210) becomes (2, -3).
            Vector3 def_pos = def.setting[i] / 70f;
            if (isReverse)
            {
                Utility.MoveChildObject(m_ReverseTran, member.transform, true);
            }
            else
            {
                Utility.MoveChildObject(m_BaseTran, member.transform, true);
            }

            member.localPosition = def_pos;
        }
    }

    /// 각 팀별 진형 수치 제어
    protected static void SetCookiesFormation()
    {
        // Both roots are reset to the origin with no rotation, so each team's positions are laid
        // out from the same pose before the roots are moved.
        m_BaseTran.localPosition = m_ReverseTran.localPosition = Vector3.zero;
        m_ReverseTran.localEulerAngles = Vector3.zero;

        SetTeamFormation(AccountManager.GetCurrentDeck, false, AccountManager.user_idx);
        SetTeamFormation(m_OtherUserInfo.GetCurrentDeck, true, m_OtherUserInfo.user_idx);

        // The opponent root is turned 180 degrees and placed at y +9 while this side's root sits
        // at y -9, which mirrors the two formations across the centre.
        m_ReverseTran.localEulerAngles = Vector3.forward * 180;
        m_BaseTran.localPosition = Vector3.down * 9;
        m_ReverseTran.localPosition = Vector3.up * 9;

        var parent = m_Manager.transform;
        // After the layout is placed, every cookie is given the manager's transform as its parent.
        DoActionOfAll(p =>
        {
            p.Parent = parent;
        });

        m_Ball.EnableTrails(false);
        m_Ball.localPosition = Vector3.zero;
    }

    
    public static void PlacedBackCookieAndBall()
    {
        // Resets positions only after a goal; it stops the ball and cookies, puts the formations
        // back and clears the goal and foul flags.
        if (!m_isGoalEvent)
        {
            return;
        }

        m_Ball.rigidbody2D.velocity = Vector2.zero;
        m_Ball.rigidbody2D.angularVelocity = 0f;
        m_Ball.localPosition = Vector3.zero;

        DoActionOfAll(p =>
        {
            p.rigidbody2D.velocity = Vector2.zero;
        });

        SetCookiesFormation();
        m_isGoalEvent = m_isFoulEvent = false;
    }

    public static void ExitGame(bool is_return_lobby = true)
    {
        Debug.Log("ExitGame 시작");

        // Clears flags, hides the mode's pooled objects and drops the mode, then clears manager,
        // replay, effect and UI state before switching the game mode to NONE.
        m_DisconnectNetwork = false;
        m_IsRevResultPacket = false;

        // 싱글 턴 통해 기반 객체 오브젝트 풀링
        UIHudMgr.instance.DestroyPoolObjects();

        if (GameManager.m_ModeObject != null)
            GameManager.m_ModeObject.DestroyPoolObjects();

        GameManager.m_ModeObject = null;

        SingletonObject<GameManager>.Instance.DestroyPoolObjects();
        SingletonObject<GameManager>.Instance.DestroyObserverObjects();
        Singleton<ReplayController>.Instance.DestroyPoolObjects();

        SingletonObject<EffectManager>.Instance.AllPush();
        SingletonObject<EffectManager>.Instance.DestroyInstance();
        SingletonObject<UIManager>.Instance.AllHidePanel();
        SingletonObject<SoundManager>.Instance.LoadResources();

        if (is_return_lobby)
        {
            // Panels are cached only when returning to the lobby.
            SingletonObject<UIManager>.Instance.CachingPanel();
        }

        SingletonObject<GameManager>.Instance.SetActive(false);
        GameManager.ResetLoadingPanel();

        Debug.Log("ExitGame 끝");

        GameManager.m_GameMode = eGameMode.NONE;
        SystemManager.GarbageClear();
    }

    public static void DecodeReplayTurn(SimpleQue<Replay_Info> list, ReplayType r_type)
    {
        Debug.Log("DecodeReplayTurn  type :  "+ r_type);
        if(r_type == ReplayType.FIRST)
        {
            // Screen animations are stopped when the first replay batch arrives, before the replay
            // controller receives its data.
            m_ScreenAniController.StopAll();
        }

        m_ReplayController.ReceiveData(list, r_type);
    }

    public static void MoveToCookie(Player p, Vector3 pos, Action end_action = null)
    {
        // The collider becomes a trigger for the 0.8 second move, so the cookie passes through
        // others, and it is restored when the move ends.
        p.collider2D.isTrigger = true;
        Utility.StartCoroutineWithGameManager(Utility.MoveToPosition(p.transform, pos, 0.8f, () =>
                        {
                            if (end_action != null)
                            {
                                end_action();
                            }
                            p.collider2D.isTrigger = false;
                        }
                ));
    }

    public static void AddReviveCookie(int id)
    {
        m_ReviveCookie.Add(id);
    }

    public virtual bool OnEventArrow(Player player, bool isSkillActive)
    {
        // Nothing happens unless shooting is open; otherwise this records which user's cookie is
        // aimed and shows the arrow at that cookie.
        if (!canShoot)
        {
            return false;
        }

        m_UserIdx = m_MyTurn ? AccountManager.user_idx : m_OtherUserInfo.user_idx;
        m_CookieID = player.ObjectID;
        m_isCircleDefalut = true;
        m_DefaultTime += Time.deltaTime;

        m_ArrowPlane.SetSkillActive(isSkillActive);
        m_ArrowPlane.Position = player.Position;
        m_ArrowPlane.ShowCircle(true);

        return true;
    }

    public virtual Vector2? OnStayArrow(Player player, float radius)
    {
        m_DefaultTime += Time.deltaTime;
        if (m_DefaultTime > 0.7f && m_isCircleDefalut)
        {
            m_isCircleDefalut = false;
        }

        if (!canShoot || player.ObjectID != m_CookieID || player.UserIdx != m_UserIdx || !m_ArrowPlane.isActive)
        {
            return null;
        }

        /// 화살표 턴조절 값 
        Vector2 arrow_xy = Vector2.zero;
        Vector3 cookiePos = player.Position;

        // The touch distance is doubled and capped, then the extra power is added and capped
        // again; for example, a touch 1.5 units away gives 3, and with 0.5 extra power and a
        // larger cap gives 3.5.
        var distance = Vector3.Distance(m_TouchHelper.m_Position, cookiePos) * 2f;
        distance = distance < StaticData.MaxArrow100Len ? distance : StaticData.MaxArrow100Len;
        m_CurrentDistance = Mathf.Min(StaticData.MaxArrow100Len, distance + m_TouchHelper.m_AddPower);

        if (m_CurrentDistance < 0) m_CurrentDistance = 0;
        arrow_xy.y = m_CurrentDistance;

        
        // Power is the player's PowDistance value squared, so a value of 0.6 gives 0.36.
        m_Power = player.PowDistance(Mathf.Abs(m_CurrentDistance));
        m_Power *= m_Power;

        Vector3 a_dir = m_TouchHelper.m_Position - cookiePos;//새로 그어질 방향
        float fAngleDegree = Mathf.Atan2(a_dir.y, a_dir.x) * Mathf.Rad2Deg;//  정확한 방향(터치된)
        fAngleDegree += m_TouchHelper.m_AddAngle;

        m_ArrowPlane.m_Arrow.transform.localEulerAngles = Vector3.forward * fAngleDegree;

        arrow_xy.x = m_ArrowScale = m_ArrowPlane.SetLength(player, m_CurrentDistance);

        Vector3 referenceline = Vector3.Normalize(m_TouchHelper.m_Position - cookiePos);//기준선
        Quaternion q = Quaternion.Euler(new Vector3(0f, 0f, m_TouchHelper.m_AddAngle));

        // The unit vector from the cookie to the touch, rotated by the extra angle, becomes the
        // stored direction; OnEndArrow shoots opposite to it.
        m_ShootDirection = (q) * referenceline;
        m_ArrowPlane.DrawSightLine(player, m_ShootDirection, radius);
        return arrow_xy;
    }


    /// <summary>
    /// 들어온 조이스틱의 위치에 대한 컨트롤 
    /// </summary>
    public virtual Vector2? OnStayArrow_ForAi(Player player, float radius, Vector3 dir, Vector3 touch_pos, float delta_angle)
    {
        // Here the direction, touch point and angle come from the caller, not from the touch
        // helper, but the touch helper's extra power is still added; the distance is not doubled
        // and is clamped to the range 0 to the maximum length.
        if (!m_ArrowPlane.gameObject.activeSelf)
        {
            m_ArrowPlane.ShowCircle(true);
        }

        if (!canShoot || player.ObjectID != m_CookieID || player.UserIdx != m_UserIdx || !m_ArrowPlane.isActive)
        {
            return null;
        }

        /// 화살표 턴조절 값 
        Vector2 arrow_xy = Vector2.zero;
        Vector3 cookiePos = player.Position;

        m_CurrentDistance = Vector3.Distance(touch_pos, cookiePos) + m_TouchHelper.m_AddPower;

        if (m_CurrentDistance < 0) m_CurrentDistance = 0;
        m_CurrentDistance = (m_CurrentDistance < StaticData.MaxArrow100Len) ? m_CurrentDistance : StaticData.MaxArrow100Len;
        arrow_xy.y = m_CurrentDistance;

        m_Power = player.PowDistance(Mathf.Abs(m_CurrentDistance));
        m_Power *= m_Power;

        float fAngleDegree = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;//  정확한 방향(터치된)
        fAngleDegree += delta_angle;

        m_ArrowPlane.m_Arrow.transform.localEulerAngles = Vector3.forward * fAngleDegree;
        arrow_xy.x = m_ArrowScale = m_ArrowPlane.SetLength_ForAi(player, m_CurrentDistance);

        Vector3 referenceline = dir;
        Quaternion q = Quaternion.Euler(new Vector3(0f, 0f, delta_angle));

        m_ShootDirection = (q) * referenceline;

        return arrow_xy;
    }

    public virtual void OnEndArrow(Player player, Team_Color color_name)
    {
        // The hold timer resets on every release, including releases that do not lead to a shot.
        m_DefaultTime = 0f;
        if (!m_ArrowPlane.isActive)
        {
            return;
        }

        if (!m_Manager.isControl())
        {
            return;
        }
        //컨드롤락이 걸려있으면 무시
        m_ArrowPlane.ShowCircle(false);
        // A too-short arrow, or shooting closed while dragging, returns the cookie to idle without
        // a shot.
        if (player.isShootCancel(m_ArrowScale) || !canShoot)
        {
            player.ChangeConditionIdle();
            return;
        }

        m_ScreenAniController.StopAnimation(ScreenAni.goal_sign);
        m_ScreenAniController.StopAnimation(ScreenAni.ball_sign);

        m_ArrowScale = 0f;
        m_ShooterID = player.ObjectID;
        m_ShooterColor = color_name;
        // The shot is the stored direction scaled by the power and the player's power coefficient,
        // then negated; for example, a drag toward +x sends the cookie toward -x.
        Vector3 shootDistance = m_ShootDirection * Mathf.Abs(m_Power) * -1 * player.Power_coe;
        player.Shoot(shootDistance);
        m_ReplayController.StartTurnRecording(player);

        m_Ball.EnableTrails(true);

        //상태값 변경 
        //게임 타입 정보에 따라 행동 
        ShootProcess(player);

        // Power and direction are cleared after the shot so the next aim starts from zero.
        m_Power = 0;
        m_ShootDirection = Vector3.zero;
    }
}
