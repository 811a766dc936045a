// Stand-in for the Unity engine's player loop: the program's entry point. It creates the application
// (main.Main), runs OnCreate, then frames of OnUpdate, coroutines, the offscreens' renders and OnDraw as typed commands ask,
// until the game terminates or the input ends. Commands, one a line:
//   key CODE   hold a game key bit (hex 0x.. or decimal) for one frame and run it: SELECT 0x100000,
//              left 0x10000, up 0x20000, right 0x40000, down 0x80000, soft keys 0x200000 / 0x400000
//   touch X Y  tap the screen at game coordinates (240x280) and run one frame
//   wait N     run N frames
//   screen     print the top form, the soft keys and the strings drawn in the last frame
//   quit       end (as does the end of input)
using System;
using System.Globalization;
using System.IO;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace UnityEngine
{
	public static class Host
	{
		private const int KEY_SELECT = 0x100000;

		private static TextReader input_ = Console.In;
		private static TextWriter output_ = Console.Out;
		private static IApplication app_;

		public static void Main(string[] args)
		{
			Console.OutputEncoding = System.Text.Encoding.UTF8;
			Run(Console.In, Console.Out);
		}

		public static void Run(TextReader input, TextWriter output)
		{
			input_ = input;
			output_ = output;
			kfw.panel.MainPanel.NextInput = ReadLine;
			Start();
			string line;
			while (!app_.IsTerminated() && (line = ReadLine()) != null) {
				string[] w = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0) {
					continue;
				}
				int a = 0;
				int b = 0;
				if (w[0] == "quit") {
					break;
				} else if (w[0] == "key" && w.Length == 2 && ParseInt(w[1], out a)) {
					Step(1, a);
				} else if (w[0] == "touch" && w.Length == 3 && ParseInt(w[1], out a) && ParseInt(w[2], out b)) {
					Touch(a, b);
					Step(1);
				} else if (w[0] == "wait" && w.Length == 2 && ParseInt(w[1], out a)) {
					Step(a);
				} else if (w[0] == "screen") {
					PrintScreen();
				} else {
					WriteLine("unknown command: " + line);
				}
			}
			app_.CallDestroy();
		}

		// creates the application and runs its OnCreate
		public static IApplication Start()
		{
			app_ = new main.Main();
			app_.CallCreate();
			return app_;
		}

		public static void Step(int frames)
		{
			Step(frames, 0);
		}

		// runs frames; the keys are held in the first of them
		public static void Step(int frames, int keys)
		{
			Canvas canvas = Canvas.GetInstance();
			for (int i = 0; i < frames && !app_.IsTerminated(); i++) {
				canvas.BeginFrame(i == 0 ? keys : 0);
				app_.CallUpdate();
				app_.StepCoroutines();
				Graphics.ClearDrawnStrings();
				// the engine renders the offscreen targets each frame (their render methods also age the effects)
				bririlin.unity.graphics.Offscreen.RenderAll();
				app_.CallDraw();
				surface.GameView.GetInstance().BeginFrame();
			}
		}

		// a tap on the touch area under (x, y) of the last drawn frame: the top form's OnTouchEvent
		// gets down (0), up (1) and click (5); if it leaves the click to the area, a key area (id 1 or 4, or a
		// value of type 0x10000) presses its key bit, any other area sets its touch value, and a
		// button or list item (id 2, 3, 6, 11) also presses SELECT
		public static void Touch(int x, int y)
		{
			TouchComponent c = surface.GameView.GetInstance().Tap(x, y);
			form.MyFormBase f = app_.GetFormManager().GetTopForm() as form.MyFormBase;
			if (c == null || f == null) {
				return;
			}
			TouchEvent e = new TouchEvent();
			e.component = c;
			e.x = x;
			e.y = y;
			bool rest = true;
			foreach (int type in new int[] { 0, 1, 5 }) {
				e.type = type;
				rest = f.OnTouchEvent(e);
			}
			if (!rest) {
				return;
			}
			Canvas canvas = Canvas.GetInstance();
			int kind = c.value & unchecked((int)0xFFFF0000);
			if (c.id == 1 || c.id == 4) {
				canvas.KeyClick(1 << c.value);
			} else if (kind == 0x10000) {
				canvas.KeyClick(1 << (c.value & 0xFFFF));
			} else {
				if (kind != 0) {
					f.SetTouchValue(c.value, c.value & 0xFFFF);
				}
				if (c.id == 2 || c.id == 3 || c.id == 6 || c.id == 11) {
					canvas.KeyClick(KEY_SELECT);
				}
			}
		}

		public static void PrintScreen()
		{
			FormBase top = app_.GetFormManager().GetTopForm();
			string name = top == null ? "(none)" : top.GetType().Name;
			if (top is form.SubForm) {
				name += " type_=" + ((form.SubForm)top).type_;
			}
			WriteLine("form: " + name);
			Canvas canvas = Canvas.GetInstance();
			string left = "" + canvas.GetSoftLabelL();
			string right = "" + canvas.GetSoftLabelR();
			if (left.Length > 0 || right.Length > 0) {
				WriteLine("soft: " + left + " | " + right);
			}
			foreach (string s in Graphics.drawnStrings_) {
				WriteLine(s);
			}
			Dialog dialog = Dialog.GetShown();
			if (dialog != null) {
				dialog.Print(output_);
			}
		}

		// the next typed line (commands, dialog answers, text entry), or null at the end of input
		public static string ReadLine()
		{
			return input_.ReadLine();
		}

		public static TextWriter GetOutput()
		{
			return output_;
		}

		public static void WriteLine(string s)
		{
			output_.WriteLine(s);
		}

		private static bool ParseInt(string s, out int value)
		{
			if (s.StartsWith("0x") || s.StartsWith("0X")) {
				return int.TryParse(s.Substring(2), NumberStyles.HexNumber, null, out value);
			}
			return int.TryParse(s, out value);
		}
	}
}
