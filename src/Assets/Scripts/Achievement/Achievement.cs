/*
 * Shows the player's achievements as a scrolling list inside a centred panel, plus a Back button
 * that returns to the main menu. Start sizes the panel from the screen height and sets up the
 * shared rects. Update turns a vertical touch drag, or a mouse drag in the editor, into
 * scrollPosition. OnGUI then uses scrollPosition to draw one row per achievement: a medal or lock
 * icon, the title, and the description, all greyed out when locked.
 */
using UnityEngine;

public class Achievement : MonoBehaviour {
	public GUISkin mySkin;
	public GUISkin buttonSkin;
	public Texture2D medalIcon;
	public Texture2D lockIcon;

	private Menu                   menu;
	private AchievementManager     achievementManager;

	private int                    halfScreenWidth;
	private int                    halfScreenHeight;

	private float                  myRatio;
	private Matrix4x4              guiMatrix;
	private int                    numDisplayAchievements = 4;
	private int                    panelWidth = 800;
	private int                    panelHeight = 600;
	
	private int                    boxWidth;
	private int                    boxHeight;
	
	private Rect rect;                  //original rect
	private Rect viewRect;
	private Rect scaledRect;            //scaled to screen resolution
	
	private Vector2 previousTouchPos;   //for know which direction user is scrolling
	private Vector2 scrollPosition = Vector2.zero;

	void Start () {
		menu = GetComponent<Menu>();
		achievementManager = GetComponent<AchievementManager>();
                
		halfScreenWidth = Screen.width >> 1;
		halfScreenHeight = Screen.height >> 1;
		// Scales the 768-high layout to the real screen height; for example, a 1536-pixel-high
		// screen gives 2.0, so the 800x600 panel covers 1600x1200 pixels.
		myRatio = Screen.height/768.0f;
		// Moving the origin to the screen centre is why every OnGUI rect starts at minus half the
		// panel size.
		guiMatrix = Matrix4x4.TRS(new Vector3(halfScreenWidth, halfScreenHeight, 0), Quaternion.identity, new Vector3(myRatio, myRatio, 1));
		
		boxWidth = panelWidth;
		// 600 / 4 = 150 pixels per row, so four rows fill the visible panel, and viewRect grows by
		// 150 for each achievement.
		boxHeight = panelHeight/numDisplayAchievements;
		rect = new Rect(-(panelWidth >> 1), -(panelHeight >> 1), panelWidth, panelHeight);
		viewRect = new Rect(rect.x, rect.y, panelWidth, boxHeight * achievementManager.AchievementCount);
		// scaledRect is the panel in real screen pixels and is used only to test where input
		// lands. Because it is centred vertically, it covers the same span whether y is measured
		// from the top or the bottom, so Input positions can be tested against it directly.
		scaledRect = rect;
		scaledRect.width = rect.width*myRatio;
		scaledRect.height = rect.height*myRatio;
		scaledRect.x = halfScreenWidth - scaledRect.width*0.5f;
		scaledRect.y = halfScreenHeight - scaledRect.height*0.5f;
	}


	void Update () {
		//Mobile scroll
		if (Input.touchCount > 0 && scaledRect.Contains(Input.touches[0].position))
		{
			if (Input.touches[0].phase == TouchPhase.Began)
			{
				previousTouchPos = Input.touches[0].position;
			}
			else if (Input.touches[0].phase == TouchPhase.Moved)
			{
				// An upward drag increases scrollPosition.y; BeginScrollView in OnGUI keeps the
				// value within viewRect.
				float verticalDeltaPos = Input.touches[0].position.y - previousTouchPos.y;
				scrollPosition.y += verticalDeltaPos;
				previousTouchPos = Input.touches[0].position;
			}
		}

		//Editor scroll
		if(Application.isEditor && scaledRect.Contains(Input.mousePosition)) {
			if(Input.GetMouseButtonDown(0)) {
				previousTouchPos = Input.mousePosition;
			}
			else if(Input.GetMouseButton(0)) {
				float verticalDeltaPos = Input.mousePosition.y - previousTouchPos.y;
				scrollPosition.y += verticalDeltaPos;
				previousTouchPos = Input.mousePosition;
			}
		}
	}
	
	void OnGUI() {
		Menu.me.DrawBlackBG();
		Menu.me.DrawCornerBanner();
		
		GUI.matrix = guiMatrix;
		GUI.skin = mySkin;
		
		// Rebuilt every frame because the loop below moves rect.y down by one row per achievement.
		rect = new Rect(-(panelWidth >> 1), -(panelHeight >> 1), panelWidth, panelHeight);
		scrollPosition = GUI.BeginScrollView(rect, scrollPosition, viewRect);
		
		int iLoopCount = achievementManager.AchievementCount;
		rect.width = boxWidth;
		rect.height = boxHeight;
		for(int i=0; i<iLoopCount; i++) {
			rect.x = -(panelWidth >> 1);
			GUI.Box(rect, string.Empty);
			bool isUnlocked = achievementManager.GetAchievementProp(i).unlocked;
			
			Rect r;
			if(isUnlocked) {
				// The icon is centred 90 pixels in from the left edge and 75 pixels down, which is
				// half the 150-pixel row height.
				r = new Rect(rect.x+90-medalIcon.width*.5f, rect.y+75-medalIcon.height*.5f, medalIcon.width, medalIcon.height);
				GUI.DrawTexture(r, medalIcon);
			}
			else {
				r = new Rect(rect.x+90-lockIcon.width*.5f, rect.y+75-lockIcon.height*.5f, lockIcon.width, lockIcon.height);
				GUI.DrawTexture(r, lockIcon);
			}
			
			Rect textRect = rect;
			textRect.x = -(panelWidth >> 1) + 180;
			textRect.y = textRect.y + 10;
			if(isUnlocked) {
				GUI.Label(textRect, achievementManager.GetAchievementProp(i).title);
			}
			else {
				GUILayout.BeginArea(textRect);
				GUILayout.Label(achievementManager.GetAchievementProp(i).title, "MiddleLeftGrey");
				GUILayout.EndArea();
			}
			
			Rect desRect = textRect;
			desRect.x = desRect.x + 50;
			desRect.y = desRect.y + 70;
			
			GUILayout.BeginArea(desRect);
			GUILayout.Label(achievementManager.GetAchievementProp(i).description, isUnlocked ? "Small" : "SmallGrey");
			GUILayout.EndArea();
			
			rect.y += boxHeight;
		}
		
		GUI.EndScrollView();

		GUI.skin = buttonSkin;
		Rect buttonRect = new Rect(-buttonSkin.button.normal.background.width*0.5f, ScreenUtils.iPadHalfHeight-buttonSkin.button.normal.background.height, buttonSkin.button.normal.background.width, buttonSkin.button.normal.background.height);
		if(GUI.Button(buttonRect, "Back")) {
			SFX.PlayOneShot(SFX.SFXType.Click);
			menu.ShowMainMenu();
		}
		
		// Resets the matrix so GUI code that runs later is not shifted or scaled.
		GUI.matrix = Matrix4x4.identity;
	}
}
