/*
 * Shows a paged list of Facebook friends with an Invite button on each row. Init sets REQUESTING,
 * subscribes to the FacebookTaskWrapper friend-list events and starts the request. The success or
 * failure handler unsubscribes both events and sets DONE or FAIL; on success it also asks the
 * image handler for the first page's pictures. While requesting, Update animates dots around a
 * "Requesting" label. index is the first friend shown, paging moves it by five and refetches
 * images, and Back returns to IDLE and disables the component, which stops both Update and OnGUI.
 */
using UnityEngine;

public class ScreenInviteFriend : MonoBehaviour
{
        /// <summary>
        /// Sizes are in GUI units under the matrix set in OnGUI; the box spans -250..250 by
        /// -325..325 around (0,0).
        /// </summary>
        const int BOX_WIDTH = 500;
        const int BOX_HEIGHT = 650;
        const int RECORD_HEIGHT = 100;
        const int RECORD_GAP = 10;
        const int IMAGE_SIZE = 80;
        /// <summary>
        /// Rows per page, which is also the length of friend_ids.
        /// </summary>
        const int MAX_DISPLAY_RECORDS = 5; 
        
        public GUISkin skin;

        public Texture2D bg;

        int image_gap_x;
        int image_gap_y;

        public FacebookTaskWrapper fb;
        public FacebookFriendImageHandler ffiHandler;

        /// <summary>
        /// Index in fb.allFriends of the friend on the top row; it starts at 0 and changes only in
        /// steps of five.
        /// </summary>
        int index;
        
        private enum EState
        {
                IDLE,
                REQUESTING,
                DONE,
                FAIL
        }

        /// <summary>
        /// Slot i holds the fbid shown in row i of the current page, or an empty string past the
        /// end of the list.
        /// </summary>
        string[] friend_ids = new string[MAX_DISPLAY_RECORDS];

        EState state;

        void Start()
        {
                image_gap_x = image_gap_y = RECORD_GAP;
        }
        
        float timeAcc = 0;
        int numDots = 0;
        string sDot;
        /// <summary>
        /// Every 0.3 seconds numDots cycles 1, 2, 3, 0, so the pattern repeats every 1.2 seconds.
        /// sDot starts null, which string concatenation treats as empty.
        /// </summary>
        void Update()
        {
                if (state == EState.REQUESTING)
                {
                        timeAcc += Time.deltaTime;
                        if (timeAcc >= 0.3f)
                        {
                                timeAcc = 0;
                                numDots += 1;
                                if (numDots > 3)
                                        numDots = 0;

                                switch (numDots)
                                {
                                        case 0: sDot = string.Empty; break;
                                        case 1: sDot = "."; break;
                                        case 2: sDot = ". ."; break;
                                        case 3: sDot = ". . ."; break;
                                }
                        }
                }
        }
        
        public void Init()
        {
                state = EState.REQUESTING;
                
                // Both handlers remove themselves, so each request delivers one callback;
                // subscribing before RequestFriendList means a result raised synchronously inside
                // that call is still received.
                fb.onFriendListRequestDone += OnFriendRequestDone;
                fb.onFriendListRequestFailed += OnFriendRequestFailed;
                Debug.Log("**** fb.onFriendListRequestDone += OnFriendRequestDone; **** @" + Time.timeSinceLevelLoad);

                fb.RequestFriendList();
        }

        void OnFriendRequestDone()
        {
                Debug.Log("Yeah... Done... Friend list ready");

                index = 0;

                fb.onFriendListRequestDone -= OnFriendRequestDone;
                fb.onFriendListRequestFailed -= OnFriendRequestFailed;

                state = EState.DONE;
                
                // Images for page one are requested only once the list is ready, because the slot
                // ids are read from fb.allFriends.
                GetFriendImages();
        }
        
        void OnFriendRequestFailed(string error)
        {
                Debug.Log("FAILED TO RETRIEVE FRIEND LIST");
                
                fb.onFriendListRequestDone -= OnFriendRequestDone;
                fb.onFriendListRequestFailed -= OnFriendRequestFailed;

                state = EState.FAIL;
        }

        void GrabFriendIDsOnThisPage()
        {
                for (int i = 0; i < MAX_DISPLAY_RECORDS; ++i)
                {
                        // Example: with 12 friends and index 10, slots 0 and 1 get friends 10 and
                        // 11, and slots 2 to 4 get empty strings.
                        int moved = index + i;
                        if (moved < fb.allFriends.Length)
                                friend_ids[i] = fb.allFriends[moved].fbid;
                        else
                                friend_ids[i] = string.Empty;
                }
        }
        
        void GetFriendImages()
        {
                // tell the Facebook images to refresh
                GrabFriendIDsOnThisPage();
                // Passes the ids in slot order; OnGUI reads ffiHandler.images by the same slot
                // index i.
                ffiHandler.GetFacebookImages(friend_ids);
        }

        void OnGUI()
        {
                GUI.depth = 0;

                GUI.skin = skin;
                // The box rect below is built around (0,0), so its placement on screen comes from
                // this matrix.
                GUI.matrix = ScreenUtils.mtxMiddleCenterScaled;

                Texture2D buttonBG = skin.button.normal.background;

                Rect rect = new Rect(-BOX_WIDTH * 0.5f, -BOX_HEIGHT * 0.5f, BOX_WIDTH, BOX_HEIGHT);

                switch (state)
                {
                        // IDLE is the default before Init and the state after Back; nothing is
                        // drawn.
                        case EState.IDLE: break;

                        case EState.REQUESTING:
                                GUI.DrawTexture(rect, bg);
                                // sDot appears on both sides, e.g. ". .Requesting. ." when numDots
                                // is 2.
                                GUI.Box(rect, sDot + "Requesting" + sDot);
                                break;

                        case EState.DONE:
                        case EState.FAIL:
                                GUI.DrawTexture(rect, bg);

                                if (state == EState.DONE)
                                {
                                        // Rows start 10 units inside the box's top-left corner (y
                                        // = -315) and are 480 wide; each row is 110 lower than the
                                        // last: -315, -205, -95, 15, 125.
                                        int yOrigin = (int)rect.y + RECORD_GAP;
                                        int xOrigin = (int)rect.x + RECORD_GAP;

                                        Rect recordRect = new Rect(xOrigin, yOrigin, BOX_WIDTH - (RECORD_GAP << 1), RECORD_HEIGHT);
                                        for (int i = 0; i < MAX_DISPLAY_RECORDS; ++i)
                                        {
                                                recordRect.x = xOrigin;

                                                int moved = index + i;
                                                // Drawing stops at the first slot past the end of
                                                // fb.allFriends, so a short last page has fewer
                                                // rows.
                                                if (moved < fb.allFriends.Length)
                                                {
                                                        GUI.Box(recordRect, string.Empty);

                                                        Rect fbImageRect = new Rect(recordRect.x + image_gap_x,
                                                                                    recordRect.y + image_gap_y,
                                                                                    IMAGE_SIZE,
                                                                                    IMAGE_SIZE);                                                        

                                                        // A picture is drawn only when the handler's array
                                                        // exists, is long enough and holds a texture for
                                                        // this slot; otherwise the row has no picture.
                                                        if (ffiHandler.images != null)
                                                                if (ffiHandler.images.Length > i)
                                                                {
                                                                        if (ffiHandler.images[i] != null)
                                                                        {
                                                                                if (ffiHandler.images[i].width == ffiHandler.images[i].height)
                                                                                {
                                                                                        // no texture coords
                                                                                        GUI.DrawTexture(fbImageRect, ffiHandler.images[i]);
                                                                                }
                                                                                else
                                                                                {
                                                                                        // crop to a centred square
                                                                                        float xOffset = 0.0f;
                                                                                        float yOffset = 0.0f;
                                                                                        float xCoord = 1.0f;
                                                                                        float yCoord = 1.0f;
                                                                                        // Crops non-square pictures to their centred square
                                                                                        // through texture coordinates, e.g. 200x100 gives
                                                                                        // xCoord 0.5 and xOffset 0.25, the middle half of
                                                                                        // the width; tall pictures are cropped the same way
                                                                                        // vertically.
                                                                                        if (ffiHandler.images[i].width > ffiHandler.images[i].height)
                                                                                        {
                                                                                                xCoord = (float)ffiHandler.images[i].height / (float)ffiHandler.images[i].width;
                                                                                                xOffset = (1.0f - xCoord) * 0.5f;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                                yCoord = (float)ffiHandler.images[i].width / (float)ffiHandler.images[i].height;
                                                                                                yOffset = (1.0f - yCoord) * 0.5f;
                                                                                        }

                                                                                        GUI.DrawTextureWithTexCoords(fbImageRect, ffiHandler.images[i], new Rect(xOffset, yOffset, xCoord, yCoord));
                                                                                }
                                                                        }
                                                                } // images done

                                                        Rect tempRect = recordRect;
                                                        // The name label starts after the picture and its
                                                        // gaps (80 + 2 x 10 = 100 units) and stops short of
                                                        // the Invite button's width.
                                                        int frameAcc = IMAGE_SIZE + (image_gap_x << 1);
                                                        tempRect.x += frameAcc;
                                                        tempRect.width -= (frameAcc + buttonBG.width);
                                                        GUI.Label(tempRect, ScreenLeaderboard.GetDisplayName(fb.allFriends[index + i].name, 0));

                                                        // Invite sits right-aligned 10 units inside the row
                                                        // and centred vertically; a click passes this row's
                                                        // fbid to InviteFriendId.
                                                        if (GUI.Button(new Rect(recordRect.x + recordRect.width - buttonBG.width - image_gap_x, recordRect.y + (recordRect.height - buttonBG.height) * 0.5f, buttonBG.width, buttonBG.height), "Invite"))
                                                        {
                                                                fb.InviteFriendId(fb.allFriends[index + i].fbid);
                                                        }

                                                        recordRect.y += recordRect.height + RECORD_GAP;
                                                }

                                                else break;
                                        }
                                }
                                else
                                {
                                        GUI.Box(rect, "Please try again next time.");
                                }

                                // Page buttons sit on the bottom row of the box, 10 units in from
                                // its edges; << starts at the left edge.
                                Rect buttonRect = new Rect(rect.x + RECORD_GAP, rect.y + rect.height - buttonBG.height - RECORD_GAP, buttonBG.width, buttonBG.height);
                                // "<<" is drawn only when index > 0, because && stops before
                                // GUI.Button. ">>" is drawn only while friends remain past this
                                // page: with 10 friends, index 0 shows it (5 < 10) and index 5
                                // does not (10 < 10 is false).
                                if(state == EState.DONE)
                                {
                                        // previous page?
                                        if (index > 0 && GUI.Button(buttonRect, "<<"))
                                        {
                                                index -= MAX_DISPLAY_RECORDS;
                                                // Each page change requests the pictures for the new
                                                // slots.
                                                GetFriendImages();
                                        }

                                        if (fb != null && fb.allFriends != null)
                                        {
                                                if (index + MAX_DISPLAY_RECORDS < fb.allFriends.Length)
                                                {
                                                        // next page?
                                                        buttonRect.x = rect.x + rect.width - buttonBG.width - RECORD_GAP;
                                                        if (GUI.Button(buttonRect, ">>"))
                                                        {
                                                                index += MAX_DISPLAY_RECORDS;
                                                                GetFriendImages();
                                                        }
                                                }
                                        }
                                }



                                // Back is centred horizontally on the same bottom row, in both
                                // DONE and FAIL.
                                buttonRect.x = -buttonBG.width * 0.5f;
                                if (GUI.Button(buttonRect, "Back"))
                                {
                                        // A later Init sets REQUESTING and makes a new request,
                                        // but Init does not re-enable the component.
                                        state = EState.IDLE;
                                        enabled = false;
                                }

                                break;
                }
        }
}
