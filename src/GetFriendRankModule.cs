/*
 * Creates the ranking popup, loads the friend ranking into it and opens it.
 */
using UnityEngine;
using SimpleJSON;

public class GetFriendRankModule : BaseNetworkInterface
{
	public void Excute(JSONNode node)
	{
		RankingPanel panel = UIManager.Instance.CreatePanel<RankingPanel>( UIKey.popup_ranking );
		if ( panel )
		{
			panel.SelectFriend( node );
		}
		UIManager.Instance.OpenPanel( UIKey.popup_ranking );
	}
}
