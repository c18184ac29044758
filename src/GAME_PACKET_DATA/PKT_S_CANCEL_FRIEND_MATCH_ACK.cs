/*
 * Handles the server's notice that a friend match was cancelled. It reads nothing from the buffer
 * and acts only when the social panel exists and its match state is not None.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;

namespace GAME_PACKET_DATA
{
    public class PKT_S_CANCEL_FRIEND_MATCH_ACK : PACKET_BASE
    {
        public PKT_S_CANCEL_FRIEND_MATCH_ACK() : base( TCP_PACKET.S_CANCEL_FRIEND_MATCH_ACK ){ }
        
        public override void MasterDecode( byte[] buff )
        {
            SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>( UIKey.SocialPanel );
            if(panel == null)
            {
                return;
            }

            if (panel.GetMatchState() == SocialPanel.State.None)
            {
                return;
            }

            // If this client sent the request, the request is cancelled. Otherwise the received
            // invitation is withdrawn, with a popup naming the other user and a decline sound.
            if (panel.IsRequest( ))
            {
                panel.CancelRequestMatching( );
            }
            else
            {
                SingletonObject<UIManager>.Instance.OpenPopupDialogPanel( string.Format( Singleton<DataManager>.Instance.GetLanguage( "mgs_match_cancle" ), panel.GetMatchUserName( ) ) );
                panel.CancelAcceptMatching( false );
                SingletonObject<SoundManager>.Instance.PlayFX( "fx_lobby_decline_friendship" );
            }
        }
    }
}
