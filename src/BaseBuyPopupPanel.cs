/*
 * A generic buy popup for a shop entry. SetInfo stores the entry and fills in the title, item
 * image and price. The OK button closes the popup and starts the purchase that fits the entry's
 * sell type. Subclasses such as AdBuyPopupPanel override both methods and call these versions
 * first. SetInfo must succeed before OK is pressed, because PressOkBtn reads m_PurchaseItem.
 */
using UnityEngine;

public class BaseBuyPopupPanel<T> : PopupBase where T : shopinfo
{
    [SerializeField]
    protected UISprite m_itemSprite;
    [SerializeField]
    protected UISprite m_PriceSprite;
    [SerializeField]
    protected UILabel m_PriceLabel;

    /// <summary> OK 버튼 </summary>
    [SerializeField]
    private GameObject m_OKBtn;

    /// <summary> 상점에서 판매하는 정보 </summary>
    protected T m_PurchaseItem;
    /// <summary> 아이템 이미지의 Width </summary>
    protected short m_ItemWidth = 160;

    protected override void Start()
    {
        base.Start();

        // The OK handler is attached in Start, so a subclass override of PressOkBtn is the one
        // called.
        UIEventListener.OnClickEvent(m_OKBtn, PressOkBtn);
    }

    /// <summary>
    /// 구매 팝업의 정보 설정
    /// </summary>
    /// <param name="info">구매할 정보</param>
    /// <returns>제대로 설정했을 경우 true</returns>
    public virtual bool SetInfo(T info)
    {
        // A null entry leaves the previous entry and display in place and returns false.
        if (info == null)
        {
            return false;
        }

        m_PurchaseItem = info;
        m_label.text = string.Format("{0} {1}", Singleton<DataManager>.Instance.GetLanguage(m_PurchaseItem.item_name), Singleton<DataManager>.Instance.GetLanguage("buy"));
        m_itemSprite.spriteName = m_PurchaseItem.display_sprite;
        Utility.SetSpriteWidth(m_itemSprite, m_ItemWidth);

        // 구매 비용 표시
        if (m_PriceSprite)
        {
            m_PriceSprite.SetActive(true);
            // Shifts the price text right to leave room for the icon; when the icon is hidden, the
            // text goes back to 0.
            m_PriceLabel.localPositionX = 41f;
            switch (m_PurchaseItem.sell_type)
            {
                case CostType.GOLD:
                    m_PriceSprite.spriteName = SpriteName.coin;
                    break;
                case CostType.JEWEL:
                    m_PriceSprite.spriteName = SpriteName.dia;
                    break;
                case CostType.ADS:
                    // An ad entry keeps whatever sprite the icon already has, which a subclass may
                    // set.
                    break;
                default:
                    m_PriceSprite.SetActive(false);
                    m_PriceLabel.localPositionX = 0;
                    break;
            }
            m_PriceLabel.text = m_PurchaseItem.sell_price_string;
        }

        return true;
    }

    /// <summary>
    /// OK버튼을 눌렀을 경우
    /// </summary>
    /// <param name="go">버튼 오브젝트</param>
    protected virtual void PressOkBtn(GameObject go)
    {
        // The popup closes before the cost check, so it is gone even when the purchase is refused.
        EndPanel();
        if (AccountManager.CheckGoods(m_PurchaseItem.sell_type, m_PurchaseItem.sell_price) == false)
        {
            return;
        }

        switch (m_PurchaseItem.sell_type)
        {
            case CostType.CASH:
                // A cash purchase needs the PaymenetShopinfo subtype; any other entry is only
                // logged.
                if (m_PurchaseItem is PaymenetShopinfo)
                {
                    SingletonObject<AlvaraManager>.Instance.CallBuyItem(m_PurchaseItem as PaymenetShopinfo);
                }
                else
                {
                    Debug.LogError("타입 에러");
                }
                break;
            case CostType.ADS:
                if (m_PurchaseItem.item_type[0] == CostType.JEWEL)
                {
                    // Saves the current multiplier as the previous one before the ad plays,
                    // choosing jewel or gold by the first item type.
                    AccountManager.jewel_ads_pre_multiple = AccountManager.jewel_ads_multiple;
                }
                else
                {
                    AccountManager.gold_ads_pre_multiple = AccountManager.gold_ads_multiple;
                }
                SingletonObject<AlvaraManager>.Instance.CallPlayVideoAd(m_PurchaseItem.id);
                break;
            default:
                // Gold, jewel and any other cost go to the server buy request.
                Singleton<NetworkManager>.Instance.buyShop(m_PurchaseItem.id);
                break;
        }
    }
}
