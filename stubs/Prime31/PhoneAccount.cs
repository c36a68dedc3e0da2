// Stand-in for the Facebook account signed in on the phone (Prime31's plugin asks the Facebook app for it):
// the account and its friends come from the data file named by the environment variable TTX_DATA; the session is kept
// in a folder of its own in the app's storage, outside the game's files, as Facebook's SDK keeps it on the phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Prime31
{
	sealed class Friend
	{
		public string Id, Name;
	}

	sealed class Account
	{
		public string Id, Name, Gender;
		public List<Friend> Friends = new List<Friend>();
	}

	static class PhoneAccount
	{
		static bool loaded;
		static Account account;
		static Account session;
		static string token = string.Empty, appToken = string.Empty;
		static int logins, posts;

		// Facebook keeps the session on the phone between runs, as its SDK caches the token, in a folder of its own
		static string Cache { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "Facebook", "Session.txt"); } }

		// the file is read when first needed; a session cached for its account is open again
		static void Load()
		{
			if (loaded)
				return;
			loaded = true;
			account = Read(Environment.GetEnvironmentVariable("TTX_DATA"));
			string[] cached = File.Exists(Cache) ? File.ReadAllLines(Cache) : new string[0];
			if (account != null && cached.Length == 2 && cached[0] == account.Id && int.TryParse(cached[1], out logins))
				Open();
		}
		static Account Read(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			JsonNode root;
			try
			{
				root = JsonNode.Parse(File.ReadAllText(path), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
			{
				Log.Line("cannot read the account file named by TTX_DATA: " + e.Message);
				return null;
			}
			string phone = Text(root?["phone"]);
			if (string.IsNullOrEmpty(phone))
				return null;
			var names = new Dictionary<string, JsonNode>();
			if (root["players"] is JsonArray players)
			{
				foreach (JsonNode p in players)
				{
					string id = Text(p?["fb_id"]);
					if (!string.IsNullOrEmpty(id) && !names.ContainsKey(id))
						names[id] = p;
				}
			}
			names.TryGetValue(phone, out JsonNode me);
			var found = new Account { Id = phone, Name = Text(me?["name"]) ?? "Player " + phone, Gender = Text(me?["gender"]) ?? "unknown" };
			if (me?["friends"] is JsonArray friends)
			{
				foreach (JsonNode f in friends)
				{
					string id = Text(f);
					if (string.IsNullOrEmpty(id))
						continue;
					names.TryGetValue(id, out JsonNode friend);
					found.Friends.Add(new Friend { Id = id, Name = Text(friend?["name"]) ?? "Player " + id });
				}
			}
			return found;
		}

		static string Text(JsonNode node)
		{
			if (node is not JsonValue value)
				return null;
			return value.TryGetValue(out string s) ? s : value.ToJsonString();
		}

		static string Hash(string text)
		{
			return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text))).Substring(0, 40);
		}

		static void Open()
		{
			session = account;
			// Facebook's servers issue real tokens; here a token is the first 40 hex digits of
			// SHA-256 over "user:<id>:<logins>", so every login gives a new one.
			token = Hash("user:" + account.Id + ":" + logins);
			appToken = Hash("app:" + account.Id + ":" + logins);
		}

		// the account now signed in, or null when the login failed (no account on this phone)
		public static Account Login()
		{
			Load();
			if (account == null)
				return null;
			logins++;
			Open();
			Directory.CreateDirectory(Path.GetDirectoryName(Cache));
			File.WriteAllLines(Cache, new string[] { account.Id, logins.ToString() });
			return session;
		}

		public static Account Logout()
		{
			Load();
			Account was = session;
			session = null;
			token = appToken = string.Empty;
			if (File.Exists(Cache))
				File.Delete(Cache);
			return was;
		}

		// the account of the open session, or null
		public static Account Session
		{
			get { Load(); return session; }
		}

		public static string Token
		{
			get { Load(); return token; }
		}

		public static string AppToken
		{
			get { Load(); return appToken; }
		}

		public static int NextPost()
		{
			return ++posts;
		}
	}

	static class Log
	{
		public static void Line(string text)
		{
			Console.Error.WriteLine("Facebook: " + text);
		}
	}
}
