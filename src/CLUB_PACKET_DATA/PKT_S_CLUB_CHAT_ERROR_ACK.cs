/*
 * Handles a club error reply by reading one int error code, casting it to ClubErrorType and
 * showing the matching error message.
 */
using UnityEngine;

namespace CLUB_PACKET_DATA
{
    public class PKT_S_CLUB_CHAT_ERROR_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_CLUB_CHAT_ERROR_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_CLUB_CHAT_ERROR_ACK)
        {

        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            int iRes = DecodeTint(buff);

            // Only this error code closes the loading popup before the message; other codes leave
            // the popup as it is.
            if (iRes == (int)ClubErrorType.CLUB_ERROR_SUPPORT) //콕팝 두개 이상 선물시
            {
                SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.popup_loading);
            }

            SingletonObject<SystemManager>.Instance.CallErrorMessage((ClubErrorType)iRes);

        }

    }
}
