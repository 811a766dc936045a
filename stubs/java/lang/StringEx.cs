// Stand-in for the J2ME runtime shim's java.lang.String instance methods, as static/extension helpers.
namespace java.lang
{
	public static class StringEx
	{
		public static int Length(string s)
		{
			return s.Length;
		}

		public static char CharAt(string s, int index)
		{
			return s[index];
		}

		// String.getBytes(): UTF-8
		public static byte[] GetBytes(string s)
		{
			return System.Text.Encoding.UTF8.GetBytes(s);
		}

		// String.substring(begin)
		public static string SubstringJ(this string s, int beginIndex)
		{
			return s.Substring(beginIndex);
		}

		// String.substring(begin, end): end is exclusive
		public static string SubstringJ(this string s, int beginIndex, int endIndex)
		{
			return s.Substring(beginIndex, endIndex - beginIndex);
		}
	}
}
