/*
 * Payload-free packet that carries only the C_APP_PAUSE protocol id.
 */
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class PKT_C_APP_PAUSE : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_APP_PAUSE() : base(GAME_PROTOCOL.TCP_PACKET.C_APP_PAUSE)

        {
        }

    }
}
