/*
 * Turns one event entry from server JSON into up to three reward slots and draws it in a scroll
 * list with buy, reward and done buttons. EventItem_Data parses the node. EventItem.UpdateItem
 * receives that data from the list, and SetInfo shows the button for its state plus each slot's
 * icon, colored amount and rarity frame. Pressing the reward button records the item in a static
 * field and asks NetworkManager for the reward. ChangeButtonStateCommand later switches that
 * recorded item to the done state and refreshes PopupEvent.
 */
using System;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Parsed form of one event. The three reward arrays are parallel, and only the first rewardCount
/// entries are filled.
/// </summary>
public class EventItem_Data
{
    public bool isActive;
    public string title;
    public int item_index;
    public int rewardCount;

    public int event_idx;
    public int event_condition;

    public CostType[] rewardType;
    public string[] rewardChaSprite;
    public string[] rewardText;
    public string[] rewardRareSprite;
    /// <summary>
    /// Also used as the index of the button that EventItem.SetInfo turns on, so it must be a valid
    /// index into m_StateBtn.
    /// </summary>
    public int state;

    public EventItem_Data(int index, JSONNode node)
    {
        item_index = index;

        rewardType = new CostType[3];
        rewardChaSprite = new string[3];
        rewardText = new string[3];
        // Empty by default so gold and jewel slots get no rarity frame; EventItem hides the frame
        // when the name is empty.
        rewardRareSprite = new string[3] { string.Empty, string.Empty, string.Empty };

        rewardCount = 0;

        state = node["status"].AsInt;

        event_idx = node["event_idx"].AsInt;
        event_condition = node["condition"].AsInt;

        JSONNode reward = node["reward"]["id"];
        JSONNode rewardAmount = node["reward"]["amount"];
        title = node["title"].Value;

        // Rewards under key 1 become a gold slot and rewards under key 2 a jewel slot. Both show
        // only the first value of the split string.
        int key = 1;
        if (reward[key.ToString()] != null)
        {
            var rewardArray = Utility.GetSplit<string>((string)reward[key.ToString()]);
            rewardType[rewardCount] = CostType.GOLD;
            rewardChaSprite[rewardCount] = SpriteName.coin;
            rewardText[rewardCount] = rewardArray[0];
            rewardCount++;
        }

        key = 2;
        if (reward[key.ToString()] != null)
        {
            var rewardArray = Utility.GetSplit<string>((string)reward[key.ToString()]);
            rewardType[rewardCount] = CostType.JEWEL;
            rewardChaSprite[rewardCount] = SpriteName.dia;
            rewardText[rewardCount] = rewardArray[0];
            rewardCount++;
        }

        // Key 6 lists cookie ids with matching amounts. The whole list is skipped if the two
        // counts differ, and ids with no cookie data are dropped.
        key = 6;
        if (reward[key.ToString()] != null)
        {
            var reward_array = Utility.GetSplit<ushort>((string)reward[key.ToString()]);
            var amount_array = Utility.GetSplit<string>((string)rewardAmount[key.ToString()]);

            if (amount_array.Count == reward_array.Count)
            {
                for (int i = 0; i < reward_array.Count; ++i)
                {
                    var info = Singleton<DataManager>.Instance.GetCookieData(reward_array[i], 1);
                    if (info == null)
                        continue;

                    string name = SpriteName.cookie(info);
                    rewardRareSprite[rewardCount] = SpriteName.cookie_grade(info.rarity);
                    rewardChaSprite[rewardCount] = name;
                    rewardText[rewardCount] = amount_array[i];
                    rewardType[rewardCount++] = CostType.COOKIE;
                    // Returning once all three slots are full also skips key 13. Example: one gold
                    // slot plus two cookie ids fills slots 1 and 2, the count reaches 3 and
                    // parsing stops.
                    if (rewardChaSprite.Length <= rewardCount)
                        return;
                }
            }
        }

        // Each key 13 value is passed to cookie_grade and shown over the unknown cookie picture,
        // one slot per value.
        key = 13;
        if (reward[key.ToString()] != null)
        {
            var reward_array = Utility.GetSplit<int>((string)reward[key.ToString()]);
            var amount_array = Utility.GetSplit<string>((string)rewardAmount[key.ToString()]);

            if (amount_array.Count == reward_array.Count)
            {
                for (int i = 0; i < reward_array.Count; ++i)
                {
                    rewardChaSprite[rewardCount] = SpriteName.unknown_cookie;
                    rewardRareSprite[rewardCount] = SpriteName.cookie_grade(reward_array[i]);
                    rewardText[rewardCount] = amount_array[i];
                    rewardType[rewardCount++] = CostType.COOKIE;
                    if (rewardChaSprite.Length <= rewardCount)
                        return;
                }
            }
        }
    }

    public void setState(int state)
    {
        this.state = state;
        // Moving to state 1 also calls StadiumPanel.IncrementNewCountCommand.
        if(state  == 1)
            StadiumPanel.IncrementNewCountCommand(1, 1);
    }
}

public class EventItem : BaseScrollItem
{
    [SerializeField]
    UILabel m_Title;
    [SerializeField]
    UISprite[] m_RewardChaSprite; // 보상 이미지
    [SerializeField]
    UILabel[] m_RewardText; // 카트리지 갯수
    [SerializeField]
    UISprite[] m_RewardRareSprite; // 카드에박힌 원형
    [SerializeField]
    GameObject[] m_StateBtn;

    /// <summary>
    /// The item whose reward button was pressed last. It is set in OnPressReward and cleared by
    /// ChangeButtonStateCommand.
    /// </summary>
    static EventItem m_item;

    public bool m_isActive;

    public int m_State;
    public int m_EventCondition;

    private int m_RewardCount;
    private int m_EventIdx;

    EventItem_Data m_InfoScript;

    /// <summary>
    /// Does nothing unless OnPressReward has recorded an item, and clears that item after one use,
    /// so a repeated call does not touch it a second time.
    /// </summary>
    public static void ChangeButtonStateCommand()
    {
        if (m_item == null)
            return;

        m_item.ChangeButtonState();
        var popupEvent = SingletonObject<UIManager>.Instance.GetPanel<PopupEvent>(UIKey.popup_Event);
        if (popupEvent)
        {
            popupEvent.CountGetRewardState();
            // m_InfoIndex, filled in SetInfo from item_index, tells the popup which entry to
            // update.
            popupEvent.UpdateEventData(m_item.m_InfoIndex);
        }
        m_item = null;
    }

    public override void UpdateItem(object item)
    {
        EventItem_Data data = item as EventItem_Data;
        if (data != null)
        {
            SetInfo(data);
            // Kept so that ChangeButtonState can write the done state back into the data object as
            // well as into this view.
            m_InfoScript = data;
        }
        else
        {
            Debug.LogError("event_Item_Data 타입이 아닙니다.");
        }
    }

    void Awake()
    {
        m_isActive = false;

        // Button 0 sends the player to the jewel shop and button 1 claims the reward; button 2
        // gets no handler here.
        UIEventListener.OnClickEvent(m_StateBtn[0], OnPressBuy);
        UIEventListener.OnClickEvent(m_StateBtn[1], OnPressReward);
    }

    public void SetInfo(EventItem_Data data)
    {
        // 상태 버튼 끄기
        for (int i = 0; i < m_StateBtn.Length; ++i)
            m_StateBtn[i].SetActive(false);

        // 해당 상태의 버튼만 켜기
        m_StateBtn[data.state].SetActive(true);

        // 이벤트 번호
        m_InfoIndex = data.item_index;

        // 타이틀 변경
        m_Title.text = data.title;

        // 보상 갯수
        m_RewardCount = data.rewardCount;

        // 지급 번호
        m_EventIdx = data.event_idx;

        //이벤트 조건
        m_EventCondition = data.event_condition;

        m_State = data.state;

        // 리워드 설정
        string hexa = string.Empty;
        // Each color string is an NGUI label color tag wrapped around the amount.
        for (int i = 0; i < data.rewardCount; i++)
        {
            switch (data.rewardType[i])
            {
                case CostType.GOLD:
                {
                    hexa = "[DA7000]{0}[-]";
                }
                    break;
                case CostType.JEWEL:
                {
                    hexa = "[007CD4]{0}[-]";
                }
                    break;
                case CostType.COOKIE:
                {
                    // Cookie pictures come from the cha_UI atlas, which is loaded onto the sprite
                    // before its name is set below.
                    SingletonObject<ResourceManager>.Instance.LoadAtlas(data.rewardChaSprite[i], m_RewardChaSprite[i], AtlasType.cha_UI);
                    m_RewardChaSprite[i].width = 50;
                    hexa = "[924C37]{0}[-]";
                }
                    break;
            }
            m_RewardChaSprite[i].spriteName = data.rewardChaSprite[i];
            m_RewardChaSprite[i].gameObject.SetActive(true);
            m_RewardText[i].text = string.Format(hexa, data.rewardText[i]);
            m_RewardText[i].gameObject.SetActive(true);
            if (!string.IsNullOrEmpty(data.rewardRareSprite[i]))
            {
                m_RewardRareSprite[i].spriteName = data.rewardRareSprite[i];
                m_RewardRareSprite[i].gameObject.SetActive(true);
            }
            else
            {
                m_RewardRareSprite[i].gameObject.SetActive(false);
            }
        }
        // Slots past rewardCount are hidden, so m_RewardText and m_RewardRareSprite must be at
        // least as long as m_RewardChaSprite.
        for (int i = data.rewardCount; i < m_RewardChaSprite.Length; i++)
        {
            m_RewardChaSprite[i].gameObject.SetActive(false);
            m_RewardText[i].gameObject.SetActive(false);
            m_RewardRareSprite[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 보상받기 버튼 누름
    /// </summary>
    /// <param name="go"></param>
    private void OnPressReward(GameObject go)
    {
        m_item = this;
        Singleton<NetworkManager>.Instance.GetEventReward(m_EventIdx);
    }

    /// <summary>
    /// 구매하기 버튼 누름
    /// </summary>
    /// <param name="go"></param>
    private void OnPressBuy(GameObject go)
    {
        SingletonObject<SystemManager>.Instance.GotoShopJewel();
    }

    /// <summary>
    /// Shows only button 2 and records state 2 both in this item and in its data.
    /// </summary>
    public void ChangeButtonState()
    {
        for (int i = 0; i < m_StateBtn.Length; ++i)
            m_StateBtn[i].SetActive(false);
        m_StateBtn[2].SetActive(true);
        m_State = 2;
        if(m_InfoScript != null)
            m_InfoScript.state = 2;
    }
}
