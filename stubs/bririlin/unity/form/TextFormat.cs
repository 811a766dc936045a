// Stand-in for the in-house framework's text layout tweak (bririlin.unity.form.TextFormat), made from
// a format string "font,x,y[,anchor]" (e.g. "10,,+1"): a font size for the non-Japanese text, and
// offsets for the position (a signed number moves, an unsigned one replaces; empty leaves it).
namespace bririlin.unity.form
{
	public class TextFormat
	{
		private int font_ = -1;
		private string x_ = "";
		private string y_ = "";
		private int anchor_ = -1;

		public TextFormat(string format)
		{
			string[] f = format.Split(',');
			if (f.Length > 0 && f[0].Length > 0) {
				font_ = int.Parse(f[0]);
			}
			if (f.Length > 1) {
				x_ = f[1];
			}
			if (f.Length > 2) {
				y_ = f[2];
			}
			if (f.Length > 3 && f[3].Length > 0) {
				anchor_ = int.Parse(f[3]);
			}
		}

		// the font size, or -1 to keep the current one
		public int GetFont()
		{
			return font_;
		}

		public void SetFont(int size)
		{
			font_ = size;
		}

		public float GetX(int x)
		{
			return Apply(x_, x);
		}

		public float GetY(int y)
		{
			return Apply(y_, y);
		}

		public int GetAnchor(int anchor)
		{
			return anchor_ == -1 ? anchor : anchor_;
		}

		private static float Apply(string f, int v)
		{
			if (f.Length == 0) {
				return v;
			}
			float n = float.Parse(f, System.Globalization.CultureInfo.InvariantCulture);
			return f[0] == '+' || f[0] == '-' ? v + n : n;
		}
	}
}
