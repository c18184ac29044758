/*
 * Plays the pre-match ready sequence: it shows both names and the league ground name, zooms the
 * camera through the sizes in m_CameraSize, and then plays a coin animation. ShowPanel resets the
 * animator and waits for "ingame_ready" to stop before calling CoinEvent. CoinEvent subscribes
 * EndEvent to the coin's Spine completion, and EndEvent clears the sync state, calls
 * OnReadyGameEvent and deactivates the panel.
 */
using UnityEngine;

public class ReadyPanel : BasePanel
{
	[SerializeField]
	private UILabel m_MyName;

	[SerializeField]
	private UILabel m_OtherName;

	[SerializeField]
	private UILabel m_GroundName;

	[SerializeField]
	private SkeletonAnimation m_CoinAnimation;

	/// <summary>
	/// Needs at least three entries: index 0 is the initial size, 1 is the size reached during the
	/// ready animation and 2 is the size used by CallFastZoomEvent.
	/// </summary>
	[SerializeField]
	private float[] m_CameraSize;		

	[SerializeField]
	private float m_ReadyAnimationFullTime = 3.0f;						// readyANIM 에니메이션 전체시간 자료를 수정할 때 여기도 수정해라

	/// <summary>
	/// With the defaults, the second zoom in ShowPanel gets 3.0 - 0.2667 = 2.733, and
	/// CallFastZoomEvent uses the remaining 0.2667.
	/// </summary>
	[SerializeField]
	private float m_LastTime = 0.26666668f;								// 씬에서 애니메는 24프레임에 48프레임까지임

	public override void ShowPanel(System.Action action)
	{
		base.ShowPanel(action);

		if (GameManager.m_GameMode == eGameMode.LOCAL)
		{
			this.m_MyName.text = Singleton<DataManager>.Instance.GetLanguage("offline_blue");
			this.m_OtherName.text = Singleton<DataManager>.Instance.GetLanguage("offline_red");
		}
		else
		{
			this.m_MyName.text = AccountManager.nick_name;
			this.m_OtherName.text = BaseMode.m_OtherUserInfo.nick_name;
		}

		league_grade_info info = Singleton<DataManager>.Instance.GetLeagueInfo(BaseMode.m_Rule.league_grade);
		// Falls back to the account's grade when the rule's league grade has no entry.
		if (info == null)
		{
			info = Singleton<DataManager>.Instance.GetLeagueInfo(AccountManager.grade);
		}
		m_GroundName.text = Singleton<DataManager>.Instance.GetLanguage(info.name);

		CameraEventController.Instance.StartZoom(0f, m_CameraSize[0]);

		this.animator.ForceStateNormalizedTime(0);											// 애니를 리셋시킴

		this.m_CoinAnimation.SetActive(false);												// 코인 애니메이션 off

		StartCoroutine(Utility.CheckStopAnimationEnumerator(animator, "ingame_ready", CoinEvent));			// 코인 애니메이션 체크 뒤 CoinEven(;을 실행

		CameraEventController.Instance.StartZoom(m_ReadyAnimationFullTime - m_LastTime, m_CameraSize[1]);
	}

	public void CallFastZoomEvent()
	{
		CameraEventController.Instance.StartZoom(m_LastTime, m_CameraSize[2]);
	}

	private void CoinEvent()
	{
		this.m_CoinAnimation.SetActive(true);

		this.m_CoinAnimation.AnimationName = null;

		this.m_CoinAnimation.skeleton.Time = 0;

		this.m_CoinAnimation.AnimationName = BaseMode.m_isHost ? "coin_blue_blue" : "coin_blue_red";

		// EndEvent checks whether the coin object is still active, so completions after it has
		// hidden the coin return early.
		this.m_CoinAnimation.state.Complete += this.EndEvent;

		// The grade's in-game music starts from the start sound's callback.
		SingletonObject<SoundManager>.Instance.PlayFX("fx_game_start", delegate() 
		{
			SingletonObject<SoundManager>.Instance.PlayBGM(SoundName.ingame_bgm(BaseMode.m_Grade), true);
		});

		CameraEventController.Instance.StartZoom(m_CoinAnimation.state.GetCurrent(0).endTime);
	}

	private void EndEvent(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (!this.m_CoinAnimation.gameObject.activeInHierarchy)
			return;
	
		m_CoinAnimation.SetActive(false);

		GameManager.SyncState = eSyncState.NONE;

		SingletonObject<GameManager>.Instance.OnReadyGameEvent();

		this.Inactivated();
	}
}
