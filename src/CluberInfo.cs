/*
 * Data for one club member, parsed from a JSON node plus the club idx, club mark and list index
 * supplied by the caller.
 */
using SimpleJSON;

public class CluberInfo{
	public bool isActive;
	public bool isOnline;
	public ulong club_idx;
	public ulong idx;
	public string name;
	public int index;	// 자기 인덱스
	public int number;
	public int profile_id;
	public int mark;
	public int authority;
	public int shard_id;
	public int point;
	public int level;
	public int supply;
	public int login_type;
	public uint season_medal;			// 시즌 메달 획득이력

	public void SetInfo(int _index, ulong _club_idx, int _club_mark, JSONNode node){
		index = _index;
		isActive = true;
		// Online only when the value is exactly 1.
		isOnline = node["online"].AsInt == 1;
		club_idx = _club_idx;
		idx = node["user_idx"].Asulong;
		name = node["nick_name"].Value;
		// The profile id is read from the cookie_id key.
		profile_id = node["cookie_id"].AsInt;
		authority = node["authority"].AsInt;
		mark = _club_mark;
		// League points come from l_point.
		point = node["l_point"].AsInt;
		level = node["level"].AsInt;
		supply = node["supply_count"].AsInt;
		shard_id = node["shard_id"].AsInt;
		login_type = node["login_type"].AsInt;
		// SetInfo does not assign number, yet CluberItem reads it as the displayed position, so it
		// has to be set separately.
		season_medal = node["season_medal"].Asuint;
	}
}
