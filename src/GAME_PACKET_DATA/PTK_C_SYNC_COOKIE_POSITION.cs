/*
 * Sends and receives a cookie's target position: user index, object id, then x and y as floats.
 */
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class PTK_C_SYNC_COOKIE_POSITION : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PTK_C_SYNC_COOKIE_POSITION() : base(GAME_PROTOCOL.TCP_PACKET.C_SYNC_COOKIE_POSITION)

        {
        }

        public PTK_C_SYNC_COOKIE_POSITION Init(Player p, Vector3 target_pos)
        {
            EncodeTPacket();				// Packet ID 설정

            Encode(p.UserIdx);
            Encode(p.ObjectID);
            Encode(target_pos.x);
            Encode(target_pos.y);

            return this;
        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);

            ulong user_idx = DecodeTulong(buff);
            ushort c_id = DecodeTushort(buff);
            float c_x = DecodeTfloat(buff);
            float c_y = DecodeTfloat(buff);

            Debug.LogFormat("{0}({1}) : {2},{3}",user_idx , c_id, c_x, c_y);
            // The cookie is looked up by its id together with its owner's index.
            Player p = BaseMode.FindCookie(c_id, user_idx);
            // The received coordinates are negated on both axes; for example, x 2 and y 3 give
            // (-2, -3, 0).
            BaseMode.MoveToCookie(p, Vector3.left * c_x + Vector3.down * c_y);
        }
    }
}
