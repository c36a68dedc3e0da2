// Stand-in for UnityScript.Lang (UnityScript's runtime, not served by NuGet): its dynamic Array and the loop helpers MyFacebookTester calls.
using System.Collections;

namespace UnityScript.Lang
{
	public class Array : ArrayList
	{
	}

	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object obj)
		{
			if (obj is IEnumerable enumerable)
				return enumerable.GetEnumerator();
			return (obj == null ? System.Array.Empty<object>() : new[] { obj }).GetEnumerator();
		}

		// UnityScript calls this to write a value-type loop variable back into its collection;
		// the loops here only read their Hashtable / Array, so nothing needs writing back.
		public static void Update(IEnumerator e, object value)
		{
		}
	}
}
