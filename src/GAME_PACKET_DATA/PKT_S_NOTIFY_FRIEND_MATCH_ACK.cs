/*
 * Handles the answer to this client's friend match request. It reads the opponent index, an error
 * code and a success flag, and clears the pending request on the social panel. On success it asks
 * the client manager to create the friend match game. On failure it shows a notice whose text is
 * looked up by the error code's name.
 */
using System;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GAME_PACKET_DATA
{
    public class PKT_S_NOTIFY_FRIEND_MATCH_ACK : PACKET_BASE
    {
        public PKT_S_NOTIFY_FRIEND_MATCH_ACK() : base(TCP_PACKET.S_NOTIFY_FRIEND_MATCH_ACK) { }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            ulong nOpponentUserIdx = DecodeTulong(buff);
            int eErrorType = DecodeTint(buff);
            bool result = DecodeTbool(buff);
            string nickname = string.Empty;
            System.Action action = null;
            // Without the panel, the nickname stays empty and the notice gets no close action.
            SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
            if(panel)
            {
                action = panel.InactiveMatching;
                panel.CancelRequestMatching();
                nickname = panel.GetMatchUserName();
            }

            if (result)
            {
                //성공
                Singleton<ClientMGR>.Instance.CreateFriendMatchGame( nOpponentUserIdx );
            }
            else
            {
                string text = string.Empty;
                PopupBase popup = SingletonObject<UIManager>.Instance.CreatePanel<PopupBase>( UIKey.popup_notice );
                if(popup)
                {
                    // The error int is cast to ErrorType, and its name is used as the language
                    // key, then formatted with the opponent's nickname.
                    popup.SetText( string.Format( Singleton<DataManager>.Instance.GetLanguage( ((ErrorType)eErrorType).ToString( ) ), nickname ) );
                    SingletonObject<UIManager>.Instance.OpenPanel<PopupBase>( UIKey.popup_notice, action );
                    SingletonObject<SoundManager>.Instance.PlayFX( "fx_lobby_decline_friendship" );
                }
            }
        }
    }
}
