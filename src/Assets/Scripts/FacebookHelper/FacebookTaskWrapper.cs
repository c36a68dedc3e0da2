/*
 * Wraps Facebook sign-in, the user-id and friend-list requests, invites and wall posts, and
 * reports results through its events and a small on-screen post status. Every request that needs a
 * session goes through DoLoggedIn: a valid session runs it at once, otherwise it is queued in
 * afterLogin/afterLoginFailed and one login starts, whose FacebookManager events then run or fail
 * every queued request together. A post moves postState to POSTING, then OnPosted sets POSTED or
 * FAILED, and Update returns it to IDLE 3 seconds later. MyOnGUI draws that state and must be
 * called from some screen's OnGUI. The AchievementManager on the same GameObject receives the
 * friend list and saves after posts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacebookTaskWrapper : MonoBehaviour {
	/// <summary>
	/// Seconds a POSTED or FAILED message stays up before Update sets the state back to IDLE. The
	/// count starts in timeAcc when OnPosted runs.
	/// </summary>
	private const float SHOW_POST_STATE_INTERVAL = 3.0f;
	private const string APP_LINK = "https://ttxrevolution.pelvivik.com/";
	private const string APP_NAME = "TTx Revolution";

	/// <summary>
	/// Awake sets this to the last instance that woke. A second instance only logs an error and
	/// then takes over.
	/// </summary>
	public static FacebookTaskWrapper me;

	/// <summary>
	/// OnMeReceived fills this. The access token is also refreshed whenever a session opens.
	/// </summary>
	public static string FacebookUserId = string.Empty;
	public static string FacebookAccessToken = string.Empty;
	public static bool bUseHardcodedFacebookUserId = false;

	public delegate void OnFacebookUserIdReady();
	public delegate void OnFailed(string reason);
	public delegate void OnFriendListRequestDone();
	public delegate void OnFriendListRequestFailed(string reason);

	public event OnFacebookUserIdReady onFacebookUserIdReady;
	public event OnFailed onFailed;
	public event OnFriendListRequestDone onFriendListRequestDone;
	public event OnFriendListRequestFailed onFriendListRequestFailed;

	public GUISkin skin;

	[HideInInspector]
	public FriendProp[] allFriends = new FriendProp[0];

	private enum EPostState {
		IDLE,
		POSTING,
		POSTED,
		FAILED,
	}

	private AchievementManager am;
	private EPostState postState = EPostState.IDLE;
	private string postError = string.Empty;
	private float timeAcc;

	// what to do once signed in
	private System.Action afterLogin;
	/// <summary>
	/// Holds the failure callbacks of every request waiting on the one sign-in under way. It is
	/// cleared together with afterLogin, whichever way the sign-in ends.
	/// </summary>
	private OnFailed afterLoginFailed;

	void Awake() {
		if (me != null) {
			Debug.LogError("There must be only one instance of FacebookTaskWrapper at a time. GameObject:" + gameObject.name);
		}
		me = this;
		// An AchievementManager must sit on the same GameObject, because the friend-list, skin and
		// post code calls it directly.
		am = GetComponent<AchievementManager>();
	}

	void Update() {
		if (postState == EPostState.POSTED || postState == EPostState.FAILED) {
			timeAcc += Time.deltaTime;
			// POSTING is not timed, so it stays up until the answer comes. Only a finished post
			// fades, 3 s after OnPosted reset timeAcc.
			if (timeAcc >= SHOW_POST_STATE_INTERVAL) {
				postState = EPostState.IDLE;
			}
		}
	}

	public void initFacebook() {
		FacebookAndroid.init();
	}

	// Signs in when there is no session, then goes on
	private void DoLoggedIn(System.Action onDone, OnFailed onLoginFailed) {
		// A valid session runs the request at once and never touches the queue.
		if (FacebookAndroid.isSessionValid()) {
			onDone();
			return;
		}

		// a sign-in under way goes on for this request too
		bool pending = afterLogin != null;
		// The += combines multicast delegates. If a sign-in is already waiting, this pair rides
		// along and no second login starts, so one answer serves every caller.
		afterLogin += onDone;
		afterLoginFailed += onLoginFailed;
		if (pending) {
			return;
		}
		// These handlers are subscribed only for the first waiting request. Both outcomes remove
		// them, so they never pile up across logins.
		FacebookManager.sessionOpenedEvent += OnSessionOpened;
		FacebookManager.loginFailedEvent += OnLoginFailed;
		FacebookAndroid.login();
	}

	private void OnSessionOpened() {
		FacebookManager.sessionOpenedEvent -= OnSessionOpened;
		FacebookManager.loginFailedEvent -= OnLoginFailed;
		FacebookAccessToken = FacebookAndroid.getAccessToken();
		// The queue is copied and cleared before it runs. A callback that needs another sign-in
		// therefore queues a fresh request instead of joining the finished one.
		System.Action done = afterLogin;
		afterLogin = null;
		afterLoginFailed = null;
		if (done != null) {
			done();
		}
	}

	private void OnLoginFailed(string error) {
		FacebookManager.sessionOpenedEvent -= OnSessionOpened;
		FacebookManager.loginFailedEvent -= OnLoginFailed;
		OnFailed failed = afterLoginFailed;
		afterLogin = null;
		afterLoginFailed = null;
		if (failed != null) {
			failed(error);
		}
	}

	public void RequestUserId() {
		DoLoggedIn(delegate {
			Facebook.instance.graphRequest("me", HTTPVerb.GET, OnMeReceived);
		}, FailUserId);
	}

	private void OnMeReceived(string error, object result) {
		Hashtable ht = result as Hashtable;
		// Each of these fails the request: a graph error, an answer that is not a Hashtable, or
		// one without "id". With no error text, a fixed reason is given.
		if (error != null || ht == null || ht["id"] == null) {
			FailUserId(error ?? "no user id in the answer");
			return;
		}

		FacebookUserId = ht["id"].ToString();
		FacebookAccessToken = FacebookAndroid.getAccessToken();
		Debug.Log("Facebook user id is " + FacebookUserId);

		if (onFacebookUserIdReady != null) {
			onFacebookUserIdReady();
		}
	}

	private void FailUserId(string reason) {
		if (onFailed != null) {
			onFailed(reason);
		}
	}

	// The friends of the signed-in user; signs in again only when the player has signed in once before
	public void RequestFriendList() {
		// Without a session, the list is fetched only for a player who signed in once before (the
		// flag set by LoginToAcceptFacebookAppForTheFirstTime). Anyone else fails at once, with no
		// login dialog.
		if (!FacebookAndroid.isSessionValid() && !Game.facebookSignedInOnce) {
			FailFriendList("Not signed in to Facebook yet.");
			return;
		}

		DoLoggedIn(delegate {
			Facebook.instance.getFriends(OnFriendsReceived);
		}, FailFriendList);
	}

	private void OnFriendsReceived(string error, object result) {
		Hashtable ht = result as Hashtable;
		ArrayList data = ht != null ? ht["data"] as ArrayList : null;
		if (error != null || data == null) {
			FailFriendList(error ?? "no friend list in the answer");
			return;
		}

		List<FriendProp> friends = new List<FriendProp>();
		// Entries that are not Hashtables or have no "id" are skipped. A missing name becomes an
		// empty string.
		foreach (object o in data) {
			Hashtable f = o as Hashtable;
			if (f == null || f["id"] == null) {
				continue;
			}

			FriendProp friend = new FriendProp();
			friend.fbid = f["id"].ToString();
			friend.name = f["name"] != null ? f["name"].ToString() : string.Empty;
			friends.Add(friend);
		}

		// The same friends go into two separate arrays: allFriends here, and someFriends on the
		// AchievementManager after its list is cleared.
		allFriends = friends.ToArray();
		am.ClearFriendList();
		am.someFriends = friends.ToArray();
		Debug.Log("Facebook friend list has " + allFriends.Length + " friends");

		if (onFriendListRequestDone != null) {
			onFriendListRequestDone();
		}
	}

	private void FailFriendList(string reason) {
		Debug.Log("Friend list request failed: " + reason);
		if (onFriendListRequestFailed != null) {
			onFriendListRequestFailed(reason);
		}
	}

	public void InviteFriendId(string fbid) {
		Dictionary<string, string> options = new Dictionary<string, string>();
		options.Add("to", fbid);
		options.Add("title", "Come Join Us!");
		options.Add("message", "Can you beat my best score of " + Game.bestScore.score + " in " + APP_NAME + "?");
		FacebookAndroid.showDialog("apprequests", options);
	}

	public void PostScore() {
		string distance = string.Empty, fraction = string.Empty;
		// Passing false gives the metres without odometer padding, e.g. 123.456 gives "123".
		HUD.GetDistanceElements(Game.Distance, ref distance, ref fraction, false);
		Post("I scored " + Game.scores + " points and rode " + distance + "m in " + APP_NAME + "!");
	}

	// mode 1: show the skin; mode 0: share the achievement that unlocking the skin has just won
	public void PostSkin(int skin, int mode) {
		SkinProp skinProp = am.GetSkinProp(skin);
		if (skinProp == null) {
			return;
		}

		// Mode 0 quotes the first entry of justAchievedList. When that list is null or empty, it
		// falls back to the plain skin message, as every other mode does.
		if (mode == 0 && am.justAchievedList != null && am.justAchievedList.Count > 0) {
			AchievementProp prop = am.justAchievedList[0] as AchievementProp;
			Post("I unlocked \"" + prop.title + "\" with the " + skinProp.myname + " skin in " + APP_NAME + "!");
		}
		else {
			Post("Check out my " + skinProp.myname + " skin in " + APP_NAME + "!");
		}
	}

	private void Post(string message) {
		// POSTING shows at once, even while a sign-in runs first. A failed sign-in reaches
		// OnPosted and shows as a failed post.
		postState = EPostState.POSTING;
		timeAcc = 0;
		DoLoggedIn(delegate {
			Facebook.instance.postMessageWithLink(message, APP_LINK, APP_NAME, OnPosted);
		}, delegate(string error) {
			OnPosted(error, null);
		});
	}

	private void OnPosted(string error, object result) {
		timeAcc = 0;
		if (error != null) {
			postState = EPostState.FAILED;
			postError = error;
			return;
		}

		postState = EPostState.POSTED;
		// Only a post that went through sets the shared flag and saves through the
		// AchievementManager.
		Game.bSharedToFacebookOnce = true;
		am.SaveUserAchievement(false);
	}

	public void LoginToAcceptFacebookAppForTheFirstTime() {
		DoLoggedIn(delegate {
			// The flag is set and saved only after a successful sign-in. With the session now
			// valid, RequestFriendList does not ask again.
			Game.facebookSignedInOnce = true;
			am.SaveUserAchievement(false);
			RequestFriendList();
		}, delegate(string error) {
			Debug.Log("Signing in for the first time has failed: " + error);
		});
	}

	// The state of a post under way, over whatever screen calls it
	public void MyOnGUI() {
		if (postState == EPostState.IDLE) {
			return;
		}

		if (skin != null) {
			GUI.skin = skin;
		}
		GUI.matrix = ScreenUtils.mtxMiddleCenterScaled;
		// This is a 500x50 box from x -250 to 250, so it is centred horizontally on the origin of
		// the ScreenUtils matrix and sits 320 units below it.
		Rect r = new Rect(-250, 320, 500, 50);
		switch (postState) {
		case EPostState.POSTING:
			GUI.Box(r, "Posting to Facebook...");
			break;
		case EPostState.POSTED:
			GUI.Box(r, "Posted to Facebook.");
			break;
		case EPostState.FAILED:
			GUI.Box(r, "Posting to Facebook has failed.\n" + postError);
			break;
		}
		// Reset so that later GUI calls in the same frame draw unscaled.
		GUI.matrix = Matrix4x4.identity;
	}
}
