/// <summary>
/// Server reply handlers, one class per request kind, each implementing BaseNetworkInterface with
/// an empty constructor and an Excute method that takes the parsed SimpleJSON reply. Excute reads
/// named fields and writes them into the static AccountManager state, into panels fetched, created
/// or opened through UIManager, into static panel Command methods that update counters and views,
/// and into AchievementMgr whenever a mission_list comes back. Club replies also queue club chat
/// messages on ClientMGR for joins, leaves, kicks and grade changes, and the club create, join and
/// accept replies ask SystemManager to connect the club server. None of the classes keeps state
/// between calls. Checks written as true == panel use Unity's object-to-bool conversion, which is
/// false for a missing or destroyed panel.
/// </summary>
public class TryOpenInventoryOvenModule : BaseNetworkInterface
{
    public TryOpenInventoryOvenModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // A reply without remain_time means the oven opening has finished: the index-0 new-item
        // counters on the stadium and gift box panels each go up by one and the opening time is
        // cleared.
        if (node["remain_time"] == null)
        {
            StadiumPanel.IncrementNewCountCommand(0, 1);
            PopupGiftbox.IncrementNewCountCommand(0, 1);

            AccountManager.m_OpeningOvenTime = null;
        }
        else 
        {
            // Otherwise the remaining time is stored as a long for the opening still in progress.
            AccountManager.m_OpeningOvenTime = node["remain_time"].Aslong;
        }
    }
}
 
public class GetInventoryOpenModule : BaseNetworkInterface
{
    public GetInventoryOpenModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // Needs more than one top-level field; a reply with a single key is treated as a failure
        // and only logged.
        if( 1 < node.Count )
        {
            PopupGiftbox panel = SingletonObject<UIManager>.Instance.CreatePanel<PopupGiftbox>(UIKey.popup_giftbox);
            if (true == panel)
            {
                // The counters are reset before the panel is filled: the stadium's index-0 count
                // is taken from the panel's mailbox count, and the gift box's own index-0 count
                // goes to 0.
                StadiumPanel.SetNewCountCommand(0, panel.GetNewCount(GiftBoxSpot.MailBox));
                PopupGiftbox.SetNewCountCommand(0, 0);

                // Fills the league oven view from result, open_price, slot_count and max_slot.
                panel.SetInfoLeagueOven( node["result"], node["open_price"], node["slot_count"].AsInt, node["max_slot"].AsInt);

                // A hidden panel is opened on view 0 through m_preView; an already visible one
                // just switches to view 0.
                if (false == panel.gameObject.activeSelf)
                {
                    panel.m_preView = 0;
                    SingletonObject<UIManager>.Instance.OpenPanel( UIKey.popup_giftbox, null );
                }
                else
                {
                    panel.ChangeView(0);
                }
            }

        }
        else
        {
            UnityEngine.Debug.LogError("리그 오븐을 가져올 수 없다!!!");
        }
    }
}
 
public class StartLeagueOvenOpenModule : BaseNetworkInterface
{
    public StartLeagueOvenOpenModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // The open sequence starts only if the gift box panel exists; otherwise the reply is
        // dropped without the sound.
        PopupGiftbox panel = SingletonObject<UIManager>.Instance.GetPanel<PopupGiftbox>(UIKey.popup_giftbox);
        if (true == panel)
        {
            SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_get_oven");
            panel.StartOpenState(node);
        }
    }
}
 
public class GetLeagueOvenCountModule : BaseNetworkInterface
{
    public GetLeagueOvenCountModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // Replaces the stored oven info with league_info before the stadium view is refreshed from
        // it.
        AccountManager.SetOvenInfo( node["league_info"] );

        StadiumPanel.UpdateOvenStateCommand();
    }
}
 
public class GetUnlockSlotModule : BaseNetworkInterface
{
    public GetUnlockSlotModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // One more empty slot is counted before the panel is touched, and the jewel total is set
        // from used_jewel.
        AccountManager.emptySlotCount++;
        AccountManager.SetJewel(node["used_jewel"].AsInt);

        // OpenPanel brings the gift box up if needed; the unlocked slot_index becomes Empty and
        // slot prices are recomputed.
        PopupGiftbox panel = SingletonObject<UIManager>.Instance.OpenPanel<PopupGiftbox>(UIKey.popup_giftbox);
        if( true == panel )
        {
            panel.ChangeSlotState( node["slot_index"].AsInt, InventoryState.Empty);
            panel.UpdateSlotPrice();
        }

        // The lobby's goods display is refreshed last, after the jewel change.
        LobbyPanel.UpdateGoodsCommand();
    }
}
 
public class OpenInventoryOvenModule : BaseNetworkInterface
{
    public OpenInventoryOvenModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // Order matters here: jewels and goods first, then the oven contents are added to the cost
        // list and the oven state before the reveal popup opens.
        AccountManager.SetJewel( node["jewel"].AsInt );
        LobbyPanel.UpdateGoodsCommand();

        AccountManager.AddCostList(node["oven_info"]);
        AccountManager.SetOvenInfoByID(node);
        
        // When the reveal popup comes back as a live object, emptySlotCount goes up by one.
        OpenBoxPopupPanel swap = OpenBoxPopupPanel.OpenCommand(node["oven_info"], node["oven_type"].AsInt, true);
        if ( true == swap )
        {
            AccountManager.emptySlotCount++;
        }
       
        // No oven is being opened any more, so the opening time is cleared.
        AccountManager.m_OpeningOvenTime = null;
        PopupGiftbox giftbox = SingletonObject<UIManager>.Instance.OpenPanel<PopupGiftbox>(UIKey.popup_giftbox);
        if( true == giftbox )
        {
            // The slot state is read before it is overwritten with Empty; state 3 also calls
            // ChangeImposibleToStartOpen.
            if(3 == giftbox.GetSlotState(node["slot_index"].AsInt))
            {
                giftbox.ChangeImposibleToStartOpen();
            }
            giftbox.ChangeSlotState( node["slot_index"].AsInt, InventoryState.Empty);
        }

        // Both index-0 new-item counters drop by one.
        PopupGiftbox.IncrementNewCountCommand(0, -1);
        StadiumPanel.IncrementNewCountCommand(0, -1);

        // Each reply carrying mission_list is handled with the same pair of calls: SetInfo stores
        // it, then UpdateAchievementComplete runs on the same list.
        SingletonObject<AchievementMgr>.Instance.SetInfo(node["mission_list"]);
        SingletonObject<AchievementMgr>.Instance.UpdateAchievementComplete(node["mission_list"]);
    }
}
 
public class GetClubListModule : BaseNetworkInterface
{
    public GetClubListModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // Listing and search replies share one command, so both fill the club list from the club
        // array.
        ClubListPanel.UpdateClubListCommand(node["club"]);
    }
}
 
public class SearchClubListModule : BaseNetworkInterface
{
    public SearchClubListModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        ClubListPanel.UpdateClubListCommand(node["club"]);
    }
}
 
public class CreateClubModule : BaseNetworkInterface
{
    public CreateClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // The new club is stored on the account before the club panel is filled from the whole
        // reply.
        AccountManager.SetClubInfo(node["club"]);

        ClubPanel.SetClubInfoCommand(node);
        // StaticData.club_create_isgold decides whether price is written to gold or to jewels, and
        // only that display is refreshed.
        if( StaticData.club_create_isgold )
        {
            AccountManager.SetGold( node["price"].AsInt );
            LobbyPanel.UpdateGoldsCommand();
        }
        else
        {
            AccountManager.SetJewel( node["price"].AsInt );
            LobbyPanel.UpdateJewelsCommand();
        }

        // The club server connection is requested only after the club info is in place, then the
        // social panel is told of the success.
        SystemManager.ConnectClubServerCommand();

        SocialPanel.ClubCreateSuccessCommand();
    }
}
 
public class BreakUpClubModule : BaseNetworkInterface
{
    public BreakUpClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // The destroy chat is queued while the account still has its club info; ResetClubInfo
        // comes after.
        SocialPanel.BreakupClubSuccessCommand();

        Singleton<ClientMGR>.Instance.PushClubMessage(ClubChat.destory, string.Empty);
        AccountManager.ResetClubInfo();
    }
}
 
public class GetClubInfoModule : BaseNetworkInterface
{
    public GetClubInfoModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // Fills ClubInfoPanel from club, while GetClubLobbyModule below fills ClubPanel instead.
        ClubInfoPanel.SetClubInfoCommand(node["club"]);

        SocialPanel.GetClubSuccessCommand();
    }
}
 
public class GetClubLobbyModule : BaseNetworkInterface
{
    public GetClubLobbyModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        ClubPanel.SetClubInfoCommand(node["club"]);

        SocialPanel.ClubPanelSuccessCommand();
    }
}
 
public class SetClubAuthorityModule : BaseNetworkInterface
{
    public SetClubAuthorityModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // Nothing happens, not even the chat, if the club info panel does not exist.
        ClubInfoPanel panel = SingletonObject<UIManager>.Instance.GetPanel<ClubInfoPanel>(UIKey.Club_info_Panel);
        if (true == panel)
        {
            panel.ChangeCluberAuthority(node["club"]);
            if (node["club"] != null)
            {
                // The grade chat carries nickname and authority joined by a comma; e.g. nickName
                // abc with authority 2 gives abc,2.
                Singleton<ClientMGR>.Instance.PushClubMessage(ClubChat.grade, node["nickName"].Value + "," + node["club"]["authority"].AsInt);
            }
        }
    }
}
 
public class JoinClubModule : BaseNetworkInterface
{
    public JoinClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // club goes to the account and club_panel to the club panel; the club server is connected
        // before the Join chat with the player's own nickname is queued.
        AccountManager.SetClubInfo( node["club"] );
        ClubPanel.SetClubInfoCommand( node["club_panel"] );

        SystemManager.ConnectClubServerCommand();

        SocialPanel.ClubPanelSuccessCommand();
        Singleton<ClientMGR>.Instance.PushClubMessage(ClubChat.Join, AccountManager.nick_name );
    }
}
 
public class LeaveClubModule : BaseNetworkInterface
{
    public LeaveClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // The leaving member's nickname from the reply is sent as a leave chat; nothing else is
        // updated here.
        Singleton<ClientMGR>.Instance.PushClubMessage(ClubChat.leave, node["nickName"]);
    }
}
 
public class KickClubModule : BaseNetworkInterface
{
    public KickClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // The kick chat is queued only when the reply names the member, while the panel update
        // below runs in either case.
        if (node["nickName"] != null)
        {
            Singleton<ClientMGR>.Instance.PushClubMessage(ClubChat.kick, node["nickName"]);
        }

        ClubInfoPanel panel = SingletonObject<UIManager>.Instance.GetPanel<ClubInfoPanel>(UIKey.Club_info_Panel);
        
        if (true == panel)
        {
            panel.KickClub(node);
        }
    }
}
 
public class InviteSearchNickInClubModule : BaseNetworkInterface
{
    public InviteSearchNickInClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // Nickname and code searches both hand the whole reply to the same invite list command.
        PopupInvite.SetFindUserItemCommand(node);
    }
}
 
public class InviteSearchCodeInClubModule : BaseNetworkInterface
{
    public InviteSearchCodeInClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        PopupInvite.SetFindUserItemCommand(node);
    }
}
 
public class GetManageClubModule : BaseNetworkInterface
{
    public GetManageClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // The success signal to the social panel is sent only when the club manage panel exists.
        ClubManagerPanel panel = SingletonObject<UIManager>.Instance.GetPanel<ClubManagerPanel>(UIKey.Club_Manage_Panel);
        if(true == panel)
        {
            panel.SetInfo(node["club"]);

            SocialPanel.ManageClubSuccessCommand();
        }
    }
}
 
public class SetManageClubModule : BaseNetworkInterface
{
    public SetManageClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        ClubManagerPanel panel = SingletonObject<UIManager>.Instance.GetPanel<ClubManagerPanel>(UIKey.Club_Manage_Panel);
        if(true == panel)
        {
            // Only the manage panel is told; no account state changes.
            panel.UpdateSuccess();
        }
    }
}
 
public class SetInviteClubModule : BaseNetworkInterface
{
    public SetInviteClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // With a nickname in the reply, a notice is built from the invite_club language text with
        // the nickname as {0}, and a club-invite refresh for other_idx goes over the world socket,
        // so a disconnected world socket brings up its reconnect popup instead.
        if (node["nickname"] != null)
        {
            SingletonObject<UIManager>.Instance.OpenNoticePopupPanel(string.Format(Singleton<DataManager>.Instance.GetLanguage("invite_club"),node["nickname"].Value));
            Singleton<ClientMGR>.Instance.RefreshRequest(node["other_idx"].Asulong, RefreshType.clubInvite);
        }
    }
}
 
public class GetInviteClubModule : BaseNetworkInterface
{
    public GetInviteClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        SocialPanel socialPanel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);

        if (true == socialPanel)
        {
            // The invite list goes to the social panel if it exists, but the lobby's index-1
            // counter goes up by one in any case.
            socialPanel.SetInfoInviteClub(node["ClubInvite"]);
        }

        LobbyPanel.IncrementNewCountCommand(1, 1);
    }
}
 
public class RejectInviteClubModule : BaseNetworkInterface
{
    public RejectInviteClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);

        // Only the social panel is told the invite was cancelled; no account state changes.
        if (null != panel)
        {
            panel.CancleInvite();
        }
    }
}
 
public class AcceptInviteClubModule : BaseNetworkInterface
{
    public AcceptInviteClubModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // Same steps as JoinClubModule, followed by closing the pending invite on the social
        // panel.
        AccountManager.SetClubInfo(node["club"]);
        ClubPanel.SetClubInfoCommand(node["club_panel"]);
        SystemManager.ConnectClubServerCommand();

        SocialPanel.ClubPanelSuccessCommand();
        Singleton<ClientMGR>.Instance.PushClubMessage(ClubChat.Join, AccountManager.nick_name );

        SocialPanel.CancelInviteCommand();
    }
}
 
public class GetClubOvenModule : BaseNetworkInterface
{
    public GetClubOvenModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {
        // The panel's club-oven flag is cleared first, whatever the reply holds.
        ClubPanel panel = SingletonObject<UIManager>.Instance.GetPanel<ClubPanel>(UIKey.Club_Panel);

	    if (true == panel)
	    {
		    panel.SetIsClubOven(false);
	    }

        // Only a reply with oven_info adds the oven's contents and opens the reveal popup, passing
        // oven_id and false where OpenInventoryOvenModule passes oven_type and true.
        if (node["oven_info"] != null)
        {
            AccountManager.AddCostList(node["oven_info"]);
            AccountManager.SetOvenInfoByID(node);
            OpenBoxPopupPanel.OpenCommand(node["oven_info"], node["oven_id"].AsInt, false);
        }
    }
}
 
public class GetClubHistoryModule : BaseNetworkInterface
{
    public GetClubHistoryModule()
    {
    }
 
    public void Excute (SimpleJSON.JSONNode node)
    {

    }
}
 
public class GetClubOvenEventDataModule : BaseNetworkInterface
    {
        public GetClubOvenEventDataModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            // Event data goes to the club panel only if it exists.
            ClubPanel panel = SingletonObject<UIManager>.Instance.GetPanel<ClubPanel>(UIKey.Club_Panel);
            if (panel != null)
            {
                panel.SetOvenEventData(node["club_oven_event_data"]);
            }
        }
}
 
    public class SetDelegationOwnerModule : BaseNetworkInterface
    {
        public SetDelegationOwnerModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            // Queues two grade chats in this order: the new owner with 3, then the player with 2;
            // e.g. owner abc gives abc,3 followed by the player's nickname with 2. The local
            // authority is then set to 2 without waiting for a further reply.
            Singleton<ClientMGR>.Instance.PushClubMessage(ClubChat.grade, node["owner"].Value + "," + 3);
            Singleton<ClientMGR>.Instance.PushClubMessage(ClubChat.grade, AccountManager.nick_name + "," + 2);

            AccountManager.club.authority = 2;
        }
}
 
    public class SetClubStatusNoneModule : BaseNetworkInterface
    {
        public SetClubStatusNoneModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            
        }

}
 
    public class SetSupportCookieDisableModule : BaseNetworkInterface
    {
        public SetSupportCookieDisableModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            AccountManager.m_SupportCookie.Reset();
        }
}
 
    public class ReloadStaticDataModule : BaseNetworkInterface
    {
        public ReloadStaticDataModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            // The whole reply replaces the static data before the completion notice is shown.
            Singleton<DataManager>.Instance.SetData( node );
            SingletonObject<UIManager>.Instance.OpenNoticePopupPanel("데이터 로딩이 완료되었습니다!");
        }
}
 
    public class SuccessTutorialModule : BaseNetworkInterface
    {
        public SuccessTutorialModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            // Marks the tutorial done, adds the reward and takes the deck from formation; the same
            // reward node is handed to TutorialManager after it has been added to the cost list.
            AccountManager.isTutorial = true;
            AccountManager.AddCostList(node["reward"]);
            AccountManager.SetFullDeck(node["formation"]);
            
            SingletonObject<TutorialManager>.Instance.ReceiveOvenData(node["reward"]);

            SingletonObject<AchievementMgr>.Instance.SetInfo(node["mission_list"]);
            SingletonObject<AchievementMgr>.Instance.UpdateAchievementComplete(node["mission_list"]);
        }
}
 
    public class GetReloginUserData : BaseNetworkInterface
    {
        public GetReloginUserData()
        {
        }

        public void Excute (SimpleJSON.JSONNode node)
        {
            // Only retcode 1 updates gold, jewels, league point, grade and oven info and refreshes
            // the lobby and stadium; any other code leaves the account and panels untouched.
            if (node["retcode"].AsInt == 1)
            {
                AccountManager.SetGold( node["gold_count"].AsInt );
                AccountManager.SetJewel( node["jewel_count"].AsInt );

                AccountManager.SetLeaguePoint( node["l_point"].AsInt );
                AccountManager.SetGrade( node["l_grade"].Asbyte );

                AccountManager.SetOvenInfo( node["oven_info"] );

                LobbyPanel.UpdateAccountCommand();
                StadiumPanel.UpdateAccountCommand();
            }
        }
}
 
    public class GetAttendRewardModule : BaseNetworkInterface
    {
        public GetAttendRewardModule()
        {
        }

        public void Excute (SimpleJSON.JSONNode node)
        {
            byte order = node["order"].Asbyte;
            byte reward_type = node["reward_type"].Asbyte;
            int oven_id = node["oven_id"].AsInt;
            int value = node["value"].AsInt;

            // reward_type picks the reward: 1 adds value to gold and 2 adds it to jewels, both
            // animated, e.g. 1000 gold with value 50 gives 1050; 7 opens the oven reveal popup.
            // Any other type changes nothing and does not call OpenStartUI.
            switch (reward_type)
            {
            case 1:
                AccountManager.SetandAnimationGold(AccountManager.gold + value);
                SingletonObject<SystemManager>.Instance.OpenStartUI();
                break;
            case 2:
                AccountManager.SetandAnimationJewel(AccountManager.jewel+ value);
                SingletonObject<SystemManager>.Instance.OpenStartUI();
                break;
            case 7:
			    // For an oven, OpenStartUI runs from the popup's callback rather than at once, and
			    // the contents are added to the cost list after the popup has been started.
			    OpenBoxPopupPanel.OpenCommand(node["oven_info"], oven_id, true, ()=>
			    {
			        SingletonObject<SystemManager>.Instance.OpenStartUI();
			    });
                AccountManager.AddCostList(node["oven_info"]);
                break;
            }

            // Achievements are updated and the daily popup is hidden for every reward type.
            SingletonObject<AchievementMgr>.Instance.SetInfo(node["mission_list"]);
            SingletonObject<AchievementMgr>.Instance.UpdateAchievementComplete(node["mission_list"]);

            SingletonObject<UIManager>.Instance.HidePanel(UIKey.popup_daily);
        }
}
 
    public class GetRankRewardModule : BaseNetworkInterface
    {
        public GetRankRewardModule()
        {
        }

        public void Excute (SimpleJSON.JSONNode node)
        {
            // The reward panel is created and filled from reward; it is not opened here.
            PopupRankReward target = SingletonObject<UIManager>.Instance.CreatePanel<PopupRankReward>(UIKey.popup_ranking_reward);
            target.SetInfo( node["reward"] );
        }
}
 
    public class GetPrevRankListMoudule : BaseNetworkInterface
    {
        public GetPrevRankListMoudule()
        {
        }

        public void Excute (SimpleJSON.JSONNode node)
        {
	        // Previous ranking data is applied only while the ranking panel exists.
	        RankingPanel panel = SingletonObject<UIManager>.Instance.GetPanel<RankingPanel>(UIKey.popup_ranking);
	        if (true == panel)
	        {
		        panel.SetPrevRankInfo(node);
	        }
        }
}
 
    public class RefreshShopEventMoudule : BaseNetworkInterface
    {
        public RefreshShopEventMoudule()
        {
        }

        public void Excute (SimpleJSON.JSONNode node)
        {
            // Stores the event and its remaining time together, then refreshes the shop's event
            // view with false.
            AccountManager.m_ShopEvent.Set (node["event"], node["remain_time"]);
            ShopPanel.RefreshShopEventCommand(false);
        }
}
 
    public class UseCouponMoudule : BaseNetworkInterface
    {
        public UseCouponMoudule()
        {
        }

        public void Excute (SimpleJSON.JSONNode node)
        {
            // Shows the get_present text, wires the cancel event to OpenMailBox, and bumps the
            // stadium index-0 and gift box index-1 counters, all only when the notice panel was
            // created.
            NoticeYesNoPopupPanel noticePanel = SingletonObject<UIManager>.Instance.CreatePanel<NoticeYesNoPopupPanel>(UIKey.popup_notice_event);
            if (null != noticePanel)
            {
                noticePanel.SetText(Singleton<DataManager>.Instance.GetLanguage("get_present"));
                SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_notice_event);
                noticePanel.SetCancelEvent(OpenMailBox);
                
                StadiumPanel.IncrementNewCountCommand(0, 1);
                PopupGiftbox.IncrementNewCountCommand(1, 1);
            }

            // The coupon popup is hidden in every case.
            SingletonObject<UIManager>.Instance.HidePanel(UIKey.popup_coupon);
        }
        /// <summary>
        /// Runs when the notice's cancel event fires: opens the mailbox of the gift box and hides
        /// the coupon and setting popups, but only if the gift box panel was created.
        /// </summary>
        void OpenMailBox()
        {
            PopupGiftbox smPanel = SingletonObject<UIManager>.Instance.CreatePanel<PopupGiftbox>(UIKey.popup_giftbox);
            if (true == smPanel)
            {
                smPanel.OpenMailBox();
                SingletonObject<UIManager>.Instance.HidePanel(UIKey.popup_coupon);
                SingletonObject<UIManager>.Instance.HidePanel(UIKey.popup_setting);
            }
        }
}
 
    public class GetFriendListModule : BaseNetworkInterface
    {
        public GetFriendListModule()
        {
        }

        public void Excute (SimpleJSON.JSONNode node)
        {
            FriendsPanel friendsPanel = SingletonObject<UIManager>.Instance.GetPanel<FriendsPanel>(UIKey.FriendsPanel);

            // The list is applied only if the friends panel exists, but the counters below are set
            // regardless.
            if (true == friendsPanel)
            {
                friendsPanel.SetInfo(node["friend"]);
            }

            // requestCount is 1 while the social panel reports a match state above 0; e.g. count 3
            // with match state 2 sets the lobby to 4, social index 0 to 1 and social index 1 to 3.
            if (node["count"] != null)
            {
                int requestCount = 0;
                SocialPanel socialPanel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);

                if (true == socialPanel)
                {
                    requestCount = 0 < (int)(socialPanel.GetMatchState()) ? 1 : 0;
                }

                LobbyPanel.SetNewCountCommand(1, node["count"].AsInt + requestCount);
                SocialPanel.SetNewCountCommand(0, requestCount);
                SocialPanel.SetNewCountCommand(1, node["count"].AsInt);
            }
        }
}
 
    public class GetFacebookFriendListModule : BaseNetworkInterface
    {
        public GetFacebookFriendListModule()
        {
        }

        public void Excute (SimpleJSON.JSONNode node)
        {
            FriendsPanel friendsPanel = SingletonObject<UIManager>.Instance.GetPanel<FriendsPanel>(UIKey.FriendsPanel);
            if (null != friendsPanel)
            {
                // Facebook friends get the whole reply, not a friend array.
                friendsPanel.SetInfo(node);
            }
        }
}
 
    public class SetFacebookIDModule : BaseNetworkInterface
    {
        public SetFacebookIDModule()
        {
        }

        public void Excute (SimpleJSON.JSONNode node)
        {
            // The reply's content is not read; AlvaraManager is asked to request the friend ids.
            SingletonObject<AlvaraManager>.Instance.CallRequestFriendIDs();
        }
}
 
    public class GetRandomFriendListModule : BaseNetworkInterface
    {
        public GetRandomFriendListModule()
        {
        }

        public void Excute (SimpleJSON.JSONNode node)
        {
            AddFriendsPopupPanel userPanel = SingletonObject<UIManager>.Instance.GetPanel<AddFriendsPopupPanel>(UIKey.popup_addfriends);

            if (null != userPanel)
            {
                // Random, nickname and code searches all fill the add-friends popup through
                // SetFriendInfo with the whole reply.
                userPanel.SetFriendInfo(node);
            }
        }
}
 
    public class GetReceiveFriendListModule : BaseNetworkInterface
    {
        public GetReceiveFriendListModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            MessagePanel receiverPanel = SingletonObject<UIManager>.Instance.GetPanel<MessagePanel>(UIKey.MessagePanel);

            if (null != receiverPanel)
            {
                // The received list goes to the message panel if present; both index-1 counters
                // are set from count either way.
                receiverPanel.SetReceiveFriendItems(node["friend"]);
            }
            LobbyPanel.SetNewCountCommand(1, node["count"].AsInt);
            SocialPanel.SetNewCountCommand(1, node["count"].AsInt);
        }
}
 
    public class GetRequestFriendListModule : BaseNetworkInterface
    {
        public GetRequestFriendListModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            MessagePanel requestPanel = SingletonObject<UIManager>.Instance.GetPanel<MessagePanel>(UIKey.MessagePanel);

            if (null != requestPanel)
            {
                // The request list receives the whole reply, unlike the received list, which takes
                // the friend array.
                requestPanel.SetRequestFriendItems(node);
            }
        }
}
 
    public class RequestFriendModule : BaseNetworkInterface
    {
        public RequestFriendModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            AddFriendsPopupPanel userPanel = SingletonObject<UIManager>.Instance.GetPanel<AddFriendsPopupPanel>(UIKey.popup_addfriends);

            if (null != userPanel)
            {
                // Passes the reply to the add-friends popup to finish the request.
                userPanel.FinishRequset(node);
            }
        }
}
 
    public class DeleteFriendModule : BaseNetworkInterface
    {
        public DeleteFriendModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            FriendsPanel friendsPanel = SingletonObject<UIManager>.Instance.GetPanel<FriendsPanel>(UIKey.FriendsPanel);

            if (null != friendsPanel)
            {
                // Delete, accept, reject and cancel replies each call only the matching Finish
                // method, and only when their panel exists.
                friendsPanel.FinishDelete();
            }
        }
}
 
    public class AcceptFriendModule : BaseNetworkInterface
    {
        public AcceptFriendModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            MessagePanel receivePanel = SingletonObject<UIManager>.Instance.GetPanel<MessagePanel>(UIKey.MessagePanel);

            if (null != receivePanel)
            {
                receivePanel.FinishAccept();
            }

            // mission_list from the reply is applied after the panel update, as in
            // AcceptAllFriendModule.
            SingletonObject<AchievementMgr>.Instance.SetInfo(node["mission_list"]);
            SingletonObject<AchievementMgr>.Instance.UpdateAchievementComplete(node["mission_list"]);
        }
}
 
    public class RejectFriendModule : BaseNetworkInterface
    {
        public RejectFriendModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            MessagePanel receivePanel = SingletonObject<UIManager>.Instance.GetPanel<MessagePanel>(UIKey.MessagePanel);

            if (null != receivePanel)
            {
                receivePanel.FinishReject();
            }
        }
}
 
    public class RequestCancelFriendModule : BaseNetworkInterface
    {
        public RequestCancelFriendModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            MessagePanel requestPanel = SingletonObject<UIManager>.Instance.GetPanel<MessagePanel>(UIKey.MessagePanel);

            if (null != requestPanel)
            {
                requestPanel.FinishRequestCancel();
            }
        }
}
 
    public class SearchNickFriendModule : BaseNetworkInterface
    {
        public SearchNickFriendModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            AddFriendsPopupPanel panel = SingletonObject<UIManager>.Instance.GetPanel<AddFriendsPopupPanel>(UIKey.popup_addfriends);

            if (null != panel)
            {
                panel.SetFriendInfo(node);
            }
        }
}
 
    public class SearchCodeFriendModule : BaseNetworkInterface
    {
        public SearchCodeFriendModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            AddFriendsPopupPanel panel = SingletonObject<UIManager>.Instance.GetPanel<AddFriendsPopupPanel>(UIKey.popup_addfriends);

            if (null != panel)
            {
                panel.SetFriendInfo(node);
            }
        }
}
 
    public class AcceptAllFriendModule : BaseNetworkInterface
    {
        public AcceptAllFriendModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            MessagePanel receivePanel = SingletonObject<UIManager>.Instance.GetPanel<MessagePanel>(UIKey.MessagePanel);

            if (null != receivePanel)
            {
                receivePanel.FinishAcceptAll();
            }

            SingletonObject<AchievementMgr>.Instance.SetInfo(node["mission_list"]);
            SingletonObject<AchievementMgr>.Instance.UpdateAchievementComplete(node["mission_list"]);
        }
}
 
    public class RejectAllFriendModule : BaseNetworkInterface
    {
        public RejectAllFriendModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            MessagePanel receivePanel = SingletonObject<UIManager>.Instance.GetPanel<MessagePanel>(UIKey.MessagePanel);

            if (null != receivePanel)
            {
                receivePanel.FinishRejectAll();
            }
        }
}
 
    public class RequestCancelAllFriendModule : BaseNetworkInterface
    {
        public RequestCancelAllFriendModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            MessagePanel requestPanel = SingletonObject<UIManager>.Instance.GetPanel<MessagePanel>(UIKey.MessagePanel);

            if (null != requestPanel)
            {
                requestPanel.FinishRequestCancelAll();
            }
        }
}
 
    public class GetAchievementInitInfoModule : BaseNetworkInterface
    {
        public GetAchievementInitInfoModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            // Stores the mission list without opening anything; GetAchievementInfoModule does the
            // same and then opens the achievement popup.
            SingletonObject<AchievementMgr>.Instance.SetInfo(node["mission_list"]);
        }
}
 
    public class GetAchievementInfoModule : BaseNetworkInterface
    {
        public GetAchievementInfoModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            SingletonObject<AchievementMgr>.Instance.SetInfo(node["mission_list"]);
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_achievement);
        }
}
 
    public class CheckAchievementModule : BaseNetworkInterface
    {
        public CheckAchievementModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            // Stores the list and runs completion handling, with no panel change.
            SingletonObject<AchievementMgr>.Instance.SetInfo(node["mission_list"]);
            SingletonObject<AchievementMgr>.Instance.UpdateAchievementComplete(node["mission_list"]);
        }
}
 
    public class ReqestAcievementRewardModule : BaseNetworkInterface
    {
        public ReqestAcievementRewardModule()
        {
        }

        public void Excute(SimpleJSON.JSONNode node)
        {
            UnityEngine.Debug.Log("ReqestAcievementRewardModule");

            missionInfo missioninfo = null;
            // The mission's level_reward is added as EXP only when mission_id is found in the
            // static mission table; an unknown id skips the EXP, but the rest still runs.
            if (Singleton<DataManager>.Instance.MissionInfo.TryGetValue(
                node["mission_id"].AsInt, out missioninfo))
            {
                AccountManager.AddCost(CostType.EXP, 0, missioninfo.level_reward, true);
            }

			// Level data from the reply is applied after the EXP is added.
			AccountManager.SetUserLevel (node);

			// A level-up creates the level-up popup, which is filled from level_reward and
			// new_formation only if level_reward is present.
			if (node["is_level_up"].AsBool == true)
			{
                PopupPlayerLevelUp panel = SingletonObject<UIManager>.Instance.CreatePanel<PopupPlayerLevelUp>(UIKey.popup_levelup_player);
				if (panel != null && node["level_reward"] != null)
				{
					panel.SetInfo (node["level_reward"], node["new_formation"]);
				}
			}

			// The item animation is triggered and the whole reply is kept on AchievementMgr as
			// m_UpdateNode.
			AchievementItem.AchieveAnimationCommand ();
			SingletonObject<AchievementMgr>.Instance.m_UpdateNode = node;
        }
}
 
    public class VerifyProductModule : BaseNetworkInterface
    {
        public VerifyProductModule()
        {
        }

        public void Excute (SimpleJSON.JSONNode node)
        {
            // A reply with is_product false is ignored.
            if (!node["is_product"].AsBool)
            {
                return;
            }


            // Charge event data is optional and applied first; then the jewel total is set, the
            // loading popup is taken down and the shop and lobby refresh.
            if( node["event_data"] != null )
            {
                PopupEvent.UpdateChargeEventCommand(node["event_data"]);
            }
            AccountManager.SetJewel( node["jewel_count"].AsInt );

            SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.popup_loading);

			ShopPanel.UpdateBuyItemListCommand();
            LobbyPanel.UpdateGoodsCommand();
        }
}
 
    public class ConfirmShippingProductModule : BaseNetworkInterface
    {
        public ConfirmShippingProductModule()
        {
        }

        public void Excute (SimpleJSON.JSONNode node)
        {
            // Same check and jewel update as VerifyProductModule, without event data or the
            // loading popup.
            if (!node["is_product"].AsBool)
            {
                return;
            }

            AccountManager.SetJewel( node["jewel_count"].AsInt );
            ShopPanel.UpdateBuyItemListCommand();

            LobbyPanel.UpdateGoodsCommand();
        }
}
