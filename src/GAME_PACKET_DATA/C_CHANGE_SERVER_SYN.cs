/*
 * Builds a header-only change-server request: Init writes the packet header through EncodeTPacket
 * and returns the same instance so the call can be chained.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GAME_PACKET_DATA
{
    public class C_CHANGE_SERVER_SYN : PACKET_BASE
    {
        public C_CHANGE_SERVER_SYN() : base( TCP_PACKET.C_CHANGE_SERVER_SYN ) { }

        public C_CHANGE_SERVER_SYN Init()
        {
            EncodeTPacket();

            return this;
        }

    }
}
