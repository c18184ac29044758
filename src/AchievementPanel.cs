/*
 * Shows the achievement list in a scroll view: ShowPanel resets the scroll, Init creates any
 * missing list items, and UpdateItemResult decides which missions to show, with their star counts
 * and order, then binds them to the items. Mission data comes from DataManager and progress from
 * AchievementMgr. The number of missions that are complete but not yet claimed is reported through
 * StadiumPanel under key 2. Items are kept between openings and only added to, and any surplus
 * ones are hidden.
 */
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 업적 패널
/// </summary>
public class AchievementPanel : BasePanel
{
    [SerializeField]
    private UIScrollView m_ScrollView;
    [SerializeField]
    private GameObject m_CloseBtn;

    /// <summary>
    /// Missions in display order, rebuilt by each UpdateItemResult; entry i is shown by
    /// m_ScrollItem[i].
    /// </summary>
    private List<missionInfo> m_MissionInfoList;
    private List<AchievementItem> m_ScrollItem;

    private void Awake()
    {
        UIEventListener.OnClickEvent(m_CloseBtn, PressCloseBtn);

        m_MissionInfoList = new List<missionInfo>();
        m_ScrollItem = new List<AchievementItem>();
    }

    public void Init()
    {
        /// <summary> 아이템 표시 </summary>
        GameObject item = null;
        // Starts at the current item count, so reopening the panel only creates items for missions
        // beyond those already made.
        for (int i = m_ScrollItem.Count; i < Singleton<DataManager>.Instance.MissionInfo.Count; i++)
        {
            item = SingletonObject<UIManager>.Instance.InstantiateItem("achieve_info");
            Utility.RemoveCloneByName(item);

            Utility.MoveChildObject(m_ScrollView.transform, item.transform, true, true);
            // Items are stacked 230 units apart starting at y = 408: i = 0 sits at 408, i = 1 at
            // 178, i = 2 at -52.
            item.transform.localPosition = Vector3.up * (408 - 230 * i);

            item.AddComponent<UIDragScrollView>().scrollView = m_ScrollView;
            m_ScrollItem.Add(item.GetComponent<AchievementItem>());
        }
    }

    private void PressCloseBtn(GameObject go)
    {
        // Ignores the press while UIManager is blocking touches.
        if (SingletonObject<UIManager>.Instance.isBlockTouchEvent() == true)
        {
            return;
        }

        EndPanel();
    }

    /// <summary>
    /// 패널을 닫는다.
    /// </summary>
    public override void EndPanel()
    {
        // Releases the touch block before the base class closes the panel.
        SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
        base.EndPanel();
    }

    /// <summary>
    /// 패널을 보여준다.
    /// </summary>
    /// <param name="action">보여주고 실행할 Action</param>
    public override void ShowPanel(System.Action action)
    {
        // The passed action is not forwarded. The scroll is reset, items are created, then they
        // are filled; UpdateItemResult does nothing unless the panel is active in the hierarchy.
        base.ShowPanel(null);
        m_ScrollView.ResetPosition();
        Init();
        UpdateItemResult();
    }

    public void UpdateItemResult()
    {
        // Skipped while the panel is hidden, so badge counts and item data stay unchanged until it
        // is shown.
        if (gameObject.activeInHierarchy == false)
        {
            return;
        }

        // Resets the badge count under key 2; the loops below add one for each mission that is
        // complete but not yet claimed.
        StadiumPanel.SetNewCountCommand(2, 0);

        var info = Singleton<DataManager>.Instance.MissionInfo;

        List<missionInfo> rewardInfo = new List<missionInfo>();
        List<missionInfo> incompletedInfo = new List<missionInfo>();
        Dictionary<int, List<missionInfo>> steps = new Dictionary<int, List<missionInfo>>();

        // Walks missions in key order and copies status and result from AchievementMgr when it has
        // an entry; otherwise the item keeps its previous values.
        var enInfo = info.OrderBy(pair => pair.Key).Select(pair => pair.Value);
        foreach (var item in enInfo)
        {
            var missionInfo = SingletonObject<AchievementMgr>.Instance.GetInfo(item.id);
            if (missionInfo != null)
            {
                item.status = missionInfo.status;
                item.result = missionInfo.mission_result;
            }

            // 단과제
            if (item.next_step == 0)
            {
                // A mission with no next step stands alone: a claimed one goes to the reward list
                // with 3 stars, a complete but unclaimed one gets 3 stars and counts toward the
                // badge, and any other is listed as unfinished.
                item.step = false;

                if (missionInfo != null && missionInfo.status == MissionResult.RewardComplete)
                {
                    item.star = 3;
                    rewardInfo.Add(item);
                }
                else if (missionInfo != null && missionInfo.status == MissionResult.MissionComplete)
                {
                    item.star = 3;
                    StadiumPanel.IncrementNewCountCommand(2, 1);
                    incompletedInfo.Add(item);
                }
                else
                {
                    incompletedInfo.Add(item);
                }
            }
            else
            {
                // Chained missions are grouped by category and keep key order within each group,
                // so the loop below can show one step per chain.
                item.step = true;
                List<global::missionInfo> value = null;
                if (steps.TryGetValue(item.category, out value))
                {
                    value.Add(item);
                }
                else
                {
                    steps.Add(item.category, new List<global::missionInfo>() { item });
                }
            }
        }

        var info2 = steps.OrderBy(pair => pair.Key).Select(pair => pair.Value);
        foreach (var item in info2)
        {
            missionInfo step = null;
            int rewardCount = 0;

            bool isFind = true;
            // Walks a chain's steps in order and shows only the first step not yet claimed; its
            // star is the number of steps already claimed, plus one if the step itself is
            // complete. With three steps, claimed, complete, open gives the middle step star 2;
            // claimed, open, open gives star 1.
            for (int i = 0; i < item.Count; i++)
            {
                step = item[i];
                if (step.status == MissionResult.MissionComplete)
                {
                    StadiumPanel.IncrementNewCountCommand(2, 1);
                    if (isFind == true)
                    {
                        step.star = i + 1;
                        incompletedInfo.Add(step);
                        isFind = false;
                    }
                    break;
                }
                else if (step.status == MissionResult.RewardComplete)
                {
                    rewardCount++;
                    // Only when every step is claimed is the last step shown, in the reward list
                    // with 3 stars.
                    if (rewardCount == item.Count)
                    {
                        step.star = 3;
                        rewardInfo.Add(step);
                        break;
                    }
                }
                else
                {
                    step.star = i;
                    incompletedInfo.Add(step);
                    break;
                }
            }
        }

        m_MissionInfoList.Clear();
        // Final order: complete but unclaimed missions come first in the order found, then the
        // other unfinished ones by id, then claimed ones by id.
        var info3 = incompletedInfo.Where(mission => mission.status == MissionResult.MissionComplete);
        foreach (var item in info3)
        {
            m_MissionInfoList.Add(item);
        }
        
        info3 = incompletedInfo.OrderBy(mission => mission.id).Where(mission => mission.status != MissionResult.MissionComplete);
        foreach (var item in info3)
        {
            m_MissionInfoList.Add(item);
        }

        var info4 = rewardInfo.OrderBy(mission => mission.id);
        foreach (var item in info4)
        {
            m_MissionInfoList.Add(item);
        }

        // Binds up to the smaller of the two counts; items beyond the mission list are hidden by
        // the next loop.
        for (int i = 0; i < m_ScrollItem.Count && i < m_MissionInfoList.Count; i++)
        {
            m_ScrollItem[i].SetInfo(m_MissionInfoList[i]);
            m_ScrollItem[i].SetActive(true);
        }

        for (int i = m_MissionInfoList.Count; i < m_ScrollItem.Count; i++)
        {
            m_ScrollItem[i].SetActive(false);
        }
    }
}
