/*
 * Request with no payload; it carries only the C_AI_MATCH_START_SYN protocol id.
 */
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class PKT_C_AI_MATCH_START_SYN : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_AI_MATCH_START_SYN() : base(GAME_PROTOCOL.TCP_PACKET.C_AI_MATCH_START_SYN)

        {
        }

    }
}
