/*
 * Draws a vertical list of skin thumbnails with immediate-mode GUI and lets the player use a skin
 * or buy one with coins. Dragging and the arrow buttons set scrollTargetY, and Update eases
 * scrollPosition toward it. MyOnGUI must be called by another component on each GUI pass. One pair
 * of callbacks, OnClickOK and OnClickCancel, answers every dialog, so myMsgBox, pendingSkin and
 * sharingSkin record which question is open.
 */
using UnityEngine;

public class ScrollingList : MonoBehaviour 
{		
	public GUISkin mySkin;
	public Texture2D[] images;

	/// <summary>
	/// The list area is measured in guiMatrix space, where x=0 is the horizontal screen center and
	/// units are 768-high reference pixels.
	/// </summary>
	public Rect listRect = new Rect(0, 0, 200, 565);
	
	Vector2 scrollPosition = Vector2.zero;
	int spaceBetweenImages;
	float scrollTargetY;
	float oneScrollHeight;
	float maxScrollTarget;
	float currentScrollVelocity;

	Rect viewRect;
	Rect listRectScaled;

	Vector2 prevMousePosition;
	
	public int spaceBetweenArrowAndList = 10;

	public Texture2D imgLock;
	public int numDisplayImages;
	public Texture2D arrowUp;
	public Texture2D arrowDown;
	public Texture2D imgUse;
	public Texture2D imgTTx;

	ScreenCustom screenCustom;
	/// <summary>
	/// Static, so the selected skin is shared by every instance and kept across instances.
	/// </summary>
	public static int currentSkin = 0;
	AchievementManager am;

	MessageBox messageBox;
	FacebookTaskWrapper fb;

	int halfScreenWidth;
	float myRatio;

	Matrix4x4 guiMatrix;

	Vector3 touchBeganPosition;
	Vector3 touchEndedPosition;
	
	enum MY_MSGBOX {PENDING_SKIN, SHARING_SKIN, WARNING};
	MY_MSGBOX myMsgBox;
	
	/// <summary>
	/// A value of -1 means no skin is waiting for the dialog's answer.
	/// </summary>
	protected int pendingSkin = -1;
	protected int sharingSkin = -1;
	
	void Awake()
	{
		am = GetComponent<AchievementManager>();
		messageBox = GetComponent<MessageBox>();
		fb = GetComponent<FacebookTaskWrapper>();
	}

	// Use this for initialization
	void Start () 
	{
		halfScreenWidth = (Screen.width >> 1);
		myRatio = (Screen.height) / 768f;

		int tx = halfScreenWidth;
		int ty = 0;

		guiMatrix = Matrix4x4.TRS(
		   new Vector3(tx, ty, 0), 
		   Quaternion.identity, 
		   new Vector3(myRatio, myRatio, 1.0f));

		if (images.Length > 0)
		{
			if (numDisplayImages > 1){
				// Spreads the visible images so they fill the list height. For example, a height
				// of 565, 3 visible images and an image height of 155 give (565-465)/2 = 50. Every
				// image is assumed to be as tall as images[0].
				spaceBetweenImages = (int)(listRect.height - numDisplayImages * images[0].height) / (numDisplayImages-1);
			}else{
				spaceBetweenImages = 0;
			}

			// The height of the full content. For example, 6 images give 5*205+155 = 1180.
			viewRect = new Rect(listRect.x, listRect.y, listRect.width, (images.Length-1) * 
				(images[0].height + spaceBetweenImages) + images[0].height);

			// The same rectangle converted to screen pixels, so raw mouse and touch positions can
			// be hit-tested against it.
			listRectScaled = new Rect(tx + listRect.x*myRatio, ty + listRect.y*myRatio, 
				listRect.width*myRatio, listRect.height*myRatio);
	
			scrollTargetY = scrollPosition.y;
			oneScrollHeight = images[0].height + spaceBetweenImages;
			// The furthest scroll that still fills the view. For example, 6 images with 3 shown
			// give 3*205 = 615.
			maxScrollTarget = (images.Length-numDisplayImages) * oneScrollHeight;
		}
		
		if (Application.isEditor)
		{
			prevMousePosition = Input.mousePosition;
		}

		screenCustom = GetComponent<ScreenCustom>();
	}
	
	void AdjustScrollPosition(string who)
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// While a dialog is open the list neither eases nor reacts to dragging.
		if (MessageBox.showing)
		{
			return;
		}
		
		if (scrollPosition.y != scrollTargetY)
		{
			// Eases toward the target over about 0.2 seconds. Snapping to the target within 0.001
			// makes the two values equal again, which lets input handling resume.
			scrollPosition.y = Mathf.SmoothDamp(scrollPosition.y, scrollTargetY, ref currentScrollVelocity, 0.2f);
			if (Mathf.Abs(scrollPosition.y - scrollTargetY) < 0.001f)
			{
				scrollPosition.y = scrollTargetY;
			}
		}
		else
		{
			if (Application.isEditor)
			{
				if (Input.GetMouseButton(0))
				{
					Vector3 mousePosition = Input.mousePosition;
					// Input positions start at the bottom-left, while GUI rectangles start at the
					// top-left, so y is flipped before the hit test.
					Vector3 mousePositionFixed = new Vector3(mousePosition.x, Screen.height-Input.mousePosition.y, 0);

					if (listRectScaled.Contains(mousePositionFixed))
					{
						// prevMousePosition is refreshed in LateUpdate, so this adds the mouse
						// movement since the last frame. A drag past either end is eased back
						// because only the target is clamped.
						scrollPosition.y += Input.mousePosition.y - prevMousePosition.y;
						scrollTargetY = Mathf.Clamp(scrollPosition.y, 0, maxScrollTarget);
					}

					if (Input.GetMouseButtonDown(0))
					{
						touchBeganPosition = Input.mousePosition;
					}
				}
				else if (Input.GetMouseButtonUp(0))
				{
					AdjustScrollPosition("mouse up");
				}
			}
			else
			{
				if (Input.touchCount > 0)
				{
					Vector3 pos = new Vector3(Input.touches[0].position.x, Screen.height-Input.touches[0].position.y, 0);
					if (listRectScaled.Contains(pos))
					{
						scrollPosition.y += Input.touches[0].deltaPosition.y;
						scrollTargetY = Mathf.Clamp(scrollPosition.y, 0, maxScrollTarget);
					}

					// The began and ended positions are compared in MyOnGUI to tell a tap from a
					// drag.
					if (Input.touches[0].phase == TouchPhase.Ended)
					{
						AdjustScrollPosition("touch");
						touchEndedPosition = Input.touches[0].position;
					}
					else if (Input.touches[0].phase == TouchPhase.Began)
					{
						touchEndedPosition = touchBeganPosition = Input.touches[0].position;
					}
					else if (Input.touches[0].phase == TouchPhase.Moved)
					{
						touchEndedPosition = Input.touches[0].position;
					}
				}
			}
		}
	}
	
	void LateUpdate()
	{
		// Runs after Update, so the next frame's drag delta is measured from here.
		prevMousePosition = Input.mousePosition;
	}
	
	public void MyOnGUI()
	{
		if (images.Length == 0 )
		{
			return;
		}

		if (ScreenCustom.showInfo)
		{
			return;
		}

		// Disabling the GUI blocks clicks on the list while a dialog or the engine panel is open.
		if (MessageBox.showing || EngineMod.showing)
		{
			GUI.enabled = false;
		}
		else
		{
			GUI.enabled = true;
		}

		GUI.skin = mySkin;
		GUI.matrix = guiMatrix;
		scrollPosition = GUI.BeginScrollView(listRect, scrollPosition, viewRect);

		Rect rc = new Rect(listRect.x, listRect.y, images[0].width, images[0].height);

		string strName = string.Empty;
		
		for(int i=0; i<images.Length;++i)
		{
			// am must hold a SkinProp for every image index.
			SkinProp skinProp = am.GetSkinProp(i);
			if ( skinProp.unlocked )
			{
				GUI.color = Color.white;
			}
			else
			{
				GUI.color = new Color(1, 1, 1, 0.3f);
			}

			GUILayout.BeginArea(rc);
			

			// The style name comes from the index, so i=0 looks up "MotorSkin01" in mySkin.
			// Clicking the skin already in use does nothing.
			if( GUILayout.Button( 
				string.Empty, 
				"MotorSkin0"+(i+1) 
				) 
				&& (currentSkin != i) 
			)
			{
				// A press and release more than 5 pixels apart counts as a scroll drag, not a
				// selection.
				bool dragging = false;
				if (Application.isEditor)
				{
					Vector3 deltaPos = (touchBeganPosition-Input.mousePosition);
					if (deltaPos.magnitude > 5)
					{
						dragging = true;
					}
				}
				else
				{
					Vector3 deltaPos = (touchBeganPosition-touchEndedPosition);
					if (deltaPos.magnitude > 5)
					{
						dragging = true;
					}
				}

				if (!dragging)
				{
					if (skinProp.unlocked && i != currentSkin)
					{
						messageBox.Show(
							MessageBox.MSGTYPE.OK_CANCEL,
							"Change Skin", 
							"Are you sure to use this skin?",
							OnClickOK, OnClickCancel
							);
						myMsgBox = MY_MSGBOX.PENDING_SKIN;
						pendingSkin = i;///Wait for user to press "Ok"
					}
					else
					{
						// lifeTimeCoins is only checked here; the price is deducted in OnClickOK
						// after confirmation.
						if ( Game.lifeTimeCoins >= skinProp.price )
						{
							messageBox.Show(
							MessageBox.MSGTYPE.OK_CANCEL,
							"New Skin", 
							"Are you sure to unlock this skin?",
							OnClickOK, OnClickCancel
							);
							myMsgBox = MY_MSGBOX.PENDING_SKIN;
							pendingSkin = i;///Wait for user to press "Ok"
						}
						else
						{
							// The OK callback does nothing for WARNING; it only closes the dialog.
							messageBox.Show(
							MessageBox.MSGTYPE.OK,
							"Warning", 
							"You don't have enough coins!",
							OnClickOK, OnClickCancel
							);
							myMsgBox = MY_MSGBOX.WARNING;
						}
					}
				}
			}
			
			GUILayout.EndArea();
			
			// Locked skins get a faded lock icon and their price.
			if ( !skinProp.unlocked )
			{//Lock
				GUI.color = new Color(1, 1, 1, 0.5f);
				Rect rcLock = rc;
				rcLock.x += 46;
				rcLock.y += 40;
				rcLock.width = imgLock.width;
				rcLock.height = imgLock.height;
				
				GUI.DrawTexture(rcLock, imgLock);
			}
			GUI.color = Color.white;
			
			//Price
			if ( !skinProp.unlocked )
			{
				Rect rcLabel = rc;
				rcLabel.x += 25;
				rcLabel.y += 120;
				rcLabel.width = 140;
				rcLabel.height = 35;

				GUILayout.BeginArea(rcLabel);
				GUILayout.Label( skinProp.price.ToString(), "TextMiddleCenter" );
				GUILayout.EndArea();
			}
			
			//"USE" text
			if ( i == currentSkin )
			{
				Rect rcText = rc;
				rcText.x += 70;
				rcText.y += 100;
				rcText.width = imgUse.width;
				rcText.height = imgUse.height;
				
				GUI.DrawTexture(rcText, imgUse);
				
				// Remembers the current skin's name for the label drawn below the list.
				strName = skinProp.myname;
			}


			// Moves to the next slot, one image height plus the spacing further down.
			rc.y += rc.height + spaceBetweenImages;
		}
		GUI.color = Color.white;

		GUI.EndScrollView();
		
		// A fixed spot outside the scroll view, in guiMatrix coordinates.
		rc.x = -312;
		rc.y = 615;
		rc.width = imgTTx.width;
		rc.height = imgTTx.height;

		GUILayout.BeginArea(rc);
		GUILayout.Label(strName, "TextMiddleCenter");
		GUILayout.EndArea();

		// Centers the up arrow above the list, separated by spaceBetweenArrowAndList.
		rc.x = listRect.x + listRect.width * 0.5f - (arrowUp.width * 0.5f);
		rc.y = listRect.y - (arrowUp.height + spaceBetweenArrowAndList);
		rc.width = arrowUp.width;
		rc.height = arrowUp.height;
 
		GUILayout.BeginArea(rc);
		if (GUILayout.Button(string.Empty, "Arrow Up") )
		{
			SFX.PlayOneShot(SFX.SFXType.Click);
			// Each arrow press scrolls by one item, clamped between 0 and maxScrollTarget.
			scrollTargetY -= oneScrollHeight;
			if (scrollTargetY < 0)
			{
				scrollTargetY = 0;
			}
		}
		GUILayout.EndArea();
		
		
		
		rc.y = listRect.y + listRect.height + spaceBetweenArrowAndList;
		rc.width = arrowDown.width;
		rc.height = arrowDown.height;
		GUILayout.BeginArea(rc);
		if (GUILayout.Button(string.Empty, "Arrow Down") )
		{
			SFX.PlayOneShot(SFX.SFXType.Click);
			scrollTargetY += oneScrollHeight;
			if (scrollTargetY > maxScrollTarget)
			{
				scrollTargetY = maxScrollTarget;
			}
		}
		GUILayout.EndArea();

		// Restores the GUI state so later GUI code is not drawn scaled or disabled.
		GUI.matrix = Matrix4x4.identity;
		GUI.enabled = true;
	}

	/// <summary>
	/// For a locked pending skin, this unlocks it, deducts its price and checks achievements. The
	/// skin is not applied yet, so currentSkin is unchanged. If an achievement was just earned, it
	/// opens a share dialog and switches myMsgBox to SHARING_SKIN, so the same callback answers
	/// that dialog next. For an unlocked skin, it applies the skin and makes it current. Either way
	/// the choice is saved.
	/// </summary>
	void OnClickOK()
	{
		if ( myMsgBox == MY_MSGBOX.PENDING_SKIN )
		{
			if ( pendingSkin != -1 )
			{
				SkinProp skinProp = am.GetSkinProp(pendingSkin);
				if (!skinProp.unlocked)
				{
					am.UnlockSkin(pendingSkin);
					Game.lifeTimeCoins -= skinProp.price;
					am.Achieve(true, true, true);
					if (am.justAchievedList.Count > 0)
					{
						AchievementProp prop = am.justAchievedList[0] as AchievementProp;
						messageBox.Show(
							MessageBox.MSGTYPE.OK_CANCEL,
							"\"" + prop.title +"\" Unlocked", 
							"Do you want to share\nthis achievement on Facebook?",
							OnClickOK, OnClickCancel
							);
						myMsgBox = MY_MSGBOX.SHARING_SKIN;
						sharingSkin = pendingSkin;
					}
				}
				else
				{
					screenCustom.ApplySkin(pendingSkin);
					currentSkin = pendingSkin;
				}
				pendingSkin = -1;
				am.SaveUserAchievement(false);
			}
		}
		else if ( myMsgBox == MY_MSGBOX.SHARING_SKIN )
		{
			if ( sharingSkin != -1 )
			{
				fb.PostSkin(sharingSkin, 0);
				sharingSkin = -1;
			}
		}
	}

	/// <summary>
	/// Drops whichever request the open dialog was asking about.
	/// </summary>
	void OnClickCancel()
	{
		if ( myMsgBox == MY_MSGBOX.PENDING_SKIN )
		{
			pendingSkin = -1;
		}
		else if ( myMsgBox == MY_MSGBOX.SHARING_SKIN )
		{
			sharingSkin = -1;
		}
	}
}
