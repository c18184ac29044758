/*
 * Handles the server's change-server reply by reading an address and port and passing them to
 * CreateWorldSocket.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GAME_PACKET_DATA
{
    public class S_CHANGE_SERVER_ACK : PACKET_BASE
    {
        public S_CHANGE_SERVER_ACK() : base ( TCP_PACKET.S_CHANGE_SERVER_ACK ) { }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            string ip = DecodeTstring(buff);
            uint port = DecodeTuint(buff);

            ClientMGR cm = Singleton<ClientMGR>.Instance;

            Debug.LogFormat("<color=yellow>  ip : {0}     port : {1} </color>", ip, port);
            // A false return is logged as the same server and true as a move to a different one;
            // the method does nothing else with the result.
            if (cm.CreateWorldSocket(ip, (int)port) == false)
            {
                //같은 서버면
                Debug.Log("S_CHANGE_SERVER_ACK : 같은 서버 입니다.");
            }
            else
            {
                //다른 서버면
                Debug.Log("S_CHANGE_SERVER_ACK : 다른 서버로 이동합니다.");
            }
        }
    }
}
