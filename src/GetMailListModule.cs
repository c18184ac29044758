/*
 * Loads the mail list into an existing gift box popup, shows it or switches it to the inventory
 * view, and updates the new-mail badges.
 */
using UnityEngine;
using SimpleJSON;

public class GetMailListModule : BaseNetworkInterface
{
	public void Excute(JSONNode node)
	{
		PopupGiftbox panel = UIManager.Instance.GetPanel< PopupGiftbox >( UIKey.popup_giftbox );
		if ( panel != null )
		{
			panel.SetInfoGiftBox( node[ "result" ] );
			if ( panel.gameObject.activeSelf == false )
			{
				panel.ShowMailBoxPanel();
			}
			else
			{
				panel.ChangeView((byte)GiftBoxSpot.inventory);
			}

            if (node["result"] != null)
            {
                // The stadium badge gets the panel's inventory new count plus the number of result
                // entries, e.g. 2 + 3 = 5; the gift box badge gets 3.
                StadiumPanel.SetNewCountCommand((int)SocialNew.mail, panel.GetNewCount(GiftBoxSpot.inventory) + node["result"].Count);
                PopupGiftbox.SetNewCountCommand((int)GiftBoxSpot.inventory, node["result"].Count);
            }
		}
		else
		{
			Debug.LogError( "popup_giftbox이 없습니다." );
		}
	}
}
