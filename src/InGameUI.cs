/*
 * Drives the in-match HUD: both players' names, club, medal, flag and points, the goal counts, the
 * game clock, each side's turn slider and the countdown effects. ShowPanel resets every element to
 * its regular-time look and clears the turn timer. The static Command methods look up the panel
 * registered under UIKey.ingame and forward to instance methods, doing nothing when that lookup
 * returns nothing. StartTurnTimer stores an end time; each later call to UpdateTurnTimer turns it
 * into slider fill and a state code until ResetTurnTimer clears it. OnExtraGame switches the HUD
 * to the extra-time look and starts a repeating scale pulse.
 */
using System.Collections;
using UnityEngine;

public class InGameUI : BasePanel
{
	[SerializeField]
	private UILabel m_Goal1P;															// 나의골 골 카운트

	[SerializeField]
	private UILabel m_Goal2P;															// 적팀 골 카운트

	[SerializeField]
	private UILabel m_Time;

	[SerializeField]
	private UILabel m_TargetGoal;														// 목표골 

	[SerializeField]
	private UILabel m_Name1P;															// 나의 닉네임

	[SerializeField]
	private UILabel m_Name2P;															// 상대의 닉네임

	[SerializeField]
	private InGameTurnTimer[] m_TurnSlider;
	
	[SerializeField]
	private SkeletonAnimation[] m_CountSpineAni;

	[SerializeField]
	private UISprite m_ScoreBGSprite;													// 골카운트 라벨 배경이미지, 일반표시와 연장전 표시의 색이 틀림

	[SerializeField]
	private UISprite m_P1_profile;														// P1의 프로필

	[SerializeField]
	private UISprite m_P1_Country;														// P1의 국기

	[SerializeField]
	private UISprite m_P2_profile;														// P2의 프로필

	[SerializeField]
	private UISprite m_P2_Country;														// P2의 국기

	[SerializeField]
	private UILabel m_GoalLabel;														// 골 라벨

	[SerializeField]
	private UISprite m_TimerBGSprite;													// 타스 라벨 배경이미지, 일반표시와 연장전 표시의 배경 사이즈가 틀림


	[SerializeField]
	private Animator m_TimeCountAnimator;												// 10초 카운트다운 애니메이션

	[SerializeField]
	private UILabel m_TimeCountSprite;													// 10초 카운트다운 애니메이션 중간 숫자 스프라이트

	[SerializeField]
	private UIButton m_MsgUIBtn;														// 채팅 선물 버튼 icon 교체용 UISprite

	[SerializeField]
	private UILabel m_myClubName;

	[SerializeField]
	private UILabel m_otherClubName;

	[SerializeField]
	private UILabel m_myPoint;

	[SerializeField]
	private UILabel m_otherPoint;

	[SerializeField]
	private UISprite m_myClubMark;

	[SerializeField]
	private UISprite m_otherClubMark;

	[SerializeField]
	private UISprite m_myMedal;

	[SerializeField]
	private UISprite m_otherMedal;

	public UISprite m_MsgBtn;															// 채팅 선물 버튼

	private InGameTurnTimer m_Slider;

	private float m_TurnTime;

	private float m_EndTime;

	private bool m_ShowTurnTimeAni;

	void Start()
	{
		// 이벤트 넣어줌
		UIEventListener.OnClickEvent(m_MsgBtn.gameObject, this.PressMsgBtn);

		// The 10-second countdown sound is hooked to the AnimationPanel's command; when the
		// animator object has no AnimationPanel, the countdown runs without this sound hook.
		AnimationPanel panel = m_TimeCountAnimator.GetComponent<AnimationPanel>();
		if (panel)
		{
			panel.command = this.PlayTimeCountAnimationSound;
		}
	}

	public override void ShowPanel(System.Action action)
	{
		base.ShowPanel(action);

		// Local matches show localized blue/red side labels instead of account nicknames.
		if (GameManager.m_GameMode == eGameMode.LOCAL)
		{
			this.m_Name1P.text = Singleton<DataManager>.Instance.GetLanguage("offline_blue");
			this.m_Name2P.text = Singleton<DataManager>.Instance.GetLanguage("offline_red");
		}
		else
		{
			this.m_Name1P.text = AccountManager.nick_name;
			this.m_Name2P.text = BaseMode.m_OtherUserInfo.nick_name;
		}

		// Club widgets are hidden first so that SetUserInfo and SetOtherInfo reveal them only when
		// a club exists, and widgets left from an earlier show do not stay visible.
		DisableClubInfo();
		SetUserInfo(AccountManager.club.name, AccountManager.club.mark, AccountManager.point, SingletonObject<SystemManager>.Instance.CountryCode, AccountManager.season_medal);

		// In local mode both sides display the local account's club, points, country and medal.
		if (GameManager.m_GameMode == eGameMode.LOCAL)
			SetOtherInfo(AccountManager.club.name, AccountManager.club.mark, AccountManager.point, SingletonObject<SystemManager>.Instance.CountryCode, AccountManager.season_medal);
		else
			SetOtherInfo(BaseMode.m_OtherUserInfo.club_name, BaseMode.m_OtherUserInfo.club_mark, BaseMode.m_OtherUserInfo.point, BaseMode.m_OtherUserInfo.country	, BaseMode.m_OtherUserInfo.seasonMedal);

		SpriteName.SetProfile(m_P1_profile, AccountManager.cookie_id);
		SpriteName.SetProfile(m_P2_profile, BaseMode.m_OtherUserInfo.cookie_id);

		// Shows the whole game time in the regular-time format, with the extra-time flag false.
		this.m_Time.text = Utility.castTimeRest(BaseMode.m_GameTime, false);
		this.m_Goal1P.text = this.m_Goal2P.text = "0";

		// The message button doubles as a back button in local mode; the UIButton's normal sprite
		// is changed too, so its normal state keeps the same icon.
		this.m_MsgBtn.spriteName = GameManager.m_GameMode == eGameMode.LOCAL ? "btn_back_nor" : "btn_msg_nor";

		(this.m_MsgUIBtn).normalSprite = GameManager.m_GameMode == eGameMode.LOCAL ? "btn_back_nor" : "btn_msg_nor";		//이미지 교체
		
		// Online modes open the chat list under the HUD; BackEvent and EndPanel hide it again.
		if (GameManager.m_GameMode != eGameMode.LOCAL)
		{
			var popup = SingletonObject<UIManager>.Instance.OpenPanel<PopupChat>(UIKey.popup_chatlist);
			if (popup)
			{
				popup.m_openType = PopupChat.eOpenType.UNDER;
			}
			else
			{
				Debug.LogError("popup_chat Panel이 없습니다.");
			}
		} 
		this.m_MsgBtn.SetActive(true);

		//기본 UI 보여주기
		m_TimerBGSprite.SetDimensions(100, 40);					// 타스 라벨 배경이미지, 일반표시와 연장전 표시의 배경 사이즈가 틀림
		// The target score comes from the rule; OnExtraGame may overwrite it with 1.
		m_TargetGoal.text = BaseMode.m_Rule.rule_match_score.ToString();	//목표스코어
		m_TargetGoal.effectColor = CustomColor.non_target_goal;
		m_GoalLabel.text = Singleton<DataManager>.Instance.GetLanguage("goal");
		m_GoalLabel.color = CustomColor.non_goal;
		//타스 LABEL 색
		m_Time.effectColor = CustomColor.non_game_timer;
		m_Time.color = Color.yellow;
		m_Time.fontSize = 11;
		m_ScoreBGSprite.spriteName = "btn_score_nor";

		//턴시간 초기화
		for(int i = 0; i < m_TurnSlider.Length; ++i)
		{
			m_TurnSlider[i].value = 1f;
		}

		//게임종료 10초 카운트 애니메이션 오브젝트는 꺼준다.
		this.m_TimeCountAnimator.gameObject.SetActive(false);

		// Clears m_Slider and m_EndTime so UpdateTurnTimer returns -1 until StartTurnTimer runs.
		this.ResetTurnTimer();
	}

	/// <summary>
	/// Points, flag and medal are always written, and the medal is shown only when
	/// GetSeasonMedalName returns true. The club name and mark appear only for a non-empty name and
	/// a nonzero mark; otherwise they stay hidden as DisableClubInfo left them.
	/// </summary>
	void SetUserInfo(string name, int mark, int Point, string country, uint medal)
	{
		m_myPoint.text = Point.ToString();
		m_P1_Country.spriteName = SpriteName.Country(country);

		string medalSprName = "";
		m_myMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(medal, out medalSprName));
		m_myMedal.spriteName = medalSprName;

		if(string.IsNullOrEmpty(name) || mark == 0) return;

		m_myClubName.gameObject.SetActive(true);
		m_myClubMark.gameObject.SetActive(true);

		m_myClubName.text = name;
		m_myClubMark.spriteName = SpriteName.ClubMark(mark);
	}

	/// <summary>
	/// Same as SetUserInfo, but for the opponent's (P2) widgets.
	/// </summary>
	void SetOtherInfo(string name, int mark, int Point, string country, uint medal)
	{
		m_otherPoint.text = Point.ToString();
		m_P2_Country.spriteName = SpriteName.Country(country);

		string medalSprName = "";
		m_otherMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(medal, out medalSprName));
		m_otherMedal.spriteName = medalSprName;

		if (string.IsNullOrEmpty(name) || mark == 0) return;

		m_otherClubName.gameObject.SetActive(true);
		m_otherClubMark.gameObject.SetActive(true);

		m_otherClubName.text = name;
		m_otherClubMark.spriteName = SpriteName.ClubMark(mark);
	}

	void DisableClubInfo()
	{
		m_myClubName.gameObject.SetActive(false);
		m_myClubMark.gameObject.SetActive(false);
		m_otherClubName.gameObject.SetActive(false);
		m_otherClubMark.gameObject.SetActive(false);
	}

	/// <summary>
	/// In MULTI and AI modes the button opens the chat menu. In every other mode it asks to quit:
	/// the confirm path calls OnExitGameSceneEvent, and the cancel path clears
	/// PopupChat.isIngameChat, which was set before the popup opened.
	/// </summary>
	private void PressMsgBtn(GameObject go)
	{
		switch(GameManager.m_GameMode)
		{
			case eGameMode.MULTI:
			case eGameMode.AI:	
				{
					SingletonObject<UIManager>.Instance.OpenPanel<PopupChat>(UIKey.popup_chatlist).openChatMenu(PopupChat.eOpenType.UNDER);		//초대버튼 순서 | 채팅버튼 
				}
				break;
			default:
				{
					BasePanel panel = SingletonObject<UIManager>.Instance.GetPanel(UIKey.ReadyPanel);

					// Ignored while the ready panel is still visible.
					if (panel && panel.gameObject.activeInHierarchy)
						return;

					PopupChat.isIngameChat = true;

					NoticeYesNoPopupPanel yes_no_popup_panel = SingletonObject<UIManager>.Instance.OpenNoticeYesNoPopupPanelWithText(Singleton<DataManager>.Instance.GetLanguage("quit_offlinematch"), SingletonObject<GameManager>.Instance.OnExitGameSceneEvent);
					if (yes_no_popup_panel)
					{
						yes_no_popup_panel.SetCancelEvent(() =>
						{
							PopupChat.isIngameChat = false;
						});
					}
				}
				break;
		}
	}

	/// <summary>
	/// The chat list opened in ShowPanel is hidden first so it does not outlive the HUD.
	/// </summary>
	public override void BackEvent()
	{
		SingletonObject<UIManager>.Instance.HidePanel(UIKey.popup_chatlist);

		base.BackEvent();
	}

	public override void EndPanel()
	{
		SingletonObject<UIManager>.Instance.HidePanel(UIKey.popup_chatlist);

		base.EndPanel();
	}

	/// <summary>
	/// These command helpers let callers reach the HUD without holding a reference to it.
	/// </summary>
	public static void UpdateScoreCommand()
	{
		var panel = SingletonObject<UIManager>.Instance.GetPanel<InGameUI>(UIKey.ingame);
		if (panel)
		{
			panel.UpdateScore();
		}
	}

	public static void ResetTurnTimeCommand()
	{
		var panel = SingletonObject<UIManager>.Instance.GetPanel<InGameUI>(UIKey.ingame);
		if (panel)
		{
			panel.ResetTurnSlider();
		}
	}

	public static void UpdateTurnTimeCommand()
	{
		var panel = SingletonObject<UIManager>.Instance.GetPanel<InGameUI>(UIKey.ingame);
		if(panel)
		{
			panel.StartTurnTimer();
		}
	}

	public static void StartExtraGameCommand()
	{
		var panel = SingletonObject<UIManager>.Instance.GetPanel<InGameUI>(UIKey.ingame);
		if (panel)
		{
			panel.OnExtraGame();
		}
	}

	/// <summary>
	/// Hides the turn countdown effects and clears the turn timer, so UpdateTurnTimer then returns
	/// -1.
	/// </summary>
	public static void StopTurnCountDownCommand()
	{
		var panel = SingletonObject<UIManager>.Instance.GetPanel<InGameUI>(UIKey.ingame);
		if (panel)
		{
			panel.StopTurnCountDownAnimation();
			panel.ResetTurnTimer();
		}
	}

	/// <summary>
	/// Passing false only hides the 10-second countdown animator.
	/// </summary>
	public static void StopGameCountDownCommand()
	{
		var panel = SingletonObject<UIManager>.Instance.GetPanel<InGameUI>(UIKey.ingame);
		if (panel)
		{
			panel.StartGameTimeoutCountdownAnimation(false);
		}
	}

	#region 골대 카운트 업데이트
	public void UpdateScore()
	{
		this.m_Goal1P.text = BaseMode.m_PlayerGoals.ToString();
		this.m_Goal2P.text = BaseMode.m_OpponentGoals.ToString();
	}
	#endregion

	#region 턴 시간 업데이트
	/// <summary>
	/// Refills both sliders and lights slider 0 on the local player's turn, or slider 1 otherwise.
	/// It records the start time in BaseMode.m_TurnStartTime and takes the turn length from the
	/// rule (the extra turn time during extra time). This assumes at least two sliders.
	/// </summary>
	public void StartTurnTimer()
	{
		m_TurnSlider[0].value = m_TurnSlider[1].value = 1f;

		int i = BaseMode.m_MyTurn ? 0 : 1;

		for(int j = 0; j < m_TurnSlider.Length; ++j)
		{
			m_TurnSlider[j].SetLight(i == j);
		}

		float start_time = BaseMode.m_TurnStartTime = UnityEngine.Time.time;

		// Example: the turn starts at time 12.0 with turn_time 20, so m_EndTime is 32.0.
		m_TurnTime = BaseMode.m_isExtraGame ? BaseMode.m_Rule.rule_extra_turn_time : BaseMode.m_Rule.turn_time;

		m_EndTime = start_time + m_TurnTime;
		
		// Cleared so the 5-second warning can fire once in the new turn.
		m_ShowTurnTimeAni = false;

		m_Slider = m_TurnSlider[i];
	}

	public void ResetTurnTimer()
	{
		m_Slider = null;

		m_TurnTime = 0;

		m_EndTime = 0;

		m_ShowTurnTimeAni = false;
	}

	public void ResetGameTimerText()
	{
		m_Time.text = "00:00";
	}

	public void ResetTurnSlider()
	{
		for(int i = 0; i < m_TurnSlider.Length; ++i)
		{
			m_TurnSlider[i].value = 1f;
		}
	}

	public void UpdateGameTimerText()
	{
		this.m_Time.text = Utility.castTimeRest(BaseMode.m_GameTime, BaseMode.m_isExtraGame);
	}

	/// <summary>
	/// Returns -1 when no turn is running, 0 while time remains and 1 once the end time is reached.
	/// The slider shows the remaining fraction: with end 32.0, length 20 and time 27.0, the value
	/// is 5 / 20 = 0.25.
	/// </summary>
	public int UpdateTurnTimer()
	{
		// An m_EndTime of 0 is the marker that ResetTurnTimer leaves.
		if(m_Slider == null || m_EndTime == 0)
		{
			return -1;
		}
		
		float current_time = Time.time;

		m_Slider.value = (m_EndTime - current_time) / m_TurnTime;

		// The first call with under 5 s left starts the countdown animation and the tick sound.
		// The flag stops them from restarting on later calls; for example, at time 27.5 with end
		// 32.0, 4.5 s remain.
		if(((m_EndTime - current_time) < 5f) && m_ShowTurnTimeAni == false)
		{
			m_ShowTurnTimeAni = true;
			PlayCountDownAnimation();
			StartCoroutine(PlayTurnTimeCountDownSound());
		}

		return current_time < m_EndTime ? 0 : 1;
	}
	#endregion

	#region 경기 시간 카운트 다운 - 10초 카운트다운 애니메이션
	/// <summary>
	/// true shows the animator and plays its "Countdown" state; false only hides it.
	/// </summary>
	public void StartGameTimeoutCountdownAnimation(bool isActive)
	{
		this.m_TimeCountAnimator.gameObject.SetActive(isActive);
		if (isActive)
		{
			this.m_TimeCountAnimator.Play("Countdown");
		}
	}

	private void PlayTimeCountAnimationSound()
	{
		SingletonObject<SoundManager>.Instance.PlayFX("fx_game_10sec_timer", null);
		
	}

	public void UpdateTimeoutCountdownText()
	{
		// Floors to whole seconds, so a game time of 9.7 shows "9".
		m_TimeCountSprite.text = Mathf.FloorToInt(BaseMode.m_GameTime).ToString();
	}
	#endregion

	// 연장전 UI 스위칭
	public void OnExtraGame()
	{
		m_TimerBGSprite.SetDimensions(150, 48);					// 타스 라벨 배경이미지, 일반표시와 연장전 표시의 배경 사이즈가 틀림


		if(BaseMode.m_Rule.rule_extra_sudden_death)
		{
			m_TargetGoal.text = "1";
		}

		m_TargetGoal.effectColor = CustomColor.ex_target_goal;
		m_GoalLabel.text = Singleton<DataManager>.Instance.GetLanguage("LAST");
		m_GoalLabel.color = CustomColor.ex_goal;
		//타스 LABEL 색
		m_Time.effectColor = CustomColor.ex_game_timer;
		m_Time.color = Color.red;
		m_Time.fontSize = 15;
		m_ScoreBGSprite.spriteName = "btn_number_nor";

		Vector3 add_scale = Vector3.one * 1.1f;
		m_ScoreBGSprite.StartCoroutine(ScaleEvent(add_scale, Vector3.one));
	}

	/// <summary>
	/// Grows the scale linearly from min to max over 0.167 s, then shrinks it back over the
	/// remaining 0.333 s of a 0.5 s cycle, then starts itself again, so the pulse repeats while its
	/// host stays active. Example: 0.0835 s into the growth, the scale is 0.5 × 1 + 0.5 × 1.1 =
	/// 1.05.
	/// </summary>
	IEnumerator ScaleEvent(Vector3 max_scale, Vector3 min_scale)
	{
		float time = 0;

		float target_time = 0.167f;

		while (m_ScoreBGSprite.localScale.x < max_scale.x)
		{
			yield return null;

			time += Time.deltaTime;

			m_ScoreBGSprite.localScale = min_scale * (target_time - time) / target_time + max_scale * time / target_time;
		}

		target_time = 0.5f - target_time;

		time = 0;

		while (m_ScoreBGSprite.localScale.x > min_scale.x)
		{
			yield return null;

			time += Time.deltaTime;

			m_ScoreBGSprite.localScale = min_scale * time / target_time + max_scale * (target_time - time) / target_time;
		}

		yield return StartCoroutine(ScaleEvent(max_scale, min_scale));
	}

	/// <summary>
	/// Index 0 is the local player's side and 1 the opponent's, matching the sliders. The name is
	/// cleared to null first so that setting "active" again restarts the animation even when it is
	/// already the current name.
	/// </summary>
	public void PlayCountDownAnimation()
	{
		int i = BaseMode.m_MyTurn ? 0 : 1;

		m_CountSpineAni[i].SetActive(true);

		m_CountSpineAni[i].AnimationName = null;

		m_CountSpineAni[i].AnimationName = "active";
	}

	public void OtherPlayCountDownAnimation()
	{
		// Picks the opposite side from PlayCountDownAnimation.
		int i = !BaseMode.m_MyTurn ? 0 : 1;

		m_CountSpineAni[i].SetActive(true);

		m_CountSpineAni[i].AnimationName = null;

		m_CountSpineAni[i].AnimationName = "active";
	}

	public void StopTurnCountDownAnimation()
	{
		for(int i = 0; i < m_CountSpineAni.Length; ++i)
		{
			if(m_CountSpineAni[i].gameObject.activeInHierarchy)
			{
				m_CountSpineAni[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Plays a tick about once per second, up to six times, and stops early once BaseMode.canShoot
	/// is false. When started with 4.9 s left, the ticks fall at roughly 0 to 5 s after the start.
	/// </summary>
	private IEnumerator PlayTurnTimeCountDownSound()
	{
		WaitForSeconds wait = new WaitForSeconds(1f);

		SoundManager sound = SingletonObject<SoundManager>.Instance;

		for (int i = 0; i < 6 && BaseMode.canShoot; ++i)
		{
			sound.PlayFX("fx_game_5sec_timer", null);
			yield return wait;
		}
	}
}
