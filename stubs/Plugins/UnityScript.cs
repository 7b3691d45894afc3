// Stand-in for UnityScript's runtime helpers (Boo.Lang.Runtime and UnityScript.Lang) that the converted
// scripts call: dynamic "+" and "==", and JavaScript-style number parsing.
using System;
using System.Globalization;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		static bool IsNumber(object o) => o is int || o is long || o is float || o is double || o is short || o is byte || o is decimal;

		/// <summary>String concatenation when either side is a string, else the numeric sum.</summary>
		public static object op_Addition(object lhs, object rhs)
		{
			if (lhs is string || rhs is string) return Convert.ToString(lhs, CultureInfo.InvariantCulture) + Convert.ToString(rhs, CultureInfo.InvariantCulture);
			if (lhs is int a && rhs is int b) return a + b;
			return Convert.ToDouble(lhs, CultureInfo.InvariantCulture) + Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
		}

		/// <summary>Numbers and booleans compare by value (true equals 1); anything else by Equals.</summary>
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if ((IsNumber(lhs) || lhs is bool) && (IsNumber(rhs) || rhs is bool))
				return Convert.ToDouble(lhs, CultureInfo.InvariantCulture) == Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
			return Equals(lhs, rhs);
		}
	}
}

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		public static float parseFloat(string value) => float.Parse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
		public static float parseFloat(int value) => value;
		public static int parseInt(string value) => int.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
	}
}
