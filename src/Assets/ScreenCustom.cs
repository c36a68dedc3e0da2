/*
 * Drives a customisation screen. Dragging inside a fixed rect spins a model around the world up
 * axis. OnGUI draws the frame, the Main Menu and Information buttons, the coin balance, a Facebook
 * share button, the ScrollingList and the info overlay. While MessageBox.showing is true, input is
 * skipped and the buttons are disabled; drag rotation also stops while the info overlay or
 * EngineMod is showing. Enabling the screen resets the model rotation and shows the list, and
 * disabling it hides the list.
 */
using UnityEngine;

public class ScreenCustom : MonoBehaviour {
        public const string GUISKIN_BALANCE_LABEL = "Balance Label";
        
        /// <summary>
        /// Static flag that is true while the info texture is drawn; the Information button sets it
        /// and the close gesture in Update clears it.
        /// </summary>
        public static bool showInfo = false;

        public Transform modelTransform;

        protected Quaternion initialRotation;
        
        public MeshRenderer hiMeshRenderer;

        public Material[] hiMaterials;

        public SkinnedMeshRenderer loMeshRenderer;

        public Material[] loMaterials;

        public Texture2D frame;

        public Texture2D info;

        public GUISkin mySkin;

        public GUISkin buttonSkin;

        public GUISkin settingSkin;
        
        protected Menu menu;

        protected Vector2 prevMousePosition;
        
        int halfScreenWidth;
        int halfScreenHeight;
        float myRatio;
        Rect rotationRect;
        float rotSpeed;

        ScrollingList scrollingList;

        FacebookTaskWrapper fb;

        bool isClosingInfo = false;
        
	// Use this for initialization
	void Awake ()
	{
		menu = GetComponent<Menu>();
	        if (modelTransform != null) initialRotation = modelTransform.rotation;
                
		scrollingList = GetComponent<ScrollingList>();
	        scrollingList.enabled = false;

                fb = GetComponent<FacebookTaskWrapper>();

                halfScreenWidth = Screen.width >> 1;
                halfScreenHeight = Screen.height >> 1;
                myRatio = Screen.height / 768f;
                // Sets the drag area in GUI pixel coordinates (y grows downward), laid out in
                // 768-high design units scaled by myRatio and offset horizontally from the screen
                // centre.
                rotationRect = new Rect( halfScreenWidth - 502f * myRatio,
                                         12f*myRatio,
                                         788f * myRatio,
                                         592f * myRatio);
                // Negative, and scaled so that a drag across the rect's full width passes an angle
                // of -2π to RotateAround.
                rotSpeed = -Mathf.PI*2f/ rotationRect.width;
	}

        void Start()
        {
                prevMousePosition = Input.mousePosition;
        }
	
	// Update is called once per frame
	void Update ()
	{
                // While a dialog is up there is no rotation or close handling, and
                // prevMousePosition is not updated, so the first editor drag frame afterwards
                // measures from the last position seen before the dialog.
                if (MessageBox.showing)
                {
                        return;
                }
                
                float deltaXMove = 0f;

                if(!Application.isEditor)
                {
                        if (Input.touchCount > 0)
                        {
                                if (showInfo == false && EngineMod.showing == false)
                                {
                                        // Touch and mouse y grow upward while GUI rects grow
                                        // downward, so y is flipped before the Contains test.
                                        Vector3 touchPos = new Vector3(Input.touches[0].position.x, Screen.height-Input.touches[0].position.y, 0);
                                        if (rotationRect.Contains(touchPos))
                                                deltaXMove = Input.touches[0].deltaPosition.x;
                                }
                                else
                                {
                                        // close message detecting
                                        if (isClosingInfo == false)
                                                isClosingInfo = true;
                                        else if (Input.touches[0].phase == TouchPhase.Ended)
                                        {
                                                // The first frame with a touch only arms
                                                // isClosingInfo; the overlay closes on a later frame
                                                // in which that touch has ended.
                                                showInfo = false;
                                                isClosingInfo = false;
                                        }
                                }
                        }
                }
                else
                {
                        // treat like android, and only detect left-click
                        if (Input.GetMouseButton(0))
                        {
                                if (showInfo == false && EngineMod.showing == false)
                                {
                                        Vector3 mousePosition = new Vector3(Input.mousePosition.x, Screen.height-Input.mousePosition.y, 0);
                                        if (rotationRect.Contains(mousePosition))
                                                deltaXMove = Input.mousePosition.x - prevMousePosition.x;
                                }
                        }
                        else if (Input.GetMouseButtonUp(0))
                        {
                                // In the editor, the first mouse release while the overlay shows
                                // only arms the close; the overlay hides on the next release.
                                if (showInfo == true)
                                {
                                        // close message detecting
                                        if (isClosingInfo == false)
                                        {
                                                isClosingInfo = true;
                                        }
                                        else
                                        {
                                                showInfo = false;
                                                isClosingInfo = false;
                                        }
                                }
                        }
                }

                modelTransform.RotateAround(Vector3.up, deltaXMove*rotSpeed);
		// Updated every frame even without a click, so the editor delta always covers exactly one
		// frame.
		prevMousePosition = Input.mousePosition;
	}
        
        void OnEnable()
        {
                // Each time the screen is enabled, the model returns to the rotation captured in
                // Awake.
                modelTransform.rotation = initialRotation;
                scrollingList.enabled = true;
        }

        void OnDisable()
        {
                scrollingList.enabled = false;
        }

        void OnGUI()
        {
                // Disables every button drawn below until GUI.enabled is reset before the
                // ScrollingList, so the list and the info overlay are still drawn enabled.
                if(MessageBox.showing || showInfo)   GUI.enabled = false;
                else                                 GUI.enabled = true;
                
                Rect rect = new Rect(halfScreenWidth - frame.width*0.5f*myRatio, halfScreenHeight - frame.height*0.5f*myRatio, frame.width*myRatio, frame.height*myRatio);
                GUI.DrawTexture(rect, frame);
                
                GUI.skin = buttonSkin;
                // From here on, positions are design units relative to the screen centre, e.g. the
                // Main Menu button sits at (-501, 256).
                Matrix4x4 myMatrix = Matrix4x4.TRS(new Vector3(halfScreenWidth, halfScreenHeight, 0), Quaternion.identity, new Vector3(myRatio, myRatio, 1));
                GUI.matrix = myMatrix;


                Texture2D buttonBG = buttonSkin.FindStyle("Button").normal.background;
                if (GUI.Button(new Rect(-501f,
                                        256f,
                                        buttonBG.width,
                                        buttonBG.height), "Main Menu"))
                {
                        SFX.PlayOneShot(SFX.SFXType.Click);
                        menu.ShowMainMenu();
                }

                if (GUI.Button(new Rect(-489f,
                                        -356f,
                                        buttonBG.width,
                                        buttonBG.height), "Information"))
                {
                        SFX.PlayOneShot(SFX.SFXType.Click);
                        showInfo = true;
                }


                GUI.matrix = Matrix4x4.identity;
    
                GUI.skin = mySkin;
                // Uses the same centred matrix with z scaled too; rect, left over from the frame,
                // is reused for the balance label, whose right edge sits 508 units right of centre
                // (x = 508 - 500 = 8).
                myMatrix = Matrix4x4.TRS(new Vector3(halfScreenWidth, halfScreenHeight, 0), Quaternion.identity, new Vector3(myRatio, myRatio, myRatio));
                GUI.matrix = myMatrix;

                rect.width = 500f;
                rect.height = 30f;
                rect.x = 508f - rect.width;
                rect.y = 296f;
                GUILayout.BeginArea(rect);
                GUILayout.Label("Balance: " + Game.lifeTimeCoins + " coins", GUISKIN_BALANCE_LABEL);
                GUILayout.EndArea();
                // The Facebook button is drawn with the identity matrix, so its position and size
                // are scaled by hand with myRatio.
                GUI.matrix = Matrix4x4.identity;



                if (showInfo == false && EngineMod.showing == false)
                {
                        Texture2D facebookBG = mySkin.GetStyle("Facebook").normal.background;
                        rect.x = halfScreenWidth + 249f * myRatio;
                        rect.y = 569f * myRatio;
                        rect.width = facebookBG.width * myRatio;
                        rect.height = facebookBG.height * myRatio;
                        GUILayout.BeginArea(rect);
                        // In the prompt, OK runs OnClickOK, which posts the current skin; Cancel
                        // runs OnClickCancel, which is empty, so the box just closes.
                        if (GUILayout.Button("", "Facebook"))
                        {
                                MessageBox.me.Show(MessageBox.MSGTYPE.OK_CANCEL, "Facebook", "Do you want to show this skin\non Facebook?", OnClickOK, OnClickCancel);
                        }

                        GUILayout.EndArea();
                }



                GUI.enabled = true;
                
                // ScrollingList is drawn through MyOnGUI, called from here only while it is
                // enabled and after GUI.enabled has been restored.
                if (scrollingList.enabled)
                {
                        scrollingList.MyOnGUI();
                }

                if(showInfo)
                {
                        // myMatrix still holds the balance-label matrix, so the info texture is
                        // centred and scaled; it is drawn last, over everything else.
                        // -info.height>>1 equals (-height)>>1 because unary minus binds first.
                        GUI.matrix = myMatrix;
                        GUI.DrawTexture(new Rect(-(info.width>>1), -info.height>>1, info.width, info.height), info);
                        GUI.matrix = Matrix4x4.identity;
                }
        }

        /// <summary>
        /// skinId indexes both material arrays; a null entry leaves that renderer's material
        /// unchanged, and an index past the end of either array throws.
        /// </summary>
        public void ApplySkin(int skinId)
        {
                if (hiMaterials[skinId] != null)
                        hiMeshRenderer.material = hiMaterials[skinId];

                if (loMaterials[skinId] != null)
                        loMeshRenderer.material = loMaterials[skinId];
        }

        void OnClickOK()
        {
                fb.PostSkin(ScrollingList.currentSkin, 1);
        }

        void OnClickCancel()
        {
        }

}
