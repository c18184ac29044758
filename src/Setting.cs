/*
 * Drives the settings popup. ShowPanel copies the SystemManager flags onto the sliders as 0 or 1.
 * Each slider handler snaps its slider to 0 or 1 at the 0.5 midpoint, writes the flag back, saves
 * it through DataManager and sets m_isChange, and BackEvent then saves every setting again before
 * closing. The Facebook and WeChat toggles call AlvaraManager to link or log out, and they share
 * one timestamp that ignores a second press within a second. Other buttons open the language,
 * credits and coupon popups, the achievements UI or a terms page.
 */
using UnityEngine;
using System;

public class Setting : PopupBase
{
    [SerializeField]
    private UISlider m_VibrationBtn;  
    [SerializeField]
    private UISlider m_FxBtn;
    [SerializeField]
    private UISlider m_BgmBtn;
    [SerializeField]
    private UISlider m_PushAlert;
    [SerializeField]
    private UISlider m_Alert;
    [SerializeField]
    private GameObject m_languageBtn;
    [SerializeField]
    private GameObject m_LeaderBoard;
    [SerializeField]
    private GameObject m_DocuBtn;
    [SerializeField]
    private GameObject m_CreditBtn;
    [SerializeField]
    private GameObject m_CouponBtn;
    [SerializeField]
    private UIToggle m_FacebookBtn;
    [SerializeField]
    private UIToggle m_WeChatBtn;
    [SerializeField]
    private UISprite m_Country;
    [SerializeField]
    private UISprite m_GameIcon;
    [SerializeField]
    private UILabel m_GameText;
            
    /// <summary>
    /// Set by any setting change since OnEnable; BackEvent saves all settings only when it is true.
    /// </summary>
    bool m_isChange;
    /// <summary>
    /// Set by ShowPanel; the next Vibration call only clears it and returns.
    /// </summary>
    bool m_firstVibe ;

    /// <summary>
    /// Values restored to the toggles when a press is throttled; set only by SetFacebookBtn and
    /// SetWechatBtn.
    /// </summary>
    bool m_facebookPreValue;
    bool m_wechatPreValue;
    /// <summary>
    /// Time of the last accepted Facebook or WeChat press. Both handlers read and write it, and
    /// ShowPanel resets it to 0.
    /// </summary>
    float m_facebookTime;

    void OnEnable()
    {
        m_isChange = false;
    }

    protected override void Start()
    {
        base.Start();
        
        UIEventListener.OnClickEvent(m_LeaderBoard, PressLeaderBoard );
        UIEventListener.OnClickEvent(m_languageBtn, pressLanguageBtn);
        UIEventListener.OnClickEvent(m_DocuBtn, PressDocuBtn);
        UIEventListener.OnClickEvent(m_CreditBtn, PressCreditBtn);
        UIEventListener.OnClickEvent(m_FacebookBtn.gameObject, PressFacebookBtn);
        UIEventListener.OnClickEvent(m_WeChatBtn.gameObject, PressWeChatBtn);
        UIEventListener.OnClickEvent(m_CouponBtn, PressCouponBtn);
    }

    public override void ShowPanel( System.Action action )
    {
        base.ShowPanel( action );

        m_firstVibe = true;
        
        // Flags are stored as ints; 1 maps to a full slider and any other value to an empty one.
        m_BgmBtn.value = 1 == SingletonObject<SystemManager>.Instance.BgmFlag ? 1 : 0;
        m_FxBtn.value = 1 == SingletonObject<SystemManager>.Instance.SfxFlag ? 1 : 0;
        m_VibrationBtn.value = 1 == SingletonObject<SystemManager>.Instance.VibrationFlag ? 1 : 0;
        m_PushAlert.value = 1 == SingletonObject<SystemManager>.Instance.PushAlertFlag ? 1 : 0;
        m_Alert.value = 1 == SingletonObject<SystemManager>.Instance.AlertFlag ? 1 : 0;
        UpdatePlatformBtn();
        m_facebookTime = 0;
        SetGameCenter();
    }

    public void UpdatePlatformBtn()
    {
        // Picks WeChat for WeChat logins, or for visitor logins with language code CNS, and
        // Facebook otherwise.
        if (SingletonObject<AlvaraManager>.Instance.m_LoginType == LoginType.wechat || 
            ((SingletonObject<AlvaraManager>.Instance.m_LoginType == LoginType.visitor) 
                && (SingletonObject<SystemManager>.Instance.LanguageCode.CompareTo("CNS") == 0)))//wechat 이거나 중국인 경우
        {
            Debug.Log("wechat btn");
            m_FacebookBtn.SetActive(false);
            m_WeChatBtn.SetActive(true);
        }
        else
        {
            Debug.Log("facebook btn");
            m_FacebookBtn.SetActive(true);
            m_WeChatBtn.SetActive(false);
        }

        // These lines run after the branch, so they set the final visibility: Facebook shown,
        // WeChat hidden.
        m_FacebookBtn.SetActive(true);
        m_WeChatBtn.SetActive(false);

        // Each toggle's value shows whether the current login uses that platform.
        m_WeChatBtn.value = SingletonObject<AlvaraManager>.Instance.m_LoginType == LoginType.wechat;
        m_FacebookBtn.value = SingletonObject<AlvaraManager>.Instance.m_LoginType == LoginType.facebook;// onoff
    }

    /// <summary>
    /// Snaps the slider to its nearer end, so 0.4 becomes 0 and 0.6 becomes 1, then stores it as
    /// the int flag and saves it.
    /// </summary>
    public void Sfx()
    {
        if (m_FxBtn.value < 0.5f)
        {
            m_FxBtn.value = 0;
        }
        else
        {
            m_FxBtn.value = 1;
        }
        
        SingletonObject<SystemManager>.Instance.SfxFlag = (int)m_FxBtn.value;
        Singleton<DataManager>.Instance.Save(DataKey.SFX, SingletonObject<SystemManager>.Instance.SfxFlag);
        m_isChange = true;
    }

    /// <summary>
    /// Uses the same snapping as Sfx, and also stops the background music at 0 or starts the lobby
    /// track at 1.
    /// </summary>
    public void Bgm()
    {
        if (m_BgmBtn.value < 0.5f)
        {
            m_BgmBtn.value = 0;
            SingletonObject<SoundManager>.Instance.StopBGM();
        }
        else
        {
            m_BgmBtn.value = 1;
            SingletonObject<SoundManager>.Instance.PlayBGM(BGMType.bgm_lobby);
        }

        SingletonObject<SystemManager>.Instance.BgmFlag = (int)m_BgmBtn.value;
        Singleton<DataManager>.Instance.Save(DataKey.BGM, SingletonObject<SystemManager>.Instance.BgmFlag);
        m_isChange = true;
    }

    /// <summary>
    /// After the skipped first call, a slider at 0.5 or above vibrates exactly once. Above 0.9 the
    /// device vibrates before the slider snaps to 1; from 0.5 to 0.9 it snaps to 1 and the later
    /// check vibrates instead, so 0.7 becomes 1 and vibrates there. Below 0.5 it snaps to 0 without
    /// vibrating.
    /// </summary>
    public void Vibration()
    {
        if ( m_firstVibe )
        {
            m_firstVibe = false;
            return;
        }
        bool isVibrate = false;
        if (m_VibrationBtn.value < 0.5f)
        {
            m_VibrationBtn.value = 0;
        }
        else
        {
            if (0.9f < m_VibrationBtn.value)
            {
                isVibrate = true;
                SingletonObject<SystemManager>.Instance.Vibration();
            }
            m_VibrationBtn.value = 1;
        }

        if ( isVibrate == false && m_VibrationBtn.value == 1.0f )
        {
            SingletonObject<SystemManager>.Instance.Vibration();
        }
        SingletonObject<SystemManager>.Instance.VibrationFlag = (int)m_VibrationBtn.value;
        Singleton<DataManager>.Instance.Save(DataKey.Vibration, SingletonObject<SystemManager>.Instance.VibrationFlag);
        m_isChange = true;
    }

    /// <summary>
    /// Turning push alerts off also turns the alert slider off, so both flags are written and saved
    /// together.
    /// </summary>
    public void PressPushAlert(GameObject go)
    {
        if (m_PushAlert.value < 0.5f)
        {
            m_PushAlert.value = 0;
            m_Alert.value = 0;
        }
        else
        {
            m_PushAlert.value = 1;
        }

        SingletonObject<SystemManager>.Instance.PushAlertFlag = (int)m_PushAlert.value;
        SingletonObject<SystemManager>.Instance.AlertFlag = (int)m_Alert.value;
        Singleton<DataManager>.Instance.Save(DataKey.SoftAlert, SingletonObject<SystemManager>.Instance.AlertFlag);
        Singleton<DataManager>.Instance.Save(DataKey.PushAlert, SingletonObject<SystemManager>.Instance.PushAlertFlag);
        m_isChange = true;
    }

    /// <summary>
    /// The alert slider holds a value only when push alerts are fully on; otherwise it is reset to
    /// 0, and the method returns without saving or setting m_isChange.
    /// </summary>
    public void PressAlert(GameObject go)
    {
        if (m_PushAlert.value < 1.0f)
        {
            m_Alert.value = 0;
            return;
        }
        if (m_Alert.value < 0.5f)
            m_Alert.value = 0;
        else
            m_Alert.value = 1;
        SingletonObject<SystemManager>.Instance.AlertFlag = (int)m_Alert.value;
        Singleton<DataManager>.Instance.Save(DataKey.SoftAlert, SingletonObject<SystemManager>.Instance.AlertFlag);
        m_isChange = true;
    }

    void PressLeaderBoard(GameObject go)
    {
        Debug.Log("PressLeaderBoard");
        SingletonObject<AchievementMgr>.Instance.ShowAchievementsUI();
    }

    void pressLanguageBtn( GameObject go )
    {
        SingletonObject<UIManager>.Instance.OpenPanel( UIKey.popup_language, null );        
    }

    /// <summary>
    /// Always shows the Google Play label and icon.
    /// </summary>
    public void SetGameCenter()
    {
            m_GameText.text = Singleton<DataManager>.Instance.GetLanguage("google_play");
            m_GameIcon.spriteName = "img_gamecenter_google";
    }

    protected override void PressCloseBtn( GameObject go )
    {
        BackEvent();
    }

    /// <summary>
    /// Saves all six settings, including the language code, when anything has changed, then hands
    /// over to the base close.
    /// </summary>
    public override void BackEvent()
    {
        if (m_isChange)
        {
            Singleton<DataManager>.Instance.Save(DataKey.BGM, SingletonObject<SystemManager>.Instance.BgmFlag);
            Singleton<DataManager>.Instance.Save(DataKey.SFX, SingletonObject<SystemManager>.Instance.SfxFlag);
            Singleton<DataManager>.Instance.Save(DataKey.Vibration, SingletonObject<SystemManager>.Instance.VibrationFlag);
            Singleton<DataManager>.Instance.Save(DataKey.LanguageCode, SingletonObject<SystemManager>.Instance.LanguageCode);
            Singleton<DataManager>.Instance.Save(DataKey.SoftAlert, SingletonObject<SystemManager>.Instance.AlertFlag);
            Singleton<DataManager>.Instance.Save(DataKey.PushAlert, SingletonObject<SystemManager>.Instance.PushAlertFlag);
        }
        base.BackEvent();
    }

    /// <summary>
    /// Opens a fixed terms page in the browser.
    /// </summary>
    void PressDocuBtn( GameObject go )
    {
        Application.OpenURL("http://publisher.example/en/wap/conditions.html");
    }

    void PressCreditBtn(GameObject go)
    {
        SingletonObject<UIManager>.Instance.OpenPanel( UIKey.popup_credits, null );
    }

    /// <summary>
    /// A press within one second of the last accepted Facebook or WeChat press restores the toggle
    /// to m_facebookPreValue and does nothing else.
    /// </summary>
    void PressFacebookBtn( GameObject go)
    {
        if ((Time.time - m_facebookTime) < 1)
        {
            m_FacebookBtn.value = m_facebookPreValue;
            return;//클릭
        }       //이슈로 1초에 1번만 클릭되도록 수정함
        m_facebookTime = Time.time;
       
        // With the toggle off while logged in with Facebook, this logs out; in every other case it
        // calls CallConversionFacebook.
        LoginType Type = SingletonObject<AlvaraManager>.Instance.m_LoginType;
        if(!(m_FacebookBtn.value) && Type == LoginType.facebook)
        {
            SingletonObject<AlvaraManager>.Instance.CallLogout();
        }
        else
        {
            SingletonObject<AlvaraManager>.Instance.CallConversionFacebook();
        }
    }

    /// <summary>
    /// Mirrors PressFacebookBtn for the WeChat toggle. Because it shares m_facebookTime, a WeChat
    /// press within a second of a Facebook press is also blocked.
    /// </summary>
    void PressWeChatBtn(GameObject go)
    {
        if (( Time.time - m_facebookTime )< 1)
        {
            m_WeChatBtn.value = m_wechatPreValue;            
            return;//클릭
        }       //이슈로 1초에 1번만 클릭되도록 수정함
        m_facebookTime = Time.time;
        
        LoginType Type = SingletonObject<AlvaraManager>.Instance.m_LoginType;
        Debug.LogFormat(" m_WeChatBtn.value : {0} loginType : {1}", m_WeChatBtn.value, Type);
        
        // With the toggle off while logged in with WeChat, this logs out; otherwise it calls
        // SetWeChatFuncAndDone with 2.
        if (!(m_WeChatBtn.value) && Type == LoginType.wechat)
        {
            SingletonObject<AlvaraManager>.Instance.CallLogout();
        }
        else
        {
            SingletonObject<AlvaraManager>.Instance.SetWeChatFuncAndDone(2);
        }
    }
    void PressCouponBtn(GameObject go)
    {
        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_coupon, null);
    }
    /// <summary>
    /// Sets the Facebook toggle and its throttle fallback value, and hides the WeChat toggle when
    /// the value is true.
    /// </summary>
    public void SetFacebookBtn(bool isActive)
    {
        if(isActive == true)
        {
            m_WeChatBtn.SetActive(false);
        }
        Debug.LogFormat("SetFacebookPlayBtn");
        m_FacebookBtn.value = isActive;
        m_facebookPreValue = isActive;
    }
    /// <summary>
    /// Sets the WeChat toggle and its throttle fallback value, and hides the Facebook toggle when
    /// the value is true.
    /// </summary>
    public void SetWechatBtn(bool isActive)
    {
        if(isActive == true)
        {
            m_FacebookBtn.SetActive(false);
        }
        Debug.LogFormat("SetWeChatPlayBtn");
        m_WeChatBtn.value = isActive;
        m_wechatPreValue = isActive;
    }

    /// <summary>
    /// Pressing U flips the WeChat toggle's value and logs it, without calling any login code.
    /// </summary>
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.U))
        {
            m_WeChatBtn.value = !m_WeChatBtn.value;
            Debug.Log("m_WeChatBtn.value : " + m_WeChatBtn.value);
        }
    }
}
