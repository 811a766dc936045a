// Stand-in for the framework's modal dialog (bririlin.unity.ui.Dialog): Show prints the title, text
// and numbered buttons, and returns the answer typed next on the host's input (a button's number or
// label; `screen` prints the screen and waits again). Types: 0-2 OK; 3 Yes/No; 4 Yes/No/Cancel.
using System.IO;

namespace bririlin.unity.ui
{
	public class Dialog
	{
		private const int BUTTON_OK = 1;
		private const int BUTTON_CANCEL = 2;
		private const int BUTTON_YES = 4;
		private const int BUTTON_NO = 8;

		private static Dialog shown_;

		private readonly int type_;
		private readonly string title_;
		private string text_ = "";
		private string[] buttons_;

		public Dialog(int type, string title)
		{
			type_ = type;
			title_ = title;
		}

		public void SetText(string text)
		{
			text_ = text;
		}

		public void SetButtons(string[] buttons)
		{
			buttons_ = buttons;
		}

		// the dialog being shown, or null
		internal static Dialog GetShown()
		{
			return shown_;
		}

		private int[] GetResults()
		{
			if (type_ == 3) {
				return new int[] { BUTTON_YES, BUTTON_NO };
			}
			if (type_ == 4) {
				return new int[] { BUTTON_YES, BUTTON_NO, BUTTON_CANCEL };
			}
			return new int[] { BUTTON_OK };
		}

		private string[] GetLabels()
		{
			if (buttons_ != null) {
				return buttons_;
			}
			if (type_ == 3) {
				return new string[] { "Yes", "No" };
			}
			if (type_ == 4) {
				return new string[] { "Yes", "No", "Cancel" };
			}
			return new string[] { "OK" };
		}

		internal void Print(TextWriter output)
		{
			output.WriteLine("dialog: " + title_);
			output.WriteLine(text_.Replace("<br>", "\n"));
			string[] labels = GetLabels();
			string line = "buttons:";
			for (int i = 0; i < labels.Length && i < GetResults().Length; i++) {
				line += " " + (i + 1) + "=" + labels[i];
			}
			output.WriteLine(line);
		}

		public int Show()
		{
			shown_ = this;
			Print(UnityEngine.Host.GetOutput());
			string answer = UnityEngine.Host.ReadLine();
			while (answer != null && answer.Trim() == "screen") {
				UnityEngine.Host.PrintScreen();
				answer = UnityEngine.Host.ReadLine();
			}
			shown_ = null;
			int[] results = GetResults();
			string[] labels = GetLabels();
			int index = results.Length - 1;
			if (answer != null) {
				answer = answer.Trim();
				for (int i = 0; i < results.Length; i++) {
					if (answer == (i + 1).ToString() || (i < labels.Length && answer == labels[i])) {
						index = i;
					}
				}
			}
			return results[index];
		}
	}
}
