// Stand-in for the game's world and club servers: one TCP connection framed as the Game assembly's PACKET_BASE.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;

namespace GameServer
{
	/// <summary>Builds and reads frames with the client's own encoder (PACKET_BASE).</summary>
	public static class Pkt
	{
		/// <summary>A packet with its 8-byte header written; Encode fields, then Send it.</summary>
		public static PACKET_BASE New(TCP_PACKET id)
		{
			return new PACKET_BASE(id);
		}

		/// <summary>The finished frame (length patched in).</summary>
		public static byte[] Bytes(PACKET_BASE p)
		{
			p.InsertPacketLen();
			var b = new byte[p.GetPacketLen()];
			Buffer.BlockCopy(p.GetBuffer(), 0, b, 0, b.Length);
			return b;
		}

		/// <summary>A reader positioned after the header of a received frame; read fields with DecodeT*(frame).</summary>
		public static PACKET_BASE Reader(byte[] frame)
		{
			var p = new PACKET_BASE();
			p.MasterDecode(frame);
			return p;
		}

		public static TCP_PACKET Id(byte[] frame)
		{
			return (TCP_PACKET)BitConverter.ToUInt32(frame, 4);
		}
	}

	/// <summary>
	/// One accepted client socket: reads whole frames (u32 length incl. header, u32 id) on its own thread and
	/// hands them to OnFrame; Send writes a frame. OnClosed runs once when the socket ends.
	/// </summary>
	public class Conn
	{
		public const int MaxFrame = 8192;
		static int s_NextId;

		readonly Socket m_Socket;
		readonly object m_SendLock = new object();
		int m_Closed;

		public int Id { get; private set; }
		public Action<Conn, byte[]> OnFrame;
		public Action<Conn> OnClosed;
		/// <summary>What the server keeps for this connection (its session).</summary>
		public object Tag;

		public Conn(Socket socket)
		{
			m_Socket = socket;
			m_Socket.NoDelay = true;
			m_Socket.SendTimeout = 5000;
			Id = Interlocked.Increment(ref s_NextId);
		}

		public bool IsClosed { get { return m_Closed != 0; } }

		public void Start()
		{
			var t = new Thread(ReadLoop) { IsBackground = true, Name = "conn" + Id };
			t.Start();
		}

		public void Send(PACKET_BASE p)
		{
			Send(Pkt.Bytes(p));
		}

		public void Send(byte[] frame)
		{
			if (IsClosed) return;
			try
			{
				lock (m_SendLock) m_Socket.Send(frame);
			}
			catch (Exception)
			{
				Close();
			}
		}

		public void Close()
		{
			if (Interlocked.Exchange(ref m_Closed, 1) != 0) return;
			try { m_Socket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
			try { m_Socket.Close(); } catch (Exception) { }
			var closed = OnClosed;
			if (closed != null)
			{
				try { closed(this); }
				catch (Exception e) { Console.Error.WriteLine("conn close handler: " + e); }
			}
		}

		void ReadLoop()
		{
			var head = new byte[4];
			try
			{
				while (!IsClosed)
				{
					if (!ReadExact(head, 0, 4)) break;
					uint len = BitConverter.ToUInt32(head, 0);
					if (len < 8 || len > MaxFrame) break;
					var frame = new byte[len];
					Buffer.BlockCopy(head, 0, frame, 0, 4);
					if (!ReadExact(frame, 4, (int)len - 4)) break;
					var handler = OnFrame;
					if (handler != null)
					{
						try { handler(this, frame); }
						catch (Exception e) { Console.Error.WriteLine("packet {0}: {1}", Pkt.Id(frame), e); }
					}
				}
			}
			catch (Exception) { }
			Close();
		}

		bool ReadExact(byte[] buf, int offset, int count)
		{
			while (count > 0)
			{
				int n = m_Socket.Receive(buf, offset, count, SocketFlags.None);
				if (n <= 0) return false;
				offset += n;
				count -= n;
			}
			return true;
		}
	}

	/// <summary>Accepts loopback connections on a port and starts a Conn for each.</summary>
	public class Listener
	{
		TcpListener m_Listener;
		Thread m_Thread;
		readonly List<Conn> m_Conns = new List<Conn>();

		public void Start(int port, Action<Conn> onAccept)
		{
			m_Listener = new TcpListener(IPAddress.Loopback, port);
			m_Listener.Start();
			m_Thread = new Thread(() =>
			{
				while (true)
				{
					Socket s;
					try { s = m_Listener.AcceptSocket(); }
					catch (Exception) { return; }
					var c = new Conn(s);
					lock (m_Conns)
					{
						m_Conns.RemoveAll(x => x.IsClosed);
						m_Conns.Add(c);
					}
					try { onAccept(c); }
					catch (Exception e) { Console.Error.WriteLine("accept: " + e); c.Close(); continue; }
					c.Start();
				}
			}) { IsBackground = true, Name = "listen" + port };
			m_Thread.Start();
		}

		public void Stop()
		{
			try { m_Listener?.Stop(); } catch (Exception) { }
			List<Conn> all;
			lock (m_Conns) all = new List<Conn>(m_Conns);
			foreach (var c in all) c.Close();
		}
	}
}
