// The screens of the game scene, reached by commands as a player reaches them.
using System.Linq;
using System.Reflection;
using Xunit;

public class ScreenTests
{
	[Fact]
	public void LoadingLeadsThroughUpdatingToTouchToStartAndTheMainMenu()
	{
		// The first show comes after a single frame and the second after the wait, so the two
		// screens capture the loading label and then the updating label in that order.
		Run r = Run.Example("frames 1\nshow\nwait 1.05\nshow\n" + Run.ToMainMenu + "show\n");
		Assert.Contains("label: Loading", r.Screens[0]);
		Assert.Contains("label: Updating", r.Screens[1]);
		// Substring(8) strips the eight characters of "button: ", and Assert.Equal compares the
		// sequences in order, so the main menu must list exactly these buttons in this order.
		Assert.Equal(new[] { "Play", "Custom", "Achievements", "Leaderboard", "Settings", "Help", "Back" },
			r.Last.Split('\n').Where(l => l.StartsWith("button: ")).Select(l => l.Substring(8)));
	}
}

public class ScreenWorkTests
{
	[Fact]
	public void CustomizeUnlocksASkinForItsPriceWarnsWhenPoorAndUsesAnUnlockedSkin()
	{
		// The first pass buys MotorSkin02 and dismisses the result; the second pass reopens the
		// same skin, which is now owned; the last click tries MotorSkin06, which needs more coins
		// than the remaining 300.
		Run r = Run.Example(Run.ToMainMenu + "click Custom\nclick MotorSkin02\nclick OK\nwait 0.3\nclick Cancel\nwait 0.3\nshow\n"
			+ "click MotorSkin02\nclick OK\nwait 0.3\nshow\nclick MotorSkin06\nshow\n");
		Assert.Contains("label: Balance: 300 coins", r.Screens[0]);	// the bonus of 500 less the 200 of Desert Storm
		// After the purchase the MotorSkin02 button must no longer carry the lock texture.
		Assert.DoesNotContain("button: [MotorSkin02]\ntexture: imgLock", r.Screens[0]);
		Assert.Contains("label: Desert Storm", r.Screens[1]);
		// An owned skin shows the use texture instead of a price.
		Assert.Contains("button: [MotorSkin02]\ntexture: imgUse", r.Screens[1]);
		Assert.Contains("label: You don't have enough coins!", r.Screens[2]);
		// The saved coin count matches the 300 balance shown on screen, and the selection is
		// stored as array index 1.
		Assert.Contains("<Coins amount=\"300\" /><SelectedSkin arrayindex=\"1\" />", r.File("UserAchievement.xml"));
		Assert.Contains("<Skin uniqueId=\"2\" unlocked=\"True\" />", r.File("UserAchievement.xml"));
		// Component returns a dynamic value, so the cast gives Assert.Equal a static string
		// overload to bind to.
		Assert.Equal("SkinLo2", (string)r.Component("Model", "SkinnedMeshRenderer").sharedMaterial.name);	// the bike that rides
	}

	[Fact]
	public void CustomizeTurnsTheModelAndScrollsTheListUnderTheFinger()
	{
		// a touch is counted from the bottom of the screen, the model area and the list from the top
		Run r = Run.Example(Run.ToMainMenu + "click Custom\nswipe 100 700 400 700\nswipe 600 650 600 750\nwait 0.3\n");
		object list = r.Component("Game", "ScrollingList");
		Assert.NotEqual(0f, (float)r.Find("SkinModel").transform.eulerAngles.y);
		// scrollTargetY is private, so it is read through reflection; any positive value shows
		// that the vertical swipe moved the list.
		Assert.True((float)list.GetType().GetField("scrollTargetY", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list) > 0);
	}

	[Fact]
	public void AchievementsListTheCatalogueWithAMedalOnceUnlocked()
	{
		Run r = Run.Example(Run.ToMainMenu + "click Custom\nclick MotorSkin02\nclick OK\nwait 0.3\nclick Cancel\nwait 0.3\nclick Main Menu\nclick Achievements\nshow\n");
		// The catalogue has 13 boxes and 12 of them still show a lock, so exactly one achievement
		// is unlocked after buying a single skin.
		Assert.Equal(13, Run.Count(r.Last, "box:"));
		Assert.Contains("texture: medalIcon\nlabel: Collector\nlabel: Unlock 2 skins", r.Last);
		Assert.Equal(12, Run.Count(r.Last, "texture: lockIcon"));
	}

	[Fact]
	public void HelpTurnsItsPageAndGoesBack()
	{
		Run r = Run.Example(Run.ToMainMenu + "click Help\nshow\nclick HelpNext\nshow\nclick HelpPrev\nclick Back\nshow\n");
		// Each help page shows a different image and only the button that leads away from it.
		Assert.Contains("texture: imgHowToPlay\nbutton: [HelpNext]", r.Screens[0]);
		Assert.Contains("texture: imgHowToPlay2\nbutton: [HelpPrev]", r.Screens[1]);
		// After HelpPrev and Back, the main menu's Play button is visible again.
		Assert.Contains("button: Play", r.Screens[2]);
	}

	[Fact]
	public void SettingsAreSavedWhenChangedAndReadBackByTheNextRun()
	{
		// Two sliders are changed and the screen is left with Back, so the save must already be
		// written by the time of the next assertion.
		Run first = Run.Example(Run.ToMainMenu + "click Settings\nslider 1 0.2\nslider 3 0\nclick Back\n");
		Assert.Contains("<Settings bgmVolume=\"0.2\" sfxVolume=\"0.5\" cameraView=\"0\"", first.File("UserAchievement.xml"));
		Run second = Run.Example(Run.ToMainMenu + "click Settings\nshow\n", "--save", first.Save);
		// The first three slider values equal the bgmVolume, sfxVolume and cameraView that the
		// first run saved, which shows the second run loaded them from the folder passed with
		// --save.
		Assert.Equal(new[] { "0.2", "0.5", "0", "0", "2", "2" }, second.Last.Split('\n').Where(l => l.StartsWith("slider: ")).Select(l => l.Substring(8)));
	}

	[Fact]
	public void ASecondRunFindsTheAppVersionAndTheSavedState()
	{
		Run first = Run.Example(Run.ToMainMenu);
		// The first run reports a new version and writes 2.0 to AppVersion.txt; the second run
		// reads that file and reports no new version.
		Assert.Contains("bNewVersion = True", first.Err);
		Assert.Equal("2.0", first.File("AppVersion.txt"));
		// The second run walks its own way to the Custom screen instead of using ToMainMenu.
		Run second = Run.Example("wait 2.5\ntap 500 400\nclick Classic\nclick Custom\nshow\n", "--save", first.Save);
		Assert.Contains("bNewVersion = False", second.Err);
		Assert.Contains("label: Balance: 500 coins", second.Last);
		// The balance stays at 500 and no congratulation appears, so the start-up bonus is not
		// paid a second time.
		Assert.DoesNotContain("Congratulation", second.Out);
	}

	[Fact]
	public void FileInspectorListsTheSaveFolderShowsFilesGameVariablesAndMakesRich()
	{
		// The screens are taken in order: the refreshed folder listing, the contents of
		// UserAchievement.xml, the game variables, and the game variables again after Be Rich.
		Run r = Run.Example("wait 2.5\nclick OK\nwait 0.3\nclick Show\nclick Refresh\nshow\nclick UserAchievement.xml\nshow\nclick Back\nclick Game Var\nshow\nclick Back\nclick Be Rich\nclick Game Var\nshow\nclick Back\nclick Hide\nshow\n");
		foreach (string file in new[] { "AchievementTemplate.xml", "AppVersion.txt", "UserAchievement.xml" })
			Assert.Contains("button: " + file + "\n", r.Screens[0]);
		// The doubled backslash puts a literal backslash-n into the expected text, matching how
		// show writes line breaks inside a label.
		Assert.Contains("<Lifetime>\\n<Coins amount=\"500\" />", r.Screens[1]);
		Assert.Contains("lifetime coin: 500\\n", r.Screens[2]);
		// Be Rich adds 1,000,000 to the 500 bonus, which gives 1000500.
		Assert.Contains("lifetime coin: 1000500\\n", r.Screens[3]);
		// Once the inspector is hidden, the Show button is the last line of the screen.
		Assert.EndsWith("button: Show\n", r.Last);
		Assert.DoesNotContain("box:", r.Last);	// hidden, it covers nothing
	}
}
