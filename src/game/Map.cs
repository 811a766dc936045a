/*
 * Holds an isometric tile map as a grid of MapChip cells plus the buildings placed on it, and
 * provides loading, placement, removal, path search, and screen-to-cell and height lookup over
 * that grid. LoadMap or Deserialize fill the grid. Init or DeserializeFinal then finish through
 * Setup, which rebuilds territory lists, neighbor route costs, model tables, the visible cell
 * range, merge frames and the BSP bucket grid used for drawing. While loading_ is set, Build,
 * Destruct and UpdateModelTable skip the incremental BSP and table upkeep that Setup later does in
 * full. Both route searches share one node grid and one ring-buffer queue, so a returned route map
 * is overwritten by the next search. Several lookups return reused scratch arrays that a caller
 * must copy before calling again.
 */
using java.io;
using java.util;
using bririlin.unity.math;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.m3d4.util3d;
using main;
using data;
using static main.AppData;


namespace game {

	/**
	 * 地図用クラス
	 */
	public class Map {
		public enum Timezones { DAY, TWILIGHT, NIGHT }

		/// <summary>
		/// STEP_X and STEP_Y (30 and 15) are the screen offsets of one grid step, and SIZE_W by
		/// SIZE_H is one cell's drawn diamond. GetCellLocation and GetPointY rely on the 2:1 ratio
		/// STEP_X/STEP_Y.
		/// </summary>
		public const int STEP_X = 60 / 2;
		public const int STEP_Y = 60 / 4;
		public const int SIZE_W = 60;
		public const int SIZE_H = 29;

		// 高低差.
		public const int ALTITUDE_HEIGHT = STEP_X / 2;

		/** BSPの大区画幅 */
		public const int BSP_WIDTH = SIZE_W;
		/** BSPの大区画高さ */
		public const int BSP_HEIGHT = 45;
		/** セルを敵が渡れるかどうかの種類(デフォルト、入れない) */
		public const int C3TYPE_DEFAULT = 0;
		/** セルを敵が渡れるかどうかの種類(絶対移動) */
		public const int C3TYPE_FORCE = 1;

		/** 一歩あたりにかかるコスト. */
		public const int ONE_STEP_COST = 10;

    /** アルファ値を下げて描画する時の値(1～255) */
    public const int HIDDEN_ALPHA = 96;

	// =============================================================

    public static readonly int[][]  MERGE_TABLE = {
      new int[] {0, 4, 4, 4 }, new int[] {0, 9, 2, 5},
      new int[] {0, 6, 8, 10}, new int[] {0, 1, 7, 3}
    };

		/** 高低差取得用のモデル情報.  4000, 3500, 4100, 3400. */
		public static readonly int[][] SLOPE_ALTITUDE = {
			new int[]{1, 1, 0, 0}, new int[]{1, 0, 0, 1}, new int[]{0, 0, 1, 1}, new int[]{0, 1, 1, 0},
			new int[]{1, 0, 0, 0}, new int[]{1, 1, 0, 1}, new int[]{1, 0, 1, 1}, new int[]{1, 1, 1, 0},
			new int[]{0, 0, 0, 1}, new int[]{0, 1, 0, 0}, new int[]{0, 1, 1, 1}, new int[]{0, 0, 1, 0} };

		/// <summary>
		/// Corner indices per slope shape, read as a triangle strip over consecutive triples. Three
		/// indices give one triangle. Four give two triangles sharing the middle pair: {0,1,3,2}
		/// yields (0,1,3) and (1,3,2). The row count must match SLOPE_ALTITUDE, because the
		/// constructor indexes both with the same shape number.
		/// </summary>
		private static readonly int[][] SLOPE_INCIDIES = {
			new int[]{0, 1, 2}, new int[]{0, 1, 2}, new int[]{0, 1, 2}, new int[]{0, 1, 2},
			new int[]{0, 1, 3, 2}, new int[]{0, 1, 3, 2}, new int[]{1, 2, 0, 3}, new int[]{1, 2, 0, 3},
			new int[]{1, 2, 0, 3}, new int[]{1, 2, 0, 3}, new int[]{2, 3, 1, 0}, new int[]{2, 3, 1, 0}};

		//  ---------------------------------------------------------

		private AppData apdat_;
		private Canvas canvas_;

		// 表示情報 ==============================================================

		public int viewX_;
		public int viewY_;
		public int viewW_;
		public int viewH_;

		/**
		 *  画面全体のどの範囲にMapChipが存在するかを示す値.<br>
		 *  [0-3]に、x, y, width, heightを格納して返す.
		 */
		private int[] getViewRange_tmp = new int[4];

		// 地図情報 ==============================================================

		/**
		 *  MapChipの地図データ.<br>
		 *  [y][x]でアクセスする.　nullもあり得るので呼び出し側で注意せよ.
		 */
		public MapChip[][] mapchips_;

		/**
		 *  モデル別のBuildingのテーブル.<br>
		 *  入り口の数＝出入り口の数を数えるのに使う.<br>
		 *  Vector(BuildingData)の配列.
		 */
		public java.util.Vector[] modelTable_;

		/**
		 *  モデルタイプ別のBuildingのテーブル.<br>
		 *  住人を数えるのに使う.<br>
		 *  Vector(BuildingData)の配列.
		 */
		public java.util.Vector[] modelTypeTable_;

		//  ---------------------------------------------------------

		public java.util.Vector  buildings_;

		/// <summary>
		/// Holds the buildings for which IsUpdatePossible is true. UpdateBuildingList keeps
		/// membership in step after a single change, and Setup rebuilds the list from buildings_.
		/// </summary>
		public java.util.Vector  updateBuildings_;

		/// <summary>
		/// When false, Build and Destruct leave the affected chips in the BSP buckets untouched
		/// instead of unregistering them and registering them again.
		/// </summary>
		public bool  update_ = true;

		/// <summary>
		/// Replaced with an empty vector by Init, Setup and Deserialize.
		/// </summary>
		public java.util.Vector  invalidBuildings_;

		/// <summary>
		/// Slope geometry is kept in static fields, so only the first Map constructed builds it and
		/// every later instance shares it. The route filter cache starts empty.
		/// </summary>
		public Map() {
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			cache_ = new java.util.Vector();
			if (slopeVertices_ == null) {
				// 坂道の形状ごとに、三角形の頂点と法線を作っておく.
				slopeVertices_ = new Vector3D[SLOPE_INCIDIES.Length][];
				// Shapes with one triangle store one normal, and shapes with two store two.
				// GetHeight tells these cases apart by the normal count.
				slopeNormals_ = new Vector3D[SLOPE_INCIDIES.Length][];
				for(int si=0; si<SLOPE_INCIDIES.Length; si++) {
					int[] altitude = SLOPE_ALTITUDE[si];
					int[] indices = SLOPE_INCIDIES[si];
					// 四隅の頂点.
					Vector3D[] corners = new Vector3D[4];
					// The corners lie on the cell diamond in an x–z plane (top, right, bottom,
					// left). Each is raised by ALTITUDE_HEIGHT where the altitude table holds 1.
					// For shape 0 ({1,1,0,0}), the top and right corners sit at height 15 and the
					// other two at 0.
					corners[0] = new Vector3D(29.5f, altitude[0] * ALTITUDE_HEIGHT, 0f);
					corners[1] = new Vector3D(59f, altitude[1] * ALTITUDE_HEIGHT, 14.5f);
					corners[2] = new Vector3D(29.5f, altitude[2] * ALTITUDE_HEIGHT, 29f);
					corners[3] = new Vector3D(0f, altitude[3] * ALTITUDE_HEIGHT, 14.5f);
					java.util.Vector vertices = new java.util.Vector();
					java.util.Vector normals = new java.util.Vector();
					// The condition ti+2 < indices.Length makes one pass for a 3-index shape and
					// two passes for a 4-index shape.
					for(int ti=0; ti+2<indices.Length; ti++) {
						Vector3D p1 = corners[indices[ti]];
						Vector3D p2 = corners[indices[ti+1]];
						Vector3D p3 = corners[indices[ti+2]];
						Vector3D normal = BririlinMath.GetNormalVector(p1, p2, p3);
						// 法線は上向きにそろえる.
						if (normal.GetY() < 0f) {
							p1 = corners[indices[ti+2]];
							p3 = corners[indices[ti]];
							normal.Set(-normal.GetX(), -normal.GetY(), -normal.GetZ());
						}
						normal.Normalize();
						// These are the 2D normals of the triangle's three edges in the x–z plane,
						// one per edge in winding order.
						float[] e12 = BririlinMath.GetNormalVector2D(p1.GetX(), p1.GetZ(), p2.GetX(), p2.GetZ());
						float[] e23 = BririlinMath.GetNormalVector2D(p2.GetX(), p2.GetZ(), p3.GetX(), p3.GetZ());
						float[] e31 = BririlinMath.GetNormalVector2D(p3.GetX(), p3.GetZ(), p1.GetX(), p1.GetZ());
						// 辺の法線方向に少し内側へ寄せる.
						float inset = 2f;
						// Each vertex is shifted by inset times the mean of the 2D normals of its
						// two adjacent edges. Only x and z move; the height stays that of the
						// corner.
						vertices.AddElement(new Vector3D(p1.GetX() - (e12[0] + e31[0]) * 0.5f * inset, p1.GetY(), p1.GetZ() - (e12[1] + e31[1]) * 0.5f * inset));
						vertices.AddElement(new Vector3D(p2.GetX() - (e12[0] + e23[0]) * 0.5f * inset, p2.GetY(), p2.GetZ() - (e12[1] + e23[1]) * 0.5f * inset));
						vertices.AddElement(new Vector3D(p3.GetX() - (e23[0] + e31[0]) * 0.5f * inset, p3.GetY(), p3.GetZ() - (e23[1] + e31[1]) * 0.5f * inset));
						normals.AddElement(normal);
					}
					// Triangle i occupies vertices 3i..3i+2 and normal i, which is the layout
					// GetHeight indexes.
					slopeVertices_[si] = new Vector3D[vertices.Size()];
					for(int i=0; i<vertices.Size(); i++) {
						slopeVertices_[si][i] = (Vector3D)vertices.ElementAt(i);
					}
					slopeNormals_[si] = new Vector3D[normals.Size()];
					for(int i=0; i<normals.Size(); i++) {
						slopeNormals_[si][i] = (Vector3D)normals.ElementAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Finishes a map read by LoadMap. It places every chip's model as a building or plain
		/// chip, sets merge frames, restocks some buildings, and derives the highway rectangle from
		/// two gates. It then runs Setup with loading_ cleared, so the table and BSP work happens
		/// once for the whole map.
		/// </summary>
		public void Init(byte[] source) {
			LoadMap(source);
			// LoadMap clears loading_ in its finally block, so it is set again here. Otherwise
			// each Build call would update the BSP buckets, the model tables and the neighbor data
			// chip by chip.
			loading_ = true;
			try {
				// Building情報の作成.
				buildings_ = new java.util.Vector();
				updateBuildings_ = new java.util.Vector();
				invalidBuildings_ = new java.util.Vector();
				// Single-cell models are placed in a first pass and larger footprints in a second.
				// When a multi-cell building is built, Build destructs any building already
				// standing on a cell of its footprint.
				for(int yi=0; yi < mapchips_.Length; yi++) {
					for(int xi=0; xi < mapchips_[yi].Length; xi++) {
						MapChip mc = mapchips_[yi][xi];
						if (mc == null) continue;
						data.ChipModel model = mc.GetModel(false);
						if ( model.sizeWidth_ == 1 && model.sizeHeight_ == 1 ) {
							Build(model.id_, xi, yi, true, mc.GetFrame());
						}
					}
				}
				for(int yi=0; yi < mapchips_.Length; yi++) {
					for(int xi=0; xi < mapchips_[yi].Length; xi++) {
						MapChip mc = mapchips_[yi][xi];
						if (mc == null) continue;
						data.ChipModel model = mc.GetModel(false);
						if (model == null) continue;
						if ( model.sizeWidth_ > 1 || model.sizeHeight_ > 1 ) {
							Build(model.id_, xi, yi, true, mc.GetFrame());
						}
					}
				}
				// Merge frames are computed only after all placement, so every neighbor's model is
				// final when GetMergeFrame inspects it. The frame goes to the building when the
				// chip belongs to one, otherwise to the chip itself.
				for(int yi=0; yi < mapchips_.Length; yi++) {
					for(int xi=0; xi < mapchips_[yi].Length; xi++) {
						MapChip mc = mapchips_[yi][xi];
						if ( mc == null || !mc.Check(MapChip.MAP_CHIP_FLAG_MERGE) ) continue;
						int frame = GetMergeFrame(xi, yi, mc.GetModelId());
						if ( frame != -1 ) {
							Building building = mc.GetBuilding();
							if (building != null) {
								building.SetFrame(frame);
							} else {
								mc.SetFrame(frame);
							}
						}
						mc.MergeAround();
					}
				}
				// 自動設置の場合は、資材を補充.
				for(int j=0; j < buildings_.Size(); j++) {
					Building building = (Building)buildings_.ElementAt(j);
					if (!building.CheckStockEnable()) continue;
					data.TerritoryData td = building.GetTerritoryData();
					if (td.id_ == TERRITORY_ID_ERASE) {
						if (building.model_.type_==TYPE_TRANSPORTATION && building.saleItem_ != -1) {
							building.AddStock(building.saleItem_, building.model_.capacity_);
						} else if (building.model_.type_==TYPE_GIVE_FREE) {
							building.AddStock(building.model_.productItems_[0], building.model_.capacity_);
						}
					}
				}

				// 幅入れ.
				java.util.Vector goetes = new java.util.Vector();
				for(int i=0; i<buildings_.Size(); i++) {
					Building building = (Building)buildings_.ElementAt(i);
					if (building.model_.type_==main.AppData.TYPE_GATE) {
						goetes.AddElement(building);
					}
				}
				// The first two gate buildings in buildings_ order define the single highway
				// rectangle, so the loaded map must contain at least two gates.
				Building gate1 = (Building)goetes.ElementAt(0);
				Building gate2 = (Building)goetes.ElementAt(1);
				highway_ = new int[1][];
				for (int i = 0 ; i < highway_.Length ; ++i){
					highway_[i]=new int[4];
					highway_[i][0] = gate1.mapchip_.xi_;
					highway_[i][1] = gate1.mapchip_.yi_;
					// Width and height count both gates inclusively. If gate2 lies before gate1 on
					// an axis, the origin moves to gate2 and the span is mirrored. Example: gate1
					// at y=10 and gate2 at y=2 give 2-10+1 = -7, so the origin becomes y=2 and the
					// height 2-(-7) = 9, covering rows 2..10.
					highway_[i][2] = gate2.mapchip_.xi_-gate1.mapchip_.xi_+1;
					highway_[i][3] = gate2.mapchip_.yi_-gate1.mapchip_.yi_+1;
					if (highway_[i][2] <= 0) {
						highway_[i][0] = gate2.mapchip_.xi_;
						highway_[i][2] = 2 - highway_[i][2];
					}
					if (highway_[i][3] <= 0) {
						highway_[i][1] = gate2.mapchip_.yi_;
						highway_[i][3] = 2 - highway_[i][3];
					}
				}
			}finally {
				loading_ = false;
			}
			// Setup runs outside the try block, after loading_ is false, so UpdateModelTable
			// inside it actually fills the tables.
			Setup();
			for(int i=0; i<apdat_.chipModels_.Length; i++) {
				ChipModel model = apdat_.chipModels_[i];
				if ( model != null && model.Check(ChipModel.FLAG_UNLIMITED) ) {
					// For unlimited models, the number already placed is deducted from the held
					// count, floored at 0. With haveNum_ 3 and 5 placed, the count becomes 0.
					model.haveNum_ = ClampMin(model.haveNum_ - modelTable_[i].Size(), 0);
				}
			}
		}

		// ================================
		public int GetWidthNum() {
			// The width is taken from row 0, so every row is assumed to have the same length; an
			// empty grid gives 0.
			if (mapchips_.Length > 0) {
				return mapchips_[0].Length;
			}
			return 0;
		}

		// ================================
		public int GetHeightNum() {
			return mapchips_.Length;
		}

		public bool loading_;

		/// <summary>
		/// Cell bounds set by UpdateLotMap to the full grid.
		/// </summary>
		public int lotLeft_;
		public int lotTop_;
		public int lotRight_;
		public int lotBottom_;

		//  ---------------------------------------------------------

		public int[] worldView_;

		/// <summary>
		/// Rebuilds every derived structure after the grid and buildings change wholesale. The
		/// order matters: worldView_ must exist before CreateBspList, highestAltitude_ before any
		/// GetPointY call, and the model tables before the filter cache and the gate logic.
		/// UpdateFindTerritory also calls UpdateMapChipView and UpdateGatePoint.
		/// </summary>
		public void Setup() {

			// 建物情報の初期化
			invalidBuildings_ = new java.util.Vector();

			// 地図の範囲を更新.
			int widthNum = GetWidthNum();
			int heightNum = GetHeightNum();
			worldView_ = new int[4];
			// These are the pixel bounds of the whole map, taken from the projected centers of the
			// corner cells. They are padded by STEP_X horizontally and by ALTITUDE_HEIGHT
			// vertically. Bucket positions in GetBspRect are measured from worldView_[0] and [1].
			worldView_[0] = apdat_.GetCellCenter(0, heightNum-1)[0] - STEP_X;
			worldView_[1] = apdat_.GetCellCenter(0, 0)[1] - ALTITUDE_HEIGHT;
			worldView_[2] = apdat_.GetCellCenter(widthNum-1, 0)[0] - STEP_X;
			worldView_[3] = apdat_.GetCellCenter(widthNum-1, heightNum-1)[1] + ALTITUDE_HEIGHT;

			// テリトリー情報の初期化.
			for(int i=0; i<apdat_.territoryData_.Length; i++) {
				if (apdat_.territoryData_[i] == null) continue;
				apdat_.territoryData_[i].mapchips_ = new java.util.Vector();
				apdat_.territoryData_[i].area_ = 0;
			}
			for(int yi=0; yi<mapchips_.Length; yi++) {
				for(int xi=0; xi<mapchips_[yi].Length; xi++) {
					MapChip mc = mapchips_[yi][xi];
					if ( mc == null || mc.territory_ == -1 ) continue;
					data.TerritoryData terrData = apdat_.territoryData_[mc.territory_];
					// 坂道は除く.
					if ( mc.GetSlopeIndex() == -1 ) {
						terrData.area_ ++;
					}
					terrData.mapchips_.AddElement(mc);
				}
			}
			for(int i=0; i<apdat_.territoryData_.Length; i++) {
				if (apdat_.territoryData_[i] == null) continue;
				apdat_.territoryData_[i].UpdateNeighborMapChips();
				apdat_.territoryData_[i].UpdateOutline();
			}

			// 囲み領域.
			UpdateLotMap();

			// 隣接ルートのコストを計算しておく.
			UpdateNeighborRouteCost();

			// This runs after UpdateNeighborRouteCost, so each chip's neighbor update sees the
			// fresh route costs.
			UpdateNeighborChips();

			// モデルテーブルを更新.
			UpdateModelTable();

			// マップチップ表示を更新.
			UpdateMapChipView();

			// 最高標高を求める.
			highestAltitude_ = 0;
			// The highest altitude bounds the downward altitude scan in GetPointY.
			for(int yi=0; yi<mapchips_.Length; yi++) {
				for(int xi=0; xi<mapchips_[yi].Length; xi++) {
					MapChip mc = mapchips_[yi][xi];
					if ( mc == null ) continue;
					int al = mc.altitude_;
					if ( highestAltitude_ < al ) {
						highestAltitude_ = al;
					}
				}
			}
			// creek以外にマージ情報を更新.
			for(int yi=0; yi<mapchips_.Length; yi++) {
				for(int xi=0; xi<mapchips_[yi].Length; xi++) {
					MapChip mc = mapchips_[yi][xi];
					// Only chips whose ground model carries the merge flag are updated. If
					// GetMergeFrame finds no merge frame, the model's default frame is used,
					// clamped to at least 0.
					if ( mc == null || mc.groundModel_==-1 || !apdat_.chipModels_[mc.groundModel_].Check(ChipModel.FLAG_MERGE) ) continue;
					data.ChipModel model = apdat_.chipModels_[mc.groundModel_];
					int frame = GetMergeFrame(xi, yi, mc.groundModel_);
					if ( frame == -1 ) {
						mc.groundFrame_ = (short)ClampMin(model.frame_, 0);
					} else {
						mc.groundFrame_ = (short)frame;
					}
				}
			}
			// Building情報の再計算.
			for(int i=0; i<buildings_.Size(); i++) {
				// The bubble numbers are reset to -1 for both the logical and the drawn value.
				Building building = (Building)buildings_.ElementAt(i);
				building.UpdateAroundInfluence(true);
			  building.drawFukidashiNo_ = building.fukidashiNo_ = -1;
			}
			// 更新項目となる建物情報を求める.
			updateBuildings_ = new java.util.Vector();
			// The update list is rebuilt from scratch rather than patched through
			// UpdateBuildingList.
			for(int i=0; i<buildings_.Size(); i++) {
				Building building = (Building)buildings_.ElementAt(i);
				if (building.IsUpdatePossible()) {
					updateBuildings_.AddElement(building);
				}
			}
			// bspの情報を求める.
			CreateBspList();
			
			// An exception from territory discovery is caught so that Setup still reaches
			// UpdateEntrance and the offscreen reset. It is logged only when Config.PRINT is on.
			try {
				UpdateFindTerritory();
			}catch (System.Exception e) {
				if (bririlin.common.cfg.Config.PRINT) {
					Log.Info(e);
				}
			}
			// UpdateEntrance uses the visible cell range most recently set by UpdateMapChipView.
			UpdateEntrance();

			apdat_.frmGame_.ResetOffscreen();
		}

		// ================================

		public int NORMAL_ONE_STEP_TIME = (int)(FastMath.Sqrt(STEP_X * STEP_X + STEP_Y * STEP_Y) / 2d);

		/// <summary>
		/// Each entry is a cell rectangle [x, y, width, height]. Init creates one from the gate
		/// positions, and Serialize writes each value as a single byte.
		/// </summary>
		public int[][] highway_ = new int[0][];

		/// <summary>
		/// Holds one [x, y, point] triple per road cell chosen by UpdateEntrance.
		/// </summary>
		public int[][] entrance_ = new int[0][];

		public bool destructDust_ = true;

		/// <summary>
		/// The search mode read by _getRouteMap. GetRouteMap sets FORCE only for its retry and
		/// restores DEFAULT in a finally block, even if the search throws.
		/// </summary>
		public int c3Type_;
		/** コスト計算用のエリアと更新回数をキャッシュするためのVector. */
		private java.util.Vector cache_;

		/** getRouteMap用の経路探索先のtmp変数. */
		private int[] getRouteMap_tmp = new int[2];

		/**
		 * 経路地図を返す. <br>
		 * [y][x]の位置から現在地（出入り口）へのコストが入ったRouteNodeオブジェクトが返される.
		 * @param	xi 経路地図の始点X座標（マス目座標）
		 * @param	yi 経路地図の始点Y座標（マス目座標）
		 */
		public RouteNode[][] GetRouteMap(int xi, int yi) {
			// An end point of -1 means no target. The search then has no goal cells and no
			// heuristic term, and it fills costs outward from the start.
			return GetRouteMap(xi, yi, -1, -1, -1, false);
		}

		/**
		 * 経路地図を返す. <br>
		 * [y][x]の位置から現在地（出入り口）へのコストが入ったRouteNodeオブジェクトが返される.

		 * @param	xi 経路地図の始点X座標（マス目座標）
		 * @param	yi 経路地図の始点Y座標（マス目座標）
		 * @param	priorityDir 優先方向.（0でX辺、1でY辺、0～3）
		 */
		public RouteNode[][] GetRouteMap(int xi, int yi, int priorityDir) {
			// priorityDir gives the first step a one-point discount, because every other first
			// direction costs one more.
			return GetRouteMap(xi, yi, -1, -1, priorityDir, false);
		}

		/**
		 * 経路地図を返す. <br>
		 * [yi1][xi1]の位置から[yi2][xi2]へのコストが入ったRouteNodeオブジェクトが返される.
		 * @param	xi1 経路地図の始点X座標（マス目座標）
		 * @param	yi1 経路地図の始点Y座標（マス目座標）
		 * @param	xi2 経路地図の終点X座標（マス目座標）
		 * @param	yi2 経路地図の終点Y座標（マス目座標）
		 */
		public RouteNode[][] GetRouteMap(int xi1, int yi1, int xi2, int yi2) {
			return GetRouteMap(xi1, yi1, xi2, yi2, -1, false);
		}

		/**
		 * 経路地図を返す. <br>
		 * [yi1][xi1]の位置から[yi2][xi2]へのコストが入ったRouteNodeオブジェクトが返される.
		 * @param	xi1 経路地図の始点X座標（マス目座標）
		 * @param	yi1 経路地図の始点Y座標（マス目座標）
		 * @param	xi2 経路地図の終点X座標（マス目座標）
		 * @param	yi2 経路地図の終点Y座標（マス目座標）
		 * @param	force ブロック突破するかどうか.
		 */
		public RouteNode[][] GetRouteMap(int xi1, int yi1, int xi2, int yi2, bool force) {
			return GetRouteMap(xi1, yi1, xi2, yi2, -1, force);
		}


		/**
		 * 経路地図を返す. <br>
		 * [yi1][xi1]の位置から[yi2][xi2]へのコストが入ったRouteNodeオブジェクトが返される.
		 * @param	xi1 経路地図の始点X座標（マス目座標）
		 * @param	yi1 経路地図の始点Y座標（マス目座標）
		 * @param	xi2 経路地図の終点X座標（マス目座標）
		 * @param	yi2 経路地図の終点Y座標（マス目座標）
		 * @param	priorityDir 優先方向.（0でX辺、1でY辺、0～3）
		 */
		public RouteNode[][] GetRouteMap(int xi1, int yi1, int xi2, int yi2, int priorityDir) {
			return GetRouteMap(xi1, yi1, xi2, yi2, priorityDir, false);
		}

		/**
		 * 経路地図を返す. <br>
		 * [yi1][xi1]の位置から[yi2][xi2]へのコストが入ったRouteNodeオブジェクトが返される.
		 * @param	xi1 経路地図の始点X座標（マス目座標）
		 * @param	yi1 経路地図の始点Y座標（マス目座標）
		 * @param	xi2 経路地図の終点X座標（マス目座標）
		 * @param	yi2 経路地図の終点Y座標（マス目座標）
		 * @param	priorityDir 優先方向.（0でX辺、1でY辺、0～3）
		 * @param	force ブロック突破するかどうか.
		 */
		public RouteNode[][] GetRouteMap(int xi1, int yi1, int xi2, int yi2, int priorityDir, bool force) {
			return GetRouteMap(xi1, yi1, xi2, yi2, priorityDir, force, null);
		}

		/**
		 * 経路地図を返す. <br>
		 * [yi1][xi1]の位置から[yi2][xi2]へのコストが入ったRouteNodeオブジェクトが返される.
		 * @param	xi1 経路地図の始点X座標（マス目座標）
		 * @param	yi1 経路地図の始点Y座標（マス目座標）
		 * @param	xi2 経路地図の終点X座標（マス目座標）
		 * @param	yi2 経路地図の終点Y座標（マス目座標）
		 * @param	priorityDir 優先方向.（0でX辺、1でY辺、0～3）
		 * @param	force ブロック突破するかどうか.
		 * @param	goal [0],[1]に座標が格納される.
		 */
		public RouteNode[][] GetRouteMap(int xi1, int yi1, int xi2, int yi2, int priorityDir, bool force, int[] goal) {
			// Without a caller array, the goal is written into a shared scratch array that the
			// next call overwrites.
			if (goal == null) goal = getRouteMap_tmp;
			try {
				RouteNode[][] ret = _getRouteMap(xi1, yi1, xi2, yi2, priorityDir, goal);
				// The forced retry runs only when a target was given and the normal search set
				// goal[0] to -1. The second search overwrites both the shared route map and goal.
				if (force) {
					// ブロック突破して経路探索.
					if (xi2 != -1 && yi2 != -1) {
						if (goal[0] == -1) {
							c3Type_ = C3TYPE_FORCE;
							ret = _getRouteMap(xi1, yi1, xi2, yi2, priorityDir, goal);
						}
					}
				}
				return ret;
			}finally {
				// Restoring DEFAULT here keeps a forced search from leaking into later calls.
				c3Type_ = C3TYPE_DEFAULT;
			}
		}

		/** getRouteMap用のキュー(循環する) */
		private RouteNode[] routeQueue_ = new RouteNode[256];
		/// <summary>
		/// routeQueueIndex_ is the front of the queue in routeQueue_, and routeQueueSize_ counts
		/// the live entries after it. Positions wrap modulo the 256 slots.
		/// </summary>
		private int routeQueueIndex_;
		private int routeQueueSize_;

		/// <summary>
		/// This node grid is shared by _getRouteMap, GetRouteMapDFS (when no grid is passed) and
		/// ConvertFromCache. It is reallocated only when the map dimensions change.
		/// </summary>
		private RouteNode[][] routeMap_;

		/**
		 * 経路地図を返す. <br>
		 * [yi1][xi1]の位置から[yi2][xi2]へのコストが入ったRouteNodeオブジェクトが返される.
		 * @param	xi1 経路地図の始点X座標（マス目座標）
		 * @param	yi1 経路地図の始点Y座標（マス目座標）
		 * @param	xi2 経路地図の終点X座標（マス目座標）
		 * @param	yi2 経路地図の終点Y座標（マス目座標）
		 * @param	priorityDir 優先方向.（0でX辺、1でY辺、0～3）
		 * @param	goal [0],[1]に座標が格納される.
		 */
		private RouteNode[][] _getRouteMap(int xi1, int yi1, int xi2, int yi2, int priorityDir, int[] goal) {
			// 情報テーブルの取得.
			MapChip[][] chips = mapchips_;
			// This is a best-first search from (xi1, yi1). Nodes leave a queue kept sorted by
			// hcost_ (path cost plus a distance estimate), and neighbors are relaxed through each
			// chip's neighborRouteCost_ tables. It stops once a goal has been reached and no
			// queued node is cheaper than the best goal found. The best goal cell is written to
			// goal and marked FLAG_START.
			int widthNum = GetWidthNum();
			int heightNum = GetHeightNum();

			// 経路地図の作成
			if (routeMap_ == null || routeMap_.Length != heightNum || routeMap_[0].Length != widthNum) {
				routeMap_ = JTool.MakeArray<RouteNode[][]>(new int[]{heightNum, widthNum});
			}
			// これは、地図の大きさだけ作る.
			if (routeMap_[0][0] == null) {
				// A freshly made array holds nulls, so nodes are created only right after an
				// allocation and are then reused.
				for(int i=0 ; i<heightNum ; ++i ){
					for(int j=0 ; j<widthNum ; ++j ){
						routeMap_[i][j] = new RouteNode(j, i);
					}
				}
			}
			// 全ノードの初期化
			for(int i=0 ; i<heightNum ; ++i ){
				// Every search resets the predecessor, both costs and the flags. hcost_ starts at
				// int.MaxValue, so the first relaxation of any node succeeds.
				for(int j=0 ; j<widthNum ; ++j ){
					RouteNode node = routeMap_[i][j];
					node.fromX_ = -1; node.cost_ = node.hcost_ = int.MaxValue; node.flag_ = 0;
				}
			}

			// 目標のtatemonoの周辺の小さいコストを探す.
			int lowestCost = int.MaxValue;

			// These defaults describe a 1x1 box at the origin; they matter only if the start cell
			// is flagged as a goal.
			int leftX = 0, topY = 0;
			int sizeW = 1, sizeH = 1;
			if (xi2 != -1) {
				// The goal box is the target's footprint plus a one-cell ring. The parent chip is
				// the footprint's bottom-right cell. Example: a 2x2 building with its parent at
				// (10,10) gives sizeW 4 and leftX 8, so the box spans x and y 8..11 with the
				// footprint at 9..10.
				MapChip targetMC = mapchips_[yi2][xi2];
				if ( targetMC != null ) {
					targetMC = targetMC.GetParent();
					routeMap_[yi2][xi2].flag_ |= RouteNode.FLAG_GOAL;
					sizeW = 3;
					sizeH = 3;
					if (targetMC != null) {
						data.ChipModel targetModel = targetMC.GetModel();
						sizeW = targetModel.GetWidthNum(targetMC.GetFrame()) + 2;
						sizeH = targetModel.GetHeightNum(targetMC.GetFrame()) + 2;
					}
					leftX = targetMC.xi_ - (sizeW-2);
					topY = targetMC.yi_ - (sizeH-2);
					for(int i=0; i<sizeH; i++) {
						for(int j=0; j<sizeW; j++) {
							// Corner cells of the ring are never goals, because they touch the
							// footprint only diagonally.
							if ( (i==0 || i==sizeH-1) && (j==0 || j==sizeW-1) ) continue;
							int xx = leftX + j;
							int yy = topY + i;
							// Parts of the ring that fall outside the map are skipped.
							if ( !(0<=yy && yy<routeMap_.Length) || !(0<=xx && xx<routeMap_[yy].Length) ) continue;
							// Cells inside the footprint are goals unconditionally.
							if (1<=i && i<=sizeH-2 && 1<=j && j<=sizeW-2) {
								routeMap_[yy][xx].flag_ |= RouteNode.FLAG_GOAL;
							} else {
								// A ring cell is a goal only if the chip at DIRECT1[(dir+2)%4]
								// from it has a non-negative cost toward dir. The forced table is
								// used in FORCE mode and the normal table otherwise.
								int type = 0;
								if ( c3Type_ == C3TYPE_FORCE ) type = 1;
								int dir = -1;
								if (j==0) dir = 3;
								else if (j==sizeW-1) dir = 1;
								else if (i==0) dir = 0;
								else dir = 2;
								MapChip mc = chips[yy+DIRECT1[(dir+2) % 4][1]][xx+DIRECT1[(dir+2) % 4][0]];
								int cost = mc.neighborRouteCost_[type][dir];
								if ( cost >= 0 && mc != null) {
									routeMap_[yy][xx].flag_ |= RouteNode.FLAG_GOAL;
									// An entry that is also passable in the normal table counts as
									// 0. lowestCost ends as the smallest remaining entry cost,
									// which is later subtracted from forced boundary crossings.
									if ( mc.neighborRouteCost_[0][dir] >= 0 ) cost = 0;
									if ( cost < lowestCost ) {
										lowestCost = cost;
									}
								}
							}
						}
					}

					// If no ring cell qualified, lowestCost falls back to 0, so boundary
					// adjustments subtract nothing.
					if (lowestCost==int.MaxValue) lowestCost = 0;
				}
			}

			// 始点ノードの設定
			routeMap_[yi1][xi1].cost_ = routeMap_[yi1][xi1].hcost_ = 0;

			// 経路地図のループ計算
			routeQueueIndex_ = 0;
			// The queue starts with the start node alone, at cost 0.
			routeQueue_[routeQueueIndex_] = routeMap_[yi1][xi1];
			routeQueueSize_ = 1;

			bool reach = false;
			int lowestDecideCost = int.MaxValue;
			RouteNode lowestDecide = null;

			// If the start already lies in the goal box, it becomes the first candidate. Its cost
			// is 0 plus any boundary adjustment, and that candidate can end the search
			// immediately.
			if ((routeMap_[yi1][xi1].flag_ & RouteNode.FLAG_GOAL) != 0) {
				RouteNode lastNode = routeMap_[yi1][xi1];
				int cost = 0;
				// For a ring cell, dir picks the side facing the footprint. A crossing that is
				// blocked in the normal table but open in the active table adds its cost minus
				// lowestCost.
				if (lastNode.x_ == leftX || lastNode.x_ == leftX+sizeW-1 ||
						lastNode.y_ == topY || lastNode.y_ == topY+sizeH-1 ) {

					int dir = 0;
					if (lastNode.x_ == leftX) dir = 1;
					else if (lastNode.y_ == topY) dir = 2;
					else if (lastNode.x_ == leftX+sizeW-1) dir = 3;

					int type = 0;
					if ( c3Type_ == C3TYPE_FORCE ) type = 1;
					MapChip mc = chips[lastNode.y_+DIRECT1[dir][1]][lastNode.x_+DIRECT1[dir][0]];
					if ( mc != null && mc.neighborRouteCost_[0][(dir + 2) % 4] < 0 ) {
						cost = mc.neighborRouteCost_[type][(dir + 2) % 4] - lowestCost;
					}
				}
				lowestDecideCost = cost + lastNode.cost_;
				lowestDecide = lastNode;
			}

			while (routeQueueSize_ > 0) {
				RouteNode from = routeQueue_[routeQueueIndex_];
				routeQueueIndex_ = (routeQueueIndex_ + 1) % routeQueue_.Length;
				routeQueueSize_--;
				from.flag_ &= ~RouteNode.FLAG_ON_Q;
				from.flag_ |= RouteNode.FLAG_CALCURATED;

				// Nodes leave the queue in hcost_ order, so a node whose cost was never set means
				// nothing reachable remains.
				if (from.cost_ == int.MaxValue) {
					break;
				}

				if ((from.flag_ & RouteNode.FLAG_GOAL) != 0) reach = true;
				// The search ends only after some goal node has been popped and the best
				// candidate's cost is no larger than the current node's cost.
				if (lowestDecideCost <= from.cost_ && reach) {
					break;
				}

				// 周辺ノードのコスト計算
				for(int i=0 ; i<DIRECT3.Length ; ++i ){
					MapChip mc = chips[from.y_][from.x_];
					if ( mc == null ) continue;
					int impossible = mc.neighborRouteCost_[0][DIRECT3_DIR[i]];
					int cost = mc.neighborRouteCost_[1][DIRECT3_DIR[i]];
					if ( impossible < 0 && c3Type_==C3TYPE_DEFAULT ) {
						continue;
					}
					if ( cost < 0 ) continue;
					int nx = from.x_ + DIRECT3[i][0];
					int ny = from.y_ + DIRECT3[i][1];

					// Changing direction from the step that reached from costs 1 extra. At the
					// start node, any direction other than priorityDir costs 1 extra; with
					// priorityDir -1 there is no such penalty.
					if ( from.fromX_ != -1 ) {
						if ( nx-from.x_!=from.x_-from.fromX_ || ny-from.y_!=from.y_-from.fromY_ ) cost++;
					} else {
						if ( priorityDir != -1 && DIRECT3_DIR[i] != priorityDir ) cost++;
					}
					cost = from.cost_ + cost;

					int hcost = 0;
					// The estimate is the Manhattan distance to the target times 30. A neighbor 3
					// columns and 1 row away adds (3+1)*10*3 = 120.
					if (xi2 != -1) {
						int dx1 = nx - xi2; if (dx1 < 0) dx1 = -dx1;
						int dy1 = ny - yi2; if (dy1 < 0) dy1 = -dy1;
						hcost = (dx1 + dy1) * ONE_STEP_COST * 3;
					}

					RouteNode to = routeMap_[ny][nx];

					// Using <= lets a path of equal estimated cost replace the recorded
					// predecessor.
					if (cost + hcost <= to.hcost_) {
						// 更新対象
						to.fromX_ = from.x_;
						to.fromY_ = from.y_;
						to.cost_ = cost;
						to.hcost_ = cost+hcost;
						// A goal node becomes the best candidate when its cost, plus the boundary
						// adjustment for ring cells, beats the best so far.
						if ( (to.flag_ & RouteNode.FLAG_GOAL) != 0 ) {
							// 地図の端だったら、霧のなかのマスにかからないように補正する.
							int cost1 = 0;
							if (to.x_ == leftX || to.x_ == leftX+sizeW-1 ||
									to.y_ == topY || to.y_ == topY+sizeH-1 ) {

								int dir = 0;
								if (to.x_ == leftX) dir = 1;
								else if (to.y_ == topY) dir = 2;
								else if (to.x_ == leftX+sizeW-1) dir = 3;

								int type1 = 0;
								if ( c3Type_ == C3TYPE_FORCE ) type1 = 1;
								MapChip mc1 = chips[to.y_+DIRECT1[dir][1]][to.x_+DIRECT1[dir][0]];
								if ( mc1 != null && mc1.neighborRouteCost_[0][(dir + 2) % 4] < 0 ) {
									cost1 = mc1.neighborRouteCost_[type1][(dir + 2) % 4] - lowestCost;
								}
							}
							cost1 = cost1 + to.cost_;
							if (cost1 < lowestDecideCost) {
								lowestDecideCost = cost1;
								lowestDecide = to;
							}
						}

						// A node not yet queued is placed by insertion from the back. Entries with
						// a larger hcost_ shift one slot toward the end, which keeps the queue
						// sorted in ascending order.
						if ( (to.flag_ & RouteNode.FLAG_ON_Q)==0 ) {
							// アクセスキューに順に突っ込む
							int j = routeQueueSize_ - 1;

							for (; j >= 0; j--) {
								RouteNode node = routeQueue_[(routeQueueIndex_ + j) % routeQueue_.Length];
								if (to.hcost_ >= node.hcost_) {
									break;
								}
								routeQueue_[(routeQueueIndex_ + j + 1) % routeQueue_.Length] = node;
							}

							routeQueue_[(routeQueueIndex_ + j + 1) % routeQueue_.Length] = to;
							routeQueueSize_++;
							to.flag_ |= RouteNode.FLAG_ON_Q;
						} else {
							// toを一度queueから削除して、挿入し直す.
							// queueにあるtoを探す.
							int start = 0;
							for (; start < routeQueueSize_; start++) {
								RouteNode node = routeQueue_[(routeQueueIndex_ + start) % routeQueue_.Length];
								if (to.hcost_ <= node.hcost_) break;
							}
							int end = start;
							for(; end < routeQueueSize_; end++) {
								RouteNode node = routeQueue_[(routeQueueIndex_ + end) % routeQueue_.Length];
								if (to == node) break;
							}
							// 見つかった場所から一歩ずつずらす.
							for (int j=end-1; j >= start; j--) {
								routeQueue_[(routeQueueIndex_ + j + 1) % routeQueue_.Length] = routeQueue_[(routeQueueIndex_ + j) % routeQueue_.Length];
							}
							routeQueue_[(routeQueueIndex_ + start) % routeQueue_.Length] = to;
						}
					}
				}
			}

			// goal stays (-1, -1) when no goal node was found. GetRouteMap checks exactly this to
			// decide on a forced retry.
			goal[0] = goal[1] = -1;
			if (lowestDecide != null) {
				// The chosen goal cell is flagged FLAG_START, because walking the fromX_/fromY_
				// links from it leads back to the search origin.
				lowestDecide.flag_ |= RouteNode.FLAG_START;
				goal[0] = lowestDecide.x_;
				goal[1] = lowestDecide.y_;
			}

			// The shared grid is returned, so the next search or ConvertFromCache overwrites it.
			return routeMap_;
		}

		/// <summary>
		/// Collects every counted building whose model has the given flag, and caches the result
		/// per flag as [flag, master, copy]. Each call refreshes the copy from the master and
		/// returns that same copy array. A caller may reorder or overwrite it, but must be done
		/// before the next call with that flag. UpdateModelTable and Build clear the cache.
		/// </summary>
		public Building[] GetMapChips(int flag) {
			// 既にバッファに入ってれば再計算しないぜ.
			for(int j=0; j<cache_.Size(); j++) {
				object[] caches = (object[])cache_.ElementAt(j);
				if ( ((java.lang.JInteger)caches[0]).IntValue() == flag) {
					Building[] caches1 = (Building[])caches[1];
					Building[] caches2 = (Building[])caches[2];
					java.lang.JSystem.Arraycopy(caches1, 0, caches2, 0, caches1.Length);
					return caches2;
				}
			}

			java.util.Vector vect = new java.util.Vector();
			for(int i=0; i < apdat_.chipModels_.Length; i++) {
				if ( apdat_.chipModels_[i] == null || !apdat_.chipModels_[i].Check(flag) ) continue;
				for(int j=0; j<modelTable_[i].Size(); j++) {
					vect.AddElement(modelTable_[i].ElementAt(j));
				}
			}

			Building[] newCaches1 = apdat_.BuildingVectorToArray(vect);
			Building[] newCaches2 = new Building[newCaches1.Length];
			java.lang.JSystem.Arraycopy(newCaches1, 0, newCaches2, 0, newCaches1.Length);
			cache_.AddElement(new object[]{new java.lang.JInteger(flag), newCaches1, newCaches2});

			return newCaches2;
		}

		/// <summary>
		/// Builds a fresh array of the buildings counted under this model type; the result is not
		/// cached.
		/// </summary>
		public Building[] GetTypeMapChips(int type) {
			return apdat_.BuildingVectorToArray(modelTypeTable_[type]);
		}

		// =========================
		public bool CheckLot(int xi, int yi) {
			if ( !CheckDataRange(xi, yi) ) return false;
			int tId = mapchips_[yi][xi].territory_;
			if ( tId == -1 ) return false;
			return apdat_.territoryData_[tId].state_ == 2;
		}

		// =========================
		public bool CheckLot(MapChip mc) {
			return CheckLot(mc.xi_, mc.yi_);
		}
		// =========================
		public bool CheckLot(Building b) {
			return CheckLot(b.mapchip_);
		}


		// ================================
		/**
		 * 指定座標のMapChipデータがあるかどうかを返す. <br>
		 * @param	xi MapChip座標X.
		 * @param	yi MapChip座標Y.
		 * @return true ある false ない.
		 */
		public bool CheckDataRange(int xi, int yi) {
			// Each row's own length is checked. The chip itself may still be null.
			return (0<=yi && yi < mapchips_.Length) && (0<=xi && xi<mapchips_[yi].Length);
		}

		// ================================
		public void ClearCache() {
			cache_.RemoveAllElements();
		}

		// ================================
		/**
		 *  指定座標のMapChipを返す.<br>
		 */
		public MapChip GetMapChip(float x, float y) {
			// Maps a screen point to a cell through GetCellLocation and then to its parent chip,
			// so any cell of a multi-cell building yields the anchor chip.
			int[] p = GetCellLocation(x, y);
			if (CheckDataRange(p[0], p[1])) {
				MapChip mc = mapchips_[p[1]][p[0]];
				if ( mc == null ) return null;
				return mc.GetParent();
			}
			return null;
		}

		// ================================
		/**
		 *  指定座標のMapChipを返す.<br>
		 */
		public MapChip GetMapChip(float x, float y, bool parent) {
			int[] p = GetCellLocation(x, y);
			if (CheckDataRange(p[0], p[1])) {
				MapChip mc = mapchips_[p[1]][p[0]];
				if ( mc == null ) return null;
				if (parent) return mc.GetParent();
				else return mc;
			}
			return null;
		}

		// ================================
		/**
		 *  指定座標の建物を返す.<br>
		 */
		public Building GetBuilding(float x, float y) {
			// Returns the building whose footprint covers the screen point, because GetMapChip has
			// already resolved the parent.
			MapChip mc = GetMapChip(x, y);
			if (mc != null) {
				return mc.GetBuilding();
			}
			return null;
		}

		// ================================
		public void UpdateNeighborChips() {
			for(int yi=0; yi < mapchips_.Length; yi++) {
				for(int xi=0; xi < mapchips_[yi].Length; xi++) {
					if ( mapchips_[yi][xi] != null )
						mapchips_[yi][xi].UpdateNeighborChips();
				}
			}
		}

		// ================================
		/**
		 * 隣接コストテーブルを再計算する.<br>
		 * これは、MapChipが配置可能かどうかに影響する.<br>
		 */
		public void UpdateNeighborRouteCost() {
			for(int yi=0; yi < mapchips_.Length; yi++) {
				for(int xi=0; xi < mapchips_[yi].Length; xi++) {
					if ( mapchips_[yi][xi] != null )
						mapchips_[yi][xi].UpdateNeighborRouteCost();
				}
			}
		}

		// ================================
		/**
		 * 指定範囲とその周囲一マスの隣接コストテーブルを再計算する.<br>
		 * 四隅は除く.
		 * @param	x 範囲の左X.
		 * @param	y 範囲の上Y.
		 * @param	w 範囲の幅.
		 * @param	h 範囲の高さ.
		 */
		public void UpdateNeighborRouteCost(int x, int y, int w, int h) {
			// The range grows by one cell on each side before the loop, skipping the four corners.
			// Example: x=5, y=5, w=2, h=1 becomes columns 4..7 and rows 4..6, which is 12 cells
			// minus 4 corners, so 8 chips are updated.
			x--;
			y--;
			w += 2;
			h += 2;
			MapChip[][] chips = mapchips_;
			for(int yi=y; yi < y+h; yi++) {
				for(int xi=x; xi < x+w; xi++) {
					if ( yi < 0 || chips.Length <= yi || xi < 0 || chips[yi].Length <= xi ) continue;
					if ( (yi == y || yi == y+h-1) && (xi == x || xi == x+w-1) ) continue;
					if ( chips[yi][xi] != null )
						chips[yi][xi].UpdateNeighborRouteCost();
				}
			}
		}

		// ================================
		/**
		 * マップチップが変わった時に、描画を更新する.
		 */
		public void ChangeMapChip() {
			// Every chip change simply resets the game frame's offscreen buffer.
			apdat_.frmGame_.ResetOffscreen();
		}

		// ================================
		/**
		 * モデルテーブルを再作成する.
		 */
		public void UpdateModelTable() {
			// While loading, the tables are left alone; Setup fills them after loading_ is
			// cleared.
			if (loading_) return;
			// The table has 256 slots indexed by model id. Existing vectors are emptied rather
			// than replaced, so references held elsewhere stay valid.
			if (modelTable_ == null) modelTable_ = new java.util.Vector[256];
			for(int i=0; i<modelTable_.Length; i++) {
				if (modelTable_[i] == null) modelTable_[i] = new java.util.Vector();
				else modelTable_[i].RemoveAllElements();
			}
			for(int j=0; j<buildings_.Size(); j++) {
				Building building = (Building)buildings_.ElementAt(j);
				data.TerritoryData terrData = building.GetTerritoryData();
				// Only buildings whose territory is BUILDED or HIDDEN are counted. This is the
				// same filter Build applies when it adds a single building.
				if (terrData.state_ != TerritoryData.STATE_BUILDED && terrData.state_ != TerritoryData.STATE_HIDDEN) continue;

				int modelId = building.model_.id_;
				if (modelId != -1) {
					modelTable_[modelId].AddElement(building);
				}
			}

			// The type table has 64 slots indexed by model type, filled by the same territory
			// rule.
			if (modelTypeTable_ == null) modelTypeTable_ = new java.util.Vector[64];
			for(int i=0; i<modelTypeTable_.Length; i++) {
				if (modelTypeTable_[i] == null) modelTypeTable_[i] = new java.util.Vector();
				else modelTypeTable_[i].RemoveAllElements();
			}
			for(int j=0; j<buildings_.Size(); j++) {
				Building building = (Building)buildings_.ElementAt(j);
				data.TerritoryData terrData = building.GetTerritoryData();
				if (terrData.state_ != TerritoryData.STATE_BUILDED && terrData.state_ != TerritoryData.STATE_HIDDEN) continue;

				data.ChipModel model = building.model_;
				if (model.type_ != -1) {
					modelTypeTable_[model.type_].AddElement(building);
				}
			}

			// The filter results of GetMapChips are derived from modelTable_, so they must be
			// dropped whenever the table changes.
			ClearCache();
		}

		//  ---------------------------------------------------------
		// ！配置！

		/**
		 * MapChipを指定座標に設置する.
		 * @param	buildId 設置する建物ID.
		 * @param	xi 設置座標X.
		 * @param	yi 設置座標Y.
		 * @param skipConstruction 建設中をスキップするかどうか.
		 */
		public MapChip Build(int buildId, int xi, int yi, bool skipConstruction) {
			// Uses the model's default frame. Build with a frame argument may still replace it
			// with a slope frame.
			data.ChipModel model = null;
			int frame = 0;
			if ( buildId != -1 ) {
				model = apdat_.chipModels_[buildId];
				frame = model.frame_;
			}
			return Build(buildId, xi, yi, skipConstruction, frame);
		}

		/**
		 * MapChipを指定座標に設置する.
		 * @param	buildId 設置する建物ID.
		 * @param	xi 設置座標X.
		 * @param	yi 設置座標Y.
		 * @param skipConstruction 建設中をスキップするかどうか.
		 */
		public MapChip Build(int buildId, int xi, int yi, bool skipConstruction, int frame) {
			MapChip[][] chips = mapchips_;
			// An empty cell gets a chip with model 0 and frame 0 first, so the old-footprint
			// lookup below has something to read.
			if ( chips[yi][xi] == null ) {
				chips[yi][xi] = new MapChip(xi, yi);
				chips[yi][xi].SetModelId(0, 0);
			}
			data.ChipModel model = apdat_.chipModels_[buildId];

			MapChip mc = chips[yi][xi];
			// The old occupant covers killW x killH cells extending left and up from its parent.
			// That is the area whose BSP registration is refreshed around this change.
			int mcPx = mc.GetParent().xi_;
			int mcPy = mc.GetParent().yi_;
			int killW = mc.GetModel().GetWidthNum(mc.GetFrame());
			int killH = mc.GetModel().GetHeightNum(mc.GetFrame());
			// On a slope, a model that defines a slope frame for this slope index uses that frame
			// instead of the requested one.
			int oldSlopeIndex = mc.GetSlopeIndex();

			// 坂道の上なら、坂道用のframeを適用する.
			int slopeFrame;
			if (oldSlopeIndex != -1) {
				slopeFrame = model.GetSlopeFrame(oldSlopeIndex);
				if (slopeFrame != -1) frame = slopeFrame;
			}

			// The old footprint is removed from the BSP buckets before the change, because
			// GetBspRect derives a chip's buckets from its current model and frame.
			if ( (loading_==false) ) {
				for(int i=0; i<killW; i++) {
					for(int j=0; j<killH; j++) {
						if(update_)
						{
							UnregistBsp(chips[mcPy-j][mcPx-i]);
						}
					}
				}
			}

			if (model.Check(ChipModel.FLAG_BUILDING)) {
				// 建物データをバッファに突っ込む.
				Building building = new Building((int)mc.xi_, (int)mc.yi_);
				building.SetModelId(model.id_, frame);
				building.buildWait_ = building.buildMaxWait_ = model.buildWait_;
				buildings_.AddElement(building);
				UpdateBuildingList(building);

				// Outside loading, the new building enters the model and type tables only if its
				// territory counts. The filter cache is cleared either way.
				if (!loading_) {
					data.TerritoryData terrData = building.GetTerritoryData();
					if ( terrData.state_ == TerritoryData.STATE_BUILDED || terrData.state_ == TerritoryData.STATE_HIDDEN ) {
						modelTable_[model.id_].AddElement(building);
						if (model.type_ != -1) {
							modelTypeTable_[model.type_].AddElement(building);
						}
					}
					ClearCache();
				}

				// Buildingから各MapChipを参照できるように、領域にMapChipに設定.
				int wn = model.GetWidthNum(frame);
				int hn = model.GetHeightNum(frame);
				MapChip[][] map = JTool.MakeArray<MapChip[][]>(new int[]{hn, wn});
				for(int i=0; i < map.Length; i++) {
					for(int j=0; j < map[i].Length; j++) {
						int x = xi-(wn-1)+j;
						int y = yi-(hn-1)+i;
						if ( chips[y][x] == null ) {
							chips[y][x] = new MapChip(x, y);
							chips[y][x].SetModelId(0, 0);
						} else if ( chips[y][x].GetBuilding() != null ) {
							Destruct(chips[y][x]);
						}
						MapChip target = chips[y][x];
						map[i][j] = target;
						target.SetBuilding(building);
					}
				}
				building.mapchips_ = map;

				// With skipConstruction the wait drops to 0, so BuildEnd runs at once. A building
				// still under construction only refreshes the route costs around its footprint.
				if (skipConstruction) building.buildWait_ = 0;

				if ( building.buildWait_ == 0 ) {
					building.BuildEnd(skipConstruction);
				} else {
					if (!loading_) {
						// map[0][0] is the footprint's top-left cell, as the region update
						// expects.
						MapChip pmc = building.mapchips_[0][0];
						UpdateNeighborRouteCost(pmc.xi_, pmc.yi_, wn, hn);
					}
				}
			} else {
				// A model without the building flag is set on the chip itself and finished at
				// once.
				mc.SetModelId(model.id_, frame);
				mc.BuildEnd(true);
			}

			// The same old-footprint cells are registered again, so their bucket positions reflect
			// the new model.
			if ( (loading_==false) ) {
				for(int i=0; i<killW; i++) {
					for(int j=0; j<killH; j++) {
						if(update_)
						{
							RegistBsp(chips[mcPy-j][mcPx-i]);
						}
					}
				}
			}

			// Neighbors are told about the change only while the chip is under construction.
			if (!loading_) {
				if (mc.IsConstructing()) {
					mc.ChangeNeighborChips();
				}
			}

			// The result is read from the grid slot, so it is the chip currently stored at (xi,
			// yi).
			return chips[yi][xi];
		}

		/**
		 * 地図を読み込む
		 * @param	source
		 */
		public void LoadMap(byte[] source) {
			// The format is one byte each for width and height, then per cell a stack-size byte
			// followed by that many entries, then one altitude byte per cell, then one territory
			// byte per cell. Every plane is row by row. Every cell gets a chip, even when its
			// stack size is 0.
			loading_ = true;
			ByteArrayInputStream var_is = null;
			try {
				var_is = new ByteArrayInputStream(source);
				int width = StreamUtil.ReadByte(var_is);
				int height = StreamUtil.ReadByte(var_is);

				mapchips_ = JTool.MakeArray<MapChip[][]>(new int[]{height, width});

				for(int i=0; i < mapchips_.Length; i++) {
					for(int j=0; j < mapchips_[i].Length; j++) {
            // Each stack entry is a short model id followed by a frame byte. An id of -1 has no
            // frame byte and stands for model 0 with frame 0. The first entry becomes the chip's
            // model, and later entries go under it.
            int ssize = StreamUtil.ReadByte(var_is);
            if (ssize == 0) {
              mapchips_[i][j] = new MapChip(j, i);
              mapchips_[i][j].SetModelId(0, 0);
            } else {
              mapchips_[i][j] = new MapChip(j, i);
              mapchips_[i][j].SetModelId(0, 0);
              for(int k=0; k<ssize; k++) {
                int id = StreamUtil.ReadShort(var_is);
                int frame = 0;
                if (id == -1) {
                  id=0;
                } else {
                  frame = StreamUtil.ReadByte(var_is);
                }
                if (k == 0) {
                  mapchips_[i][j].SetModelId(id, frame);
                } else {
                  mapchips_[i][j].AddUnderStack(id, frame);
                }
              }
            }
					}
				}
				// The altitude plane starts right after the last stack entry, so every stack entry
				// must have been read exactly.
				for(int i=0; i < mapchips_.Length; i++) {
					for(int j=0; j < mapchips_[i].Length; j++) {
						int altitude = StreamUtil.ReadByte(var_is);
						if (mapchips_[i][j] != null) {
							mapchips_[i][j].altitude_ = altitude;
						}
					}
				}
				for(int i=0; i < mapchips_.Length; i++) {
					for(int j=0; j < mapchips_[i].Length; j++) {
						int territory = StreamUtil.ReadByte(var_is);
						if (mapchips_[i][j] != null) {
							mapchips_[i][j].territory_ = territory;
						}
					}
				}
			} finally {
				// loading_ is cleared here even when reading fails, so callers that rely on the
				// flag, such as Init, set it again themselves.
				if (var_is != null) var_is.Close();
				var_is = null;
				loading_ = false;
			}
		}

		/** 川パターン. */
		private static int[] riverPatternFrames_;
		/// <summary>
		/// Parallel to riverPatternFrames_: each block is a 3x3 grid of 1, 0 or -1 (don't care).
		/// LoadRiverPattern sorts the blocks so that those with more fixed cells come first.
		/// </summary>
		private static int[][][] riverPatternBlocks_;

		/** 川パターンを読み込む. */
		public static void LoadRiverPattern(byte[] source) {
			// A line "[n]" sets the frame for the following blocks. Any other non-empty line
			// starts a group of three lines whose tab-separated columns each describe one 3x3
			// block. Blocks are then sorted by their count of fixed cells, largest first, so
			// GetMergeFrame's first match is the most specific one.
			int frame = 0;
			java.util.Vector vframe = new java.util.Vector();
			java.util.Vector vblocks = new java.util.Vector();
			string[] lines = StringUtil.Split(java.lang.JString.New(source), "\n");
			for(int i=0; i<lines.Length; i++) {
				string line = lines[i].Trim();
				if (java.lang.StringEx.Length(line) == 0) continue;
				if (line.StartsWith("[")) {
					int j = line.IndexOf(']');
					// The frame number is the trimmed text between the leading '[' and the first
					// ']'.
					frame = java.lang.JInteger.ParseInt(java.lang.StringEx.SubstringJ(line, 1, j).Trim());
				} else {
					// The group is read from the untrimmed current line and the next two lines,
					// and i then skips past them. Column j of each of the three lines forms the
					// three rows of block j.
					string[] line1 = StringUtil.Split(lines[i], "\t");
					string[] line2 = StringUtil.Split(lines[i+1], "\t");
					string[] line3 = StringUtil.Split(lines[i+2], "\t");
					i += 2;
					for(int j=0; j<line1.Length; j++) {
						string[] lines1 = new string[]{line1[j], line2[j], line3[j]};
						int[][] block = JTool.MakeArray<int[][]>(new int[]{3, 3});
						for(int k=0; k<3; k++) {
							for(int l=0; l<3; l++) {
								block[k][l] = -1;
								// Positions beyond a row's text default to this character, which
								// matches neither marker and leaves -1.
								char c = '　';	// 全角スペース.
								if (k < lines1.Length && l < java.lang.StringEx.Length(lines1[k])) {
									c = java.lang.StringEx.CharAt(lines1[k], l);
								}
                // One marker character sets a cell to 1 and another sets it to 0. Any other
                // character keeps the cell at -1.
                if ((int)c == 9632) {
									block[k][l] = 1;
								} else
								if ((int)c == 9633) {
									block[k][l] = 0;
								}
							}
						}
						vframe.AddElement(new java.lang.JInteger(frame));
						vblocks.AddElement(block);
					}
				}
			}
			int[] frames = new int[vframe.Size()];
			for(int i=0; i<frames.Length; i++) {
				frames[i] = ((java.lang.JInteger)vframe.ElementAt(i)).IntValue();
			}
			int[][][] blocks = new int[vblocks.Size()][][];
			for(int i=0; i<blocks.Length; i++) {
				blocks[i] = (int[][])vblocks.ElementAt(i);
			}
			// A block's size is its number of cells that are not -1.
			int[] sizes = new int[blocks.Length];
			for(int i=0; i<blocks.Length; i++) {
				for(int j=0; j<blocks[i].Length; j++) {
					for(int k=0; k<blocks[i][j].Length; k++) {
						if (blocks[i][j][k] != -1) {
							sizes[i] ++;
						}
					}
				}
			}
			// This is a bubble sort, descending by size. Frames, sizes and blocks are swapped
			// together so their indices stay aligned.
			for(int i=0; i<sizes.Length-1; i++) {
				for(int j=sizes.Length-1; j>i; j--) {
					if (sizes[j-1] < sizes[j]) {
						ArrayChange(frames, j, j-1);
						ArrayChange(sizes, j, j-1);
						ArrayChange((object[])blocks, j, j-1);
					}
				}
			}
			riverPatternFrames_ = frames;
			riverPatternBlocks_ = blocks;
		}

		/// <summary>
		/// This static scratch grid is shared by every Map and is overwritten by each 3x3 merge
		/// lookup.
		/// </summary>
		private static int[][] getMergeFrame_tmp = JTool.MakeArray<int[][]>(new int[]{3, 3});

		/**
		 * MapChipにマージ情報を入れる.
		 * @param	xi マージ情報を入れるMapChip
		 * @param	yi
		 * @param	modelId マージが必要なModel
		 * @return	マージ情報
		 */
		public int GetMergeFrame(int xi, int yi, int modelId) {

			// Returns the frame a merging model should show at (xi, yi), based on its neighbors.
			MapChip[][] chips = mapchips_;
			MapChip mc = chips[yi][xi];
			// A missing chip yields 0, and a model without the merge flag yields -1, which callers
			// treat as "keep the default frame".
			if ( mc == null ) return 0;
			data.ChipModel model = apdat_.chipModels_[modelId];

			int frame = 0;

			if ( !model.Check(ChipModel.FLAG_MERGE) ) {
				return -1;
			}
			// On a slope, the model's slope frame wins over any neighbor-based frame.
			int bsi = mc.GetSlopeIndex();
			if ( bsi != -1 ) {
				int bsf = model.GetSlopeFrame( bsi );
				if ( bsf != -1 ) {
					return bsf;
				}
			}
			// 3x3 mode builds a 0/1 neighborhood and returns the frame of the first river pattern
			// whose fixed cells all match. If none matches, it returns 0.
			if ( model.Check(ChipModel.FLAG_MERGE_3x3) ) {
				int[][] neighbor = getMergeFrame_tmp;
				ArrayInit(neighbor, 0);
				for (int j = -1; j <= 1; j++) {
					for (int i = -1; i <= 1; i++) {
						// Cells outside the map keep the 0 written by ArrayInit, so they count
						// like merging neighbors.
						if (!CheckDataRange(xi + i, yi + j)) continue;

						MapChip tgt = chips[yi + j][xi + i];
						// A neighbor is 0 when the chip or its ground model carries the 3x3 merge
						// flag, and 1 otherwise.
						if (tgt.Check(MapChip.MAP_CHIP_FLAG_MERGE_3x3)) {
						} else if (tgt.groundModel_ != -1 && apdat_.chipModels_[tgt.groundModel_].Check(ChipModel.FLAG_MERGE_3x3)) {
						} else {
							neighbor[j + 1][i + 1] = 1;
						}
					}
				}
				for(int cri=0; cri<riverPatternFrames_.Length; cri++) {
					int[][] block = riverPatternBlocks_[cri];
					bool match = true;
					for(int j=0; j<3 && match; j++) {
						for(int i=0; i<3; i++) {
							if ( block[j][i] != -1 ) {
								if ( block[j][i] != neighbor[j][i] ) {
									match = false;
									break;
								}
							}
						}
					}
					if (match) return riverPatternFrames_[cri];
				}
				// 一致するのが無かった.
				return 0;
			} else {
				// Four-direction mode sets bit i when the neighbor in DIRECT1 direction i differs
				// from this model. A neighbor matches if it carries this model with the merge flag
				// or, as a space chip, has it as a merging ground model. Neighbors outside the map
				// set their bit.
				for(int i=0; i < DIRECT1.Length; i++) {
					int ix = xi+DIRECT1[i][0];
					int iy = yi+DIRECT1[i][1];
					int mdl1 = model.id_;
					int mdl2 = -1;
					int mdl3 = -1;
					if ( CheckDataRange(ix, iy) && chips[iy][ix] != null) {
						MapChip around = chips[iy][ix];
						if (around.Check(MapChip.MAP_CHIP_FLAG_MERGE)) mdl2 = around.GetModelId();
						else mdl2 = -1;
						if (around.CheckSpace() && around.groundModel_ != -1) {
							mdl3 = (apdat_.chipModels_[around.groundModel_].Check(ChipModel.FLAG_MERGE)) ? around.groundModel_ : -1;
						}
						// A road ignores neighbors flagged NO_MERGE_TO: their bit stays clear, as
						// if they matched.
						if (model.type_ == data.ChipModel.TYPE_ROAD && around.Check(MapChip.MAP_CHIP_FLAG_NO_MERGE_TO)) continue;
					}
					if (mdl1 != mdl2 && mdl1 != mdl3) frame |= 1 << (i&31);
				}

				// Bit masks 1..15 map to frames 0..14, and an empty mask maps to 15. If only
				// direction 0 differs, the mask is 1 and the frame 0. If all four differ, the mask
				// is 15 and the frame 14.
				if(frame==0)return 15;
				return frame-1;
			}
		}

		/**
		 * 指定のチップを撤去する.
		 * @param chip
		 */
		public void Destruct(MapChip chip) {
			Destruct(chip, false);
		}

		/**
		 * 指定のチップを撤去する.
		 * @param chip
		 * @param notEmpty からっぽにしないかどうか.
		 */
		public void Destruct(MapChip chip, bool notEmpty) {
			// A null chip is ignored. The cleared footprint is the current model's size at the
			// current frame, extending left and up from the parent.
			if (chip == null) return;
			Building building = chip.GetBuilding();
			data.ChipModel model = chip.GetModel();
			MapChip[][] chips = mapchips_;
			int frame = chip.GetFrame();
			int killW = model.GetWidthNum(frame);
			int killH = model.GetHeightNum(frame);
			int killPx = chip.GetParent().xi_;
			int killPy = chip.GetParent().yi_;
			// The cells leave the BSP buckets before DestructEnd changes their model, and they are
			// registered again afterwards.
			if ( loading_==false ) {
				for(int i=0; i<killW; i++) {
					for(int j=0; j<killH; j++) {
						if(update_)
						{
							UnregistBsp(chips[killPy-j][killPx-i]);
						}
					}
				}
			}
			// A chip that belongs to a building is cleared through the building; otherwise the
			// chip clears itself.
			if ( building != null ) {
				building.DestructEnd();
			} else {
				chip.DestructEnd();
			}
			// With notEmpty, each footprint cell that is left empty is filled at once with model 2
			// through Build, skipping construction.
			if (notEmpty) {
				for(int i=0; i<killW; i++) {
					for(int j=0; j<killH; j++) {
						int ix = killPx-i;
						int iy = killPy-j;
						if ( chips[iy][ix].IsEmptyChip() ) {
							Build(2, ix, iy, true);
						}
					}
				}
			}
			if ( loading_==false ) {
				for(int i=0; i<killW; i++) {
					for(int j=0; j<killH; j++) {
						if(update_)
						{
							RegistBsp(chips[killPy-j][killPx-i]);
						}
					}
				}
			}

			// The offscreen buffer is reset after every removal outside loading.
			if ( loading_==false ) {
				ChangeMapChip();
			}
		}

		// ================================
		/**
		 *  建物を撤去する場所の候補地を探すために、packman法でコストを計算し、結果を返す.
		 */
		public RouteNode[][] GetRouteMapDFS(int xi, int yi) {
			// No layer limit, and the shared route grid is used.
			return GetRouteMapDFS(xi, yi, int.MaxValue, null);
		}

		// ================================
		/**
		 *  建物を撤去する場所の候補地を探すために、packman法でコストを計算し、結果を返す.
		 */
		public RouteNode[][] GetRouteMapDFS(int xi, int yi, int max, RouteNode[][] nodeMap) {
			// Breadth-first flood from (xi, yi) over the normal passability table. A node reached
			// in layer d gets cost d*10, whatever the step costs are. Because nodes are marked
			// when first reached, each cell is visited once.
			MapChip[][] chips = mapchips_;
			int widthNum = GetWidthNum();
			int heightNum = GetHeightNum();

			if (nodeMap == null) {
				// 経路地図の作成
				if (routeMap_ == null || routeMap_.Length != heightNum || routeMap_[0].Length != widthNum) {
					routeMap_ = JTool.MakeArray<RouteNode[][]>(new int[]{heightNum, widthNum});
				}
				// Without a supplied grid, the shared routeMap_ is used and reallocated if the map
				// size changed.
				nodeMap = routeMap_;
			}
			// これは、地図の大きさだけ作る.
			if (nodeMap[0][0] == null) {
				for(int i=0 ; i<heightNum ; ++i ){
					for(int j=0 ; j<widthNum ; ++j ){
						nodeMap[i][j] = new RouteNode(j, i);
					}
				}
			}
			// 全ノードの初期化
			for(int i=0 ; i<heightNum ; ++i ){
				for(int j=0 ; j<widthNum ; ++j ){
					// Only fromX_, cost_ and flag_ are reset; hcost_ keeps its value from the last
					// search.
					nodeMap[i][j].fromX_ = -1;
					nodeMap[i][j].cost_ = int.MaxValue;
					nodeMap[i][j].flag_ = 0;
				}
			}
			
			// 始点ノードの設定
			nodeMap[yi][xi].cost_ = 0;
			nodeMap[yi][xi].flag_ |= RouteNode.FLAG_CALCURATED;

			int dd = 1;

			// 経路地図のループ計算
			routeQueueIndex_ = 0;
			routeQueue_[routeQueueIndex_] = nodeMap[yi][xi];
			routeQueueSize_ = 1;

			while (routeQueueSize_ > 0) {

				// k fixes the current layer's size before expansion, so nodes appended during this
				// pass belong to the next layer.
				for(int k=routeQueueSize_, kl=0; kl<k; kl++) {

					RouteNode from = routeQueue_[routeQueueIndex_];
					routeQueueIndex_ = (routeQueueIndex_ + 1) % routeQueue_.Length;
					routeQueueSize_--;

					// 周辺ノードのコスト計算
					for(int i=0 ; i < DIRECT1.Length ; ++i ){
						if ( chips[from.y_][from.x_] == null ) continue;
						// Only the sign of the normal cost matters here; a negative value blocks
						// the step.
						int cost = chips[from.y_][from.x_].neighborRouteCost_[0][i];
						if ( cost < 0 ) continue;

						int nx = from.x_ + DIRECT1[i][0];
						int ny = from.y_ + DIRECT1[i][1];

						RouteNode to = nodeMap[ny][nx];
						if ( (to.flag_ & RouteNode.FLAG_CALCURATED) != 0 ) continue;
						if (cost != -1) {
							// 更新
							to.fromX_ = from.x_;
							to.fromY_ = from.y_;
							to.cost_ = dd*ONE_STEP_COST;
							to.flag_ |= RouteNode.FLAG_CALCURATED;

							routeQueue_[(routeQueueIndex_ + routeQueueSize_) % routeQueue_.Length] = to;
							routeQueueSize_++;
						} else {
							to.flag_ |= RouteNode.FLAG_CALCURATED;
						}
					}
				}

				// dd counts finished layers. With max 3, layer-1 nodes get cost 10 and layer-2
				// nodes get cost 20, then dd reaches 3 and the loop stops. Cells at distance 3 or
				// more keep int.MaxValue.
				dd ++;
				if ( dd>=max ) break;
			}

			return nodeMap;
		}

		private int[] GetCellLocation_tmp = new int[2];

		/**
		 * MapChipの座標を返す. <br>
		 * @param	x Map座標X.
		 * @param	y Map座標Y.
		 * @return	Map配列の座標. x:[0], y:[1].
		 */
		public int[] GetCellLocation(float x, float y) {
			// Coordinates are truncated toward zero before the integer conversion.
			return GetCellLocation((int)x, (int)y);
		}

		// ================================
		/**
		 * MapChipの座標を返す.
		 * @param	x Map座標X.
		 * @param	y Map座標Y.
		 * @return	Map配列の座標. x:[0], y:[1].
		 */
		public int[] GetCellLocation(int x, int y) {
			// The cell is rotated out of the isometric grid. The +3000 and +1500 offsets add
			// exactly 100 steps, which are removed after division, keeping the dividends positive
			// for moderately negative input. Example: (0,0) gives x1 = 2970 → 99 → (99-100)/2 = 0
			// and y1 = 1515 → 101 → (101-100)/2 = 0, so cell (0,0). The returned array is reused.
			int x1 = x+y*STEP_X/STEP_Y-STEP_X+3000;
			int y1 = y-x*STEP_Y/STEP_X+STEP_Y+1500;
			GetCellLocation_tmp[0] = (x1/STEP_X-100)/2;
			GetCellLocation_tmp[1] = (y1/STEP_Y-100)/2;
			return GetCellLocation_tmp;
		}

		public int highestAltitude_;

		public int GetCursorY() {
			// Projects the point stored in save slots 9 and 10 through GetPointY.
			return GetPointY(apdat_.save_.ints[9], apdat_.save_.ints[10]);
		}

		/// <summary>
		/// Finds the altitude at which a screen point is drawn. Altitudes are tried from
		/// highestAltitude_ down to 0; for each, the point is shifted down by altitude*STEP_Y and
		/// mapped to a cell. The altitude closest to that cell's real altitude wins. The result is
		/// y plus the chosen altitude*STEP_Y.
		/// </summary>
		public int GetPointY(int x, int y) {
			int around = int.MaxValue;
			int aroundAlt = 0;
			// できるだけ高いところを探す.
			for(int i=highestAltitude_; i>=0; i--) {
				// The cell computation is the one in GetCellLocation, inlined for the shifted y1.
				int y1 = y + i*STEP_Y;
				int x1 = x+y1*STEP_X/STEP_Y-STEP_X+3000;
				int y2 = y1-x*STEP_Y/STEP_X+STEP_Y+1500;
				x1 = (x1/STEP_X-100)/2;
				y2 = (y2/STEP_Y-100)/2;
				if ( CheckDataRange(x1, y2) ) {
				  int abs = java.lang.JMath.Abs( mapchips_[y2][x1].altitude_ - i );
					if (abs < around) {
						around = abs;
						aroundAlt = i;
					}
					// An exact match ends the scan early. Because the scan runs from high to low,
					// the highest exact match is chosen.
					if (abs==0) break;
				} else {
					// Until a valid cell is found, aroundAlt follows i down, so a point that hits
					// no cell at any altitude returns y unchanged.
					if (around == int.MaxValue) aroundAlt = i;
				}
			}
			return y+aroundAlt*STEP_Y;
		}

		// ================================
		/**
		 * ２次元ＢＳＰリストのサイズを設定する
		 */
		public void CreateBspList()
		{
			// The world pixel extent is split into 60x45 buckets, with sizes rounded up. Example:
			// a width of 1800 gives 30 columns and a height of 950 gives (950+44)/45 = 22 rows.
			int w = worldView_[2] - worldView_[0];
			int h = worldView_[3] - worldView_[1];
			int colNum	= (w + BSP_WIDTH  - 1) / BSP_WIDTH;
			int rowNum	= (h + BSP_HEIGHT - 1) / BSP_HEIGHT;
			bspList_ = new java.util.Vector[rowNum][];

			// 列数を決める
			for(int i = 0; i < bspList_.Length; i++)
			{
				bspList_[i] = new java.util.Vector[colNum];
				for (int j = 0;	j < bspList_[i].Length; j++)
				{
					// Each bucket is an empty vector, filled below by registering every existing
					// chip.
					bspList_[i][j] = new java.util.Vector(0);
				}
			}

			// 地面スタック
			for(int i = 0; i < mapchips_.Length; i++)
			{
				for(int j = 0; j < mapchips_[i].Length; j++)
				{
					if(mapchips_[i][j] == null) continue;
					MapChip mc = mapchips_[i][j];
					if(mc == null) continue;
					RegistBsp(mc);
				}
			}
		}

		// ================================
		/**
		 * 大区画分割リストに登録する
		 * @param xi X番号
		 * @param yi Y番号
		 * @param width 横
		 * @param height 高さ
		 */
		public void RegistBsp(int x, int y, int width, int height)
		{
			// The rectangle is in cell units, starting at (x, y). Cells outside the grid are not
			// checked for.
			for(int i = 0; i < height; i++)
			{
				for(int j = 0; j < width; j++)
				{
					MapChip mc = mapchips_[y + i][x + j];
					if (mc != null) {
						RegistBsp(mc);
					}
				}
			}
		}

		// ================================
		/**
		 * 大区画分割リストから削除する
		 * @param xi X番号
		 * @param yi Y番号
		 * @param width 横
		 * @param height 高さ
		 */
		public void UnregistBsp(int x, int y, int width, int height)
		{
			for(int i = 0; i < height; i++)
			{
				for(int j = 0; j < width; j++)
				{
					MapChip mc = mapchips_[y + i][x + j];
					if (mc != null) {
						UnregistBsp(mc);
					}
				}
			}
		}

		// ================================
		/**
		 * 大区画分割リストに登録する
		 */
		public void RegistBsp(MapChip mc)
		{
			// A chip is added to every bucket its drawn rectangle overlaps, so a large building
			// appears in several buckets.
			int[] rect = GetBspRect(mc);
			if (rect == null) return;
			for (int i = 0; i < rect[2]; i++) {
				for (int j = 0; j < rect[3]; j++) {
					// rect[2] is the column count and rect[3] the row count.
					bspList_[rect[1]+j][rect[0]+i].AddElement(mc);
				}
			}
		}

		// ================================
		/**
		 * 大区画分割リストから削除する
		 */
		public void UnregistBsp(MapChip mc)
		{
			// Removal uses the chip's current model and frame. It must therefore run before the
			// chip changes, or it would look in the new buckets.
			int[] rect = GetBspRect(mc);
			if (rect == null) return;
			for (int i = 0; i < rect[2]; i++) {
				for (int j = 0; j < rect[3]; j++) {
					bspList_[rect[1]+j][rect[0]+i].RemoveElement(mc);
				}
			}
		}

		// ================================
		/**
		 * BSP領域を求める
		 */
		private int[] GetBspRect(MapChip mc)
		{
			// Computes the bucket range [column, row, columns, rows] covered by a chip's drawing.
			// The result is shared scratch, valid until the next call.
			if(mc == null) return null;

			data.ChipModel model = mc.GetModel();
			// A chip under construction that is not a space chip is treated as under construction
			// here; for such a chip the ground rectangle is left out.
			bool isConstructing = (mc.IsConstructing() && mc.GetModelType() != MapChip.MAP_CHIP_TYPE_SPACE);

			// 領域を求める
			short[] drawRect = null;
			if ( !isConstructing && mc.groundModel_ != -1 ) {
				drawRect = apdat_.chipModels_[mc.groundModel_].GetSeb().GetBoundingRect(mc.groundFrame_);
			}
			// Only a parent chip adds its model's bounding rectangle, so a building's image is
			// placed once, at its anchor.
			if (!mc.CheckChild()) {
				if (isConstructing) {
					drawRect = apdat_.CompositeRect(drawRect, model.GetSeb().GetBoundingRect(mc.GetFrame()));
				} else {
          drawRect = apdat_.CompositeRect(drawRect, model.GetSeb().GetBoundingRect(mc.GetFrame()));
        }
      }
			if (drawRect == null) return null;

			int x1 = drawRect[0];
			int y1 = drawRect[1];
			int x2 = drawRect[0] + drawRect[2];
			int y2 = drawRect[1] + drawRect[3];
			// The rectangle is widened to cover at least the base cell from (0,0) to (SIZE_W,
			// SIZE_H).
			if (0 < x1) x1 = 0;
			if (0 < y1) y1 = 0;
			if (x2 < SIZE_W) x2 = SIZE_W;
			if (y2 < SIZE_H) y2 = SIZE_H;

			int x = x1, y = y1;
			int w = x2-x1, h = y2-y1;
			// The rectangle is moved to the chip's draw position and then made relative to the
			// world view origin, matching the bucket grid.
			x += mc.GetDrawX(); y += mc.GetDrawY();
			x -= worldView_[0]; y -= worldView_[1];

			// Example, with the world view origin at (0,0): a rectangle x -10..70, y -40..29 at
			// draw position (300,200) gives x 290, width 80, y 160 and height 69. The columns are
			// 290/60 = 4 to 369/60 = 6 and the rows 160/45 = 3 to 228/45 = 5, so 3 by 3 buckets.
			// Indices are clamped into the grid.
			x1 = Clamp(x/BSP_WIDTH, 0, bspList_[0].Length-1);
			y1 = Clamp(y/BSP_HEIGHT, 0, bspList_.Length-1);
			x2 = Clamp((x+w-1)/BSP_WIDTH, 0, bspList_[0].Length-1);
			y2 = Clamp((y+h-1)/BSP_HEIGHT, 0, bspList_.Length-1);

			getBspRect_tmp1[0] = x1;
			getBspRect_tmp1[1] = y1;
			getBspRect_tmp1[2] = ClampMin(x2-x1+1, 1);
			getBspRect_tmp1[3] = ClampMin(y2-y1+1, 1);
			return getBspRect_tmp1;
		}

		private int[] getBspRect_tmp1 = new int[4];

		// ================================
		/**
		 * デッキ座標からアイソメ座標（指定デッキまで移動する）
		 */
		public int[] GetMapChipPosition(int deck, int xi, int yi) {
			// Copies the isometric position of (xi, yi) into a reused array.
			int[] ii = apdat_.GetIsometric(xi, yi);
			getMapChipPosition_tmp[0] = ii[0];
			getMapChipPosition_tmp[1] = ii[1];
			return getMapChipPosition_tmp;
		}

		private int[] getMapChipPosition_tmp = new int[2];

		// ================================
		public void UpdateBuildingList(Building b) {
			// Adds the building to the update list when it becomes updatable, or removes it when
			// it stops being updatable, so the list never holds a building twice.
			int index = updateBuildings_.IndexOf(b);
			if ( index == -1 ) {
				// 更新リストに無い.
				if ( b.IsUpdatePossible() ) {
					updateBuildings_.AddElement(b);
				}
			} else {
				// 更新リストにある.
				if ( !b.IsUpdatePossible() ) {
					updateBuildings_.RemoveElementAt(index);
				}
			}
		}

		// ================================
		public void UpdateAlpha() {
		}

		// ================================
		/**
		 * 指定座標のMapChipの高低差を返す.<br>
		 * @param	x 高低差を求める座標X.(メイン画面でのX座標)
		 * @param	y 高低差を求める座標Y.(メイン画面でのY座標)
		 * @return	高低差.数×階
		 */
		public int GetHeight(float x, float y) {
			// Reads the height at the chip under the screen point.
			return GetHeight(GetMapChip(x, y), x, y);
		}

		// ================================
		/**
		 * 指定座標のMapChipの高低差を返す.<br>
		 * @param	mc 
		 * @param	x 高低差を求める座標X.(メイン画面でのX座標)
		 * @param	y 高低差を求める座標Y.(メイン画面でのY座標)
		 * @return	高低差.数×階
		 */
		public int GetHeight(MapChip mc, float x, float y) {
			// x and y become offsets from the chip's draw origin. They are read as the x and z of
			// the slope geometry's plane.
			if (mc == null) return 0;
			x -= mc.drawX_;
			y -= mc.drawY_;
			// The base height is the altitude height plus, once construction is finished, the
			// model's own height.
			int baseHeight = mc.GetAltitudeHeight();
			if ( !mc.IsConstructing() ) {
				baseHeight += mc.GetModel().height_;
			}
			int index = mc.GetSlopeIndex();
			if (index == -1) return baseHeight;
			Vector3D[] ns = slopeNormals_[index];
			Vector3D[] vs = slopeVertices_[index];
			// A single-triangle shape is a plane, so no containment test is needed.
			if (ns.Length == 1) {
				// 板.
				return baseHeight + (int)GetPlaneHeight(x, y, vs[0], vs[1], ns[0]);
			}
			// Cross products of the vectors from the point to each vertex all share a sign when
			// the point lies inside the triangle, in either winding. The last triangle is used
			// when no earlier one contains the point.
			for(int i=0;i<ns.Length;i++) {
				Vector3D v1 = vs[i*3], v2 = vs[i*3+1], v3 = vs[i*3+2];
				Vector3D v1v = getHeight_tmp[0];
				Vector3D v2v = getHeight_tmp[1];
				Vector3D v3v = getHeight_tmp[2];
				v1v.Set(v1.GetX() - x, 0, v1.GetZ() - y);
				v2v.Set(v2.GetX() - x, 0, v2.GetZ() - y);
				v3v.Set(v3.GetX() - x, 0, v3.GetZ() - y);
				float cx1 = v1v.GetX() * v2v.GetZ() - v2v.GetX() * v1v.GetZ();
				float cx2 = v2v.GetX() * v3v.GetZ() - v3v.GetX() * v2v.GetZ();
				float cx3 = v3v.GetX() * v1v.GetZ() - v1v.GetX() * v3v.GetZ();
				if (cx1 >= 0 && cx2 >= 0 && cx3 >= 0 ||
						cx1 <= 0 && cx2 <= 0 && cx3 <= 0 ||
						(i == ns.Length-1)) {
					return baseHeight + (int)GetPlaneHeight(x, y, v1, v2, ns[i]);
				}
			}
			if (bririlin.common.cfg.Config.DEBUG) {
				Log.Info("スカ:" + index, null);
			}
			return baseHeight;
		}

		/// <summary>
		/// Solves n·p = n·v1 for the height at (x, z). A horizontal normal (Y equal to 0) returns 0
		/// instead of dividing.
		/// </summary>
		private float GetPlaneHeight(float x, float z, Vector3D v1, Vector3D v2, Vector3D n) {
			if (n.GetY() == 0) return 0;
			float dis = Vector3D.Dot(v1, n);
			return -(n.GetX() * x + n.GetZ() * z - dis) / n.GetY();
		}

    // ================================
    public TerritoryData GetTerritory(int xi, int yi) {
      // Returns null for a cell outside the grid or without a territory.
      if (!CheckDataRange(xi, yi)) return null;
      MapChip mc = mapchips_[yi][xi];
      if (mc.territory_ == -1) return null;
      return apdat_.territoryData_[mc.territory_];
    }

		/** 高低差取得用の斜面情報. */
		private static Vector3D[][] slopeVertices_;
		private static Vector3D[][] slopeNormals_;

		/// <summary>
		/// This scratch array for the containment test is static, so every Map shares it.
		/// </summary>
		private static Vector3D[] getHeight_tmp = new Vector3D[]{
			new Vector3D(), new Vector3D(), new Vector3D()};

		/** MapChip更新範囲. */
		public int mcViewLeft_, mcViewTop_, mcViewRight_, mcViewBottom_;

		/// <summary>
		/// The top is the first row, and the left the first column, holding a chip whose territory
		/// is neither VIRGIN nor HIDDEN. The right and bottom are always the last column and row.
		/// If no such chip exists, the top and left stay at int.MaxValue.
		/// </summary>
		public void UpdateMapChipView() {
			mcViewTop_ = int.MaxValue;
			mcViewLeft_ = int.MaxValue;
			mcViewRight_ = int.MinValue;
			mcViewBottom_ = int.MinValue;
			bool found = false;
			// The row scan stops after the first qualifying chip, so mcViewTop_ is the smallest
			// such row.
			for(int yi=0;yi<mapchips_.Length && !found;yi++) {
				for(int xi=0;xi<mapchips_[yi].Length;xi++) {
					if (mapchips_[yi][xi] == null) continue;
					data.TerritoryData tId = mapchips_[yi][xi].GetTerritoryData();
					if (tId.state_ == TerritoryData.STATE_VIRGIN || tId.state_ == TerritoryData.STATE_HIDDEN) continue;
					mcViewTop_ = yi;
					found = true;
					break;
				}
			}
			found = false;
			// The column scan reads the width from row 0 and stops at the first qualifying column.
			for(int xi=0;xi<mapchips_[0].Length && !found;xi++) {
				for(int yi=0;yi<mapchips_.Length;yi++) {
					if (mapchips_[yi][xi] == null) continue;
					data.TerritoryData tId = mapchips_[yi][xi].GetTerritoryData();
					if (tId.state_ == TerritoryData.STATE_VIRGIN || tId.state_ == TerritoryData.STATE_HIDDEN) continue;
					mcViewLeft_ = xi;
					found = true;
					break;
				}
			}
			mcViewBottom_ = mapchips_.Length-1;
			mcViewRight_ = mapchips_[0].Length-1;

			// The pixel view rectangle is refreshed from the new cell range.
			UpdateViewRange();
		}

		public void UpdateViewRange() {
			int[] viewRange = GetViewRange(mcViewLeft_, mcViewTop_, mcViewRight_, mcViewBottom_);
			viewX_ = viewRange[0];
			viewY_ = viewRange[1];
			viewW_ = viewRange[2];
			viewH_ = viewRange[3];
		}

		/// <summary>
		/// Projects the cell-range corners into screen pixels and pads them. The left edge gets 60
		/// extra pixels, the right 120, the top 60 and the bottom 60, counting the SIZE_W and
		/// STEP_X terms. The result is shared scratch in the order x, y, width, height.
		/// </summary>
		private int[] GetViewRange(int l, int t, int r, int b) {
			int x = int.MaxValue, y = int.MaxValue;
			int x2 = int.MinValue, y2 = int.MinValue;
			x = apdat_.GetIsometricX(l, b);
			x2 = apdat_.GetIsometricX(r, t) + SIZE_W;
			y = apdat_.GetIsometricY(l, t);
			y2 = apdat_.GetIsometricY(r, b) + STEP_X;
			x -= SIZE_W;
			x2 += SIZE_W;
			y -= SIZE_W;
			y2 += STEP_X;
			getViewRange_tmp[0] = x;
			getViewRange_tmp[1] = y;
			getViewRange_tmp[2] = x2 - getViewRange_tmp[0];
			getViewRange_tmp[3] = y2 - getViewRange_tmp[1];
			return getViewRange_tmp;
		}

		/**
		 * 囲み領域を再計算する.
		 */
		public void UpdateLotMap() {
			// The lot always spans the whole grid.
			lotLeft_ = 0;
			lotTop_ = 0;
			lotRight_ = GetWidthNum()-1;
			lotBottom_ = GetHeightNum()-1;
		}

		/// <summary>
		/// A VIRGIN territory becomes FREE when one of its neighboring chips touches, in a DIRECT1
		/// direction, a chip in a BUILDED territory that opens toward it. A territory with lord_ 0
		/// is considered only when the search save flag is set.
		/// </summary>
		public void UpdateFindTerritory() {
			for(int i=0; i<apdat_.territoryData_.Length; i++) {
				data.TerritoryData td = apdat_.territoryData_[i];
				if (td == null) continue;
				if (td.state_ != data.TerritoryData.STATE_VIRGIN) continue;
				if ( td.lord_ == 0 && !apdat_.Check(main.AppData.SAVE_FLAGS_TERRITORY_ENABLE_SEARCH) ) continue;
				bool enter = false;
				// enter stops the scan over the territory's neighbor chips as soon as one opening
				// is found.
				for(int j=0; j<td.neighborMapchips_.Size() && !enter; j++) {
					MapChip mc = (MapChip)td.neighborMapchips_.ElementAt(j);
					for(int k=0; k<DIRECT1.Length; k++) {
						int xi = mc.xi_+DIRECT1[k][0];
						int yi = mc.yi_+DIRECT1[k][1];
						if ( !apdat_.map_.CheckDataRange(xi, yi) ) continue;
						MapChip aChip = apdat_.map_.mapchips_[yi][xi];
						data.TerritoryData aTd = aChip.GetTerritoryData();
						if ( aTd.state_ != data.TerritoryData.STATE_BUILDED ) continue;
						// A chip of model 31 opens only along the directions its rotation allows:
						// rotation 1 for DIRECT1 entries 1 and 3, and rotation 2 for entries 0 and
						// 2.
						if ( aChip.GetModelId() == 31 ) {
							int rotateDirect = aChip.GetRotateDirect();
							if ( (rotateDirect == 1 && ( k==1 || k==3)) ||
								(rotateDirect == 2 && (k==2 || k==0))) {
								enter = true;
								break;
							}
						} else if ( aChip.CheckSpace() ) {
							if (!apdat_.chipModels_[aChip.groundModel_].Check(ChipModel.FLAG_MERGE_3x3)) {
								enter = true;
								break;
							}
						} else if (!aChip.Check(MapChip.MAP_CHIP_FLAG_MERGE_3x3)) {
							enter = true;
							break;
						}
					}
				}
				if (enter) {
					td.ChangeState(data.TerritoryData.STATE_FREE);
				}
			}
			// Freeing territories can widen the visible cell range, so it is recomputed before the
			// gates are placed.
			UpdateMapChipView();

			UpdateGatePoint();
		}

		/// <summary>
		/// Keeps exactly one gate building at each visible end of each highway rectangle. Gates
		/// that match an expected end stay, gates that match none are destructed, and missing ends
		/// receive new gates.
		/// </summary>
		public void UpdateGatePoint() {
			java.util.Vector entrances = new java.util.Vector();

			for(int j=0, jl=highway_.Length; j<jl; j++){
				int[] blocks = highway_[j];
				// Only rectangles overlapping the visible cell range count; the two ends are the
				// clipped corners.
				if ( BririlinMath.CheckHitRect(blocks[0], blocks[1], blocks[2], blocks[3],
				 		mcViewLeft_, mcViewTop_, mcViewRight_-mcViewLeft_+1, mcViewBottom_-mcViewTop_+1) ) {
					int left = main.AppData.ClampMin(blocks[0], mcViewLeft_);
					int top = main.AppData.ClampMin(blocks[1], mcViewTop_);
					int right = main.AppData.ClampMax(blocks[0]+blocks[2]-1, mcViewRight_);
					int bottom = main.AppData.ClampMax(blocks[1]+blocks[3]-1, mcViewBottom_);

					// A rectangle clipped to a single row gets rotation 1, and any other gets 0.
					// Example: highway (3,2,1,9) with mcViewTop_ 5 gives ends (3,5) and (3,10)
					// with rotation 0.
					int rotate = 0;
					if(top==bottom)rotate=1;
					entrances.AddElement(new int[]{left, top, rotate});
					entrances.AddElement(new int[]{right, bottom, rotate});
				}
			}
			// The gates are copied out first, because Destruct inside the loop can change the type
			// table.
			Building[] gates = new Building[apdat_.map_.modelTypeTable_[TYPE_GATE].Size()];
			for(int i=0; i<gates.Length; i++) {
				gates[i] = (Building)apdat_.map_.modelTypeTable_[TYPE_GATE].ElementAt(i);
			}

			for(int i=0; i<gates.Length; i++) {
				Building gate = gates[i];
				int th = -1;
				for(int j=0; j<entrances.Size(); j++) {
					int[] p = (int[])entrances.ElementAt(j);
					// A gate matches an end only when its anchor cell and its frame equal the
					// end's position and rotation. Each end can be claimed by one gate.
					if ( p[0] == gate.mapchip_.xi_ && p[1] == gate.mapchip_.yi_ && p[2] == gate.frame_) {
						th = j;
						break;
					}
				}
				if (th != -1) {
					entrances.RemoveElementAt(th);
				}else {
					Destruct(gate.mapchip_);
				}
			}

			// 足りない所は作る.
			for(int i=0; i<entrances.Size(); i++) {
				int[] p = (int[])entrances.ElementAt(i);
				MapChip mc = apdat_.map_.mapchips_[p[1]][p[0]];
				// The current model is pushed under the stack before model 150 is built on top
				// with the rotation as its frame.
				mc.InsertUnderStack(mc.GetModelId(), mc.GetFrame(), 0);
				mc = Build(150, p[0], p[1], true, p[2]);
			}
		}

		public int entrancePointTotal_;

		/// <summary>
		/// Scores each visible road cell with no model type by its best neighbor in a BUILDED
		/// territory. A neighbor that also has no model type scores 2, and any other scores 1.
		/// Cells that score 0 are dropped, and entrancePointTotal_ sums the scores. Example: scores
		/// 2, 1 and 2 give a total of 5.
		/// </summary>
		public void UpdateEntrance() {
			data.TerritoryData td = apdat_.territoryData_[data.TerritoryData.ID_ROAD];
			java.util.Vector ents = new java.util.Vector();
			for(int i=0; i<td.mapchips_.Size(); i++) {
				MapChip mc = (MapChip)td.mapchips_.ElementAt(i);
				// Road cells outside the visible cell range are skipped.
				if ( !BririlinMath.CheckHitPointRect(mc.xi_, mc.yi_, mcViewLeft_, mcViewTop_, mcViewRight_-mcViewLeft_+1, mcViewBottom_-mcViewTop_+1) ) continue;
				if (mc.GetModelType() != MapChip.MAP_CHIP_TYPE_NONE) continue;
				int point = 0;
				for(int j=0; j<DIRECT1.Length; j++) {
					int xi = mc.xi_+DIRECT1[j][0];
					int yi = mc.yi_+DIRECT1[j][1];
					data.TerritoryData att = apdat_.map_.GetTerritory(xi, yi);
					if (att==null||att.state_ != TerritoryData.STATE_BUILDED) continue;
					int point1 =1;
					if (mapchips_[yi][xi].GetModelType() == MapChip.MAP_CHIP_TYPE_NONE) point1 = 2;
					if (point < point1) {
						point = point1;
					}
				}
				if (point > 0) {
					ents.AddElement(new int[]{mc.xi_, mc.yi_, point});
				}
			}
			// The total is reset and refilled together with entrance_, so both describe the same
			// set.
			entrancePointTotal_ = 0;
			entrance_ = new int[ents.Size()][];
			for(int i=0; i<entrance_.Length; i++) {
				entrance_[i] = (int[])ents.ElementAt(i);
				entrancePointTotal_ += entrance_[i][2];
			}
		}

		/// <summary>
		/// Tells each building to drop its cached neighbor data.
		/// </summary>
		public void ClearAroundBuildingsCache() {
			for(int i=0; i<buildings_.Size(); i++) {
				Building building = (Building)buildings_.ElementAt(i);
				building.ClearAroundBuildingsCache();
			}
		}

		/**
		 * [PK]間引いたデータのBytModelDataのデシリアライズされたdeserializeHumans_を保持する
		 */
		public java.util.Vector deserializeHumans_;

		/// <summary>
		/// Writes the highway rectangles, the grid size, a presence bitmap, each present chip, then
		/// the building count and each building. Every highway value and the grid size are written
		/// as one byte each.
		/// </summary>
		public void Serialize(OutputStream os) {
			StreamUtil.WriteByte(os, (sbyte)highway_.Length);
			for(int i=0; i<highway_.Length; i++) {
				StreamUtil.WriteByte(os, (sbyte)highway_[i].Length);
				for(int j=0; j<highway_[i].Length; j++) {
					StreamUtil.WriteByte(os, (sbyte)highway_[i][j]);
				}
			}
			// The bitmap holds one bit per cell, row by row, lowest bit first. A 10x10 grid needs
			// (100+7)/8 = 13 bytes, and cell (3,1) is bit 13, which is byte 1, bit 5.
			byte[] flags = new byte[(mapchips_.Length*mapchips_[0].Length+7)/8];
			int bitsCount = 0;
			for(int yi=0; yi<GetHeightNum(); yi++) {
				for(int xi=0; xi<GetWidthNum(); xi++) {
					if (mapchips_[yi][xi] != null) {
						flags[bitsCount/8] |= (byte)(1<<(bitsCount%8));
					}
					bitsCount ++;
				}
			}
			StreamUtil.WriteByte(os, (sbyte)mapchips_[0].Length);
			StreamUtil.WriteByte(os, (sbyte)mapchips_.Length);
			StreamUtil.Write(os, flags, true);
			for(int yi=0; yi<GetHeightNum(); yi++) {
				for(int xi=0; xi<GetWidthNum(); xi++) {
					if (mapchips_[yi][xi] != null) {
						mapchips_[yi][xi].Serialize(os);
					}
				}
			}
			// 建物の情報を出力する.
			StreamUtil.WriteShort(os, (short)buildings_.Size());
			for(int i=0, il=buildings_.Size(); i<il; i++) {
				Building building = (Building)buildings_.ElementAt(i);
				building.Serialize(os);
			}
		}


		/// <summary>
		/// Reads the layout written by Serialize. The cells are walked over the existing mapchips_
		/// grid, so that grid must already have the saved dimensions. Chip and building references
		/// are resolved later, in DeserializeFinal.
		/// </summary>
		public void Deserialize(java.io.InputStream var_is) {
			try {
				loading_ = true;
				AppData.Gc();
				buildings_ = new java.util.Vector();
				updateBuildings_ = new java.util.Vector();
				invalidBuildings_ = new java.util.Vector();
				deserializeHumans_ = new java.util.Vector();

				// Each highway rectangle has a length byte followed by that many value bytes.
				highway_ = new int[StreamUtil.ReadByte(var_is)][];
				for(int i=0; i<highway_.Length; i++) {
					highway_[i] = new int[StreamUtil.ReadByte(var_is)];
					for(int j=0; j<highway_[i].Length; j++) {
						highway_[i][j] = StreamUtil.ReadByte(var_is);
					}
				}
				sbyte width = StreamUtil.ReadByte(var_is);
				sbyte height = StreamUtil.ReadByte(var_is);

				// Only cells whose bit is set get a new chip and read its data, in the same
				// row-by-row order as Serialize.
				byte[] flags = StreamUtil.Read(var_is, true);
				int bitsCount = 0;
				for(int yi=0; yi<GetHeightNum(); yi++) {
					for(int xi=0; xi<GetWidthNum(); xi++) {
						if ((flags[bitsCount/8] & (1<<(bitsCount%8))) != 0) {
							mapchips_[yi][xi] = new MapChip(xi, yi);
							mapchips_[yi][xi].Deserialize(var_is);
						}
						bitsCount ++;
					}
				}
				// Human data read with each building is collected in deserializeHumans_ for
				// DeserializeFinal.
				int buildingNum = StreamUtil.ReadShort(var_is);
				for(int i=0; i<buildingNum; i++) {
					Building building = new Building();
					building.Deserialize(var_is, deserializeHumans_);
					buildings_.AddElement(building);
				}
			} finally {
				loading_ = false;
			}
		}

		/// <summary>
		/// Chips are finished before buildings, and Setup runs last, once every reference is
		/// restored.
		/// </summary>
		public void DeserializeFinal() {
			for(int yi=0; yi<mapchips_.Length; yi++) {
				for(int xi=0; xi<mapchips_[yi].Length; xi++) {
					if ( mapchips_[yi][xi] != null ) {
						mapchips_[yi][xi].DeserializeFinal();
					}
				}
			}
			for(int i=0; i<buildings_.Size(); i++) {
				Building building = (Building)buildings_.ElementAt(i);
				building.DeserializeFinal(deserializeHumans_);
			}

			Setup();
		}

		/// <summary>
		/// Disposes every chip and building and empties the lists. Afterwards mapchips_ is null, so
		/// the grid must be loaded again before further use.
		/// </summary>
		public void Dispose() {
			if (mapchips_ != null) {
				for(int yi=0; yi<mapchips_.Length; yi++) {
					for(int xi=0; xi<mapchips_[yi].Length; xi++) {
						if ( mapchips_[yi][xi] != null ) {
							mapchips_[yi][xi].Dispose();
						}
					}
					// Each row is dropped as soon as its chips are disposed.
					mapchips_[yi] = null;
				}
			}
			mapchips_ = null;
			for(int i=0; i<buildings_.Size(); i++) {
				Building building = (Building)buildings_.ElementAt(i);
				building.Dispose();
			}
			buildings_.RemoveAllElements();
			updateBuildings_.RemoveAllElements();
			AppData.Gc();
		}


		/**
		 * ２次元ＢＳＰ用領域分割リスト
		 */
		public java.util.Vector[][] bspList_;


		// ================================
		/**
		 * コンバート
		 * @param routeMap
		 */
		public byte[] ConvertToCache(RouteNode[][] routeMap) {
			// 全体をサイズで割って送る.
			byte[] rslt = new byte[routeMap.Length*routeMap[0].Length*2];
			// Encodes a route map in two bytes per node, row by row. The first byte is the
			// predecessor direction: 0 when it lies in the row above, 2 below, 3 to the left, 1 to
			// the right, and 0xff for none. The second is the cost in whole steps, capped at 127,
			// with 0 for unreached nodes. A cost of 45 is stored as 4.
			int k=0;
			for (int i=0; i<routeMap.Length; i++) {
				for (int j=0; j<routeMap[i].Length; j++) {
					RouteNode rt = routeMap[i][j];

					// The row is compared first, so a predecessor above or below is recorded
					// before the column is checked.
					byte v1 = (byte)0xff;
					if (rt.fromY_ == i-1) v1 = 0;
					else if (rt.fromY_ == i+1) v1 = 2;
					else if (rt.fromX_ == j-1) v1 = 3;
					else if (rt.fromX_ == j+1) v1 = 1;

					byte v2 = 0;
					if (rt.cost_ < int.MaxValue) {
						v2 = (byte)ClampMax(rt.cost_ / ONE_STEP_COST, 127);
					}

					rslt[k++] = v1;
					rslt[k++] = v2;
				}
			}
			return rslt;
		}

		// ================================
		/**
		 * デコンバート
		 * @param routeMap
		 */
		public void ConvertFromCache(byte[] cache) {
			// 全体をサイズで割って送る.
			int i=0;
			// Decodes the layout of ConvertToCache into the shared routeMap_, which must already
			// exist with matching dimensions. The first byte of each pair is the direction and the
			// second the step count.
			for (int yi=0; yi<routeMap_.Length; yi++) {
				for (int xi=0; xi<routeMap_[yi].Length; xi++) {
					RouteNode rt = routeMap_[yi][xi];
					byte rv2 = cache[i++];
					byte rv1 = cache[i++];
					rt.cost_ = int.MaxValue;
					// A step count of 0 decodes as int.MaxValue. Any other count n becomes n*10,
					// so 4 decodes to 40.
					if (rv1 != 0) {
						rt.cost_ = rv1 * ONE_STEP_COST;
					}
					// The predecessor starts at the node itself and moves one cell according to
					// the direction code. Any other code, including 0xff, sets both coordinates to
					// -1.
					rt.fromX_ = (sbyte)xi;
					rt.fromY_ = (sbyte)yi;
					// Every decoded node carries only FLAG_ON_Q. Any goal or start flags from an
					// earlier search are replaced.
					rt.flag_ = RouteNode.FLAG_ON_Q;
					if (rv2 == 0) {
						rt.fromY_--;
					} else if (rv2 == 1) {
						rt.fromX_++;
					} else if (rv2 == 2) {
						rt.fromY_++;
					} else if (rv2 == 3) {
						rt.fromX_--;
					} else {
						rt.fromX_ = rt.fromY_ = -1;
					}
				}
			}
		}
	}
}
