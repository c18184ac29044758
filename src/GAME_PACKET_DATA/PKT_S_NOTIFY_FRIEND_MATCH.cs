/*
 * Handles an incoming friend match invitation. MasterDecode reads the sender's account and a JSON
 * description. It declines at once with code -55 when the social or stadium panel is missing, when
 * matchmaking is searching or leaving search, when a non-default game mode is active, or when a
 * match state is already set. Otherwise it marks the invitation as received, plays a sound, shows
 * a popup with the sender's nickname and hands the parsed info to the social panel.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using SimpleJSON;
using UnityEngine;

namespace GAME_PACKET_DATA
{
    public class PKT_S_NOTIFY_FRIEND_MATCH : PACKET_BASE
    {
        public PKT_S_NOTIFY_FRIEND_MATCH() : base(TCP_PACKET.S_NOTIFY_FRIEND_MATCH) { }

        public override void MasterDecode( byte[] buff )
        {
            base.MasterDecode( buff );

            ulong friendAccount = DecodeTulong( buff );
            string json = DecodeTstring( buff );

            // When parsing yields null, the invitation is dropped and no reply is sent.
            JSONNode parse = JSONNode.Parse( json );
            if(parse == null)
            {
                return;
            }

            matchingInfo info = new matchingInfo( parse, friendAccount );


            SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>( UIKey.SocialPanel );
            if(panel == null)
            {
                Singleton<ClientMGR>.Instance.ResponseFriendMatch( friendAccount, false, -55 );

                return;
            }

            StadiumPanel stadiumPanel = SingletonObject<UIManager>.Instance.GetPanel<StadiumPanel>( UIKey.StadiumPanel );
            if(stadiumPanel == null)
            {
                Singleton<ClientMGR>.Instance.ResponseFriendMatch( friendAccount, false, -55 );

                return;
            }


            AnimatorStateInfo info2 = stadiumPanel.animator.GetCurrentAnimatorStateInfo(0);

            // A match state whose int value is above 0 also counts as busy, so a second invitation
            // is declined.
            if (info2.IsName("search_idle") || info2.IsName("GotoSearch") || info2.IsName("GotoStadium") || GameManager.m_GameMode != eGameMode.DEFAULT || 0 < (int)panel.GetMatchState() )
            {
                Singleton<ClientMGR>.Instance.ResponseFriendMatch( friendAccount, false, -55 );
                return;
            }

            panel.SetMatchState( SocialPanel.State.Recive );
            SingletonObject<SoundManager>.Instance.PlayFX( "fx_lobby_start_friendship" );
            SingletonObject<UIManager>.Instance.OpenPopupDialogPanel( string.Format( Singleton<DataManager>.Instance.GetLanguage( "msg_match" ), parse["nickName"].Value ) );

            // An active panel gets the info through SetAcceptMatching; a panel that is inactive in
            // the hierarchy gets it through SetInfoMatching instead.
            if (panel.gameObject.activeInHierarchy)
                panel.SetAcceptMatching( info );
            else
                panel.SetInfoMatching( info );
        }
    }
}
