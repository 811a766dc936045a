/*
 * Gathers drawing, math and world-map helpers for the AppData partial class. The sprite helpers
 * walk the int arrays a Seb returns for each frame. They read an image index from slot 1, a source
 * rectangle from slots 2 to 5 and a draw offset from slots 6 and 7. The scroll bars and gauges
 * build on these with resCom_ frames. The coordinate helpers convert between isometric and
 * top-view integer coordinates and hand back results in shared instance arrays that the next call
 * overwrites, while the flag, season, war and world-map helpers read and rewrite save_.ints slots
 * and worldMap_ with its parallel arrays in place.
 */
using System;
using data;
using game;
using bririlin.unity.graph;
using bririlin.unity.math;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace main
{
	public partial class AppData
	{
	    /// <summary>
	    /// Draws every cell of a frame shifted right by ucnt cell widths in its source image, and
	    /// falls back to the unshifted cell when the width test fails. With c[2] = 0, c[4] = 16 and
	    /// an image 64 wide, ucnt 2 reads from x 32 because 0 + 32 + 16 = 48 &lt; 64. With ucnt 4
	    /// the sum is 80, so the base cell at x 0 is drawn.
	    /// </summary>
	    public void DrawSebU(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int ucnt)
		{
			foreach (var c in seb.GetSprites(frame))
			{
				var img = imgs[c[1]];
				if (c[2] + ucnt * c[4] + c[4] < img.GetWidth())
				{
                    g.DrawImage(img, x + c[6], y + c[7], c[2] + ucnt * c[4], c[3], c[4], c[5]);
				}
				else
				{
	                g.DrawImage(img, x + c[6], y + c[7], c[2], c[3], c[4], c[5]);
				}
			}
		}

	    /// <summary>
	    /// Applies the same source shift and width test as the frame-wide overload, but only to the
	    /// single cell at layer of frame.
	    /// </summary>
	    public void DrawSebU(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int layer, int ucnt)
		{
	        var c = seb.GetSprite(frame, layer);
	        var img = imgs[c[1]];
            if (c[2] + ucnt * c[4] + c[4] < img.GetWidth())
            {
                g.DrawImage(img, x + c[6], y + c[7], c[2] + (ucnt * c[4]), c[3], c[4], c[5]);
            }
            else
            {
                g.DrawImage(img, x + c[6], y + c[7], c[2], c[3], c[4], c[5]);
            }
		}

	    // 垂直に描画
	    public void DrawSebV(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int vcnt)
		{
			// Vertical counterpart of DrawSebU: it moves the source y down by vcnt cell heights
			// (c[5]) and keeps the base cell when c[3] + vcnt * c[5] + c[5] is not below the image
			// height.
			foreach (int[] c in seb.GetSprites(frame))
			{
				Image img = imgs[c[1]];
				if (c[3] + vcnt * c[5] + c[5] < img.GetHeight())
				{
                    g.DrawImage(img, x + c[6], y + c[7], c[2], c[3] + vcnt * c[5], c[4], c[5]);
				}
				else
				{
	                g.DrawImage(img, x + c[6], y + c[7], c[2], c[3], c[4], c[5]);
				}
			}
		}
		
        /// <summary>
        /// Draws each cell of a frame from the one given image at native size, skipping cells whose
        /// c[1] is negative.
        /// </summary>
        public void DrawSeb(Graphics g, int x, int y, Seb seb, Image img, int frame)
		{
			foreach (var c in seb.GetSprites(frame))
			{
				if (c[1] < 0)
					continue;
				g.DrawImage(img, x + c[6], y + c[7], c[2], c[3], c[4], c[5]);
			}
		}

		// 左右を反転
        public void DrawSebReverse(Graphics g, int x, int y, Seb seb, int frame, Image[] imgs)
		{
			// Mirrors each cell's placement about x, so a cell with offset c[6] and width c[4]
			// ends at x - c[6]. For example, c[6] = 4, c[4] = 10 and x = 100 start the cell at 86.
			// Vertical placement and the source rectangle stay as stored.
			foreach (var c in seb.GetSprites(frame))
			{
				if (c[1] < 0)
					continue;
				g.DrawImage(imgs[c[1]], x - c[6] - c[4], y + c[7], c[2], c[3], c[4], c[5]);
			}
		}

        /// <summary>
        /// Draws each cell from the Seb's own manager images at width by height. Passing -1 for
        /// either keeps that cell's own c[4] or c[5], so width 40 with height -1 stretches only
        /// horizontally.
        /// </summary>
        public void DrawSebScale(Graphics g, int x, int y, Seb seb, int frame, int width, int height)
		{
		    var mgr = seb.GetManager();
		    foreach (var c in seb.GetSprites(frame))
			{
				if (c[1] < 0)
					continue;
				int di;
				if (width == -1)
					di = c[4];
				else
					di = width;
				int dj;
				if (height == -1)
					dj = c[5];
				else
					dj = height;
				var img = mgr.img[c[1]];
				g.DrawScaledImage(img, x + c[6], y + c[7], di, dj, c[2], c[3], c[4], c[5]);
            }
		}

        /// <summary>
        /// Like the scaled overload above, but the source rectangle can be overridden as well. Each
        /// of sx, sy, swidth and sheight falls back to the cell's c[2], c[3], c[4] or c[5] when
        /// passed as -1.
        /// </summary>
        public void DrawSebScale(Graphics g, int x, int y, int width, int height,
                                Seb seb, int frame, int sx, int sy, int swidth, int sheight)
		{
			var mgr = seb.GetManager();
			foreach (var c in seb.GetSprites(frame))
			{
				if (c[1] < 0)
					continue;
				int di = width == -1 ? c[4] : width;
				int dj = height == -1 ? c[5] : height;
				int sx0 = sx == -1 ? c[2] : sx;
				int sy0 = sy == -1 ? c[3] : sy;
				int swidth0 = swidth == -1 ? c[4] : swidth;
				int sheight0 = sheight == -1 ? c[5] : sheight;
                var img = mgr.img[c[1]];
                g.DrawScaledImage(img, x + c[6], y + c[7], di, dj, sx0, sy0, swidth0, sheight0);
            }
		}

		/// <summary>
		/// Shorthand that passes key 0 to the two-argument check.
		/// </summary>
		public bool IsPushSoftLabel(int softlabel)
		{
			return IsPushSoftLabel(softlabel, 0);
		}

	    /// <summary>
	    /// True when the left soft label now shown equals softLabels_[softlabel] and the first
	    /// pulse code fires, or when the right label matches and the second code fires. Because
	    /// &amp;&amp; binds tighter than ||, a pulse on key alone also returns true in either test.
	    /// </summary>
	    public bool IsPushSoftLabel(int softlabel, int key)
		{
	        var labelL = canvas_.GetSoftLabelL();
	        var labelR = canvas_.GetSoftLabelR();
	        if (labelL.Equals(softLabels_[softlabel]) && canvas_.CheckKeyPulse(2097152) || canvas_.CheckKeyPulse(key))
			{
				return true;
			}
			if (labelR.Equals(softLabels_[softlabel]) && canvas_.CheckKeyPulse(4194304) || canvas_.CheckKeyPulse(key))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Tests the upper bound first and the lower bound last, so when min exceeds max the result
		/// is min: Clamp(5, 10, 3) becomes 3 and then 10. The float and long overloads below keep
		/// the same order.
		/// </summary>
		public static int Clamp(int val, int min, int max)
		{
			if (val > max)
			{
				val = max;
			}
			if (val < min)
			{
				val = min;
			}
			return val;
		}
		public static float Clamp(float val, float min, float max)
		{
			if (val > max)
			{
				val = max;
			}
			if (val < min)
			{
				val = min;
			}
			return val;
		}
		public static long Clamp(long val, long min, long max)
		{
			if (val > max)
			{
				val = max;
			}
			if (val < min)
			{
				val = min;
			}
			return val;
		}
		/// <summary>
		/// One-sided clamps for int, long and float; each returns the bound itself once val passes
		/// it.
		/// </summary>
		public static int ClampMin(int val, int min)
		{
			if (val < min)
			{
				return min;
			}
			return val;
		}
		public static int ClampMax(int val, int max)
		{
			if (val > max)
			{
				return max;
			}
			return val;
		}
		public static long ClampMin(long val, long min)
		{
			if (val < min)
			{
				return min;
			}
			return val;
		}
		public static long ClampMax(long val, long max)
		{
			if (val > max)
			{
				return max;
			}
			return val;
		}
		public static float ClampMin(float val, float min)
		{
			if (val < min)
			{
				return min;
			}
			return val;
		}
		public static float ClampMax(float val, float max)
		{
			if (val > max)
			{
				return max;
			}
			return val;
		}
		public static int Max(int v1, int v2)
		{
			if (v1 < v2)
			{
				return v2;
			}
			return v1;
		}
		public static int Min(int v1, int v2)
		{
			if (v1 < v2)
			{
				return v1;
			}
			return v2;
		}

	    //[xxx,xxx,xxxと桁ごとにカンマを挿入していく]
		public static string CommaSeparate(long value)
		{
			// Works on the magnitude and adds the minus sign back at the end, so the sign is never
			// grouped with the digits.
			bool minus = value < 0;
			if (minus) { value = -value; }

			string val = string.Empty + value;
			string cested = string.Empty;
			int i = 0;
			// Walks the digits from the right, counting them in i, and puts a comma before every
			// fourth, seventh and later digit. For example, -1234567 becomes 1,234,567 and then
			// -1,234,567, while 0 or 999 get no comma.
			for (int k = java.lang.StringEx.Length(val) - 1; 0 <= k; --k)
			{
				if (0 < i && i % 3 == 0) { cested = ',' + cested; }
				cested = java.lang.StringEx.CharAt(val, k) + cested;
				++i;
			}

			if (minus) 
				cested = "-" + cested; 

			return cested;
		}

        /// <summary>
        /// Offsets the frame's bounding rectangle by x and y and keeps its width and height. The
        /// result is the shared getBRectSeb_tmp array, so a caller who needs the values past
        /// another call must copy them first.
        /// </summary>
        public int[] GetBRectSeb(Seb seb, int x, int y, int frame)
		{
		    var brect = seb.GetBoundingRect(frame);
			getBRectSeb_tmp[0] = x + brect[0];
            getBRectSeb_tmp[1] = y + brect[1];
            getBRectSeb_tmp[2] = brect[2];
            getBRectSeb_tmp[3] = brect[3];
            return getBRectSeb_tmp;
		}

		//[スクロールバー描画]
		public void DrawVerticalScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
		{
			// Raising maximum to largeChange - 1 keeps the thumb length computed below no longer
			// than the track.
			if (maximum < largeChange - 1)
				maximum = largeChange - 1;

			// resCom_ sprite set 52 supplies the bar: frame 0 goes at the top, frame 1 at y + h -
			// 2, and frame 2 is tiled between them.
			resCom_.DrawSeb(g, x, y, 52, 0);
			resCom_.DrawSeb(g, x, y + h - 2, 52, 1);
			int[] c = resCom_.seb[52].GetSprite(2, 0);
			// Tiles the track cell from y + 2 over h - 4 pixels and cuts the last piece to what
			// remains. With h 20 and a 6-pixel cell, the pieces are 6, 6 and 4.
			int p = y + 2;
			for (int q = h - 4; q > 0;)
			{
				int i = ClampMax(c[5], q);
                g.DrawImage(resCom_.img[c[1]], x + c[6], p + c[7], c[2], c[3], c[4], i);
                q -= i;
				p += i;
			}
			
			// From here on, x, y and h describe the thumb's track: one pixel to the left and
			// inside the 2-pixel end pieces.
			x--;
			y += 2;
			h -= 4;

			// The thumb length is the visible share of the range. For example, h 104 leaves a
			// track of 100, and maximum 99 with largeChange 10 gives len 10. Then h becomes 90 and
			// max becomes 90, so value 45 moves the thumb down 45 * 90 / 90 = 45 pixels. A value
			// above max is cut back to max, and when max is not positive the thumb stays at the
			// top.
			int len = Clamp(largeChange * h / (maximum + 1), 0, h);
			h -= len;

			int max = maximum + 1 - largeChange;
			if (0 < max)
			{
				value = ClampMax(value, max);
				if (0 < maximum)
				{
					y += value * h / max;
				}
			}

			// Frames 3 and 4 cap the thumb just above and below it, and frame 5 is tiled over its
			// len pixels the same way as the track.
			resCom_.DrawSeb(g, x, y - 2, 52, 3);
			resCom_.DrawSeb(g, x, y + len, 52, 4);
			c = resCom_.seb[52].GetSprite(5, 0);
			p = y;
			for (int q = len; q > 0;)
			{
				int i = ClampMax(c[5], q);
                g.DrawImage(resCom_.img[c[1]], x + c[6], p + c[7], c[2], c[3], c[4], i);
                q -= i;
				p += i;
			}
		}
		
		//[横スクロールバー描画]
	    public void DrawHorizontallScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
		{
			// Uses the same lower limit on maximum as the vertical bar, so len cannot exceed w
			// before the clip below.
			if (maximum < largeChange - 1)
				maximum = largeChange - 1;

			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));// 一番外枠の色

			// Draws the outer frame as a line one pixel below the top and one-pixel lines at both
			// sides.
			g.FillRect(x, y + 1, w - 2, 1);
			g.FillRect(x, y, 1, h);
			g.FillRect(x - 1 + w - 2, y, 1, h);

	        if (maximum < 0)
	        {
	            maximum = 0;
	        }
	        // Scales value and largeChange by w / (maximum + 1) to get the thumb's start and
	        // length. With x 0, w 100, maximum 99, largeChange 10 and value 95, the thumb starts
	        // at 95 and is cut from 10 to 5 pixels so it stops at x + w. A length that is not
	        // positive draws no thumb.
	        int value2 = x + value * w / (maximum + 1);
            int len = (largeChange * w) / (maximum + 1);
            if (value2 + len > x + w) { len = x + w - value2; }
            if (len <= 0) { return; }
            g.SetColor(Graphics.GetColorOfRGB(13, 130, 225));	// スクロールバーの色
            g.FillRect(value2, y, len, h);
            g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));// 一番外枠の色
            // Marks the thumb's four corner pixels in the frame color.
            g.FillRect(value2, y, 1, 1);
            g.FillRect(value2, y + h - 1, 1, 1);
            g.FillRect(value2 + len - 1, y, 1, 1);
            g.FillRect(value2 + len - 1, y + h - 1, 1, 1);
        }

		/// <summary>
		/// Reseeds the static generator that Random draws from, so later Random results follow from
		/// this seed.
		/// </summary>
		public static void Randomize(long seed)
		{
			random.SetSeed(seed);
		}

		/// <summary>
		/// Takes NextInt modulo n and then the absolute value, so for a positive n the result runs
		/// from 0 to n - 1. A non-positive n is written to the error log before the expression
		/// runs.
		/// </summary>
		public static int Random(int n)
		{
			if (n <= 0)
			{
				apdat_.AddErrorLog("random(" + n + ")");
			}
			return java.lang.JMath.Abs(random.NextInt() % n);
		}

		/// <summary>
		/// Fixed-step isometric projection in which each cell step moves 30 in x and 15 in y, so
		/// cell (1, 0) maps to (30, 15) and (0, 1) to (-30, 15). The stepX and stepY overloads use
		/// the caller's steps instead.
		/// </summary>
		public int GetIsometricX(int xi, int yi)
		{
			return (xi * 30 - yi * 30);
		}

		public int GetIsometricY(int xi, int yi, int stepY)
		{
			return (yi * stepY + xi * stepY);
		}

	    public int GetIsometricX(int xi, int yi, int stepX)
		{
			return (xi * stepX - yi * stepX);
		}

		public int GetIsometricY(int xi, int yi)
		{
			return (yi * 15 + xi * 15);
		}

        // 浮動小数点演算をなるべく行わないように、
        // アイソメからトップビューに相当する変換ができるように調整した。
        // すべてのイソメトリック座標に対して、トップビューの座標を求めるには
        // topX = isoX + isoY * 2
        // topY = isoY - isoX / 2
        // となる。
	    public int[] GetIsometric(int xi, int yi)
		{
			// Both overloads fill and return the shared getIsometricView_tmp array. WorldMapExpand
			// reads it right after each call, before the next call overwrites it.
			getIsometricView_tmp[0] = GetIsometricX(xi, yi);
			getIsometricView_tmp[1] = GetIsometricY(xi, yi);
			return getIsometricView_tmp;
		}

		public int[] GetIsometric(int xi, int yi, int stepX, int stepY)
		{
			getIsometricView_tmp[0] = GetIsometricX(xi, yi, stepX);
			getIsometricView_tmp[1] = GetIsometricY(xi, yi, stepY);
			return getIsometricView_tmp;
		}
		
		//マップチップのイソメトリック座標のセルの中心座標
	    public int[] GetCellCenter(int xi, int yi, int ofsx, int ofsy)
		{
            // Adds 30 and 15 to the cell origin, plus an offset on the same 2:1 slope: ofsx - ofsy
            // doubled in x, and ofsx + ofsy in y. Cell (1, 2) with no offset gives x 30 - 60 + 30
            // = 0 and y 45 + 15 = 60.
            getCellCenter_tmp[0] = GetIsometricX(xi, yi) + 30 + ((ofsx - ofsy) * 2);
            getCellCenter_tmp[1] = GetIsometricY(xi, yi) + 15 + ((ofsx + ofsy) * 1);
            return getCellCenter_tmp;
		}
		public int[] GetCellCenter(int xi, int yi)
		{
			return GetCellCenter(xi, yi, 0, 0);
		}

        // イソメトリック座標からトップビューX座標への変換
        public int TransormTopViewX(int isoX, int isoY)
		{
            // Round trip with the inverse below: iso (4, 3) gives top (4 + 6, 3 - 2) = (10, 1),
            // and top (10, 1) gives back (10 / 2 - 1, (1 + 5) / 2) = (4, 3).
            return isoX + isoY * 2;
		}

        // イソメトリック座標からトップビューY座標への変換
        public int TransormTopViewY(int isoX, int isoY)
        {
            return isoY - isoX / 2;
		}

        // イソメトリック座標をトップビューに変換
	    public int[] TransormTopView(int isoX, int isoY)
		{
            // Fills and returns the shared transormTopView_tmp array; TransormIsometricView does
            // the same with its own array.
            transormTopView_tmp[0] = TransormTopViewX(isoX, isoY);
            transormTopView_tmp[1] = TransormTopViewY(isoX, isoY);
            return transormTopView_tmp;
		}
        // トップビューX座標からイソメトリック座標への変換
	    public int TransormIsometricViewX(int topX, int topY)
        {
			return topX / 2 - topY;
		}

        // トップビューY座標からイソメトリック座標への変換
        public int TransormIsometricViewY(int topX, int topY)
		{
            return (topY + (topX / 2)) / 2;
		}

        // トップビューをイソメトリック座標に変換
	    public int[] TransormIsometricView(int topX, int topY)
		{
            transormIsometricView_tmp[0] = TransormIsometricViewX(topX, topY);
            transormIsometricView_tmp[1] = TransormIsometricViewY(topX, topY);
            return transormIsometricView_tmp;
		}

		/// <summary>
		/// Masking lo stops its sign bit from spreading into the high half, so hi 1 and lo -1 give
		/// 0x1FFFFFFFF rather than -1.
		/// </summary>
		public long IntsToLong(int hi, int lo)
		{
			return ((long)hi << 32) | (lo & 0xFFFFFFFFL);
		}

		/// <summary>
		/// A null array counts as empty and sums to 0; the int overload below keeps the same rule.
		/// </summary>
		public static long Sum(long[] list)
		{
			if (list == null)
			{
				return 0;
			}
			long result = 0;
			for (int i = 0; i < list.Length; i++)
			{
				result += list[i];
			}
			return result;
		}

		public static int Sum(int[] list)
		{
			if (list == null)
			{
				return 0;
			}
			int result = 0;
			for (int i = 0; i < list.Length; i++)
			{
				result += list[i];
			}
			return result;
		}

		/// <summary>
		/// Integer average that truncates toward zero, so {1, 2, 2} gives 5 / 3 = 1. Null or empty
		/// input returns 0 instead of dividing by zero.
		/// </summary>
		public static int Avg(int[] list)
		{
			if (list == null || list.Length == 0) { return 0; }

			int buff = 0;
			for(int i = 0;i < list.Length;i++)
			{
				buff += list[i];
			}
			return buff / list.Length;
		}

		public static void ArrayInit(int[] list, int value)
		{
			for (int i = 0; i < list.Length; i++)
			{
				list[i] = value;
			}
		}

		/// <summary>
		/// Swaps two entries in place. The overloads below do the same for bool, object, Vector and
		/// FastVector, the last by swapping inside its elementData array.
		/// </summary>
		public static void ArrayChange(int[] list, int index1, int index2)
		{
			int buff = list[index1];
			list[index1] = list[index2];
			list[index2] = buff;
		}

		public static void ArrayChange(bool[] list, int index1, int index2)
		{
			bool buff = list[index1];
			list[index1] = list[index2];
			list[index2] = buff;
		}

		public static void ArrayChange(object[] list, int index1, int index2)
		{
			object buff = list[index1];
			list[index1] = list[index2];
			list[index2] = buff;
		}

		public static void ArrayChange(java.util.Vector list, int index1, int index2)
		{
			object buff = list.ElementAt(index1);
			list.SetElementAt(list.ElementAt(index2), index1);
			list.SetElementAt(buff, index2);
		}

		public static void ArrayChange(FastVector list, int index1, int index2)
		{
			object buff = list.elementData[index1];
			list.elementData[index1] = list.elementData[index2];
			list.elementData[index2] = buff;
		}

		/// <summary>
		/// Fills every row of a jagged array, whatever each row's length.
		/// </summary>
		public static void ArrayInit(int[][] list, int value)
		{
			for (int i = 0; i < list.Length; i++)
			{
				for (int j = 0; j < list[i].Length; j++)
				{
					list[i][j] = value;
				}
			}
		}
		
		public static void ArrayInit(bool[][] list, bool value)
		{
			for (int i = 0; i < list.Length; i++)
			{
				for (int j = 0; j < list[i].Length; j++)
				{
					list[i][j] = value;
				}
			}
		}
		
		/// <summary>
		/// Copies into a newly allocated array, so changes to the copy leave list untouched. The
		/// two- and three-level overloads allocate each row anew and keep jagged row lengths.
		/// </summary>
		public static int[] ArrayCopy(int[] list)
		{
			int[] buff = new int[list.Length];
			java.lang.JSystem.Arraycopy(list, 0, buff, 0, list.Length);
			return buff;
		}

		public static int[][] ArrayCopy(int[][] list)
		{
			int[][] buff = new int[list.Length][];
			for (int i = 0; i < list.Length; i++)
			{
				buff[i] = new int[list[i].Length];
				java.lang.JSystem.Arraycopy(list[i], 0, buff[i], 0, list[i].Length);
			}
			return buff;
		}

		public static int[][][] ArrayCopy(int[][][] list)
		{
			int[][][] buff = new int[list.Length][][];
			for (int i = 0; i < list.Length; i++)
			{
				buff[i] = ArrayCopy(list[i]);
			}
			return buff;
		}

		public static int[] GetImageRect(Image img)
		{
			getImageRect_tmp = new int[]{0, 0, 32, 32};
			return getImageRect_tmp;
		}

		//フラグチェック
	    public bool Check(int bit)
		{
			// Flag bits live in the single save_.ints slot 0xb. Check reads one bit, while On and
			// Off write the updated int back into the same slot.
			return BitUtil.Check(save_.ints[0xb], bit);
		}

		public void On(int bit)
		{
			save_.ints[0xb] = BitUtil.On(save_.ints[0xb], bit);
		}

		public void Off(int bit)
		{
			save_.ints[0xb] = BitUtil.Off((save_.ints[0xb]), bit);
		}

		//[氏城の座標]
	    public int[] GetDrawChipModelPosition(int x, int y, int w, int h, Building b)
		{
			// Uses the building's model and its current frame.
			return GetDrawChipModelPosition(x, y, w, h, b.model_, b.frame_);
		}


		public int[] GetDrawChipModelPosition(int x, int y, int w, int h, ChipModel model, int frame)
		{
			// wn and hn count the model's cells beyond the first in each direction. The x term
			// shifts by 15 for each cell of difference between them, on the same 30-per-step grid
			// as GetIsometricX.
			int wn = model.GetWidthNum(frame) - 1;
			int hn = model.GetHeightNum(frame) - 1;
			getDrawChipModelPosition_tmp[0] = x + (w / 2) - 30 + (-wn + hn) * 30 / 2;
			// Aligns the model's base 29 pixels above y + h.
			getDrawChipModelPosition_tmp[1] = y + h - 29;
			var seb = model.GetSeb();
			var brect = seb.GetBoundingRect(frame);
			// left is how far the bounding box starts before the origin, and right is how far the
			// box passes a 60-wide cell; moving by half their difference centers the box. For
			// example, brect[0] -4 and brect[2] 80 give left 4 and right 16, which moves x 6 to
			// the left. A symmetric box does not move. The shared getDrawChipModelPosition_tmp
			// array is returned.
			var left = -brect[0];
			var right = brect[0] + brect[2] - 60;
			getDrawChipModelPosition_tmp[0] -= (right - left) / 2;
			return getDrawChipModelPosition_tmp;
		}

	    /// <summary>
	    /// Returns the first row whose element 0 equals scrId, or null when no row does.
	    /// </summary>
	    public int[] SearchScript(int[][] script, int scrId)
		{
			for (int i = 0; i < script.Length; i++)
			{
				if (script[i][0] == scrId)
				{
					return script[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Passes save_.ints[6] + 1 as the month, together with the current time.
		/// </summary>
		public int GetSeasonTime()
		{
			return GetSeasonTime(save_.ints[6] + 1, GetTime());
		}

		public int GetSeasonTime(int month, int time)
		{
			// Reduces the month to its place within a three-month block: 3 to 5, 6 to 8 and 9 to
			// 11 become 0 to 2. Any other month is taken modulo 12, so 12 gives 0 while 1 and 2
			// stay. Month 7 with time 3600 returns 1 * 86400 + 3600 = 90000.
			if (3 <= month && month <= 5) { month -= 3; }
			else
			if (6 <= month && month <= 8) { month -= 6; }
			else 
			if (9 <= month && month <= 11) { month -= 9; }
			else { month = month % 12; }

			return (month * 24 * 60 * 60) + time;
		}

		public int GetSeasonHour()
		{
			return GetSeasonHour(save_.ints[6] + 1, GetTime());
		}

		/// <summary>
		/// Season time divided by TIME_HOUR, with the remainder dropped.
		/// </summary>
		public int GetSeasonHour(int month, int time)
		{
			return GetSeasonTime(month, time) / TIME_HOUR;
		}

        /// <summary>
        /// A max that is not positive is replaced by value 1 and max 1, which draws a full bar.
        /// Otherwise the fill is value scaled to the inner width w - 4, so value 30 of 60 with w
        /// 104 fills 50 pixels. resCom_ sprite set 49 gives the ends in frames 0 and 1, the inner
        /// background in frame 2, and the fill in frame 3 + color, drawn one pixel lower.
        /// </summary>
        public void DrawRankingGauge(Graphics g, int x, int y, int w, int value, int max, int color)
		{
			if (max <= 0)
			{
				value = 1;
				max = 1;
			}
			value = Clamp(value, 0, max);
			int val = 0;
			if (max > 0)
			{
				val = value * (w - 4) / max;
			}
			resCom_.DrawSeb(g, x, y, 49, 0);
			resCom_.DrawSeb(g, x + w - 2, y, 49, 1);
			if (w - 4 > 0)
            {
                DrawSeb(g, x + 2, y, resCom_.seb[49], resCom_.img, 2, 1000, 1000, w - 4, -1);
			}
			if (val > 0)
            {
                DrawSeb(g, x + 2, y + 1, resCom_.seb[49], resCom_.img, 3 + color, 1000, 1000, val, -1);
			}
		}

		//兵士
        public void DrawSoldierGauge(Graphics g, int x, int y, int w, int value, int max)
		{
			if (max <= 0)
			{
				value = 1;
				max = 1;
			}
			value = Clamp(value, 0, max);
			// A negative w draws the same bar at |w| but anchors the fill at the right end,
			// starting at x + w - 2 - val instead of x + 2.
			bool flip = w < 0;
			w = java.lang.JMath.Abs(w);
			resCom_.DrawSeb(g, x, y, 54, 0);
			resCom_.DrawSeb(g, x + w - 2, y, 54, 1);
			if (w - 4 > 0)
            {
                DrawSeb(g, x + 2, y, resCom_.seb[54], resCom_.img, 2, 1000, 1000, w - 4, -1);
			}
			int val = 0;
			if (max > 0)
			{
				val = value * (w - 4) / max;
			}
			if (val > 0)
			{
				int i = x + 2;
				if (flip)
				{
					i = x + w - 2 - val;
				}
                DrawSeb(g, i, y + 2, resCom_.seb[54], resCom_.img, 3, 1000, 1000, val, -1);
			}
        }
        
        //兵士
        public void DrawSoldierGauge(Graphics g, int x, int y, int w, int value, int max, bool bg)
        {
            // Draws only the background when bg is true and only the fill when it is false.
            // Calling with true and then with false draws what the six-argument overload draws in
            // one call.
            if (max <= 0)
            {
                value = 1;
                max = 1;
            }
            value = Clamp(value, 0, max);
            bool flip = w < 0;
            w = java.lang.JMath.Abs(w);
            if (bg)
            {
                resCom_.DrawSeb(g, x, y, 54, 0);
                resCom_.DrawSeb(g, x + w - 2, y, 54, 1);
                if (w - 4 > 0)
                {
                    DrawSeb(g, x + 2, y, resCom_.seb[54], resCom_.img, 2, 1000, 1000, w - 4, -1);
                }
            }
            if (!bg)
            {
                int val = 0;
                if (max > 0)
                {
                    val = value * (w - 4) / max;
                }
                if (val > 0)
                {
                    int i = x + 2;
                    if (flip)
                    {
                        i = x + w - 2 - val;
                    }
                    DrawSeb(g, i, y + 2, resCom_.seb[54], resCom_.img, 3, 1000, 1000, val, -1); 
                }
            }
        }

		//[3人NPC LIFEゲージ]
        public void DrawLifegGauge(Graphics g, int x, int y, int w, int value, int max)
		{
			// Same layout as the ranking gauge, but with the RESCOM_SEB_LIFE_GAUGE sprite set and
			// frame 3 as the only fill.
			if (max <= 0)
			{
				value = 1;
				max = 1;
			}
			value = Clamp(value, 0, max);
			int val = 0;
			if (max > 0)
			{
				val = value * (w - 4) / max;
			}
			resCom_.DrawSeb(g, x, y, RESCOM_SEB_LIFE_GAUGE, 0);
			resCom_.DrawSeb(g, x + w - 2, y, RESCOM_SEB_LIFE_GAUGE, 1);
			if (w - 4 > 0)
            {
                DrawSeb(g, x + 2, y, resCom_.seb[RESCOM_SEB_LIFE_GAUGE], resCom_.img, 2, 1000, 1000, w - 4, -1);
			}
			if (val > 0)
            {
                DrawSeb(g, x + 2, y + 1, resCom_.seb[RESCOM_SEB_LIFE_GAUGE], resCom_.img, 3, 1000, 1000, val, -1);
			}
		}
        
        /// <summary>
        /// Uses frames 0, 1 and 2 for the left end, right end and middle, and frame 3 for the fill;
        /// the next overload changes only the fill frame.
        /// </summary>
        public void DrawGauge(Graphics g, int x, int y, int w, int value, int max, Seb seb)
		{
			DrawGauge(g, x, y, w, value, max, seb, 0, 1, 2, 3);
		}

        public void DrawGauge(Graphics g, int x, int y, int w, int value, int max, Seb seb, int fillFrame)
		{
			DrawGauge(g, x, y, w, value, max, seb, 0, 1, 2, fillFrame);
		}

        public void DrawGauge(Graphics g, int x, int y, int w, int value, int max, Seb seb, int bgLeftFrame, int bgRightFrame, int bgMiddleFrame, int fillFrame)
		{
			if (max <= 0)
			{
				value = 1;
				max = 1;
			}
			// Cap widths come from slot 4 of each end frame's first cell, so the middle and the
			// fill span w - left - right. With caps of 3 and 5 in a 48-wide gauge, value 20 of 40
			// fills 20 pixels.
			int left = seb.GetSprite(bgLeftFrame, 0)[4];
			int right = seb.GetSprite(bgRightFrame, 0)[4];
			value = Clamp(value, 0, max);
			int s = 0;
			if (max > 0)
			{
				s = value * (w - left - right) / max;
			}
			var mgr = seb.GetManager();
			// The ends are drawn with DrawFrame from the Seb's own manager images. The middle and
			// the fill go through DrawSeb with the inner width, and the fill sits one pixel lower.
			seb.DrawFrame(g, x, y, mgr.img, bgLeftFrame, -1);
			seb.DrawFrame(g, x + w - right, y, mgr.img, bgRightFrame, -1);

		    if (w - left - right > 0)
            {
                DrawSeb(g, x + left, y, seb, mgr.img, bgMiddleFrame, 1000, 1000, (w - left - right), -1);
			}
			if (s > 0)
			{
                DrawSeb(g, x + left, y + 1, seb, mgr.img, fillFrame, 1000, 1000, s, -1);
			}
		}
		/// <summary>
		/// Eases from v0 to v1 over the first half of length and back to v0 over the rest, with
		/// edging negated on the way back. With length 10, frames 0 to 5 use the first curve, and
		/// frame 7 is frame 2 of the 5-frame return.
		/// </summary>
		public static int Easing2(int v0, int v1, int length, int frame, int edging)
		{
			if (frame <= length / 2)
			{
				return Graph.Easing(v0, v1, length / 2, frame, edging);
			}
			return Graph.Easing(v1, v0, length - length / 2, frame - length / 2, -edging);
		}

        //[装備品
		public int GetEquipSeb(Character chara, int seb)
		{
			// Maps the base equipment sprite sets 26 to 29 to variants by motion type, though
			// motions 5 to 9 remap only 26 and 27. Any other pair, including motion 1, returns seb
			// unchanged.
			int motion = chara.GetMotionType();
			switch (motion)
			{
				case 0:
					if (seb == 27)
					{
						return 23;
					}
					if (seb == 26)
					{
						return 22;
					}
					if (seb == 29)
					{
						return 25;
					}
					if (seb == 28)
					{
						return 24;
					}
					break;
				case 2:
					if (seb == 27)
					{
						return 31;
					}
					if (seb == 26)
					{
						return 30;
					}
					if (seb == 29)
					{
						return 33;
					}
					if (seb == 28)
					{
						return 32;
					}
					break;
				case 3:
					if (seb == 27)
					{
						return 35;
					}
					if (seb == 26)
					{
						return 34;
					}
					if (seb == 29)
					{
						return 37;
					}
					if (seb == 28)
					{
						return 36;
					}
					break;
				case 4:
					if (seb == 27)
					{
						return 39;
					}
					if (seb == 26)
					{
						return 38;
					}
					if (seb == 29)
					{
						return 41;
					}
					if (seb == 28)
					{
						return 40;
					}
					break;
				case 5:
					if (seb == 27)
					{
						return 43;
					}
					if (seb == 26)
					{
						return 42;
					}
					break;
				case 6:
					if (seb == 27)
					{
						return 45;
					}
					if (seb == 26)
					{
						return 44;
					}
					break;
				case 7:
					if (seb == 27)
					{
						return 47;
					}
					if (seb == 26)
					{
						return 46;
					}
					break;
				case 8:
					if (seb == 27)
					{
						return 49;
					}
					if (seb == 26)
					{
						return 48;
					}
					break;
				case 9:
					if (seb == 27)
					{
						return 51;
					}
					if (seb == 26)
					{
						return 50;
					}
					break;
			}
			return seb;
		}

		public void DrawIcon(Graphics g, int x, int y, int icon)
		{
			resCom_.DrawSeb(g, x, y, 20, icon);
		}

		public int GetNegotiationMax()
		{
			return 2;
		}

		public void StartWar(LordData lord)
		{
			// Starts the march count at 0 toward the lord's march time and resets the result
			// fields to -1 and -99. Lords of type 2 or 4 also clear save_.ints slot 0x34.
			warMarchTimeMax_ = lord.GetMarchTime();
			warMarchTime_ = 0;
			warLord_ = lord.id_;
			warResultLord_ = -1;
			warResult_ = -99;
			if (lord.type_ == 2 || lord.type_ == 4)
			{
				save_.ints[0x34] = 0;
			}
		}

		public int GetBattleForceMax(LordData enemy)
		{
			// Type 0 enemies get a fixed 6. Types 2 and 4 get 6 and type 5 gets 10, each plus
			// save_.ints[34]. Every other case, including a null enemy, gets 4 plus that slot.
			if (enemy != null)
			{
				if (enemy.type_ == 2 || enemy.type_ == 4)
				{
					return 6 + save_.ints[34];
				}
				if (enemy.type_ == 0)
				{
					return 6;
				}
				if (enemy.type_ == 5)
				{
					return 10 + save_.ints[34];
				}
			}
			return 4 + save_.ints[34];
		}

		public void WorldMapExpand()
		{
			// Converts the view's corners to map cells through GetWorldMapLocation. It takes left
			// from the top-left corner, top from the top-right, right from the bottom-right and
			// bottom from the bottom-left.
			int[] iso = GetWorldMapLocation(this.worldMapView_[0], this.worldMapView_[1]);
			int left = iso[0];
			iso = GetWorldMapLocation(this.worldMapView_[0] + this.worldMapView_[2], this.worldMapView_[1]);
			int right;
			int top = iso[1];
			iso = GetWorldMapLocation(this.worldMapView_[0] + this.worldMapView_[2], this.worldMapView_[1] + this.worldMapView_[3]);
			right = iso[0];
			iso = GetWorldMapLocation(this.worldMapView_[0], this.worldMapView_[1] + this.worldMapView_[3]);
			int bottom = iso[1];
			// Each add value is how far the view reaches past that map edge, or 0 if it stays
			// inside; for example, left -2 gives addLeft 2. Widths are taken from row 0, so all
			// rows are expected to share one length.
			int addLeft = ClampMin(-left, 0);
			int addRight = ClampMin(right - (this.worldMap_[0].Length - 1), 0);
			int addTop = ClampMin(-top, 0);
			int addBottom = ClampMin(bottom - (this.worldMap_.Length - 1), 0);
			int[][][] map = java.util.JTool.MakeArray<int[][][]>(new int[]
			{
				addTop + this.worldMap_.Length + addBottom,
				addLeft + this.worldMap_[0].Length + addRight
			});
			int[][] lordMap = java.util.JTool.MakeArray<int[][]>(new int[]
			{
				map.Length,
				map[0].Length
			});
			int[][] roadMap = java.util.JTool.MakeArray<int[][]>(new int[]
			{
				map.Length,
				map[0].Length
			});
			bool[][] moveMap = java.util.JTool.MakeArray<bool[][]>(new int[]
			{
				map.Length,
				map[0].Length
			});
			// Lord cells outside the old map start at -1. The old rows of all four layers are then
			// copied in at offset (addLeft, addTop).
			for (int i = 0; i < lordMap.GetLength(0); i++)
			{
				for (int j = 0; j < lordMap[0].Length; j++)
				{
					lordMap[i][j] = -1;
				}
			}
			for (int k = 0; k < this.worldMap_.Length; k++)
			{
				java.lang.JSystem.Arraycopy(this.worldMap_[k], 0, map[addTop + k], addLeft, this.worldMap_[k].Length);
				java.lang.JSystem.Arraycopy(this.worldMapLord_[k], 0, lordMap[addTop + k], addLeft, this.worldMapLord_[k].Length);
				java.lang.JSystem.Arraycopy(this.worldMapMove_[k], 0, moveMap[addTop + k], addLeft, this.worldMapMove_[k].Length);
				java.lang.JSystem.Arraycopy(this.worldMapRoad_[k], 0, roadMap[addTop + k], addLeft, this.worldMapRoad_[k].Length);
			}
			this.worldMap_ = map;
			this.worldMapLord_ = lordMap;
			this.worldMapRoad_ = roadMap;
			this.worldMapMove_ = moveMap;
			// Lord positions move by the same offset so that they keep pointing at their cells.
			for (int m = 0; m < this.lordData_.Length; m++)
			{
				LordData lordData = this.lordData_[m];
				if ((lordData.position_ != null) && (lordData.position_.Length != 0))
				{
					lordData.position_[0] += addLeft;
					lordData.position_[1] += addTop;
				}
			}
			// The view is updated before the fill loop, so the hit test there uses the updated
			// view.
			this.WorldMapViewUpdate();
			for (int row = 0; row < this.worldMap_.Length; row++)
			{
				for (int col = 0; col < this.worldMap_[row].Length; col++)
				{
					// Cells left null after the copy each get [-1, -1]. Those whose 20 by 30 draw
					// box at step (10, 5) overlaps the view become chip 8.
					if (this.worldMap_[row][col] == null)
					{
						this.worldMap_[row][col] = new int[2];
						this.worldMap_[row][col][0] = -1;
						this.worldMap_[row][col][1] = -1;
						int[] iso2 = GetIsometric(col, row, 10, 5);
						int drawX = iso2[0];
						int drawY = iso2[1];
						if (bririlin.unity.math.BririlinMath.CheckHitRect(this.worldMapView_[0], this.worldMapView_[1], this.worldMapView_[2], this.worldMapView_[3], drawX, drawY - 20, 20, 30))
						{
							this.worldMap_[row][col][0] = 8;
						}
					}
				}
			}
		}

		/// <summary>海を表現</summary>
		public void WorldMapSeaUpdate()
		{
			// The first pass sets to 11 every chip n whose WORLDCHIPINFO[n][1] passes
			// BitUtil.Check for bit 2, and skips -1 cells.
			for (var i = 0; i < worldMap_.Length; i++)
			{
				for (var j = 0; j < worldMap_[i].Length; j++)
				{
					var n = worldMap_[i][j][0];
					if(n == -1 || !BitUtil.Check(WORLDCHIPINFO[n][1], 2)) { continue; }

					worldMap_[i][j][0] = 11;
				}
			}

            /*8は 海 マット 或いは 雲 マット
            * 9は 海 マット 或いは 雲 マット の 岸 波 付き
            * 10は 波 マット*/
			for (var i = 8;i < 11;i++)
			{
				// Three passes, i = 8, 9 and 10, grow rings outward. In pass 8, a cell still at 11
				// becomes 8 if any DIRECT1 neighbor has a positive WORLDCHIPINFO slot 0. In passes
				// 9 and 10, it takes i when a neighbor already holds i - 1. Cells that no pass
				// reaches stay at 11. Out-of-range and -1 neighbors are ignored, and the first hit
				// ends the neighbor search.
				for (var j = 0;j < worldMap_.Length;j++)
				{
					for (var k = 0;k < worldMap_[j].Length;k++)
					{
						if(worldMap_[j][k][0] != 11) { continue; }

						for (var n = 0;n < DIRECT1.Length;n++)
						{
							var posX = k + DIRECT1[n][0];
							var posY = j + DIRECT1[n][1];
							if(posX < 0 || posY < 0 || worldMap_[0].Length <= posX || worldMap_.Length <= posY || worldMap_[posY][posX][0] == -1) { continue; }

							var hit = false;
							if (i == 8)
							{
								if(WORLDCHIPINFO[worldMap_[posY][posX][0]][0] > 0) { hit = true; }
							}
							else
							if(worldMap_[posY][posX][0] == i - 1) { hit = true; }

							if(!hit) { continue; }

							worldMap_[j][k][0] = i;
							break;
						}
					}
				}
			}
		}
	}
}
