using System;

using bririlin.unity.ui;
using bririlin.unity.util;

using main;

namespace form
{
	/// <summary>
	/// エラー画面。起きた例外の内容を表示し、決定で終了する。
	/// </summary>
	public class SpForm : MyFormBase
	{
		/// <summary>1行の文字数</summary>
		private const int LINE_CHARS = 38;

		private string[] lines_;
		private int scroll_;

		public SpForm(Exception e) : base(7)
		{
			java.util.Vector v = new java.util.Vector();
			string[] src = StringUtil.Split(e.ToString().Replace("\r", ""), "\n");
			for (int i = 0; i < src.Length; i++) {
				string s = src[i];
				do {
					int n = Math.Min(LINE_CHARS, s.Length);
					v.AddElement(s.Substring(0, n));
					s = s.Substring(n);
				} while (s.Length > 0);
			}
			lines_ = new string[v.Size()];
			for (int i = 0; i < lines_.Length; i++) {
				lines_[i] = (string)v.ElementAt(i);
			}
		}

		public override bool Init()
		{
			base.Init();
			scroll_ = 0;
			SetSoftLabel(1, 0);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (canvas_.CheckKeyRepeat(131072)) {
				scroll_ = AppData.ClampMin(scroll_ - 1, 0);
			}
			if (canvas_.CheckKeyRepeat(524288)) {
				scroll_ = AppData.ClampMax(scroll_ + 1, AppData.ClampMin(lines_.Length - 1, 0));
			}
			if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(1)) {
				app_.Terminate();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			g.SetColor(0, 0, 128);
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			g.SetColor(255, 255, 255);
			g.DrawString("エラーが発生しました", 4, 4);
			int y = 24;
			for (int i = scroll_; i < lines_.Length && y < view_.GetGameHeight() - 12; i++) {
				g.DrawString(lines_[i], 4, y);
				y += 12;
			}
			surface.GameView.AddTouch(2);
		}
	}
}
