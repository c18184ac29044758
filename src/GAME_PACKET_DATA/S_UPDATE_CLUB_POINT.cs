/*
 * Receives a club point update: it reads the club index, the point total and the goal point, then
 * queues the point and goal point on ClientMGR as a club message.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine.SceneManagement;

namespace GAME_PACKET_DATA{
    public class S_UPDATE_CLUB_POINT : PACKET_BASE
    {
        public S_UPDATE_CLUB_POINT() : base(TCP_PACKET.S_UPDATE_CLUB_POINT) { }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            ulong mClubIdx = DecodeTulong(buff);
            int point = DecodeTint(buff);
            byte cOa_goal_point = DecodeTbyte(buff);


            // The club index is not part of the queued message and appears only in the log.
            Singleton<ClientMGR>.Instance.PushClubMessage( point, cOa_goal_point );

            UnityEngine.Debug.LogFormat("club_idx : {0}, club_point : {1}, goal_point : {2}", mClubIdx, point, cOa_goal_point);
        }
    }
}
