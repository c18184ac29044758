/*
 * Shows one player in a social list with name, level, points, season medal, club, online state and
 * picture. The player is either a friend record or, through the parameterless SetInfo, the
 * signed-in account. Clicking the item fills a shared PopupButtons bar with a profile button plus
 * the actions that fit its ItemType, then opens the bar next to the item; pressing the item hides
 * the bar. Each action sends its request through NetworkManager or ClientMGR, some only after a
 * yes/no notice, and then hides the bar.
 */
using UnityEngine;

public class FriendItem : BaseScrollItem
{
    /// <summary>
    /// The friend whose item was clicked last, readable from other code without a reference to the
    /// item.
    /// </summary>
    public static friendInfo CurFriendInfo;

    [SerializeField]
    private UISprite            m_PlayerImg;
    [SerializeField]
    private UISprite            m_LevelImg;
    [SerializeField]
    private UISprite            m_TrophyImg;

    [SerializeField]
    private GameObject          m_OnlineImg;
    [SerializeField]
    private GameObject          m_OfflineImg;

    [SerializeField]
    private UILabel             m_NameLabel;
    [SerializeField]
    private UILabel             m_ClubLabel;
    [SerializeField]
    private UILabel             m_LevelLabel;
    [SerializeField]
    private UILabel             m_PointLabel;
    [SerializeField]
    private UISprite            m_SeasonMedal;
    [SerializeField]
    private UISprite            m_Mark;

    /// <summary>
    /// Added in Awake on the same object as m_PlayerImg. Only one of the two is enabled at a time,
    /// chosen by ShowTex.
    /// </summary>
    private UITexture           m_PlayerTexture;
    /// <summary>
    /// Supplied by SetButtons. ClickInfo and the action handlers use it, so it must be set before
    /// the item is clicked.
    /// </summary>
    private PopupButtons        m_PopupButtons;

    private friendInfo          m_FriendInfo;
    /// <summary>
    /// Taken from friend_type. In the MyFriend case a value of 1 hides the delete button.
    /// </summary>
    private int                 m_FriendType;
    private string              m_NickName;

    private ItemType            m_FriendItemType;

    /// <summary>
    /// True when status_online is 1. It gates the game request button.
    /// </summary>
    private bool                m_Status;

    public enum ItemType
    {
        MyFriend,
        RecommendFriend,
        ReceiveFrined,
        RequestFriend,
        InviteInClub,
    }

    public override void UpdateItem(object item)
    {
        var info = item as friendInfo;
        if (info == null)
        {
            Debug.LogError("타입이 맞지 않습니다.");
            return;
        }
        SetInfo(info);
    }

    void Awake()
    {
        UIEventListener.OnPressEvent(gameObject, PressInfo);        
        UIEventListener.OnClickEvent(gameObject, ClickInfo);

        // The texture copies the sprite's depth and size so a downloaded photo can take its place.
        // It starts hidden until ChangeFacebookPicture succeeds.
        m_PlayerTexture = m_PlayerImg.gameObject.AddComponent<UITexture>();
        m_PlayerTexture.enabled = false;
        m_PlayerTexture.depth = m_PlayerImg.depth;
        m_PlayerTexture.SetDimensions(m_PlayerImg.width, m_PlayerImg.height);
    }

    //====================================================================================================
    // Public Method
    //====================================================================================================
    public void SetInfo(friendInfo info)
    {
        m_FriendInfo = info;

        m_Status = info.status_online == 1;

        m_NameLabel.text = info.nickname;
        m_NickName = info.nickname;
        m_LevelLabel.text = info.level.ToString();
        m_PointLabel.text = info.league_point.ToString();
        string url;
        // GetSeasonMedalName reports whether a medal exists and gives its sprite name, so the
        // medal is hidden when it returns false.
        m_SeasonMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(info.season_medal, out url));
        m_SeasonMedal.spriteName = url;
        m_OnlineImg.SetActive(info.status_online == 1);
        m_OfflineImg.SetActive(!(info.status_online == 1));
        m_ClubLabel.text = info.clubname;
        m_FriendType = info.friend_type;

        m_Mark.spriteName = SpriteName.ClubMark(info.clubmark);

        gameObject.SetActive(true);

        // The Facebook photo is used when AlvaraManager has a texture for the friend's id.
        // Otherwise the picture falls back to the profile sprite for their cookie.
        if (ChangeFacebookPicture() == false)
            ChangePicture(m_FriendInfo.cookie_id);
    }

    /// <summary>
    /// Fills the item from the signed-in account and leaves m_FriendInfo unchanged, so on an item
    /// that never had friend data a click does nothing.
    /// </summary>
    public void SetInfo()
    {
        m_NameLabel.text = AccountManager.nick_name;
        m_LevelLabel.text = AccountManager.level.ToString();
        m_PointLabel.text = AccountManager.point.ToString();
        string url;
        m_SeasonMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(AccountManager.season_medal, out url));
        m_SeasonMedal.spriteName = url;
        m_OnlineImg.SetActive(true);
        m_OfflineImg.SetActive(false);
        m_ClubLabel.text = AccountManager.club.name;
        m_Mark.spriteName = SpriteName.ClubMark(AccountManager.club.mark);

        gameObject.SetActive(true);

        ChangePicture(AccountManager.cookie_id);
    }

    //====================================================================================================
    // Profile 관련
    //====================================================================================================
    private void ShowTex(bool isActive)
    {
        m_PlayerTexture.enabled = isActive;       
        m_PlayerImg.enabled = !isActive;
    }

    private bool ChangeFacebookPicture()
    {
        string id = m_FriendInfo.facebook_id;
        var tex = SingletonObject<AlvaraManager>.Instance.GetFriendTexture(id);
        // With no cached texture it returns false and leaves the sprite shown, so the caller can
        // pick the cookie picture instead.
        if (tex == null) return false;
        ShowTex(true);
        m_PlayerTexture.mainTexture = tex;
        return true;
    }

    private void ChangePicture(ushort cookie_id)
    {
        ShowTex(false);
        SpriteName.SetProfile(m_PlayerImg, cookie_id);
    }

    public void SetButtons(ItemType type, PopupButtons btns)
    {
        m_FriendItemType = type;
        m_PopupButtons = btns;
    }

    //====================================================================================================
    // Event Method
    //====================================================================================================
    void ClickInfo(GameObject go)
    {
        // An item without friend data, such as one filled only by the account overload, opens no
        // buttons.
        if (m_FriendInfo == null) return;

        CurFriendInfo = m_FriendInfo;
        var socialPanel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        // Button 0 is always the profile. Buttons 1 and 2 depend on the item type below.
        m_PopupButtons.SetShowButton(0, true);
        m_PopupButtons.SetButtonAction(0, PressProfile);

        switch (m_FriendItemType)
        {
            case ItemType.MyFriend:              
                if (m_FriendType != 1)
                {
                    m_PopupButtons.SetButtonAction(1, PressDelete);
                    m_PopupButtons.SetShowButton(1, true);
                }
                m_PopupButtons.SetButtonAction(2, PressRequestGame);
                // Without a social panel the game button always shows. With one, it shows only
                // when no match is in progress and the friend is online.
                m_PopupButtons.SetShowButton(2, socialPanel ? socialPanel.GetMatchState() == SocialPanel.State.None && m_Status : true);
                break;
            case ItemType.RecommendFriend:
                m_PopupButtons.SetButtonAction(1, PressRequest);
                m_PopupButtons.SetShowButton(1, true);                
                break;
            case ItemType.ReceiveFrined:
                m_PopupButtons.SetButtonAction(1, PressAccept);
                m_PopupButtons.SetShowButton(1, true);                 
                m_PopupButtons.SetButtonAction(2, PressReject);
                m_PopupButtons.SetShowButton(2, true);                
                break;
            case ItemType.RequestFriend:
                m_PopupButtons.SetButtonAction(1, PressRequestCancel);
                m_PopupButtons.SetShowButton(1, true);                
                break;
            case ItemType.InviteInClub:
                m_PopupButtons.SetButtonAction(1, PressInviteInClub);
                m_PopupButtons.SetShowButton(1, true);                
                break;
        }

        m_PopupButtons.Open(gameObject);
    }

    /// <summary>
    /// Hides the shared bar whatever the press flag is.
    /// </summary>
    private void PressInfo(GameObject go, bool flag)
    {
        if (m_PopupButtons)
        { 
            m_PopupButtons.SetActive(false);
        }
    }   


    private void PressProfile(GameObject go)
    {
        m_PopupButtons.SetActive(false);
        // Falls back to the signed-in account's own id when there is no friend record.
        Singleton<NetworkManager>.Instance.getProfileInfo(m_FriendInfo == null ? AccountManager.user_idx : m_FriendInfo.user_idx);
    }

    private void PressBattle(GameObject go)
    {
        Debug.Log("PressBattle");
    }

    private void PressDelete(GameObject go)
    {
        m_PopupButtons.SetActive(false);
        // DeleteFriend is passed as the callback of the yes/no notice keyed txt_delete_friend.
        SingletonObject<UIManager>.Instance.OpenNoticeYesNoPopupPanel("txt_delete_friend", DeleteFriend);
    }

    private void PressRequestGame(GameObject go)
    {
        var panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        // Without a world connection only a notice is shown. With one, a request is sent only if
        // the social panel exists and has no match in progress.
        if (Singleton<ClientMGR>.Instance.IsWorldConnected == false)
        {
            Singleton<ClientMGR>.Instance.PopupNoticeNewWorldSocket();
        }            
        else if (panel && panel.GetMatchState() == SocialPanel.State.None)
        {
            // The panel records the friend being asked before ClientMGR sends the request, which
            // carries this account's own club mark, cookie id, names and medal.
            panel.SetRequestMatching(m_FriendInfo.user_idx, m_FriendInfo.friend_type, m_NickName, m_FriendInfo.clubname, m_FriendInfo.clubmark, m_FriendInfo.cookie_id.ToString(), m_FriendInfo.season_medal);
            Singleton<ClientMGR>.Instance.RequestFriendMatch(m_FriendInfo.user_idx, m_FriendInfo.friend_type, AccountManager.club.mark, AccountManager.cookie_id.ToString(), AccountManager.nick_name, AccountManager.club_name, AccountManager.season_medal);
        }
        // The bar is hidden whether or not a request was sent.
        m_PopupButtons.SetActive(false);
    }

    private void PressRequest(GameObject go)
    {
        if (m_FriendInfo == null) return;
        Debug.LogFormat("PressRequest : {0}", m_FriendInfo.user_idx);
        // Sends the whole friend record to NetworkManager.
        Singleton<NetworkManager>.Instance.requestFriend(m_FriendInfo);
        m_PopupButtons.SetActive(false);
    }

    private void PressAccept(GameObject go)
    {
        if (m_FriendInfo == null) return;
        // A MessagePanel is opened before the accept request is sent.
        var message = SingletonObject<UIManager>.Instance.OpenPanel<MessagePanel>(UIKey.MessagePanel);
        Singleton<NetworkManager>.Instance.acceptFriend(m_FriendInfo);
        m_PopupButtons.SetActive(false);
    }

    private void PressReject(GameObject go)
    {
        if (m_FriendInfo == null) return;
        // Same order as PressAccept, but with the reject request.
        var message = SingletonObject<UIManager>.Instance.OpenPanel<MessagePanel>(UIKey.MessagePanel);
        Singleton<NetworkManager>.Instance.rejectFriend(m_FriendInfo);
        m_PopupButtons.SetActive(false);
    }

    private void PressRequestCancel(GameObject go)
    {
        m_PopupButtons.SetActive(false);        
        // RequestCancel is the callback of the cancel_request yes/no notice.
        SingletonObject<UIManager>.Instance.OpenNoticeYesNoPopupPanel("cancel_request", RequestCancel);
    }

    private void PressInviteInClub(GameObject go)
    {
        // The invite pairs this account's club index and medal with the friend's user index and
        // shard id.
        Singleton<NetworkManager>.Instance.setInviteClub(AccountManager.club.idx, m_FriendInfo.user_idx, m_FriendInfo.shard_id, AccountManager.season_medal);
        m_PopupButtons.SetActive(false);
    }

    public void DeleteFriend()
	{
        // Checks for friend data again because it runs later, as a notice callback.
        if (m_FriendInfo == null) return;
        Singleton<NetworkManager>.Instance.deleteFriend(m_FriendInfo);
        m_PopupButtons.SetActive(false);        
    }

    public void RequestCancel()
    {
        // Same null check as DeleteFriend, for the cancel notice callback.
        if (m_FriendInfo == null) return;
        Singleton<NetworkManager>.Instance.requestCancelFriend(m_FriendInfo);
        m_PopupButtons.SetActive(false);
    }
}
