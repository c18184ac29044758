/*
 * Plain data for one club history entry, filled either from a server JSON node or field by field.
 * Update refreshes only the parts that change after the entry exists: content and support count.
 */
using SimpleJSON;

public class ClubHistoryInfo
{
	public ulong idx;
	public ulong senderIdx;
	public string senderNickname;
	public int senderShard_id;
	public int senderGrade;
	public ushort contentType;
	public string content;
	public ushort cookieID;
	public int maxSupportCount;
	public int supplyCount;
	public ulong preHistoryIdx;
	public bool isScaleAni = false;		// 해당 프리팹이 애니메이션을 돌릴 지 체크한다.

	public ClubHistoryInfo ()
	{
	}

	/// <summary>
	/// Maps the server keys onto fields; the scale-animation flag comes from the caller, not from
	/// the JSON.
	/// </summary>
	public ClubHistoryInfo (JSONNode node, bool _isScaleAni = false)
	{
		idx = node["history_idx"].Asulong;
		senderIdx = node["user_idx"].Asulong;
		senderNickname = node["user_nick_name"].Value;
		senderShard_id = node["user_shard_id"].AsInt;
		
		senderGrade = node["user_grade_id"].AsInt;
		contentType = node["content_type"].Asushort;
		content = node["content"].Value;
		cookieID = node["cookie_id"].Asushort;
		maxSupportCount = node["cookie_support_max"].AsInt;
		// Read as ushort and widened to int.
		supplyCount = node["cookie_support"].Asushort;
		isScaleAni = _isScaleAni;
	}

	/// <summary>
	/// The maxSupportCount field is not set here, so it keeps its default of 0, and support starts
	/// at 0.
	/// </summary>
	public ClubHistoryInfo (ulong _idx, ulong _senderIdx, string _senderNickname, int _senderShard_id, int _senderGrade, ushort _contentType, string _content, ushort _cookieId)
	{
		idx = _idx;
		senderIdx = _senderIdx;
		senderNickname = _senderNickname;
		senderShard_id = _senderShard_id;
		
		senderGrade = _senderGrade;
		contentType = _contentType;
		content = _content;
		cookieID = _cookieId;
		supplyCount = 0;
	}

	/// <summary>
	/// Only content and supplyCount are taken from the newer entry; identity and sender fields stay
	/// as they were.
	/// </summary>
	public void Update(ClubHistoryInfo history)
	{
		content = history.content;
		supplyCount = history.supplyCount;
	}

	public void SetActiveScaleAni(bool flag)
	{
		isScaleAni = flag;
	}
}
