/*
 * Shows the previous season's top rankers and the time left until the season reward end date.
 * SetInfo does nothing without a node or an end date. Otherwise it activates the object, fills one
 * name and score label per entry, and stores the seconds left. GetSizeHeight returns 0 until
 * SetInfo has succeeded, so layout code can skip an empty block.
 */
using SimpleJSON;
using System;
using UnityEngine;

public class PrevSeasonRanking : MonoBehaviour
{
    [SerializeField] private UISprite m_Background;
    [SerializeField] private UILabel[] m_RankerName;
    [SerializeField] private UILabel[] m_RankerScore;
    [SerializeField] private UILabel m_SeasonTerm;
    [SerializeField] private GameObject m_DetailBtn;

    private bool m_ExistData;
    public double m_RemainSeasonTime = 0; // 시즌 기간 표기

    void Start()
    {
        UIEventListener.OnClickEvent(m_DetailBtn, PressDetailBtn);
    }

    public void SetInfo(JSONNode node, DateTime serverTime)
    {
        DateTime? seasonEndDate = DataManager.Instance.m_SeasonRwardEndDate;

        if (node == null)
            return;

        if (!seasonEndDate.HasValue)
            return;

        gameObject.SetActive(true);
        m_ExistData = true;

        // The node must not have more entries than m_RankerName and m_RankerScore have labels.
        for (int i = 0; i < node.Count; ++i)
        {
            m_RankerName[i].text = node[i]["nick_name"].Value;
            m_RankerScore[i].text = node[i]["l_point"].Value;
        }

        // An end date three days after serverTime gives 259200 seconds.
        TimeSpan diff = seasonEndDate.Value - serverTime;
        m_RemainSeasonTime = diff.TotalSeconds;
        UpdateRemainLabel(); 
    }

    /// <summary>
    /// Only reformats the stored seconds. This class never decrements the public field.
    /// </summary>
    public void UpdateRemainLabel()
    {
        m_SeasonTerm.text = Utility.castOnlyDayRestLanguage((long)m_RemainSeasonTime, false);
    }

    public float GetSizeHeight()
    {
        float size = 0;

        if (m_ExistData)
            size = m_Background.localSize.y;

        return size;
    }

    /// <summary>
    /// Does nothing if the ranking panel is not found.
    /// </summary>
    void PressDetailBtn(GameObject go)
    {
        RankingPanel panel = SingletonObject<UIManager>.Instance.GetPanel<RankingPanel>(UIKey.popup_ranking);
        if (panel)
            panel.OpenPrevRanking();
    }
}
