/*
 * Runs the cookie collection screen: a scrollable grid of owned cookies, a second grid for the
 * other cookie entries under a title row, and deck slots laid out by the current formation. Create
 * builds a fixed pool of list items once, and UpdateCookieInfo lays that pool out again on every
 * refresh. Moving a cookie is a two-step flow: ChangePosition or ChangePositionInDeck records the
 * cookie to move, then SetMoveCookiePosition writes it into the target slot and tweens it there.
 * Deck edits are held in m_CurViewDeck and flagged by m_isSendDeck or m_isChangeCookie, and
 * UpdateFormation sends them to the server when the deck is switched, the formation button is
 * pressed or the panel closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class CookiePanel : BasePanel
{
    [SerializeField] private UILabel m_playerSelectionLabel;
    [SerializeField] private UILabel m_cookieCollectionLabel;
    [SerializeField] private UILabel m_cookieLevelLabel;
    [SerializeField] private UILabel m_normalLabel;
    [SerializeField] private UILabel m_rareLabel;
    [SerializeField] private UILabel m_heroLabel;
    [SerializeField] private UILabel m_availableCookieLabel;

    [SerializeField] private UIToggle[] m_DeckToggle = null;
    [SerializeField] private UILabel m_CookieCount = null;
    [SerializeField] private GameObject m_FormationBtn = null;
    [SerializeField] private UIScrollView m_CookieScrollView = null;
    [SerializeField] private UIPanel m_CookieScrollPanel = null;
    [SerializeField] private Transform m_title_list = null;
    /// <summary>
    /// Deck slot widgets, indexed by the order in which equipped cookies turn up during layout.
    /// That order is not the cookie's position inside the deck.
    /// </summary>
    [SerializeField] private UserCookieItem[] m_DeckCookie = null;

    [SerializeField] private UIWidget m_StandardAnchor = null;
    public List<UserCookieItem> m_ItemList { get; protected set; }
    public UserCookieItem m_MoveCookieItem { get; private set; }
    public UserDeck m_CurViewDeck { get; protected set; }
    public bool m_isSendDeck { get; set; }
    public bool m_isChangeCookie { get; set; }
    public GameObject m_CookieParent { get; private set; }

    /// <summary>
    /// Grid origin for the first item; addPos is the column step on x and the row step on y. With
    /// four columns, item 5 sits at (-255 + 170, -160 - 200) = (-85, -360).
    /// </summary>
    private readonly Vector2 startPos = new Vector2(-255.0f, -160.0f);
    private readonly Vector2 addPos = new Vector2(170.0f, -200.0f);
    /// <summary>
    /// Extra downward offset for the section below the owned grid. It is applied twice to place the
    /// title row and once more to the items under it.
    /// </summary>
    private readonly Vector2 addNotPos = Vector2.down * 160.25f;
    /// <summary>
    /// Items whose PositionY falls below this value make PopupSelectCookie scroll them into view.
    /// </summary>
    [SerializeField] private float m_event_pos = -1.0f;
    private Vector2 m_StandardSize;
    private Vector3 m_StandardScrollPos;
    private SelectCookieItem m_PopupSelectCookieItem;
    /// <summary>
    /// The last pooled item, kept out of the grid and used as the floating copy of a cookie being
    /// moved out of the list.
    /// </summary>
    private UserCookieItem m_NotEquipCookieItem;
    /// <summary>
    /// True when the current move started from a deck slot rather than from the list.
    /// </summary>
    private bool m_isDeck;
    /// <summary>
    /// Unequipped list items in display order, rebuilt by UpdateCookieInfo. GetTweenPos picks a
    /// tween target from it.
    /// </summary>
    private List<UserCookieItem> m_CookieIDList;

    /// <summary>
    /// Formation numbers that need their own x and y scale rates in ConvertToFormationPos instead
    /// of the defaults 79.6 and 61.4.
    /// </summary>
    private Dictionary<int, Vector2> m_exceptionFormation;
    /// <summary>
    /// Checks the anchor size on every GUI event. When it changes, the scroll view is reset and the
    /// new resting position is recorded, so the clamp in UpdateScroll follows the new layout.
    /// </summary>
    private void OnGUI()
    {
        if (!m_StandardSize.Equals(m_StandardAnchor.localSize))
        {
            Debug.LogFormat("{0} -> {1}", m_StandardSize, m_StandardAnchor.localSize);
            m_CookieScrollView.ResetPosition();
            m_StandardScrollPos = m_CookieScrollView.localPosition;
            m_StandardSize = m_StandardAnchor.localSize;
        }
    }
    /// <summary>
    /// Static entry point that refreshes the panel only if UIManager returns a live instance;
    /// otherwise it does nothing.
    /// </summary>
    public static void UpdateCookieInfoCommand()
    {
        var cookiepanel = SingletonObject<UIManager>.Instance.GetPanel<CookiePanel>(UIKey.CookiePanel);
        if(cookiepanel)
        {
            cookiepanel.UpdateCookieInfo();
        }
    }
    public static void UpdateFormationInfoCommand()
    {
        var cookiepanel = SingletonObject<UIManager>.Instance.GetPanel<CookiePanel>(UIKey.CookiePanel);
        if(cookiepanel)
        {
            cookiepanel.UpdateFormationInfo();
        }
    }

    /// <summary>
    /// Builds the item pool only once, because a non-null m_CurViewDeck makes every later call
    /// return at once.
    /// </summary>
    public void Create()
    {
        if (m_CurViewDeck != null) return;
        // Nothing is built until cookie data exists, so a later ShowPanel can build it.
        if (Singleton<DataManager>.Instance.CookieInfo == null) return;
        m_StandardScrollPos = default(Vector3);
        m_StandardSize = default(Vector2);
        m_ItemList = new List<UserCookieItem>();
        m_CookieIDList = new List<UserCookieItem>();

        m_StandardScrollPos = m_CookieScrollView.localPosition;
        m_StandardSize = m_StandardAnchor.localSize;
        m_exceptionFormation = new Dictionary<int, Vector2>()
        {
            { 12, new Vector3(89.3f, 61.4f) },
            { 15, new Vector3(89.3f, 61.4f) },
            { 19, new Vector3(89.3f, 61.4f) },
            { 24, new Vector3(89.3f, 61.4f) },
            { 32, new Vector3(89.3f, 61.4f) },
            { 26, new Vector3(89.3f, 95.0f) },
            { 34, new Vector3(89.3f, 55.0f) },
            { 18, new Vector3(103.5f, 61.4f) },
            { 33, new Vector3(103.5f, 61.4f) },
            { 25, new Vector3(97f, 61.4f) }
        };
        UIEventListener.OnClickEventArray(m_DeckToggle, this.pressDeckToggle);
        UIEventListener.OnClickEvent(m_FormationBtn, this.pressFormationBtn);

        m_CurViewDeck = new UserDeck();
        m_CookieParent = new GameObject("Cookie_Parent");
        ResetCookieParent(m_CookieParent);

        var instance = SingletonObject<UIManager>.Instance;
        var selectCookieItem = instance.InstantiateItem("cookie_select");
        m_PopupSelectCookieItem = selectCookieItem.GetComponent<SelectCookieItem>();
        if (m_PopupSelectCookieItem == null)
        {
            Debug.LogError("selectCookieItem null");
        }

        Utility.MoveChildObject(m_CookieScrollView.transform, m_PopupSelectCookieItem.transform, true, true);

        m_CookieScrollPanel.onClipMove = UpdateScroll;

        var due = Singleton<DataManager>.Instance;
        var _cookieInfo = due.CookieInfo;
        if (_cookieInfo == null) return;

        var popup_request_cookie = instance.GetPanel<PopupRequestCookie>(UIKey.popup_request_cookie);
        UIScrollView popup_scroll = null;
        if (popup_request_cookie)
            popup_scroll = popup_request_cookie.m_ScrollView;

        // One item per cookie entry plus one extra, which becomes m_NotEquipCookieItem.
        var maxCookieCount = _cookieInfo.Count + 1;
        var loadCookieObject = instance.LoadItem("cookie");
        for (int i = 0; i < maxCookieCount; i++)
        {
            GameObject single = SingletonObject<ResourceManager>.Instance.InstantiateObject<GameObject>(loadCookieObject);
            Utility.MoveChildObject(m_CookieScrollView.transform, single.transform, true, true);
            single.transform.localScale = new Vector3(0.855f, 0.855f, 1.0f);

            UserCookieItem _item = single.GetComponent<UserCookieItem>();
            // An object without a UserCookieItem component is still hidden but never enters the
            // pool, so the pool can end up smaller than maxCookieCount.
            if (_item)
            {
                _item.SetDrag(m_CookieScrollView, popup_scroll);
                m_ItemList.Add(_item);
            }
            single.SetActive(false);
        }
        var curdeck = AccountManager.GetCurrentDeck;
        if (curdeck != null)
        {
            m_CurViewDeck.SetDeck(curdeck);
            UpdateCookieInfo();
        }

        // Assumes the pool is not empty; the last element is taken as the floating move item and
        // placed at x 0 on the first row's height.
        m_NotEquipCookieItem = m_ItemList[m_ItemList.Count - 1];
        if (m_NotEquipCookieItem == null) return;
        m_NotEquipCookieItem.m_isSelectCookie = true;
        m_NotEquipCookieItem.localPosition = Vector3.up * startPos.y;
        m_NotEquipCookieItem.SetActive(false);
    }

    /// <summary>
    /// Clip-move callback that stops the list from being dragged below its recorded resting y.
    /// Disabling the spring keeps the view from bouncing back over the clamp.
    /// </summary>
    private void UpdateScroll(UIPanel panel)
    {
        if (panel.localPosition.y < m_StandardScrollPos.y)
        {
            panel.localPosition = m_StandardScrollPos;
            m_CookieScrollView.DisableSpring();
            return;
        }
    }

    /// <summary>
    /// Create runs first so a panel shown before cookie data existed still gets built. The
    /// background drag area is then pointed at this scroll view, and its click cancels any
    /// selection silently, with an empty sound name.
    /// </summary>
    public override void ShowPanel(Action action)
    {
        Create();
        base.ShowPanel(action);
        var bgPanel = SingletonObject<UIManager>.Instance.GetPanel(UIKey.BGPanel);
        if (bgPanel)
        {
            var effect_button = bgPanel.GetComponentInChildren<UIDragScrollView>();
            if (effect_button)
            {
                effect_button.scrollView = m_CookieScrollView;
                UIEventListener.OnClickEvent(effect_button.gameObject, this.ClearEvent).ClickSoundName = string.Empty;
            }
        }

        // Null only when Create returned early for lack of data; the rest needs the pool and the
        // deck.
        if (m_CurViewDeck == null) return;
        m_CurViewDeck.SetDeck(AccountManager.GetCurrentDeck);
        m_CookieScrollView.ResetPosition();
        CancelSelectCookie();
        ResetNewMark();
    }

	/// <summary>
	/// Clears the new flag on every owned cookie each time the panel is shown.
	/// </summary>
	private void ResetNewMark()
    {
        foreach(var elem in AccountManager.CookieDictionary)
        {
            elem.Value.isNew = false;
        }
    }

    /// <summary>
    /// Returns the screen to idle: it clears the move state, rebuilds the layout, hides the popup
    /// and the floating item, shows the grid hidden by ChangePosition again, and stops the deck
    /// slot animations.
    /// </summary>
    private void CancelSelectCookie() {
        m_isDeck = false;
        m_MoveCookieItem = null;
        UpdateCookieInfo();
        m_PopupSelectCookieItem.SetActive(false);
        m_NotEquipCookieItem.SetActive(false);
        m_CookieParent.SetActive(true);

        for (int i = 0; i < m_DeckCookie.Length; i++) {
            m_DeckCookie[i].EndSelectAnimation();
        }
    }

    public void UpdateFormationInfo()
    {
        m_CurViewDeck.SetDeck(AccountManager.GetCurrentDeck);
        CancelSelectCookie();
    }

    /// <summary>
    /// Lays the pool out again from the owned-cookie dictionary and the deck shown. Owned cookies
    /// are visited in sort order: an equipped one fills the next deck slot at its formation
    /// position and hides its list item, and an unequipped one takes the next grid cell. Unowned
    /// entries follow below, and any items left over are hidden.
    /// </summary>
    public void UpdateCookieInfo() {
        if (m_ItemList == null) return;
        if (m_PopupSelectCookieItem) {
            m_PopupSelectCookieItem.gameObject.SetActive(false);
        }

        DataManager dmanager = Singleton<DataManager>.Instance;
        deck_formationinfo formationInfo = dmanager.GetFormationData(m_CurViewDeck.formation_num);
        if (formationInfo == null) return;

        List<Vector2> formation_pos = formationInfo.setting;
        List<ushort> deckCookies = m_CurViewDeck.CookieIDList;
        if (formation_pos == null || deckCookies == null) return;

        // Treats deck_num as 1-based, so deck 1 checks toggle 0.
        m_DeckToggle[m_CurViewDeck.deck_num - 1].value = true;

        Dictionary<ushort, UserCookie> cookie_dic = AccountManager.CookieDictionary;
        if (cookie_dic == null) return;

        // OrderBy is stable, so the second sort by league_grade keeps the rarity order as a
        // tiebreaker among cookies of equal grade.
        IEnumerable<UserCookie> cookie_order = cookie_dic.OrderBy(cookie => dmanager.GetCookieData(cookie.Value.id, 1).rarity)
                                               .OrderBy(cookie => dmanager.GetCookieData(cookie.Value.id, 1).league_grade)
                                               .Select(cookie => cookie.Value);
        int item_count = 0;
        int i = 0, deck_count = 0;
        m_CookieIDList.Clear();
        // The lobby's new count is reset here and counted up again for each list item flagged as
        // levelled up.
        LobbyPanel.SetNewCountCommand(0, 0);
        var cookieParent = m_CookieParent.transform;
        foreach (UserCookie cookie in cookie_order) {
            if (cookie == null) continue;
            bool isEquipCookie = false;
            int deck_idx = -1;
            //선택되지 않은 쿠키
            m_ItemList[item_count].Parent = cookieParent;
            if (deckCookies.Contains(cookie.id))
            {
                // Once every deck slot widget is used, further equipped cookies are skipped. The
                // continue also skips item_count++, so their pooled item is reused by the next
                // cookie.
                if (m_DeckCookie.Length <= deck_count)
                {
                    Debug.Log(string.Format("장착된 쿠키가 {0}개 입니다.", deck_count + 1));
                    continue;
                }
                // The cookie's index inside the deck chooses its formation position; deck_count
                // only chooses which slot widget shows it.
                deck_idx = deckCookies.IndexOf(cookie.id);
                Vector2 pos_rate;
                // The rate override is looked up by the account's current deck formation, not by
                // m_CurViewDeck.
                if (m_exceptionFormation.TryGetValue(AccountManager.GetCurrentDeck.formation_num, out pos_rate))
                {
                    m_DeckCookie[deck_count].localPosition = ConvertToFormationPos(formation_pos[deck_idx], pos_rate.x, pos_rate.y);
                }
                else
                {
                    m_DeckCookie[deck_count].localPosition = ConvertToFormationPos(formation_pos[deck_idx]);
                }
                isEquipCookie = true;
                m_ItemList[item_count].gameObject.SetActive(false);
                m_DeckCookie[deck_count].SetInfo(cookie, this, isEquipCookie, deck_idx);
                deck_count++;
            }
            else
            {
                // Four columns: for i = 6, _x = 2 and _y = 1. Integer division already floors i /
                // 4.
                float _x = i % 4;
                float _y = Mathf.Floor(i / 4);
                m_ItemList[item_count].localPosition = startPos + new Vector2(addPos.x * _x, addPos.y * _y);
                m_CookieIDList.Add(m_ItemList[item_count]);
                i++;
                m_ItemList[item_count].gameObject.SetActive(true);
            }

            m_ItemList[item_count].SetInfo(cookie, this, isEquipCookie, deck_idx);
            if (m_ItemList[item_count].m_IsLevelUp)
            {
                LobbyPanel.IncrementNewCountCommand(0, 1);
            }
            item_count++;
        }

        var _cookieInfo = dmanager.CookieInfo;
        var notGetCookieID = _cookieInfo
                            .OrderBy(cookie => cookie.Value.First().Value.rarity)
                            .OrderBy(cookie => cookie.Value.First().Value.league_grade)
                            .Select(cookie => cookie.Value.First().Value) ;
        // The height just past the last owned row. With 6 owned list items, it is (1 + 1) * -200 =
        // -400, so the title sits at -400 - 320.5 = -720.5.
        float addYPosition = (Mathf.Floor(i / 4) + 1) * addPos.y;
        m_title_list.localPosition = Vector2.up * addYPosition + addNotPos * 2;
        i = 0;
        foreach (CookieInfo not_item in notGetCookieID)
        {
            if (not_item == null) continue;
            // Entries for which CheckDictionary against the owned dictionary returns false are
            // left out of this section.
            if (!Utility.CheckDictionary(not_item.id, cookie_dic)) continue;
            float _x = i % 4;
            float _y = Mathf.Floor(i / 4);

            m_ItemList[item_count].Parent = cookieParent;
            // Same four-column grid, shifted down by the section offset and addYPosition. With
            // addYPosition = -400, the first item lands at (-255, -720.25).
            m_ItemList[item_count].localPosition = startPos + addNotPos + new Vector2(addPos.x * _x, addPos.y * _y + addYPosition);
            i++;

            m_ItemList[item_count].gameObject.SetActive(true);
            m_ItemList[item_count].SetInfo(not_item, this);
            item_count++;
        }

        // Hides every pooled item not used by either section.
        for (; item_count < m_ItemList.Count; item_count++)
        {
            m_ItemList[item_count].gameObject.SetActive(false);
        }

        // Shows the number of owned cookies over the number of cookie entries.
        m_CookieCount.text = string.Format("{0} / {1}", cookie_dic.Count, _cookieInfo.Count);
    }

    /// <summary>
    /// Scales formation coordinates by rate / 70 and shifts them 85 down. With the defaults, (70,
    /// 140) becomes (79.6, 122.8) and then (79.6, 37.8).
    /// </summary>
    private Vector3 ConvertToFormationPos(Vector3 pos, float rateX = 79.6f, float rateY = 61.4f)
    {
        pos.x = pos.x / 70.0f * rateX;
        pos.y = pos.y / 70.0f * rateY;
        pos += Vector3.up * -85;
        return pos;
    }

    public void PopupSelectCookie(UserCookieItem select_cookie, bool isDeck) {
        if (m_PopupSelectCookieItem == null) return;
        m_PopupSelectCookieItem.SetType(select_cookie, isDeck);
        // A low item is brought up by springing the view to the negated local y; an item at y -560
        // makes the view move to +560.
        if (select_cookie.PositionY < m_event_pos) {
            SpringPanel.Begin(m_CookieScrollView.gameObject, Vector3.down * select_cookie.localPositionY);
        }
    }

    public Vector3 GetPopupSelectCookiePosition() {
        if (m_PopupSelectCookieItem == null) return default(Vector3);
        return m_PopupSelectCookieItem.Position;
    }

    /// <summary>
    /// Called with no cookie, it only clears the field and leaves the slot animations as they are.
    /// </summary>
    private void SetMoveCookieItem(bool isDeck, UserCookieItem select_cookie = null) {
        m_MoveCookieItem = select_cookie;
        if (select_cookie != null) {
            for (int i = 0; i < m_DeckCookie.Length; i++) {
                m_DeckCookie[i].StartSelectAnimation(isDeck, m_MoveCookieItem.UserCookieInfo);
            }
        }
    }

    /// <summary>
    /// Completes a pending move onto select_cookie's deck index and returns false if no move is
    /// pending. Touch input stays blocked until EndMoveEvent is called.
    /// </summary>
    public bool SetMoveCookiePosition(UserCookieItem select_cookie) {
        if (m_MoveCookieItem != null) {
            SingletonObject<UIManager>.Instance.BlockTouchEvent(true);
            m_isSendDeck = true;
            m_CurViewDeck.SetDeck(select_cookie.DeckIdx, m_MoveCookieItem.UserCookieInfo.id);

            // A move from the list tweens the target toward a list cell chosen by GetTweenPos; a
            // move between deck slots tweens it toward the moving slot.
            if (!m_isDeck) {
                select_cookie.SetTweenPosition(m_NotEquipCookieItem, GetTweenPos(select_cookie));
            }
            else {
                select_cookie.SetTweenPosition(m_MoveCookieItem, null);
            }

            for (int i = 0; i < m_DeckCookie.Length; i++) {
                m_DeckCookie[i].EndSelectAnimation();
            }

            // A negative DeckIdx cancels at once. Otherwise cancelling waits for the tween to
            // finish so the layout is not rebuilt mid-animation.
            if (select_cookie.DeckIdx < 0){
                CancelSelectCookie();
            }
            else {
                StartCoroutine(Utility.TimerEvent(select_cookie.tween_duration, CancelSelectCookie));
            }
            // Marks the deck dirty so UpdateFormation will send it later.
            m_isChangeCookie = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first unequipped item, in display order, whose user cookie id is greater than
    /// _item's. If there is none, it falls back to the first or last item by comparing CookieInfo
    /// ids, which needs at least one unequipped item.
    /// </summary>
    private UserCookieItem GetTweenPos(UserCookieItem _item) {
        DataManager dmanager = Singleton<DataManager>.Instance;
        for (int i = 0; i < m_CookieIDList.Count; i++) {
            if (_item.UserCookieInfo.id < m_CookieIDList[i].UserCookieInfo.id) {
                return m_CookieIDList[i];
            }
        }

        UserCookieItem result = _item.CookieInfo.id < m_CookieIDList[0].CookieInfo.id ? m_CookieIDList[0] : m_CookieIDList[m_CookieIDList.Count - 1];
        return result;
    }

    /// <summary>
    /// Starts a move from the list: the grid is hidden and the floating copy tweens from the
    /// cookie's spot to y = -160 - 230 = -390.
    /// </summary>
    public void ChangePosition(UserCookieItem cookie_item) {
        if (m_NotEquipCookieItem == null) return;
        m_CookieScrollView.ResetPosition();
        m_isDeck = false;
        m_PopupSelectCookieItem.SetActive(false);
        m_NotEquipCookieItem.SetActive(true);
        m_CookieParent.SetActive(false);
        SetMoveCookieItem(false, cookie_item);
        m_NotEquipCookieItem.SetInfo(cookie_item.UserCookieInfo, this, false, -1);

        float _posY = startPos.y - 230.0f;
        m_NotEquipCookieItem.SetTweenPosition(cookie_item.localPosition, Vector3.up * _posY);
    }

    /// <summary>
    /// Starts a move from a deck slot; the floating copy is prepared but stays hidden, so only the
    /// slot animations show.
    /// </summary>
    public void ChangePositionInDeck(UserCookieItem cookie_item) {
        if (m_NotEquipCookieItem == null) return;
        m_CookieScrollView.ResetPosition();
        m_isDeck = true;
        m_NotEquipCookieItem.SetInfo(cookie_item.UserCookieInfo, this, true, cookie_item.DeckIdx);
        m_PopupSelectCookieItem.SetActive(false);
        m_NotEquipCookieItem.SetActive(false);
        m_CookieParent.SetActive(false);
        SetMoveCookieItem(true, cookie_item);
    }

    /// <summary>
    /// Opens the info popup for the item shown in the select popup and stops if the panel fails to
    /// open.
    /// </summary>
    public void OnPopupUpgradeCookie() {
        if (m_PopupSelectCookieItem.m_Item != null) {
            var _item = m_PopupSelectCookieItem.m_Item;
            var popup = SingletonObject<UIManager>.Instance.OpenPanel<CookieInfoPopupPanel>(UIKey.popup_info_cookie, null);
            if (popup == null)
            {
                return;
            }
            popup.SetInfo(_item.UserCookieInfo, _item.CookieInfo, _item);
        }
    }

    private void ClearEvent(GameObject go) {
        CancelSelectCookie();
    }

    /// <summary>
    /// Pending deck changes are sent before the formation panel opens.
    /// </summary>
    private void pressFormationBtn(GameObject go) {
        if (m_isChangeCookie) {
            UpdateFormation();
        }
        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.FormationPanel);
    }

    /// <summary>
    /// Finds the pressed toggle's index; if no toggle matches, deckIdx ends equal to the array
    /// length. The deck shown is sent with the next deck number before the account switches to the
    /// new deck and the layout is rebuilt.
    /// </summary>
    private void pressDeckToggle(GameObject go) {
        int deckIdx = 0;
        for (; deckIdx < m_DeckToggle.Length; deckIdx++) {
            if (m_DeckToggle[deckIdx].gameObject == go) break;
        }
        m_isSendDeck = true;
        UpdateFormation(deckIdx + 1);
        AccountManager.SetDeck(deckIdx);
        m_CurViewDeck.SetDeck(AccountManager.GetCurrentDeck);
        UpdateCookieInfo();
    }

    /// <summary>
    /// Sends only when a flag is set, and clears both flags first. Cookie ids are joined with
    /// commas, so [3, 7, 12] becomes "3,7,12". The last argument defaults to the current deck
    /// number.
    /// </summary>
    private void UpdateFormation(int? next_deck = null) {
        if (!m_isSendDeck && !m_isChangeCookie) return;
        m_isSendDeck = false;
        m_isChangeCookie = false;
        Singleton<NetworkManager>.Instance.setDeckCookie(m_CurViewDeck.deck_num, string.Join(",", m_CurViewDeck.CookieIDList.ConvertAll<string>(i => i.ToString()).ToArray()), m_CurViewDeck.formation_num, !next_deck.HasValue ? m_CurViewDeck.deck_num : next_deck.Value);
    }

    /// <summary>
    /// Undoes the background hookup made in ShowPanel and sends any pending deck changes before
    /// base cleanup.
    /// </summary>
    public override void Inactivated()
    {
        var bgPanel = SingletonObject<UIManager>.Instance.GetPanel(UIKey.BGPanel);
        if (bgPanel)
        {
            var effect_button = bgPanel.GetComponentInChildren<UIDragScrollView>();
            if (effect_button)
            {
                effect_button.scrollView = null;
                var effect_event = UIEventListener.Get(effect_button.gameObject);
                if (effect_event)
                {
                    effect_event.onClick = null;
                }
            }
        }
        UpdateFormation();
        base.Inactivated();
    }

    /// <summary>
    /// Parents the container under the scroll view and places it 250 units down.
    /// </summary>
    public void ResetCookieParent(GameObject cookieParent) {
        Utility.MoveChildObject(m_CookieScrollView.transform, cookieParent.transform, true, true);
        cookieParent.transform.localPosition = Vector3.down * 250.0f;
    }

    public void EndMoveEvent() {
        SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
    }

    /// <summary>
    /// Updates the count on the matching list item and deck slot; either may be missing, and both
    /// are skipped if not found.
    /// </summary>
    public void SetCookieCount(UserCookie userCookie)
    {
        var itemList = m_ItemList.Find(a => a.UserCookieInfo.id == userCookie.id);
        if (itemList != null)
        {
            itemList.UpdateCookieCount(userCookie);
        }
        var deckitem = System.Array.Find(m_DeckCookie, a => a.UserCookieInfo.id == userCookie.id);
        if (deckitem != null)
        {
            deckitem.UpdateCookieCount(userCookie);
        }
    }
}
