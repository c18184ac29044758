/*
 * Defines the club server's TCP packets and what happens when each is sent or received. The accept
 * packet from the server starts the club login, and the login packet carries the user index and
 * access token. The login acknowledgement marks the client as logged in and starts the heartbeat
 * and chat sending. Outgoing packets call EncodeTPacket before writing fields and incoming ones
 * call base.MasterDecode before reading; both sides must keep the same field order. An incoming
 * chat message updates the open club panel or goes to AccountManager.
 */
using UnityEngine;

namespace CLUB_PACKET_DATA {
	public class PKT_S_CLUB_ACCEPT_SERVER : GAME_COMMONHEADPACKET.PACKET_BASE
	{
		public PKT_S_CLUB_ACCEPT_SERVER() : base(GAME_PROTOCOL.TCP_PACKET.S_CLUB_ACCEPT_SERVER) {}

		public override void MasterDecode (byte[] buff)
		{
			base.MasterDecode (buff);
			Debug.Log ("tcp club server에 연결 성공");

			Singleton<ClientMGR>.Instance.ClubLogin();
		}
	}
	public class PKT_C_CLUB_LOGIN : GAME_COMMONHEADPACKET.PACKET_BASE
	{
		public PKT_C_CLUB_LOGIN() : base(GAME_PROTOCOL.TCP_PACKET.C_CLUB_LOGIN)
		{
			
		}
		public PKT_C_CLUB_LOGIN init()
		{
			EncodeTPacket ();

			Debug.Log ("tcp club server에 로그인 요청");

			Encode (AccountManager.user_idx);
			EncodeTstring (Singleton<NetworkManager>.Instance.AccessToken);
			return this;
		}
	}

	public class PKT_S_CLUB_LOGIN_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
	{
		public PKT_S_CLUB_LOGIN_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_CLUB_LOGIN_ACK) {}

		public override void MasterDecode (byte[] buff)
		{
			base.MasterDecode (buff);

			// Only the first acknowledgement is processed; later ones return before reading the
			// payload.
			if (Singleton<ClientMGR>.Instance.isClubLoginSuccess)
				return;

			bool bSuccess = DecodeTbool (buff);

			if (bSuccess) {
				AccountManager.isConnectClubServer = true;

				//heartbeat 시작
				SystemManager.ClubHeartBeatServerCommand();
				//club chat 보내기
				SystemManager.ClubMessageSendCommand();
			}

			// Set even when the login failed, so any later acknowledgement is ignored either way.
			// Touch input is unblocked in both cases.
			Singleton<ClientMGR>.Instance.isClubLoginSuccess = true;
			SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
		}
	}
	public class PKT_C_CLUB_CHAT : GAME_COMMONHEADPACKET.PACKET_BASE
	{
		public PKT_C_CLUB_CHAT() : base(GAME_PROTOCOL.TCP_PACKET.C_CLUB_CHAT) {}

		public PKT_C_CLUB_CHAT init(ClubChat content_type, string content, int cookie_id)
		{
			EncodeTPacket ();

			Encode ((ushort)content_type);
			EncodeTstring (content);
			Encode (cookie_id);
			return this;
		}
	}
	//서버에서 보내준 채팅
	public class PKT_S_CLUB_CHAT_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
	{
		public PKT_S_CLUB_CHAT_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_CLUB_CHAT_ACK) {}

		public override void MasterDecode (byte[] buff)
		{
			base.MasterDecode (buff);
			// Fields are read in wire order. Changing the sequence or the width of any field would
			// misread everything after it.
			ClubHistoryInfo info = new ClubHistoryInfo ();
			info.idx = DecodeTulong (buff);
			info.senderIdx = DecodeTulong (buff);
			info.senderNickname = DecodeTstring (buff);
			info.senderShard_id = DecodeTint (buff);
			info.senderGrade = DecodeTint (buff);
			info.contentType = (ushort)DecodeTushort (buff);
			info.content = DecodeTstring (buff);
			info.cookieID = (ushort)DecodeTint (buff);
			info.maxSupportCount = DecodeTint (buff);
			info.preHistoryIdx = DecodeTulong (buff);

			ClubPanel panel = SingletonObject<UIManager>.Instance.GetPanel<ClubPanel>(UIKey.Club_Panel);

			if (panel)
			{
				// A non-zero preHistoryIdx names an entry that this message replaces. That entry
				// is removed before the new one is added.
				if (info.preHistoryIdx != 0)
				{
					panel.RemoveHistory(info.preHistoryIdx);
				}

				// The view is updated only when AddHistory accepts the entry.
				if (panel.AddHistory(info, true))
				{
					panel.AddHistoryView(info);
					panel.AddUpdateHistory(info);
				}
			}
			else
			{
				// When the club panel is not open, the decoded message goes to AccountManager
				// instead.
				AccountManager.ExcuteClubPacket(info);
			}
		}
	}

	public class PKT_C_CLUB_SUPPORT_COOKIE : GAME_COMMONHEADPACKET.PACKET_BASE
	{
		public PKT_C_CLUB_SUPPORT_COOKIE() : base(GAME_PROTOCOL.TCP_PACKET.C_CLUB_SUPPORT_COOKIE) {}

		public PKT_C_CLUB_SUPPORT_COOKIE init(ClubSupportChat data)
		{
			EncodeTPacket ();

			Encode (data.historyIdx);

			return this;
		}
	}
}
