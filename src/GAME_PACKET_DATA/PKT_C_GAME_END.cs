/*
 * Declares a game-end packet type with no payload encoding or decode handling of its own.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class PKT_C_GAME_END : PACKET_BASE
    {
        public PKT_C_GAME_END() : base( TCP_PACKET.C_GAME_END ) { }
    }
}
