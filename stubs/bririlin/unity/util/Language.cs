// Stand-in for the in-house framework's language helper (bririlin.unity.util.Language): the language
// in use (Japanese, the shipped title's) and the soft-label and text tables that Main.OnCreate loads
// from the language jar (softkey.txt, text.txt). A table row is the Japanese text in column 0 and its
// translation for language N in column N; a text with no row stays as it is.
using System.Collections.Generic;

namespace bririlin.unity.util
{
	public static class Language
	{
		public const int JAPANESE = 0;
		public const int ENGLISH = 1;
		private static readonly string[] CODES = { "ja-JP", "en-US" };

		// the language in use (a test may set it)
		public static int language_ = JAPANESE;

		private static Dictionary<string, string[]> softLabels_ = new Dictionary<string, string[]>();
		private static Dictionary<string, string[]> texts_ = new Dictionary<string, string[]>();

		public static int Get()
		{
			return language_;
		}

		public static string GetLanguageCode()
		{
			return CODES[language_];
		}

		public static bool Japanese()
		{
			return language_ == JAPANESE;
		}

		public static void SetSoftLabelTable(string[][] table)
		{
			softLabels_ = MakeTable(table);
		}

		public static void SetTextTable(string[][] table)
		{
			texts_ = MakeTable(table);
		}

		public static string TranslateSoftLabel(string label)
		{
			return Translate(softLabels_, label, true);
		}

		// the text in the language in use; with no row for it, the text itself (orSource) or null
		public static string TranslateText(string text, bool orSource)
		{
			return Translate(texts_, text, orSource);
		}

		public static string LT(string text)
		{
			return Translate(texts_, text, true);
		}

		private static Dictionary<string, string[]> MakeTable(string[][] table)
		{
			Dictionary<string, string[]> map = new Dictionary<string, string[]>();
			for (int i = 0; i < table.Length; i++) {
				if (table[i] != null && table[i].Length > 0) {
					map[table[i][0]] = table[i];
				}
			}
			return map;
		}

		private static string Translate(Dictionary<string, string[]> map, string text, bool orSource)
		{
			string[] row;
			if (text != null && map.TryGetValue(text, out row) && language_ < row.Length) {
				return row[language_];
			}
			return orSource ? text : null;
		}
	}
}
