/*
 * One confirmation popup serves three purchases: buying a formation, opening a reward oven slot,
 * or unlocking an oven slot. Each Setinfo overload fills the labels and price and stores the
 * matching network call in m_PressOk. The OK button runs that call and then closes the panel, so a
 * Setinfo call must come before any OK press. While an oven is shown, its m_SelectBuyPanel flag
 * stays true until the popup is disabled.
 */
using UnityEngine;

public class FormationBuyPopupPanel : PopupBase {
    [SerializeField]
    GameObject m_OkBtn;

    [SerializeField]
    GameObject m_Unlock;

    [SerializeField]
    GameObject m_Lock;

    [SerializeField]
    FormationItem m_Formation;
    
    [SerializeField]
    UILabel m_BuyPrice;

    [SerializeField]
    UILabel m_Ask;

    [SerializeField]
    UISprite m_ItemSprite;

    [SerializeField]
    Animator m_UnlockAnimation;

    /// <summary>
    /// Slot index captured by the oven overload of Setinfo and sent by BuyRewardOven.
    /// </summary>
    int m_LeagueOvenSlot;
    LeagueOvenInfo m_SelectOven;
    System.Action m_PressOk;

    void OnDisable()
    {
        // Only the oven overload sets m_SelectOven, and the formation overload does not clear it.
        if (m_SelectOven)
        {
            m_SelectOven.m_SelectBuyPanel = false;
        }
        m_UnlockAnimation.StopPlayback();
    }

    protected override void Start()
    {
        base.Start();
        UIEventListener.OnClickEvent(m_OkBtn, PressOk);
    }

    public void Setinfo(FormationItem item)
    {
        m_UnlockAnimation.enabled = false;
        m_Lock.SetActive(false);
        m_Unlock.SetActive(false);
        m_ItemSprite.SetActive(false);
        m_Formation.SetActive(true);
        m_Formation.ID = item.ID;
        // Copies each cookie's position from the source item so the preview shows the same layout;
        // the source needs at least as many cookies as this preview.
        for (int i = 0; i < m_Formation.m_Cookies.Length; i++)
        {
            m_Formation.m_Cookies[i].transform.localPosition = item.m_Cookies[i].transform.localPosition;
        }
        m_Ask.text = Singleton<DataManager>.Instance.GetLanguage("buy_formation_ask");
        m_label.text = Singleton<DataManager>.Instance.GetLanguage("buy_formation");
        m_BuyPrice.text = item.m_PriceLabel.text;
        m_PressOk = BuyFormation;
    }

    public void Setinfo(LeagueOvenInfo item)
    {
        m_Formation.SetActive(false);

        m_SelectOven = item;
        item.m_SelectBuyPanel = true;

        m_LeagueOvenSlot = item.m_SlotIndex;
        m_label.text = Singleton<DataManager>.Instance.GetLanguage("notice");
        
        // States 1 and 3 show the oven sprite and open price, and state 5 plays the unlock
        // animation. Any other state keeps the labels and m_PressOk from the previous call.
        switch (item.m_SlotState)
        {
            case 1:
            case 3:

                m_UnlockAnimation.enabled = false;
                m_Lock.SetActive(false);
                m_Unlock.SetActive(false);
                m_ItemSprite.SetActive(true);
                m_ItemSprite.spriteName = item.GetOvenSpriteName();
                m_Ask.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("oven_open_msg"), item.m_CurOpenJewel);
                m_BuyPrice.text = item.m_CurOpenJewel.ToString();
                m_PressOk = BuyRewardOven;
                break;

            case 5:
                m_UnlockAnimation.enabled = true;
                m_ItemSprite.SetActive(false);
                m_UnlockAnimation.Play("unlock", -1, 0);
                m_ItemSprite.spriteName = "btn_cookie_lock";
                m_Ask.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("oven_open_msg"), item.m_UnlockPrice);
                m_BuyPrice.text = item.m_UnlockPrice.ToString();
                m_PressOk = UnlockSlot;
                break;
        }
    }

    /// <summary>
    /// Changes only the shown text; m_PressOk keeps the call chosen by Setinfo.
    /// </summary>
    public void UpdateBuyPrice(int price)
    {
        m_Ask.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("oven_open_msg"), price);
        m_BuyPrice.text = price.ToString();
    }

    void UnlockSlot()
    {
        Singleton<NetworkManager>.Instance.GetUnlockSlot();
    }

    void BuyRewardOven()
    {
        Singleton<NetworkManager>.Instance.OpenInventoryOven(m_LeagueOvenSlot);
    }

    void BuyFormation()
    {
        // The formation ID is offset by 400 for the request, so formation 2 sends 402.
        Singleton<NetworkManager>.Instance.buyFormation(400 + m_Formation.ID);
    }

    void PressOk(GameObject go)
    {
        m_PressOk();
        EndPanel();
    }
}
