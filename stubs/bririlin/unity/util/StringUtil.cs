// Stand-in for the in-house framework's string helpers (bririlin.unity.util.StringUtil).
using System.Collections.Generic;
using bririlin.unity.ui;

namespace bririlin.unity.util
{
	public static class StringUtil
	{
		// the parts between the delimiters, empty ones included, except that a delimiter at the end
		// does not make an empty last part: "a,,b" -> {"a", "", "b"}; "6,7," -> {"6", "7"}; "" -> {}
		public static string[] Split(string src, string delimiter)
		{
			return Split(src, delimiter, false, false, false);
		}

		// trim: trim each part; skipEmpty: leave out empty parts; unescape: turn "\n" (backslash, n) into a newline
		public static string[] Split(string src, string delimiter, bool trim, bool skipEmpty, bool unescape)
		{
			string[] parts = src.Split(delimiter);
			int n = parts[parts.Length - 1].Length == 0 ? parts.Length - 1 : parts.Length;
			List<string> list = new List<string>(n);
			for (int i = 0; i < n; i++) {
				string s = parts[i];
				if (trim) {
					s = s.Trim();
				}
				if (unescape) {
					s = s.Replace("\\n", "\n");
				}
				if (skipEmpty && s.Length == 0) {
					continue;
				}
				list.Add(s);
			}
			return list.ToArray();
		}

		public static string Replace(string src, string from, string to)
		{
			return src.Replace(from, to);
		}

		// right-aligned in `width` characters
		public static string FormatString(string src, int width)
		{
			return src.PadLeft(width);
		}

		// the lines of a UTF-8 text entry of the jar (no line ends), or null if the jar lacks it
		public static string[] LoadStringArray(JarInflater jar, string name)
		{
			byte[] data = jar.GetEntry(name);
			if (data == null) {
				return null;
			}
			string text = System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF').Replace("\r\n", "\n");
			if (text.EndsWith("\n")) {
				text = text.Substring(0, text.Length - 1);
			}
			return text.Split('\n');
		}
	}
}
