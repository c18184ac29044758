/*
 * Title screen that either logs in again with the stored account or shows guest, Facebook and
 * WeChat login buttons. SetActiveObject switches between the button group and a loading view.
 * While the loading view is visible, Update copies ResourceManager's loading percentage into the
 * bar and label. Login presses use a one-second delay plus a lock, and the lock is released by
 * SetActiveObject, a cancelled confirmation or an application pause.
 */
using UnityEngine;

public class TitlePanel : BasePanel {

	[SerializeField]
	private UISlider m_loading_processBar;

	[SerializeField]
	private UILabel m_LoadingLabel;

	[SerializeField]
	private UILabel m_Log;

	[SerializeField]
	private GameObject m_LoadingObject;

	[SerializeField]
	private GameObject m_GuestLogin;

	[SerializeField]
	private GameObject m_FaceBookLogin;

	[SerializeField]
	private GameObject m_WeChatLogin;

	[SerializeField]
	private GameObject m_BtnParent;

	/// <summary>
	/// Time of the last accepted press, used for the one-second spacing shared by all three login
	/// buttons.
	/// </summary>
	private float m_PressTime = 0f;

	/// <summary>
	/// Stays set after a login starts, so further presses are ignored until something releases it.
	/// </summary>
	private bool m_PressLock = false;

	/// <summary>
	/// Static helpers that find the open title panel and switch it to loading view or button view,
	/// doing nothing if no panel is found.
	/// </summary>
	public static void HideButtonCommand()
	{
		var panel = SingletonObject<UIManager>.Instance.GetPanel<TitlePanel>(UIKey.TitlePanel);
		if(panel)
		{
			panel.SetActiveObject(false);
		}
	}

	public static void ShowButtonCommand()
	{
		var panel = SingletonObject<UIManager>.Instance.GetPanel<TitlePanel>(UIKey.TitlePanel);
		if(panel)
		{
			panel.SetActiveObject(true);
		}
	}

	void Start()
	{
		UIEventListener.OnClickEvent(m_GuestLogin, pressVisitoerLoginBtn);
		UIEventListener.OnClickEvent(m_FaceBookLogin, pressFacebookLoginBtn);
		UIEventListener.OnClickEvent(m_WeChatLogin, pressWeChatLoginBtn);
	}

	public override void ShowPanel(System.Action action)
	{
		base.ShowPanel(action);
		
		m_loading_processBar.value = 0f;
		m_Log.text = Singleton<DataManager>.Instance.GetLanguage("title_log");
		
		// 타이틀 화면일때만 로비 BGM으로 바꾼다
		// 타이틀, 로비 외에는 로비 BGM을 건드리지 않는다.
		SingletonObject<SoundManager>.Instance.PlayBGM(BGMType.bgm_lobby);

		SetActiveObject(false);

		// Invoke with zero delay runs the login check on a later frame, after ShowPanel has
		// finished.
		Invoke("InvokeLoginCheck", 0);
	}

#region LoginCheck
	public void InvokeLoginCheck()
	{
		// A null or empty stored ID means there is no earlier login, so the buttons are shown.
		var id = Singleton<DataManager>.Instance.Load(DataKey.ID, (string)null);
		if(!string.IsNullOrEmpty(id))
		{
			CallLogin(id);
		}
		else
		{
			SetActiveObject(true);
		}
	}

	void CallLogin(string id)
	{
		// The stored login type picks the path: guest logs in directly, Facebook and WeChat check
		// the stored id, and any other value shows the buttons.
		var loginType = (LoginType)Singleton<DataManager>.Instance.Load(DataKey.LoginType, 0);
		switch(loginType) {
		case LoginType.visitor:							// 게스트 로그인
			SingletonObject<AlvaraManager>.Instance.CallLoginVisitor();
			break;
		case LoginType.facebook:						// 페이스북 로그인
			SingletonObject<AlvaraManager>.Instance.CheckLoginType(id, loginType);
			break;
		case LoginType.wechat:
			SingletonObject<AlvaraManager>.Instance.CheckLoginType(id, loginType);
			break;
		default:
			SetActiveObject (true);
			return;
		}
		SetActiveObject (false);
	}


	public void SetActiveObject(bool isActive)
	{
		Debug.LogFormat(" m_WeChatBtn.value : {0} loginType : {1}", isActive, SingletonObject<AlvaraManager>.Instance.m_LoginType);
		// The Facebook button is turned on every time, whatever the argument is.
		m_FaceBookLogin.SetActive(true);
		// The button group and the loading view are always opposites, and every switch also clears
		// the press lock.
		m_BtnParent.SetActive(isActive);
		m_LoadingObject.SetActive(!isActive);
		m_PressLock = false;
	}
#endregion

	public void SetMessage(string string_key)
	{
		m_Log.text = Singleton<DataManager>.Instance.GetLanguage(string_key);
	}



	void Update()
	{
		if(!m_LoadingObject.activeInHierarchy)
			return;
		// Runs only while the loading view is visible.
		var result = SingletonObject<ResourceManager>.Instance.LoadingPercent();
		m_loading_processBar.value = result;
		// The fraction becomes a whole percentage, e.g. 0.456 is shown as 46%.
		m_LoadingLabel.text = string.Format("{0:#0}%", result*100);
	}

	void pressVisitoerLoginBtn(GameObject go)
	{
		// btn press lock
		if(Time.time-m_PressTime < 1f) return;
		// A press within one second of the last accepted one is dropped before the lock is
		// checked.
		m_PressTime = Time.time;
		if(m_PressLock) return;
		m_PressLock = true;
		// If the stored type is already guest, a confirmation popup runs first; the alert text
		// changes when the WeChat button is visible.
		var loginType = (LoginType)Singleton<DataManager>.Instance.Load(DataKey.LoginType, 0);
		if(loginType == LoginType.visitor)
		{
			var key = "account_alert";
			if(m_WeChatLogin.activeInHierarchy) {
				key = "account_alert_sc";
			}
			var panel = SingletonObject<UIManager>.Instance.OpenNoticeYesNoPopupPanelWithTextAndOkBtnText(
				Singleton<DataManager>.Instance.GetLanguage(key),
				Singleton<DataManager>.Instance.GetLanguage("bind_ok"),
				SingletonObject<AlvaraManager>.Instance.CallLoginVisitor);
			// Cancelling the popup releases the lock so another button can be pressed.
			if(panel)
				panel.SetCancelEvent(()=>{m_PressLock = false;});
		}
		else
			SingletonObject<AlvaraManager>.Instance.CallLoginVisitor();
	}

	void pressFacebookLoginBtn(GameObject go)
	{
		// btn press lock
		if(Time.time-m_PressTime < 1f) return;
		m_PressTime = Time.time;
		if(m_PressLock) return;
		m_PressLock = true;

		SingletonObject<AlvaraManager>.Instance.CallLoginFacebook();
	}

	void pressWeChatLoginBtn(GameObject go)
	{
		// btn press lock
		if(Time.time-m_PressTime < 1f) return;
		m_PressTime = Time.time;
		if(m_PressLock) return;
		m_PressLock = true;

		// Passes 1 to AlvaraManager to begin WeChat login.
		SingletonObject<AlvaraManager>.Instance.SetWeChatFuncAndDone(1);
	}

	/// <summary>
	/// Clears the lock when the app is paused or resumed, so the buttons are not left stuck after
	/// switching to another app for login.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		m_PressLock = false;
	}
}
