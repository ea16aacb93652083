using System;

namespace Cars.Utils
{
	public static class NumberExtensions
	{
		/// <summary>
		/// True when the two differ by less than a small tolerance.
		/// </summary>
		public static bool NearlyEqual(this float a, float b)
		{
			return Math.Abs(a - b) < 1e-5f;
		}
	}

	public static class StringExtensions
	{
		/// <summary>
		/// Replaces only the first occurrence of search; the text is unchanged when it has none.
		/// </summary>
		public static string ReplaceFirstOccurance(this string text, string search, string replacement)
		{
			var index = text.IndexOf(search, StringComparison.Ordinal);
			return index < 0 ? text : text.Substring(0, index) + replacement + text.Substring(index + search.Length);
		}
	}
}
