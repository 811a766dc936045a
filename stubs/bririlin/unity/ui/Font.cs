// Stand-in for the framework's font (bririlin.unity.ui.Font): metrics from the font size
// (a full-width character is `size` wide, an ASCII or half-width character half of it).
using bririlin.unity.form;
using bririlin.unity.util;

namespace bririlin.unity.ui
{
	public class Font
	{
		private int size_ = 12;

		public int GetSize()
		{
			return size_;
		}

		public void SetSize(int size, bool apply)
		{
			size_ = size;
		}

		public int GetHeight()
		{
			return size_;
		}

		public int StringWidth(string s)
		{
			return (int)StringWidthF(s, size_);
		}

		public int StringWidth(TextFormat lf, string s)
		{
			int size = FormatSize(lf, size_);
			return (int)StringWidthF(s, size);
		}

		// a TextFormat's font size applies to the non-Japanese text only
		internal static int FormatSize(TextFormat lf, int size)
		{
			return (lf != null && lf.GetFont() != -1 && !Language.Japanese()) ? lf.GetFont() : size;
		}

		public float StringWidthF(string s)
		{
			return StringWidthF(s, size_);
		}

		internal static float StringWidthF(string s, int size)
		{
			float width = 0;
			if (s == null) {
				return 0;
			}
			foreach (char c in s) {
				width += CharWidth(c, size);
			}
			return width;
		}

		internal static float CharWidth(char c, int size)
		{
			return (c < 0x100 || (0xFF61 <= c && c <= 0xFF9F)) ? size / 2f : size;
		}
	}
}
