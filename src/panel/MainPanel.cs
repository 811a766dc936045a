/*
 * Subclasses the base panel, passing 2 and null as its last two arguments and a default maximum
 * length of 14. Both Show overrides only delegate to the base.
 */
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.io;

namespace panel
{
	public class MainPanel : kfw.panel.MainPanel
	{
		public MainPanel()
		{}

		public MainPanel(string label, string defaultText) : base(label, defaultText, 14, 2, null)
		{}

		public MainPanel(string label, string defaultText, int maxLength) : base(label, defaultText, maxLength, 2, null)
		{}
		
		public override string Show(Canvas canvas)
		{
			return base.Show(canvas);
		}
		public override void Show(Canvas canvas, OnFinishMethod onFinishMethod)
		{
			base.Show(canvas, onFinishMethod);
		}
	}
}
