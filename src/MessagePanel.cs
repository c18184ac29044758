/*
 * Drives the friend-request message screen, which has a received-requests tab and a sent-requests
 * tab. Each tab keeps a list of friendInfo that it fills from a JSON node and feeds on demand to
 * an InfScrollView. Each row it creates gets a shared PopupButtons menu. Switching tabs or
 * finishing a single action asks NetworkManager for that tab's list again. The bulk actions
 * (accept, reject or cancel all) go through a confirmation popup, and their completion handlers
 * reset the list and the wait label to zero. m_IsReceiveList records which tab was last filled, so
 * ShowPanel can reopen the same tab.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// MessagePanel.
/// </summary>
public class MessagePanel : BasePanel
{
	[SerializeField]
	private GameObject m_ReceivePanel;
	[SerializeField]
	private GameObject m_RequestPanel;

	[SerializeField]
	private GameObject m_ReceiveBtn;
	[SerializeField]
	private GameObject m_SendBtn;
	[SerializeField]
	private GameObject m_AcceptAllBtn;
	[SerializeField]
	private GameObject m_DeclineAllBtn;
	[SerializeField]
	private GameObject m_CancelAllBtn;

	[SerializeField]
	private UIScrollView m_ReceiveScrollView;
	[SerializeField]
	private UIScrollView m_RequestScrollView;

	[SerializeField]
	private InfScrollView m_ReceiveInfScrollView;
	[SerializeField]
	private InfScrollView m_RequestInfScrollView;

	[SerializeField]
	private UILabel m_WiatCountLabel;

	private PopupButtons m_ReceivePopupButtons;
	private PopupButtons m_RequestPopupButtons;

	private List<friendInfo> m_ReceiveFriendInfoList;
	private List<friendInfo> m_RequestFriendInfoList;
	
	private List<FriendItem> m_ReceiveFriendItemList;
	private List<FriendItem> m_RequestFriendItemList;

	/// <summary>
	/// Set by SetReceiveFriendItems and SetRequestFriendItems; ShowPanel reads it to pick the tab
	/// to reopen.
	/// </summary>
	private bool m_IsReceiveList;
	/// <summary>
	/// Cached entry counts that BtnEvent checks, so the bulk buttons show a "not_list" notice
	/// instead of a confirmation when the tab is empty.
	/// </summary>
	private int m_ReceiveFriendCount;
	private int m_RequestFriendCount; 

	private void Awake()
	{
		m_ReceiveFriendItemList = new List<FriendItem>();
		m_RequestFriendItemList = new List<FriendItem>();

		m_ReceiveFriendInfoList = new List<friendInfo>();
		m_RequestFriendInfoList = new List<friendInfo>();

		// A click anywhere on the panel's own object hides both popup menus.
		UIEventListener.OnClickEvent(gameObject, PressPopupBtnOff);

		UIEventListener.OnClickEvent(m_ReceiveBtn, PressRecieveListBtn);
		UIEventListener.OnClickEvent(m_SendBtn, PressRequestListBtn);
		
		UIEventListener.OnClickEvent(m_AcceptAllBtn, PressAcceptAllBtn);
		UIEventListener.OnClickEvent(m_DeclineAllBtn, PressDeclineAllBtn);
		UIEventListener.OnClickEvent(m_CancelAllBtn, PressCancelAllBtn);

		// The popup object is activated only while its buttons are added and is then deactivated,
		// so it starts hidden. The three receive buttons line up with indices 0 to 2 in
		// ShowPanel's SetButtonText calls.
		GameObject go = UIManager.Instance.InstantiateItem("popup_buttons");
		go.transform.parent = m_ReceivePanel.transform;
		go.SetActive(true);
		m_ReceivePopupButtons = go.GetComponent<PopupButtons>();
		m_ReceivePopupButtons.AddButton(ButtonItem.ButtonColor.btn_yellow);
		m_ReceivePopupButtons.AddButton(ButtonItem.ButtonColor.btn_green);
		m_ReceivePopupButtons.AddButton(ButtonItem.ButtonColor.btn_red);
		go.SetActive(false);

		// The request menu gets two buttons, matching indices 0 and 1 set in ShowPanel.
		GameObject go2 = UIManager.Instance.InstantiateItem("popup_buttons");
		go2.transform.parent = m_RequestPanel.transform;
		go2.SetActive(true);
		m_RequestPopupButtons = go2.GetComponent<PopupButtons>();
		m_RequestPopupButtons.AddButton(ButtonItem.ButtonColor.btn_yellow);
		m_RequestPopupButtons.AddButton(ButtonItem.ButtonColor.btn_red);
		go2.SetActive(false);


		m_ReceiveInfScrollView.OnGetItemInfo = OnGetReceiveItemInfo;
		m_ReceiveInfScrollView.OnCreateItemObject = OnCreateReceiveItemObject;
		
		// When Init fails the scroll view reference is dropped. Later code checks for null and
		// either logs an error or skips the scroll refresh.
		if (false == m_ReceiveInfScrollView.Init(InitReceiveFriendItem))
		{
			m_ReceiveInfScrollView = null;
		}

		m_RequestInfScrollView.OnGetItemInfo = OnGetRequestItemInfo;
		m_RequestInfScrollView.OnCreateItemObject = OnCreateRequestItemObject;
		
		if (false == m_RequestInfScrollView.Init(InitRequestFriendItem))
		{
			m_RequestInfScrollView = null;
		}

		m_IsReceiveList = true;
	}

	public override void ShowPanel(System.Action action)
	{
		// The caller's action is not forwarded; base.ShowPanel always receives null.
		base.ShowPanel(null);

		m_ReceivePanel.SetActive(true);
		m_RequestPanel.SetActive(false);

		m_ReceivePopupButtons.SetButtonText(0, "profile");
		m_ReceivePopupButtons.SetButtonText(1, "accept");
		m_ReceivePopupButtons.SetButtonText(2, "reject");

		m_RequestPopupButtons.SetButtonText(0, "profile");
		m_RequestPopupButtons.SetButtonText(1, "request_cancel");

		m_ReceivePopupButtons.ScrollWidth = 250f;
		m_RequestPopupButtons.ScrollWidth = 250f;

		m_ReceivePopupButtons.ScrollHeight = 200f;
		m_RequestPopupButtons.ScrollHeight = 200f;

		m_ReceivePopupButtons.ItemHeight = 50f;
		m_RequestPopupButtons.ItemHeight = 50f;

		m_ReceivePopupButtons.SetActive(false);
		m_RequestPopupButtons.SetActive(false);

		// Reopening goes through the tab button handlers, so the visible list is fetched again
		// from the network rather than reused.
		if (m_IsReceiveList)
		{
			PressRecieveListBtn(null);
		}
		else
		{
			PressRequestListBtn(null);
		}
	}

	public void SetReceiveFriendItems(JSONNode node)
	{
		m_IsReceiveList = true;
		m_ReceiveFriendInfoList.Clear();

		// Every element of node becomes one row; an empty node opens the scroll with zero items
		// and the label shows 0.
		for (int i = 0; i < node.Count; ++i)
		{
			m_ReceiveFriendInfoList.Add(new friendInfo(node[i]));
		}
		

		m_ReceiveFriendCount = node.Count;

		if (m_ReceiveInfScrollView != null)
		{
			m_ReceiveInfScrollView.OpenScroll(0, node.Count, 0f);
		}
		else
		{
			Debug.LogError("Scroll이 없습니다.");
		}

		SetWaitCountLabel(node.Count);
	}

	public void SetRequestFriendItems(JSONNode node)
	{
		m_IsReceiveList = false;

		m_RequestFriendInfoList.Clear();

		// Only the first node.Count - 1 elements are turned into rows. With a node of 5 elements,
		// 4 rows are listed, and both m_RequestFriendCount and the label get 4.
		for (int i = 0; i < node.Count - 1; ++i)
		{
			m_RequestFriendInfoList.Add(new friendInfo(node[i]));
		}
		
		m_RequestFriendCount = node.Count - 1;

		if (m_RequestInfScrollView != null)
		{
			m_RequestInfScrollView.OpenScroll(0, node.Count - 1, 0f);
		}
		else
		{
			Debug.LogError("Scroll이 없습니다.");
		}
		
		SetWaitCountLabel(node.Count - 1);
	}


	/// <summary>
	/// Item source for the receive scroll; an index past the end of the list yields null.
	/// </summary>
	private object OnGetReceiveItemInfo(int index)
	{
		if (index < m_ReceiveFriendInfoList.Count)
		{
			return m_ReceiveFriendInfoList[index];
		}

		return null;
	}

	private GameObject OnCreateReceiveItemObject()
	{
		GameObject go = UIManager.Instance.InstantiateItem("friends_info");

		return go;
	}
	
	/// <summary>
	/// Each created row is bound to the shared receive menu and made draggable within the receive
	/// UIScrollView.
	/// </summary>
	private void InitReceiveFriendItem(GameObject _item)
	{
		FriendItem fi = _item.GetComponent<FriendItem>();
		fi.SetButtons(FriendItem.ItemType.ReceiveFrined, m_ReceivePopupButtons);

		fi.gameObject.AddComponent<UIDragScrollView>().scrollView = m_ReceiveScrollView;
	}

	private object OnGetRequestItemInfo(int index)
	{
		if (index < m_RequestFriendInfoList.Count)
		{
			return m_RequestFriendInfoList[index];
		}
		
		return null;
	}
	
	private GameObject OnCreateRequestItemObject()
	{
		GameObject go = UIManager.Instance.InstantiateItem("friends_info");
		
		return go;
	}

	private void InitRequestFriendItem(GameObject _item)
	{
		FriendItem fi = _item.GetComponent<FriendItem>();
		fi.SetButtons(FriendItem.ItemType.RequestFriend, m_RequestPopupButtons);

		fi.gameObject.AddComponent<UIDragScrollView>().scrollView = m_RequestScrollView;
	}

	private void SetWaitCountLabel(int count)
	{
		// The localized "wait_accept" format receives count as {0} and the fixed value 30 as {1}.
		m_WiatCountLabel.text = string.Format(DataManager.Instance.GetLanguage("wait_accept"), count, 30);
	}
	
	/// <summary>
	/// The notice reads the nickname from the static FriendItem.CurFriendInfo, so it names
	/// whichever row last set that value. The receive list is then fetched again so the accepted
	/// entry is refreshed.
	/// </summary>
	public void FinishAccept()
	{
		PopupBase noticePopup = UIManager.Instance.OpenPanel<PopupBase>(UIKey.popup_notice, null);
		
		if (noticePopup != null)
		{
			noticePopup.SetText(Utility.GetStringFormat("accept_request", FriendItem.CurFriendInfo.nickname));
		}

		// Both panels' counters are incremented with the same arguments on accept and on reject.
		LobbyPanel.IncrementNewCountCommand(1);
		SocialPanel.IncrementNewCountCommand(1);

		m_ReceivePopupButtons.SetActive(false);

		NetworkManager.Instance.getReceiveFriendList();
	}

	public void FinishReject()
	{
		PopupBase noticePopup = UIManager.Instance.OpenPanel<PopupBase>(UIKey.popup_notice, null);
		
		if (noticePopup != null)
		{
			noticePopup.SetText(Utility.GetStringFormat("reject_request", FriendItem.CurFriendInfo.nickname));
		}
		
		LobbyPanel.IncrementNewCountCommand(1);
		SocialPanel.IncrementNewCountCommand(1);

		m_ReceivePopupButtons.SetActive(false);

		NetworkManager.Instance.getReceiveFriendList();
	}

	public void FinishRequestCancel()
	{
		PopupBase noticePopup = UIManager.Instance.OpenPanel<PopupBase>(UIKey.popup_notice, null);
		
		if (noticePopup != null)
		{
			noticePopup.SetText(DataManager.Instance.GetLanguage("cancel_request_finish"));
		}
		
		m_RequestPopupButtons.SetActive(false);

		NetworkManager.Instance.getRequestFriendList();
	}


	/// <summary>
	/// Unlike the single-item handlers, the bulk handlers do not fetch again; they clear the local
	/// view and set the counters through SetNewCountCommand(1, 0).
	/// </summary>
	public void FinishAcceptAll()
	{
		PopupBase noticePopup = UIManager.Instance.OpenPanel<PopupBase>(UIKey.popup_notice, null);
		
		if (noticePopup != null)
		{
			noticePopup.SetText(DataManager.Instance.GetLanguage("accept_request_all_finish"));
		}
		
		ClearReceiveFriendItemList();

		LobbyPanel.SetNewCountCommand(1, 0);
		SocialPanel.SetNewCountCommand(1, 0);
	}

	public void FinishRejectAll()
	{
		UIManager.Instance.OpenNoticePopupPanel("reject_request_all_finish");

		ClearReceiveFriendItemList();

		LobbyPanel.SetNewCountCommand(1, 0);
		SocialPanel.SetNewCountCommand(1, 0);
	}

	public void FinishRequestCancelAll()
	{
		UIManager.Instance.OpenNoticePopupPanel("cancel_request_all_finish");

		ClearRequestFriendItemList();
	}

	/// <summary>
	/// Resets the wait label to 0 and reopens the receive scroll with zero items. The friendInfo
	/// list is left as it is.
	/// </summary>
	private void ClearReceiveFriendItemList()
	{
		m_ReceiveFriendItemList.Clear();

		SetWaitCountLabel(0);

		if (m_ReceiveInfScrollView != null)
		{
			m_ReceiveInfScrollView.OpenScroll(0, 0, 0f);
		}
	}

	private void ClearRequestFriendItemList()
	{
		m_RequestFriendItemList.Clear();
		
		SetWaitCountLabel(0);

		if (m_RequestInfScrollView != null)
		{
			m_RequestInfScrollView.OpenScroll(0, 0, 0f);
		}
	}

	private void PressRecieveListBtn(GameObject go)
	{
		m_ReceivePanel.SetActive(true);
		m_RequestPanel.SetActive(false);
		
		NetworkManager.Instance.getReceiveFriendList();
	}

	private void PressRequestListBtn(GameObject go)
	{
		m_ReceivePanel.SetActive(false);
		m_RequestPanel.SetActive(true);

		NetworkManager.Instance.getRequestFriendList();
	}

	private void PressAcceptAllBtn(GameObject go)
	{
		// The lobby counter call runs whether BtnEvent opened a confirmation or returned early on
		// an empty list.
		BtnEvent(m_ReceiveFriendCount, m_ReceivePopupButtons, "accept_request_all", NetworkManager.Instance.acceptAllFriend);
		
		LobbyPanel.SetNewCountCommand(1);
	}
	
	private void PressDeclineAllBtn(GameObject go)
	{
		BtnEvent(m_ReceiveFriendCount, m_ReceivePopupButtons, "reject_request_all", NetworkManager.Instance.rejectAllFriend);

		LobbyPanel.SetNewCountCommand(1);
	}
	
	private void PressCancelAllBtn(GameObject go)
	{
		BtnEvent(m_RequestFriendCount, m_RequestPopupButtons, "cancel_request_all", NetworkManager.Instance.requestCancelAllFriend);
	}

	/// <summary>
	/// With count 0 it only shows a notice. Otherwise it hides the given menu and opens the yes/no
	/// popup, passing end_action as that popup's action and setting the text from message_key.
	/// </summary>
	private void BtnEvent(int count, PopupButtons deacvie_object, string message_key, System.Action end_action)
	{
		if (0 == count)
		{
			PopupBase popupBase = UIManager.Instance.OpenPanel<PopupBase>(UIKey.popup_notice, null);
			
			if (popupBase != null)
			{
				popupBase.SetText(DataManager.Instance.GetLanguage("not_list"));
			}

			return;
		}

		deacvie_object.SetActive(false);
		
		NoticeYesNoPopupPanel popup = UIManager.Instance.OpenPanel<NoticeYesNoPopupPanel>(UIKey.popup_notice_yn, end_action);
		
		if (popup != null)
		{
			popup.SetText(DataManager.Instance.GetLanguage(message_key));
		}
	}

	private void PressPopupBtnOff(GameObject go)
	{
		m_ReceivePopupButtons.SetActive(false);
		m_RequestPopupButtons.SetActive(false);
	}
}
