// A small working replacement of the sync server for local runs: serves a data folder on 127.0.0.1
// (see SyncServer.cs) until Enter or Ctrl-C. Usage: dotnet run --project stubs/SyncServer -- <data folder> [port]
using System;
using System.IO;
using System.Threading;

namespace SyncServer
{
	static class Program
	{
		static int Main (string [] args)
		{
			if (args.Length < 1 || !Directory.Exists (args [0])) {
				Console.Error.WriteLine ("usage: SyncServer <data folder> [port]");
				return 2;
			}
			using (var server = new SyncServer (Path.GetFullPath (args [0]), args.Length > 1 ? int.Parse (args [1]) : 0)) {
				Console.WriteLine ("Serving " + server.DataDir + " at " + server.Address);
				Console.WriteLine ("Point the app at it: OBTARO_SYNC_SERVER=" + server.Address + " dotnet run --project start");
				if (Console.IsInputRedirected)
					Thread.Sleep (Timeout.Infinite);
				Console.ReadLine ();
			}
			return 0;
		}
	}
}
