using GooglePlayGames;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementMgr : SingletonObject<AchievementMgr>
{
    #region 변수
    Transform m_CurItemPos;
    Dictionary<int, UserMission> m_DicMission;
    public JSONNode m_UpdateNode;

    bool m_isPlayGamesPlatformActivate = false;
    #endregion

    public Transform CurItemPos
    {
        set
        {
            m_CurItemPos = value;
        }
    }

    #region 초기화
    protected override void Awake()
    {
        m_DicMission = new Dictionary<int, UserMission>();
    }

    private void Start()
    {

    }
    #endregion

    #region 통신
    public void GetMissionInitList()
    {
        Singleton<NetworkManager>.Instance.getAchievementInitInfo(false);
    }

    public void GetMissionList()
    {
        Singleton<NetworkManager>.Instance.getAchievementInfo(true);
    }

    public void SetMission(int id, int val)
    {
        bool t = false;
        t = t || IsMissionComplete(id);
        t = t || IsRewardComplete(id);
        if (t)
        {
            return;
        }
        UserMission info = null;

        if (m_DicMission.TryGetValue(id, out info))
        {
            if (val <= info.mission_result)
            {
                return;
            }
        }

        Singleton<NetworkManager>.Instance.setAchivement(id, val);
    }
    #endregion

    public UserMission GetInfo(int id)
    {
        UserMission info = null;

        if (m_DicMission.TryGetValue(id, out info))
        {
            return info;
        }
        return null;
    }

    public int GetResult(int id)
    {
        UserMission info = null;

        if (m_DicMission.TryGetValue(id, out info))
        {
            return info.mission_result;
        }
        return 0;
    }

    public void SetInfo(JSONNode node)
    {
        if (null == node)
        {
            return;
        }

        int cnt = 0;
        DataManager data_mgr = DataManager.Instance;
        missionInfo info;
        List<int> new_ct = new List<int>();

        for (int i = 0; i < node.Count; i++)
        {
            int id = node[i]["mission_id"].AsInt;
            int result = node[i]["mission_result"].AsInt;
            int status = node[i]["status"].AsInt;

            if (status == MissionResult.MissionComplete)
            {
                if (data_mgr.MissionInfo.TryGetValue(id, out info))
                {
                    if (new_ct.Contains(info.category) == false)
                    {
                        new_ct.Add(info.category);
                        cnt++;
                    }
                }
            }

            UserMission mission = new UserMission(node[i]);
            Utility.AddDataInDictionary(m_DicMission, mission.mission_id, mission);
        }

        if (0 < cnt)
        {
            StadiumPanel.SetNewCountCommand(2, cnt);
        }

        AchievementPanel panel = UIManager.Instance.GetPanel<AchievementPanel>(UIKey.popup_achievement);
        if (panel)
        {
            panel.Init();
            panel.UpdateItemResult();
        }
    }

    //vip update
    public void SetInfo(int mission_id, int status)
    {
        missionInfo data;
        if (DataManager.Instance.MissionInfo.TryGetValue(mission_id, out data))
        {
            UserMission mission = new UserMission(mission_id, data.result, status);
            Utility.AddDataInDictionary(m_DicMission, mission_id, mission);

            AchievementPanel panel = UIManager.Instance.GetPanel<AchievementPanel>(UIKey.popup_achievement);
            if (panel)
            {
                panel.UpdateItemResult();
            }
        }
    }

    public bool RequestReward(int id)
    {
        if (IsRewardComplete(id))
        {
            return false;
        }

        Singleton<NetworkManager>.Instance.requestAchivementReward(id);
        return true;
    }

    public void UpdateRewardComplete()
    {
        JSONNode node = m_UpdateNode;
        int key = node["mission_id"].AsInt;
        m_DicMission[key].status = MissionResult.RewardComplete;
        AccountManager.AppendFormation(node["new_formation"]);
        AccountManager.SetUserLevel(node);
        int total_jewel = node["remain_jewel"].AsInt;
        int added_jewel = total_jewel - AccountManager.jewel - AccountManager.reward_jewel;
        AccountManager.SetJewel(total_jewel - AccountManager.reward_jewel);
        AccountManager.AddCostList(node["level_reward"], true);
        UIManager ui_mgr = UIManager.Instance;
        ui_mgr.MoveGoodsAnimation((byte)CostType.GOLD, AccountManager.reward_gold, m_CurItemPos.position, true);
        ui_mgr.MoveGoodsAnimation((byte)CostType.GOLD, added_jewel, m_CurItemPos.position, true);
        ui_mgr.MoveExpAnimation(m_CurItemPos.position);

        AchievementPanel panel = UIManager.Instance.GetPanel<AchievementPanel>(UIKey.popup_achievement);
        if (panel)
        {
            panel.UpdateItemResult();
        }
    }

    public bool IsMissionComplete(int id)
    {
        UserMission info = null;

        if (m_DicMission.TryGetValue(id, out info))
        {
            if (info.status == MissionResult.MissionComplete)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsRewardComplete(int id)
    {
        UserMission info = null;

        if (m_DicMission.TryGetValue(id, out info))
        {
            if (info.status == MissionResult.RewardComplete)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsPlayGamesPlatformActivate { get { return m_isPlayGamesPlatformActivate; } }
    public void AutoLoginCheck(Action endAction= null,bool option=false)
    {
        Debug.LogFormat("SDKAchievementMgr::AutoLoginCheck@ {0}", option);
        if (option) return;
        if (m_isPlayGamesPlatformActivate) return;

        PlayGamesPlatform.Activate();
        Debug.Log("Social.localUser  REAL_ANDROID");

        PlayGamesPlatform.Instance.Authenticate((bool success) =>
        {
            m_isPlayGamesPlatformActivate = success;
            Debug.Log("m_isPlayGamesPlatformActivate = success  = "+ success);
            if (success)
            {
                Debug.LogFormat("업적 시스템 로그인 성공  id : {0}",Social.localUser.id);
#if UNITY_ANDROID
                Social.LoadAchievements(ProcessLoadedAchievements);
#endif
                if (endAction != null) endAction();
            }
            else
            {
                Debug.Log("업적 시스템 로그인 실패");
            }
        });
    }

    void ProcessLoadedAchievements(IAchievement[] achievements)
    {
        if (achievements.Length == 0)
        {
            Debug.LogError("업적 시스템에 등록된 업적이 없음");
        }
        else
        {
            Debug.LogFormat("업적 시스템에서 획득한 업적 정보 {0} ", achievements.Length);
        }

        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("My achievements:\n");

        foreach (IAchievement achievement in achievements)
        {
            if (achievement == null)
            {
                Debug.Log("achievement is null.");
                continue;
            }

            stringBuilder.Append("\t")
             .Append(achievement.id)
             .Append(" ")
             .Append(achievement.percentCompleted)
             .Append(" ")
             .Append(achievement.completed)
             .Append(" ")
             .Append(achievement.lastReportedDate)
             .Append("\n");
        }

        Debug.Log(stringBuilder.ToString());
    }

    public void UpdateAchievementComplete(int mission_num)
    {
        Dictionary<int, string> diciCDmissionKey = DataManager.Instance.MissionKeyOuterSystem;
        if (false == Utility.CheckDictionary(mission_num, diciCDmissionKey) )
        {
            Debug.LogFormat("구글 업적 상태 갱신 요청 : 미션아이디 {0}", diciCDmissionKey[mission_num]);
#if UNITY_ANDROID
            PlayGamesPlatform.Instance.ReportProgress(diciCDmissionKey[mission_num], 100.0f, (bool success) =>
            {
                Debug.LogFormat("구글 업적 상태 갱신 완료 : 미션아이디 {0}", mission_num);
            });
#endif
        }
    }

    public void UpdateAchievementComplete(JSONNode node)
    {
        if (node == null)
        {
            return;
        }

        Dictionary<int, missionInfo> mission_dic = DataManager.Instance.MissionInfo;
        for (int i = 0; i < node.Count; i++)
        {
            int id = node[i]["mission_id"].AsInt;
            int status = node[i]["status"].AsInt;
            missionInfo mission = null;

            if (mission_dic.TryGetValue(id, out mission))
            {
                if (mission.status != status)
                {
                    if (status == MissionResult.MissionComplete)
                    {
                        UpdateAchievementComplete(id);
                    }
                }
            }
        }
    }

    //GPGS에 게임 업적이 표시됩니다.
    public void ShowAchievementsUI()
    {
        Debug.Log("ShowAchievementsUI");
#if UNITY_ANDROID
        Social.ShowAchievementsUI();
#endif
    }
    public void ShowLeaderBoardUI(string readerboardkey)
    {
        Debug.Log("ShowLeaderBoardUI");
#if UNITY_ANDROID
        PlayGamesPlatform.Instance.ShowLeaderboardUI(readerboardkey);
#endif
    }
    //리더보드에 업데이트 합니다.기준 제로
    public void SendLeaderBoardScore(string readerboardkey , long score, Action<bool> end_action=null)
    {
        Social.ReportScore(score, readerboardkey, end_action);
    }
    public void Logout()
    {
        
    }
}
