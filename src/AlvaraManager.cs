/*
 * Connects the game to an Android activity plugin for several features: account login, Facebook
 * binding and friends, Google payments, rewarded video ads, store review prompts, local push and
 * announcements. Initialize must run first, because AndroidInit caches the Unity current activity
 * and nearly every later call goes through it. ClearJNI drops that activity again. Several
 * requests pass the name of a method on this object along with them, for example GetFacebookID,
 * GetFacebookFriends or LogoutAndRestart. Login state lives in m_AlvaraUserId, m_UserSgKey and
 * m_LoginType, while the ad and purchase flows carry m_ItemID and m_RequestProductCount from the
 * request to the later callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using CLUB_PACKET_DATA;

public class AlvaraManager : SingletonObject<AlvaraManager>
{
	#region 멤버변수
	public string m_AlvaraUserId { get; private set; }
	public LoginType m_LoginType { get; private set; }
	/// <summary>
	/// Friend profile images keyed by Facebook id. GetFacebookFriends creates this map anew only
	/// when a friend list is non-empty, so it stays null until the first non-empty list arrives.
	/// GetImage fills it as each download finishes.
	/// </summary>
	Dictionary<string, Texture2D> m_FriendTexture;

	/// <summary>
	/// Shop item for the rewarded ad in progress. CallPlayVideoAd sets it and onMediaIncentived
	/// resets it to 0; 0 means no reward is pending.
	/// </summary>
	int m_ItemID;
	string m_UserSgKey;
	/// <summary>
	/// Verification passes left after an order. iOSSuccessIAP sets it to 5 for a real order and
	/// GetProductList counts it down.
	/// </summary>
	int m_RequestProductCount;

	Dictionary<string, int> m_DicItemID;
	Dictionary<int, Product> m_DicProducts;
	struct Product
	{
		public string productID;
		public string price;

		public Product(string _pid, string _price )
		{ 
			productID = _pid;
			price = _price;
		}
	}

	string m_Currency;

	/// <summary>
	/// Consecutive login callbacks that came back without a user id. A successful LoginSuccess
	/// resets it to 0, and so does RetryLogin when it gives up.
	/// </summary>
	int m_retryLoginCount;

	System.Action m_WeChatLoginFunc;

	bool isCallAnnouncement;
	#endregion

	#region AndroidSDK
	AndroidJavaObject m_CurrentActivity;
	/// <summary>
	/// After AndroidInit this is the same object as m_CurrentActivity. SDK calls go through this
	/// field, while the ad plugin is handed m_CurrentActivity.
	/// </summary>
	AndroidJavaObject m_SDKActivity;
	#endregion
	#region initialize
	public void Initialize()
	{
		// AndroidInit has to come first, because GetIdfvOrAndroidid and GetIdfaOrImei call into
		// m_SDKActivity, which would otherwise still be null.
		AndroidInit();

		m_DicItemID = new Dictionary<string, int>();
		m_DicProducts = new Dictionary<int, Product>();

		SingletonObject<SystemManager>.Instance.idfv_or_androidId = GetIdfvOrAndroidid();
		SingletonObject<SystemManager>.Instance.idfa_or_imei = GetIdfaOrImei();

		Debug.LogFormat("AlvaraManager::Initialize end");
	}
	public void SetLoginType(string strLoginType = null)
	{
		// Converts the string to the enum and saves its integer value. LoginFailed later reads
		// that value back to choose its error popup.
		m_LoginType = Utility.ConvertEnum<LoginType>(strLoginType);
		Singleton<DataManager>.Instance.Save(DataKey.LoginType, (int)m_LoginType);
	}
	public void SetSellPrice( PaymenetShopinfo info )
	{
	}
	#endregion

	#region login
	public void LoginSuccess(string info = null)
	{
		// The payload is JSON with user_sgkey and userid. A missing or empty userid is not stored;
		// it goes to RetryLogin instead.
		JSONNode jsonNode = JSON.Parse(info);
		string sign_key = jsonNode["user_sgkey"].Value;
		string alvara_id = jsonNode["userid"].Value;
		if (string.IsNullOrEmpty(alvara_id))
		{
			RetryLogin();
			return;
		}
		m_retryLoginCount = 0;

		SetIDinfo(alvara_id, sign_key);
		Debug.LogFormat("AlvaraCallBackManager::LoginSuccess@ sign_key:{0} alvara_id:{1} login_type:{2}", m_UserSgKey, m_AlvaraUserId, m_LoginType);
		Singleton<DataManager>.Instance.Save(DataKey.ID, m_AlvaraUserId);

		// Game login starts only while the network layer is not yet logged in, so a repeated
		// success callback does not log in twice.
		if( Singleton<NetworkManager>.Instance.isLoginSuccess == false )
			RequestGameLogin();
	}
	public void SetIDinfo(string _AlvaraUserId, string _UserSgKey)
	{
		m_UserSgKey = _UserSgKey;
		m_AlvaraUserId = _AlvaraUserId;
	}
	public void RequestGameLogin(string id = null)
	{
		// A null id keeps the current user id, as when LoginSuccess calls this after SetIDinfo.
		if (id != null) m_AlvaraUserId = id;
		// 결제 가격 정보 얻기
		string temp = m_SDKActivity.Call<string>("getGooglePrice");
		Debug.LogFormat("AlvaraCallBackManager::LoginSuccess@ get pay info start: \"{0}\"", temp);
		// The price list comes back as a JSON string. An empty or null answer leaves the shop info
		// untouched, and login continues anyway.
		if (string.IsNullOrEmpty(temp) == false)
		{
			var node = JSON.Parse(temp);
			Singleton<DataManager>.Instance.SetPaymentShopInfo(node);
		}
		Debug.LogFormat("AlvaraCallBackManager::LoginSuccess@ get pay info end");

		// The true result is discarded. The call is made only for its effects: hiding the title
		// buttons and starting the version check.
		isExistsAlvaraID();
	}
	bool isExistsAlvaraID()
	{
		Debug.LogFormat("AlvaraCallbackManager::isExistsAlvaraID@ check alvara id");
		
		TitlePanel.HideButtonCommand();
		Singleton<NetworkManager>.Instance.VersionCheck();

		return (true);
	}
	public void SetLoginType(LoginType loginType)
	{
		m_LoginType = loginType;
		Debug.Log("LoginType : " + loginType);
		// Id saved by the last successful login, or null if none was saved. Only the wechat branch
		// uses it.
		var id = Singleton<DataManager>.Instance.Load(DataKey.ID, (string)null);
		if (m_LoginType == LoginType.facebook)
		{
			// The graph query names GetFacebookID as its callback, and that callback continues the
			// login once the id arrives.
			callFacebookApi("me?fields=id", "GetFacebookID");
		}
		else if (m_LoginType == LoginType.wechat)
		{
			if (!string.IsNullOrEmpty(id))
			{
				RequestGameLogin(id);
			}
			else
			{
				Debug.LogError("ID is not exist.");
			}
		}
		else if( m_LoginType == LoginType.qq )
		{
			Debug.LogError("Not working for qq account");
		}
		else
		{
			Debug.LogError ("Unknown login type : " + loginType.ToString ());
		}
	}

	public void LoginFailed()
	{
		// Reads the saved login type, defaulting to 0 when nothing was saved. Facebook gets its
		// own notice and every other type gets the account-check notice. Closing either notice
		// shows the title buttons again.
		var prevLogin = (LoginType)Singleton<DataManager>.Instance.Load(DataKey.LoginType, 0);
		Debug.LogFormat("{0} LoginFailed ", prevLogin);
		if (prevLogin == LoginType.facebook)
		{
            SingletonObject<UIManager>.Instance.OpenNoticePopupPanel(ErrorType.FACEBOOK_CALLAPI_ERROR.ToString(), () => { TitlePanel.ShowButtonCommand(); });
		}
		else
		{
			Debug.LogFormat("{0} LoginFailed ", prevLogin);
            SingletonObject<UIManager>.Instance.OpenNoticePopupPanel(ErrorType.STATUS_ACCOUNT_CHECK_FAILED.ToString(), () => { TitlePanel.ShowButtonCommand(); });
		}
	}

	public void FacebookError(string errorCode)
	{
		int id;
		// A numeric code is shown as the name of the matching ErrorType. A non-numeric code is
		// only logged, so no popup opens and the title buttons stay as they are.
		if (int.TryParse (errorCode, out id)) {
            SingletonObject<UIManager>.Instance.OpenNoticePopupPanel(((ErrorType)id).ToString(), ()=> { TitlePanel.ShowButtonCommand(); } );
			return;
		}

		Debug.LogFormat ("Facebook ErrorCode is not int   :  {0}", errorCode);
	}

	private void RetryLogin()
	{
		Debug.LogFormat("Retry Login Count = {0} ", m_retryLoginCount);
		// The post-increment compares the old count. With counts 0, 1, 2 and 3 the title panel's
		// login check runs again. The fifth call sees 4, so it reports the account creation error
		// and resets the count to 0.
		if (3 < m_retryLoginCount++)
		{
			SingletonObject<SystemManager>.Instance.CallErrorMessage(ErrorType.STATUS_CREATE_ACCOUNT_ERROR);
			m_retryLoginCount = 0;
			return;
		}
		var panel = SingletonObject<UIManager>.Instance.GetPanel<TitlePanel>(UIKey.TitlePanel);
		// If the title panel is not open, no retry happens, but the count has still gone up.
		if (panel) panel.InvokeLoginCheck();
	}

	public void SetWeChatFuncAndDone(int type)
	{
		// Only 1 and 2 choose a handler. Any other value leaves the previous handler in place, and
		// the install check still runs.
		switch (type)
		{
		case 1:
			m_WeChatLoginFunc = CallLoginWechat;
			break;
		case 2:
			m_WeChatLoginFunc = CallConversionWeChat;
			break;
		}
		IsWeChatInstalled();
	}

	public void CallLoginFacebook()
	{
		Debug.LogFormat("AlvaraManager::CallLoginFacebook");
		loginFacebook();
	}

	public void CallLoginVisitor()
	{
		Debug.LogFormat("AlvaraManager::CallLoginVisitor");
		loginVisitor();
	}

	public void CallLoginWechat()
	{
		Debug.LogError("Not supported platform login with wechat");
	}

	public void CallLoginQQ()
	{
		Debug.LogError("Not supported platform login with QQ");
	}

	public void CheckLoginType(string id, LoginType type)
	{
		Debug.LogFormat("AlvaraManager::CheckLoginType {0}", type);
		SetLoginType(type);
	}

	public void CallLogout()
	{
		Debug.LogFormat("AlvaraManager::CallLogout");
		logout("LogoutAndRestart");
	}

	public void CallLogoutAndLogin(LoginType _type)
	{
		Debug.LogFormat("AlvaraManager::CallLogoutAndLogin@ login type {0}", _type);
		// The name of the login method to run goes to the activity with the logout request. Any
		// other type, such as qq, neither logs out nor logs in.
		if (_type == LoginType.visitor)
			logout("CallLoginVisitor");
		else if (_type == LoginType.facebook)
			logout("CallLoginFacebook");
		else if (_type == LoginType.wechat)
			logout("CallLoginWechat");
	}

	public void CallConversionFacebook()
	{
		conversionFacebook();
	}

	public void CallConversionWeChat()
	{
		Debug.LogError("Not supported platform bind with wechat");
	}

	public void CallConversionQQ()
	{
		Debug.LogError("Not supported platform bind with QQ");
	}

	void LogoutAndRestart(string data) 
	{
		Debug.LogFormat("LogoutAndRestart");
		// Deleting the saved id and login type makes the next start behave like a first login. The
		// current system language and country are saved before the reload.
		Singleton<DataManager>.Instance.Delete(DataKey.ID);
		Singleton<DataManager>.Instance.Delete(DataKey.LoginType);

		string languageCode, countryCode;
		SingletonObject<SystemManager>.Instance.GetSystemLanguageAndCountry(out  languageCode, out countryCode);
		Singleton<DataManager>.Instance.Save(DataKey.LanguageCode, languageCode);
		Singleton<DataManager>.Instance.Save(DataKey.CountryCode, countryCode);
		SingletonObject<SystemManager>.Instance.Reload(true);
	}

	public void BindingSuccess(string info)
	{
		Debug.LogFormat("AlvaraCallBackManager::BindingSuccess@ {0}", info);
		JSONNode jsonNode = JSON.Parse(info);

		string userid = jsonNode["userid"].Value;
		// A userid other than the current one counts as an already registered account: the server
		// is asked to check that user's data and the UI is left unchanged. The same id continues
		// to the Facebook id request and turns on the settings and friends buttons.
		bool isRegistered = m_AlvaraUserId.CompareTo(userid) != 0;
		if (isRegistered)
		{
			Singleton<NetworkManager>.Instance.CheckUserData(userid, jsonNode["user_sgkey"].Value);
			return;
		}

		callFacebookApi("me?fields=id", "GetFacebookID");

		Setting panel = SingletonObject<UIManager>.Instance.GetPanel<Setting>(UIKey.popup_setting);
		if (panel)
			panel.SetFacebookBtn(true);

		var fpanel = SingletonObject<UIManager>.Instance.GetPanel<FriendsPanel>(UIKey.FriendsPanel);
		if(fpanel) fpanel.ActiveLoginBtn();
	}
	public void CallLinkFacebook(string facebookID)
	{
		_facebookLinkGameHomepageWithID(facebookID);
	}

	public void CallRequestFriendIDs()
	{
		requestFriendIDs();
	}

	public void BindFailed(string info = null)
	{
		var prevLogin = m_LoginType;
		Debug.Log("prevLoginType : " + prevLogin);

		// Falls back to visitor. SetLoginType with visitor takes the unknown-type branch and only
		// logs, so no login request is made here.
		SetLoginType (LoginType.visitor);

		var fpanel = SingletonObject<UIManager>.Instance.GetPanel<FriendsPanel>(UIKey.FriendsPanel);
		if(fpanel) fpanel.ActiveLoginBtn();

		if (prevLogin == LoginType.facebook)
			DisconnectFacebookBtn ();
		else if (prevLogin == LoginType.wechat)
			DisconnectWechatBtn ();
		else if (prevLogin == LoginType.qq)
			Debug.Log ("qq bindfailed");
	}

	/// <summary>
	/// Starts the game login, when no session exists yet, before parsing the response, so
	/// WaitFacebook has a login to wait for.
	/// </summary>
	public void GetFacebookID(string response)
	{
		// A null stored id leaves m_AlvaraUserId unchanged inside RequestGameLogin.
		var id = Singleton<DataManager>.Instance.Load (DataKey.ID, (string)null);

		if( Singleton<NetworkManager>.Instance.isLoginSuccess == false )
			RequestGameLogin (id);
		
		Debug.LogFormat ("facebook id {0}", response);
		JSONNode response_json = JSONNode.Parse (response);
		// The id is applied in a coroutine because that step needs the game login, which may only
		// just have started above.
		StartCoroutine (WaitFacebook (response_json["id"].Value));
	}

	private IEnumerator WaitFacebook(string id)
	{
		NetworkManager user = Singleton<NetworkManager>.Instance;
		// Polls once per frame with no time limit. If the game login never succeeds, the coroutine
		// never finishes and friends are never requested.
		while (user.isLoginSuccess == false)
			yield return null;

		// The id is stored on the network manager only if AccountManager accepts it. Friends are
		// requested either way.
		if (AccountManager.CheckFacebookID (id))
			Singleton<NetworkManager>.Instance.setFacebookID (id);
		
		requestFriendIDs ();
	}

	public void GetFacebookFriends(string friends)
	{
		Debug.LogFormat (" GetFacebookFriends  :  {0}", friends);
		string friendList = string.Empty;
		JSONNode friend_json = JSON.Parse (friends);
		friend_json = friend_json["data"];
		// A response without a data array is ignored. An empty array skips both the texture map
		// reset and the server call.
		if (friend_json == null)
		{
			return;
		}
		if (friend_json.Count > 0)
			m_FriendTexture = new Dictionary<string, Texture2D> ();
		for (int i = 0; i < friend_json.Count; i++) {
			JSONNode frd = friend_json [i];
			// Each id is appended after a comma, so the string starts with one. For ids 11 and 22
			// it becomes ",11" and then ",11,22", and the Trim below yields "11,22".
			friendList = string.Format ("{0},{1}", friendList, frd ["id"].Value);
			// Starts one download coroutine per friend. They finish in any order and fill
			// m_FriendTexture as they complete.
			StartCoroutine (GetImage (frd ["id"].Value, frd["picture"]["data"]["url"].Value));
		}
		friendList = friendList.Trim (',', ' ');
		 
		Debug.LogFormat("AlvaraCallBackManager::GetFacebookFriends@ {0}", friendList);
		if( friend_json.Count > 0 )
			Singleton<NetworkManager>.Instance.add_facebook_friend (friendList);
		
	}

	public Texture2D GetFriendTexture(string id)
	{
		if (Utility.CheckDictionary(id, m_FriendTexture))
			return null;
		return m_FriendTexture[id];
	}

	IEnumerator GetImage (string id, string image_url)
	{
		WWW www = new WWW (image_url);
		yield return www;
		// A failed download is only logged, so that friend has no texture entry.
		if (www.texture != null) {
			m_FriendTexture.Add (id, www.texture);
		} else {
			Debug.LogFormat ("GetImage error : {0}", www.error);
		}
	}
	public void InviteFacebookFriends(string fbLinkURL)
	{
		_inviteFacebookFriends (fbLinkURL);
	}
	public void iOSSuccessIAP(string orderID)
	{
		Debug.Log ("iOSSuccessIAP");

		// A real order id sets five verification passes. The "0" that GetProductList passes back
		// in leaves the count alone, so the countdown can end. The loading popup opened here stays
		// open until GetProductList closes it.
		if (orderID != "0") m_RequestProductCount = 5;
		SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_loading);
		Singleton<NetworkManager>.Instance.VerifyProduct( m_AlvaraUserId, orderID );
		SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
	}
	public void PayFailed(string info)
	{
		Debug.Log ("PayFailed");
		// Failure and cancel do the same thing: reset the item state of both shop types and
		// unblock touch input.
		baseShopItem<UserCookieShop>.ResetShopItemCommand ();
		baseShopItem<shopinfo>.ResetShopItemCommand ();
		SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
	}
	public void PayCancel()
	{
		Debug.Log ("PayCancel");
		baseShopItem<UserCookieShop>.ResetShopItemCommand ();
		baseShopItem<shopinfo>.ResetShopItemCommand ();
		SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
	}
	public void iOSCurrentProduct(string productPrice)
	{
		Debug.LogFormat (productPrice);
		SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
	}
	#region Ads
	public void onIsMediaPrepared(string data)
	{
		Debug.LogFormat ("AlvaraCallbackManager::onIsMediaPrepared : {0}", data);
	}

	public void onMediaIncentived(string data)
	{
		Debug.LogFormat("AlvaraCallBackManager::onMediaIncentived : {0}", data);
		Debug.LogFormat ("AlvaraCallBackManager::onMediaIncentived@ iOSRewardedVideoAd : {0}", m_ItemID);
		// The reward depends on the item set in CallPlayVideoAd. 12 refreshes the shop list with
		// the ADS cost type, any other non-zero id buys that shop item, and 0 grants nothing.
		if (m_ItemID == 12)
			Singleton<NetworkManager>.Instance.refreshShopList(CostType.ADS);
		else if (m_ItemID != 0)
			Singleton<NetworkManager>.Instance.buyShop(m_ItemID);

		// Reset so a second reward callback cannot grant the same item again.
		m_ItemID = 0;

		SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
		SingletonObject<SoundManager>.Instance.PlayBGM(BGMType.bgm_lobby);
	}
	#endregion
	#region DoneFunc
	public void AnBindingSuccess(string info)
	{
		SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
	}
	public void AnBindingFailed(string info)
	{
		SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
	}
	public void DoneBuyShopProduct(JSONNode node)
	{
		SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
	}
	public void ConfirmShippingProducts()
	{
		SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
	}
	#endregion
	IEnumerator GetProductList()
	{
		// Each call waits 1.5 seconds and uses up one pass. With the count at 5 after an order, up
		// to four more verifications with "0" can run. The call that brings the count to 0 closes
		// the loading popup. It runs only when GetDeleyProductList is called.
		yield return new WaitForSeconds(1.5f);
		m_RequestProductCount--;
		if (m_RequestProductCount > 0)
			iOSSuccessIAP("0");
		else
			SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.popup_loading);
	}
	public void GetDeleyProductList()
	{
		StartCoroutine( GetProductList() );
	}
	public void StoreReviewAttempt()
	{
		SingletonObject<SystemManager>.Instance.ReviewFlag = (int)ReviewState.Accept;
		Singleton<DataManager>.Instance.Save(DataKey.Review, (int)ReviewState.Accept);
	}

	public void StoreReviewDecline()
	{
		SingletonObject<SystemManager>.Instance.ReviewFlag = (int)ReviewState.Decline;
		// The decline date lets CallRequestStoreReview wait for a different day before asking
		// again.
		SingletonObject<SystemManager>.Instance.ReviewDate = DateTime.Now;
		Singleton<DataManager>.Instance.Save(DataKey.Review, (int)ReviewState.Decline);
		Singleton<DataManager>.Instance.Save(DataKey.ReviewDateTime, DateTime.Now);
	}

	public void StoreReviewRequestReminder()
	{
		SingletonObject<SystemManager>.Instance.ReviewFlag = (int)ReviewState.Remainder;
		Singleton<DataManager>.Instance.Save(DataKey.Review, (int)ReviewState.Remainder);
	}

	public void KeyboardHeight(string height)
	{
		Debug.LogFormat("keyboard Height : {0}", height);
		var panel = SingletonObject<UIManager>.Instance.GetPanel<ClubPanel>(UIKey.Club_Panel);
		// int.Parse throws on text that is not a whole number. The height is dropped when the club
		// panel is not open.
		if(panel) panel.m_KeyboardHeight = int.Parse(height);
	}

	public void SendClubChatMsg(string ch)
	{
		Debug.Log("SendClubChatMsg");
		// Received characters are added to the end of the club chat string instead of replacing
		// it.
		AccountManager.club.chatString += ch;
	}

	public void AnnouncentClosed()
	{
		//notice 창을 닫으면 타이틀 화면으로 이동
		SingletonObject<SystemManager>.Instance.OpenStartUI();
	}
	public void CallShowAnnouncement()
	{
		// Shows the announcement at most once until Clear resets the flag.
		if (isCallAnnouncement)
			return;
		isCallAnnouncement = true;
		ShowAnnouncement();
	}

	public void CallAntiAddictionView()
	{
		_showAntiAddictionView();
	}

	public void CallCurrentGameJuvenilesPlayerStatus()
	{
		_queryCurrentGameJuvenilesPlayerStatus();
	}
	public void CallBuyItem(PaymenetShopinfo info)
	{
		Debug.LogFormat("AlvaraManager::CallBuyItem@ {0}", info.id);
		buyItem(info);
	}
	public void DisconnectFacebookBtn()
	{
		Setting panel = SingletonObject<UIManager>.Instance.GetPanel<Setting>(UIKey.popup_setting);
		if (panel)
			panel.SetFacebookBtn(false);
	}
	public void DisconnectWechatBtn()
	{
		Setting panel = SingletonObject<UIManager>.Instance.GetPanel<Setting>(UIKey.popup_setting);
		if (panel)
			panel.SetWechatBtn(false);
	}
	#endregion
	#region 요청 함수
	public void CallPlayVideoAd(int itemID)
	{
		Debug.LogFormat("AlvaraManager::CallPlayVideoAd@ {0}", itemID);
		// Remembered so that onMediaIncentived knows which reward to grant after the ad.
		m_ItemID = itemID;
		showVideoAD();
	}
	public void CallRequestStoreReview()
	{
		Debug.Log("Request AppStore review to user");
		bool bRequestReview = false;
		// Accept never asks and Remainder always asks. Decline asks only when today's day of year
		// differs from the saved decline date; for example, declined on day 40 and checked on day
		// 41 asks. Any other state does not ask.
		switch ((ReviewState)SingletonObject<SystemManager>.Instance.ReviewFlag)
		{
		case ReviewState.Accept:
			bRequestReview = false;
			break;

		case ReviewState.Decline:
			bRequestReview = SingletonObject<SystemManager>.Instance.ReviewDate.DayOfYear != DateTime.Now.DayOfYear;
			break;

		case ReviewState.Remainder:
			bRequestReview = true;
			break;
		}

		if (bRequestReview)
		{
			requestStoreReview();
		}
	}

	public void CallLocalPush(string title, string message, int remainTime)
	{
		setLocalPush(title,  message,  remainTime);
	}
		
	public void CallCancelLocalPush()
	{
		cancelLocalPush();
	}

	public void Clear()
	{
		// After the id and sign key are cleared and the activity references are dropped,
		// Initialize must run again before any SDK-backed call.
		m_AlvaraUserId = m_UserSgKey = null;
		isCallAnnouncement = false;
		ClearSDK();
	}
	/// <summary>
	/// 이 함수는 로그아웃 할 때 콜 됨.
	/// </summary>
	public void ClearSDK()
	{
		ClearJNI();
	}
	#endregion

	#region JNI_Floor
	public void GetKeyBoardSize()
	{
		getKeyboardSize();
	}

	public void IsWeChatInstalled()
	{
		Debug.LogError("Not supported platform IsWeChatInstalled() function");
	}

	/// Android
	private void AndroidInit()
	{
		using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			// Both fields point at the Unity player's current activity. The using block disposes
			// only the class handle.
			m_SDKActivity = m_CurrentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		}

		InitAds();
	}
	private void InitAds ()
	{
		string _token = "ADS_APP_TOKEN_PLACEHOLDER";
		using (AndroidJavaClass yumiPlugin = new AndroidJavaClass ("com.alvara.adsyumi.unity.plugin.AdsPluginActivity")) {			
			try {
				// The plugin gets the activity and this component's type name. Any exception from
				// the plugin is logged and swallowed, so initialization carries on.
				yumiPlugin.CallStatic ("InitMedia", m_CurrentActivity, _token, "zw001", "1.0.6", this.GetType().Name);
				yumiPlugin.CallStatic ("requestMedia", m_CurrentActivity);
			} catch (Exception e) {
				Debug.LogFormat (e.ToString ());
			}
		}
	}
	public void ClearJNI()
	{
		// 참조 제거!
		m_SDKActivity = m_CurrentActivity = null;
	}

	void loginFacebook()
	{
		m_SDKActivity.Call("loginByFacebook");
	}

	void loginVisitor()
	{
		m_SDKActivity.Call("visitorLogin");
	}

	void logout(string callbackMethodName)
	{
		// The method name is handed to the activity together with the logout request, in the same
		// way callFacebookApi hands over its callback name.
		m_SDKActivity.Call("logout", callbackMethodName);
	}

	void ShowAnnouncement()
	{
		m_SDKActivity.Call("showAnnouncement");
	}

	void _showAntiAddictionView()
	{
	}

	void _queryCurrentGameJuvenilesPlayerStatus()
	{
	}

	void conversionFacebook()
	{
		m_SDKActivity.Call("bindFacebookAccount");
	}

	void callFacebookApi(string api, string callbackMethodName)
	{
		m_SDKActivity.Call("requestFacebookAPI", api, callbackMethodName);
	}

	void buyItem(PaymenetShopinfo info)
	{
		// The item name, product id and display price string are passed unchanged to the
		// activity's Google payment call.
		Debug.LogFormat("{0}, item_name : {1}, productId : {2}, sell_price_string : {3}", "payByGoogle", info.item_name, info.productId, info.sell_price_string);
		// item_name, productId, sell_price_string
		m_SDKActivity.Call("payByGoogle", info.item_name, info.productId, info.sell_price_string);
	}

	void _facebookLinkGameHomepageWithID(string facebookID)
	{
	}
	///ADS
	/// MessageHandler functions
	void isMediaPrepared()
	{
		using (AndroidJavaClass AdsADPluginActivity = new AndroidJavaClass("com.alvara.adsyumi.unity.plugin.AdsPluginActivity"))
		{
			AdsADPluginActivity.CallStatic("IsMediaPrepared", m_CurrentActivity, this.GetType().Name);
		}
	}
	void playVideoAD()
	{
		using (AndroidJavaClass AdsADPluginActivity = new AndroidJavaClass("com.alvara.adsyumi.unity.plugin.AdsPluginActivity"))
		{
			AdsADPluginActivity.CallStatic("showMedia", m_CurrentActivity);
		}
	}
	void showVideoAD()
	{
		// 배경 사운드를 중지하고.. 광고가 끝나면 다시 재생한다.
		playVideoAD ();
		SingletonObject<SoundManager>.Instance.StopBGM();
	}

	void requestFriendIDs()
	{
		Debug.Log ("requestFriendIDs");
		callFacebookApi ("/me/friends?fields=id,picture", "GetFacebookFriends");
	}

	void _inviteFacebookFriends(string fbLinkURL)
	{
	}

	string GetIdfvOrAndroidid()
	{
		string strId = string.Empty;
		strId = m_SDKActivity.Call<string>("GetAndroidid");
		return (strId);
	}

	string GetIdfaOrImei()
	{
		string ret = string.Empty;
		// 광고식별 idfa(iOS), imei(Android)
		ret = m_SDKActivity.Call<string> ("GetImei");
		// A null result becomes an empty string, so callers get a non-null value.
		if (string.IsNullOrEmpty (ret)) {
			ret = string.Empty;
		}
		return (ret);
	}
	void requestStoreReview()
	{
		// Confirming opens the Google Play page and records Accept. StoreReviewDecline is attached
		// as the cancel action only if the popup was created.
		var panel = SingletonObject<UIManager>.Instance.OpenNoticeYesNoPopupPanelWithText(Singleton<DataManager>.Instance.GetLanguage("google_review"), () => {
			Application.OpenURL("market://details?id=com.alvara.cookiesoccer");
			StoreReviewAttempt();
		});
		if (panel)
		{
			panel.SetCancelEvent(StoreReviewDecline);
		}
	}

	void setLocalPush(string title, string message, int nRemainTime)
	{
		Debug.Log("setLocalPush");
		// The delay is sent to the activity as a decimal string.
		m_SDKActivity.Call("localPush", title, message, nRemainTime.ToString());
	}

	void cancelLocalPush()
	{
		Debug.Log("cancelLocalPush");
		m_SDKActivity.Call("cancelLocalPush" );
	}

	void getKeyboardSize()
	{

	}
	#endregion
}
