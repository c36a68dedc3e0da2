/*
 * Shows the end-of-run results panel and reveals its parts one after another. OnTimeOver sets
 * counters that count score, distance and coins up from zero and rewinds the fade counters. Update
 * advances the state each time the current counter's Update returns true. OnGUI draws every
 * element whose state has been reached, using each counter's current value as text or alpha.
 * Buttons hand control back to Menu, or ask through MessageBox before posting the score with
 * FacebookTaskWrapper.
 */
using UnityEngine;

public class TimeOver : MonoBehaviour {
	/// <summary>
	/// Order matters: OnGUI tests state with &gt;=, so an element stays drawn in every state after
	/// the one that reveals it.
	/// </summary>
	enum STATE {RUNNING_SCORE, RUNNING_DISTANCE, RUNNING_COINS, ACHEIVEMENT_HEADER, ACHIEVEMENT_1, ACHIEVEMENT_2, ACHIEVEMENT_3, FACEBOOK_ICON, OTHER_BUTTONS, DONE}
	
	public GUISkin	mySkin;
	public GUISkin	buttonSkin;
	public Texture2D blackBG;
	public Texture2D bg;
	public Texture2D imgTextTimeOver;
	public Texture2D medalIcon;
	

	int 	halfScreenWidth, halfScreenHeight;	// HALF screen width and height because most uses it to calculate
	float	myRatio;		//	use for calculate strange IphoneMatrix
	Matrix4x4 guiMatrix;
	
	Rect rect;
	Menu 		menu;
	AchievementManager 	am;
	FacebookTaskWrapper	fb;
	MessageBox messageBox;
	STATE state = STATE.RUNNING_SCORE;
	
	RunningNumber runningScores, runningDistance, runningCoins;
	RunningNumber	runningAlpha_Header, runningAlpha_0, runningAlpha_1, runningAlpha_2, runningAlpha_Facebook, runningAlpha_Buttons;

	string strMeters = string.Empty, strMilliMeters = string.Empty;
	
	// Use this for initialization
	void Start () {
	
		halfScreenWidth = Screen.width >> 1;
		halfScreenHeight = Screen.height >> 1;
		// Scale against a 768-pixel-tall layout; a 1536-pixel-high screen gives 2.0, a 384-pixel
		// one 0.5.
		myRatio = Screen.height / 768.0f;
		// Puts the GUI origin at screen centre and scales uniformly, so the rects below are
		// offsets from the centre in 768-high units.
		guiMatrix = Matrix4x4.TRS(new Vector3(halfScreenWidth, halfScreenHeight, 0), Quaternion.identity, new Vector3(myRatio, myRatio, 1));
	
		rect = new Rect(-bg.width*0.5f, -bg.height*0.5f, bg.width, bg.height);
	
		menu = GetComponent<Menu>();
		am = GetComponent<AchievementManager>();
		fb = GetComponent<FacebookTaskWrapper>();
		messageBox = GetComponent<MessageBox>();
	}
	
	// Update is called once per frame
	void Update () {
		// OnTimeOver must run first, since it creates the counters this switch advances.
		switch (state)
		{
		case STATE.RUNNING_SCORE:
			if (runningScores.Update())
				state = STATE.RUNNING_DISTANCE;
			break;
		case STATE.RUNNING_DISTANCE:
			if (runningDistance.Update())
				state = STATE.RUNNING_COINS;
			break;
		case STATE.RUNNING_COINS:
			if (runningCoins.Update())
			{
				// With no freshly earned achievements, the header and all three achievement states
				// are skipped.
				if (am.justAchievedList.Count > 0)
					state = STATE.ACHEIVEMENT_HEADER;
				else
					state = STATE.FACEBOOK_ICON;
			}
			break;
		case STATE.ACHEIVEMENT_HEADER:
			if (runningAlpha_Header.Update())
				state = STATE.ACHIEVEMENT_1;
			break;
		case STATE.ACHIEVEMENT_1:
			// Each slot waits for its own fade, even when fewer than three achievements were
			// earned.
			if (runningAlpha_0.Update())	state = STATE.ACHIEVEMENT_2;
			break;
		case STATE.ACHIEVEMENT_2:
			if (runningAlpha_1.Update())	state = STATE.ACHIEVEMENT_3;
			break;
		case STATE.ACHIEVEMENT_3:
			if (runningAlpha_2.Update())	state = STATE.FACEBOOK_ICON;
			break;
		case STATE.FACEBOOK_ICON:
			if (runningAlpha_Facebook.Update())	state = STATE.OTHER_BUTTONS;
			break;
		case STATE.OTHER_BUTTONS:
			// DONE has no case, so Update does nothing more until OnTimeOver resets the state.
			if (runningAlpha_Buttons.Update())	state = STATE.DONE;
			break;
		}
	}
	
	/// <summary>
	/// Can be called for every run: counters are created once and reused, then rewound.
	/// </summary>
	public void OnTimeOver()
	{
		state = STATE.RUNNING_SCORE;
		
		if (runningScores == null)
		{
			// Number counters start at 0, run at speed 2 and end on this run's totals from Game.
			runningScores = new RunningNumber(0, 0, 1);
			runningScores.speed = 2.0f;
		}
		runningScores.startNumber = 0;
		runningScores.endNumber = Game.scores;
		runningScores.StartRunning();
		
		if (runningDistance == null)
		{
			runningDistance = new RunningNumber(0, 0, 1);
			runningDistance.speed = 2.0f;
		}
		runningDistance.startNumber = 0;
		// Distance is floored so the counter ends on whole meters.
		runningDistance.endNumber = Mathf.Floor(Game.Distance);
		runningDistance.StartRunning();
		
		if (runningCoins == null)
		{
			runningCoins = new RunningNumber(0, 0, 1);
			runningCoins.speed = 2.0f;
		}
		runningCoins.startNumber = 0;
		runningCoins.endNumber = Game.coinsPicked;
		runningCoins.StartRunning();
		
		// Fade counters go from 0 to 1 and act as alpha; they are rewound with Reset, not
		// StartRunning.
		if (runningAlpha_Header == null)		runningAlpha_Header = new RunningNumber(0,1,4);
		if (runningAlpha_0 == null)				runningAlpha_0 = new RunningNumber(0,1,4);
		if (runningAlpha_1 == null)				runningAlpha_1 = new RunningNumber(0,1,4);
		if (runningAlpha_2 == null)				runningAlpha_2 = new RunningNumber(0,1,4);
		if (runningAlpha_Facebook == null)		runningAlpha_Facebook = new RunningNumber(0,1,4);
		if (runningAlpha_Buttons == null)		runningAlpha_Buttons = new RunningNumber(0,1,4);
		
		runningAlpha_Header.Reset();
		runningAlpha_0.Reset();
		runningAlpha_1.Reset();
		runningAlpha_2.Reset();
		runningAlpha_Facebook.Reset();
		runningAlpha_Buttons.Reset();
	}

	public void OnGUI () {
		GUI.depth = 3;

		Menu.me.DrawBlackBG();
		Menu.me.DrawCornerBanner();
		
		//	Mod Image to fit
		GUI.color = new Color(1,1,1,1);
		GUI.matrix = guiMatrix;
		
		//========================================
		//	Use GUI
		GUI.skin = mySkin;
		// Rebuilt each frame because the rows below overwrite rect's fields; the -10 lifts the
		// panel slightly.
		rect = new Rect(-bg.width*0.5f, -bg.height*0.5f - 10, bg.width, bg.height);
		GUI.DrawTexture(rect, bg);

		GUI.DrawTexture(new Rect(-90, -260, imgTextTimeOver.width, imgTextTimeOver.height), imgTextTimeOver);
		
		// Always true, since RUNNING_SCORE is the first state, so the score row shows from the
		// start.
		if (state >= STATE.RUNNING_SCORE)
		{
			// Width 200 and height 80 set here carry over to the distance and coins rows, which
			// change only x and y.
			rect.x = -10;		rect.y = -176;		rect.width = 200;		rect.height = 80;
			GUI.Label(rect, "Score ");
			rect.x = 200;
			GUI.Label(rect, (int)Mathf.Floor(runningScores.current) + " pts");
		}
		
		if (state >= STATE.RUNNING_DISTANCE)
		{
			// Only the meters part is shown.
			HUD.GetDistanceElements(runningDistance.current, ref strMeters, ref strMilliMeters, false);
			rect.x = -10;		rect.y = -114;
			GUI.Label(rect, "Distance ");
			rect.x = 200;
			GUI.Label(rect, strMeters + "m");
		}
		
		if (state >= STATE.RUNNING_COINS)
		{
			rect.x = -10;		rect.y = -50;
			GUI.Label(rect, "Coins ");
			rect.x = 200;
			GUI.Label(rect, (int)Mathf.Floor(runningCoins.current) + "");
		}

		if (am.justAchievedList.Count > 0)
		{
			if (state >= STATE.ACHEIVEMENT_HEADER)
			{
				GUI.color = new Color(1,1,1,runningAlpha_Header.current);
				rect.x = -80;		rect.y = 10;	rect.width = 500;
				GUI.Label(rect, "Achievement Unlocked");
			}
			
				// Shows at most the last three entries: with 5 entries startIdx is 2, so entries
				// 2, 3 and 4 fill slots 0, 1 and 2.
				int startIdx = 0;
				if (am.justAchievedList.Count > 3)
					startIdx = am.justAchievedList.Count - 3;
				
				int j = 0;
				for (int i = startIdx; i < am.justAchievedList.Count; ++i)
				{
					// Slot j appears once state reaches ACHIEVEMENT_1 plus j, faded by that slot's
					// own alpha counter.
					if ((j == 0	&& state >= STATE.ACHIEVEMENT_1)	||
						(j == 1	&& state >= STATE.ACHIEVEMENT_2)	||
						(j == 2	&& state >= STATE.ACHIEVEMENT_3)
						)
					{
						if (j == 0)			GUI.color = new Color(1,1,1,runningAlpha_0.current);
						else if (j == 1)	GUI.color = new Color(1,1,1,runningAlpha_1.current);
						else if (j == 2)	GUI.color = new Color(1,1,1,runningAlpha_2.current);
						
						// Size is set again on each pass because the medal step below leaves width
						// at 48.
						rect.width = 500;		rect.height = 48;
						rect.x = 0;
						// Rows are 48 apart, so y is 70, 118 and 166 for slots 0 to 2.
						rect.y = 70 + j * rect.height;
						GUILayout.BeginArea(rect);
						GUILayout.Label((am.justAchievedList[i] as AchievementProp).title, "Small");
						GUILayout.EndArea();
						
						rect.width = 48;		rect.height = 48;
						// The medal sits just left of the title, at x = -48 on the same row.
						rect.x = 0 - rect.width;
						GUI.DrawTexture(rect, medalIcon);
					}
					++j;
				}
		}
		
		
		if (state >= STATE.FACEBOOK_ICON)
		{
			GUI.color = new Color(1,1,1,runningAlpha_Facebook.current);
			rect.x = 0;		rect.y = 85 + 128;		rect.width = 400;		rect.height = 80;
			GUILayout.BeginArea(rect);
			GUILayout.Label("Share my score:", "Small");
			GUILayout.EndArea();
		}
		
			
		
		//		=======================================
		//	Use buttonSkin
		GUI.skin = buttonSkin;
		
		if (state >= STATE.FACEBOOK_ICON)
		{	
			GUI.color = new Color(1,1,1,runningAlpha_Facebook.current);
			// The button area takes the size of the Facebook style's background texture.
			Texture2D tex = buttonSkin.GetStyle("Facebook").normal.background;
			rect.x = 220;		rect.y = 82 + 128;		rect.width = tex.width; rect.height = tex.height;
			GUILayout.BeginArea(rect);
			if (GUILayout.Button(string.Empty, "Facebook"))
			{
				SFX.PlayOneShot(SFX.SFXType.Click);
				// OK posts the score through FacebookTaskWrapper; Cancel does nothing.
				messageBox.Show(MessageBox.MSGTYPE.OK_CANCEL, "Facebook", "Do you want to share your score?", myOnClickOK, myOnClickCancel);

			}
			GUILayout.EndArea();
		}
		
		if (state >= STATE.OTHER_BUTTONS)
		{
			GUI.color = new Color(1,1,1,runningAlpha_Buttons.current);
			
			//==============================================
			//	Main Menu Button
			rect.x = -bg.width*0.5f;		rect.y = 290;		rect.width = buttonSkin.button.normal.background.width;		rect.height = buttonSkin.button.normal.background.height;
			if (GUI.Button(rect, "Back Menu"))
			{
				SFX.PlayOneShot(SFX.SFXType.Click);
				menu.ShowMainMenu();
				// Disabling this component stops its Update and OnGUI until it is enabled again.
				enabled = false;
			}
			
			//==============================================
			//	Ride Again Button
			rect.x = -rect.width*0.5f;
			// Ride Again reuses the same rect, centred horizontally at x = -width/2.
			if (GUI.Button(rect, "Ride Again"))
			{
				SFX.PlayOneShot(SFX.SFXType.Click);
				menu.StartNewGame();
				enabled = false;
			}
		}
		
		//	Back to normal by drawing FaceBook
		GUI.matrix = Matrix4x4.identity;
		// Drawn after the identity matrix is restored, so FacebookTaskWrapper's GUI uses raw
		// screen pixels.
		fb.MyOnGUI();
	}
	
	void myOnClickOK()
	{
		fb.PostScore();
	}
	
	void myOnClickCancel()
	{
	}
}
