/*
 * Sends a header-only match cancellation and handles its reply. MasterDecode reads an int result
 * code. Only 1 changes state: it clears the room key, then leaves the game scene if a game is
 * marked as playing, or opens the lobby panel otherwise.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;

namespace GAME_PACKET_DATA {
    public class PKT_C_CANCEL_MATCH : PACKET_BASE {
        public PKT_C_CANCEL_MATCH() : base(TCP_PACKET.C_CANCEL_MATCH) { }

        public PKT_C_CANCEL_MATCH Init() {
            EncodeTPacket();

            return this;
        }

        public override void MasterDecode(byte[] buff) {
            base.MasterDecode(buff);

            int packetResult = DecodeTint(buff);

            Debug.LogFormat("cancel matching:  retcode {0}", packetResult);

            // Any code other than 1 is only logged, and the room key and scene stay as they were.
            if (packetResult != 1) //매칭 취소 성공 
                return;

            Singleton<ClientMGR>.Instance.m_RoomKey = string.Empty;
            if (Singleton<ClientMGR>.Instance.m_isPlaying)
            {
                Singleton<ClientMGR>.Instance.m_isPlaying = false;
                SingletonObject<GameManager>.Instance.OnExitGameSceneEvent();
            }
            else
                SingletonObject<UIManager>.Instance.OpenPanel(UIKey.LobbyPanel);
        }
    }
}
