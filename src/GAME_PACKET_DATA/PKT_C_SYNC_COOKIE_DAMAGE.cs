/*
 * Builds a damage sync packet of four ints: attacker id, target id, active-skill flag and damage.
 */
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class PKT_C_SYNC_COOKIE_DAMAGE : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_SYNC_COOKIE_DAMAGE() : base(GAME_PROTOCOL.TCP_PACKET.C_SYNC_COOKIE_DAMAGE)

        {
        }

        public PKT_C_SYNC_COOKIE_DAMAGE Init(Player p, BaseObject bo, int damage)
        {
            EncodeTPacket();

            // Cookie ids combine object id and level; for example, ObjectID 2 at level 5 gives
            // 20005.
            int my_id = p.ObjectID * 10000 + p.m_CookieInfo.level;
            int target_id = 0;
            int is_active = 0;

            if (bo is CookieBallBase)
            {
                CookieBallBase cookie_ball = bo as CookieBallBase;

                //쿠키 id
                if(cookie_ball is Player)
                {
                    // Player targets use the same id scheme and report whether their skill is
                    // active. Other cookie balls are offset by KEEPER0_OBJECT_ID and keep
                    // is_active at 0.
                    Player player = cookie_ball as Player;
                    target_id = player.ObjectID * 10000 + player.m_CookieInfo.level;
                    is_active = player.isActiveSkill ? 1 : 0;
                }
                else
                {
                    target_id = cookie_ball.ObjectID + (int)GAME_OBJECT_ID.KEEPER0_OBJECT_ID;
                }
                
            }
            else
            {
                //스토퍼 몬스터
                target_id = 65500;
            }

            

            // Any target that is not a CookieBallBase is sent as 65500 with is_active 0.
            Encode(my_id);
            Encode(target_id);
            Encode(is_active);
            Encode(damage);

            return this;
        }
    }
    }
