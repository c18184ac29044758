/*
 * Runs the tutorial as a LocalMode with scripted steps instead of matchmaking. Initialize resets
 * the static state and cookie dictionary, and each static Set…Tutorial step goes through
 * BaseTutorial, which stops the ball, runs the step's setup, then resets the player cookie and
 * raises the next-turn event. The player and opponent cookies are taken from
 * m_Manager.m_CookieObjectList on first use and registered in m_PlayerCookieDic, so
 * SetGoalTutorial must run before steps that use the player, and SetCrashTutorial before
 * SetCookieDieTutorial. Shooting hands control to FlowState.TUTORIAL_SHOOT, and the end of a turn
 * asks TutorialManager to advance.
 */
using System;

public class TutorialMode : LocalMode
{

	/// <summary>
	/// Static so the static step methods can reach them; TutorialEnd clears the cookie references.
	/// </summary>
	static TutorialManager m_Tmanger;
	
	static Player m_PlayerChar;
	public static Player m_OtherPlayer; // 튜토리얼 충돌 쿠키

	/// <summary>
	/// False from Initialize until OnStartGameUI hides the title and pause panels.
	/// </summary>
	public static bool m_isLoadingEnd;

	//////////////////////////////////////////////////////////////////////////
	//Tutorial Init
	//////////////////////////////////////////////////////////////////////////
	public override void Initialize(int grade)
	{
		base.Initialize(grade);
		m_isLoadingEnd = false;

		m_Tmanger = SingletonObject<TutorialManager>.Instance;
		m_OtherPlayer = null;
		m_PlayerChar = null;
        
		m_PlayerCookieDic.Clear();
		SingletonObject<GameManager>.Instance.Init_AnimationObserver();
        
        // 손가락으로 드래그 페널 인스턴스 생성
        SingletonObject<UIManager>.Instance.CreatePanel<FingerGuide>(UIKey.FingerGuide); 
	}	

	public override void SetFormation()	{	}
	/// <summary>
	/// Only builds the opponent's user info; its user_idx later keys the opponent's entry in
	/// m_PlayerCookieDic, and the cookies themselves are created inside the step methods.
	/// </summary>
	public override void CreateCookies() 
	{	
		m_OtherUserInfo = new OtherGameUesrInfo(
			0, 1, Singleton<DataManager>.Instance.GetLanguage("buldongja"), 2, SingletonObject<SystemManager>.Instance.CountryCode,
			0, 0, 0, 0, string.Empty);		
	}

	/// <summary>
	/// Besides the turn bookkeeping, it makes the arrow drop its cached opponent distances so the
	/// next aim recomputes them.
	/// </summary>
	public override void NextTurn(bool isMyTurn)
	{
		m_TurnCount++;
		m_ReviveCookie.Clear();
		m_ArrowPlane.OnTurnStartEvent();
		CookieBallBase.ClearFirstCollsionQueue();
		m_MyTurn = isMyTurn;
	}

	public override void ShowGoalSign()
	{
		if (!m_Ball.gameObject.activeInHierarchy)
		{
			return;
		}

		// The timer only advances while the ball is active; each time it passes 3 seconds it
		// resets and queues both the goal sign and the ball sign.
		m_GoalSignTime += UnityEngine.Time.deltaTime;

		var ScreenPoint = new UnityEngine.Vector3(0, 8, 0);
		if (3f < m_GoalSignTime)
		{
			m_GoalSignTime = 0f;
			m_Manager.PushShowGoalSignJob(
				this, ScreenAni.goal_sign, ScreenPoint, UnityEngine.Vector3.one);
			m_Manager.PushShowGoalSignJob(
				this, ScreenAni.ball_sign, m_Ball.localPosition, m_Ball.localScale);
		}
	}

	public override void GoalEvent()
	{
		// A single goal is recorded, and SetMultiTouchTutorial resets the count to 0.
		m_PlayerGoals = 1;
		m_isGoalEvent = true;
	}

	public override void CheckPlayerControl()
	{
		ShowPlayerCircle();
		SetRoutineFlag(false);
		// Shooting is always re-enabled here, after ShootProcess disables it.
		canShoot = true;
	}

	public override void OnOpenIngameUI()
	{
		m_IngameUI = SingletonObject<UIManager>.Instance.CreatePanel<InGameUI>(UIKey.ingame);
		SingletonObject<SoundManager>.Instance.PlayBGM(SoundName.ingame_bgm(1));
	}

	public override void OnStartGameUI()
	{
		SingletonObject<UIManager>.Instance.HidePanel(UIKey.TitlePanel);
		SingletonObject<UIManager>.Instance.HidePanel(UIKey.PausePanel);

		m_isLoadingEnd = true;
	}
	
	protected override byte CheckDeadPlayerResult() { return 0; }

	/// <summary>
	/// The success panel appears only when TutorialManager reports that the next step was accepted.
	/// </summary>
	public override void EndTurnProcess()
	{		
		if (m_Tmanger.RequestNextStep())
		{
			m_Tmanger.ShowSuccessPanel();
		}
	}	
	
	public override void GoalProcessAnimation(int team_layer)
	{
		TutorialMode.GoalEventAnimation(team_layer);
	}

	protected override void ShootProcess(Player player)
	{
		SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.FingerGuide);
		canShoot = false;

		SingletonObject<GameManager>.Instance.PushChangeFlowStateJob(
			this, FlowState.TUTORIAL_SHOOT);
	}

	/// <summary>
	/// The turn counter is pinned to 2 and the ball stopped before the step's setup; if the setup
	/// returns false, the player reset and next-turn event are skipped, while a null setup goes
	/// straight on.
	/// </summary>
	static void BaseTutorial(Func<bool> _action)
	{
		// 튜토리얼 공 정보
		m_TurnCount = 2;
		m_isGoalEvent = false;
		m_Ball.EnableTrails(false);
		m_Ball.rigidbody2D.velocity = UnityEngine.Vector2.zero;

		if (_action != null && _action() == false)
		{
			return;
		}

		// 튜토리얼 플레이어 정보
		m_PlayerChar.rigidbody2D.velocity = UnityEngine.Vector2.zero;
		m_PlayerChar.SetSkillEnergy(0, false);
		m_PlayerChar.ChangeState(PlayerStateBase.PlayerStateTypes[0]);

		GameManager.OnNextTurnEvent(true);	// 게임 정보
	}

	public static void SetGoalTutorial()
	{
		BaseTutorial(() => 
		{
			// 공 정보
			m_Ball.localPosition = UnityEngine.Vector3.zero;

			// 플레이어 정보
			if (m_PlayerChar == null)
			{
				// Takes the next unused pooled cookie and advances the shared counter.
				m_PlayerChar = m_Manager.m_CookieObjectList[m_CookieObjCount++];
				m_PlayerChar.m_Manager = m_Manager;
				m_PlayerChar.Initialize_cookieinfo(1, 1, Team_Color.blue);
				m_PlayerChar.SetBaseLayer(LayerNumber.Player1Layer);
				
				var id = AccountManager.user_idx;
				if (m_PlayerCookieDic != null)
				{
					// When Utility.CheckDictionary returns true, a new inner dictionary is added
					// before the cookie is registered under its ObjectID.
					if (Utility.CheckDictionary(id, m_PlayerCookieDic))
						m_PlayerCookieDic.Add(id, new System.Collections.Generic.Dictionary<ushort, Player>());
					m_PlayerCookieDic[id].Add(m_PlayerChar.ObjectID, m_PlayerChar);
				}

				m_Manager.ObserveAnimation(
					Team_Color.blue, m_PlayerChar.ObjectID);

				m_PlayerChar.SetActive(true);
				m_PlayerChar.ActiveCircle(true);

				SingletonObject<SoundManager>.Instance
					.LoadInTutorialMode(m_PlayerChar.ObjectID);
			}
			// Runs on every call, so a reused cookie is moved back to its start too.
			m_PlayerChar.localPosition = UnityEngine.Vector3.down * 3f;
			
            FingerGuide finger_guide = SingletonObject<UIManager>.Instance
                    .GetPanel<FingerGuide>(UIKey.FingerGuide);

            if (finger_guide)
            {
                finger_guide.PlayAnimation(1, new UnityEngine.Vector3(0f, -220f, 0f));
            }

			return true;
		});
	}	

	public static void SetMultiTouchTutorial()
	{
		BaseTutorial(() =>
		{
			// 공 정보
			m_PlayerGoals = 0;
			m_Ball.localPosition = UnityEngine.Vector3.up * 7f;

			// 플레이어 정보
			m_PlayerChar.localPosition = UnityEngine.Vector3.right * 4.2f + UnityEngine.Vector3.down * 3.5f;

            // 손가락 가이딩 재생
            FingerGuide finger_guide = SingletonObject<UIManager>.Instance
                .GetPanel<FingerGuide>(UIKey.FingerGuide);

            if (finger_guide)
            {
                finger_guide.PlayAnimation(2, new UnityEngine.Vector3(90f, -190f, 0f));
            }

            return true;
		});
	}

	public static void SetCrashTutorial()
	{
		BaseTutorial(() =>
		{
			// 공 정보
			if (m_Ball != null)
				m_Ball.SetActive(false);

			// 상대편 플레이어 정보
			if (m_OtherPlayer == null)
			{
				m_OtherPlayer = m_Manager.m_CookieObjectList[m_CookieObjCount++];
				m_OtherPlayer.m_Manager = m_Manager;
				m_OtherPlayer.Initialize_cookieinfo(2, 1, Team_Color.red);
				m_OtherPlayer.SetBaseLayer(LayerNumber.Player2Layer);
				m_OtherPlayer.ActiveCircle(false);

				var id = m_OtherUserInfo.user_idx;
				if (Utility.CheckDictionary(id, m_PlayerCookieDic))
					m_PlayerCookieDic.Add(id, new System.Collections.Generic.Dictionary<ushort, Player>());
				m_PlayerCookieDic[id].Add(m_OtherPlayer.ObjectID, m_OtherPlayer);

				m_Manager.ObserveAnimation(
					Team_Color.red, m_OtherPlayer.ObjectID);

				m_OtherPlayer.SetActive(true);
			}
			// 튜토리얼 플레이어 정보
			m_OtherPlayer.SetStamina(m_OtherPlayer.Max_Stamina, eSkillHit.none);            
			m_OtherPlayer.SetSkillEnergy(0, false);

			m_OtherPlayer.localPosition = UnityEngine.Vector3.up * 3f;
			m_PlayerChar.localPosition = UnityEngine.Vector3.down * 3f;

			return true;
		});
	}

	public static void SetCookieDieTutorial()
	{
		// The player gets full skill energy only while the opponent still has stamina; then the
		// opponent's stamina is set through SetTutorialStamina(1f).
		if (0 < m_OtherPlayer.Stamina) 
		{			
			m_PlayerChar.SetSkillEnergy(m_PlayerChar.Max_SkillEnergy, true);
		}

		m_OtherPlayer.SetTutorialStamina(1f);
		m_OtherPlayer.SetSkillEnergy(0, false);
	}

	public static void TutorialEnd()
	{
		if (m_PlayerChar != null)
			m_PlayerChar.SetActive(false);

		if (m_OtherPlayer != null)
			m_OtherPlayer.SetActive(false);

		// After this, a later SetGoalTutorial takes a fresh cookie, since m_CookieObjCount only
		// increases.
		m_PlayerChar = null;
		m_OtherPlayer = null;
	}
}
