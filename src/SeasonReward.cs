/*
 * Turns server JSON into season-reward and shop-event data. SeasonReward keeps a rank range and
 * one SeasonRewardInfo per element of a JSON array. ShopEventInfo reads remaining times and the
 * current event, and sets the lobby shop badge count through LobbyPanel.SetNewCountCommand as it
 * goes.
 */
using System.Collections.Generic;
using SimpleJSON;

public class SeasonRewardInfo {
	public int reward_type;
	public uint goods_id;
	public int value;

	public SeasonRewardInfo( int type , uint id , int v ) {
		reward_type = type;
		goods_id = id;
		value = v;
	}
}
public class SeasonReward {
	public int minRank;
	public int maxRank;
	public List<SeasonRewardInfo> list;
	public SeasonReward( int min , int max , JSONNode node ) {
		list = new List<SeasonRewardInfo>();
		minRank = min;
		maxRank = max;
		// An array of three entries yields three SeasonRewardInfo items in the same order; an
		// empty array leaves the list empty.
		for( int i = 0 ; i < node.Count ; ++i ) {
			int type = node[i]["reward_type"].AsInt;
			int v = node[i]["value"].AsInt;
			uint id = node[i]["goods_id"].Asuint;
			list.Add( new SeasonRewardInfo( type , id , v ) );
		}
	}
}

public class ShopEventInfo {
	public bool isShow; // 0이면 보상중이다..
	public bool isNew;
	public List<int> rewardType;
	public List<int> rewardId;
	public List<int> rewardAmount;
	public int value;
	public int grade; // index
	public long remain_next;
	public long remain_cur;

	public ShopEventInfo( JSONNode eventNode , JSONNode remainNode ) {
		Set( eventNode , remainNode );
	}

	/// <summary>
	/// A null remainNode zeroes both times, sets the shop count to 0 and returns before any event
	/// field is touched. Otherwise the count is set to 1 and the times are read. A null eventNode
	/// then resets the count to 0 and hides the event.
	/// </summary>
	public void Set( JSONNode eventNode , JSONNode remainNode ) {
		if( remainNode == null ) {
			remain_next = 0;
			remain_cur = 0;
			LobbyPanel.SetNewCountCommand( (int)Command.SHOP , 0 );
			return;
		}

		LobbyPanel.SetNewCountCommand( (int)Command.SHOP , 1 );
		remain_next = remainNode["remain_next_event"].Aslong;
		remain_cur = remainNode["remain_cur_event"].Aslong;

		if( eventNode == null ) {
			LobbyPanel.SetNewCountCommand( (int)Command.SHOP , 0 );
			Inactive();
			return;
		}

		isShow = true;
		isNew = ( eventNode["is_new"].AsInt == 1 );
		grade = eventNode["grade"].AsInt;
		value = eventNode["value"].AsInt;
		// Each reward field is a comma-separated string, and Utility.GetSplit turns it into its
		// own list.
		rewardType = Utility.GetSplit<int>( eventNode["reward_type"].Value , ',' );
		rewardId = Utility.GetSplit<int>( eventNode["reward_id"].Value , ',' );
		rewardAmount = Utility.GetSplit<int>( eventNode["reward_amount"].Value , ',' );
	}

	public void Inactive() {
		isShow = false;
	}
}
