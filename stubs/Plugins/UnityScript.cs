// Stand-in for UnityScript's runtime helpers (UnityScript.Lang) that the converted scripts call:
// JavaScript-style number parsing.
using System;
using System.Globalization;

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		public static float parseFloat(string value) => float.Parse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
		public static float parseFloat(int value) => value;
		public static int parseInt(string value) => int.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
	}
}
