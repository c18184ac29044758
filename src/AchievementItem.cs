/*
 * Shows one achievement mission as a scroll-list row, with its title, description, rewards,
 * progress and stars, and a reward button while the mission is complete but not yet claimed.
 * Pressing the button asks AchievementMgr for the reward. If the request is accepted, this row is
 * remembered in a static slot. A later call to AchieveAnimationCommand plays the star animation on
 * that row, with touch input blocked, and then reports completion back to AchievementMgr.
 */
using UnityEngine;

public class AchievementItem : BaseScrollItem {
	
	/// <summary>
	/// Runs the star animation on the row saved by PressRewardBtn and then clears the slot, so each
	/// accepted request animates at most once; with no saved row it does nothing.
	/// </summary>
	public static void AchieveAnimationCommand()
	{
		if(m_item == null)
			return;
		m_item.RewardAnimation();
		m_item = null;
	}

	/// <summary>
	/// Shared by every row, so only the most recently accepted reward request is animated.
	/// </summary>
	private static AchievementItem m_item = null;
	[SerializeField]
	public GameObject[] m_Star;
	[SerializeField]
	public Animator[] m_AnimationStar;
	[SerializeField]
	private AnimationPanel[] m_AnimationPanel;
	[SerializeField]
	private GameObject m_RewardInfo;				// 보상받기 버튼이 있는 상태
	[SerializeField]
	private GameObject m_CompletInfo;				// 보상받기 완료
	[SerializeField]
	private UILabel m_TitleLabel;				// 타이틀
	[SerializeField]
	private UILabel m_SubscriptLabel;			// 설명
	[SerializeField]
	private UILabel m_RewardLevelLabel;			// 경험치
	[SerializeField]
	private UILabel m_RewardJewelLabel;			// 보석
	[SerializeField]
	private UILabel m_PointLabel;				// 도전과제 진행치
	[SerializeField]
	private GameObject m_RewardBtn;				// 보상받기 버튼
	[SerializeField]
	private UISlider m_PointSlider;				// 도전과제 진행치
	public missionInfo m_MissionInfo;
	/// <summary>
	/// Stops repeat presses while a request or its animation is pending; SetInfo and the end of the
	/// animation both release it.
	/// </summary>
	private bool m_BtnLock = false;

	void Start()
	{
		// Every animation panel plays the level-up sound through its command, so the sound follows
		// the panel animation rather than this script's timing.
		for(int i = 0; i < m_AnimationPanel.Length; i++)
		{
			m_AnimationPanel[i].command = PlayStarSound;
		}
	}

	public override void UpdateItem(object item)
	{
		if(item == null || !(item is missionInfo))
		{
			Debug.LogError("타입이 맞지 않습니다.");
			return;
		}
		SetInfo(item as missionInfo);
	}

	public void SetInfo(missionInfo info)
	{
		// item 초기화
		for(int i = 0; i < m_Star.Length; i++) {
			m_Star[i].SetActive(false);
		}
		m_MissionInfo = info;
		base.gameObject.SetActive(true);
		m_BtnLock = false;
		m_TitleLabel.text = Singleton<DataManager>.Instance.GetLanguage(info.title);
		m_SubscriptLabel.text = string.Format(Singleton<DataManager>.Instance.GetLanguage(info.desc), info.goal_count);
		m_RewardLevelLabel.text = info.level_reward.ToString();
		m_RewardJewelLabel.text = info.jewel_reward.ToString();
		m_PointLabel.text = string.Format("{0} / {1}", info.result, info.goal_count);
		// Progress as a fraction, e.g. result 4 of goal_count 10 gives 0.4.
		m_PointSlider.value = ((float)info.result / (float)info.goal_count);
		m_RewardInfo.SetActive(true);
		m_CompletInfo.SetActive(false);
		m_RewardBtn.SetActive(false);
		m_PointSlider.SetActive(true);
		if(info.status == MissionResult.MissionComplete){
			m_RewardBtn.SetActive(true);
			m_PointSlider.SetActive(false);
			UIEventListener.OnClickEvent(m_RewardBtn, PressRewardBtn);
			// For step missions the newest star is held back for the animation: with star 3,
			// indices 0 and 1 are shown and index 2 appears when the reward animation runs.
			if(info.step)
			{
				for(int i = 0; i < m_Star.Length; i++) {
					m_Star[i].SetActive(info.star - 1 > i);
				}
			}
		}else if(info.status == MissionResult.RewardComplete){
			m_RewardBtn.SetActive(false);
			m_RewardInfo.SetActive(false);
			m_CompletInfo.SetActive(true);
		}
		// Outside the MissionComplete state every earned star is shown, e.g. star 3 lights indices
		// 0 to 2.
		if(info.status != MissionResult.MissionComplete) {
			for(int i = 0; i < m_Star.Length; i++) {
				m_Star[i].SetActive(info.star > i);
			}
		}
	}

	public void RewardAnimation()
	{
		StopCoroutine(StartAnimationEnumerator ());
		StartCoroutine(StartAnimationEnumerator());

	}

	/// <summary>
	/// Waits one frame, then blocks touches while stars fade in one second apart. A step mission
	/// reveals only its newest star; any other mission reveals stars 0 to star-1 in turn. It then
	/// unlocks the button and notifies AchievementMgr.
	/// </summary>
	System.Collections.IEnumerator StartAnimationEnumerator()
	{
		yield return null;
		SingletonObject<UIManager>.Instance.BlockTouchEvent(true);
		var wait = new WaitForSeconds(1.0f);
		if(m_MissionInfo.step){
			m_Star[m_MissionInfo.star - 1].SetActive(true);
			m_AnimationStar[m_MissionInfo.star - 1].Play("achieve_star_in", -1, 0f);
			yield return wait;
		}else{
			for(int i = 0; i < m_MissionInfo.star; i++){
				m_Star[i].SetActive(true);
				m_AnimationStar[i].Play("achieve_star_in", -1, 0f);
				yield return wait;
			}
		}
		m_BtnLock = false;
		SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
		SingletonObject<AchievementMgr>.Instance.UpdateRewardComplete();
	}

	void PressRewardBtn(GameObject go)
	{
		// Presses are ignored while the UI is blocking touches or an earlier press is still
		// pending.
		if(SingletonObject<UIManager>.Instance.isBlockTouchEvent()) return;
		if(m_BtnLock) return;
		m_BtnLock = true;
		SingletonObject<AchievementMgr>.Instance.CurItemPos = this.transform;
		if(SingletonObject<AchievementMgr>.Instance.RequestReward(m_MissionInfo.id)){
			m_item = this;
		}
	}

	void PlayStarSound()
	{
		SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_levelup", null);
	}
}
