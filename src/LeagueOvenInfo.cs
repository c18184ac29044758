/*
 * Models and displays league oven slots. LeagueOvenData parses one slot from JSON, including an
 * open_date string split into date and time parts. LeagueOvenInfo is the slot view, where
 * m_SlotBtn is indexed by the numeric slot state and only the current state's button is meant to
 * be visible. SetInfo fills the labels and state and then ticks the timer once. UpdateRestTime,
 * called once per tick, counts down, recomputes the jewel cost to open now, and reports when the
 * oven becomes openable. PressSlotBtn dispatches on the state to a network request or to the buy
 * popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class LeagueOvenData
{
    public int index;
    public int rewardType;
    public int reward;
    public int slotState = 0;
    public ulong remainTimeSec;
    public int openJewel;
    public DateTime openTime;

    public LeagueOvenData(int i)
    {
        index = i;
        slotState = 0;
    }

    public void SetData(JSONNode node)
    {
        index = node["slot_index"].AsInt;
        rewardType = node["reward_type"].AsInt;
        reward = node["reward_id"].AsInt;
        slotState = node["slot_state"].AsInt;
        remainTimeSec = node["open_time"].Asulong;
        openJewel = node["open_jewel"].AsInt;

        string openDate = node["open_date"].Value;
        // open_date must hold a date part and a time part separated by a space, with three '-'
        // numbers and three ':' numbers. Fewer parts throw an index error, and out-of-range values
        // throw from the DateTime constructor.
        List<string> splitDate = Utility.GetSplit<string>(openDate, ' ');
        List<int> dateList = Utility.GetSplit<int>(splitDate[0], '-'); // year mon day
        List<int> timeList = Utility.GetSplit<int>(splitDate[1], ':');
        openTime = new DateTime(dateList[0], dateList[1], dateList[2], timeList[0], timeList[1], timeList[2]);
    }
}

public class LeagueOvenInfo : BaseMonoBehaviour {
    
    [SerializeField]
    UISprite[] m_OvenSprite;
    [SerializeField]
    GameObject[] m_SlotBtn;

    [SerializeField]
    UILabel m_JewelLabel;
    [SerializeField]
    UILabel m_RemainTimeLabel;
    [SerializeField]
    UILabel m_UnlockLabel;
    [SerializeField]
    UILabel[] m_OpenTimeLabel;
    [SerializeField]
    UILabel[] m_OvenNameLabel;

    [HideInInspector]
    public int m_SlotIndex = 0;
    [HideInInspector]
    public int m_SlotState = 0;
    [HideInInspector]
    public int m_CurOpenJewel = 0;
    [HideInInspector]
    public int m_UnlockPrice = 0;
    [HideInInspector]
    public bool m_SelectBuyPanel = false;
    [HideInInspector]
    public long m_RemainTime = 0;
    
    int m_RewardId = 0;
    int m_OpenJewel = 0;
    double m_TotalOpenSec = 0;

    /// <summary>
    /// Every slot button routes to the same handler, which branches on m_SlotState rather than on
    /// which button was pressed.
    /// </summary>
    void Awake()
    {
        for (int i = 0; i < m_SlotBtn.Length; ++i)
        {
            UIEventListener.OnClickEvent(m_SlotBtn[i], PressSlotBtn);
        }
    }

    /// <summary>
    /// The loop stops before the last button, so that one keeps its current visibility. Then the
    /// button for the current state is shown.
    /// </summary>
    void OnEnable()
    {
        for (int i = 0; i < m_SlotBtn.Length - 1; ++i)
        {
            m_SlotBtn[i].SetActive(false);
        }
        m_SlotBtn[m_SlotState].SetActive(true);
    }

    /// <summary>
    /// Same parsing as SetInfo but without touching any UI. A node without slot_index leaves all
    /// fields unchanged. m_CurOpenJewel starts at the full open_jewel until UpdateRestTime
    /// recomputes it.
    /// </summary>
    public void SetInfoOnlyData(JSONNode node)
    {
        if (node["slot_index"] == null)
            return;

        m_SlotIndex = node["slot_index"].AsInt;
        m_RewardId = node["reward_id"].AsInt;
        m_SlotState = node["slot_state"].AsInt;
        m_TotalOpenSec = node["open_time"].AsDouble;
        m_OpenJewel = node["open_jewel"].AsInt;
        m_RemainTime = node["remain_time"].Aslong;
        m_CurOpenJewel = node["open_jewel"].AsInt;
    }

    public void SetInfo(JSONNode node)
    { // 초기 세팅
        if (node["slot_index"] == null)
            return;

        m_SlotIndex = node["slot_index"].AsInt;
        m_RewardId = node["reward_id"].AsInt;
        m_SlotState = node["slot_state"].AsInt;
        // Hides button 0 directly, because ChangeState only hides the button for the previous
        // state.
        m_SlotBtn[0].SetActive(false);
        m_TotalOpenSec = node["open_time"].AsDouble;
        m_OpenJewel = node["open_jewel"].AsInt;
        m_RemainTime = node["remain_time"].Aslong;
        m_CurOpenJewel = node["open_jewel"].AsInt;

        for(int i = 0; i < m_OvenSprite.Length; ++i)
        {
            // Every oven sprite gets the same sprite, taken from reward_type.
            m_OvenSprite[i].spriteName = SpriteName.Oven((OvenType)(byte)node["reward_type"].AsInt);
        }

        for(int i = 0; i < m_OvenNameLabel.Length; ++i)
        {
            m_OvenNameLabel[i].text = string.Format ("{0} {1}", node["reward_grade"].AsInt, Singleton<DataManager>.Instance.GetLanguage("Stadium_UI"));
        }

        for(int i = 0; i < m_OpenTimeLabel.Length; ++i)
        {
            m_OpenTimeLabel[i].text = Utility.castTimeRestLanguage((long)m_TotalOpenSec, false);
        }

        // The first UpdateRestTime already uses up one second of m_RemainTime if the state is
        // Open.
        ChangeState((InventoryState)node["slot_state"].AsInt);
        UpdateRestTime();
    }

    /// <summary>
    /// Does nothing unless the slot is in the Open state. The countdown decrements before checking,
    /// and the method returns true only on the tick that reaches 0 or below and switches the slot
    /// to PosibleOpen.
    /// </summary>
    public bool UpdateRestTime()
    {
        bool money_change = false;
        if (m_SlotState != (int)InventoryState.Open) // 오븐 여는중이 아니면 리턴
            return money_change;

        string rest_time = string.Empty;
        // 타이머 정상 작동시 -1 하면서 끝난다 0으로 초기화 하지 않는다
        m_RemainTime--;
        if (m_RemainTime <= 0)
        {
            // 능력치 열기 과자 오븐 전용.
            ChangeState(InventoryState.PosibleOpen);
            money_change = true;
        }
        else
        {
            if (m_RemainTime < 60) // 60초 이하로는 남은 시간 표기를 HH:MM:SS 로 한다 공간.
                m_RemainTimeLabel.text = Utility.castTimeRestSec(m_RemainTime, false);
            else
                m_RemainTimeLabel.text = Utility.castTimeRestLanguage(m_RemainTime, false);

            // The cost scales linearly with the time left and rounds up. For example, 30 jewels
            // over 3600 seconds with 1800 left gives 15, and with 1799 left gives 14.99, which
            // rounds up to 15.
            m_CurOpenJewel = Mathf.CeilToInt((float)(m_OpenJewel / m_TotalOpenSec * m_RemainTime));
            m_JewelLabel.text = m_CurOpenJewel.ToString();
        }
        return money_change;
    }

    /// <summary>
    /// The state value doubles as the index into m_SlotBtn, so it must be within that array's
    /// length. The old state's button is hidden before m_SlotState is overwritten.
    /// </summary>
    public void ChangeState(InventoryState state)
    {
        m_SlotBtn[m_SlotState].SetActive(false);
        m_SlotBtn[(int)state].SetActive(true);
        m_SlotState = (int)state;
    }

    /// <summary>
    /// Stores the unlock price so the buy popup can read it from this slot, and shows it.
    /// </summary>
    public void SetUnlockJewel(int price)
    {
        m_UnlockPrice = price;
        m_UnlockLabel.text = price.ToString();
    }

    public bool IsEmpty()
    {
        return m_SlotState == (int)InventoryState.Empty;
    }

    public string GetOvenSpriteName()
    {
        return m_OvenSprite[0].spriteName;
    }

    /// <summary>
    /// State 2 asks the server to open, states 1, 3 and 5 open the buy popup with this slot, and
    /// state 4 sends the inventory open request. Any other state value does nothing.
    /// </summary>
    void PressSlotBtn(GameObject go)
    {
        switch (m_SlotState)
        {
            case 2: // 열기 가능 상자
                // 열렸는지 안열렸나 확인이 필요할수도 있다.. 열기 시도 해봄.
                NetworkManager.Instance.StartLeagueOvenOpen(m_SlotIndex);
                break;
            case 1: // 잠겨있는 상자
            case 3:
            case 5: //유료 잠금
                FormationBuyPopupPanel basePanel = SingletonObject<UIManager>.Instance.CreatePanel<FormationBuyPopupPanel>(UIKey.popup_buy_formation);
                if (basePanel)
                {
                    basePanel.Setinfo(this);
                    SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_buy_formation);
                }
                break;
            case 4: // 미확인 상자
                NetworkManager.Instance.OpenInventoryOven(m_SlotIndex); // 열린 루틴을 타야한다.
                break;
        }
    }
}
