/*
 * Cookie card for a list or deck. SetInfo fills the sprites, level, experience progress and rarity
 * effects from an owned cookie, while the CookieInfo overload shows a cookie that is locked or not
 * yet found. Clicks go to the owning CookiePanel, which may take them as a position move or open a
 * select popup; when that panel is inactive, the click asks to request the cookie instead. Tween
 * helpers swap two cards' positions, and a coroutine pulses the sprite colour until
 * EndSelectAnimation clears its flag.
 */
using UnityEngine;
using System.Collections;
using System;

public class UserCookieItem : BaseMonoBehaviour {
	[SerializeField] private GameObject m_deactiveObject;
	[SerializeField] private GameObject m_activeObject;
	[SerializeField] private UISprite m_CookieSprite;
	[SerializeField] private UISprite m_TypeSprite;
	[SerializeField] private UISprite m_NewSprite;
	[SerializeField] private UISprite m_gradeSprite;
	[SerializeField] private UISprite m_LvSprite;
	[SerializeField] private UISprite m_ExpBGSprite;
	[SerializeField] private UISprite m_ExpSliderSprite;
	[SerializeField] private UISlider m_ExpSlider;
	[SerializeField] private UILabel m_levelLabel;
	[SerializeField] private UILabel m_expLabel;
	[SerializeField] private UILabel m_rarityLabel;
	[SerializeField] private GameObject m_RarityObject;
	[SerializeField] private GameObject m_NotFindObject;
	[SerializeField] private TweenPosition m_tpItem;
	[SerializeField] private TweenRotation m_trItem;
	[SerializeField] private GameObject[] m_FxRarity;
	[SerializeField] private Animator m_LevelAnimation;

	/// <summary>
	/// Set only by the SetInfo overloads that take a panel, and while it is null, presses do
	/// nothing.
	/// </summary>
	[HideInInspector] public CookiePanel m_CookiePanel;
	/// <summary>
	/// Passed to PopupSelectCookie, and forced to false by the CookieInfo overload.
	/// </summary>
	private bool m_isDeck;
	private UIDragScrollView m_Drag;
	private UIDragScrollView m_Drag2;
	/// <summary>
	/// Loop condition of SelectEventEnumerator; clearing it stops the pulse and restores white on
	/// the next frame.
	/// </summary>
	private bool m_isSelectEvent;
	public bool m_isSelectCookie ;

	public float tween_duration {
		get { return m_tpItem.duration; }
	}
	public UserCookie UserCookieInfo { get; private set; }
	public CookieInfo CookieInfo { get; private set; }
	public int DeckIdx { get; private set; }
	/// <summary>
	/// True when experience is full, a next level exists and gold exceeds its price; SetInfo and
	/// UpdateCookieCount recompute it.
	/// </summary>
	public bool m_IsLevelUp { get; private set; }

	void Awake() { UIEventListener.OnClickEvent(gameObject, pressThis); }
	public void SetDrag(UIScrollView _view, UIScrollView _view2 = null)
	{
		// The drag components are added once and reused, so later calls only retarget their scroll
		// views.
		if (m_Drag == null) { m_Drag = gameObject.AddComponent<UIDragScrollView>(); }
		m_Drag.scrollView = _view;

		if (_view2 == null) { return; } // scrollView가 2개 (가로,세로) 인 경우
		if (m_Drag2 == null) { m_Drag2 = gameObject.AddComponent<UIDragScrollView>(); }
		m_Drag2.scrollView = _view2;
	}
	public void SetTweenPosition(Vector3 start_pos, Vector3 end_pos)
	{
		// Snaps the item to the start and resets the tween, so a tween already running restarts
		// from start_pos.
		m_tpItem.localPosition = m_tpItem.from = start_pos;
		m_tpItem.to = end_pos;
		m_tpItem.ResetToBeginning();
		m_tpItem.PlayForward();
	}
	/// <summary>
	/// Swaps positions with _item: this card moves to _end_item's position when one is given,
	/// otherwise to _item's, and _item moves to this card's old position.
	/// </summary>
	public void SetTweenPosition(UserCookieItem _item, UserCookieItem _end_item = null)
	{
		Vector3 pos1 = localPosition;
		Vector3 pos2 = _item.localPosition;
		// When both cards already share a position, the UIManager touch-block object is
		// deactivated if it exists.
		if (pos1.Equals(pos2))
		{
			GameObject o = SingletonObject<UIManager>.Instance.m_BlockTouchEvent;
			if(o!=null) o.SetActive(false);
		}
		SetTweenPosition(pos1, _end_item ? _end_item.localPosition : pos2);
		_item.SetTweenPosition(pos2, pos1);
	}
	public void StartSelectAnimation(bool is_deck, UserCookie user_cookie_info)
	{
		// Selecting the same cookie while in the deck starts no pulse.
		if (user_cookie_info.id == UserCookieInfo.id && is_deck) { return; }
		m_trItem.enabled = m_isSelectEvent = true;
		StartCoroutine(SelectEventEnumerator());
	}
	IEnumerator SelectEventEnumerator()
	{
		bool isDown = true;
		var color = m_CookieSprite.color;
		// Each frame RGB drops by 0.01 until blue reaches 0.5, then rises back to 1, which takes
		// about 50 frames each way from white; alpha is forced to 1 because Color.white * 0.01
		// also lowers alpha.
		var add_color = Color.white * 0.01f;
		while (m_isSelectEvent)
		{
			if (isDown)
			{
				color -= add_color;
				if (color.b <= 0.5f) { isDown = false; }
			}
			else
			{
				color += add_color;
				if (color.b >= 1) { isDown = true; }
			}
			color.a = 1;
			m_CookieSprite.color = color;
			yield return null;
		}
		// Reset to white after the flag clears, whatever colour the sprite had before the pulse.
		m_CookieSprite.color = Color.white;
	}

	public void EndSelectAnimation()
	{
		m_trItem.enabled = m_isSelectEvent = false;
	}
	public void SetInfo(UserCookie cookie)
	{
		var dataMGR = Singleton<DataManager>.Instance;
		m_NewSprite.SetActive(cookie.isNew);
		UserCookieInfo = cookie;
		// If this lookup fails, only the new badge and UserCookieInfo have changed, and the rest
		// of the card keeps its previous visuals.
		CookieInfo = dataMGR.GetCookieData(cookie.id, cookie.level);
		if (CookieInfo == null)
		{
			Debug.LogErrorFormat("CookieInfo is null, {0}, {1}", cookie.id, cookie.level);
			return;
		}

		// A null result is handled as max level: the label shows the max text, the slider is full
		// and no level-up is offered.
		var levelup_info = dataMGR.GetCookieLevelData(CookieInfo.rarity, CookieInfo.level);
		// A level-1 cookie with a count of 0 counts as not yet obtained, and gets the unknown
		// sprite, the deactive colour and the deactive object.
		bool isUnknown = (CookieInfo.level == 1 && cookie.count == 0);
		var cookie_sprite = isUnknown ? SpriteName.unknown_cookie : SpriteName.cookie(CookieInfo);
		m_CookieSprite.spriteName = cookie_sprite;
		m_CookieSprite.color = isUnknown ? CustomColor.deactiveCookieColor : CustomColor.activeCookieColor;
		m_TypeSprite.spriteName = SpriteName.cookie_type(Team_Color.blue, CookieInfo.type);
		m_TypeSprite.color = CustomColor.activeCookieColor;
		m_gradeSprite.spriteName = SpriteName.cookie_grade(CookieInfo);
		var spr_key = SpriteName.cookie_image_key(UserCookieInfo, levelup_info);
		m_LvSprite.spriteName = SpriteName.cookie_level(spr_key);
		m_ExpBGSprite.spriteName = SpriteName.exp_progress_bg(spr_key);
		m_ExpSliderSprite.spriteName = SpriteName.exp_progress(spr_key);
		m_levelLabel.text = cookie.level.ToString();
		// Example: a count of 7 against a requirement of 10 shows "7 / 10" and sets the slider to
		// 0.7.
		m_expLabel.text = levelup_info == null ? dataMGR.GetLanguage("max") : string.Format("{0} / {1}", cookie.count, levelup_info.count);
		// The outline switches to LvColor once the count reaches the requirement, or at max level.
		m_levelLabel.effectColor = m_expLabel.effectColor = levelup_info == null || cookie.count >= levelup_info.count ? CustomColor.LvColor : CustomColor.notLvColor;
		m_ExpSlider.value = levelup_info == null ? 1 : (float)cookie.count / levelup_info.count;
		// The Stadium_UI text comes first and the league grade second.
		m_rarityLabel.text = string.Format("{1} {0}", CookieInfo.league_grade, dataMGR.GetLanguage("Stadium_UI"));
		// Hero turns on the first effect and legend the second, without touching the other one;
		// any other rarity turns both off.
		switch ((CookieRarity)CookieInfo.rarity)
		{
		case CookieRarity.hero:
			m_FxRarity[0].SetActive(true);
			break;
		case CookieRarity.legend:
			m_FxRarity[1].SetActive(true);
			break;
		default:
			m_FxRarity[0].SetActive(false);
			m_FxRarity[1].SetActive(false);
			break;
		}
		// Gold must be strictly greater than the price, so with a price of 100 and exactly 100
		// gold the idle animation plays.
		m_IsLevelUp = m_ExpSlider.value >= 1 && levelup_info != null && levelup_info.price < AccountManager.gold;
		m_LevelAnimation.Play(m_IsLevelUp ? "FX_levelup_progress" : "FX_levelup_idle");

		m_activeObject.SetActive(!isUnknown);
		m_deactiveObject.SetActive(isUnknown);
	}

	/// <summary>
	/// The panel, deck flag and index are stored even when the base SetInfo returned early on
	/// missing data.
	/// </summary>
	public void SetInfo(UserCookie cookie, CookiePanel panel, bool isDeck , int _deck_idx)
	{
		SetInfo(cookie);
		m_CookiePanel = panel;
		m_isDeck = isDeck;
		DeckIdx = _deck_idx;
	}

	/// <summary>
	/// Shows a cookie the player does not own. It is open when the account grade reaches the
	/// cookie's league grade, which shows its real sprite and the not-found marker; otherwise it
	/// shows the unknown sprite and the rarity marker. With UserCookieInfo null, presses on this
	/// card are ignored.
	/// </summary>
	public void SetInfo(CookieInfo cookie, CookiePanel panel)
	{
		var dataMGR = Singleton<DataManager>.Instance;
		UserCookieInfo = null;
		CookieInfo = dataMGR.GetCookieData(cookie.id, cookie.level);
		bool openCookie = AccountManager.grade >= CookieInfo.league_grade;
		var cookie_sprite = openCookie ? SpriteName.cookie(CookieInfo) : SpriteName.unknown_cookie;
		m_CookieSprite.spriteName = cookie_sprite;
		m_CookieSprite.color = CustomColor.deactiveCookieColor;
		m_TypeSprite.spriteName = SpriteName.cookie_type(Team_Color.blue, CookieInfo.type);
		m_TypeSprite.color = CustomColor.deactiveCookieColor;
		m_rarityLabel.text = string.Format("{1} {0}", CookieInfo.league_grade, dataMGR.GetLanguage("Stadium_UI"));

		m_activeObject.SetActive(false);
		m_deactiveObject.SetActive(true);
		m_RarityObject.SetActive(!openCookie);
		m_NotFindObject.SetActive(openCookie);
		m_isDeck = false;
		m_CookiePanel = panel;
	}
	/// <summary>
	/// Refreshes only the parts that depend on the count, using the CookieInfo from the last
	/// SetInfo; sprites, level label and rarity are unchanged.
	/// </summary>
	public void UpdateCookieCount(UserCookie cookie)
	{
		var dataMGR = Singleton<DataManager>.Instance;
		var levelup_info = dataMGR.GetCookieLevelData(CookieInfo.rarity, CookieInfo.level);
		m_expLabel.text = levelup_info == null ? dataMGR.GetLanguage("max") : string.Format("{0} / {1}", cookie.count, levelup_info.count);
		m_ExpSlider.value = levelup_info == null ? 1 : (float)cookie.count / levelup_info.count;
		m_IsLevelUp = m_ExpSlider.value >= 1 && levelup_info != null && levelup_info.price < AccountManager.gold;
		m_LevelAnimation.Play(m_IsLevelUp ? "FX_levelup_progress" : "FX_levelup_idle");
	}

	void pressThis (GameObject go)
	{
		// A true result from SetMoveCookiePosition means the panel handled the press as a move, so
		// nothing more happens.
		if (m_CookiePanel == null || UserCookieInfo == null || m_CookiePanel.SetMoveCookiePosition(this)) { return; }
		// When the panel is not active in the hierarchy, confirming the popup sends a club chat
		// request for this cookie and hides the request popup.
		if (!m_CookiePanel.gameObject.activeInHierarchy)
		{
			SingletonObject<UIManager>.Instance.OpenNoticeYesNoPopupPanelWithText(Singleton<DataManager>.Instance.GetLanguage("request_cookie"),()=>{
				Singleton<ClientMGR>.Instance.PushClubMessage (ClubChat.request, string.Empty, CookieInfo.id);

				SingletonObject<UIManager>.Instance.HidePanel(UIKey.popup_request_cookie);
			});
			return;
		}
		// Otherwise the panel opens its select popup and is told whether this card is in the deck.
		m_CookiePanel.PopupSelectCookie(this, m_isDeck);
	}
}
