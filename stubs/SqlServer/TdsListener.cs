// Stand-in for SQL Server: listens on 127.0.0.1 and speaks the part of TDS 7.4 that
// System.Data.SqlClient uses for part 001's calls (PRELOGIN without TLS, LOGIN7, SQL batches,
// RPC sp_executesql, transaction manager requests, attention), handing every statement to a
// SQLite database file through Mono.Data.Sqlite. Only two dialect rewrites are made:
// @@IDENTITY becomes last_insert_rowid() and object_id(x) looks the name up in sqlite_master.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn {
	public class TdsListener {
		readonly string databaseFile;
		TcpListener listener;

		public TdsListener(string databaseFile) {
			this.databaseFile = databaseFile;
		}

		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		public void Start(int port) {
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Thread thread = new Thread(AcceptLoop) { IsBackground = true };
			thread.Start();
		}

		void AcceptLoop() {
			while (true) {
				TcpClient client = listener.AcceptTcpClient();
				TdsSession session = new TdsSession(client, databaseFile);
				new Thread(session.Run) { IsBackground = true }.Start();
			}
		}
	}
}
