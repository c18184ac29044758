/*
 * Gift box popup with two views switched by ChangeView: view 1 is an infinite scroll of mail gifts
 * filled by SetInfoGiftBox, and view 0 is a grid of league oven slots built by SetInfoLeagueOven.
 * OpenMailBox and OpenGiftBox request data from the network only while their fetch flag is unset.
 * SetInfoGiftBox and SetInfoLeagueOven set those flags, and EndPanel clears them, so the next open
 * asks the server again. A one-second coroutine ticks the gift timers and the timer of
 * m_OpeningOven, the slot being opened. Badge counts live in row 0 of the data manager's new-count
 * list.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupGiftbox : PopupBase
{
    [SerializeField]
    public InfScrollView m_ScrollView;

    [SerializeField]
    private UIScrollView m_LeagueOvenScroll;

    [SerializeField]
    private UILabel m_EmptyPresent;

    [SerializeField]
    private GameObject m_EventOven;

    [SerializeField]
    private GameObject m_EventOvenBtn;

    [SerializeField]
    private GameObject m_LeagueOvenBtn;

    /// <summary>
    /// Replaced by a new empty list in Awake, then grown with instantiated slot objects up to the
    /// largest max seen.
    /// </summary>
    [SerializeField]
    private List<LeagueOvenInfo> m_LeagueOven;

    [SerializeField]
    private UIToggle[] m_Toggle;

    [SerializeField]
    private UISprite m_MailCheckMarkBtn;

    /// <summary>
    /// Last view passed to ChangeView; ShowPanel restores it.
    /// </summary>
    [HideInInspector]
    public int m_preView;

    [HideInInspector]
    public LeagueOvenInfo m_OpeningOven;

    /// <summary>
    /// Popup whose gift was clicked last; RemoveGiftInfoCommand uses it once and then clears it.
    /// </summary>
    private static PopupGiftbox m_item;

    private bool m_isGetMail;

    private bool m_isGetLeagueOven;

    /// <summary>
    /// Position in m_GiftList of the last clicked gift, set to -1 after a removal.
    /// </summary>
    private int m_SelectIndex;

    /// <summary>
    /// Unlocked slot count, clamped to max; UpdateSlotPrice raises it by one.
    /// </summary>
    private int m_OpenSlotCount;

    private int m_GiftCount;

    /// <summary>
    /// Number of slots filled from server data, at most max; the slot state loops run only over
    /// these.
    /// </summary>
    private int m_LeagueOvenCount;

    private int m_MaxSlotCount;

    private List<Gift_Data> m_GiftList;

    private List<LeagueOvenData> m_OvenList;

    /// <summary>
    /// Unlock price per locked slot index, taken from openPrice.
    /// </summary>
    private Dictionary<int, int> m_OpenPriceDic;

    public UILabel[] m_NewCountLabel;

    /// <summary>
    /// Removes the clicked gift from the popup recorded by ClickViewItem, then forgets that popup,
    /// so a second call does nothing.
    /// </summary>
    public static void RemoveGiftInfoCommand()
    {
        if (!(m_item == null))
        {
            m_item.RemoveGiftInfo();
            m_item = null;
        }
    }

    /// <summary>
    /// Row 0 counterpart of the event popup's command: adds value to badge index and refreshes the
    /// labels of a live popup.
    /// </summary>
    public static void IncrementNewCountCommand(int index, int value = 1)
    {
        DataManager instance = Singleton<DataManager>.Instance;
        int[] list = instance.m_NewCountList[0];
        list[index] += value;

        PopupGiftbox panel = SingletonObject<UIManager>.Instance.GetPanel<PopupGiftbox>(UIKey.popup_giftbox);
        if (panel)
        {
            panel.UpdateNewCount();
        }
    }

    /// <summary>
    /// Overwrites the row 0 entry; the default value is 1.
    /// </summary>
    public static void SetNewCountCommand(int index, int value = 1)
    {
        DataManager instance = Singleton<DataManager>.Instance;
        instance.m_NewCountList[0][index] = value;
        PopupGiftbox panel = SingletonObject<UIManager>.Instance.GetPanel<PopupGiftbox>(UIKey.popup_giftbox);
        if (panel)
        {
            panel.UpdateNewCount();
        }
    }

    private void Awake()
    {
        // Pre-creates ten gift entries numbered 0 to 9 and registers the scroll callbacks before
        // Init.
        m_GiftCount = 0;
        m_GiftList = new List<Gift_Data>();
        for (int i = 0; i < 10; i++)
        {
            m_GiftList.Add(new Gift_Data(i));
        }

        m_OvenList = new List<LeagueOvenData>();
        m_LeagueOven = new List<LeagueOvenInfo>();
        m_OpenPriceDic = new Dictionary<int, int>();
        UIEventListener.OnClickEvent(m_EventOvenBtn, PressMaillBtn);
        UIEventListener.OnClickEvent(m_LeagueOvenBtn, PressLeagueBtn);
        m_ScrollView.OnCreateItemObject = OnCreateObject;
        m_ScrollView.OnGetItemInfo = OnGetItemInfo;
        m_ScrollView.ClickItem = ClickViewItem;
        if (!m_ScrollView.Init())
        {
            m_ScrollView = null;
        }
    }

    public override void EndPanel()
    {
        base.EndPanel();
        // When AccountManager.m_isPressGiftBoxBtn is set, it is cleared and the start UI opens
        // after the close.
        if (AccountManager.m_isPressGiftBoxBtn)
        {
            AccountManager.m_isPressGiftBoxBtn = false;
            SingletonObject<SystemManager>.Instance.OpenStartUI();
        }

        m_isGetMail = false;
        m_isGetLeagueOven = false;
    }

    private GameObject OnCreateObject()
    {
        return SingletonObject<UIManager>.Instance.InstantiateItem("Gift_info");
    }

    /// <summary>
    /// Hides the clicked gift at once and records this popup and the index for
    /// RemoveGiftInfoCommand.
    /// </summary>
    private void ClickViewItem(int info_index)
    {
        if (info_index < m_GiftList.Count)
        {
            m_SelectIndex = info_index;
            m_GiftList[info_index].isActive = false;
            m_item = this;
        }
    }

    /// <summary>
    /// Removes the selected gift and renumbers info_index to match list positions, so removing 1
    /// from 0, 1, 2 leaves 0, 1. It then reopens the scroll and switches to the mail view.
    /// </summary>
    public void RemoveGiftInfo()
    {
        if (m_SelectIndex < 0)
        {
            return;
        }

        m_GiftList.RemoveAt(m_SelectIndex);
        for (int i = 0; i < m_GiftList.Count; i++)
        {
            m_GiftList[i].info_index = i;
        }

        m_ScrollView.OpenScroll(0, 9999);
        m_SelectIndex = -1;
        ChangeView(1);
    }

    /// <summary>
    /// Inactive gifts come back as null, the same as indexes past the end.
    /// </summary>
    private object OnGetItemInfo(int index)
    {
        Gift_Data result = null;
        if (index < m_GiftList.Count)
        {
            result = m_GiftList[index];
            if (!result.isActive)
            {
                result = null;
            }
        }

        return result;
    }

    public override void ShowPanel(System.Action action)
    {
        base.ShowPanel(action);
        // The coroutine is started by name, so StopCoroutine with the same string ends a running
        // copy before a new one starts.
        StopCoroutine("StartUpdateRestTime");
        StartCoroutine("StartUpdateRestTime");
        ChangeView(m_preView);
    }

    /// <summary>
    /// Same as ShowPanel, except it always opens the mail view.
    /// </summary>
    public void ShowMailBoxPanel(System.Action action = null)
    {
        base.ShowPanel(action);
        StopCoroutine("StartUpdateRestTime");
        StartCoroutine("StartUpdateRestTime");
        ChangeView(1);
    }

    /// <summary>
    /// Grows the data entries and slot objects to max and never shrinks them. New slots go in a
    /// three-column grid: slot 4 sits at x 0, y -60, since 4 % 3 = 1 gives -205 + 205 and 4 / 3 = 1
    /// gives 220 - 280. Each node entry is then applied, and the number of empty slots is stored in
    /// AccountManager.
    /// </summary>
    public void SetInfoLeagueOven(JSONNode node, JSONNode openPrice, int open_count, int max)
    {
        m_MaxSlotCount = max;
        m_OpenSlotCount = ((open_count < max) ? open_count : max);
        m_LeagueOvenCount = ((node.Count < max) ? node.Count : max);
        if (m_OvenList.Count < max)
        {
            for (int i = m_OvenList.Count; i < max; i++)
            {
                m_OvenList.Add(new LeagueOvenData(i));
            }
        }

        if (m_LeagueOven.Count < max)
        {
            GameObject gameObject;
            LeagueOvenInfo item;
            for (int j = m_LeagueOven.Count; j < max; j++)
            {
                gameObject = SingletonObject<UIManager>.Instance.InstantiateItem("league_oven");
                Utility.RemoveCloneByName(gameObject);
                Utility.MoveChildObject(m_LeagueOvenScroll.transform, gameObject.transform, true, true);
                gameObject.transform.localScale = Vector3.one * 1.5f;
                gameObject.transform.localPosition = new Vector3(-205f + j % 3 * 205, 220 - j / 3 * 280, 0f);
                gameObject.SetActive(true);
                item = gameObject.GetComponent<LeagueOvenInfo>();
                m_LeagueOven.Add(item);
            }
        }

        // Set when any slot has state 3; the last such slot becomes the opening oven.
        bool flag = false;
        int num = 0;
        for (int k = 0; k < node.Count && k < max; k++)
        {
            m_LeagueOven[k].SetInfo(node[k]);
            if (m_LeagueOven[k].m_SlotState == 3)
            {
                flag = true;
                SetOpeingOven(m_LeagueOven[k]);
            }
            else if (m_LeagueOven[k].m_SlotState == 4)
            {
                IncrementNewCountCommand(0);
                StadiumPanel.IncrementNewCountCommand(0);
            }

            if (m_LeagueOven[k].IsEmpty())
            {
                num++;
            }
        }

        // With no state 3 slot, the opening oven and AccountManager's timer are cleared, and state
        // 1 slots become StartOpen.
        if (!flag)
        {
            ChangeImposibleToStartOpen();
            AccountManager.m_OpeningOvenTime = null;
        }

        AccountManager.emptySlotCount = num;
        // Locked slots from open_count up store their own price, but all display the price at
        // open_count, the next slot to unlock: with open_count 2, slots 2 to max-1 all show slot
        // 2's price.
        if (m_OpenPriceDic.Count + open_count < max)
        {
            for (int l = open_count; l < max && l < m_LeagueOven.Count; l++)
            {
                m_OpenPriceDic.Add(l, openPrice[l]["price"].AsInt);
                m_LeagueOven[l].SetUnlockJewel(openPrice[open_count]["price"].AsInt);
                m_LeagueOven[l].ChangeState(InventoryState.Lock);
            }
        }

        m_EmptyPresent.SetActive(false);
        m_isGetLeagueOven = true;
    }

    /// <summary>
    /// Grows the gift list to node.Count, writes each node entry into the matching position, and
    /// deactivates the entries beyond it: 3 gifts with 10 entries leave entries 3 to 9 hidden. A
    /// null node keeps the old data but still reopens the scroll with the previous count.
    /// </summary>
    public void SetInfoGiftBox(JSONNode node)
    {
        if (node != null)
        {
            m_GiftCount = node.Count;
            if (m_GiftList.Count < node.Count)
            {
                // New entries continue the numbering from the old count: with 10 entries and 12
                // gifts, j runs 0 to 1 and adds entries 10 and 11.
                for (int i = m_GiftList.Count, j = 0; j < node.Count - i; j++)
                {
                    m_GiftList.Add(new Gift_Data(j + i));
                }
            }

            for (int k = 0; k < node.Count; k++)
            {
                m_GiftList[k].SetInfo(node[k]);
            }

            for (int l = node.Count; l < m_GiftList.Count; l++)
            {
                m_GiftList[l].SetIsActive(false);
            }
        }

        m_ScrollView.OpenScroll(0, m_GiftCount);
        m_EmptyPresent.SetActive(emptyPresent());
        m_isGetMail = true;
    }

    /// <summary>
    /// Runs until stopped. Each second it ticks every gift timer, redraws the gift scroll every 60
    /// ticks, and pushes the opening oven's current jewel price to an open buy popup. When the
    /// oven's UpdateRestTime returns true, it releases the other slots and closes that popup.
    /// </summary>
    private IEnumerator StartUpdateRestTime()
    {
        WaitForSeconds wait = new WaitForSeconds(1f);
        int waitCount = 0;
        while (true)
        {
            for (int i = 0; i < m_GiftList.Count; i++)
            {
                m_GiftList[i].UpdateRestTime();
            }

            // waitCount reaches 60 on the 61st pass, so the first redraw comes about a minute
            // after the start.
            if (waitCount >= 60)
            {
                m_ScrollView.UpdateCurScrollView(m_GiftList.Count, false);
                waitCount = 0;
            }

            if (m_OpeningOven)
            {
                if (m_OpeningOven.m_SelectBuyPanel)
                {
                    FormationBuyPopupPanel panel = SingletonObject<UIManager>.Instance.GetPanel<FormationBuyPopupPanel>(UIKey.popup_buy_formation);
                    if (panel)
                    {
                        panel.UpdateBuyPrice(m_OpeningOven.m_CurOpenJewel);
                    }
                }

                if (m_OpeningOven.UpdateRestTime())
                {
                    ChangeImposibleToStartOpen();
                    FormationBuyPopupPanel panel2 = SingletonObject<UIManager>.Instance.GetPanel<FormationBuyPopupPanel>(UIKey.popup_buy_formation);
                    if (panel2)
                    {
                        panel2.EndPanel();
                    }
                }
            }

            waitCount++;
            yield return wait;
        }
    }

    /// <summary>
    /// Marks slot index as opening with the server's remaining time and makes it the opening oven.
    /// Every other filled slot in state 2 then becomes ImposibleOpen, even when index is out of
    /// range and the first part is skipped.
    /// </summary>
    public void StartOpenState(JSONNode node)
    {
        int getSlotIndex = node["index"].AsInt;
        if (getSlotIndex < m_LeagueOven.Count)
        {
            ChangeSlotState(getSlotIndex, InventoryState.Opening);
            m_LeagueOven[getSlotIndex].m_RemainTime = node["remain_time"].Aslong;
            SetOpeingOven(m_LeagueOven[getSlotIndex]);
            m_LeagueOven[getSlotIndex].UpdateRestTime();
        }

        for (int i = 0; i < m_LeagueOvenCount; i++)
        {
            if (i != getSlotIndex && m_LeagueOven[i].m_SlotState == 2)
            {
                ChangeSlotState(i, InventoryState.ImposibleOpen);
            }
        }
    }

    /// <summary>
    /// Copies the opening oven's remaining time and slot index into AccountManager statics.
    /// </summary>
    private void SetOpeingOven(LeagueOvenInfo open)
    {
        m_OpeningOven = open;
        AccountManager.m_OpeningOvenTime = m_OpeningOven.m_RemainTime;
        AccountManager.m_OpeningOvenIndex = m_OpeningOven.m_SlotIndex;
    }

    /// <summary>
    /// Counts the newly unlocked slot, then shows the next unlock price on the slots still locked.
    /// For example, 3 open of 6 becomes 4, and slots 4 and 5 show the price stored under key 4,
    /// which must exist in m_OpenPriceDic.
    /// </summary>
    public void UpdateSlotPrice()
    {
        m_OpenSlotCount++;
        for (int i = m_OpenSlotCount; i < m_MaxSlotCount; i++)
        {
            m_LeagueOven[i].SetUnlockJewel(m_OpenPriceDic[m_OpenSlotCount]);
        }
    }

    public void ChangeSlotState(int index, InventoryState state)
    {
        // An out-of-range index is ignored.
        if (m_LeagueOven.Count <= index)
        {
            return;
        }

        m_LeagueOven[index].ChangeState(state);
    }

    public int GetSlotState(int index)
    {
        // Returns -1 for an index with no slot object.
        if (m_LeagueOven.Count <= index)
        {
            return -1;
        }

        return m_LeagueOven[index].m_SlotState;
    }

    public void OpenMailBox()
    {
        // Mail is fetched only if none has arrived since the last close; the view switches at
        // once, before any reply.
        if (!m_isGetMail)
        {
            Singleton<NetworkManager>.Instance.getMailList();
        }

        SetActive(true);
        ChangeView(1);
    }

    public void OpenGiftBox()
    {
        if (!m_isGetLeagueOven)
        {
            Singleton<NetworkManager>.Instance.GetInventory();
        }

        SetActive(true);
        ChangeView(0);
    }

    public void ChangeView(int view)
    {
        // Shows only the chosen view's content and toggle; the empty-mail label appears only in
        // view 1 when no gift is active.
        m_preView = view;
        m_LeagueOvenScroll.SetActive(view == 0);
        m_ScrollView.SetActive(view == 1);
        m_EmptyPresent.SetActive(emptyPresent() && view == 1);
        m_Toggle[0].value = (view == 0);
        m_Toggle[1].value = (view == 1);
    }

    /// <summary>
    /// Clears the opening oven and turns every filled slot in state 1 into StartOpen.
    /// </summary>
    public void ChangeImposibleToStartOpen()
    {
        m_OpeningOven = null;
        for (int i = 0; i < m_LeagueOvenCount; i++)
        {
            if (m_LeagueOven[i].m_SlotState == 1)
            {
                ChangeSlotState(i, InventoryState.StartOpen);
            }
        }
    }

    /// <summary>
    /// True when any filled slot has state 3.
    /// </summary>
    public bool IsOpening()
    {
        bool result = false;
        for (int i = 0; i < m_LeagueOvenCount; i++)
        {
            if (m_LeagueOven[i].m_SlotState == 3)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// True only when the list is non-empty and no entry is active; an empty list yields false, so
    /// the empty label stays hidden.
    /// </summary>
    private bool emptyPresent()
    {
        bool result = !(m_GiftList.Count == 0);
        for (int i = 0; i < m_GiftList.Count; i++)
        {
            if (m_GiftList[i].isActive)
            {
                result = false;
                break;
            }
        }

        return result;
    }

    private void PressMaillBtn(GameObject go)
    {
        OpenMailBox();
    }

    private void PressLeagueBtn(GameObject go)
    {
        OpenGiftBox();
    }

    public int GetNewCount(GiftBoxSpot index)
    {
        // The GiftBoxSpot value is used directly as the index into row 0.
        return Singleton<DataManager>.Instance.m_NewCountList[0][(int)index];
    }

    public void UpdateNewCount()
    {
        // Refreshes two labels from the first two entries of row 0.
        for (int i = 0; i < 2; i++)
        {
            Utility.SetNewCount(m_NewCountLabel, i, Singleton<DataManager>.Instance.m_NewCountList[0][i]);
        }
    }
}
