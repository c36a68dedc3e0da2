// Sign-in, friends, invites and sharing, through the Prime31 stand-in and the game's FacebookTaskWrapper.
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

public class FacebookTests
{
	/// <summary>
	/// Plays a classic ride and waits 30 s so the ride ends on its own, then presses OK; the
	/// Facebook button that the callers press next only appears after this.
	/// </summary>
	const string AfterTimeOver = "click Play\nwait 30\nclick OK\nwait 0.3\n";

	// a server on this machine that answers every request with an empty body
	static string EmptyServer()
	{
		// Binding to port 0 lets the system choose a free port; the probe is stopped at once so
		// the HttpListener can take that same port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		// Closing a response without writing anything answers with status 200 and an empty body;
		// the thread is a background thread, so its endless loop does not keep the test process
		// alive.
		new Thread(() => { while (true) listener.GetContext().Response.Close(); }) { IsBackground = true }.Start();
		// The URL ends in a slash, and Run passes it on as the --redirect value.
		return url;
	}

	[Fact]
	public void StartUpSendsTheSignedInAccountsIdToTheServerAndGoesOnWithoutAnAccount()
	{
		Run r = Run.Example("wait 2.5\nclick OK\nwait 0.3\nclick Show\nclick Json\nshow\n");
		Assert.Contains("Facebook user id is 100001", r.Err);
		Assert.Contains("\"Player\":{\"fb_id\":\"100001\",\"game_mode\":\"4\"", r.Last);	// the server's answer to the getter for that id
		// A null phone leaves the data file with no signed-in account, yet Touch To Start still
		// leads on to the mode buttons.
		Run none = Run.Example("wait 2.5\ntap 500 400\nshow\n", "--data", RideTests.DataWithGameMode(4, null));
		Assert.Contains("Server communication process has failed because \"No Facebook account is signed in on this phone\"", none.Err);
		Assert.Contains("button: [Classic]", none.Last);
	}

	[Fact]
	public void NeverSignedInTouchToStartAsksToSignInOnceAndOkSignsIn()
	{
		// The first tap asks the player to sign in and OK does so; the second tap reaches the
		// menu, and the flag saved in UserAchievement.xml is what the second run, reusing the same
		// save folder, relies on to skip the prompt.
		Run first = Run.Example("wait 2.5\nclick OK\nwait 0.3\ntap 500 400\nshow\nclick OK\nwait 0.3\ntap 500 400\nshow\n");
		Assert.Contains("label: Please sign in to facebook\\nin order to play for the first time.", first.Screens[0]);
		Assert.Contains("button: [Classic]", first.Screens[1]);
		Assert.Contains("FacebookSignedInOnce=\"True\"", first.File("UserAchievement.xml"));
		Run second = Run.Example("wait 2.5\ntap 500 400\nshow\n", "--save", first.Save);
		Assert.Contains("button: [Classic]", second.Last);
	}

	[Fact]
	public void InviteListsTheFriendsFiveAPageAndSendsAnAppRequest()
	{
		// The data file has eight friends, so at five a page the first page holds 5 and the second
		// holds 3; click#2 presses the second Invite button on the page, and << then goes back to
		// the first page.
		Run r = Run.Example(Run.ToMainMenu + "click Back\nclick InviteFriend\nshow\nclick >>\nshow\nclick#2 Invite\nclick <<\nshow\n");
		Assert.Equal(5, Run.Count(r.Screens[0], "button: Invite\n"));
		Assert.Contains("label: Mia\\nLopez", r.Screens[0]);
		Assert.Equal(3, Run.Count(r.Screens[1], "button: Invite\n"));
		Assert.Contains("button: <<", r.Screens[1]);
		Assert.Contains("Facebook: dialog apprequests to=100008", r.Err);	// Zoe Novak, second on the second page
		Assert.Contains("label: Mia\\nLopez", r.Screens[2]);
		// Without an account the invite list is never shown, only the retry box.
		Run none = Run.Example("wait 2.5\ntap 500 400\nclick InviteFriend\nshow\n", "--data", RideTests.DataWithGameMode(4, null));
		Assert.Contains("box: Please try again next time.", none.Last);
	}

	[Fact]
	public void SharingTheScoreUnlocksTheWebOnlyAchievementOnTheNextCheck()
	{
		// Screens[0] comes after sharing; Screens[1] comes after a second full ride, which is
		// where the achievement appears.
		Run r = Run.Example(Run.ToMainMenu + AfterTimeOver + "click Facebook\nclick OK\nwait 0.2\nshow\nclick Ride Again\nwait 45\nshow\n");
		Assert.Matches("Facebook: Alex Turner posted to the wall: \"I scored [0-9]+ points and rode [0-9]+m in TTx Revolution!\"", r.Err);
		Assert.Contains("box: Posted to Facebook.", r.Screens[0]);
		Assert.Contains("sharedToFacebookOnce=\"True\"", r.File("UserAchievement.xml"));
		Assert.Contains("label: Show Off\ntexture: medalIcon", r.Screens[1]);
	}

	[Fact]
	public void SharingWithoutAnAccountFailsAndSaysWhy()
	{
		// Even though the ride ends normally, the share flag stays False because the post failed.
		Run r = Run.Example("wait 2.5\ntap 500 400\nclick Classic\n" + AfterTimeOver + "click Facebook\nclick OK\nwait 0.2\nshow\n", "--data", RideTests.DataWithGameMode(4, null));
		Assert.Contains("box: Posting to Facebook has failed.\\nNo Facebook account is signed in on this phone", r.Last);
		Assert.Contains("sharedToFacebookOnce=\"False\"", r.File("UserAchievement.xml"));
	}

	[Fact]
	public void SharingASkinPostsIt()
	{
		Run r = Run.Example(Run.ToMainMenu + "click Custom\nclick Facebook\nclick OK\n");
		Assert.Contains("Facebook: Alex Turner posted to the wall: \"Check out my Street Classic skin in TTx Revolution!\"", r.Err);
	}

	[Fact]
	public void TestDialogAndTheFacebookTestScenes()
	{
		Run facebook = Run.Example("click Login\nclick Login\nclick Dialog\nshow\n", "MyFacebook");
		Assert.Contains("textfield: about to init\\ninit done\\nlogging in...\\nlogin succeeded.\\nposting to wall...\\n", facebook.Last);
		Assert.Contains("Facebook: Alex Turner posted to the wall: \"test\"", facebook.Err);
		Assert.Contains("Facebook: dialog oauth", facebook.Err);

		// Reusing facebook.Save keeps the login from the MyFacebook run; the result prints as the
		// Hashtable's type name, followed by its entries.
		Run tester = Run.Example("click Get Friends\nshow\n", "MyFacebookTester", "--save", facebook.Save);	// the session stays on the phone
		Assert.Contains("error = \"\"\\n, result = \"System.Collections.Hashtable\" \\ndata: ", tester.Last);
		Assert.Contains("name: Mia Lopez\\n", tester.Last);	// a friend of the data file (the order of a hashtable's keys varies)

		// the FileInspector on that phone lists only the game's own files, each there to read
		Run inspector = Run.Example("wait 2.5\nclick OK\nwait 0.3\nclick Show\nshow\nclick Test Dialog\n", "--save", facebook.Save);
		Assert.Contains("Facebook: dialog apprequests method=apprequests title=\"Come Join Us!\" message=\"Yo! Try to beat me!\"", inspector.Err);
		// Takes the lines after "button: Hide", strips the "button: " prefix from each to get a
		// file name, and checks that each name exists in the save folder.
		string[] listed = inspector.Last.Split("button: Hide\n")[1].Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
		Assert.All(listed, f => Assert.True(System.IO.File.Exists(System.IO.Path.Combine(inspector.Save, f.Substring("button: ".Length))), f));

		Run poster = Run.Example("click LOGIN\nwait 0.2\nshow\nclick LOGOUT\nclick POST\nwait 0.2\n", "ServerPosterTest");
		Assert.Contains("box: {\"up-to-date\":false,\"version\":\"2.1\"", poster.Screens[0]);
		Assert.Contains("json[\"result\"][\"Player\"][\"fb_id\"] is 100001", poster.Err);
		Assert.Contains("json[\"result\"][\"Player\"][\"game_mode\"] is 4", poster.Err);
		Assert.Contains("json[\"result\"][\"Player\"][\"bonus\"] is 500", poster.Err);
		// The second POST reports bonus as null, so each of the two bonus lines must appear in the
		// error stream.
		Assert.Contains("json[\"result\"][\"Player\"][\"bonus\"] is null", poster.Err);	// paid once
		Assert.Contains("Facebook: Alex Turner (100001) signed out", poster.Err);
		// The server answers with an empty body, which the scene reports as a server error.
		Run empty = Run.Example("click POST\nwait 0.2\n", "ServerPosterTest", "--redirect", EmptyServer());
		Assert.Contains("server has return error\n", empty.Err);
	}
}
