/*
 * Builds the header-only matchmaking request; Init writes the packet header and returns the same
 * instance so the call can be chained.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;

namespace GAME_PACKET_DATA
{
    //  요청 매칭 패킷 
    public class PKT_C_REQUEST_MATCH : PACKET_BASE
    {
        public PKT_C_REQUEST_MATCH() : base(TCP_PACKET.C_REQUEST_MATCH) { }

        //  매칭 요청
        public PKT_C_REQUEST_MATCH Init()
        {
            EncodeTPacket();

            return this;
        }
    }
}
