/*
 * Base row for club history entries. It copies a ClubHistoryInfo onto public fields that
 * subclasses and callers read, and resets the row's scale and pop-in animation on each update.
 */
using UnityEngine;

public class ClubHistory : BaseScrollItem {
	[HideInInspector]
	public ulong idx;
	[HideInInspector]
	public ulong senderIdx;
	[HideInInspector]
	public string senderNickname;
	[HideInInspector]
	public int senderShard_id;
	[HideInInspector]
	public int senderGrade;
	[HideInInspector]
	public ushort contentType;
	[HideInInspector]
	public string content;
	[HideInInspector]
	public ushort cookieID;
	[HideInInspector]
	public int maxSupport = 0;
	[HideInInspector]
	public int supplyCount = 0;
	[SerializeField]
	protected UIScaleAnimation scaleAni;
	/// <summary>
	/// Mirrors the info's flag, which decides whether this row plays its scale animation.
	/// </summary>
	bool isScaleAni = false;					// 에니메이션을 한번만 돌리기위해 컨트롤한다.

	// 히스토리 info를 history에 초기화 한다.
	public void SetInfo(ClubHistoryInfo info) {
		idx = info.idx;
		senderIdx = info.senderIdx;
		senderNickname = info.senderNickname;
		senderShard_id = info.senderShard_id;
		senderGrade = info.senderGrade;
		contentType = info.contentType;
		content = info.content;
		cookieID = info.cookieID;
		maxSupport = info.maxSupportCount;
		supplyCount = info.supplyCount;
		isScaleAni = info.isScaleAni;
		// Because rows are reused, the scale goes back to one before the animation flag is
		// applied.
		transform.localScale = Vector3.one;
		scaleAni.enabled = info.isScaleAni;
	}

	public override void UpdateItem(object item)
	{
		// Items that are not ClubHistoryInfo are ignored here, and the row keeps its previous
		// fields.
		var info = item as ClubHistoryInfo;
		if(info != null)
		{
			SetInfo(info);
		}
	}
}
