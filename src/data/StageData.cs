/*
 * Parses a tab-separated stage record into a grid of stage-object entries and links each
 * placeholder cell to the nearest real entry on its left. NewGame then walks the grid column by
 * column to build an ordered road list, cumulative altitudes and a total distance.
 * GetFormationPosition turns a unit's slot into an x/y offset using the lane count taken from the
 * first road. Load must run before NewGame, because NewGame reads objects_ and referTable_.
 */
using System;
using bririlin.unity.util;
using main;
using java.lang;

namespace data
{
	public class StageData : BaseData
	{
		public const int OBJP_ID = 0;
		public const int OBJP_X = 1;
		public const int OBJP_Z = 2;
		public const int OBJP_STEP = 3;
		public const int OBJP_COORD = 4;
		public const int ROADP_STGOBJECT = 0;
		public const int ROADP_POSITION = 1;
		public const int ROADP_DISTANCE = 2;
		public const int ROADP_FLAG = 3;
		public const int ROADP_END = 4;
		public const int ROADFLAG_BATTLE = 1;
		public const int ROADFLAG_SNEAK = 2;
		/// <summary>
		/// Indexed [z][x]; an entry's first element is an index into stageObjectData_, or -1 for a
		/// cell that borrows its object from the left.
		/// </summary>
		public int[][][] objects_;
		public int[][][] referTable_;
		public int[] altitude_;
		public int distance_;
		public int lines_;
		// 種別(StageObjectData)、位置(距離)、距離、フラグ
		public int[][] roadList_;

		public StageData()
			: base()
		{
		}

		public StageData(int no, string src)
			: base()
		{
			this.id_ = no;
			this.Load(src);
		}

		/// <summary>
		/// Shared buffer returned by every GetFormationPosition call; each call overwrites it, so
		/// callers must copy the values before calling again.
		/// </summary>
		static int[] getFormationPosition_tmp = new int[2];

		public void Load(string src)
		{
			int i = 0;
			string[] a = StringUtil.Split(src, "\t");
			// Field order is name, objects, npc, flag; name and npc are skipped.
			i++;	//_name
			this.objects_ = AppData.GetInt3Array(a[i++]);
			i++;	//_npc
			flag_ = JInteger.ParseInt(a[i++]);
			this.referTable_ = new int[this.objects_.Length][][];
			for (var z=0; z<this.referTable_.Length; z++) {
				this.referTable_[z] = new int[this.objects_[z].Length][];
				for (var x=0; x<this.objects_[z].Length; x++) {
					// Only -1 cells get a reference; every other slot of referTable_ stays null.
					if (this.objects_[z][x].Length == 0 || this.objects_[z][x][0] != -1) {
						continue;
					}
					// Scans leftwards in the same row. For a row [5],[-1],[-1], cells 1 and 2 both
					// point at cell 0's array itself.
					for (var k=x-1; k>=0; k--) {
						if (this.objects_[z][k].Length > 0 && this.objects_[z][k][0] != -1) {
							this.referTable_[z][x] = this.objects_[z][k];
							break;
						}
					}
				}
			}
		}

		public void NewGame()
		{
			var adat = AppData.GetInstance();
			for (var i=0; i<adat.stageObjectData_.Length; i++) {
				if (adat.stageObjectData_[i] != null) {
					adat.stageObjectData_[i].NewGame();
				}
			}
			var roads = new java.util.Vector();
			// Columns are counted from row 0, so each row must be at least that long.
			for (var x=0; x<this.objects_[0].Length; x++) {
				int[] road = null;
				int empty = 0;
				for (var z=0; z<this.objects_.Length; z++) {
					if (this.objects_[z][x].Length == 0) {
						continue;
					}
					var entry = this.objects_[z][x];
					if (entry[0] == -1) {
						entry = this.referTable_[z][x];
					}
					if (entry.Length == 0 || entry[0] == -1) {
						continue;
					}
					var sobj = adat.stageObjectData_[entry[0]];
					if (sobj.Check(StageObjectData.FLAG_SHELTER)) {
						empty++;
					}
					// Only the first road-type object in a column, in z order, becomes that
					// column's road; shelters are counted across all rows.
					if (road == null && sobj.type_ == StageObjectData.TYPE_ROAD) {
						road = new int[] {
							sobj.id_,
							0,//xposから自動算出
							sobj.width_,
							0,
						};
						if (sobj.Check(StageObjectData.FLAG_BATTTLE)) {
							road[ROADP_FLAG] |= ROADFLAG_BATTLE;
						}
					}
				}
				if (road != null) {
					// Sneak is set only on a battle road whose column also holds a shelter.
					if (BitUtil.Check(road[ROADP_FLAG], ROADFLAG_BATTLE) && empty > 0) {
						road[ROADP_FLAG] |= ROADFLAG_SNEAK;
					}
					roads.AddElement(road);
				}
			}
			this.roadList_ = new int[roads.Size()][];
			for (var i=0; i<roadList_.Length; i++) {
				this.roadList_[i] = (int[])roads.ElementAt(i);
				if (i > 0) {
					// Each road starts where the previous one ends: widths 100 and 80 give
					// positions 0, 100 and 180.
					this.roadList_[i][ROADP_POSITION] = roadList_[i-1][ROADP_POSITION] + roadList_[i-1][ROADP_DISTANCE];
				}
			}
			// One extra slot: altitude_[0] stays 0 and altitude_[i+1] is the running sum after
			// road i.
			this.altitude_ = new int[this.roadList_.Length+1];
			for (var i=0; i<this.roadList_.Length; i++) {
				var road = this.roadList_[i];
				this.altitude_[i+1] = this.altitude_[i]+apdat_.stageObjectData_[road[ROADP_STGOBJECT]].altitude_;
			}
			distance_ = 0;
			for (var i=0; i<this.roadList_.Length; i++) {
				var road = this.roadList_[i];
				distance_ += apdat_.stageObjectData_[road[ROADP_STGOBJECT]].width_;
			}
			lines_ = adat.stageObjectData_[roadList_[0][ROADP_STGOBJECT]].lines_;
		}

		public int[] GetFormationPosition(int xi, int yi, int dir, int lines, bool warMode)
		{
			return this.GetFormationPosition(xi, yi, dir, lines, warMode, 100);
		}

		public int[] GetFormationPosition(int xi, int yi, int dir, int lines, bool warMode, int percent)
		{
			int tx=0;
			int ty=0;
			if (warMode) {
				// 戦闘
				if (this.lines_ >= 5) {
					// 10・・・1レーンあたりの標準レーン数
					var stdl = 10*this.lines_;
					// Example: with lines_=3, lines=2, yi=1 and xi=2, sp=15, add=15+7+2=24, ty=39
					// and tx=-40+10=-30 (lines_ is below 5 here, so that case uses -40 and 15).
					tx = (xi-1)*-35;
					var sp = stdl/lines;
					var add = yi*sp + sp/2 + ((yi%2)*2);
					ty = 10+add;
					tx += 10*yi;
				}
				else {
					// 10・・・1レーンあたりの標準レーン数
					var stdl = 10*this.lines_;
					tx = (xi-1)*-40;
					var sp = stdl/lines;
					var add = yi*sp + sp/2 + ((yi%2)*2);
					ty = 15+add;
					tx += 10*yi;
				}
			}
			else {
				tx = xi*-37 - (yi-1)*7;
				// Evaluated left to right: with lines_=3, yi=0 and percent=100, ty=18+2*14=46; a
				// lower percent pulls rows together.
				ty = 18 + (this.lines_-yi-1)*14 * percent/100;
			}
			if (dir == 3) {
				// Direction 3 mirrors the offset horizontally.
				tx = -tx;
			}
			getFormationPosition_tmp[0] = tx;
			getFormationPosition_tmp[1] = ty;
			return getFormationPosition_tmp;
		}

		public int GetDistanceMeter()
		{
			return GetDistanceMeter(distance_-60);
		}

		public static int GetDistanceMeter(int distance)
		{
			// Integer conversion: 260 becomes 1300, and remainders are truncated.
			return distance*1000/200;
		}
	}
}
