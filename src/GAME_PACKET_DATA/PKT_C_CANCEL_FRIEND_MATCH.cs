/*
 * Builds the request to cancel a friend match: Init writes the header, then the friend's 64-bit
 * account id, and returns the same instance.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;

namespace GAME_PACKET_DATA
{
    public class PKT_C_CANCEL_FRIEND_MATCH : PACKET_BASE
    {
        public PKT_C_CANCEL_FRIEND_MATCH() : base(TCP_PACKET.C_CANCEL_FRIEND_MATCH) { }
        
        public PKT_C_CANCEL_FRIEND_MATCH Init(ulong friendAccount)
        {
            EncodeTPacket();

            Encode(friendAccount);
            return this;
        }
    }
}
