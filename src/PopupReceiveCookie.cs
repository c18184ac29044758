/*
 * Shows cookies that other players sent to this account. ShowPanel reads only the first group in
 * AccountManager's support-cookie dictionary, sums its counts and lists each sender with a count.
 * It also fills the sprites and the level counter for that cookie. The counter first shows the
 * count minus the received amount, then the full count once the receive animation stops. EndPanel
 * runs at most once per two seconds: it joins the pending ids with commas, clears the local list,
 * sends the ids to the server and opens the start UI.
 */
using UnityEngine;

public class PopupReceiveCookie : PopupBase
{
    [SerializeField]
    private UISprite m_CookieSprite;
    [SerializeField]
    private UISprite m_Cookie_ExSprite;

    [SerializeField]
    private UISprite m_CookieType;
    [SerializeField]
    private UISprite m_CookieRarity;

    [SerializeField]
    private UISprite m_CookieLevelSprite;
    [SerializeField]
    private UISprite m_Progress;
    [SerializeField]
    private UISprite m_ProgressBack;


    [SerializeField]
    private UILabel m_CookieLevelLabel;
    [SerializeField]
    private UILabel m_SendersLabel;

    [SerializeField]
    private UILabel m_CookieCountLabel;
    [SerializeField]
    private UILabel m_ReceiveCountLabel;
    [SerializeField]
    private UISlider m_CountSlider;

    [SerializeField]
    private Animator m_ReceiveAnimator;

    private int m_ReciveCookieId;
    private string m_ReviceSenders;

    private float time;

    public override void ShowPanel(System.Action action = null)
    {
        int cnt = 0;

        SupportCookieInfo cookieInfo = AccountManager.m_SupportCookie;

        // An empty id list skips the popup, even if the dictionary holds entries.
        if (cookieInfo.listId.Count == 0)
        {
            return;
        }

        var e = cookieInfo.dic.GetEnumerator();
        while (e.MoveNext())
        {
            // Only the first group is read. The cookie id ends up as the last user's cookie_id.
            // Example: senders x2 and x1 give cnt 3 and two lines of text.
            m_ReciveCookieId = 0;
            m_ReviceSenders = string.Empty;
            cnt = 0;

            var users = e.Current.Value;
            for (int i = 0; i < users.Count; i++)
            {
                m_ReciveCookieId = users[i].cookie_id;
                cnt += users[i].count;
                m_ReviceSenders = string.Format("{0}{1} x{2}\n", m_ReviceSenders, users[i].nick_name, users[i].count);
            }

            break;
        }

        UserCookie userCookie = AccountManager.GetUserCookieInfo((ushort)m_ReciveCookieId);
        if (userCookie == null)
        {
            return;
        }

        CookieInfo cookie = Singleton<DataManager>.Instance.GetCookieData((ushort)m_ReciveCookieId);

        cookie_levelupinfo lvinfo = Singleton<DataManager>.Instance.GetCookieLevelData(cookie.rarity, userCookie.level);


        m_CookieSprite.spriteName = SpriteName.cookie(cookie);
        m_Cookie_ExSprite.spriteName = SpriteName.cookie(cookie);
        m_CookieType.spriteName = SpriteName.cookie_type(cookie.type);
        m_CookieRarity.spriteName = SpriteName.cookie_grade(cookie);

        var key = SpriteName.cookie_image_key(userCookie, lvinfo);
        m_CookieLevelSprite.spriteName = SpriteName.cookie_level(key);
        m_Progress.spriteName = SpriteName.exp_progress(key);
        m_ProgressBack.spriteName = SpriteName.exp_progress_bg(key);

        int afterCount;
        // Clamped at zero so the before-receive count never goes negative. For example, count 5
        // with cnt 3 shows 2, and count 2 with cnt 3 shows 0.
        if ((userCookie.count - cnt) < 0)
        {
            afterCount = 0;
        }
        else
        {
            afterCount = userCookie.count - cnt;
        }

        m_CookieLevelLabel.text = userCookie == null ? "1" : userCookie.level.ToString();

        // 최대 레밸에서는 증가 개수 안나옴
        m_CookieCountLabel.text = lvinfo == null ? Singleton<DataManager>.Instance.GetLanguage("max") : string.Format("{0} / {1}", userCookie == null ? 0 : afterCount, lvinfo.count);
        
        // 지금 레밸에서는 레밸 안올라감
        m_CookieLevelLabel.effectColor = m_CookieCountLabel.effectColor = (lvinfo == null) || (userCookie != null && userCookie.count >= lvinfo.count) ? CustomColor.LvColor : CustomColor.notLvColor;

        // The slider already uses the full count, not afterCount, while the label still shows the
        // earlier value until the animation ends.
        m_CountSlider.value = lvinfo == null ? 1 : ((userCookie == null ? 0 : userCookie.count) / (float)lvinfo.count);

        m_SendersLabel.text = m_ReviceSenders;
        m_ReceiveCountLabel.text = string.Format("x{0}", cnt.ToString());


        base.ShowPanel(action);
        StartCoroutine(Utility.CheckStopAnimationEnumerator(m_ReceiveAnimator, "recieve_cookie",
            ()=>
            {
                m_CookieCountLabel.text = lvinfo == null ? Singleton<DataManager>.Instance.GetLanguage("max") : string.Format("{0} / {1}", userCookie == null ? 0 : userCookie.count, lvinfo.count);

            }));
    }

    public override void EndPanel()
    {
        // Calls within 2 seconds of the last accepted close are ignored. Because time starts at 0,
        // a close during the first 2 seconds of play is ignored too.
        if (Time.time - time < 2)
        {
            return;
        }
        time = Time.time;

        base.EndPanel();

        string str = string.Empty;
        // Ids 12, 15 and 20 give "12,15,20", with no trailing comma.
        var listLength = AccountManager.m_SupportCookie.listId;
        for (int i = 0; i < listLength.Count; i++)
        {
            str = string.Format("{0}{1}", str, listLength[i]);
            if (i < listLength.Count - 1)
            {
                str = str + ",";
            }
        }

        AccountManager.m_SupportCookie.listId.Clear();

        Singleton<NetworkManager>.Instance.setSupportCookieDisable(str); //클라 처리 먼저 한 이후에 서버로 요청
        SingletonObject<SystemManager>.Instance.OpenStartUI();
    }
}
