/*
 * Packet with no payload whose protocol id is whatever raw uint is passed in.
 */
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class INTERNAL_EVENT : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public INTERNAL_EVENT(uint event_id) : base((GAME_PROTOCOL.TCP_PACKET)event_id)
        {
        }

    }
}
