using bririlin.unity.ui;

using main;

namespace form
{
	/// <summary>
	/// タイトル画面。セーブ／ロードメニュー(SubForm 16)で続きから・最初から・削除を選び、
	/// 最初からはゲーム開始画面(SubForm 35)で名前を決めてからゲーム画面へ進む。
	/// </summary>
	public class TitleForm : MyFormBase
	{
		/// <summary>最初の名前（里、家の苗字、村人）</summary>
		private static readonly string[] DEFAULT_NAMES = { "にんじゃ", "忍野", "" };

		private int frame_;

		public TitleForm() : base(1)
		{
		}

		public override bool Init()
		{
			base.Init();
			frame_ = 0;
			dialog_ = null;
			SetSoftLabel(1, 0);
			apdat_.PlayBgm(0);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			frame_++;
			// 閉じたサブフォームが最後に自分のソフトキーを出すので毎フレーム戻す
			SetSoftLabel(1, 0);
			if (dialog_ != null) {
				SubForm sf = dialog_;
				dialog_ = null;
				if (sf.type_ == SubForm.TYPE_SAVE_MENU) {
					return SaveMenuResult(sf.result_);
				}
				if (sf.type_ == SubForm.TYPE_NEWGAME && sf.result_ == 1) {
					int take = sf.list1_.Length > 0 ? sf.list1_[sf.value1_] : -1;
					StartGame();
					apdat_.NewGame(sf.textAry_[0], sf.textAry_[1], sf.textAry_[2], take);
					return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
				}
				return true;
			}
			if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(1)) {
				dialog_ = new SubForm(SubForm.TYPE_SAVE_MENU, 80, 150);
				return Push(dialog_);
			}
			return true;
		}

		/// <summary>セーブ／ロードメニューの結果（0 続きから、1 最初から、2 削除）</summary>
		private bool SaveMenuResult(int result)
		{
			if (result == 0) {
				StartGame();
				if (!apdat_.LoadGame()) {
					return Push("セーブデータがありません");
				}
				return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
			} else if (result == 1) {
				dialog_ = MakeNewGame();
				return Push(dialog_);
			} else if (result == 2) {
				apdat_.DeleteGame();
				return Push("セーブデータを削除しました");
			}
			return true;
		}

		/// <summary>新しいゲーム画面を用意する</summary>
		private void StartGame()
		{
			apdat_.frmGame_ = new GameForm();
		}

		/// <summary>ゲーム開始画面（引き継げる村人がいれば選べる）</summary>
		private SubForm MakeNewGame()
		{
			java.util.Vector v = new java.util.Vector();
			for (int i = 0; apdat_.takeCharas_ != null && i < apdat_.takeCharas_.Length; i++) {
				if (apdat_.takeCharas_[i]) {
					v.AddElement(new java.lang.JInteger(i));
				}
			}
			SubForm sf = new SubForm(SubForm.TYPE_NEWGAME);
			sf.list1_ = apdat_.IntegerVectorToIntAry(v);
			sf.value1_ = 0;
			sf.textAry_ = (string[])DEFAULT_NAMES.Clone();
			if (sf.list1_.Length > 0) {
				sf.textAry_[2] = apdat_.characters_[sf.list1_[0]].name_;
			}
			return sf;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight();
			g.SetColor(29, 48, 113);
			g.FillRect(0, 0, w, h);
			g.SetColor(255, 255, 255);
			g.DrawStringBold(LT("にんじゃ村"), w / 2, 90, Graphics.GetColorOfRGB(0, 0, 0), 2);
			if (formMan_.GetTopForm() == this && frame_ / 10 % 2 == 0) {
				g.DrawString(LT("タッチしてください"), w / 2, 180, 2);
			}
			surface.GameView.AddTouch(2);
		}
	}
}
