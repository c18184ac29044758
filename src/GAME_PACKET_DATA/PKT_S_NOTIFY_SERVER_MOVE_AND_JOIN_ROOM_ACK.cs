/*
 * Directs the client to the server that holds its match room. It reads an address, a port and the
 * room key, and stores the key on ClientMGR. It joins directly when CheckMoveWorldServer returns
 * true; otherwise it flags a server move and opens a world socket to the given address.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GAME_PACKET_DATA
{
    public class PKT_S_NOTIFY_SERVER_MOVE_AND_JOIN_ROOM_ACK : PACKET_BASE
    {
        public PKT_S_NOTIFY_SERVER_MOVE_AND_JOIN_ROOM_ACK() : base(TCP_PACKET.S_NOTIFY_SERVER_MOVE_AND_JOIN_ROOM_ACK) { }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            string ip = DecodeTstring(buff);
            uint port = DecodeTuint(buff);

            ClientMGR cm = Singleton<ClientMGR>.Instance;

            // The room key is read after the ip and port, matching the payload order, and is
            // stored before either branch runs.
            cm.m_RoomKey = DecodeTstring( buff );

            Debug.LogFormat("<color=yellow>server_move_and_join  ip : {0}     port : {1} </color>", ip, port);

            if (cm.CheckMoveWorldServer(ip, (int)port))
            {
                Debug.LogFormat("<color=yellow>게임서버에 로그인</color>");
                //월드서버
                Singleton<ClientMGR>.Instance.JoinRoom( false );
            }
            else
            { 
                cm.m_MoveServer = true;
                cm.CreateWorldSocket(ip, (int)port);

                Debug.LogFormat("<color=yellow>------------------- 매칭을 위해 다른 서버로 접속을 시도한다.------------------</color>");
            }
        }
    }
}
