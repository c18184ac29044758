/*
 * Runs the picker for the profile-picture cookie and the country. ShowPanel calls Create, which
 * puts one hidden CookiePicture per data-table cookie under the first scroll view and one Country
 * item per country code under the second. ShowPanel then takes the account's cookie id and checks
 * the system country. ResetItem reveals and places the cookies from ProfilePanel's list. OK pushes
 * the chosen cookie to ProfilePanel and RankingPanel and the chosen country to ProfilePanel, then
 * closes. EndPanel clears the country check mark.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ProfilePic : PopupBase 
{
	[SerializeField]
	private UIScrollView m_Scrollview = null;

	[SerializeField]
	private UIScrollView m_Scrollview2 = null;

	[SerializeField]
	private GameObject m_OkBtn = null;
	
	[SerializeField]
	private UISprite m_PickCookie = null;

	[SerializeField]
	private UISprite m_Country = null;

	[SerializeField]
	private UISprite m_seasonMedal = null;

	private ProfilePanel m_ProfilePanel = null;
	
	/// <summary>
	/// Zero means no cookie picked; ResetItem then shows the "img_profile" sprite in the preview.
	/// </summary>
	private UInt16 m_SelectCookieId = 0;
	private int m_DrawCookie = 0;
	
	private Country m_SelectCountry = null;
	private Dictionary<int, CookiePicture> m_ItemList = null;
	private Dictionary<string, Country> m_countryList = null;

	private void Awake()
	{
		m_SelectCookieId = 0;
		m_DrawCookie = 0;
	}

    protected override void Start()
    {
        base.Start();
        UIEventListener.OnClickEvent(m_OkBtn, OnPressOk);
	}

	public void Create()
    {
    	string[] countryList = Singleton<DataManager>.Instance.m_CountryList;
        // ProfilePanel is looked up by name and receives the picture and country changes on OK.
        m_ProfilePanel = SingletonObject<UIManager>.Instance.GetPanel("popup_profile") as ProfilePanel;
		m_ItemList = new Dictionary<int, CookiePicture>();

		string medalName;
		m_seasonMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(AccountManager.season_medal, out medalName));
		m_seasonMedal.spriteName = medalName;

		Dictionary<ushort, Dictionary<int, CookieInfo>> cookieDic = Singleton<DataManager>.Instance.CookieInfo;
		foreach(var item in cookieDic)
		{
			UInt16 cookieId = item.Key;
			GameObject newObj = SingletonObject<UIManager>.Instance.InstantiateItem("cookie_picture");
			Utility.RemoveCloneByName(newObj);
			Utility.MoveChildObject(m_Scrollview.transform, newObj.transform, true, true);
			
			// Pictures start hidden; ResetItem activates only the ones for active profiles.
			newObj.SetActive(false);
			newObj.GetComponent<UIDragScrollView>().scrollView = m_Scrollview;
			
			var item_script = newObj.GetComponent<CookiePicture>();
			
			// Objects without a CookiePicture stay in the scroll view but are not tracked.
			if (item_script == null)
				continue;
			
			item_script.Init(cookieId);
			item_script.m_ProfilePic = this;
			m_ItemList.Add(cookieId, item_script);
		}

		m_countryList = new Dictionary<string, Country>();
		for(int i = 0; i < countryList.Length; i++)
		{
			GameObject newObj = SingletonObject<UIManager>.Instance.InstantiateItem("country");
			Utility.RemoveCloneByName(newObj);
			Utility.MoveChildObject(m_Scrollview2.transform, newObj.transform, true, true);
			newObj.SetActive(true);

			newObj.name = countryList[i];
			// Countries are laid out 150 units apart from x = -230, so the third (i = 2) sits at x
			// = 70.
			newObj.transform.localPosition = new Vector3(-230 + 150 * i, 0,0);

			newObj.GetComponent<UIDragScrollView>().scrollView = m_Scrollview2;

			Country item_script = newObj.GetComponent<Country>();
			if(item_script)
			{
				item_script.SetInfo(countryList[i]);
			}
			else
			{
				Debug.LogError("국가에 country Script가 없음.");
			}
			UIEventListener.OnClickEvent(newObj, OnPressCountry);
			// Keys are country codes, matching newObj.name, which OnPressCountry uses for lookup.
			m_countryList.Add(countryList[i], item_script);
		}
	}

	public override void ShowPanel (Action action)
	{
		Create();
		base.ShowPanel (action);
		m_SelectCookieId = AccountManager.cookie_id;
		initCountry();
	}

	private void initCountry()
	{
		// The preview flag follows the system country even when no item exists for it; the check
		// mark is set only if one does.
		m_Country.spriteName = SpriteName.Country (SingletonObject<SystemManager>.Instance.CountryCode);
		Country country;
		if(m_countryList.TryGetValue(SingletonObject<SystemManager>.Instance.CountryCode,  out country) == false)
			return;
		country.SetCheckMark(true);
		m_SelectCountry = country;
	}

	public void ResetItem(UInt16 select, List<CookieProfile> ItemList)
	{
		m_SelectCookieId = select;
		// ProfilePanel sorts active profiles first, so they occupy consecutive indices from 0 and
		// their pictures sit 150 units apart from x = -230.
		for(int i = 0; i < ItemList.Count; i++)
		{
			if(ItemList[i].m_isActive)
			{
				CookieInfo info = ItemList[i].m_CookieInfo;
				// Every active cookie id must have a picture from Create, or the indexer throws.
				CookiePicture item_script = m_ItemList[info.id];
				item_script.transform.localPosition = new Vector3(-230 + 150 * i, 0,0);

				m_ItemList[info.id].SetActive(true);
                m_ItemList[info.id].SetValue( false );

			}
		}

		if(select != 0)
		{
			// A non-zero selection must also exist in m_ItemList; its sprite is copied into the
			// preview.
			m_PickCookie.spriteName = m_ItemList[select].m_CookieSprite.spriteName;
			m_ItemList[select].SetValue(true);
		}
		else
		{
			m_PickCookie.spriteName = "img_profile";
		}
	}

	public void ChangePicture(UInt16 id)
	{
		CookiePicture item_script;
		// Clears the marker on the previous selection before recording the new id and copying its
		// sprite into the preview.
		if(m_ItemList.TryGetValue(m_SelectCookieId, out item_script))
		{
			item_script.SetValue(false);
		}
		
		m_SelectCookieId = id;
		m_PickCookie.spriteName = m_ItemList[id].m_CookieSprite.spriteName;
	}

	protected override void PressCloseBtn(GameObject go)
	{
		CookiePicture item_script;
		// Cancelling clears the highlight on the current selection.
		if(m_ItemList.TryGetValue(m_SelectCookieId, out item_script))
		{
			item_script.SetValue(false);
		} 
		base.PressCloseBtn(go);
	}

	public void OnPressOk(GameObject go)
	{
		CookiePicture item_script = null;
		// The cookie is applied only if the selected id maps to a picture, and the country only if
		// one is selected.
		if(m_ItemList.TryGetValue(m_SelectCookieId, out item_script))
		{
			m_ProfilePanel.ChangePicture(item_script.m_CookieInfo);
	 		
			RankingPanel panel = SingletonObject<UIManager>.Instance.GetPanel<RankingPanel>(UIKey.popup_ranking);
			if(panel)
			{
				panel.ChangePicture(m_SelectCookieId);
			}
		}

		if(m_SelectCountry)
		{
			m_SelectCountry.Complete();
			m_ProfilePanel.ChangeCountry(m_SelectCountry.m_CountryCode);
		}

		EndPanel();
	}

	public override void EndPanel ()
	{
		if(m_SelectCountry)
		{
			m_SelectCountry.SetCheckMark (false);
		}
		base.EndPanel ();
	}

	public void OnPressCountry(GameObject go)
	{
		Country country;
		// The clicked object's name is its country code, set in Create.
		if(m_countryList.TryGetValue(go.name, out country) == false)
			return;

		if(m_SelectCountry)
		{
			m_SelectCountry.SetCheckMark(false);
		}
		m_Country.spriteName = SpriteName.Country (go.name);
		country.SetCheckMark (true);
		m_SelectCountry = country;
	}
}
