/*
 * Holds a territory's definition, read from a tab-separated record, together with its runtime
 * state: discovery state, new marker, center and capture flag. Only the runtime state is written
 * and read back by Serialize and Deserialize. Discovery runs the term and find scripts through
 * apdat_. The Update methods derive the bounding rect, the center chip, the border chips and the
 * outline masks from mapchips_, which must be filled first, and they read apdat_.map_.
 */
using System;
using game;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using bririlin.unity;
using java.lang;
using java.io;
using java.util;

namespace data
{
	public class TerritoryData : BaseData
	{
		public const int FLAG_INIT_FIND = 1;
		public const int FLAG_INIT_SELF = 2;
		public const int FLAG_PUBLIC = 4;
		public const int FLAG_CAPTURE = 8;
		public const int FLAG_VILLAGE = 16;
		public const int FLAG_BATTLE = 32;
		public const int PURCHASE_NUM = 0;
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		public const int STATE_OCCUPY = 2;
		public const int STATE_PUBLIC = 3;
		/// <summary>
		/// These aliases share their values with the four discovery states.
		/// </summary>
		public const int STATE_VIRGIN = STATE_UNFINDED;
		public const int STATE_FREE = STATE_FINDED;
		public const int STATE_BUILDED = STATE_OCCUPY;
		public const int STATE_HIDDEN = STATE_PUBLIC;
		// 街道の領地
		public const int ID_ROAD = 0;
		public const int CATEGORY_ITEM = 0;
		public const int CATEGORY_WEAPON = 1;
		public const int CATEGORY_ARMOR = 2;
		public const int CATEGORY_BUILD = 3;
		public const int CATEGORY_MATERIAL = 4;
		public const int CATEGORY_GOODS = 5;
		public const int CATEGORY_ETC = 6;
		public string name_;
		public int ruler_;
		public int lord_;
		public int cost_;
		public int timing_;
		public int[][] termsScript_;
		public int[][] findsScript_;
		public int[][] execsScript_;
		public string explain_;
		public int[] center_ = new int[2];
		public java.util.Vector mapchips_;
		public java.util.Vector neighborMapchips_;
		public int[] rect_ = new int[4];
		public int area_;
		public int[][] outlines_;
		public int state_;
		public bool new_;
		public bool capture_;

		public TerritoryData()
			: base()
		{
		}

		public TerritoryData(string src)
			: base()
		{
			this.Load(src);
		}

		public void Load(string src)
		{
			int i = 0;
			string[] a = StringUtil.Split(src, "\t");
			// Field order: id, name, ruler, lord, cost, timing, three scripts, explanation, flag.
			this.id_ = JInteger.ParseInt(a[i++]);
			this.name_ = a[i++];
			this.ruler_ = JInteger.ParseInt(a[i++]);
			this.lord_ = JInteger.ParseInt(a[i++]);
			this.cost_ = JInteger.ParseInt(a[i++]);
			this.timing_ = JInteger.ParseInt(a[i++]);
			this.termsScript_ = EventData.ReadScript(a[i++]);
			this.findsScript_ = EventData.ReadScript(a[i++]);
			this.execsScript_ = EventData.ReadScript(a[i++]);
			this.explain_ = a[i++];
			this.flag_ = JInteger.ParseInt(a[i++]);
		}

		public void ChangeState(int state)
		{
			// new_ is raised only on the unfound-to-found transition; no other change sets or
			// clears it.
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				new_ = true;
			}
			state_ = state;
		}

		public void NewGame()
		{
			// The state is reset first so that a FLAG_INIT_FIND territory passes through the
			// unfound-to-found transition and is marked new; PUBLIC takes priority over INIT_SELF,
			// which takes priority over INIT_FIND.
			this.state_ = STATE_UNFINDED;
			this.new_ = false;
			this.capture_ = false;
			ChangeState(STATE_UNFINDED);
			if (Check(FLAG_PUBLIC)) {
				ChangeState(STATE_PUBLIC);
			}
			else if (Check(FLAG_INIT_SELF)) {
				ChangeState(STATE_OCCUPY);
			}
			else if (Check(FLAG_INIT_FIND)) {
				ChangeState(STATE_FINDED);
			}
			if (Check(FLAG_CAPTURE)) {
				capture_ = true;
			}
		}

		public void Deserialize(InputStream var_is)
		{
			// Must read in exactly the order Serialize writes: state byte, new_, two center ints,
			// capture_.
			state_ = StreamUtil.ReadByte(var_is);
			new_ = StreamUtil.ReadBoolean(var_is);
			center_[0] = StreamUtil.ReadInt(var_is);
			center_[1] = StreamUtil.ReadInt(var_is);
			capture_ = StreamUtil.ReadBoolean(var_is);
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, (sbyte)this.state_);
			StreamUtil.WriteBoolean(os, this.new_);
			StreamUtil.WriteInt(os, center_[0]);
			StreamUtil.WriteInt(os, center_[1]);
			StreamUtil.WriteBoolean(os, this.capture_);
		}

		public override int GetTiming()
		{
			return timing_;
		}

		public override bool CheckTerm()
		{
			var apdat = apdat_;
			// On success the territory is marked found and its find script runs before the result
			// is returned.
			var r = apdat.CheckTermScript(termsScript_);
			if (r) {
				Find();
			}
			return r;
		}

		public override bool CheckNotFind()
		{
			return state_ == STATE_UNFINDED;
		}

		public void Find()
		{
			ChangeState(STATE_FINDED);
			var apdat = apdat_;
			apdat.ExecuteScript(findsScript_, true, name_, null, 0);
		}

		public bool CheckVisible()
		{
			return state_ == STATE_OCCUPY || state_ == STATE_PUBLIC;
		}

		public void UpdateCenter()
		{
			// An empty chip list leaves center_ and rect_ unchanged.
			if (mapchips_.Size() == 0) {
				return;
			}
			// 範囲
			int minX = int.MaxValue;
			int minZ = int.MaxValue;
			int maxX = int.MinValue;
			int maxZ = int.MinValue;
			for (var i=0; i<mapchips_.Size(); i++) {
				var mc = (MapChip)this.mapchips_.ElementAt(i);
				if (mc.xi_ < minX) {
					minX = mc.xi_;
				}
				if (mc.yi_ < minZ) {
					minZ = mc.yi_;
				}
				if (mc.xi_ > maxX) {
					maxX = mc.xi_;
				}
				if (mc.yi_ > maxZ) {
					maxZ = mc.yi_;
				}
			}
			// 中心からの距離最小を探す
			var cx = minX + (maxX-minX)/2;
			var cz = minZ + (maxZ-minZ)/2;
			var mind = int.MaxValue;
			MapChip cenmc = null;
			for (var i=0; i<mapchips_.Size(); i++) {
				var mc = (MapChip)this.mapchips_.ElementAt(i);
				// Candidates are chips where Check(4) holds and that are not river; the smallest
				// squared distance wins, and ties keep the earlier chip.
				if (!mc.Check(4) || mc.Check(ChipModel.FLAG_RIVER)) {
					continue;
				}
				var d = (mc.xi_-cx)*(mc.xi_-cx) + (mc.yi_-cz)*(mc.yi_-cz);
				if (d < mind) {
					mind = d;
					cenmc = mc;
				}
			}
			center_[0] = cenmc.xi_;
			center_[1] = cenmc.yi_;
			rect_[0] = minX;
			rect_[1] = minZ;
			// Extents are inclusive: minX 2 and maxX 7 give width 6.
			rect_[2] = maxX-minX+1;
			rect_[3] = maxZ-minZ+1;
		}

		// 周囲のマップチップだけを集める
		public void UpdateNeighborMapChips()
		{
			// Rebuilt on each call; the break adds a chip at most once, and positions outside the
			// map never mark a chip as bordering.
			this.neighborMapchips_ = new java.util.Vector();
			for (var i=0; i<mapchips_.Size(); i++) {
				var mc = (MapChip)mapchips_.ElementAt(i);
				for (var j=0; j<AppData.DIRECT1.Length; j++) {
					var x1 = mc.xi_ + AppData.DIRECT1[j][0];
					var y1 = mc.yi_ + AppData.DIRECT1[j][1];
					if (!apdat_.map_.CheckDataRange(x1, y1)) {
						continue;
					}
					var mc1 = apdat_.map_.mapchips_[y1][x1];
					if (mc1.GetTerritoryData() != this) {
						neighborMapchips_.AddElement(mc);
						break;
					}
				}
			}
		}

		public void UpdateOutline()
		{
			var outline = new java.util.Vector();
			for (var i=0; i<mapchips_.Size(); i++) {
				var mc = (MapChip)mapchips_.ElementAt(i);
				var sum = 0;
				for (var j=0; j<AppData.DIRECT1.Length; j++) {
					var x1 = mc.xi_ + AppData.DIRECT1[j][0];
					var y1 = mc.yi_ + AppData.DIRECT1[j][1];
					if (!apdat_.map_.CheckDataRange(x1, y1)) {
						continue;
					}
					var mc1 = apdat_.map_.mapchips_[y1][x1];
					if (mc1.GetTerritoryData() != this) {
						// Bit j marks the DIRECT1 direction j whose neighbour belongs to another
						// territory: foreign neighbours in directions 0 and 2 give sum 5.
						sum |= (1<<(j&31));
					}
				}
				if (sum == 0) {
					// Interior chips, whose in-map neighbours all belong to this territory, get no
					// outline entry.
					continue;
				}
				outline.AddElement(new int[] {mc.xi_, mc.yi_, sum});
			}
			// Each entry is {x, y, edge mask}.
			this.outlines_ = new int[outline.Size()][];
			for (var i=0; i<outline.Size(); i++) {
				outlines_[i] = (int[])outline.ElementAt(i);
			}
		}
	}
}
