/*
 * Builds the auto-skill check packet from a queue of start-turn skill entries. The queue is
 * drained as it is encoded, and each entry and then the queue itself are handed back to
 * ReplayController.
 */
using UnityEngine;


namespace GAME_PACKET_DATA
{
    public class PKT_C_CHECK_AUTO_SKILL : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_CHECK_AUTO_SKILL() : base(GAME_PROTOCOL.TCP_PACKET.C_CHECK_AUTO_SKILL)

        {
        }

        public PKT_C_CHECK_AUTO_SKILL Init(SimpleQue<SendStartTurnSkillInfo> info)
        {
            EncodeTPacket();

            ReplayController replay = Singleton<ReplayController>.Instance;
            {
                // The count is written before the loop because popping empties the queue. Each
                // entry then adds its user index, object id and skill id.
                Encode((ushort)info.Count);
                while (info.Count > 0)
                {
                    SendStartTurnSkillInfo sendStartTurnSKillinfo = info.Pop();

                    Encode(sendStartTurnSKillinfo.m_user_idx);
                    Encode(sendStartTurnSKillinfo.m_ObjectID);
                    Encode(sendStartTurnSKillinfo.m_SkillID);

                    Util.Trace("[Send,Auto]userUdx{0} SkillId{1} ObjectID {2}",
                        sendStartTurnSKillinfo.m_user_idx, sendStartTurnSKillinfo.m_SkillID, sendStartTurnSKillinfo.m_ObjectID);

                    // An entry is handed to ReplayController only after its fields are encoded.
                    // The caller's queue is empty once Init returns.
                    replay.DELETE_SendStartTurnSKillinfo(sendStartTurnSKillinfo);
                }
                replay.DELETE_StartTurnSKillinfoList(info, true);
            }
            return this;
        }
    }
}
