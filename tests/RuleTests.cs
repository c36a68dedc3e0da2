// The rules the build's joins rest on, through the game's own classes (LitJson replaced underneath).
using System.Linq;
using Xunit;

/// <summary>
/// These tests call the game's classes directly in the test process, not through Run, so their
/// statics carry over from one test to the next; each test sets the values it checks before acting.
/// </summary>
public class RuleTests
{
	[Fact]
	public void GameModeUnlocksOneStuntMoreAModeAndResetsTheRest()
	{
		int[] flags = { GlobalSettings.STUNT_JUMPER, GlobalSettings.STUNT_WHEELIE, GlobalSettings.STUNT_HIGHCHAIR, GlobalSettings.STUNT_DRIFT };
		for (int mode = 0; mode <= 4; mode++)
		{
			GlobalSettings.GameMode = mode;
			// Mode n enables the first n flags in the order jumper, wheelie, high chair, drift;
			// for example, mode 2 gives true, true, false, false.
			Assert.Equal(Enumerable.Range(0, 4).Select(i => i < mode), flags.Select(f => GlobalSettings.stuntsUnlocked.IsEnabled(f)));
		}
		// Going from mode 4 back down to 1 clears drift again, so setting the mode replaces the
		// unlocked set instead of only adding to it.
		GlobalSettings.GameMode = 1;
		Assert.False(GlobalSettings.stuntsUnlocked.IsEnabled(GlobalSettings.STUNT_DRIFT));
	}

	[Fact]
	public void DistanceAddsOnlyItsIncreaseToTheLifetimeDistance()
	{
		Game.tempLifetimeDistance = 100;
		// Setting Distance to 0 gives a known starting point: 10 then adds 10 and 25.5 adds 15.5,
		// so the total is 100 + 25.5 = 125.5.
		Game.Distance = 0;
		Game.Distance = 10;
		Game.Distance = 25.5f;
		Assert.Equal(125.5f, Game.tempLifetimeDistance);
	}

	[Fact]
	public void ServerDataParseReadsVersionCatalogueGameModeAndBonus()
	{
		string json = "{\"up-to-date\":false,\"version\":\"3.0\","
			+ "\"Achievement\":[{\"id\":\"7\",\"title\":\"Far\",\"description\":\"Ride far\",\"lifetime\":\"1\",\"group_code\":\"D\",\"trigger_code\":\"distance\",\"value\":\"900\",\"real_id\":\"70\"}],"
			+ "\"GameSetting\":[{\"id\":\"2\",\"name\":\"Red\",\"price\":\"150\",\"type\":\"skin\",\"real_id\":\"20\"},{\"id\":\"3\",\"name\":\"Blue\",\"price\":\"250\",\"type\":\"skin\",\"real_id\":\"30\"}],"
			+ "\"GameMessage\":[{\"id\":\"4\",\"message\":\"Go!\",\"trigger_code\":\"distance\",\"value\":\"40\",\"real_id\":\"40\"}],"
			+ "\"result\":{\"Player\":{\"fb_id\":\"9\",\"game_mode\":\"3\",\"bonus\":\"70\",\"achievements\":\"\",\"coins\":\"0\",\"best_score\":\"5\"}}}";
		// Reset so that the 70 asserted below can only come from this parse.
		Game.bonusToAdd = 0;
		Assert.True(new ServerData().Parse(json));
		Assert.False(ServerData.bUpToDate);
		Assert.Equal("3.0", ServerData.version);
		// The achievement's ToString lists each field as name:value, in the order the fields
		// appear in the JSON.
		Assert.Equal("id:7 title:Far description:Ride far lifetime:1 group_code:D trigger_code:distance value:900 real_id:70", ServerData.allAchievements.Single().ToString());
		Assert.Equal(new[] { "Red 150", "Blue 250" }, ServerData.allSkins.Select(s => s.name + " " + s.price));
		Assert.Equal("Go!", ServerData.allMessages.Single().message);
		Assert.Equal(3, GlobalSettings.GameMode);
		Assert.Equal(70, Game.bonusToAdd);

		// up to date, without a catalogue and with no bonus: the lists and the bonus stay as they were
		Assert.True(new ServerData().Parse("{\"up-to-date\":true,\"version\":\"3.0\",\"result\":{\"Player\":{\"game_mode\":\"1\",\"bonus\":null}}}"));
		Assert.True(ServerData.bUpToDate);
		Assert.Equal(2, ServerData.allSkins.Length);
		Assert.Equal(1, GlobalSettings.GameMode);
		Assert.Equal(70, Game.bonusToAdd);
	}

	[Fact]
	public void LeaderboardParseReadsThePlayerAndTheRowsInOrder()
	{
		// The doubled braces survive string.Format as single braces; {0} fills the id, fb_square
		// and name, and {1} fills score_max.
		string row = "{{\"Player\":{{\"id\":{0},\"score_max\":\"{1}\",\"fb_square\":\"p{0}\"}},\"Facebook\":{{\"name\":\"N {0}\",\"gender\":\"male\",\"id\":\"{0}\"}}}}";
		string json = "{\"result\":\"success\",\"Top10\":{\"Player\":{\"Player\":{\"id\":3,\"score_max\":\"40\",\"fb_square\":null,\"rank\":\"7\"},"
			+ "\"Facebook\":{\"name\":\"Ana Dinullo\",\"gender\":\"female\",\"id\":\"3\"}},\"Leaderboard\":["
			+ string.Format(row, 1, 90) + "," + string.Format(row, 2, 60) + "]}}";
		LeaderboardData data = new LeaderboardData();
		data.Parse(json);
		// The numeric id 3 and the JSON null both come back as quoted strings in the player's
		// ToString.
		Assert.Equal("{\"id\":\"3\" \"score_max\":\"40\" \"fb_square\":\"null\" \"rank\":\"7\"}", data.playerData.Player.ToString());
		Assert.Equal("Ana Dinullo", data.playerData.Faceboo1.name);	// only the JSON null is quoted
		// The rows are kept in their JSON order, and each row reads its name and id from Facebook
		// and its score from Player.
		Assert.Equal(new[] { "N 1 90 1", "N 2 60 2" }, data.leaderboardRecords.Select(r => r.Faceboo1.name + " " + r.Player.score_max + " " + r.Faceboo1.id));
	}
}
