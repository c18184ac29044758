/*
 * Sends the game's signed HTTP API requests, routes each reply to a handler object, and posts
 * analytics events to two separate logging endpoints. Each public request method fills a WWWForm
 * through SetFormData, which also appends every value to the shared m_Security buffer.
 * PostFormData then adds session fields and an MD5 sign over those values plus m_SignKey, empties
 * the buffer, and hands the form to PostFormSend. PostFormSend formats the URL, can show a loading
 * panel, and retries empty or non-JSON replies through SystemManager. It turns failure codes into
 * error messages and passes successful JSON to the module registered for the request's NetworkKey.
 * Initialize must run before any reply arrives, and PostFormDataToAlvara and
 * PostFormDataEventAnalysis build their own signed forms and ignore the reply.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System.Text;
using System;
using HTTP;

public class NetworkManager : Singleton<NetworkManager>
{
    /// <summary>
    /// Tags each request so its reply can be routed to a module in m_NetWorkModule. Values follow
    /// declaration order from None = 0, so inserting a member shifts every later value. None,
    /// SetAchivementKey and PlayLogGameKey get no module in Initialize, so a reply tagged with them
    /// goes through the error check and nothing else.
    /// </summary>
    public enum NetworkKey : byte
    {
        /// <summary>
        /// No module is registered for None, so a request sent with it (add_facebook_friend) can
        /// still raise an error popup on failure but has no success handling.
        /// </summary>
        None = 0,
        LoginKey,                   // 로그인
        VersionCkeckKey,            // 버전 체크 
        GetStoreURLKey,             // 마켓 URL 정보 
        CheckUserDataKey,           // 유저 정보 체크
        GetBundleInfoKey,           // 번들 정보
        GetStaticDataKey,           // 스태틱 데이터
        SetNickNameKey,             // 닉네임 설정
        ReloadStaticDataKey,        // 스태다 데이터 리로드
        SuccessTutorialKey,         // 튜토리얼 성공
        SetDeckKey,                 // 덱에 쿠키 세팅
        ChangeFormationKey,         // 덱에 포메이션 세팅
        OpenOvenKey,                // 구매 획득
        UpgradeCookieKey,           // 쿠기 강화
        RefreshShopListKey,         // 상점 리스트 새로고침
        GetShopItemListKey,         // 상점 리스트 불러오기
        BuyShopItemKey,             // 상점 아이템 구매
        BuyFormationKey,            // 상점 포메이션 구매
        CompleteCashKey,            // 상점에서 캐시 구매 완료 처리
        SetRankInfoKey,             // 랭킹 정보 기록
        GetRankInfoKey,             // 랭킹 정보 확인
        SetFriendRankInfoKey,       // 친구 랭킹 정보 기록
        GetFriendRankInfoKey,       // 친구 랭킹 정보 확인
        SetSettingKey,              // 설정 저장
        GetSettingKey,              // 설정 가져옴
        GetMailListKye,             // 메일 리스트
        GetNewMailCountKey,         // 새로운 메일 수
        GetRemainTimeKey,           // 남은시간
        initNewCountKey,            // 새로운 메일 수 초기화
        GetEventLisKey,             // 이벤트 리스트 (없으면 기본 리스트 표시)
        GetEvenOvenOpenKey,         // 이벤트 오븐 오픈
        GetConnectingEventCheckKey, // 연결 이벤트 체크
        GetEventRewardKey,          // 이벤트 리워드 획득
        SetProfileInfoKey,          // 프로필 정보 설정
        GetProfileInfoKey,          // 프로필 정보 가져옴
        GetInventoryOvenKey,        // 인벤토리 리워드 가져옴
        GetInventoryOpenKey,        // 인벤토리 정보 리턴
        GetUnlockSlotKey,           // 랜턴오븐 슬롯 오픈
        StartLeagueOvenOpenKey,     // 리그 오븐 열기 시작
        GetLeagueOvenCount,         // 리그 오븐 개수
        OpenRewardOvenKey,          // 리워드 오븐 연다
        TryOpenRewardOvenKey,       // 리워드 오븐 연다
        GetFriendListKey,           // 친구 정보
        SetFacebookIDKey,           // 페이스북 ID 기록
        GetFacebookFriendListKey,   // 페이스북 친구 리스트
        GetReceiveFriendListKey,    // 요청받은 친구 리스트
        GetRequestFriendListKey,    // 요청한 친구 리스트
        GetRandomeFriendListKey,    // 무작위 친구 리스트
        RequestFriendKey,           // 친구요청
        AcceptFriendKey,            // 친구요청 수락
        DeleteFriendKey,            // 친구 삭제
        RejectFriendKey,            // 친구요청 거정
        RequestCancelFriendKey,     // 친구요청 취소
        SearchNickFriendListKey,    // 닉네임으로 친구 검색
        SearchCodeFriendListKey,    // 식별 아이디로 친구 검색
        AcceptAllFriendKey,         // 요청받은 친구 다 요청 승락
        RejectAllFriendKey,         // 요청받은 친구 다 거절
        RequestCancelAllFriendKey,  // 요청 보낸 친구 다 요청 취소
        GetAchievementInitInfoKey,  // 업적 초기 설정값 요청
        GetAchievementInfoKey,      // 업적 진행 정보
        SetAchivementKey,           // 업적 진행
        CheckAchievementKey,        // 업적 달성 여부 체크
        RequestAchievementRewardKey,// 업적 달성 보상 요청
        VerifyProductKey,           // 캐시 상품 구매영수증 확인
        ConfirmShippingProductKey,  // 캐시 상품 지급 확정
        PlayLogGameKey,
        CreateClubKey,//クラブを作る
        BreakUpClubKey,//クラブ解散
        GetClubListKey,//クラブリストを見る
        GetClubInfoKey,//クラブ情報を見る
        GetClubLobbyKey,//クラブロービー
        SetClubAuthorityKey,//クラブ役割設定
        SetClubStatusNoneKey,//現在所属クラブ解決
        SetSupportCookieDisableKey,//クラブ支援クッキー解決
        JoinClubKey,//クラブ加入
        LeaveClubKey,//クラブ脱退
        KickClubKey,//クラブキック
        InviteSearchNickKey,//クラブ招待(ニックネーム基準)
        InviteSearchCodeKey,//クラブ招待(ユーザーコード基準)
        GetManageClubKey,//クラブ管理用情報を見る
        SetManageClubKey,//クラブ管理用情報設定
        SearchClubNameKey,//クラブ名基準クラブ検索
        SearchClubCodeKey,//クラブID基準クラブ検索
        GetClubOvenKey,//クラブオーブン開けること
        SetInviteKey,//クラブ招待（クエリ）
        GetInviteKey,//クラブ招待（参照）
        RejectInviteKey,//クラブ招待（拒否）
        AcceptInviteKey,//クラブ招待（受諾）
        GetClubHistoryKey,//クラブ（ヒストリー参照）
        GetClubOvenEventDataKey, //クラブ（クラブオーブンイベントの日付参照）
        SetDelegationClubOwner,//クラブ（クラブ大権移譲）
        GetReloginDataKey,  // 유저 정보 체크
        GetAttendReward,    // 출석체크
        GetRankReward,      // 시즌랭킹 보상
        GetPrevRankList,    // 전주랭킹 가져옴
        RefreshShopEvent,   // 쿠키 상점 새로고침
        UseCouponKey,       // 쿠폰 사용 키
    }

    /// <summary>
    /// Each request path is put in at {0} by string.Format in PostFormSend. SetUrl can replace this
    /// format, and a replacement without {0} would send every request to the same URL, because
    /// string.Format ignores an unused argument.
    /// </summary>
    private string m_BaseUrl = "https://api.example/cookie_soccer/{0}";
    /// <summary>
    /// Only stored and exposed through AssetBundleUrl; nothing in this class formats or requests
    /// it.
    /// </summary>
    private string m_AssetBundleUrl = "https://bundles.example/AssetBundles/{0}";
    /// <summary>
    /// PostFormDataToAlvara fills {0} with the log id chosen by the event type: newuser, login,
    /// link, init or level.
    /// </summary>
    private string m_StateBaseUrl = "http://stats.example/gameevent_{0}";
    /// <summary>
    /// Empty until setLoginData reads tcp_sever_info from the login reply; the pair is read back
    /// through the getters and handed to ClientMGR.
    /// </summary>
    private string m_TcpServerIP = string.Empty;
    private int m_TcpServerPort;
   
    /// <summary>
    /// Nothing in this class assigns it; only the public isLoginSuccess property reads or writes
    /// it.
    /// </summary>
    private bool m_isLoginSuccess;
    /// <summary>
    /// Set by SetToken from the login reply. While it is null or empty, the keyed PostFormData adds
    /// neither user_idx nor access_token, so requests sent before SetToken carry no session fields.
    /// </summary>
    private string m_AccessToken;
    /// <summary>
    /// Stored from the login reply and exposed through SecurityKey; the signing in this class does
    /// not use it.
    /// </summary>
    private string m_SecurityKey;

    /// <summary>
    /// Signing buffer shared by all API requests. SetFormData appends each value in call order, and
    /// PostFormData appends m_SignKey, hashes the result and sets Length to 0. For example,
    /// setDeckCookie(2, "5,9", 1, 3) leaves "25,913" in the buffer before the key is added.
    /// </summary>
    private StringBuilder m_Security = new StringBuilder();
    /// <summary>
    /// Maps a request key to the object whose Excute receives the parsed reply. It is filled once
    /// in Initialize and only read in PostFormSend's callback.
    /// </summary>
    private Dictionary<NetworkKey, BaseNetworkInterface> m_NetWorkModule;
    /// <summary>
    /// Keys for which isPopupNotice returns false. Only whether a key is present matters; the
    /// stored bool is never read.
    /// </summary>
    private Dictionary<NetworkKey, bool> m_NoNotice;

    /// <summary>
    /// Appended after all form values, so it is the last part of the hashed string. It is never
    /// added to the form itself.
    /// </summary>
    const string m_SignKey = "YOUR_SIGN_KEY"; // 사인키

    #region 플레이로그

    // 클라이언트->플로그 로그
    private string channelId = "zw001";
    /// <summary>
    /// These fixed values are put both into the analytics forms and into their signed strings, so
    /// changing one changes both.
    /// </summary>
    private string serverId = "CookieSoccer-global-android";

    /// <summary>
    /// These two strings are used as form field names, not values. The values come from
    /// SystemManager's idfa_or_imei and idfv_or_androidId.
    /// </summary>
    private string idfa_or_imei = "imei";
    private string idfv_or_androidId = "androidId";
    private string platform = "android";
    private string gameId = "YOUR_GAME_ID";
    /// <summary>
    /// Appended at the end of every analytics sign string, but never added to any form.
    /// </summary>
    private string password = "YOUR_LOG_PASSWORD";
    /// <summary>
    /// UTC start time of the current game for requestPlayLog, in "yyyy-MM-dd HH:mm:ss" form.
    /// requestPlayLog clears it after each send, so every game needs a fresh SetStartGameDate.
    /// </summary>
    private string m_StartDate;

    /// <summary>
    /// Target of PostFormDataEventAnalysis, which sends its fields as a GET query string instead of
    /// a POST body.
    /// </summary>
    private string m_AlvaraAnalysisUrl = "http://analysis.example:20000/eventAnalysis";
    #endregion

    /// <summary>
    /// Unix time of the last login, logout or link analytics event. The next link event reports the
    /// difference from it as valid_time and then moves it forward.
    /// </summary>
    private long m_LastTime;

    #region Getter
    public string TcpServerIP { get { return m_TcpServerIP; } }
    public int TcpServerPort { get { return m_TcpServerPort; } }
    /// <summary>
    /// The only settable accessor in this region. Code outside this class decides when the login
    /// counts as successful.
    /// </summary>
    public bool isLoginSuccess { get { return m_isLoginSuccess; } set { m_isLoginSuccess = value; } }
    public string AccessToken { get { return m_AccessToken; } }
    public string SecurityKey { get { return m_SecurityKey; } }

    public string AssetBundleUrl { get { return m_AssetBundleUrl; } }
    #endregion

    #region 초기화
    /// <summary>
    /// Builds both lookup tables from scratch. Calling it again discards the earlier entries,
    /// because each call creates new dictionaries, but Add would throw ArgumentException if one key
    /// were listed twice below. It must run before the first reply is handled, or the TryGetValue
    /// in PostFormSend meets a null dictionary.
    /// </summary>
    public void Initialize()
    {
        m_NetWorkModule = new Dictionary<NetworkKey, BaseNetworkInterface>();
        m_NetWorkModule.Add(NetworkKey.GetBundleInfoKey, new GetBundleInfoModule());
        m_NetWorkModule.Add(NetworkKey.LoginKey, new LoginModule());
        m_NetWorkModule.Add(NetworkKey.VersionCkeckKey, new VersionCheckModule());
        m_NetWorkModule.Add(NetworkKey.GetStoreURLKey, new GetStoreURLModule());
        m_NetWorkModule.Add(NetworkKey.CheckUserDataKey, new CheckUserDataModule());
        m_NetWorkModule.Add(NetworkKey.GetStaticDataKey, new StaticDataModule());
        m_NetWorkModule.Add(NetworkKey.SetNickNameKey, new NickNameModule());
        m_NetWorkModule.Add(NetworkKey.ReloadStaticDataKey, new ReloadStaticDataModule());
        m_NetWorkModule.Add(NetworkKey.SuccessTutorialKey, new SuccessTutorialModule());

        m_NetWorkModule.Add(NetworkKey.SetDeckKey, new SetDeckCookieModule());
        m_NetWorkModule.Add(NetworkKey.ChangeFormationKey, new ChangeFormationModule());
        m_NetWorkModule.Add(NetworkKey.OpenOvenKey, new OpenOvenModule());
        m_NetWorkModule.Add(NetworkKey.UpgradeCookieKey, new UpgradeCookieModule());

        m_NetWorkModule.Add(NetworkKey.RefreshShopListKey, new RefreshShopListModule());
        m_NetWorkModule.Add(NetworkKey.GetShopItemListKey, new GetShopListModule());
        m_NetWorkModule.Add(NetworkKey.BuyShopItemKey, new BuyShopModule());
        m_NetWorkModule.Add(NetworkKey.BuyFormationKey, new BuyFormationModule());
        m_NetWorkModule.Add(NetworkKey.CompleteCashKey, new CompleteCashModule());

        m_NetWorkModule.Add(NetworkKey.SetRankInfoKey, new SetRankModule());
        m_NetWorkModule.Add(NetworkKey.GetRankInfoKey, new GetRankModule());

        m_NetWorkModule.Add(NetworkKey.SetFriendRankInfoKey, new SetFriendRankModule());
        m_NetWorkModule.Add(NetworkKey.GetFriendRankInfoKey, new GetFriendRankModule());

        m_NetWorkModule.Add(NetworkKey.SetProfileInfoKey, new SetProfileModule());
        m_NetWorkModule.Add(NetworkKey.GetProfileInfoKey, new GetProfileModule());

        m_NetWorkModule.Add(NetworkKey.SetSettingKey, new SetSettingModule());
        m_NetWorkModule.Add(NetworkKey.GetSettingKey, new getSettingModule());
        m_NetWorkModule.Add(NetworkKey.GetMailListKye, new GetMailListModule());
        m_NetWorkModule.Add(NetworkKey.GetNewMailCountKey, new GetNewMailCountModule());
        m_NetWorkModule.Add(NetworkKey.GetRemainTimeKey, new GetRemainTimeModule());
        m_NetWorkModule.Add(NetworkKey.initNewCountKey, new InitNewMailCountModule());

        m_NetWorkModule.Add(NetworkKey.GetEventLisKey, new GetEventListModule());
        m_NetWorkModule.Add(NetworkKey.GetEvenOvenOpenKey, new OpenEventOvenModule());
        m_NetWorkModule.Add(NetworkKey.GetEventRewardKey, new GetEventRewardModule());
        m_NetWorkModule.Add(NetworkKey.GetConnectingEventCheckKey, new GetConnectingEvnetCheckModule());
        m_NetWorkModule.Add(NetworkKey.GetInventoryOvenKey, new GetInventoryOvenModule());
        m_NetWorkModule.Add(NetworkKey.GetInventoryOpenKey, new GetInventoryOpenModule());
        m_NetWorkModule.Add(NetworkKey.GetUnlockSlotKey, new GetUnlockSlotModule());

        m_NetWorkModule.Add(NetworkKey.StartLeagueOvenOpenKey, new StartLeagueOvenOpenModule());
        m_NetWorkModule.Add(NetworkKey.OpenRewardOvenKey, new OpenInventoryOvenModule());
        m_NetWorkModule.Add(NetworkKey.TryOpenRewardOvenKey, new TryOpenInventoryOvenModule());
        m_NetWorkModule.Add(NetworkKey.GetLeagueOvenCount, new GetLeagueOvenCountModule());

        m_NetWorkModule.Add(NetworkKey.GetReloginDataKey, new GetReloginUserData());
        m_NetWorkModule.Add(NetworkKey.GetAttendReward, new GetAttendRewardModule());
        m_NetWorkModule.Add(NetworkKey.GetRankReward, new GetRankRewardModule());
        m_NetWorkModule.Add(NetworkKey.GetPrevRankList, new GetPrevRankListMoudule());
        m_NetWorkModule.Add(NetworkKey.RefreshShopEvent, new RefreshShopEventMoudule());
        m_NetWorkModule.Add(NetworkKey.UseCouponKey, new UseCouponMoudule());


        m_NetWorkModule.Add(NetworkKey.CreateClubKey, new CreateClubModule());
        m_NetWorkModule.Add(NetworkKey.GetClubListKey, new GetClubListModule());
        m_NetWorkModule.Add(NetworkKey.GetClubInfoKey, new GetClubInfoModule());
        m_NetWorkModule.Add(NetworkKey.GetClubLobbyKey, new GetClubLobbyModule());
        m_NetWorkModule.Add(NetworkKey.SetClubAuthorityKey, new SetClubAuthorityModule());
        m_NetWorkModule.Add(NetworkKey.JoinClubKey, new JoinClubModule());
        m_NetWorkModule.Add(NetworkKey.LeaveClubKey, new LeaveClubModule());
        m_NetWorkModule.Add(NetworkKey.KickClubKey, new KickClubModule());
        m_NetWorkModule.Add(NetworkKey.InviteSearchNickKey, new InviteSearchNickInClubModule());
        m_NetWorkModule.Add(NetworkKey.InviteSearchCodeKey, new InviteSearchCodeInClubModule());
        m_NetWorkModule.Add(NetworkKey.GetManageClubKey, new GetManageClubModule());
        m_NetWorkModule.Add(NetworkKey.SetManageClubKey, new SetManageClubModule());
        m_NetWorkModule.Add(NetworkKey.BreakUpClubKey, new BreakUpClubModule());
        // The name search and the code search each get their own SearchClubListModule instance, so
        // the two keys do not share handler state.
        m_NetWorkModule.Add(NetworkKey.SearchClubNameKey, new SearchClubListModule());
        m_NetWorkModule.Add(NetworkKey.SearchClubCodeKey, new SearchClubListModule());
        m_NetWorkModule.Add(NetworkKey.GetClubOvenKey, new GetClubOvenModule());
        m_NetWorkModule.Add(NetworkKey.SetInviteKey,new SetInviteClubModule());
        m_NetWorkModule.Add(NetworkKey.GetInviteKey,new GetInviteClubModule());
        m_NetWorkModule.Add(NetworkKey.RejectInviteKey,new RejectInviteClubModule());
        m_NetWorkModule.Add(NetworkKey.AcceptInviteKey,new AcceptInviteClubModule());
        m_NetWorkModule.Add(NetworkKey.GetClubHistoryKey,new GetClubHistoryModule());
        m_NetWorkModule.Add(NetworkKey.GetClubOvenEventDataKey, new GetClubOvenEventDataModule());
        m_NetWorkModule.Add(NetworkKey.SetDelegationClubOwner, new SetDelegationOwnerModule());

        m_NetWorkModule.Add(NetworkKey.SetClubStatusNoneKey, new SetClubStatusNoneModule());
        m_NetWorkModule.Add(NetworkKey.SetSupportCookieDisableKey, new SetSupportCookieDisableModule());

        
        m_NetWorkModule.Add(NetworkKey.GetFriendListKey, new GetFriendListModule());
        m_NetWorkModule.Add(NetworkKey.SetFacebookIDKey, new SetFacebookIDModule());
        m_NetWorkModule.Add(NetworkKey.GetFacebookFriendListKey, new GetFacebookFriendListModule());
        m_NetWorkModule.Add(NetworkKey.GetRandomeFriendListKey, new GetRandomFriendListModule());
        m_NetWorkModule.Add(NetworkKey.RequestFriendKey, new RequestFriendModule());
        m_NetWorkModule.Add(NetworkKey.AcceptFriendKey, new AcceptFriendModule());
        m_NetWorkModule.Add(NetworkKey.DeleteFriendKey, new DeleteFriendModule());
        m_NetWorkModule.Add(NetworkKey.RejectFriendKey, new RejectFriendModule());
        m_NetWorkModule.Add(NetworkKey.RequestCancelFriendKey, new RequestCancelFriendModule());
        m_NetWorkModule.Add(NetworkKey.RejectAllFriendKey, new RejectAllFriendModule());
        m_NetWorkModule.Add(NetworkKey.AcceptAllFriendKey, new AcceptAllFriendModule());
        m_NetWorkModule.Add(NetworkKey.RequestCancelAllFriendKey, new RequestCancelAllFriendModule());
        m_NetWorkModule.Add(NetworkKey.GetRequestFriendListKey, new GetRequestFriendListModule());
        m_NetWorkModule.Add(NetworkKey.GetReceiveFriendListKey, new GetReceiveFriendListModule());

        m_NetWorkModule.Add(NetworkKey.SearchNickFriendListKey, new SearchNickFriendModule());
        m_NetWorkModule.Add(NetworkKey.SearchCodeFriendListKey, new SearchCodeFriendModule());

        m_NetWorkModule.Add(NetworkKey.GetAchievementInitInfoKey, new GetAchievementInitInfoModule());
        m_NetWorkModule.Add(NetworkKey.GetAchievementInfoKey, new GetAchievementInfoModule());
        m_NetWorkModule.Add(NetworkKey.CheckAchievementKey, new CheckAchievementModule());
        m_NetWorkModule.Add(NetworkKey.RequestAchievementRewardKey, new ReqestAcievementRewardModule());
        m_NetWorkModule.Add(NetworkKey.VerifyProductKey, new VerifyProductModule());
        m_NetWorkModule.Add(NetworkKey.ConfirmShippingProductKey, new ConfirmShippingProductModule());

        // Only these three keys suppress the notice popup; every other key, including unregistered
        // ones, makes isPopupNotice return true.
        m_NoNotice = new Dictionary<NetworkKey, bool>();
        m_NoNotice.Add(NetworkKey.GetNewMailCountKey, false);
        m_NoNotice.Add(NetworkKey.initNewCountKey, false);
        m_NoNotice.Add(NetworkKey.GetLeagueOvenCount, false);
    }

    /// <summary>
    /// Replaces both URL formats at once, and the API format must keep a {0} for the request path.
    /// A request already sent keeps the URL it was formatted with, because PostFormSend formats at
    /// send time.
    /// </summary>
    public void SetUrl(string baseUrl, string bundleUrl)
    {
        m_BaseUrl = baseUrl;
        m_AssetBundleUrl = bundleUrl;
    }

    public string GetBaseUrl()
    {
        return m_BaseUrl;
    }

    /// <summary>
    /// Reads access_token and security_key from the login reply. From then on, every keyed
    /// PostFormData call adds user_idx and access_token to the form.
    /// </summary>
    public void SetToken(JSONNode node)
    {
        m_AccessToken = node["access_token"].Value;
        m_SecurityKey = node["security_key"].Value;
    }

    /// <summary>
    /// Stores the world server address. setLoginData reads it back through TcpServerIP and
    /// TcpServerPort before passing it to ClientMGR.
    /// </summary>
    public void SetTcpServer(string ip, int port)
    {
        m_TcpServerIP = ip;
        m_TcpServerPort = port;

    }
    #endregion 
 
    #region 네트워크 송수신
    // 데이터 송신
    void PostFormData(string strUrl, WWWForm form, NetworkKey classKey, bool is_loading = false)
    {
        // 엑세스 여부 체크(엑세스 성공 시엔 붙임)
        if (!string.IsNullOrEmpty(m_AccessToken))
        {
            // Session fields go into the form only after a token exists. They bypass m_Security,
            // so the sign covers only the values added through SetFormData.
            form.AddField("user_idx", AccountManager.user_idx.ToString());
            form.AddField("access_token", m_AccessToken);
        }

        // 사인
        m_Security.Append(m_SignKey);
        // The sign is the MD5, computed by Utility.Md5Sum, of every SetFormData value in call
        // order followed by m_SignKey.
        form.AddField("sign", Utility.Md5Sum(m_Security.ToString()));
        // Emptying the buffer here keeps one request's values out of the next request's sign. A
        // method that calls SetFormData but never reaches this line would leave its values in the
        // next request's hash.
        m_Security.Length = 0;

        // The form now holds every field it will ever carry, so the retry paths can resend it as
        // it is.
        PostFormSend(strUrl, form, classKey, is_loading);
    }

    /// <summary>
    /// Sends a finished form without adding session fields or a sign, which is why the retry paths
    /// reuse the form PostFormData built. The callback runs once per reply and ends in one of three
    /// ways: a retry, an error message, or a call to the module's Excute.
    /// </summary>
    public void PostFormSend(string strUrl, WWWForm form, NetworkKey classKey, bool is_loading = false)
    {
        BasePanel loding_mark = null;

        if (is_loading)
        {
            // Opened only when is_loading is true. The callback closes it first, whatever the
            // outcome, so a retry shows a panel only if its own call opens one.
            loding_mark = SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_loading, null);
        }

        // For example, with a base format ending in "/{0}" and strUrl "Login/checkVersion", the
        // path lands after the slash.
        string url = string.Format(m_BaseUrl, strUrl);
        HTTP.Request request = new HTTP.Request("post", url, form);

        // The lambda captures strUrl, form, classKey and loding_mark, so every retry below resends
        // exactly the original signed form under the same key.
        request.Send((Action<HTTP.Request>)((request2) =>
        {
            if (loding_mark != null)
            {
                loding_mark.Inactivated();
            }

            // 프레임 끊겨서 null 찜
            if (request2 == null || request2.response == null || request2.response.bytes == null)
            {
                // No reply object or body: SystemManager is asked to resend the same path, form
                // and key, with 3f as the delay argument.
                SingletonObject<SystemManager>.Instance.RetryHttpRequest(3f, strUrl, form, classKey);
                return;
            }
            // 정상적인 응답
            string responseText = request2.response.Text;
            if (string.IsNullOrEmpty(responseText))
            {
                // An empty body is treated the same as no reply and retried with the same
                // arguments.
                SingletonObject<SystemManager>.Instance.RetryHttpRequest(3f, strUrl, form, classKey);
                return;
            }
            // PHP echo 어딘가에 출력되어 순수 데이타만 추출
            int iJsonBeginTag = responseText.IndexOf("{");
            // Any text printed before the JSON is cut away. For a body such as "warning{...}",
            // parsing starts at the first '{'. A body with no '{' at all is retried like an empty
            // one.
            if (iJsonBeginTag < 0)
            {
                SingletonObject<SystemManager>.Instance.RetryHttpRequest(3f, strUrl, form, classKey);
                return;
            }
            responseText = responseText.Substring(iJsonBeginTag);
            var jsonNode = JSON.Parse(responseText);

            // Read before CheckReturnCode so it can be remapped below; CheckReturnCode reads the
            // same retcode field again on its own.
            int return_code = jsonNode["retcode"].AsInt;
            object[] message_value = null;

            // Every code other than STATUS_OK fails this check, and message_value is filled only
            // for the three codes CheckReturnCode handles specially.
            if (!CheckReturnCode(jsonNode, out message_value))
            {
                // STATUS_FAIL is shown as FAIL_SIGN. Its message_value is null, because
                // CheckReturnCode fills values only for RECEIVE_MAX, CHECK_SERVER and REQUEST_MAX.
                if (return_code == (int)ErrorType.STATUS_FAIL)
                {
                    return_code = (int)ErrorType.FAIL_SIGN;
                }

                // STATUS_MAINTEANCE is shown as STATUS_CHECK_SERVER_NOTICE. STATUS_CHECK_SERVER is
                // not remapped, and it keeps its start and end dates.
                if (return_code == (int)ErrorType.STATUS_MAINTEANCE)
                {
                    return_code = (int)ErrorType.STATUS_CHECK_SERVER_NOTICE;
                }
     
                // Every failed request ends here, so a module's Excute runs only for replies whose
                // retcode is STATUS_OK.
                SingletonObject<SystemManager>.Instance.CallErrorMessage((ErrorType)return_code,message_value);
                return;
            }

            BaseNetworkInterface interface_result = null;
            // A key with no registered module passes the error check and is then dropped without
            // any further handling.
            if (m_NetWorkModule.TryGetValue(classKey, out interface_result))
            {
                interface_result.Excute(jsonNode);
            }            
           
        }));

     
    }

    /// <summary>
    /// Shows the localized STATUS_BROKEN_CONNECTION notice. When the user confirms, the same form
    /// is resent through PostFormSend with the loading panel, so it keeps its original sign and
    /// session fields.
    /// </summary>
    public void PopupNoticeRetryPostFormData(string strUrl, WWWForm form, NetworkKey key)
    {
        SingletonObject<UIManager>.Instance.OpenNoticePopupPanel(string.Format("{0}", Singleton<DataManager>.Instance.GetLanguage("STATUS_BROKEN_CONNECTION")), () =>
            {
                PostFormSend(strUrl, form, key, true);
            });
    }

    /// <summary>
    /// False only for the keys listed in m_NoNotice: new mail count, new mail count reset and
    /// league oven count.
    /// </summary>
    public bool isPopupNotice(NetworkKey key)
    {
        return !m_NoNotice.ContainsKey(key);
    }

    /// <summary>
    /// Variant with no reply handling, used by requestPlayLog. It always adds access_token, even
    /// when empty, never adds user_idx, signs like the keyed overload, and sends with a null
    /// callback, so the reply is never read, retried or turned into an error message.
    /// </summary>
    void PostFormData(string url, WWWForm form)
    {
        // 엑세스 여부 체크(엑세스 성공 시엔 붙임)
        form.AddField("access_token", m_AccessToken);
      
        // 사인
        m_Security.Append(m_SignKey);
        // Same sign rule as the keyed overload: the SetFormData values in order, then m_SignKey,
        // then the buffer is emptied.
        form.AddField("sign", Utility.Md5Sum(m_Security.ToString()));
        m_Security.Length = 0;

        url = string.Format(m_BaseUrl, url);
        HTTP.Request request = new HTTP.Request("post", url, form);

        // A null callback means no loading panel, no retry and no routing for this request.
        request.Send(null);
    }

    /// <summary>
    /// Every signed field goes through one of these two overloads. A field added with form.AddField
    /// directly is sent but left out of the sign.
    /// </summary>
    private void SetFormData(WWWForm form, string key, string val)
    {
        form.AddField(key, val);
        m_Security.Append(val);
    }

    /// <summary>
    /// The int goes into the form as text and into the buffer as its decimal digits; for example,
    /// 42 adds "42" to both. Smaller types such as byte and ushort widen into this overload.
    /// </summary>
    private void SetFormData(WWWForm form, string key, int val)
    {
        form.AddField(key, val);
        m_Security.Append(val);
    }
    #endregion 네트워크 송수신
   
    #region 리턴
    // 서버 리턴
    private bool CheckReturnCode(JSONNode node, out object[] message_value)
    {
        // The same retcode PostFormSend already read. Here it only picks which message values to
        // build.
        int code = node["retcode"].AsInt;

        switch ((ErrorType)code)
        {
            case ErrorType.STATUS_OK:
                message_value = null;
                return true;

            // Both MAX cases supply a nickname for the error text. Here it is the friend in
            // FriendItem.CurFriendInfo, which must be set whenever this code can arrive.
            case ErrorType.STATUS_RECEIVE_MAX:
                message_value = new object[1];
                message_value[0] = FriendItem.CurFriendInfo.nickname;
                return false;

            // Maintenance window: start_date and end_date are parsed by SimpleJSON and converted
            // to local time for the message.
            case ErrorType.STATUS_CHECK_SERVER:
                message_value = new object[2];
                message_value[0] = node["start_date"].AsDateTime.ToLocalTime();
                message_value[1] = node["end_date"].AsDateTime.ToLocalTime();
                return false;

            // For the REQUEST_MAX message, the nickname is the player's own, taken from
            // AccountManager.
            case ErrorType.STATUS_REQUEST_MAX:
                message_value = new object[1];
                message_value[0] = AccountManager.nick_name;
                return false;

            // Every other code, including unknown ones, returns false with no message values.
            default:
                message_value = null;
                return false;  
        }  
    }

    /// <summary>
    /// Applies the login reply in a fixed order. It sends the init analytics event, loads the
    /// account, stores the token and world server, sets the rejoin state and then requests bundle
    /// info. Moving getBundleInfo before SetToken would send it without session fields.
    /// </summary>
    public void setLoginData(JSONNode node)
    {
        // The init analytics event goes out before any account data from the reply is applied.
        PostFormDataToAlvara(AlvaraLogType.ALVARA_INIT);
        // 로그인 정보 세팅
        AccountManager.SetUserInfo(node);

        // 액세스 토큰 세팅
        SetToken(node);
        // Tcp 세팅
        var tcp_server_info = node["tcp_sever_info"];

        // Tpc 세팅
        SetTcpServer(
                        tcp_server_info["ip"].Value,
                        tcp_server_info["port"].AsInt);

        // 웹월드서버 컨넥트
        string ip = TcpServerIP;
        int port = TcpServerPort;
        // The world server address comes from tcp_sever_info, read through the getters
        // SetTcpServer just filled.
        Singleton<ClientMGR>.Instance.SetWorldServerAddress(ip, port);

        // "0" means there is no previous room. Any other value, for example "1234", sets isRejoin,
        // makes GameManager.SyncState RECEIVER and keeps the id as m_RoomKey; otherwise the state
        // is NONE and the key is empty.
        string prev_room = node["prev_room_id"].Value;
        bool rejoin = prev_room != "0";
        Singleton<ClientMGR>.Instance.isRejoin = rejoin;
        GameManager.SyncState = rejoin ? eSyncState.RECEIVER : eSyncState.NONE;
        Singleton<ClientMGR>.Instance.m_RoomKey = rejoin ? node["prev_room_id"].Value : string.Empty;
        // The title text changes before the request, and getBundleInfo already carries user_idx
        // and access_token because SetToken ran above.
        SingletonObject<UIManager>.Instance.SetTitleMessage("get_bundle_info");
        // 번들 정보 요청
        getBundleInfo();
    }
    #endregion 리턴
    
    #region 접속관리
    // 로그인 요청
    public void Login(string pub_Id, LoginType _type)
    {
        // Sends seven signed fields in a fixed order. The server-side check depends on the values
        // being hashed in that same order.
        WWWForm form = new WWWForm();

        // Starts from an empty buffer, so values left by a build that never reached PostFormData
        // cannot enter this sign.
        m_Security.Length = 0;
        SetFormData(form, "pub_id", pub_Id);
        // Only the hour part of the UTC offset is sent. For example, +09:00 gives "9", +05:30
        // gives "5" and -03:30 gives "-3".
        SetFormData(form, "time_zone", System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).Hours.ToString());
        SetFormData(form, "login_type", (int)_type);
        // platformId values below 2, including negative ones, pass through unchanged. Anything
        // from 2 upward is sent as 2; for example, 7 becomes 2.
        SetFormData(form, "phone_type", SingletonObject<SystemManager>.Instance.platformId < 2 ? SingletonObject<SystemManager>.Instance.platformId : 2);
        SetFormData(form, "language_code", SingletonObject<SystemManager>.Instance.LanguageCode);
        SetFormData(form, "country_code", SingletonObject<SystemManager>.Instance.CountryCode);
        SetFormData(form, "version", Application.version);

        // If an earlier login already set m_AccessToken, this request also carries user_idx and
        // access_token.
        PostFormData("Login", form, NetworkKey.LoginKey, false);
    }

    /// <summary>
    /// Does not reset m_Security first. It relies on the previous PostFormData having emptied the
    /// buffer.
    /// </summary>
    public void VersionCheck()
    {
        WWWForm form = new WWWForm();

        int platform = SingletonObject<SystemManager>.Instance.platformId;
        // Clamped the same way as in Login: 0 and 1 are kept, anything from 2 upward becomes 2.
        SetFormData(form, "phone_type", platform < 2 ? platform : 2);

        SetFormData(form, "version", Application.version);

        // 서버에서 불러오기

        PostFormData("Login/checkVersion", form, NetworkKey.VersionCkeckKey, false);
    }

    // 마켓 URL 요청
    public void getStoreURL()
    {
        // Sends only phone_type, clamped as in Login, and routes the reply to GetStoreURLModule.
        WWWForm form = new WWWForm();

        // Explicit reset, so this sign covers only the phone_type value and the key.
        m_Security.Length = 0;
      
        SetFormData(form, "phone_type", SingletonObject<SystemManager>.Instance.platformId < 2 ? SingletonObject<SystemManager>.Instance.platformId : 2);

        PostFormData("Login/getStoreURL", form, NetworkKey.GetStoreURLKey, false);
    }

    // 유저 체크
    public void CheckUserData(string pub_Id, string token)
    {
        // The token argument is a signed form value separate from m_AccessToken; this call shows
        // the loading panel.
        WWWForm form = new WWWForm();

        SetFormData(form, "pub_id", pub_Id);
        SetFormData(form, "token", token);

        PostFormData("Login/CheckUserData", form, NetworkKey.CheckUserDataKey, true);
    }

    // 번들 정보요청
    public void getBundleInfo()
    {
        // Adds no fields of its own. Once logged in, the form carries only the session fields and
        // a sign over m_SignKey alone.
        WWWForm form = new WWWForm();

        PostFormData("Login/getBundleInfo", form, NetworkKey.GetBundleInfoKey, false);
    }

    // 닉네임 설정
    public void setNickName(string pub_Id, LoginType _type, string nickName)
    {
        // Repeats every Login field in the same order, then nick_name. The signed string is
        // therefore the login one with the nickname appended.
        WWWForm form = new WWWForm();

        m_Security.Length = 0;
        SetFormData(form, "pub_id", pub_Id);
        SetFormData(form, "time_zone", System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).Hours.ToString());
        SetFormData(form, "login_type", (int)_type);
        SetFormData(form, "phone_type", SingletonObject<SystemManager>.Instance.platformId < 2 ? SingletonObject<SystemManager>.Instance.platformId : 2);
        SetFormData(form, "language_code", SingletonObject<SystemManager>.Instance.LanguageCode);
        SetFormData(form, "country_code", SingletonObject<SystemManager>.Instance.CountryCode);
        SetFormData(form, "version", Application.version);
        SetFormData(form, "nick_name", nickName); 

        PostFormData("Login/setNickName", form, NetworkKey.SetNickNameKey, false);
    }
    #endregion 접속관리
   
    #region 애셋 데이타
    /// <summary>
    /// Same endpoint as reloadStaticData. Only the key, and so the module that handles the reply,
    /// differs, and this call shows no loading panel.
    /// </summary>
    public void getStaticData()
    {
        WWWForm form = new WWWForm();

        PostFormData("Login/getStaticData", form, NetworkKey.GetStaticDataKey, false);
    }

    /// <summary>
    /// 스테틱 데이터 리로드
    /// </summary>
    public void reloadStaticData()
    {
        // Reuses Login/getStaticData, but the reply goes to ReloadStaticDataModule and the loading
        // panel is shown.
        WWWForm form = new WWWForm();

        PostFormData("Login/getStaticData", form, NetworkKey.ReloadStaticDataKey, true);
    }
    #endregion 애셋 데이타
   
    #region 게임 상담관리
    /// <summary>
    /// Returns without sending when AccountManager.isTutorial is already true, so a repeated call
    /// cannot post the completion twice.
    /// </summary>
    public void successTutorial(bool isSkip)
    {
        // 혹시 모를 튜토리얼 2중 호출 방지
        if (AccountManager.isTutorial)
            return;

        WWWForm form = new WWWForm();

        // The bool is sent as 1 for a skipped tutorial and 0 otherwise, through the int overload.
        SetFormData(form, "isSkip", isSkip ? 1 : 0);

        PostFormData("Login/success_tutorial", form, NetworkKey.SuccessTutorialKey, true);
    }
    #endregion 게임 상담관리
    
    #region 덱 설정 관리
    /// <summary>
    /// The cookie list is sent as one string, exactly as given. The fields are signed in the order
    /// deck_num, c_ids, formation_num, next_deck_num.
    /// </summary>
    public void setDeckCookie(int deck, string cookies , int formationNum , int next_deck)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "deck_num", deck);
        SetFormData(form, "c_ids", cookies);
        SetFormData(form, "formation_num", formationNum);
        SetFormData(form, "next_deck_num", next_deck);

        PostFormData("Deck/setDeckCookie", form, NetworkKey.SetDeckKey,true);
    }

  

    /// <summary>
    /// Sends the deck and formation numbers with the loading panel, and the reply goes to
    /// ChangeFormationModule.
    /// </summary>
    public void changeDeckFormation(int deck, int formationNum)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "deck_num", deck);
        SetFormData(form, "formation_num", formationNum);

        PostFormData("Deck/changeDeckformation", form, NetworkKey.ChangeFormationKey, true);
    }
    #endregion 덱 설정 관리
    
    #region 쿠키 획득 관리
    /// <summary>
    /// One signed field, oven_id; the reply goes to OpenOvenModule.
    /// </summary>
    public void openOven(int oven_id)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "oven_id", oven_id);

        PostFormData("Oven/openOven", form, NetworkKey.OpenOvenKey, true);
    }
    #endregion 쿠기 획득 관리
    
    #region 쿠키 강화 관리
    /// <summary>
    /// The cookie id is sent under the field name "id".
    /// </summary>
    public void upgradeCookie(int cookie_id)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "id", cookie_id);

        PostFormData("Upgrade/Cookie", form, NetworkKey.UpgradeCookieKey, true);
    }
    #endregion 쿠키 강화 관리
    
    #region 상점 관리
    /// <summary>
    /// No fields of its own and no loading panel; the reply goes to GetShopListModule.
    /// </summary>
    public void getShopList()
    {
        WWWForm form = new WWWForm();

        PostFormData("Shop/getShopList", form, NetworkKey.GetShopItemListKey, false);
    }

    /// <summary>
    /// The CostType is narrowed to byte and then widened into the int overload, so refresh_type
    /// carries the enum's numeric value.
    /// </summary>
    public void refreshShopList(CostType type) // 상점 리스트 새로고침
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "refresh_type", (byte)type);

        PostFormData("Shop/refreshShopList", form, NetworkKey.RefreshShopListKey, true);
    }

    /// <summary>
    /// buyShop and buyFormation both send the id under "id"; only the path and key differ.
    /// </summary>
    public void buyShop(int buy_id) // 상점 구매
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "id", buy_id);

        PostFormData("Shop/buyShop", form, NetworkKey.BuyShopItemKey, true);
    }

    public void buyFormation(int buy_id)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "id", buy_id);

        PostFormData("Shop/buyFormation", form, NetworkKey.BuyFormationKey, true);
    }

    /// <summary>
    /// Sends only the session fields and sign; the reply goes to CompleteCashModule.
    /// </summary>
    public void completeCash()
    {
        WWWForm form = new WWWForm();

        PostFormData("Shop/", form, NetworkKey.CompleteCashKey, true);
    }
    #endregion 상점 관리
   
    #region 랭킹
    /// <summary>
    /// Requests the top ranks with the loading panel; the reply goes to GetRankModule.
    /// </summary>
    public void getRankInfo()
    {
        WWWForm form = new WWWForm();

        PostFormData("Ranking/getTopRanks", form, NetworkKey.GetRankInfoKey, true);
    }
    #endregion 랭킹 
  
    #region 설정
    /// <summary>
    /// Country code is signed before language code, the reverse of the order Login uses.
    /// </summary>
    public void setSetting()
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "country_code", SingletonObject<SystemManager>.Instance.CountryCode);
        SetFormData(form, "language_code", SingletonObject<SystemManager>.Instance.LanguageCode);

        PostFormData("Setting/set", form, NetworkKey.SetSettingKey, true);
    }

    public void getSetting()
    {
        WWWForm form = new WWWForm();

        PostFormData("Setting/get", form, NetworkKey.GetSettingKey, true);
    }
    #endregion Setting
   
    #region 전력 보기 관리
    /// <summary>
    /// Sends nothing when the ranking popup panel is not found. Both values are read from that
    /// panel at the moment of the call.
    /// </summary>
    public void setFriendRankInfo()
    {
        RankingPanel ranking = SingletonObject<UIManager>.Instance.GetPanel<RankingPanel>(UIKey.popup_ranking);
        if (ranking != null)
        {
            WWWForm form = new WWWForm();

            SetFormData(form, "friends_UpdownInfo", ranking.getFriendUpdownInfo());
            SetFormData(form, "friends_PointInfo", ranking.getFriendPointInfo());

            PostFormData("Ranking/updateFriendRank", form, NetworkKey.SetFriendRankInfoKey, false);
        }
    }

    public void getFriendRankInfo()
    {
        WWWForm form = new WWWForm();

        PostFormData("Ranking/getFriendRanks", form, NetworkKey.GetFriendRankInfoKey, true);
    }
    #endregion 전력 보기 관리
  
    #region 프로필
    /// <summary>
    /// The ushort widens to int, so the int overload signs it.
    /// </summary>
    public void setProfileInfo(ushort cookie_id)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "cookie_id", cookie_id);

        PostFormData("Profile/set", form, NetworkKey.SetProfileInfoKey, false);
    }

    /// <summary>
    /// The 64-bit id is sent as text, so it keeps its full range.
    /// </summary>
    public void getProfileInfo(ulong idx)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "other_idx", idx.ToString());

        PostFormData("Profile/get", form, NetworkKey.GetProfileInfoKey, true);
    }
    #endregion 프로필
  
    #region 우편함 관리  
    public void getMailList()
    {
        WWWForm form = new WWWForm();

        PostFormData("MailBox/getMailList", form, NetworkKey.GetMailListKye, true);
    }

    /// <summary>
    /// No loading panel, and the key is in m_NoNotice, so isPopupNotice reports false for it.
    /// </summary>
    public void getMailNewCount()
    {
        WWWForm form = new WWWForm();

        PostFormData("MailBox/getNewMailCount", form, NetworkKey.GetNewMailCountKey, false);
    }
    /// <summary>
    /// Also in m_NoNotice and also without a loading panel.
    /// </summary>
    public void initNewCount()
    {
        WWWForm form = new WWWForm();

        PostFormData("MailBox/initNewCount", form, NetworkKey.initNewCountKey, false);
    }

    public void getRemainTime()
    {
        WWWForm form = new WWWForm();

        PostFormData("MailBox/getNewRemainTime", form, NetworkKey.GetRemainTimeKey, false);
    }

    /// <summary>
    /// Fetches the event table without a loading panel; the reply goes to GetEventListModule.
    /// </summary>
    public void getEventList()
    {
        WWWForm form = new WWWForm();

        PostFormData("Event/getEventTable", form, NetworkKey.GetEventLisKey, false);
    }

    /// <summary>
    /// The mail index is narrowed to int before signing, so it expects an idx within int range. The
    /// MailBox/getReward reply goes to OpenEventOvenModule.
    /// </summary>
    public void openPresentOven(ulong idx)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "mail_idx", (int)idx);

        PostFormData("MailBox/getReward", form, NetworkKey.GetEvenOvenOpenKey, true);
    }

    /// <summary>
    /// ConnectingEventCheck and GetEventReward send the same event_idx field; they differ in path,
    /// key and loading panel.
    /// </summary>
    public void ConnectingEventCheck(int event_idx)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "event_idx", event_idx);

        PostFormData("Event/getConnectingEvent", form, NetworkKey.GetConnectingEventCheckKey, false);
    }

    public void GetEventReward(int event_idx)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "event_idx", event_idx);

        PostFormData("Event/getReward", form, NetworkKey.GetEventRewardKey, true);
    }

    /// <summary>
    /// GetInventoryOven reads inventory/getStatic without a panel, while GetInventory reads
    /// inventory/get with one.
    /// </summary>
    public void GetInventoryOven()
    {
        WWWForm form = new WWWForm();

        PostFormData("inventory/getStatic", form, NetworkKey.GetInventoryOvenKey, false);
    }
    public void GetInventory()
    {
        WWWForm form = new WWWForm();

        PostFormData("inventory/get", form, NetworkKey.GetInventoryOpenKey, true);
    }

    /// <summary>
    /// The slot index is signed as an int; the reply goes to StartLeagueOvenOpenModule.
    /// </summary>
    public void StartLeagueOvenOpen(int index)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "index", index);

        PostFormData("inventory/startOpen", form, NetworkKey.StartLeagueOvenOpenKey, true);
    }

    /// <summary>
    /// One of the three no-notice keys; it sends no fields and shows no loading panel.
    /// </summary>
    public void GetLeagueOvenCount()
    {
        WWWForm form = new WWWForm();

        PostFormData("oven/getLeagueOvenCount", form, NetworkKey.GetLeagueOvenCount, false);
    }

    public void GetUnlockSlot()
    {
        WWWForm form = new WWWForm();

        PostFormData("inventory/unlock", form, NetworkKey.GetUnlockSlotKey, true);
    }

    /// <summary>
    /// OpenInventoryOven and TryOpenInventoryOven sign the same index field. The try variant posts
    /// to inventory/tryOpen without a loading panel.
    /// </summary>
    public void OpenInventoryOven(int index)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "index", index);

        PostFormData("inventory/open", form, NetworkKey.OpenRewardOvenKey, true);
    }

    public void TryOpenInventoryOven(int index)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "index", index);

        PostFormData("inventory/tryOpen", form, NetworkKey.TryOpenRewardOvenKey, false);
    }

    /// <summary>
    /// Signs alvara_uid and then order_id, and the reply goes to VerifyProductModule.
    /// </summary>
    public void VerifyProduct(string alvara_uid, string order_id)
    { 
        WWWForm form = new WWWForm();

        SetFormData(form, "alvara_uid", alvara_uid);
        SetFormData(form, "order_id", order_id);

        PostFormData("Shop/verify_product", form, NetworkKey.VerifyProductKey, false);
    }
    /// <summary>
    /// Uses the same endpoint as VerifyProduct with order_id fixed to "0". Only the key differs,
    /// which sends the reply to ConfirmShippingProductModule.
    /// </summary>
    public void ConfirmShippingProduct(string alvara_uid)
    { 
        WWWForm form = new WWWForm();

        SetFormData(form, "alvara_uid", alvara_uid);
        SetFormData(form, "order_id", "0");

        PostFormData("Shop/verify_product", form, NetworkKey.ConfirmShippingProductKey, false);
    }

    /// <summary>
    /// user_idx is signed here as text. When a token is set, PostFormData also adds its own
    /// user_idx field, so the form then holds that name twice.
    /// </summary>
    public void GetReloginData()
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "user_idx", AccountManager.user_idx.ToString());

        PostFormData("login/get_relogin_data", form, NetworkKey.GetReloginDataKey, false);
    }
    /// <summary>
    /// 일일 접속 보상 가져옴
    /// </summary>
    public void GetAttendReward()
    {
        // No fields and the loading panel on; the reply goes to GetAttendRewardModule.
        WWWForm form = new WWWForm();

        PostFormData("Attend/DailyAttend", form, NetworkKey.GetAttendReward, true);
    }

    /// <summary>
    /// GetRankReward and GetPrevRankList both post empty forms with the loading panel, to different
    /// Ranking paths.
    /// </summary>
    public void GetRankReward()
    {
        WWWForm form = new WWWForm();

        PostFormData("Ranking/getSeasonRankReward", form, NetworkKey.GetRankReward, true);
    }

    public void GetPrevRankList()
    {
        WWWForm form = new WWWForm();

        PostFormData("Ranking/getPrevRankList", form, NetworkKey.GetPrevRankList, true);
    }

    /// <summary>
    /// No loading panel; the reply goes to RefreshShopEventMoudule.
    /// </summary>
    public void RefreshShopEvent()
    {
        WWWForm form = new WWWForm();

        PostFormData("ShopEvent/refresh", form, NetworkKey.RefreshShopEvent, false);
    }
    #endregion 우편함 관리

    #region 친구 관리
    /// <summary>
    /// Requests the friend list with the loading panel; the reply goes to GetFriendListModule.
    /// </summary>
    public void getFriendList()
    {
        WWWForm form = new WWWForm();

        PostFormData("Friend/get", form, NetworkKey.GetFriendListKey, true);
    }

    /// <summary>
    /// The id is signed as text under facebook_idx.
    /// </summary>
    public void setFacebookID(string facebookID)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "facebook_idx", facebookID);

        PostFormData("Friend/update_facebook_id", form, NetworkKey.SetFacebookIDKey, false);
    }

    /// <summary>
    /// Tagged None, so a failure still shows an error message but a success runs no module.
    /// </summary>
    public void add_facebook_friend(string facebook_Ids)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "facebook_idxs", facebook_Ids);

        PostFormData("Friend/add_facebook_friend", form, NetworkKey.None, false);
    }

    /// <summary>
    /// Posts to the bare "Friend" path; the reply goes to GetRandomFriendListModule.
    /// </summary>
    public void getRandomeFriendList()
    {
        WWWForm form = new WWWForm();

        PostFormData("Friend", form, NetworkKey.GetRandomeFriendListKey, true);
    }

    /// <summary>
    /// The received list and the sent list use separate paths and keys, and both show the loading
    /// panel.
    /// </summary>
    public void getReceiveFriendList()
    {
        WWWForm form = new WWWForm();

        PostFormData("Friend/get_receive_list", form, NetworkKey.GetReceiveFriendListKey, true);
    }
    public void getRequestFriendList()
    {
        WWWForm form = new WWWForm();

        PostFormData("Friend/get_request_list", form, NetworkKey.GetRequestFriendListKey, true);
    }

    /// <summary>
    /// Only the friend request also signs identify_code after friend_idx and shard_id.
    /// </summary>
    public void requestFriend(friendInfo info)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "friend_idx", info.user_idx.ToString());
        SetFormData(form, "shard_id", info.shard_id);
        SetFormData(form, "identify_code", info.identify_code);

        PostFormData("Friend/request", form, NetworkKey.RequestFriendKey, true);
    }

    /// <summary>
    /// Signs friend_idx as text and then shard_id, and the reply goes to AcceptFriendModule.
    /// </summary>
    public void acceptFriend(friendInfo info)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "friend_idx", info.user_idx.ToString());
        SetFormData(form, "shard_id", info.shard_id);

        PostFormData("Friend/accept", form, NetworkKey.AcceptFriendKey, true);
    }

    /// <summary>
    /// deleteFriend, rejectFriend and requestCancelFriend post identical fields to Friend/delete.
    /// Only the key differs, and it picks the module that handles the reply.
    /// </summary>
    public void deleteFriend(friendInfo info)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "friend_idx", info.user_idx.ToString());
        SetFormData(form, "shard_id", info.shard_id);

        PostFormData("Friend/delete", form, NetworkKey.DeleteFriendKey, true);
    }

    public void rejectFriend(friendInfo info)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "friend_idx", info.user_idx.ToString());
        SetFormData(form, "shard_id", info.shard_id);

        PostFormData("Friend/delete", form, NetworkKey.RejectFriendKey, true);
    }
    public void requestCancelFriend(friendInfo info)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "friend_idx", info.user_idx.ToString());
        SetFormData(form, "shard_id", info.shard_id);

        PostFormData("Friend/delete", form, NetworkKey.RequestCancelFriendKey, true);
    }

    /// <summary>
    /// No fields; the server accepts every received request, and the reply goes to
    /// AcceptAllFriendModule.
    /// </summary>
    public void acceptAllFriend()
    {
        WWWForm form = new WWWForm();

        PostFormData("Friend/accept_all", form, NetworkKey.AcceptAllFriendKey, true);
    }

    /// <summary>
    /// rejectAllFriend and requestCancelAllFriend share Friend/delete_all. type tells them apart:
    /// FriendDeleteType.RECEIVE for received requests, REQUEST for sent ones.
    /// </summary>
    public void rejectAllFriend()
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "type", (int)FriendDeleteType.RECEIVE);

        PostFormData("Friend/delete_all", form, NetworkKey.RejectAllFriendKey, true);
    }

    public void requestCancelAllFriend()
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "type", (int)FriendDeleteType.REQUEST);

        PostFormData("Friend/delete_all", form, NetworkKey.RequestCancelAllFriendKey, true);
    }

    /// <summary>
    /// Nickname search and code search use separate paths and keys, each with the loading panel.
    /// </summary>
    public void searchNickFriend(string nick)
    { 
        WWWForm form = new WWWForm();

        SetFormData(form, "nick_name", nick);

        PostFormData("Friend/search_nick", form, NetworkKey.SearchNickFriendListKey, true);
    }
    public void searchCodeFriend(string code)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "identify_code", code);

        PostFormData("Friend/search_code", form, NetworkKey.SearchCodeFriendListKey, true);
    }
    #endregion 친구 관리

    #region　クラブ管理
    /// <summary>
    /// first_club_idx defaults to 0 and is signed before club_region.
    /// </summary>
    public void getClubList(string region, int first_club_idx = 0)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "club_idx", first_club_idx);
        SetFormData(form, "club_region", region);

        PostFormData("Club/getList", form, NetworkKey.GetClubListKey, true);
    }

    /// <summary>
    /// Signs the search string under club_name; the reply goes to the name-search
    /// SearchClubListModule.
    /// </summary>
    public void searchClubName(string str)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "club_name", str);

        PostFormData("Club/searchClubName", form, NetworkKey.SearchClubNameKey, true);
    }

    /// <summary>
    /// Same module type as the name search, reached through SearchClubCodeKey.
    /// </summary>
    public void searchClubCode(string str)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "club_code", str);

        PostFormData("Club/searchClubCode", form, NetworkKey.SearchClubCodeKey, true);
    }

    /// <summary>
    /// Seven fields signed in parameter order. secret and isgold are sent as ints, not bools.
    /// </summary>
    public void createClub(string name, string explanation, int mark, string region, int condition, int secret, int isgold)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "name", name);
        SetFormData(form, "explanation", explanation);
        SetFormData(form, "mark", mark);
        SetFormData(form, "region", region);
        SetFormData(form, "condition", condition);
        SetFormData(form, "secret", secret);
        SetFormData(form, "isgold", isgold);

        PostFormData("Club/createClub", form, NetworkKey.CreateClubKey, true);
    }

    /// <summary>
    /// club_idx is narrowed to int before signing, so it expects an index within int range; the
    /// club calls below do the same.
    /// </summary>
    public void breakupClub(ulong club_idx)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "club_idx", (int)club_idx);

        PostFormData("club/breakUpClub", form, NetworkKey.BreakUpClubKey, true);
    }

    /// <summary>
    /// Requests club info with the loading panel; the reply goes to GetClubInfoModule.
    /// </summary>
    public void getClubInfo(ulong idx)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "club_idx", (int)idx);

        PostFormData("Club/getClubInfo", form, NetworkKey.GetClubInfoKey, true);
    }

    public void getClubLobby(ulong idx)
    {
        string last_date;
        // The last seen history date comes from DataManager under LastHistoryDate. When nothing is
        // stored, the default is DateTime.MinValue in the current culture with " AM" removed; for
        // example, "1/1/0001 12:00:00 AM" becomes "1/1/0001 12:00:00" under en-US.
        Singleton<DataManager>.Instance.Load(DataKey.LastHistoryDate, out last_date, DateTime.MinValue.ToString().Replace(" AM", string.Empty));

        WWWForm form = new WWWForm();

        SetFormData(form, "club_idx", (int)idx);
        SetFormData(form, "last_date", last_date);

        PostFormData("Club/getClubLobby", form, NetworkKey.GetClubLobbyKey, true);
    }

    /// <summary>
    /// The club index comes from AccountManager.club rather than a parameter, so
    /// AccountManager.club must be set when this is called.
    /// </summary>
    public void setClubAuthority(ulong other_idx, string other_nickName, int other_shard_id, ClubGrade authority)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "club_idx", (int)AccountManager.club.idx);
        SetFormData(form, "other_idx", (int)other_idx);
        SetFormData(form, "other_nickName", other_nickName);
        SetFormData(form, "other_shard_id", other_shard_id);
        SetFormData(form, "authority", (int)authority);

        PostFormData("Club/setAuthority", form, NetworkKey.SetClubAuthorityKey, true);
    }
    /// <summary>
    /// Empty form and no loading panel; the reply goes to SetClubStatusNoneModule.
    /// </summary>
    public void setClubStatusNone()
    {
        WWWForm form = new WWWForm();

        PostFormData("Club/setClubStateNone", form, NetworkKey.SetClubStatusNoneKey, false);
    }

    public void joinClub(ulong club_idx)
    {
        string last_date;
        // Loads last_date with the same stored-or-default rule as getClubLobby before joining.
        Singleton<DataManager>.Instance.Load(DataKey.LastHistoryDate, out last_date, DateTime.MinValue.ToString().Replace(" AM", string.Empty));

        WWWForm form = new WWWForm();

        SetFormData(form, "club_idx", (int)club_idx);
        SetFormData(form, "last_date", last_date);

        PostFormData("Club/joinClub", form, NetworkKey.JoinClubKey, true);
    }

    /// <summary>
    /// The ids string is sent as given under support_id, without a loading panel.
    /// </summary>
    public void setSupportCookieDisable(string ids)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "support_id", ids);
        PostFormData("Club/SetSupportCookieDisable", form, NetworkKey.SetSupportCookieDisableKey, false);
    }

    /// <summary>
    /// Sends the club index under club_idx; the reply goes to LeaveClubModule.
    /// </summary>
    public void leaveClub(ulong club_idx)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "club_idx", (int)club_idx);

        PostFormData("Club/leaveClub", form, NetworkKey.LeaveClubKey, true);
    }
    /// <summary>
    /// The member is identified by other_idx and other_shard_id, and both are signed after
    /// club_idx.
    /// </summary>
    public void kickClub(ulong club_idx, ulong other_idx, int other_shard_id)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "club_idx", (int)club_idx);
        SetFormData(form, "other_idx", (int)other_idx);
        SetFormData(form, "other_shard_id", other_shard_id);

        PostFormData("Club/kickClub", form, NetworkKey.KickClubKey, true);
    }
    /// <summary>
    /// Posts to the friend nickname search endpoint, but InviteSearchNickKey routes the reply to
    /// the club invite module instead of the friend search module.
    /// </summary>
    public void inviteNickInClub(string nick)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "nick_name", nick);

        PostFormData("Friend/search_nick", form, NetworkKey.InviteSearchNickKey, true);
    }
    

    /// <summary>
    /// Same endpoint as searchCodeFriend, routed to InviteSearchCodeInClubModule.
    /// </summary>
    public void inviteSearchCodeInClub(string code)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "identify_code", code);

        PostFormData("Friend/search_code", form, NetworkKey.InviteSearchCodeKey, true);
    }

    /// <summary>
    /// Requests the club's management data with the loading panel; the reply goes to
    /// GetManageClubModule.
    /// </summary>
    public void getManageClub(ulong club_idx)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "club_idx", (int)club_idx);

        PostFormData("club/getManageClub", form, NetworkKey.GetManageClubKey, true);
    }

    public void setManageClub(ulong club_idx, bool secretType, int mark, int join_condition, string explanation)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "club_idx", (int)club_idx);
        // secretType true sends SecretType.Public, and false sends Private.
        SetFormData(form, "secret", secretType ? (int)ClubManagerPanel.SecretType.Public : (int)ClubManagerPanel.SecretType.Private);
        SetFormData(form, "mark", mark);
        SetFormData(form, "join_condition", join_condition);
        SetFormData(form, "explanation", explanation);

        PostFormData("club/setManageClub", form, NetworkKey.SetManageClubKey, true);
    }

    /// <summary>
    /// medal_id is a uint narrowed to int; it is signed last.
    /// </summary>
    public void setInviteClub(ulong club_idx,ulong other_idx,int other_shard_id,uint medal_id)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "club_idx", (int)club_idx);
        SetFormData(form, "other_idx", (int)other_idx);
        SetFormData(form, "other_shard_id", other_shard_id);
        SetFormData(form, "medal_id", (int)medal_id);

        PostFormData("club/setInvite", form, NetworkKey.SetInviteKey, true);
    }

    /// <summary>
    /// No fields; it reads invites from the club/getRefreshClubInvite path.
    /// </summary>
    public void GetInviteClub()
    {
        WWWForm form = new WWWForm();

        PostFormData("club/getRefreshClubInvite",form,NetworkKey.GetInviteKey,true);
    }

    /// <summary>
    /// rejectInviteClub sends no club index, while acceptInviteClub below sends one.
    /// </summary>
    public void rejectInviteClub()
    {
        WWWForm form = new WWWForm();

        PostFormData("club/rejectInvite",form,NetworkKey.RejectInviteKey,true);
    }

    public void acceptInviteClub(ulong club_idx)
    {
        WWWForm form = new WWWForm();

        SetFormData(form,"club_idx",(int)club_idx);

        PostFormData("club/acceptInvite",form,NetworkKey.AcceptInviteKey,true);
    }
    
    /// <summary>
    /// Sends the club index with the loading panel; the reply goes to GetClubOvenModule.
    /// </summary>
    public void getClubOven(ulong club_idx)
    {
        WWWForm form = new WWWForm();

        SetFormData(form,"club_idx",(int)club_idx);

        PostFormData("club/getOven", form, NetworkKey.GetClubOvenKey, true);
    }

    /// <summary>
    /// Unlike getClubLobby, last_date is passed in by the caller rather than loaded from
    /// DataManager.
    /// </summary>
    public void getclubHistory(ulong club_idx, string last_date)
    {
        WWWForm form = new WWWForm();

        SetFormData(form,"club_idx",(int)club_idx);
        SetFormData(form,"last_date",last_date);

        PostFormData("club/getHistory",form,NetworkKey.GetClubHistoryKey,true);
    }

    /// <summary>
    /// Empty form and no loading panel; the reply goes to GetClubOvenEventDataModule.
    /// </summary>
    public void GetClubOvenEventData()
    {
        WWWForm form = new WWWForm();
        PostFormData("club/getClubOvenEventData", form, NetworkKey.GetClubOvenEventDataKey, false);
    }

    public void SetDelegationClubOwner(ulong club_idx, ulong other_idx,string other_nick_name,int other_shard_id)
    {
        WWWForm form = new WWWForm();

        // Unlike the other club calls, both ids are sent as text here, so no narrowing to int
        // takes place.
        SetFormData(form, "club_idx", club_idx.ToString());
        SetFormData(form, "other_idx", other_idx.ToString());
        SetFormData(form, "other_nick_name", other_nick_name.ToString());
        SetFormData(form, "other_shard_id", other_shard_id);

        PostFormData("club/setDelegationClubOwner", form, NetworkKey.SetDelegationClubOwner, true);
    }
    #endregion
   
    #region 쿠폰 사용
    /// <summary>
    /// The coupon string is signed under coupon_id, without a loading panel.
    /// </summary>
    public void UseCoupon(string str)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "coupon_id", str);

        PostFormData("coupon/set_use", form, NetworkKey.UseCouponKey, false);
    }
    #endregion 쿠폰 사용

    #region 업적 관리
    /// <summary>
    /// getAchievementInitInfo and getAchievementInfo post to the same Mission path. The key alone
    /// picks the module, and load decides whether the loading panel is shown.
    /// </summary>
    public void getAchievementInitInfo(bool load = true)
    {
        WWWForm form = new WWWForm();

        PostFormData("Mission", form, NetworkKey.GetAchievementInitInfoKey, load);
    }

    public void getAchievementInfo(bool load = true)
    {
        WWWForm form = new WWWForm();

        PostFormData("Mission", form, NetworkKey.GetAchievementInfoKey, load);
    }

    /// <summary>
    /// Signs mission_id and then mission_result, with no loading panel.
    /// </summary>
    public void setAchivement(int id, int val)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "mission_id", id);
        SetFormData(form, "mission_result", val);

        PostFormData("Mission/set", form, NetworkKey.CheckAchievementKey, false);
    }

    /// <summary>
    /// Empty form and no loading panel; the reply goes to CheckAchievementModule.
    /// </summary>
    public void checkAchievement()
    {
        WWWForm form = new WWWForm();

        PostFormData("Mission/check", form, NetworkKey.CheckAchievementKey, false);
    }

    /// <summary>
    /// Signs the mission id and shows the loading panel while the reward request is pending.
    /// </summary>
    public void requestAchivementReward(int id)
    {
        WWWForm form = new WWWForm();

        SetFormData(form, "mission_id", id);

        PostFormData("Mission/request_reward", form, NetworkKey.RequestAchievementRewardKey, true);
    }
    #endregion 업적 관리

    #region 로그 기록

    /// <summary>
    /// Marks the game start in UTC; requestPlayLog reads and then clears this value.
    /// </summary>
    public void SetStartGameDate()
    {
        m_StartDate = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// 게임 로그 보냄
    /// </summary>
    public void requestPlayLog(int game_result)
    {
        // Builds two comma-joined lists in deck order. For example, ids [3, 7, 12] at levels [1,
        // 4, 2] give "3,7,12" and "1,4,2". An empty deck gives two empty strings.
        UserDeck user_deck = AccountManager.GetCurrentDeck;
        StringBuilder sbc_ids = new StringBuilder();
        StringBuilder sbc_lvs = new StringBuilder();
        for (int i = 0; i < user_deck.CookieIDList.Count; i++)
        {
            ushort c_id = user_deck.CookieIDList[i];
            UserCookie user_cookie = AccountManager.GetUserCookieInfo(c_id);
            sbc_ids.Append(c_id);
            sbc_lvs.Append(user_cookie.level);
            // A comma is added only between entries, so neither list ends with one.
            if (i + 1 < user_deck.CookieIDList.Count)
            {
                sbc_ids.Append(",");
                sbc_lvs.Append(",");
            }
        }
        WWWForm form = new WWWForm();
        // Without a prior SetStartGameDate, start_date falls back to now, so start and end are
        // nearly equal.
        if (string.IsNullOrEmpty(m_StartDate))
        {
            SetStartGameDate();
        }
        SetFormData(form, "start_date", m_StartDate);
        SetFormData(form, "end_date", System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
        SetFormData(form, "cookie_ids", sbc_ids.ToString());
        SetFormData(form, "cookie_lvs", sbc_lvs.ToString());
        SetFormData(form, "game_result", game_result);
        SetFormData(form, "grade", (int)AccountManager.grade);
        SetFormData(form, "login_type", (int)SingletonObject<AlvaraManager>.Instance.m_LoginType);
        SetFormData(form, "phone_type", SingletonObject<SystemManager>.Instance.platformId < 2 ? SingletonObject<SystemManager>.Instance.platformId : 2);

        // Uses the overload without a key, so the reply is neither read nor retried.
        PostFormData("PlayLog/game", form);
        // Cleared right after sending, so the next game log needs a new SetStartGameDate or falls
        // back to the send time.
        m_StartDate = string.Empty;
        
    }

    /// <summary>
    /// Builds one analytics event. Each case fills the form and, in parallel, a string holding the
    /// same values in the same order joined by a separator and ending with password. The MD5 of
    /// that string becomes the sign, and log_id picks the URL path.
    /// </summary>
    public void PostFormDataToAlvara(AlvaraLogType log_type)
    {
        string log_id = string.Empty;

        StringBuilder sb = new StringBuilder();

        // Character code 1 separates values only in the signed string; the form fields are sent
        // separately.
        char split = Convert.ToChar(1);
        long time = Utility.UnixTimeNow();

        // Visitor logins are reported as account type 0, and every other login type as 1.
        int login_type = SingletonObject<AlvaraManager>.Instance.m_LoginType == LoginType.visitor ? 0 : 1;
        WWWForm form = new WWWForm();

        // A type not listed here leaves log_id empty and the form holding only a sign.
        switch (log_type)
        {
            case AlvaraLogType.ALVARA_JOIN:
                // 파라메터 생성
                form.AddField("regTime", time.ToString());
                form.AddField("gameId", gameId);
                form.AddField("accountId", SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId);
                form.AddField("accountType", login_type);
                form.AddField("serverId", serverId);
                form.AddField("channel", channelId);
                form.AddField("platform", platform);
                form.AddField("version", Application.version);
                form.AddField("country", SingletonObject<SystemManager>.Instance.CountryCode);
                form.AddField("bundleId", Application.identifier);
                form.AddField(idfa_or_imei, SingletonObject<SystemManager>.Instance.idfa_or_imei);
                form.AddField(idfv_or_androidId, SingletonObject<SystemManager>.Instance.idfv_or_androidId);

                // 로그 생성하고
                sb.Append(time).Append(split);
                sb.Append(gameId).Append(split);
                sb.Append(SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId).Append(split);
                sb.Append(login_type).Append(split);
                sb.Append(serverId).Append(split);
                sb.Append(channelId).Append(split);
                sb.Append(platform).Append(split);
                sb.Append(Application.version).Append(split);
                sb.Append(SingletonObject<SystemManager>.Instance.CountryCode).Append(split);
                sb.Append(Application.identifier).Append(split);
                sb.Append(SingletonObject<SystemManager>.Instance.idfa_or_imei).Append(split);
                sb.Append(SingletonObject<SystemManager>.Instance.idfv_or_androidId).Append(split);
                sb.Append(password);

                // 메지서 ID 및 URL 설정
                log_id = "newuser";
                break;

            case AlvaraLogType.ALVARA_LOGIN:
            case AlvaraLogType.ALVARA_LOGOUT:
                // The previous last-login date is turned into Unix time, and Utility.isBackUser
                // decides the is_back value from it.
                long last_login = Utility.Str2UnixTime(AccountManager.prev_last_login_date);
                // 복귀유저 인원
                int is_back_user = Utility.isBackUser(last_login);

                // 로그인일 경우 링크 동기화
                m_LastTime = Utility.UnixTimeNow();

                // The same case serves both events: loginType is 0 for a login and 1 for a logout,
                // and m_LastTime was just reset to now.
                form.AddField("loginType", log_type == AlvaraLogType.ALVARA_LOGIN ? 0 : 1);
                form.AddField("logTime", time.ToString());
                form.AddField("gameId", gameId);
                form.AddField("accountId", SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId);
                form.AddField("accountType", login_type);
                form.AddField("serverId", serverId);
                form.AddField("channel", channelId);
                form.AddField("platform", platform);
                form.AddField("version", Application.version);
                form.AddField("country", SingletonObject<SystemManager>.Instance.CountryCode);
                form.AddField("bundleId", Application.identifier);
                form.AddField(idfa_or_imei, SingletonObject<SystemManager>.Instance.idfa_or_imei);
                form.AddField(idfv_or_androidId, SingletonObject<SystemManager>.Instance.idfv_or_androidId);
                form.AddField("loginTypeTime", time.ToString());
                form.AddField("is_back", is_back_user);
                form.AddField("lastLoginTime", last_login.ToString());

                // 로그 생성
                sb.Append(log_type == AlvaraLogType.ALVARA_LOGIN ? 0 : 1).Append(split);
                sb.Append(time).Append(split);
                sb.Append(gameId).Append(split);
                sb.Append(SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId).Append(split);
                sb.Append(login_type).Append(split);
                sb.Append(serverId).Append(split);
                sb.Append(channelId).Append(split);
                sb.Append(platform).Append(split);
                sb.Append(Application.version).Append(split);
                sb.Append(SingletonObject<SystemManager>.Instance.CountryCode).Append(split);
                sb.Append(Application.identifier).Append(split);
                sb.Append(SingletonObject<SystemManager>.Instance.idfa_or_imei).Append(split);
                sb.Append(SingletonObject<SystemManager>.Instance.idfv_or_androidId).Append(split);
                sb.Append(time).Append(split);
                sb.Append(is_back_user).Append(split);
                sb.Append(last_login).Append(split);
                sb.Append(password);

                // 메지서 ID 및 URL 설정
                log_id = "login";

                // Only a login starts the periodic link reporting in SystemManager; a logout does
                // not.
                if (log_type == AlvaraLogType.ALVARA_LOGIN)
                {
                    SingletonObject<SystemManager>.Instance.StartUserLinkDataToAlvara();
                }
                break;

            // Sends the time since the last login, logout or link. For example, with m_LastTime
            // 1000 and time 1300, valid_time is 300 and m_LastTime becomes 1300.
            case AlvaraLogType.ALVARA_LINK: // 겹쳐서 로그 안넘김
                // 파라메터 생성
                form.AddField("linkTime", time.ToString());
                form.AddField("gameId", gameId);
                form.AddField("accountId", SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId);
                form.AddField("accountType", login_type);
                form.AddField("serverId", serverId);
                form.AddField("channel", channelId);
                form.AddField("platform", platform);
                form.AddField("version", Application.version);
                form.AddField("country", SingletonObject<SystemManager>.Instance.CountryCode);
                form.AddField("bundleId", Application.identifier);
                form.AddField(idfa_or_imei, SingletonObject<SystemManager>.Instance.idfa_or_imei);
                form.AddField(idfv_or_androidId, SingletonObject<SystemManager>.Instance.idfv_or_androidId);
                form.AddField("is_long", 0);
                form.AddField("valid_time", (time - m_LastTime).ToString());
                form.AddField("sessionId", string.Empty);

                // 로그 생성
                sb.Append(time).Append(split);
                sb.Append(gameId).Append(split);
                sb.Append(SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId).Append(split);
                sb.Append(login_type).Append(split);
                sb.Append(serverId).Append(split);
                sb.Append(channelId).Append(split);
                sb.Append(platform).Append(split);
                sb.Append(Application.version).Append(split);
                sb.Append(SingletonObject<SystemManager>.Instance.CountryCode).Append(split);
                sb.Append(Application.identifier).Append(split);
                sb.Append(SingletonObject<SystemManager>.Instance.idfa_or_imei).Append(split);
                sb.Append(SingletonObject<SystemManager>.Instance.idfv_or_androidId).Append(split);
                sb.Append(0).Append(split);
                sb.Append(time - m_LastTime).Append(split);
                // This lone separator stands for the empty sessionId, so the signed string keeps
                // the same field order as the form.
                sb.Append(split);
                sb.Append(password);

                // 메지서 ID 및 URL 설정
                log_id = "link";

                // 새로고침
                m_LastTime = time;
                break;

            // Same fields as the join event, with initTime as the first field; setLoginData sends
            // this one.
            case AlvaraLogType.ALVARA_INIT:
                // 파라메터 생성
                form.AddField("initTime", time.ToString());
                form.AddField("gameId", gameId);
                form.AddField("accountId", SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId);
                form.AddField("accountType", login_type);
                form.AddField("serverId", serverId);
                form.AddField("channel", channelId);
                form.AddField("platform", platform);
                form.AddField("version", Application.version);
                form.AddField("country", SingletonObject<SystemManager>.Instance.CountryCode);
                form.AddField("bundleId", Application.identifier);
                form.AddField(idfa_or_imei, SingletonObject<SystemManager>.Instance.idfa_or_imei);
                form.AddField(idfv_or_androidId, SingletonObject<SystemManager>.Instance.idfv_or_androidId);

                // 로그 생성
                sb.Append(time).Append(split);
                sb.Append(gameId).Append(split);
                sb.Append(SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId).Append(split);
                sb.Append(login_type).Append(split);
                sb.Append(serverId).Append(split);
                sb.Append(channelId).Append(split);
                sb.Append(platform).Append(split);
                sb.Append(Application.version).Append(split);
                sb.Append(SingletonObject<SystemManager>.Instance.CountryCode).Append(split);
                sb.Append(Application.identifier).Append(split);
                sb.Append(SingletonObject<SystemManager>.Instance.idfa_or_imei).Append(split);
                sb.Append(SingletonObject<SystemManager>.Instance.idfv_or_androidId).Append(split);
                sb.Append(password);

                // 메지서 ID 및 URL 설정
                log_id = "init";
                break;

            // The level event carries fewer fields: time, gameId, serverId, account id and
            // AccountManager.level, then password.
            case AlvaraLogType.ALVARA_LEVELUP:
                // 파라메터 생성
                form.AddField("upTime", time.ToString());
                form.AddField("gameId", gameId);
                form.AddField("serverId", serverId);
                form.AddField("accountId", SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId);
                form.AddField("level", AccountManager.level);

                // 로그 생성
                sb.Append(time).Append(split);
                sb.Append(gameId).Append(split);
                sb.Append(serverId).Append(split);
                sb.Append(SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId).Append(split);
                sb.Append(AccountManager.level).Append(split);
                sb.Append(password);

                // 메지서 ID 및 URL 설정
                log_id = "level";
                break;
        }

        // 로그 생성해서 파라메터에 추가시키고
        form.AddField("sign", Utility.Md5Sum(sb.ToString()));

        // The reply is only checked for presence. Nothing is retried or parsed.
        Action<HTTP.Request> callBack = (Action<HTTP.Request>)((request) =>
        {
            // 로그에 대한 리시브결과는 없다

            // 프레임 끊겨서 null 찜
            if (request == null || request.response == null || request.response.bytes == null)
            {
                return;
            }
            // 정상적인 응답
            string responseText = request.response.Text;
        });

        // URL 설정하고
        string url = string.Format(m_StateBaseUrl, log_id);

        // 전송
        HTTP.Request http_req = new HTTP.Request("post", url, form);
        // Posted to m_StateBaseUrl with the chosen log_id in place of {0}.
        http_req.Send(callBack);
    }

    /// <summary>
    /// 이벤트 분석 
    /// </summary>
    /// <param name="eventId">이벤트 ID</param>
    public void PostFormDataEventAnalysis(string eventId)
    {
        // Sends six fields and no sign, unlike the API calls and PostFormDataToAlvara.
        WWWForm form = new WWWForm();
        form.AddField("eventId", eventId);
        form.AddField("serverId", serverId);
        form.AddField("channel", channelId);
        form.AddField("gameId", gameId);
        form.AddField("ver", Application.version);
        form.AddField("uid", SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId);

        // The form's url-encoded body is decoded with Encoding.Default and appended after '?' as
        // the query string of a GET request, for example "eventId=abc&serverId=...".
        HTTP.Request http_req = new HTTP.Request("Get", string.Format("{0}?{1}", m_AlvaraAnalysisUrl, Encoding.Default.GetString(form.data)));
        http_req.Send(
            (Action<HTTP.Request>)((request) =>
                {
                    // 프레임 끊겨서 null 찜
                    if (request == null || request.response == null || request.response.bytes == null)
                    {
                        return;
                    }
                    // 정상적인 응답
                    string responseText = request.response.Text;
                }));
    }
    #endregion 로그 기록
}
