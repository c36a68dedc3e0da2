/*
 * A scene component that talks to the game server with two form POSTs: one fetches game settings
 * for the Facebook user, the other sends the best score. RetrieveGameSettingsInfo first gets a
 * Facebook user id, either by logging out and asking FacebookTaskWrapper for it or by using a
 * hardcoded one. The static callbacks then unsubscribe themselves and start the fetch coroutine on
 * the me instance. The fetch keeps the raw reply in www_text, passes JSON to ServerData.Parse and
 * shows failures in a MessageBox. It then tells Menu the update is finished. SendBestScore posts a
 * JSON array built from Game.bestScore and shows the server's answer.
 */
using UnityEngine;
using Prime31;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ServerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. The static callbacks and other classes reach the component through it.
    /// </summary>
    public static ServerManager me;
    [HideInInspector]
    public static string rawURL = "https://ttxrevolution.pelvivik.com/games/index/";
    /// <summary>
    /// Parser for the settings reply. The fetch coroutine yields the value returned by its Parse
    /// method.
    /// </summary>
    private ServerData sd = new ServerData();
    public AchievementManager am;
    private static Dictionary<string, int> w;
    [HideInInspector]
    public string www_text = string.Empty;

    /// <summary>
    /// A second instance logs an error but still replaces me, so the most recently awakened
    /// instance is the one used.
    /// </summary>
    void Awake ()
    {
        if (me != null) {
            Debug.LogError ("There must be only one instance of class ServerManager at a time. This instance is found in game object named " + gameObject.name);
        }
        me = this;
    }

    /// <summary>
    /// Both branches lead to OnFacebookUserIdReady, though on the plugin branch OnFailed can run
    /// instead. The handlers are attached before RequestUserId so that a callback raised during
    /// that call is not missed.
    /// </summary>
    public static void RetrieveGameSettingsInfo ()
    {
        if (FacebookTaskWrapper.bUseHardcodedFacebookUserId == false) {
            FacebookAndroid.logout ();
            FacebookTaskWrapper.me.onFacebookUserIdReady += OnFacebookUserIdReady;
            FacebookTaskWrapper.me.onFailed += OnFailed;
            Debug.Log ("About to call RequestUserId");
            FacebookTaskWrapper.me.RequestUserId ();
        } else {
            Debug.Log ("Use hardcoded facebook user id");
            OnFacebookUserIdReady ();
        }
    }

    public static void OnFacebookUserIdReady ()
    {
        Debug.Log ("ServerManager.OnFacebookUserIdReady !!!");
        // Each callback removes both handlers, so a later RetrieveGameSettingsInfo does not stack
        // duplicate subscriptions.
        FacebookTaskWrapper.me.onFacebookUserIdReady -= OnFacebookUserIdReady;
        FacebookTaskWrapper.me.onFailed -= OnFailed;
        ServerManager.me.StartCoroutineRequestGameSettingsInfo ();
    }

    public static void OnFailed (string reason)
    {
        Debug.Log ("Server communication process has failed because \"" + reason + "\"");
        FacebookTaskWrapper.me.onFailed -= OnFailed;
        FacebookTaskWrapper.me.onFacebookUserIdReady -= OnFacebookUserIdReady;
        // Menu is notified even on failure, so it never waits on a request that will not finish.
        ServerManager.me.TellMenuThatUpdateHasComplete ("OnFailed reason:" + reason);
    }

    void StartCoroutineRequestGameSettingsInfo ()
    {
        StartCoroutine (WWWRequestGameSettingsInfo ());
    }
    
    /// <summary>
    /// Sends api, me=getter, fi (user id), at (access token), di (device id) and dt=1 to rawURL
    /// followed by ServerData.version.
    /// </summary>
    IEnumerator WWWRequestGameSettingsInfo ()
    {
        WWWForm form = new WWWForm ();
        form.AddField ("api", "TRUE");
        form.AddField ("me", "getter");
        form.AddField ("fi", FacebookTaskWrapper.FacebookUserId);
        form.AddField ("at", FacebookAndroid.getAccessToken ());
        form.AddField ("di", SystemInfo.deviceUniqueIdentifier);
        form.AddField ("dt", "1");
        
        Debug.Log ("userId: " + FacebookTaskWrapper.FacebookUserId);
        // Access tokens are logged only as empty or hidden, while the device identifier is logged
        // in full.
        Debug.Log ("Facebook.instance.accessToken_ori: " + (string.IsNullOrEmpty (Facebook.instance.appAccessToken) ? "<empty>" : "<hidden>"));
        Debug.Log ("tum is session valid: " + FacebookAndroid.isSessionValid ());
        Debug.Log ("Facebook.instance.accessToken_tumaa: " + (string.IsNullOrEmpty (FacebookAndroid.getAccessToken ()) ? "<empty>" : "<hidden>"));
        Debug.Log ("deviceUniqueIdentifier: " + SystemInfo.deviceUniqueIdentifier);

        string url = rawURL + ServerData.version;
        WWW www = new WWW (url, form);
        yield return www;
        
        // A transport error shows its text in a message box. Otherwise the body is stored, and it
        // counts as JSON only if it starts with '{'.
        if (www.error != null && www.error != string.Empty) {
            Debug.Log ("error retrieving from url \"" + url + "\" with form " + form + "\nwww.error = " + www.error);
            string messageBoxContent = MessageBox.WrapContentText (www.error);
            MessageBox.me.Show (MessageBox.MSGTYPE.OK, "Server Update Failed", messageBoxContent, null, null);
        } else {
            www_text = www.text;
            if (www.text.StartsWith ("{")) {
                Debug.Log("www.text\n" + www.text);
                yield return sd.Parse(www.text);
            } else {
                Debug.Log ("server has return error\n" + www.text);
                string extractedErrorText = string.Empty;
                // For a body starting with '<', the fixed internal-error text is shown if that
                // phrase appears. If not, the text up to, but not including, the first '>' is
                // shown; '<html><body>' gives '<html'.
                if (www.text.StartsWith ("<")) {
                    int indexOfErrorMessage = www.text.IndexOf ("An Internal Error Has Occurred.");
                    if (indexOfErrorMessage != -1) {
                        extractedErrorText = "An Internal Error Has Occurred.";
                    } else {
                        int closeTagIndex = www.text.IndexOf (">");
                        if (closeTagIndex != -1) {
                            extractedErrorText = www.text.Substring (0, closeTagIndex);
                        }
                    }
                }
                MessageBox.me.Show (MessageBox.MSGTYPE.OK, "Error", "Server didn't return json string.\n" + extractedErrorText + "\nPlease try again later.", null, null);
            }
        }
        
        // Reached after every outcome of the request, and always passes no error text.
        TellMenuThatUpdateHasComplete (null);
    }

    public void SendBestScore ()
    {
        StartCoroutine (WWWSendBestScore ());
    }
    
    /// <summary>
    /// Builds a JSON array with one object. For example, score 1200, distance 350, achievement
    /// "3,5", oils 2 and coins 40 give
    /// [{"score":1200,"distance":350,"achievements":[3,5],"oils":2,"coins":40}]. The achievement
    /// text goes inside the brackets unchanged, so it must already be JSON values separated by
    /// commas.
    /// </summary>
    private string GetPAString ()
    {
        string str = "[{";
        str += "\"score\":" + Game.bestScore.score.ToString () + ",";
        str += "\"distance\":" + Game.bestScore.distance + ",";
        str += "\"achievements\":[" + Game.bestScore.achievement;
        str += "],";
        str += "\"oils\":" + Game.bestScore.oils + ",";
        str += "\"coins\":" + Game.bestScore.coins;
        str += "}]";
        Debug.Log ("GetPAString () is about to return " + str);
        return  str;
    }

    /// <summary>
    /// Same fields as the settings fetch, but with me=setter and the score payload in pa, and
    /// without dt.
    /// </summary>
    IEnumerator WWWSendBestScore ()
    {
        WWWForm form = new WWWForm ();
        form.AddField ("api", "TRUE");
        form.AddField ("me", "setter");
        form.AddField ("fi", FacebookTaskWrapper.FacebookUserId);
        form.AddField ("at", FacebookAndroid.getAccessToken ());
        form.AddField ("di", SystemInfo.deviceUniqueIdentifier);
        form.AddField ("pa", GetPAString ());
        
        Debug.Log ("SystemInfo.deviceUniqueIdentifier = " + SystemInfo.deviceUniqueIdentifier);
        Debug.Log ("FacebookTaskWrapper.FacebookUserId = " + FacebookTaskWrapper.FacebookUserId);
        Debug.Log ("Game.bestScore.score = " + Game.bestScore.score);
        Debug.Log ("FacebookTaskWrapper.FacebookAccessToken = " + (string.IsNullOrEmpty (FacebookTaskWrapper.FacebookAccessToken) ? "<empty>" : "<hidden>"));

        string url = rawURL + ServerData.version;
        WWW www = new WWW (url, form);
        yield return www;
        
        if (www.error != null && www.error != string.Empty) {
            Debug.Log ("error retrieving from url \"" + url + "\nwww.error = " + www.error);
            string messageBoxContent = MessageBox.WrapContentText(www.error);
            MessageBox.me.Show (MessageBox.MSGTYPE.OK, "Sending Best Score Failed", messageBoxContent, null, null);
        } else if (www.text.IndexOf ("An Internal Error") != -1) {
            int i1 = www.text.IndexOf ("An Internal Error");
            int i2 = www.text.IndexOf ("<", i1);
            Debug.Log ("url: " + url);
            Debug.Log ("ERROR: www.text = \n" + www.text);
            
            string messageBoxContent = MessageBox.WrapContentText(www.text.Substring (i1, i2 - i1));
            MessageBox.me.Show (
                MessageBox.MSGTYPE.OK, 
                "Sending Best Score Failed",
                ">" + messageBoxContent + "<",
                null,
                null);
        } else {
            Debug.Log ("url: " + url);
            Debug.Log ("www.text = \n" + www.text);
            
            // Any other body is read as the setter reply. A positive result.error adds the code,
            // and the message if one is present, to the confirmation.
            SendingBestScoreObject res;
            ParseReturnedResultAfterSendingBestScore (www.text, out res);
            string my_error_string = string.Empty;
            if (res.result.error > 0) {
                my_error_string += "\nerror:" + res.result.error + (res.result.message != null ? "\n" + res.result.message : string.Empty);
            }
            MessageBox.me.Show (
                MessageBox.MSGTYPE.OK, 
                "Best Score Sent",
                "Your best score is " + Game.bestScore.score + "." + my_error_string,
                null,
                null);
        }
    }
    /// <summary>
    /// The fields read from the setter reply: the up-to-date flag, the version text and a nested
    /// result.
    /// </summary>
    private struct SendingBestScoreObject
    {
        public bool up_to_date;
        public string version;
        public SendingBestScoreResult result;
    }
    private struct SendingBestScoreResult
    {
        public int error;
        public string message;
    }
    /// <summary>
    /// Walks the LitJson token stream rather than mapping to a type. Each property name is
    /// remembered, and the next token's value fills the field of that name at any depth, so 'error'
    /// or 'message' inside result set res.result. Names not listed, including 'result' whose next
    /// token starts an object, are cleared without effect.
    /// </summary>
    private void ParseReturnedResultAfterSendingBestScore (string text, out SendingBestScoreObject res)
    {
        res = new SendingBestScoreObject ();
        
        JsonReader reader = new JsonReader (text);
        string payload_type = string.Empty;
        
        while (reader.Read ()) {
            // The token kind is compared by its enum name as text.
            if (reader.Token.ToString () == "PropertyName" && reader.Value != null) {
                payload_type = reader.Value.ToString ();
            } else {
                if (payload_type != null) {
                    switch (payload_type) {
                    case "up-to-date":
                        res.up_to_date = reader.Value.ToString ().ToLower () == "true";
                        break;
                    case "version":
                        res.version = reader.Value.ToString ();
                        break;
                    case "error":
                        int val = 0;
                        // TryParse leaves val at 0 when the text is not an integer, as with "" or
                        // "3a", so the reply then reads as having no error.
                        int.TryParse (reader.Value.ToString (), out val);
                        res.result.error = val;
                        break;
                    case "message":
                        res.result.message = reader.Value.ToString ();
                        break;
                    }
                    payload_type = string.Empty;
                }
            }
        }
        
        reader.Close ();
        reader = null;
    }

    /// <summary>
    /// Logs the error only when one is given, then always notifies Menu.me, which must exist.
    /// </summary>
    private void TellMenuThatUpdateHasComplete (string error)
    {
        if (error != null)
            Debug.Log ("TellMenuThatUpdateHasComplete with error:" + error);
        Menu.me.BeenToldThatUpdateHasComplete ();
    }
}
