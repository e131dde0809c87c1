// Stand-in for SQL Server (see TdsListener.cs): `mono SqlServerStandIn.exe PORT DATABASE.db`.
using System;
using System.Threading;

namespace SqlServerStandIn {
	static class Program {
		static int Main(string[] args) {
			if (args.Length != 2) {
				Console.Error.WriteLine("usage: SqlServerStandIn PORT DATABASE-FILE   (PORT 0: a free one)");
				return 2;
			}
			TdsListener listener = new TdsListener(args[1]);
			listener.Start(int.Parse(args[0]));
			Console.WriteLine("Listening on 127.0.0.1:" + listener.Port);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
