// Stand-in for Prime31's Facebook Graph helper (not rebuilt): answers "me" and "me/friends" for the account on this phone,
// and takes wall posts (logged to standard error); every handler runs before the call returns.
using System;
using System.Collections;

namespace Prime31
{
	public enum HTTPVerb
	{
		GET,
		POST
	}

	public class Facebook
	{
		public static Facebook instance { get; } = new Facebook();

		Facebook()
		{
		}

		public string accessToken
		{
			get { return PhoneAccount.Token; }
		}

		public string appAccessToken
		{
			get { return PhoneAccount.AppToken; }
		}

		public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
		{
			Account me = PhoneAccount.Session;
			string asked = (path ?? string.Empty).Split('?')[0].Trim('/');
			Log.Line("graph " + verb + " " + asked);
			if (me == null)
			{
				completionHandler?.Invoke("not signed in: there is no Facebook session for graph request " + asked, null);
				return;
			}
			string[] parts = asked.Split('/');
			bool mine = parts[0] == "me" || parts[0] == me.Id;
			// Prime31 sends each request to the Graph API and calls the handler when the answer
			// arrives. This stub answers only GET me and me/friends, from the phone's account
			// data, before returning.
			if (verb == HTTPVerb.GET && mine && parts.Length == 1)
				completionHandler?.Invoke(null, new Hashtable { { "id", me.Id }, { "name", me.Name }, { "gender", me.Gender } });
			else if (verb == HTTPVerb.GET && mine && parts.Length == 2 && parts[1] == "friends")
			{
				var data = new ArrayList();
				foreach (Friend f in me.Friends)
					data.Add(new Hashtable { { "id", f.Id }, { "name", f.Name } });
				completionHandler?.Invoke(null, new Hashtable { { "data", data } });
			}
			else
				completionHandler?.Invoke("unsupported graph request: " + verb + " " + asked, null);
		}

		public void getFriends(Action<string, object> completionHandler)
		{
			graphRequest("me/friends", HTTPVerb.GET, completionHandler);
		}

		public void postMessage(string message, Action<string, object> completionHandler)
		{
			Post(message, null, null, completionHandler);
		}

		public void postMessageWithLink(string message, string link, string linkName, Action<string, object> completionHandler)
		{
			Post(message, link ?? string.Empty, linkName ?? string.Empty, completionHandler);
		}

		static void Post(string message, string link, string linkName, Action<string, object> completionHandler)
		{
			Account me = PhoneAccount.Session;
			if (me == null)
			{
				Log.Line("post refused: not signed in");
				completionHandler?.Invoke("not signed in: there is no Facebook session to post with", null);
				return;
			}
			// Nothing reaches Facebook; the post is only logged.
			Log.Line(me.Name + " posted to the wall: \"" + message + "\"" + (link == null ? string.Empty : " with link " + link + " (\"" + linkName + "\")"));
			completionHandler?.Invoke(null, new Hashtable { { "id", me.Id + "_" + PhoneAccount.NextPost() } });
		}
	}
}
