/*
 * Runs a client TCP connection over asynchronous sockets and turns the received byte stream into
 * framed packets for a handler. Receive callbacks append each chunk to a growable ring buffer
 * (CPacketBuffer). Parsing, called separately, peeks a 4-byte length, waits until the whole frame
 * is present, advances the head and passes the frame to CSocketEventHandler.CallHandler. ConnectEx
 * must run first: its callback stores the socket and posts the first receive, and each completed
 * receive posts the next. The first error queues an internal event packet into the same ring
 * buffer and force-closes the socket, while a graceful Close queues a different event once the
 * disconnect completes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using GAME_PROTOCOL;
using GAME_PACKET_DATA;

public class CliNet
{
    public class Defines
    {
        //프로그램 내부 패킷 사이즈 정의
        public const UInt32 PACKET_MTU = 8 * 1024;//패킷은 8KBYTE를 넘을 수 없다
        /// <summary>
        /// Only the starting capacity of each CPacketBuffer; ReSize doubles it as needed, so the
        /// ring can grow well past this.
        /// </summary>
        public const UInt32 MAX_RECV_DATA = 20 * 1024; //20KBYTE
    }

    /// <summary>
    /// Circular byte queue: PutData writes at the tail, GetData peeks from the head without
    /// consuming, and MoveHeadPos consumes.
    /// </summary>
    public class CPacketBuffer
    {
        private byte[] m_pBuffer;
        /// <summary>
        /// Current capacity, kept equal to the length of m_pBuffer by the constructor and ReSize.
        /// </summary>
        private UInt64 m_dwBufferSize;
        private ulong m_dwHeadPos; //재생에 쓰는 포인터
        private ulong m_dwTailPos; //저장할때 쓰는 포인터

        private readonly object thisLock = new object();

        public CPacketBuffer()
        {
            m_dwBufferSize = Defines.MAX_RECV_DATA;
            m_pBuffer = new byte[m_dwBufferSize];
            Reset();
        }

        /// <summary>
        /// Empties the queue and zeroes the storage; capacity gained from earlier growth is kept,
        /// not shrunk.
        /// </summary>
        public void Reset()
        {
            m_dwHeadPos = 0;
            m_dwTailPos = 0;
            Array.Clear(m_pBuffer, 0, m_pBuffer.Length);
        }

        public ulong GetHeadPos
        {
            get { return m_dwHeadPos; }
        }

        public ulong GetTailPos
        {
            get { return m_dwTailPos; }
        }

        public void PutData(byte[] pData, ulong length)
        {
            lock (thisLock)
            {
                // A null chunk, or one larger than the current capacity, is dropped without any
                // signal, and this check runs before growth is tried.
                if (pData == null || length > m_dwBufferSize)
                    return;

                // Doubles until the chunk fits with a slot to spare. ReSize keeps the queued bytes
                // contiguous from head, so the tail offset used below stays valid.
                while (IsOverflow(length))
                    ReSize();

                // Wrap case. Example: capacity 20480, tail 20000, length 1000: 480 bytes go to the
                // end, the other 520 to the start, and tail becomes 520. If the chunk ends exactly
                // at the end, length3 is 0 and tail wraps to 0.
                if (m_dwTailPos + length >= m_dwBufferSize)
                {
                    UInt64 length2 = m_dwBufferSize - m_dwTailPos;
                    UInt64 length3 = length - length2;

                    Array.Copy(pData, 0, m_pBuffer, (int)m_dwTailPos, (int)length2);

                    if (length3 > 0)
                    {
                        Array.Copy(pData, (int)length2, m_pBuffer, 0, (int)length3);
                        m_dwTailPos = length3;
                    }
                    else
                    {
                        m_dwTailPos = 0;
                    }
                }
                else
                {
                    Array.Copy(pData, 0, m_pBuffer, (int)m_dwTailPos, (int)length);
                    m_dwTailPos += length;
                }
            }
        }

        /// <summary>
        /// Copies length bytes from head into pData without moving head, so a caller can peek a
        /// header and read again later. Returns false, copying nothing, when fewer bytes are
        /// queued. pData must hold at least length bytes.
        /// </summary>
        public bool GetData(byte[] pData, ulong length)
        {
            lock (thisLock)
            {
                if (pData == null || length > GetValidDataLength())
                    return false;
                // Bytes from head to the physical end of the array; if the request is longer, the
                // rest is read from index 0.
                UInt64 length2 = m_dwBufferSize - m_dwHeadPos;

                if (length <= length2)
                {
                    Array.Copy(m_pBuffer, (int)m_dwHeadPos, pData, 0, (int)length);
                }
                else
                {
                    Array.Copy(m_pBuffer, (int)m_dwHeadPos, pData, 0, (int)length2);
                    Array.Copy(m_pBuffer, 0, pData, (int)length2, (int)(length - length2));
                }

                return true;
            }
        }

        /// <summary>
        /// Queued byte count. Example: capacity 20480, head 20000, tail 100: the unsigned
        /// difference casts to -19900, and adding the capacity gives 580, which is 480 bytes before
        /// the end plus 100 after the wrap. Takes no lock; the locked methods call it while holding
        /// thisLock.
        /// </summary>
        public UInt64 GetValidDataLength()
        {
            int validLength = (int)(m_dwTailPos - m_dwHeadPos);
            if (validLength < 0)
                validLength = (int)(m_dwBufferSize) + validLength; //m_dwBufferSize가 Int64보다 작아서 괜찮지롱
            return (UInt64)validLength;
        }

        /// <summary>
        /// Consumes bytes after a GetData. The count is capped at what is queued so head never
        /// passes tail, and it is taken modulo capacity to wrap.
        /// </summary>
        public void MoveHeadPos(UInt64 length)
        {
            lock (thisLock)
            {
                if (length > GetValidDataLength())
                    length = GetValidDataLength();

                m_dwHeadPos += length;
                m_dwHeadPos %= m_dwBufferSize;
            }
        }

        //사이즈를 Resize한다
        public void ReSize()
        {
            // Doubles capacity. The old array goes to the start of the new one. If the data had
            // wrapped, with tail behind head, the front part is copied again just past the old end
            // and tail moves after it. Example: capacity 8, head 6, tail 2 becomes capacity 16,
            // head 6, tail 10. Has no lock of its own; PutData calls it inside its lock.
            UInt64 size = m_dwBufferSize;
            m_dwBufferSize <<= 1;
            byte[] temp = new byte[m_dwBufferSize];
            Array.Copy(m_pBuffer, 0, temp, 0, (int)size);

            if (m_dwTailPos < m_dwHeadPos)
            {
                Array.Copy(m_pBuffer, 0, temp, (int)(size), (int)m_dwTailPos);
                m_dwTailPos += (size);
            }
            m_pBuffer = temp;
        }

        /// <summary>
        /// Empties the queue like Reset but leaves the stored bytes in place.
        /// </summary>
        public void SetInit()
        {
            m_dwHeadPos = 0;
            m_dwTailPos = 0;
        }

        public bool IsOverflow(UInt64 length)
        {
            // Free space counts the full buffer size. A write that would fill it exactly counts as
            // overflow, since tail equal to head reads back as empty.
            return length >= m_dwBufferSize - GetValidDataLength();
        }
    }

    /// <summary>
    /// Per-receive state: the socket plus a PACKET_MTU-sized buffer, handed to BeginReceive and
    /// returned in the callback's AsyncState.
    /// </summary>
    public class StateObject
    {
        private const int BUFFER_SIZE = (int)(Defines.PACKET_MTU);
        private Socket worker;
        private byte[] buffer;

        public StateObject(Socket _worker)
        {
            worker = _worker;
            buffer = new byte[BUFFER_SIZE];
        }

        public Socket Worker
        {
            get { return worker; }
            set { worker = value; }
        }

        public byte[] Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }

        public int BufferSize
        {
            get { return BUFFER_SIZE; }
        }
    }

    /// <summary>
    /// Holds the delegate fields; SocketMGR subscribes its own handlers in its constructor and
    /// invokes them from the socket callbacks.
    /// </summary>
    public class AsyncSocketClass
    {
        public delegate void AsyncSocketErrorEventHandler(object sender, Exception e);
        public delegate void AsyncSocketConnectEventHandler(object sender);
        public delegate void AsyncSocketCloseEventHandler(object sender);
        public delegate void AsyncSocketSendEventHandler(object sender, int bytes);
        public delegate void AsyncSocketReceiveEventHandler(object sender, byte[] receiveData, UInt64 receiveBytes);

        protected AsyncSocketErrorEventHandler OnErrorDelegate = null;
        protected AsyncSocketConnectEventHandler OnConnectDelegate = null;
        protected AsyncSocketCloseEventHandler OnCloseDelegate = null;
        protected AsyncSocketSendEventHandler OnSendDelegate = null;
        protected AsyncSocketReceiveEventHandler OnReceiveDelegate = null;
    }

    public class SocketMGR : AsyncSocketClass
    {
        //서버에게 처리 받을 핸들 정의
        private CSocketEventHandler m_SocketHandler;

        private Socket m_ConnSocket;
        //패킷 버퍼
        private CPacketBuffer m_PacketBuffer;

        /// <summary>
        /// Set by Close. ABNORMAL suppresses the close event in OnCloseEvent and keeps Parsing from
        /// closing again when reachability is lost.
        /// </summary>
        private eSHUTDOWN_TYPE m_ShutdownType;

        //임시로 패킷을 받을 임시 버퍼
        private byte[] m_Tempbuff = new byte[Defines.PACKET_MTU];
        //에러 플래그
        private bool m_NetErrorFlag;

        public SocketMGR(CSocketEventHandler handler)
        {
            m_SocketHandler = handler;
            m_PacketBuffer = new CPacketBuffer();
            m_ConnSocket = null;
            m_ShutdownType = eSHUTDOWN_TYPE.NONE;

            m_NetErrorFlag = false;

            OnErrorDelegate += OnErrorEvent;
            OnConnectDelegate += OnConnectEvent;
            OnCloseDelegate += OnCloseEvent;
            OnSendDelegate += OnSendEvent;
            OnReceiveDelegate += OnReceiveEvent;
        }

        public Socket ConnSocket
        {
            get { return m_ConnSocket; }
        }

        #region Error & Event
        //비 동기 소켓 이벤트 처리 OnEvent
        private void OnErrorEvent(object sender, Exception e)
        {
            if (e != null)
            {
                Debug.LogErrorFormat("<Error 델리게이트> {0}", e.Message);
            }

            // Queues internal event 101 into the packet buffer, so the handler sees it on the next
            // Parsing call, then drops the socket.
            RaiseEvent(101u);
            ForcedSocketClose();
        }

        /// <summary>
        /// Reports only the first error. The flag is set before the delegate runs, and nothing in
        /// this class clears it after construction, so later errors on the same SocketMGR are
        /// dropped silently.
        /// </summary>
        protected virtual void ErrorOccured(Exception e)
        {
            if (m_NetErrorFlag == false)
            {
                m_NetErrorFlag = true;
                OnErrorDelegate(this, e);
            }
        }

        private void OnConnectEvent(object sender)
        {
            Debug.LogFormat("<Connect 델리게이트>");
        }

        /// <summary>
        /// 소켓 통신 시작
        /// </summary>
        /// <param name="hostname">호스트 네임(ip 또는 서버 도메인)</param>
        /// <param name="port">포트 번호</param>
        /// <returns>ip 접근 오류 발생시 false 반환</returns>
        public bool ConnectEx(string hostname, int port)
        {
            // Returns true once the connect has started, not when it succeeds; the outcome arrives
            // in ConnectCallBack. A DNS failure or a null address throws here and takes the false
            // path.
            try
            {
                IPAddress hostadd = GetHostName(hostname);

                //////////////////////
                //===IPV 6 ADD START===//
                AddressFamily af = AddressFamily.Unknown;
                // The socket family has to match the address, so IPv6 is used only when the
                // resolved address is IPv6 and the OS supports it; otherwise IPv4.
                if (Socket.OSSupportsIPv6 && hostadd.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    af = AddressFamily.InterNetworkV6;
                }
                else
                {
                    af = AddressFamily.InterNetwork;
                }

                Socket conSock = new Socket(af, SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                //===IPV 6 ADD END===//
                ////////////////////

                // 클라이언트 소켓에 연결 작업을 시작
                conSock.BeginConnect(hostadd, port, new AsyncCallback(ConnectCallBack), conSock);
            }
            catch (SocketException e)
            {
                ErrorOccured(e);
                ClientMGR.Instance.m_TryConnect = false;
                return false;
            }
            catch (Exception e)
            {
                ErrorOccured(e);
                ClientMGR.Instance.m_TryConnect = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Blocking DNS lookup that returns the first IPv6 or IPv4 address in resolver order, or
        /// null if there is none.
        /// </summary>
        private IPAddress GetHostName(string hostname)
        {
            IPHostEntry ipinfo = Dns.GetHostEntry(hostname);

            foreach (IPAddress ip in ipinfo.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    return ip;
                }
                else if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip;
                }
            }
            return null;
        }

        public bool IsConnected
        {
            get
            {
                if (m_ConnSocket == null)
                    return false;
                // False whenever Unity reports no network, even if the socket still considers
                // itself connected.
                return (Application.internetReachability == NetworkReachability.NotReachable) ? false : m_ConnSocket.Connected;
            }
        }

        private void ConnectCallBack(IAsyncResult ar)
        {
            // Stored before EndConnect so the error path and Close can reach the socket even if
            // the connect failed.
            m_ConnSocket = (Socket)ar.AsyncState;

            try
            {
                m_ConnSocket.EndConnect(ar);

                if (true == m_ConnSocket.Connected)
                {
                    Debug.Log("m_ConnSocket.Connected = true");
                    StateObject so = new StateObject(m_ConnSocket);
                    // Posts the first receive; each completed receive posts the next one from
                    // OnReceiveCallBack.
                    so.Worker.BeginReceive(so.Buffer, 0, so.BufferSize, 0, new AsyncCallback(OnReceiveCallBack), so);

                    m_ConnSocket.NoDelay = true;
                    m_ConnSocket.LingerState = new LingerOption(true, 0);
                }
                // Runs even when Connected is false after EndConnect; failures that throw skip it
                // and go to ErrorOccured.
                OnConnectDelegate(this);
                ClientMGR.Instance.m_TryConnect = false;

                if (ClientMGR.Instance.m_ClubCoroutineInfo != null)
                {
                    ClientMGR.Instance.m_ClubCoroutineInfo.retry = 0;
                }
            }
            catch (SocketException e)
            {
                ErrorOccured(e);
            }
            catch (Exception e)
            {
                ErrorOccured(e);
            }
            finally
            {
                // Cleared on every outcome, including both error paths.
                ClientMGR.Instance.m_TryConnect = false;
            }
        }

        /// <summary>
        /// Runs only from OnCloseCallBack, after the disconnect has finished and the socket is
        /// closed.
        /// </summary>
        private void OnCloseEvent(object sender)
        {
            Debug.LogFormat("<Close 델리게이트>");

            if (m_ShutdownType != eSHUTDOWN_TYPE.ABNORMAL)
            {
                /// 접속 종료시 보내는 이벤트
                RaiseEvent(102u);
            }
        }

        /// <summary>
        /// Graceful shutdown: records the reason, stops both directions, then disconnects
        /// asynchronously. OnCloseCallBack then closes the socket and fires the close event. With
        /// no socket, the call throws inside the try and is reported through ErrorOccured.
        /// </summary>
        public void Close(eSHUTDOWN_TYPE shutdown_type)
        {
            try
            {
                m_ShutdownType = shutdown_type;
                m_ConnSocket.Shutdown(SocketShutdown.Both);
                m_ConnSocket.BeginDisconnect(false, new AsyncCallback(OnCloseCallBack), m_ConnSocket);
            }
            catch (SocketException e)
            {
                ErrorOccured(e);
            }
            catch (Exception e)
            {
                ErrorOccured(e);
            }
        }

        /// <summary>
        /// Immediate close with no disconnect handshake; nulling the field makes IsConnected false,
        /// so Send refuses afterwards.
        /// </summary>
        public void ForcedSocketClose()
        {
            if(m_ConnSocket != null)
            {
                m_ConnSocket.Close();
                m_ConnSocket = null;
            }
			
        }

        //접속 종료
        private void OnCloseCallBack(IAsyncResult ar)
        {
            try
            {
                Socket sock = (Socket)ar.AsyncState;
                sock.EndDisconnect(ar);
                sock.Close();

                OnCloseDelegate(this);
            }
            catch (SocketException e)
            {
                ErrorOccured(e);
            }
            catch (Exception e)
            {
                ErrorOccured(e);
            }
        }

        private void OnSendEvent(object sender, int bytes)
        {
        }

        /// <summary>
        /// Sends size bytes from offset 0 of pData. True means only that the send was started; it
        /// also returns false when reachability is lost.
        /// </summary>
        public bool Send(byte[] pData, int size)
        {
            try
            {
                if (pData == null)
                {
                    Debug.LogErrorFormat("보낼 데이터 없음");
                    return false;
                }

                if (IsConnected == false)
                {
                    Debug.LogErrorFormat("커넥션 끊김");
                    return false;
                }

                m_ConnSocket.BeginSend(pData, 0, size, 0, new AsyncCallback(OnSendCallBack), m_ConnSocket);
            }
            catch (SocketException e)
            {
                ErrorOccured(e);
                return false;
            }
            catch (Exception e)
            {
                ErrorOccured(e);
                return false;
            }
            return true;
        }

        private void OnSendCallBack(IAsyncResult ar)
        {
            try
            {
            }
            catch (SocketException e)
            {
                ErrorOccured(e);
            }
            catch (Exception e)
            {
                ErrorOccured(e);
            }
        }

        /// <summary>
        /// Runs on the receive callback thread. PutData takes the buffer lock and copies the bytes,
        /// so the StateObject buffer is not kept.
        /// </summary>
        private void OnReceiveEvent(object sender, byte[] receiveData, UInt64 receiveBytes)
        {
            /// Put Buffer
            m_PacketBuffer.PutData(receiveData, receiveBytes);
        }
        #endregion Error & Event

        #region Packet Sender
        /// <summary>
        /// Drains every complete frame in the ring buffer. A frame is a 4-byte total length, a
        /// 4-byte packet id and the payload, read in host byte order by BitConverter; the length
        /// counts all three parts. Returns the id of the last frame dispatched, or NONE when none
        /// was complete.
        /// </summary>
        public GAME_PROTOCOL.TCP_PACKET Parsing()
        {
            GAME_PROTOCOL.TCP_PACKET packetName = GAME_PROTOCOL.TCP_PACKET.NONE;

            /// 접속 끊김 체크
            if (Application.internetReachability == NetworkReachability.NotReachable && m_ShutdownType != eSHUTDOWN_TYPE.ABNORMAL)
            {
                Debug.LogFormat("<color=red>네트워크 연결 안됨</color>");
                // Setting ABNORMAL here also keeps OnCloseEvent from queuing its close event.
                Close(eSHUTDOWN_TYPE.ABNORMAL);
            }

            ///버퍼에 남은 패킷 있으면 패킷을 처리한다
            while (true)
            {
                /////	meta_data(4byte)만큼의 데이터가 큐에 쌓여 있지 않으면 나간다.
                if (m_PacketBuffer.GetData(m_Tempbuff, sizeof(UInt32)) == false)
                {
                    break;
                }

                ///// 실제 데이터의 길이가 버퍼에 쌓여 있지 않다면 다음 루프를 체크하자.
                UInt32 dataSize = BitConverter.ToUInt32(m_Tempbuff, 0);
                ///// 길이(4byte)와 패킷 번호(4byte)보다 짧거나 임시 버퍼보다 긴 패킷은 처리할 수 없다.
                if (dataSize < sizeof(UInt32) * 2 || dataSize > m_Tempbuff.Length)
                {
                    m_PacketBuffer.Reset();
                    ErrorOccured(new InvalidOperationException("Invalid packet length: " + dataSize));
                    break;
                }
                // The frame has not fully arrived; head has not moved, so the next call peeks the
                // same length again.
                if (m_PacketBuffer.GetData(m_Tempbuff, dataSize) == false)
                {
                    break;
                }

                ///// 전체 패킷의 길이를 구할 수 있으니 현재 위치를 그 길이 만큼 이동시키고 처리하자.
                m_PacketBuffer.MoveHeadPos(dataSize);

                packetName = (GAME_PROTOCOL.TCP_PACKET)BitConverter.ToUInt32(m_Tempbuff, sizeof(UInt32));
                ///// 받은 패킷을 이곳에서 처리!
                m_SocketHandler.CallHandler(packetName, m_Tempbuff, dataSize);
            }

            return packetName;
        }

        /// <summary>
        /// Delivers an internal event id to the handler through the same path as network packets,
        /// via ClientPacket and the next Parsing call.
        /// </summary>
        public void RaiseEvent(uint event_id)
        {
            GAME_PACKET_DATA.INTERNAL_EVENT temp_send_packet = new GAME_PACKET_DATA.INTERNAL_EVENT(event_id);
            ClientPacket(temp_send_packet);
        }

        //다른 스레드 에서 보낸 패킷을 원형 큐에 저장하는 함수
        public void ClientPacket(GAME_COMMONHEADPACKET.PACKET_BASE packet)
        {
            //패킷의 길이를 입력하고 packet string 리턴
            packet.InsertPacketLen();
            // The buffer is emptied before this packet goes in, so received bytes not yet parsed
            // are discarded and this packet is the next frame Parsing sees.
            byte[] sendPacket = packet.GetPacket();
            int dataSize = packet.GetPacketLen();

            // 버퍼에 있는 패킷들 초기화 하고 넣어준다
            m_PacketBuffer.Reset();

            //원형 큐에 패킷 복사
            m_PacketBuffer.PutData(sendPacket, (uint)dataSize);
        }

        /// <summary>
        /// Posts one receive with a fresh 8 KB StateObject; if the socket was already dropped, the
        /// resulting exception goes to ErrorOccured.
        /// </summary>
        public void Receive()
        {
            try
            {
                StateObject so = new StateObject(m_ConnSocket);
                so.Worker.BeginReceive(so.Buffer, 0, so.BufferSize, 0,new AsyncCallback(OnReceiveCallBack), so);
            }
            catch (Exception e)
            {
                ErrorOccured(e);
            }
        }
        
        private void OnReceiveCallBack(IAsyncResult ar)
        {
            // These early returns only log; they report no error and post no further receive, so
            // reading stops.
            if(ar == null)
            {
                Debug.LogError("ar is null");
                return;
            }

            if(ar.AsyncState == null)
            {
                Debug.LogError("ar.AsyncState is null");
                return;
            }

            if(ar.AsyncState is StateObject == false)
            {
                Debug.LogError("ar.AsyncState is StateObject == false");
                return;
            }


            try
            {
                StateObject so = (StateObject)ar.AsyncState;
                int recv = so.Worker.EndReceive(ar);

                if (recv > 0)
                {
                    //데이터를 받으면 리시브 이벤트를 호출하고 버퍼를 전달한다.
                    OnReceiveDelegate(this, so.Buffer, (uint)recv);
                    // The next receive is posted only after this chunk is queued, so at most one
                    // receive is pending and chunks enter the ring buffer in arrival order.
                    Receive();
                }
                else
                {
                    ////받은 것이 없으면 에러를 호출한다. 접속 종료에 따른 에러
                    ErrorOccured(null);
                }
            }
            catch (SocketException e)
            {
                ErrorOccured(e);
            }
            catch (Exception e)
            {
                // A receive that ends on a socket closed by ForcedSocketClose throws here; since
                // the error flag is already set, it is ignored.
                ErrorOccured(e);
            }
        }
        #endregion Packet Sender
    }
}
