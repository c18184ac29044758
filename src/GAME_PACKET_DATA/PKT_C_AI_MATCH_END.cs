/*
 * Reports the end of an AI match. Init writes the header, then reads the result, end type, goal
 * counts, death counts, play time and host flag from GameManager, BaseMode and AiUtility, and
 * encodes them in a fixed order. Calling Init also starts a result timeout on SystemManager, so
 * building the packet has that side effect.
 */
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;

namespace GAME_PACKET_DATA
{
    public class PKT_C_AI_MATCH_END : PACKET_BASE
    {
        public PKT_C_AI_MATCH_END() : base(TCP_PACKET.C_AI_MATCH_END) { }

        public PKT_C_AI_MATCH_END Init()
        {
            EncodeTPacket();

            int nGameReuslt = GameManager.GetAiMode_GameReult();
            // The end type is narrowed to ushort and then widened to int, so it is written through
            // the int overload of Encode.
            int nGameEndType = (ushort)BaseMode.m_GameEndType;
            byte cUserGoalCnt = BaseMode.m_PlayerGoals;
            byte cOpGoalCnt = BaseMode.m_OpponentGoals;
            int nUserDeadCount = AiUtility.Get_Cookie_DeadCount(false);
            int nUserUsingSec = AiUtility.FloatTimeToSec(BaseMode.m_PlayTimeForAi);
            int nAiDeadCount = AiUtility.Get_Cookie_DeadCount( true );
            int nUserFirst = BaseMode.m_isHost ? 1 : 0;
            
            // The field order must match what the receiver decodes: two ints, two bytes for the
            // goal counts, then four ints.
            Encode(nGameReuslt);
            Encode(nGameEndType);
            Encode(cUserGoalCnt);
            Encode(cOpGoalCnt);
            Encode(nUserDeadCount);
            Encode(nUserUsingSec);
            Encode(nAiDeadCount);
            Encode(nUserFirst);

            // The wait for the AI result reply starts while the packet is being built.
            SingletonObject< SystemManager >.Instance.StartAiResultTimeOutEnumerator();
            Debug.LogFormat("<b><color=yellow> PKT_C_AI_MATCH_END_SYN:: nGameReuslt {0}, nGameEndType ={1}, cUserGoalCnt = {2} , nUserFirst = {3} </color></b>", nGameReuslt, nGameEndType , cUserGoalCnt, nUserFirst);
            return this;
        }
    }
}
