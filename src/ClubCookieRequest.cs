/*
 * History row for a club member's cookie request. It shows the cookie, how much support it has had
 * so far and the gold reward for helping. Its supply button sends one of the player's own cookies
 * of that type to the club.
 */
using UnityEngine;

public class ClubCookieRequest : ClubHistory {

	[SerializeField]
	private UISprite m_CookieSprite;
	[SerializeField]
	private UISprite m_CookieRareSprite;
	[SerializeField]
	private UILabel m_Title;
	[SerializeField]
	private UILabel m_CountLabel;
	[SerializeField]
	private UILabel m_RewardGoldLabel;
	[SerializeField]
	private GameObject m_SupplyBtn;
	[SerializeField]
	private GameObject m_RewardObj;
	[SerializeField]
	private UISlider m_Slider;

	void Start()
	{
		UIEventListener.OnClickEvent(m_SupplyBtn, PressSupplyBtn);
	}

	public override void UpdateItem(object item)
	{
		base.UpdateItem(item);
		var info = item as ClubHistoryInfo;
		if(info == null)
		{
			Debug.Log("cookieRequest 형식이 맞지 않습니다.");
		}
		
		var data = Singleton<DataManager>.Instance;
		// Uses the cookieID that came with the history entry and looks up level 1 data for it.
		var cookie = data.GetCookieData(info.cookieID, 1);		// 서버에서 보내줌
		if(cookie == null)
		{
			Debug.Log( string.Format("cookie id {0} 가 없습니다.", info.cookieID));
		}

		int reward = data.GetCookieSupportReward(cookie.rarity);
		// The reward block appears only when the cookie's rarity pays a positive gold reward.
		if(0 < reward)
		{
			m_RewardGoldLabel.text = string.Format("x{0}", reward);
			m_RewardObj.SetActive(true);
		}
		else
		{
			m_RewardObj.SetActive(false);
		}
		m_CookieSprite.spriteName = SpriteName.cookie(cookie);
		m_CookieRareSprite.spriteName = SpriteName.cookie_grade(cookie);
		m_Title.text = string.Format(data.GetLanguage("who_request_cookie"), info.senderNickname);
		// supplyCount is the field the base UpdateItem copied, e.g. 3 of maxSupportCount 5 gives
		// 0.6 and a label of 3/5.
		m_Slider.value = (float)supplyCount / (float)info.maxSupportCount;
		m_CountLabel.text = string.Format("{0}/{1}", supplyCount, info.maxSupportCount);

		// Once the request is fully supplied, both the button and the reward are hidden.
		if(m_Slider.value >= 1f)
		{
			m_SupplyBtn.SetActive(false);
			m_RewardObj.SetActive(false);
		}
		else
		{
			m_SupplyBtn.SetActive(true);
		}
	}

	void PressSupplyBtn(GameObject go)
	{
		// Looks up the player's own copy of the requested cookie.
		var cookie = AccountManager.GetUserCookieInfo(cookieID);
		if(cookie == null) {
			SingletonObject<SystemManager>.Instance.CallErrorMessage(ErrorType.STATUS_MAX_COOKIE_COUNT_ERROR);
			return;
		}
		// A cookie is sent only when the player owns more than one, so at least one copy is kept;
		// otherwise the same error is shown as when the player has none.
		if(1 < cookie.count) {
			// Sends the history idx and cookie id, then shows the loading popup while the request
			// is sent.
			Singleton<ClientMGR>.Instance.PushClubMessage(idx, cookieID);
			SingletonObject<UIManager>.Instance.OpenPanel (UIKey.popup_loading, null);
		}
		else {
			SingletonObject<SystemManager>.Instance.CallErrorMessage(ErrorType.STATUS_MAX_COOKIE_COUNT_ERROR);
		}
	}

	public override void DisableBtn()
	{
		m_SupplyBtn.gameObject.SetActive(false);
	}


}
