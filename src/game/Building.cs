/*
 * Models one structure placed on the map grid. It binds a ChipModel to an anchor MapChip and the
 * chips the footprint covers, and holds stock, sale and product items, fukidashi timers and a
 * per-model param_ array. SetModelId allocates per-model state, Update advances construction and
 * the animations for models 127 and 128, BuildEnd finishes construction and queues an influence
 * recalculation, and DestructEnd unlinks humans, chips and map tables before Dispose. Serialize
 * and Deserialize must read and write the same fields in the same order, and DeserializeFinal
 * later resolves the human reference that Deserialize buffered. GetAroundRect, GetAroundChips and
 * UpdateEffectValue walk a ring of tiles around the footprint; the static scratch arrays they
 * return are shared, so the next call overwrites them.
 */
using data;
using java.io;
using java.util;
using bririlin.unity.util;
using main;

namespace game
{
public class Building {

	/// <summary>
	/// Ring range that UpdateEffectValue and GetEffectValueList pass to GetAroundRect.
	/// </summary>
	public const int AROUND_RANGE = 2;

	/** 噴出しの高さ */
	public const int FUKIDASHI_HEIGHT = 30;

	/** 木パラメータ : 伐採量（休憩中は2） */
	public const int WOODPARAM_LOGGING = 0;
	/** 木パラメータ : 蓄積量 */
	public const int WOODPARAM_STOCK   = 1;
	/** 木パラメータ : SEBコマ */
	public const int WOODPARAM_FRAME   = 2;
	/** 木パラメータ : 末尾 */
	public const int WOODPARAM_END     = 3;
	
	/** 鉱山パラメータ : 採掘量（休憩中は2） */
	public const int MINEPARAM_MINING = 0;
	/** 鉱山パラメータ : 蓄積量 */
	public const int MINEPARAM_STOCK  = 1;
	/** 鉱山パラメータ : SEBコマ */
	public const int MINEPARAM_FRAME  = 2;
	/** 鉱山パラメータ : 末尾 */
	public const int MINEPARAM_END    = 3;

	/** 太鼓パラメータ : 速さ */
	public const int TAIKOPARAM_FRAME = 0;
	/** 太鼓パラメータ : 末尾 */
	public const int TAIKOPARAM_END   = 1;

	/** 火の見櫓パラメータ : 回転速度 (int)  */
	public const int FIREPARAM_FRAME = 0;
	/** 火の見櫓パラメータ : 火災鎮火状態  */
	public const int FIREPARAM_TYPE = 1;
	/** 火の見櫓パラメータ : 動作モード  */
	public const int FIREPARAM_MODE = 2;
	/** 火の見櫓パラメータ : 放水のとき放水パーティクルを放つフレーム  */
	public const int FIREPARAM_SHOTFRAME = 3;
	/** 火の見櫓パラメータ : 末尾  */
	public const int FIREPARAM_END = 4;

	/// <summary>
	/// Index and length constants for a one-slot param_; SetModelId, Serialize and Deserialize use
	/// the literals 0 and 1 directly for the one-slot arrays of type_ 3 and flag 32768 models.
	/// </summary>
	public const int SHOPPARAM_EMPTY = 0;
	/** ショップパラメータ : 末尾 */
	public const int SHOPPARAM_END = 1;

	public const int WORKPARAM_EMPTY = 0;
	/** ワークショップパラメータ : 末尾 */
	public const int WORKPARAM_END = 1;

	/** 噴出しの数 */
	public static int fukidashiCount_ = 0;

	/// <summary>
	/// Fetched lazily by the first Init or static GetAroundRect call and shared by all instances.
	/// </summary>
	private static AppData          apdat_;
	private static ChipModel[]      chipModels_;

	public ChipModel                model_;
	/// <summary>
	/// Besides the sprite frame, frame_ selects footprint width and height and rotation via the
	/// model's GetWidthNum, GetHeightNum and GetRotateDirect.
	/// </summary>
	public int                      frame_;
	/// <summary>
	/// Remaining construction ticks; any value above 0 means the building is under construction,
	/// and Update counts it down.
	/// </summary>
	public int                      buildWait_;
	/// <summary>
	/// Total construction ticks, used as the divisor when Update derives the progress frame for
	/// type_ 8 models.
	/// </summary>
	public int                      buildMaxWait_;
	public MapChip                  mapchip_;
	/// <summary>
	/// Indexed [row][column]. Init makes it a 1x1 grid holding mapchip_; Deserialize builds the
	/// full footprint with mapchip_ at the last row and column.
	/// </summary>
	public MapChip[][]              mapchips_;
	/// <summary>
	/// Either a resident or a worker; DestructEnd tells which by comparing human_.house_ and
	/// human_.workshop_ with this building.
	/// </summary>
	public Human                    human_;
	/// <summary>
	/// Item id, or -1 for none. Type_ 5 models ignore it, because GetProductItem returns their
	/// first product item instead.
	/// </summary>
	private int                     productItem_;
	public int                      lastFactoryItem_ = -1;
	public int                      productTime_;
	public int                      saleItem_;
	/// <summary>
	/// Counts indexed by item id and clamped to 0..99 by AddStock; null when the model's capacity_
	/// is not positive.
	/// </summary>
	public int[]                    stock_;
	/// <summary>
	/// Sum of attenuated neighbour effects computed by UpdateEffectValue; GetSpec(1) adds it to the
	/// model's base value.
	/// </summary>
	public int                      additinalValue_;
	public int                      points_;
	/// <summary>
	/// True while the building sits in map_.invalidBuildings_, so BuildEnd never queues it twice;
	/// UpdateAroundInfluence clears it.
	/// </summary>
	public bool                     invalidAroundInfluence_;
	public string                   name_;
	/// <summary>
	/// While false, GetName returns the model's name_ and ignores name_.
	/// </summary>
	public bool                     isNameChange_;
	public int                      lastMonthProfit_; // 先月の収益
	public int                      thisMonthProfit_; // 今月の収益
	public int[]                    visitors_;        // 来店客数 (一時間ごと12区切り)
	/// <summary>
	/// Two independent fukidashi slots, each with an id, an elapsed time and a maximum;
	/// SetFukidashi picks the slot by its draw flag, and an id of -1 means the slot is empty.
	/// </summary>
	public int                      fukidashiTime_;
	public int                      fukidashiTimeMax_;
	public int                      fukidashiNo_;
	public int                      drawFukidashiTime_;
	public int                      drawFukidashiTimeMax_;
	public int                      drawFukidashiNo_;

	/// <summary>
	/// Layout depends on the model: WOODPARAM for type_ 8, MINEPARAM for type_ 9, FIREPARAM_FRAME
	/// for id 127, four slots for id 128 (counter, variant, phase, wait), and one slot for type_ 3
	/// and flag 32768.
	/// </summary>
	public int[] param_;

	/// <summary>
	/// Lazily built arrays of {Building, JInteger distance}; they stay cached until
	/// ClearAroundBuildingsCache nulls them.
	/// </summary>
	private object[][]              aroundWorkshop_;
	private object[][]              aroundBuildings_;

	/// <summary>
	/// Static scratch buffers shared by all buildings; callers holding a returned array see it
	/// overwritten by the next call.
	/// </summary>
	private static int[]            getAroundChips_tmp;
	private static bool[][]         getAroundChips_check;
	private static int[]            getAroundRect_tmp = new int[4];

	/// <summary>
	/// Binds to chip (0,0) when a map is loaded.
	/// </summary>
	public Building() {
		Init(0, 0);
	}

	public Building(int xi, int yi) {
		Init(xi, yi);
	}

	/// <summary>
	/// When no map is loaded or a coordinate is -1, mapchip_ stays null, and productItem_ and
	/// saleItem_ keep their default 0 instead of -1.
	/// </summary>
	private void Init(int xi, int yi) {
		if (apdat_ == null) {
			apdat_     = AppData.GetInstance();
			chipModels_= apdat_.chipModels_;
		}
		if (apdat_.map_ == null || xi == -1 || yi == -1)
			return;
		mapchip_  = apdat_.map_.mapchips_[yi][xi];
		mapchips_ = new MapChip[][] { new MapChip[] { mapchip_ } };
		productItem_ = -1;
		saleItem_ = -1;
		name_     = "";
	}

	/// <summary>
	/// Returns true only on the tick when construction completes and BuildEnd runs.
	/// </summary>
	public bool Update() {
		bool del = false; {
			// 建設中
			if (buildWait_ > 0) {
				// Type_ 8 models advance construction only while param_[1] is zero, and their
				// sprite frame follows the progress.
				if (model_.type_ == 8) {
					if (param_[1] == 0) {
						if (--buildWait_ <= 0) {
							BuildEnd();
							del = true;
						} else {
							bririlin.unity.ui.Seb seb = model_.GetSeb();
							// Example: buildMaxWait_ 100 and a max frame of 5 give frame 1 on the
							// first tick, 3 at buildWait_ 50 and 4 at buildWait_ 1, so the last
							// frame is never reached before BuildEnd.
							int frame = 1 + (buildMaxWait_ - buildWait_) * (seb.GetMaxFrame() - 1) / buildMaxWait_;
							if (frame != frame_) {
								SetFrame(frame);
							}
						}
					}
				}else {
					buildWait_--;
					// Two ticks before completion, plays sound 17 once and adds smoke on every
					// covered chip at offset (+30, +15) from its draw position.
					if (buildWait_ == 2) {
						for (int i = 0; i < mapchips_.Length; i++) {
							for (int j = 0; j < mapchips_[i].Length; j++) {
								MapChip mapchip = mapchips_[i][j];
								apdat_.AddEffectConstructSmoke(mapchip.drawX_ + 30, mapchip.drawY_ + 15,
									mapchip.GetAltitudeHeight());
							}
						}
						apdat_.PlaySe(17);
					}
					if (buildWait_ <= 0) {
						BuildEnd();
						del = true;
						// Completion puts fukidashi 0 for 20 ticks into the draw slot.
						SetFukidashi(0, 20, true);
					}
				}
				// Runs on every construction tick, including the completing one.
				apdat_.map_.UpdateBuildingList(this);
			}
			if (fukidashiNo_ != -1) {
				// Post-increment compares the old value, so with a maximum of 20 the slot clears
				// on the 21st Update after it was set.
				if (fukidashiTime_++ >= fukidashiTimeMax_) {
					fukidashiNo_ = -1;
					fukidashiCount_++;
					apdat_.map_.UpdateBuildingList(this);
				}
			}
			if (model_.id_ == 127) {
				// The counter wraps to 0 when it reaches int.MaxValue; the frame alternates 0 and
				// 1 every 4 ticks (counter 1-3 gives frame 0, 4-7 gives frame 1).
				param_[FIREPARAM_FRAME] = (param_[FIREPARAM_FRAME] + 1) % int.MaxValue;
				SetFrame((param_[FIREPARAM_FRAME] / 4) % 2);
			}
			if (model_.id_ == 128) {
				// param_[3] of 0 starts a cycle: the wait becomes 100 plus AppData.Random(100),
				// and variant param_[1] becomes 1 when Random(8) returns 0 or key state 2 is held.
				if (param_[3] == 0) {
					param_[3] = 100 + AppData.Random(100);
					param_[2] = 0;
					param_[0] = 0;
					param_[1] = 0;
					if (AppData.Random(8) == 0) {
						param_[1] = 1;
					}
					if (bririlin.unity.ui.Canvas.GetInstance().CheckKeyState(2)) {
						param_[1] = 1;
					}

				} else {
					param_[0]++;
					// Phase 0 counts param_[0] up to the wait, then switches to phase 1 and
					// restarts the counter.
					if (param_[2] == 0) {
						if (param_[0] >= param_[3]) {
							param_[2] = 1;
							param_[0] = 0;
						}
					}
					else if (param_[2] == 1) {
						// In phase 1 one entry is added to apdat_.fireworks_ at count 39, and at
						// count 99 everything resets so the next tick starts a new cycle.
						if (param_[0] == 39) {
							int z = mapchip_.GetAltitudeHeight();
							int[] f = new int[10];
							apdat_.fireworks_.AddElement(f);

							f[0] = param_[1];
							f[3] = int.MaxValue;

							// The start point is one pixel right of the chip's draw offset at
							// height z+30, or z+10 for variant 1; the end point has the same x and
							// y at height z+120.
							f[4] = mapchip_.drawX_ + 30 + 1;
							f[5] = mapchip_.drawY_ + 15;
							f[6] = z + 30;
							f[7] = f[4];
							f[8] = f[5];
							f[9] = z + 120;

							f[1] = 0;
							f[2] = 18;
							
							if (param_[1] == 1) {
								f[6] = z + 10;
								f[2] = 36;
							}

						}
						if (param_[0] >= 99) {
							param_[3] = 0;
							param_[2] = 0;
							param_[0] = 0;
						}
					}
				}
			}
		}
		return del;
	}

	public void SetModelId(int id) {
		// Keeps the current frame.
		SetModelId(id, frame_);
	}

	public void SetModelId(int id, int frame) {
		ChipModel model;
		if (id == -1)
			model = null;
		else
			model = apdat_.chipModels_[id];

		// Without a change of model or frame, nothing happens: buildCount_ is not incremented and
		// the fukidashi slots are not reset.
		if (model == model_ && frame == frame_)
			return;

		// A change of model resets stock_ and production. param_ for types 8 and 9 is rebuilt when
		// null or when the frame differs (compared before frame_ is assigned); the other kinds
		// allocate only when null, so a non-null param_ from the previous model is kept.
		if (model_ != model) {
			if (CheckStockEnable(model)) {
				stock_ = new int[apdat_.itemData_.Length];
			} else {
				stock_ = null;
			}
			productItem_ = -1;
			productTime_ = 0;
			if (model != null) {
				if (model.type_ == 8) {
					if (param_ == null || frame != frame_) {
						param_ = new int[WOODPARAM_END];
						param_[WOODPARAM_LOGGING] = 0;
						param_[WOODPARAM_STOCK]   = 0;
					}
				}
				if (model.type_ == 9) {
					if (param_ == null || frame != frame_) {
						param_ = new int[MINEPARAM_END];
						param_[MINEPARAM_MINING] = 0;
						param_[MINEPARAM_STOCK]   = 0;
					}
				}
				if (model.id_ == 127 && param_ == null) {
					param_ = new int[1];
				}
				if (model.id_ == 128 && param_ == null) {
					param_ = new int[4];
				}
				if (model.type_ == 3 && param_ == null) {
					param_ = new int[1];
				}
				if (model.Check(32768) && param_ == null) {
					param_ = new int[1];
				}
			
				// 来店客数を計算する必要のあるチップなら、visitors_を定義
				if (model.Check(1048576)) {
					visitors_ = new int[12];
				}
			}
		}

		model_ = model;
		frame_ = frame;
		fukidashiNo_ = -1;
		drawFukidashiNo_ = -1;

		if (model_ != null) {
			// Counts every model or frame change that leaves a non-null model. The default name
			// uses the count, e.g. the third one gets "#3" outside Japanese.
			model_.buildCount_++;
			if (Check(1048576)) {
				if (Language.Japanese())
					name_ = "その" + model.buildCount_;
				else
					name_ = "#" + model.buildCount_;
			}
		}

		model = apdat_.ConvertRotateModel(model);

		apdat_.map_.UpdateBuildingList(this);

		// The offscreen cache is reset only outside save loading and while map updates are active.
		if (apdat_.map_.loading_ == false && apdat_.map_.update_) {
			apdat_.frmGame_.ResetOffscreen();
		}

	}

	public void SetFrame(int frame) {
		if (frame_ != frame) {
			if (Check(2)) {
				/* チップ描画キャッシュがフレームの違いから正確に認識出来ないため、チップ地面の上書きだけはキャッシュクリアを行う */
				apdat_.frmGame_.ResetOffscreen();
			}
		}
		// frame_ is assigned even when unchanged.
		frame_ = frame;
	}

	public void BuildEnd() 
	{
		BuildEnd(false);
	}
	
	/// <summary>
	/// skip is passed through to each covered chip's BuildEnd.
	/// </summary>
	public void BuildEnd(bool skip)
	{
		MapChip[][] mapchips = apdat_.map_.mapchips_;
		ChipModel model = model_;
		int mapchipx;
		int mapchipy;
		int width;
		int height;
		int xx;
		int yy;
		buildWait_   = 0;
		
		if (model == null)
			return;
			
		width  = model.GetWidthNum (frame_);
		height = model.GetHeightNum(frame_);

		for (yy = 0; yy < height; yy++) {
			for (xx = 0; xx < width; xx++) {
				// The footprint extends up and left from mapchip_, so the anchor is the
				// bottom-right chip; an empty cell gets map_.Build(0, ...).
				mapchipx = mapchip_.xi_ - xx;
				mapchipy = mapchip_.yi_ - yy;
				if (mapchips[mapchipy][mapchipx] == null) {
					apdat_.map_.Build(0, mapchipx, mapchipy, true);
				} else {
					mapchips[mapchipy][mapchipx].BuildEnd(skip);
				}
			}
		}

		if (model_.type_ == 3) {
			// A shop with no sale item picks the highest-priced item with state_ 3, falling back
			// to saleItems_[0]. Example: items 4 and 7 priced 50 and 80, both in state 3, select
			// 7.
			if (saleItem_ == -1) {
				int buyItem = model_.saleItems_[0];
				int max = int.MinValue;
				for (int i = 0; i < model_.saleItems_.Length; i++) {
					ItemData item = apdat_.itemData_[model_.saleItems_[i]];
					if (item.state_ == 3 && max < item.price_) {
						buyItem = item.id_;
						max = item.price_;
					}
				}
				saleItem_ = buyItem;
			}
		}
		// Resets the per-type param_ state that Update and Serialize rely on.
		if (model.type_ == 8) {
			SetFrame(0);
			param_[WOODPARAM_LOGGING] = 0;
			param_[WOODPARAM_STOCK] = 0;
			param_[WOODPARAM_FRAME] = 0;
		}
		if (model.type_ == 9) {
			param_[MINEPARAM_MINING] = 0;
			param_[MINEPARAM_STOCK] = 0;
			param_[MINEPARAM_FRAME] = 0;
		}
		if (model.id_ == 127) {
			param_[FIREPARAM_FRAME] = 0;
		}
		if (model.id_ == 128) {
			param_[1] = 0;
			param_[0] = 0;
			param_[2] = 0;
			param_[3] = 0;
		}

		// The building is queued for influence recalculation only outside save loading.
		if (apdat_.map_.loading_ == false) {
			/* 建設後のセーブデータ読み込みでなければ */
			if (invalidAroundInfluence_ == false) {
				/* 影響影響再計算キューにまだ登録されていなければ */
				apdat_.map_.invalidBuildings_.AddElement(this);
			}
			invalidAroundInfluence_ = true;
		}

		if (apdat_.map_.loading_ == false && apdat_.map_.update_) {
			apdat_.map_.ChangeMapChip();
		}

		apdat_.map_.UpdateBuildingList(this);
	}

	/// <summary>
	/// Order matters: humans are unlinked first, then chips and map tables, which still read
	/// model_, and Dispose, which nulls model_, runs last.
	/// </summary>
	public void DestructEnd() {
		MapChip[][]      mapchips     = apdat_.map_.mapchips_;
		ChipModel        model        = model_;

		if (human_ != null) {
			if (human_.house_ == this) {
				human_.house_ = null;
				// A resident in state 5 returns to state 0; a worker in state 2 is sent home.
				if (human_.state_ == 5) {
					human_.ChangeState(0);
				}
			}else if (human_.workshop_ == this) {
				human_.workshop_ = null;
				if (human_.state_ == 2) {
					human_.ReturnHome();
				}
			}
			human_ = null;
		}
		
		// Visitors in humans_[1] heading here lose their target, queue and script and go back to
		// state 0.
		for (int i = 0; i < apdat_.humans_[1].elementCount; i++) {
			Human h = (Human) apdat_.humans_[1].elementData[i];
			if (h.visit_ == this) {
				h.visit_ = null;
				h.ClearQueue();
				h.ClearScript();
				h.ChangeState(0);
			}
		}
		
		for (int i = 0; i < mapchips_.Length; i++) {
			for (int j = 0; j < mapchips_[i].Length; j++) {
				mapchips_[i][j].DestructEnd();
			}
		}
		// Nulls every slot after all chips have run DestructEnd.
		for (int i = 0; i < mapchips_.Length; i++) {
			for (int j = 0; j < mapchips_[i].Length; j++) {
				mapchips_[i][j] = null;
			}
		}
		mapchips_ = null;
		mapchip_  = null;
		apdat_.map_.buildings_.RemoveElement(this);
		apdat_.map_.updateBuildings_.RemoveElement(this);
		if (apdat_.map_.loading_ == false) {
			// Table removal is skipped while loading, and type_ -1 models are not in
			// modelTypeTable_.
			apdat_.map_.modelTable_[model_.id_].RemoveElement(this);
			if (model_.type_ != -1) {
				apdat_.map_.modelTypeTable_[model_.type_].RemoveElement(this);
			}
			
			/* 建物に対する参照が消えたのでチップ情報キャッシュを削除する */
			apdat_.map_.ClearCache();
		}

		if (apdat_.map_.loading_ == false && apdat_.map_.update_) {
			apdat_.map_.ChangeMapChip();
		}
		
		Dispose();
	}

	public int GetUpkeep() {
		return model_.upkeep_;
	}

	public int GetDestructCost() {
		return model_.removal_;
	}

	public bool Check(int flag) {
		// model_ must be non-null; any bit of flag set in model_.flag_ gives true.
		return ((model_.flag_& flag) != 0) ? true : false;
	}

	public bool IsConstructing() {
		return buildWait_ > 0;
	}

	/// <summary>
	/// Record layout: short model id, byte frame, two shorts of wait, optional product index and
	/// time, optional sale index, name, optional profits and 12 visitor shorts, origin x and y,
	/// human reference, per-type params, stock. Deserialize reads it in this exact order.
	/// </summary>
	public void Serialize(OutputStream os) {
		short id = -1;
		if (model_ != null) {
			id = (short) model_.id_;
		}
		StreamUtil.WriteShort(os, id);
		StreamUtil.WriteByte(os, (sbyte) frame_);
		StreamUtil.WriteShort(os, (short) buildWait_);
		StreamUtil.WriteShort(os, (short) buildMaxWait_);
		if (model_ != null && model_.productItems_.Length > 0) {
			// Items are stored as their index within the model's lists, not as item ids;
			// Deserialize maps a stored -1 back to no item.
			StreamUtil.WriteByte(os, (sbyte) AppData.Search(model_.productItems_,
					productItem_));
			StreamUtil.WriteShort(os, (short) productTime_);
		}
		if (model_ != null && model_.saleItems_.Length > 0) {
			StreamUtil.WriteByte(os, (sbyte) AppData.Search(model_.saleItems_,
					saleItem_));
		}
		StreamUtil.WriteString(os, name_ != null ? name_ : "");

		// 来店客数を計算する必要のあるチップなら
		if (model_ != null && model_.Check(1048576)) {
			/* 先月、今月の収益をセーブするように */
			StreamUtil.WriteInt(os, lastMonthProfit_);
			StreamUtil.WriteInt(os, thisMonthProfit_);
			for (int i = 0; i < visitors_.Length; i++) {
				StreamUtil.WriteShort(os, (short) visitors_[i]);
			}
		}

		// Deserialize treats these coordinates as the top-left origin of the footprint grid.
		StreamUtil.WriteShort(os, (short) mapchips_[0][0].xi_);
		StreamUtil.WriteShort(os, (short) mapchips_[0][0].yi_);
		// A human not found in allHumans_ whose character state_ is 3 is written as -2 followed by
		// its characterIndex_; any other human_ is written as its allHumans_ index.
		if (human_ != null && apdat_.allHumans_.IndexOf(human_) == -1 && 
			human_.GetCharacter().state_== 3) {
			StreamUtil.WriteShort(os, (short) -2);
			StreamUtil.WriteShort(os, (short) human_.characterIndex_);
		}else {
			StreamUtil.WriteShort(os, (short) apdat_.allHumans_.IndexOf(human_));
		}
		if (model_.type_ == 8) {
			StreamUtil.WriteInt(os, param_[WOODPARAM_LOGGING]);
			StreamUtil.WriteByte(os, (sbyte)param_[WOODPARAM_STOCK]);
			StreamUtil.WriteByte(os, (sbyte)param_[WOODPARAM_FRAME]);
		}
		if (model_.type_ == 9) {
			StreamUtil.WriteInt(os, param_[MINEPARAM_MINING]);
			StreamUtil.WriteByte(os, (sbyte)param_[MINEPARAM_STOCK]);
			StreamUtil.WriteByte(os, (sbyte)param_[MINEPARAM_FRAME]);
		}
		if (model_.id_ == 127) {
			StreamUtil.WriteInt(os, param_[FIREPARAM_FRAME]);
		}
		if (model_.id_ == 128) {
			StreamUtil.WriteInt(os, param_[0]);
			StreamUtil.WriteByte(os, (sbyte) param_[1]);
			StreamUtil.WriteByte(os, (sbyte) param_[2]);
			StreamUtil.WriteInt(os, param_[3]);
		}
		if (model_.type_ == 3) {
			StreamUtil.WriteInt(os, param_[0]);
		}
		if (model_.Check(32768)) {
			StreamUtil.WriteInt(os, param_[0]);
		}
		// Writes a count byte, then (short item, byte count) pairs for positive entries only;
		// AddStock's clamp to 99 keeps counts within a byte.
		if (CheckStockEnable()) {
			Vector vec = new Vector();
			for (int i = 0; i < stock_.Length; i++) {
				if (stock_[i] > 0) {
					vec.AddElement(new int[] { i, stock_[i] });
				}
			}
			StreamUtil.WriteByte(os, (sbyte) vec.Size());
			for (int i = 0; i < vec.Size(); i++) {
				int[] entry = (int[]) vec.ElementAt(i);
				StreamUtil.WriteShort(os, (short) entry[0]);
				StreamUtil.WriteByte(os, (sbyte) entry[1]);
			}
		}
	}

	public void Deserialize(InputStream @is, Vector buf) {
		short id = (short) StreamUtil.ReadShort(@is);
		frame_ = StreamUtil.ReadByte(@is);
		// SetModelId runs before the remaining reads so that stock_ and the model-dependent
		// branches below match the stored model.
		SetModelId(id, frame_);
		buildWait_ = StreamUtil.ReadShort(@is);
		buildMaxWait_ = StreamUtil.ReadShort(@is);
		if (model_ != null && model_.productItems_.Length > 0) {
			productItem_ = StreamUtil.ReadByte(@is);
			productTime_ = StreamUtil.ReadShort(@is);
			if (productItem_ != -1) {
				productItem_ = model_.productItems_[productItem_];
			}
		}
		if (model_ != null && model_.saleItems_.Length > 0) {
			saleItem_ = StreamUtil.ReadByte(@is);
			if (saleItem_ != -1) {
				saleItem_ = model_.saleItems_[saleItem_];
			}
		}
		name_ = StreamUtil.ReadString(@is);
		// Normalises any zero-length name read from the stream to "".
		if (java.lang.StringEx.Length(name_) == 0) {
			name_ = "";
		}
		// 来店客数を計算する必要のあるチップなら
		if (model_ != null && model_.Check(1048576)) {
			lastMonthProfit_ = StreamUtil.ReadInt(@is);
			thisMonthProfit_ = StreamUtil.ReadInt(@is);
			visitors_ = new int[12];
			for (int i = 0; i < visitors_.Length; i++) {
				visitors_[i] = StreamUtil.ReadShort(@is);
			}
		}

		int xi = StreamUtil.ReadShort(@is);
		int yi = StreamUtil.ReadShort(@is);
		int width = model_.GetWidthNum(frame_);
		int height = model_.GetHeightNum(frame_);
		// Example: a 3-wide, 2-high footprint at origin (10,5) covers x 10-12 and y 5-6, and each
		// chip's building_ points here; mapchip_ becomes (12,6).
		mapchips_ = JTool.MakeArray<MapChip[][]>(new int[] { height, width });
		for (int i = 0; i < height; i++) {
			for (int j = 0; j < width; j++) {
				mapchips_[i][j] = apdat_.map_.mapchips_[yi + i][xi + j];
				mapchips_[i][j].building_ = this;
			}
		}
		mapchip_ = mapchips_[mapchips_.Length - 1][mapchips_[0].Length - 1];
		
		// Human resolution is deferred: buf receives an empty array for -1, {-2, characterIndex}
		// or {index}. DeserializeFinal consumes entries from the front, so buildings must be
		// finalised in the order they were deserialized.
		int hi = StreamUtil.ReadShort(@is);
		if (hi == -1) {
			buf.AddElement(new int[0]);
		}else if (hi == -2) {
			buf.AddElement(new int[] {-2, StreamUtil.ReadShort(@is)});
		} else {
			buf.AddElement(new int[] { hi });
		}
		if (model_.type_ == 8) {
			param_ = new int[WOODPARAM_END];
			param_[WOODPARAM_LOGGING] = StreamUtil.ReadInt(@is);
			param_[WOODPARAM_STOCK]   = StreamUtil.ReadByte(@is);
			param_[WOODPARAM_FRAME]   = StreamUtil.ReadByte(@is);
		}
		if (model_.type_ == 9) {
			param_ = new int[MINEPARAM_END];
			param_[MINEPARAM_MINING] = StreamUtil.ReadInt(@is);
			param_[MINEPARAM_STOCK]   = StreamUtil.ReadByte(@is);
			param_[MINEPARAM_FRAME]   = StreamUtil.ReadByte(@is);
		}
		if (model_.id_ == 127) {
			param_ = new int[1];
			param_[FIREPARAM_FRAME] = StreamUtil.ReadInt(@is);
		}
		if (model_.id_ == 128) {
			param_ = new int[4];
			param_[0] = StreamUtil.ReadInt(@is);
			param_[1] = StreamUtil.ReadByte(@is);
			param_[2] = StreamUtil.ReadByte(@is);
			param_[3] = StreamUtil.ReadInt(@is);
		}
		if (model_.type_ == 3) {
			param_ = new int[1];
			param_[0] = StreamUtil.ReadInt(@is);
		}
		if (model_.Check(32768)) {
			param_ = new int[1];
			param_[0] = StreamUtil.ReadInt(@is);
		}
		if (CheckStockEnable()) {
			int num = StreamUtil.ReadByte(@is);
			for (int i = 0; i < num; i++) {
				int item = StreamUtil.ReadShort(@is);
				int  flg = StreamUtil.ReadByte(@is);
				// Items absent from the record keep the zero values from SetModelId's allocation.
				stock_[item]     = flg;
			}
		}
		
		// UpdateGround runs on each chip after it is linked to this building.
		for (int i = 0; i < mapchips_.Length; i++) {
			for (int j = 0; j < mapchips_[i].Length; j++) {
				mapchips_[i][j].UpdateGround();
			}
		}
	}
	
	public void DeserializeFinal(Vector buf) {
		int[] values = (int[]) buf.FirstElement();
		if (values.Length > 0 && values[0] != -1) {
			// A -2 entry gets a fresh Human(0, characterIndex) in state 1; any other index is
			// taken directly from allHumans_.
			if (values[0] == -2) {
				human_ = new Human(0, values[1]);
				human_.state_ = 1;
			} else {
				human_ = (Human) apdat_.allHumans_.elementData[values[0]];
			}
		} else {
			human_ = null;
		}
		// Removes the entry just consumed so the next building reads the next one.
		buf.RemoveElementAt(0);
	}

	public bririlin.unity.ui.ResourceManager GetResource() {
		ChipModel chip = model_;
		// Returns resChip_[0] for every building.
		bririlin.unity.ui.ResourceManager chipResource = apdat_.resChip_[0];
		return chipResource;
	}

	public bool CheckEnable() {
		return !IsConstructing();
	}

	private int[] GetAroundRect(int range) {
		return GetAroundRect(model_, mapchip_.xi_, mapchip_.yi_, frame_, range);
	}

	/**
	 * 影響を与える範囲を取得する
	 */
	public static int[] GetAroundRect(ChipModel model, int x, int y, int frame,
			int range) {
		if (apdat_ == null) {
			apdat_     = AppData.GetInstance();
			chipModels_= apdat_.chipModels_;
		}
		MapChip[][] mapchips = apdat_.map_.mapchips_;

		int width  = model.GetWidthNum (frame);
		int height = model.GetHeightNum(frame);
		int minX = x - (width  - 1);
		int minY = y - (height - 1);
		if (minX != -1) {
			minX--;
			minY--;
			width  += 2;
			height += 2;
		}
		range--;
		getAroundRect_tmp[0] = minX - range;
		getAroundRect_tmp[1] = minY - range;
		getAroundRect_tmp[2] = width  + range * 2;
		getAroundRect_tmp[3] = height + range * 2;
		return getAroundRect_tmp;
	}
	
	public void SetFukidashi(int id, int time) {
		SetFukidashi(id, time, false);
	}

	/// <summary>
	/// Expired slots are emptied first; the chosen slot is replaced only when
	/// CheckFukidashiPriority accepts the new id, which also restarts its timer.
	/// </summary>
	public void SetFukidashi(int id, int time, bool draw) {
		
		if (drawFukidashiTime_ >= drawFukidashiTimeMax_) {
			drawFukidashiNo_ = -1;
		}
		if (fukidashiTime_ >= fukidashiTimeMax_) {
			fukidashiNo_ = -1;
		}
		if (draw) {
			if (apdat_.CheckFukidashiPriority(id, drawFukidashiNo_)) {
				drawFukidashiNo_ = id;
				drawFukidashiTimeMax_ = time;
				drawFukidashiTime_ = 0;
			}
		}else {
			if (apdat_.CheckFukidashiPriority(id, fukidashiNo_)) {
				fukidashiNo_ = id;
				fukidashiTimeMax_ = time;
				fukidashiTime_ = 0;
			}
		}
		apdat_.map_.UpdateBuildingList(this);
	}

	public int GetHeight() {
		// A building under construction reports height 0.
		if (IsConstructing()) {
			return 0;
		} else {
			return model_.height_;
		}
	}

	/**
	 * 影響を与える範囲内にあるチップの個数を
	 * チップテーブルにして返す
	 */
	public int[] GetAroundChips() {
		return GetAroundChips(1, false);
	}

	public int[] GetAroundChips(int range) {
		return GetAroundChips(range, false);
	}

	/**
	 * 影響を与える範囲内にあるチップの個数をチップテーブルにして返す
	 */
	public int[] GetAroundChips(int range, bool excludeDouble) {
		MapChip[][] mapchips = apdat_.map_.mapchips_;
		if (getAroundChips_tmp == null) {
			getAroundChips_tmp   = new int[apdat_.chipModels_.Length];
		}
		for (int i = 0; i < getAroundChips_tmp.Length; i++) {
			getAroundChips_tmp[i] = 0;
		}
		
		if (getAroundChips_check == null) {
			getAroundChips_check = JTool.MakeArray<bool[][]>(new int[] { 100, 100 });
		}
		for (int i = 0; i < mapchips.Length; i++) {
			for (int j = 0; j < mapchips[i].Length; j++) {
				getAroundChips_check[i][j] = false;
			}
		}
		
		int[] rect = GetAroundRect(range);
		Vector v = (excludeDouble == false) ? null : new Vector();
		for (int i = 0; i < rect[3]; i++) {
			for (int j = 0; j < rect[2]; j++) {
				// Skips the inner block of the rect; for ranges 1 and 2 that block is exactly the
				// building's own footprint.
				if (range/2 < i && i < rect[3]-range &&
					range/2 < j && j < rect[2]-range) {
					continue;
				}
				
				int xi = rect[0] + j;
				int yi = rect[1] + i;
				
				if (apdat_.map_.CheckLot(xi, yi) == false) {
					continue;
				}
				
				if (mapchips[yi][xi] == null || 
					mapchips[yi][xi].IsConstructing()) {
					continue;
				}
				
				// The check grid keeps a tile from being counted twice within one call.
				if (getAroundChips_check[yi][xi] == true) {
					continue;// このチップIDはすでに調べたので省略
				}
				getAroundChips_check[yi][xi] = true;

				MapChip chipTmp = mapchips[yi][xi];
				ChipModel cTmp = chipTmp.GetModel();
				if (cTmp != null) {
					bool flag = true;
					Building buildingTmp = chipTmp.GetBuilding();
					// With excludeDouble, a building covering several ring tiles counts once,
					// tracked in v.
					if (excludeDouble == true && buildingTmp != null) {
						if (v.IndexOf(buildingTmp) != -1) {
							flag = false;
						} else {
							v.AddElement(buildingTmp);
						}
					}
					if (flag == true) {
						getAroundChips_tmp[cTmp.id_]++;
					}
				}
				
				/* 配置している地形の影響も受けさせる */
				Building placedBuilding = chipTmp.GetBuilding();
				// When the chip's model differs from the building's model, the building's model is
				// also counted.
				if (placedBuilding != null && placedBuilding.model_ != cTmp) {
					bool flag = true;
					if (excludeDouble == true) {
						if (v.IndexOf(placedBuilding) != -1) {
							flag = false;
						} else {
							v.AddElement(placedBuilding);
						}
					}
					if (flag == true) {
						getAroundChips_tmp[placedBuilding.model_.id_]++;
					}
				}

				// どの建物にも属していない場合、地面の効果を受けさせる
				if (chipTmp.CheckSpace() & (chipTmp.groundModel_ != -1)) {
						getAroundChips_tmp[chipTmp.groundModel_]++;
				}
			}
		}
		return getAroundChips_tmp;
	}

	/**
	 * 影響力の減衰の度合いを行列で返す
	 * @param x 左から何マス目か
	 * @param y 上から何マス目か
	 * @param w チップの全幅
	 * @param h チップの全高さ
	 * @return 減衰の度合い、大きいほど影響力は小さい
	 */
	public static int GetAttractionEffectPower(int x, int y, int w, int h) {
		if (y == 0 || y == h - 1) {
			if (x == 0 || x == w - 1) {
				return 4;// 角
			}
			if (x == 1 || x == w - 2) {
				return 3;
			}
			return 2;// 最上段、最下段
		}

		if (x == 0 || x == w - 1) {
			if (y == 1 || y == h - 2) {
				return 3;
			}
			return 2;// 両端
		}
		
		if (y == 1 || y == h - 2) {
			if (x == 1 || x == w - 2) {
				return 1;
			}
			return 0;
		}
		
		// 左から二列目か、右端から二列目
		if (x == 1 || x == w - 2) {
			return 0;// 中
		}
		
		return 0;
	}

	/**
	 * 周りの建物を調べ、効果値を更新する。影響を受けさせる式
	 */
	public void UpdateAroundInfluence(bool show) 
	{
		// Removes itself from the queue and recomputes only while still in map_.buildings_.
		invalidAroundInfluence_ = false;
		if (apdat_.map_ == null) {
			return;
		}
		apdat_.map_.invalidBuildings_.RemoveElement(this);
		if (apdat_.map_.buildings_.IndexOf(this) != -1) {
			UpdateEffectValue(show);
		}
	}

	/**
	 * リソース管理停止
	 */
	public void Dispose() {
		// Afterwards, any method that reads model_ throws.
		model_ = null;
		mapchip_ = null;
		stock_ = null;
		if (mapchips_ != null) {
			for (int i = 0; i < mapchips_.Length; i++) {
				for (int j = 0; j < mapchips_[i].Length; j++) {
					mapchips_[i][j] = null;
				}
				mapchips_[i] = null;
			}
			mapchips_ = null;
		}
		human_ = null;
	}

	/**
	 * 名前を取得する
	 */
	public string GetName() {
		string name = name_;
		if (isNameChange_ == false) {
			name = model_.name_;
		}
		return name;
	}

	/**
	 * 状態を更新する必要があるかどうか
	 */
	public bool IsUpdatePossible() {
		// 建設中
		if (buildWait_ > 0)
			return true;
		// 噴き出し
		if (fukidashiNo_ != -1 || drawFukidashiNo_ != -1)
			return true;
		if (mapchip_ == null || model_ == null) {
			// 建物が無い
			return false;
		}
		if (model_.id_ == 127 || model_.id_ == 128) {
			return true;
		}
		// 建物だが稼動しない
		return false;
	}

	public int GetWidthNum() {
		return model_.GetWidthNum(frame_);
	}

	public int GetHeightNum() {
		return model_.GetHeightNum(frame_);
	}

	public int GetRotateDirect() {
		return model_.GetRotateDirect(frame_);
	}

	/**
	 * 解体できるかどうかを返す
	 */
	public bool CheckDestruction() {
		return model_.CheckDestruction();
	}

	/**
	 * 材料や生産物などの場合、在庫数を返す 
	 * タイプによる使用プロパティの説明
	 * 	type_ 2 : ストックの合計値
	 *  type_ 3 : ショップで売る商品の在庫数
	 *  type_ 5 : ストックの合計値
	 */
	public int GetStockTotal() {
		// Types 2 and 5 sum all items, type 3 counts its sale item, and other types count their
		// product item.
		if (CheckStockEnable() == false)
			return 0;
		int total = 0;
		if (model_.type_ == 2) {
			total = AppData.Sum(stock_);
		} else if (model_.type_ == 3) {
			if (saleItem_ != -1)
				total = stock_[saleItem_];
		}else if (model_.type_ == 5) {
			total = AppData.Sum(stock_);
		} else {
			if (GetProductItem() != -1)
				total = stock_[GetProductItem()];
		}
		return total;
	}

	public int GetStockMax() {
		return model_ != null ? model_.capacity_ : 0;
	}

	/**
	 * 材料や生産物などの場合、在庫の空き容量を返す
	 */
	public int GetStockSpace() {
		// Floored at 0.
		return AppData.ClampMin(GetStockMax() - GetStockTotal(), 0);
	}

	public int GetProductTimeMax() {
		return GetProductTimeMax(GetProductItem());
	}

	public int GetProductTimeMax(int item) {
		if (item == -1 || model_ == null)
			return 0;
		ItemData idata = apdat_.itemData_[item];
		return idata.productTime_;
	}

	public void AddStock(int item, int num) {
		// Example: 95 plus 10 is clamped to 99. Models 103 and 104 ease their frame from 1 to the
		// max frame by fill level, and use frame 0 when empty.
		stock_[item] = AppData.Clamp(stock_[item] + num, 0, 99);
		
		if (model_.id_ == 103 || model_.id_ == 104) {
			int frame = 0;
			// seb_ encodes a resource and a sprite: 2005 selects resChip_[2].seb[5].
			int maxFrame = apdat_.resChip_[model_.seb_ / 1000].seb[model_.seb_ % 1000].GetMaxFrame() - 1;
			int stock = GetStockTotal();
			if (stock > 0) {
				frame = bririlin.unity.graph.Graph.Easing(1, maxFrame, GetStockMax(), GetStockTotal(), 0);
			}
			if (frame_ != frame) {
				SetFrame(frame);
			}
		}
	}

	public void SubStock(int item, int num) {
		AddStock(item, -num);
	}

	public bool CheckStockEnable() {
		return CheckStockEnable(model_);
	}
	
	public bool CheckStockEnable(ChipModel model) {
		// A model supports stock only when its capacity_ is positive.
		return model != null && model.capacity_ > 0;
	}

	public int GetCharge() {
		// 0 when no model or no sale item.
		if (model_ == null || saleItem_ == -1)
			return 0;
		int charge = apdat_.itemData_[saleItem_].price_;
		return charge;
	}

	/**
	 * その建物の一定範囲内にある工房の建物を得る
	 * 配列にして返す。配列の要素は、[]{建物, 距離} という配列になっている。
	 * 距離はマスの距離に直したときの値
	 */
	public object[][] GetAroundWorkshop() {
		// Includes workshops (flag 32768) that are not under construction and reachable in a route
		// map built from the anchor with argument 10; distance is node.cost_/10, and the result is
		// cached until ClearAroundBuildingsCache.
		if (aroundWorkshop_ != null) {
			return aroundWorkshop_;
		}
		MapChip mapchip = mapchip_;

		RouteNode[][] routemap = apdat_.map_.GetRouteMapDFS(mapchip.xi_, mapchip.yi_, 10, null);

		Vector buildingv = new Vector();
		for (int i = 0; i < apdat_.map_.buildings_.Size(); i++) {
			Building building = (Building) apdat_.map_.buildings_.ElementAt(i);
			if (building.IsConstructing() || building.Check(32768) == false) {
				continue;
			}
			MapChip mapchipLowest = apdat_.GetLowestMapChip(routemap, building.mapchip_.xi_, building.mapchip_.yi_);
			if (mapchipLowest == null){
				continue;
			}
			RouteNode node = apdat_.GetNearNeighborNode(routemap, mapchipLowest.xi_, mapchipLowest.yi_, 0);
			if (node == null) {
				continue;
			}
			int cost = node.cost_ / 10;
			buildingv.AddElement(new object[] { building, new java.lang.JInteger(cost) });
		}
		aroundWorkshop_ = new object[buildingv.Size()][];
		for (int i = 0; i < aroundWorkshop_.Length; i++) {
			aroundWorkshop_[i] = (object[]) buildingv.ElementAt(i);
		}
		return aroundWorkshop_;
	}

	/**
	 * その建物の一定範囲内にある、どこかと道で繋がっている建ってる建物を得る
	 */
	public object[][] GetAroundBuildings() {
		// Uses route argument 21 and requires a territory with state_ 2; type_ 8 buildings are
		// included even while under construction.
		if (aroundBuildings_ != null) {
			return aroundBuildings_;
		}
		MapChip mapchip = mapchip_;

		RouteNode[][] routemap = apdat_.map_.GetRouteMapDFS(mapchip.xi_, mapchip.yi_, 21, null);

		Vector buildingv = new Vector();
		for (int i = 0; i < apdat_.map_.buildings_.Size(); i++) {
			Building building = (Building) apdat_.map_.buildings_.ElementAt(i);
			if (building.model_.type_ != 8 && building.IsConstructing()) {
				continue;
			}
			if (building.mapchip_.territory_ == -1 || apdat_.territoryData_[building.mapchip_.territory_].state_ != 2) {
				continue;
			}
			MapChip mapchipLowest = apdat_.GetLowestMapChip(routemap, building.mapchip_.xi_, building.mapchip_.yi_);
			if (mapchipLowest == null){
				continue;
			}
			RouteNode node = apdat_.GetNearNeighborNode(routemap, mapchipLowest.xi_, mapchipLowest.yi_, 0);
			if (node == null) {
				continue;
			}
			int cost = node.cost_ / 10;
			buildingv.AddElement(new object[] { building, new java.lang.JInteger(cost) });
		}
		aroundBuildings_ = new object[buildingv.Size()][];
		for (int i = 0; i < aroundBuildings_.Length; i++) {
			aroundBuildings_[i] = (object[]) buildingv.ElementAt(i);
		}
		return aroundBuildings_;
	}

	/**
	 * 生産施設の場合、製作中のアイテム
	 */
	public int GetProductItem() {
		// Type_ 5 always produces its first product item.
		if (model_.type_ == 5) {
			return model_.productItems_[0];
		} else {
			return productItem_;
		}
	}

	/**
	 * 工房で作りたいアイテムを選択する
	 * 
	 * @param item
	 */
	public void SetProductItem(int item) {
		// Only type_ 6 stores the item, but any call restarts the production timer.
		if (model_.type_ == 6) {
			productItem_ = item;
		}
		productTime_ = 0;
	}

	/**
	 * 施設のスペックを返す
	 * 
	 * @param spec
	 * @return
	 */
	public int GetSpec(int spec) {
		// Spec 0 is the type and spec 1 the value plus additinalValue_; any other spec returns 0.
		if (spec == 0) {
			return model_.GetSpec(spec);
		} else if (spec == 1) {
			return model_.GetSpec(spec) + additinalValue_;
		} else {
			return 0;
		}
	}

	/**
	 * 施設の生産比率を返す
	 */
	public int GetProductSpeedRatio()
	{
		return GetProductSpeedRatio(0);
	}

	/**
	 * 施設の生産比率を返す
	 * @param work 労働度 労働 5～10
	 * @return
	 */
	public int GetProductSpeedRatio(int work) 
	{
		int specType = GetSpec(0);
		int specValue = GetSpec(1);
		
		// 生産施設でなければ
		if (specType != 1) {
			return 100;
		}
		
		// Example: work 50 gives (50-10)/2 = 20; with spec 10 the ratio is 300. Work 100 gives 45,
		// halved above 30 to 37. Results are floored at 50.
		if (work > 0) {
			work = AppData.ClampMin((work-10)/2, 0);
			
			if (work > 30) {
				work = 30 + (work - 30) / 2;
			}
			
			specValue += work;
		}

		int power = AppData.ClampMin(specValue * 100 / 10, 50);

		return power;
	}	
	
	/**
	 * 治療施設かどうかを確認し、回復度を返す
	 * @return 回復度
	 */
	public int GetHeal()
	{
		int specType = GetSpec(0);
		int specValue = GetSpec(1);
		
		// 治療施設でなければ
		if (specType != 0) {
			return 5;
		}
		
		// Example: spec value 7 gives 5 + 3 = 8.
		int heal = 5 + specValue / 2;
		
		return heal;
	}	

	/**
	 * 店舗かどうかを確認し、与える来客数減少値を返す
	 * @return 与える来店客数
	 */
	public int GetPurchaseNum(data.Character chara)
	{
		// Models with product items return capacity_*100; shop specs return 200 + value*2, capped
		// at 400 (value 50 gives 300).
		if (model_.productItems_.Length > 0) {
			return model_.capacity_ * 100;
		}
		
		int specType  = GetSpec(0);
		int specValue = GetSpec(1);
		
		// 购物场所以外
		if (specType != 2) {
			return 100;
		}
		
		int value = AppData.ClampMax(200 + specValue * 100 / 50, 400);
		
		return value;
	}	

	/**
	 * 店舗かどうかを確認し、雇った市民のスペックの影響の割合（求人発生分）を返す
	 */
	public int GetPurchaseRatio()
	{
		// Returns 100 for every building.
		return 100;
	}	
	
	/**
	 * 周りの建物を調べ、相性補正値を更新する
	 */
	public int UpdateEffectValue(bool show) 
	{
		MapChip[][] mapchips = apdat_.map_.mapchips_;
		ChipModel model = model_;
		int oldvalue = additinalValue_; // 以前の補正値
		additinalValue_ = 0;
		int range = AROUND_RANGE;
		// Returns 0 early, because additinalValue_ was already reset.
		if (buildWait_ > 0 || model_.type_ == 7 || 
			model.spec_[0] == -1) {// 作成中、部隊、魅力的でないチップ
			return additinalValue_;
		}

		int[] rect = this.GetAroundRect(range);
		for (int i = 0; i < rect[3]; i++) {
			for (int j = 0; j < rect[2]; j++) {
				if (range/2 < i && i < rect[3]-range &&
					range/2 < j && j < rect[2]-range) {
					continue;
				}
				
				int xi = rect[0] + j;
				int yi = rect[1] + i;
				
				if (apdat_.map_.CheckLot(xi, yi) == false) {
					continue;
				}
				
				if (mapchips[yi][xi] == null || 
					mapchips[yi][xi].IsConstructing()) {
					continue;
				}
				
				MapChip mapchip = mapchips[yi][xi];
				ChipModel chip = mapchip.GetModel();
				int effectValue = 0;
				if (chip != null) {
					effectValue = chip.GetAroundEffect(model_.id_);
				}
				if (effectValue > 0) {
					// 影響力の減衰
					int power = GetAttractionEffectPower(j, i, rect[2], rect[3]);
					
					if (power == 0) {
						effectValue /= 1; // 最も中央
					}else if (power == 1) {
						effectValue /= 2;
					}else if (power == 2) {
						effectValue /= 4;
					}else if (power == 3) {
						effectValue /= 8;
					}else if (power == 4) {
						effectValue /= 10; // 包囲の隅の部分
					}
					additinalValue_ += effectValue;
				}
			}
		}

		// Compares effective spec values floored at 0; the fukidashi id is 9, 11 or 13 for spec
		// types 0, 1 and 2, plus 1 when the value fell, shown for 25 ticks.
		int oldvalue2 = AppData.ClampMin(model.spec_[1] + oldvalue, 0);
		int newvalue  = AppData.ClampMin(model.spec_[1] + additinalValue_, 0);

		if (show && oldvalue2 != newvalue) {
			int type = model.spec_[0];
			int item = 0;
			if (type == 0)
				item = 9;
			if (type == 1)
				item = 11;
			if (type == 2)
				item = 13;

			if (oldvalue2 > newvalue) {
				item += 1;
			}
			SetFukidashi(item, 25, true);// 表示
		}

		return additinalValue_;
	}
	
	
	/**
	 * 周りの建物から受ける相性補正値を、位置ごとの一覧にして返す
	 */
	public Vector GetEffectValueList() 
	{
		MapChip[][] mapchips = apdat_.map_.mapchips_;
		ChipModel model = model_;
		int range = AROUND_RANGE;
		if (buildWait_ > 0 || model_.type_ == 7 || 
			model.spec_[0] == -1) {// 作成中、部隊、魅力的でないチップ
			return null;
		}

		Vector v = new Vector();
		
		int[] rect = this.GetAroundRect(range);
		for (int i = 0; i < rect[3]; i++) {
			for (int j = 0; j < rect[2]; j++) {
				if (range/2 < i && i < rect[3]-range &&
					range/2 < j && j < rect[2]-range) {
					continue;
				}
				
				int xi = rect[0] + j;
				int yi = rect[1] + i;
				
				if (apdat_.map_.CheckLot(xi, yi) == false) {
					continue;
				}
				
				if (mapchips[yi][xi] == null || 
					mapchips[yi][xi].IsConstructing()) {
					continue;
				}
				
				MapChip mapchip = mapchips[yi][xi];
				ChipModel chip = mapchip.GetModel();
				int effectValue = 0;
				if (chip != null) {
					effectValue = chip.GetAroundEffect(model_.id_);
				}
				if (effectValue > 0) {
					// 影響力の減衰
					int power = GetAttractionEffectPower(j, i, rect[2], rect[3]);
					
					if (power == 0) {
						effectValue /= 1; // 最も中央
					}else if (power == 1) {
						effectValue /= 2;
					}else if (power == 2) {
						effectValue /= 4;
					}else if (power == 3) {
						effectValue /= 8;
					}else if (power == 4) {
						effectValue /= 10; // 包囲の隅の部分
					}
					
					if (effectValue != 0) {
						v.AddElement(new int[] { mapchip.xi_, mapchip.yi_, effectValue});
					}
				}
			}
		}

		return v;
	}

	/**
	 * チップが設置されてる土地の管理コードを返す
	 * @return 配置されてない場合はnullを返す
	 */
	public TerritoryData GetTerritoryData() {
		// null when unplaced.
		if (mapchip_ == null) {
			return null;
		}
		return mapchip_.GetTerritoryData();
	}
	
	/**
	 * この建物のaroundBuildingsのキャッシュを消す
	 */
	public void ClearAroundBuildingsCache() {
		aroundWorkshop_ = null;
		aroundBuildings_ = null;
	}
	
	public int GetVisitorNum() {
		// visitors_ exists only for flag 1048576 models.
		int n = 0;
		for (int i = 0; i < visitors_.Length; i++) {
			n = n + visitors_[i];
		}
		return n;
	}
}
}
