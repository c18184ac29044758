/*
 * Lets a club manager edit a club's settings. SetInfo loads a JSON record into the panel's fields
 * and widgets, the arrow buttons step a pending join condition, and a mark picked in the mark
 * popup comes back through the static ChangeMarkCommand. The join condition, explanation and
 * public flag each have a saved copy and an on-screen copy. When the panel is deactivated without
 * a breakup request, any difference between those copies sends the on-screen values to the server
 * through setManageClub, and UpdateSuccess copies the on-screen values into the saved ones. The
 * buttons, SetClubMark and Inactivated all use the club index that SetInfo stores.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class ClubManagerPanel : BasePanel
{ 
    [SerializeField]
    private GameObject m_InviteBtn;

    [SerializeField]
    private GameObject m_LeftBtn;

    [SerializeField]
    private GameObject m_RightBtn;

    [SerializeField]
    private GameObject m_BreakupBtn;

    [SerializeField]
    private GameObject m_MarkBtn;

    [SerializeField]
    private UILabel m_ClubNameLabel;

    [SerializeField]
    private UILabel m_ClubExplanationLabel;

    [SerializeField]
    private UILabel m_ClubConditionLabel;

    [SerializeField]
    private UISprite m_ClubMarkSprite;

    [SerializeField]
    private UISprite m_RegionSprite;

    [SerializeField]
    private UIToggle[] m_ClubTypeTog;

    [SerializeField]
    private UIInput m_ClubExplanationInput;

     public enum SecretType
    {
        Public  = 0,
        Private = 1
    }
    /// <summary>
    /// Set when the breakup button is pressed, even if the confirmation is then declined, and it
    /// stops Inactivated from saving edits; SetInfo clears it.
    /// </summary>
    private bool    m_isBreakup;
               
    /// <summary>
    /// True when the club is public (secret equals 0), matching toggle 0.
    /// </summary>
    private bool    m_ClubSecretType;
    private int     m_ClubCondition; // DB에 저장된 값
    private int     m_ClubMark;
    public ClubManagerPanel() 
    {}

    ulong   m_Club_idx;

    /// <summary>
    /// Finds the manage panel and applies the mark id of the clicked item; it does nothing if the
    /// panel or the ClubMarkItem component is missing.
    /// </summary>
    public static void ChangeMarkCommand(GameObject markItem)
    {
        ClubManagerPanel panel = SingletonObject<UIManager>.Instance.GetPanel<ClubManagerPanel>(UIKey.Club_Manage_Panel);
        if (panel)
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
        UIEventListener.OnClickEvent(m_LeftBtn, new UIEventListener.VoidDelegate(PressLeftBtn));
        UIEventListener.OnClickEvent(m_RightBtn, new UIEventListener.VoidDelegate(PressRightBtn));
        UIEventListener.OnClickEvent(m_InviteBtn, new UIEventListener.VoidDelegate(PressInviteBtn));
        UIEventListener.OnClickEvent(m_BreakupBtn, new UIEventListener.VoidDelegate(PressBreakUpBtn));
        UIEventListener.OnClickEvent(m_MarkBtn, new UIEventListener.VoidDelegate(PressMarkBtn));
    }
    string  m_ClubName;
    string  m_ClubExplanation;
    /// <summary>
    /// Join condition shown on screen, while m_ClubCondition keeps the saved value that Inactivated
    /// compares against.
    /// </summary>
    int     m_CurClubCondition;
    /// <summary>
    /// JSONNode를 받아서 UI에 표시해줌.
    /// </summary>
    public void SetInfo(JSONNode node)
    {
        if( node == null ) return;

        m_isBreakup = false;

        m_Club_idx              = node["club_idx"].Asulong;
        m_ClubCondition         = node["join_condition"].AsInt;
        m_CurClubCondition      = node["join_condition"].AsInt;
        m_ClubMark              = node["mark"].AsInt;

        m_RegionSprite.spriteName = SpriteName.Country(node["region"].Value);
        m_ClubName                = node["club_name"].Value;
        m_ClubExplanation         = node["explanation"].Value;
        m_ClubExplanationInput.value = node["explanation"].Value;
        m_ClubConditionLabel.text = node["join_condition"].Value;
        m_ClubNameLabel.text      = node["club_name"].Value;
        m_ClubMarkSprite.spriteName = SpriteName.ClubMark(node["mark"].AsInt);
        // A secret value of 0 selects the Public toggle, and any other value selects Private.
        m_ClubSecretType            = node["secret"].AsInt == 0;
        m_ClubTypeTog[0].value      = node["secret"].AsInt == 0;
        m_ClubTypeTog[1].value      = !(node["secret"].AsInt == 0);
    }

    public override void ShowPanel(Action action)
    {
        base.ShowPanel(action);
    }

    void PressMarkBtn(GameObject go)
    {
        PopupClubMark popup = SingletonObject<UIManager>.Instance.CreatePanel<PopupClubMark>(UIKey.popup_select_mark);
        if(popup)
            popup.CreateOpen(m_ClubMark);
    }

    void PressInviteBtn(GameObject go)
    {
        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_invite, null);
    }

    void PressLeftBtn(GameObject go)
    {
        // Steps down by 100 and clamps at 0, so 50 becomes 0 rather than -50.
        m_CurClubCondition -= 100;
        if (m_CurClubCondition < 0)
        {
            m_CurClubCondition = 0;
        }
        m_ClubConditionLabel.text = m_CurClubCondition.ToString();
    }

    void PressRightBtn(GameObject go)
    {
        // Steps up by 100, capped at StaticData.club_max_condition.
        m_CurClubCondition += 100;
        if (StaticData.club_max_condition < m_CurClubCondition)
        {
            m_CurClubCondition = StaticData.club_max_condition;
        }
        m_ClubConditionLabel.text = m_CurClubCondition.ToString();
    }

    void PressBreakUpBtn(GameObject go)
    {
        m_isBreakup = true;

        // The breakup request goes to the server only if the user confirms the popup.
        SingletonObject<UIManager>.Instance.OpenNoticeYesNoPopupPanel("dissolution_warning",
            ()=>{
                Singleton<NetworkManager>.Instance.breakupClub(m_Club_idx);
            });
    }

    // 정보가 바껴서 적용됨을 표시
    public void UpdateSuccess()
    {
        // Reads the public toggle first so that both toggles are rewritten from one value below.
        m_ClubSecretType    = m_ClubTypeTog[(int)SecretType.Public].value; 
        m_ClubCondition     = m_CurClubCondition;
        m_ClubExplanation   = m_ClubExplanationInput.value; 

        m_ClubMarkSprite.spriteName = SpriteName.ClubMark(m_ClubMark);

        m_ClubTypeTog[(int)SecretType.Public].value  = m_ClubSecretType;
        m_ClubTypeTog[(int)SecretType.Private].value = !m_ClubSecretType;
    }

    public bool IsChange( ulong club_idx )
    {
        // Returns true when the given index differs from the one loaded by SetInfo.
        return ! m_Club_idx.Equals( club_idx );
    }

    public override void Inactivated()
    {
        if (!m_isBreakup)
        {
            // Only the condition, explanation and public flag are compared here, because a new
            // mark is sent straight away by SetClubMark.
            if (m_CurClubCondition != m_ClubCondition 
                || m_ClubExplanationInput.value.CompareTo(m_ClubExplanation) != 0
                || m_ClubSecretType != m_ClubTypeTog[(int)SecretType.Public].value
                )
            {
                AccountManager.club.mark = m_ClubMark;
                Singleton<NetworkManager>.Instance.setManageClub(m_Club_idx, m_ClubTypeTog[(int)SecretType.Public].value, m_ClubMark, m_CurClubCondition, m_ClubExplanationInput.value);
            }
        }      
        base.Inactivated();
    }

    public void SetClubMark(int id)
    {
        m_ClubMark = id;
        m_ClubMarkSprite.spriteName = SpriteName.ClubMark(id) ;
        AccountManager.club.mark = m_ClubMark;
        // A mark change is saved at once, together with the current on-screen condition,
        // explanation and public flag, and a club message carrying the id is then pushed.
        Singleton<NetworkManager>.Instance.setManageClub(m_Club_idx, m_ClubTypeTog[(int)SecretType.Public].value, m_ClubMark, m_CurClubCondition, m_ClubExplanationInput.value);
        Singleton<ClientMGR>.Instance.PushClubMessage( (byte)id );
    }
}
