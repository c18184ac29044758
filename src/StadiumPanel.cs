/*
 * Drives the lobby stadium screen: profile, club and medal display, a free oven and a league oven
 * with countdowns, badge counts, event buttons and the start, cancel and search flow for matching.
 * Static Command methods let other code refresh the panel through UIManager; each does nothing
 * when the panel does not exist. Oven state lives in AccountManager: UpdateOvenLabel reloads it,
 * UpdateOvenTime counts it down, and the league oven progress is animated with pooled "star"
 * objects whose tween callback advances AccountManager.m_LeagueOvenCount. Most button handlers do
 * nothing unless AccountManager.isTutorial is true.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StadiumPanel : BasePanel
{
    [SerializeField] UILabel m_StadiumNickNameLabel;
    [SerializeField] UISprite m_StadiumCountry;
    [SerializeField] UILabel m_StadiumClubNameLabel;
    [SerializeField] UISprite m_StadiumClubMark;

    [SerializeField] UILabel m_SearchNickNameLabel;
    [SerializeField] UILabel m_SearchClubNameLabel;
    [SerializeField] UISprite m_SearchClubMarkLabel;
    [SerializeField] UISprite m_SearchCountry;

    [SerializeField] UILabel m_pointLabel;

    /// <summary>
    /// Shows the free oven countdown while it is still running.
    /// </summary>
    [SerializeField] UILabel m_freeOvenTimeLabel;
    /// <summary>
    /// Shows the league oven countdown while it runs, and "count / goal" progress once it has run
    /// out.
    /// </summary>
    [SerializeField] UILabel m_LeagueOvenCountLabel;
    /// <summary>
    /// Shows the connect event remaining time; only written when AccountManager.m_ExistConnectEvent
    /// is true.
    /// </summary>
    [SerializeField] UILabel m_ConnectRemainTimeLabel;

    [SerializeField] GameObject m_freeOvenDeActiveObject;
    [SerializeField] GameObject m_freeOvenBtn;

    [SerializeField] GameObject m_LeagueOvenDeActiveObject;
    [SerializeField] GameObject m_LeagueOvenBtn;
    [SerializeField] UISlider m_LeagueOvenSlider;

    [SerializeField] GameObject m_RankBtn;
    [SerializeField] GameObject m_singleBtn;
    [SerializeField] GameObject m_archieveBtn;
    [SerializeField] GameObject m_settingBtn;

    [SerializeField] public GameObject m_startBtn;
    [SerializeField] public GameObject m_mailBoxBtn;
    [SerializeField] GameObject m_EventBtn;
    [SerializeField] GameObject m_StageBtn;
    [SerializeField] GameObject m_CancleBtn;
    [SerializeField] GameObject m_NextTipBtn;
    [SerializeField] UISprite m_DailyEventBtn;
    [SerializeField] GameObject m_ConnectEventActiveBtn;
    [SerializeField] GameObject m_ConnectEventDeactiveBtn;

    [SerializeField] GameObject m_PhotoIcon;

    [SerializeField] UISprite m_SeasonMedal;
    [SerializeField] BoxCollider m_profileBoundBox;

    [SerializeField] UISprite m_StageSprite;
    [SerializeField] Animator m_StadiumAnimator;
    [SerializeField] Animator m_RullAnimator;
    /// <summary>
    /// Badge labels, counts and animators are indexed 0 to 2 by UpdateNewCount, so each array needs
    /// at least three entries.
    /// </summary>
    [SerializeField]
    public UILabel[] m_NewCountLabel;
    [SerializeField]
    public int[] m_NewCount;
    [SerializeField]
    public Animator[] m_NewCountAnimation;

    public UISprite m_ProfilePicture;

    [SerializeField] UISprite m_SearchPic;
    [SerializeField] UISprite m_SearchMedal;
    [SerializeField] UILabel m_HintLabel;
    [SerializeField] GameObject m_Rull;

    int m_FreeOvenID;
    int m_LeagueOvenID;

    [SerializeField] TweenScale m_LeagueOvenTweenScale;
    [SerializeField] GameObject m_LeagueOvenIcon;

    bool m_isHide;
    [SerializeField] AnimationPanel m_RuleAnimationPanel;

    /// <summary>
    /// Time.time of the last game start or accepted cancel; pressCancel ignores presses within one
    /// second of it.
    /// </summary>
    float m_CancleTime;
    bool m_LeagueOvenCheckTime;

    [SerializeField] float wait_time_value = 0.5f;
    [SerializeField] int wait_frame = 3;

    /// <summary>
    /// Refreshes the ovens only when the panel exists and is active in the hierarchy; an inactive
    /// panel is skipped and gets its refresh from ShowPanel.
    /// </summary>
    public static void UpdateOvenStateCommand()
    {
        StadiumPanel panel = UIManager.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
        if (panel != null && !panel.gameObject.activeInHierarchy)
        {
            return;
        }
        if (panel != null)
        {
            panel.UpdateOvenLabel();
        }
    }

    /// <summary>
    /// Adds value to badge slot index in row 3 of DataManager's new-count table and redraws the
    /// badges when the panel exists; the count is stored even when the panel is absent.
    /// </summary>
    public static void IncrementNewCountCommand(int index, int value = 1)
    {
        DataManager.Instance.m_NewCountList[3][index] += value;
        StadiumPanel panel = UIManager.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
        if (panel != null)
        {
            panel.UpdateNewCount();
        }
    }

    /// <summary>
    /// Same as IncrementNewCountCommand but overwrites the count, so SetNewCountCommand(i, 0)
    /// clears a badge.
    /// </summary>
    public static void SetNewCountCommand(int index, int value = 1)
    {
        DataManager.Instance.m_NewCountList[3][index] = value;
        StadiumPanel panel = UIManager.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
        if (panel != null)
        {
            panel.UpdateNewCount();
        }
    }

    /// <summary>
    /// Only after exactly one win is a finger guide created, playing animation 3 toward the mailbox
    /// button.
    /// </summary>
    public static void GetRewardCommand()
    {
        if (AccountManager.win_count == 1)
        {
            FingerGuide guide = UIManager.Instance.CreatePanel<FingerGuide>(UIKey.FingerGuide);
            if (guide != null)
            {
                StadiumPanel panel = UIManager.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
                if (panel != null)
                {
                    guide.PlayAnimation(3, panel.m_mailBoxBtn.transform.localPosition);
                }
            }
        }
    }

    public static void SetConnectEventBtnCommand()
    {
        StadiumPanel panel = UIManager.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
        if (panel != null)
        {
            panel.SetConnectEventBtn();
        }
    }

    public static void UpdateAccountCommand()
    {
        StadiumPanel panel = UIManager.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
        if (panel != null)
        {
            panel.UpdateOvenLabel();
            panel.SetUserInfo();
        }
    }

    /// <summary>
    /// Replaces any serialized m_NewCount with three zeros and starts both ovens in their inactive
    /// look until the first UpdateOvenLabel.
    /// </summary>
    void Awake()
    {
        m_NewCount = new int[3];

        SetActiveBtn(m_freeOvenBtn, m_freeOvenDeActiveObject, false);
        SetActiveBtn(m_LeagueOvenBtn, m_LeagueOvenDeActiveObject, false);
    }

    void Start()
    {
        // Fills the profile texts once and registers every click handler; SetUserInfo refreshes
        // the same fields later.
        m_StadiumNickNameLabel.text = m_SearchNickNameLabel.text = AccountManager.nick_name;
        
	    m_StadiumClubNameLabel.text = AccountManager.club.name; 
        m_StadiumClubMark.spriteName = SpriteName.ClubMark(AccountManager.club.mark);
        m_StadiumCountry.spriteName = SpriteName.Country(SystemManager.Instance.CountryCode);

        m_SearchClubMarkLabel.spriteName = SpriteName.ClubMark(AccountManager.club.mark);
        m_SearchCountry.spriteName = SpriteName.Country(SystemManager.Instance.CountryCode);

        UIEventListener.OnClickEvent(m_freeOvenBtn, pressFreeOvenBtn);
        UIEventListener.OnClickEvent(m_LeagueOvenBtn, pressLeagueOvenBtn);
        UIEventListener.OnClickEvent(m_RankBtn, pressRankingBtn);
        UIEventListener.OnClickEvent(m_singleBtn, pressSingleBtn);
        UIEventListener.OnClickEvent(m_archieveBtn, pressArchieveBtn);
        UIEventListener.OnClickEvent(m_settingBtn, pressSettingBtn);
        UIEventListener.OnClickEvent(m_startBtn, pressStartBtn);
        UIEventListener.OnClickEvent(m_StageBtn, pressStageBtn);
        UIEventListener.OnClickEvent(m_PhotoIcon, pressPhotoIcon);
        UIEventListener.OnClickEvent(m_mailBoxBtn, pressMailBox);
        UIEventListener.OnClickEvent(m_EventBtn, pressEventBox);
        UIEventListener.OnClickEvent(m_CancleBtn, pressCancel);
        UIEventListener.OnClickEvent(m_NextTipBtn, pressNextTip);
        UIEventListener.OnClickEvent(m_DailyEventBtn.gameObject, PressDailyBtn);
        UIEventListener.OnClickEvent(m_ConnectEventActiveBtn, PressConnectReward);
    }

    /// <summary>
    /// User info is set before the base panel is shown; ovens and badges are refreshed after it.
    /// </summary>
    public override void ShowPanel(Action action)
    {
        SetUserInfo();
        base.ShowPanel(action);
        UpdateOvenLabel();

        UpdateNewCount();

        m_isHide = false;
    }

    /// <summary>
    /// Expects an array of objects with "oven_id" and "remain_time"; ids that AccountManager does
    /// not know are skipped, then the labels are redrawn from the updated times.
    /// </summary>
    public void UpdateRemainTime(JSONNode node)
    {
        for (int i = 0; i < node.Count; i++)
        {
            UserOven userOven = AccountManager.GetUserOvenInfo(node[i]["oven_id"].AsInt);
            if (userOven == null)
            {
                continue;
            }
            userOven.SetSecond(node[i]["remain_time"].AsInt);
        }
        UpdateOvenLabel();
    }

    /// <summary>
    /// Reloads the free and league oven references before drawing, so a null oven simply leaves its
    /// widgets unchanged.
    /// </summary>
    public void UpdateOvenLabel()
    {
        AccountManager.SetFreeAndLeagueOven();

        if (AccountManager.m_FreeOven != null)
        {
            UpdateFreeOvenInfo();
        }
        if (AccountManager.m_LeagueOven != null)
        {
            UpdateLeagueOvenInfo();

            // Stars are flown only when the saved league count lags behind the oven's open_count;
            // the first call only seeds the saved count.
            if (isUpdateLeagueOven())
            {
                StartCoroutine(UpdateLeagueOvenSliderIEnumerator());
            }
        }
    }

    /// <summary>
    /// Each call takes one second off both oven timers and redraws them; the connect event label is
    /// redrawn from AccountManager's value, which is not decreased here.
    /// </summary>
    public void UpdateOvenTime()
    {
        if (AccountManager.m_LeagueOven != null)
        {
            AccountManager.m_LeagueOven.AddSecond(-1);
            UpdateLeagueOvenInfo();
        }
        if (AccountManager.m_FreeOven != null)
        {
            AccountManager.m_FreeOven.AddSecond(-1);
            UpdateFreeOvenInfo();
        }
        if (AccountManager.m_ExistConnectEvent)
        {
            m_ConnectRemainTimeLabel.text = Utility.castTimeRestMinute(AccountManager.m_ConnectEventRemainTime, false);
        }
    }

    void SetConnectBtn(bool act, bool deact)
    {
        m_ConnectEventActiveBtn.SetActive(act);
        m_ConnectEventDeactiveBtn.SetActive(deact);
    }

    /// <summary>
    /// At zero or below the free oven button turns active; otherwise the button is inactive and the
    /// time is shown in NGUI colour markup.
    /// </summary>
    void UpdateFreeOvenInfo()
    {
        if (AccountManager.m_FreeOven.remain_time <= 0)
        {
            SetActiveBtn(m_freeOvenBtn, m_freeOvenDeActiveObject, true);
        }
        else
        {
            SetActiveBtn(m_freeOvenBtn, m_freeOvenDeActiveObject, false);
            m_freeOvenTimeLabel.text = string.Format("[BC680E]{0}", Utility.castTimeRest(AccountManager.m_FreeOven.remain_time, false));
        }
    }

    /// <summary>
    /// With the timer run out, a reached goal turns the button active; otherwise the progress is
    /// drawn. While the timer runs, the slider is reset to zero and the countdown is shown.
    /// </summary>
    void UpdateLeagueOvenInfo()
    {
        if (AccountManager.m_LeagueOven.remain_time <= 0)
        {
            if (isOpenLeagueOven())
            {
                SetActiveBtn(m_LeagueOvenBtn, m_LeagueOvenDeActiveObject, true);
            }
            else
            {
                UpdateLeagueOvenCount();
            }
        }
        else
        {
            m_LeagueOvenSlider.value = 0;
            SetActiveBtn(m_LeagueOvenBtn, m_LeagueOvenDeActiveObject, false);
            m_LeagueOvenCountLabel.text = string.Format("[BC680E]{0}", Utility.castTimeRest(AccountManager.m_LeagueOven.remain_time, false));
        }
    }

    /// <summary>
    /// True only when a saved count exists and is at least the goal count of
    /// AccountManager.m_LeagueOvenInfo.
    /// </summary>
    bool isOpenLeagueOven()
    {
        if (AccountManager.m_LeagueOvenCount == null)
        {
            return false;
        }
        if (AccountManager.m_LeagueOvenCount != null && AccountManager.m_LeagueOvenInfo.goal_count <= AccountManager.m_LeagueOvenCount)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Compares the saved count with the oven's open_count. When nothing is saved yet it is seeded
    /// and drawn, so no stars fly; when equal it is just drawn. Example: saved 3, open_count 5
    /// returns true and two stars are animated.
    /// </summary>
    bool isUpdateLeagueOven()
    {
        bool isUpdateLeagueOven = false;
        if (AccountManager.m_LeagueOvenCount == null)
        {
            AccountManager.m_LeagueOvenCount = AccountManager.m_LeagueOven.open_count;
            UpdateLeagueOvenCount();
        }
        else if (AccountManager.m_LeagueOvenCount == AccountManager.m_LeagueOven.open_count)
        {
            UpdateLeagueOvenCount();
        }
        else
        {
            isUpdateLeagueOven = true;
        }

        return isUpdateLeagueOven;
    }

    /// <summary>
    /// Flies one star per missing point from the start button to the league oven icon, 0.8 seconds
    /// apart. Each star's tween end calls TweenFinishLeaguePoint, which adds one to the saved
    /// count, so the display catches up to open_count. Example: open_count 5, saved 3 gives two
    /// stars.
    /// </summary>
    IEnumerator UpdateLeagueOvenSliderIEnumerator()
    {
        // A call that finds the counting flag already set clears it and returns without spawning
        // stars.
        if (AccountManager.m_IsLeagueOvenCounting)
        {
            AccountManager.m_IsLeagueOvenCounting = false;
            yield break;
        }

        // Nothing to animate once the saved count has reached the goal.
        if (AccountManager.m_LeagueOvenCount.Value >= AccountManager.m_LeagueOvenInfo.goal_count)
        {
            yield break;
        }

        AccountManager.m_IsLeagueOvenCounting = true;
        int count = AccountManager.m_LeagueOven.open_count - AccountManager.m_LeagueOvenCount.Value;
        while (0 < count)
        {
            PoolObject go = UIManager.Instance.PopObject("star");
            // When the pool has no "star" left the loop stops early; the remaining points stay
            // unsaved until a later refresh.
            if (go == null)
            {
                break;
            }

            go.transform.position = m_startBtn.transform.position;
            OvenOpenItem tween = go.GetComponent<OvenOpenItem>();
            tween.SetMoveAction(m_LeagueOvenIcon.transform.position, TweenFinishLeaguePoint);
            SoundManager.Instance.PlayFX("fx_lobby_get_level");
            count--;
            yield return new WaitForSeconds(0.8f);
        }

        // Also reached after the early break, so the flag is always cleared when the loop ends.
        AccountManager.m_IsLeagueOvenCounting = false;
    }

    /// <summary>
    /// Draws league progress only after the timer has run out; seeds a missing saved count from
    /// open_count. Example: saved 3, goal 10 draws the slider from the ratio of 3 and 10 and the
    /// label "3 / 10".
    /// </summary>
    void UpdateLeagueOvenCount()
    {
        if (0 < AccountManager.m_LeagueOven.remain_time)
        {
            return;
        }

        if (AccountManager.m_LeagueOvenCount == null)
        {
            AccountManager.m_LeagueOvenCount = AccountManager.m_LeagueOven.open_count;
        }

        // Reaching the goal makes the league oven button clickable; nothing here sets it back to
        // inactive.
        if (AccountManager.m_LeagueOvenInfo.goal_count <= AccountManager.m_LeagueOvenCount)
        {
            SetActiveBtn(m_LeagueOvenBtn, m_LeagueOvenDeActiveObject, true);
        }

        m_LeagueOvenSlider.value = Utility.IntToFloatDivision(AccountManager.m_LeagueOvenCount.Value, AccountManager.m_LeagueOvenInfo.goal_count);
        m_LeagueOvenCountLabel.text = string.Format("[FFFFFF]{0} / {1}", AccountManager.m_LeagueOvenCount.Value, AccountManager.m_LeagueOvenInfo.goal_count);
    }

    /// <summary>
    /// Rewrites every profile widget from AccountManager and DataManager so changes made elsewhere
    /// (name, club, grade, medal) show up.
    /// </summary>
    public void SetUserInfo()
    {
        m_pointLabel.text = AccountManager.point.ToString();
        SpriteName.SetProfile(m_SearchPic, AccountManager.cookie_id);
        SpriteName.SetProfile(m_ProfilePicture, AccountManager.cookie_id);
        m_StadiumClubNameLabel.text = AccountManager.club.name;
        m_StadiumClubMark.spriteName = SpriteName.ClubMark(AccountManager.club.mark);
        m_StadiumCountry.spriteName = SpriteName.Country(SystemManager.Instance.CountryCode);

        league_grade_info info = DataManager.Instance.GetLeagueInfo(AccountManager.grade);
        m_StageSprite.spriteName = SpriteName.league_ground(info);

        string medalName;
        // The season medal is shown only when GetSeasonMedalName returns true; the search-screen
        // medal is shown whenever the returned name is non-empty.
        m_SeasonMedal.SetActive(DataManager.Instance.GetSeasonMedalName(AccountManager.season_medal, out medalName));
        m_SeasonMedal.spriteName = medalName;

        m_SearchClubNameLabel.text = AccountManager.club.name;
        m_StadiumNickNameLabel.text = m_SearchNickNameLabel.text = AccountManager.nick_name;
        m_SearchClubMarkLabel.spriteName = SpriteName.ClubMark(AccountManager.club.mark);
        m_SearchCountry.spriteName = SpriteName.Country(SystemManager.Instance.CountryCode);

        m_SearchMedal.SetActive(!string.IsNullOrEmpty(medalName));
        m_SearchMedal.spriteName = medalName;

        // Hides the rule object; ChangeAnimation shows it again on "search_idle".
        m_Rull.SetActive(false);

        m_DailyEventBtn.enabled = DataManager.Instance.m_ExistAttendEvent;
        SetConnectEventBtn();
    }

    /// <summary>
    /// Keeps exactly one of the pair visible: the active button when isActive is true, otherwise
    /// its inactive counterpart.
    /// </summary>
    void SetActiveBtn(GameObject activeBtn, GameObject deactiveBtn, bool isActive)
    {
        activeBtn.SetActive(isActive);
        deactiveBtn.SetActive(!isActive);
    }

    public void SetStadiumPic(string name)
    {
        m_ProfilePicture.spriteName = name;
        m_SearchPic.spriteName = name;
    }

    public void SetStadiumCountry()
    {
        m_SearchCountry.spriteName = SpriteName.Country(SystemManager.Instance.CountryCode);
        m_StadiumCountry.spriteName = SpriteName.Country(SystemManager.Instance.CountryCode);
    }

    /// <summary>
    /// Restarts the stadium animator at time zero on layer 0. Returning to an idle state reopens
    /// the background and lobby panels. Entering "search_idle" shows and restarts the rule
    /// animation and sends the matching request. Any other name only plays the animation.
    /// </summary>
    public void ChangeAnimation(string animation)
    {
        m_StadiumAnimator.ForceStateNormalizedTime(0);
        m_StadiumAnimator.Play(animation, 0, 0);

        if (animation.CompareTo("preidle") == 0 || animation.CompareTo("stadium_idle") == 0)
        {
            UIManager.Instance.OpenPanel(UIKey.BGPanel);
            UIManager.Instance.OpenPanel(UIKey.LobbyPanel);
            m_RullAnimator.StopPlayback();
        }
        else if (animation.CompareTo("search_idle") == 0)
        {
            m_Rull.SetActive(true);
            m_RullAnimator.ForceStateNormalizedTime(0);
            m_RullAnimator.Play("Rule_ani");
            ClientMGR.Instance.RequestMatching();
        }
    }

    public void ResetRullAnimation()
    {
        m_RullAnimator.ForceStateNormalizedTime(0);
    }

    /// <summary>
    /// Opens the free oven by id through the server; the result comes back through other calls.
    /// </summary>
    void pressFreeOvenBtn(GameObject go)
    {
        if (!AccountManager.isTutorial)
        {
            return;
        }

        if (AccountManager.m_FreeOven != null)
        {
            NetworkManager.Instance.openOven(AccountManager.m_FreeOven.oven_id);
        }
    }

    void pressLeagueOvenBtn(GameObject go)
    {
        if (!AccountManager.isTutorial)
        {
            return;
        }

        if (AccountManager.m_LeagueOven != null)
        {
            NetworkManager.Instance.openOven(AccountManager.m_LeagueOven.oven_id);
        }
    }

    void pressRankingBtn(GameObject go)
    {
        if (!AccountManager.isTutorial)
        {
            return;
        }

        NetworkManager.Instance.getRankInfo();
    }

    void pressSingleBtn(GameObject go)
    {
        UIManager.Instance.OpenPanel(UIKey.popup_single);
    }

    void pressArchieveBtn(GameObject go)
    {
        if (!AccountManager.isTutorial)
        {
            return;
        }

        AchievementMgr.Instance.GetMissionList();
    }

    void pressSettingBtn(GameObject go)
    {
        if (!AccountManager.isTutorial)
        {
            return;
        }
        UIManager.Instance.OpenPanel<PopupBase>(UIKey.popup_setting);
    }

    /// <summary>
    /// Without a world connection it opens a new socket and does not start the game here; with one
    /// it plays the search transition.
    /// </summary>
    void pressStartBtn(GameObject go)
    {
	    if (!AccountManager.isTutorial)
	    {
	        return;
	    }

	    if (!ClientMGR.Instance.IsWorldConnected)
	    {
	        ClientMGR.Instance.NewWorldSocket(true);
	    }
	    else
	    {
	        PlayGame();
        }
    }

    /// <summary>
    /// The int overload of Random.Range excludes the upper bound, so the tip key is one of tip_1 to
    /// tip_14. Recording the time stops a cancel within the next second.
    /// </summary>
    void PlayGame()
    {
        m_StadiumAnimator.Play("GotoSearch");
        int random = UnityEngine.Random.Range(1, 15);
        m_HintLabel.text = DataManager.Instance.GetLanguage(string.Format("tip_{0}", random));
        SoundManager.Instance.PlayFX("fx_lobby_start");
        SoundManager.Instance.StopBGM();
        UIManager.Instance.HidePanel(UIKey.LobbyPanel);
        m_CancleTime = Time.time;
    }

    /// <summary>
    /// Debounced to one accepted press per second; matching is cancelled only while no opponent
    /// info has arrived in BaseMode.
    /// </summary>
    void pressCancel(GameObject go)
    {
        if (!AccountManager.isTutorial)
        {
            return;
        }

        if (Time.time - m_CancleTime < 1f)
        {
            return;
        }
        m_CancleTime = Time.time;

        SoundManager.Instance.StopBGM();

        if (BaseMode.m_OtherUserInfo == null)
        {
            ClientMGR.Instance.CancelMatching();
        }
    }

    /// <summary>
    /// Hides lobby and stadium before opening the stage list; StageInfoPanel.BackEvent reopens
    /// both.
    /// </summary>
    void pressStageBtn(GameObject go)
    {
        if (!AccountManager.isTutorial)
        {
            return;
        }

        UIManager.Instance.HidePanel(UIKey.LobbyPanel);
        UIManager.Instance.HidePanel(UIKey.StadiumPanel);
        UIManager.Instance.OpenPanel(UIKey.StageinfoPanel);
    }

    void PressDailyBtn(GameObject go)
    {
        UIManager.Instance.OpenPanel(UIKey.popup_daily);
    }

    /// <summary>
    /// Opens the event popup directly on the connect event's tab.
    /// </summary>
    void PressConnectReward(GameObject go)
    {
        PopupEvent popup = UIManager.Instance.CreatePanel<PopupEvent>(UIKey.popup_Event);
        popup.ChangeTab(DataManager.Instance.GetEventType(EventID.connectEvent));
    }

    void pressNextTip(GameObject go)
    {
        if (!AccountManager.isTutorial)
        {
            return;
        }

	    int random = UnityEngine.Random.Range(1, 15);
        m_HintLabel.text = DataManager.Instance.GetLanguage(string.Format("tip_{0}", random));
    }

    void pressPhotoIcon(GameObject go)
    {
        if (!AccountManager.isTutorial)
        {
            return;
        }
        NetworkManager.Instance.getProfileInfo(AccountManager.user_idx);
    }

    void pressMailBox(GameObject go)
    {
        if (!AccountManager.isTutorial)
        {
            return;
        }
        NetworkManager.Instance.GetInventory();
    }

    /// <summary>
    /// With no entries in DataManager.m_EventPanel a notice with key "event_empty" is shown instead
    /// of the popup.
    /// </summary>
    void pressEventBox(GameObject go)
    {
        DataManager dm = DataManager.Instance;
        if (!AccountManager.isTutorial)
        {
            return;
        }

        if (dm.m_EventPanel.Count == 0)
        {
            UIManager.Instance.OpenNoticePopupPanel("event_empty", null);
        }
        else
        {
            UIManager.Instance.OpenPanel<PopupEvent>(UIKey.popup_Event);
        }
    }

    /// <summary>
    /// For each of the three badges, plays "btn_active" when Utility.SetNewCount returns true for
    /// the stored count, otherwise "btn_normal".
    /// </summary>
    public void UpdateNewCount()
    {
        for (int i = 0; i < 3; ++i)
        {
            if (Utility.SetNewCount(m_NewCountLabel, i, DataManager.Instance.m_NewCountList[3][i]))
            {
                m_NewCountAnimation[i].Play("btn_active");
            }
            else
            {
                m_NewCountAnimation[i].Play("btn_normal");
            }
        }
    }

    /// <summary>
    /// Called at the end of each star tween; adds one point and redraws the progress, ignored while
    /// no count is saved.
    /// </summary>
    public void TweenFinishLeaguePoint()
    {
        if (AccountManager.m_LeagueOvenCount != null)
        {
            AccountManager.m_LeagueOvenCount += 1;
            UpdateLeagueOvenCount();
        }
    }


    /// <summary>
    /// A negative event type leaves both buttons as they are. A positive end shows the active
    /// button; a positive start with no positive end shows the inactive one; start and end both
    /// zero hides both. Example: start 5, end 0 shows only the inactive button. Other combinations
    /// change nothing.
    /// </summary>
    public void SetConnectEventBtn()
    {
        DataManager dm = DataManager.Instance;

        int eventType = DataManager.Instance.GetEventType(EventID.connectEvent);
        if (0 <= eventType)
        {
            int start;
            int end;
            int state;
            DataManager.Instance.GetEventState(eventType, out start, out end, out state);
            bool isChangeState = 0 < start;
            bool isActiveState = 0 < end;

            if (isActiveState || isChangeState)
            {
                SetConnectBtn(isActiveState, isChangeState && !isActiveState);
            }
            else if (start == 0 && end == 0)
            {
                SetConnectBtn(false, false);
            }
        }
    }

    public GameObject GetProfileObj()
    {
        return m_PhotoIcon;
    }
}
