/*
 * One club-invitation card. SetInfo fills its sprites and labels from an InviteClubInfo and plays
 * the animation for the given stage. The reject and join buttons send NetworkManager requests and
 * lower the lobby invite badge by one. ChangeBeginAnimation plays the begin stage and hands
 * ChangeCurrentAnimation to a coroutine to move on afterward.
 */
using UnityEngine;

public class ClubInvite : BaseMonoBehaviour
{
	/// <summary>
	/// Values start at 1, and GetAnimationName formats the integer value, so begin, current and end
	/// become "Club_invite_1", "Club_invite_2" and "Club_invite_3". Renumbering them changes which
	/// animator states are played.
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
	UILabel m_InviterName;
	[SerializeField]
	UILabel m_Authority;
	[SerializeField]
	UILabel m_ClubName;
	[SerializeField]
	UILabel m_Point;
	[SerializeField]
	UILabel m_ClubCount;
	[SerializeField]
	GameObject m_RejectBtn;
	[SerializeField]
	GameObject m_JoinClubBtn;

	[SerializeField]
	public Animator m_Animation;

	ulong m_Club_idx;


	void Start()
	{
		UIEventListener.OnClickEvent(m_RejectBtn, PressRejectBtn);
		UIEventListener.OnClickEvent(m_JoinClubBtn, PressJoinClubBtn);
	}

	public void SetInfo(InviteClubInfo info, state type)
	{
		// Inactive info returns early and leaves the card as it was.
		if (!info.IsActive)
			return;

		SetActive(true);
		m_Club_idx = info.club_idx;
		SpriteName.SetProfile(m_Profile, info.profile);
		m_Mark.spriteName = SpriteName.ClubMark(info.clubMark);
		m_InviterName.text = info.name;
		m_Authority.text = Utility.GetAuthority(info.Authority);
		m_ClubName.text = info.clubName;
		string temp;
		// The bool result of GetSeasonMedalName shows or hides the medal; the sprite name is set
		// from the out value either way.
		m_SeasonMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(info.season_medal, out temp));
		m_SeasonMedal.spriteName = temp;
		m_Point.text = info.clubPoint.ToString();
		m_ClubCount.text = string.Format("{0}/{1}", info.clubCount, StaticData.club_max_count);
		// Rewinds to normalized time 0 so the clip plays from its start.
		m_Animation.ForceStateNormalizedTime(0);	
		m_Animation.Play(GetAnimationName(type));
	}

	public void ChangeEndAnimation()
	{
		m_Animation.Play(GetAnimationName(state.end));
	}

	public void ChangeCurrentAnimation()
	{
		m_Animation.Play(GetAnimationName(state.current));
	}

	public void ChangeBeginAnimation()
	{
		SetActive(true);
		m_Animation.ForceStateNormalizedTime(0);
		StartCoroutine(Utility.CheckStopAnimationEnumerator(m_Animation, GetAnimationName(state.begin), ChangeCurrentAnimation));
	}

	public string GetAnimationName(state type)
	{
		return string.Format("Club_invite_{0}", (int)type);
	}

	void PressRejectBtn(GameObject go)
	{
		// The badge is lowered locally right after the request is sent, without waiting for a
		// server reply.
		Singleton<NetworkManager>.Instance.rejectInviteClub();
		// 체크 지우기
		LobbyPanel.IncrementNewCountCommand((int)FUNCTION_MARK.Club_invite, -1);
	}

	void PressJoinClubBtn(GameObject go)
	{
		Singleton<NetworkManager>.Instance.acceptInviteClub(m_Club_idx);
		// 체크 지우기
		LobbyPanel.IncrementNewCountCommand((int)FUNCTION_MARK.Club_invite, -1);
	}
}
