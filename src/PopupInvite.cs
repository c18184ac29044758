/*
 * Shows an invite popup that searches for a user by nickname or by code and displays the user
 * found. Awake builds a strip with two buttons and hands it to the found-user item. Start hooks
 * the two search buttons, which send the typed text to NetworkManager. The reply comes in through
 * the static SetFindUserItemCommand, which finds the open panel and fills the item from the
 * reply's first element. ShowPanel hides that item and clears both inputs each time the popup
 * opens.
 */
using UnityEngine;
using System;

public class PopupInvite : PopupBase
{
    public enum BtnType
    {
        Profile,        // 프로필 확인
        Invite,         // 초대
    }

    [SerializeField]
    private GameObject m_SearchNickBtn;
    [SerializeField]
    private GameObject m_SearchCodeBtn;

    [SerializeField]
    private UIInput m_Nick;
    [SerializeField]
    private UIInput m_Code;

    [SerializeField]
    private FriendItem m_FindUserItem;  //유저창

    private PopupButtons m_PopupBtn;       //프로필, 초대 하기 버튼들
    private friendInfo m_FindUserInfo;

    /// <summary>
    /// Static entry point for a search reply. If UIManager returns no live popup_invite panel, the
    /// reply is dropped.
    /// </summary>
    public static void SetFindUserItemCommand(SimpleJSON.JSONNode node)
    {
        PopupInvite popup = SingletonObject<UIManager>.Instance.GetPanel<PopupInvite>(UIKey.popup_invite);
        if (popup)
        {
            popup.SetFindUserItem(node);
        }
    }

    void Awake()
    {
        // The strip is active only while it is moved under this popup and configured. It is
        // deactivated again at the end of Awake.
        GameObject btnObj = SingletonObject<UIManager>.Instance.InstantiateItem("popup_buttons");
        btnObj.SetActive(true);

        m_PopupBtn = btnObj.GetComponent<PopupButtons>();

        Utility.MoveChildObject(this.transform, btnObj.transform);
        Utility.RemoveCloneByName(btnObj);

        // Order matters: the first button is index 0 and the second is index 1, the indexes
        // SetPopupBtnLanguage uses for its texts.
        m_PopupBtn.AddButton(ButtonItem.ButtonColor.btn_yellow); //프로필
        m_PopupBtn.AddButton(ButtonItem.ButtonColor.btn_green); //초대

        m_PopupBtn.ScrollHeight = 150f;
        m_PopupBtn.ScrollWidth = 250f; //팝업 아래 버튼 틀 스크롤 뷰 들
        m_PopupBtn.ItemHeight = 50f; //초대기능 버튼 만: 스크럴 틀 높이랑 들어가는 버튼 높이 조정

        btnObj.SetActive(false);

        /*PopupBase 와 어차피 연관짓을 수 없는 부분*/
        m_FindUserItem.SetButtons(FriendItem.ItemType.InviteInClub,m_PopupBtn); //친구 패널
    }

    protected override void Start()
    {
        base.Start();

        // Created in Start, so SetFindUserItem depends on Start having run before a reply arrives.
        m_FindUserInfo = new friendInfo();

        UIEventListener.OnClickEvent(m_SearchNickBtn, PressSearchNick);
        UIEventListener.OnClickEvent(m_SearchCodeBtn, PressSearchCode);
    }


    public override void ShowPanel(Action action)
    {
        base.ShowPanel(action);

        m_FindUserItem.gameObject.SetActive(false);

        m_Nick.defaultText = Singleton<DataManager>.Instance.GetLanguage("nick_name");
        m_Code.defaultText = Singleton<DataManager>.Instance.GetLanguage("identify_code");

        m_Nick.value = string.Empty;
        m_Code.value = string.Empty;

        SetPopupBtnLanguage();
    }

    private void SetPopupBtnLanguage()
    {
        m_PopupBtn.SetButtonText(0, "profile");
        m_PopupBtn.SetButtonText(1, "invitation");
    }


    public void SetFindUserItem(SimpleJSON.JSONNode node)
    {
        if (node == null)
        {
            return;
        }

        // Only the reply's first element is shown. The single friendInfo is reused and overwritten
        // on every search.
        m_FindUserInfo.SetInfo(node[0]);
        m_FindUserItem.SetInfo(m_FindUserInfo);
        m_FindUserItem.gameObject.SetActive(true);
    }

    private void PressSearchNick(GameObject go)
    {
        Singleton<NetworkManager>.Instance.inviteNickInClub(m_Nick.value);
    }
    
    private void PressSearchCode(GameObject go)
    {
        Singleton<NetworkManager>.Instance.inviteSearchCodeInClub(m_Code.value);
    }

}
