/*
 * A test screen that logs in to Facebook on Android, reads the user id from a graph 'me' request,
 * and posts a 'getter' form to the game server, logging fields of the JSON reply. OnEnable and
 * OnDisable subscribe and unsubscribe the session-opened and login-failed handlers in pairs. A
 * successful login asks for 'me'. GraphRequestHandler stores the id and starts
 * RequestGameSettingsInfo, which the POST button can also start directly. The reply or the error
 * text is kept in result, and OnGUI shows it in a box below the buttons.
 */
using UnityEngine;
using Prime31;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ServerPosterTest : MonoBehaviour
{
    private string result = string.Empty;
    private string userId = string.Empty;
    /// <summary>
    /// Every handler added here is removed in OnDisable, so a disabled component receives no login
    /// events.
    /// </summary>
    void OnEnable ()
    {
        // Listen to all important events to be informed of what's happening
        FacebookManager.sessionOpenedEvent += myLoginSucceeded;
        FacebookManager.loginFailedEvent += myLoginFailed;
    }
    void OnDisable ()
    {
        //remove all the event handlers
        FacebookManager.sessionOpenedEvent -= myLoginSucceeded;
        FacebookManager.loginFailedEvent -= myLoginFailed;
    }
    
    void myLoginSucceeded ()
    {
        Debug.Log ("login succeeded. (class ServerPosterTest)");
        // The reply to 'me' arrives in GraphRequestHandler, which begins the server request.
        Facebook.instance.graphRequest ("me", HTTPVerb.GET, GraphRequestHandler);
    }
    
    void myLoginFailed (string error)
    {
        Debug.Log ("login failed. error: " + error + " (class ServerPosterTest)");
    }
    
    /// <summary>
    /// Returns early on any error or on a null result. Otherwise it expects a Hashtable holding an
    /// 'id' entry.
    /// </summary>
    void GraphRequestHandler (string error, object obj)
    {
        if (error != null)
            return;
        if (obj == null)
            return;
        
        Hashtable reqHast = obj as Hashtable;
    
        userId = reqHast ["id"].ToString ();
        
        ResultLogger.logHashtable (reqHast);
        result ="userId: " + userId;
        StartCoroutine (RequestGameSettingsInfo ());
    }
    
    // Use this for initialization
    void Start ()
    {
        
    }
    
    // Update is called once per frame
    void Update ()
    {
        
    }
    
    void OnGUI ()
    {
        Rect controlBound = new Rect (0, 0, 200, 50);
        // Calls login and then logs in again asking for the email and user_games_activity read
        // permissions.
        if (GUI.Button (controlBound, "LOGIN")) {
            FacebookAndroid.login ();
            string[] perms = new string[] { "email", "user_games_activity"};
            FacebookAndroid.loginWithReadPermissions (perms);
            
        }
        // The buttons are 200x50. LOGOUT sits at x 200, POST starts a second row at y 50, and the
        // result box fills the screen below y 100.
        controlBound.x += controlBound.width;
        
        if (GUI.Button (controlBound, "LOGOUT")) {
            FacebookAndroid.logout ();
        }

        controlBound.x = 0;
        controlBound.y += controlBound.height;
        
        if (GUI.Button (controlBound, "POST")) {
            Debug.Log("About to Post");
            // POST can run before any login, in which case the form sends an empty user id.
            StartCoroutine (RequestGameSettingsInfo ());
        }
        
        GUI.Box (new Rect (0, controlBound.y + controlBound.height, Screen.width, Screen.height - controlBound.y- controlBound.height), result);
    }
    
    /// <summary>
    /// Posts the fields api, me=getter, fi (user id), at (access token) and di (a fixed text) to
    /// the server.
    /// </summary>
    public IEnumerator RequestGameSettingsInfo ()
    {
        string url = "https://ttxrevolution.pelvivik.com/games/index/2.0";
        WWWForm form = new WWWForm ();
        form.AddField ("api", "TRUE");
        form.AddField ("me", "getter");
        
        bool hardcoded = false;
        // With hardcoded false, fi and at come from the login above.
        if (hardcoded) {
            form.AddField ("fi", "<FACEBOOK_USER_ID>");
            form.AddField ("at", "<FACEBOOK_ACCESS_TOKEN>");
        } else {
            form.AddField ("fi", userId);
            form.AddField ("at", Facebook.instance.accessToken);
        }
        form.AddField ("di", "device id");
        
        Debug.Log ("userId: " + userId);
        // The token itself is never logged, only whether it is empty.
        Debug.Log ("Facebook.instance.accessToken: " + (string.IsNullOrEmpty (Facebook.instance.accessToken) ? "<empty>" : "<hidden>"));
        
        WWW www = new WWW (url, form);
        yield return www;
        
        // An error takes priority over the body. A body starting with '{' is treated as JSON, and
        // anything else is logged as a server error.
        if (www.error != null && www.error != string.Empty) {
            result = www.error;
        } else if (www.text.StartsWith ("{")) {
            result = www.text;
            Debug.Log("www.text\n" + www.text);
            Debug.Log("\t\t\tAbout to convert to json object");
            // The lookups below index result.Player directly and expect the reply to contain those
            // objects.
            JsonData json = JsonMapper.ToObject(www.text);
            if (json["up-to-date"] == null) {
                Debug.Log("json[\"up-to-date\"] is null");
            } else {
                Debug.Log(json["up-to-date"].IsBoolean ?
                          "is boolean" + json["up-to-date"].ToString()
                          : "NOT boolean");
            }
            Debug.Log("json[\"result\"].Count " + json["result"].Count);
            Debug.Log("json[\"result\"][\"Player\"][\"game_mode\"] is " + json["result"]["Player"]["game_mode"].ToString());
            Debug.Log("json[\"result\"][\"Player\"][\"fb_id\"] is " + json["result"]["Player"]["fb_id"].ToString());
            Debug.Log("json[\"result\"][\"Player\"][\"bonus\"] is " + (json["result"]["Player"]["bonus"] != null ?
                      json["result"]["Player"]["bonus"].ToString() : "null"));
        } else {
            Debug.Log ("server has return error\n" + www.text);
        }
        Debug.Log ("result\n" + result);
    }
}
