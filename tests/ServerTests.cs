// The game server's part: start-up sync, best scores, the leaderboard, and what the game does when it fails.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class ServerTests
{
	// the default data file, changed
	public static string Data(Action<JsonNode> change)
	{
		// data.json is read from the test assembly's output folder and parsed into a mutable
		// JsonNode tree, so change can edit it in place.
		JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
		change(data);
		// The "N" format writes the Guid as 32 hex digits without hyphens, so each call gets its
		// own file and runs that use different data do not overwrite one another.
		string path = Path.Combine(Path.GetTempPath(), "ttx-data-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(path, data.ToJsonString());
		return path;
	}

	[Fact]
	public void StartUpSyncReplacesTheCatalogueSavesItAndPaysTheBonusOnce()
	{
		// Substring(9) drops the first nine characters of ToMainMenu, the length of the "wait
		// 2.5\n" written here in their place, so that a show can come before the rest of the
		// route.
		Run first = Run.Example("wait 2.5\nshow\n" + Run.ToMainMenu.Substring(9) + "click Custom\nshow\n");
		Assert.Contains("label: Congratulation\nlabel: You've got\\n500 bonus coins.", first.Screens[0]);
		Assert.Contains("label: Balance: 500 coins", first.Last);
		Assert.Contains("label: 600", first.Last);	// Gold Rush at the server's price
		Assert.Contains("<Achievement uniqueId=\"12\" name=\"Stunt Legend\"", first.File("AchievementTemplate.xml"));
		// The server's version and game mode are stored in the user save together with the
		// catalogue.
		Assert.Contains("<Server version=\"2.1\" gameMode=\"4\" />", first.File("UserAchievement.xml"));
		// The second run reuses the first run's save folder and then plays a tilted ride, so that
		// a best-score group is recorded.
		Run second = Run.Example("wait 2.5\ntap 500 400\nclick Classic\nclick Custom\nshow\nclick Main Menu\nclick Play\ntilt 0.5\nwait 25\n", "--save", first.Save);
		// The server reports that the saved version 2.1 is up to date.
		Assert.Contains("{\"up-to-date\":true,\"version\":\"2.1\",\"result\"", second.Err);
		Assert.Contains("label: Balance: 500 coins", second.Last);
		// The achievement catalogue is loaded from the saved copy in the first run's folder.
		Assert.Contains("Init from " + Path.Combine(first.Save, "AchievementTemplate.xml"), second.Err);
		Assert.Contains("achievements=\"2,5,6\"", second.File("UserAchievement.xml"));	// the saved groups: Long Haul over First Hundred, with two others
	}

	[Fact]
	public void AnUnreachableServerIsReportedAndTheGameGoesOn()
	{
		// With --redirect the server cannot be reached; two dialogs are dismissed with OK and a
		// tap before the final screen is taken.
		Run r = Run.Example("wait 2.5\nshow\nclick OK\nwait 0.3\ntap 500 400\nclick OK\nwait 0.3\ntap 500 400\nshow\n", "--redirect");
		// The refused connection is shown to the player as a failed update.
		Assert.Contains("label: Server Update Failed\nlabel: Connection refused", r.Screens[0]);
		// The run still reaches the mode choice, so the failed update does not stop the game.
		Assert.Contains("button: [Classic]", r.Last);
	}

	[Fact]
	public void BadCatalogueDataIsIgnoredAndBoxesWaitTheirTurn()
	{
		string bad = Data(d =>
		{
			// An out-of-range achievement id makes the whole catalogue update be ignored.
			d["catalogue"]["Achievement"][0]["id"] = "10001";
			// Two messages with an unsupported trigger code give two error boxes, which appear one
			// after another in Screens[1] and Screens[2] ahead of the congratulation box.
			d["catalogue"]["GameMessage"][0]["trigger_code"] = "coins";
			d["catalogue"]["GameMessage"][1]["trigger_code"] = "coins";
		});
		Run r = Run.Example("wait 2.5\nshow\nclick OK\nwait 0.2\nshow\nclick OK\nwait 0.2\nshow\nclick OK\nwait 0.2\nshow\n", "--data", bad);
		Assert.Contains("label: Ignore Updating\nlabel: Bad data was received\\nfrom the server.\\nFirst ach-id:10001", r.Screens[0]);
		Assert.Contains("label: Error\nlabel: System doesn't support\\ntrigger_code:coins\\nwhen mapping game message.", r.Screens[1]);
		Assert.Contains("label: Error\nlabel: System doesn't support", r.Screens[2]);
		Assert.Contains("label: Congratulation", r.Screens[3]);
		Assert.DoesNotContain("Stunt Legend", r.File("AchievementTemplate.xml"));	// the default achievements stay
	}

	[Fact]
	public void ABestScoreIsSentAndTheLeaderboardRanksIt()
	{
		Run before = Run.Example(Run.ToMainMenu + "click Leaderboard\nwait 0.3\nshow\n");
		// Rows follow the layout background, picture, rank, name and score; the player's own row
		// uses a different background.
		Assert.Contains("texture: recordBG\ntexture: /100002/picture\nlabel: 1\nlabel: Mia\\nLopez\nlabel: 1250", before.Last);
		Assert.Contains("texture: recordBG\ntexture: /100006/picture\nlabel: 5\nlabel: Ivy\\nChen\nlabel: 410", before.Last);
		Assert.Contains("texture: myselfBG\ntexture: /100001/picture\nlabel: 7\nlabel: Myself\nlabel: 300", before.Last);
		// Each log line about a Facebook texture becomes R when it reports retrieving and D
		// otherwise.
		string pictures = string.Concat(before.Err.Split('\n').Where(l => l.Contains("Facebook Texture")).Select(l => l.Contains("Retrieving") ? "R" : "D"));
		Assert.Equal(string.Concat(Enumerable.Repeat("RD", 6)), pictures);	// one picture at a time

		Run after = Run.Example(Run.ToMainMenu + "click Play\nwait 30\nshow\nclick OK\nwait 0.3\nclick Back Menu\nclick Leaderboard\nwait 0.3\nshow\n");
		// The run's best score is read from the result text and reused in the expected leaderboard
		// row.
		string score = System.Text.RegularExpressions.Regex.Match(after.Screens[0], "Your best score is ([0-9]+)\\.").Groups[1].Value;
		Assert.InRange(int.Parse(score), 411, 459);	// between Ivy Chen and Leo Brooks
		// With the new score the player's row moves to rank 5, right after the 460 entry at rank
		// 4, and shows the player's name instead of Myself.
		Assert.Contains("texture: recordBG\ntexture: /100005/picture\nlabel: 4\nlabel: Leo\\nBrooks\nlabel: 460\ntexture: myselfBG\ntexture: /100001/picture\nlabel: 5\nlabel: Alex\\nTurner\nlabel: " + score, after.Last);
		Assert.DoesNotContain("Myself", after.Last);
	}
}
