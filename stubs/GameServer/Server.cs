// Stand-in for the game's server: it is not rebuilt, this is a plain local replacement. It listens
// on 127.0.0.1 at a free port (the engine stand-in's HostMap sends the game's hosts there) and
// answers the paths that HTTP builds (game/init/exec, game/api/exec, game/mst/exec) and
// ResourceManager's asset bundle downloads (Assets.cs), keeping a plain in-memory state per user.
//
// A request is a form whose field api_param holds one JSON object: command name -> parameters.
// The reply is one JSON object: the status that ResponseHandler reads (error_code, retry,
// is_enable_version, bundle_version, server_date_time...) and, on success, "api_return" with one
// entry per command. The user is the one bound to the request's App-Id header (the device's id as
// CryptographicProtection sends it), bound by user_init.
//
// Commands are methods `object Cmd_<command>(Call c)` in the partial files Commands.*.cs; they are
// found by name, so a new file adds its commands without touching the others.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
	public sealed partial class Server : IDisposable
	{
		public const long SUCCESS = 10000;
		public const long INVALID_UUID = 21000;
		public const long UNKNOWN_COMMAND = 90001;
		public const long BAD_PARAMETER = 90002;
		public const long MAINTENANCE = 99999;

		static readonly Dictionary<string, Func<Server, Call, object>> Commands = typeof(Server)
			.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
			.Where(m => m.Name.StartsWith("Cmd_"))
			.ToDictionary(m => m.Name.Substring(4), m => (Func<Server, Call, object>)Delegate.CreateDelegate(typeof(Func<Server, Call, object>), m));

		readonly string m_DataFolder;
		readonly List<UserState> m_Users = new List<UserState>();
		readonly Dictionary<string, List<Dictionary<string, object>>> m_Master = new Dictionary<string, List<Dictionary<string, object>>>();
		readonly Random m_Random = new Random(1);
		HttpListener m_Listener;

		/// <summary>One line per request: the path, the commands it held and the result code.</summary>
		public event Action<string> Log;

		/// <summary>The users this server holds, in the order they were created.</summary>
		public IReadOnlyList<UserState> Users { get { return m_Users; } }

		/// <summary>The asset bundle version every reply names (the client downloads under it).</summary>
		public string BundleVersion { get; set; } = "1.0.0";

		/// <summary>When set, every API request is answered with maintenance (99999) and this end time.</summary>
		public string MaintenanceEnd { get; set; }

		/// <summary>The next this many API requests fail with HTTP 500 before any command runs.</summary>
		public int FailNext { get; set; }

		public int Port { get; private set; }

		public Server(string dataFolder)
		{
			m_DataFolder = dataFolder;
			foreach (string file in Directory.GetFiles(Path.Combine(dataFolder, "master"), "*.json"))
			{
				m_Master[Path.GetFileNameWithoutExtension(file)] = ((List<object>)Parse(File.ReadAllText(file))).Cast<Dictionary<string, object>>().ToList();
			}
			BuildBundles();
		}

		/// <summary>Starts listening on a free port of 127.0.0.1 and returns the port.</summary>
		public int Start()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			m_Listener = new HttpListener();
			m_Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			m_Listener.Start();
			new Thread(Loop) { IsBackground = true, Name = "GameServer" }.Start();
			return Port;
		}

		public void Stop()
		{
			if (m_Listener == null) return;
			m_Listener.Close();
			m_Listener = null;
		}

		public void Dispose() { Stop(); }

		void Loop()
		{
			HttpListener listener = m_Listener;
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				try { Handle(ctx); }
				catch (Exception e)
				{
					Report(ctx.Request.Url.AbsolutePath + " -> 500 " + e.Message);
					try { Send(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
				}
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath;
			if (path.StartsWith("/asset/"))
			{
				ServeBundle(ctx, path);
				return;
			}
			if (!(path.StartsWith("/game/") && path.EndsWith("/exec")))
			{
				Report(path + " -> 404");
				Send(ctx, 404, "text/plain", new byte[0]);
				return;
			}

			var body = new MemoryStream();
			ctx.Request.InputStream.CopyTo(body);
			if (FailNext > 0)
			{
				FailNext--;
				Report(path + " -> 500 (FailNext)");
				Send(ctx, 500, "text/plain", new byte[0]);
				return;
			}
			string apiParam = FormField(ctx.Request.ContentType, body.ToArray(), "api_param");
			var names = new List<string>();
			Dictionary<string, object> reply;
			lock (m_Users) reply = Execute(ctx.Request.Headers["App-Id"], apiParam, names);
			Report(path + " [" + string.Join(",", names) + "] -> " + reply["error_code"]);
			Send(ctx, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(ToJson(reply)));
		}

		Dictionary<string, object> Execute(string appId, string apiParam, List<string> names)
		{
			try
			{
				var commands = Parse(apiParam ?? "") as Dictionary<string, object>;
				if (commands == null) throw new CommandError(BAD_PARAMETER, "api_param がありません");
				names.AddRange(commands.Keys);
				if (MaintenanceEnd != null) throw new CommandError(MAINTENANCE, MaintenanceEnd);

				var call = new Call(appId, m_Users.Find(u => appId != null && u.Uuid == appId));
				var results = new Dictionary<string, object>();
				foreach (var command in commands)
				{
					Func<Server, Call, object> run;
					if (!Commands.TryGetValue(command.Key, out run)) throw new CommandError(UNKNOWN_COMMAND, "不明なコマンドです: " + command.Key);
					call.Params = command.Value as Dictionary<string, object> ?? new Dictionary<string, object>();
					results[command.Key] = run(this, call);
				}
				var reply = Status(SUCCESS, "");
				reply["api_return"] = results;
				return reply;
			}
			catch (CommandError e)
			{
				return Status(e.Code, e.Message);
			}
		}

		/// <summary>The status keys ResponseHandler and HTTP read; retry 3 sends the client to the title.</summary>
		Dictionary<string, object> Status(long code, string message)
		{
			long retry = code == SUCCESS || code == MAINTENANCE ? 0 : code == INVALID_UUID ? 3 : 2;
			return new Dictionary<string, object>
			{
				["error_code"] = code,
				["error_message"] = message,
				["retry"] = retry,
				["is_enable_version"] = true,
				["is_review_version"] = false,
				["bundle_version"] = BundleVersion,
				["server_date_time"] = Now(),
				["season_decoration"] = 0,
			};
		}

		void Report(string line)
		{
			Action<string> log = Log;
			if (log != null) log(line);
		}

		static void Send(HttpListenerContext ctx, int status, string contentType, byte[] data)
		{
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = contentType;
			ctx.Response.ContentLength64 = data.Length;
			ctx.Response.OutputStream.Write(data, 0, data.Length);
			ctx.Response.Close();
		}

		/// <summary>One field of an url-encoded or multipart form body.</summary>
		static string FormField(string contentType, byte[] body, string name)
		{
			string text = Encoding.UTF8.GetString(body);
			if (contentType != null && contentType.StartsWith("multipart/form-data"))
			{
				string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Split(';')[0].Trim('"');
				foreach (string part in text.Split(boundary))
				{
					int start = part.IndexOf("\r\n\r\n");
					if (start < 0 || !Regex.IsMatch(part.Substring(0, start), "name=\"?" + name + "(\"|;|\r|$)")) continue;
					string value = part.Substring(start + 4);
					return value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
				}
				return null;
			}
			foreach (string pair in text.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == name) return WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return null;
		}

		/// <summary>The rows of a master table (data/master/NAME.json).</summary>
		List<Dictionary<string, object>> Master(string table) { return m_Master[table]; }

		static int Int(Dictionary<string, object> row, string key) { return Convert.ToInt32(row[key], CultureInfo.InvariantCulture); }

		static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

		/// <summary>JSON as the client's MiniJSON reads it: objects, lists, long, double, string, bool.</summary>
		static object Parse(string json)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(ToObject).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		static string ToJson(object value) { return JsonSerializer.Serialize(value, JsonOptions); }
	}

	/// <summary>One command of a request: its parameters and the user the request came from.</summary>
	sealed class Call
	{
		public readonly string AppId;
		UserState m_User;
		public Dictionary<string, object> Params;

		public Call(string appId, UserState user) { AppId = appId; m_User = user; }

		/// <summary>The request's user; without one the whole request is answered with INVALID_UUID.</summary>
		public UserState User
		{
			get
			{
				if (m_User == null) throw new CommandError(Server.INVALID_UUID, "ユーザーが見つかりません");
				return m_User;
			}
			set { m_User = value; }
		}

		public int Int(string key)
		{
			object v;
			return Params.TryGetValue(key, out v) && v != null ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : 0;
		}

		public string Str(string key)
		{
			object v;
			return Params.TryGetValue(key, out v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
		}
	}

	/// <summary>Ends a request with an error code and message instead of data.</summary>
	sealed class CommandError : Exception
	{
		public readonly long Code;
		public CommandError(long code, string message) : base(message) { Code = code; }
	}
}
