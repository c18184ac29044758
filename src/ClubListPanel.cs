/*
 * Lists clubs for browsing and searching. The data lives in DataManager.m_ClubList, a shared list
 * that SetInfo fills from server results and that the infinite scroll reads through GetClubItem.
 * ShowPanel calls Create first so the scroll callbacks are in place, and it defaults the region to
 * the device country code. Search sends a code search when the text starts with '#' and a name
 * search otherwise. Choosing a region in the region popup requests that region's list.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class ClubListPanel : BasePanel
{
	[SerializeField]
	UISprite m_RegionSprite;
	[SerializeField]
	GameObject m_SearchBtn;
	[SerializeField]
	GameObject m_RegionBtn;
	[SerializeField]
	UIInput m_InputText;
	[SerializeField]
	InfScrollView m_Scroll;
	[SerializeField]
	UILabel m_title;

	PopupButtons m_Buttons;
	/// <summary>
	/// Null means Create has not run yet. Create sets it to empty, and ShowPanel then replaces an
	/// empty value with the country code.
	/// </summary>
	string m_Region = null;

	/// <summary>
	/// Passed to getClubList as the list position; the shown code only ever sets it to 0.
	/// </summary>
	int m_CurViewClubIdx = 0;

	public static void UpdateClubListCommand(JSONNode node)
	{
		ClubListPanel panel = SingletonObject<UIManager>.Instance.CreatePanel<ClubListPanel>(UIKey.Club_list_Panel);
		if (panel)
			panel.SetInfo(node);
	}

	public void Create()
	{
		if (m_Region == null)
        {
            m_Region = string.Empty;
            m_CurViewClubIdx = 0;
        }

		m_Scroll.OnCreateItemObject = CreateClubItem;
		m_Scroll.OnGetItemInfo = GetClubItem;
		// Runs on every show, because ShowPanel calls Create.
		bool bSucessCreateScroll = m_Scroll.Init(null);
		if (bSucessCreateScroll == false)
		{
			Debug.Log("club List Scroll 생성 실패");
		}
	}
	void Start()
	{
		UIEventListener.OnClickEvent(m_SearchBtn, pressSearchBtn);
		UIEventListener.OnClickEvent(m_RegionBtn, pressChangeRegionBtn);
	}

	public override void ShowPanel(System.Action action)
	{
		Create();
		base.ShowPanel(action);
		m_InputText.defaultText = Singleton<DataManager>.Instance.GetLanguage("club_search");
		m_InputText.value = string.Empty;
		m_title.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("join_level_requirement"), StaticData.club_join_level);
		if (string.IsNullOrEmpty(m_Region)) m_Region = SingletonObject<SystemManager>.Instance.CountryCode;
		m_RegionSprite.spriteName = SpriteName.Country(m_Region);
    }

	public void SetInfo(JSONNode node)
	{
		
		System.Collections.Generic.List<ClubItemInfo> list = Singleton<DataManager>.Instance.m_ClubList;
		
		int dataCount = 0;
		int listCount = list.Count;

		// A null node shows the "search_value_none" notice and counts as zero clubs, so the scroll
		// opens empty.
		if (node != null)
			dataCount = node.Count;
		else
			SingletonObject<UIManager>.Instance.OpenNoticePopupPanel("search_value_none");

		// Fills at most the list's capacity; any extra results are dropped.
		for (int i = 0; i < dataCount && i < listCount; ++i)
			list[i].SetInfo(node[i]);
		for (int i = dataCount; i < listCount - dataCount; ++i)
			list[i].SetInfo(null);
		

		//스크롤 초기화
		m_Scroll.OpenScroll(0, dataCount);
	}

	/// 클럽검색 팝업을 닫을때사용합니다. 스크롤 초기화
	public void ResetList()
	{
		// Clears every entry and opens the scroll with no items.
		System.Collections.Generic.List<ClubItemInfo> list = Singleton<DataManager>.Instance.m_ClubList;
		for (int i = 0; i < list.Count; ++i)
			list[i].SetInfo(null);
		//스크롤 초기화
		m_Scroll.OpenScroll(0, 0);
	}

	GameObject CreateClubItem()
	{
		GameObject item = SingletonObject<UIManager>.Instance.InstantiateItem("Club_info");
		return item;
	}

	/// <summary>
	/// Returns the entry at the index, or null past the end. There is no active check here, so
	/// cleared entries are still returned.
	/// </summary>
	object GetClubItem(int index)
	{
		object item = null;
		System.Collections.Generic.List<ClubItemInfo> list = Singleton<DataManager>.Instance.m_ClubList;
		if (list.Count <= index)
			return item;

		item = list[index];
		return item;
	}


	void pressSearchBtn(GameObject go)
	{
		// Empty input only shows a notice. A leading '#' selects code search and is stripped
		// before sending, so "#AB12" sends "AB12".
		if (string.IsNullOrEmpty(m_InputText.value))
		{
			SingletonObject<UIManager>.Instance.OpenNoticePopupPanel("STATUS_STRING_VALUE_IS_NULL");
			return;
		}
		// 0번째의 글자가 #인지 탐색
		if (m_InputText.value[0].CompareTo('#') == 0)
		{
			// 코드검색
			Singleton<NetworkManager>.Instance.searchClubCode(m_InputText.value.Remove(0, 1));
		}
		else
		{
			// 이름검색
			Singleton<NetworkManager>.Instance.searchClubName(m_InputText.value);
		}
	}

	void pressChangeRegionBtn(GameObject go)
	{
		// The region popup receives the current region and SetSearchRegion as its completion
		// callback.
		PopupRegion panel = SingletonObject<UIManager>.Instance.CreatePanel<PopupRegion>(UIKey.popup_region);
		if (panel)
			panel.SetInfo(m_Region, SetSearchRegion);
	}
	void SetSearchRegion()
	{
		// Reads the chosen country back from the region popup, updates the flag sprite, and
		// requests that region's list starting at m_CurViewClubIdx.
		PopupRegion panel = SingletonObject<UIManager>.Instance.GetPanel<PopupRegion>(UIKey.popup_region);
		m_Region = panel.m_SelectCountryName;
		m_RegionSprite.spriteName = SpriteName.Country(panel.m_SelectCountryName);
		Singleton<NetworkManager>.Instance.getClubList(m_Region, m_CurViewClubIdx);
	}
}
