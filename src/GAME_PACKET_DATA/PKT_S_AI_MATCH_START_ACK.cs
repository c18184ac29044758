/*
 * Handles the AI match start reply by starting the current mode's game at once, without base
 * decoding or reading the buffer.
 */
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class PKT_S_AI_MATCH_START_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_AI_MATCH_START_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_AI_MATCH_START_ACK)

        {
        }

        public override void MasterDecode(byte[] buff)
        {
            //소켓받지 않아도됨
            GameManager.m_ModeObject.StartGame(true);
        }
    }
}
