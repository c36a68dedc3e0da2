// The start of TTx Revolution here: does the host's part and no more. It starts the game-server stand-in on
// 127.0.0.1 (unless WWW_REDIRECT names one already), registers the scenes, loads the first, then reads commands
// from standard input, one a line, runs the player loop and prints the screen. Debug.Log goes to standard error.
//   dotnet run --project example [-- SCENE] [--data FILE] [--save DIR]
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	const string Usage = "commands: wait S | frames N | tap X Y | swipe X1 Y1 X2 Y2 | click TEXT | click#N TEXT | slider N V | key K | tilt X | show | quit";

	static int Main(string[] args)
	{
		string scene = "Loading";
		string data = Path.Combine(AppContext.BaseDirectory, "data.json");
		string save = Path.Combine(Environment.CurrentDirectory, "save");
		for (int i = 0; i < args.Length; i++)
		{
			// A flag with no value after it falls through to the next test and exits with 2. For
			// example, "Game --save out" picks scene Game and saves under the full path of out.
			if (args[i] == "--data" && i + 1 < args.Length) data = Path.GetFullPath(args[++i]);
			else if (args[i] == "--save" && i + 1 < args.Length) save = Path.GetFullPath(args[++i]);
			else if (args[i].StartsWith("--")) { Console.Error.WriteLine("usage: example [SCENE] [--data FILE] [--save DIR]"); return 2; }
			else scene = args[i];
		}

		Directory.CreateDirectory(save);
		// Both application paths point at the save folder, which is created first. The data file
		// reaches the rest of the program through TTX_DATA.
		Application.persistentDataPath = save;
		Application.dataPath = save;
		Environment.SetEnvironmentVariable("TTX_DATA", data);
		Server.GameServer server = null;
		// The server is started, and stopped at the end, only when WWW_REDIRECT is empty; the
		// result of its Start becomes the redirect.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WWW_REDIRECT")))
		{
			server = new Server.GameServer(data);
			Environment.SetEnvironmentVariable("WWW_REDIRECT", server.Start());
		}

		Host.AddLevel("Loading", GameScene.Loading);
		Host.AddLevel("Game", GameScene.Game);
		TestScenes.Register();
		int level = Host.LevelIndex(scene);
		if (level < 0)
		{
			Console.Error.WriteLine("no scene named " + scene);
			return 2;
		}
		Host.LoadLevel(level);

		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try
			{
				Command(line.Trim());
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				Console.Error.WriteLine("bad command '" + line + "'. " + Usage);
			}
		}
		if (server != null) server.Stop();
		return 0;
	}

	static void Command(string line)
	{
		if (line.Length == 0 || line.StartsWith("#")) return;
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string rest = line.Substring(w[0].Length).Trim();
		switch (w[0])
		{
			// Seconds become frames as S / deltaTime, rounded. If deltaTime were 0.02, "wait 1"
			// would run 50 frames.
			case "wait": Frames((int)Math.Round(F(w[1]) / Time.deltaTime)); break;
			case "frames": Frames(int.Parse(w[1])); break;
			// A tap queues two touches and a 5-step swipe queues six, so running 3 and 7 frames
			// plays them all plus one idle frame.
			case "tap": Input.Tap(F(w[1]), F(w[2])); Frames(3); break;
			case "swipe": Input.Swipe(F(w[1]), F(w[2]), F(w[3]), F(w[4]), 5); Frames(7); break;
			case "slider": Host.Slider(int.Parse(w[1]), F(w[2])); Frames(2); break;
			case "key": Input.Key(w[1]); Frames(2); break;
			case "tilt": Input.acceleration = new Vector3(F(w[1]), 0, 0); break;
			case "show": Show(); break;
			default:
				if (w[0] == "click" || w[0].StartsWith("click#"))
				{
					// rest keeps the spaces in the label. For example, "click#2 OK" presses the
					// second button labelled OK.
					Host.Click(rest, w[0] == "click" ? 1 : int.Parse(w[0].Substring(6)));
					Frames(2);
				}
				else Console.Error.WriteLine("unknown command '" + w[0] + "'. " + Usage);
				break;
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Host.Frame();
	}

	static void Show()
	{
		Console.WriteLine("--- frame " + Host.frameCount + ", " + Time.timeSinceLevelLoad.ToString("F2", CultureInfo.InvariantCulture) + " s ---");
		foreach (string l in Host.screen) Console.WriteLine(l);
		Console.Out.Flush();
	}
}
