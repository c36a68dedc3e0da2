// Rides, as a player rides them: the bike, the road, the pickups, the stunts, the pause menu and the other rider.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class RideTests
{
	const string ToStuntMenu = Run.ToMainMenu + "click Back\nclick Stunt\n";

	static float Number(string screen, string label)
	{
		// "0*" skips the odometer's leading zeros, so "00012.34" reads as 12.34. The invariant
		// culture keeps "." as the decimal point on any machine.
		return float.Parse(Regex.Match(screen, "label: " + label + " 0*([0-9.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	// the default data file with the phone's player at another game mode, or another phone's account
	public static string DataWithGameMode(int mode, string phone = "100001")
	{
		return ServerTests.Data(d =>
		{
			// players[0] is the player of the phone's account.
			d["players"][0]["game_mode"] = mode;
			d["phone"] = phone;
		});
	}

	[Fact]
	public void ClassicRideSteersByTiltAndCountsDistanceScoreAndCoins()
	{
		Run r = Run.Example(Run.ToMainMenu + "click Play\nwait 2\nshow\ntilt 0.6\nwait 1.5\nshow\n");
		// 0.5 × 2.6 × 2² = 5.2 m.
		Assert.InRange(Number(r.Screens[0], "Distance"), 5.0f, 5.5f);		// 2 s at 2.6 m/s2: 3 m/s2 less 0.4 of the default engine setting
		Assert.True(Number(r.Screens[1], "Distance") > Number(r.Screens[0], "Distance") + 10);
		Assert.True(Number(r.Screens[1], "Score") > Number(r.Screens[0], "Score"));
		Assert.Matches("label: Distance [0-9]{5}\\.[0-9]{2}m\n", r.Screens[1]);	// the odometer
		// The ride's clock starts at 20 s, and 2 + 1.5 s have passed: 20 − 3.5 = 16.5.
		Assert.Equal(16.5f, Number(r.Screens[1], "Time"));
		Assert.True(r.Find("Player").transform.position.x > 1.5f);	// moved over to the right lane
	}

	[Fact]
	public void ClassicRideEndsWithTheTimeOverOfThatRideAndSavesTheLifetimeTotals()
	{
		// Twenty swings across both lanes (24 s) cross the pickups in either lane. The extra 10 s
		// let the clock, lengthened by the oil cans, run out.
		Run r = Run.Example(Run.ToMainMenu + "click Play\n" + string.Concat(Enumerable.Repeat("tilt -0.6\nwait 0.6\ntilt 0.6\nwait 0.6\n", 20)) + "wait 10\nshow\n");
		Func<string, int> value = pattern => int.Parse(Regex.Match(r.Last, pattern).Groups[1].Value);
		int score = value("label: ([0-9]+) pts"), distance = value("label: ([0-9]+)m\n"), coins = value("label: Coins \nlabel: ([0-9]+)");
		Assert.Contains("label: Best Score Sent\nlabel: Your best score is " + score + ".", r.Last);
		Assert.True(coins > 0 && Run.Count(r.Err, "plays PickupCoin") == coins);
		Assert.True(Run.Count(r.Err, "plays PickupOil") > 0);	// each oil can adds time
		Assert.Contains("plays CarPass", r.Err);
		Assert.NotNull(r.Find("AdsLeft") ?? r.Find("AdsRight"));	// a billboard on the road
		Assert.Equal(distance, score / 2);				// the score is the distance times the multiplier of 2
		string saved = r.File("UserAchievement.xml");
		// Every run starts with the bonus of 500 coins, and the coins picked up are added to it.
		Assert.Contains("<Coins amount=\"" + (500 + coins) + "\" />", saved);
		Assert.Contains("<Distance amount=\"" + distance + "\" />", saved);
		Assert.Contains("<BestScore score=\"" + score + "\" distance=\"" + distance + "\"", saved);

		// an achievement of a trigger the game doesn't know is not won by the one before it
		string unknown = ServerTests.Data(d => d["catalogue"]["Achievement"][2]["trigger_code"] = "oils");
		Run other = Run.Example(Run.ToMainMenu + "click Play\ntilt 0.5\nwait 30\n", "--data", unknown);
		Assert.Contains("<Achievement uniqueId=\"2\" unlocked=\"True\" /><Achievement uniqueId=\"3\" unlocked=\"False\" />", other.File("UserAchievement.xml"));
	}

	[Fact]
	public void HittingACarSlowsTheBikeToAThirdOfItsSpeedAndEndsTheRunWithoutAHit()
	{
		Run r = Run.Example(Run.ToMainMenu + "click Play\nwait 16\n");
		Assert.Contains("plays CarCrash", r.Err);
		// 0.3 × (14 − 0.4) = 4.08, shown as 4.1.
		Assert.Contains(", speed down to 4.1", r.Err);	// 30 % of the top speed of 14 m/s less the 0.4 of the default engine setting
		Assert.True((float)r.Static("Game", "maxTimeAccNoHit") > 0);
	}

	[Fact]
	public void StuntRideCountsDriftHighChairWheelieAndJumpAndShowsTheCooldowns()
	{
		// A sideways swipe is the drift. The swipe from y 200 to 600 goes up, because touches
		// count from the bottom, and is the high chair. The later weaving takes the ramps for the
		// jumps.
		Run r = Run.Example(ToStuntMenu + "click Play\nwait 1\nswipe 300 400 800 400\nwait 2\nswipe 512 200 512 600\nwait 0.5\nshow\ntilt -0.3\nwait 7\ntilt 0.4\nwait 3\ntilt 0\nwait 2\n"
			+ string.Concat(Enumerable.Repeat("tilt -0.6\nwait 0.6\ntilt 0.6\nwait 0.6\n", 12)) + "wait 15\n");
		Assert.Contains("texture: imgStuntHUD\nlabel: 15s\ntexture: imgCooldownCircle\ntexture: imgStuntHUD\nlabel: 1s", r.Screens[0]);
		Assert.Contains("label: Coin Hoarder unlocked!", r.Screens[0]);	// an achievement unlocked during the ride
		Assert.Contains("<Stunts><StuntJump amount=\"2\" /><StuntChair amount=\"1\" /><StuntWheelie amount=\"1\" /><StuntDrift amount=\"1\" /></Stunts>", r.File("UserAchievement.xml"));
	}

	[Fact]
	public void AJumpDuringAWheelieLeavesTheWheelieToEndTheBoost()
	{
		// the wheel on fire in the left lane, then the ramp in the right lane while the wheelie plays; a swipe up then is no high chair
		Run r = Run.Example(ToStuntMenu + "click Play\nwait 7\ntilt -0.3\nwait 4\ntilt 0.3\nwait 1\nswipe 512 200 512 600\ntilt 0\nwait 8\nshow\n");
		dynamic mc = r.Component("Player", "MotorcycleController");
		Assert.Equal(1, (int)r.Static("Game", "stunt_wheelie"));
		Assert.Equal(1, (int)r.Static("Game", "stunt_jump"));
		Assert.Equal(0, (int)r.Static("Game", "stunt_chair"));
		Assert.Contains("label: Distance", r.Last);	// still riding
		Assert.False((bool)mc.IsBoosting());
		// Once the boost ends the bike is back at its top speed: 14 − 0.4 = 13.6 m/s.
		Assert.Equal(13.6f, (float)mc.currentSpeed, 3);
	}

	[Fact]
	public void DriftNeedsGameModeFourAndStuntModeNeedsOne()
	{
		// Game mode 3 unlocks the high chair but not the drift, so only the upward swipe counts.
		Run r = Run.Example(ToStuntMenu + "click Play\nwait 1\nswipe 300 400 800 400\nwait 1\nswipe 512 200 512 600\nwait 1\nshow\nkey t\nshow\n", "--data", DataWithGameMode(3));
		Assert.Equal(1, (int)r.Static("Game", "stunt_chair"));
		// The clock keeps running between the two screens, so the gain is a little under 10 s.
		Assert.InRange(Number(r.Screens[1], "Time") - Number(r.Screens[0], "Time"), 9.9f, 10.0f);	// the test key T adds 10 s
		Assert.Equal(0, (int)r.Static("Game", "stunt_drift"));
		// At game mode 0 no stunt is unlocked, and the stunt mode stays locked.
		Run locked = Run.Example(Run.ToMainMenu + "click Back\nclick Stunt\nwait 0.2\nshow\n", "--data", DataWithGameMode(0));
		Assert.Contains("label: Stunt Mania Locked", locked.Last);
	}

	[Fact]
	public void SpawnsFollowTheModeAndTheUnlockedStunts()
	{
		// five seconds in, the first oil can comes with a car or a ramp, and coins or a wheel on fire
		Func<Run, string, bool> onRoad = (run, name) => run.Find(name) != null;
		Run classic = Run.Example(Run.ToMainMenu + "click Play\nwait 6\n");
		Run jumper = Run.Example(ToStuntMenu + "click Play\nwait 6\n", "--data", DataWithGameMode(1));
		Run all = Run.Example(ToStuntMenu + "click Play\nwait 6\n");
		// Classic mode never places ramps or wheels on fire, but it does place coins.
		Assert.True(onRoad(classic, "Oil_0") && !onRoad(classic, "Ramp_0") && !onRoad(classic, "WheelOnFire_0") && onRoad(classic, "Coin_0"));
		Assert.True(onRoad(jumper, "Ramp_0") && !onRoad(jumper, "WheelOnFire_0"));
		Assert.True(onRoad(all, "Ramp_0") && onRoad(all, "WheelOnFire_0"));
	}

	[Fact]
	public void PickupsBehindTheCameraAreHiddenAndPlacedAgain()
	{
		Run r = Run.Example(Run.ToMainMenu + "click Play\nwait 12.5\n");
		// The oil cans are named Oil_0 upwards. Only Oil_0 exists because the same can is placed
		// again rather than a new one made.
		dynamic[] oils = Enumerable.Range(0, 5).Select(i => r.Find("Oil_" + i)).ToArray();
		Assert.NotNull(oils[0]);			// the can placed at 5 s has passed, and was put back on the road at 10 s
		Assert.True(oils[0].transform.position.z > 0);
		Assert.True(oils.Skip(1).All(o => o == null));
		Run ended = Run.Example(Run.ToMainMenu + "click Play\nwait 30\n");
		Assert.Null(ended.Find("Oil_0"));	// the end of the ride takes them all off the road
	}

	[Fact]
	public void PauseMenuContinuesRestartsAndExitsAfterAsking()
	{
		Run r = Run.Example(Run.ToMainMenu + "click Play\nwait 2\nclick imgPause\nwait 3\nshow\nclick Continue\nwait 1\nshow\n"
			+ "click imgPause\nclick Restart\nwait 1\nshow\nclick imgPause\nclick Exit\nshow\nclick OK\nwait 0.3\nshow\n");
		Assert.Contains("button: Continue\nbutton: Restart\nbutton: Settings\nbutton: Help\nbutton: Exit", r.Screens[0]);
		Assert.Equal(4, Run.Count(r.Err.Split("plays MotorStart")[1].Split("SFX stops")[0], "plays Click"));	// one a press: pause, Continue, pause, Restart
		Assert.Equal(16.9f, Number(r.Screens[1], "Time"));	// 20 s less 2 s before and 1 s after the pause
		// Restart puts the clock back to 20 s, and 1 s has passed since.
		Assert.Equal(19.0f, Number(r.Screens[2], "Time"));
		Assert.Contains("label: Are you sure you want to exit?", r.Screens[3]);
		Assert.Contains("button: Play", r.Screens[4]);
		Assert.False((bool)r.Static("Game", "bDuringGameSession"));
	}

	[Fact]
	public void EngineSettingsChangeTheTopSpeedAndTheThemeRebuildsTheRoad()
	{
		// Slider 5 at 4 takes 2 off the top speed, and slider 6 at 0 adds 1.2 to the acceleration.
		// At their default of 2 each takes 0.4 off, which is where the 13.6 and 2.6 used elsewhere
		// come from.
		Run r = Run.Example(Run.ToMainMenu + "click Settings\nslider 5 4\nslider 6 0\nslider 4 2\nclick Back\n");
		Assert.Equal(14f - 2f, (float)r.Component("Player", "MotorcycleController").maxSpeed);
		Assert.Equal(3f + 1.2f, (float)r.Component("Player", "MotorcycleController").accel);
		Assert.NotNull(r.Find("WinterTileA_0") ?? r.Find("WinterTileB_0"));
		Assert.Null(r.Find("SpringTileA_0") ?? r.Find("SpringTileB_0"));
		Run rain = Run.Example(Run.ToMainMenu + "click Settings\nslider 4 3\nclick Back\n");
		Assert.NotNull(rain.Find("Rain"));
		// Rain dims the sun's red to 0.6 × 139/255 ≈ 0.3271.
		Assert.Equal(0.6f * 139 / 255, (float)rain.Component("Sun", "Light").color.r, 4);
	}

	[Fact]
	public void TheOtherRiderIsNamedAfterAFriendAndComesAgainTwentySecondsAfterTheLast()
	{
		Run r = Run.Example(Run.ToMainMenu + "click Play\nwait 10\nshow\n");
		string[] friends = { "Mia Lopez", "Sam Carter", "Nina Patel", "Leo Brooks", "Ivy Chen", "Omar Haddad", "Zoe Novak", "Ben Ortiz" };
		Assert.Contains(friends, f => r.Screens.Any(s => s.StartsWith("label: " + f + "\n")));
		// the rider out at 5 s is left behind at 13.5 s; the oil cans at 15 s and 20 s bring no other
		Run left = Run.Example(ToStuntMenu + "click Play\nkey t\ntilt -0.6\nwait 5\nkey t\nwait 5\nshow\nkey t\nwait 10\n");
		Assert.Contains(friends, f => left.Screens[0].StartsWith("label: " + f + "\n"));
		Assert.Null(left.Find("NPC"));
	}
}
