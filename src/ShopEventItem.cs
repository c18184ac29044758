/*
 * Shows one event reward slot. Each Set overload handles one kind of reward (goods amount, oven or
 * cookie) and gives the main sprite the size that kind uses.
 */
using UnityEngine;

public class ShopEventItem : BaseMonoBehaviour {

	[SerializeField]
	private UILabel m_ItemName;
	[SerializeField]
	private UISprite m_MainSprite;
	[SerializeField]
	private UISprite m_SubSprite;

	public void Set(CostType type, int amount) {
		m_ItemName.text = amount.ToString();
		m_MainSprite.spriteName = SpriteName.GetGoods(type, 4);
		m_MainSprite.width = 126;
		m_MainSprite.height = 126;
	}

	public void Set(int type) {
		m_ItemName.text = Singleton<DataManager>.Instance.GetLanguage(SpriteName.OvenLanguage(type));
		m_MainSprite.spriteName = SpriteName.Oven((OvenType)(byte)type);
		m_MainSprite.width = 133;
		m_MainSprite.height = 143;
	}
    public void Set(int id,int amount) {

        // Uses the cookie's level-1 data for the name and sprites. This is the only overload that
        // sets the sub sprite, which shows the grade.
        CookieInfo info = Singleton<DataManager>.Instance.GetCookieData((ushort)id, 1);
        m_ItemName.text = info.char_Name;
        m_MainSprite.spriteName = SpriteName.cookie(info);
        m_MainSprite.width = 143;
        m_MainSprite.height = 143;
        m_SubSprite.spriteName = SpriteName.cookie_grade(info);
        m_SubSprite.width = 150;
        m_SubSprite.height = 150;
    }
}
