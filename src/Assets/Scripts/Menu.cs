/*
 * Runs the game's front-end as a state machine keyed on the menu field. Update walks the startup
 * states in order (Facebook logout, waiting on the server, achievement init, saving server data,
 * touch to start), and OnGUI draws whichever screen the current state selects and reacts to its
 * buttons. The Show* methods change the state and also switch the sibling screen components and
 * camera groups, so screen changes should go through them. Update stays in SERVER_COMMUCATION
 * until BeenToldThatUpdateHasComplete moves it on. Message box answers come back through
 * OnClickOK, which acts on the state that is current at the time.
 */
using UnityEngine;

public class Menu : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake to the most recently woken instance; a second instance logs an error but still
	/// replaces it.
	/// </summary>
	public static Menu me;

	/// <summary>
	/// Toggled as a group by ShowGameCameras; a null array is skipped.
	/// </summary>
	public GameObject[] gameCameras;
	public GameObject[] menuCameras;
	public Texture2D cornerBanner,blackBG,blackSolid,bottomStrip;
	public Texture2D bgTouchToStart;
	public Texture2D imgPause,imgHowToPlay,imgHowToPlay2,imgModeButtons;
	
	public GUISkin mySkin,mainMenuSkin,skinLoading,skinHowToPlay,skinBlackButton,skinSettings,skinChooseMode,skinFileInspector;
	
	protected ScreenCustom screenCustom = null;
	protected HUD hud = null;
	protected TimeOver timeOver = null;
	protected Achievement achievement = null;
	protected MessageBox messageBox = null;
	protected ScreenSettings screenSettings = null;
	protected ScreenLeaderboard screenLeaderboard = null;
	protected ScreenInviteFriend screenInviteFriend = null;
	
	protected enum MENU
	{
		MAKE_SURE_TO_LOGOUT_FROM_FACEBOOK=0,
		SERVER_COMMUCATION,
		INIT_ACHIEVEMENT,
		SAVE_SERVER_UPDATE_IF_EXISTS,
		TOUCH_TO_START,
		CHOOSE_MODE_XXX,
		MAIN_MENU,
		INGAME_HUD,
		INGAME_MENU,
		CUSTOMIZATION,
		TIMEOVER,
		SETTINGS,
		ACHIEVEMENT,
		HELP,
		LEADERBOARD,
	};
	
	/// <summary>
	/// Starting state, so the first Update performs the Facebook logout before anything else.
	/// </summary>
	protected MENU menu = MENU.MAKE_SURE_TO_LOGOUT_FROM_FACEBOOK;
	/// <summary>
	/// Screen that Settings and Help return to: MAIN_MENU goes back to the main menu, and any other
	/// value goes to the in-game menu.
	/// </summary>
	protected MENU previousMenu = MENU.MAIN_MENU;
	
	/// <summary>
	/// Shared by two states: it paces the loading dots and drives the blink of the "Touch To Start"
	/// label.
	/// </summary>
	protected float timeAcc	= 0;
	protected int numDots = 0;
	protected string sDot = string.Empty;
	
	protected Rect fullscreenRect;
	protected bool showGUIFPS = false;
	protected GuiFPS guiFPS = null;
	
	protected FacebookTaskWrapper fb;
	
	/// <summary>
	/// Last frame's message box visibility, so the tap that closes a box is not also read as "touch
	/// to start".
	/// </summary>
	protected bool wasShowingMessageBox = false;
	
	public AudioSource soundBGMSource, soundFXSource;
	public IngameMessage ingameMessage = new IngameMessage();
	protected bool bShowDebugServerData = false;
	/// <summary>
	/// Lets the player past the first-time Facebook sign-in gate once a login attempt has failed.
	/// </summary>
	protected bool bLoginToFacebookHasFailed = false;
	/// <summary>
	/// Help page index, which only takes the values 0 and 1.
	/// </summary>
	private int howToPlayPage = 0;
	
	// Use this for initialization
	void Awake () 
	{
		if(me != null)
		{
			Debug.LogError("There must be only one instance of Menu class at a time. GameObject:" + gameObject.name);
		}
		
		me = this;
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// The menu cameras start hidden; only the customization screen turns them on.
		ShowMenuCamera(false);
		
		screenCustom = gameObject.GetComponent<ScreenCustom>();
		
		hud = gameObject.GetComponent<HUD>();
		// menu still holds its starting value here, so in Awake this check and the two that follow
		// always disable the HUD, TimeOver and Achievement components.
		if(menu != MENU.INGAME_HUD)
		{
			hud.enabled = false;
		}
		
		timeOver = gameObject.GetComponent<TimeOver>();
		if(menu != MENU.TIMEOVER)
		{
			timeOver.enabled = false;
		}
		
		
		achievement = gameObject.GetComponent<Achievement>();
		if(menu != MENU.ACHIEVEMENT)
		{
			achievement.enabled = false;
		}
		
		messageBox = gameObject.GetComponent<MessageBox>();
		messageBox.Hide();
		
		// Created with new rather than fetched as a component, so OnGUI draws it by calling
		// MyOnGUI itself.
		screenSettings = new ScreenSettings();
		screenSettings.Init();
		
		screenLeaderboard = GetComponent<ScreenLeaderboard>();

		screenInviteFriend = GetComponent<ScreenInviteFriend>();
		
		guiFPS = GetComponent<GuiFPS>();
		
		BGM.PlayBGM(true);
		
		fullscreenRect = new Rect(0,0, Screen.width, Screen.height);
		
		fb = GetComponent<FacebookTaskWrapper>();
		
		// The handler removes itself after the first failure, so only one failure is recorded.
		FacebookManager.loginFailedEvent += myLoginFailed;
	}

	private void myLoginFailed(string error)
	{
		bLoginToFacebookHasFailed = true;
		FacebookManager.loginFailedEvent -= myLoginFailed;
	}
	
	void Start()
	{
		ServerManager.RetrieveGameSettingsInfo();
	}
	
	public void BeenToldThatUpdateHasComplete()
	{
		menu = MENU.INIT_ACHIEVEMENT;
	}
	
	// Update is called once per frame
	void Update () 
	{
		switch(menu)
		{
		case MENU.MAKE_SURE_TO_LOGOUT_FROM_FACEBOOK:
			// Runs for one frame only, then hands over to the server wait state.
			FacebookAndroid.logout();
			menu = MENU.SERVER_COMMUCATION;
		break;
		
		case MENU.SERVER_COMMUCATION:
			timeAcc += Time.deltaTime;
			// Every 0.3 s numDots steps 0→1→2→3→0, giving four dot strings and a full cycle of 1.2
			// s.
			if(timeAcc >= 0.3f)
			{
				timeAcc = 0;
				numDots++;
				if(numDots > 3)
					numDots = 0;
				
				switch(numDots)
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
		break;
		
		case MENU.INIT_ACHIEVEMENT:
			GetComponent<AchievementManager>().InitAchievement();
			menu = MENU.SAVE_SERVER_UPDATE_IF_EXISTS;
		break;
		
		case MENU.SAVE_SERVER_UPDATE_IF_EXISTS:
			// Remapping and saving happen only when the server data is not up to date; the friend
			// list request below happens either way.
			if(!ServerData.bUpToDate)
			{
				AchievementManager achMan = GetComponent<AchievementManager>();
				
				achMan.RemapFromAchievementAttrToAchievementProp(ref ServerData.allAchievements);
				achMan.RemapFromSkinAttrToSkinProp(ref ServerData.allSkins);
				achMan.RemapFromMsgAttrToGameMessageProp(ref ServerData.allMessages);
				
				Game.AddBonusCoins();
				
				achMan.SaveToAchievementTemplateFile();
				achMan.SaveUserAchievement(false);
			}
			
			fb.RequestFriendList();
			menu = MENU.TOUCH_TO_START;
		break;
		
		case MENU.TOUCH_TO_START:
			timeAcc += Time.deltaTime;
			// Wraps timeAcc into the range 0–1, for example 2.3 becomes 0.3. OnGUI shows the label
			// only above 0.4, so it is visible for about 60% of each second.
			if(timeAcc > 1)
			{
				while(timeAcc > 1)
				timeAcc--;
			}
			
			if(wasShowingMessageBox == false)
			{
				if ( Input.touchCount>0 ||  Input.GetMouseButtonUp(0) )
				{
					// Without any of these conditions the tap opens a sign-in prompt; its OK leads
					// to OnClickOK, which starts the Facebook login.
					if(Game.facebookSignedInOnce || Application.isEditor || FacebookAndroid.isSessionValid() || bLoginToFacebookHasFailed)
					{
						SFX.PlayOneShot(SFX.SFXType.Click);
						ShowChooseMode();
					}
					else
					{
						messageBox.Show(MessageBox.MSGTYPE.OK,"App Request","Please sign in to facebook\nin order to play for the first time.",OnClickOK,OnClickCancel);
					}
				}
			}
		break;
		
		}
		
		// Runs on every frame whatever the state, and must run before its showing flag is copied
		// for the next frame.
		MessageBox.me.ManualUpdate();
		wasShowingMessageBox = MessageBox.showing;
	}
	
	/// <summary>
	/// The customization screen uses the menu cameras in place of the game cameras.
	/// </summary>
	void ShowCustomScreen()
	{
		menu = MENU.CUSTOMIZATION;
		screenCustom.enabled = true;
		ShowMenuCamera(true);
		ShowGameCameras(false);
	}
	
	/// <summary>
	/// Turns off every overlay component that could be open, including FileInspector, and brings
	/// back the game cameras.
	/// </summary>
	public void ShowMainMenu()
	{
		menu = MENU.MAIN_MENU;
		screenCustom.enabled = false;
		achievement.enabled = false;
		ShowMenuCamera(false);
		ShowGameCameras (true);
		hud.enabled = false;
		
		GetComponent<FileInspector>().enabled = false;
	}
	
	public void ShowChooseMode()
	{
		menu = MENU.CHOOSE_MODE_XXX;
		screenCustom.enabled = false;
		achievement.enabled = false;
		ShowMenuCamera(false);
		ShowGameCameras (true);
		hud.enabled = false;
	}
	
	/// <summary>
	/// Pauses the game before the HUD is hidden; ContinueGame and Restart are the ways back into
	/// play.
	/// </summary>
	public void ShowIngameMenu()
	{
		Game.PauseGame();
		menu = MENU.INGAME_MENU;
		hud.enabled = false;
	}
	
	/// <summary>
	/// TimeOver draws its own screen, which is why OnGUI draws nothing in this state.
	/// </summary>
	public void ShowTimeOver()
	{
		menu = MENU.TIMEOVER;
		timeOver.enabled = true;
		timeOver.OnTimeOver();
		hud.enabled = false;
	}
	
	public void ShowAchievement()
	{
		menu = MENU.ACHIEVEMENT;
		achievement.enabled = true;
	}
	
	public void ShowLeaderboard()
	{
		menu = MENU.LEADERBOARD;
		screenLeaderboard.enabled = true;
		screenLeaderboard.RequestLeaderboard();
	}
	
	/// <summary>
	/// Opens an overlay without changing menu; while it is enabled OnGUI disables the controls of
	/// the screen underneath.
	/// </summary>
	public void ShowInviteFriend()
	{
		screenInviteFriend.enabled = true;
		screenInviteFriend.Init();
	}
	
	public void StartNewGame()
	{
		Game.StartGame ();
		menu = MENU.INGAME_HUD;
		hud.enabled = true;
		SFX.PlayOneShot(SFX.SFXType.MotorStart);
	}
	
	public void ContinueGame()
	{
		Game.ContinueGame ();
		
		menu = MENU.INGAME_HUD;
		hud.enabled = true;
	}
	
	public void DrawCornerBanner()
	{
		// Leaves GUI.matrix scaled when it returns, so the caller must reset or replace it
		// afterwards.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(ScreenUtils.myRatio,ScreenUtils.myRatio,1f));
		
		GUI.DrawTexture(new Rect(0,0,cornerBanner.width,cornerBanner.height),cornerBanner);
	}
	
	public void DrawBlackBG()
	{
		GUI.DrawTexture(fullscreenRect,blackBG);
	}
	
	void OnGUI()
	{
		int dcx = Screen.width >>1;
		int dcy = Screen.height >> 1;
		
		int buttonWidth = 300;
		int buttonHeight = 90;
		int gap = 5;
		Rect r;
		// Scales layouts designed for a 768-pixel-high screen; at 1536 pixels high the ratio is 2.
		float ratio = Screen.height/768f;
		
		GUI.depth = 1;
		
		// Screen controls stay drawn but cannot be clicked while a message box or the invite
		// overlay is open.
		if(MessageBox.showing || screenInviteFriend.enabled)
		{
			GUI.enabled = false;
		}
		else
		{
			GUI.enabled = true;
		}
		
		switch(menu)
		{
		case MENU.SERVER_COMMUCATION:
		case MENU.INIT_ACHIEVEMENT:
		case MENU.SAVE_SERVER_UPDATE_IF_EXISTS:
			GUI.skin = skinLoading;
			
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), blackSolid);
			
			GUI.matrix = ScreenUtils.mtxMiddleCenterScaled;
		
			r = new Rect(-bgTouchToStart.width * 0.5f, -bgTouchToStart.height * 0.5f, bgTouchToStart.width, bgTouchToStart.height);
			GUI.DrawTexture(r,bgTouchToStart);
			
			// The first state shows "Updating" and the two init states show "Initializing".
			string s = (menu == MENU.SERVER_COMMUCATION) ? "Updating" : "Initializing";
			
			r = new Rect(110,0,350,100);
			GUILayout.BeginArea(r);
			GUILayout.Label(s,"MiddleCenter");
			GUILayout.EndArea();
			
			// The rectangle moves from x 110 to -240 and then to 460, so the dots sit
			// right-aligned to the left of the text and left-aligned to its right.
			r.x -= r.width;
			GUILayout.BeginArea(r);
			GUILayout.Label(sDot,"MiddleRight");
			GUILayout.EndArea();
			
			r.x += (r.width * 2);
			GUILayout.BeginArea(r);
			GUILayout.Label(sDot,"MiddleLeft");
			GUILayout.EndArea();
			
			GUI.matrix = Matrix4x4.identity;
			
		break;
		
		case MENU.TOUCH_TO_START:
			GUI.skin = skinLoading;
			
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), blackSolid);
			
			GUI.matrix = ScreenUtils.mtxMiddleCenterScaled;
		
			r = new Rect(-bgTouchToStart.width * 0.5f, -bgTouchToStart.height * 0.5f, bgTouchToStart.width, bgTouchToStart.height);
			GUI.DrawTexture(r,bgTouchToStart);
			
			if(timeAcc > 0.4f)
			{
				r.x = 60;
				r.y = 0;
				r.width = 450;
				r.height = 100;
				
				GUI.Label(r,"Touch To Start");
			}
			
			GUI.matrix = Matrix4x4.identity;
		break;
		
		case MENU.CHOOSE_MODE_XXX:
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), blackSolid);
			
			GUI.matrix = ScreenUtils.mtxMiddleCenterScaled;
		
			r = new Rect(-bgTouchToStart.width * 0.5f, -bgTouchToStart.height * 0.5f, bgTouchToStart.width, bgTouchToStart.height);
			GUI.DrawTexture(r,bgTouchToStart);
			
			GUI.skin = skinChooseMode;
			
			// Subtracting the iPad half sizes turns screen coordinates into offsets from the
			// centre, which matches the centred matrix set above.
			GUILayout.BeginArea(new Rect(570-ScreenUtils.iPadHalfWidth,256-ScreenUtils.iPadHalfHeight,445,207));
			if(GUILayout.Button(string.Empty,"Classic"))
			{
				Game.stuntMode = false;
				ShowMainMenu();
			}
			GUILayout.EndArea();
			
			GUILayout.BeginArea(new Rect(430-ScreenUtils.iPadHalfWidth,490-ScreenUtils.iPadHalfHeight,445,207));
			if(GUILayout.Button(string.Empty,"Stunt"))
			{
				// A GameMode of 0 keeps stunt mode locked and shows a message instead.
				if( GlobalSettings.GameMode == 0 )
				{
					MessageBox.me.Show(MessageBox.MSGTYPE.OK,"Stunt Mania Locked","Please invite some friends\nby sharing on facebook\nto enable this mode.",null,null);
				}
				else
				{
					Game.stuntMode = true;
					ShowMainMenu();
				}
			}
			GUILayout.EndArea();
			
			if(GUILayout_Button(new Rect(-400,190,153,127),string.Empty,"InviteFriend"))
			{
				ShowInviteFriend();
			}
		break;
		
		case MENU.MAIN_MENU:
		case MENU.INGAME_MENU:
			
			DrawBlackBG();
			DrawCornerBanner();
			
			GUI.skin = mainMenuSkin;
			Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(dcx,dcy,0f), Quaternion.identity, new Vector3(ratio,ratio,1f));
			GUI.matrix = matrix;
		
			// Used to centre the button column vertically: the top is at -count/2×95, which is
			// -332.5 for the 7 main menu buttons and -237.5 for the 5 in-game buttons.
			float iButtonCount;
			if(menu == MENU.MAIN_MENU)
				iButtonCount = 7.0f;
			else
				iButtonCount = 5.0f;
			
			r = new Rect(-(buttonWidth>>1),-iButtonCount * 0.5f * (buttonHeight+gap),buttonWidth,buttonHeight);
			if(GUI.Button(r,(menu == MENU.MAIN_MENU) ? "Play" : "Continue"))
			{
				SFX.PlayOneShot(SFX.SFXType.Click);
				
				if(menu == MENU.MAIN_MENU)
				{
					StartNewGame();
					BGM.PlayBGM(false);
				}
				else
				{
					ContinueGame();
				}
			}
			
			// menu is read again here, so once Play switches it to INGAME_HUD the buttons that
			// belong to each mode are not drawn for the rest of this frame.
			if(menu == MENU.MAIN_MENU)
			{
				r.y += (buttonHeight+gap);
				if(GUI.Button(r,"Custom"))
				{
					SFX.PlayOneShot(SFX.SFXType.Click);
					ShowCustomScreen();
				}
				
				r.y += (buttonHeight+gap);
				if(GUI.Button(r,"Achievements"))
				{
					SFX.PlayOneShot(SFX.SFXType.Click);
					ShowAchievement();
				}
				
				r.y += (buttonHeight+gap);
				if(GUI.Button(r,"Leaderboard"))
				{
					SFX.PlayOneShot(SFX.SFXType.Click);
					ShowLeaderboard();
				}
			}
			else if(menu == MENU.INGAME_MENU)
			{
				r.y += (buttonHeight+gap);
				if(GUI.Button(r,"Restart"))
				{
					SFX.PlayOneShot(SFX.SFXType.Click);
					
					Game.EndGame();
					StartNewGame();
				}
			}
			
			r.y += (buttonHeight+gap);
			// A click is ignored while a message box is showing, even though the button is still
			// drawn.
			if(GUI.Button(r,"Settings") && !MessageBox.showing )
			{
				previousMenu = menu;
				menu = MENU.SETTINGS;
			}
			
			r.y += (buttonHeight+gap);
			if(GUI.Button(r,"Help") && !MessageBox.showing)
			{
				SFX.PlayOneShot(SFX.SFXType.Click);
				previousMenu = menu;
				menu = MENU.HELP;
			}
			
			if(menu == MENU.MAIN_MENU)
			{
				r.y += (buttonHeight+gap);
				if(GUI.Button(r,"Back") && !MessageBox.showing)
				{
					ShowChooseMode();
				}
			}
			
			if(menu == MENU.INGAME_MENU)
			{
				r.y += (buttonHeight+gap);
				if(GUI.Button(r,"Exit") && !MessageBox.showing)
				{
					SFX.PlayOneShot(SFX.SFXType.Click);
					// Confirming leads to OnClickOK in INGAME_MENU, which ends the game and
					// returns to the main menu.
					messageBox.Show(MessageBox.MSGTYPE.OK_CANCEL, "Confirmation", "Are you sure you want to exit?",OnClickOK, OnClickCancel);
				}
			}
			
			DrawVersionNumber();
			
			GUI.matrix = Matrix4x4.identity;
			
		break;
		
		case MENU.SETTINGS:
			GUI.skin = skinSettings;
			screenSettings.MyOnGUI();
			
			// The button size comes from the skin's normal background texture.
			int width = skinBlackButton.button.normal.background.width;
			int height = skinBlackButton.button.normal.background.height;
			
			GUI.skin = skinBlackButton;
			if(GUI.Button(new Rect(-(width>>1),300,width,height),"Back"))
			{
				if(previousMenu == MENU.MAIN_MENU)
				{
					ShowMainMenu();
				}
				else
				{
					ShowIngameMenu();
				}
				
				// Settings are saved only when the settings screen reports a change.
				if(screenSettings.WasModified())
				{
					AchievementManager achMan = GetComponent<AchievementManager>();
					achMan.SaveUserAchievement(false);
				}
			}
			
			DrawCornerBanner();
		break;
		
		case MENU.INGAME_HUD:
			// Pause button in the bottom-left corner, scaled by ratio and inset by 5×ratio on both
			// sides.
			r = new Rect(5 * ratio,Screen.height - imgPause.height*ratio - 5 * ratio, imgPause.width*ratio, imgPause.height*ratio);
			GUI.skin = mySkin;
			if(GUI.Button(r,imgPause))
			{
				SFX.PlayOneShot(SFX.SFXType.Click);
				ShowIngameMenu();
			}
			GUI.skin = null;
		break;
		
		// These two states are drawn by their own components, so nothing is drawn here.
		case MENU.CUSTOMIZATION:
		
		break;
		
		case MENU.TIMEOVER:
		
		break;
		
		case MENU.HELP:
			DrawBlackBG();
			
			matrix = Matrix4x4.TRS(new Vector3(dcx,dcy,0f), Quaternion.identity, new Vector3(ratio,ratio,1f));
			GUI.matrix = matrix;
			
			if( howToPlayPage == 0 )
			{
				GUI.DrawTexture(new Rect(-(imgHowToPlay.width>>1),-((imgHowToPlay.height>>1)+60),imgHowToPlay.width,imgHowToPlay.height),imgHowToPlay);
			}
			else
			{
				GUI.DrawTexture(new Rect(-(imgHowToPlay.width>>1),-((imgHowToPlay.height>>1)+60),imgHowToPlay2.width,imgHowToPlay2.height),imgHowToPlay2);
			}
			
			GUI.skin = skinHowToPlay;
			
			GUILayout.BeginArea(new Rect(400,295,70,70));
			string style = (howToPlayPage == 0) ? "HelpNext" : "HelpPrev";
			if(GUILayout.Button(string.Empty,style))
			{
				// Switches between the two help pages, 0 and 1.
				howToPlayPage = (howToPlayPage + 1) % 2;
			}
			GUILayout.EndArea();
			
			Texture2D t = skinHowToPlay.button.normal.background;
			if(GUI.Button(new Rect(-t.width * 0.5f,300,t.width,t.height),"Back"))
			{
				if(previousMenu == MENU.MAIN_MENU)
				{
					ShowMainMenu();
				}
				else
				{
					ShowIngameMenu();
				}
			}
			
			GUI.matrix = Matrix4x4.identity;
		break;
		
		case MENU.LEADERBOARD:
		break;
		}
		
		// Restored so the message box and FPS overlay drawn below can still be clicked.
		GUI.enabled = true;
		
		if(MessageBox.showing)
		{
			messageBox.MyOnGUI();
		}
		
		if(guiFPS != null && showGUIFPS)
		{
			guiFPS.MyOnGUI();
		}
	}
	
	/// <summary>
	/// Draws a GUILayout button inside a fixed area and reports whether it was clicked, so the area
	/// is always closed.
	/// </summary>
	bool GUILayout_Button(Rect r, string s, string style)
	{
		bool btnReturnValue = false;
		GUILayout.BeginArea(r);
		if(GUILayout.Button(s,style))
		{
			btnReturnValue = true;
		}
		GUILayout.EndArea();
		
		return btnReturnValue;
	}
	
	void DrawDebugServerText()
	{
		GUI.skin = skinFileInspector;
		// Anchored at the bottom-left corner, so negative y values sit above the bottom edge.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0,Screen.height,0), Quaternion.identity, new Vector3(ScreenUtils.myRatio,ScreenUtils.myRatio,1f));
		if(GUI.Button(new Rect(0,-90,50,90),string.Empty))
		{
			bShowDebugServerData = !bShowDebugServerData;
		}
		
		if(bShowDebugServerData)
		{
			Rect r = new Rect(50,-90,(1024 - 50),30);
			GUI.Box(new Rect(r.x,r.y,r.width,r.height*3),string.Empty);
			GUI.Label(r,"AppVersion version:" + AppVersion.version + " newversion:" + AppVersion.bNewVersion + " game_mode:" + GlobalSettings.GameMode );
			r.y += r.height;
			GUI.Label(r,"Calling url:" + ServerManager.rawURL + ServerData.version);
			r.y += r.height;
			GUI.Label(r,"Stunt unlocked " +
						"JUMP:" + GlobalSettings.stuntsUnlocked.IsEnabled ( GlobalSettings.STUNT_JUMPER ) + " " +
						"WHEELIE:" + GlobalSettings.stuntsUnlocked.IsEnabled ( GlobalSettings.STUNT_WHEELIE ) + " " +
						"CHAIR:" + GlobalSettings.stuntsUnlocked.IsEnabled ( GlobalSettings.STUNT_HIGHCHAIR ) + " " +
						"DRIFT:" + GlobalSettings.stuntsUnlocked.IsEnabled ( GlobalSettings.STUNT_DRIFT )
					 );
		}
	}
	
	void DrawVersionNumber()
	{
		// Anchored at the bottom-right corner, so the area at (-150, -60) fits flush in that
		// corner.
		GUI.matrix = Matrix4x4.TRS(new Vector3(Screen.width,Screen.height,0), Quaternion.identity, new Vector3(ScreenUtils.myRatio,ScreenUtils.myRatio,1f));
		GUI.skin = mainMenuSkin;
		GUILayout.BeginArea(new Rect(0-150,-60,150,60));
		GUILayout.Box("TTx Revolution\nv" + ServerData.version,"TTxRevolutionVersion");
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// The action depends on which screen opened the message box, read from menu at the moment OK
	/// is clicked.
	/// </summary>
	void OnClickOK ()
	{
		switch(menu)
		{
		case MENU.TOUCH_TO_START:
			fb.initFacebook();
			fb.LoginToAcceptFacebookAppForTheFirstTime();
		break;
		
		case MENU.INGAME_MENU:
			Game.EndGame();
			BGM.PlayBGM(true);
			ShowMainMenu();
		break;
		}
	}
	
	void OnClickCancel ()
	{
		
	}
	
	void ShowGameCameras(bool show)
	{
		if(gameCameras != null)
		{
			for(int i=0; i < gameCameras.Length; i++)
			{
				gameCameras[i].active = show;
			}
		}
	}
	
	void ShowMenuCamera(bool show)
	{
		if(menuCameras != null)
		{
			for(int i=0; i < menuCameras.Length; i++)
			{
				menuCameras[i].active = show;
				// Applies the active flag to the camera objects' children as well.
				menuCameras[i].SetActiveRecursively(show);
			}
		}
	}
}
