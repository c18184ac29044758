/*
 * Reacts to a change in the room's session state, which arrives as an int mapped onto a private
 * enum. NONE is ignored. Any other value shows a popup keyed by the state name, then adjusts the
 * turn flow, any running replay and the sync role, and leaves this client as the sync sender.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GAME_PACKET_DATA
{
    public class PKT_S_CHANGE_ROOM_STATE_ACK : PACKET_BASE
    {
        private enum ROOM_SESSION_STATE
        {
            NONE,
            PLAY,
            PLAY_SYNC,
            APP_PAUSE
        };

        public PKT_S_CHANGE_ROOM_STATE_ACK() : base( TCP_PACKET.S_CHANGE_ROOM_STATE_ACK ) { }
        
        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            int roomSessionState = DecodeTint(buff);

            ROOM_SESSION_STATE ss = (ROOM_SESSION_STATE)roomSessionState;
            if (ss == ROOM_SESSION_STATE.NONE)
            {
                return;
            }

            // The popup key is the enum name plus "_Message", such as APP_PAUSE_Message; an int
            // outside the enum turns into its number as the name.
            SingletonObject<UIManager>.Instance.OpenPopupDialogPanelKey(string.Format(ss.ToString() + "_Message"));
            // A client that is already the sync sender stops here.
            if (GameManager.isSyncState( eSyncState.TRANSFER) == true)
            {
                Debug.LogFormat("<color=yellow>동기화 전송해야 되는데 상대방이 나갔다.</color>");
                return;
            }

            // When it is the other side's turn, a CHANGE_ROOM_STATE flow job is queued.
            if (BaseMode.m_MyTurn == false)
            {
                SingletonObject< GameManager >.Instance.PushChangeFlowStateJob( this, FlowState.CHANGE_ROOM_STATE);
            }

            // A running replay is given a null LAST chunk.
            if (BaseMode.m_ReplayController.isReplaying())
            {
                BaseMode.m_ReplayController.ReceiveData( null, ReplayType.LAST );
            }

            // A client that was waiting for sync data restarts play itself and clears its rejoin
            // flags.
            if(GameManager.isSyncState( eSyncState.RECEIVER ) == true)
            {
                Debug.LogFormat("<color=yellow>동기화 패킷을 수신해야 되는데 상대방이 나갔다.</color>");
                SingletonObject<GameManager>.Instance.ReopenUI(5);
                SingletonObject<GameManager>.Instance.OnStartGameEvent(false);
                Singleton<ClientMGR>.Instance.isRejoin = false;
                GameManager.m_isRejoinUI = false;
            }

            GameManager.SyncState = eSyncState.TRANSFER;
        }
    }
}
