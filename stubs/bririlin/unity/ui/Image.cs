// Stand-in for the framework's image (bririlin.unity.ui.Image): art is missing, so an image is a
// blank placeholder that only has a size; its Graphics draws nothing.
namespace bririlin.unity.ui
{
	public class Image
	{
		public enum Format { RGB565, RGBA8, A8B8G8R8 }
		public enum Filter { NONE, POINT, NEAREST }

		public const Format FORMAT_RGB565 = Format.RGB565;
		public const Filter FILTER_NONE = Filter.NONE;

		private readonly int width_;
		private readonly int height_;
		private Graphics graphics_;

		public Image(int width, int height)
		{
			width_ = width;
			height_ = height;
		}

		public static Image CreateImage(int width, int height, Format format, Filter filter)
		{
			return new Image(width, height);
		}

		public int GetWidth() { return width_; }
		public int GetHeight() { return height_; }

		public Graphics GetGraphics()
		{
			if (graphics_ == null) {
				graphics_ = new Graphics(width_, height_);
			}
			return graphics_;
		}

		public void SetTransparentColor(int color) { }
		public void SetTransparentEnabled(bool enabled) { }
		public void Dispose() { }
	}
}
