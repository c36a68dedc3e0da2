// Stand-in for Boo.Lang (UnityScript's runtime, not served by NuGet): the RuntimeServices calls the decompiled MyFacebookTester makes.
using System;
using System.Collections;
using System.Globalization;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(string lhs, string rhs) => (lhs ?? "") + (rhs ?? "");

		public static string op_Addition(string lhs, object rhs) => (lhs ?? "") + (rhs ?? "");

		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (lhs == null || rhs == null)
				return lhs == rhs;
			if (lhs.Equals(rhs))
				return true;
			if (!IsNumber(lhs) || !IsNumber(rhs))
				return false;
			if (lhs is float || lhs is double || rhs is float || rhs is double)
				return System.Convert.ToDouble(lhs, CultureInfo.InvariantCulture) == System.Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
			return System.Convert.ToDecimal(lhs, CultureInfo.InvariantCulture) == System.Convert.ToDecimal(rhs, CultureInfo.InvariantCulture);
		}

		static bool IsNumber(object o)
		{
			TypeCode code = System.Convert.GetTypeCode(o);
			return code >= TypeCode.SByte && code <= TypeCode.Decimal;
		}

		public static object Coerce(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (type == typeof(UnityScript.Lang.Array) && value is ICollection items)
			{
				UnityScript.Lang.Array array = new UnityScript.Lang.Array();
				array.AddRange(items);
				return array;
			}
			try
			{
				return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException || e is OverflowException)
			{
				throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + type, e);
			}
		}
	}
}
