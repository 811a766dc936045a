using System;

using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;

using main;
using surface;

namespace form
{
	/// <summary>
	/// ゲームのフォームの基底クラス
	/// （GameForm, SubForm, ActionForm, DebugForm などが継承する）
	/// </summary>
	public class MyFormBase : FormBase
	{
		// **** DrawWindow のフラグ ****
		/// <summary>中に枠(ボックス)を描く</summary>
		public const int WNDFLAG_BOX = 1;
		/// <summary>左矢印</summary>
		public const int WNDFLAG_LEFT_ARW = 2;
		/// <summary>右矢印</summary>
		public const int WNDFLAG_RIGHT_ARW = 4;

		// **** DrawWindow の戻り値の添え字 ****
		public const int WNDRET_LEFT = 0;
		public const int WNDRET_WIDTH = 1;
		public const int WNDRET_BOX_LEFT = 2;
		public const int WNDRET_BOX_TOP = 3;
		public const int WNDRET_BOX_RIGHT = 4;
		public const int WNDRET_BOX_BOTTOM = 5;
		public const int WNDRET_BOX_WIDTH = 6;
		private const int WNDRET_END = 7;

		/// <summary>ページ送りのタッチ値の種類（page_）</summary>
		private const int TOUCH_PAGE = 23 << 16;
		/// <summary>タイトルバーの高さ</summary>
		private const int TITLE_HEIGHT = 18;
		/// <summary>ウィンドウを並べる画面の大きさ</summary>
		private const int SCREEN_SIZE = 240;

		public AppData apdat_;
		public Canvas canvas_;
		public FormManager formMan_;
		public GameView view_;
		public IApplication app_;
		public VirtualPad pad_;

		/// <summary>結果待ちのダイアログ</summary>
		public SubForm dialog_;
		/// <summary>このフォームの結果（-1 は未選択）</summary>
		public int result_ = -1;

		private object softLabelL_ = string.Empty;
		private object softLabelR_ = string.Empty;

		private int[] fontSizes_ = new int[8];
		private int fontSizeNum_;

		public MyFormBase(int id) : base(id)
		{
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
			view_ = GameView.GetInstance();
			app_ = IApplication.GetCurrentApp();
			pad_ = VirtualPad.GetInstance();
		}

		public override bool Init()
		{
			base.Init();
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
			app_ = IApplication.GetCurrentApp();
			result_ = -1;
			fontSizeNum_ = 0;
			return true;
		}

		public override bool Resume()
		{
			base.Resume();
			// 自分のソフトキーに戻す
			canvas_.SetSoftLabel(softLabelL_, softLabelR_);
			canvas_.UpdateSoftLabel();
			return true;
		}

		/// <summary>このフォームが一番上（操作中）か</summary>
		public bool Active()
		{
			return formMan_.GetTopForm() == this;
		}

		/// <summary>メインの画面（下のフォームを隠す画面）か</summary>
		public virtual bool CheckMainWindow()
		{
			return true;
		}

		// ------------------------------------------------------------
		// フォームの積み降ろし
		// ------------------------------------------------------------
		public bool Push(FormBase form)
		{
			return formMan_.Push(form);
		}

		/// <summary>メッセージを表示する（結果は待たない）</summary>
		public bool Push(string text)
		{
			return Push(SubForm.MakeDialog(text));
		}

		/// <summary>確認ダイアログを出し、dialog_ で結果を待つ</summary>
		public bool Push(string text, string buttons)
		{
			dialog_ = SubForm.MakeDialog(text, buttons);
			return Push(dialog_);
		}

		/// <summary>自分を閉じる</summary>
		public bool Pop()
		{
			return formMan_.Pop(this);
		}

		/// <summary>結果を残して自分を閉じる</summary>
		public bool Pop(int result)
		{
			result_ = result;
			return Pop();
		}

		// ------------------------------------------------------------
		// ソフトキー
		// ------------------------------------------------------------
		/// <summary>AppData.softLabels_ の番号で指定</summary>
		public void SetSoftLabel(int left, int right)
		{
			SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], null, null);
		}

		public void SetSoftLabel(object left, object right)
		{
			SetSoftLabel(left, right, null, null);
		}

		public void SetSoftLabel(object left, object right, object leftImage, object rightImage)
		{
			softLabelL_ = left;
			softLabelR_ = right;
			canvas_.SetSoftLabel(left, right);
		}

		// ------------------------------------------------------------
		// タッチ
		// ------------------------------------------------------------
		/// <summary>タッチ値の種類（上位16bit）と値（下位16bit）を合わせる</summary>
		public int Tv(int type, int value)
		{
			return (int)(type & 0xFFFF0000) | (value & 0xFFFF);
		}

		/// <summary>タッチで操作する値（設定項目は共通）</summary>
		public virtual int GetTouchValue(int type, int index)
		{
			type = (int)(type & 0xFFFF0000);
			switch (type) {
			case 393216: // 画面（1 なら描画優先）
				return apdat_.save_.ints[2] == 0 ? 1 : 0;
			case 458752: // スピード（1 なら高速）
				return apdat_.save_.ints[3];
			case 524288: // フレームスキップ
				return apdat_.save_.ints[4];
			case 589824: // BGM
				return apdat_.sysSave_.ints[3];
			case 655360: // 効果音
				return apdat_.sysSave_.ints[4];
			case 786432: // 画面回転（-1 は自動）
				return apdat_.sysSave_.ints[12];
			}
			return 0;
		}

		public virtual void SetTouchValue(int type, int value)
		{
			type = (int)(type & 0xFFFF0000);
			SoundPlayer sound = SoundPlayer.GetInstance();
			switch (type) {
			case 393216:
				apdat_.save_.ints[2] = value == 1 ? 0 : 1;
				apdat_.frmGame_.ResetOffscreen();
				break;
			case 458752:
				apdat_.save_.ints[3] = value;
				break;
			case 524288:
				apdat_.save_.ints[4] = value;
				break;
			case 589824:
				apdat_.sysSave_.ints[3] = value;
				if (Main.GetJingle() == null) {
					sound.SetVolume(0, value * (255 / 5));
				}
				break;
			case 655360:
				apdat_.sysSave_.ints[4] = value;
				sound.SetVolume(1, value * (255 / 5));
				break;
			case 786432:
				apdat_.sysSave_.ints[12] = value;
				app_.SetOrientation(value);
				break;
			}
		}

		/// <summary>タッチされた。false なら処理済み、true なら既定の処理を続ける</summary>
		public virtual bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}

		// ------------------------------------------------------------
		// 文字列
		// ------------------------------------------------------------
		public static bool Jp()
		{
			return Language.Japanese();
		}

		public static bool En()
		{
			return Language.Get() == Language.ENGLISH;
		}

		/// <summary>翻訳した文字列</summary>
		public static string LT(string text)
		{
			return Language.TranslateText(text, true);
		}

		/// <summary>翻訳して &lt;0&gt;,&lt;1&gt;... をタブ区切りの引数で置き換える</summary>
		public static string LT(string text, string args)
		{
			return LT(text, (object[])StringUtil.Split(args, "\t", false, false, false));
		}

		public static string LT(string text, params object[] args)
		{
			if (text == null || text.Length == 0) {
				return string.Join(" ", args);
			}
			string s = LT(text);
			for (int i = 0; i < args.Length; i++) {
				string a = Convert.ToString(args[i]);
				s = s.Replace("<" + i + ">", a).Replace("{" + i + "}", a);
			}
			return s;
		}

		/// <summary>金額の表記</summary>
		public static string YEN(long value)
		{
			string s = AppData.CommaSeparate(value);
			return Jp() ? s + "円" : "¥" + s;
		}

		/// <summary>英語などの時の文字の大きさと位置の指定（"大きさ,x,y"）</summary>
		public static TextFormat LF(string format)
		{
			return new TextFormat(format == null ? string.Empty : format);
		}

		/// <summary>LF(format, g, text, width) を配列で受ける</summary>
		public static TextFormat LF(string format, params object[] args)
		{
			return LF(format, (Graphics)args[0], (string)args[1], Convert.ToInt32(args[2]));
		}

		/// <summary>text が width に収まるまで文字を小さくする</summary>
		public static TextFormat LF(string format, Graphics g, string text, int width)
		{
			TextFormat lf = LF(format);
			Font font = g.GetFont(null);
			int size = lf.GetFont() != -1 ? lf.GetFont() : font.GetSize();
			int back = font.GetSize();
			font.SetSize(size, false);
			while (size > 6 && font.StringWidth(text) > width) {
				size--;
				font.SetSize(size, false);
			}
			font.SetSize(back, false);
			lf.SetFont(size);
			return lf;
		}

		// ------------------------------------------------------------
		// 描画
		// ------------------------------------------------------------
		/// <summary>文字の大きさを変える（mode 1 なら日本語以外のときだけ）</summary>
		public void PushFontSize(Graphics g, int size, int mode)
		{
			Font font = g.GetFont(null);
			fontSizes_[fontSizeNum_++] = font.GetSize();
			if (mode == 0 || !Jp()) {
				font.SetSize(size, true);
				g.SetFont(font);
			}
		}

		/// <summary>PushFontSize の前の大きさに戻す</summary>
		public void BackFontSize(Graphics g)
		{
			Font font = g.GetFont(null);
			font.SetSize(fontSizes_[--fontSizeNum_], true);
			g.SetFont(font);
		}

		public int[] DrawWindow(Graphics g, int width, int height, string title, int margin, int header, int footer, int flag)
		{
			return DrawWindow(g, width, height, title, margin, header, footer, flag, 0, 0, TOUCH_PAGE);
		}

		public int[] DrawWindow(Graphics g, int width, int height, string title, int margin, int header, int footer, int flag, int page, int pages)
		{
			return DrawWindow(g, width, height, title, margin, header, footer, flag, page, pages, TOUCH_PAGE);
		}

		/// <summary>
		/// タイトル付きのウィンドウを画面中央に描く
		/// </summary>
		/// <param name="margin">左右の余白（中の枠まで）</param>
		/// <param name="header">タイトルの下から中の枠まで（見出しの行）</param>
		/// <param name="footer">中の枠の下から窓の下まで（説明の行）</param>
		/// <param name="flag">WNDFLAG_*</param>
		/// <param name="page">今のページ</param>
		/// <param name="pages">ページ数（2以上で矢印でページ送り）</param>
		/// <param name="pageType">ページ送りのタッチ値の種類</param>
		/// <returns>WNDRET_* の位置</returns>
		public int[] DrawWindow(Graphics g, int width, int height, string title, int margin, int header, int footer, int flag, int page, int pages, int pageType)
		{
			int left = (SCREEN_SIZE - width) / 2;
			int top = (SCREEN_SIZE - height) / 2;
			if (pages > 1) {
				title = title + " " + (page + 1) + "/" + pages;
			}
			apdat_.DrawWindow(g, width, height, 0, title);

			int[] ret = new int[WNDRET_END];
			ret[WNDRET_LEFT] = left;
			ret[WNDRET_WIDTH] = width;
			ret[WNDRET_BOX_LEFT] = left + margin;
			ret[WNDRET_BOX_TOP] = top + TITLE_HEIGHT + header;
			ret[WNDRET_BOX_RIGHT] = left + width - margin;
			ret[WNDRET_BOX_BOTTOM] = top + height - footer;
			ret[WNDRET_BOX_WIDTH] = ret[WNDRET_BOX_RIGHT] - ret[WNDRET_BOX_LEFT];
			if ((flag & WNDFLAG_BOX) != 0) {
				apdat_.DrawBox(g, ret[WNDRET_BOX_LEFT], ret[WNDRET_BOX_TOP], ret[WNDRET_BOX_RIGHT], ret[WNDRET_BOX_BOTTOM]);
			}

			// 矢印（ページがあればページを送り、なければ左右キー）
			int cy = top + height / 2;
			if (pages > 1 || (flag & WNDFLAG_LEFT_ARW) != 0) {
				DrawArrow(g, left - 1, cy, -1);
				if (pages > 1) {
					GameView.AddTouch(g, 23, left - 12, cy - 12, 16, 24, Tv(pageType, (page - 1 + pages) % pages));
				} else {
					GameView.AddTouch(g, 1, left - 12, cy - 12, 16, 24, 16);
				}
			}
			if (pages > 1 || (flag & WNDFLAG_RIGHT_ARW) != 0) {
				DrawArrow(g, left + width + 1, cy, 1);
				if (pages > 1) {
					GameView.AddTouch(g, 23, left + width - 4, cy - 12, 16, 24, Tv(pageType, (page + 1) % pages));
				} else {
					GameView.AddTouch(g, 1, left + width - 4, cy - 12, 16, 24, 18);
				}
			}
			return ret;
		}

		/// <summary>窓の横の矢印（dir -1 左、1 右）</summary>
		private void DrawArrow(Graphics g, int x, int y, int dir)
		{
			int blink = (formMan_.loopCounter_ / 4) % 2 * 2;
			g.SetColor(255, 255, 255);
			g.FillTriangle(x + dir * (8 + blink), y, x + dir * blink, y - 7, x + dir * blink, y + 7);
			g.SetColor(42, 40, 46);
			g.DrawLine(x + dir * (8 + blink), y, x + dir * blink, y - 7, 1);
			g.DrawLine(x + dir * (8 + blink), y, x + dir * blink, y + 7, 1);
		}

		/// <summary>
		/// 仮想パッド（画面下のボタン）。この実行環境では表示しない（モード 0）。
		/// </summary>
		public class VirtualPad
		{
			private static readonly VirtualPad instance_ = new VirtualPad();

			public static VirtualPad GetInstance()
			{
				return instance_;
			}

			/// <summary>表示のモード（2 なら画面の下に表示）</summary>
			public int GetMode()
			{
				return 0;
			}

			/// <summary>表示の倍率（%）</summary>
			public float GetScaleRatio()
			{
				return 100f;
			}
		}
	}
}
