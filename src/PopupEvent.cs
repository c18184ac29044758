/*
 * Event popup with up to four tabs, each bound to an infinite scroll view filled from the data
 * manager's event panel list and its per-panel item lists. Static commands keep the tab badge
 * counts in row 1 of the data manager's new-count list and refresh a live popup's labels. Items in
 * state 1 are counted into those badges and into the stadium panel's badge. The scroll callbacks
 * read m_CurEvent to pick the panel, so m_CurEvent must point at the tab being opened before its
 * scroll opens.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class PopupEvent : PopupBase
{
    public static JSONNode m_EventJSonNode;

    /// <summary>
    /// Index of the selected tab; the item callbacks read it, so it must match the scroll view that
    /// is open.
    /// </summary>
    private int m_CurEvent;

    [SerializeField]
    private InfScrollView[] m_ScrollView;

    [SerializeField]
    private UIToggle[] m_Togle;

    [SerializeField]
    private EventPanel m_Panel;

    [SerializeField]
    private UILabel[] m_NormalTitleTab;

    [SerializeField]
    private UILabel[] m_SelectTitleTab;

    [SerializeField]
    private EventTab[] m_TabBtn;

    [SerializeField]
    private UISprite[] m_TabSprite;

    [SerializeField]
    public UILabel[] m_NewCountLabel;

    [SerializeField]
    public int[] m_NewCount;

    /// <summary>
    /// Panel count from the last SetEventData; it may exceed four, but only the first four get
    /// tabs.
    /// </summary>
    private int m_MaxEvent;

    /// <summary>
    /// Adds value to the badge for tab index in row 1 of the shared new-count list, then refreshes
    /// the labels of a live popup; index must lie within that row.
    /// </summary>
    public static void IncrementNewCountCommand(int index, int value = 1)
    {
        DataManager instance = Singleton<DataManager>.Instance;
        int[] list = instance.m_NewCountList[1];
        list[index] += value;

        // Unity's bool conversion of the found panel skips the refresh when no live popup exists.
        PopupEvent panel = SingletonObject<UIManager>.Instance.GetPanel<PopupEvent>(UIKey.popup_Event);
        if (panel)
        {
            panel.UpdateNewCount();
        }
    }

    /// <summary>
    /// Overwrites instead of adding; the default value is 1, so resets pass 0 explicitly.
    /// </summary>
    public static void SetNewCountCommand(int index, int value = 1)
    {
        DataManager instance = Singleton<DataManager>.Instance;
        instance.m_NewCountList[1][index] = value;
        PopupEvent panel = SingletonObject<UIManager>.Instance.GetPanel<PopupEvent>(UIKey.popup_Event);
        if (panel)
        {
            panel.UpdateNewCount();
        }
    }

    /// <summary>
    /// Marks charge-type items (types 3 and 4) whose event_idx appears in node as state 1 and bumps
    /// both the tab badge and the stadium badge once per match. For example, node [7, 9] with both
    /// present under panel 2 adds 2 to tab 2's badge. It expects an item list at each panel index.
    /// </summary>
    public static void UpdateChargeEventCommand(JSONNode node)
    {
        DataManager instance = Singleton<DataManager>.Instance;
        List<EventTab> eventPanel = instance.m_EventPanel;
        List<EventItem_Data>[] eventItem = instance.m_EventItem;
        for (int i = 0; i < eventPanel.Count; i++)
        {
            if (eventPanel[i].m_EventType == 3 || eventPanel[i].m_EventType == 4)
            {
                for (int j = 0; j < eventItem[i].Count; j++)
                {
                    for (int k = 0; k < node.Count; k++)
                    {
                        if (eventItem[i][j].event_idx == node[k].AsInt)
                        {
                            eventItem[i][j].state = 1;
                            StadiumPanel.IncrementNewCountCommand(1);
                            IncrementNewCountCommand(i);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A null node changes nothing; otherwise the stadium event badge is zeroed before the data
    /// manager reloads the event info.
    /// </summary>
    public static void SetEventInfo(JSONNode node)
    {
        if (node == null)
        {
            return;
        }

        StadiumPanel.SetNewCountCommand(1, 0);
        Singleton<DataManager>.Instance.SetEventInfo(node);
    }

    /// <summary>
    /// Binds exactly four tab buttons, so m_TabBtn needs four entries even when fewer events exist.
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < 4; i++)
        {
            UIEventListener.OnClickEvent(m_TabBtn[i].gameObject, pressTabBtn);
        }
    }

    public override void ShowPanel(System.Action action)
    {
        // SetEventData leaves m_CurEvent at 0, so the first tab is the one opened here, with all
        // its items, and its toggle is the only one set.
        base.ShowPanel(action);
        SetEventData();
        for (int i = 0; i < m_Togle.Length; i++)
        {
            m_Togle[i].value = false;
        }

        // With zero panels the scroll stays closed, but toggle 0 is still set.
        if (m_CurEvent < Singleton<DataManager>.Instance.m_EventPanel.Count)
        {
            m_ScrollView[m_CurEvent].OpenScroll(0, Singleton<DataManager>.Instance.m_EventPanel[m_CurEvent].m_MaxItemCount);
        }
        m_Togle[m_CurEvent].value = true;
        CountGetRewardState();
        UpdateNewCount();
    }

    public void SetEventData()
    {
        // Every tab and scroll view except index 0 is hidden first, so tabs for panels that no
        // longer exist stay hidden.
        for (int i = 1; i < m_ScrollView.Length; i++)
        {
            m_ScrollView[i].SetActive(false);
            m_TabBtn[i].SetActive(false);
        }

        DataManager instance = Singleton<DataManager>.Instance;
        List<EventTab> eventPanel = instance.m_EventPanel;
        List<EventItem_Data>[] eventItem = instance.m_EventItem;
        m_MaxEvent = eventPanel.Count;
        // Vertical offset passed to Init: -5 for types 0 and 1, 0 otherwise; it is reset at the
        // end of each pass so it never carries into the next tab.
        int y = 0;
        for (int i = 0; i < m_MaxEvent && i < 4; i++)
        {
            m_NormalTitleTab[i].text = eventPanel[i].Title_tab;
            m_SelectTitleTab[i].text = eventPanel[i].Title_tab;
            EventTab component = m_TabBtn[i].GetComponent<EventTab>();
            component.SetInfo(i, eventPanel[i]);
            m_TabBtn[i].SetActive(true);
            // Set per tab so any callback run during this tab's Init reads this tab's data; it
            // goes back to 0 after the loop.
            m_CurEvent = i;
            m_ScrollView[i].OnGetItemInfo = OnGetItemInfo;
            m_ScrollView[i].OnCreateItemObject = OnCreateItemObject;
            m_ScrollView[i].ClickItem = ClickItem;

            if (eventPanel[i].m_EventType == 1 || eventPanel[i].m_EventType == 0)
            {
                y = -5;
            }

            if (!m_ScrollView[i].Init(null, 0, y))
            {
                // A scroll view whose Init fails is hidden; Init runs again the next time the
                // popup is shown.
                m_ScrollView[i].SetActive(false);
            }

            y = 0;
        }

        // After setup, the first tab is selected, and the info panel shows panel 0 when any panel
        // exists.
        m_CurEvent = 0;
        if (m_CurEvent < m_MaxEvent)
        {
            SetPanelInfo(0);
        }

        // Tab frame sprites follow the full panel count, which ChangeTabBtnSprite clamps to the
        // sprites available.
        ChangeTabBtnSprite(m_MaxEvent);
    }

    /// <summary>
    /// An index past the panel list is ignored instead of throwing.
    /// </summary>
    private void SetPanelInfo(int index)
    {
        if (index < Singleton<DataManager>.Instance.m_EventPanel.Count)
        {
            m_Panel.SetInfo(Singleton<DataManager>.Instance.m_EventPanel[index]);
        }
    }

    /// <summary>
    /// The old tab's scroll is hidden before m_CurEvent moves, and m_CurEvent is updated before
    /// OpenScroll so the callbacks read the new tab's items.
    /// </summary>
    private void pressTabBtn(GameObject go)
    {
        EventTab component = go.GetComponent<EventTab>();
        if (component != null)
        {
            m_ScrollView[m_CurEvent].SetActive(false);
            SetPanelInfo(component.OrderId);
            m_CurEvent = component.OrderId;
            m_ScrollView[m_CurEvent].OpenScroll(0, Singleton<DataManager>.Instance.m_EventPanel[m_CurEvent].m_MaxItemCount);
        }
    }

    /// <summary>
    /// Calls the base ShowPanel directly, so the override's rebuild and its opening of tab 0 do not
    /// run first. A num outside the panel list leaves tab 0 selected.
    /// </summary>
    public void ChangeTab(int num)
    {
        base.ShowPanel(null);
        SetEventData();
        if (num < Singleton<DataManager>.Instance.m_EventPanel.Count)
        {
            m_CurEvent = num;
        }

        for (int i = 0; i < m_Togle.Length; i++)
        {
            m_Togle[i].value = false;
        }

        m_ScrollView[m_CurEvent].OpenScroll(0, Singleton<DataManager>.Instance.m_EventPanel[m_CurEvent].m_MaxItemCount);
        m_Togle[m_CurEvent].value = true;
        CountGetRewardState();
        UpdateNewCount();
    }

    /// <summary>
    /// Item source for the scroll view: the current tab's item at index, or null past the end.
    /// </summary>
    private object OnGetItemInfo(int index)
    {
        EventItem_Data result = null;
        if (index < Singleton<DataManager>.Instance.m_EventItem[m_CurEvent].Count)
        {
            result = Singleton<DataManager>.Instance.m_EventItem[m_CurEvent][index];
        }

        return result;
    }

    /// <summary>
    /// Picks the item prefab by the current tab's event type; any type other than 0 to 4 returns
    /// null.
    /// </summary>
    private GameObject OnCreateItemObject()
    {
        GameObject result = null;
        switch (Singleton<DataManager>.Instance.m_EventPanel[m_CurEvent].m_EventType)
        {
            case 0:
            case 1:
                result = SingletonObject<UIManager>.Instance.InstantiateItem("Event_info_daily");
                break;
            case 2:
                result = SingletonObject<UIManager>.Instance.InstantiateItem("Event_info_connect");
                break;
            case 3:
            case 4:
                result = SingletonObject<UIManager>.Instance.InstantiateItem("Event_info_charge");
                break;
        }

        return result;
    }

    /// <summary>
    /// Clears isActive on the clicked item of the current tab; an out-of-range index is ignored.
    /// </summary>
    private void ClickItem(int index)
    {
        if (index < Singleton<DataManager>.Instance.m_EventItem[m_CurEvent].Count)
        {
            Singleton<DataManager>.Instance.m_EventItem[m_CurEvent][index].isActive = false;
        }
    }

    /// <summary>
    /// Applies each event_idx in node to the last panel of type 3 and to the last panel of type 4.
    /// Each match redraws that scroll and recounts all badges.
    /// </summary>
    public void UpdateChargeEvent(JSONNode node)
    {
        int num = isEventType(3);
        if (0 <= num)
        {
            for (int i = 0; i < node.Count; i++)
            {
                ChangeBtn(num, node[i].AsInt);
            }
        }

        num = isEventType(4);
        if (0 <= num)
        {
            for (int j = 0; j < node.Count; j++)
            {
                ChangeBtn(num, node[j].AsInt);
            }
        }
    }

    /// <summary>
    /// Returns the last matching panel index, because later matches overwrite earlier ones, or -1
    /// when none matches: panel types [3, 1, 3] with type 3 give 2.
    /// </summary>
    public int isEventType(int type)
    {
        int result = -1;
        DataManager instance = Singleton<DataManager>.Instance;
        for (int i = 0; i < instance.m_EventPanel.Count; i++)
        {
            if (instance.m_EventPanel[i].m_EventType == type)
            {
                result = i;
            }
        }

        return result;
    }

    /// <summary>
    /// Sets the item's state, redraws the panel's scroll with its full item count, and recounts
    /// every badge; panelNum and itemNum must be in range.
    /// </summary>
    public void setStateBtn(int panelNum, int itemNum, int state)
    {
        Singleton<DataManager>.Instance.m_EventItem[panelNum][itemNum].setState(state);
        m_ScrollView[panelNum].UpdateCurScrollView(Singleton<DataManager>.Instance.m_EventItem[panelNum].Count, false);
        CountGetRewardState();
    }

    /// <summary>
    /// Every item in the panel with that event_idx is updated, so duplicates all change.
    /// </summary>
    public void ChangeBtn(int event_num, int event_idx)
    {
        DataManager instance = Singleton<DataManager>.Instance;
        for (int i = 0; i < instance.m_EventItem[event_num].Count; i++)
        {
            if (instance.m_EventItem[event_num][i].event_idx == event_idx)
            {
                setStateBtn(event_num, i, 1);
            }
        }
    }

    /// <summary>
    /// Sets state 2 on the current tab's item at that list position; the argument is not matched
    /// against event_idx, and badges are not recounted.
    /// </summary>
    public void UpdateEventData(int event_idx)
    {
        Singleton<DataManager>.Instance.m_EventItem[m_CurEvent][event_idx].state = 2;
    }

    /// <summary>
    /// Recomputes the badges from scratch. The stadium event badge and each panel's tab badge are
    /// zeroed, then each state-1 item adds one to both: item states [1, 0, 1] under tab 0 give tab
    /// 0 a count of 2.
    /// </summary>
    public void CountGetRewardState()
    {
        StadiumPanel.SetNewCountCommand(1, 0);
        DataManager instance = Singleton<DataManager>.Instance;
        for (int i = 0; i < instance.m_EventPanel.Count; i++)
        {
            SetNewCountCommand(i, 0);
            for (int j = 0; j < instance.m_EventItem[i].Count; j++)
            {
                if (instance.m_EventItem[i][j].state == 1)
                {
                    IncrementNewCountCommand(i);
                    StadiumPanel.IncrementNewCountCommand(1);
                }
            }
        }
    }

    /// <summary>
    /// m_TabSprite holds two sprites per tab, at positions 2i and 2i+1. One tab gets the single-tab
    /// pair. Otherwise the first tab gets the side pair, the middle tabs get the middle pair, and
    /// the last tab gets the side pair mirrored. For example, 3 tabs give side, middle and mirrored
    /// side.
    /// </summary>
    private void ChangeTabBtnSprite(int maxCount)
    {
        if (maxCount == 0)
        {
            return;
        }
        else if (maxCount == 1)
        {
            m_TabSprite[0].spriteName = "btn_toggle_o_01";
            m_TabSprite[1].spriteName = "btn_toggle_o_03";
            return;
        }

        // Clamps to the number of tabs the array can hold: 6 panels with 8 sprites become 4.
        if (maxCount >= m_TabSprite.Length / 2)
        {
            maxCount = m_TabSprite.Length / 2;
        }

        m_TabSprite[0].spriteName = "btn_toggle_s_01";
        m_TabSprite[1].spriteName = "btn_toggle_s_03";
        for (int i = 1; i < maxCount - 1; i++)
        {
            m_TabSprite[i * 2].spriteName = "btn_toggle_m_01";
            m_TabSprite[i * 2 + 1].spriteName = "btn_toggle_m_03";
        }

        // An x scale of -1 flips the last tab's side sprites horizontally.
        Vector3 localScale = new Vector3(-1f, 1f, 1f);
        m_TabSprite[(maxCount - 1) * 2].spriteName = "btn_toggle_s_01";
        m_TabSprite[(maxCount - 1) * 2].transform.localScale = localScale;
        m_TabSprite[(maxCount - 1) * 2 + 1].spriteName = "btn_toggle_s_03";
        m_TabSprite[(maxCount - 1) * 2 + 1].transform.localScale = localScale;
    }

    public void UpdateNewCount()
    {
        // Reads four entries of row 1 of the new-count list regardless of the panel count.
        for (int i = 0; i < 4; i++)
        {
            Utility.SetNewCount(m_NewCountLabel, i, Singleton<DataManager>.Instance.m_NewCountList[1][i]);
        }
    }

    /// <summary>
    /// Refreshes the info panel from a new tab list for the selected tab; a shorter list is
    /// ignored.
    /// </summary>
    public void UpdateEventTime(List<EventTab> listTabData)
    {
        if (m_CurEvent < listTabData.Count)
        {
            m_Panel.SetInfo(listTabData[m_CurEvent]);
        }
    }

    public override void EndPanel()
    {
        // The stadium panel's connect-event button is updated before the base close runs.
        StadiumPanel.SetConnectEventBtnCommand();
        base.EndPanel();
    }
}
