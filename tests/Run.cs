// A run of the example, as a player uses it: its own Main with commands on standard input, in a load context of
// its own so that every run starts from fresh statics, with what it printed and the scene left behind to look at.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Run
{
	static readonly string dir = AppContext.BaseDirectory;
	/// <summary>
	/// Only these assemblies load anew for each run. For any other name Load returns null, which
	/// hands it to the default context, so xunit and the framework stay shared.
	/// </summary>
	static readonly string[] own = { "example", "TTxRevolution", "UnityEngine", "LitJson", "Prime31", "UnityScript", "Server" };

	// through Touch To Start (with the first-time sign-in), to the main menu of the classic mode
	public const string ToMainMenu = "wait 2.5\nclick OK\nwait 0.3\ntap 500 400\nclick OK\nwait 0.3\ntap 500 400\nclick Classic\n";

	public string Out, Err, Save;
	Assembly unity, game;

	sealed class Context : AssemblyLoadContext
	{
		protected override Assembly Load(AssemblyName name)
		{
			return own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(dir, name.Name + ".dll")) : null;
		}
	}

	// runs the commands; args as the example takes them (a fresh save folder unless --save names one); --redirect [URL]
	// points the game at URL instead of the server stand-in (by default at a closed port)
	public static Run Example(string commands, params string[] args)
	{
		Run r = new Run();
		List<string> a = args.ToList();
		int i = a.IndexOf("--save");
		// "--save" must be followed by a folder. Without it each run gets a fresh temporary
		// folder, which is then added to the arguments.
		r.Save = i >= 0 ? a[i + 1] : Path.Combine(Path.GetTempPath(), "ttx-" + Guid.NewGuid().ToString("N"));
		if (i < 0) a.AddRange(new[] { "--save", r.Save });
		int d = a.IndexOf("--redirect");
		// The variable belongs to the whole process, so it is cleared when absent, or the previous
		// run's value would still apply. Console and environment are process-wide, which is why
		// tests do not run in parallel.
		if (d < 0) Environment.SetEnvironmentVariable("WWW_REDIRECT", null);
		else
		{
			bool url = d + 1 < a.Count && a[d + 1].StartsWith("http");
			// Without a URL the game is pointed at port 9 on this machine, where nothing is
			// expected to listen.
			Environment.SetEnvironmentVariable("WWW_REDIRECT", url ? a[d + 1] : "http://127.0.0.1:9");
			// The switch and its URL are taken out so that Main never sees them.
			a.RemoveRange(d, url ? 2 : 1);
		}

		Context context = new Context();
		Assembly example = context.LoadFromAssemblyName(new AssemblyName("example"));
		r.unity = context.LoadFromAssemblyName(new AssemblyName("UnityEngine"));
		r.game = context.LoadFromAssemblyName(new AssemblyName("TTxRevolution"));
		TextReader input = Console.In;
		TextWriter output = Console.Out, error = Console.Error;
		StringWriter o = new StringWriter(), e = new StringWriter();
		Console.SetIn(new StringReader(commands));
		Console.SetOut(o);
		Console.SetError(e);
		try
		{
			// Main is looked up as a static non-public method. An exception it throws arrives
			// wrapped in a TargetInvocationException.
			example.GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { a.ToArray() });
		}
		finally
		{
			// Restored in finally, so a failing run does not leave the console redirected for the
			// next test.
			Console.SetIn(input);
			Console.SetOut(output);
			Console.SetError(error);
		}
		r.Out = o.ToString();
		r.Err = e.ToString();
		return r;
	}

	// what each show printed, one string a screen
	public List<string> Screens
	{
		// Every show starts with a "--- frame " header line. Skip(1) drops what came before the
		// first show, and the Substring drops the header.
		get { return Out.Split("--- frame ").Skip(1).Select(s => s.Substring(s.IndexOf('\n') + 1)).ToList(); }
	}

	public string Last { get { return Screens.Last(); } }

	public string File(string name) { return System.IO.File.ReadAllText(Path.Combine(Save, name)); }

	// the scene the run left behind
	public dynamic Find(string name)
	{
		return unity.GetType("UnityEngine.GameObject").GetMethod("Find").Invoke(null, new object[] { name });
	}

	public dynamic Component(string gameObject, string type)
	{
		object go = Find(gameObject);
		// The game's own type is tried first, then UnityEngine's.
		Type t = game.GetType(type) ?? unity.GetType("UnityEngine." + type);
		return go.GetType().GetMethod("GetComponent").MakeGenericMethod(t).Invoke(go, null);
	}

	public object Static(string type, string member)
	{
		Type t = game.GetType(type);
		FieldInfo f = t.GetField(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
		// A field is tried first, then a property. A name that is neither ends in a
		// NullReferenceException.
		return f != null ? f.GetValue(null) : t.GetProperty(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
	}

	public static int Count(string text, string part)
	{
		// The number of pieces less one is the number of non-overlapping matches; for example,
		// "a,b,c" split on "," gives 3 pieces, so 2.
		return text.Split(part).Length - 1;
	}
}
