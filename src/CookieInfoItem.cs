/*
 * Shows one cookie's portrait, grade and type sprites and, on click, opens the cookie info popup
 * with that cookie as its preview. SetInfo makes the item clickable. SetInfoUnknown shows the
 * unknown-cookie picture and makes clicks do nothing, while grade and type still come from the
 * given data.
 */
using UnityEngine;

public class CookieInfoItem : BaseMonoBehaviour
{
    [SerializeField]
    UISprite m_Cookie;
    [SerializeField]
    UISprite m_Grade;
    [SerializeField]
    UISprite m_Type;

    CookieInfo m_CookieInfo;
    /// <summary>
    /// Set by the two SetInfo methods. pressInfo returns at once while it is false.
    /// </summary>
    bool m_isEnable;

    // Use this for initialization
    void Start ()
    {
        UIEventListener.OnClickEvent(gameObject, pressInfo);
    }

    public void SetInfo(CookieInfo cookieInfo)
    {
        m_isEnable = true;
        m_CookieInfo = cookieInfo;
        m_Cookie.spriteName = SpriteName.cookie(m_CookieInfo);
        m_Grade.spriteName = SpriteName.cookie_grade(m_CookieInfo);
        m_Type.spriteName = SpriteName.cookie_type(Team_Color.blue, m_CookieInfo.type);
    }

    public void SetInfoUnknown(CookieInfo cookieInfo)
    {
        m_isEnable = false;
        m_CookieInfo = cookieInfo;
        m_Cookie.spriteName = SpriteName.unknown_cookie;
        m_Grade.spriteName = SpriteName.cookie_grade(m_CookieInfo);
        m_Type.spriteName = SpriteName.cookie_type(Team_Color.blue, m_CookieInfo.type);
    }

    private void pressInfo(GameObject go)
    {
        if (!m_isEnable)
            return;
        CookieInfoPopupPanel panel = SingletonObject<UIManager>.Instance.OpenPanel<CookieInfoPopupPanel>(UIKey.popup_info_cookie);
        if (panel == null) return;
        panel.SetPreviewInfo(m_CookieInfo);
    }
}
