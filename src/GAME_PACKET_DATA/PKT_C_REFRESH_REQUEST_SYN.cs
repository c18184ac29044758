/*
 * Builds a refresh request: the packet id, a ulong index, then the RefreshType value written as an
 * int.
 */
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class PKT_C_REFRESH_REQUEST_SYN : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_REFRESH_REQUEST_SYN() : base(GAME_PROTOCOL.TCP_PACKET.PKT_C_REFRESH_REQUEST_SYN)

        {
        }

        public PKT_C_REFRESH_REQUEST_SYN init(ulong idx, RefreshType refreshType)
        {
            EncodeTPacket();				// Packet ID 설정

            Encode(idx);
            Encode((int)refreshType);

            return this;
        }

    }
}
