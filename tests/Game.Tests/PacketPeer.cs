/*
 * Lets a second account play against the game under test at the packet level. It creates the
 * account in the harness's store, can post to the web API, and can open club and world TCP
 * connections, each doing its greeting, login and acknowledgement in that order. A background
 * thread per socket cuts the bytes into whole frames and appends them to one shared list, so
 * frames from both servers are told apart only by packet id. Tests take frames out with Take, Wait
 * or Expect, each frame only once. Send writes to the world socket; SendClub writes to the club
 * socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using GameServer;
using Xunit;

/// <summary>
/// A second player at the packet level (one engine per process): an account of the server stand-in that speaks
/// the web API (HTTP) and the club and world servers (TCP) as a client would, and keeps the frames it received.
/// </summary>
public sealed class PacketPeer : IDisposable
{
    public readonly Account Account;
    readonly GameHarness m_Game;
    readonly List<TcpClient> m_Sockets = new List<TcpClient>();
    /// <summary>
    /// Frames in arrival order from every socket, each with its 8-byte header. The reader threads
    /// write here while Take and Has read, so every access locks the list.
    /// </summary>
    readonly List<byte[]> m_Frames = new List<byte[]>();
    NetworkStream m_Club, m_World;

    public PacketPeer(GameHarness game, string nick)
    {
        m_Game = game;
        AccountStore store = game.Server.Accounts;
        Account = store.Create("peer-" + nick, 0);
        lock (store.Sync)
        {
            Account.nick_name = nick;
            Account.access_token = "token-" + nick;
        }
    }

    public ulong Idx { get { return Account.user_idx; } }

    public JsonNode Web(string path, params string[] fields)
    {
        var form = new Dictionary<string, string> { ["user_idx"] = Account.user_idx.ToString(), ["access_token"] = Account.access_token };
        // Extra fields come as name, value pairs. An odd last name has no value and is dropped:
        // ("a", "1", "b") sends only a=1. A pair named user_idx or access_token replaces the
        // account's own.
        for (int i = 0; i + 1 < fields.Length; i += 2)
            form[fields[i]] = fields[i + 1];
        using (var http = new HttpClient())
        {
            var reply = http.PostAsync("http://127.0.0.1:" + m_Game.Server.WebPort + "/" + path, new FormUrlEncodedContent(form));
            JsonNode node = JsonNode.Parse(reply.Result.Content.ReadAsStringAsync().Result);
            Assert.Equal(1, (int)node["retcode"]);
            return node;
        }
    }

    NetworkStream Connect(int port, TCP_PACKET hello, TCP_PACKET login, TCP_PACKET ack, Action<PACKET_BASE> fill)
    {
        var tcp = new TcpClient("127.0.0.1", port);
        m_Sockets.Add(tcp);
        NetworkStream stream = tcp.GetStream();
        // The reader starts before anything is awaited, so the server's greeting is already
        // collected when Expect looks for it.
        new Thread(() => Read(stream)) { IsBackground = true }.Start();
        Expect(hello);
        Send(stream, login, fill);
        Expect(ack);
        return stream;
    }

    public void ConnectClub()
    {
        m_Club = Connect(m_Game.Server.ClubPort, TCP_PACKET.S_CLUB_ACCEPT_SERVER, TCP_PACKET.C_CLUB_LOGIN, TCP_PACKET.S_CLUB_LOGIN_ACK, p =>
        {
            p.Encode(Account.user_idx);
            p.EncodeTstring(Account.access_token);
        });
    }

    public PacketPeer ConnectWorld()
    {
        m_World = Connect(m_Game.Server.WorldPort, TCP_PACKET.S_NOTIFY_LOGIN, TCP_PACKET.C_LOGIN, TCP_PACKET.S_LOGIN_ACK, p =>
        {
            p.Encode(Account.user_idx);
            p.EncodeTstring(Account.access_token);
            p.EncodeTstring(Account.nick_name);
        });
        return this;
    }

    void Read(NetworkStream stream)
    {
        var head = new byte[8];
        try
        {
            while (true)
            {
                for (int got = 0; got < 8;)
                {
                    int n = stream.Read(head, got, 8 - got);
                    // A zero read means the socket was closed, and the thread stops collecting.
                    if (n <= 0) return;
                    got += n;
                }
                // The first four header bytes hold the whole frame's length, header included. A
                // length of 20 leaves 12 more bytes to read after the 8 already copied.
                var frame = new byte[BitConverter.ToUInt32(head, 0)];
                Buffer.BlockCopy(head, 0, frame, 0, 8);
                for (int got = 8; got < frame.Length;)
                {
                    int n = stream.Read(frame, got, frame.Length - got);
                    if (n <= 0) return;
                    got += n;
                }
                lock (m_Frames) m_Frames.Add(frame);
            }
        }
        catch (Exception) { }
    }

    static void Send(NetworkStream stream, TCP_PACKET id, Action<PACKET_BASE> fill)
    {
        var p = Pkt.New(id);
        fill?.Invoke(p);
        // The length goes into the header only after the fields are written, once the size is
        // known.
        p.InsertPacketLen();
        stream.Write(p.GetBuffer(), 0, p.GetPacketLen());
    }

    public void SendClub(TCP_PACKET id, Action<PACKET_BASE> fill) { Send(m_Club, id, fill); }

    public void SendWorld(TCP_PACKET id, Action<PACKET_BASE> fill) { Send(m_World, id, fill); }

    /// <summary>A packet built by the caller (Pkt.New, then its fields), sent to the world server.</summary>
    public void Send(PACKET_BASE p)
    {
        p.InsertPacketLen();
        // Needs ConnectWorld to have run; the club socket is reached only through SendClub.
        m_World.Write(p.GetBuffer(), 0, p.GetPacketLen());
    }

    public void Send(TCP_PACKET id) { Send(Pkt.New(id)); }

    /// <summary>The first received frame of that id (and match) not taken yet, taken now; or null.</summary>
    public byte[] Take(TCP_PACKET id, Func<byte[], bool> match = null)
    {
        lock (m_Frames)
        {
            byte[] found = m_Frames.FirstOrDefault(f => Pkt.Id(f) == id && (match == null || match(f)));
            // Removing the frame means a later Take or Expect for the same id gets the next one
            // and never this one again.
            if (found != null) m_Frames.Remove(found);
            return found;
        }
    }

    public bool Has(TCP_PACKET id)
    {
        lock (m_Frames) return m_Frames.Any(f => Pkt.Id(f) == id);
    }

    /// <summary>Waits in real time (no game frames) for a frame of that id.</summary>
    public bool Wait(TCP_PACKET id)
    {
        // At most 500 polls of 10 ms, about five seconds of wall time, while the game loop stands
        // still.
        for (int i = 0; i < 500 && !Has(id); i++) Thread.Sleep(10);
        return Has(id);
    }

    /// <summary>Runs the client's frames until a frame of that id (and match) comes; takes it.</summary>
    public byte[] Expect(TCP_PACKET id, Func<byte[], bool> match = null, float seconds = 30f)
    {
        byte[] found = null;
        // RunUntil advances the client, which lets it send; the failure message carries the
        // harness's recent log.
        Assert.True(m_Game.RunUntil(() => (found = Take(id, match)) != null, seconds), "peer got no " + id + "\n" + m_Game.Tail());
        return found;
    }

    public void Dispose()
    {
        foreach (TcpClient t in m_Sockets) t.Close();
    }
}
