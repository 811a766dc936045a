// Stand-in for the framework's game view: the 240x280 game screen (no scaling, no side soft keys) and
// its touch areas. Forms register areas while drawing (AddTouch); Tap(x, y) finds the area under a
// point among those of the last drawn frame. The host calls BeginFrame() before each draw.
namespace surface
{
	using System.Collections.Generic;
	using bririlin.unity.ui;
	using bririlin.unity.util;

	public class GameView
	{
		public const int WIDTH = 240;
		public const int HEIGHT = 280;

		public static GameView GetInstance()
		{
			return instance_;
		}

		// the whole screen
		public static void AddTouch(int id)
		{
			AddTouch(id, 0, null);
		}

		public static void AddTouch(int id, TouchOption option)
		{
			AddTouch(id, 0, option);
		}

		public static void AddTouch(int id, int value, TouchOption option)
		{
			instance_.Add(id, 0, 0, WIDTH, HEIGHT, value);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int width, int height)
		{
			AddTouch(g, id, x, y, width, height, 0, null);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int width, int height, int value)
		{
			AddTouch(g, id, x, y, width, height, value, null);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int width, int height, int value, TouchOption option)
		{
			instance_.Add(id, g.GetOriginX() + x, g.GetOriginY() + y, width, height, value);
		}

		// the area of a sprite frame drawn at (x, y)
		public static void AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value)
		{
			AddTouch(g, id, x, y, seb, frame, value, null);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value, TouchOption option)
		{
			short[] rect = seb.GetBoundingRect(frame);
			TouchComponent c = instance_.Add(id, g.GetOriginX() + x + rect[0], g.GetOriginY() + y + rect[1], rect[2], rect[3], value);
			c.paintX = g.GetOriginX() + x;
			c.paintY = g.GetOriginY() + y;
		}

		public void BeginFrame()
		{
			this.last_ = this.current_;
			this.current_ = new List<KeyValuePair<TouchComponent, int[]>>();
			this.touchId_ = -1;
		}

		// a tap at screen point (x, y): the topmost area there of the last drawn frame, or null
		public TouchComponent Tap(int x, int y)
		{
			this.lastTouchX = x;
			this.lastTouchY = y;
			// whole-screen areas only catch what no other area takes
			for (int i = 2 * this.last_.Count - 1; i >= 0; i--)
			{
				int[] r = this.last_[i % this.last_.Count].Value;
				bool whole = r[2] >= WIDTH && r[3] >= HEIGHT;
				if (whole == (i < this.last_.Count) && r[0] <= x && x < r[0] + r[2] && r[1] <= y && y < r[1] + r[3])
				{
					i %= this.last_.Count;
					this.touchId_ = this.last_[i].Key.id;
					return this.last_[i].Key;
				}
			}
			return null;
		}

		public bool CheckTouch(int id)
		{
			return this.touchId_ == id;
		}

		public bool CheckFirstTouch(int id)
		{
			return this.touchId_ == id;
		}

		public TouchComponent GetComponent(int id, int value)
		{
			foreach (KeyValuePair<TouchComponent, int[]> e in this.last_)
			{
				if (e.Key.id == id && e.Key.value == value)
				{
					return e.Key;
				}
			}
			return null;
		}

		public TouchEffect AddEffect(int type, float x, float y, int dir, TouchComponent component)
		{
			return new TouchEffect();
		}

		public void DrawScaledImage(Graphics g, float x, float y, float width, float height, int index)
		{
		}

		public int GetGameWidth()
		{
			return WIDTH;
		}

		public int GetGameHeight()
		{
			return HEIGHT;
		}

		public int GetX()
		{
			return 0;
		}

		public int GetY()
		{
			return 0;
		}

		public int GetScaleRatio()
		{
			return 100;
		}

		public int GetSideSoftWidth()
		{
			return 0;
		}

		private TouchComponent Add(int id, int x, int y, int width, int height, int value)
		{
			TouchComponent c = new TouchComponent();
			c.id = id;
			c.value = value;
			c.paintX = x;
			c.paintY = y;
			this.current_.Add(new KeyValuePair<TouchComponent, int[]>(c, new int[] { x, y, width, height }));
			return c;
		}

		public int lastTouchX;
		public int lastTouchY;
		private static readonly GameView instance_ = new GameView();
		private List<KeyValuePair<TouchComponent, int[]>> current_ = new List<KeyValuePair<TouchComponent, int[]>>();
		private List<KeyValuePair<TouchComponent, int[]>> last_ = new List<KeyValuePair<TouchComponent, int[]>>();
		private int touchId_ = -1;
	}
}
