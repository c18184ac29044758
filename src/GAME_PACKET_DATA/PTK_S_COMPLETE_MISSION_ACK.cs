/*
 * Applies mission completions sent by the server. It reads a count and that many int ids, marks
 * each one complete in AchievementMgr, raises the stadium panel's new count, and then asks
 * NetworkManager to check achievements.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GAME_PACKET_DATA
{
    public class PTK_S_COMPLETE_MISSION_ACK : PACKET_BASE
    {
        public PTK_S_COMPLETE_MISSION_ACK() : base(TCP_PACKET.S_COMPLETE_MISSION_ACK) { }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            
            ushort iam_count = DecodeArrayCount(buff);
            // The new count is raised by the full count before any id is read, including when the
            // count is 0.
            StadiumPanel.IncrementNewCountCommand( 2, iam_count );
            if (0 < iam_count)
            {
                for (byte i = 0; i < iam_count; ++i)
                {
                    int iam_cost = DecodeTint(buff);
                    
                    Debug.LogFormat("PTK_RS_COMPLETE_MISSION_ACK {0}", iam_cost );
                    SingletonObject<AchievementMgr>.Instance.SetInfo(iam_cost, MissionResult.MissionComplete);
                    SingletonObject<AchievementMgr>.Instance.UpdateAchievementComplete(iam_cost);
                }
            }
            
            
            Singleton<NetworkManager>.Instance.checkAchievement();
        }
    }
}
