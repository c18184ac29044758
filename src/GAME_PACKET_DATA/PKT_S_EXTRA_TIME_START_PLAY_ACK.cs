/*
 * Starts extra time from the server's notice. It divides the received int by 1000 before passing
 * it on, so 30000 becomes 30.0.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GAME_PACKET_DATA
{
    public class PKT_S_EXTRA_TIME_START_PLAY_ACK : PACKET_BASE
    {
        public PKT_S_EXTRA_TIME_START_PLAY_ACK() : base( TCP_PACKET.S_EXTRA_TIME_START_PLAY_ACK ) { }

        public override void MasterDecode( byte[] buff )
        {
            base.MasterDecode( buff );

            int extraTime = DecodeTint( buff );
            SingletonObject<GameManager>.Instance.StartExtraGame(extraTime / 1000f);
        }

    }
}
