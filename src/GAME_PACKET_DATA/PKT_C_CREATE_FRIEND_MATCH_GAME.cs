/*
 * Builds the create-friend-match request carrying the given user index, and sets the client room
 * key from the local account index, so 42 gives "42withRoom".
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;

namespace GAME_PACKET_DATA
{
    public class PKT_C_CREATE_FRIEND_MATCH_GAME : PACKET_BASE
    {
        public PKT_C_CREATE_FRIEND_MATCH_GAME() : base(TCP_PACKET.C_CREATE_FRIEND_MATCH_GAME) { }

        public PKT_C_CREATE_FRIEND_MATCH_GAME Init(ulong user_idx)
        {
            EncodeTPacket();

            Encode(user_idx);
            Singleton<ClientMGR>.Instance.m_RoomKey = string.Format("{0}withRoom", AccountManager.user_idx);
            return this;
        }
    }
}
