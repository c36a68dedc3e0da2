/*
 * Runs the leaderboard screen. RequestLeaderboard posts a form in a coroutine, parses the reply
 * into leaderboardData, fills friend_ids for the image handler and then sets bLeaderboardReady.
 * While requesting, Update animates a dots string, which OnGUI shows until the data is ready. Once
 * ready, OnGUI draws one row per record, highlights the row whose rank matches the player's own,
 * and adds a player row when the player ranks beyond the shown rows. A Back button returns to the
 * main menu and disables the component, which Start also disables, so it runs only after being
 * enabled elsewhere.
 */
using UnityEngine;
using System.Collections;

public class ScreenLeaderboard : MonoBehaviour
{
	/// <summary>
	/// Number of picture slots, shared by the listed records and the player's own picture.
	/// </summary>
	private const int MAX_DISPLAY_IMAGES = 6;
	public Texture2D bg;
	public Texture2D recordBG;
	public Texture2D myselfBG;
	public Texture2D imgTextLeaderboard;
	public GUISkin skinTimeOver;
	public GUISkin skinButton;

	public FacebookFriendImageHandler ffiHandler;

	private enum LEADERBOARD_STATE
	{
		IDLE,
		REQUESTING,
		RECEIVED_DATA,
	}

	/// <summary>
	/// Switches OnGUI between the progress text and the table; it becomes true once the request
	/// finishes, even when it failed.
	/// </summary>
	private bool bLeaderboardReady;
	private LEADERBOARD_STATE leaderState;
	private float timeAcc;
	private int numDots;
	private string sDot;
	private string content = string.Empty;
	private string[] friend_ids = new string[MAX_DISPLAY_IMAGES];

	private LeaderboardData leaderboardData;
	private Matrix4x4 mtxMiddleCenterScaledMore;
	public TextAsset textAsset;

	void Start()
	{
		// Update and OnGUI run only while the component is enabled.
		enabled = false;
		leaderboardData = new LeaderboardData ();
	}

	void OnBecomeEnabled()
	{
		timeAcc = 0.0f;
		numDots = 0;
		sDot = string.Empty;
	}

	public void RequestLeaderboard()
	{
		// Clearing readiness first makes OnGUI show the progress text for the whole request.
		bLeaderboardReady = false;
		leaderState = LEADERBOARD_STATE.REQUESTING;
		StartCoroutine(WWWRequestLeaderboard());

	}
	
	private IEnumerator WWWRequestLeaderboard()
	{
		string url = "https://leaderboard.example/games/index/2.0";
		WWWForm form = new WWWForm();
		form.AddField("api", "TRUE");
		form.AddField("me", "top10");
		form.AddField("fi", FacebookTaskWrapper.FacebookUserId);
		form.AddField("at", FacebookTaskWrapper.FacebookAccessToken);
		form.AddField("di", SystemInfo.deviceUniqueIdentifier);
		form.AddField("dt", "1");

		WWW www = new WWW(url, form);
		yield return www;

		// On error, a message box is shown and parsing is skipped, so leaderboardData keeps
		// whatever it held before.
		if (www.error != null && www.error != string.Empty)
		{
			Debug.Log("error retrieving from url \"" + url + "\" with form " + form + "\nwww.error = " + www.error);
			string messageBoxContent = MessageBox.WrapContentText(www.error);
			MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Requesting has failed", messageBoxContent);
		}
		else
		{
			// Only replies that start with "{" are logged.
			if(!string.IsNullOrEmpty(www.text) && www.text.Substring(0, 1) == "{")
			{
				Debug.Log("www.text\n" + www.text);
			}

			content = www.text;

			// Yielding on Parse makes the slot filling below wait until parsing is done.
			yield return leaderboardData.Parse(content);
		}

		bLeaderboardReady = true;

		int i;

		// With 4 records, slots 0–3 get the record ids, slot 4 gets the player's own id and slot 5
		// stays empty; with six or more records, every slot holds a record id.
		if(leaderboardData.leaderboardRecords != null)
		for (i = 0; i < MAX_DISPLAY_IMAGES; i++)
		{
			if (i < leaderboardData.leaderboardRecords.Length)
			{
				LeaderboardRecord lr = leaderboardData.leaderboardRecords[i];
				friend_ids[i] = lr.Faceboo1.id;
			}
			else if (i == leaderboardData.leaderboardRecords.Length)
			{
				// display myself
				friend_ids[i] = FacebookTaskWrapper.FacebookUserId;
			}
			else
			{
				friend_ids[i] = string.Empty;
			}
		}

		// The handler's images line up with these slot indices, which DrawFriendImage reads back.
		ffiHandler.GetFacebookImages(friend_ids);
	}

	void Update()
	{
		if (leaderState == LEADERBOARD_STATE.REQUESTING)
		{
			// The dots animate only while the request state is REQUESTING.
			timeAcc += Time.deltaTime;
			if (timeAcc >= 0.3f)
			{
				timeAcc = 0.0f;
				numDots++;
				if (numDots > 3)
				{
					numDots = 0;
				}

				switch (numDots)
				{
				case 0:
					sDot = string.Empty;
					break;
				case 1:
					sDot = ".";
					break;
				case 2:
					sDot = ". .";
					break;
				case 3:
					sDot = ". . .";
					break;
				}
			}
		}
	}

	void OnGUI()
	{
		Menu.me.DrawBlackBG();
		Menu.me.DrawCornerBanner();

		GUI.matrix = ScreenUtils.mtxMiddleCenterScaled;
		GUI.skin = skinTimeOver;

		// The background rect is centered on the matrix origin.
		Rect r = new Rect(-bg.width * 0.5f, -bg.height * 0.5f, bg.width, bg.height);
		GUI.DrawTexture(r, bg);

		GUI.DrawTexture(new Rect(15f, -270f, imgTextLeaderboard.width, imgTextLeaderboard.height), imgTextLeaderboard);

		if (!bLeaderboardReady)
		{
			r = new Rect(15.0f, -50.0f, 250.0f, 60.0f);
			GUILayout_Label(r, "Requesting", "MiddleCenter");

			// Uses the same three-area placement that puts dots on both sides of the word.
			r.x -= r.width;
			GUILayout_Label(r, sDot, "MiddleRight");

			r.x += (r.width * 2.0f);
			GUILayout_Label(r, sDot, "MiddleLeft");
		}

		// Returning here hides both the table and the Back button while the request runs.
		if (!bLeaderboardReady)
			return;

		if(leaderboardData.leaderboardRecords != null)
		{
		// Each column rect is offset from the row rect ru, and rows step down by the row height
		// plus 12.
		Rect ru = new Rect(-10.0f, -160.0f, recordBG.width, recordBG.height);
		Rect rRank = new Rect(ru.x + 5, ru.y, 30, ru.height);
		// Square picture cell, inset 2 units from the row's edges.
		Rect rFaceImage = new Rect(ru.x + 40.0f, ru.y + 2.0f, ru.height - 4.0f, ru.height - 4.0f);
		Rect rName = new Rect(ru.x + 110.0f, ru.y, 150, ru.height);
		Rect rScore = new Rect(ru.x + 240.0f, ru.y, 100, ru.height);

		GUILayout_Label(new Rect(rRank.x, rRank.y - 40.0f, 100.0f, rRank.height), "Rank", "LBHeader");
		GUILayout_Label(new Rect(rName.x, rName.y - 40.0f, 100.0f, rName.height), "Player", "LBHeader");
		GUILayout_Label(new Rect(rScore.x+30, rScore.y - 40.0f, 100.0f, rScore.height), "Score", "LBHeader");

		string s1, s2, s3;
		for (int i = 0; i < leaderboardData.leaderboardRecords.Length; i++)
		{
			LeaderboardRecord lr = leaderboardData.leaderboardRecords[i];

			if (i < leaderboardData.leaderboardRecords.Length)
			{
				s1 = (i + 1).ToString();
				s2 = GetDisplayName(lr.Faceboo1.name);
				s3 = lr.Player.score_max;
			}

			else
			{
				s1 = (i + 1).ToString();
				s2 = string.Empty;
				s3 = string.Empty;
			}

			// Compares the 1-based position text with the player's rank string, so they must match
			// exactly, for example "3".
			if (s1 == leaderboardData.playerData.Player.rank)
			{
				GUI.DrawTexture(ru, myselfBG);
			}
			else
			{
				GUI.DrawTexture(ru, recordBG);
			}

			DrawFriendImage(i, rFaceImage);
			GUILayout_Label(rRank, s1, "LBMiddleCenter");
			GUILayout_Label(rName, s2, "LBMiddleLeft");
			GUILayout_Label(rScore, s3, "LBMiddleRight");

			// Moves the text columns to the new row y; the picture rect is advanced separately to
			// keep its 2-unit inset.
			ru.y += (ru.height + 12.0f);
			rScore.y = rName.y = rRank.y = ru.y;
			rFaceImage.y += (ru.height + 12.0f);
		}

		// The rank string must hold an integer, or int.Parse throws.
		int rank = int.Parse (leaderboardData.playerData.Player.rank);
		
		// A rank of 6 or more gets an extra row below the records, using the picture slot at index
		// equal to the record count, which holds the player's id when fewer than six records
		// exist.
		if (rank > MAX_DISPLAY_IMAGES -1) {			
			s1 = leaderboardData.playerData.Player.rank;
			s2 = "Myself";
			s3 = leaderboardData.playerData.Player.score_max;

			GUI.DrawTexture (ru, myselfBG);

			DrawFriendImage (leaderboardData.leaderboardRecords.Length, rFaceImage);
			GUILayout_Label (rRank, s1, "LBMiddleCenter");
			GUILayout_Label (rName, s2, "LBMiddleLeft");
			GUILayout_Label (rScore, s3, "LBMiddleRight");
		}
		}

		GUI.skin = skinButton;
		// Centers the button horizontally using half its background width.
		if (GUI.Button(new Rect(-(skinButton.button.normal.background.width >> 1) , 300f, skinButton.button.normal.background.width, skinButton.button.normal.background.height), "Back"))
		{
			SFX.PlayOneShot(SFX.SFXType.Click);
			Menu.me.ShowMainMenu();
			// Resetting readiness makes the next showing start with the progress text.
			enabled = false;
			bLeaderboardReady = false;
		}
	}

	private void DrawFriendImage(int i, Rect imageRect)
	{
		// Slots that are out of range or have no image leave the row without a picture.
		if (i < ffiHandler.images.Length)
		{
			if (ffiHandler.images[i] != null)
			{
				if(ffiHandler.images[i].width == ffiHandler.images[i].height)
				{
					GUI.DrawTexture(imageRect, ffiHandler.images[i]);
				}
				else
				{
					// crop the texture coordinates so that the final result would still be squared
					float nx = 0.0f;
					float ny = 0.0f;
					float nw = 1.0f;
					float nh = 1.0f;

					// For a 200×100 image, nw = 0.5 and nx = 0.25, so only the central half of the
					// width is drawn.
					if(ffiHandler.images[i].width > ffiHandler.images[i].height)
					{
						// wider than high, so divide using height
						nw = (float)ffiHandler.images[i].height / (float)ffiHandler.images[i].width;
						nx = (1.0f - nw) * 0.5f;

					}
					else
					{
						// divide using width

						nh = (float)ffiHandler.images[i].width / (float)ffiHandler.images[i].height;
						ny = (1.0f - nh) * 0.5f;

					}

					GUI.DrawTextureWithTexCoords(imageRect, ffiHandler.images[i], new Rect(nx, ny, nw, nh));
				}
			}
		}
	}

	private void GUILayout_Label(Rect r, string s, string style)
	{
		GUILayout.BeginArea(r);
		GUILayout.Label(s, style);
		GUILayout.EndArea();
	}

	/// <summary>
	/// Splits the name at its first space into two lines. A name with no space gets a trailing
	/// newline, so it still takes two lines. When max_characters is positive, each part longer than
	/// that is cut and "..." is added, so "Abcdef Gh" with 3 gives "Abc...\nGh".
	/// </summary>
	public static string GetDisplayName(string s, int max_characters = 0)
	{
		int index_space = s.IndexOf(" ");

		if (index_space == -1)
		{
			return s + "\n";
		}

		string first_name = s.Substring(0, index_space);
		// Everything after the first space, including any further spaces, goes on the second line.
		string lastname = s.Substring(index_space + 1, s.Length - index_space - 1);

		if (max_characters > 0)
		{
			if (first_name.Length > max_characters)
			{
				first_name = first_name.Substring(0, max_characters) + "...";
			}

			if (lastname.Length > max_characters)
			{
				lastname = lastname.Substring(0, max_characters) + "...";
			}
		}

		s = first_name + "\n" + lastname;

		return s;
	}
}
