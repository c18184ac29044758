using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GAME_PACKET_DATA;
using System.Net;
using GAME_PROTOCOL;
using GAME_COMMONHEADPACKET;
using static ClientMGR;

/// <summary>
/// Shared through Singleton&lt;ClientMGR&gt;.Instance, which is how the response modules reach the
/// club message queue and RefreshRequest.
/// </summary>
public class ClientMGR : Singleton<ClientMGR>
{
    public delegate bool NewSocketDelegate();

    //게임 서버
    WorldEventHandler m_WorldHandler = null;
    List<CliNet.SocketMGR> m_GameClosedWait = new List<CliNet.SocketMGR>();
    /// <summary>
    /// Current world socket, null before the first NewWorldSocket and after Destroy_ClientMGR; the
    /// polling coroutine and every world send read it, so it is swapped out of the field before an
    /// old socket is closed.
    /// </summary>
    CliNet.SocketMGR m_WorldSocketMgr = null;
    string m_WorldServerIP;
    int m_WorldServerPort;
    /// <summary>
    /// Cleared on every new world socket and in Destroy_ClientMGR; nothing in this class sets it
    /// true, that happens from outside through isWorldLoginSuccess.
    /// </summary>
    bool m_isWorldLoginSuccess = false;
    public bool IsWorldConnected
    {
        // A missing socket counts as disconnected, so CommonWorldSend can test this before it
        // touches m_WorldSocketMgr.
        get { return m_WorldSocketMgr == null ? false : m_WorldSocketMgr.IsConnected; }
    }

    //클럽 서버
    ClubEventHandler m_ClubHandler = null;
    List<CliNet.SocketMGR> m_ClubClosedWait = new List<CliNet.SocketMGR>();
    /// <summary>
    /// Current club socket, with the same lifecycle as the world one, but replaced through
    /// DisConnectClubSocket, which also clears AccountManager.isConnectClubServer.
    /// </summary>
    CliNet.SocketMGR m_ClubSocketMgr = null;
    string m_ClubServerIP;
    int m_ClubServerPort;
    private bool m_isClubLoginSuccess = false;
    public bool IsClubConnected
    {
        get { return m_ClubSocketMgr == null ? false : m_ClubSocketMgr.IsConnected; }
    }

    /// <summary>
    /// Public setters let code outside this class mark a login as done; the connect and destroy
    /// paths here only ever reset the flags to false.
    /// </summary>
    public bool isWorldLoginSuccess { get { return m_isWorldLoginSuccess; } set { m_isWorldLoginSuccess = value; } }
    public bool isClubLoginSuccess { get { return m_isClubLoginSuccess; } set { m_isClubLoginSuccess = value; } }

    //socket info
    public string m_RoomKey;
    public bool m_isPlaying = false;
    public bool m_MoveServer = false;
    /// <summary>
    /// Guard for NewWorldSocket: while true, further calls return true without opening anything, so
    /// reconnect attempts from the poll loop and from popups cannot overlap. NewWorldSocket sets it
    /// before ConnectEx and never clears it, so it must be set back to false before any later world
    /// reconnect can go ahead.
    /// </summary>
    public bool m_TryConnect = false;

    //MoveServer
    public bool CheckMoveWorldServer(string _ip, int _port)
    {
        // Tells whether the given address is the world server already in use. The stored address
        // may be a host name or an IP literal, and both forms are compared against the argument.
        bool result = false;
        string check_ip = m_WorldServerIP;
        IPAddress outIP;
        // A host name is resolved with a blocking DNS lookup on the calling thread and only the
        // first returned address is used; an IP literal is kept as written.
        if(!IPAddress.TryParse(m_WorldServerIP, out outIP))
        {
            IPAddress[] ip = Dns.GetHostAddresses(m_WorldServerIP);
            check_ip = ip[0].ToString();
        }

        // The ports must match, and the IP must equal either the resolved address or the stored
        // text; e.g. a stored host name resolving to address A, asked about A with the same port,
        // gives true, and about A with another port gives false.
        if ((check_ip.CompareTo(_ip) == 0 && m_WorldServerPort == _port) ||
            (m_WorldServerIP.CompareTo(_ip) == 0 && m_WorldServerPort == _port))
        {
            result = true;
        }
        Debug.LogFormat("ClientMGR@ Check Move World Server : {0}", result);
        return result;
    }

    public bool CreateWorldSocket(string _ip, int _port)
    {
        // The address is stored first because NewWorldSocket connects to the stored fields; the
        // loading flag is set to true and passed on to the timeout check.
        SetWorldServerAddress(_ip, _port);
        Debug.LogFormat("ClientMGR@ CreateWorldSocket");
        return NewWorldSocket(true);
    }

    public void SetWorldServerAddress(string _ip, int _port)
    {
        // Only records the address; nothing reconnects until NewWorldSocket runs.
        m_WorldServerIP = _ip;
        m_WorldServerPort = _port;
        Debug.LogFormat("ClientMGR@ tcp world server : {0}:{1}", m_WorldServerIP, m_WorldServerPort);
    }

    public void SetClubServerAddress(string _ip, int _port)
    {
        // Read by NewClubSocket, so it must be called before the first club connect.
        m_ClubServerIP = _ip;
        m_ClubServerPort = _port;
        Debug.LogFormat("ClientMGR@ tcp club server : {0}:{1}", m_ClubServerIP, m_ClubServerPort);
    }

    //World Socket
    public bool NewWorldSocket(bool isLoading = true)
    {
        // While an earlier attempt is still flagged, returns true at once and leaves the current
        // socket and the login flag untouched.
        if (m_TryConnect)
            return true;

        // A new connection has to log in again, so the flag is cleared before the old socket goes
        // away.
        m_isWorldLoginSuccess = false;

        // The handler is created once and reused for every later world socket; IsWorld marks it as
        // the world-side handler.
        if (m_WorldHandler == null)
        {
            m_WorldHandler = new WorldEventHandler();
            m_WorldHandler.IsWorld = true;
        }

        if (m_WorldSocketMgr != null)
        {
            // The field is cleared before Close so that, while the old socket shuts down,
            // IsWorldConnected and the poll loop see no socket rather than the closing one.
            CliNet.SocketMGR closeSocket = m_WorldSocketMgr;
            m_WorldSocketMgr = null;
            closeSocket.Close(eSHUTDOWN_TYPE.NORMAL);

            Debug.LogFormat("ClientMGR@ NewWorldSocket");
        }

        bool bSend = true;
        // The flag goes up before ConnectEx and stays up even when the connect fails.
        m_TryConnect = true;
        m_WorldSocketMgr = new CliNet.SocketMGR(m_WorldHandler);
        // A failed ConnectEx still leaves the new SocketMGR in the field; the method then returns
        // false, but the timeout check below is started anyway.
        if (!m_WorldSocketMgr.ConnectEx(m_WorldServerIP, m_WorldServerPort))
        {
            Debug.LogErrorFormat("ClientMGR@ ConnectEx to WorldServer {0}:{1} failed!", m_WorldServerIP, m_WorldServerPort);
            bSend = false;
        }

        // Starts the 3 second connect-timeout check on SystemManager for every attempt, passing on
        // whether the attempt belongs to a loading phase.
        SingletonObject<SystemManager>.Instance.CheckConnectTimeOut(3f, isLoading);

        return bSend;
    }

    public void StartTCPprocessEnumerator()
    {
        // Restarts the world poll loop: the previous loop's info gets flag false, so that loop
        // ends at its next check after its current 0.1 s wait, and the new loop gets the next
        // sequence number.
        int lastSeq = 0;
        CoroutineInfo newInfo = new CoroutineInfo();
        if (m_GameCoroutineInfo != null)
        {
            m_GameCoroutineInfo.flag = false;
            lastSeq = m_GameCoroutineInfo.seq;
        }  
        // E.g. the first call finds no previous info and uses seq 1; the second stops seq 1 and
        // starts seq 2. seq only labels the end-of-loop log.
        newInfo.seq = lastSeq + 1;
        m_GameCoroutineInfo = newInfo;
        // Hosted by SystemManager, so disabling or destroying that object also stops the loop.
        SingletonObject<SystemManager>.Instance.StartCoroutine(Game_TCPProcessEnumerator(newInfo));
    }

    /// <summary>
    /// Info of the world loop that is currently meant to run; every older info has flag false.
    /// </summary>
    CoroutineInfo m_GameCoroutineInfo = null;
    IEnumerator Game_TCPProcessEnumerator(CoroutineInfo info)
    {
        // One WaitForSeconds is reused for every iteration instead of allocating a new one every
        // 0.1 s.
        WaitForSeconds wait = new WaitForSeconds(0.1f);
        // Keeps looping while no socket exists, so the loop survives Destroy_ClientMGR and picks
        // up the next socket put into m_WorldSocketMgr.
        while (info.flag)
        {
            if (m_WorldSocketMgr != null)
            {
                // Parsing returns a TCP_PACKET result for this poll; only the two disconnect
                // results are acted on here.
                TCP_PACKET type = m_WorldSocketMgr.Parsing();
                if (type == TCP_PACKET.ERROR_DISCONNECT || type == TCP_PACKET.DISCONNECT)
                {
                    // ReopenUI(4) runs on every disconnect result, before the code chooses how to
                    // reconnect.
                    SingletonObject<GameManager>.Instance.ReopenUI(4);

                    // When the in-game pause flag is set, the socket is reconnected straight away
                    // without asking and the flag is cleared; the m_TryConnect guard in
                    // NewWorldSocket still applies.
                    if (SingletonObject<SystemManager>.Instance.m_ingamePause)
                    {
                        NewWorldSocket();
                        SingletonObject<SystemManager>.Instance.m_ingamePause = false;
                    }
                    else
                    {
                        // Otherwise the reconnect popup appears only when
                        // BaseMode.m_DisconnectNetwork is set; if it is not, nothing reconnects
                        // from here.
                        if(BaseMode.m_DisconnectNetwork)
                        {
                            PopupNoticeNewWorldSocket();
                        }
                    }
                }
            }
            yield return wait;
        }

        Debug.LogFormat("<color=yellow>Game_TCPProcessEnumerator 종료, seq {0}</color>", info.seq);
    }

    //Club Socket
    public bool NewClubSocket()
    {
        // Unlike the world side there is no in-progress guard, so every call opens a fresh club
        // socket.
        m_isClubLoginSuccess = false;

        // Created once and reused; IsWorld false marks the club side.
        if (m_ClubHandler == null)
        {
            m_ClubHandler = new ClubEventHandler();
            m_ClubHandler.IsWorld = false;
        }

        if (m_ClubSocketMgr != null)
        {
            // Closes the old socket through DisConnectClubSocket(true), which also turns
            // IsReconnect back on for the new socket.
            DisConnectClubSocket(true);
        }

        m_ClubSocketMgr = new CliNet.SocketMGR(m_ClubHandler);
        // On failure the method returns before starting a poll loop; a club loop that called this
        // method keeps its own flag set and so goes on polling the unconnected socket.
        if (!m_ClubSocketMgr.ConnectEx(m_ClubServerIP, m_ClubServerPort))
        {
            Debug.LogErrorFormat("ClientMGR@ ConnectEx to ClubServer {0}:{1} failed!", m_ClubServerIP, m_ClubServerPort);
            return false;
        }

        Debug.LogFormat("ClientMGR@ NewClubSocket");

        // Replaces the club poll loop: the previous one is stopped through its flag, and seq and
        // retry are carried forward from it.
        int lastSeq = 0;
        int lastRetry = 0;
        CoroutineInfo newInfo = new CoroutineInfo();
        if (m_ClubCoroutineInfo != null)
        {
            m_ClubCoroutineInfo.flag = false;
            lastSeq = m_ClubCoroutineInfo.seq;
            lastRetry = m_ClubCoroutineInfo.retry;
        }    
        newInfo.seq = lastSeq + 1;
        // retry counts the club connects that got past ConnectEx, starting at 1; e.g. the third
        // such connect starts a loop with retry 3.
        newInfo.retry = lastRetry + 1;
        m_ClubCoroutineInfo = newInfo;
        // Only reached after ConnectEx returned true.
        SingletonObject<SystemManager>.Instance.StartCoroutine(Club_TCPProcessEnumerator(newInfo));
        return true;
    }

    public void DisConnectClubSocket(bool bReconnect = true)
    {
        // Does nothing when no club socket exists, so in that case IsReconnect keeps whatever
        // value it had.
        if (m_ClubSocketMgr != null)
        {
            AccountManager.isConnectClubServer = false;
            CliNet.SocketMGR closeSocket = m_ClubSocketMgr;
            m_ClubSocketMgr = null;
            closeSocket.Close(eSHUTDOWN_TYPE.NORMAL);

            Debug.LogFormat("ClientMGR@ DisConnectClubSocket");
            // Read by the club poll loop on its next disconnect result: false suppresses any
            // automatic reconnect or popup, true allows them.
            m_ClubHandler.IsReconnect = bReconnect;
        }
    }

    /// <summary>
    /// Info of the club loop that is currently meant to run; setting its flag to false from
    /// anywhere ends that loop after its current wait.
    /// </summary>
    public CoroutineInfo m_ClubCoroutineInfo = null;
    IEnumerator Club_TCPProcessEnumerator(CoroutineInfo info)
    {
        // Polls once a second; the 10 s wait is used only before a silent club reconnect.
        WaitForSeconds wait = new WaitForSeconds(1f);
        WaitForSeconds timeOut = new WaitForSeconds(10f);
        SocialPanel social = null;
        while (info.flag)
        {
            if (m_ClubSocketMgr != null)
            {
                TCP_PACKET type = m_ClubSocketMgr.Parsing();
                if (type == TCP_PACKET.ERROR_DISCONNECT || type == TCP_PACKET.DISCONNECT)
                {
                    // While the handler's IsReconnect is false, a disconnect result does nothing
                    // and the loop keeps polling.
                    if(m_ClubHandler.IsReconnect == true)
                    {
                        // With no club on the account the loop ends at once, without its end log
                        // and without reconnecting; a later NewClubSocket starts a new loop.
                        if (!AccountManager.club.ExistClub())
                        {
                            yield break;
                        }
                        if (info.retry == 0)
                        {
                            NewClubSocket();
                        }
                        else if (0 < info.retry)
                        {
                            social = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
                            if (social != null && social.gameObject.activeInHierarchy)
                            {
                                PopupNoticeNewClubSocket();
                            }
                            else
                            {
                                // The loop does not poll during this 10 s wait; the NewClubSocket
                                // call after it stops this loop through its flag once the connect
                                // succeeds.
                                yield return timeOut;
                                NewClubSocket();
                            }
                        }
                    }
                }
            }
            yield return wait;
        }

        Debug.LogFormat("<color=yellow>Club_TCPProcessEnumerator 종료, seq {0}</color>", info.seq);
    }

    /// <summary>
    /// Closes both sockets with the given shutdown type, ABNORMAL unless told otherwise, and clears
    /// both login flags. The poll coroutines are not stopped; they keep waiting with null sockets
    /// until new ones are created, and the handlers are kept as well.
    /// </summary>
    public void Destroy_ClientMGR(eSHUTDOWN_TYPE shutdown_type = eSHUTDOWN_TYPE.ABNORMAL)
    {
        if (m_ClubSocketMgr != null)
        {
            m_isClubLoginSuccess = false;
            CliNet.SocketMGR closeSocket = m_ClubSocketMgr;
            m_ClubSocketMgr = null;
            closeSocket.Close(shutdown_type);
        }

        if (m_WorldSocketMgr != null)
        {
            m_isWorldLoginSuccess = false;
            CliNet.SocketMGR closeSocket = m_WorldSocketMgr;
            m_WorldSocketMgr = null;
            closeSocket.Close(shutdown_type);
        }
    }

    #region 팝업창
    public void PopupNoticeNewWorldSocket()
    {
        // The notice text comes from the STATUS_BROKEN_CONNECTION language key; confirming the
        // popup calls NewWorldSocket, which still honours the m_TryConnect guard.
        SingletonObject<UIManager>.Instance.OpenNoticePopupPanel(Singleton<DataManager>.Instance.GetLanguage("STATUS_BROKEN_CONNECTION"), () => {
            Debug.Log("popupNoticenewWorldSocket   " + IsWorldConnected);
            NewWorldSocket();
        });
    }

    private bool CommonWorldSend(PACKET_BASE pData)
    {
        // Sending while disconnected logs an error, shows the reconnect popup and returns false
        // without touching the packet.
        if (!IsWorldConnected)
        {
            Debug.LogErrorFormat("socket state is disconnect");
            PopupNoticeNewWorldSocket();
            return false;
        }

        // The length has to be written into the packet before its bytes and length are read for
        // Send.
        pData.InsertPacketLen();
        byte[] arrPacketBytes = pData.GetPacket();
        int nPacketLength = pData.GetPacketLen();

        // With Debug_TCP_Log on, every sent packet except heartbeats is logged with time, type
        // name, numeric id and length.
        if (SingletonObject<SystemManager>.Instance.Debug_TCP_Log)
        {
            if (pData.Type_ID != TCP_PACKET.C_HEARTBEAT)
            {
                Debug.LogFormat("<b><color=green>[{0}] Send => {1}[{2}]({3})</color></b>", System.DateTime.Now, pData.Type_ID, (uint)pData.Type_ID, nPacketLength);
            }
        }
        // The result of SocketMGR.Send becomes the result of the calling send method.
        return m_WorldSocketMgr.Send(arrPacketBytes, nPacketLength);
    }

    public void PopupNoticeNewClubSocket()
    {
        // Same popup as the world one, but confirming reconnects the club socket.
        SingletonObject<UIManager>.Instance.OpenNoticePopupPanel(Singleton<DataManager>.Instance.GetLanguage("STATUS_BROKEN_CONNECTION"), () => {
            NewClubSocket();
        });
    }

    private bool CommonClubSend(PACKET_BASE pData)
    {
        // Unlike the world path, a disconnected club socket only logs and returns false; no popup
        // is raised.
        if (!IsClubConnected)
        {
            Debug.LogErrorFormat("ClientMGR@ socket state is disconnect");
            return false;
        }

        pData.InsertPacketLen();
        byte[] arrPacketBytes = pData.GetPacket();
        int nPacketLength = pData.GetPacketLen();

        if (SingletonObject<SystemManager>.Instance.Debug_TCP_Log)
        {
            if (pData.Type_ID != TCP_PACKET.C_CLUB_HEARTBEAT)
            {
                Debug.LogFormat("<b><color=green>[{0}] Send => {1}[{2}]({3})</color></b>", System.DateTime.Now, pData.Type_ID, (uint)pData.Type_ID, nPacketLength);
            }
        }

        return m_ClubSocketMgr.Send(arrPacketBytes, nPacketLength);
    }

    #region 팜 메세지
    /// <summary>
    /// Each entry pairs a payload with the ClientMGR method that sends it, so whoever dequeues an
    /// entry sends it by calling the function with the payload. Each sender casts the payload to
    /// its own type and returns false on a mismatch.
    /// </summary>
    public Queue<KeyValuePair<baseClubChat, Func<baseClubChat, bool>>> ClubMessage = new Queue<KeyValuePair<baseClubChat, Func<baseClubChat, bool>>>();

    public void PushClubMessage(ClubChat _type, string _content, ushort _cookie_id = 0)
    {
        // Queues a chat of the given type; _cookie_id defaults to 0 for chats that carry no
        // cookie. Every overload signals SystemManager.ClubMessageSendCommand right after
        // enqueueing.
        Debug.Log(string.Format("{0} push", _type.ToString()));
        ClubMessage.Enqueue(new KeyValuePair<baseClubChat, Func<baseClubChat, bool>>(new ClubChatData(_type, _content, _cookie_id), ClubChat));
        SystemManager.ClubMessageSendCommand();
    }

    /// <summary>
    /// Queues a club mark change, later sent through ClubMarkChange.
    /// </summary>
    public void PushClubMessage(byte mark)
    {
        ClubMessage.Enqueue(new KeyValuePair<baseClubChat, Func<baseClubChat, bool>>(new ClubMarkChangePacket(mark), ClubMarkChange));
        SystemManager.ClubMessageSendCommand();
    }

    /// <summary>
    /// Queues a cookie support for a history entry, later sent through ClubSupportCookie.
    /// </summary>
    public void PushClubMessage(ulong history, ushort cookie_id)
    {
        Debug.Log(string.Format("{0}에 지원 ", history));
        ClubMessage.Enqueue(new KeyValuePair<baseClubChat, Func<baseClubChat, bool>>(new ClubSupportChat(history, cookie_id), ClubSupportCookie));
        SystemManager.ClubMessageSendCommand();
    }

    /// <summary>
    /// Queues a club and goal point refresh, later sent through ClubPointUpdate, which drops it if
    /// the account has no club when it runs.
    /// </summary>
    public void PushClubMessage(int clubpoint, int goalpoint)
    {
        Debug.Log(string.Format("클럽 포인트 : {0} 골 포인트 : {1}", clubpoint, goalpoint));

        ClubMessage.Enqueue(new KeyValuePair<baseClubChat, Func<baseClubChat, bool>>(new ClubUpdatePacket(clubpoint, goalpoint), ClubPointUpdate));
        SystemManager.ClubMessageSendCommand();

    }
    #endregion

    #region TCP Packet
    public bool isRejoin
    {
        get { return m_isRejoin; }
        set { m_isRejoin = value; }
    }
    bool m_isRejoin = false;
    public bool Login()
    {
        // Every world send method needs m_WorldHandler, which exists only after the first
        // NewWorldSocket; a null packet from GetPacket gives false without sending.
        PKT_C_LOGIN cPacket = m_WorldHandler.GetPacket<PKT_C_LOGIN>(TCP_PACKET.C_LOGIN);
        if (cPacket == null)
            return false;

        cPacket.init();
        return CommonWorldSend(cPacket);
    }
    
    public bool JoinRoom(bool is_rejoin)
    {
        PKT_C_JOIN_ROOM cPacket = m_WorldHandler.GetPacket<PKT_C_JOIN_ROOM>(TCP_PACKET.C_JOIN_ROOM);
        if (cPacket == null)
            return false;

        cPacket.Init(is_rejoin);
        return CommonWorldSend(cPacket);
    }

    public bool LoadingEnd()
    {
        PKT_C_LOADING_END cPacket = m_WorldHandler.GetPacket<PKT_C_LOADING_END>(TCP_PACKET.C_LOADING_END);
        if (cPacket == null)
            return false;

        cPacket.init();
        return CommonWorldSend(cPacket);
    }
    
    public bool ReadyGame()
    {
        PKT_C_READY_GAME cPacket = m_WorldHandler.GetPacket<PKT_C_READY_GAME>(TCP_PACKET.C_READY_GAME);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket);
    }
    public bool StartGame()
    {
        PKT_C_START_GAME cPacket = m_WorldHandler.GetPacket<PKT_C_START_GAME>(TCP_PACKET.C_START_GAME);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket);
    }

    public bool SyncIndicator(byte type, ushort c_id, float rot, float len)
    {
        // Sync sends are dropped while GameManager.SyncState is not 0.
        if (GameManager.SyncState != 0)
            return false;
        // An indicator for c_id 0 is never sent.
        if (c_id == 0)
            return false;

        PKT_C_SYNC_INDICATOR cPacket = m_WorldHandler.GetPacket<PKT_C_SYNC_INDICATOR>(TCP_PACKET.C_SYNC_INDICATOR);
        if (cPacket == null)
            return false;

        // The lock keeps other threads that hold the same m_lock from refilling this packet object
        // between Init and the send.
        lock (cPacket.m_lock)
        {
            return CommonWorldSend(cPacket.Init(type, c_id, rot, len));
        }
    }
    
    public bool SyncShoot(ushort c_id)
    {
        if (GameManager.SyncState != 0)
            return false;

        PKT_C_SYNC_SHOOT cPacket = m_WorldHandler.GetPacket<PKT_C_SYNC_SHOOT>(TCP_PACKET.C_SYNC_SHOOT);
        if (cPacket == null)
            return false;
        
        return CommonWorldSend(cPacket.Init(c_id));
    }

    public bool SyncReviveCookie(List<int> cookies)
    {
        C_SYNC_REVIVE_COOKIE cPacket = m_WorldHandler.GetPacket<C_SYNC_REVIVE_COOKIE>(TCP_PACKET.C_SYNC_REVIVE_COOKIE);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init(cookies));
    }

    public bool SyncCookiePosition(Player p, Vector3 target_pos)
    {
        PTK_C_SYNC_COOKIE_POSITION cPacket = m_WorldHandler.GetPacket<PTK_C_SYNC_COOKIE_POSITION>(TCP_PACKET.C_SYNC_COOKIE_POSITION);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init(p, target_pos));
    }

    public bool ReplayEnd(ReplayEndInfo info)
    {
        PKT_C_REPLAY_END cPacket = m_WorldHandler.GetPacket<PKT_C_REPLAY_END>(TCP_PACKET.C_REPLAY_END);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init(info));
    }

    public bool SyncObject(SimpleQue<Replay_Info> info, ReplayType r_type)
    {
        if (GameManager.SyncState != 0)
            return false;

        // Built fresh for each call rather than taken from the handler.
        PKT_C_SYNC_OBJECT cPacket = new PKT_C_SYNC_OBJECT();
        if (cPacket == null)
            return false;
        
        return CommonWorldSend(cPacket.Init(info, r_type));
    }

    public bool Emoticon(int emoticon_id)
    {
        PKT_C_EMOTICON cPacket = m_WorldHandler.GetPacket<PKT_C_EMOTICON>(TCP_PACKET.C_EMOTICON);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init(emoticon_id));
    }
    
    public bool SyncCookieDamage(Player p, BaseObject bo, int damage)
    {        
        PKT_C_SYNC_COOKIE_DAMAGE cPacket = m_WorldHandler.GetPacket<PKT_C_SYNC_COOKIE_DAMAGE>(TCP_PACKET.C_SYNC_COOKIE_DAMAGE);
        lock(cPacket.m_lock)
        {
            return cPacket == null ? false : CommonWorldSend(cPacket.Init(p, bo, damage));
        }
    }

    public bool CheckGoal(ulong goal_useridx)
    {
        PKT_C_CHECK_GOAL cPacket = m_WorldHandler.GetPacket<PKT_C_CHECK_GOAL>(TCP_PACKET.C_CHECK_GOAL);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init(goal_useridx));
    }

    public bool CheckGoal_2P(ulong goal_useridx)
    {
        PKT_C_GOAL_CHECK_2P_SYN cPacket = m_WorldHandler.GetPacket<PKT_C_GOAL_CHECK_2P_SYN>(TCP_PACKET.C_GOAL_CHECK_2P_SYN);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init(goal_useridx));
    }

    public bool CheckAutoSkill(SimpleQue<SendStartTurnSkillInfo> info)
    {
        PKT_C_CHECK_AUTO_SKILL cPacket = m_WorldHandler.GetPacket<PKT_C_CHECK_AUTO_SKILL>(TCP_PACKET.C_CHECK_AUTO_SKILL);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init(info));
    }

    public bool AppPause()
    {
        PKT_C_APP_PAUSE cPacket = m_WorldHandler.GetPacket<PKT_C_APP_PAUSE>(TCP_PACKET.C_APP_PAUSE);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket);
    }

    public bool SyncRoom(SyncType _type)
    {
        PKT_C_SYNC_ROOM cPacket = m_WorldHandler.GetPacket<PKT_C_SYNC_ROOM>(TCP_PACKET.C_SYNC_ROOM);
        lock (cPacket.m_lock)
        {
            return cPacket == null ? false : CommonWorldSend(cPacket.Init(_type));
        }
    }

    public bool SyncEndRoom()
    {
        PKT_C_SYNC_END_ROOM cPacket = m_WorldHandler.GetPacket<PKT_C_SYNC_END_ROOM>(TCP_PACKET.C_SYNC_END_ROOM);
        if (cPacket == null)
            return false;
        return CommonWorldSend(cPacket);
    }
    
    public bool GameEnd()
    {
        PKT_C_GAME_END cPacket = m_WorldHandler.GetPacket<PKT_C_GAME_END>(TCP_PACKET.C_GAME_END);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket);
    }

    public bool RequestFriendMatch(ulong friend_idx, int FriendType, int ClubMark, string profile_id, string nickName, string ClubName, uint medal_id)
    {
        PKT_C_REQUEST_FRIEND_MATCH cPacket = m_WorldHandler.GetPacket<PKT_C_REQUEST_FRIEND_MATCH>(TCP_PACKET.C_REQUEST_FRIEND_MATCH);
        
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init(friend_idx, FriendType, ClubMark, profile_id, nickName, ClubName, medal_id));
    }

    public bool ResponseFriendMatch(ulong friendAccount, bool isResult, int err)
    {
        PKT_C_RESPONSE_FRIEND_MATCH cPacket = m_WorldHandler.GetPacket<PKT_C_RESPONSE_FRIEND_MATCH>(TCP_PACKET.C_RESPONSE_FRIEND_MATCH);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init(isResult, err, friendAccount));
    }

    public bool CancelFriendMatch(ulong friendAccount)
    {
        PKT_C_CANCEL_FRIEND_MATCH cPacket = m_WorldHandler.GetPacket<PKT_C_CANCEL_FRIEND_MATCH>(TCP_PACKET.C_CANCEL_FRIEND_MATCH);
        if (cPacket == null)
            return false;
        return CommonWorldSend(cPacket.Init(friendAccount));
    }
    
    public bool CancelFriendMatchComplete()
    {
        PKT_S_CANCEL_FRIEND_MATCH_ACK cPacket = m_WorldHandler.GetPacket<PKT_S_CANCEL_FRIEND_MATCH_ACK>(TCP_PACKET.S_CANCEL_FRIEND_MATCH_ACK);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket);
    }

    public bool CreateFriendMatchGame(ulong user_idx)
    {
        PKT_C_CREATE_FRIEND_MATCH_GAME cPacket = m_WorldHandler.GetPacket<PKT_C_CREATE_FRIEND_MATCH_GAME>(TCP_PACKET.C_CREATE_FRIEND_MATCH_GAME);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init(user_idx));
    }

    public bool RequestMatching()
    {
        PKT_C_REQUEST_MATCH cPacket = m_WorldHandler.GetPacket<PKT_C_REQUEST_MATCH>(TCP_PACKET.C_REQUEST_MATCH);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init());
    }

    public bool CancelMatching()
    {
        PKT_C_CANCEL_MATCH cPacket = m_WorldHandler.GetPacket<PKT_C_CANCEL_MATCH>(TCP_PACKET.C_CANCEL_MATCH);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init());
    }

    public bool AIMatchEnd()
    {
        PKT_C_AI_MATCH_END cPacket = m_WorldHandler.GetPacket<PKT_C_AI_MATCH_END>(TCP_PACKET.C_AI_MATCH_END);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init());
    }

    public bool Heartbeat()
    {
        PKT_C_HEARTBEAT cPacket = m_WorldHandler.GetPacket<PKT_C_HEARTBEAT>(TCP_PACKET.C_HEARTBEAT);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket);
    }

    /// <summary>
    /// Goes over the world socket even for club-related refreshes, such as the
    /// RefreshType.clubInvite sent by SetInviteClubModule.
    /// </summary>
    public bool RefreshRequest(ulong other_idx, RefreshType type)
    {
        PKT_C_REFRESH_REQUEST_SYN cPacket = m_WorldHandler.GetPacket<PKT_C_REFRESH_REQUEST_SYN>(TCP_PACKET.PKT_C_REFRESH_REQUEST_SYN);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.init(other_idx, type));
    }

    public bool StartAIMatch()
    {
        PKT_C_AI_MATCH_START_SYN cPacket = m_WorldHandler.GetPacket<PKT_C_AI_MATCH_START_SYN>(TCP_PACKET.C_AI_MATCH_START_SYN);
        if (cPacket == null)
            return false;
        
        return CommonWorldSend(cPacket);
    }

    public bool ChangeServer()
    {
        C_CHANGE_SERVER_SYN cPacket = m_WorldHandler.GetPacket<C_CHANGE_SERVER_SYN>(TCP_PACKET.C_CHANGE_SERVER_SYN);
        if (cPacket == null)
            return false;

        return CommonWorldSend(cPacket.Init());
    }

    public bool ClubLogin(bool isLoading = false)
    {
        // Touch input is blocked only when isLoading is set; this method never unblocks it.
        if(isLoading)
        {
            SingletonObject<UIManager>.Instance.BlockTouchEvent(true);
        }
        // Club sends need m_ClubHandler, which exists only after the first NewClubSocket.
        CLUB_PACKET_DATA.PKT_C_CLUB_LOGIN cPacket = m_ClubHandler.GetPacket<CLUB_PACKET_DATA.PKT_C_CLUB_LOGIN>(TCP_PACKET.C_CLUB_LOGIN);
        if (cPacket == null)
            return false;

        cPacket.init();
        return CommonClubSend(cPacket);
    }

    public bool ClubChat(baseClubChat baseData)
    {
        // A queued payload of another type is rejected with false.
        var _data = baseData as ClubChatData;
        if (_data == null)
            return false;

        Debug.Log(string.Format("{0} execute",_data.type.ToString()));
        
        CLUB_PACKET_DATA.PKT_C_CLUB_CHAT cPacket = m_ClubHandler.GetPacket<CLUB_PACKET_DATA.PKT_C_CLUB_CHAT>(TCP_PACKET.C_CLUB_CHAT);

        if (cPacket == null)
            return false;

        return CommonClubSend(cPacket.init(_data.type, _data.content, _data.cookie_id));

    }

    public bool ClubMarkChange(baseClubChat baseData)
    {
        var _data = baseData as ClubMarkChangePacket;
        if (_data == null) return false;

        Debug.Log(string.Format("execute change mark : {0}",_data.mark));

        var cPacket = m_ClubHandler.GetPacket<CLUB_PACKET_DATA.C_CLUB_CHANGE_MARK_SYN>(TCP_PACKET.C_CLUB_CHANGE_MARK_SYN);

        if(cPacket == null) return false;

        return CommonClubSend(cPacket.init(_data.mark));
    }

    public bool ClubSupportCookie(baseClubChat baseData)
    {
        var _data = baseData as ClubSupportChat;
        if (_data == null) return false;

        Debug.Log(string.Format("{0} 지원",_data.historyIdx));

        var cPacket = m_ClubHandler.GetPacket<CLUB_PACKET_DATA.PKT_C_CLUB_SUPPORT_COOKIE>(TCP_PACKET.C_CLUB_SUPPORT_COOKIE);

        if (cPacket == null) return false;
        
        return CommonClubSend(cPacket.init(_data));
    }

    public bool ClubPointUpdate(baseClubChat baseData)
    {
        var _data = baseData as ClubUpdatePacket;
        if (_data == null) return false;

        // The club check happens at send time, not when the message is queued, so a point update
        // queued before leaving a club is dropped.
        if (!AccountManager.club.ExistClub()) return false;
        Debug.Log(string.Format("l_point : {0}, goalPoint : {1} ", _data.ClubPoint, _data.GoalPoint));

        var cPacket = m_ClubHandler.GetPacket<CLUB_PACKET_DATA.C_CLUB_POINT_REFRESH_SYN>(TCP_PACKET.C_CLUB_POINT_REFRESH_SYN);

        if (cPacket == null) return false;

        // The club index comes from the current account, not from the queued payload.
        return CommonClubSend(cPacket.init(AccountManager.club.idx, _data.ClubPoint, _data.GoalPoint));

    }
    #endregion

    public bool ClubHeartbeat()
    {
        CLUB_PACKET_DATA.PKT_C_CLUB_HEARTBEAT cPacket = m_ClubHandler.GetPacket<CLUB_PACKET_DATA.PKT_C_CLUB_HEARTBEAT>(TCP_PACKET.C_CLUB_HEARTBEAT);
        if (cPacket == null)
            return false;

        return CommonClubSend(cPacket);
    }

    #endregion

    /// <summary>
    /// Control record shared between the starter and the coroutine it runs; the starter stops a
    /// loop by setting flag to false on that loop's record.
    /// </summary>
    public class CoroutineInfo
    {
        /// <summary>
        /// Increasing number that labels the loop in its end log.
        /// </summary>
        public int seq;
        /// <summary>
        /// Club loops only: the number of club loops started so far, copied forward from the
        /// previous record plus one.
        /// </summary>
        public int retry;
        /// <summary>
        /// Starts true; a loop exits at its next check after it turns false.
        /// </summary>
        public bool flag = true;
    }
}
