/*
 * Turns one tab-separated record into stage-object settings, and NewGame then derives the bounding
 * rectangle, width and side spacing from the first image in the first sprite bank. Load or the
 * string constructor must run before NewGame, because NewGame reads image_[0].
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using java.lang;


namespace data
{
	public class StageObjectData : BaseData
	{
		/// <summary>
		/// Powers of two, so several can be combined in flag_, e.g. 2 | 4 = 6.
		/// </summary>
		public const int FLAG_EXCLUDE_LIST = 1;
		public const int FLAG_SLOPE_LINE = 2;
		public const int FLAG_FILL = 4;
		public const int FLAG_BATTTLE = 8;
		public const int FLAG_SHELTER = 16;
		public const int TYPE_ROAD = 0;
		public const int TYPE_SKY = 1;
		public const int COORD_Y = 0;
		public const int COORD_Z = 1;
		public int type_;
		public int[] image_;
		public int scroll_;
		public int altitude_;
		public int[][][] fillColor_;
		public int[] coord_;
		public int lines_;
		public int slopeUp_;
		public int slopeDown_;
		public int width_;
		public int[] brect_;
		public int leftSpace_;
		public int rightSpace_;

		public StageObjectData()
			: base()
		{
		}

		public StageObjectData(string src)
			: base()
		{
			this.Load(src);
		}

		public void Load(string src)
		{
			int i = 0;
			// Columns are read in a fixed order, with column 1 skipped, so a row needs at least 12
			// columns or indexing throws.
			string[] a = StringUtil.Split(src, "\t");
			this.id_ = JInteger.ParseInt(a[i++]);
			i++;	//_name
			this.type_ = JInteger.ParseInt(a[i++]);
			this.image_ = AppData.GetIntArray(a[i++]);
			this.scroll_ = JInteger.ParseInt(a[i++]);
			this.altitude_ = JInteger.ParseInt(a[i++]);
			this.fillColor_ = AppData.GetInt3Array(a[i++]);
			this.coord_ = AppData.GetIntArray(a[i++]);
			this.lines_ = JInteger.ParseInt(a[i++]);
			this.slopeUp_ = JInteger.ParseInt(a[i++]);
			this.slopeDown_ = JInteger.ParseInt(a[i++]);
			this.flag_ = JInteger.ParseInt(a[i++]);
		}

		public void NewGame()
		{
			var adat = AppData.GetInstance();
			var seb = adat.resStgObj_.seb[0];
			short[] rect = seb.GetBoundingRect(image_[0]);
			// The short bounds are widened to ints, and element 2 becomes width_.
			this.brect_ = new int[] {rect[0], rect[1], rect[2], rect[3]};
			width_ = brect_[2];
			var ss = seb.GetSprites(this.image_[0]);
			for (var i=0; i<ss.Length; i++) {
				// Only the first sprite whose element 1 is -10 sets the spaces, e.g. element 6 of
				// -5 and element 4 of 20 give 5 and 15. If none matches, both keep their earlier
				// values.
				if (ss[i][1] == -10) {
					leftSpace_ = -ss[i][6];
					rightSpace_ = ss[i][6]+ss[i][4];
					break;
				}
			}
		}
	}
}
