/*
 * Handles the server's cancel-match acknowledgement by moving the stadium panel's animation from
 * searching back to the stadium view.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;

namespace GAME_PACKET_DATA {
    public class PKT_S_CANCEL_MATCH_ACK : PACKET_BASE {
        public PKT_S_CANCEL_MATCH_ACK() : base(TCP_PACKET.S_CANCEL_MATCH_ACK) { }

        public override void MasterDecode(byte[] buff) {
            base.MasterDecode( buff );

            StadiumPanel panel = SingletonObject<UIManager>.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
            if (panel)
            {
                AnimatorStateInfo info = panel.animator.GetCurrentAnimatorStateInfo(0);
                // Only the two search states trigger the rollback; in any other state, or when the
                // panel is missing, the packet changes nothing.
                if (info.IsName("search_idle") || info.IsName("GotoSearch"))
                {
                    panel.ChangeAnimation("GotoStadium");
                    panel.ResetRullAnimation();
                }
            }
        }
    }
}
