// Stand-in for the framework's speech balloon (bririlin.unity.ui.Balloon): drawing records its text.
namespace bririlin.unity.ui
{
	public class Balloon
	{
		private readonly string text_;

		public int TextColor;

		public Balloon(string text, int color)
		{
			text_ = text;
		}

		public void SetSpace(object left, int leftFrame, Seb seb, int frame, int x, int y, object right)
		{
		}

		public void Draw(Graphics g, int x, int y)
		{
			Graphics.Record(text_);
		}
	}
}
