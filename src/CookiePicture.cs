/*
 * A choosable cookie picture for a profile: Init loads the level-1 data for an id and shows its
 * sprite, and a click or a toggle turning on sends that cookie id to the linked ProfilePic.
 */
using UnityEngine;

public class CookiePicture : BaseObject
{
    [SerializeField]
    private UIToggle    m_Toggle;
    [SerializeField]
    private GameObject  m_check;

    public UISprite     m_CookieSprite;
    public ProfilePic   m_ProfilePic;

    public CookieInfo   m_CookieInfo { get; private set; }

    public void Init(ushort id)
    {
        m_CookieInfo = Singleton<DataManager>.Instance.GetCookieData(id, 1);
        if (m_CookieInfo != null)
        {
            m_CookieSprite.spriteName = SpriteName.cookie(m_CookieInfo);
        }

        UIEventListener.OnClickEvent(this.gameObject, PressPic);
    }

    private void PressPic(GameObject go)
    {
        m_ProfilePic.ChangePicture(m_CookieInfo.id);
        // Only shows this item's check mark; SetValue(false) is how the mark is hidden again.
        m_check.SetActive(true);
    }

    public void ChangeValue()
    {
        // 해당 토글의 값을 가져옴
        if (!UIToggle.current.value) return;
        m_ProfilePic.ChangePicture(m_CookieInfo.id);
    }

    public void SetValue(bool isActive)
    {
        m_check.SetActive(isActive);
    }
}
