/*
 * Shop entry for gold or jewel packs, paid with cash or by watching an ad. SetInfo styles the
 * entry for its sell type and group. It then either shows the summed pack amount or, for an ad
 * entry, starts a coroutine that shows the ad-boosted amount and a countdown from AccountManager.
 * The OK button either starts a store payment or opens an ad popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopGoodsItem : baseShopItem<shopinfo> {

	[SerializeField]
	private UILabel m_PaymentCountLabel;
	[SerializeField]
	private UILabel m_TimerLabel;
	[SerializeField]
	private GameObject m_TimerParentObject;
	[SerializeField]
	private GameObject m_IconJewel;
	[SerializeField]
	private UISprite m_BGSprite;

	private float? m_BasePaymentPosY = null;
	private Coroutine m_AdsTimeRoutine = null;


	public override bool SetInfo(shopinfo info) {

		if (!base.SetInfo(info)) return false;

		// Keeps the label's Y from the first call only, so later calls can put the label back
		// there after the font is applied.
		m_BasePaymentPosY = m_BasePaymentPosY == null ? m_PaymentCountLabel.localPositionY : m_BasePaymentPosY;

		bool isAds = m_info.sell_type == CostType.ADS;
		m_TimerParentObject.SetActive(isAds);

		bool activeIconJewel = m_IconJewel.activeInHierarchy && !isAds;
		m_IconJewel.SetActive(activeIconJewel);

		m_BGSprite.spriteName = isAds ? SpriteName.shop_list_bg_show_ad : SpriteName.shop_list_bg;
		m_ItemSprite.localPositionY = isAds ? 13.5f : 0f;
		m_PriceLabel.localPositionX = activeIconJewel ? 25 : 0;

		m_ItemNameLabel.gradientTop = m_info.sell_type == CostType.ADS ? CustomColor.ads_name_top : CustomColor.non_name_top;
		m_ItemNameLabel.gradientBottom = m_info.sell_type == CostType.ADS ? CustomColor.ads_name_bottom : CustomColor.non_name_bottom;

		SetLabelFont(
			m_PaymentCountLabel,
			(UIFont)SingletonObject<ResourceManager>.Instance.LoadFont(m_info.group_type == ShopGroup.Gold ? FontType.num_gold : FontType.num_jewel),
			-4);
		m_PaymentCountLabel.localPositionY = m_BasePaymentPosY.Value;

		// Only non-ad gold entries drop the price outline.
		if (m_info.group_type == ShopGroup.Gold && m_info.sell_type != CostType.ADS) {
            m_PriceLabel.effectStyle = UILabel.Effect.None;
            m_PriceLabel.effectColor = Color.white;
        } else {
			m_PriceLabel.effectStyle = UILabel.Effect.Outline;
			m_PriceLabel.effectColor = CustomColor.font_goods_color;
        }

		// Stops the previous countdown so that a reused entry never runs two at once.
		if (m_AdsTimeRoutine != null) {
			StopCoroutine(m_AdsTimeRoutine);
			m_AdsTimeRoutine = null;
		}

		if (isAds) {
            m_PriceLabel.text = Singleton<DataManager>.Instance.GetLanguage("view_ad");
            m_AdsTimeRoutine = StartCoroutine(UpdateAdsTime(m_TimerLabel, m_PaymentCountLabel));
		} else {
            List<int> items = m_info.item_amount;
            int sum = 0;

            for(int i=0; i<items.Count; ++i) {
                // The count label shows the total of all amounts; for example, 100 and 50 give 150
                // before formatting.
                sum += items[i];
            }

            m_PaymentCountLabel.text = Utility.castCashRest(sum);
        }

        return true;
	}

	/// <summary>
	/// Runs until the object is disabled or destroyed, or the next SetInfo stops it. Each second it
	/// shows the countdown held in AccountManager, and 0 or below shows "00:00:00".
	/// </summary>
	IEnumerator UpdateAdsTime(UILabel time_label, UILabel count_label) {
		WaitForSeconds wait = new WaitForSeconds(1f);

		bool isGold = m_info.item_type[0] == CostType.GOLD;
		int remainTime = isGold ? AccountManager.gold_ads_time : AccountManager.jewel_ads_time;
		float multiple = isGold ? AccountManager.gold_ads_multiple : AccountManager.jewel_ads_multiple;

		// Multiplies the first amount by the ad multiple and rounds down, so 100 at 1.5 shows 150.
		count_label.text = Mathf.Floor(m_info.item_amount[0] * multiple).ToString();

		while (true) {

			if (0 < remainTime) {
				time_label.text = Utility.castTimeRest(remainTime, false);
			} else {
				time_label.text = "00:00:00";
			}

			// The time is read again after it is shown, so each tick shows the value read one
			// second earlier.
			if (isGold) {
                remainTime = AccountManager.gold_ads_time;
            } else {
                remainTime = AccountManager.jewel_ads_time;
            }

			yield return wait;
		}
	}

    protected override void PressOKBtn(GameObject go) {
        base.PressOKBtn(go);
		// Cash items go to the store only when m_info is a PaymenetShopinfo, and touch is blocked
		// first. Ad entries open the watch popup, and any other sell type opens the reward-ad
		// popup.
		if (m_info.sell_type == CostType.CASH) {
			if (m_info is PaymenetShopinfo) {
				SingletonObject<UIManager>.Instance.BlockTouchEvent(true);
				SingletonObject<AlvaraManager>.Instance.CallBuyItem(m_info as PaymenetShopinfo);
			}
		} else {
			OpenBuyPanel(m_info.sell_type == CostType.ADS ? UIKey.popup_watch_ad : UIKey.popup_reward_ad);
		}
    }
}
