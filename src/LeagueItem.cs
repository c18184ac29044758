/*
 * Shows one league as a card in a scroll view, with its name, minimum points, ground image and the
 * cookies that can be used in it. SetLeagueInfo fills the header, and SetCookieInfo stores the
 * league info and fills the cookie slots. Both attach a UIDragScrollView pointing at the given
 * scroll view, so dragging on the card scrolls the list. Only the grade 0 league wires a tutorial
 * button. league_grade and PressCookieBtn both depend on the info stored by SetCookieInfo.
 */
using UnityEngine;
using System;

public class LeagueItem : BaseMonoBehaviour {

    [SerializeField]
    public UILabel m_LeagueName;
    [SerializeField]
    UILabel m_LeaguePoint;
    [SerializeField]
    UISprite m_GroundImage;

    [SerializeField]
    UISprite[] m_AvailableCookies;
    [SerializeField]
    CookieInfoItem[] m_CookieItems;

    [SerializeField]
    public GameObject m_TutorialBtn;

    [SerializeField]
    public GameObject m_PosibleCookieObj; //가능 쿠키 텍스트

    [SerializeField]
    public GameObject m_tropyObj;

    [SerializeField]
    public GameObject m_Split; //구분

    float m_StageBoundSize = 0f;
    public UILabel m_StageText;

    league_grade_info m_LeagueGradeInfo;
    /// <summary>
    /// Returns 0 until SetCookieInfo has stored an info. SetLeagueInfo alone does not set it.
    /// </summary>
    public byte league_grade
    {
        get
        {
            if (m_LeagueGradeInfo == null)
                return default(byte);

            return m_LeagueGradeInfo.grade;
        }
    }
    
    public void SetCookieInfo(league_grade_info info, UIScrollView scroll_view)
    {
        if (info == null)
            return;

        m_LeagueGradeInfo = info;
        UIDragScrollView drag_scrollview = null;

        // Walks every cookie slot. Slots past the end of available_cookie are hidden through the
        // parent of m_AvailableCookies[i], so that array must be at least as long as
        // m_CookieItems.
        for (int i = 0; i < m_CookieItems.Length; ++i)
        {
            if (i >= info.available_cookie.Count)
            {
                m_AvailableCookies[i].Parent.gameObject.SetActive(false);
                continue;
            }

            m_CookieItems[i].Parent.gameObject.SetActive(true);

            UInt16 cookie_id = (UInt16)info.available_cookie[i];
            CookieInfo cookie_info = Singleton<DataManager>.Instance.GetCookieData(cookie_id, 1);
            
            if (cookie_info != null)
            {
                
                //이 리그의 유저 최저 베스트 기록보다 큰 수가 나오면 물음표로만 표시
                if (AccountManager.bestPoint < info.point_min)
                    m_CookieItems[i].SetInfoUnknown(cookie_info);
                else
                {
                    m_CookieItems[i].SetInfo(cookie_info);
                }

                // Reuses an existing drag component or adds one, so repeated calls do not stack
                // components.
                drag_scrollview = m_CookieItems[i].GetComponent<UIDragScrollView>();
                if (drag_scrollview == null)
                    drag_scrollview = m_CookieItems[i].gameObject.AddComponent<UIDragScrollView>();

                drag_scrollview.scrollView = scroll_view;
            }
            else
            {
                m_AvailableCookies[i].Parent.gameObject.SetActive(false);
            }
        }

        // For non-zero grades, puts the split 100 units below the last filled cookie slot. For
        // example, a last slot at y -250 gives -350. This needs available_cookie to be non-empty,
        // or the index becomes -1. Grade 0 uses a fixed -370.
        if (info.grade != 0)
            m_Split.transform.localPosition = new Vector3(0, m_CookieItems[info.available_cookie.Count - 1].transform.localPosition.y - 100, 0);
        else
            m_Split.transform.localPosition = Vector3.down * 370;

        // Keeps the split's y as the card's stage bound size.
        m_StageBoundSize = m_Split.transform.localPosition.y;
    }

    public void SetLeagueInfo(league_grade_info info, UIScrollView scroll_view)
    {
        m_LeagueName.text = Singleton<DataManager>.Instance.GetLanguage(info.name);
        m_GroundImage.spriteName = SpriteName.league_ground(info);
        // A point_min of 1000 shows as "1000+".
        m_LeaguePoint.text = string.Format("{0}+", info.point_min.ToString());

        if (info.grade == 0)
        {
            UIEventListener.OnClickEvent(m_TutorialBtn, StartTutorial);
        }
        
        var drag_scrollview = m_GroundImage.GetComponent<UIDragScrollView>();
        if (drag_scrollview == null)
            drag_scrollview = m_GroundImage.gameObject.AddComponent<UIDragScrollView>();

        drag_scrollview.scrollView = scroll_view;
    }

    /// <summary>
    /// Hides stage info, opens the lobby and pause panels, and switches to tutorial mode. It then
    /// calls Init before StartNextStep so the tutorial steps begin from a fresh state.
    /// </summary>
    void StartTutorial(GameObject go)
    {//튜토리얼 시작

        SingletonObject<UIManager>.Instance.HidePanel(UIKey.StageinfoPanel);
        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.LobbyPanel);
        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.PausePanel);

        SingletonObject<GameManager>.Instance.SetMode(eGameMode.TUTORIAL);

        SingletonObject<TutorialManager>.Instance.Init();
        SingletonObject<TutorialManager>.Instance.StartNextStep();
    }

    void PressCookieBtn(GameObject go)
    {//각 쿠키의 상세 페이지를 보여준다.
        CookieInfoPopupPanel panel = SingletonObject<UIManager>.Instance.OpenPanel<CookieInfoPopupPanel>(UIKey.popup_info_cookie);
        
        if (panel == null)
            return;
        
        // The clicked object's tag is parsed as the index into available_cookie. A non-numeric tag
        // throws a FormatException, and an out-of-range index throws before the panel is filled.
        CookieInfo info = Singleton<DataManager>.Instance.GetCookieData((UInt16)m_LeagueGradeInfo.available_cookie[int.Parse(go.tag)], 1);

        panel.SetPreviewInfo(info);
    }
}
