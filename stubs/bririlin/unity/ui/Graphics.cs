// Stand-in for the framework's renderer (bririlin.unity.ui.Graphics): draws nothing; keeps the origin,
// clip stack, colour, render mode and font that the game reads back, and records the strings drawn
// in the frame for the host's `screen` (a string drawn again right after itself, as a shadow, once).
using System.Collections.Generic;
using bririlin.unity.form;
using bririlin.unity.graphics;

namespace bririlin.unity.ui
{
	public class Graphics
	{
		// strings drawn since the host's last ClearDrawnStrings
		public static readonly List<string> drawnStrings_ = new List<string>();

		private readonly int width_;
		private readonly int height_;
		private int originX_;
		private int originY_;
		private int[] clip_;
		private readonly List<int[]> clipStack_ = new List<int[]>();
		private int color_ = GetColorOfRGB(0, 0, 0);
		private int renderOp_;
		private int renderSrc_ = 255;
		private int renderDst_;
		private readonly List<int[]> renderStack_ = new List<int[]>();
		private Font font_ = new Font();
		private MeshManager meshManager_;

		public Graphics() : this(240, 280)
		{
		}

		public Graphics(int width, int height)
		{
			width_ = width;
			height_ = height;
			clip_ = new int[] { 0, 0, width, height };
		}

		public static void ClearDrawnStrings()
		{
			drawnStrings_.Clear();
		}

		internal static void Record(object s)
		{
			if (s == null) {
				return;
			}
			string t = s.ToString();
			if (t.Length == 0 || (drawnStrings_.Count > 0 && drawnStrings_[drawnStrings_.Count - 1] == t)) {
				return;
			}
			drawnStrings_.Add(t);
		}

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return unchecked((int)0xFF000000) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF);
		}

		// anchor: 1 left, 2 centre, 4 right; 16 top, 32 middle, 64 bottom
		public static int[] GetAnchorPosition(int x, int y, int width, int height, int anchor)
		{
			if ((anchor & 2) != 0) {
				x -= width / 2;
			} else if ((anchor & 4) != 0) {
				x -= width;
			}
			if ((anchor & 32) != 0) {
				y -= height / 2;
			} else if ((anchor & 64) != 0) {
				y -= height;
			}
			return new int[] { x, y };
		}

		public void SetColor(int color) { color_ = color; }
		public void SetColor(int r, int g, int b) { color_ = GetColorOfRGB(r, g, b); }
		public int GetColor() { return color_; }

		public void SetOrigin(int x, int y)
		{
			originX_ = x;
			originY_ = y;
		}
		public int GetOriginX() { return originX_; }
		public int GetOriginY() { return originY_; }

		public void SetClip(float x, float y, float width, float height)
		{
			clip_ = new int[] { (int)x, (int)y, (int)width, (int)height };
		}

		public void ClipRect(float x, float y, float width, float height, bool push)
		{
			if (push) {
				clipStack_.Add(clip_);
			}
			int x0 = System.Math.Max(clip_[0], (int)x);
			int y0 = System.Math.Max(clip_[1], (int)y);
			int x1 = System.Math.Min(clip_[0] + clip_[2], (int)(x + width));
			int y1 = System.Math.Min(clip_[1] + clip_[3], (int)(y + height));
			clip_ = new int[] { x0, y0, System.Math.Max(0, x1 - x0), System.Math.Max(0, y1 - y0) };
		}

		public void PopClip()
		{
			if (clipStack_.Count > 0) {
				clip_ = clipStack_[clipStack_.Count - 1];
				clipStack_.RemoveAt(clipStack_.Count - 1);
			}
		}

		public void ClearClip()
		{
			clip_ = new int[] { 0, 0, width_, height_ };
			clipStack_.Clear();
		}

		public void SetClipEnable(bool enable) { }
		public void SetImageClip(float x, float y, float width, float height) { }
		public void ClearImageClip() { }

		public void SetRenderMode() { SetRenderMode(0, 255, 0); }
		public void SetRenderMode(int op, int src) { SetRenderMode(op, src, 0); }
		public void SetRenderMode(int op, int src, int dst)
		{
			renderOp_ = op;
			renderSrc_ = src;
			renderDst_ = dst;
		}
		public int GetRenderModeOperator() { return renderOp_; }
		public int GetRenderModeSrcRatio() { return renderSrc_; }

		public void PushRenderMode(int op, int src, int dst)
		{
			renderStack_.Add(new int[] { renderOp_, renderSrc_, renderDst_ });
			SetRenderMode(op, src, dst);
		}

		public void PopRenderMode()
		{
			if (renderStack_.Count > 0) {
				int[] m = renderStack_[renderStack_.Count - 1];
				renderStack_.RemoveAt(renderStack_.Count - 1);
				SetRenderMode(m[0], m[1], m[2]);
			}
		}

		public Font GetFont(Font font) { return font_; }
		public void SetFont(Font font) { font_ = font; }

		public void SetFlipMode(int mode) { }
		public void SetCameraDepth(int depth) { }
		public void PushMatrix(Matrix matrix) { }
		public void PopMatrix() { }

		public void BeginLocalCoordination(ref int x, ref int y) { }
		public void EndLocalCoordination() { }
		public void BeginGLRender(bool flag) { }
		public void EndGLRender(bool flag) { }

		public MeshManager GetMeshManager()
		{
			if (meshManager_ == null) {
				meshManager_ = new MeshManager();
			}
			return meshManager_;
		}

		public void Dispose(bool flag) { }

		// drawing: nothing is drawn
		public void DrawLine(float x1, float y1, float x2, float y2, float width) { }
		public void DrawRect(float x, float y, float width, float height) { }
		public void DrawRect2(float x, float y, float width, float height) { }
		public void DrawRectPoint(int x1, int y1, int x2, int y2) { }
		public void FillRect(float x, float y, float width, float height) { }
		public void FillRectPoint(int x1, int y1, int x2, int y2) { }
		public void FillRoundRect(float x, float y, float width, float height, int r) { }
		public void FillTriangle(int x1, int y1, int x2, int y2, int x3, int y3) { }
		public void DrawArc(int x, int y, int width, int height, int start, int arc, int lineWidth) { }
		public void FillArc(int x, int y, int width, int height, int start, int arc) { }
		public void DrawImage(Image image, int x, int y) { }
		public void DrawImage(Image image, float x, float y, int sx, int sy, int sw, int sh) { }
		public void DrawScaledImage(Image image, float x, float y, float width, float height, int sx, int sy, int sw, int sh) { }

		// strings are recorded for the host's `screen`
		public void DrawString(object s, float x, float y) { Record(s); }
		public void DrawString(object s, float x, float y, int anchor) { Record(s); }
		public void DrawString(TextFormat lf, object s, float x, float y) { Record(s); }
		public void DrawString(TextFormat lf, object s, float x, float y, int anchor) { Record(s); }
		public void DrawString2(string s, float x, float y, int anchor) { Record(s); }
		public void DrawString2(TextFormat lf, string s, float x, float y, int anchor) { Record(s); }
		public void DrawStringBold(string s, float x, float y, int color, int anchor) { Record(s); }
		public void DrawStringBold(TextFormat lf, string s, float x, float y, int color, int anchor) { Record(s); }
	}
}
