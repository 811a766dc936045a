using bririlin.unity.ui;

using main;

namespace form
{
	/// <summary>
	/// 起動画面。ゲームのデータを読み込んでタイトルへ進む。
	/// </summary>
	public class BootForm : MyFormBase
	{
		private int frame_;

		public BootForm() : base(0)
		{
		}

		public override bool Init()
		{
			base.Init();
			frame_ = 0;
			SetSoftLabel(0, 0);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			// 読み込み中の表示を一度出してから読み込む
			if (frame_++ == 0) {
				return true;
			}
			apdat_.LoadData();
			return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			g.SetColor(255, 255, 255);
			g.DrawString(LT("読み込み中..."), view_.GetGameWidth() / 2, view_.GetGameHeight() / 2, 2);
		}
	}
}
