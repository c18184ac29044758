/*
 * Shows season rank rewards and a countdown to the season's end. SetInfo fills the items from the
 * keys of a JSON object, each key a rank range joined by '_', then calls ShowPanel. ShowPanel
 * refills the items from DataManager's season reward list and copies the remaining seconds from
 * the ranking panel when one is available. It then writes the term label. Update takes 60 seconds
 * off the remaining time once more than a minute of frame time has passed, then redraws the label.
 */
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using UnityEngine;

public class PopupRankReward : PopupBase
{
    [SerializeField]
    private RankRewardItem[] m_item;
    [SerializeField]
    private UILabel m_Term;
    [SerializeField]
    private GameObject m_okBtn;

    private double m_RemainSeasonTime;
    private float m_deltaTime;

    protected override void Start()
    {
        base.Start();

        UIEventListener.OnClickEvent(m_okBtn, PressCloseBtn);
    }

    public void SetInfo(SimpleJSON.JSONNode node)
    {
        if (node == null)
        {
            SingletonObject<UIManager>.Instance.OpenNoticePopupPanel("season_info_not_exist");
            return;
        }

        m_deltaTime = 0;

        var objNode = node.AsObject;
        Dictionary<string, SimpleJSON.JSONNode>.KeyCollection keys = objNode.Keys;

        Dictionary<string, SimpleJSON.JSONNode>.KeyCollection.Enumerator iter = keys.GetEnumerator();
        // Stops at whichever runs out first, keys or items. Example: key "4_10" shows "4 ~ 10",
        // and key "1_1" shows just "1".
        for (int i = 0; iter.MoveNext() && i < m_item.Length; i++)
        {
            string range = iter.Current;
            string[] ranges = Utility.GetSplit(range, '_');

            string nameRange;
            if (ranges[0] == ranges[1])
            {
                nameRange = ranges[0];
            }
            else
            {
                nameRange = string.Format("{0} ~ {1}", ranges[0], ranges[1]);
            }

            m_item[i].SetInfo(node[range], nameRange);
        }

        UpdateTermLabel();
        // ShowPanel sets the items again from DataManager's list. For every index that list
        // covers, its data replaces what was just filled from the JSON.
        ShowPanel();
    }

    public override void ShowPanel(System.Action action = null)
    {
        List<SeasonReward> list = Singleton<DataManager>.Instance.m_ListSeasonReward;
        var rewardEndDate = Singleton<DataManager>.Instance.m_SeasonRwardEndDate;

        // Without an end date, base.ShowPanel is never reached and the popup does not open.
        if (rewardEndDate == null)
        {
            return;
        }

        /*서버시간과 타이머 싱크를 맞추기 위한 유닛*/
        RankingPanel rankPanel = SingletonObject<UIManager>.Instance.GetPanel<RankingPanel>(UIKey.popup_ranking);
        if (rankPanel)
        {
            m_RemainSeasonTime = rankPanel.GetRemainSeasonTime();
        }

        for (int i = 0; i < list.Count && i < m_item.Length; i++)
        {
            m_item[i].SetInfo(list[i]);
        }

        // The date is written as month/day/year in the invariant culture and split on '/'.
        var endTime = rewardEndDate.Value.ToLocalTime().ToString("M/d/yyyy", CultureInfo.InvariantCulture);
        var times = Utility.GetSplit(endTime, '/');
        // Reorders the month, day and year parts into year-month-day without zero padding.
        // UpdateTermLabel right after replaces this text with the countdown.
        m_Term.text = string.Format("{0}-{1}-{2} {3} {4}",
            times[2], times[0], times[1], rewardEndDate.Value.ToLocalTime().ToLongTimeString(), Singleton<DataManager>.Instance.GetLanguage("until"));

        UpdateTermLabel();

        base.ShowPanel(action);
    }

    void Update()
    {
        // The check runs before this frame's time is added. Each pass removes exactly 60 seconds,
        // whatever the overshoot above 60.
        if (60f < m_deltaTime)
        {
            m_RemainSeasonTime -= 60d;
            UpdateTermLabel();
            m_deltaTime = 0;
        }

        m_deltaTime += Time.deltaTime;
    }

    /*남은 시간 카운팅으로 갱신*/
    private void UpdateTermLabel()
    {
        // The cast to long drops fractional seconds.
        m_Term.text = Utility.castOnlyDayRestLanguage((long)m_RemainSeasonTime, false);
    }

    protected override void PressCloseBtn(GameObject go)
    {
        base.PressCloseBtn(go);
    }
}
