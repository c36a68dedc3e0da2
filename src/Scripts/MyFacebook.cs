/*
 * Test screen for the Facebook Android plugin: Start initializes the plugin, OnGUI draws Login and
 * Dialog buttons above a text area showing debugString, and each step and login callback appends a
 * line to that string.
 */
using UnityEngine;

public class MyFacebook : MonoBehaviour
{
	private string debugString		= string.Empty;
		
	void Start()
	{
		debugString		+= "about to init\n";
		FacebookAndroid.init();
		debugString		+= "init done\n";
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Starts a login when no session is valid; once one is, the same button posts a test message
	/// instead.
	/// </summary>
	void FacebookLogin()
	{
		if( !FacebookAndroid.isSessionValid() )
		{	
			debugString				+= "logging in...\n";
			FacebookAndroid.login();
		}
		else
		{
			debugString				+= "posting to wall...\n";
			PostToWall();
		}
	}

	void PostToWall()
	{
		Facebook.instance.postMessage( "test", completionHandler );
	}

	// completion handler, simply ignore it for this sample
	void completionHandler( string s, object o )
	{
	}

	/// <summary>
	/// Handlers are added on enable and removed on disable, so login events do not reach a disabled
	/// component.
	/// </summary>
	private void OnEnable()
	{
		FacebookManager.sessionOpenedEvent	+= myLoginSucceeded;
		FacebookManager.loginFailedEvent	+= myLoginFailed;
	}

	private void OnDisable()
	{
		FacebookManager.sessionOpenedEvent	-= myLoginSucceeded;
		FacebookManager.loginFailedEvent	-= myLoginFailed;
	}

	void myLoginSucceeded()
	{
		debugString				+= "login succeeded.\n";
	}

	void myLoginFailed(string s)
	{
		debugString				+= "login failed.\n";
		debugString				+= s + "\n";
	}

	private void OnGUI()
	{
		if( GUI.Button( new Rect( 0, 20, 100, 40 ), "Login" ) )
			FacebookLogin();
		
		if( GUI.Button( new Rect( 100, 20, 100, 40 ), "Dialog" ) )
			FacebookAndroid.showDialog( "oauth", null );
		
		GUI.TextArea( new Rect( 20, 50, Screen.width - 40, Screen.height - 50 ), debugString );
	}
}
