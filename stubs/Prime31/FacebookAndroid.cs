// Stand-in for Prime31's FacebookAndroid (not rebuilt): sign-in to the account on this phone, sessions and dialogs, logged to standard error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
	public static class FacebookAndroid
	{
		public static void init()
		{
			Log.Line("initialised");
		}

		public static void login()
		{
			// The plugin opens Facebook's login on the phone and reports back later. Here sign-in
			// is immediate, and the event fires before login returns.
			Account account = PhoneAccount.Login();
			if (account == null)
			{
				Log.Line("login failed: no Facebook account is signed in on this phone");
				FacebookManager.RaiseLoginFailed("No Facebook account is signed in on this phone");
				return;
			}
			Log.Line(account.Name + " (" + account.Id + ") signed in");
			FacebookManager.RaiseSessionOpened();
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			Log.Line("login asking for " + (permissions == null || permissions.Length == 0 ? "no permissions" : string.Join(", ", permissions)));
			login();
		}

		public static void logout()
		{
			Account was = PhoneAccount.Logout();
			if (was != null)
				Log.Line(was.Name + " (" + was.Id + ") signed out");
		}

		public static bool isSessionValid()
		{
			return PhoneAccount.Session != null;
		}

		public static string getAccessToken()
		{
			return PhoneAccount.Token;
		}

		public static void showDialog(string method, Dictionary<string, string> parameters)
		{
			IEnumerable<string> pairs = (parameters ?? new Dictionary<string, string>()).Select(p => " " + p.Key + "=" + Quoted(p.Value));
			// No dialog is shown.
			Log.Line("dialog " + method + string.Concat(pairs));
		}

		static string Quoted(string value)
		{
			if (string.IsNullOrEmpty(value))
				return "\"\"";
			return value.Any(char.IsWhiteSpace) ? "\"" + value + "\"" : value;
		}
	}
}
