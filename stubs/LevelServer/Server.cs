/*
 * Stand-in for the game's levels server: the php pages that Database.cs and UserNamePopup.cs post
 * their forms to (baseURL + "xxx.php"). That server can't be had, so this one keeps everything it is
 * sent in memory and computes every answer from it. It serves http://127.0.0.1:PORT/php/NAME.php,
 * reads the form fields the game sends (application/x-www-form-urlencoded) and answers plain text:
 *
 *   save_level        user_id, level_name, level_data, level_id -> the level's 4-character code; a
 *                     level_id naming one of the same user's levels replaces that level and keeps its
 *                     code, otherwise a new random code. No user_id: "No user." (not a code).
 *   delete_level      user_id, level_id -> the deleted level's downloads, -1 when it is not the user's
 *   download_level    level_id -> counts a download, answers the new count
 *   load_level        level_id -> the level text, or "Level not found."
 *   request_level     level_id -> the level for the shared levels menu (ServerLevel parses it), one
 *                     field a line: code, name, user, rating, downloads, tag1, tag2, then the level
 *                     text to the end. "Level not found." for an unknown code.
 *   load_level_info   level_id -> "downloads\nrating\ntag1\ntag2" (UserLevelData parses it), or
 *                     "Level not found."
 *   load_newest_levels, load_popular_levels, load_best_rated_levels  index -> page `index` (ten
 *                     a page) of codes, one a line, each ending in a newline; "" for none. Newest
 *                     first; most downloads first; best average rating first (ties: newest first).
 *   load_code_levels  level_id, index -> the level with that code (any case), as a list
 *   load_user_id_levels user_id, index -> that user's levels, newest first, as a list
 *   rate_level        user_id, level_id, rating, tag1, tag2 -> keeps the user's rating (a later one
 *                     replaces it), answers the level's new rating
 *   rated_level       user_id, level_id -> "true" when that user rated the level, else "false"
 *   shared_stats      user_id -> "downloads of the user's levels\nnumber of shared levels"
 *   name_exists       user_id -> 1 when the name is known (from publishing or rating), else 0
 *
 * Ratings are averaged over the ratings of 0 or more; a rating is shown rounded to one decimal. The
 * two tags (0..7) given most often are the level's tags (ties: lower tag first), -1 for none. Names
 * are compared without case. Any other address answers 404.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace LevelServer
{
	public class Server
	{
		class Rate {
			public int Rating, Tag1, Tag2;
		}
		
		class Level {
			public string ID, UserID, Name, Data;
			public int Order, Downloads;
			public Dictionary<string, Rate> Rates = new Dictionary<string, Rate>(StringComparer.OrdinalIgnoreCase);
		}
		
		const string NOT_FOUND = "Level not found.";
		const string CODE_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		const int PAGE = 10;
		
		// levels by code, codes ever given (never given twice), names known
		Dictionary<string, Level> levels = new Dictionary<string, Level>(StringComparer.OrdinalIgnoreCase);
		HashSet<string> codes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		int order;
		Random random = new Random();
		
		int port;
		HttpListener listener;
		
		/// <summary>
		/// Where each request and the first line of its answer are printed; null prints nothing.
		/// </summary>
		public TextWriter Log;
		
		public Server(int port) {
			this.port = port;
		}
		
		/// <summary>
		/// The address for GlobalData.ServerURL (ends in "/php/").
		/// </summary>
		public string URL {
			get { return "http://127.0.0.1:" + port + "/php/"; }
		}
		
		/// <summary>
		/// A loopback port that is free now, for a test to start a server on.
		/// </summary>
		public static int FreePort() {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int free = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return free;
		}
		
		#region http
		
		public void Start() {
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			
			Thread thread = new Thread(Listen);
			thread.IsBackground = true;
			thread.Start();
		}
		
		public void Stop() {
			listener.Close();
		}
		
		// one request at a time, until the listener is closed
		void Listen() {
			while (true) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				}
				catch (Exception) {
					return;
				}
				
				try {
					Handle(context);
				}
				catch (Exception e) {
					if (Log != null) {
						Log.WriteLine("LevelServer: " + e.Message);
					}
				}
			}
		}
		
		void Handle(HttpListenerContext context) {
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) {
				body = reader.ReadToEnd();
			}
			
			string path = context.Request.Url.AbsolutePath;
			string answer = null;
			if (path.StartsWith("/php/") && path.EndsWith(".php")) {
				answer = Answer(path.Substring(5, path.Length - 9), HttpUtility.ParseQueryString(body));
			}
			
			if (Log != null) {
				Log.WriteLine("LevelServer: " + path + " " + string.Join("&", body.Split('&').Where(f => !f.StartsWith("level_data="))) + " -> " + (answer == null ? "404" : answer.Split('\n')[0]));
			}
			
			byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "Not found");
			context.Response.StatusCode = answer == null ? 404 : 200;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
		
		#endregion
		#region pages
		
		/// <summary>
		/// The answer of page NAME (without ".php") to the given form fields; null for an unknown page.
		/// </summary>
		public string Answer(string page, NameValueCollection form) {
			lock (levels) {
				string userID = form["user_id"] ?? string.Empty;
				string levelID = form["level_id"] ?? string.Empty;
				int index = Math.Max(0, Number(form["index"], 0));
				Level level = levels.ContainsKey(levelID) ? levels[levelID] : null;
				
				switch (page) {
				case "save_level":
					return Save(userID, levelID, form["level_name"] ?? string.Empty, form["level_data"] ?? string.Empty);
				case "delete_level":
					if (level == null || !Same(level.UserID, userID)) {
						return "-1";
					}
					levels.Remove(level.ID);
					return level.Downloads.ToString();
				case "download_level":
					if (level == null) {
						return NOT_FOUND;
					}
					level.Downloads++;
					return level.Downloads.ToString();
				case "load_level":
					return level == null ? NOT_FOUND : level.Data;
				case "request_level":
					if (level == null) {
						return NOT_FOUND;
					}
					return level.ID + "\n" + level.Name + "\n" + level.UserID + "\n" + Rating(level) + "\n" + level.Downloads + "\n" + Tags(level) + "\n" + level.Data;
				case "load_level_info":
					return level == null ? NOT_FOUND : level.Downloads + "\n" + Rating(level) + "\n" + Tags(level);
				case "load_newest_levels":
					return Page(Newest(), index);
				case "load_popular_levels":
					return Page(Newest().OrderByDescending(l => l.Downloads), index);
				case "load_best_rated_levels":
					return Page(Newest().OrderByDescending(l => Average(l)), index);
				case "load_code_levels":
					return Page(Newest().Where(l => Same(l.ID, levelID)), index);
				case "load_user_id_levels":
					return Page(Newest().Where(l => Same(l.UserID, userID)), index);
				case "rate_level":
					if (level == null) {
						return NOT_FOUND;
					}
					Rate rate = new Rate();
					rate.Rating = Number(form["rating"], -1);
					rate.Tag1 = Number(form["tag1"], -1);
					rate.Tag2 = Number(form["tag2"], -1);
					level.Rates[userID] = rate;
					AddName(userID);
					return Rating(level);
				case "rated_level":
					return level != null && level.Rates.ContainsKey(userID) ? "true" : "false";
				case "shared_stats":
					return levels.Values.Where(l => Same(l.UserID, userID)).Sum(l => l.Downloads) + "\n" + levels.Count;
				case "name_exists":
					return names.Contains(userID) ? "1" : "0";
				}
				return null;
			}
		}
		
		string Save(string userID, string levelID, string name, string data) {
			if (userID == string.Empty) {
				return "No user.";
			}
			AddName(userID);
			
			// publishing again replaces the user's own level and keeps its code and stats
			Level level;
			if (levels.TryGetValue(levelID, out level) && Same(level.UserID, userID)) {
				level.Name = name;
				level.Data = data;
				return level.ID;
			}
			
			level = new Level();
			do {
				level.ID = string.Empty;
				for (int i = 0; i < 4; i++) {
					level.ID += CODE_CHARS[random.Next(CODE_CHARS.Length)];
				}
			} while (codes.Contains(level.ID));
			codes.Add(level.ID);
			
			level.UserID = userID;
			level.Name = name;
			level.Data = data;
			level.Order = order++;
			levels[level.ID] = level;
			return level.ID;
		}
		
		#endregion
		#region helpers
		
		void AddName(string userID) {
			if (userID != string.Empty) {
				names.Add(userID);
			}
		}
		
		static bool Same(string a, string b) {
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}
		
		static int Number(string text, int otherwise) {
			int number;
			return int.TryParse(text, out number) ? number : otherwise;
		}
		
		// every level, newest first (the later orderings are stable, so ties stay newest first)
		IEnumerable<Level> Newest() {
			return levels.Values.OrderByDescending(l => l.Order);
		}
		
		static string Page(IEnumerable<Level> list, int index) {
			StringBuilder page = new StringBuilder();
			foreach (Level level in list.Skip(index * PAGE).Take(PAGE)) {
				page.Append(level.ID).Append('\n');
			}
			return page.ToString();
		}
		
		static double Average(Level level) {
			List<int> ratings = level.Rates.Values.Select(r => r.Rating).Where(r => r >= 0).ToList();
			return ratings.Count == 0 ? 0 : Math.Round(ratings.Average(), 1);
		}
		
		static string Rating(Level level) {
			return Average(level).ToString("0.#", CultureInfo.InvariantCulture);
		}
		
		// the two tags given most often, "tag1\ntag2"
		static string Tags(Level level) {
			List<int> top = level.Rates.Values.SelectMany(r => new int[] { r.Tag1, r.Tag2 })
				.Where(t => t >= 0 && t < 8)
				.GroupBy(t => t)
				.OrderByDescending(g => g.Count()).ThenBy(g => g.Key)
				.Select(g => g.Key).Take(2).ToList();
			while (top.Count < 2) {
				top.Add(-1);
			}
			return top[0] + "\n" + top[1];
		}
		
		#endregion
	}
}
