/*
 * A singleton MonoBehaviour that starts the client and keeps it running. Awake restores the saved
 * setting flags and locale, initialises the other managers and opens the title panel.
 * OnLoginSuccess then waits for web login, asset loading and a world TCP login, which it retries.
 * After that it enters either the tutorial or the lobby and starts endless per-second and periodic
 * coroutines that count down static AccountManager timers and send heartbeats. It also reacts to
 * app pause, resume and quit, maps server error codes to notice popups with follow-up actions, and
 * runs connection timeout and retry coroutines. The m_isLoadingEnd flag keeps pause handling off
 * until startup has finished.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SystemManager : SingletonObject<SystemManager>
{
    /// <summary>
    /// UI camera whose pixel size ConvertViewPort checks; its viewport rect is replaced for one
    /// exact size.
    /// </summary>
    [SerializeField] Camera m_UICamera;

    [HideInInspector]
    public bool PlayerAniLog = false;
    [HideInInspector]
    public bool ScreenAniLog = false;
    [HideInInspector]
    public bool FlowStateLog = true;
    [HideInInspector]
    public bool StepLog = false;
    [HideInInspector]
    public bool Debug_Http_Log = false;
    [HideInInspector]
    public bool Debug_TCP_Log = true;
    [HideInInspector]
    public string define_key;
    [HideInInspector]
    public string idfv_or_androidId = string.Empty;
    [HideInInspector]
    public string idfa_or_imei = string.Empty;
    [HideInInspector]
    public DateTime ReviewDate;
    [HideInInspector]
    public int PhoneType;
    /// <summary>
    /// Earliest UTC time at which RefreshShopList may schedule another shop request; MinValue lets
    /// the first call through.
    /// </summary>
    [HideInInspector]
    public DateTime m_refresh_time = DateTime.MinValue;
    
    /// <summary>
    /// Set to true at the end of WaitLoginEnumerator; until then OnApplicationPause only schedules
    /// or cancels local pushes and skips AppPauseLoop.
    /// </summary>
    bool m_isLoadingEnd = false;

    /// <summary>
    /// Setting flags where 1 means on; Awake overwrites these defaults from DataManager. Vibration
    /// tests VibrationFlag == 1, and CheckAlert tests PushAlertFlag and AlertFlag against 0.
    /// </summary>
    [HideInInspector]
    public int VibrationFlag = 1;
    [HideInInspector]
    public int BgmFlag = 1;
    [HideInInspector]
    public int SfxFlag = 1;
    [HideInInspector]
    public int AlertFlag = 1;
    [HideInInspector]
    public int PushAlertFlag = 1;
    [HideInInspector]
    public int ReviewFlag = 1;

    /// <summary>
    /// Both maps are built lazily on the first CheckErrorEvent call. They link an error code to the
    /// callback the notice popup receives.
    /// </summary>
    Dictionary<ErrorType, Action> m_WorldErrorAction;
    Dictionary<ClubErrorType, Action> m_ClubErrorAction;
    /// <summary>
    /// Last world error type passed to CheckErrorEvent; read only by ApplicationQuit for its log
    /// line.
    /// </summary>
    ErrorType curErrorType;
    
    public void Start()
    {
        // Constructs a CrashReporter with false and keeps no reference to it.
        new CrashReporter(false);
    }

    /// <summary>
    /// Static wrappers that forward to the singleton instance, so callers without a reference can
    /// trigger club connect, the heartbeat and message draining.
    /// </summary>
    public static void ConnectClubServerCommand()
    {
        SingletonObject<SystemManager>.Instance.ConnectClubServer();
    }

    public static void ClubHeartBeatServerCommand()
    {
        SingletonObject<SystemManager>.Instance.StartClubHeartBeat();
    }

    public static void ClubMessageSendCommand()
    {
        SingletonObject<SystemManager>.Instance.ClubMessageExecute();
    }

    public string Version
    {
        // With define_key "dev" and app version "1.0", this gives "dev Ver 1.0" followed by a new
        // line and "my_zid : " plus the AlvaraManager user id.
        get { return string.Format("{0} Ver {1}\nmy_zid : {2}", define_key, Application.version , SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId); }
    }

    /// <summary>
    /// Stays null unless ConvertViewPort matched the camera size; it then holds the normalized rect
    /// given to the UI camera.
    /// </summary>
    public Rect? m_SafeAreaViewPort { get; protected set; }
    public string LanguageCode { get; set; }
    public string CountryCode { get; set; }

    public int platformId
    {
        get
        {
            // Offsets the RuntimePlatform enum value by 7; enum values below 7 give a negative id.
            return (int)Application.platform - 7;
        }
    }

    protected override void Awake()
    {
        // The singleton base setup runs before any saved data is read.
        base.Awake();
        
        // Each flag is loaded with the given default argument; Review uses 2 instead of 1, and the
        // review date uses one day before now.
        Singleton<DataManager>.Instance.Load(DataKey.BGM, out BgmFlag , 1);
        Singleton<DataManager>.Instance.Load(DataKey.SFX, out SfxFlag , 1);
        Singleton<DataManager>.Instance.Load(DataKey.SoftAlert, out AlertFlag , 1);
        Singleton<DataManager>.Instance.Load(DataKey.PushAlert, out PushAlertFlag , 1);
        Singleton<DataManager>.Instance.Load(DataKey.Vibration, out VibrationFlag , 1);
        Singleton<DataManager>.Instance.Load(DataKey.Review, out ReviewFlag , 2);
        Singleton<DataManager>.Instance.Load(DataKey.ReviewDateTime, out ReviewDate , DateTime.Now.AddDays(-1f));

        // Empty strings here act as the first-run marker tested below.
        string language_code = string.Empty;
        string country_code = string.Empty;

        Singleton<DataManager>.Instance.Load(DataKey.LanguageCode, out language_code , string.Empty);
        Singleton<DataManager>.Instance.Load(DataKey.CountryCode, out country_code , string.Empty);

        // The UI camera clears to a solid colour during boot; LoadEnumerator switches it to Depth
        // once the title panel is open.
        SingletonObject<UIManager>.Instance.SetUICamera();
        SingletonObject<UIManager>.Instance.m_UICam.cachedCamera.clearFlags = CameraClearFlags.SolidColor;

        ConvertViewPort();

        // If either code is missing, both are derived from the system language. They are saved
        // together with every flag so the next launch finds stored values for all of them.
        if (string.IsNullOrEmpty(language_code) || string.IsNullOrEmpty(country_code))
        {
            GetSystemLanguageAndCountry(out language_code, out country_code);

            Singleton<DataManager>.Instance.Save(DataKey.LanguageCode, language_code);
            Singleton<DataManager>.Instance.Save(DataKey.CountryCode, country_code);

            Singleton<DataManager>.Instance.Save(DataKey.BGM, BgmFlag);
            Singleton<DataManager>.Instance.Save(DataKey.SFX, SfxFlag);
            Singleton<DataManager>.Instance.Save(DataKey.SoftAlert, AlertFlag);
            Singleton<DataManager>.Instance.Save(DataKey.PushAlert, PushAlertFlag);
            Singleton<DataManager>.Instance.Save(DataKey.Vibration, VibrationFlag);
            Singleton<DataManager>.Instance.Save(DataKey.Review, ReviewFlag);
            Singleton<DataManager>.Instance.Save(DataKey.ReviewDateTime, ReviewDate);
        }

        LanguageCode = language_code;
        CountryCode = country_code;

        // Localization receives the short code chosen above, such as "KR" or "US".
        Localization.language = LanguageCode;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Together with NeverSleep, this keeps the screen on and caps rendering at 45 frames per
        // second.
        Application.targetFrameRate = 45;
                        
        // ResourceManager is initialised before LoadEnumerator initialises network, sound, UI and
        // SDK managers.
        SingletonObject<ResourceManager>.Instance.Initialize();
        LoadEnumerator();
    }

    /// <summary>
    /// Runs synchronously despite its name. It starts the small activity indicator, initialises
    /// four managers in order, opens the title panel and then changes the camera clear mode.
    /// </summary>
    void LoadEnumerator()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        Handheld.StartActivityIndicator();
        
        Singleton<NetworkManager>.Instance.Initialize();
        SingletonObject<SoundManager>.Instance.Initialize();
        SingletonObject<UIManager>.Instance.Initialize();
        SingletonObject<AlvaraManager>.Instance.Initialize();
        
        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.TitlePanel, null);
        SingletonObject<UIManager>.Instance.m_UICam.cachedCamera.clearFlags = CameraClearFlags.Depth;
    }

    /// <summary>
    /// The waiting coroutine starts before the asset load, because it polls
    /// ResourceManager.isLoadingSuccess while the load runs. The callback creates the inactive
    /// GameManager instance and then requests static data.
    /// </summary>
    public void OnLoginSuccess()
    {
        StartCoroutine(WaitLoginEnumerator());
        SingletonObject<UIManager>.Instance.SetTitleMessage("load_bundle");
        
        SingletonObject<ResourceManager>.Instance.LoadAssets(() =>
        {
            SingletonObject<UIManager>.Instance.OnResourcesLoaded();
            SingletonObject<SoundManager>.Instance.LoadResources();
            SingletonObject<GameManager>.Instance.CreateInstance();
            SingletonObject<GameManager>.Instance.SetActive(false);
            SingletonObject<UIManager>.Instance.SetTitleMessage("get_static_data");
            Singleton<NetworkManager>.Instance.getStaticData();
        });
    }

    /// <summary>
    /// Every check waits 0.5 s. During TCP login the counter rises by one per check, and when it
    /// exceeds 6 the socket is recreated. Trace: the counter reaches 7 after seven waits, about 3.5
    /// s, so a new world socket is created, the counter is reset, and the cycle repeats.
    /// </summary>
    IEnumerator WaitLoginEnumerator()
    {
        int TcpLoginTimeOutCount = 0;
        WaitForSeconds wait = new WaitForSeconds(0.5f);
        SingletonObject<UIManager>.Instance.SetTitleMessage("web_login");

        while (!Singleton<NetworkManager>.Instance.isLoginSuccess)
            yield return wait;

        while (!SingletonObject<ResourceManager>.Instance.isLoadingSuccess)
            yield return wait;

        SingletonObject<UIManager>.Instance.SetTitleMessage("tcp_login");

        // The world socket is opened only after both web login and asset loading have reported
        // success.
        Singleton<ClientMGR>.Instance.NewWorldSocket(false);
        
        while (!Singleton<ClientMGR>.Instance.isWorldLoginSuccess)
        {
            if (6 < TcpLoginTimeOutCount)
            {
                Debug.Log("-----------------TCP 로그인 재시도 ----------------------");
                Singleton<ClientMGR>.Instance.NewWorldSocket(false);
                TcpLoginTimeOutCount = 0;
            }
            TcpLoginTimeOutCount++;
            yield return wait;
        }

        // The club connection is attempted only after world login succeeds; it does nothing when
        // no club ip is known.
        ConnectClubServer();

        // This branch runs when AccountManager.isTutorial is false. It caches panels, sets the
        // game mode to TUTORIAL and drives TutorialManager.
        if (!AccountManager.isTutorial)
        {
            SingletonObject<UIManager>.Instance.CachingPanel();
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.BGPanel, null);
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.LobbyPanel, null);
            SingletonObject<GameManager>.Instance.SetMode(eGameMode.TUTORIAL);

            // One frame passes so the opened panels exist before TutorialManager.Init runs.
            yield return null;

            SingletonObject<TutorialManager>.Instance.Init();
            Singleton<NetworkManager>.Instance.PostFormDataEventAnalysis("tutorial1");

            // Waits on TutorialMode's own static m_isLoadingEnd, not on this class's field.
            while (!TutorialMode.m_isLoadingEnd)
                yield return wait;

            // Two more frames pass before the first tutorial step starts.
            yield return null;
            yield return null;

            SingletonObject<TutorialManager>.Instance.StartNextStep();
        }
        else
        {
            // The lobby is built only on a fresh login: not a rejoin and the mode still LOGIN.
            // Each step is separated by a frame.
            if (!Singleton<ClientMGR>.Instance.isRejoin && GameManager.m_GameMode == eGameMode.LOGIN)
            {
                SingletonObject<UIManager>.Instance.OpenPanel(UIKey.BGPanel, null);
                SingletonObject<UIManager>.Instance.OpenPanel(UIKey.LobbyPanel, null);

                yield return null;

                SingletonObject<UIManager>.Instance.HidePanel(UIKey.TitlePanel);

                yield return null;

                SingletonObject<UIManager>.Instance.CachingPanel(); //캐싱 때문에

                yield return null;
                //쿠키지급
                var _panel = SingletonObject<UIManager>.Instance.GetPanel<CookiePanel>(UIKey.CookiePanel);
                if (_panel)
                    _panel.Create();

                SingletonObject<AlvaraManager>.Instance.CallShowAnnouncement();

                //ALVARA 자동 로그인로그
                SingletonObject<AchievementMgr>.Instance.AutoLoginCheck();
            }
        }

        // Passing 0 starts the connect-event countdown from the event's full duration.
        ConnectingEventTimer(0);

        // This post-login work runs in both branches before the endless loops begin.
        SingletonObject<AchievementMgr>.Instance.GetMissionInitList();

        Singleton<NetworkManager>.Instance.GetInventoryOven();
        Singleton<NetworkManager>.Instance.initNewCount();
        
        // The flag is set before the loops start, so any later pause event is handled by
        // AppPauseLoop.
        m_isLoadingEnd = true;

        // These coroutines have no exit condition and run as long as this object can run
        // coroutines.
        StartCoroutine(CheckNewMailEnumerator());
        StartCoroutine(UpdateTimeFreeOvenEnumerator());
        StartCoroutine(WorldHeartbeat());
        StartCoroutine(RemainTimeRoutineSec());

        StartCoroutine(UpdateEventPanelRemainTimeEnumerator());
    }

    /// <summary>
    /// Every 30 s it requests the new-mail count, but only while in LOGIN mode with the world
    /// socket connected.
    /// </summary>
    IEnumerator CheckNewMailEnumerator()
    {
        var wait = new WaitForSeconds(30f);
        var network = Singleton<ClientMGR>.Instance;

        while (!false)
        {
            if (GameManager.m_GameMode == eGameMode.LOGIN && network.IsWorldConnected)
            {
                Singleton<NetworkManager>.Instance.getMailNewCount();
            }
            yield return wait;
        }
    }

    /// <summary>
    /// Skips one frame, then refreshes the oven time on StadiumPanel once per second whenever that
    /// panel exists.
    /// </summary>
    IEnumerator UpdateTimeFreeOvenEnumerator()
    {
        yield return null;

        var wait = new WaitForSeconds(1f);

        while (!false)
        {
            var _panel = SingletonObject<UIManager>.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
            if (_panel)
                _panel.UpdateOvenTime();
            yield return wait;
        }
    }

    /// <summary>
    /// Once per second it updates every event tab's remaining time and runs the connect-event
    /// countdown. Every 62nd tick it also refreshes the event popup if that popup is open.
    /// </summary>
    IEnumerator UpdateEventPanelRemainTimeEnumerator()
    {
        yield return null;

        var wait = new WaitForSeconds(1f);
        var dManager = Singleton<DataManager>.Instance;
        var uiManager = SingletonObject<UIManager>.Instance;
        var ListTab = Singleton<DataManager>.Instance.m_EventPanel;
        var panel = default(PopupEvent);

        // 필드 화면에서 자석접속이벤트 갱신 루틴
        int count = 0;
        while (!false)
        {
            for (int i = 0; i < ListTab.Count; i++)
                ListTab[i].UpdateRemainTime();

            if ( AccountManager.m_ExistConnectEvent )
            {
                // Counts down in seconds, because ConnectingEventTimer converts minutes to
                // seconds. From 1800, the value reaches 0 after 1800 ticks and goes below zero on
                // tick 1801, which clears the event.
                --AccountManager.m_ConnectEventRemainTime;

                if (AccountManager.m_ConnectEventRemainTime < 0)
                {
                    AccountManager.m_ConnectEventRemainTime = 0;
                    AccountManager.m_ExistConnectEvent = false;

                    // Index 0 means no event, so the server check is sent only when an index is
                    // known.
                    if (AccountManager.m_ConnectEvenIdx != 0)
                        Singleton<NetworkManager>.Instance.ConnectingEventCheck(AccountManager.m_ConnectEvenIdx);
                }
            }

            // The post-increment makes the test true when count is 61, after 62 ticks; the count
            // then restarts at 0.
            if (60 < count++)
            {
                panel = uiManager.GetPanel<PopupEvent>(UIKey.popup_Event);
                if (panel)
					panel.UpdateEventTime (ListTab);

                count = 0;
            }

            yield return wait;
        }
    }


	/// <summary>
	/// Sends the logout log and shuts down the client, then replaces any scheduled local push with
	/// one based on the current oven timers.
	/// </summary>
	private void OnApplicationQuit()
	{
        Singleton<NetworkManager>.Instance.PostFormDataToAlvara( AlvaraLogType.ALVARA_LOGOUT );
		Singleton<ClientMGR>.Instance.Destroy_ClientMGR(eSHUTDOWN_TYPE.QUIT);

        CancelAllLocalPush();
        SetLocalPush();
    }

	/// <summary>
	/// Set when the app goes to the background during a MULTI or AI game; AppPauseLoop clears it on
	/// a later event.
	/// </summary>
	public bool m_isPause{get; protected set;}
    public bool m_ingamePause{get;set;}
    readonly WaitForSeconds waitPauseLoop = new WaitForSeconds(0.2f);

    /// <summary>
    /// Pausing schedules a local push and resuming cancels them all. After loading, every coroutine
    /// on ResourceManager is stopped, including any earlier AppPauseLoop, so only the newest pause
    /// event is processed.
    /// </summary>
    private void OnApplicationPause( bool pause )
	{
        if (pause)
        {
            SetLocalPush();
        }
        else
        {
            CancelAllLocalPush();
        }

       if (m_isLoadingEnd)
           {
               SingletonObject<ResourceManager>.Instance.StopAllCoroutines();
               SingletonObject<ResourceManager>.Instance.StartCoroutine(AppPauseLoop(pause));
           }


    }

    /// <summary>
    /// Checks the cases in order, and the first match ends the coroutine. If none match, it waits
    /// 0.2 s and tries again. _limite grows by Time.deltaTime per pass, not by 0.2, so the number
    /// of retries depends on frame time.
    /// </summary>
    IEnumerator AppPauseLoop(bool pause)
    {
        var panel = SingletonObject<UIManager>.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);

        Debug.LogFormat("AppPauseLoop : {0}  {1}  {2} ", pause, SingletonObject<GameManager>.Instance.GetState(), GameManager.m_GameMode);
        float _limite = 0f;

        while (_limite < 1f)
        {
            // Backgrounded during a MULTI game that has not ended: replay recording stops,
            // ClientMGR is told, and this client becomes the sync RECEIVER.
            if (pause && SingletonObject<GameManager>.Instance.GetState() != FlowState.GAME_END && GameManager.m_GameMode == eGameMode.MULTI)
            {
                Singleton<ReplayController>.Instance.ResetReplay();
                Singleton<ReplayController>.Instance.SetRecording(false);

                m_isPause = true;
                m_ingamePause = true;
                Singleton<ClientMGR>.Instance.AppPause();
                GameManager.SyncState = eSyncState.RECEIVER;
                yield break;
            }

            // In AI mode, only the pause is recorded, plus a disconnect if the match has not
            // started yet.
            if (pause && SingletonObject<GameManager>.Instance.GetState() != FlowState.GAME_END && GameManager.m_GameMode == eGameMode.AI)
            {
                m_isPause = true;
                if (!GameManager.m_isGameStart)
                    GameManager.Game_Disconect_ForAi();
                yield break;
            }

            // Reached with m_isPause set when neither backgrounding case matched, normally on
            // resume. The game clock is resynced before the flag is cleared.
            if (m_isPause)
            {
                if (GameManager.m_ModeObject != null)
                    GameManager.m_ModeObject.SetGameTime();

                Singleton<ReplayController>.Instance.ResetReplay();
                Singleton<ReplayController>.Instance.SetRecording(false);

                m_isPause = false;
                yield break;
            }

            //일시중지
            if (pause && panel != null && panel.gameObject.activeInHierarchy)
            {
                AnimatorStateInfo state = panel.animator.GetCurrentAnimatorStateInfo(0);
                if (state.IsName("search_idle") || state.IsName("GotoSearch"))
                {
                    //매치메이킹중에는 화면복귀시 다시 로비로 튕김
                    panel.animator.Play("GotoStadium");
                    Singleton<ClientMGR>.Instance.CancelMatching();
                }

                var gift = SingletonObject<UIManager>.Instance.GetPanel<PopupGiftbox>(UIKey.popup_giftbox);
                if (gift)
                    gift.EndPanel();


                Singleton<NetworkManager>.Instance.getRemainTime();
                yield break;
            }

            //튜토리얼
            if (!pause && AccountManager.isTutorial)
            {
                Singleton<NetworkManager>.Instance.getRemainTime();
                yield break;
            }

            _limite += Time.deltaTime;
            yield return waitPauseLoop;
        }
    }

    /// <summary>
    /// Resets static account state, shuts down the client and clears the NetworkManager singleton,
    /// then loads scene 0. isClear false calls ClearSDK; true calls the fuller Clear.
    /// </summary>
    public void Reload(bool isClear = false)
    {
        PopupDaily.m_isFirst = true;
        AccountManager.m_LeagueOvenCount = null;
        AccountManager.m_IsWarningInventory = false;
        Singleton<ClientMGR>.Instance.Destroy_ClientMGR(eSHUTDOWN_TYPE.QUIT);
        Singleton<NetworkManager>.Clear();

        if(isClear == false)
            SingletonObject<AlvaraManager>.Instance.ClearSDK();
        else
            SingletonObject<AlvaraManager>.Instance.Clear();

        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// The enum name is the localization key. With no text found, no popup opens. The popup
    /// receives the follow-up action for this error, or null. Text such as "Need {0} gold" with
    /// args {50} becomes "Need 50 gold". string.Format runs on every path, so placeholders need
    /// matching args.
    /// </summary>
    public void CallErrorMessage(ErrorType _type, params object[] args)
    {
        string _message = Singleton<DataManager>.Instance.GetLanguage(_type.ToString());
        
        if (string.IsNullOrEmpty(_message))
            return;
        PopupBase _panel = SingletonObject<UIManager>.Instance.OpenPanel<PopupBase>(UIKey.popup_notice, CheckErrorEvent(_type));
        
        if (_panel)
        {
            if (args != null)
                _panel.SetText(string.Format(_message,args));
            else
                _panel.SetText(string.Format(_message));
        }
    }

    /// <summary>
    /// Works like the world-error overload but uses the club map and leaves curErrorType unchanged.
    /// </summary>
    public void CallErrorMessage(ClubErrorType _type, params object[] args)
    {
        string _message = Singleton<DataManager>.Instance.GetLanguage(_type.ToString());

        if (string.IsNullOrEmpty(_message))
            return;
        PopupBase _panel = SingletonObject<UIManager>.Instance.OpenPanel<PopupBase>(UIKey.popup_notice, CheckErrorEvent(_type));

        if (_panel)
        {
            if (args != null)
                _panel.SetText(string.Format(_message, args));
            else
                _panel.SetText(string.Format(_message));
        }
    }

    /// <summary>
    /// Builds the map on first use and records the type for ApplicationQuit's log. When
    /// Utility.CheckDictionary returns true for the key, no action is returned; otherwise the
    /// mapped action is looked up.
    /// </summary>
    Action CheckErrorEvent(ErrorType _type)
    {
        if (m_WorldErrorAction == null)
            InitWorldErrorAction();
        curErrorType = _type;
        return (Utility.CheckDictionary(_type, m_WorldErrorAction) == true) ? null : m_WorldErrorAction[_type];
    }

    Action CheckErrorEvent(ClubErrorType _type)
    {
        if (m_ClubErrorAction == null)
            InitClubErrorAction();

        return (Utility.CheckDictionary(_type, m_ClubErrorAction) == true) ? null : m_ClubErrorAction[_type];
    }

    /// <summary>
    /// Some codes quit the app, nickname codes reset the nickname send flag, currency codes open
    /// shop tabs, and club kick or breakup both run KickClub.
    /// </summary>
    void InitWorldErrorAction()
    {
        m_WorldErrorAction = new Dictionary<ErrorType, Action>();
        m_WorldErrorAction.Add(ErrorType.STATUS_CHECK_SERVER, ApplicationQuit);
        m_WorldErrorAction.Add(ErrorType.STATUS_ALREADY_NICK_NAME, NickNamePopupPanel.SetSendFlag);
        m_WorldErrorAction.Add(ErrorType.STATUS_STRING_VALUE_IS_TOO_LONG, NickNamePopupPanel.SetSendFlag);
        m_WorldErrorAction.Add(ErrorType.STATUS_STRING_VALUE_IS_UNKNOWN, NickNamePopupPanel.SetSendFlag);
        m_WorldErrorAction.Add(ErrorType.STATUS_DUPLICATE_SIGN_IN, ApplicationQuit);
        m_WorldErrorAction.Add(ErrorType.STATUS_BLOCKED_USER, ApplicationQuit);
        m_WorldErrorAction.Add(ErrorType.STATUS_INVALID_ACESS_TOKEN, ApplicationQuit);

        //경기 도중 연결이 끊어지면 스타디움씬으로 이동
        m_WorldErrorAction.Add(ErrorType.STATUS_MATCHING_REQUEST_ERROR , GotoStadiumAnimation);
        
        //버전체크 템플릿 통신 실패
        m_WorldErrorAction.Add(ErrorType.STATUS_VERSION_ERROR , GotoStoreURL);
        m_WorldErrorAction.Add(ErrorType.STATUS_JEWEL_ERROR , GotoShopJewel);
        m_WorldErrorAction.Add(ErrorType.STATUS_GOLD_ERROR , GotoShopGold);

        m_WorldErrorAction.Add(ErrorType.STATUS_ACCOUNT_CHECK_FAILED, ResetTitle);
        m_WorldErrorAction.Add(ErrorType.STATUS_CLUB_NOT_EXIST, ResetAccountClubInfo);

        m_WorldErrorAction.Add(ErrorType.STATUS_KICK_CLUB, KickClub);
        m_WorldErrorAction.Add(ErrorType.STATUS_BREAKUP_CLUB, KickClub);
    }

    void InitClubErrorAction()
    {
        m_ClubErrorAction = new Dictionary<ClubErrorType, Action>();
        // Mapped straight to Application.Quit, so club errors quit without the log line that
        // ApplicationQuit writes.
        m_ClubErrorAction.Add(ClubErrorType.history_index_error, Application.Quit);
    }

    /// <summary>
    /// Throttles shop refreshes. While the stored time is still ahead, calls are ignored. Otherwise
    /// the next allowed time is set and getShopList is scheduled after the same delay. With
    /// cookie_refresh_time 300, the request fires after 300 s and calls in between do nothing.
    /// </summary>
    public void RefreshShopList()
    {
        if (m_refresh_time > DateTime.UtcNow)
            return;

        var _cookie_refresh_time = AccountManager.cookie_refresh_time;
        m_refresh_time = DateTime.UtcNow.AddSeconds(_cookie_refresh_time);
        StartCoroutine(Utility.TimerEvent(_cookie_refresh_time, () => Singleton<NetworkManager>.Instance.getShopList()));
    }


    void Update()
    {
        // Runs AccountManager's time handling once per frame.
        AccountManager.TimeEvent();
    }

    /// <summary>
    /// chargeTime is in minutes and is subtracted from the event total before converting to
    /// seconds; a total of 60 with a charge of 15 gives 2700. A negative event type leaves the
    /// connect-event statics unchanged.
    /// </summary>
    public void ConnectingEventTimer( int chargeTime )
    {
        var dManager = Singleton<DataManager>.Instance;

        StadiumPanel.SetConnectEventBtnCommand();

        int _type = dManager.GetEventType(2);
        
        if ( 0 <= _type )
        {

            var _evenIdx = 0;
            var _totalTime = 0;
            dManager.GetDoingConditionIndex( _type, out _evenIdx, out _totalTime );
            
            // Both the duration and the index must be positive to arm the countdown; otherwise the
            // event is marked absent.
            if ( 0 < _totalTime && 0 < _evenIdx )
            {
				AccountManager.m_ExistConnectEvent = true;
				AccountManager.m_ConnectEventRemainTime = ( _totalTime - chargeTime ) * 60;
				AccountManager.m_ConnectEvenIdx = _evenIdx;
            }
            else
            {
				AccountManager.m_ExistConnectEvent = false;
				AccountManager.m_ConnectEvenIdx = 0;
            }
        }
    }

    public void StartUserLinkDataToAlvara()
    {
        // Posts the link log every 60 s with no stop condition; each call starts another repeating
        // timer.
        StartCoroutine(Utility.RepeatTimerEvent(60f, () => Singleton<NetworkManager>.Instance.PostFormDataToAlvara(AlvaraLogType.ALVARA_LINK)));
    }

    public void Vibration()
    {
        if (VibrationFlag == 1)
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// Starts unloading unused assets without waiting for the async result. It then forces
    /// collection of generations 0 to 2 in turn, followed by three full collections.
    /// </summary>
    public static void GarbageClear()
    {
        Resources.UnloadUnusedAssets();
        for (int i = 0; i < 3; i++)
        {
            System.GC.Collect(i, GCCollectionMode.Forced);
        }
        
        for (int i = 0; i < 3; i++)
        {
            System.GC.Collect();
        }
    }

    public void StartClubHeartBeat()
    {
        StartCoroutine(ClubHeartbeat());
    }

    /// <summary>
    /// Loops while a club ip is set and isConnectClubServer is true. Every 20 s of real time,
    /// unaffected by timeScale, it sends a heartbeat only if the club socket is connected. The log
    /// line marks the loop's exit, and each StartClubHeartBeat call starts a separate loop.
    /// </summary>
    IEnumerator ClubHeartbeat()
    {
        ClientMGR mgr = Singleton<ClientMGR>.Instance;

        while (!string.IsNullOrEmpty(AccountManager.club.ip) && AccountManager.isConnectClubServer)
        {
            if (mgr.IsClubConnected)
            { 
                mgr.ClubHeartbeat();
            }
            yield return new WaitForSecondsRealtime(20.0f);
        }

        Debug.LogFormat("AccountManager.club.ip  : {0}    AccountManager.isConnectClubServer : {1}   clubHeartBeat ENd" , AccountManager.club.ip , AccountManager.isConnectClubServer);
    }

    /// <summary>
    /// Never exits; sends a world heartbeat every 20 s of real time while connected.
    /// </summary>
    IEnumerator WorldHeartbeat()
    {
        ClientMGR mgr = Singleton<ClientMGR>.Instance;

        while (true)
        {
            if (mgr.IsWorldConnected)
            {
                mgr.Heartbeat();
            }

            yield return new WaitForSecondsRealtime(20.0f);
        }
    }

    /// <summary>
    /// Returns false without touching ClientMGR when the club ip is empty; otherwise it sets the
    /// address, opens a new club socket and returns true.
    /// </summary>
    public bool ConnectClubServer()
    {
        bool _isEmpty = string.IsNullOrEmpty(AccountManager.club.ip);
        if (!_isEmpty)
        {
            Singleton<ClientMGR>.Instance.SetClubServerAddress(AccountManager.club.ip, AccountManager.club.port);
            Singleton<ClientMGR>.Instance.NewClubSocket();
        }

        return ! _isEmpty;
    }

    readonly WaitForSeconds messageWait = new WaitForSeconds(0.1f);
    public void ClubMessageExecute()
    {
        StartCoroutine(MessageExecute());
    }

    /// <summary>
    /// Waits up to five 1 s intervals for the club socket. If isConnectClubServer is set, it
    /// dequeues messages one at a time, 0.1 s apart, and calls each handler with its message; the
    /// handler's bool result is not used. Draining stops when the queue empties or the connection
    /// drops.
    /// </summary>
    IEnumerator MessageExecute()
    {
        ClientMGR mgr = Singleton<ClientMGR>.Instance;

        int timeOutCount = 0;
        
        while(!mgr.IsClubConnected && timeOutCount < 5)
        {
            timeOutCount++;
            yield return new WaitForSeconds(1f);
        }

        if (AccountManager.isConnectClubServer == false)
        {
            //소켓 연결 끊김
        }
        else
        {
            while (0 < mgr.ClubMessage.Count && mgr.IsClubConnected)
            {
                KeyValuePair<baseClubChat, Func<baseClubChat, bool>> data = mgr.ClubMessage.Dequeue();
                data.Value(data.Key);
                yield return messageWait;
            }
        }

        // Messages are left over only when the socket is down; a reconnect prompt appears only if
        // the social panel is visible.
        if(0 < mgr.ClubMessage.Count && !mgr.IsClubConnected)
        {
            SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);

            if (panel != null && panel.gameObject.activeInHierarchy)
            {
                mgr.PopupNoticeNewClubSocket();
            }
        }
    }

    /// <summary>
    /// Once per second it lowers both ad timers, holding them at 0. The nullable inventory-oven
    /// timer keeps falling below zero. At or below zero, it requests the oven open on every tick
    /// while it stays non-null.
    /// </summary>
    IEnumerator RemainTimeRoutineSec()
    {
        WaitForSeconds wait = new WaitForSeconds(1f);

        while (true)
        {
            AccountManager.gold_ads_time--;
            if (AccountManager.gold_ads_time < 0)
                AccountManager.gold_ads_time = 0;

            AccountManager.jewel_ads_time--;
            if (AccountManager.jewel_ads_time < 0)
                AccountManager.jewel_ads_time = 0;

            if (AccountManager.m_OpeningOvenTime != null)
            {
                if(AccountManager.m_OpeningOvenTime <= 0)
                    Singleton<NetworkManager>.Instance.TryOpenInventoryOven(AccountManager.m_OpeningOvenIndex);

                AccountManager.m_OpeningOvenTime--;
            }

            yield return wait;
        }
    }

    public void CheckConnectTimeOut(float sec, bool isLoading)
    {
        StartCoroutine(CheckConnectTimeOutEnumerator(sec, isLoading));
    }
    /// <summary>
    /// The loading popup opens only when no disconnect is flagged, loading was requested and no
    /// server move is in progress. It then polls each frame, in scaled time, until connected or sec
    /// has passed. After a frame, a failed connect offers a new socket only if a PausePanel exists;
    /// a success clears the flag and starts TCP processing.
    /// </summary>
    public IEnumerator CheckConnectTimeOutEnumerator(float sec, bool isLoading)
    {
        if (!BaseMode.m_DisconnectNetwork && isLoading && !Singleton<ClientMGR>.Instance.m_MoveServer)
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_loading);
        
        float time = 0f;
        while (!Singleton<ClientMGR>.Instance.IsWorldConnected && time < sec)
        {
            time += Time.deltaTime;
            yield return null;
        }

        SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.popup_loading);
        
        yield return null;

        if (!Singleton<ClientMGR>.Instance.IsWorldConnected)
        {
            var pause = SingletonObject<UIManager>.Instance.GetPanel<BasePanel>(UIKey.PausePanel);
            if (pause == null)
            {
                BaseMode.m_DisconnectNetwork = false;
                //리슨서버 연결실패
            }
            else
            {
                Singleton<ClientMGR>.Instance.PopupNoticeNewWorldSocket();
            }
        }
        else
        {
            BaseMode.m_DisconnectNetwork = false;
            Singleton<ClientMGR>.Instance.StartTCPprocessEnumerator();
        }
    }

    /// <summary>
    /// The request is logged on every call, but a retry is scheduled only when isPopupNotice
    /// returns true for the key.
    /// </summary>
    public void RetryHttpRequest(float sec, string strUrl, WWWForm form, NetworkManager.NetworkKey key)
    {
        Debug.LogFormat("RetryHttpRequest : {0}, {1}", strUrl, key);
        if( Singleton<NetworkManager>.Instance.isPopupNotice(key) )
            StartCoroutine(RetryHttpRequestEnumerator(sec, strUrl, form, key));
    }
    /// <summary>
    /// Shows the loading popup for sec scaled seconds, then hides it and hands the retry decision
    /// to NetworkManager.
    /// </summary>
    public IEnumerator RetryHttpRequestEnumerator(float sec, string strUrl, WWWForm form, NetworkManager.NetworkKey key)
    {
        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_loading);

        float time = 0f;
        while (time < sec)
        {
            time += Time.deltaTime;
            yield return null;
        }

        SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.popup_loading);

        Singleton<NetworkManager>.Instance.PopupNoticeRetryPostFormData(strUrl, form, key);
    }

    public void StartAiResultTimeOutEnumerator(float limite = 3f)
    {
        StartCoroutine(AiResultTimeOutEnumerator(limite));
    }
    /// <summary>
    /// Waits up to limite scaled seconds for the result packet; if none has arrived, it opens the
    /// loading popup and leaves it open.
    /// </summary>
    public IEnumerator AiResultTimeOutEnumerator(float limite)
    {
        float time = 0f;
        while (time < limite && !BaseMode.m_IsRevResultPacket)
        {
            time += Time.deltaTime;
            yield return null;
        }

        if (!BaseMode.m_IsRevResultPacket)
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_loading);
    }

    public void LoadGameResources(int grade)
    {
        StartCoroutine(LoadGameResourcesEnumerator(grade));
    }

    /// <summary>
    /// Loads nine resource steps, 0 to 8, one per frame, and stops if the mode returns to LOGIN. In
    /// AI mode, steps 7 and 8 also wait one random delay of 0 to 1 s, chosen once. Each step adds
    /// 15 to the pause gauge, 135 in total.
    /// </summary>
    IEnumerator LoadGameResourcesEnumerator(int grade)
    {
        GameManager manager = SingletonObject<GameManager>.Instance;
        PausePanel pause = SingletonObject<UIManager>.Instance.GetPanel<PausePanel>(UIKey.PausePanel);
        WaitForSeconds wait = new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));

        for (int i = 0; i <= 8; i++)
        {
            if (GameManager.m_GameMode == eGameMode.LOGIN)
                yield break;

            manager.LoadResources(grade, i);
            yield return null;

            if (GameManager.m_GameMode == eGameMode.AI && 6 < i)
                yield return wait;

            if (pause)
                pause.AddLoadingGauge(15f);
        }
    }
    

    public void RetryConnectClubServer()
    {
    }

    /// <summary>
    /// Gives a language code and a country code that can differ, for example Spanish gives "SP" and
    /// "ES". Both Chinese values give "CNS", and English plus any unlisted language give "US" and
    /// "US".
    /// </summary>
    public void GetSystemLanguageAndCountry(out string language_code, out string country_code)
    {
        SystemLanguage _lang = Application.systemLanguage;
        switch (_lang)
        {
            case SystemLanguage.English:
                language_code = "US";
                country_code = "US";
                break;
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.Chinese:
                language_code = "CNS";
                country_code = "CN";
                break;
            case SystemLanguage.ChineseTraditional:
                language_code = "CNT";
                country_code = "CN";
                break;
            case SystemLanguage.Japanese:
                language_code = "JP";
                country_code = "JP";
                break;
            case SystemLanguage.Portuguese:
                language_code = "PT";
                country_code = "PT";
                break;
            case SystemLanguage.Spanish:
                language_code = "SP";
                country_code = "ES";
                break;
            case SystemLanguage.Russian:
                language_code = "RS";
                country_code = "RU";
                break;
            case SystemLanguage.Korean:
                language_code = "KR";
                country_code = "KR";
                break;
            default:
                language_code = "US";
                country_code = "US";
                break;
        }
    }

    /// <summary>
    /// Opens one popup by priority: daily attendance, then medal celebration, then support cookies,
    /// and otherwise the event popup.
    /// </summary>
    public void OpenStartUI()
    {
        if (Singleton<DataManager>.Instance.m_IsGetAttendEvent && Singleton<DataManager>.Instance.m_DicAttendEvent != null)
        {
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_daily);
        }
        else if (AccountManager.m_isNotifyMedal)
        {
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_celebration);
        }
        else if (0 < AccountManager.m_SupportCookie.listId.Count)
        {
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_receive_cookie);
        }
        else
        {
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_Event);
        }
    }

    /// <summary>
    /// Picks the smaller positive time of the inventory oven and the free oven, in seconds. With
    /// 600 and 300 it picks 300 and schedules the push 300000 ms ahead. Nothing is scheduled for 5
    /// s or less, or when CheckAlert refuses.
    /// </summary>
    void SetLocalPush()
    {
        long _remaintime = 0;
        Debug.Log("Call Localpush");
        //인벤토리오븐
        if ( AccountManager.m_OpeningOvenTime != null )
        {
            if ( 0 < AccountManager.m_OpeningOvenTime )
            {
                Debug.Log("InventoryOven => "+AccountManager.m_OpeningOvenTime.Value);
                _remaintime = AccountManager.m_OpeningOvenTime.Value;
            }
        }

        //무료오븐
        UserOven _freeOven = AccountManager.m_FreeOven;
        if (_freeOven != null)
        {
            if ( 0 < _freeOven.remain_time )
            {
                Debug.Log("FreeOven => "+_freeOven.remain_time);
                if ( _remaintime == 0 || _remaintime > _freeOven.remain_time )
                    _remaintime = _freeOven.remain_time;
            }
        }
            

        if (_remaintime > 5)
        {
            // CheckAlert is evaluated once for this log line and again for the decision.
            Debug.Log("새벽 알람" + CheckAlert(_remaintime));
            if (CheckAlert(_remaintime))
                SingletonObject<AlvaraManager>.Instance.CallLocalPush("Cookie Soccer", Singleton<DataManager>.Instance.GetLanguage("push_alert"), (int)_remaintime * 1000);
        }
    }

    void ConvertViewPort()
    {
        // Applies only when the pixel rect is exactly 1125 by 2436. The new viewport starts at
        // 0.0418 of the height, about 102 px, and spans 0.9039, about 2202 px, leaving a band of
        // about 132 px at the top.
        Rect _camRect = m_UICamera.pixelRect;
        if (_camRect.width == 1125f && _camRect.height == 2436f)
        {
            m_SafeAreaViewPort = new Rect(0f, 0.0418f, 1f, 0.9039f);
            m_UICamera.rect = m_SafeAreaViewPort.Value;
        }
    }

    void CancelAllLocalPush()
    {
        SingletonObject<AlvaraManager>.Instance.CallCancelLocalPush();
    }

    /// <summary>
    /// Push off returns false. With AlertFlag 0, pushes landing at local hour 22 or later, or hour
    /// 7 or earlier, are refused. From 21:00, 7200 s lands at 23:00 and returns false. Hour 7
    /// covers 07:00 to 07:59.
    /// </summary>
    bool CheckAlert(float remainTime)
    {
        if (PushAlertFlag == 0)
            return false;

        if (AlertFlag == 0)
        {
            DateTime dateTime = DateTime.Now.AddSeconds(remainTime);

            if (22 <= dateTime.Hour || dateTime.Hour <= 7)
                return false;
        }
        return true;
    }
    
#region ReponseErrorEvent

    /// <summary>
    /// The methods in this region run as notice-popup callbacks chosen by CheckErrorEvent.
    /// </summary>
    void ApplicationQuit()
    {
        Debug.Log(curErrorType + "    :   applicationQuit()");
        Application.Quit();
    }

    void GotoStadiumAnimation()
    {
        // Switches the stadium panel to its "preidle" animation when the panel exists.
        var panel = SingletonObject<UIManager>.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
        if (panel)
            panel.ChangeAnimation("preidle");
    }

    void GotoStoreURL()
    {
        Singleton<NetworkManager>.Instance.getStoreURL();
    }

    void GotoShopGold()
    {
        // Both shop actions do nothing without a lobby panel; otherwise they close popups before
        // switching tabs.
        var lobby = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
        if (lobby)
        {
            SingletonObject<UIManager>.Instance.RemovePopupPanel();
            lobby.GotoShopCoin();
        }
    }
    public void GotoShopJewel()
    {
        var lobby = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
        if (lobby)
        {
            SingletonObject<UIManager>.Instance.RemovePopupPanel();
            lobby.GotoShopJewel();
        }
    }

    void ResetTitle()
    {
        // Restores the title buttons after a failed account check.
        TitlePanel.ShowButtonCommand();
    }

    void ResetAccountClubInfo()
    {
        // Clears the club info and socket, then returns the social panel to its previous tab if it
        // exists.
        AccountManager.ResetClubInfoAndCloseSocket();
        SocialPanel _panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (_panel)
        { 
            _panel.SetPreTab();            
        }
    }

    public void KickClub()
    {
        // Switches the social panel to the club list, drops local club state and the socket, then
        // sets the club status to none on the server.
        SocialPanel.ChangeClubListTabCommand();
        AccountManager.ResetClubInfoAndCloseSocket();
        Singleton<NetworkManager>.Instance.setClubStatusNone();
    }
#endregion
}
