/*
 * Assigns this client's role in room resynchronisation. A result of 1 makes it the sender. When
 * the game end type is 0, the sender sends each sync type in turn from a coroutine on
 * SystemManager and then ends the sync. Any other result makes the client the receiver. The
 * sender's state stays TRANSFER until the coroutine finishes and resets it to NONE.
 */
using System.Collections;
using System.Collections.Generic;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GAME_PACKET_DATA
{
    public class PKT_S_START_SYNC_ROOM_ACK : PACKET_BASE
    {
        public PKT_S_START_SYNC_ROOM_ACK() : base(TCP_PACKET.S_START_SYNC_ROOM_ACK) { }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            int nResultCode = DecodeTint(buff);	// 1(동기화페킷 전송자) , 2 (동기화패킷 수신대기자)
            if(GameManager.isSyncState( eSyncState.RECEIVER ) == true) {
                Debug.LogFormat("<b><color=yellow>게임룸 동기화 시작 {0}, 동기화 수신자 상태</color></b>", nResultCode);
            }
            if(GameManager.isSyncState( eSyncState.TRANSFER ) == true) {
                Debug.LogFormat("<b><color=yellow>게임룸 동시화 시작 {0}, 동기화 전송자 상태</color></b>", nResultCode);
            }
            if (nResultCode == 1)
            {
                // Sender 값 송신이 시작된다
                GameManager.SyncState = eSyncState.TRANSFER;
                // With a non-zero end type, the state becomes TRANSFER but no data is sent from
                // here.
                if((ushort)BaseMode.m_GameEndType == 0) { // 이면 게임이 정상 종료. 
                    SingletonObject< SystemManager >.Instance.StartCoroutine( Send_Syn( ) );
                }
            }
            else
            {
                // Reciver 값 송신이 시작된다
                if(Singleton<ClientMGR>.Instance.isRejoin == false)
                {
                    Debug.LogFormat("<color=yellow>나올수 없는 상태, 서버문제</color>");
                }

                GameManager.SyncState = eSyncState.RECEIVER;
            }
        }
        private IEnumerator Send_Syn()
        {
            // Walks the SyncType values from Ball to UiUpper inclusive, waiting 0.01 real-time
            // seconds before each one, so time scale does not slow the sequence.
            for (SyncType itr = SyncType.Ball; itr <= SyncType.UiUpper; ++itr) {
                //이것을 다 보내면 보내는 프로세스가 종료된다
                yield return new WaitForSecondsRealtime(0.01f);
                Singleton< ClientMGR >.Instance.SyncRoom(itr);
            }

            // The end marker is sent only after every sync type has gone out; then the
            // reconnection popup opens and the sync state is cleared.
            Singleton< ClientMGR >.Instance.SyncEndRoom( );

            SingletonObject<UIManager>.Instance.OpenPopupDialogPanelKey( "RECONNECTION_Message" );
            GameManager.SyncState = eSyncState.NONE;
        }
    }
}
