/*
 * Club summary parsed from a JSON node; a null node gives an inactive entry that ClubItem skips.
 */
using SimpleJSON;

public class ClubItemInfo{
	public ulong idx;
	public int CluberCount;
	public int point;
	public int mark;
	public bool isActive;
	public string name;

	public void SetInfo(JSONNode node){
		if(node == null) {
			isActive = false;
			return;
		}
		isActive = true;
		idx = node["club_idx"].Asulong;
		name = node["club_name"].Value;
		mark = node["mark"].AsInt;
		point = node["point"].AsInt;
		CluberCount = node["club_count"].AsInt;
	}
}
