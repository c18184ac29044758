/*
 * A purchase popup for gold or jewel rewards paid for by watching an ad, with a cooldown. SetInfo
 * fills the shared fields through the base class, picks the gold or jewel icon and label colours
 * from the first item type, and starts UpdateAdsTime. That coroutine keeps the button grey and
 * m_AdsCount at zero until the AccountManager cooldown reaches zero. Until then, PressOkBtn
 * refuses an ad purchase.
 */
using System.Collections;
using UnityEngine;

public class AdBuyPopupPanel : BaseBuyPopupPanel<shopinfo>
{
    /// <summary> 체크 횟수 </summary>
    [SerializeField]
    private UILabel m_PaymentCountLabel;
    /// <summary> 남은 시간 </summary>
    [SerializeField]
    private UILabel m_TimeCountLabel;
    /// <summary> 추가 횟수 </summary>
    [SerializeField]
    private UILabel m_AddCountLabel;

    /// <summary> 무료 정보 </summary>
    [SerializeField]
    private UILabel m_FreeJewelLabel;
    /// <summary> 획득 정보 </summary>
    [SerializeField]
    private UILabel m_GetJewelLabel;
    /// <summary> 다음 갯수 </summary>
    [SerializeField]
    private UILabel m_RenewalLabel;
    /// <summary> 보석 갯수 </summary>
    [SerializeField]
    private UILabel m_AddJewalLabel;

    /// <summary> 구매 버튼 </summary>
    [SerializeField]
    private UISprite m_BtnSprite;

    /// <summary> 광고 가능 횟수 </summary>
    private int m_AdsCount;

    public override bool SetInfo(shopinfo info)
    {
        if ((base.SetInfo(info) == false))
        {
            return false;
        }

        bool isGold = m_PurchaseItem.item_type[0] == CostType.GOLD;
        int remainTime = isGold ? AccountManager.gold_ads_time : AccountManager.jewel_ads_time;

        bool isJewel = m_PurchaseItem.item_type[0] == CostType.JEWEL;
        // Replaces the icon the base class picked from sell_type, so the icon shows the reward
        // type rather than the payment type.
        m_PriceSprite.spriteName = isJewel ? SpriteName.dia : SpriteName.coin;

        // Gold gets a yellow-to-orange gradient; any other type gets a cyan-to-blue one.
        m_PriceLabel.gradientTop = (isGold) ? new Color(1f, 0.9f, 0f, 1f) : new Color(0f, 0.91f, 1f, 1f);
        m_PriceLabel.gradientBottom = (isGold) ? new Color(1f, 0.64f, 0f, 1f) : new Color(0f, 0.66f, 1f, 1f);

        StartCoroutine(UpdateAdsTime());

        return true;
    }

    protected override void PressOkBtn(GameObject go)
    {
        // Blocks ad purchases until the cooldown coroutine has set m_AdsCount to 1.
        if (m_PurchaseItem.sell_type == CostType.ADS && m_AdsCount <= 0)
        {
            return;
        }
        base.PressOkBtn(go);
    }

    private IEnumerator UpdateAdsTime()
    {
        WaitForSeconds wait = new WaitForSeconds(1f);
        bool isGold = m_PurchaseItem.item_type[0] == CostType.GOLD;
        int remainTime = isGold ? AccountManager.gold_ads_time : AccountManager.jewel_ads_time;
        float multiple = isGold ? AccountManager.gold_ads_multiple : AccountManager.jewel_ads_multiple;
        float next_multiple = isGold ? AccountManager.gold_ads_next_multiple : AccountManager.jewel_ads_next_multiple;
        float count = isGold ? AccountManager.gold_ads_count : AccountManager.jewel_ads_count;

        m_AdsCount = 0;
        m_BtnSprite.color = Color.gray;

        // Each shown amount is the first item amount times the current or the next multiplier,
        // floored; an amount of 100 with a multiple of 1.5 shows 150.
        m_PaymentCountLabel.text = Mathf.Floor(m_PurchaseItem.item_amount[0] * multiple).ToString();
        m_AddCountLabel.text = Mathf.Floor(m_PurchaseItem.item_amount[0] * next_multiple).ToString();

        // Each second the loop shows the remaining time and then re-reads it from AccountManager,
        // so it ends only when that value is lowered elsewhere.
        while (0 < remainTime)
        {
            m_TimeCountLabel.text = Utility.castTimeRest(remainTime, false);
            if (isGold == true)
            {
                remainTime = AccountManager.gold_ads_time;
            }
            else
            {
                remainTime =AccountManager.jewel_ads_time;
            }

            yield return wait;
        }
        // The cooldown is over: the button is shown as enabled and one ad purchase is allowed.
        m_BtnSprite.color = Color.white;
        m_AdsCount = 1;
        m_TimeCountLabel.text = "00:00:00";
    }
}
