/*
 * Reads a result int after the header and, only on RECV_SUCCESS, asks NetworkManager for club
 * invites; any other result is ignored.
 */
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class PKT_S_REFRESH_REQUEST_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_REFRESH_REQUEST_ACK() : base(GAME_PROTOCOL.TCP_PACKET.PKT_S_REFRESH_REQUEST_ACK)

        {
        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            int res = DecodeTint(buff);
            if (res == (int)ServerRespons.RECV_SUCCESS)
            {
                Singleton<NetworkManager>.Instance.GetInviteClub();
            }
        }
    }
}
