using UnityEngine;
using System;

/// <summary>
/// Club creation screen: name, description, emblem, region, join requirement and public or
/// private. The create button sends them through NetworkManager.createClub; CreateClubModule
/// handles the reply.
/// </summary>
public class ClubCreatePanel : BasePanel
{
    [SerializeField]
    private GameObject m_CreateBtn;

    [SerializeField]
    private GameObject m_LeftBtn;

    [SerializeField]
    private GameObject m_RightBtn;

    [SerializeField]
    private GameObject m_MarkBtn;

    [SerializeField]
    private GameObject m_RegionBtn;

    [SerializeField]
    private UIInput m_ClubNameInput;

    [SerializeField]
    private UIInput m_ClubExplanationInput;

    [SerializeField]
    private UILabel m_ClubConditionLabel;

    [SerializeField]
    private UISprite m_ClubMarkSprite;

    [SerializeField]
    private UISprite m_RegionSprite;

    [SerializeField]
    private UIToggle[] m_ClubTypeTog;

    private enum SecretType
    {
        Public  = 0,
        Private = 1
    }

    /// <summary>
    /// Emblem numbers are 1-based, as in PopupClubMark.
    /// </summary>
    private int     m_ClubMark = 1;
    private int     m_ClubCondition = 0;
    private string  m_Region = null;

    /// <summary>
    /// Called with the picked emblem item; does nothing when the create panel is not open or the
    /// item has no ClubMarkItem component.
    /// </summary>
    public static void SelectMarkCommand(GameObject markItem)
    {
        ClubCreatePanel panel = SingletonObject<UIManager>.Instance.GetPanel<ClubCreatePanel>(UIKey.Club_Create_Panel);
        if (panel && markItem)
        {
            ClubMarkItem item = markItem.GetComponent<ClubMarkItem>();
            if (item)
            {
                panel.SetClubMark(item.m_MarId);
            }
        }
    }

    void Start()
    {
        UIEventListener.OnClickEvent(m_CreateBtn, new UIEventListener.VoidDelegate(PressCreateBtn));
        UIEventListener.OnClickEvent(m_LeftBtn, new UIEventListener.VoidDelegate(PressLeftBtn));
        UIEventListener.OnClickEvent(m_RightBtn, new UIEventListener.VoidDelegate(PressRightBtn));
        UIEventListener.OnClickEvent(m_MarkBtn, new UIEventListener.VoidDelegate(PressMarkBtn));
        UIEventListener.OnClickEvent(m_RegionBtn, new UIEventListener.VoidDelegate(PressRegionBtn));
    }

    public override void ShowPanel(Action action)
    {
        base.ShowPanel(action);

        // The region starts at the player's country, as the club list does.
        if (string.IsNullOrEmpty(m_Region))
            m_Region = SingletonObject<SystemManager>.Instance.CountryCode;

        m_RegionSprite.spriteName = SpriteName.Country(m_Region);
        m_ClubMarkSprite.spriteName = SpriteName.ClubMark(m_ClubMark);
        m_ClubConditionLabel.text = m_ClubCondition.ToString();
        m_ClubTypeTog[(int)SecretType.Public].value  = true;
        m_ClubTypeTog[(int)SecretType.Private].value = false;
    }

    public void SetClubMark(int id)
    {
        m_ClubMark = id;
        m_ClubMarkSprite.spriteName = SpriteName.ClubMark(id);
    }

    void PressMarkBtn(GameObject go)
    {
        PopupClubMark popup = SingletonObject<UIManager>.Instance.CreatePanel<PopupClubMark>(UIKey.popup_select_mark);
        if (popup)
            popup.CreateOpen(m_ClubMark);
    }

    void PressRegionBtn(GameObject go)
    {
        PopupRegion panel = SingletonObject<UIManager>.Instance.CreatePanel<PopupRegion>(UIKey.popup_region);
        if (panel)
            panel.SetInfo(m_Region, SetRegion);
    }

    void SetRegion()
    {
        PopupRegion panel = SingletonObject<UIManager>.Instance.GetPanel<PopupRegion>(UIKey.popup_region);
        if (panel == null)
            return;
        m_Region = panel.m_SelectCountryName;
        m_RegionSprite.spriteName = SpriteName.Country(m_Region);
    }

    /// <summary>
    /// Lowers the requirement in steps of 100, never below 0.
    /// </summary>
    void PressLeftBtn(GameObject go)
    {
        m_ClubCondition -= 100;
        if (m_ClubCondition < 0)
        {
            m_ClubCondition = 0;
        }
        m_ClubConditionLabel.text = m_ClubCondition.ToString();
    }

    /// <summary>
    /// Raises the requirement in steps of 100 and caps it at StaticData.club_max_condition.
    /// </summary>
    void PressRightBtn(GameObject go)
    {
        m_ClubCondition += 100;
        if (StaticData.club_max_condition < m_ClubCondition)
        {
            m_ClubCondition = StaticData.club_max_condition;
        }
        m_ClubConditionLabel.text = m_ClubCondition.ToString();
    }

    /// <summary>
    /// The server checks the name and the price; an empty or too long name comes back as an
    /// error popup. "secret" is 0 for a public club, as in ClubManagerPanel.
    /// </summary>
    void PressCreateBtn(GameObject go)
    {
        int secret = m_ClubTypeTog[(int)SecretType.Public].value ? 0 : 1;
        int isgold = StaticData.club_create_isgold ? 1 : 0;

        Singleton<NetworkManager>.Instance.createClub(m_ClubNameInput.value, m_ClubExplanationInput.value, m_ClubMark, m_Region, m_ClubCondition, secret, isgold);
    }
}
