/*
 * Scroll-list row for one club, showing its mark, name, member count and points. Tapping the row
 * requests that club's details from the network using the stored club idx.
 */
using UnityEngine;

public class ClubItem : BaseScrollItem {

	[SerializeField]
	private UISprite m_ClubMark;
	[SerializeField]
	private UISprite m_ClubTropy;
	[SerializeField]
	private UILabel m_ClubName;
	[SerializeField]
	private UILabel m_CluberCount;
	[SerializeField]
	private UILabel m_ClubPoint;

	private ulong m_Club_idx;


	void Start()
	{
		UIEventListener.OnClickEvent (gameObject, PressBtn);
	}

	void SetInfo(ClubItemInfo info){
		// Null or inactive info leaves the row's previous labels in place.
		if(info == null || !info.isActive) return;
		m_Club_idx = info.idx;
		m_ClubMark.spriteName = SpriteName.ClubMark(info.mark);
		m_ClubName.text = info.name;
		// Member count is shown against a fixed capacity, e.g. 12 members gives 12/50.
		m_CluberCount.text = string.Format("{0}/{1}", info.CluberCount, 50);
		m_ClubPoint.text = info.point.ToString();
	}

	public override void UpdateItem (object info){
		var clubInfo = info as ClubItemInfo;
		SetInfo (clubInfo);
	}

	void PressBtn(GameObject go){
		Singleton<NetworkManager>.Instance.getClubInfo(m_Club_idx);	
	}
}
