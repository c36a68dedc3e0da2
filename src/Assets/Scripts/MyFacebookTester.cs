/*
 * Draws an on-screen test panel for Facebook calls and writes all their results into one shared
 * text log, debugString. OnGUI draws the buttons each frame and shows the log in a scroll view.
 * Get Friends and PostToWall pass completionHandler to Facebook.instance, and the login callbacks
 * add their own lines. completionHandler records the error and the result, then picks a formatter
 * by the result's exact type. The formatters walk nested Hashtables and lists recursively into a
 * StringBuilder.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MyFacebookTester : MonoBehaviour
{
	public MyFacebookTester()
	{
		this.debugString = "Hello\n";
		this.scrollPosition = Vector2.zero;
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void OnEnable()
	{
	}

	public virtual void OnDisable()
	{
	}

	public virtual void myLoginSucceeded()
	{
		debugString = Boo.Lang.Runtime.RuntimeServices.op_Addition(debugString, "login succeeded.\n");
	}

	/// <summary>
	/// Appends a fixed failure line and then the message s that the caller passes in.
	/// </summary>
	public virtual void myLoginFailed(string s)
	{
		debugString = Boo.Lang.Runtime.RuntimeServices.op_Addition(debugString, "login failed.\n");
		debugString = Boo.Lang.Runtime.RuntimeServices.op_Addition(debugString, Boo.Lang.Runtime.RuntimeServices.op_Addition(s, "\n"));
	}

	public virtual void OnGUI()
	{
		// Scales all GUI drawn after this by 2 in x and y, so each 100x50 button rect covers
		// 200x100 screen pixels.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(2f, 2f, 1f));
		if (GUI.Button(new Rect(0f, 20f, 100f, 50f), "Login"))
		{
			FacebookLogin();
		}
		if (GUI.Button(new Rect(100f, 20f, 100f, 50f), "Logout"))
		{
		}
		if (GUI.Button(new Rect(200f, 20f, 100f, 50f), "Get Friends"))
		{
			// The friend list arrives later through completionHandler, which adds it to the
			// on-screen log.
			Facebook.instance.getFriends(new Action<string, object>(this.completionHandler));
		}
		if (GUI.Button(new Rect(300f, 20f, 100f, 50f), "Show Dialog"))
		{
			Dictionary<string, string> hashtable = new Dictionary<string, string>();
			hashtable["client_id"] = "YOUR_APP_ID";
			hashtable["client_secret"] = "YOUR_APP_SECRET";
			hashtable["redirect_uri"] = "https://developers.facebook.com/apps/YOUR_APP_ID/";
		}
		// The rect is in scaled GUI units. With an 800x600 screen it is 360 by 200 units, which
		// the 2x matrix stretches to 720 by 400 pixels.
		Rect position = new Rect(20f, 100f, (Screen.width >> 1) - 40, (Screen.height >> 1) - 100);
		Rect viewRect = position;
		// The content is four screen heights tall, much taller than the viewport, so the log can
		// scroll.
		viewRect.height = Screen.height * 4;
		// The returned offset must be stored back into scrollPosition, or the view snaps back to
		// the top on the next OnGUI call.
		scrollPosition = GUI.BeginScrollView(position, scrollPosition, viewRect);
		GUI.TextField(viewRect, debugString);
		GUI.EndScrollView();
	}

	public virtual void FacebookLogin()
	{
	}

	/// <summary>
	/// Posts two messages, each ending in a random integer from 0 to 499, and both report back
	/// through completionHandler.
	/// </summary>
	public virtual void PostToWall()
	{
		// Let's try a simple message
		Facebook.instance.postMessage(Boo.Lang.Runtime.RuntimeServices.op_Addition("Jing ror ", UnityEngine.Random.Range(0, 500)), new Action<string, object>(this.completionHandler));

		// Now a link message
		Facebook.instance.postMessageWithLink(Boo.Lang.Runtime.RuntimeServices.op_Addition("Jing ror with link 1123", UnityEngine.Random.Range(0, 500)), "www.facebook.com", "facebook link", new Action<string, object>(this.completionHandler));
	}

	public virtual void completionHandler(string error, object result)
	{
		debugString = Boo.Lang.Runtime.RuntimeServices.op_Addition(debugString, Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("\tcompletionHandler\nerror = \"", error), "\"\n, result = \""), result), "\" \n"));
		// Compares exact types, so a subclass of Hashtable does not match here and falls through
		// to the final message.
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(result.GetType(), typeof(UnityScript.Lang.Array)))
		{
			debugString = Boo.Lang.Runtime.RuntimeServices.op_Addition(debugString, this.logArraylist((UnityScript.Lang.Array)Boo.Lang.Runtime.RuntimeServices.Coerce(result, typeof(UnityScript.Lang.Array))));
		}
		else if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(result.GetType(), typeof(Hashtable)))
		{
			debugString = Boo.Lang.Runtime.RuntimeServices.op_Addition(debugString, this.logHashtable((Hashtable)Boo.Lang.Runtime.RuntimeServices.Coerce(result, typeof(Hashtable))));
		}
		else
		{
			debugString = Boo.Lang.Runtime.RuntimeServices.op_Addition(debugString, "result is not a hashtable or arraylist");
		}
	}

	/// <summary>
	/// Coerces each element to a Hashtable, formats it through ResultLogger.addHashtableToString,
	/// and puts a separator line after each entry.
	/// </summary>
	public virtual string logArraylist(UnityScript.Lang.Array result)
	{
		StringBuilder stringBuilder = new StringBuilder();
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(result);
		while (enumerator.MoveNext())
		{
			Hashtable hashtable = (Hashtable)Boo.Lang.Runtime.RuntimeServices.Coerce(enumerator.Current, typeof(Hashtable));
			ResultLogger.addHashtableToString(stringBuilder, hashtable);
			UnityRuntimeServices.Update(enumerator, hashtable);
			stringBuilder.Append("\n--------------------\n");
		}
		return stringBuilder.ToString();
	}

	public virtual string logHashtable(Hashtable result)
	{
		StringBuilder stringBuilder = new StringBuilder();
		addHashtableToString(stringBuilder, result);
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Recursive formatter. A nested Hashtable value prints its key and then its own entries
	/// inline. An ArrayList value goes to addArraylistToString. Any other value prints as "key:
	/// value". For example, {a:1, b:{c:2}} gives "a: 1\nb: c: 2\n", with entries in the table's
	/// enumeration order.
	/// </summary>
	public virtual void addHashtableToString(StringBuilder builder, Hashtable item)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(item);
		while (enumerator.MoveNext())
		{
			DictionaryEntry dictionaryEntry = (DictionaryEntry)enumerator.Current;
			if (dictionaryEntry.Value is Hashtable)
			{
				builder.AppendFormat("{0}: ", dictionaryEntry.Key);
				UnityRuntimeServices.Update(enumerator, dictionaryEntry);
				this.addHashtableToString(builder, (Hashtable)Boo.Lang.Runtime.RuntimeServices.Coerce(dictionaryEntry.Value, typeof(Hashtable)));
				UnityRuntimeServices.Update(enumerator, dictionaryEntry);
				continue;
			}
			if (dictionaryEntry.Value is ArrayList)
			{
				builder.AppendFormat("{0}: ", dictionaryEntry.Key);
				UnityRuntimeServices.Update(enumerator, dictionaryEntry);
				this.addArraylistToString(builder, (UnityScript.Lang.Array)Boo.Lang.Runtime.RuntimeServices.Coerce(dictionaryEntry.Value, typeof(UnityScript.Lang.Array)));
				UnityRuntimeServices.Update(enumerator, dictionaryEntry);
				continue;
			}
			builder.AppendFormat("{0}: {1}\n", dictionaryEntry.Key, dictionaryEntry.Value);
			UnityRuntimeServices.Update(enumerator, dictionaryEntry);
		}
	}

	/// <summary>
	/// Hashtable elements are formatted through addHashtableToString, and every element, whatever
	/// its type, is followed by a separator line.
	/// </summary>
	public virtual void addArraylistToString(StringBuilder builder, UnityScript.Lang.Array result)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(result);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (current is Hashtable)
			{
				this.addHashtableToString(builder, (Hashtable)Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(Hashtable)));
				UnityRuntimeServices.Update(enumerator, current);
			}
			else if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(current, typeof(ArrayList)))
			{
				this.addArraylistToString(builder, (UnityScript.Lang.Array)Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(UnityScript.Lang.Array)));
				UnityRuntimeServices.Update(enumerator, current);
			}
			builder.Append("\n--------------------\n");
		}
	}

	public virtual void Main()
	{
	}

	/// <summary>
	/// The shared log. The callbacks only append to it, so it keeps growing for the life of the
	/// component.
	/// </summary>
	public string debugString;

	/// <summary>
	/// Holds the scroll offset between OnGUI calls.
	/// </summary>
	public Vector2 scrollPosition;
}
