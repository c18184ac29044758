/*
 * Fills a player profile popup from a server JSON node. ShowPanel first calls Create, which builds
 * one CookieProfile per cookie in the data table; SetProfileInfo relies on that list when it feeds
 * in cookies_info entries, sorts them and shows the top three. When the viewed profile is the
 * logged-in account's, tapping the picture passes the same sorted list to ProfilePic. ProfilePic
 * calls back ChangePicture and ChangeCountry. On close, the chosen cookie id is sent to the server
 * only for the player's own profile.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class ProfilePanel : PopupBase
{
	[SerializeField]
	private UILabel  m_Identify_Code = null;

	[SerializeField]
	private UILabel m_nickName = null;

    [SerializeField]
    private UILabel m_clubName = null;

    [SerializeField]
    private UISprite m_clubMark = null;

	[SerializeField]
	private UILabel m_Level = null;

	[SerializeField]
	private UILabel m_curPoint = null;

	[SerializeField]
    private UILabel m_GameCount = null;
    
	[SerializeField]
	private UILabel m_WinRate = null;

	[SerializeField]
	private UILabel m_GoalCount = null;

	[SerializeField]
	private UILabel m_GoalAve = null;

	[SerializeField]
	private UILabel m_bestPoint = null;

	[SerializeField]
	private UILabel m_DestructionCookie = null;

	[SerializeField]
	private UILabel m_curCookies = null;

	[SerializeField]
	private GameObject m_PicBtn = null;

	[SerializeField]
	private UISprite m_PlayerPic = null;

	[SerializeField]
	private UISprite m_StadiumSprite = null;
	
	[SerializeField]
	private UILabel m_StadiumName = null;

	[SerializeField]
	private UISprite m_Country = null;

    [SerializeField]
    private UISprite m_seasonMedal = null;

    [SerializeField]
    private CookieProfile[] m_BestCookie = null;

    private int m_CurGrade = 0;
    /// <summary>
    /// Zero means no cookie is chosen; PressCloseBtn sends nothing in that case.
    /// </summary>
    private UInt16 m_CurSelectCookieId = 0;
    /// <summary>
    /// Compared with the account's code to decide whether this is the player's own profile.
    /// </summary>
    private string m_IdentifyCode = string.Empty;
    private List<CookieProfile> m_ItemList = null;

	protected override void Start ()
	{
		base.Start();
        
		UIEventListener.OnClickEvent(m_PicBtn, pressPicBtn);
	}

    /// <summary>
    /// Rebuilds the list on every open. Ids are assigned 1 to N in order, one per entry of
    /// CookieInfo, without reading the dictionary's keys; 30 entries give ids 1 to 30.
    /// </summary>
    public void Create()
    {
        m_CurSelectCookieId = 0;
        m_ItemList = new List<CookieProfile>();

        int cookieSize = Singleton<DataManager>.Instance.CookieInfo.Count;
        UInt16 cookieId = 1;

        for(int i = 0; i < cookieSize; i++)
        {
            CookieProfile item = new CookieProfile();
            item.Initalize(cookieId);

            m_ItemList.Add(item);
            cookieId += 1;
        }
    }

	public void SetProfileInfo(JSONNode node)
	{
        JSONNode userInfo = node["user_info"];
            
        int totalCount = userInfo["total_count"].AsInt;
        int winCount = userInfo["win_count"].AsInt;
        int loseCount = userInfo["lose_count"].AsInt;
        int totalGoalCount = userInfo["total_goal_count"].AsInt;

        string medalName;
        // The medal sprite is shown only when a medal name is found, but the sprite name is
        // assigned either way.
        m_seasonMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(userInfo["season_medal"].Asuint, out medalName));
        m_seasonMedal.spriteName = medalName;

        // An empty club name hides both the club label and its mark.
        if(((string.IsNullOrEmpty(userInfo["club_name"].Value)))) 
        {
            m_clubName.gameObject.SetActive(false);
            m_clubMark.gameObject.SetActive(false);
        }
        else
        {
            m_clubName.gameObject.SetActive(true);
            m_clubMark.gameObject.SetActive(true);
            m_clubName.text = userInfo["club_name"].Value;
            m_clubMark.spriteName = SpriteName.ClubMark(userInfo["mark"].AsInt);
        }
        
        var dataManager = Singleton<DataManager>.Instance;
		m_Country.spriteName = SpriteName.Country(userInfo["country_code"].Value);
		m_nickName.text = userInfo["nick_name"].Value;
        m_Level.text = userInfo["level"].AsInt.ToString();

		m_IdentifyCode = userInfo["identify_code"].Value;
        m_Identify_Code.text = string.Format("{0}\n{1}", Singleton<DataManager>.Instance.GetLanguage("my_code"), m_IdentifyCode);

		m_curPoint.text = userInfo["l_point"].AsInt.ToString();
		m_CurSelectCookieId = userInfo["cookie_id"].Asushort;


		// Draws are derived as total minus wins minus losses; 10 games with 6 wins and 3 losses
		// show 1 draw.
		m_GameCount.text = string.Format("{0} {1}   {2} {3}   {4} {5}   {6} {7}", totalCount, dataManager.GetLanguage("total_count"), 
		                                                                    winCount, dataManager.GetLanguage("win_count"), 
		                                                                    loseCount, dataManager.GetLanguage("lose_count"),
		                                 																				totalCount - winCount - loseCount, dataManager.GetLanguage("draw_count"));
		m_GoalCount.text = totalGoalCount.ToString();
		m_bestPoint.text = userInfo["max_l_point"].Value;

		m_DestructionCookie.text = userInfo["destruction_count"].AsInt.ToString();
		m_curCookies.text = string.Format("{0} / {1}", node["cookies_info"].Count, Singleton<DataManager>.Instance.CookieInfo.Count);
		
		// Win rate leaves draws out of the denominator: 6 / (6 + 3) * 100 gives "66.67%". The zero
		// check avoids dividing by zero.
		if(winCount + loseCount != 0)
		    m_WinRate.text = string.Format("{0}%",((float)winCount / (float)(winCount+loseCount) * 100f).ToString("N2"));
		else
		        m_WinRate.text = "0%";
		    
		// Goal average is taken over all games, draws included: 15 goals in 10 games gives "1.50".
		if(totalCount != 0)
		    m_GoalAve.text = ((float)totalGoalCount / (float)totalCount).ToString("N2");
		    else
		        m_GoalAve.text = "0";
		        
		        
		m_CurGrade = userInfo["l_grade"].AsInt;

		// The stadium name and ground sprite come from the league info for l_grade.
		var stadium = Singleton<DataManager>.Instance.GetLeagueInfo(m_CurGrade);
		m_StadiumName.text = Singleton<DataManager>.Instance.GetLanguage(stadium.name);
		m_StadiumSprite.spriteName = SpriteName.league_ground(stadium);

		SpriteName.SetProfile(m_PlayerPic, m_CurSelectCookieId);

        JSONNode cookies_info = node["cookies_info"];
        // Without cookie data, the first three best-cookie slots show the unknown sprite and the
        // method stops here.
        if (node["cookies_info"] == null)
        {
            for (int i = 0; i < 3; i++)
            {
                m_BestCookie[i].CookieSprite.spriteName = SpriteName.unknown_cookie;
                m_BestCookie[i].m_KnowCookie.SetActive(false);
            }
            return;
        }
        // Entries are matched to m_ItemList by position, not by cookie id, so cookies_info must
        // not hold more entries than the list built by Create.
        for (int i = 0; i < cookies_info.Count; i++)
        {
            m_ItemList[i].SetInfo( cookies_info[i] );
        }
        // Active profiles sort before inactive ones. Active profiles sort in descending order of
        // use count, then level, then rarity, then character name, because each result is negated.
        m_ItemList.Sort((CookieProfile a, CookieProfile b) =>
        {
            if (!a.m_isActive)
                return b.m_isActive ? 1 : 0;
            if (!b.m_isActive)
                return -1;
            CookieInfo aInfo = a.m_CookieInfo;
            CookieInfo bInfo = b.m_CookieInfo;
                
            var result = a.m_UseCount.CompareTo(b.m_UseCount);
            if (result == 0)
            {
                result = aInfo.level.CompareTo(bInfo.level);
                if (result == 0)
                {
                    result = aInfo.rarity.CompareTo(bInfo.rarity);
                    if (result == 0)
                    {
                        result = aInfo.char_Name.CompareTo(bInfo.char_Name);
                    }
                }
            }
            return result * -1;
        });
            
        // Fills up to three best-cookie slots. With fewer cookies, the remaining slots are left as
        // they were.
        for (int i = 0; i < 3 && i < cookies_info.Count; i++)
        {
            m_BestCookie[i].m_KnowCookie.SetActive(true);
            m_BestCookie[i].SetInfo(m_ItemList[i]);
        }
	}

    public override void ShowPanel(Action action)
    {
        Create();
        base.ShowPanel(action);
        
    }
    
	/// <summary>
	/// Updates the account-wide cookie id as well as this panel, and refreshes the stadium picture
	/// if that panel exists.
	/// </summary>
	public void ChangePicture(CookieInfo info)
	{
		AccountManager.cookie_id = info.id;

		m_CurSelectCookieId = info.id;
        m_PlayerPic.spriteName = SpriteName.cookie(info);
    	StadiumPanel sPanel = SingletonObject<UIManager>.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
    	if(sPanel)
		{
    		sPanel.SetStadiumPic(m_PlayerPic.spriteName);
		}
    }

	public void ChangeCountry(string countryCode)
	{
		m_Country.spriteName = SpriteName.Country(countryCode);
		StadiumPanel sPanel = SingletonObject<UIManager>.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
		if(sPanel)
		{
			sPanel.SetStadiumCountry();
		}
	}

	// 픽쳐 버튼 누르면..
	public void pressPicBtn(GameObject go)
	{
        // Only the owner's profile opens the picker; it receives the current selection and the
        // sorted profile list.
        if(AccountManager.identify_code.CompareTo(m_IdentifyCode) == 0)
        {
            ProfilePic panel = SingletonObject<UIManager>.Instance.OpenPanel<ProfilePic>(UIKey.popup_profile_pic);
			if(panel)
			{
				panel.ResetItem(m_CurSelectCookieId, m_ItemList);
			}
		}
	}

    protected override void PressCloseBtn(GameObject go)
    {
        // Saves the picture only for the player's own profile with a cookie actually chosen.
        if (AccountManager.identify_code.CompareTo(m_IdentifyCode) == 0 && m_CurSelectCookieId > 0)
        {
			Singleton<NetworkManager>.Instance.setProfileInfo(m_CurSelectCookieId);
        }

        EndPanel();
    }
}
