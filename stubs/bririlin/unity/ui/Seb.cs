// Stand-in for the framework's sprite sheet entry (bririlin.unity.ui.Seb): art is missing, so every
// frame is one blank sprite of the size its descriptor gives, except the descriptor's attack frame, whose
// first sprite is the attack point (image -10) the motions time their hits by; drawing draws nothing.
namespace bririlin.unity.ui
{
	public class Seb
	{
		private readonly ResourceManager manager_;
		private readonly string name_;
		private readonly int frames_;
		private readonly int[][] sprites_;
		private readonly int[][] attackSprites_;
		private readonly int attackFrame_;
		private int curFrame_;

		// a sprite is {flags, image, srcX, srcY, width, height, offsetX, offsetY, flipX, flipY}
		// attackFrame: the frame that carries the attack point (-1: none)
		public Seb(ResourceManager manager, string name, int frames, int layers, int width, int height, int attackFrame)
		{
			manager_ = manager;
			name_ = name;
			frames_ = System.Math.Max(1, frames);
			sprites_ = new int[System.Math.Max(1, layers)][];
			for (int i = 0; i < sprites_.Length; i++) {
				sprites_[i] = new int[] { 0, 0, 0, 0, width, height, 0, 0, 0, 0 };
			}
			attackFrame_ = attackFrame;
			attackSprites_ = (int[][])sprites_.Clone();
			attackSprites_[0] = new int[] { 0, -10, 0, 0, 0, 0, 0, 0, 0, 0 };
		}

		public ResourceManager GetManager() { return manager_; }
		public string GetName() { return name_; }
		public int GetMaxFrame() { return frames_; }
		public int GetLayersNum() { return sprites_.Length; }

		public void Frame()
		{
			curFrame_ = (curFrame_ + 1) % frames_;
		}

		public void SetCurFrame(int frame)
		{
			curFrame_ = frame;
		}

		public int[][] GetSprites(int frame)
		{
			return frame == attackFrame_ ? attackSprites_ : sprites_;
		}

		public int[] GetSprite(int frame, int layer)
		{
			return GetSprites(frame)[System.Math.Min(System.Math.Max(layer, 0), sprites_.Length - 1)];
		}

		// {left, top, right, bottom}
		public int[] GetBoundingRect()
		{
			return new int[] { 0, 0, sprites_[0][4], sprites_[0][5] };
		}

		public short[] GetBoundingRect(int frame)
		{
			return new short[] { 0, 0, (short)sprites_[0][4], (short)sprites_[0][5] };
		}

		public void Draw(Graphics g, float x, float y, Image[] images) { }
		public void Draw(Graphics g, float x, float y, Image[] images, int frame) { }
		public void DrawFrame(Graphics g, float x, float y, Image[] images, int frame) { }
		public void DrawFrame(Graphics g, float x, float y, Image[] images, int frame, int layer) { }
	}
}
