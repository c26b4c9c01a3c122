// A small working replacement of the sync server (https://sync.example) for local runs and tests.
// It serves on 127.0.0.1, computed from the files of a data folder:
//   GET /                               the index [{"id", "version"}]: each folder <id> with its highest <version>.json
//   GET /data/<id>/deltas/<from>/<to>   for "element<k>": the columns of <to>.json that differ from <from>.json
//                                       (all of them when <from>.json is absent; removed ones as null), with "__version";
//                                       for other ids: {"<id>": the body in <to>.json, "__version": <to>}
//   GET /<file>                         any other file in the folder (thumbnails for HttpDownload_Android)
// Data folder: <id>/<version>.json holds the whole record of that id at that version (an element's
// columns as a JSON object, or an item's body, e.g. bonds), plus any image files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace SyncServer
{
	public sealed class SyncServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener ();

		public string DataDir { get; }

		/// <summary>http://127.0.0.1:port, the value for OBTARO_SYNC_SERVER.</summary>
		public string Address { get; }

		/// <summary>The paths asked for, in order.</summary>
		public List<string> Requests { get; } = new List<string> ();

		/// <summary>Serves dataDir on 127.0.0.1 at port (0: a free one).</summary>
		public SyncServer (string dataDir, int port = 0)
		{
			DataDir = dataDir;
			if (port == 0) {
				var probe = new TcpListener (IPAddress.Loopback, 0);
				probe.Start ();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop ();
			}
			Address = "http://127.0.0.1:" + port;
			listener.Prefixes.Add (Address + "/");
			listener.Start ();
			Task.Run (Serve);
		}

		async Task Serve ()
		{
			while (listener.IsListening) {
				HttpListenerContext c;
				try {
					c = await listener.GetContextAsync ();
				} catch (Exception) {
					return;
				}
				try {
					Answer (c);
				} catch (Exception e) {
					Console.Error.WriteLine ("[sync server] " + e.Message);
					c.Response.StatusCode = 500;
				} finally {
					c.Response.Close ();
				}
			}
		}

		void Answer (HttpListenerContext c)
		{
			string path = c.Request.Url.AbsolutePath;
			lock (Requests)
				Requests.Add (path);
			Console.WriteLine ("[sync server] GET " + path);
			string [] p = path.Trim ('/').Split ('/');
			byte [] body;
			if (path == "/")
				body = Encoding.UTF8.GetBytes (Index ().ToJsonString ());
			else if (p.Length == 5 && p [0] == "data" && p [2] == "deltas" && int.TryParse (p [3], out int from) && int.TryParse (p [4], out int to) && Read (p [1], to) != null)
				body = Encoding.UTF8.GetBytes (Deltas (p [1], from, to).ToJsonString ());
			else if (p.Length == 1 && File.Exists (Path.Combine (DataDir, p [0])))
				body = File.ReadAllBytes (Path.Combine (DataDir, p [0]));
			else {
				c.Response.StatusCode = 404;
				return;
			}
			c.Response.ContentType = path.EndsWith (".jpg") ? "image/jpeg" : "application/json";
			c.Response.OutputStream.Write (body, 0, body.Length);
		}

		IEnumerable<int> Versions (string id) =>
			Directory.GetFiles (Path.Combine (DataDir, id), "*.json").Select (f => int.TryParse (Path.GetFileNameWithoutExtension (f), out int v) ? v : -1).Where (v => v >= 0);

		JsonNode Read (string id, int version)
		{
			string file = Path.Combine (DataDir, id, version + ".json");
			return File.Exists (file) ? JsonNode.Parse (File.ReadAllText (file)) : null;
		}

		JsonArray Index ()
		{
			var index = new JsonArray ();
			foreach (var dir in Directory.GetDirectories (DataDir).OrderBy (d => d, StringComparer.Ordinal)) {
				string id = Path.GetFileName (dir);
				if (Versions (id).Any ())
					index.Add (new JsonObject { ["id"] = id, ["version"] = Versions (id).Max () });
			}
			return index;
		}

		JsonObject Deltas (string id, int from, int to)
		{
			JsonNode now = Read (id, to);
			if (!id.StartsWith ("element"))
				return new JsonObject { [id] = now.DeepClone (), ["__version"] = to };
			var before = Read (id, from) as JsonObject;
			var delta = new JsonObject ();
			foreach (var column in now.AsObject ())
				if (before == null || !before.ContainsKey (column.Key) || !JsonNode.DeepEquals (before [column.Key], column.Value))
					delta [column.Key] = column.Value?.DeepClone ();
			foreach (var column in before ?? new JsonObject ())
				if (!now.AsObject ().ContainsKey (column.Key))
					delta [column.Key] = null;
			delta ["__version"] = to;
			return delta;
		}

		public void Dispose () => listener.Close ();
	}
}
