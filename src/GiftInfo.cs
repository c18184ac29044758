/*
 * Gift_Data holds one mail gift read from a JSON node, and GiftInfo is the scroll row that shows
 * it and asks the server to open it. Gift_Data.SetInfo fills the fields, picks the oven and sender
 * sprites, and runs UpdateRestTime once. UpdateRestTime counts remain_time down by one on each
 * call and splits the formatted remaining time into the integer list RestTime. The scroll view
 * passes the object to GiftInfo.UpdateItem, which copies it into labels and sprites. That copy
 * indexes RestTime[0] to RestTime[2], so the data must already hold a RestTime with at least three
 * parts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class Gift_Data
{
    public bool isActive = false;
    public int info_index = 0;
    public UInt64 mail_idx = 0;
    public string oven_sprite = "";
    public string sender_sprite = "";
    public int sender_width = 0;
    public int sender_height = 0;
    public int reward = 0;
    public string title_id = "";
    public string content_id = "";
    public string create_date = "";
    public int recv_type = 1;
    public Int64 remain_time = 0;
    public List<int> RestTime = null;

    /// <summary>
    /// Set by SetInfo to create_date plus 15 days.
    /// </summary>
    private DateTime Finish_date;

    public Gift_Data(int index)
    {
        this.info_index = index;
    }

    /// <summary>
    /// Marks the gift active before parsing, so UpdateRestTime at the end does not return early.
    /// </summary>
    public void SetInfo(JSONNode node)
    {
        isActive = true;
        mail_idx = node["mail_idx"].Asulong;
        reward = node["reward_oven_id"].AsInt;
        remain_time = node["remain_time"].Aslong;
        title_id = node["title_key"].Value;
        content_id = node["title_key"].Value;
        create_date = node["create_date"].Value;
        recv_type = node["recv_type"].AsInt;
        sender_sprite = SpriteName.MailSender(node["send_id"].AsInt, out sender_width, out sender_height);

        // recv_type 이 0일경우 이벤트 과자 오븐으로 변경한다.
        if(recv_type == 0)
            oven_sprite = SpriteName.Oven(OvenType.Event);
        else
            oven_sprite = SpriteName.Oven((OvenType)reward);

        // A create_date that reads as day 0 plus 15 days would be day 15 here.
        DateTime changeDate = node["create_date"].AsDateTime;
        Finish_date = changeDate.AddDays(15);
        UpdateRestTime();
    }

    public void UpdateRestTime()
    {
        // A gift that has been deactivated stays frozen and keeps its last RestTime.
        if(!isActive)
            return;

        string RestTime_ = string.Empty;
        // Deactivates the gift once the count has gone below zero and clamps it back to 0.
        if (remain_time < 0)
        {
            isActive = false;
            remain_time = 0;
        }
        else if (remain_time < 60) // 60초 이하로는 남은 시간 표기를 안한다 리소스+공간.
            RestTime_ = Utility.castTimeRestDay(60);
        else
            RestTime_ = Utility.castTimeRestDay(remain_time);
        RestTime = Utility.GetSplit<int>(RestTime_, ':');
        // Decrements after formatting, so the text shows the value from before this tick. Starting
        // from 0, one call shows 60 and leaves -1, and the next call deactivates the gift.
        remain_time--;
    }

    public void SetIsActive(bool b)
    {
        this.isActive = b;
    }
}

public class GiftInfo : BaseScrollItem
{
    [SerializeField] private UILabel m_Title;
    [SerializeField] private UILabel m_Content;
    [SerializeField] private UILabel m_FinishDate;
    [SerializeField] private UISprite m_OvenSprite;
    [SerializeField] private UISprite m_Sender;
    [SerializeField] private GameObject m_GetBtn;

    private UInt64 m_MailIdx = 0;
    private int m_RewardOvenId = 0;
    private Int64 m_RemainTime = 0;
    private string m_CreateDate;

    /// <summary>
    /// Items that are not Gift_Data are logged and ignored, which leaves the row's previous
    /// contents on screen.
    /// </summary>
    public override void UpdateItem(object item)
    {
        Gift_Data data = item as Gift_Data;
        if(data == null)
        {
            Debug.LogError("타입이 맞지 않습니다.");
            return;
        }
        SetInfo(data);
    }

    private void SetInfo(Gift_Data data)
    {
        this.m_MailIdx = data.mail_idx;
        // m_InfoIndex is declared on the base class and is the value that pressGetBtn later passes
        // to ClickItem.
        this.m_InfoIndex = data.info_index;
        this.m_RemainTime = data.remain_time;
        this.m_RewardOvenId = data.reward;
        m_Sender.spriteName = data.sender_sprite;
        m_Sender.width = data.sender_width;
        m_Sender.height = data.sender_height;
        m_OvenSprite.spriteName = data.oven_sprite;
        m_Title.text = data.title_id;
        m_Content.text = data.content_id;
        // Joins the "last_time" language text with the "date" language format, filled from the
        // first three RestTime values.
        m_FinishDate.text = string.Format("{0} {1}" ,Singleton<DataManager>.Instance.GetLanguage("last_time"), String.Format(Singleton<DataManager>.Instance.GetLanguage("date"), data.RestTime[0], data.RestTime[1], data.RestTime[2]));

    }

    void Start()
    {
        UIEventListener.OnClickEvent(m_GetBtn, pressGetBtn);
    }

    /// <summary>
    /// Sends the open request for this row's mail index, then reports the row index to the base
    /// class's click handling.
    /// </summary>
    void pressGetBtn(GameObject go)
    {
        NetworkManager.Instance.openPresentOven(m_MailIdx);
        this.ClickItem(this.m_InfoIndex);
    }
}
