/*
 * Builds a goal check packet: the packet id, a constant ushort 1, then the scoring user's index.
 */
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class PKT_C_CHECK_GOAL : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_CHECK_GOAL() : base(GAME_PROTOCOL.TCP_PACKET.C_CHECK_GOAL)

        {
        }

        public PKT_C_CHECK_GOAL Init(ulong goal_useridx)
        {
            EncodeTPacket();				// Packet ID 설정
            Encode((ushort)1);
            Encode(goal_useridx);

            return this;
        }
    }
}
