/*
 * One formation entry in FormationPanel's list. The select button marks this item and reports its
 * GameObject to m_Panel. The buy button fills a FormationBuyPopupPanel with this item before
 * opening it. SetShopID shows the price from the shop table.
 */
using UnityEngine;

public class FormationItem : BaseMonoBehaviour
{
    [SerializeField]
    GameObject m_StageDisBtn;
    [SerializeField]
    GameObject m_StageBtn;
    [SerializeField]
    GameObject m_SelectMark;
    [SerializeField]
    GameObject m_SelectBtn;
    [SerializeField]
    GameObject m_BuyBtn;
    public UILabel m_PriceLabel;
    [SerializeField]
    GameObject m_UseObj;

    public GameObject[] m_Cookies;

    public FormationPanel m_Panel { get; set; }

    int m_Itemid; // 스테이지 포메이션 저장용 인덱스
    int m_ShopId;

    public int ID { get { return m_Itemid; } set { m_Itemid = value; } }

    public GameObject BuyBtn { get { return m_BuyBtn; } }
    public GameObject UseLabel { get { return m_UseObj; } }
    public GameObject SelectBtn { get { return m_SelectBtn; } }
    public GameObject StageDisBtn { get { return m_StageDisBtn; } }
    public GameObject StageBtn { get { return m_StageBtn; } }

    /// <summary>
    /// Either button may be left unassigned, so each click handler is hooked only when its object
    /// exists.
    /// </summary>
    void Start()
    {
        // Select 버튼이 있으면
        if (m_SelectBtn)
        {
            UIEventListener.OnClickEvent(m_SelectBtn, pressSelectBtn);
        }

        // Buy 버튼이 있으면
        if (m_BuyBtn)
        {
            UIEventListener.OnClickEvent(m_BuyBtn, pressBuyBtn);
        }
    }

    public void SetShopID(int _id)
    {
        m_ShopId = _id;
        shopinfo info = Singleton<DataManager>.Instance.GetShopData(m_ShopId);
        // An unknown shop id leaves the price label as it was.
        if (info == null) return;
        m_PriceLabel.text = Utility.castCashRest(info.sell_price);
    }

    public void SetSelected()
    {
        m_SelectBtn.SetActive(false);
        m_SelectMark.SetActive(true);
    }

    public void ResetSelected()
    {
        m_SelectBtn.SetActive(true);
        m_SelectMark.SetActive(false);
    }

    void pressSelectBtn(GameObject go)
    {
        SetSelected();        
        // m_Panel must be set before a click. The item marks itself first, and then the panel is
        // told which GameObject was chosen.
        m_Panel.ChangeSelect(this.gameObject);
    }

    void pressBuyBtn(GameObject go)
    {
        FormationBuyPopupPanel panel = SingletonObject<UIManager>.Instance.CreatePanel<FormationBuyPopupPanel>(UIKey.popup_buy_formation);
        if (panel)
        {
            // The popup is created and filled first, then opened through the same key.
            panel.Setinfo(this);
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_buy_formation);
        }
    }
}
