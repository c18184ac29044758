/*
 * Handles a formation purchase by running the shared shop-purchase handling first, then reloading
 * any existing formation panel and hiding the buy-formation popup.
 */
using UnityEngine;
using SimpleJSON;

public class BuyFormationModule : BuyShopModule
{
	public override void Excute( JSONNode node )
	{
		base.Excute( node );

		FormationPanel formationPanel = UIManager.Instance.GetPanel<FormationPanel>(UIKey.FormationPanel);
		if ( formationPanel )
		{
			formationPanel.Reload();
		}

		UIManager.Instance.HidePanel( UIKey.popup_buy_formation );
	}
}
