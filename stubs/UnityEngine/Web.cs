// Part of a stand-in for the Unity engine (headless, only what the game uses): WWW/WWWForm as real HTTP POSTs,
// PlayerPrefs kept as JSON, and Social answering that no platform is signed in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	/// <summary>Form fields, sent as application/x-www-form-urlencoded.</summary>
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// An HTTP POST started at construction. error is null on a 2xx answer, else "404 Not Found" or the connection
	/// failure text; text is the body. `yield return www` in a coroutine resumes once it is done.
	/// </summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		volatile bool done;
		string m_Text = "";
		string m_Error;

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			List<KeyValuePair<string, string>> fields = form == null ? new List<KeyValuePair<string, string>>() : form.fields;
			task = Task.Run(() => Send(url, fields));
		}

		async Task Send(string url, List<KeyValuePair<string, string>> fields)
		{
			try
			{
				using (FormUrlEncodedContent content = new FormUrlEncodedContent(fields))
				using (HttpResponseMessage response = await client.PostAsync(url, content))
				{
					m_Text = await response.Content.ReadAsStringAsync();
					m_Error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Text = "";
				m_Error = e.Message;
			}
			finally
			{
				done = true;
			}
		}

		public string url { get; }
		public bool isDone { get { return done; } }
		/// <summary>The body; "" until done.</summary>
		public string text { get { return done ? m_Text : ""; } }
		/// <summary>null until done and on success.</summary>
		public string error { get { return done ? m_Error : null; } }

		internal void WaitUntilDone()
		{
			try { task.Wait(); } catch (Exception) { }
		}
	}

	/// <summary>Strings kept in persistentDataPath/PlayerPrefs.json, loaded lazily, written by Save and SetString.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Prefs
		{
			get
			{
				string path = FilePath;
				if (prefs == null || loadedFrom != path)
				{
					loadedFrom = path;
					prefs = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
						: new Dictionary<string, string>();
				}
				return prefs;
			}
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			return Prefs.TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Prefs[key] = value ?? "";
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs, new JsonSerializerOptions { WriteIndented = true }));
		}

		internal static void ClearCache()
		{
			prefs = null;
			loadedFrom = null;
		}
	}

	/// <summary>No social platform is signed in: authentication and reports call back false.</summary>
	public static class Social
	{
		static readonly ILocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null) callback(false);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null) callback(false);
		}

		class LocalUser : ILocalUser
		{
			public void Authenticate(Action<bool> callback)
			{
				if (callback != null) callback(false);
			}

			public bool authenticated { get { return false; } }
			public bool underage { get { return false; } }
			public string userName { get { return ""; } }
			public string id { get { return ""; } }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		bool underage { get; }
		string userName { get; }
		string id { get; }
	}
}
