// Stands in for the game's server: answers the game's API paths over HTTP on this machine, from what it was sent and what it keeps in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

public static partial class GameServer
{
	// The cookie that carries the session, as CookieManager reads it (MainToken is the part before %3A).
	public const string CookieName = "nyankouspt";

	static HttpListener s_Listener;
	static readonly object s_Lock = new object();
	static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, IncludeFields = true };
	static readonly List<ServerUser> s_Users = new List<ServerUser>();

	public static IReadOnlyList<ServerUser> Users { get { return s_Users; } }

	// The file that keeps the users and what they saved between runs, named by GAME_SERVER_DATA; without it they are kept in memory only.
	static string DataFile { get { return Environment.GetEnvironmentVariable("GAME_SERVER_DATA"); } }

	// Listens at localhost:port (HTTP_HOST.LOCALHOST of HTTP.cs is localhost:8110) and returns the base URL.
	public static string Start(int port = 8110)
	{
		Stop();
		if (!string.IsNullOrEmpty(DataFile) && File.Exists(DataFile))
			lock (s_Lock) s_Users.AddRange(JsonSerializer.Deserialize<List<ServerUser>>(File.ReadAllText(DataFile), s_Json));
		s_Listener = new HttpListener();
		s_Listener.Prefixes.Add("http://localhost:" + port + "/");
		s_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		s_Listener.Start();
		HttpListener listener = s_Listener;
		Task.Run(() => Serve(listener));
		return "http://localhost:" + port;
	}

	public static void Stop()
	{
		if (s_Listener == null) return;
		s_Listener.Close();
		s_Listener = null;
		lock (s_Lock) s_Users.Clear();
	}

	static async Task Serve(HttpListener listener)
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			_ = Task.Run(() => Answer(context));
		}
	}

	static void Answer(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		try
		{
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			Call call = new Call();
			call.Form = HttpUtility.ParseQueryString(body);
			call.Path = context.Request.Url.AbsolutePath;
			Func<Call, object> api;
			string answer = null;
			lock (s_Lock)
			{
				call.User = FindByToken(ReadToken(context.Request.Headers["Cookie"]));
				if (s_Apis.TryGetValue(call.Path, out api))
				{
					JsonNode node = JsonSerializer.SerializeToNode(api(call), s_Json);
					node["sd"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					answer = node.ToJsonString(s_Json);
					if (!string.IsNullOrEmpty(DataFile)) File.WriteAllText(DataFile, JsonSerializer.Serialize(s_Users, s_Json));
				}
			}
			// The game's asset bundles are not here: each is served as an empty bundle.
			if (answer == null && call.Path.StartsWith("/assets/"))
			{
				response.ContentLength64 = 0;
			}
			else if (answer == null)
			{
				response.StatusCode = 404;
			}
			else
			{
				if (call.User != null)
					response.Headers.Add("Set-Cookie", CookieName + "=" + call.User.Token + "%3A" + call.User.Id + "; domain=localhost; path=/");
				// HTTPRequest unescapes the whole text once (Regex.Unescape) before parsing it: escapes go out doubled.
				byte[] bytes = Encoding.UTF8.GetBytes(answer.Replace("\\", "\\\\"));
				response.ContentType = "application/json";
				response.OutputStream.Write(bytes, 0, bytes.Length);
			}
		}
		catch (Exception e)
		{
			response.StatusCode = 500;
			Console.Error.WriteLine("GameServer: " + e);
		}
		response.Close();
	}

	static string ReadToken(string cookie)
	{
		if (string.IsNullOrEmpty(cookie)) return null;
		foreach (string part in cookie.Split(';'))
		{
			string[] pair = part.Trim().Split('=');
			if (pair.Length == 2 && pair[0] == CookieName) return pair[1].Split('%')[0];
		}
		return null;
	}

	static ServerUser FindByToken(string token)
	{
		return token == null ? null : s_Users.Find(u => u.Token == token);
	}

	static ServerUser FindById(string id)
	{
		int n;
		return int.TryParse(id, out n) ? s_Users.Find(u => u.Id == n) : null;
	}

	// One request: its path, its form fields and the user of its cookie.
	class Call
	{
		public string Path;
		public NameValueCollection Form;
		public ServerUser User;

		public string this[string field] { get { return Form[field] ?? ""; } }

		public int Int(string field)
		{
			int n;
			return int.TryParse(Form[field], out n) ? n : 0;
		}
	}
}
