/*
 * History row for a cookie wish, showing the cookie sprites and its support progress with no
 * action button.
 */
using UnityEngine;

public class ClubCookieWish : ClubHistory {

	[SerializeField]
	private UISprite m_CookieSprite;
	[SerializeField]
	private UISprite m_CookieRareSprite;
	[SerializeField]
	private UILabel m_Title;
	[SerializeField]
	private UILabel m_CountLabel;
	[SerializeField]
	private UISlider m_Slider;

	void OnDisable()
	{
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
		var cookie = data.GetCookieData(info.cookieID, 1);		// 서버에서 보내줌
		if(cookie == null)
		{
			Debug.Log( string.Format("cookie id {0} 가 없습니다.", info.cookieID));
		}
		
		m_CookieSprite.spriteName = SpriteName.cookie(cookie);
		m_CookieRareSprite.spriteName = SpriteName.cookie_grade(cookie);
		// Fill ratio is the copied supplyCount over maxSupportCount, e.g. 2 of 4 gives 0.5.
		m_Slider.value = (float)supplyCount / (float)info.maxSupportCount;
		m_CountLabel.text = string.Format("{0}/{1}", supplyCount, info.maxSupportCount);
	}
}
