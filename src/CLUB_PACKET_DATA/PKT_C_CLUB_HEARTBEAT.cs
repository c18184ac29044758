/*
 * Club heartbeat packet with no payload; only its protocol id is set.
 */
using UnityEngine;

namespace CLUB_PACKET_DATA
{
    public class PKT_C_CLUB_HEARTBEAT : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_CLUB_HEARTBEAT() : base(GAME_PROTOCOL.TCP_PACKET.C_CLUB_HEARTBEAT)
        {

        }

    }
}
