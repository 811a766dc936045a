// Stand-in for the framework's text layout (bririlin.unity.ui.TextLayout): wraps text (<br>, <co=..>
// markup) to its width with the Font metrics, shows it `speed/1000` characters a frame, pages by
// scroll offset and height; drawing records the visible lines for the host's `screen`.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using bririlin.unity.form;

namespace bririlin.unity.ui
{
	public class TextLayout
	{
		private float width_ = 240;
		private float height_;
		private int speed_ = 1000;
		private int lineSpace_;
		private int fontSize_ = 12;
		private List<string> lines_ = new List<string>();
		private int length_;
		private int shown_;

		public TextLayout()
		{
		}

		public TextLayout(bool autoScale, bool wrap)
		{
		}

		public void SetSize(float width, float height)
		{
			width_ = width;
			height_ = height;
		}

		public void SetSpeed(int speed) { speed_ = speed; }
		public void SetColor(int color) { }
		public void SetLineSpace(int lineSpace) { lineSpace_ = lineSpace; }
		public void SetFontSize(int size) { fontSize_ = size; }
		public void SetTextCheckSize(int size) { }

		public void SetText(string text)
		{
			lines_ = Wrap(Plain(text), width_, fontSize_);
			length_ = 0;
			foreach (string line in lines_) {
				length_ += line.Length;
			}
			shown_ = 0;
		}

		public void Frame()
		{
			shown_ += System.Math.Max(1, speed_ / 1000);
		}

		public void Flush()
		{
			shown_ = length_;
		}

		public bool IsEnd()
		{
			return shown_ >= length_;
		}

		public int GetHeight()
		{
			return lines_.Count * (fontSize_ + lineSpace_);
		}

		public void Draw(Graphics g, int x, int y)
		{
			Draw(g, x, y, 0);
		}

		// scrollY: the offset in pixels of the first line shown
		public void Draw(Graphics g, int x, int y, int scrollY)
		{
			int rest = shown_;
			int pitch = fontSize_ + lineSpace_;
			for (int i = 0; i < lines_.Count && rest > 0; i++) {
				string line = lines_[i];
				int top = i * pitch - scrollY;
				if (top >= 0 && (height_ <= 0 || top + fontSize_ <= height_)) {
					Graphics.Record(rest < line.Length ? line.Substring(0, rest) : line);
				}
				rest -= line.Length;
			}
		}

		public static void Draw(Graphics g, string text, float x, float y, float width, float height, int color, int lineSpace, int anchor)
		{
			Draw(null, g, text, x, y, width, height, color, lineSpace, anchor);
		}

		public static void Draw(TextFormat lf, Graphics g, string text, float x, float y, float width, float height, int color, int lineSpace, int anchor)
		{
			int size = Font.FormatSize(lf, g.GetFont(null).GetSize());
			foreach (string line in Wrap(Plain(text), width, size)) {
				Graphics.Record(line);
			}
		}

		private static string Plain(string text)
		{
			if (text == null) {
				return "";
			}
			text = text.Replace("<br>", "\n");
			return Regex.Replace(text, "</?co[^>]*>", "");
		}

		private static List<string> Wrap(string text, float width, int size)
		{
			List<string> lines = new List<string>();
			foreach (string para in text.Split('\n')) {
				int start = 0;
				float w = 0;
				for (int i = 0; i < para.Length; i++) {
					float cw = Font.CharWidth(para[i], size);
					if (w + cw > width && i > start) {
						lines.Add(para.Substring(start, i - start));
						start = i;
						w = 0;
					}
					w += cw;
				}
				lines.Add(para.Substring(start));
			}
			return lines;
		}
	}
}
