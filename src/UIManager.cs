/*
 * Keeps one cached instance of each UI panel, keyed by name, and tracks a stack of opened
 * stackable panels that the Escape key and Back pop one at a time. Panels are instantiated lazily
 * through ResourceManager, parented under the UI camera and kept hidden until shown. Initialize
 * must run before any panel call because it creates the dictionaries and the stack. SetUICamera
 * must run before the first panel is created because new panels are parented under m_UICam. Fly-in
 * animations for coins, gems and experience draw on pooled event items and hold the touch blocker
 * on until a shared WaitForCount drops to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The pool base class supplies CreateSet, AddPoolItems and PopObject, which the item pooling and
/// the fly animations below use.
/// </summary>
public class UIManager : PoolManager<UIManager>
{
    public UICamera m_UICam;

    /// <summary>
    /// Lookups use UIKey.ToString(), while CreatePanel inserts under the instantiated object's
    /// name, so the two must match for a cached panel to be found again.
    /// </summary>
    private Dictionary<string, BasePanel> m_UIPanelDictionary = null;
    private Dictionary<string, GameObject> m_UIItemDictionary = null;
    private Dictionary<string, BasePanel> UIPanelDictionary
    {
        get { return m_UIPanelDictionary; }
    }

    private Dictionary<string, GameObject> UIItemDictionary
    {
        get { return m_UIItemDictionary; }
    }

    /// <summary>
    /// Holds the keys of opened stackable panels in the order they were opened; the last entry is
    /// the one Back pops. Entries can outlive their panel, and CheckPopPanel skips those entries.
    /// </summary>
    private List<UIKey> m_PanelStack;
    public Transform masterPanel { get; protected set; }

    public GameObject m_BlockTouchEvent;

    /// <summary>
    /// Adds an NGUI UIPanel at depth 100 on the UI sorting layer. The BlockTouchEvent object is
    /// looked up by a fixed hierarchy path, which must exist for the touch-blocking and animation
    /// methods to work.
    /// </summary>
    public void Initialize()
    {
        UIPanel ui = gameObject.AddComponent<UIPanel>();
        ui.depth = 100;
        ui.sortingLayerName = "UI";
        gameObject.layer = (int)Layers.UI;

        m_UIPanelDictionary = new Dictionary<string, BasePanel>();
        m_UIItemDictionary = new Dictionary<string, GameObject>();
        m_PanelStack = new List<UIKey>();

        m_BlockTouchEvent = GameObject.Find("UI Root/Camera/BlockTouchEvent");
    }

    /// <summary>
    /// Reuses a UICamera already in the scene, or instantiates one if there is none. It then moves
    /// this manager under the camera with the same MoveChildObject call that CreatePanel uses to
    /// place new panels.
    /// </summary>
    public void SetUICamera()
    {
        m_UICam = FindObjectOfType<UICamera>();
        if (m_UICam == null)
            m_UICam = ResourceManager.Instance.UICameraInstantiate();

        masterPanel = m_UICam.transform.parent;

        m_UICam.transform.MoveChildObject(transform);
    }

    public void OnResourcesLoaded()
    {
        CreatePoolItems(RESOURCETYPE.UI_EVENTITEM, 15);
    }

    /// <summary>
    /// Instantiates these five panels in advance, left inactive by CreatePanel, so later opens take
    /// them from the cache.
    /// </summary>
    public void CachingPanel()
    {
        CreatePanel<StadiumPanel>(UIKey.StadiumPanel);
        CreatePanel<LobbyPanel>(UIKey.LobbyPanel);
        CreatePanel<CookiePanel>(UIKey.CookiePanel);
        CreatePanel<ShopPanel>(UIKey.ShopPanel);
        CreatePanel<SocialPanel>(UIKey.SocialPanel);
    }

    public void CachingClubPanel()
    {
        CreatePanel<ClubPanel>(UIKey.Club_Panel);
        CreatePanel<ClubListPanel>(UIKey.Club_list_Panel);
        CreatePanel<ClubInfoPanel>(UIKey.Club_info_Panel);
        CreatePanel<ClubManagerPanel>(UIKey.Club_Manage_Panel);
        CreatePanel<ClubCreatePanel>(UIKey.Club_Create_Panel);
    }

    /// <summary>
    /// Only ends each club panel through HidePanel. The entries stay in the dictionary, so a later
    /// open reuses the same instances.
    /// </summary>
    public void UncachingClubPanel()
    {
        HidePanel(UIKey.Club_Panel);
        HidePanel(UIKey.Club_list_Panel);
        HidePanel(UIKey.Club_info_Panel);
        HidePanel(UIKey.Club_Manage_Panel);
        HidePanel(UIKey.Club_Create_Panel);
    }

    public void InactivatePanel(UIKey key)
    {
        var target = GetPanel(key);
        if (target)
            target.Inactivated();
    }

    /// <summary>
    /// resource_type is used only in the warning text. Every loaded UI event item whose name
    /// contains containName (all items when it is null) gets count pooled copies. The return value
    /// is the number of items loaded, not the number matched. For example, with 4 items loaded and
    /// count 15, AddPoolItems runs 4 times with 15 each, and the method returns 4.
    /// </summary>
    protected override int CreatePoolItems(RESOURCETYPE resource_type, int count = 1, Transform parent = null, string containName = null)
    {
        parent = CreateSet(parent);

		var Instances = ResourceManager.Instance.LoadAllUIEventItem();

        if (count < 1 || Instances.Count < 1)
        {
	        Debug.LogWarning(string.Format("{0} : Create Count is Less than 1", resource_type.ToString()));
            return 0;
        }

        int count_instance = Instances.Count;

        for ( int i = 0 ; i < count_instance ; ++i )
        {
            UnityEngine.Object obj_item = Instances[i];

            if (containName != null && obj_item.name.Contains(containName) == false)
                continue;
            
            AddPoolItems(count, parent, obj_item);
        }

        Instances = null;

        return count_instance;
    }

    /// <summary>
    /// If the cached panel is not a T, this returns null even though the panel was still opened.
    /// </summary>
    public T OpenPanel<T>(UIKey _key, Action action = null)
        where T : BasePanel
    {
        var panel = OpenPanel(_key, action);
        if (panel == null || !(panel is T))
            return null;
        return panel as T;
    }

    public T MustOpenPanel<T>(UIKey _key, Action action = null)
        where T : BasePanel
    {
        var panel = MustOpenPanel(_key, action);
        if (panel == null || !(panel is T))
            return null;
        return panel as T;
    }

    /// <summary>
    /// On a type mismatch this returns null, but the panel stays created and cached.
    /// </summary>
    public T CreatePanel<T>(UIKey _key)
        where T : BasePanel
    {
        var panel = CreatePanel(_key.ToString());
        if (panel == null)
            return null;
        return panel as T;
    }

    /// <summary>
    /// Shows the panel only when it is inactive. A panel that is already visible is returned
    /// unchanged: ShowPanel is not called, action is not passed on and the stack gets no new entry.
    /// </summary>
    public BasePanel OpenPanel(UIKey key, Action action = null)
    {
        var panel = CreatePanel(key.ToString());

        if (panel && !panel.gameObject.activeInHierarchy)
        {
            panel.ShowPanel(action);
            if (panel.isStack)
                m_PanelStack.Add(key);
        }

        return panel;
    }

    /// <summary>
    /// Calls ShowPanel every time, even on a visible panel, but pushes the key only when the panel
    /// was inactive, so repeated calls do not add duplicate stack entries.
    /// </summary>
    public BasePanel MustOpenPanel(UIKey key, Action action = null)
    {
        var panel = CreatePanel(key.ToString());

        if (panel)
        {
            if (panel.isStack && !panel.gameObject.activeInHierarchy)
            {
                m_PanelStack.Add(key);
            }
            panel.ShowPanel(action);
        }

        return panel;
    }

    /// <summary>
    /// Returns the cached panel if there is one. Otherwise it instantiates the prefab and
    /// deactivates it before parenting, so it stays hidden until ShowPanel. An object without a
    /// BasePanel is destroyed, and null is returned.
    /// </summary>
    private BasePanel CreatePanel(string panelName)
    {
        BasePanel panel = null;
        GameObject panel_prefab = null;
        if (!m_UIPanelDictionary.TryGetValue(panelName, out panel))
        {
            panel_prefab = ResourceManager.Instance.UIPanelInstantiate(panelName);
        }
        else
        {
            return panel;
        }

        panel_prefab.SetActive(false);
        m_UICam.transform.MoveChildObject(panel_prefab.transform);

        panel = panel_prefab.GetComponent<BasePanel>();
        if (panel == null)
        {
            Destroy(panel_prefab);
            return null;
        }

        m_UIPanelDictionary.Add(panel_prefab.name, panel);
        return panel;
    }

    /// <summary>
    /// Asks the panel to end itself and leaves both the cache and m_PanelStack untouched.
    /// </summary>
    public void HidePanel(UIKey _key)
    {
        var panel = GetValue<BasePanel>(_key.ToString(), m_UIPanelDictionary);
        if (panel)
        {
            panel.EndPanel();
        }
    }

    /// <summary>
    /// Destroys every cached panel except except_ui. That panel is taken out of the dictionary so
    /// the loop skips it, then put back as the only stack entry, whether or not it is stackable.
    /// For example, except LobbyPanel with the cache {LobbyPanel, ShopPanel, popup_quit} leaves the
    /// cache and the stack holding only LobbyPanel.
    /// </summary>
    public void AllHidePanel(UIKey except_ui = UIKey.None)
    {
        BasePanel exception_UI = null;

        if (except_ui != UIKey.None)
        {
            if (m_UIPanelDictionary.TryGetValue(except_ui.ToString(), out exception_UI))
            {
                m_UIPanelDictionary.Remove(except_ui.ToString());
            }
        }

        // Copies the panels into an array first, because RemovePanel removes entries from the
        // dictionary while the loop runs.
        var clonePanelDic = new BasePanel[m_UIPanelDictionary.Count];
        m_UIPanelDictionary.Values.CopyTo(clonePanelDic, 0);

        for (int i = 0; i < clonePanelDic.Length; ++i)
        {
            if (clonePanelDic[i].name.CompareTo(UIKey.ingame.ToString()) == 0)
                Debug.Log(UIKey.ingame.ToString() + " Hide");
            clonePanelDic[i].SetActive(false);
            RemovePanel(clonePanelDic[i]);
            Destroy(clonePanelDic[i].gameObject);
        }

        m_UIPanelDictionary.Clear();
        m_PanelStack.Clear();

        if (exception_UI)
        {
            m_UIPanelDictionary.Add(exception_UI.name, exception_UI);
            m_PanelStack.Add(except_ui);
        }
    }

	/// <summary>
	/// Turns the panel name back into a UIKey and removes the first matching stack entry, then
	/// drops the panel from the cache and destroys it.
	/// </summary>
	public void RemovePanel(BasePanel panel)
	{
		if(panel == null)
			return;
		
		m_PanelStack.Remove(panel.name.ConvertEnum<UIKey>());
		m_UIPanelDictionary.Remove(panel.name);
		Destroy(panel.gameObject);
	}

    public T GetPanel<T>( UIKey _key )
        where T : BasePanel
    {
        var panel = GetPanel(_key);
        if (panel == null || !(panel is T))
            return null;
        return panel as T;
    }

    public BasePanel GetPanel( UIKey _key )
    {
        return GetValue<BasePanel>( _key.ToString(), UIPanelDictionary );
    }

    public BasePanel GetPanel( string panelName )
    {
        return GetValue<BasePanel>( panelName, UIPanelDictionary );
    }

    public UnityEngine.Object LoadItem(string itemName)
    {
        return ResourceManager.Instance.LoadUIItem(itemName);
    }

    public GameObject InstantiateItem(string itemName)
    {
        return ResourceManager.Instance.UIItemInstantiate(itemName);
    }

    /// <summary>
    /// Returns null for an empty name, a null or empty dictionary, or a missing key, so callers
    /// only need to check the result.
    /// </summary>
    T GetValue<T>( string panelName, Dictionary<string, T> dic )
        where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(panelName) || panelName.Length < 1)
            return null;
        if (dic == null || dic.Count == 0 || !dic.ContainsKey(panelName))
            return null;

        return dic[panelName];
    }

    /// <summary>
    /// The Escape key leads to Back with the quit popup allowed.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Back(true);
        }
       
    }

    /// <summary>
    /// Does nothing while the title, in-game or loading panel is active. Otherwise it pops the top
    /// stacked panel and calls its BackEvent. When the stack is empty it opens popup_quit, if
    /// is_quit_popup allows.
    /// </summary>
    public void Back(bool is_quit_popup = true)
    {
        if (isActivePanel(UIKey.TitlePanel) || isActivePanel(UIKey.ingame) || isActivePanel(UIKey.popup_loading))
        {
            return;
        }
        var panel = CheckPopPanel();

        if( panel == null )
        {
            if( is_quit_popup )
			{
				OpenPanel(UIKey.popup_quit);
			}
            return;
        }

        panel.BackEvent();
    }

    /// <summary>
    /// 페널 스택중 팝업 페널만 삭제한다.
    /// </summary>
    public void RemovePopupPanel()
    {
        // The loop bound is fixed before the loop starts. Because CheckPopPanel may discard
        // several stale entries in one call, the loop usually ends when it returns null rather
        // than by reaching the count.
        int panel_count = m_PanelStack.Count;
        for (int i = 0; i < panel_count; ++i)
        {
            if (isActivePanel(UIKey.TitlePanel) || isActivePanel(UIKey.ingame) || isActivePanel(UIKey.popup_loading))
                break;

            var panel = CheckPopPanel();

            if (panel == null)
                break;

            panel.BackEvent();
        }
    }

    /// <summary>
    /// Pops the top key and recurses past keys whose panel is no longer cached. For example, with
    /// the stack [LobbyPanel, ShopPanel, popup_x] and popup_x destroyed, it drops popup_x, returns
    /// ShopPanel and leaves [LobbyPanel].
    /// </summary>
    BasePanel CheckPopPanel()
    {
        if( m_PanelStack.Count == 0 )
        { 
            return null;
        }

        UIKey key = m_PanelStack[m_PanelStack.Count - 1];
        m_PanelStack.RemoveAt(m_PanelStack.Count - 1);

        BasePanel target = GetPanel(key);
        if (target == null || !m_UIPanelDictionary.ContainsKey(target.name))
            return CheckPopPanel();

        return target;
    }

    /// <summary>
    /// True only when the panel is cached and active in the hierarchy.
    /// </summary>
    bool isActivePanel(UIKey key)
    {
        var target = GetValue<BasePanel>( key.ToString(), m_UIPanelDictionary );
        if (target && target.gameObject.activeInHierarchy)
        {
            return true;
        }
        return false;
    }

    public void BlockTouchEvent( bool block)
    {
        m_BlockTouchEvent.SetActive(block);
    }

    public bool isBlockTouchEvent()
    {
        return m_BlockTouchEvent.activeInHierarchy;
    }

    /// <summary>
    /// 경험치 올라가는 이펙트 
    /// </summary>
    public void MoveExpAnimation(Vector3 start_pos, Action end_action = null)
    {
        // The wait count starts at 1 for the single exp coroutine. It flies 10 icons at scale 0.65
        // toward m_GoodsPos[2]. UpdateEventPosCommand runs before m_GoodsPos is read.
        m_BlockTouchEvent.SetActive(true);
        var wait = new WaitForCount(1);

        LobbyPanel.UpdateEventPosCommand();
        
        StartCoroutine(StartAnimationEnumerator(wait, 10, "exp", start_pos, LobbyPanel.m_GoodsPos[2], LobbyPanel.UpdateExpsCommand, 0.65f));
        StartCoroutine(WaitStopAnimationEnumerator(wait, end_action));
    }

    /// <summary>
    /// 금화, 보석 간단하게 이동만 하는 애니메이션
    /// </summary>
    public void MoveGoodsAnimation(int gold, int jewel, Vector3 start_pos,bool isMove = true)
    {
        // gold is a new total, and the icon count is the difference from AccountManager.gold.
        // jewel is used directly as an amount. Each count is capped at 10, and each positive kind
        // adds one to the wait. For example, gold 1500 against a current 1497 gives 3 coins, and
        // jewel 25 gives 10 gems, so the wait is 2. If neither is positive, the wait stays 0 and
        // the blocker is released at once.
        m_BlockTouchEvent.SetActive(true);
        var wait = new WaitForCount();
        
        int gold_count = gold - AccountManager.gold;
        if (gold_count > 0)
        {
            if (10 < gold_count)
                gold_count = 10;

            wait.increase();
        }

        int gem_count = jewel;
        if (jewel > 0 )
        {
            if (10 < gem_count)
                gem_count = 10;

            wait.increase();
        }

        LobbyPanel.UpdateEventPosCommand();

        if (gold_count > 0)
            StartCoroutine(StartAnimationEnumerator(wait, gold_count, "coin", start_pos, LobbyPanel.m_GoodsPos[0], LobbyPanel.UpdateGoldsCommand, 0.8f, isMove));

        if (gem_count > 0)
            StartCoroutine(StartAnimationEnumerator(wait, gem_count, "dia", start_pos, LobbyPanel.m_GoodsPos[1], LobbyPanel.UpdateJewelsCommand, 0.8f,isMove));

        StartCoroutine(WaitStopAnimationEnumerator(wait));
    }

    /// <summary>
    /// A count of 0 releases its share of the wait right away. For example, count 10 gives 10 - 3 =
    /// 7 frames between spawns, and count 3 gives 9.
    /// </summary>
    IEnumerator StartAnimationEnumerator(WaitForCount wait, int count, string object_key, Vector3 start_pos, Vector3 end_pos, Action event_command, float scale = 0.8f, bool isMove = true)
    {
        if (count == 0)
        {
            wait.decrease();
        }

        int wait_frame = 10 - count / 3;
        int cur_frame = 0;
        LobbyPanel.ActiveTopInfoCommand(true);
        for (int i = 0; i < count; ++i)
        {
            var go = PopObject(object_key);
            if (go == null)
                continue;
            go.Position = start_pos;
            go.SetScale(scale);
            var item = go.GetComponent<OvenOpenItem>();
            if (isMove)
            {
                // Only the last moving item calls wait.decrease on arrival, so the wait covers the
                // whole batch.
                if ((i + 1) >= count)
                {
                    item.SetMoveAction(end_pos, wait.decrease);
                }
                else
                {
                    item.SetMove(end_pos, null);
                }
            }
            else
            {
                item.SetMoveAndActiveLobby(end_pos, null);
            }
            item.SetCommand(event_command);

            if (wait_frame > 0)
            {
                for (cur_frame = 0; cur_frame < wait_frame; ++cur_frame)
                {
                    yield return null;
                }
            }
            else
            {
                if (cur_frame-- < wait_frame)
                {
                    cur_frame = 0;
                    yield return null;
                }
            }
        }
        
        if (!isMove)
        {
            // Items that do not move keep the top info shown for 0.5 s plus 0.3 s for each extra
            // item, for example 1.1 s for 3 items, and then release the wait.
            float waitTopInfo = 0.5f + (count-1)*0.3f;
            yield return new WaitForSeconds(waitTopInfo);
            LobbyPanel.ActiveTopInfoCommand(false);
            if (count > 0)
                wait.decrease();
        }
    }

    /// <summary>
    /// Checks every frame until all animations have signalled, then runs end_action and only after
    /// that lifts the touch blocker.
    /// </summary>
    IEnumerator WaitStopAnimationEnumerator(WaitForCount wait, Action end_action = null)
    {
        while (wait.count > 0)
            yield return null;
        if (end_action != null)
            end_action();

        m_BlockTouchEvent.SetActive(false);
    }

	/// <summary>
	/// Because OpenPanel returns a panel that is already visible, the text is still updated even
	/// when the popup was already showing.
	/// </summary>
	public NoticeYesNoPopupPanel OpenNoticeYesNoPopupPanel(string key, System.Action end_action = null)
	{
		NoticeYesNoPopupPanel panel = this.OpenPanel<NoticeYesNoPopupPanel>(UIKey.popup_notice_yn, end_action);
		if (panel)
		{
			panel.SetTextKey(key);
		}
		return panel;
	}

	public NoticeYesNoPopupPanel OpenNoticeYesNoPopupPanelWithText(string text, System.Action end_action = null)
	{
		NoticeYesNoPopupPanel panel = this.OpenPanel<NoticeYesNoPopupPanel>(UIKey.popup_notice_yn, end_action);
		if (panel)
		{
			// The OK button gets the localized "ok" string.
			panel.SetText(text, Singleton<DataManager>.Instance.GetLanguage("ok"));
		}
		return panel;
	}

	public NoticeYesNoPopupPanel OpenNoticeYesNoPopupPanelWithTextAndOkBtnText(string text, string str, System.Action end_action = null)
	{
		NoticeYesNoPopupPanel panel = this.OpenPanel<NoticeYesNoPopupPanel>(UIKey.popup_notice_yn, end_action);
		if (panel)
		{
			panel.SetText(text, str);
		}
		return panel;
	}

	public PopupBase OpenNoticePopupPanel(string key, System.Action end_action = null)
	{
		PopupBase panel = this.OpenPanel<PopupBase>(UIKey.popup_notice, end_action);
		if (panel)
		{
			panel.SetTextKey(key);
		}
		return panel;
	}

    /// <summary>
    /// Sets the text before starting the animation, and returns the PopupText typed as PopupBase.
    /// </summary>
    public PopupBase OpenPopupTextPanel(string key, System.Action end_action = null)
    {
        PopupText panel = this.OpenPanel<PopupText>(UIKey.popup_text, end_action);
        if(panel)
        {
            panel.SetTextKey(key);
            panel.PlayAnimation();
        }
        return panel;
    }

    /// <summary>
    /// Null text returns null without opening anything. MustOpenPanel shows the dialog again even
    /// if it is already visible.
    /// </summary>
    public PopupDialog OpenPopupDialogPanel(string text, System.Action end_action = null, bool autoHide = true)
	{
        if (text == null)
            return null;
        PopupDialog panel = this.MustOpenPanel<PopupDialog>(UIKey.popup_dialog, end_action);
		if (panel)
		{
			panel.SetText(text);
            panel.SetAutoHide(autoHide);
        }
		return panel;
	}

	/// <summary>
	/// Uses OpenPanel, so a dialog that is already visible is not shown again, but its text and
	/// auto-hide setting are still replaced.
	/// </summary>
	public PopupDialog OpenPopupDialogPanelKey(string key, System.Action end_action = null, bool autoHide = true)
	{
		PopupDialog panel = this.OpenPanel<PopupDialog>(UIKey.popup_dialog, end_action);
		if (panel)
		{
			panel.SetTextKey(key);
            panel.SetAutoHide(autoHide);
        }
		return panel;
	}

	/// <summary>
	/// Acts only if the dialog is cached, and leaves its stack entry alone.
	/// </summary>
	public void HidePopupDialogPanel()
	{
		PopupDialog panel = this.GetPanel<PopupDialog>(UIKey.popup_dialog);
		if (panel)
		{
			panel.StartEnd();
		}
	}

	public void SetTitleMessage(string key)
	{
		// Only sets the message when the title panel is cached; it never creates the panel.
		TitlePanel panel = this.GetPanel<TitlePanel>(UIKey.TitlePanel);
		if (panel)
		{
			panel.SetMessage (key);
		}
	}
}
