// Stand-in for the game's server (not rebuilt): answers the getter, setter and top10 posts to /games/index/<version>,
// and stands in for Facebook's picture host (GET /<fb id>/picture), over HTTP on 127.0.0.1.
// Players and the catalogue come from a data file, read once; what changes lives in memory for the run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Server
{
	public class GameServer
	{
		const string IndexPath = "/games/index/";
		const int PicturesOnScreen = 6;	// ScreenLeaderboard.MAX_DISPLAY_IMAGES: the rows plus the "Myself" row
		static readonly string[] CatalogueLists = { "Achievement", "GameSetting", "GameMessage" };
		static readonly JsonWriterOptions WriterOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly object gate = new object();
		readonly List<PlayerRecord> players = new List<PlayerRecord>();
		readonly JsonObject catalogue;
		readonly string version;
		HttpListener listener;
		Thread thread;

		class PlayerRecord
		{
			public string FbId, Name, Gender, Achievements;
			public long GameMode, BestScore, Coins;
			public long? Bonus;
		}

		public GameServer(string dataFile)
		{
			var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			JsonNode root = JsonNode.Parse(File.ReadAllText(dataFile), null, options);
			if (root["players"] is JsonArray list)
			{
				foreach (JsonNode p in list)
				{
					if (p == null || string.IsNullOrEmpty(Text(p["fb_id"])))
						continue;
					players.Add(new PlayerRecord
					{
						FbId = Text(p["fb_id"]), Name = Text(p["name"]) ?? "Player " + Text(p["fb_id"]), Gender = Text(p["gender"]) ?? "unknown",
						GameMode = Number(p["game_mode"]) ?? 0, BestScore = Number(p["best_score"]) ?? 0, Bonus = Number(p["bonus"]),
						Achievements = Text(p["achievements"]) ?? string.Empty, Coins = Number(p["coins"]) ?? 0
					});
				}
			}
			catalogue = root["catalogue"] as JsonObject ?? new JsonObject();
			version = Text(catalogue["version"]) ?? string.Empty;
		}

		public string Start()
		{
			lock (gate)
			{
				if (listener != null)
					throw new InvalidOperationException("The game server is running already");
				for (int attempt = 1; ; attempt++)
				{
					int port = FreePort();
					var candidate = new HttpListener();
					candidate.Prefixes.Add("http://127.0.0.1:" + port + "/");
					try
					{
						candidate.Start();
					}
					catch (HttpListenerException) when (attempt < 5)
					{
						candidate.Close();
						continue;
					}
					listener = candidate;
					thread = new Thread(() => Serve(candidate)) { IsBackground = true, Name = "GameServer" };
					thread.Start();
					return "http://127.0.0.1:" + port;
				}
			}
		}

		public void Stop()
		{
			HttpListener running;
			Thread serving;
			lock (gate)
			{
				running = listener;
				serving = thread;
				listener = null;
				thread = null;
			}
			if (running == null)
				return;
			running.Close();
			serving.Join(TimeSpan.FromSeconds(5));
		}

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Serve(HttpListener from)
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = from.GetContext();
				}
				catch (Exception)
				{
					return;	// closed by Stop
				}
				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					try
					{
						Send(context, 500, "application/json", ErrorAnswer(500, e.GetType().Name + ": " + e.Message));
					}
					catch (Exception)
					{
					}
				}
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			string[] parts = path.Trim('/').Split('/');
			if (request.HttpMethod == "POST" && path.StartsWith(IndexPath, StringComparison.Ordinal))
			{
				string body;
				using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
					body = reader.ReadToEnd();
				byte[] answer;
				lock (gate)
					answer = Answer(Uri.UnescapeDataString(path.Substring(IndexPath.Length)), ParseForm(body));
				Send(context, 200, "application/json", answer);
			}
			else if (request.HttpMethod == "GET" && parts.Length == 2 && parts[0].Length > 0 && parts[1] == "picture")
				Send(context, 200, "image/png", PlaceholderPng.Make(50, 50, Uri.UnescapeDataString(parts[0])));
			else
				Send(context, 404, "application/json", ErrorAnswer(404, "Not found: " + request.HttpMethod + " " + path));
		}

		static void Send(HttpListenerContext context, int status, string contentType, byte[] body)
		{
			HttpListenerResponse response = context.Response;
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		static Dictionary<string, string> ParseForm(string body)
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				form[Decode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : Decode(pair.Substring(eq + 1));
			}
			return form;
		}

		static string Decode(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		byte[] Answer(string askedVersion, Dictionary<string, string> form)
		{
			form.TryGetValue("me", out string me);
			form.TryGetValue("fi", out string fi);
			bool upToDate = askedVersion == version;
			if (me != "getter" && me != "setter" && me != "top10")
				return ErrorAnswer(2, "Unknown method " + me);
			if (string.IsNullOrEmpty(fi))
				return Json(w => { WriteVersion(w, upToDate); WriteError(w, 3, "No Facebook user id (fi) was sent"); w.WriteEndObject(); });
			PlayerRecord player = FindOrAdd(fi);
			if (me == "getter")
				return Getter(player, upToDate);
			if (me == "setter")
				return Setter(player, upToDate, form.TryGetValue("pa", out string pa) ? pa : null);
			return Top10(player);
		}

		PlayerRecord FindOrAdd(string fbId)
		{
			PlayerRecord player = players.Find(p => p.FbId == fbId);
			if (player == null)
			{
				player = new PlayerRecord { FbId = fbId, Name = "Player " + fbId, Gender = "unknown", Achievements = string.Empty };
				players.Add(player);
			}
			return player;
		}

		byte[] Getter(PlayerRecord player, bool upToDate)
		{
			long? bonus = player.Bonus;
			player.Bonus = null;	// a bonus is paid once
			return Json(w =>
			{
				WriteVersion(w, upToDate);
				if (!upToDate)
				{
					foreach (string name in CatalogueLists)
					{
						w.WritePropertyName(name);
						if (catalogue[name] is JsonArray items)
							items.WriteTo(w);
						else
						{
							w.WriteStartArray();
							w.WriteEndArray();
						}
					}
				}
				w.WriteStartObject("result");
				w.WriteStartObject("Player");
				w.WriteString("fb_id", player.FbId);
				w.WriteString("game_mode", Str(player.GameMode));
				if (bonus.HasValue)
					w.WriteString("bonus", Str(bonus.Value));
				else
					w.WriteNull("bonus");
				w.WriteString("achievements", player.Achievements);
				w.WriteString("coins", Str(player.Coins));
				w.WriteString("best_score", Str(player.BestScore));
				w.WriteEndObject();
				w.WriteEndObject();
				w.WriteEndObject();
			});
		}

		byte[] Setter(PlayerRecord player, bool upToDate, string pa)
		{
			string problem;
			JsonNode best = BestScoreIn(pa, out problem);
			long? score = best == null ? null : Number(best["score"]);
			return Json(w =>
			{
				WriteVersion(w, upToDate);
				if (score == null)
					WriteError(w, 1, "The scores (pa) do not parse: " + problem);
				else if (score.Value > player.BestScore)
				{
					WriteError(w, 0, "Best score of " + player.Name + " raised from " + Str(player.BestScore) + " to " + Str(score.Value));
					// the best ride's coins and achievements go with its score
					player.BestScore = score.Value;
					player.Coins = Number(best["coins"]) ?? 0;
					player.Achievements = best["achievements"] is JsonArray ids ? string.Join(",", ids.Select(Text)) : string.Empty;
				}
				else
					WriteError(w, 0, "Best score of " + player.Name + " stays " + Str(player.BestScore) + " (sent " + Str(score.Value) + ")");
				w.WriteEndObject();
			});
		}

		static JsonNode BestScoreIn(string pa, out string problem)
		{
			problem = null;
			if (string.IsNullOrWhiteSpace(pa))
			{
				problem = "no pa field";
				return null;
			}
			JsonNode node;
			try
			{
				node = JsonNode.Parse(pa);
			}
			catch (JsonException e)
			{
				problem = e.Message;
				return null;
			}
			JsonNode best = null;
			IEnumerable<JsonNode> entries = node is JsonArray array ? array : new[] { node };
			foreach (JsonNode entry in entries)
			{
				long? score = entry is JsonObject ? Number(entry["score"]) : null;
				if (score.HasValue && score.Value >= 0 && (best == null || score.Value > Number(best["score"])))
					best = entry;
			}
			if (best == null)
				problem = "expected [{\"score\":<number>,...}], got " + pa;
			return best;
		}

		byte[] Top10(PlayerRecord asker)
		{
			List<PlayerRecord> ranked = players.OrderByDescending(p => p.BestScore).ToList();	// stable: ties keep the file's order
			int rank = ranked.IndexOf(asker) + 1;
			// ScreenLeaderboard draws a "Myself" row (with the picture after the rows) when the rank is past the fifth
			int rows = Math.Min(rank <= PicturesOnScreen - 1 ? PicturesOnScreen : PicturesOnScreen - 1, ranked.Count);
			return Json(w =>
			{
				w.WriteStartObject();
				w.WriteString("result", "success");
				w.WriteStartObject("Top10");
				// as LeaderboardData reads it: Top10.Player holds the asker's "Player" and "Facebook" records
				w.WriteStartObject("Player");
				w.WriteStartObject("Player");
				WritePlayerFields(w, asker, rank);
				w.WriteEndObject();
				WriteFacebook(w, asker);
				w.WriteEndObject();
				w.WriteStartArray("Leaderboard");
				for (int i = 0; i < rows; i++)
				{
					w.WriteStartObject();
					w.WriteStartObject("Player");
					WritePlayerFields(w, ranked[i], i + 1);
					w.WriteEndObject();
					WriteFacebook(w, ranked[i]);
					w.WriteEndObject();
				}
				w.WriteEndArray();
				w.WriteEndObject();
				w.WriteEndObject();
			});
		}

		void WritePlayerFields(Utf8JsonWriter w, PlayerRecord player, int rank)
		{
			w.WriteNumber("id", players.IndexOf(player) + 1);
			w.WriteString("score_max", Str(player.BestScore));
			w.WriteString("fb_square", "https://graph.facebook.com/" + Uri.EscapeDataString(player.FbId) + "/picture?type=square");
			w.WriteString("rank", Str(rank));
		}

		static void WriteFacebook(Utf8JsonWriter w, PlayerRecord player)
		{
			w.WriteStartObject("Facebook");
			w.WriteString("name", player.Name);
			w.WriteString("gender", player.Gender);
			w.WriteString("id", player.FbId);
			w.WriteEndObject();
		}

		void WriteVersion(Utf8JsonWriter w, bool upToDate)
		{
			w.WriteStartObject();
			w.WriteBoolean("up-to-date", upToDate);
			w.WriteString("version", version);
		}

		static void WriteError(Utf8JsonWriter w, int error, string message)
		{
			w.WriteStartObject("result");
			w.WriteNumber("error", error);
			w.WriteString("message", message);
			w.WriteEndObject();
		}

		static byte[] ErrorAnswer(int error, string message)
		{
			return Json(w => { w.WriteStartObject(); WriteError(w, error, message); w.WriteEndObject(); });
		}

		static byte[] Json(Action<Utf8JsonWriter> write)
		{
			var buffer = new MemoryStream();
			using (var writer = new Utf8JsonWriter(buffer, WriterOptions))
				write(writer);
			return buffer.ToArray();
		}

		static string Str(long n)
		{
			return n.ToString(CultureInfo.InvariantCulture);
		}

		static string Text(JsonNode node)
		{
			if (node is not JsonValue value)
				return null;
			return value.TryGetValue(out string s) ? s : value.ToJsonString();
		}

		static long? Number(JsonNode node)
		{
			if (node is not JsonValue value)
				return null;
			if (value.TryGetValue(out long n))
				return n;
			if (value.TryGetValue(out double d))
				return (long)Math.Floor(d);
			if (value.TryGetValue(out string s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return (long)Math.Floor(d);
			return null;
		}
	}
}
