/*
 * Fills the special-package banner from AccountManager.m_ShopEvent. It shows a localized title
 * formatted with the grade, the value, the remaining time, and up to m_item.Length reward slots in
 * a row.
 */
using UnityEngine;

public class ShopEvent : BaseMonoBehaviour {

    [SerializeField]
    private UILabel m_EventTitle;
	[SerializeField]
	private UILabel m_GoodsValueLabel;
	[SerializeField]
	private UILabel m_GoodPriceLabel;
	[SerializeField]
	private UILabel m_GoodsRemainLabel;
	[SerializeField]
	private ShopEventItem[] m_item;
	[SerializeField]
	private ShopEventItem m_GoldItem;
	[SerializeField]
	private ShopEventItem m_JewelItem;
	[SerializeField]
	private ShopEventItem m_OvenItem;
	[SerializeField]
	private ShopEventItem m_CookieItem;

    public void Set()
    {
        ShopEventInfo info = AccountManager.m_ShopEvent;

        string title = AccountManager.m_ShopEvent.isNew ?
            Singleton<DataManager>.Instance.GetLanguage("stage_speicial_package"):
            Singleton<DataManager>.Instance.GetLanguage("missed_stage_special_package");

        m_EventTitle.text = string.Format(title, info.grade);
        m_GoodsValueLabel.text = string.Format("x{0}", info.value);
		m_GoodsRemainLabel.text = Utility.castDayRestLanguage(info.remain_cur, false);

        Vector3 offset = Vector3.left * 190f;
        // rewardType, rewardId and rewardAmount are read with the same index, so they must line
        // up. Gold and jewel slots show an amount, and oven and cookie slots use the id. Any other
        // type leaves the slot unchanged but still positions it.
        for (int i = 0; i < info.rewardType.Count && i < m_item.Length; ++i) {

            CostType type = (CostType)(byte)info.rewardType[i];

            switch (type) {
                case CostType.GOLD:
                    m_item[i].Set(type, info.rewardAmount[i]);
                    break;
                case CostType.JEWEL:
                    m_item[i].Set(type, info.rewardAmount[i]);
                    break;
                case CostType.OVEN:
                    m_item[i].Set(info.rewardId[i]);
                    break;
                case CostType.COOKIE:
                    m_item[i].Set(info.rewardId[i], info.rewardAmount[i]);
                    break;
            }
            // Slots sit 190 units apart, starting at -190: slot 0 at -190, slot 1 at 0, slot 2 at
            // 190.
            m_item[i].transform.localPosition = offset + Vector3.right * 190f * i;
        }
    }

	public void UpdateTimeLabel() {
		m_GoodsRemainLabel.text = Utility.castDayRestLanguage(AccountManager.m_ShopEvent.remain_cur,false);
	}
}
