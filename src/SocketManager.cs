/*
 * Routes received TCP messages to packet objects by protocol ID. Each handler fills a dictionary
 * with one packet instance per ID in its constructor. CallHandler looks up the incoming ID,
 * records the message size on that instance and calls its MasterDecode, and GetPacket returns the
 * same instances with a type check. WorldEventHandler registers the game-server packets and
 * ClubEventHandler registers the club-server packets, so each connection decodes only its own set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CSocketEventHandler
{
    /// <summary>
    /// Holds one instance per protocol ID, and that instance is reused for every message with that
    /// ID.
    /// </summary>
    private Dictionary<GAME_PROTOCOL.TCP_PACKET, GAME_COMMONHEADPACKET.PACKET_BASE> m_PacketDictionary;
    /// <summary>
    /// Defaults to true. This class only stores the value behind the IsReconnect property.
    /// </summary>
    private bool m_IsReconnect = true;
    /// <summary>
    /// Defaults to true and is only exposed through the IsWorld property.
    /// </summary>
    private bool m_IsWorld = true;

    public CSocketEventHandler()
    {
        m_PacketDictionary = new Dictionary<GAME_PROTOCOL.TCP_PACKET, GAME_COMMONHEADPACKET.PACKET_BASE>();
    }

    /// <summary>
    /// Keys on the Type_ID that the packet's constructor passes to the base class. The entry is
    /// added only when the CheckDictionary test passes, so a second packet sharing an ID is not
    /// added when that test fails.
    /// </summary>
    protected void AddDictionary(GAME_COMMONHEADPACKET.PACKET_BASE packet)
    {
        if (Utility.CheckDictionary(packet.Type_ID, m_PacketDictionary))
        {
            m_PacketDictionary.Add(packet.Type_ID, packet);
        }
    }

    public T GetPacket<T>(GAME_PROTOCOL.TCP_PACKET key) where T : GAME_COMMONHEADPACKET.PACKET_BASE
    {
        // Returns null under the same CheckDictionary result that lets AddDictionary insert, so
        // the indexer below runs only when that test fails.
        if (Utility.CheckDictionary(key, m_PacketDictionary))
            return null;

        GAME_COMMONHEADPACKET.PACKET_BASE packet = m_PacketDictionary[key];
        // A stored packet of another type gives null instead of an invalid cast.
        if (!(packet is T)) return null;
        return packet as T;
    }


    public void CallHandler(GAME_PROTOCOL.TCP_PACKET MPID, byte[] pktdata, uint size)
    {
        GAME_COMMONHEADPACKET.PACKET_BASE packet = null;
        // IDs with no registered packet are dropped without logging.
        if (m_PacketDictionary.TryGetValue(MPID, out packet))
        {
            if (SingletonObject<SystemManager>.Instance.Debug_TCP_Log)
            {
                Debug.LogFormat("<b><color=magenta>[{0}] Recv <= {1}[{2}]({3})</color></b>", DateTime.Now, MPID, (uint)MPID, size);
            }
            // The size is set on the shared instance before MasterDecode runs, so decoding starts
            // with this message's size rather than the previous one's.
            packet.m_uiOffset = (int)size;
            packet.MasterDecode(pktdata);
        }
    }

    public bool IsReconnect { get { return m_IsReconnect; } set { m_IsReconnect = value; } }
    public bool IsWorld { get { return m_IsWorld; } set { m_IsWorld = value; } }
}


public class WorldEventHandler : CSocketEventHandler
{
    /// <summary>
    /// Client-side C_ types are registered as well as server S_ types, so incoming messages
    /// carrying those IDs are also dispatched to their MasterDecode.
    /// </summary>
    public WorldEventHandler()
    {
        AddDictionary(new GAME_PACKET_DATA.PKT_S_ERROR_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_NOTIFY_LOGIN());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_LOGIN_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_LOGIN());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_GAME_LOAD_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_JOIN_ROOM());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_JOIN_ROOM_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_LOADING_END());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_READY_GAME());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_NOTIFY_READY_GAME());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_START_GAME());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_READY_GAME_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_ROOM_OUT_PLAYER_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_START_GAME_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_EMOTICON());
        AddDictionary(new GAME_PACKET_DATA.PTK_S_COMPLETE_MISSION_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_SYNC_SHOOT());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_REPLAY_END());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_NOTIFY_NEXT_TURN());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_NOTIFY_GAME_RESULT());
        AddDictionary(new GAME_PACKET_DATA.C_SYNC_REVIVE_COOKIE());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_SYNC_INDICATOR());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_SYNC_OBJECT());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_EXTRA_TIME_START_PLAY_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_GAME_END());
        AddDictionary(new GAME_PACKET_DATA.S_UPDATE_CLUB_POINT());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_APP_PAUSE());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_CHANGE_ROOM_STATE_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_SYNC_ROOM());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_START_SYNC_ROOM_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_SYNC_END_ROOM());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_NOTIFY_SERVER_MOVE_AND_JOIN_ROOM_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_NOTIFY_FRIEND_MATCH_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_REQUEST_FRIEND_MATCH());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_NOTIFY_FRIEND_MATCH());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_RESPONSE_FRIEND_MATCH());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_CREATE_FRIEND_MATCH_GAME());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_CANCEL_FRIEND_MATCH_ACK());

        AddDictionary(new GAME_PACKET_DATA.PKT_C_REQUEST_MATCH());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_CANCEL_FRIEND_MATCH());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_CANCEL_MATCH_ACK());

        AddDictionary(new GAME_PACKET_DATA.PKT_S_AI_MATCH_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_AI_MATCH_END());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_AI_MATCH_START_SYN());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_AI_MATCH_START_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_CANCEL_MATCH());

        AddDictionary(new GAME_PACKET_DATA.C_CHANGE_SERVER_SYN());
        AddDictionary(new GAME_PACKET_DATA.S_CHANGE_SERVER_ACK());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_CHECK_AUTO_SKILL());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_CHECK_GOAL());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_SYNC_COOKIE_DAMAGE());
        AddDictionary(new GAME_PACKET_DATA.PTK_C_SYNC_COOKIE_POSITION());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_GOAL_CHECK_2P_SYN());

        AddDictionary(new GAME_PACKET_DATA.PKT_C_HEARTBEAT());
        AddDictionary(new GAME_PACKET_DATA.PKT_C_REFRESH_REQUEST_SYN());
        AddDictionary(new GAME_PACKET_DATA.PKT_S_REFRESH_REQUEST_ACK());
    }
}


public class ClubEventHandler : CSocketEventHandler
{
    /// <summary>
    /// Registers the club packet set, kept separate from the world handler's dictionary.
    /// </summary>
    public ClubEventHandler()
    {
        AddDictionary(new CLUB_PACKET_DATA.PKT_S_CLUB_ACCEPT_SERVER());
        AddDictionary(new CLUB_PACKET_DATA.PKT_C_CLUB_LOGIN());
        AddDictionary(new CLUB_PACKET_DATA.PKT_S_CLUB_LOGIN_ACK());
        AddDictionary(new CLUB_PACKET_DATA.PKT_C_CLUB_CHAT());
        AddDictionary(new CLUB_PACKET_DATA.PKT_S_CLUB_CHAT_ACK());
        AddDictionary(new CLUB_PACKET_DATA.PKT_C_CLUB_SUPPORT_COOKIE());
        AddDictionary(new CLUB_PACKET_DATA.PKT_S_CLUB_SUPPORT_COOKIE_ACK());
        AddDictionary(new CLUB_PACKET_DATA.C_CLUB_POINT_REFRESH_SYN());
        AddDictionary(new CLUB_PACKET_DATA.S_CLUB_POINT_REFRESH_ACK());
        AddDictionary(new CLUB_PACKET_DATA.C_CLUB_CHANGE_MARK_SYN());
        AddDictionary(new CLUB_PACKET_DATA.S_CLUB_CHANGE_MARK_ACK());
        AddDictionary(new CLUB_PACKET_DATA.PKT_C_CLUB_HEARTBEAT());
        AddDictionary(new CLUB_PACKET_DATA.PKT_S_CLUB_CHAT_ERROR_ACK());
    }
}
