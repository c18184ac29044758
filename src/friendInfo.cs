/*
 * Holds one friend's profile read from a SimpleJSON node, either by the node constructor or by
 * SetInfo on an instance made with the empty constructor. Both skip a null node and read the same
 * keys, but they treat the club differently. The constructor stores an empty name and mark 0 when
 * club_name is the text "null", while SetInfo copies club_name and mark as they arrive.
 */
using System;
using SimpleJSON;

public class friendInfo {
	public friendInfo( JSONNode node ) {

		if( node == null ) {
			return;
		}

		user_idx = node["user_idx"].Asulong;
		shard_id = node["shard_id"].AsInt;
		level = node["level"].AsInt;
		league_point = node["l_point"].AsInt;
		nickname = node["nick_name"].Value;
		identify_code = node["identify_code"].Value; 
		status_online = node["status"].AsInt;
		cookie_id = node["cookie_id"].Asushort;
		season_medal = node["season_medal"].Asuint;
		friend_type	= node["friend_type"].AsInt;
		facebook_id = node["facebook_idx"].Value;
		// Example: club_name "null" gives clubname "" and clubmark 0 without reading mark. Any
		// other text, even an empty one, is kept as the club name and mark is read.
		if( node["club_name"].Value.CompareTo( "null" ) != 0 ) {
			clubname = node["club_name"].Value;
			clubmark = node["mark"].AsInt;
		}
		else {
			clubname = string.Empty;
			clubmark = 0;
		}
	}

	public friendInfo( ) {}
	public void SetInfo( JSONNode node ) {

		if( node == null ) {
			return;
		}

		user_idx = node["user_idx"].Asulong;
		shard_id = node["shard_id"].AsInt;
		level = node["level"].AsInt;
		league_point = node["l_point"].AsInt;
		nickname = node["nick_name"].Value;
		identify_code = node["identify_code"].Value;
		status_online = node["status"].AsInt;
		cookie_id = node["cookie_id"].Asushort;
		season_medal = node["season_medal"].Asuint;
		friend_type	= node["friend_type"].AsInt;
		facebook_id = node["facebook_idx"].Value;	//새로 추가됨
		clubname = node["club_name"].Value;  //새로 추가됨
		clubmark = node["mark"].AsInt;  //새로 추가됨
	}
	/// <summary>
	/// The setters are protected, so outside code changes these values only through the constructor
	/// or SetInfo.
	/// </summary>
	public ulong user_idx {
		get;
		protected set;
	}

	public int shard_id {
		get;
		protected set;
	}

	public int level {
		get;
		protected set;
	}

	public int league_point {
		get;
		protected set;
	}

	public int friend_type {
		get;
		protected set;
	}

	public string nickname {
		get;
		protected set;
	}

	public string clubname {
		get;
		protected set;
	}

	public int clubmark {
		get;
		protected set;
	}

	public string identify_code {
		get;
		protected set;
	}

	public int status_online {
		get;
		protected set;
	}
	
	public ushort cookie_id {
		get;
		protected set;
	}

	public uint season_medal {
		get;
		protected set;
	}

	public string facebook_id {
		get;
		protected set;
	}
}
