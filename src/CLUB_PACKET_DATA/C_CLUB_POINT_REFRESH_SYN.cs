/*
 * Builds the club point refresh request: init writes the packet id, then the club index as a
 * ulong, then the club points and goal points as ints, in that order.
 */
using UnityEngine;


namespace CLUB_PACKET_DATA
{
    public class C_CLUB_POINT_REFRESH_SYN : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public C_CLUB_POINT_REFRESH_SYN() : base(GAME_PROTOCOL.TCP_PACKET.C_CLUB_POINT_REFRESH_SYN)

        {
        }

        public C_CLUB_POINT_REFRESH_SYN init(ulong club_idx, int clubPoint, int goalPoint)
        {
            EncodeTPacket();				// Packet ID 설정

            Encode(club_idx);
            Encode(clubPoint);
            Encode(goalPoint);

            return this;
        }



    }
}
