/*
 * Creates the ranking popup, loads the ranking items from the response into it and opens it.
 */
using UnityEngine;
using SimpleJSON;

public class GetRankModule : BaseNetworkInterface
{
	public void Excute(JSONNode node)
	{
		RankingPanel panel = UIManager.Instance.CreatePanel<RankingPanel>( UIKey.popup_ranking );
		if ( panel )
		{
			panel.SetItems( node );
		}
		UIManager.Instance.OpenPanel( UIKey.popup_ranking );
	}
}
