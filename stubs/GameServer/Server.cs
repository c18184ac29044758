// Stand-in for the game's servers (web API, world, club): starts them on loopback ports.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace GameServer
{
	public class Server
	{
		public int WebPort { get; private set; }
		public int WorldPort { get; private set; }
		public int ClubPort { get; private set; }
		public AccountStore Accounts { get; private set; }
		public StaticTables Tables { get; private set; }

		WebApi m_Web;
		public WorldServer World { get; private set; }
		public ClubServer Club { get; private set; }

		/// <summary>
		/// Starts the web API on webPort (0 = a free port). worldPort/clubPort 0 = webPort+1 / webPort+2,
		/// or free ports when webPort is 0.
		/// </summary>
		public static Server Start(int webPort = 8080, int worldPort = 0, int clubPort = 0)
		{
			var server = new Server();
			bool free = webPort == 0;
			server.WebPort = free ? FreePort() : webPort;
			server.WorldPort = worldPort != 0 ? worldPort : (free ? FreePort() : server.WebPort + 1);
			server.ClubPort = clubPort != 0 ? clubPort : (free ? FreePort() : server.WebPort + 2);

			server.Tables = StaticTables.Load(Path.Combine(AppContext.BaseDirectory, "staticdata.json"));
			server.Accounts = new AccountStore(server.Tables);

			server.m_Web = new WebApi(server);
			server.m_Web.Start(server.WebPort);

			// World and club TCP servers start here,
			// on WorldPort and ClubPort, sharing server.Accounts. The Login reply already names both ports.
			server.World = new WorldServer(server);
			server.World.Start(server.WorldPort);
			server.Club = new ClubServer(server);
			server.Club.Start(server.ClubPort);

			return server;
		}

		/// <summary>Ends the ranking season (rewards by mail, medals): the console's `end-season`.</summary>
		public void EndSeason()
		{
			m_Web.EndSeason();
		}

		public void Stop()
		{
			// World and club TCP servers stop here.
			World?.Stop();
			Club?.Stop();
			if (m_Web != null)
			{
				m_Web.Stop();
				m_Web = null;
			}
		}

		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}
	}
}
