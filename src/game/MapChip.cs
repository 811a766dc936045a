using java.io;
using java.util;
using bririlin.unity.util;
using main;
using data;

namespace game {

	/**
	 * 地図の1マス.<br>
	 * 自分のチップ(model_, frame_)と、その下に重なったチップ(下スタック)、建物への参照、標高、領地を持つ.
	 */
	public class MapChip {

		/** マージするチップ. */
		public const int MAP_CHIP_FLAG_MERGE = ChipModel.FLAG_MERGE;
		/** 周り3x3でマージするチップ. */
		public const int MAP_CHIP_FLAG_MERGE_3x3 = ChipModel.FLAG_MERGE_3x3;
		/** 道がつながって見えるチップ. */
		public const int MAP_CHIP_FLAG_NO_MERGE_TO = ChipModel.FLAG_ROAD_CONNECT;

		/** 種類なし(道や街道). */
		public const int MAP_CHIP_TYPE_NONE = ChipModel.TYPE_ROAD;
		/** 隙間から地面が見える、育っていくチップ(木). */
		public const int MAP_CHIP_TYPE_SPACE = ChipModel.TYPE_WOODS;

		/** 人を透かして描くチップの種類. */
		public enum MODEL_TYPE { L3D = ChipModel.TYPE_INTERIOR }

		private static AppData apdat_;

		public int xi_;
		public int yi_;
		/** 標高を含まない描画位置. */
		public int drawX_;
		public int drawY_;

		public ChipModel model_;
		public int frame_;
		public Building building_;
		public int altitude_;
		public int territory_;

		/** 隙間から見える地面. */
		public int groundModel_;
		public short groundFrame_;

		public int alpha_;
		/** 描画リストに入れたかどうか. */
		public bool inserted_;

		/** 隣への移動コスト. [0]道だけ [1]突破も含む. [種類][方向]. 負なら通れない. */
		public int[][] neighborRouteCost_;

		/** 下に重なったチップ {id, frame}. 0番目が一番上. */
		private Vector underStack_ = new Vector();

		private static int[] geteRelationalOffset_tmp = new int[2];

		public MapChip(int xi, int yi) {
			if (apdat_ == null) apdat_ = AppData.GetInstance();
			xi_ = xi;
			yi_ = yi;
			drawX_ = apdat_.GetIsometricX(xi, yi);
			drawY_ = apdat_.GetIsometricY(xi, yi);
			territory_ = -1;
			groundModel_ = -1;
			alpha_ = 255;
			neighborRouteCost_ = new int[][] { new int[] {-1, -1, -1, -1}, new int[] {-1, -1, -1, -1} };
		}

		// ================================
		public ChipModel GetModel() {
			return GetModel(true);
		}

		/** @param building 建物があれば建物のモデルを返すかどうか. */
		public ChipModel GetModel(bool building) {
			if (building && building_ != null) return building_.model_;
			return model_;
		}

		public int GetModelId() {
			return GetModel().id_;
		}

		public int GetModelType() {
			return GetModel().type_;
		}

		public int GetFrame() {
			if (building_ != null) return building_.frame_;
			return frame_;
		}

		public void SetFrame(int frame) {
			frame_ = frame;
		}

		public void SetModelId(int id, int frame) {
			model_ = apdat_.chipModels_[id];
			frame_ = frame;
			UpdateGround();
		}

		public bool Check(int flag) {
			return GetModel().Check(flag);
		}

		// ================================
		// 下スタック

		/** 一番下に加える. */
		public void AddUnderStack(int id, int frame) {
			underStack_.AddElement(new int[] {id, frame});
			UpdateGround();
		}

		public void InsertUnderStack(int id, int frame, int index) {
			underStack_.InsertElementAt(new int[] {id, frame}, index);
			UpdateGround();
		}

		/** 一番上の下スタックが指定のモデルかどうか. */
		public bool CheckEqualUnderStack(int id) {
			return underStack_.Size() > 0 && ((int[])underStack_.ElementAt(0))[0] == id;
		}

		/** 隙間から見える地面を、建物の下の自分のチップか下スタックから決める. */
		public void UpdateGround() {
			groundModel_ = -1;
			groundFrame_ = 0;
			if (building_ != null && model_ != building_.model_ && !model_.IsEmptyChip()) {
				groundModel_ = model_.id_;
				groundFrame_ = (short)frame_;
			} else if (underStack_.Size() > 0) {
				int[] under = (int[])underStack_.ElementAt(0);
				if (under[0] != 0) {
					groundModel_ = under[0];
					groundFrame_ = (short)under[1];
				}
			}
		}

		// ================================
		public Building GetBuilding() {
			return building_;
		}

		public void SetBuilding(Building building) {
			building_ = building;
			UpdateGround();
		}

		/** 建物の代表(右下)のマス. 建物がなければ自分. */
		public MapChip GetParent() {
			if (building_ != null && building_.mapchip_ != null) return building_.mapchip_;
			return this;
		}

		public bool CheckChild() {
			return GetParent() != this;
		}

		public bool IsConstructing() {
			return building_ != null && building_.IsConstructing();
		}

		public bool IsEmptyChip() {
			return GetModel().IsEmptyChip();
		}

		public bool CheckSpace() {
			return GetModel().CheckSpace(GetFrame());
		}

		public bool CheckSelect() {
			return Check(ChipModel.FLAG_SELECT);
		}

		/** 自分の領地にあって撤去できるかどうか. */
		public bool CheckDestruction() {
			TerritoryData td = GetTerritoryData();
			return td != null && td.state_ == TerritoryData.STATE_BUILDED && !IsEmptyChip() && GetModel().CheckDestruction();
		}

		public int GetDestructCost() {
			if (building_ != null) return building_.GetDestructCost();
			return GetModel().removal_;
		}

		public TerritoryData GetTerritoryData() {
			if (territory_ == -1) return null;
			return apdat_.territoryData_[territory_];
		}

		public int GetRotateDirect() {
			return GetModel().GetRotateDirect(GetFrame());
		}

		public int GetSlopeIndex() {
			return GetModel().GetSlopeIndex(GetFrame());
		}

		/** モデル名に建物の名前を付けた名前. */
		public string GetModelAndBuildingName() {
			if (building_ == null) return GetModel().name_;
			if (building_.isNameChange_) return building_.name_;
			return building_.model_.name_ + building_.name_;
		}

		// ================================
		// 位置

		public int GetAltitudeHeight() {
			return altitude_ * Map.ALTITUDE_HEIGHT;
		}

		public int GetDrawX() {
			return drawX_;
		}

		public int GetDrawY() {
			return drawY_ - GetAltitudeHeight();
		}

		/** 上に載っているものの高さ. */
		public int GetHeight() {
			if (building_ != null) return building_.GetHeight();
			return model_.height_;
		}

		public int GetDepth() {
			return GetDepth(0);
		}

		/** 描画の深度(人と同じく、標高を含まないY×100). */
		public int GetDepth(int offsetY) {
			return (drawY_ + offsetY) * 100;
		}

		/** マスの中心(人の座標). */
		public int[] GetCenter() {
			return new int[] {drawX_ + Map.SIZE_W / 2, drawY_ + Map.STEP_Y};
		}

		/** 通行の避けマップ(1マス3x3、建物の大きさ分). なければnull. */
		public int[][] GetEvadeMap() {
			ChipModel model = GetModel();
			int frame = GetFrame();
			if (model.moveMapTable_ == null || model.moveMapTable_.Length <= frame) return null;
			int[][] map = model.moveMapTable_[frame];
			if (map == null || map.Length < model.GetHeightNum(frame) * 3) return null;
			return map;
		}

		/** 建物の左上から見たこのマスの位置. */
		public int[] GeteRelationalOffset() {
			geteRelationalOffset_tmp[0] = geteRelationalOffset_tmp[1] = 0;
			if (building_ != null && building_.mapchips_ != null) {
				geteRelationalOffset_tmp[0] = xi_ - building_.mapchips_[0][0].xi_;
				geteRelationalOffset_tmp[1] = yi_ - building_.mapchips_[0][0].yi_;
			}
			return geteRelationalOffset_tmp;
		}

		// ================================
		// 設置・撤去

		/** 設置が終わった. 周りのつながりと移動コストを更新する. skip:建設を飛ばした. */
		public void BuildEnd(bool skip) {
			UpdateGround();
			if (apdat_.map_.loading_) return;
			ChangeNeighborChips();
			apdat_.map_.UpdateNeighborRouteCost(xi_, yi_, 1, 1);
		}

		/** 撤去が終わった. 下スタックの一番上を戻す(なければ空のチップ). */
		public void DestructEnd() {
			building_ = null;
			if (underStack_.Size() > 0) {
				int[] under = (int[])underStack_.ElementAt(0);
				underStack_.RemoveElementAt(0);
				model_ = apdat_.chipModels_[under[0]];
				frame_ = under[1];
			} else {
				model_ = apdat_.chipModels_[0];
				frame_ = 0;
			}
			UpdateGround();
			if (apdat_.map_.loading_) return;
			ChangeNeighborChips();
			apdat_.map_.UpdateNeighborRouteCost(xi_, yi_, 1, 1);
		}

		// ================================
		// 隣とのつながり

		/** 隣に合わせて自分のマージのコマを決める. */
		public void UpdateNeighborChips() {
			if (GetParent() != this || !Check(MAP_CHIP_FLAG_MERGE)) return;
			int frame = apdat_.map_.GetMergeFrame(xi_, yi_, GetModelId());
			if (frame == -1) return;
			if (building_ != null) building_.SetFrame(frame);
			else frame_ = frame;
		}

		/** 周りのマスのマージのコマを決め直す. */
		public void MergeAround() {
			Map map = apdat_.map_;
			for (int i = 0; i < AppData.DIRECT1.Length; i++) {
				int x = xi_ + AppData.DIRECT1[i][0];
				int y = yi_ + AppData.DIRECT1[i][1];
				if (map.CheckDataRange(x, y) && map.mapchips_[y][x] != null) {
					map.mapchips_[y][x].UpdateNeighborChips();
				}
			}
		}

		/** 自分が変わったので、自分と周りのつながりを決め直す. */
		public void ChangeNeighborChips() {
			UpdateNeighborChips();
			MergeAround();
		}

		/**
		 * 隣への移動コストを計算する.<br>
		 * 段差(坂以外で標高1以上)と未発見の領地へは通れない. [0]は見えている領地の道だけ、[1]はどこでも(道でないと高い).
		 */
		public void UpdateNeighborRouteCost() {
			Map map = apdat_.map_;
			for (int d = 0; d < AppData.DIRECT1.Length; d++) {
				neighborRouteCost_[0][d] = neighborRouteCost_[1][d] = -1;
				int x = xi_ + AppData.DIRECT1[d][0];
				int y = yi_ + AppData.DIRECT1[d][1];
				if (!map.CheckDataRange(x, y) || map.mapchips_[y][x] == null) continue;
				MapChip to = map.mapchips_[y][x];
				int step = java.lang.JMath.Abs(altitude_ - to.altitude_);
				if (step > 1 || (step == 1 && GetSlopeIndex() == -1 && to.GetSlopeIndex() == -1)) continue;
				TerritoryData td = to.GetTerritoryData();
				if (td == null || td.state_ == TerritoryData.STATE_VIRGIN) continue;
				bool road = to.building_ == null && to.GetModelType() == ChipModel.TYPE_ROAD;
				bool ground = to.building_ == null && to.Check(ChipModel.FLAG_GROUND) && !to.Check(ChipModel.FLAG_RIVER);
				int cost = road ? Map.ONE_STEP_COST : ground ? Map.ONE_STEP_COST * 2 : Map.ONE_STEP_COST * 10;
				if (to.GetSlopeIndex() != -1) cost += Map.ONE_STEP_COST / 2;
				neighborRouteCost_[1][d] = cost;
				if (road && td.CheckVisible()) neighborRouteCost_[0][d] = cost;
			}
		}

		// ================================
		// 保存

		public void Serialize(OutputStream os) {
			StreamUtil.WriteShort(os, (short)model_.id_);
			StreamUtil.WriteByte(os, (sbyte)frame_);
			StreamUtil.WriteByte(os, (sbyte)underStack_.Size());
			for (int i = 0; i < underStack_.Size(); i++) {
				int[] under = (int[])underStack_.ElementAt(i);
				StreamUtil.WriteShort(os, (short)under[0]);
				StreamUtil.WriteByte(os, (sbyte)under[1]);
			}
			StreamUtil.WriteByte(os, (sbyte)altitude_);
			StreamUtil.WriteByte(os, (sbyte)territory_);
		}

		public void Deserialize(InputStream var_is) {
			model_ = apdat_.chipModels_[StreamUtil.ReadShort(var_is)];
			frame_ = StreamUtil.ReadByte(var_is);
			int num = StreamUtil.ReadByte(var_is);
			for (int i = 0; i < num; i++) {
				int id = StreamUtil.ReadShort(var_is);
				underStack_.AddElement(new int[] {id, StreamUtil.ReadByte(var_is)});
			}
			altitude_ = StreamUtil.ReadByte(var_is);
			territory_ = StreamUtil.ReadByte(var_is);
			UpdateGround();
		}

		/** 建物の読み込みが済んだ後. 建物の下の地面を決め直す. */
		public void DeserializeFinal() {
			UpdateGround();
		}

		public void Dispose() {
			building_ = null;
			model_ = null;
			underStack_.RemoveAllElements();
		}
	}
}
