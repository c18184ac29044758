/*
 * Shop entry that runs the base setup, widens its item sprite to 172, and opens the oven buy popup
 * when pressed.
 */
using UnityEngine;

public class ShopOvenItem : baseShopItem<shopinfo> {
	public override bool SetInfo(shopinfo info)
	{
		if (base.SetInfo(info) == false) { return false; }
		Utility.SetSpriteWidth(m_ItemSprite, 172); 
		return true;
	}
	protected override void PressOKBtn(GameObject go)
	{
		base.PressOKBtn (go);
		//오븐 구매창을 연다
		OpenBuyPanel(UIKey.popup_buy_oven);
	}
}
