/*
 * Generic shop entry that shows a shopinfo's name, sprite and price, picking the price icon, font
 * and layout by sell type. Pressing an item stores it in a static slot. UpdateShopItemCommand
 * later refreshes that stored item and opens a reward dialog for it, then clears the slot unless
 * the item is a cookie. ResetShopItemCommand, and disabling any item, also clear the slot.
 */
using UnityEngine;
using System.Linq;

public class baseShopItem<T> : BaseMonoBehaviour where T : shopinfo {
	/// <summary>
	/// Static per closed generic type, so each T keeps its own last-pressed item.
	/// </summary>
	private static baseShopItem<T> m_item;

	[SerializeField] protected UILabel m_ItemNameLabel;
	[SerializeField] protected UISprite m_ItemSprite;
	[SerializeField] protected UISprite m_PriceSprite;
	[SerializeField] protected UILabel m_PriceLabel;
	[SerializeField] protected T m_info;
	protected int m_iAdsCount;

	/// <summary>
	/// Captured from the price label on the first SetInfo, so each later call places the label
	/// relative to the original Y; a base of 10 always gives 13.
	/// </summary>
	private float? m_BasePricePosY;

	public static void UpdateShopItemCommand()
	{
		if (m_item == null) { return; }
		m_item.StopAllCoroutines();
		m_item.UpdateItem();
		T info = m_item.GetInfo;
		string description = null;
		switch (info.group_type)
		{
		case ShopGroup.Cookie:
			// Cookie rewards always report a count of 1.
			description = string.Format(Singleton<DataManager>.Instance.GetLanguage("get_cookie"), Singleton<DataManager>.Instance.GetLanguage(info.item_name), 1);
			break;
		case ShopGroup.Gold:
			if (info.sell_type == CostType.ADS)
			{
				// Ad rewards use the first amount times the multiplier, floored, so an amount of 3
				// with a multiplier of 1.5 gives 4.
				description = string.Format(Singleton<DataManager>.Instance.GetLanguage("get_coin"), Mathf.Floor(info.item_amount[0] * AccountManager.gold_ads_pre_multiple));
			}
			else
			{
				// Other sell types sum every amount, so amounts of 100 and 20 give 120.
				description = string.Format(Singleton<DataManager>.Instance.GetLanguage("get_coin"), info.item_amount.Sum());
			}
			break;
		case ShopGroup.Jewel:
			if (info.sell_type == CostType.ADS)
			{
				description = string.Format(Singleton<DataManager>.Instance.GetLanguage("get_zam"), Mathf.Floor(info.item_amount[0] * AccountManager.jewel_ads_pre_multiple));
			}
			else
			{
				description = string.Format(Singleton<DataManager>.Instance.GetLanguage("get_zam"), info.item_amount.Sum());
			}
			break;
		}
		// description stays null for group types not listed in the switch.
		SingletonObject<UIManager>.Instance.OpenPopupDialogPanel(description, null, true);
		// Cookie items keep the slot set, and other groups clear it after one dialog.
		if(info.group_type != ShopGroup.Cookie) { m_item = null; }
	}

	public static void ResetShopItemCommand()
	{
		m_item = null;
	}
	public T GetInfo { get { return m_info; } }

	protected virtual void Start () {
		UIEventListener.OnClickEvent(gameObject, PressOKBtn);
	}

	public virtual void UpdateItem()
	{
		SetInfo(m_info);
	}

	public virtual bool SetInfo(T info)
	{
		if (info == null) { return false; }
		m_info = info;
		m_ItemNameLabel.text = Singleton<DataManager>.Instance.GetLanguage(m_info.item_name);
		m_ItemSprite.spriteName = m_info.display_sprite;
		// Only items whose first item type is not COOKIE get a width of 126, and ShopOvenItem then
		// sets 172 after this call.
		if (m_info.item_type[0] != CostType.COOKIE)
		{
			Utility.SetSpriteWidth(m_ItemSprite, 126);
		}
		m_PriceLabel.text = m_info.sell_price_string;
		if (m_PriceSprite)
		{
			// This must run before SetLabelFont, which reads the value without checking it.
			if (!m_BasePricePosY.HasValue) { m_BasePricePosY = m_PriceLabel.localPositionY; }
			m_PriceSprite.SetActive(true);
			// SetLabelPosition runs after the switch for every sell type, including the default
			// case where the sprite is hidden.
			m_PriceLabel.localPositionX = 0;
			switch (m_info.sell_type)
			{
			case CostType.GOLD:
				m_PriceSprite.spriteName = SpriteName.coin;
				SetLabelFont(m_PriceLabel, (UIFont)SingletonObject<ResourceManager>.Instance.LoadFont(FontType.num_gold));
				SetLabelPosition();
				break;
			case CostType.JEWEL:
				m_PriceSprite.spriteName = SpriteName.dia;
				SetLabelFont(m_PriceLabel, (UIFont)SingletonObject<ResourceManager>.Instance.LoadFont(FontType.num_jewel), -4);
				SetLabelPosition();
				break;
			default:
				m_PriceSprite.SetActive(false);
				SetLabelFont(m_PriceLabel, (UIFont)SingletonObject<ResourceManager>.Instance.LoadFont(FontType.helveticardblk));
				break;
			}
			SetLabelPosition();
		}
		return true;
	}
	protected void SetLabelFont(UILabel label, UIFont font, int spaceingX = 0)
	{
		if (font != null)
		{
			label.trueTypeFont = null;
			label.bitmapFont = font;
		}
		label.effectStyle = UILabel.Effect.None;
		// Places the label 3 units above the captured base Y.
		label.localPositionY = m_BasePricePosY.Value + 3;
		label.spacingX = spaceingX;
	}
	protected void SetLabelPosition()
	{
		// Example: a sprite 40 wide and a label 60 wide put the label at x 20 and the sprite at x
		// -10.
		m_PriceLabel.localPositionX = m_PriceSprite.localSize.x / 2;
		m_PriceSprite.localPositionX = m_PriceLabel.localPositionX - m_PriceLabel.localSize.x / 2;
	}

	protected virtual void PressOKBtn(GameObject go)
	{
		// Makes this item the target of the next UpdateShopItemCommand.
		m_item = this;
	}

	void OnDisable()
	{
		// Disabling any item clears the slot, even when a different item was stored.
		m_item = null;
	}

	protected void OpenBuyPanel(UIKey _key)
	{
		// The popup opens as BaseBuyPopupPanel<T> and is filled only if it opened.
		var panel = SingletonObject<UIManager>.Instance.OpenPanel<BaseBuyPopupPanel<T>>(_key);
		if (panel)
		{
			panel.SetInfo(m_info);
		}
	}
}
