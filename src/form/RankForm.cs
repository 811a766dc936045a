using bririlin.unity.ui;

using main;

namespace form
{
	/// <summary>
	/// ハイスコア画面（システムメニューから）
	/// </summary>
	public class RankForm : MyFormBase
	{
		/// <summary>項目名</summary>
		private static readonly string[] RANK_NAMES = { "最高得点", "最高資金", "演習場Lv" };

		public RankForm() : base(4)
		{
		}

		public override bool Init()
		{
			base.Init();
			SetSoftLabel(0, 2);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(2)) {
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int[] box = DrawWindow(g, 218, 160, "ハイスコア", 8, 24, 21, WNDFLAG_BOX);
			int left = box[WNDRET_BOX_LEFT] + 10;
			int right = box[WNDRET_BOX_RIGHT] - 10;
			int y = box[WNDRET_BOX_TOP] + 8;
			for (int i = 0; i < RANK_NAMES.Length; i++) {
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), RANK_NAMES[i], left, y);
				g.SetColor(30, 30, 30);
				g.DrawString(LF("10,,+1"), GetRecord(i), right, y, 4);
				string name = apdat_.sysSave_.strs[i];
				g.DrawString(LF("10,,+1"), name.Length == 0 ? "------" : name, right, y + 16, 4);
				y += 36;
			}
			g.SetColor(60, 100, 200);
			g.DrawString("タッチで戻ります", 120, SubForm.GetBoxFooterY(box[WNDRET_BOX_BOTTOM]), 2);
			surface.GameView.AddTouch(2);
		}

		/// <summary>記録（sysSave_.lngs の 0:得点 2:資金 4:演習場Lv、名前は strs の 0,1,2）</summary>
		private string GetRecord(int index)
		{
			if (index == 0) {
				return AppData.CommaSeparate(apdat_.sysSave_.lngs[0]) + "P";
			} else if (index == 1) {
				return YEN(apdat_.sysSave_.lngs[2]);
			}
			return "Lv" + apdat_.sysSave_.lngs[4];
		}
	}
}
