// Stand-in for the game's online level-sharing backend: keeps the users, levels and ratings it is sent in memory and answers
// the requests URLBuilder builds in the plain elements CustomParser reads.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace LevelServer
{
	public class Server : IDisposable
	{
		class Level
		{
			public int id;
			public string userID, username, name, shortDescription, date, data;
			public int[] medals = new int[10];	// medal1Cargo, medal1Time, ... medal5Cargo, medal5Time
			public Dictionary<string, int> ratings = new Dictionary<string, int>();	// userID -> 1..5
			public double Average { get { return ratings.Count == 0 ? 0 : ratings.Values.Average(); } }
		}

		const int listLength = 10;
		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, string> users = new Dictionary<string, string>();	// userID -> username
		readonly List<Level> levels = new List<Level>();
		public Action<string> Log = delegate { };
		public readonly string Url;

		public Server(int port)
		{
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
		}

		public void Start()
		{
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			listener.Close();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }	// closed
				Answer(context);
			}
		}

		// The request is named by the last part of the path, so the game's base URL may carry any folders.
		void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			NameValueCollection form = new NameValueCollection();
			if (request.HasEntityBody)
			{
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
					form = HttpUtility.ParseQueryString(reader.ReadToEnd());
			}
			string name = request.Url.Segments[request.Url.Segments.Length - 1];
			string reply;
			lock (levels)
				reply = Reply(name, request.QueryString, form);
			context.Response.StatusCode = reply == null ? 404 : 200;
			reply = reply ?? Error("No request " + name);
			Log("[levelserver] " + request.HttpMethod + " " + request.Url.PathAndQuery + (form.Count > 0 ? " form " + string.Join("&", form.AllKeys.Where(k => k != "levelData").Select(k => k + "=" + form[k])) : "")
				+ " -> " + (reply.Length > 300 ? reply.Substring(0, 300) + "..." : reply));
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		string Reply(string name, NameValueCollection query, NameValueCollection form)
		{
			string userID = query["userID"] ?? string.Empty;
			Level level;
			switch (name)
			{
				case "connectionTest":
					return Success(true);
				case "isRegisteredUser":
					return Success(users.ContainsKey(userID));
				case "saveUser":
					users[userID] = query["username"];
					return Success(true);
				case "getLevelList":
					return List(levels.Where(l => l.userID == userID));
				case "getLevelData":
					level = Find(query["levelID"]);
					return level == null ? Error("No level " + query["levelID"]) : level.data;
				case "getLevelDetails":
					level = Find(query["levelID"]);
					return level == null ? Error("No level " + query["levelID"]) : List(new[] { level });
				case "isLevelNameUnique":
					return Success(Named(form["name"]) == null);
				case "saveLevel":
					return SaveLevel(userID, form);
				case "setRating":
					level = Find(query["levelID"]);
					if (!users.ContainsKey(userID))
						return Error("No user " + userID);
					if (level == null)
						return Error("No level " + query["levelID"]);
					level.ratings[userID] = int.Parse(query["rating"]);
					return Success(true) + "<avgRating>" + Rating(level) + "</avgRating>";
				case "getTopRatedLevels":
					return List(levels.Where(l => l.ratings.Count > 0).OrderByDescending(l => l.Average).ThenByDescending(l => l.id).Take(listLength));
				case "getNewestLevels":
					return List(levels.OrderByDescending(l => l.id).Take(listLength));
				case "searchLevels":
					string text = query["text"] ?? string.Empty;
					return List(levels.Where(l => l.name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
						|| l.shortDescription.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
			}
			return null;
		}

		// A new level (no levelID) gets the next ID; a resubmit must name a level of the same user. A name held by another
		// level is refused.
		string SaveLevel(string userID, NameValueCollection form)
		{
			if (!users.ContainsKey(userID))
				return Error("No user " + userID);
			string levelName = (form["name"] ?? string.Empty).Trim();
			if (levelName == string.Empty || string.IsNullOrEmpty(form["levelData"]))
				return Error("A level needs a name and data");
			Level level = null;
			if (form["levelID"] != null)
			{
				level = Find(form["levelID"]);
				if (level == null || level.userID != userID)
					return Error("No level " + form["levelID"] + " of user " + userID);
			}
			Level named = Named(levelName);
			if (named != null && named != level)
				return Error("The name " + levelName + " is taken");
			int[] medals = new int[10];
			for (int i = 0; i < medals.Length; i++)
				medals[i] = int.Parse(form["medal" + (i / 2 + 1) + (i % 2 == 0 ? "Cargo" : "Time")] ?? "0");
			if (level == null)
			{
				level = new Level { id = levels.Count + 1, userID = userID, date = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) };
				levels.Add(level);
			}
			level.username = users[userID];
			level.name = levelName;
			level.shortDescription = form["shortDescription"] ?? string.Empty;
			level.data = form["levelData"];
			level.medals = medals;
			return Success(true) + "<levelID>" + level.id + "</levelID>";
		}

		Level Find(string levelID)
		{
			return levels.FirstOrDefault(l => l.id.ToString(CultureInfo.InvariantCulture) == levelID);
		}

		Level Named(string levelName)
		{
			return levels.FirstOrDefault(l => string.Equals(l.name, (levelName ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase));
		}

		static string Rating(Level level)
		{
			return level.ratings.Count == 0 ? string.Empty : level.Average.ToString("0.##", CultureInfo.InvariantCulture);
		}

		static string Success(bool success)
		{
			return "<success>" + (success ? "1" : "0") + "</success>";
		}

		static string Error(string message)
		{
			return "<error>" + WebUtility.HtmlEncode(message) + "</error>";
		}

		static string List(IEnumerable<Level> list)
		{
			StringBuilder sb = new StringBuilder("<levels>");
			foreach (Level l in list)
			{
				sb.Append("<level>");
				Element(sb, "id", l.id.ToString(CultureInfo.InvariantCulture));
				Element(sb, "username", l.username);
				Element(sb, "name", l.name);
				Element(sb, "shortDescription", l.shortDescription);
				Element(sb, "dateSubmitted", l.date);
				Element(sb, "rating", Rating(l));
				for (int i = 0; i < l.medals.Length; i++)
					Element(sb, "medal" + (i / 2 + 1) + (i % 2 == 0 ? "Cargo" : "Time"), l.medals[i].ToString(CultureInfo.InvariantCulture));
				sb.Append("</level>");
			}
			return sb.Append("</levels>").ToString();
		}

		static void Element(StringBuilder sb, string name, string value)
		{
			sb.Append('<').Append(name).Append('>').Append(WebUtility.HtmlEncode(value)).Append("</").Append(name).Append('>');
		}
	}
}
