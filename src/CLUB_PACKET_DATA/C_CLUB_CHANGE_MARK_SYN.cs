/*
 * Builds the request that sends a new club mark: init writes the packet id and then the mark as a
 * single byte.
 */
using UnityEngine;


namespace CLUB_PACKET_DATA
{
    public class C_CLUB_CHANGE_MARK_SYN : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public C_CLUB_CHANGE_MARK_SYN() : base(GAME_PROTOCOL.TCP_PACKET.C_CLUB_CHANGE_MARK_SYN)

        {
        }

        public C_CLUB_CHANGE_MARK_SYN init(byte mark)
        {
            EncodeTPacket();				// Packet ID 설정

            Encode(mark);

            return this;
        }



    }
}
