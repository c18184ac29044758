/*
 * Shows a detail popup over a chosen cookie slot. SetType hides that UserCookieItem, moves this
 * popup to its position, and fills the sprites, level, experience and buttons from DataManager.
 * Only one slot is hidden at a time: a new SetType shows the previous slot again, and OnDisable
 * shows the current one again and clears m_Item. Each button handler checks m_Item and its data,
 * passes the slot on to the info popup or to the slot's cookie panel, and then hides this popup,
 * which restores the slot.
 */
using UnityEngine;


public class SelectCookieItem : BaseMonoBehaviour {

    [SerializeField]
    private GameObject m_InfoBtn;
    [SerializeField]
    private GameObject m_useBtn;
    [SerializeField]
    private GameObject m_positionBtn;
    [SerializeField]
    private GameObject m_UpgradeBtn;

    [SerializeField]
    private UISprite m_CookieSprite;
    [SerializeField]
    private UISprite m_TypeSprite;
    [SerializeField]
    private UISprite m_gradeSprite;
    [SerializeField]
    private UISprite m_LvSprite;
    [SerializeField]
    private UISprite m_ExpBGSprite;
    [SerializeField]
    private UISprite m_ExpSliderSprite;
    [SerializeField]
    private UISlider m_ExpSlider;
    [SerializeField]
    private UILabel m_levelLabel;
    [SerializeField]
    private UILabel m_expLabel;
    [SerializeField]
    private UILabel m_UpgradeCostLabel;
    [SerializeField]
    private GameObject[] m_FxRarity;
    [SerializeField]
    private Animator m_LevelAnimation;

    const string level_up_idle_animation = "FX_levelup_idle";
    const string level_up_progress_animation = "FX_levelup_progress";
    readonly Vector3 m_pos = Vector3.down * 40f;	// UserCookie용 중앙 위치

    [HideInInspector]
    public UserCookieItem m_Item;

    void Start () {
        UIEventListener.OnClickEvent(m_InfoBtn, pressInfoBtn);
        UIEventListener.OnClickEvent(m_useBtn, pressUseBtn);
        UIEventListener.OnClickEvent(m_positionBtn, pressPositionBtn);
        // The upgrade button opens the same info popup as the info button. SetType shows one of
        // the two, depending on whether an upgrade is possible.
        UIEventListener.OnClickEvent(m_UpgradeBtn, pressInfoBtn);
    }

    public void SetType(UserCookieItem item, bool isDeck) {
        gameObject.SetActive(true);

        if(m_Item != null) {
            m_Item.SetActive(true);
        }

        m_Item = item;
        m_Item.SetActive(false);
        Position = m_Item.Position;

        // isDeck picks which action button shows: use for a cookie outside the deck, position for
        // a cookie in it.
        m_useBtn.SetActive(isDeck == false);
        m_positionBtn.SetActive(isDeck);

        DataManager data = Singleton<DataManager>.Instance;
        UserCookie user_cookie = m_Item.UserCookieInfo;
        CookieInfo cookie_info = data.GetCookieData(user_cookie.id, user_cookie.level);
        if (cookie_info == null) {
            Debug.LogErrorFormat("CookieInfo is null, {0}, {1}", user_cookie.id, user_cookie.level);
            return;
        }
        cookie_levelupinfo level_data = data.GetCookieLevelData(cookie_info.rarity, cookie_info.level);

        // A level-1 cookie with no cards shows the unknown sprite in the inactive colour.
        bool is_unknown = cookie_info.level == 1 && user_cookie.count == 0;
        string cookie_sprite = is_unknown ? SpriteName.unknown_cookie : SpriteName.cookie(cookie_info);
        m_CookieSprite.spriteName = cookie_sprite;
        m_CookieSprite.color = is_unknown ? CustomColor.deactiveCookieColor : CustomColor.activeCookieColor;

        m_TypeSprite.spriteName = SpriteName.cookie_type(Team_Color.blue,cookie_info.type);
        m_gradeSprite.spriteName = SpriteName.cookie_grade(cookie_info);
        string levelKey = SpriteName.cookie_image_key(user_cookie, level_data);

        m_LvSprite.spriteName = SpriteName.cookie_level(levelKey);
        m_ExpBGSprite.spriteName = SpriteName.exp_progress_bg(levelKey);
        m_ExpSliderSprite.spriteName = SpriteName.exp_progress(levelKey);

        m_levelLabel.text = user_cookie.level.ToString();
        // level_data is null at the top level, so the label shows the localized max text and the
        // slider fills. Otherwise, 12 owned out of 20 needed shows "12 / 20" and a slider value of
        // 0.6.
        m_expLabel.text = level_data == null ? Singleton<DataManager>.Instance.GetLanguage("max") : string.Format("{0} / {1}", user_cookie.count, level_data.count);
        // Both labels switch to the level colour once the owned count reaches the requirement, or
        // at the top level.
        m_levelLabel.effectColor = m_expLabel.effectColor = level_data == null || user_cookie.count >= level_data.count ? CustomColor.LvColor : CustomColor.notLvColor;

        m_ExpSlider.value = (level_data == null) ? 1f : (float)user_cookie.count / (float)level_data.count;    // exp slider

        bool canUpgrade = Singleton<DataManager>.Instance.CanUpgrade(cookie_info.rarity, cookie_info.level, user_cookie.count);
        m_InfoBtn.SetActive(!canUpgrade);
        m_UpgradeBtn.SetActive(canUpgrade);
        if (level_data != null)
            m_UpgradeCostLabel.text = level_data.price.ToString();

        // Hero and legend each turn on their own effect, and other rarities turn on none.
        // m_FxRarity needs at least two entries.
        switch ((CookieRarity)cookie_info.rarity) {
            case CookieRarity.hero:
                m_FxRarity[0].SetActive(true);
                m_FxRarity[1].SetActive(false);
                break;
            case CookieRarity.legend:
                m_FxRarity[0].SetActive(false);
                m_FxRarity[1].SetActive(true);
                break;
            default:
                m_FxRarity[0].SetActive(false);
                m_FxRarity[1].SetActive(false);
                break;
        }


        // The progress animation plays only when there is enough exp for another level (not at max
        // level) and the user's gold covers the upgrade price.
        bool cookie_level_up = m_ExpSlider.value >= 1f && level_data != null && AccountManager.gold >= level_data.price;
        m_LevelAnimation.Play(cookie_level_up ? level_up_progress_animation : level_up_idle_animation);

    }

    private void OnDisable() {
        if (m_Item == null) return;

        m_Item.SetActive(true);
        m_Item = null;
    }

    void pressInfoBtn(GameObject go) {
        // Does nothing while no slot is held or its data is missing.
        if (m_Item == null || m_Item.UserCookieInfo == null || m_Item.CookieInfo == null)
            return;

        CookieInfoPopupPanel info = SingletonObject<UIManager>.Instance.OpenPanel<CookieInfoPopupPanel>(UIKey.popup_info_cookie, null);

        if (info == null)
            return;

        // The slot is passed before SetActive(false), because hiding this popup runs OnDisable,
        // which clears m_Item.
        info.SetInfo(m_Item.UserCookieInfo, m_Item.CookieInfo, m_Item);
        SetActive(false);
    }

    void pressUseBtn(GameObject go) {

        if (m_Item == null || m_Item.UserCookieInfo == null || m_Item.CookieInfo == null)
            return;

        // Follows the same order: the panel gets the slot before hiding clears m_Item.
        m_Item.m_CookiePanel.ChangePosition(m_Item);
        SetActive(false);
    }

    void pressPositionBtn(GameObject go) {
        if (m_Item == null || m_Item.UserCookieInfo == null || m_Item.CookieInfo == null)
            return;

        m_Item.m_CookiePanel.ChangePositionInDeck(m_Item);
        SetActive(false);
    }
}
