// Stand-in for the game's server: answers Connection's form posts and ConnectionWebSocket's socket, on loopback only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>Keeps in memory what it was sent (users, saved data, results, challenges) and answers from it.</summary>
	public class Server
	{
		class Entry { public string UserID, Name, CarID; public double Score; public int Performance; }

		readonly HttpListener listener = new HttpListener();
		readonly object gate = new object();
		readonly Dictionary<string, string> users = new Dictionary<string, string>();      // "dev:x" / "acc:x" / "fb:x" -> user id
		readonly Dictionary<string, string> names = new Dictionary<string, string>();      // user id -> name
		readonly Dictionary<string, string> data = new Dictionary<string, string>();       // user id + "/" + data id -> json
		readonly List<KeyValuePair<string, string>> challenges = new List<KeyValuePair<string, string>>(); // id -> json
		readonly Dictionary<string, Dictionary<string, Entry>> scores = new Dictionary<string, Dictionary<string, Entry>>();

		/// <summary>http://127.0.0.1:port (no trailing slash); the value for Connection.ServerUrl.</summary>
		public string Url { get; private set; }
		/// <summary>The value for ConnectionWebSocket.ServerUrl.</summary>
		public string WebSocketUrl { get { return "ws" + Url.Substring(4) + "/RT-ws"; } }
		/// <summary>Versions the server announces on /version; empty means any client version is current.</summary>
		public string LatestVersion = "", MinimumVersion = "";
		/// <summary>Every request path served, in order.</summary>
		public readonly List<string> Log = new List<string>();

		public static Server Start()
		{
			var s = new Server();
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			s.Url = "http://127.0.0.1:" + port;
			s.listener.Prefixes.Add(s.Url + "/");
			s.listener.Start();
			Task.Run(s.Loop);
			return s;
		}

		readonly List<WebSocket> sockets = new List<WebSocket>();

		/// <summary>Closes the open sockets, then stops listening.</summary>
		public void Stop()
		{
			lock (gate)
				foreach (var ws in sockets)
					try { ws.CloseOutputAsync(WebSocketCloseStatus.EndpointUnavailable, "server stopped", CancellationToken.None).Wait(1000); } catch (Exception) { }
			try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
		}

		/// <summary>Publishes a challenge as the game's JSON (an object with its "_id").</summary>
		public void AddChallenge(string json)
		{
			string id = JsonDocument.Parse(json).RootElement.GetProperty("_id").GetString();
			lock (gate) { challenges.RemoveAll(c => c.Key == id); challenges.Add(new KeyValuePair<string, string>(id, json)); }
		}

		/// <summary>Saved data of a user (id as PlayerData's upload id), or null.</summary>
		public string GetData(string userId, string id) { lock (gate) { string v; return data.TryGetValue(userId + "/" + id, out v) ? v : null; } }

		async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Serve(ctx));
			}
		}

		async Task Serve(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
			lock (gate) Log.Add(path);
			if (path == "/RT-ws" && ctx.Request.IsWebSocketRequest) { await Echo(ctx); return; }
			string body;
			using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = await r.ReadToEndAsync();
			var f = ParseForm(body);
			int status = 200;
			string reply;
			lock (gate)
			{
				try { reply = Answer(path, f); }
				catch (Exception e) { status = 400; reply = e.Message; }
			}
			if (reply == null) { status = 404; reply = "unknown path " + path; }
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			await ctx.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		string Answer(string path, Dictionary<string, string> f)
		{
			switch (path)
			{
				case "/auth": return Auth(f);
				case "/version": return JsonSerializer.Serialize(new Dictionary<string, string> { { "Latest", LatestVersion }, { "Minimum", MinimumVersion } });
				case "/data/save": data[User(f) + "/" + Field(f, "ID")] = Field(f, "Data"); return "OK";
				case "/data/load": { string v; return data.TryGetValue(User(f) + "/" + Field(f, "ID"), out v) ? v : ""; }
				case "/result": return Result(f);
				case "/challenges":
				{
					string ids;
					var list = !f.TryGetValue("IDs", out ids) ? challenges : challenges.Where(c => ids.Split(',').Contains(c.Key)).ToList();
					return Items(list.Select(c => c.Value));
				}
				case "/highscores":
				{
					Dictionary<string, Entry> board;
					if (!scores.TryGetValue(Field(f, "ChallengeID"), out board)) return Items(new string[0]);
					int count = int.Parse(Get(f, "Count") ?? "100", CultureInfo.InvariantCulture);
					return Items(board.Values.OrderByDescending(e => e.Score).Take(count).Select(e => JsonSerializer.Serialize(new Dictionary<string, object> {
						{ "PlayerID", e.UserID }, { "PlayerName", e.Name }, { "Score", e.Score }, { "CarID", e.CarID }, { "Performance", e.Performance } })));
				}
			}
			return null;
		}

		/// <summary>A list as the game reads it (Helpers.JSONToArray): each element's JSON as a string in "Items".</summary>
		static string Items(IEnumerable<string> elements)
		{
			return JsonSerializer.Serialize(new Dictionary<string, string[]> { { "Items", elements.ToArray() } });
		}

		string Auth(Dictionary<string, string> f)
		{
			var keys = new[] { "fb:" + Get(f, "FBID"), "acc:" + Get(f, "AccountID"), "dev:" + Get(f, "DeviceID") }.Where(k => !k.EndsWith(":")).ToList();
			if (keys.Count == 0) throw new ArgumentException("no id to authenticate");
			string id = keys.Select(k => users.TryGetValue(k, out var u) ? u : null).FirstOrDefault(u => u != null) ?? "u" + (names.Count + 1);
			foreach (var k in keys) if (!users.ContainsKey(k)) users[k] = id;
			string name = Get(f, "Name");
			if (!string.IsNullOrEmpty(name) || !names.ContainsKey(id)) names[id] = name ?? "";
			return JsonSerializer.Serialize(new Dictionary<string, string> { { "UserID", id }, { "Name", names[id] } });
		}

		string Result(Dictionary<string, string> f)
		{
			string user = User(f), chal = Field(f, "ChallengeID");
			string s = Field(f, "Score");
			double score;
			if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out score) && !double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out score))
				throw new ArgumentException("bad score " + s);
			Dictionary<string, Entry> board;
			if (!scores.TryGetValue(chal, out board)) scores[chal] = board = new Dictionary<string, Entry>();
			Entry old;
			if (!board.TryGetValue(user, out old) || old.Score < score)
				board[user] = new Entry { UserID = user, Name = names[user], Score = score, CarID = Get(f, "CarID"), Performance = int.Parse(Get(f, "Performance") ?? "0", CultureInfo.InvariantCulture) };
			return "OK";
		}

		string User(Dictionary<string, string> f)
		{
			string id = Field(f, "UserID");
			if (!names.ContainsKey(id)) throw new ArgumentException("unknown user " + id);
			return id;
		}

		static string Get(Dictionary<string, string> f, string key) { string v; return f.TryGetValue(key, out v) && v != "" ? v : null; }
		static string Field(Dictionary<string, string> f, string key) { return Get(f, key) ?? throw new ArgumentException("missing field " + key); }

		static Dictionary<string, string> ParseForm(string body)
		{
			var f = new Dictionary<string, string>();
			foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
				f[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
			}
			return f;
		}

		/// <summary>The realtime socket: sends back every message it receives.</summary>
		async Task Echo(HttpListenerContext ctx)
		{
			var ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket;
			lock (gate) sockets.Add(ws);
			var buf = new byte[8192];
			try
			{
				while (ws.State == WebSocketState.Open)
				{
					var r = await ws.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None);
					if (r.MessageType == WebSocketMessageType.Close) { await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); break; }
					await ws.SendAsync(new ArraySegment<byte>(buf, 0, r.Count), r.MessageType, r.EndOfMessage, CancellationToken.None);
				}
			}
			catch (WebSocketException) { }
			catch (HttpListenerException) { }
			catch (ObjectDisposedException) { }
			lock (gate) sockets.Remove(ws);
		}
	}
}
