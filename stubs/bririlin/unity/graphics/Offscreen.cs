// Stand-in for the framework's offscreen render target: an Image of the size its layout method gives;
// its render methods are called when asked (RenderStatics, Render) and draw into that Image's Graphics.
namespace bririlin.unity.graphics
{
	using bririlin.unity.ui;

	public class Offscreen
	{
		public delegate bool RenderMethod(Graphics g, Offscreen offscreen);

		public delegate void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode);

		public static Offscreen CreateOffscreen(RenderMethod render, RenderMethod staticRender, GetLayoutMethod layout, int depth)
		{
			Offscreen off = new Offscreen();
			off.render_ = render;
			off.staticRender_ = staticRender;
			int width, height;
			Image.Format format;
			Image.Filter filter;
			layout(out width, out height, out format, out filter);
			off.image_ = Image.CreateImage(width, height, Image.FORMAT_RGB565, Image.FILTER_NONE);
			live_.Add(off);
			return off;
		}

		public static void SetLowDepthScaling(float scaling)
		{
			lowDepthScaling_ = scaling;
		}

		// renders every live offscreen once (the engine does this each frame; like the engine, it logs an
		// exception thrown by a render method and goes on)
		public static void RenderAll()
		{
			foreach (Offscreen off in live_.ToArray())
			{
				try
				{
					off.Render();
				}
				catch (System.Exception e)
				{
					bririlin.unity.util.Log.Info(e);
				}
			}
		}

		public void Render()
		{
			if (this.render_ != null && this.render_(this.image_.GetGraphics(), this))
			{
				this.empty_ = false;
			}
		}

		public void RenderStatics()
		{
			if (this.staticRender_ != null)
			{
				this.staticRender_(this.image_.GetGraphics(), this);
			}
		}

		public Image Image
		{
			get { return this.image_; }
		}

		public bool IsEmpty
		{
			get { return this.empty_; }
		}

		public int GetWidth()
		{
			return this.image_.GetWidth();
		}

		public int GetHeight()
		{
			return this.image_.GetHeight();
		}

		public void Clear(int r, int g, int b, int a)
		{
		}

		public void SetStaticsTransform(int x, int y, int z, float scaleX, float scaleY)
		{
			this.staticsTransform_ = new float[] { x, y, z, scaleX, scaleY };
		}

		public void SetDynamicsTransform(int x, int y, int z, float scaleX, float scaleY)
		{
			this.dynamicsTransform_ = new float[] { x, y, z, scaleX, scaleY };
		}

		public void Dispose()
		{
			live_.Remove(this);
			this.image_.Dispose();
		}

		private static readonly System.Collections.Generic.List<Offscreen> live_ = new System.Collections.Generic.List<Offscreen>();
		private static float lowDepthScaling_;
		private RenderMethod render_;
		private RenderMethod staticRender_;
		private Image image_;
		private bool empty_ = true;
		private float[] staticsTransform_;
		private float[] dynamicsTransform_;
	}
}
