using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 친구 추가 팝업
/// </summary>
public class AddFriendsPopupPanel : BasePanel
{
    /// <summary> 닉네임으로 검색 Input </summary>
    [SerializeField]
    private UIInput m_NicknameInput;
    /// <summary> 고유번호로 검색 Input </summary>
    [SerializeField]
    private UIInput m_CodeNumberInput;

    /// <summary> 닉네임으로 검색 버튼 </summary>
    [SerializeField]
    private GameObject m_NickSearchBtn;
    /// <summary> 고유번호로 검색 버튼 </summary>
    [SerializeField]
    private GameObject m_CodeSearchBtn;

    /// <summary> 패널 닫기 버튼 </summary>
    [SerializeField]
    private GameObject m_CloseBtn;

    /// <summary> 내 고유번호 </summary>
    [SerializeField]
    private UILabel m_MyCodeLabel;

    /// <summary> 스크롤 뷰 </summary>
    [SerializeField]
    private UIScrollView m_ScrollView;

    /// <summary> 무한 스크롤 컴포넌트 </summary>
    [SerializeField]
    private InfScrollView m_InfScrollView;

    /// <summary> 친구 정보 리스트 </summary>
    private List<friendInfo> m_FriendInfoList;
    /// <summary> 친구 아이템 리스트 </summary>
    private List<FriendItem> m_FriendItemList;

    /// <summary> 팝업 버튼 메뉴 </summary>
    private PopupButtons m_PopupButtons;

    private void Awake()
    {
        // Any click on the panel background closes the open friend popup menu.
        UIEventListener.OnClickEvent(gameObject, PressPopupBtnOff);

        m_FriendItemList = new List<FriendItem>();
        m_FriendInfoList = new List<friendInfo>();

        UIEventListener.OnClickEvent(m_CloseBtn, PressCloseBtn);
        UIEventListener.OnClickEvent(m_NickSearchBtn, PressNickSearchBtn);
        UIEventListener.OnClickEvent(m_CodeSearchBtn, PressCodeSearchBtn);

        GameObject popup = SingletonObject<UIManager>.Instance.InstantiateItem("popup_buttons");
        popup.transform.parent = transform;
        popup.SetActive(true);
        m_PopupButtons = popup.GetComponent<PopupButtons>();
        m_PopupButtons.AddButton(ButtonItem.ButtonColor.btn_yellow);
        m_PopupButtons.AddButton(ButtonItem.ButtonColor.btn_green);
        m_PopupButtons.ScrollWidth = 220;
        m_PopupButtons.ScrollHeight = 350;
        m_PopupButtons.ItemHeight = 45;

        m_InfScrollView.OnGetItemInfo = OnGetItemInfo;
        m_InfScrollView.OnCreateItemObject = OnCreateItemObject;
        if (m_InfScrollView.Init(InitFriendItem) == false)
        {
            // If Init fails the scroll view is dropped, and SetFriendInfo then only logs an error.
            m_InfScrollView = null;
        }

        m_MyCodeLabel.text = AccountManager.identify_code;
    }

    /// <summary>
    /// 패널 정보 표시를 표시한다.
    /// </summary>
    public override void ShowPanel(System.Action action)
    {
        base.ShowPanel(null);
        // The popup is turned on so its button labels can be set, then turned off again until a
        // friend item opens it.
        m_PopupButtons.SetActive(true);

        m_PopupButtons.SetButtonText(0, "profile");
        m_PopupButtons.SetButtonText(1, "request");

        m_PopupButtons.SetActive(false);

        SearchFriend();

        m_NicknameInput.defaultText = Singleton<DataManager>.Instance.GetLanguage("nick_name");
        m_CodeNumberInput.defaultText = Singleton<DataManager>.Instance.GetLanguage("identify_code");
        m_NicknameInput.value = string.Empty;
        m_CodeNumberInput.value = string.Empty;
    }

    /// <summary>
    /// 친구 리스트를 요청한다.
    /// </summary>
    private void SearchFriend()
    {
        Singleton<NetworkManager>.Instance.getRandomeFriendList();
    }

    /// <summary>
    /// 서버에서 받은 친구 정보를 친구 리스트에 설정한다.
    /// </summary>
    /// <param name="node">서버에서 받은 친구 리스트 정보</param>
    public void SetFriendInfo(JSONNode node)
    {
        // This shows at most 5 friends and treats the last node as not a friend entry; for
        // example, 4 nodes give 3 friends and 9 nodes give 5.
        int count = (node.Count - 1 > 5 ? 5 : node.Count - 1);
        m_FriendInfoList.Clear();
        for (int i = 0; i < count; i++)
        {
            friendInfo info = new friendInfo(node[i]);
            m_FriendInfoList.Add(info);
        }

        // 무한 스크롤 갱신
        if (m_InfScrollView)
        {
            m_InfScrollView.OpenScroll(0, count);
        }
        else
        {
            Debug.LogError("Scroll이 없습니다.");
        }
    }

    /// <summary>
    /// 무한 스크롤 컴포넌트 실행
    /// </summary>
    /// <param name="index">인덱스</param>
    /// <returns>표시할 친구 리스트 정보</returns>
    private object OnGetItemInfo(int index)
    {
        if (index < m_FriendInfoList.Count)
        {
            return m_FriendInfoList[index];
        }
        return null;
    }

    /// <summary>
    /// 무한 스크롤 컴포넌트의 Item을 생성할 때
    /// </summary>
    /// <returns>생성된 Item 오브젝트</returns>
    private GameObject OnCreateItemObject()
    {
        GameObject item = SingletonObject<UIManager>.Instance.InstantiateItem("friends_info");
        return item;
    }

    /// <summary>
    /// 무한 스크롤 컴포넌트에 정보를 설정할 때
    /// </summary>
    /// <param name="go">Item 오브젝트</param>
    private void InitFriendItem(GameObject go)
    {
        FriendItem item = go.GetComponent<FriendItem>();
        item.SetButtons(FriendItem.ItemType.RecommendFriend, m_PopupButtons);
        item.gameObject.AddComponent<UIDragScrollView>().scrollView = m_ScrollView;
    }

    /// <summary>
    /// After a friend request finishes, the popup is closed and a new random list is requested.
    /// </summary>
    public void FinishRequset(JSONNode node)
    {
        m_PopupButtons.SetActive(false);
        SearchFriend();
    }

    /// <summary>
    /// 닫기 버튼을 눌렀을 경우
    /// </summary>
    /// <param name="go">버튼 오브젝트</param>
    private void PressCloseBtn(GameObject go)
    {
        m_PopupButtons.SetActive(false);
        EndPanel();
    }

    /// <summary>
    /// 닉네임 검색 버튼을 눌렀을 경우
    /// </summary>
    /// <param name="go">버튼 오브젝트</param>
    private void PressNickSearchBtn(GameObject go)
    {
        // Input made only of whitespace is rejected too, but the value sent to the server is not
        // trimmed.
        if (string.IsNullOrEmpty(m_NicknameInput.value) || string.IsNullOrEmpty(m_NicknameInput.value.Trim()))
        {
            SingletonObject<SystemManager>.Instance.CallErrorMessage(ErrorType.STATUS_STRING_VALUE_IS_NULL);
            return;
        }
        Singleton<NetworkManager>.Instance.searchNickFriend(m_NicknameInput.value);
    }

    /// <summary>
    /// 코드 검색 버튼을 눌렀을 경우
    /// </summary>
    /// <param name="go">버튼 오브젝트</param>
    private void PressCodeSearchBtn(GameObject go)
    {
        if (string.IsNullOrEmpty(m_CodeNumberInput.value) || string.IsNullOrEmpty(m_CodeNumberInput.value.Trim()))
        {
            SingletonObject<SystemManager>.Instance.CallErrorMessage(ErrorType.STATUS_STRING_VALUE_IS_NULL);
            return;
        }

        Singleton<NetworkManager>.Instance.searchCodeFriend(m_CodeNumberInput.value);
    }

    /// <summary>
    /// 팝업 메뉴를 닫을 때 실행
    /// </summary>
    private void PressPopupBtnOff(GameObject go)
    {
        m_PopupButtons.SetActive(false);
    }
}
