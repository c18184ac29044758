/*
 * Builds the two-sided goal check request with the same layout as PKT_C_CHECK_GOAL: packet id,
 * ushort 1, then the scoring user's index.
 */
using UnityEngine;


namespace GAME_PACKET_DATA
{
    //양방향 골 판정
    public class PKT_C_GOAL_CHECK_2P_SYN : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_GOAL_CHECK_2P_SYN() : base(GAME_PROTOCOL.TCP_PACKET.C_GOAL_CHECK_2P_SYN)

        {
        }

        public PKT_C_GOAL_CHECK_2P_SYN Init(ulong goal_useridx)
        {
            EncodeTPacket();                // Packet ID 설정
            Encode((ushort)1);
            Encode(goal_useridx);

            return this;
        }
    }
}
