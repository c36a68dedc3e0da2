// Stand-in for Prime31's FacebookManager (not rebuilt): the sign-in events, raised synchronously by FacebookAndroid.
using System;

namespace Prime31
{
	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<string> loginFailedEvent;

		internal static void RaiseSessionOpened()
		{
			sessionOpenedEvent?.Invoke();
		}

		internal static void RaiseLoginFailed(string error)
		{
			loginFailedEvent?.Invoke(error);
		}
	}
}
