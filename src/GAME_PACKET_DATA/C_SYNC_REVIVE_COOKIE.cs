/*
 * Builds the revive-cookie sync packet as the packet id followed by at least three int entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GAME_PACKET_DATA
{
    public class C_SYNC_REVIVE_COOKIE : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public C_SYNC_REVIVE_COOKIE() : base(GAME_PROTOCOL.TCP_PACKET.C_SYNC_REVIVE_COOKIE)
        {

        }

        public C_SYNC_REVIVE_COOKIE Init(List<int> cookies)
        {
            EncodeTPacket();

            for(int i = 0; i < cookies.Count; ++i)
            {
                Encode(cookies[i]);
            }

            // Pads with zeros up to three entries; for example two cookies give id, id, 0. With
            // three or more cookies no padding is added and every entry is written.
            for(int i = cookies.Count; i < 3; ++i)
            {
                Encode(0);
            }
            return this;
        }
    }
}
