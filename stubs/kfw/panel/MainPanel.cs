// Stand-in for the kfw text-entry panel: takes the text typed next (from the host's NextInput hook,
// else a console line), cut to its maximum length; null when the line is empty or there is no more input (cancel).
namespace kfw.panel
{
	using bririlin.unity.ui;

	public class MainPanel
	{
		// set by the host so that the panel reads from the same input as its commands
		public static System.Func<string> NextInput;

		public MainPanel() : this("", "", 14, 2, null)
		{
		}

		public MainPanel(string label, string defaultText, int maxLength) : this(label, defaultText, maxLength, 2, null)
		{
		}

		public MainPanel(string label, string defaultText, int maxLength, int mode, object option)
		{
			this.label_ = label;
			this.text_ = defaultText;
			this.maxLength_ = maxLength;
		}

		public virtual string Show(Canvas canvas)
		{
			UnityEngine.Host.WriteLine("input: " + this.label_ + " [" + this.text_ + "]");
			string text = NextInput != null ? NextInput() : System.Console.ReadLine();
			// an empty line keeps the shown text (as a cancel)
			if (text != null && text.Length == 0)
			{
				text = null;
			}
			if (text != null && text.Length > this.maxLength_)
			{
				text = text.Substring(0, this.maxLength_);
			}
			return text;
		}

		public virtual void Show(Canvas canvas, OnFinishMethod onFinishMethod)
		{
			onFinishMethod(this.Show(canvas));
		}

		protected string label_;
		protected string text_;
		protected int maxLength_;
	}
}
