/*
 * Fills the oven purchase popup from a shop entry. The base class checks the entry first. The
 * first item id is then taken as the oven type and looked up together with the account grade, and
 * the gold range, cookie count and per-key cookie counts are written to labels. It returns false
 * when the base check fails or no oven data is found.
 */
using UnityEngine;

public class OvenBuyPopupPanel : BaseBuyPopupPanel<shopinfo>
{
    [SerializeField] UILabel m_MaxGoldLabel;
    [SerializeField] UILabel m_MaxCookieLabel;
    [SerializeField] UILabel[] m_CookieLabel;
    [SerializeField] GameObject[] m_CookieObject;

    const string cookie_view_key = "▲ {0}";
    void Awake()
    {
        m_ItemWidth = 300;
    }

    public override bool SetInfo(shopinfo info)
    {
        if (!base.SetInfo(info))
            return false;

        oveninfo data = Singleton<DataManager>.Instance.GetOvenData((OvenType)(byte)info.item_id[0], (int)AccountManager.grade);
        if (data == null)
        {
            return false;
        }

        m_MaxGoldLabel.text = string.Format("{0} ~ {1}", Utility.castCashRest(data.gold_min), Utility.castCashRest(data.gold_max));
        m_MaxCookieLabel.text = string.Format("x {0}", Utility.castCashRest(data.provide_cookie_count));
        // 인덱스 오버flow되는 예외처리
        for (int i = 0; i < m_CookieObject.Length; i++)
        {
            m_CookieObject[i].SetActive(false);
        }
        foreach (var cookieInfo in data.decide_cookie_count)
        {
            // Keys start at 2, so key 2 fills slot 0 and key 3 fills slot 1. Keys outside the
            // label array are skipped, and slots with a zero value stay hidden.
            int index = cookieInfo.Key - 2;
            if (m_CookieLabel.Length <= index || index < 0)
            {
                continue;
            }
            

            if (cookieInfo.Value > 0)
            {
                m_CookieObject[index].SetActive(true);
                m_CookieLabel[index].text = string.Format(cookie_view_key, Utility.castCashRest(cookieInfo.Value));
            }

        }
        return true;
    }
}
