/*
 * Shop entry for a cookie card. SetInfo prices it by how many have been bought and shows the
 * player's level and card count for that cookie. The OK button opens the cookie purchase popup.
 */
using UnityEngine;


public class ShopCharItem : baseShopItem<UserCookieShop> {

	[SerializeField]
	private UISprite m_TypeSprite;
	[SerializeField]
	private UISprite m_LvSprite;
	[SerializeField]
	private UISprite m_ExpBGSprite;
	[SerializeField]
	private UISprite m_ExpSliderSprite;
	[SerializeField]
	private UISlider m_CountSlider;
	[SerializeField]
	private UILabel m_LvLabel;
	[SerializeField]
	private UILabel m_CountLabel;
	[SerializeField]
	private UISprite m_GradeSprite;



	public override void UpdateItem() {
		// Counts one more purchase before the base refresh runs.
		m_info.SetCount(m_info.buy_count + 1);
		base.UpdateItem();
	}

	public override bool SetInfo(UserCookieShop info) {

		if (!base.SetInfo(info)) return false;

		float fCash = info.sell_price;
		// Each past purchase adds sell_price times the multiple, and the total is rounded up. For
		// example, 150 with one purchase and a multiple of 0.25 gives 187.5, shown as 188.
		fCash += fCash* info.buy_count * StaticData.shop_config_cookie_multiple;
		m_PriceLabel.text = Utility.castCashRest(Mathf.CeilToInt(fCash));
        SetLabelPosition();

		UserCookie user_cookie = AccountManager.GetUserCookieInfo(m_info.item_id[0]);
		// A cookie the player does not own is shown as level 1 with 0 cards.
		CookieInfo cookie_info = Singleton<DataManager>.Instance.GetCookieData(m_info.item_id[0], user_cookie == null ? 1 : user_cookie.level);
		// Returns false when no cookie data exists, after the price label has already been set.
		if (cookie_info == null) return false;
		cookie_levelupinfo level_data = Singleton<DataManager>.Instance.GetCookieLevelData(cookie_info.rarity, cookie_info.level);
		m_GradeSprite.spriteName = SpriteName.cookie_grade(cookie_info);

		string levelKey = SpriteName.cookie_image_key(user_cookie, level_data);
		m_TypeSprite.spriteName = SpriteName.cookie_type(Team_Color.blue, cookie_info.type);
		m_LvSprite.spriteName = SpriteName.cookie_level(levelKey);
		m_ExpBGSprite.spriteName = SpriteName.exp_progress_bg(levelKey);
		m_ExpSliderSprite.spriteName = SpriteName.exp_progress(levelKey);
		m_LvLabel.text = user_cookie == null ? "1" : user_cookie.level.ToString();
		m_CountLabel.text = level_data == null ? Singleton<DataManager>.Instance.GetLanguage("max") : string.Format("{0} / {1}", user_cookie == null ? 0 : user_cookie.count, level_data.count);
		m_CountLabel.effectColor = m_LvLabel.effectColor = level_data == null || (user_cookie != null && user_cookie.count >= level_data.count) ? CustomColor.LvColor : CustomColor.notLvColor;
		m_CountSlider.value = (level_data == null) ? 1f : (float)(user_cookie == null ? 0 : user_cookie.count) / (float)level_data.count;    // exp slider

		return true;
	}

	protected override void PressOKBtn(GameObject go) {
		base.PressOKBtn(go);
		OpenBuyPanel(UIKey.popup_buy_cookie);
	}
}
