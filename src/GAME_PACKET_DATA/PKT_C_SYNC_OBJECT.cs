/*
 * Carries a replay turn as a nested binary list. Init writes a replay type byte. For each replay
 * entry it then writes the game time, an animation byte and the entry's objects. For each object
 * it writes the owner index, id, position, velocity, stamina, skill energy, the active skills with
 * their targets, and two closing type bytes. MasterDecode reads the same layout back through
 * ReplayController factory methods, negating position and velocity, and hands the rebuilt list and
 * replay type to BaseMode.DecodeReplayTurn. Both sides must keep field order and widths identical,
 * because each count comes before the items it covers.
 */
using System;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using UnityEngine;

namespace GAME_PACKET_DATA
{
    //   패킷 송수신
    public class PKT_C_SYNC_OBJECT : PACKET_BASE
    {
        public PKT_C_SYNC_OBJECT() : base(TCP_PACKET.C_SYNC_OBJECT_SYN) { }


        public PKT_C_SYNC_OBJECT Init(SimpleQue<Replay_Info> list, ReplayType r_type)
        {
            EncodeTPacket();
            Encode((byte)r_type);
            // A null list is sent as a count of zero with no entries, so the receiver's entry loop
            // reads nothing.
            ushort x = (ushort)(list == null ? 0 : list.Count);
            Encode(x);


            if (list == null) return this;

            foreach (Replay_Info info in list)
            {
                Encode(info.game_time);
                Encode((byte)info.ani_type);
                SimpleQue<Replay_Object_Info> objs = info.object_list;
                // Counts are written as ushort, so each list carries 0 to 65535 items on the wire.
                Encode((ushort)objs.Count);
                foreach (Replay_Object_Info obj in objs)
                {
                    Encode(obj.user_idx);                       // ulong 
                    Encode(obj.ID);                             // ushort
                    Encode(obj.Position.x);                           // float
                    Encode(obj.Position.y);
                    Encode(obj.velocity.x);
                    Encode(obj.velocity.y);
                    Encode(obj.Stamina);

                    Encode(obj.SkilEnergy);
                    // A null skill list is sent as zero skills, and a null target queue as zero
                    // targets, so the decoder's loops read nothing for them.
                    int active_skill_count = obj.active_skill == null ? 0 : obj.active_skill.Count;
                    Encode((ushort)active_skill_count);
                    for (int kk=0; kk < active_skill_count; kk++)
                    {
                        Replay_Skill_info skill = obj.active_skill[kk];
                        Encode(skill.active_skill_id);
                        ushort target_count = (ushort)(skill.m_TargetQue == null ? 0 : skill.m_TargetQue.Count);
                        Encode(target_count);

                        // When a skill has no targets, only its id and a zero count are written.
                        if (target_count == 0) continue;

                        foreach (Target_info target in skill.m_TargetQue)
                        {
                            Encode(target.user_idx);
                            Encode(target.ID);
                        }

                    }
                    // The collision type and hit effect close each object record at one byte each,
                    // and the decoder reads them at this same position.
                    Encode((byte)obj.coll_type);                //  CollisionObjectType     // byte
                    Encode((byte)obj.effect_type);              //  eSkillHit                   // byte
                }
            }
            return this;
        }

        /// <summary>
        /// Reads back exactly what Init writes, field by field, building each node through
        /// ReplayController.
        /// </summary>
        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            ReplayController rc = Singleton<ReplayController>.Instance;
            SimpleQue<Replay_Info> info_list = rc.NEW_ReplayInfoList();
            // The replay type comes before the entry count, as in the encode order.
            ReplayType r_type = (ReplayType)DecodeTbyte(buff);
            int info_count = DecodeTushort(buff);
            float? time = null;
            for (int i = 0; i < info_count; i++)
            {
                float game_time = DecodeTfloat(buff);
                if (!time.HasValue) {
                    time = game_time;  // 리플레이의 처음 기록의 시간이 다음턴 리플레이의 처음 기록의 시간
                }

                ScreenAni ani_type = (ScreenAni)DecodeTbyte(buff);
                Replay_Info info = rc.NEW_ReplayInfo( game_time , ani_type );
                int obj_count = DecodeTushort( buff );
                for (int jj = 0; jj < obj_count; jj++)
                {
                    ulong index = DecodeTulong(buff);
                    
                    ushort ID = DecodeTushort(buff);
                    // Position and velocity are negated on receipt, so a sent x of 3.5 becomes
                    // -3.5 here, while stamina and skill energy pass through unchanged.
                    float x = -DecodeTfloat(buff);
                    float y = -DecodeTfloat(buff);
                    float velocity_x = -DecodeTfloat(buff);
                    float velocity_y = -DecodeTfloat(buff);
                    int stamina = DecodeTint(buff);
                    int skilEnergy = DecodeTint(buff);
                    int ActiveSkillCount = DecodeTushort( buff );
                    // A new skill queue is created for every object, even one with no active
                    // skills, so each object gets a non-null skill list.
                    SimpleQue <Replay_Skill_info> skillinfo  = new SimpleQue< Replay_Skill_info >();
                    for( int i_SkillCount = 0;  i_SkillCount < ActiveSkillCount; i_SkillCount++ )
                    {
                        ushort skill_id = DecodeTushort( buff );
                        ushort target_count = DecodeTushort( buff );
                        SimpleQue<Target_info> targetinfos = new SimpleQue<Target_info>();
                        for (int kk = 0; kk < target_count; kk++)
                        {
                            ulong target_idx = DecodeTulong(buff);
                            ushort target_id = DecodeTushort(buff);
                            targetinfos.Add( rc.NEW_Targetinfo( target_idx , target_id ) );
                        }
                        skillinfo.Add( rc.NEW_ReplaySkillinfo( skill_id , targetinfos ) );
                    }
                    CollisionObjectType collType = (CollisionObjectType)DecodeTbyte(buff);
                    eSkillHit skillType = (eSkillHit)DecodeTbyte(buff);

                    info.object_list.Add( rc.NEW_ReplayObjectInfo( index , ID , x , y , velocity_x , velocity_y , stamina , skilEnergy , skillinfo , collType , skillType ) );
                }
                info_list.Add(info);

            }

            // The fully rebuilt turn and its replay type are handed to BaseMode in a single call
            // after all entries are read.
            BaseMode.DecodeReplayTurn(info_list, r_type);
        }
    }
}
