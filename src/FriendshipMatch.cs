using UnityEngine;

/// <summary>
/// The friendly-match card of SocialPanel. The request view shows the friend this player asked
/// (with a cancel button); the accept view shows the friend who asked this player (with accept
/// and decline buttons). Both have begin/current/end animations, like ClubInvite.
/// </summary>
public class FriendshipMatch : BaseMonoBehaviour
{
	/// <summary>
	/// Values start at 1 and make up the animation state names, for example begin gives
	/// "Friendship_accept_1".
	/// </summary>
	public enum state
	{
		begin = 1,
		current,
		end
	}

	[SerializeField]
	UISprite m_Profile;
	[SerializeField]
	UISprite m_Mark;
	[SerializeField]
	UISprite m_SeasonMedal;

	[SerializeField]
	UILabel m_Name;
	[SerializeField]
	UILabel m_ClubName;

	[SerializeField]
	GameObject m_RequestView;
	[SerializeField]
	GameObject m_AcceptView;

	[SerializeField]
	GameObject m_CancelBtn;
	[SerializeField]
	GameObject m_AcceptBtn;
	[SerializeField]
	GameObject m_DeclineBtn;

	[SerializeField]
	public Animator m_Animation;

	ulong m_FriendIdx;

	void Start()
	{
		UIEventListener.OnClickEvent(m_CancelBtn, PressCancelBtn);
		UIEventListener.OnClickEvent(m_AcceptBtn, PressAcceptBtn);
		UIEventListener.OnClickEvent(m_DeclineBtn, PressDeclineBtn);
	}

	public void SetRequestInfo(matchingInfo info, state type)
	{
		SetInfo(info, true);
		m_Animation.ForceStateNormalizedTime(0);
		if (type == state.begin)
		{
			// The begin animation runs once, then the card stays in its current state.
			StartCoroutine(Utility.CheckStopAnimationEnumerator(m_Animation, GetRequestAnimationName(state.begin), () => m_Animation.Play(GetRequestAnimationName(state.current))));
		}
		else
		{
			m_Animation.Play(GetRequestAnimationName(type));
		}
	}

	public void SetAcceptInfo(matchingInfo info, state type)
	{
		SetInfo(info, false);
		m_Animation.ForceStateNormalizedTime(0);
		if (type == state.begin)
		{
			StartCoroutine(Utility.CheckStopAnimationEnumerator(m_Animation, GetAcceptAnimationName(state.begin), () => m_Animation.Play(GetAcceptAnimationName(state.current))));
		}
		else
		{
			m_Animation.Play(GetAcceptAnimationName(type));
		}
	}

	void SetInfo(matchingInfo info, bool isRequest)
	{
		SetActive(true);
		m_RequestView.SetActive(isRequest);
		m_AcceptView.SetActive(!isRequest);

		m_FriendIdx = info.idx;
		ushort cookie_id;
		ushort.TryParse(info.profile, out cookie_id);
		SpriteName.SetProfile(m_Profile, cookie_id);
		m_Name.text = info.name;
		// A mark of -1 means the friend has no club.
		m_Mark.SetActive(0 <= info.clubMark);
		if (0 <= info.clubMark)
			m_Mark.spriteName = SpriteName.ClubMark(info.clubMark);
		m_ClubName.text = info.clubName;
		string temp;
		m_SeasonMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(info.medal_id, out temp));
		m_SeasonMedal.spriteName = temp;
	}

	public string GetAcceptAnimationName(state type)
	{
		return string.Format("Friendship_accept_{0}", (int)type);
	}

	public string GetRequestAnimationName(state type)
	{
		return string.Format("Friendship_request_{0}", (int)type);
	}

	/// <summary>
	/// Plays the accept view's end animation, then hides the card and clears the match state.
	/// </summary>
	public void CancleAcceptAnimation()
	{
		if (!gameObject.activeInHierarchy)
		{
			EndMatching();
			return;
		}
		StartCoroutine(Utility.CheckStopAnimationEnumerator(m_Animation, GetAcceptAnimationName(state.end), EndMatching));
	}

	/// <summary>
	/// Plays the request view's end animation, then hides the card and clears the match state.
	/// </summary>
	public void CancelRequestAnimation()
	{
		if (!gameObject.activeInHierarchy)
		{
			EndMatching();
			return;
		}
		StartCoroutine(Utility.CheckStopAnimationEnumerator(m_Animation, GetRequestAnimationName(state.end), EndMatching));
	}

	void EndMatching()
	{
		SetActive(false);

		SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
		if (panel == null)
			return;

		SocialPanel.State matchState = panel.GetMatchState();
		if (matchState == SocialPanel.State.None)
			return;

		// SetMatchState(None) takes one off the badges. A received match added that one; a
		// request added none, so it is given back here.
		panel.SetMatchState(SocialPanel.State.None);
		if (matchState == SocialPanel.State.Request)
		{
			SocialPanel.IncrementNewCountCommand(0, 1);
			LobbyPanel.IncrementNewCountCommand(1, 1);
		}
	}

	// 요청 취소
	void PressCancelBtn(GameObject go)
	{
		Singleton<ClientMGR>.Instance.CancelFriendMatch(m_FriendIdx);
		CancelRequestAnimation();
	}

	// 수락: 1 is STATUS_OK. Building the response closes this card through
	// SocialPanel.CancelAcceptMatching(true).
	void PressAcceptBtn(GameObject go)
	{
		Singleton<ClientMGR>.Instance.ResponseFriendMatch(m_FriendIdx, true, 1);
	}

	// 거절: -56 is STATUS_MATCH_REJECT (a busy player answers -55, STATUS_MATCH_ALREADY).
	void PressDeclineBtn(GameObject go)
	{
		Singleton<ClientMGR>.Instance.ResponseFriendMatch(m_FriendIdx, false, -56);
	}
}
