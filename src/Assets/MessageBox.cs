/*
 * Draws a centred modal dialog with a header, body text, and either OK and Cancel or a single OK
 * button. Show fills the current fields and enables the component, or appends a queue entry if the
 * component is already enabled. A button click runs its callback, disables the component through
 * Hide and, if entries are waiting, arms a 0.1 second timer. ManualUpdate counts that timer down
 * and passes the oldest entry to Show. ManualUpdate and MyOnGUI are not Unity message names, so
 * they run only when other code calls them each frame.
 */
using System.Collections;
using UnityEngine;
using System;

/// <summary>
/// A basic C# MessageBox class with a queue of pending messages.
/// </summary>
public class MessageBox : MonoBehaviour
{
        public delegate void DelegateOnClickOK();

        public delegate void DelegateOnClickCancel();

        public enum MSGTYPE
        {
                OK_CANCEL,
                OK
        }

        // ***** CONSTANTS ***** //
        const int PADDINGS = 20;
        const int BUTTON_HEIGHT = 70;
        const int BUTTON_GAP = 20;

        MSGTYPE type;

        /// <summary>
        /// Set only by OnEnable and OnDisable, so it tracks whether the component is enabled;
        /// because it is static, every instance shares it.
        /// </summary>
        public static bool showing = false;

        public GUISkin mySkin;
        public Texture2D bg;
        public Texture2D fullscreenBG;
        
        int halfScreenWidth;
        int halfScreenHeight;
        float myRatio;
        Matrix4x4 guiMatrix;
        Rect rect;
        int contentWidth;
        int headerHeight;
        int contentHeight;

        int buttonWidth;
        int buttonHeight;

        DelegateOnClickOK delegateOnClickOk;
        DelegateOnClickCancel delegateOnClickCancel;

        string header = "Header";
        string content = "This is content.\nAre you sure to click OK?";

        private struct SMessageQueue
        {
                public MSGTYPE type;
                public string header;
                public string content;
                public DelegateOnClickOK onClickOK;
                public DelegateOnClickCancel onClickCancel;
        }

        /// <summary>
        /// Holds pending SMessageQueue entries in arrival order; index 0 is the next one shown.
        /// </summary>
        ArrayList messageQueue = new ArrayList();

        public static MessageBox me = null;

        void Awake()
        {
                me = this;

                halfScreenWidth = Screen.width >> 1;
                halfScreenHeight = Screen.height >> 1;
                // Scales a 768-unit design height to the screen, e.g. a 1536-pixel-tall screen
                // gives 2; the matrix also moves the design origin to the centre of the screen.
                myRatio = Screen.height / 768f;
                guiMatrix = Matrix4x4.TRS(new Vector3(halfScreenWidth, halfScreenHeight, 0), Quaternion.identity, new Vector3(myRatio, myRatio, 1));

                // Unary minus applies before the shift, so a 601-wide background gives x = -301
                // and the box is centred on the origin.
                rect = new Rect(-bg.width >> 1, -bg.height >> 1, bg.width, bg.height);
                contentWidth = bg.width - (PADDINGS << 1);
                headerHeight = BUTTON_HEIGHT;
                // Splits the height into top padding, header, body, padding before the buttons,
                // the button row and bottom padding, which leaves the body bg.height minus 200.
                contentHeight = bg.height - PADDINGS * 3 - headerHeight - BUTTON_HEIGHT;

                buttonWidth = mySkin.button.normal.background.width;
                buttonHeight = mySkin.button.normal.background.height;
        }

        public void Show(MSGTYPE msgType,
                                         string msgHeader,
                                         string msgContent,
                                         DelegateOnClickOK callerOnClickOK = null,
                                         DelegateOnClickCancel callerOnClickCancel = null
                                  )
        {
                // enabled doubles as the "a box is visible" flag; a request that arrives while a
                // box is visible is queued and does not replace the current text or callbacks.
                if (enabled)
                {
                        // there is one showing
                        // add to message box
                        SMessageQueue msg = new SMessageQueue();
                        msg.type = msgType;
                        msg.header = msgHeader;
                        msg.content = msgContent;
                        msg.onClickOK = callerOnClickOK;
                        msg.onClickCancel = callerOnClickCancel;

                        messageQueue.Add(msg);
                }
                else
                {
                        enabled = true;

                        type = msgType;
                        header = msgHeader;
                        content = msgContent;
                        delegateOnClickOk = callerOnClickOK;
                        delegateOnClickCancel = callerOnClickCancel;
                }
        }

        public void Hide()
        {
                enabled = false;
        }

        public void ManualUpdate()
        {
                // The timer is armed only by CheckIfThereIsPendingMessage after a click, so each
                // queued entry appears once 0.1 seconds of ManualUpdate calls have passed after
                // the previous box closes.
                if (timeToNextMsg > 0) 
                {
                        timeToNextMsg -= Time.deltaTime;
                        if (timeToNextMsg <= 0) 
                        {
                                timeToNextMsg = 0;
                                // The box is disabled at this point, so Show takes its display
                                // branch and does not queue the entry again; RemoveAt(0) then
                                // drops it from the queue.
                                SMessageQueue msg = ((SMessageQueue)messageQueue [0]);
                                Show (msg.type, msg.header, msg.content, msg.onClickOK, msg.onClickCancel);
                                messageQueue.RemoveAt (0);
                        }
                }
        }

        void OnEnable()
        {
                showing = true;
        }

        void OnDisable()
        {
                showing = false;
        }
        
        public void MyOnGUI()
        {
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fullscreenBG);
                GUI.skin = mySkin;
                GUI.matrix = guiMatrix;
                rect = new Rect(-bg.width >> 1, -bg.height >> 1, bg.width, bg.height);
                GUI.DrawTexture(rect, bg);
                rect.x = -(contentWidth >> 1);
                rect.y += PADDINGS;
                rect.width = contentWidth;
                rect.height = headerHeight;
                GUI.Label(rect, header);
                rect.x = -(contentWidth >> 1);
                rect.y += headerHeight;
                rect.width = contentWidth;
                rect.height = contentHeight;
                GUILayout.BeginArea(rect);
                GUILayout.Label(content, "MessageContent");
                GUILayout.EndArea();

                switch (type)
                {
                        case MSGTYPE.OK_CANCEL:
                                // OK sits left of centre and Cancel right of centre, each
                                // BUTTON_GAP away from the centre line.
                                rect.x = -buttonWidth-BUTTON_GAP;
                                rect.y += contentHeight+PADDINGS;
                                rect.width = buttonWidth;
                                rect.height = buttonHeight;
                                if (GUI.Button(rect, "OK"))    MessageBoxOnClickOK();
                                rect.x = BUTTON_GAP;
                                if (GUI.Button(rect, "Cancel"))
                                {
                                        SFX.PlayOneShot(SFX.SFXType.Click);
                                        MessageBoxOnClickCancel();
                                }
                                break;
                        case MSGTYPE.OK:
                                rect.x = -(buttonWidth>>1);
                                rect.y += contentHeight+PADDINGS;
                                rect.width = buttonWidth;
                                rect.height = buttonHeight;
                                if (GUI.Button(rect, "OK"))
                                {
                                        SFX.PlayOneShot(SFX.SFXType.Click);
                                        MessageBoxOnClickOK();
                                }
                                break;
                }

                GUI.matrix = Matrix4x4.identity;
        }

        void MessageBoxOnClickOK()
        {
                // The callback runs before Hide and before the queue check, so a Show call made
                // inside the callback still sees the box enabled, and its request is queued.
                if (delegateOnClickOk != null)
                {
                        delegateOnClickOk();
                        delegateOnClickOk = null;
                }

                Hide();

                CheckIfThereIsPendingMessage();
        }

        void MessageBoxOnClickCancel()
        {
                if (delegateOnClickCancel != null)
                {
                        delegateOnClickCancel();
                        delegateOnClickCancel = null;
                }

                Hide();
                
                CheckIfThereIsPendingMessage();
        }

        float timeToNextMsg = 0f;
        void CheckIfThereIsPendingMessage()
        {
                // With an empty queue timeToNextMsg stays 0, so ManualUpdate does nothing.
                if (messageQueue.Count > 0)
                {
                        timeToNextMsg = 0.1f;
                }

        }

        /// <summary>
        /// Wraps words greedily at about 30 characters: a newline goes in before any word that
        /// would push the running length past 30. Each word is followed by a space that counts
        /// toward the length, so the result ends with a space. Example: with two 20-letter words,
        /// the first fits (0+20) and the length becomes 21; the second gives 41 &gt; 30 and starts
        /// a new line. If the first word is longer than 30, the result begins with a newline.
        /// </summary>
        public static string WrapContentText(string s)
        {
                string result = string.Empty;
                string[] words = s.Split(' ');
                int wordLength = 0;
                for (int i = 0; i < words.Length; ++i)
                {
                        if (wordLength + words[i].Length > 30)
                        {
                                result += "\n";

                                wordLength = 0;
                        }
                        result += words[i] + " ";
                        wordLength += words[i].Length + 1;
                }

                return result;
        }

}
