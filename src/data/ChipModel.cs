/*
 * Holds one chip's master row together with its per-game state. Load parses a tab-separated row
 * into the master fields. NewGame then resets the play state and derives lookup tables from the
 * master data, the item master and the chip's sprite set. Serialize and Deserialize save and
 * restore only the mutable fields that the flags select. ChangeState runs the side effects of
 * discovery, and the getters read tables that NewGame builds, so NewGame must run before them.
 */
using java.lang;
using java.util;

using bririlin.unity.ui;
using bririlin.unity.util;

using main;

namespace data {
	/// <summary>チップマスタを保持するクラス</summary>
	public class ChipModel : BaseData {
		/// <summary>
		/// Four labels in the same order as SPECEFF_HEAL to SPECEFF_SPEED (0 to 3);
		/// SPECEFFNAMES_LONG follows the same order.
		/// </summary>
		public static readonly string[] SPECEFFNAMES = { "回復", "効率", "人気", "速度" };

		public static readonly string[] SPECEFFNAMES_LONG = { "回復力", "生産力", "販売力", "移動力" };

		public const int STATE_UNFINDED = 0;

		public const int STATE_FINDED = 1;

		/// <summary>初期セット以外の建設により増減し得ない、初期セットのみのチップをマスターに一つだけ登録する</summary>
		public const int FLAG_INIT = 1;

		/// <summary>
		/// Each FLAG_ value is a separate bit, so flag_ read from the master row can hold any
		/// combination, and Check tests one bit at a time.
		/// </summary>
		public const int FLAG_LOWEST = 2;

		public const int FLAG_GROUND = 4;

		public const int FLAG_BASE_SLOPE = 8;

		public const int FLAG_RIVER = 16;

		public const int FLAG_DESTRUCT = 32;

		public const int FLAG_SELECT = 64;

		/// <summary>所持数が1以上になる事が無いチップ</summary>
		public const int FLAG_UNIQUE = 128;

		public const int FLAG_MERGE = 256;

		/// <summary>入建を行わないと実行しないイベント中に置いても置かれたままになる</summary>
		public const int FLAG_CONTINUE = 512;

		/// <summary>道設置時に役に立たなくなるか判定する必要がある</summary>
		public const int FLAG_ROAD_CHECK = 1024;

		/// <summary>道が繋がっていないとき配置不能になる</summary>
		public const int FLAG_BUILD_ENABLE = 2048;

		/// <summary>人数の増減が見た目に影響するチップ</summary>
		public const int FLAG_BUILDING = 4096;

		public const int FLAG_DESTRUCT_EFF = 8192;

		public const int FLAG_BUILD_OVER = 16384;

		/// <summary>制限のある生産施設</summary>
		public const int FLAG_WORKSHOP = 32768;

		public const int FLAG_ROAD_CONNECT = 65536;

		public const int FLAG_OUTDOOR = 131072;

		public const int FLAG_FIRE = 262144;

		/// <summary>店舗</summary>
		public const int FLAG_SALE = 524288;

		/// <summary>票で品質を求めるチップ</summary>
		public const int FLAG_VOTES = 1048576;

		/// <summary>周り3x3で繋がり方を決める</summary>
		public const int FLAG_MERGE_3x3 = 2097152;

		/// <summary>地図に置いた分だけ所持数から減らす</summary>
		public const int FLAG_UNLIMITED = 4194304;

		// 描画レイヤーデータ
		public const int DLAY_LAYER = 0;

		/// <summary>
		/// DLAY_ values index each depthLayers_ entry: slot 0 packs the sprite range, slot 1 holds
		/// the sort depth, and DLAY_END is the entry length.
		/// </summary>
		public const int DLAY_DEPTH = 1;

		public const int DLAY_END = 2;

		// データスクリプトの種類
		public const int TYPE_ROAD = 0;

		public const int TYPE_HOUSE = 1;

		public const int TYPE_WAREHOUSE = 2;

		public const int TYPE_SHOP = 3;

		public const int TYPE_GATE = 4;

		public const int TYPE_PRODUCT = 5;

		public const int TYPE_FACTORY = 6;

		public const int TYPE_INTERIOR = 7;

		public const int TYPE_WOODS = 8;

		public const int TYPE_MINE = 9;

		public const int TYPE_CASKET = 10;

		// 村人の仕事から見た種類
		public const int TYPE_STOCK = TYPE_WAREHOUSE;

		public const int TYPE_SALE = TYPE_SHOP;

		public const int TYPE_WORKSHOP = TYPE_PRODUCT;

		public const int TYPE_LOGGING = TYPE_WOODS;

		public const int TYPE_MINING = TYPE_MINE;

		public const int CATEGORY_ENVIRONMENT = 0;

		public const int CATEGORY_GATHER = 1;

		public const int CATEGORY_FACILITY = 2;

		/// <summary>このデータを使用するときの回転の方向</summary>
		public const int ROT_DIR = 0;

		/// <summary>スプライトコレクションのフレーム</summary>
		public const int ROT_FRAME = 1;

		/// <summary>向きの部分の判定優先度</summary>
		public const int ROT_PRIORITY = 2;

		// 特殊効果データ
		public const int SPEC_TYPE = 0;

		public const int SPEC_VALUE = 1;

		/// <summary>
		/// SPECEFF_ values index spec_ and firstSpec_, matching the order of the label arrays
		/// above.
		/// </summary>
		public const int SPECEFF_HEAL = 0;

		public const int SPECEFF_PRODUCT = 1;

		public const int SPECEFF_POPULARITY = 2;

		public const int SPECEFF_SPEED = 3;

		/// <summary>ソート用</summary>
		public int sort_;

		public string name_;

		public int type_;

		public int category_;

		/// <summary>SEB番号</summary>
		public int seb_;

		/// <summary>製作絵のフレーム</summary>
		public int frame_;

		/// <summary>回転データ（新規計算をしているInitではソートされる前のマスタ順）</summary>
		public int[][] rotate_;

		/// <summary>斜面の絵</summary>
		public int[] slope_;

		public int sizeWidth_;

		public int sizeHeight_;

		/// <summary>通行箇所（この番号をLayoutに持ってくる）</summary>
		public int[][] moveMapFrames_;

		/// <summary>通行マップ</summary>
		public int[][][] moveMapCells_;

		/// <summary>
		/// Node lists run parallel to moveMapCells_: entry i goes with the frames listed in
		/// moveMapFrames_[i], and the last entry is the default for frames that are not listed.
		/// </summary>
		public int[][][] moveMapNodes_;

		public int height_;

		/// <summary>
		/// NewGame copies this into haveNum_, and a positive value also marks the chip found at the
		/// start.
		/// </summary>
		public int firstHaveNum_;

		public int stockShow_;

		public int viewOffset_;

		public string explain_;

		public int cost1_;

		public int cost2_;

		public int price_;

		public int upkeep_;

		public int removal_;

		public int buildWait_;

		public int capacity_;

		/// <summary>(回復・効率・人気・速度)</summary>
		public int[] firstSpec_;

		public int[][] aroundEffects_;

		/// <summary>チップ毎に必要なパラメータ</summary>
		public int[] data_;

		/// <summary>発見スクリプト</summary>
		public int[][] findScript_;

		/// <summary>実行アイテム</summary>
		public int execItem_;

		/// <summary>実行アイテム数</summary>
		public int execItemNum_;

		/// <summary>実行スクリプト</summary>
		public int[][] execScript_;

		/// <summary>素材を使わずに生産できるチップ</summary>
		private int[] spaceFrames_;

		/// <summary>チップを建てて良い地面の{基礎のチップ, 1番目の下, 2番目の下, ...}</summary>
		public int[] buildGrounds_;

		/// <summary>撤去可能条件</summary>
		public int[][] removalTermScript_;

		/// <summary>
		/// Set to true when ChangeState moves the chip into the found state; it is saved only for
		/// FLAG_BUILD_ENABLE chips.
		/// </summary>
		public bool new_;

		public int state_;

		/// <summary>所持数</summary>
		public int haveNum_;

		/// <summary>素材を使わずに生産できるフレーム</summary>
		public bool[] spaceTable_;

		/// <summary>通行箇所（モデルの座標をここで持つかは検討中）</summary>
		public int[][][] moveMapTable_;

		/// <summary>一時的に存在する出口や入口の行動ノード</summary>
		public int[][][] nodeMapTable_;

		/// <summary>
		/// True when the sprite set's bounding rectangle has a negative top coordinate.
		/// </summary>
		public bool checkHeight_;

		/// <summary>(回復・効率・人気・速度)</summary>
		public int[] spec_;

		/// <summary>木と石の製作中の状態</summary>
		public int buildCount_;

		/// <summary>得票率計算用（一定周期で「前期の得票」に加算して得票率を計算する）</summary>
		public int lastMonthProfit_;

		/// <summary>得票率計算用</summary>
		public int thisMonthProfit_;

		/// <summary>描画時の重なり順を制御するデータ（name_がnullの位置から次のnullまでを、深度を1減らしながら上から出力する）</summary>
		public int[][][] depthLayers_;

		/// <summary>
		/// Per-frame {width, height} after rotation; NewGame builds it for rotating chips and
		/// leaves it empty for the rest.
		/// </summary>
		private int[][] rotateFrameSize_;

		public int[] productItems_;

		/// <summary>店舗が売っているアイテムの[ソートNo]</summary>
		public int[] saleItems_;

		/// <summary>
		/// Tables indexed by item number, true for the items in productItems_ or saleItems_; they
		/// are only allocated when the list is non-empty, and CheckProduct and CheckSale treat null
		/// as false.
		/// </summary>
		private bool[] productItemChecks_;

		private bool[] saleItemChecks_;

		public ChipModel() {}

		public ChipModel(int no, string src) {
			Load(no, src);
		}

		/// <summary>CSVから読み込む</summary>
		public void Load(int no, string src) {
			// sort_ is the row position the caller passes, while id_ comes from the first column,
			// so the two can differ.
			sort_ = no;

			// Columns are read strictly in order through i, so adding or removing a master column
			// shifts every later read; the third column is skipped.
			string[] row = StringUtil.Split(src, "\t");
			int i = 0;
			id_ = JInteger.ParseInt(row[i++]);	// ソートNo
			name_ = row[i++];		// 名称
			i++;// 型指定
			type_ = JInteger.ParseInt(row[i++]);	// データタイプ
			category_ = JInteger.ParseInt(row[i++]);	// チップカテゴリ
			seb_ = JInteger.ParseInt(row[i++]);// SEB番号
			frame_ = AppData.GetIntArray(row[i++])[0]; // 製作絵バリエーションNo
			rotate_ = AppData.GetInt2Array(row[i++]);	// 回転データ
			slope_ = AppData.GetIntArray(row[i++]);	// 斜面
			sizeWidth_ = JInteger.ParseInt(row[i++]);	// 幅
			sizeHeight_ = JInteger.ParseInt(row[i++]);	// 奥行き
			moveMapFrames_ = AppData.GetInt2Array(row[i++]);	// 通行マップが収録している箇所
			moveMapCells_ = AppData.GetInt3Array(row[i++]);	// 通行マップ
			moveMapNodes_ = AppData.GetInt3Array(row[i++]);	// 使用ノード
			height_ = JInteger.ParseInt(row[i++]);
			firstHaveNum_ = JInteger.ParseInt(row[i++]);	// 初期配置数
			stockShow_ = JInteger.ParseInt(row[i++]);	// ストック表示
			viewOffset_ = JInteger.ParseInt(row[i++]);	// 描画オフセットY
			explain_ = row[i++];	// 説明文
			// Both costs are stored one above the master value, so a master 0 becomes 1.
			cost1_ = JInteger.ParseInt(row[i++]) +1;	// 初期時間（最優先）
			cost2_ = JInteger.ParseInt(row[i++]) +1;	// 単位工数（最優先）
			price_ = JInteger.ParseInt(row[i++]);	// 販売価格
			upkeep_ = JInteger.ParseInt(row[i++]);	// 維持費
			removal_ = JInteger.ParseInt(row[i++]);	// 撤去費
			buildWait_ = JInteger.ParseInt(row[i++]);	// 初期ポイント（製作時間）
			capacity_ = JInteger.ParseInt(row[i++]);	// 収容能力
			firstSpec_ = AppData.GetIntArray(row[i++]);	// 固有特殊効果
			aroundEffects_ = AppData.GetInt2Array(row[i++]);
			data_ = AppData.GetIntArray(row[i++]);	// 生産物数
			findScript_ = EventData.ReadScript(row[i++]);	// 発見
			execItem_ = JInteger.ParseInt(row[i++]);	// 消費アイテム
			execItemNum_ = JInteger.ParseInt(row[i++]);	// 消費アイテム数
			execScript_ = EventData.ReadScript(row[i++]);	// 実行スクリプト（今はアイテムを使用するとき）
			spaceFrames_ = AppData.GetIntArray(row[i++]);
			buildGrounds_ = AppData.GetIntArray(row[i++]);
			removalTermScript_ = EventData.ReadScript(row[i++]);
			flag_ = JInteger.ParseInt(row[i++]);	// フラグ

			// The unit cost is scaled by the footprint: a 2x3 chip with master cost2 4 gets
			// (4+1)*2*3 = 30.
			cost2_ = cost2_ *sizeWidth_ *sizeHeight_;
			// 初期配置フレーム
			if (frame_ < 0) {
				frame_ = 0;
			}
			// 向きの判定優先フレーム
			for (int r = 0; r < rotate_.Length; r++) {
				if (rotate_[r][2] == 1) {
					frame_ = r;
				}
			}
			// 説明文が空の時は表示を省略
			if (StringEx.Length(explain_) == 0) {
				explain_ = null;
			}
		}

		/// <summary>開始新規</summary>
		public void NewGame() {
			AppData adat = AppData.GetInstance();

			new_ = false;
			// 作業状態
			this.state_ = STATE_UNFINDED;
			// 持ち駒数
			haveNum_ = firstHaveNum_;
			// 木と石の製作サイクル
			buildCount_ = 0;
			// 前回の得票量
			lastMonthProfit_ = 0;
			// 当月の得票量
			thisMonthProfit_ = 0;
			// 発見済みにする
			if (Check(FLAG_INIT) || this.firstHaveNum_ > 0) {
				this.state_ = STATE_FINDED;
			}
			// 製作サイクル初期化（種以外は最小単位になる）
			if (this.type_ == TYPE_WOODS) {
				this.buildWait_ = GetGrowthTime();
			}
			// 固有特殊効果初期化
			this.spec_ = AppData.ArrayCopy(firstSpec_);
			// 生産施設で生産可能な一覧を生成
			Vector prodVec = new Vector();
			// An item can be produced here when its productFacility_ list contains this chip's
			// id_; the break adds each item at most once.
			for (int i = 0; i < apdat_.itemData_.Length; i++) {
				ItemData item = apdat_.itemData_[i];
				for (int j = 0; j < item.productFacility_.Length; j++) {
					if (item.productFacility_[j] == id_) {
						prodVec.AddElement(new JInteger(i));
						break;
					}
				}
			}
			productItems_ = apdat_.IntegerVectorToIntAry(prodVec);
			if (productItems_.Length > 0) {
				productItemChecks_ = new bool[apdat_.itemData_.Length];
				for (int j = 0; j < productItems_.Length; j++) {
					productItemChecks_[productItems_[j]] = true;
				}
			}
			// 同売れるものとして使用できるか一覧
			Vector saleVec = new Vector();
			// Same scan as above, over each item's saleFacility_ list.
			for (int i = 0; i < apdat_.itemData_.Length; i++) {
				ItemData item = apdat_.itemData_[i];
				for (int j = 0; j < item.saleFacility_.Length; j++) {
					if (item.saleFacility_[j] == id_) {
						saleVec.AddElement(new JInteger(i));
						break;
					}
				}
			}
			saleItems_ = apdat_.IntegerVectorToIntAry(saleVec);
			if (saleItems_.Length > 0) {
				saleItemChecks_ = new bool[apdat_.itemData_.Length];
				for (int j = 0; j < saleItems_.Length; j++) {
					saleItemChecks_[saleItems_[j]] = true;
				}
			}

			// Every per-frame table below is built only when the sprite set exists.
			Seb seb = GetSeb();
			if (null != seb) {
				// 素材を使わずに生産できるフレーム
				spaceTable_ = new bool[seb.GetMaxFrame()];
				if (spaceFrames_.Length > 0) {
					// A first entry of -1 marks every frame; otherwise each listed frame number is
					// set and must be below the frame count.
					if (spaceFrames_[0] == -1) {
						for (int i = 0; i < spaceTable_.Length; i++) {
							spaceTable_[i] = true;
						}
					} else {
						for (int i = 0; i < spaceFrames_.Length; i++) {
							if (bririlin.common.cfg.Config.PRINT) {
								if (spaceTable_.Length <= spaceFrames_[i]) {
									Log.Info(this.name_ + "の隙間が範囲外:"
											+ this.spaceFrames_[i] + "/"
											+ this.spaceTable_.Length);
								}
							}
							spaceTable_[spaceFrames_[i]] = true;
						}
					}
				}
				depthLayers_ = new int[seb.GetMaxFrame()][][];
				for (int curFrame = 0; curFrame < seb.GetMaxFrame(); curFrame++) {
					Vector v = new Vector();
					// Sprites are split into runs at marker sprites (column 1 == -9); a marker's
					// column 7 sets the depth for the run that follows, and runs before the first
					// marker use depth 15.
					int curDepth = 15;
					int st = 0;
					int pos = 0;
					int[][] sprites = seb.GetSprites(curFrame);
					for (int j = 0; j < sprites.Length; j++) {
						int[] sprite = sprites[j];
						if (sprite[1] == -9) {
							// Each run is stored as start<<16 | end, with end exclusive, plus its
							// depth; the sprites [A, B, marker with depth 5, C] give {0<<16|2, 15}
							// and {2<<16|4, 5}.
							if (st < pos)
								v.AddElement(new int[] { (st << 16) | pos,
										curDepth });
							curDepth = sprite[7];
							st = j;
							pos = j;
						} else if (sprite[1] == -1
								&& st == pos) {
							st = j;
							pos = j;
						} else {
							pos = j + 1;
						}
					}
					if (st < pos)
						v.AddElement(new int[] { (st << 16) | pos,
								curDepth });
					depthLayers_[curFrame] = new int[v.Size()][];
					for (int depth = 0; depth < depthLayers_[curFrame].Length; depth++) {
						depthLayers_[curFrame][depth] = (int[]) v
								.ElementAt(depth);

						// 深度計算
						depthLayers_[curFrame][depth][DLAY_DEPTH] = depthLayers_[curFrame][depth][DLAY_DEPTH] * 100 + depth;
					}
				}
				// 通行マップをフレーム分に拡張
				moveMapTable_ = new int[seb.GetMaxFrame()][][];
				// すべてを通行不可で上書きして作る
				for (int i = 0; i < moveMapTable_.Length; i++) {
					moveMapTable_[i] = this.moveMapCells_[moveMapCells_.Length -1];
				}
				// モデル位置を開始する８方向ごとに通行マップ配列を作成
				for (int i = 0; i < moveMapFrames_.Length; i++) {
					foreach (int j in moveMapFrames_[i]) {
						moveMapTable_[j] = this.moveMapCells_[i];
					}
				}
				nodeMapTable_ = new int[seb.GetMaxFrame()][][];
				//ノードを持っているチップだけここを実行
				if(moveMapNodes_.Length > 0){
					//すべてをノード無しで上書きして作る
					for (int i = 0; i < nodeMapTable_.Length; i++) {
						// The default node list is applied only when it is non-empty; frames with
						// no list at all stay null.
						if(moveMapNodes_[moveMapNodes_.Length -1].Length > 0) {
							this.nodeMapTable_[i] = this.moveMapNodes_[moveMapNodes_.Length -1];
						}
					}
					for (int i = 0; i < moveMapFrames_.Length; i++) {
						foreach (int j in moveMapFrames_[i]) {
							//マップはあるのにノードが無い場合はスルー
							if (this.moveMapNodes_[i].Length > 0) {
								this.nodeMapTable_[j] = this.moveMapNodes_[i];
							}
						}
					}
				}
				// 箱庭にはみ出すかでモデルの初期座標を変更する
				checkHeight_ = seb.GetBoundingRect()[1] < 0;
				// 回転の情報をフレーム情報に直す
				rotateFrameSize_ = new int[0][];
				// A frame's width and height are swapped when its direction has a different parity
				// from the original direction: a 2x3 chip with original direction 0 gets {3, 2}
				// for a frame whose row gives direction 1 or 3.
				if (this.CheckRotate()) {
					int[] sz = { sizeWidth_, sizeHeight_ };
					int[] szi = { sizeHeight_, sizeWidth_ };
					rotateFrameSize_ = new int[seb.GetMaxFrame()][];
					int originalDir = rotate_[0][2];
					for (int i = 0; i < this.rotate_.Length; i++) {
						// The original direction comes from the first row with priority 1.
						if (rotate_[i][2] == 1) {
							originalDir = rotate_[i][ROT_DIR];
							break;
						}
					}
					for (int i = 0; i < this.rotateFrameSize_.Length; i++) {
						int dir = originalDir;
						// Frames with no matching rotation row keep the original direction and
						// size.
						for (int j = 0; j < this.rotate_.Length; j++) {
							if (rotate_[j][1] == i) {
								dir = rotate_[j][ROT_DIR];
								break;
							}
						}
						this.rotateFrameSize_[i] = sz;
						if (dir % 2 != originalDir % 2) {
							rotateFrameSize_[i] = szi;
						}
					}
				}
			}
		}

		/// <summary>状態を読み込む</summary>
		public void Deserialize(java.io.InputStream @is) {
			// Fields are read in the same order, and under the same flag checks, as Serialize
			// writes them; because the flags come from the master, the master must be unchanged
			// between save and load.
			if (Check(FLAG_UNIQUE)) {
				// 所持数
				haveNum_ = bririlin.unity.util.StreamUtil.ReadByte(@is);
			}
			// 作業状態
			this.state_ = bririlin.unity.util.StreamUtil.ReadByte(@is);
			if (Check(FLAG_BUILD_ENABLE)) {
				new_ = bririlin.unity.util.StreamUtil.ReadBoolean(@is);
			}
			if (Check(FLAG_VOTES)) {
				lastMonthProfit_ = bririlin.unity.util.StreamUtil.ReadInt(@is); // lastMonthProfit
				thisMonthProfit_ = bririlin.unity.util.StreamUtil.ReadInt(@is); // thisMonthProfit
			}
		}

		/// <summary>状態を保存する</summary>
		public void Serialize(java.io.OutputStream os) {
			// haveNum_ and state_ are written as single signed bytes, so only values in -128..127
			// round-trip.
			if (Check(FLAG_UNIQUE)) {
				// 所持数
				bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte) haveNum_);
			}
			// 作業状態
			bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte) state_);
			if (Check(FLAG_BUILD_ENABLE)) {
				bririlin.unity.util.StreamUtil.WriteBoolean(os, new_);
			}
			if (Check(FLAG_VOTES)) {
				bririlin.unity.util.StreamUtil.WriteInt(os, lastMonthProfit_);
				bririlin.unity.util.StreamUtil.WriteInt(os, thisMonthProfit_);
			}
		}

		/// <summary>状態遷移</summary>
		public void ChangeState(int state) {
			// The side effects run only on the transition into the found state, not when found is
			// set again.
			if (state_ != STATE_FINDED && state == STATE_FINDED) {
				new_ = true;
				apdat_.ExecuteScript(findScript_, true, null, null, 0);
				// 生産チップが発見状態になるか判定
				for (int i = 0; i < saleItems_.Length; i++) {
					if (apdat_.itemData_[saleItems_[i]].Check(ItemData.FLAG_DEFAULT_GOODS)) {
						apdat_.itemData_[saleItems_[i]].Find();
					}
				}
				if (type_ == TYPE_HOUSE) {
					// House chips other than id 100 start event 151 only once, because
					// CheckAlreadyEvent guards the call.
					if (id_ != 100) {
						// 村人
						if (!(apdat_.CheckAlreadyEvent(151))) {
							apdat_.ExecEvent(151);
						}
					}
				}
			}
			state_ = state;
		}

		/// <summary>幅を計算するときに使用する</summary>
		public int GetWidthNum(int frame) {
			// For rotating chips this needs rotateFrameSize_ from NewGame and a frame below the
			// sprite frame count; non-rotating chips return the master width for any frame.
			if (CheckRotate()) {
				return rotateFrameSize_[frame][0];
			}
			return sizeWidth_;
		}

		/// <summary>高さを計算するときに使用する</summary>
		public int GetHeightNum(int frame) {
			if (CheckRotate()) {
				return rotateFrameSize_[frame][1];
			}
			return sizeHeight_;
		}

		/// <summary>チップニンギョウの枠だけの時true<br />
		/// 透過性や通行に影響する</summary>
		public bool IsEmptyChip() {
			return 0 == this.id_;
		}

		public Seb GetSeb() {
			// seb_ packs two indices: the thousands pick the resource manager and the remainder
			// picks the sprite set, so 2005 means resChip_[2].seb[5].
			return GetResource().seb[seb_ % 1000];
		}

		public ResourceManager GetResource() {
			return AppData.GetInstance().resChip_[seb_ / 1000];
		}

		/// <summary>素材を使用せずに生産できるか、スプライトが存在するかを返す</summary>
		public bool CheckSpace(int frame) {
			// A missing table or an out-of-range frame gives false instead of indexing.
			if (spaceTable_ == null || frame < 0 || spaceTable_.Length <= frame) {
				return false;
			}
			return spaceTable_[frame];
		}

		/// <summary>向きが変化するチップはtrue</summary>
		public bool CheckRotate() {
			return this.rotate_.Length > 0;
		}

		/// <summary>指定のフレーム番号が元のフレーム番号なら回転方向を返す</summary>
		public int GetRotateDirect(int frame) {
			// Returns 0 when no row matches, which is the same value as direction 0.
			foreach (int[] data in rotate_) {
				if (frame == data[ROT_FRAME]) {
					return data[ROT_DIR];
				}
			}
			return 0;
		}

		/// <summary>撤去条件</summary>
		public bool CheckDestruction() {
			// とにかく撤去不可
			if (!Check(FLAG_DESTRUCT)) {
				return false;
			}
			// 撤去可能条件
			if (removalTermScript_.Length > 0) {
				return apdat_.CheckTermScript(removalTermScript_);
			}
			return true;
		}

		/// <summary>斜面になるスプライトフレームからインデックスを返す<br />
		/// 峡谷を除く平地に標高差がある時</summary>
		public int GetSlopeIndex(int frame) {
			for (int i = 0; i < slope_.Length; i++) {
				if (frame == slope_[i]) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>峡谷を除く平地にインデックスから標高差があるスプライトフレームを返す</summary>
		/// <returns>インデックスが範囲外の時-1</returns>
		public int GetSlopeFrame(int index) {
			if (index < 0 || slope_.Length <= index) {
				return -1;
			}
			return slope_[index];
		}

		/// <summary>施設か店舗で使用する、生産できるか売れるかの判定</summary>
		/// <param name="itemId">アイテム番号</param>
		public bool CheckProduct(int itemId) {
			if (productItemChecks_ != null) {
				// itemId must be below the item count NewGame saw; otherwise the array index
				// throws.
				return productItemChecks_[itemId];
			}
			return false;
		}

		/// <summary>店舗で使用する、販売可能なアイテムか</summary>
		/// <param name="itemId">アイテム番号</param>
		public bool CheckSale(int itemId) {
			if (saleItemChecks_ != null) {
				return saleItemChecks_[itemId];
			}
			return false;
		}

		/// <summary>倉庫の素材を使用するか</summary>
		public bool CheckMaterialStock() {
			return type_ == TYPE_PRODUCT || type_ == TYPE_WAREHOUSE;
		}

		public int GetSpec(int spec) {
			// spec takes a SPECEFF_ value; spec_ is only set by NewGame.
			return spec_[spec];
		}

		/// <summary>木を一つ収穫するのにかかる時間を取得する</summary>
		public int GetLoggingTime() {
			// 対応するアイテム１株分の生産時間 * 収穫する年数
			return apdat_.itemData_[data_[0]].productTime_ * data_[1];
		}

		/// <summary>種から木に成長する時間（ポイント上限）</summary>
		public int GetGrowthTime() {
			// 収穫までにかかる時間 = 生産時間 * 収穫する年数
			// ポイント上限 = 収穫までにかかる時間 * 3 * 木の高さ ÷ 100 ÷ 100
			return apdat_.itemData_[data_[0]].productTime_ * data_[1] * 3 * data_[2] / 100 / 100;
		}

		/// <summary>鉱脈がある時、鉱石製作サイクルリストで１つ分の採掘にかかる時間を取得する</summary>
		public int GetMiningTime() {
			return apdat_.itemData_[data_[0]].productTime_ * data_[1];
		}

		/// <summary>周りにあると効果が発生する種類ならばその効果を、元素材チップを指定して返す</summary>
		public int GetAroundEffect(int model) {
			// Rows are {model, effect}; the first match wins, and a chip with no row gives 0.
			if (aroundEffects_.Length == 0) {
				return 0;
			}
			for (int i = 0; i < aroundEffects_.Length; i++) {
				if (aroundEffects_[i][0] == model) {
					return aroundEffects_[i][1];
				}
			}
			return 0;
		}
	}
}
