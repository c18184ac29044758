/*
 * Builds and reads the room synchronization message. Init collects one slice of match state,
 * chosen by SyncType, into a JSON object whose "type" field names that slice, and writes it after
 * the common header encoding. MasterDecode parses an incoming message and stores every parsed node
 * in GameManager.m_SyncRoomData. It then advances the pause panel's loading gauge and, for Master
 * only, moves room creation to the SYNC state. The private Wall, Cookie and Ball decoders write
 * JSON arrays back onto scene objects, either by list position or by owner and object IDs.
 */
using System;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

namespace GAME_PACKET_DATA
{
    public class PKT_C_SYNC_ROOM : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        public PKT_C_SYNC_ROOM() : base(GAME_PROTOCOL.TCP_PACKET.C_SYNC_ROOM) { }

        /// <summary>
        /// Returns this so the call can be chained. Each call writes exactly one slice of state,
        /// and a SyncType with no case below sends only the "type" field.
        /// </summary>
        public PKT_C_SYNC_ROOM Init(SyncType _type)
        {
            // 0. 공통 패킷 암호화
            EncodeTPacket();

            // 1. JSON 형식
            JSONClass jClass = new JSONClass();
            jClass.Add("type", new JSONData(_type.ToString()));

            switch (_type)
            {
                case SyncType.Master:
                    // Six comma-separated fields in a fixed order, with the two flags written as 1
                    // or 0. For example, turn 3, time 60, goals 1 and 2, no extra game and a goal
                    // event in progress give "3,60,1,2,0,1".
                    jClass.Add("master", new JSONData(string.Format("{0},{1},{2},{3},{4},{5}",
                        BaseMode.m_TurnCount, BaseMode.m_GameTime, BaseMode.m_PlayerGoals, BaseMode.m_OpponentGoals, BaseMode.m_isExtraGame ? 1 : 0, BaseMode.m_isGoalEvent ? 1 : 0)));
                    break;
                case SyncType.Ball:
                    // Works on a copy so m_BallList itself is not changed. Every entry that
                    // DoActionOfAll's callback also receives is removed, so only the list members
                    // outside that enumeration are sent. For example, five entries of which two
                    // are visited leave three balls to serialize.
                    List<CookieBallBase> ballList = new List<CookieBallBase>(BaseMode.m_BallList);
                    BaseMode.DoActionOfAll(p =>
                    {
                        if (ballList.Contains(p as CookieBallBase)) { ballList.Remove(p as CookieBallBase); }
                    }, null);

                    JSONArray ballArray = new JSONArray();
                    for (int i = 0; i < ballList.Count; ++i)
                    {
                        CookieBallBase cbb = ballList[i];
                        ballArray.Add(cbb.CreateJsonArrayData());
                    }
                    jClass.Add("ball", ballArray);
                    break;
                case SyncType.MyCookie:
                    JSONArray my_cookie_array = new JSONArray();
                    // MyCookie and OtherCookie split the same enumeration by comparing each owner
                    // with the local AccountManager.user_idx, so the two arrays together cover
                    // every visited object once.
                    BaseMode.DoActionOfAll(p =>
                    {
                        if (AccountManager.user_idx == p.UserIdx) { my_cookie_array.Add(p.CreateJsonArrayData()); }
                    }, null);
                    jClass.Add("cookie", my_cookie_array);
                    break;
                case SyncType.OtherCookie:
                    JSONArray other_cookie_array = new JSONArray();
                    BaseMode.DoActionOfAll(p =>
                    {
                        if (AccountManager.user_idx != p.UserIdx) { other_cookie_array.Add(p.CreateJsonArrayData()); }
                    }, null);
                    jClass.Add("cookie", other_cookie_array);
                    break;
                case SyncType.Wall:
                    // Walls are written in the Ground's list order, and WallDecode reads them back
                    // by that same index.
                    List<Wall> wallList = BaseMode.m_Ground.Walls;
                    JSONArray wallArray = new JSONArray();
                    for (int i = 0; i < wallList.Count; ++i)
                    {
                        Wall wall = wallList[i];
                        wallArray.Add(wall.CreateJsonArrayData());
                    }
                    jClass.Add("wall", wallArray);
                    break;
            }
            // The JSON text is written only after EncodeTPacket has run at the top of the method.
            EncodeTstring(jClass.ToString());
            return this;
        }

        public override void MasterDecode(byte[] buff)
        {
            base.MasterDecode(buff);
            string json_str = DecodeTstring(buff);
            JSONNode jNode = JSONNode.Parse(json_str);

            // The node is stored before the type is dispatched, so every sync type is kept here,
            // not only Master.
            GameManager.m_SyncRoomData.Add(jNode);
            SyncType type = Utility.ConvertEnum<SyncType>(jNode["type"].Value);

            PausePanel panel = SingletonObject<UIManager>.Instance.GetPanel<PausePanel>(UIKey.PausePanel);
            // Each received sync packet adds 20 to the gauge, so five packets add 100. Nothing
            // happens when the pause panel is absent.
            if (panel) panel.AddLoadingGauge(20);

            Debug.Log("동기화 타입 : " + type);
            // Only Master changes the room-creation state; the other types are only stored.
            switch (type)
            {
                case SyncType.Master:
                    SingletonObject<GameManager>.Instance.ChangeCreateRoomState(eCreateRoomState.SYNC);
                    break;
            }
        }

        private void WallDecode(JSONNode node)
        {
            Debug.LogFormat("node Count : {0}", node.Count);
            List<Wall> wallList = BaseMode.m_Ground.Walls;
            // Walls are matched by position, and the count comes from the local wall list. The
            // sender and receiver must therefore list their walls in the same order.
            for (int i = 0; i < wallList.Count; ++i)
            {                
                Wall wall = wallList[i];
                wall.DecodeJsonArrayData(node[i]);
            }
        }

        private void CookieDecode(JSONNode node)
        {
            Debug.LogFormat("CookieDecode Count : {0}", node.Count);
            for (int i = 0; i < node.Count; ++i)
            {
                JSONNode cookie_node = node[i];
                // Element 2 of each entry holds "owner,object", so "1001,3" looks up object 3
                // owned by user 1001. Non-numeric parts make Convert throw, and entries with no
                // matching object are skipped.
                string[] split_str = Utility.GetSplit(cookie_node[2].Value, ',');
                ulong user_idx = Convert.ToUInt64(split_str[0]);
                ushort object_idx = Convert.ToUInt16(split_str[1]);
                CookieBallBase cbb = BaseMode.FindObject(object_idx, user_idx);
                if(cbb == null) continue;
                cbb.DecodeJsonArrayData(cookie_node);
              
            }
            
        }

        private void BallDecode(JSONNode node)
        {
            Debug.LogFormat("Ball Count : {0}", node.Count);
            for (int i = 0; i < node.Count; ++i)
            {
                JSONNode ball_node = node[i];
                string[] split_str = Utility.GetSplit(ball_node[2].Value, ',');
                ulong user_idx = Convert.ToUInt64(split_str[0]);
                ushort object_idx = Convert.ToUInt16(split_str[1]);
                CookieBallBase cbb = BaseMode.FindObject(object_idx, user_idx);
                Debug.LogFormat(":BallDecode = object_id : {0} , user_idx : {1} , cbb == null : {2} ", object_idx, user_idx, cbb == null);
                // An unmatched entry with owner 0, such as "0,7", gets a newly created ball before
                // decoding. An unmatched entry with a non-zero owner is skipped.
                if (cbb == null && user_idx == 0)
                {
                    cbb = SingletonObject<GameManager>.Instance.CreateBall();
                }
                if(cbb == null) continue;
                cbb.DecodeJsonArrayData(ball_node);

            }
        }
    }


    public class PKT_C_SYNC_END_ROOM : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        /// <summary>
        /// Only binds the protocol ID; decoding uses the base class behaviour unchanged.
        /// </summary>
        public PKT_C_SYNC_END_ROOM() : base(GAME_PROTOCOL.TCP_PACKET.C_SYNC_END_ROOM) { }
    }
}
