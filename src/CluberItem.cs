/*
 * Scroll-list row for one club member. It shows rank, name, authority, level, league points,
 * supplied cookies and a season medal. It also keeps the member's ids on public properties that
 * other code holding the row can read. Tapping the row passes its GameObject to ClubInfoPanel.
 */
using UnityEngine;

public class CluberItem : BaseScrollItem {

	[SerializeField]
	private UISprite m_Profile;
	[SerializeField]
	private UISprite m_ClubTropy;			// 클럽 마크
	[SerializeField]
	private UISprite m_MedalSprite;			// 시즌 메달 스프라이트
	[SerializeField]
	private UILabel m_Num;
	[SerializeField]
	private UILabel m_UserName;
	[SerializeField]
	private UILabel m_UserAuthority;
	[SerializeField]
	private UILabel m_UserLevel;
	[SerializeField]
	private UILabel m_LeaguePoint;
	[SerializeField]
	private UILabel m_SupplyCookie;
	[SerializeField]
	private GameObject[] m_NumObj;
	[HideInInspector]
	public PopupButtons m_popupBtn;
	/// <summary>
	/// Read through IsOnline.
	/// </summary>
	private bool m_isOnline;

	// public 변수
	public string m_Name {get; protected set;}
	public int m_Profile_id {get; protected set;}
	public int m_Shard_id {get; protected set;}
	public int m_loginType {get; protected set;}
	public ulong m_User_idx{get; protected set;}
	public ulong m_Club_idx {get; protected set;}

	public int m_Club_mark {get; protected set;}
	public int m_Authority{get; protected set;}
	public uint m_SeasonMedal {get; protected set;}		// 시즌 메달 획득이력

	void Start()
	{
		UIEventListener.OnClickEvent(gameObject, PressItem);
	}

	void PressItem(GameObject go)
	{
		ClubInfoPanel.PopupButtonCommand(gameObject);
	}

	public override void UpdateItem(object info)
	{
		var cluber = info as CluberInfo;
		if(cluber == null) {
			Debug.Log("cluberItem 타입이 맞지 않습니다.");
			return;
		}
		SetInfo(cluber);
	}

	void SetInfo(CluberInfo info)
	{
		if(!info.isActive) return;
		// Hides every rank badge, then shows only the one for the member's number when it is 3 or
		// less, e.g. number 2 shows m_NumObj[1]; higher numbers get just the text label.
		for(int i=0; i < m_NumObj.Length; ++i)
		{
			m_NumObj[i].SetActive(false);
		}
		if(info.number <=3)
			m_NumObj[info.number - 1].SetActive(true);
		
		m_isOnline = info.isOnline;
		// Inherited index field that records which list entry this row shows.
		m_InfoIndex = info.index;
		m_Club_idx = info.club_idx;
		m_Num.text = info.number.ToString();
		m_User_idx = info.idx;
		m_Club_mark = info.mark;
		m_Profile_id = info.profile_id;
		m_Shard_id = info.shard_id;
		m_loginType = info.login_type;
		m_Name = info.name;
		m_UserName.text = info.name;
		m_Authority = info.authority;
		m_SeasonMedal = info.season_medal;
		
		m_UserAuthority.text = Utility.GetAuthority(info.authority);
		m_LeaguePoint.text = info.point.ToString();
		m_UserLevel.text = info.level.ToString();
		m_SupplyCookie.text = info.supply.ToString();

		// 시즌 보상 메달
		string sprite_name;
		// The lookup's result decides whether the medal is visible, and its out value gives the
		// sprite name.
		m_MedalSprite.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(m_SeasonMedal, out sprite_name));
		m_MedalSprite.spriteName = sprite_name;

		// The profile sprite changes only for login type 4; other types keep whatever the sprite
		// showed before.
		if(info.login_type == 4)
			SpriteName.SetProfile(m_Profile, (ushort)info.profile_id);
	}

	public bool IsOnline(){
		return m_isOnline;
	}


}
