// Stand-in for the web service the app signs in to and syncs with (not available here): an HTTP
// server on the loopback address that answers sign-in, version check, langstrings, the generic
// record paths, the /Execute calls and uploaded files, always in JSON except for file bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
	/// <summary>
	/// The server: start it on a port of 127.0.0.1 with a data file and a version, stop it when
	/// done. Requests are answered one at a time.
	/// </summary>
	public class StandInServer
	{
		const string LoginPath = "/webservice/Mobilelogin.svc/Authenticate";
		const string ApiPrefix = "/api";
		const string FilesPrefix = "/files/";

		readonly HttpListener listener = new HttpListener();
		readonly object gate = new object();
		Records rec;
		Push push;
		Execute execute;
		Task loop;

		public int Port { get; private set; }
		public string Version { get; private set; }
		public string DataFile { get; private set; }

		public string BaseUrl
		{
			get
			{
				return "http://127.0.0.1:" + Port;
			}
		}

		public static string DefaultDataFile
		{
			get
			{
				return Path.Combine(AppContext.BaseDirectory, "data", "server.json");
			}
		}

		public static string DefaultSeedFile
		{
			get
			{
				return Path.Combine(AppContext.BaseDirectory, "seed.json");
			}
		}

		/// <summary>
		/// Starts serving http://127.0.0.1:port (port 0 picks a free one). The data file is
		/// created from the seed file when it does not exist.
		/// </summary>
		public static StandInServer Start(int port, string dataFile = null, string version = "6.0.0", string seedFile = null)
		{
			var s = new StandInServer { Version = version ?? "6.0.0", DataFile = dataFile ?? DefaultDataFile };
			var reg = Registry.Load(s.Version);
			var store = Store.Open(s.DataFile, seedFile ?? DefaultSeedFile, reg);
			s.rec = new Records(reg, store);
			s.push = new Push(s.rec, new Hooks(s.rec));
			s.execute = new Execute(s.rec);
			s.Port = port > 0 ? port : FreePort();
			s.listener.Prefixes.Add("http://127.0.0.1:" + s.Port + "/");
			s.listener.Start();
			s.loop = Task.Run(s.Serve);
			Console.WriteLine("server: " + reg.Classes.Count + " classes, " + reg.ByPath.Count + " paths, version " + s.Version
				+ ", data " + s.DataFile + ", listening on " + s.BaseUrl);
			return s;
		}

		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			var port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public void Stop()
		{
			try
			{
				listener.Stop();
				listener.Close();
			}
			catch (ObjectDisposedException)
			{
			}
			try
			{
				loop?.Wait(5000);
			}
			catch (AggregateException)
			{
			}
		}

		async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext hc;
				try
				{
					hc = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Answer(hc));
			}
		}

		void Answer(HttpListenerContext hc)
		{
			var req = hc.Request;
			int status = 200;
			JObject reply;
			byte[] bytes = null;
			string type = "application/json; charset=utf-8";
			string body = "";
			try
			{
				using (var sr = new StreamReader(req.InputStream, Encoding.UTF8))
				{
					body = sr.ReadToEnd();
				}
				lock (gate)
				{
					var path = req.Url.AbsolutePath;
					if (path.StartsWith(FilesPrefix) && req.HttpMethod == "GET")
					{
						reply = null;
						bytes = ServeFile(path, out type);
					}
					else
					{
						reply = Route(req, path, body);
					}
				}
			}
			catch (DataError e)
			{
				status = e.Status;
				reply = Error(e.Message);
				Console.WriteLine("server: " + e.Message);
			}
			catch (Exception e)
			{
				status = 500;
				reply = Error(e.GetType().Name + ": " + e.Message);
				Console.WriteLine(e);
			}
			if (bytes == null)
			{
				bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
				type = "application/json; charset=utf-8";
			}
			Console.WriteLine("server: " + req.HttpMethod + " " + req.Url.PathAndQuery + " -> " + status + " (" + bytes.Length + " bytes)");
			try
			{
				hc.Response.StatusCode = status;
				hc.Response.ContentType = type;
				hc.Response.ContentLength64 = bytes.Length;
				hc.Response.OutputStream.Write(bytes, 0, bytes.Length);
				hc.Response.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine("server: reply not sent: " + e.Message);
			}
		}

		static JObject Error(string message)
		{
			return new JObject { ["status"] = "error", ["message"] = message };
		}

		JObject Route(HttpListenerRequest req, string path, string body)
		{
			var prms = QueryParams(req.Url.Query);
			var ctx = new Ctx { Origin = "http://" + (req.Headers["Host"] ?? BaseUrl.Substring(7)), Culture = Values.Culture(req.Headers["Accept-Language"]) };
			if (path.Equals(LoginPath, StringComparison.OrdinalIgnoreCase) && req.HttpMethod == "POST")
			{
				return Login(body, ctx);
			}
			if (!path.StartsWith(ApiPrefix + "/", StringComparison.OrdinalIgnoreCase))
			{
				throw new DataError("Not found: " + path, 404);
			}
			SignIn(req, ctx);
			path = path.Substring(ApiPrefix.Length).TrimEnd('/');
			var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (path.Equals("/CheckVersion", StringComparison.OrdinalIgnoreCase))
			{
				return new JObject { ["status"] = "success", ["ServerVersion"] = Version, ["ClientAccepted"] = true };
			}
			if (parts.Length == 2 && parts[0].Equals("MobileLangStrings", StringComparison.OrdinalIgnoreCase))
			{
				return Langstrings();
			}
			if (parts.Length == 2 && parts[0].Equals("Execute", StringComparison.OrdinalIgnoreCase) && req.HttpMethod == "GET")
			{
				return execute.Run(parts[1], prms, ctx);
			}
			var classPath = parts.Length >= 2 ? "/" + parts[0] + "/" + parts[1] : null;
			var classes = classPath == null ? new List<ClassInfo>() : rec.Reg.AtPath(classPath);
			if (classes.Count == 0)
			{
				throw new DataError("Not found: " + path, 404);
			}
			if (req.HttpMethod == "POST" && parts.Length == 2)
			{
				JObject data;
				using (var r = new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None })
				{
					data = JToken.ReadFrom(r) as JObject;
				}
				return push.Run(classPath, data, ctx);
			}
			if (req.HttpMethod != "GET" || parts.Length > 3)
			{
				throw new DataError("Not supported: " + req.HttpMethod + " " + path, 405);
			}
			if (parts.Length == 3)
			{
				return ById(classes, parts[2], ctx);
			}
			if (classPath.Equals("/TransactionBusinessObjects/WorkOrderHistory", StringComparison.OrdinalIgnoreCase))
			{
				return execute.History(prms, ctx);
			}
			Func<ClassInfo, Row, bool> mine = null;
			if (classes.Any(c => Records.Is(c.Table, "f_mobileUserConfig")))
			{
				mine = (c, r) => r.Long("muc_wk_fk") == ctx.Wk;
			}
			return Query.List(rec, classes, prms, ctx, mine);
		}

		static List<KeyValuePair<string, string>> QueryParams(string query)
		{
			var list = new List<KeyValuePair<string, string>>();
			foreach (var part in (query ?? "").TrimStart('?').Split('&').Where(p => p.Length > 0))
			{
				var eq = part.IndexOf('=');
				var k = HttpUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
				var v = eq < 0 ? "" : HttpUtility.UrlDecode(part.Substring(eq + 1));
				list.Add(new KeyValuePair<string, string>(k, v));
			}
			return list;
		}

		/// <summary>
		/// The record with the id, if a class at the path owns its table, with every child table.
		/// </summary>
		JObject ById(List<ClassInfo> classes, string idText, Ctx ctx)
		{
			long id;
			if (!long.TryParse(idText, out id))
			{
				throw new DataError("Not a record id: " + idText);
			}
			var table = rec.Store.OwnerOf(id);
			var ci = table == null ? null : classes.Where(c => Records.Is(c.Table, table)).OrderByDescending(c => c.Children.Count).FirstOrDefault();
			if (ci == null)
			{
				throw new DataError("Record not found", 404);
			}
			var ds = new JObject();
			rec.AddRecord(ds, ci, rec.Store.Find(table, id), ctx, true);
			return Records.Envelope(ds);
		}

		JObject Login(string body, Ctx ctx)
		{
			var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var kv in QueryParams(body))
			{
				fields[kv.Key] = kv.Value;
			}
			string user, password, client;
			fields.TryGetValue("username", out user);
			fields.TryGetValue("password", out password);
			fields.TryGetValue("client", out client);
			var u = rec.Store.Users.OfType<JObject>().FirstOrDefault(x =>
				string.Equals(x.Value<string>("login"), (user ?? "").TrimEnd(), StringComparison.OrdinalIgnoreCase)
				&& x.Value<string>("password") == password
				&& string.Equals(x.Value<string>("client"), (client ?? "").TrimEnd(), StringComparison.OrdinalIgnoreCase));
			if (u == null)
			{
				throw new DataError("Invalid user name or password", 401);
			}
			var token = Guid.NewGuid().ToString("N");
			rec.Store.Tokens[token] = u.Value<string>("login");
			rec.Store.Save();
			var reply = new JObject
			{
				["status"] = "success",
				["key"] = token,
				["url"] = ctx.Origin + ApiPrefix,
				["version"] = Version
			};
			foreach (var p in u.Properties().Where(p => p.Name != "login" && p.Name != "password" && p.Name != "client"))
			{
				reply[p.Name] = p.Value;
			}
			return reply;
		}

		/// <summary>
		/// Finds the user of the request's token (Authorization: Bearer).
		/// </summary>
		void SignIn(HttpListenerRequest req, Ctx ctx)
		{
			var token = req.Headers["Authorization"] ?? "";
			if (token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
			{
				token = token.Substring(7);
			}
			string login;
			if (!rec.Store.Tokens.TryGetValue(token, out login))
			{
				throw new DataError("Not signed in", 401);
			}
			ctx.User = rec.Store.Users.OfType<JObject>().FirstOrDefault(u => u.Value<string>("login") == login);
			if (ctx.User == null)
			{
				throw new DataError("Not signed in", 401);
			}
			ctx.Wk = ctx.User.Value<long>("wkPk");
		}

		JObject Langstrings()
		{
			var keys = new[] { "uniquePageName", "controlName", "langstring", "relatedControl", "minimumLength", "maximumLength",
				"displayProperties", "controlWidth", "hyperlinkURL", "tooltip", "browseWindowLangstring", "tabstop", "tabindex",
				"required", "pfld_minimum", "pfld_maximum", "regular_expression", "regular_errorMessage", "enabled", "visible" };
			var list = new JArray();
			foreach (var s in rec.Store.Langstrings.OfType<JObject>())
			{
				var o = new JObject();
				foreach (var k in keys)
				{
					o[k] = s[k] ?? (k == "enabled" || k == "visible" ? new JValue("1") : k == "required" ? new JValue("0") : JValue.CreateNull());
				}
				list.Add(o);
			}
			return Records.Envelope(new JObject { ["Langstrings"] = list });
		}

		/// <summary>
		/// The bytes of an uploaded document at /files/{lds_pk}/{secret}/{name}: no sign-in, the
		/// secret in the address stands for it.
		/// </summary>
		byte[] ServeFile(string path, out string type)
		{
			var parts = path.Substring(FilesPrefix.Length).Split('/');
			JObject file;
			if (parts.Length < 2 || !rec.Store.Files.TryGetValue(parts[0], out file) || file.Value<string>("secret") != parts[1])
			{
				throw new DataError("File not found", 404);
			}
			type = file.Value<string>("type") ?? "application/octet-stream";
			return Convert.FromBase64String(file.Value<string>("data") ?? "");
		}
	}
}
