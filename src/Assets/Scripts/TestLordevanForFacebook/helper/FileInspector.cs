/*
 * An on-screen debug panel, drawn with immediate-mode GUI, that lists the files in one folder and
 * shows the text of a chosen file, the last server reply, or a dump of game statistics. Start
 * picks the folder: the asset data path in the editor and the persistent data path on a device. It
 * then sizes the scroll areas from the skin's scrollbar width and calls Refresh to fill the file
 * arrays. Each frame, OnGUI switches on page. HIDE shows one button. FILE_LIST shows toolbar
 * buttons and a scrolling list of names. FILE_CONTENT shows content in a scroll view with a Back
 * button.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Serialization;
using Prime31;

public class FileInspector:MonoBehaviour
{
    private const int BASE_X = 0;
    private const int BASE_Y = 70;
    private const int PANEL_WIDTH = 500;
    private const int PANEL_HEIGHT = 600;
    private const int BLOCK_HEIGHT = 60;
    /// <summary>
    /// The content view is 500 * 2 - 100 = 900 pixels wide before the scrollbar width is added.
    /// </summary>
    private const int CONTENT_PANEL_WIDTH = PANEL_WIDTH * 2 - 100;
    /// <summary>
    /// Used with BLOCK_HEIGHT to estimate text height: every 70 characters of content count as one
    /// 60-pixel line.
    /// </summary>
    private const int AVERAGE_NUM_CHARACTERS_PER_LINE = 70;
    public GUISkin skin;
    enum EPage
    {
        HIDE,
        FILE_LIST,
        FILE_CONTENT
    }
    
    private string fullPath;
    /// <summary>
    /// Full paths filled by Refresh. shortfiles holds, at the same index, the part after the last
    /// '/'.
    /// </summary>
    private string[] files;
    private string[] shortfiles;
    /// <summary>
    /// Both scroll views share this position, and only ReadFile resets it to zero.
    /// </summary>
    private Vector2 scrollPosition;
    private Rect visibleRect;
    private Rect fullRect;
    private Rect contentVisibleRect;
    private Rect contentFullRect;
    /// <summary>
    /// Starts as HIDE because it is the enum's first value.
    /// </summary>
    private FileInspector.EPage page;
    private string content;

    void Start()
    {
        if(Application.isEditor)
        {
            fullPath = Application.dataPath;
        }
        else
        {
            fullPath = Application.persistentDataPath;
        }
        // The scrollbar width is added so that the 500-pixel-wide buttons fit beside the bar.
        visibleRect = new Rect(BASE_X, BASE_Y, PANEL_WIDTH + skin.verticalScrollbar.fixedWidth, PANEL_HEIGHT); 
        contentVisibleRect = new Rect(BASE_X, BASE_Y, CONTENT_PANEL_WIDTH + skin.verticalScrollbar.fixedWidth, PANEL_HEIGHT);
        // The content area copies the visible rect's position and height, but its width is 900 so
        // the text never scrolls sideways. Its height is replaced by the estimate for each loaded
        // text.
        contentFullRect = contentVisibleRect;
        contentFullRect.width = CONTENT_PANEL_WIDTH;
        Refresh();
    }

    /// <summary>
    /// Reloads the file list from fullPath; Directory.GetFiles returns files only, not subfolders.
    /// The list area is 60 pixels per file, so 12 files give a 720-pixel-tall list.
    /// </summary>
    private void Refresh()
    {
        files = Directory.GetFiles(fullPath);
        shortfiles = new string[files.Length];
        for(int i=0; i<files.Length; i++)
        {
            // Only '/' counts as a separator. With no '/' the index is -1 and the whole path is
            // kept as the name.
            int index = files[i].LastIndexOf("/");
            shortfiles[i] = files[i].Substring(index + 1, files[i].Length - index -1);
        }
        fullRect = new Rect(visibleRect.x, visibleRect.y, PANEL_WIDTH, BLOCK_HEIGHT * files.Length);
    }

    void OnGUI()
    {
        GUI.depth = 0;
        if(page != EPage.HIDE)
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
        // Scales all later controls by ScreenUtils.myRatio on both axes, so the pixel constants
        // here are in unscaled layout units.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(ScreenUtils.myRatio, ScreenUtils.myRatio, 1.0f));
        GUI.skin = skin;
        switch(page)
        {
        case EPage.HIDE:
            if(GUI.Button(new Rect(0, 0, 100, 60), "Show" ))
            {
                this.page = EPage.FILE_LIST;
            }
            break;
        case EPage.FILE_LIST:
            // Buttons are 100 wide and placed every 150 pixels: Refresh at 0, Json at 150, Game
            // Var at 300, Be Rich at 450, Test Dialog at 600 and Hide at 750.
            int x = 0, offset = 150;
            if(GUI.Button(new Rect(x, 0, 100, 60), "Refresh" ))
            {
                this.Refresh();
            }
            x += offset;
            if(GUI.Button(new Rect(x, 0, 100, 60), "Json" ))
            {
                // Reads the last reply body kept by the ServerManager singleton, so
                // ServerManager.me must already be set.
                content = ServerManager.me.www_text;
                // Puts a line break before each listed key so that the one-line JSON reply reads
                // as separate lines in the label.
                content = content.Replace("\"up-to-date\"", "\n\"up-to-date\"");
                content = content.Replace("\"version\"", "\n\"version\"");
                content = content.Replace("\"Achievement\"", "\n\"Achievement\"");
                content = content.Replace("\"GameSetting\"", "\n\"GameSetting\"");
                content = content.Replace("\"GameMessage\"", "\n\"GameMessage\"");
                content = content.Replace("\"result\"", "\n\"result\"");
                content = content.Replace("\"Player\"", "\n\"Player\"");
                content = content.Replace("{\"id\"", "\n{\"id\"");
                // The estimate is length * 60 / 70 with a floor of 600. For example, 1400
                // characters give 1200 pixels, while 350 characters give 300 and so use 600.
                contentFullRect.height = Mathf.Max(content.Length * BLOCK_HEIGHT / AVERAGE_NUM_CHARACTERS_PER_LINE, PANEL_HEIGHT);
                this.page = EPage.FILE_CONTENT;
            }
            x += offset;
            if(GUI.Button(new Rect(x, 0, 100, 60), "Game Var" ))
            {
                // The content height is not recomputed here, so the view keeps the last height set
                // by Json or ReadFile, or else the initial 600.
                content = "Game class variables:\n";
                content += "lifetime jump: " + Game.lifeTimeJump + "\n";
                content += "lifetime chair: " + Game.lifeTimeChair + "\n";
                content += "lifetime wheelie: " + Game.lifeTimeWheelie + "\n";
                content += "lifetime drift: " + Game.lifeTimeDrift + "\n";
                content += "lifetime distance: " + Game.lifeTimeDistance + "\n";
                content += "lifetime coin: " + Game.lifeTimeCoins + "\n\n";
                content += "bestscore\n";
                content += "    score: " + Game.bestScore.score + "\n";
                content += "    distance: " + Game.bestScore.distance + "\n";
                content += "    achievements: " + Game.bestScore.achievement + "\n";
                content += "    oils: " + Game.bestScore.oils + "\n";
                content += "    coins: " + Game.bestScore.coins + "\n";
                this.page = EPage.FILE_CONTENT;
            }
            x += offset;
            if(GUI.Button(new Rect(x, 0, 100, 60), "Be Rich" ))
            {
                // Adds one million to the lifetime coin total held by Game.
                Game.lifeTimeCoins += 1000000; 
            }

            x += offset;
            if(GUI.Button(new Rect(x, 0, 100, 60), "Test Dialog" ))
            {
                // Opens an app-request dialog through the Facebook Android plugin, using a fixed
                // title and message.
                var options = new Dictionary<string, string>();
                options.Add("method", "apprequests");
                options.Add("title", "Come Join Us!");
                options.Add("message", "Yo! Try to beat me!");
                FacebookAndroid.showDialog("apprequests", options);
            }
            x += offset;
            if(GUI.Button(new Rect(x, 0, 100, 60), "Hide" ))
            {
                this.page = EPage.HIDE;
            }
            // The toolbar above is drawn even when no file list exists yet.
            if(files == null)
            {
                return;
            }            
            
            // Each button starts at the scroll view's own offset and moves down 60 per file, which
            // matches the height Refresh gave fullRect.
            Rect blockRect = new Rect(BASE_X, BASE_Y, PANEL_WIDTH, BLOCK_HEIGHT);
            
            scrollPosition = GUI.BeginScrollView(visibleRect, scrollPosition, fullRect);
            for(int i=0; i<files.Length; i++)
            {
                
                if(GUI.Button(blockRect, shortfiles[i]))
                {
                    // ReadFile switches the page at once, but the rest of this frame's list is
                    // still drawn.
                    ReadFile(files[i]);                
                }
                blockRect.y += blockRect.height;
            }
            GUI.EndScrollView();
            break;
        case EPage.FILE_CONTENT:
            // The box and label fill the whole estimated content rect, so the label wraps its text
            // across that height.
            scrollPosition = GUI.BeginScrollView(contentVisibleRect, scrollPosition, contentFullRect);
            GUI.Box(contentFullRect, string.Empty);
            GUI.Label(contentFullRect, content);
            
            GUI.EndScrollView();
            // Back is drawn after the scroll view in the top-left toolbar corner. It does not
            // reset scrollPosition.
            if(GUI.Button(new Rect(0, 0, 100, 60), "Back" ))
            {
                this.page = EPage.FILE_LIST;
            }
            break;
        }
    }

    /// <summary>
    /// Logs the result object of a Facebook graph request through ResultLogger.
    /// </summary>
    void onGraphRequestComplete (string error, object obj)
    {
        Debug.Log ("---- onGraphRequestComplete ----");
        ResultLogger.logObject (obj);
    }
    /// <summary>
    /// The extension is the text after the last '.'. A path with no dot uses the whole path as the
    /// extension. Files ending in xml or txt are read whole; any other extension shows a
    /// not-supported message. In every case the page switches to content, scrolled to the top.
    /// </summary>
    private void ReadFile(string filePath)
    {
        int index = filePath.LastIndexOf(".");
        string extendName = filePath.Substring(index+1, filePath.Length-index-1);
        if(extendName == "xml" || extendName == "txt")
        {
            FileInfo file = new FileInfo(filePath);
            StreamReader stream = file.OpenText();
            content = stream.ReadToEnd();
            stream.Close();
            if(extendName == "xml")
            {
                // Each '><' becomes '>\n<', which puts adjacent tags on separate lines. The next
                // replacements also start some attribute names on new lines.
                content = content.Replace("><", ">\n<");
                content = content.Replace("lifetime=", "\n  lifetime=");
                content = content.Replace("stunt_jump=", "\n  stunt_jump=");
                content = content.Replace("lifetime_stunt_jump", "\n  lifetime_stunt_jump");
                content = content.Replace("lifetime_stunt_drift", "\n  lifetime_stunt_drift");
            }
            contentFullRect.height = Mathf.Max(content.Length * BLOCK_HEIGHT / AVERAGE_NUM_CHARACTERS_PER_LINE, PANEL_HEIGHT);
        }
        else
        {
            content = extendName + " is not supported at the moment";
        }
        this.page = EPage.FILE_CONTENT;
        scrollPosition = Vector2.zero;
    }
}
