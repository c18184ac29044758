/*
 * Applies a club mark change from the server: one byte is read and stored on the local club, but
 * only when the account has a club.
 */
using UnityEngine;


namespace CLUB_PACKET_DATA
{
    public class S_CLUB_CHANGE_MARK_ACK : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public S_CLUB_CHANGE_MARK_ACK() : base(GAME_PROTOCOL.TCP_PACKET.S_CLUB_CHANGE_MARK_ACK)

        {
        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            byte mark = DecodeTbyte(buff);

            if (AccountManager.club.ExistClub())
                AccountManager.club.mark = mark;
        }

    }
}
