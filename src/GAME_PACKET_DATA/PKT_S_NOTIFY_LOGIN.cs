/*
 * Runs the TCP login handshake. PKT_C_LOGIN sends the user index, access token and nickname. The
 * server's login notice marks ClientMGR as logged in, and the login reply may send the client back
 * into its room. The first notice only clears m_IsFirstLogin, while every later notice fetches
 * relogin data and remaining time.
 */
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class PKT_S_NOTIFY_LOGIN : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_NOTIFY_LOGIN() : base(GAME_PROTOCOL.TCP_PACKET.S_NOTIFY_LOGIN)

        {
        }

        //로그인 받았음을 확인시켜줌
        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            Debug.Log("tcp server에 연결 성공");
            Singleton<ClientMGR>.Instance.Login();

            if (!AccountManager.m_IsFirstLogin)
            {
                Singleton<NetworkManager>.Instance.GetReloginData();
                Singleton<NetworkManager>.Instance.getRemainTime();
            }
            else
            {
                AccountManager.m_IsFirstLogin = false;
            }

        }

    }

    public class PKT_C_LOGIN : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_LOGIN() : base(GAME_PROTOCOL.TCP_PACKET.C_LOGIN)

        {
        }

        //로그인가능한지 확인함
        public PKT_C_LOGIN init()
        {
            EncodeTPacket();				// Packet ID 설정
            Debug.Log("tcp server에 로그인 요청");
            // Layout: packet id, user index, access token, then nickname.
            Encode(AccountManager.user_idx);
            EncodeTstring(Singleton<NetworkManager>.Instance.AccessToken);
            EncodeTstring(AccountManager.nick_name);

            return this;
        }
    }

    public class PKT_S_LOGIN_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_S_LOGIN_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_LOGIN_ACK)
        {
        }

        //로그인 받았음을 확인시켜줌
        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            // isWorldLoginSuccess lets only the first reply act; repeated replies return at once
            // without touching the room.
            if (Singleton<ClientMGR>.Instance.isWorldLoginSuccess)
            {
                return;
            }

            Singleton<ClientMGR>.Instance.isWorldLoginSuccess = true;

            // With a stored room key, a server move joins with false and then clears m_MoveServer;
            // otherwise the join passes true. With no key, no join happens.
            if(!string.IsNullOrEmpty(Singleton<ClientMGR>.Instance.m_RoomKey))
            {
                if (Singleton<ClientMGR>.Instance.m_MoveServer)
                {
                    Singleton<ClientMGR>.Instance.JoinRoom(false);
                    Singleton<ClientMGR>.Instance.m_MoveServer = false;
                }
                else
                {
                    Singleton<ClientMGR>.Instance.JoinRoom(true);
                }
            }
        }

    }
}
