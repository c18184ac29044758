/*
 * Lists every league grade as a vertical scroll of items, scrolled to the player's current grade.
 * Items are built once from DataManager.LeagueInfo on the first show and reused on every later
 * show, filled again in the same enumeration order. The background panel's drag area is pointed at
 * this scroll view, and leaving reopens the lobby and stadium panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageInfoPanel : BasePanel
{
    [SerializeField] GameObject m_DoneBtn;
    [SerializeField] UIScrollView m_ScrollView;
    [SerializeField] float m_PaddingY;
    /// <summary>
    /// Items in LeagueInfo order; SetStageItem matches entry i to the i-th non-null info.
    /// </summary>
    List<LeagueItem> m_ItemList;
    /// <summary>
    /// Same items keyed by grade, used to redraw their texts.
    /// </summary>
    Dictionary<int, LeagueItem> m_ItemText;

    void Awake()
    {
        UIEventListener.OnClickEvent(m_DoneBtn, PressDoneBtn);
        m_ItemList = new List<LeagueItem>();
        m_ItemText = new Dictionary<int, LeagueItem>();
    }

    /// <summary>
    /// Items must be created and placed before SetPosition reads their positions.
    /// </summary>
    public override void ShowPanel(Action action)
    {
        base.ShowPanel(action);

        BasePanel panel = UIManager.Instance.GetPanel(UIKey.BGPanel);
        if (panel != null)
        {
            UIDragScrollView uIDragSCrollView = panel.GetComponentInChildren<UIDragScrollView>();
            if (uIDragSCrollView != null)
	        {
                uIDragSCrollView.scrollView = m_ScrollView;
	        }
        }
        SetStageItem();
        SetPosition();
        SetLanguageText();
    }

    void SetStageItem()
    {
        Dictionary<int, league_grade_info> infoList = DataManager.Instance.LeagueInfo;
        var infoEnum = infoList.GetEnumerator();
        // Items are created only when the list is empty, so later shows reuse them.
        if (m_ItemList.Count <= 0)
        {
            while (infoEnum.MoveNext())
            {
                league_grade_info info = infoEnum.Current.Value;
                if (info == null)
                {
                    continue;
                }

                GameObject go = UIManager.Instance.InstantiateItem("list_league");
                // Named by two-digit grade, e.g. grade 3 gives "list_league03".
                go.name = string.Format("list_league{0:D2}", info.grade);
                Utility.MoveChildObject(m_ScrollView.transform, go.transform);
                LeagueItem item = go.GetComponent<LeagueItem>();
                m_ItemList.Add(item);
                m_ItemText.Add(info.grade, item);
            }
        }

        float placement = 0f;
        int i = 0;
        infoEnum = infoList.GetEnumerator();
        while (infoEnum.MoveNext())
        {
            league_grade_info info = infoEnum.Current.Value;
            if (info == null)
            {
                continue;
            }

            // Grade 0 hides the stage text, cookie and trophy and shows the tutorial button
            // instead.
            if (info.grade == 0)
            {
                m_ItemList[i].m_StageText.gameObject.SetActive(false);
                m_ItemList[i].m_PosibleCookieObj.SetActive(false);
                m_ItemList[i].m_tropyObj.SetActive(false);
                m_ItemList[i].m_TutorialBtn.gameObject.SetActive(true);
            }
            m_ItemList[i].m_StageText.text = string.Format("{0} {1}", info.grade, DataManager.Instance.GetLanguage("Stadium_UI"));
            m_ItemList[i].SetLeagueInfo(info, m_ScrollView);
            m_ItemList[i].SetCookieInfo(info, m_ScrollView);
            m_ItemList[i].gameObject.SetActive(true);

            // Grade 0 keeps its own position, but its height still adds to the offset. Example:
            // heights 100 and padding 10 put the next items at 110 and 220 below.
            if (info.grade != 0)
            {
                m_ItemList[i].transform.localPosition = Vector3.down * placement;
            }
            placement += NGUIMath.CalculateRelativeWidgetBounds(m_ItemList[i].transform).size.y + m_PaddingY;
            i++;
        }

        m_ScrollView.DisableSpring();
    }

    void SetLanguageText()
    {
        var infoEnum = m_ItemText.GetEnumerator();
        while (infoEnum.MoveNext())
        {
            var item = infoEnum.Current;
            league_grade_info info = DataManager.Instance.GetLeagueInfo(item.Key);
            item.Value.m_LeagueName.text = DataManager.Instance.GetLanguage(info.name);
            item.Value.m_StageText.text = string.Format("{0} {1}", item.Key, DataManager.Instance.GetLanguage("Stadium_UI"));
        }
    }

    /// <summary>
    /// Scrolls so the item whose league_grade equals the player's grade sits at the view origin;
    /// with no match the scroll stays where it is.
    /// </summary>
    void SetPosition()
    {
        if (m_ItemList == null)
        {
            return;
        }

        byte grade = AccountManager.grade;
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            LeagueItem info = m_ItemList[i];
            if (info.league_grade == grade)
            {
                m_ScrollView.localPositionY = -info.localPositionY;
                break;
            }
        }
    }

    void PressDoneBtn(GameObject go)
    {
        BackEvent();
    }

    /// <summary>
    /// Reopens lobby and stadium before the base back handling.
    /// </summary>
    public override void BackEvent()
    {
        UIManager.Instance.OpenPanel(UIKey.LobbyPanel);
        UIManager.Instance.OpenPanel(UIKey.StadiumPanel);
        base.BackEvent();
    }
}
