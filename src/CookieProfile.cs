/*
 * Holds one owned cookie's data and draws its profile card. Initalize and SetInfo(JSONNode) only
 * fill in data from the DataManager tables and the server JSON. SetInfo(CookieProfile) copies
 * another profile's data and is the overload that sets every sprite, label and the experience
 * slider, comparing the card count with the level-up requirement for the cookie's rarity and
 * level.
 */
using SimpleJSON;
using UnityEngine;

public class CookieProfile : BaseMonoBehaviour
{
    [SerializeField]
    private UISprite    m_CookieSprite;
    [SerializeField]
    public UISprite m_gradeSprite;
    [SerializeField]
    private UISprite    m_TypeSprite;
    [SerializeField]
    private UISprite    m_LvSprite;
    [SerializeField]
    private UILabel     m_levelLabel;
    [SerializeField]
    private UILabel     m_expLabel;
    [SerializeField]
    private UISprite    m_ExpBGSprite;
    [SerializeField]
    private UISprite    m_ExpSliderSprite;
    [SerializeField]
    private UISlider    m_ExpSlider;
    [SerializeField]
    public GameObject   m_KnowCookie;

    public UISprite CookieSprite
    {
        get { return m_CookieSprite; }
    }

    public CookieInfo   m_CookieInfo { get; private set; }
    public bool         m_isActive { get; set; }
    public int          m_UseCount;
    /// <summary>
    /// Cards collected toward the next level, compared with the count in the level-up table.
    /// </summary>
    private int         m_CardCount;

    /// <summary>
    /// 쿠키 프로필 초기화
    /// </summary>
    /// <param name="id"></param>
    public void Initalize(ushort id)
    {
        m_CookieInfo = Singleton<DataManager>.Instance.GetCookieData(id, 1);
    }

    /// <summary>
    /// 쿠키 프로필 설정
    /// </summary>
    /// <param name="node"></param>
    public void SetInfo(JSONNode node)
    {
        m_isActive = true;
        DataManager _dataMgr = Singleton<DataManager>.Instance;
        // The level comes from the server node, so the looked-up data matches the owned level
        // rather than level 1.
        m_CookieInfo = _dataMgr.GetCookieData(node["c_id"].Asushort, node["level"].AsInt);
        m_CardCount = node["count"].AsInt;

        m_UseCount = node["use_count"].AsInt;
    }
    /// <summary>
    /// 쿠키 프로필 복사
    /// </summary>
    /// <param name="node"></param>
    public void SetInfo(CookieProfile node)
    {
        m_isActive = true;
        DataManager _dataMgr = Singleton<DataManager>.Instance;
        m_CookieInfo = node.m_CookieInfo;
        m_CardCount = node.m_CardCount;
        // Rarity is read from the level-1 entry of the same cookie id and is used to pick the
        // level-up row.
        CookieInfo baseInfo = _dataMgr.GetCookieData(m_CookieInfo.id, 1);
        cookie_levelupinfo levelupInfo = _dataMgr.GetCookieLevelData(baseInfo.rarity, m_CookieInfo.level);
        // A level-1 cookie with no cards is treated as not yet owned, so it shows the unknown
        // sprite in the deactivated color.
        bool isDefault = (m_CookieInfo.level == 1) && (m_CardCount == 0);
        string cookie_name = isDefault ? SpriteName.unknown_cookie : SpriteName.cookie(m_CookieInfo);
        m_CookieSprite.spriteName = cookie_name;
        m_CookieSprite.color = isDefault ? CustomColor.deactiveCookieColor : CustomColor.activeCookieColor;
        m_TypeSprite.spriteName = SpriteName.cookie_type(Team_Color.blue, m_CookieInfo.type);
        m_gradeSprite.spriteName = SpriteName.cookie_grade(m_CookieInfo);

        string key = SpriteName.cookie_image_key(m_CardCount, levelupInfo);
        m_LvSprite.spriteName = SpriteName.cookie_level(key);
        m_ExpBGSprite.spriteName = SpriteName.exp_progress_bg(key);
        m_ExpSliderSprite.spriteName = SpriteName.exp_progress(key);
        m_levelLabel.text = m_CookieInfo.level.ToString();
        // A null level-up row means there is no further level, so the label shows the "max" text
        // and the slider is full. Example: 3 cards out of 5 needed gives "3 / 5" and a slider
        // value of 0.6.
        m_expLabel.text = levelupInfo == null ? Singleton<DataManager>.Instance.GetLanguage("max") : string.Format("{0} / {1}", m_CardCount, levelupInfo.count);
        // Both labels get LvColor once the cards reach the requirement or the cookie is at max,
        // and notLvColor otherwise; 5 of 5 already counts as reached.
        m_levelLabel.effectColor = m_expLabel.effectColor = levelupInfo == null || m_CardCount >= levelupInfo.count ? CustomColor.LvColor : CustomColor.notLvColor;
        m_ExpSlider.value = levelupInfo == null ? 1 : (float)m_CardCount / (float)levelupInfo.count;

        return;
    }
}
