/*
 * Reads the current club points and goal points as two ints and passes them to the static
 * ClubPanel.UpdateClubPoint, so no panel instance is needed.
 */
using UnityEngine;


namespace CLUB_PACKET_DATA
{
    public class S_CLUB_POINT_REFRESH_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public S_CLUB_POINT_REFRESH_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_CLUB_POINT_REFRESH_ACK)

        {
        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            int club_point = DecodeTint(buff);
            int goal_point = DecodeTint(buff);

            ClubPanel.UpdateClubPoint(club_point, goal_point);
        }

    }
}
