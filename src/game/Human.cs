/*
 * Simulates one person on the map, a villager, a traveler or another type, as a per-call state
 * machine driven by a list of int[] commands. Update runs Script, which executes commands from the
 * front of script_ until one needs more calls, then applies the velocity Move set, turns the
 * facing and drains stamina. Control acts only when script_ is empty and, per state_, trades,
 * produces, logs, mines, rests or calls Action to pick a new goal. Goals become SetQueue calls,
 * which queue route commands from MoveStart plus a SCR_QUEUE command; at the head of its line
 * ArriveQueue appends the work for that destination. Instances share the static AppData and Canvas
 * singletons, static scratch arrays, and the human_, stock_ and param_ fields of Building objects.
 * Deserialize must be followed by DeserializeFinal once the map's buildings are loaded, because
 * buildings are saved as list indices.
 */
namespace game {
	using System;
	using java.io;
	using java.lang;
	using java.util;
	using bririlin.unity.m3d4.util3d;
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using bririlin.unity.graph;
	using bririlin.unity.math;
	using bririlin.common.cfg;
	using data;
	using main;
	using form;

	/// <summary>
	/// 住人クラス。<br>
	/// 
	/// </summary>
	public class Human {
		/// <summary>
		/// 種類(村人)
		/// </summary>
		public const int TYPE_VILLAGER = 0;
		/// <summary>
		/// 種類(旅人)
		/// </summary>
		public const int TYPE_TRAVELER = 1;
		/// <summary>
		/// 種類(動物)
		/// </summary>
		public const int TYPE_ANIMAL = 2;
		/// <summary>
		/// 種類(終端)
		/// </summary>
		public const int TYPE_END = 3;

		/// <summary>
		/// Bit values kept in flag_ and tested with Check or BitUtil. ReturnExit sets FLAG_EXIT.
		/// VillagerAction sets FLAG_HATCHET or FLAG_PICKAXE when it sends the human to a logging or
		/// mining building. SetWorkshop and the model 111/112 branches of Control clear them again.
		/// </summary>
		public const int FLAG_EXIT = 2;
		public const int FLAG_TRACE = 4;
		public const int FLAG_ENTER = 8;
		public const int FLAG_HATCHET = 16;
		public const int FLAG_PICKAXE = 32;

		/// <summary>
		/// 状態(普通)
		/// </summary>
		public const int STATE_NORMAL = 0;
		/// <summary>
		/// 状態(隠れている)
		/// </summary>
		public const int STATE_HIDE = 1;
		/// <summary>
		/// 状態(職場)
		/// </summary>
		public const int STATE_WORKSHOP = 2;
		/// <summary>
		/// 状態(休む)
		/// </summary>
		public const int STATE_IDLE = 3;
		/// <summary>
		/// 状態(削除済み)
		/// </summary>
		public const int STATE_REMOVED = 4;
		/// <summary>
		/// 状態(部屋)
		/// </summary>
		public const int STATE_HOME = 5;
		/// <summary>
		/// 状態(お客様)
		/// </summary>
		public const int STATE_VISIT = 6;
		/// <summary>
		/// 状態(伐採中)
		/// </summary>
		public const int STATE_LOGGING = 7;
		/// <summary>
		/// 状態(採掘中)
		/// </summary>
		public const int STATE_MINING = 8;
		/// <summary>
		/// ふきだしの高さ(ドット)
		/// </summary>
		public const int FUKIDASHI_HEIGHT = 2;

		/// <summary>
		/// 方向(上)
		/// </summary>
		public const int DIR_UP = 0;
		/// <summary>
		/// 方向(右)
		/// </summary>
		public const int DIR_RIGHT = 1;
		/// <summary>
		/// 方向(下)
		/// </summary>
		public const int DIR_DOWN = 2;
		/// <summary>
		/// 方向(左)
		/// </summary>
		public const int DIR_LEFT = 3;

		/// <summary>
		/// スクリプト(移動)
		/// </summary>
		public const int SCR_MOVE = 0;
		/// <summary>
		/// スクリプト(正方形移動)
		/// </summary>
		public const int SCR_MOVE_STEP = 1;
		/// <summary>
		/// スクリプト(ルートに沿って移動)
		/// </summary>
		public const int SCR_MOVE_ROUTE = 2;
		/// <summary>
		/// スクリプト(加速度移動)
		/// </summary>
		public const int SCR_MOVE_ACL = 3;
		/// <summary>
		/// スクリプト(回転)
		/// </summary>
		public const int SCR_ROTATE = 4;
		/// <summary>
		/// スクリプト(状態作成)
		/// </summary>
		public const int SCR_STATE = 5;
		/// <summary>
		/// スクリプト(削除)
		/// </summary>
		public const int SCR_REMOVE = 6;
		/// <summary>
		/// スクリプト(待ち)
		/// </summary>
		public const int SCR_WAIT = 7;
		/// <summary>
		/// スクリプト(アニメーション)
		/// </summary>
		public const int SCR_ANIMATION = 8;
		/// <summary>
		/// スクリプト(ふきだし)
		/// </summary>
		public const int SCR_FUKIDASHI = 9;
		/// <summary>
		/// スクリプト(採取)
		/// </summary>
		public const int SCR_PICK = 10;
		/// <summary>
		/// スクリプト(置く)
		/// </summary>
		public const int SCR_PUT = 11;
		/// <summary>
		/// スクリプト(列)
		/// </summary>
		public const int SCR_QUEUE = 12;
		/// <summary>
		/// スクリプト(戻る)
		/// </summary>
		public const int SCR_RETURN = 13;
		/// <summary>
		/// スクリプト(CharacterState)
		/// </summary>
		public const int SCR_CHARA_STATE = 14;
		/// <summary>
		/// スクリプト(Event)
		/// </summary>
		public const int SCR_EVENT = 15;
		/// <summary>
		/// スクリプト(Flag)
		/// </summary>
		public const int SCR_FLAG = 16;
		/// <summary>
		/// スクリプト(Flag ON)
		/// </summary>
		public const int SCR_FLAG_ON = 17;
		/// <summary>
		/// スクリプト(Flag OFF)
		/// </summary>
		public const int SCR_FLAG_OFF = 18;
		/// <summary>
		/// スクリプト(ClearQueue)
		/// </summary>
		public const int SCR_CLEAR_QUEUE = 19;
		/// <summary>
		/// スクリプト(Idle)
		/// </summary>
		public const int SCR_IDLE = 20;
		/// <summary>
		/// Further opcodes for the int[] commands in script_. Element 0 of every command is its
		/// opcode, and Script reads the other elements by position. SCR_HEAD holds the pose for [2]
		/// calls, SCR_APPEAR counts up in [1] to 27, and SCR_SCRIPT_BIND carries a whole nested
		/// script in elements 1 onward.
		/// </summary>
		public const int SCR_HEAD = 21;
		public const int SCR_CHOICE_PRODUCT = 22;
		public const int SCR_APPEAR = 23;
		public const int SCR_COME_EVENT = 24;
		public const int SCR_RETURN_HOME = 25;
		public const int SCR_SCRIPT_BIND = 26;
		/// <summary>
		/// 行先の種類 施設
		/// </summary>
		public const int QUEUETYPE_VISIT = 0;
		/// <summary>
		/// 行先の種類 工房
		/// </summary>
		public const int QUEUETYPE_WORKSHOP = 1;
		/// <summary>
		/// 行先の種類 倉庫採取
		/// </summary>
		public const int QUEUETYPE_PICK = 2;
		/// <summary>
		/// 行先の種類 建物 アイテム設置
		/// </summary>
		public const int QUEUETYPE_PUT = 3;
		/// <summary>
		/// 行先の種類 部屋に帰る
		/// </summary>
		public const int QUEUETYPE_HOME = 4;
		/// <summary>
		/// 行先の種類 伐採
		/// </summary>
		public const int QUEUETYPE_LOGGING = 5;
		/// <summary>
		/// 行先の種類 採掘
		/// </summary>
		public const int QUEUETYPE_MINING = 6;
		/// <summary>
		/// 基本の速度
		/// </summary>
		public const float BASE_SPEED = 2.23f;
		/// <summary>
		/// 基本の速度
		/// </summary>
		public const float DEFAULT_SPEED = 2.23f;
		/// <summary>
		/// 分岐のときの横へ４歩ずれる
		/// </summary>
		public const int SIDE_STEP = 4;
		/// <summary>
		/// 移動時の移動距離
		/// </summary>
		public const int MOVE_RANGE = 21;
		/// <summary>
		/// 移動時の移動距離
		/// </summary>
		public const int WORK_RANGE = 10;
		/// <summary>
		/// 体力減少(作業中)
		/// </summary>
		public const int STAMINA_WORK = -6;
		/// <summary>
		/// 体力減少(休憩中)
		/// </summary>
		public const int STAMINA_IDLE = -1;
		/// <summary>
		/// 体力減少(歩いている)
		/// </summary>
		public const int STAMINA_WALK = -2;
		/// <summary>
		/// 体力減少(坂道を歩いている)
		/// </summary>
		public const int STAMINA_SLOPE = -10;
		/// <summary>
		/// 購入数補正加算値
		/// </summary>
		public const int PURCHASENUM_BASE = 2;
		/// <summary>
		/// Carried goods, as rows of {item id, count}. Only the first pickItemNum_ rows are valid.
		/// Pick adds to an existing row or appends one, growing the array by one when it is full.
		/// Put shifts later rows down when a count reaches zero.
		/// </summary>
		public int[][] pickItem_ = new int[0][];
		/// <summary>
		/// Draw rows of ten ints, rebuilt by UpdatePaintInfo through AddPaintInfo; only the first
		/// paintNum_ rows are valid. The code uses [0] as a row kind, [2] as a depth key, [3] as a
		/// sprite set, [4] as a frame, and [5] and [6] as screen x and y. Row 0 holds the body,
		/// which GetBoundingRect and GetHeadTop2 read.
		/// </summary>
		public int[][] paintInfo_ = JTool.MakeArray<int[][]>(new int[] { 3, 10 });
		// ---------------------------------------------------
		// 変数
		// ---------------------------------------------------
		/// <summary>
		/// Appdat
		/// </summary>
		private static AppData apdat_;
		/// <summary>
		/// Canvas
		/// </summary>
		private static Canvas canvas_;
		/// <summary>
		/// Identifier taken from the counter in save_.ints[15] by _init(type, …); Serialize writes
		/// it as a full int.
		/// </summary>
		public int id_;
		public int characterIndex_;
		public int type_;
		/// <summary>
		/// World position in pixels. Update adds vx_/vy_ to it on each call, while drawX_/drawY_
		/// hold a smoothed, rounded copy made by RecordPosition.
		/// </summary>
		public float x_;
		public float y_;
		public int h_;
		/// <summary>
		/// Velocity for one call. Move writes it, Update applies it, turns the facing from it and
		/// then sets it back to zero, so a human moves only on calls where a move command ran.
		/// </summary>
		public float vx_;
		public float vy_;
		public int dir_;
		public int frame_;
		public int flag_;
		public int headDir_;
		/// <summary>
		/// Stamina in whole units, clamped to 0..GetPowerMax() by AddStamina. powerDecimal_ carries
		/// the remainder in hundredths, so a cost of -2 per walking call removes one unit every 50
		/// calls.
		/// </summary>
		public int power_;
		public int powerDecimal_;
		/// <summary>
		/// Call counter for a homeless villager, cycling 0..199. VillagerAction retries ReturnHome
		/// whenever it is a multiple of 20 and shows a balloon only at 40.
		/// </summary>
		public int searchHomeCount_;
		/// <summary>
		/// How many times in a row VillagerAction found nothing to make at the factory. ChangeState
		/// resets it, and above 1 the villager gives up the job.
		/// </summary>
		public int factoryIdleCount_;
		public int drawX_;
		public int drawY_;
		public int[] lastOnMapChip_;
		public Building workshop_;
		public Building visit_;
		public Building house_;
		public int pickItemNum_;
		public bool draw_;
		/// <summary>
		/// Traveler-only purchase counts, indexed by position in apdat_.salableChipModels_.
		/// _travelerAction skips any facility model whose count is nonzero.
		/// </summary>
		public int[] visitedChipCount_;
		/// <summary>
		/// Number of facilities this traveler has been sent to. _travelerAction turns it into a
		/// leaving threshold of 0, 30 or 100.
		/// </summary>
		public int towardFacilityCount_;
		public int state_;
		public int fukidashiTime_;
		public int fukidashiTimeMax_;
		public int fukidashiNo_;
		/// <summary>
		/// Pending commands, each an int[] headed by an SCR_ opcode; Script consumes them from
		/// index 0.
		/// </summary>
		public FastVector script_;
		/// <summary>
		/// Holds -1 outside Script, so AddCommand appends. During Script it holds the insert
		/// position, so commands added by a running command land right after it and ahead of older
		/// ones.
		/// </summary>
		private int insertScriptIndex_;
		/// <summary>
		/// Next slot to write in the positionList_ ring. positionListNum_ counts the filled slots,
		/// up to the ring's length.
		/// </summary>
		private int positionIndex_;
		private int positionListNum_;
		private float[][] positionList_;
		/// <summary>
		/// Target of the current line: the model id and chip cell as they were when SetQueue ran.
		/// SCR_QUEUE and ArriveQueue cancel if the chip later holds another model. All of these
		/// fields are -1 after ClearQueue.
		/// </summary>
		public int queueModelId_;
		public int queueType_;
		public int queueXi_;
		public int queueYi_;
		/// <summary>
		/// Side of the target chip the line forms on, taken from the nearest reached neighbor node.
		/// On arrival the human faces the opposite direction unless GetOrderPosition gives one.
		/// </summary>
		public int queueDirection_;
		/// <summary>
		/// Place in line, 0 at the head, and -1 until SCR_QUEUE first runs. Other travelers may
		/// lower it when people ahead of this human leave.
		/// </summary>
		public int queueIndex_;
		public int paintNum_;
		public int paintCalcOffsetX_;
		public int paintCalcOffsetY_;
		/// <summary>
		/// Head anchor in draw coordinates without the paint offset, set by UpdatePaintInfo.
		/// AddMoney and AddEffect place floating numbers above it.
		/// </summary>
		public int headCenterX_;
		public int headTopY_;
		/// <summary>
		/// Index into apdat_.map_.GetTypeMapChips(4) of the exit this traveler leaves through.
		/// </summary>
		public int exitGate_;
		/// <summary>
		/// Scratch shared by all instances: the per-item shortfall for a QUEUETYPE_PICK arrival,
		/// sized once to the item count.
		/// </summary>
		private static int[] lackMaterial_;
		/// <summary>
		/// Number of calls during which Visible reports false. ChangeState sets it to 7 when a
		/// human becomes visible while frmGame_.state_ is 0, and Update counts it down.
		/// </summary>
		public int hideCount_;
		public int buyItem_;
		public int buyNum_;
		/// <summary>
		/// Traveler purchases as {item, count, money}. Serialize writes the count as a byte and the
		/// money as a short.
		/// </summary>
		public Vector<int[]> buyLog_;
		/// <summary>
		/// Number of calls a villager resting at home waits between job searches. VillagerAction
		/// sets it to 10..19 after each search.
		/// </summary>
		public int jobSearchWait_;
		/// <summary>
		/// Static per-item scratch arrays, shared by all instances and by the static
		/// ChoiceProductItem. Each is allocated once and cleared before use, so calls that use them
		/// must not overlap.
		/// </summary>
		private static int[] productRatio_;
		private static int[] productStockRatio_;
		private static int[] choiceProductItem_AroundMaterial_;
		private static int[] choiceProductItem_buf;
		private static int[] facilityStock_;
		private float odx_;
		private float ody_;
		private float ovx_;
		private float ovy_;
		/// <summary>
		/// Building list indices read by Deserialize, or -1. DeserializeFinal turns them into
		/// visit_, workshop_ and house_.
		/// </summary>
		private int deserializeVisit_;
		private int deserializeWorkshop_;
		private int deserializeHouse_;
		/// <summary>
		/// Number of frames needed at 2.23 px per frame to cover sqrt(1125) ≈ 33.54 px, about
		/// 15.04.
		/// </summary>
		public float ONESTEP_MOVE_FRAMES = FastMath.Sqrt(1125f) / 2.23f;
		/// <summary>
		/// お客さんの初期化
		/// </summary>
		public Human(bool dummy) {
			// Leaves every field at its default and runs no initialization, whatever dummy is.
			// Deserialize can fill such an instance, but it relies on the static apdat_ having
			// been set by an earlier _init.
			if (dummy) {
				return;
			}
		}
		/// <summary>
		/// 作業員の初期化
		/// </summary>
		public Human() {
			// Caches the singletons and allocates buyLog_ only. The id, script_ and the position
			// ring come from the typed constructor or from Deserialize.
			_init();
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="type"> 種類 </param>
		/// <param name="charaIndex"> キャラクタインデックス </param>
		public Human(int type, int charaIndex) {
			_init(type, charaIndex); 
		}
		/// <summary>
		/// Template copied into the start of each draw row by AddPaintInfo. It has nine entries, so
		/// a row's tenth slot keeps whatever it held.
		/// </summary>
		private static int[] PAINT_INITIALIZE = new int[] { -1, -1, 0, -1, 0, 0, 0, 0, -1, };
		/// <summary>
		/// Static buffer returned by GetLocation. Every call overwrites it, so callers must copy
		/// the values before calling again.
		/// </summary>
		private static int[] getLocation_tmp = new int[2];
		/// <summary>
		/// Static weight scratch for ChoiceWorkshop, reallocated only when there are more
		/// candidates than it holds.
		/// </summary>
		private static int[] choiceWorkshop_ratio = null;
		private void _init() {
			// The static fields are assigned on every construction. lackMaterial_ is sized once to
			// the item count and then shared by every instance.
			apdat_       = AppData.GetInstance();
			canvas_      = Canvas.GetInstance();
			fukidashiNo_ = -1;
			insertScriptIndex_ = -1;
			buyLog_ = new Vector<int[]>();
			if(lackMaterial_ == null) {
				lackMaterial_ = new int[apdat_.itemData_.Length];
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="type"> 種類(TYPE_VILLAGGER,TYPE_TRAVELLER) </param>
		/// <param name="charaIndex"> キャラクタインデックス </param>
		private void _init(int type, int charaIndex) {
			_init();
			// The new id is the counter's current value. The loop then advances the counter until
			// it matches no id in allHumans_, so the saved counter is free for the next human. The
			// modulo wraps it: Int32.MaxValue − 1, plus 1, becomes 0.
			this.id_ = apdat_.save_.ints[15];
			while(true) {
				apdat_.save_.ints[15] = (apdat_.save_.ints[15] + 1) % Int32.MaxValue;
				bool ok = true;
				for(int i = 0; (i < apdat_.allHumans_.elementCount) && ok; i++) {
					Human ch = (Human)apdat_.allHumans_.elementData[i];
					if(ch.id_ == apdat_.save_.ints[15]) {
						ok = false;
					}
				}
				if(ok) {
					break;
				}
			}
			data.Character chara = apdat_.characters_[charaIndex];
			this.characterIndex_ = charaIndex;
			this.type_           = type;
			this.dir_            = DIR_DOWN;
			script_              = new FastVector();
			headDir_             = -1;
			// house_ is still null here, so GetPowerMax gives 20 and a new human starts with 20
			// stamina units.
			power_               = GetPowerMax();
			buyItem_             = -1;
			// Puts the queue fields at -1 so later code sees no active line. ChangeState then
			// resets frame_ and headDir_ while keeping the DOWN facing set above.
			ClearQueue();
			ChangeState(STATE_NORMAL);
			if(type == TYPE_TRAVELER) {
				// Only travelers get the per-model purchase counts. Villagers keep null here, and
				// the traveler-only paths of Control, _travelerAction and Serialize are the ones
				// that read it.
				visitedChipCount_ = new int[apdat_.salableChipModels_.Length];
			}
			// Allocates the two-entry smoothing ring and records the current, still default,
			// position. Callers set the real spot with SetPosition, which resets the ring.
			_setup();
		}
		/// <summary>
		/// 位置をセット
		/// </summary>
		/// <param name="x"> x座標 </param>
		/// <param name="y"> y座標 </param>
		/// <param name="dir"> 方向 </param>
		public void SetPosition(float x, float y, int dir) {
			// Teleports without interpolation. Resetting the ring count to 0 before RecordPosition
			// makes drawX_/drawY_ equal the rounded new position instead of an average with the
			// old one.
			this.x_       = x;
			this.y_       = y;
			this.dir_     = dir;
			positionIndex_ = 0;
			positionListNum_ = 0;
			RecordPosition();
		}
		/// <summary>
		/// 位置をセット
		/// </summary>
		/// <param name="pos"> pos[0]=x座標、pos[1]=y座標 </param>
		/// <param name="dir"> 方向 </param>
		public void SetPosition(int[] pos, int dir) {
			SetPosition(pos[0], pos[1], dir);
		}
		private void _setup() {
			// The ring has two entries, so drawX_/drawY_ average the current and the previous
			// recorded position.
			positionList_      = JTool.MakeArray<float[][]>(new int[] { 2, 2 });
			positionIndex_     = 0;
			positionListNum_   = 0;
			RecordPosition();
		}
		/// <summary>
		/// 座標を記録
		/// </summary>
		public void RecordPosition() {
			// Writes the position into the ring, then averages up to the last two entries, walking
			// backwards from the newest. Example: recording x 10 and then 11 gives an average of
			// 10.5.
			positionList_[positionIndex_][0] = this.x_;
			positionList_[positionIndex_][1] = this.y_;
			positionListNum_++;
			if(positionListNum_ > positionList_.Length) {
				positionListNum_ = positionList_.Length;
			}
			positionIndex_ = (positionIndex_ + 1) % positionList_.Length;

			float bx = 0;
			float by = 0;
			for(int i = 0;i < positionListNum_;i++) {
				bx += positionList_[(positionIndex_ + positionList_.Length - i - 1) % positionList_.Length][0];
				by += positionList_[(positionIndex_ + positionList_.Length - i - 1) % positionList_.Length][1];
			}
			if(positionListNum_ > 0) {
				bx /= positionListNum_;
				by /= positionListNum_;
			}
			// Large jumps are not smoothed. If the average differs from the real position by more
			// than 6 px in x or 3 px in y, that axis uses the real value. From 10 to 20 the
			// average 15 is kept; from 10 to 30 the average 20 is 10 away, so 30 is used.
			float MAX_DIV = 6;
			float bdx = bx - x_;
			if((bdx < -MAX_DIV) || (MAX_DIV < bdx)) {
				bx = x_;
			}
			float bdy = by - y_;
			if((bdy < -MAX_DIV / 2) || (MAX_DIV / 2 < bdy)) {
				by = y_;
			}
			// Rounds half away from zero. The int cast truncates toward zero, so a fractional part
			// of 0.5 or more steps up and one of -0.5 or less steps down: 10.5 becomes 11 and -2.5
			// becomes -3.
			bdx = bx - (int)bx;
			if(0.5f <= bdx) {
				bx ++;
			}
			if(bdx <= -0.5f) {
				bx --;
			}
			bdy = by - (int)by;
			if(0.5f <= bdy) {
				by ++;
			}
			if(bdy <= -0.5f) {
				by --;
			}
			drawX_ = (int)bx;
			drawY_ = (int)by;
		}
		/// <summary>
		/// 読み込んだスクリプトを処理
		/// </summary>
		/// <returns> Humanを残すときにはtrueを返す </returns>
		public bool Script() {
			// Runs commands from the head of script_ within one call. Commands that finish at once
			// remove themselves and 'continue' to the next. Commands that need more calls 'break'
			// out of the switch, and the break after the switch ends the loop, so the rest waits.
			// It returns false only for SCR_REMOVE.
			MapChip[][] mapchips = apdat_.map_.mapchips_;
			ChipModel model = null;
			while(script_.elementCount > 0) {
				// Each step sets insertion to index 1, right behind the running command. A handler
				// that expands itself through MoveStart or AddCommand and then removes index 0
				// leaves its new commands at the front, ahead of older ones.
				insertScriptIndex_ = 1;
				try {
					data.Character chara = null;
					int[] script = GetFirstScript();
					int type = script[0];
					switch(type) {
						// Layout {op, x, y, rapid, offset}. Expands into MOVE/MOVE_STEP commands
						// through MoveStart and drops itself, so the first leg starts in this same
						// call.
						case SCR_MOVE_ROUTE: {
								MoveStart(script[1], script[2], script[3], false, script[4]);
								script_.RemoveElementAt(0);
							}
							continue;
						// Layout {op, x, y, rapid}. Move sets this call's velocity and returns
						// true only within 0.5 px of the target, so the command stays until the
						// human arrives.
						case SCR_MOVE: {
								if(Move(script[1], script[2], script[3])) {
									script_.RemoveElementAt(0);
									continue;
								}
							}
							break;
						// Layout {op, x, y, rapid, side}. A side of 1 or 0 is passed to
						// GetCrossPoint as given; -1 picks it from the facing, true when facing
						// left or right. Expands into at most two straight moves.
						case SCR_MOVE_STEP: {
								bool side = (script[4] == 1);
								if(script[4] == -1) {
									side = (dir_ == DIR_LEFT || dir_ == DIR_RIGHT);
								}
								AddMoveCommand((int)x_, (int)y_, script[1], script[2], script[3], side);
								script_.RemoveElementAt(0);
							}
							continue;
						case SCR_STATE: {
								// With [2] == 1 the change goes through ChangeState, which also
								// resets frame_ and may deposit or drop carried items; otherwise
								// only state_ is written.
								if(script[2] == 1) {
									ChangeState(script[1]);
								} else {
									state_ = script[1];
								}
								if(script_.elementCount > 0) {
									script_.RemoveElementAt(0);
								}
							}
							continue;
						case SCR_REMOVE: {
								return false;
							}
						// Layout {op, calls, stopAnimation}. [1] is decremented in place, so a
						// wait of 5 is removed on its fifth call and the next command starts in
						// that same call. [2] == 1 holds frame_ at 0 during the wait.
						case SCR_WAIT: {
								if(script[2] == 1) {
									frame_ = 0;
								}
								script[1]--;
								if(script[1] <= 0) {
									script_.RemoveElementAt(0);
									continue;
								}
							}
							break;
						// Layout {op, dir, delay}. A 180° turn goes through a side direction with
						// a one-call pause. From UP to DOWN, the first call finds |0 − 2| = 2,
						// sets RIGHT and [2] = 1; the second call counts [2] down; the third sets
						// DOWN and removes the command.
						case SCR_ROTATE: {
								if(script[2] > 0) {
									script[2]--;
								} else if(JMath.Abs(dir_ - script[1]) == 2) {
									if(dir_ == DIR_UP || dir_ == DIR_DOWN) {
										dir_ = DIR_RIGHT;
									} else {
										dir_ = DIR_DOWN;
									}
									script[2] = 1;
								} else {
									dir_ = script[1];
									script_.RemoveElementAt(0);
									continue;
								}
							}
							break;
						case SCR_ANIMATION: {
							}
							break;
						case SCR_FUKIDASHI: {
								// SetFukidashi applies the balloon only if its priority check
								// allows replacing the current one.
								SetFukidashi(script[1], script[2]);
								script_.RemoveElementAt(0);
							}
							continue;
						case SCR_PUT: {
								script_.RemoveElementAt(0);
							}
							continue;
						// Layout {op, item, count}. Takes from the building under the human,
						// clamped to what it holds. With no building, stock disabled or nothing
						// left, the command is dropped and nothing is picked.
						case SCR_PICK: {
								Building stock = GetBuilding();
								if(stock != null && stock.CheckStockEnable()) {
									int num = AppData.ClampMax(script[2], stock.stock_[script[1]]);
									if(num > 0) {
										stock.SubStock(script[1], num);
										Pick(script[1], num);
									}
								}
								script_.RemoveElementAt(0);
							}
							continue;
						// Layout {op, timeout, patience}. Waits in a line at queueXi_/queueYi_,
						// and cancels at once if that chip is gone or now holds another model.
						case SCR_QUEUE: {
								MapChip mapchip = mapchips[queueYi_][queueXi_];
								if(mapchip == null || (mapchip.GetModelId() != queueModelId_)) {
									ReturnQueue(false);
									return true;
								}
								bool first = false;
								// First run: take the slot after the last occupied one and look up
								// where that slot stands.
								if(queueIndex_ == -1) {
									int lastQueueIndex = GetLastQueueIndex(queueXi_, queueYi_, type_, queueType_) + 1;
									queueIndex_ = lastQueueIndex;
									int[] pos = apdat_.GetOrderPosition(queueXi_, queueYi_, queueDirection_, queueIndex_, this, queueType_);
									int bdx = pos[0] - (int)x_;
									int bdy = pos[1] - (int)y_;
									int dd = bdx * bdx + bdy * bdy;
									// Anyone not first, or first but more than 10 px away (dd >
									// 100), walks to the slot. Route commands are inserted behind
									// this one, this same array is added again after them, and the
									// current entry is removed. The line command therefore resumes
									// after the walk with queueIndex_ already set. A first slot
									// within 10 px counts as reached at once.
									if((queueIndex_ != 0) || ((queueIndex_ == 0) && (100 < dd))) {
										int[] crossPos = MoveStart(pos[0], pos[1], 0, false, 0);
										if((crossPos[0] != pos[0]) || (crossPos[1] != pos[1])) {
											AddCommandMoveStep(pos);
										}
										AddCommand(script);
										script_.RemoveElementAt(0);
										continue;
									}
									first = true;
								}
								// Recomputed on every call, because the slot number drops as
								// people ahead leave.
								int[] order = apdat_.GetOrderPosition(queueXi_, queueYi_, queueDirection_, queueIndex_, this, queueType_);
								bool over = false;
								if(!first) {
									over = Move(order[0], order[1], 0);
								}
								// The human faces away from the side the line forms on:
								// queueDirection_ LEFT (3) gives (3 + 2) % 4 = 1, RIGHT. order[2]
								// overrides this when it is not -1.
								if((over) || (first)) {
									dir_ = (queueDirection_ + 2) % 4;
									if(order[2] != -1) {
										dir_ = order[2];
									}
									frame_ = 0;
									// Patience counter in [2]: the rest of this block runs only
									// when the counter reaches 0, and it then reloads with 5..24
									// calls. A command from AddCommandQueue starts at 0, so its
									// first check is immediate; a two-element command is widened
									// to add the counter. ClearQueue on another traveler sets it
									// to this human's slot + 1, so slot 0 rechecks on its next
									// call and slot 2 on its third.
									if(script.Length > 2) {
										script[2]--;
										if(script[2] > 0) {
											break;
										} else {
											script[2] = 5 + AppData.Random(20);
										}
									} else {
										int[] newScript = new int[(script.Length + 1)];
										JSystem.Arraycopy(script, 0, newScript, 0, script.Length);
										script = newScript;
										script_.elementData[0] = script;
									}
									if(queueIndex_ <= 0) {
										// At the head of the line maxHuman and num are both 1, so
										// the test reduces to calling ArriveQueue, which returns
										// true on every path. The count guard is needed because
										// some arrivals, such as a PUT delivery or a cancel, empty
										// script_ first.
										Building building = mapchips[queueYi_][queueXi_].GetBuilding();
										int maxHuman = 1;
										int num = 1;
										if((maxHuman >= num) && ArriveQueue()) {
											if(script_.elementCount > 0) {
												script_.RemoveElementAt(0);
											}
											continue;
										}
									} else {
										// Not at the head: the human tries to move up one slot.
										// Only travelers in humans_[1] with the same queue type,
										// at the same building or chip, are checked. With card = 1
										// the test means someone already holds slot queueIndex_ −
										// 1.
										Building building = mapchips[queueYi_][queueXi_].GetBuilding();
										int count = -1;
										count = queueIndex_ - 1;
										for(int i = 0;i < apdat_.humans_[1].elementCount;i++) {
											Human human = (Human)apdat_.humans_[1].elementData[i];
											if(human == this) continue;
											if(human.queueType_ == -1) continue;
											if(queueType_ != human.queueType_) continue;
											int card = 1;
											Building fromBuilding = mapchips[human.queueYi_][human.queueXi_].GetBuilding();
											bool share = (building != null) && (building == fromBuilding) || (human.queueXi_ == queueXi_) && (human.queueYi_ == queueYi_);
											if(share && (human.queueIndex_ <= queueIndex_ - 1) && (queueIndex_ - 1 < human.queueIndex_ + card)) {
												count = -1;
												break;
											}
										}
										// The slot ahead is free. Everyone in the same line behind
										// this human moves up by one, and this human takes the
										// freed slot. Example: at 3 with slot 2 free, the holders
										// of 4 and 5 become 3 and 4, and this human becomes 2.
										if(count != -1) {
											for(int i = 0; i < apdat_.humans_[1].elementCount; i++) {
												Human human = (Human)apdat_.humans_[1].elementData[i];
												if(human == this) continue;
												if(human.queueType_ == -1) continue;
												if(queueType_ != human.queueType_) continue;
												Building fromBuilding = mapchips[human.queueYi_][human.queueXi_].GetBuilding();
												if(((building != null) && ((building == fromBuilding)) || (human.queueXi_ == queueXi_) && (human.queueYi_ == queueYi_))) {
													if(human.queueIndex_ > queueIndex_) {
														human.queueIndex_--;
													}
												}
											}
											this.queueIndex_ = count;
										} else if(script[1] != -1) {
											if((--script[1]) <= 0) {
												ReturnQueue(true);
											}
										}
									}
								}
							}
							break;
						// ReturnExit clears script_, this command included, and sets insertion to
						// 0. There is nothing left to remove, and the exit route it adds becomes
						// the new head. SCR_RETURN_HOME works the same way through ReturnHome.
						case SCR_RETURN: {
								ReturnExit();
							}
							continue;
						case SCR_CHARA_STATE: {
								// Changes the state of the character record, not of this human,
								// and writes a line to the error log.
								chara = GetCharacter();
								chara.ChangeState(script[1]);
								apdat_.AddErrorLog("SCR_CHARA_STATE:" + chara.name_ + "," + script[1]);
								script_.RemoveElementAt(0);
							}
							continue;
						case SCR_EVENT: {
								// Save slot 13 receives characterIndex_ before the event runs, and
								// the event gets strs[0] and the character's name joined by a tab.
								apdat_.save_.ints[13] = characterIndex_;
								apdat_.ExecEvent(script[1], apdat_.save_.strs[0] + "\t" + GetCharacter().name_, (int[])null);
								script_.RemoveElementAt(0);
							}
							continue;
						case SCR_FLAG: {
								flag_ = script[1];
								script_.RemoveElementAt(0);
							}
							continue;
						case SCR_FLAG_ON: {
								flag_ = BitUtil.On(flag_, script[1]);
								script_.RemoveElementAt(0);
							}
							continue;
						case SCR_FLAG_OFF: {
								flag_ = BitUtil.Off(flag_, script[1]);
								script_.RemoveElementAt(0);
							}
							continue;
						case SCR_CLEAR_QUEUE: {
								ClearQueue();
								script_.RemoveElementAt(0);
							}
							continue;
						case SCR_IDLE: {
								ClearQueue();
								ChangeState(STATE_NORMAL);
								// アイドル状態は特にすることがない
								script_.RemoveElementAt(0);
							}
							continue;
						case SCR_HEAD: {
								frame_ = 0;
								script[2]--;
								if(script[2] <= 0) {
									script_.RemoveElementAt(0);
									continue;
								}
							}
							break;
						case SCR_CHOICE_PRODUCT: {
								// Picks the factory product again. With no workshop, or when
								// nothing can be made, the job is dropped and the script cleared,
								// but returning true keeps the human.
								if(workshop_ == null) {
									ChangeState(STATE_NORMAL);
									ClearScript();
									return true;
								}
								workshop_.SetProductItem(ChoiceProductItem());
								if((workshop_ != null) && (workshop_.GetProductItem() == -1)) {
									SetWorkshop(null);
									ChangeState(STATE_NORMAL);
									ClearScript();
									return true;
								}
								script_.RemoveElementAt(0);
							}
							continue;
						case SCR_APPEAR: {
								// [1] counts calls, and sound 17 plays on the first one;
								// UpdatePaintInfo reads the same counter to draw the stages. At 27
								// the character's state changes, a SubForm is pushed, slot 13 gets
								// the character id and its employ script runs.
								if(script[1] == 0) {
									apdat_.PlaySe(17);
								}
								script[1]++;
								if(script[1] >= 27) {
									// 出演シーン開始
									chara = GetCharacter();
									chara.ChangeState(2);
									form.SubForm cform = new form.SubForm(24);
									cform.chara_ = chara;
									apdat_.Push(cform);
									apdat_.save_.ints[13] = chara.id_;
									apdat_.ExecuteScript(chara.employScript_, true, (string)null, (int[])null, 0);
									script_.RemoveElementAt(0);
									continue;
								}
							}
							break;
						case SCR_COME_EVENT: {
								chara = GetCharacter();
								// The come script runs only while comeScriptFlag_ is false, and
								// the flag is then set. Save slot 55 is incremented on every run.
								if(!chara.comeScriptFlag_) {
									apdat_.save_.ints[13] = chara.id_;
									apdat_.ExecuteScript(chara.comeScript_, true, (string)null, (int[])null, 0);
								}
								chara.comeScriptFlag_ = true;
								apdat_.save_.ints[55]++;
								script_.RemoveElementAt(0);
							}
							continue;
						case SCR_RETURN_HOME: {
								ReturnHome();
							}
							continue;
						case SCR_SCRIPT_BIND: {
								// Strips the opcode and runs the embedded script from element 1
								// onward, with slot 13 set to characterIndex_.
								apdat_.save_.ints[13] = this.characterIndex_;
								int[] childScript = new int[script.Length - 1];
								JSystem.Arraycopy(script, 1, childScript, 0, childScript.Length);
								apdat_.ExecuteScript(childScript, false, (string)null, (int[])null);
								script_.RemoveElementAt(0);
							}
							continue;
						// An unknown opcode stays at the head and ends processing for this call.
						default:
							break;
					}
					// Reached only by commands that need more calls; it leaves the while loop.
					break;
				} catch(System.Exception err) {
					if(Config.PRINT) {
						string text = String.Empty;
						if(script_.elementCount > 0) {
							int[] ary = (int[])script_.elementData[0];
							for(int i = 0; i < ary.Length; i++) {
								if(i != 0) {
									text += ",";
								}
								text += ary[i];
							}
						}
						Log.Info("script=" + text, null);
					}
					throw err;
				}
				finally {
					insertScriptIndex_ = -1;
				}
			}
			return true;
		}
		/// <summary>
		/// 更新処理
		/// </summary>
		/// <param name="index"> インデックス番号 </param>
		/// <returns> 残すときには<code>true</code>を返す </returns>
		public bool Update(int index) {
			// Removed humans are kept (true) but do nothing. A false return from Script, caused by
			// SCR_REMOVE, is passed on to the caller.
			if(this.state_ == STATE_REMOVED) {
				return true;
			}
			if(this.hideCount_ > 0) {
				this.hideCount_--;
			}
			data.Character chara = GetCharacter();
			if(this.fukidashiNo_ != -1) {
				// The balloon is cleared once fukidashiTime_ reaches fukidashiTimeMax_.
				if((this.fukidashiTime_ += 1) >= this.fukidashiTimeMax_) {
					this.fukidashiNo_ = -1;
				}
			}
			bool result = this.Script();
			if(result == false) {	// 削除フラグが立っていた
				return false;
			}
			// Animation speed scales with the character's work multiplier. Walking, workshop,
			// logging and mining advance frame_ by it; home and visit advance it by 1; other
			// states, and standing still, reset it to 0. The modulo 1073741823 (2^30 − 1) keeps
			// the counter positive.
			int workMag = chara.GetWorkMagnifying();
			if(this.state_ == STATE_NORMAL) {
				if((this.vx_ != 0) || (this.vy_ != 0)) {
					this.frame_ = (this.frame_ + workMag) % 1073741823;
				} else {
					this.frame_ = 0;
				}
			} else if(this.state_ == STATE_WORKSHOP) {
				this.frame_ = (this.frame_ + workMag) % 1073741823;
			} else if(this.state_ == STATE_HOME) {
				this.frame_ = (this.frame_ + 1) % 1073741823;
			} else if(this.state_ == STATE_VISIT) {
				this.frame_ = (this.frame_ + 1) % 1073741823;
			} else if(this.state_ == STATE_LOGGING) {
				this.frame_ = (this.frame_ + workMag) % 1073741823;
				Building logging = GetBuilding();
				// While the logging building holds output, frame_ restarts at phases where (frame_
				// − 10) % 16 is 0 or 1, such as 10, 11, 26 or 27. C# % keeps the sign, so frames 1
				// to 9 also qualify, and frame_ is held at 0 while output waits.
				if((logging != null) && (logging.model_.type_ == ChipModel.TYPE_LOGGING) && (logging.param_[1] > 0) && ((this.frame_ - 10) % 16 <= 1)) {
					this.frame_ = 0;
				}
			} else if(this.state_ == STATE_MINING) {
				this.frame_ = (this.frame_ + workMag) % 1073741823;
			} else {
				this.frame_ = 0;
			}
			float speed = GetMoveSpeed();
			// Facing follows the velocity only at half the move speed or more, compared as
			// squares. The velocity is projected onto the isometric axes, ax = vx + 2·vy and ay =
			// vy − vx/2, and the larger magnitude wins; equal magnitudes keep the old facing.
			// Example: (2, 1) gives ax 4, ay 0, so RIGHT; (2, −1) gives ax 0, ay −2, so UP.
			if(vx_ * vx_ + vy_ * vy_ >= (speed * speed) / 4) {
				float ax = vx_ + vy_ * 30 / 15;
				float ay = vy_ - vx_ * 15 / 30;
				float ax2 = ax >= 0 ? ax : -ax;
				float ay2 = ay >= 0 ? ay : -ay;
				if(ax2 > ay2) {
					if(ax < 0) {
						dir_ = DIR_LEFT;
					} else {
						dir_ = DIR_RIGHT;
					}
				} else if(ax2 < ay2) {
					if(ay < 0) {
						dir_ = DIR_UP;
					} else {
						dir_ = DIR_DOWN;
					}
				}
			}
			MapChip oldMapChip = apdat_.map_.GetMapChip(this.x_, this.y_);
			// The position moves here, after Script has set the velocity.
			this.x_ += this.vx_;
			this.y_ += this.vy_;
			MapChip nowMapChip = apdat_.map_.GetMapChip(this.x_, this.y_);
			// Stamina cost in hundredths: walking −2, walking on a slope chip −10, standing still
			// −1, except at home, where Control heals instead.
			if((vx_ != 0) || (vy_ != 0)) {
				if((nowMapChip == null) || (nowMapChip.GetSlopeIndex() == -1)) {
					AddStamina(STAMINA_WALK);
				} else {
					AddStamina(STAMINA_SLOPE);
				}
			} else {
				if(state_ != STATE_HOME) {
					AddStamina(STAMINA_IDLE);
				}
			}
			// Velocity lasts for one call; Move must set it again on the next one.
			this.vx_ = 0.0f;
			this.vy_ = 0.0f;
			// A worker on a workshop, logging or mining line who carries nothing and has no
			// stamina left drops the job and waits 5 calls.
			if(this.workshop_ != null) {
				if(((this.queueType_ == Human.QUEUETYPE_WORKSHOP)
				|| (queueType_ == Human.QUEUETYPE_LOGGING)
				|| (queueType_ == Human.QUEUETYPE_MINING)
				) && (this.pickItemNum_ == 0)
				&& (this.power_ <= 0)
				) {
					ClearQueue();
					ClearScript();
					SetWorkshop(null);
					ChangeState(STATE_NORMAL);
					AddCommandWait(5);
				}
			}
			return true;
		}
		/// <summary>
		/// コントロールを追加
		/// </summary>
		/// <param name="index"> インデックス番号 </param>
		public void Control(int index) {
			// Decides the next action only when script_ is empty; any pending command makes it
			// return at once.
			if(this.state_ == STATE_REMOVED) {
				return;
			}
			int time = apdat_.GetTime();
			int day = time / (1 * 60 * 60);
			if(script_.elementCount > 0) {
				return;
			}
			data.Character chara = GetCharacter();
			int workMag = chara.GetWorkMagnifying();
			if(this.state_ == STATE_HOME) {
				// At home, a missing or unfinished house sends the human back to NORMAL. Otherwise
				// the house heals on each call, and once stamina is full Action may pick new work.
				// Steam appears when frame_ % 20 is 2.
				if(this.house_ == null || this.house_.IsConstructing()) {
					ChangeState(STATE_NORMAL);
					return;
				}

				this.AddStamina(this.house_.GetHeal());

				if(power_ >= GetPowerMax()) {
					Action();
				}
				if((this.frame_ % 20) == 2) {
					apdat_.AddEffectSteam(this.house_.mapchip_.drawX_ + 30 + 5, this.house_.mapchip_.drawY_ + 15, 20 + this.house_.mapchip_.GetAltitudeHeight());
				}
			} else if(this.state_ == STATE_NORMAL) {
				Action();
			} else if(this.state_ == STATE_VISIT) {
				int buyItem = this.visit_.saleItem_;
				int leftWait = 25;
				int rightWait = 40;
				if(this.visit_.model_.productItems_.Length > 0) {
					for(int i = 0;i < this.visit_.model_.productItems_.Length;i++) {
						int item = this.visit_.model_.productItems_[i];
						if(apdat_.save_.ints[35 + item] == 1) {
							buyItem = item;
							break;
						}
					}
					leftWait = 15;
					rightWait = 25;
				}
				if(this.frame_ == 1) {
					this.visit_.visitors_[apdat_.save_.ints[6]]++;
				}
				if(this.frame_ <= 9 && buyItem == -1) {
					ReturnQueue(false);
					return;
				}
				if(this.frame_ == 9 && buyItem != -1) {
					// GetPurchaseNum is in hundredths: 250 means 2 items plus a 50% chance of a
					// third.
					int num = visit_.GetPurchaseNum(chara);
					int numMul = num % 100;
					num /= 100;
					if(AppData.Random(100) < numMul) {
						num++;
					}
					if(this.visit_.model_.productItems_.Length > 0) {
						Vector<int[]> buyList = new Vector<int[]>();
						bool existsStock = false;
						for(int c = 0;c < this.visit_.model_.productItems_.Length;c++) {
							data.ItemData item = apdat_.itemData_[this.visit_.model_.productItems_[c]];
							if(apdat_.save_.ints[35 + item.id_] == 0) {
								continue;
							}
							// Each enabled product gets weight stock·100 + 1, so even an empty one
							// can be drawn. When any has stock, weights below 100, the empty ones,
							// are removed. Stocks 2 and 1 give 201 and 101, so the first is drawn
							// with chance 201/302.
							buyList.AddElement(new int[2] { item.id_, this.visit_.stock_[item.id_] * 100 + 1, });
							if(this.visit_.stock_[item.id_] > 0) {
								existsStock = true;
							}
						}
						if(existsStock) {
							for(int i = buyList.Size() - 1;i >= 0;i--) {
								int[] data = (int[])buyList.ElementAt(i);
								if(data[1] < 100) {
									buyList.RemoveElementAt(i);
								}
							}
						}
						if(buyList.Size() > 0) {
							int maxRandom = 0;
							for(int i = 0;i < buyList.Size();i++) {
								int[] data = (int[])buyList.ElementAt(i);
								maxRandom += data[1];
							}
							// Weighted pick: walk the running sum until it exceeds the random
							// value.
							int rnd = AppData.Random(maxRandom);
							maxRandom = 0;
							for(int i = 0;i < buyList.Size();i++) {
								int[] data = (int[])buyList.ElementAt(i);
								maxRandom += data[1];
								if(rnd < maxRandom) {
									this.buyItem_ = data[0];
									// The count is cut to the building's stock and may be 0, which
									// the payment step treats as nothing being on sale.
									this.buyNum_ = AppData.ClampMax(num, this.visit_.stock_[this.buyItem_]);
									break;
								}
							}
						}
					} else {
						this.buyItem_ = buyItem;
						this.buyNum_ = AppData.ClampMax(num, this.visit_.stock_[this.buyItem_]);
					}
				}
				if((this.frame_ == 9) && (this.buyItem_ != -1) && (this.buyNum_ > 0)) {
					// Moves the goods from the building's stock into this traveler's pickItem_.
					this.Pick(this.buyItem_, this.buyNum_, visit_);
				}
				if((this.frame_ == leftWait) && (this.buyItem_ != -1)) {
					// Buying nothing at a sale building counts a shortage in save slot 46 and
					// shows a balloon on the building. After more than 10 shortages, event 163
					// runs once.
					if(this.buyNum_ == 0) {
						if(this.visit_.model_.type_ == ChipModel.TYPE_SALE) {
							apdat_.save_.ints[46]++; // 商品がない
							this.visit_.SetFukidashi(5, 40);
							if(!apdat_.CheckAlreadyEvent(163)) {
								if(apdat_.save_.ints[46] > 10) {
									apdat_.ExecEvent(163);
								}
							}
						}
					} else {
						// Price is count × item price × purchase ratio / 100, at least 10. When
						// spec 0 is 2, spec 1 adds a fifth of itself with random rounding: 12 adds
						// 2, plus 1 more with chance 2/5.
						int money = main.AppData.ClampMin(this.buyNum_ * apdat_.itemData_[this.buyItem_].price_ * visit_.GetPurchaseRatio() / 100, 10);
						int charaStock = this.visit_.GetSpec(0);
						if(charaStock == 2) {
							int surplus = this.visit_.GetSpec(1);
							money += surplus / 5;
							int mod = surplus % 5;
							if(AppData.Random(5) < mod) {
								money++;
							}
						}
						// Records the sale, adds the money to the game and to the building's and
						// model's monthly profit, marks the model as visited and counts item
						// sales. Event 150 runs once when a sale building's stock reaches 0.
						this.buyLog_.Add(new int[3] { this.buyItem_, this.buyNum_, money, });
						AddMoney(money, 0);
						this.visit_.thisMonthProfit_ += money;
						this.visit_.model_.thisMonthProfit_ += money;
						index = AppData.Search(apdat_.salableChipModels_, this.visit_.model_.id_);
						this.visitedChipCount_[index]++;
						apdat_.itemData_[this.buyItem_].goodsSales_ += this.buyNum_;
						if(!apdat_.CheckAlreadyEvent(150)) {
							if(this.visit_.model_.type_ == ChipModel.TYPE_SALE && this.visit_.GetStockTotal() <= 0) {
								apdat_.ExecEvent(150);
							}
						}
					}
				}
				if(this.frame_ >= rightWait) {
					// Event 130 runs once, when a purchase has been made, with its count and
					// price; then the traveler leaves the line.
					if(!apdat_.CheckAlreadyEvent(130) && (this.buyItem_ != -1) && (this.buyNum_ > 0)) {
						apdat_.ExecEvent(130, buyNum_ + "\t" + MyFormBase.YEN(buyNum_ * apdat_.itemData_[this.buyItem_].price_));
					}
					ReturnQueue(false);
				}
			} else if(this.state_ == STATE_WORKSHOP) {
				// A workshop that is gone, or now held by someone else, sends the human home.
				if((this.workshop_ == null) || (this.workshop_.human_ != this)) {
					ReturnHome();
					return;
				}
				// Running out of stamina ends the shift, except while model 103 plays a body frame
				// other than 0.
				if(this.power_ <= 0) {
					bool ok = true;
					if(this.workshop_ != null && this.workshop_.model_.id_ == 103 && apdat_.GetBodyFrame(11, this.frame_) != 0) { // 森林の四つん這いで伐採中はダメ
						ok = false;
					}
					if(ok) {
						ReturnHome();
						return;
					}
				}
				bool calc = true;
				ChipModel facility = this.workshop_.model_;
				// Models 103 and 104 make their single product over time. productTime_ grows by
				// the character's speed ratio, and at its maximum one unit goes into stock and the
				// timer restarts. Model 104 counts only from frame 15. A full stock ends the job.
				if(facility.type_ == ChipModel.TYPE_WORKSHOP) {
					if(facility.id_ == 103 || facility.id_ == 104) {
						if(facility.id_ == 104 && frame_ < 15) {
							calc = false;
						}
						if(calc) {
							this.workshop_.productTime_ = AppData.ClampMax(this.workshop_.productTime_ + workshop_.GetProductSpeedRatio(chara.GetStatus(3)), this.workshop_.GetProductTimeMax());
							if(this.workshop_.productTime_ >= this.workshop_.GetProductTimeMax()) {
								bool ok = true;
								if(this.workshop_.model_.id_ == 103 && apdat_.GetBodyFrame(11, this.frame_) != 0) { // 森林の四つん這いで伐採中はダメ
									ok = false;
								}
								if(ok) {
									this.workshop_.AddStock(this.workshop_.GetProductItem(), 1);
									this.workshop_.productTime_ = 0;
								}
							}
						}
						if(this.workshop_.GetStockTotal() >= this.workshop_.GetStockMax()) {
							SetWorkshop(null);
							ChangeState(STATE_NORMAL);
						}
					} else if(facility.id_ == 111) { // 植林
						// The work itself happens elsewhere. The tool flag is cleared and, after a
						// short wait, the villager goes NORMAL so VillagerAction picks a target. A
						// full stock ends the job. 10 / workMag waits 10 calls at a multiplier of
						// 1 and 5 at 2.
						flag_ = BitUtil.Off(flag_, Human.FLAG_HATCHET);
						int stockSpace = workshop_.GetStockSpace();
						if(stockSpace <= 0) {
							SetWorkshop(null);
							ChangeState(STATE_NORMAL);
							return;
						}
						AddCommandWait(10 / workMag);
						AddCommandState(STATE_NORMAL);
						return;
					} else if(facility.id_ == 112) { // 採掘場
						// Model 112 works the same way, with mining targets and the pickaxe flag.
						flag_ = BitUtil.Off(flag_, Human.FLAG_PICKAXE);
						int stockSpace = workshop_.GetStockSpace();
						if(stockSpace <= 0) {
							SetWorkshop(null);
							ChangeState(STATE_NORMAL);
							return;
						}
						AddCommandWait(10 / workMag);
						AddCommandState(STATE_NORMAL);
						return;
					}
				} else if(facility.type_ == ChipModel.TYPE_FACTORY) {
					// factory
					if(this.workshop_.GetProductItem() == -1) {
						// A factory with no product first ships its materials. Items are tried
						// starting at lastFactoryItem_ and wrapping around. For each nearby
						// building that sells that item and has room, the distance gains 2 per
						// unit that would overflow: range 5, stock 8 of 10, factory holding 4
						// gives 2 over, so a score of 9. The lowest score gets min(stock, space)
						// through a PUT line.
						object[][] locations = null;
						for(int i0 = 0;i0 < workshop_.stock_.Length;i0++) {
							int i = i0;
							if(workshop_.lastFactoryItem_ != -1) {
								i = (workshop_.lastFactoryItem_ + i) % workshop_.stock_.Length;
							}
							if(workshop_.stock_[i] <= 0) {
								continue;
							}
							if(apdat_.itemData_[i].category_ != ItemData.CATEGORY_MATERIAL) {
								continue;
							}
							Building nearest = null;
							int nearestRange = int.MaxValue;
							if(locations == null) {
								locations = this.workshop_.GetAroundBuildings();
							}
							for(int l = 0;l < locations.Length;l++) {
								Building around = (Building)locations[l][0];
								int range = ((JInteger)locations[l][1]).IntValue();
								int stockTotal = around.GetStockTotal();
								int stockMax = around.GetStockMax();
								if((around.saleItem_ != i) || (stockTotal >= stockMax)) {
									continue;
								}
								int thisRange = range;
								if(stockTotal + this.workshop_.stock_[i] > stockMax) {
									thisRange += (stockTotal + this.workshop_.stock_[i] - stockMax) * 2;
								}
								if(thisRange < nearestRange) {
									nearestRange = thisRange;
									nearest = around;
								}
							}
							if(nearest != null) {
								int space = nearest.GetStockMax() - nearest.GetStockTotal();
								if(space == 0) {
									continue;
								}
								this.Pick(i, AppData.ClampMax(this.workshop_.stock_[i], space), this.workshop_);
								SetQueue(Human.QUEUETYPE_PUT, (int)nearest.mapchip_.xi_, (int)nearest.mapchip_.yi_, 0);
								return;
							}
						}
						// Nothing to ship: choose a product, or leave the job if there is none.
						this.workshop_.SetProductItem(this.ChoiceProductItem());
						if(this.workshop_.GetProductItem() == -1) {
							SetWorkshop(null);
							ChangeState(STATE_NORMAL);
							return;
						}
					} else {
						data.ItemData item = apdat_.itemData_[this.workshop_.GetProductItem()];
						// productTime_ 0 means not started. One batch of productMaterial_ rows
						// {item, count} is consumed if available and the timer starts at 1;
						// otherwise the villager goes NORMAL so VillagerAction fetches materials.
						if(this.workshop_.productTime_ == 0) {
							if(GetProductNum(item, this.workshop_) > 0) {
								int[][] productMaterial = item.productMaterial_;
								for(int i = 0;i < productMaterial.Length;i++) {
									this.workshop_.SubStock(productMaterial[i][0], productMaterial[i][1]);
								}
								this.workshop_.productTime_ = 1;
							} else {
								AddCommandWait(10 / workMag);
								AddCommandState(STATE_NORMAL);
							}
						} else {
							// Running. At the maximum one unit is stocked; the timer restarts if
							// another batch is possible, or else the product is cleared.
							// lastFactoryItem_ records the item for the next shipping round.
							this.workshop_.productTime_ = AppData.ClampMax(this.workshop_.productTime_ + workshop_.GetProductSpeedRatio(chara.GetStatus(3)), this.workshop_.GetProductTimeMax());
							if(this.workshop_.productTime_ >= this.workshop_.GetProductTimeMax()) {
								this.workshop_.AddStock(item.id_, 1);
								if(GetProductNum(item, this.workshop_) > 0) {
									this.workshop_.productTime_ = 0;
								} else {
									this.workshop_.SetProductItem(-1);
								}
								item.goodsMakes_++;
								workshop_.lastFactoryItem_ = item.id_;
							}
							// Steam shows when frame_ % 20 lies in 2..1 + workMag. frame_ advances
							// by workMag per call, so a window that wide is hit once per 20-frame
							// cycle.
							if(!this.workshop_.Check(131072) && ((2 <= this.frame_ % 20) && (this.frame_ % 20 <= 2 + (workMag - 1)))) {
								apdat_.AddEffectSteam(this.workshop_.mapchip_.drawX_ + 30 + 5, this.workshop_.mapchip_.drawY_ + 15, 24 + this.workshop_.mapchip_.GetAltitudeHeight());
							}
						}
					}
				}
				// The work cost is charged here only while a product is actually in progress.
				if(
					calc &&
					(this.workshop_ != null) &&
					(this.power_ > 0) &&
					(this.workshop_.GetProductItem() != -1) &&
					(this.workshop_.productTime_ > 0)
				) {
					this.AddStamina(STAMINA_WORK);
				}
			} else if(this.state_ == STATE_LOGGING) {
				// Logging: the villager works at the logging building from frame 15, filling
				// param_[0] up to the model's logging time.
				if((this.workshop_ == null) || (this.workshop_.human_ != this)) {
					ReturnHome();
					return;
				}
				Building logging = this.GetBuilding();
				// && binds tighter than ||, so the villager leaves if there is no logging
				// building, or if it is still constructing and has no output.
				if((logging == null) || (logging.model_.type_ != ChipModel.TYPE_LOGGING) || logging.IsConstructing() && logging.param_[1] == 0) {
					ChangeState(STATE_NORMAL);
					return;
				}
				if(power_ <= 0) {
					ReturnHome();
					return;
				}
				bool work = this.frame_ >= 15;
				if(!logging.IsConstructing() && work) {
					logging.param_[0] = AppData.ClampMax(logging.param_[0] + workshop_.GetProductSpeedRatio(chara.GetStatus(3)), logging.model_.GetLoggingTime());
					// A full building yields only while (frame_ − 10) % 16 lies in 6..5 + workMag,
					// the same phase UpdatePaintInfo draws as swing frame 3. Output param_[1]
					// becomes the model's data_[1], progress resets and regrowth starts.
					if(logging.param_[0] >= logging.model_.GetLoggingTime() && ((6 <= (this.frame_ - 10) % 16) && ((this.frame_ - 10) % 16 <= 6 + (workMag - 1)))) {
						logging.param_[0] = 0;
						logging.param_[1] = logging.model_.data_[1];
						logging.param_[2] = 0;
						logging.buildMaxWait_ = logging.buildWait_ = logging.model_.GetGrowthTime();
						logging.SetFrame(1);
						apdat_.map_.UpdateBuildingList(logging);
						AddCommandWait(10 / workMag, false);
						return;
					} else {
						AddStamina(Human.STAMINA_WORK);
					}
				}
				// Collects min(output, GetCarryMax(), workshop space) of the model's data_[0] item
				// and returns to NORMAL to carry it back.
				if(logging.param_[1] > 0) {
					int add = AppData.ClampMax(logging.param_[1], GetCarryMax());
					add = AppData.ClampMax(add, workshop_.GetStockSpace());
					if(add > 0) {
						Pick(logging.model_.data_[0], add);
						logging.param_[1] -= add;
					}
					ChangeState(STATE_NORMAL);
				}
			} else if(this.state_ == STATE_MINING) {
				// Mining mirrors logging on a 20-frame cycle offset by 15. Running out of stamina
				// ends the shift only before the mine is ready.
				if((this.workshop_ == null) || (this.workshop_.human_ != this)) {
					ReturnHome();
					return;
				}
				Building mining = this.GetBuilding();
				if((mining == null) || (mining.model_.type_ != ChipModel.TYPE_MINING)) {
					ChangeState(STATE_NORMAL);
					return;
				}
				if(power_ <= 0 && mining.param_[0] < mining.model_.GetMiningTime()) {
					ReturnHome();
					return;
				}
				bool work = this.frame_ >= 15;
				if(work) {
					mining.param_[0] = AppData.ClampMax(mining.param_[0] + workshop_.GetProductSpeedRatio(chara.GetStatus(3)), mining.model_.GetMiningTime());
					if(mining.param_[0] >= mining.model_.GetMiningTime()) {
						// Yields when (frame_ − 15) % 20 lies in 8..7 + workMag; phase 0 spawns
						// the mining effect.
						if(((8 <= (this.frame_ - 15) % 20) && ((this.frame_ - 15) % 20 <= 8 + (workMag - 1)))) {
							mining.param_[0] = 0;
							mining.param_[1] = mining.model_.data_[1];
							mining.param_[2] = 0;
							AddCommandWait(10 / workMag, false);
							return;
						}
					} else {
						AddStamina(STAMINA_WORK);
					}
					if((0 <= (this.frame_ - 15) % 20) && ((this.frame_ - 15) % 20 <= 0 + (workMag - 1))) {
						apdat_.AddEffectMine(mining.mapchip_.GetDrawX(), mining.mapchip_.GetDrawY(), 0, 20 + mining.frame_, workMag);
					}
				}
				if(mining.param_[1] > 0) {
					int add = AppData.ClampMax(mining.param_[1], GetCarryMax());
					add = AppData.ClampMax(add, workshop_.GetStockSpace());
					if(add > 0) {
						Pick(mining.model_.data_[0], add);
						mining.param_[1] -= add;
					}
					// Miners are hidden by Visible, so after collecting the human is placed beside
					// the building: 16 px left facing DOWN when its frame_ is 0, otherwise 16 px
					// right facing RIGHT.
					if(mining.frame_ == 0) {
						this.SetPosition(mining.mapchip_.drawX_ + 30 - 16, mining.mapchip_.drawY_ + 15 + 8, Human.DIR_DOWN);
					} else {
						this.SetPosition(mining.mapchip_.drawX_ + 30 + 16, mining.mapchip_.drawY_ + 15 + 8, Human.DIR_RIGHT);
					}
					ChangeState(STATE_NORMAL);
				}
			}
		}
		/// <summary>
		/// 生産するアイテムを設定
		/// </summary>
		/// <returns> 設定したアイテムのid </returns>
		private int ChoiceProductItem() {
			return ChoiceProductItem(workshop_);
		}
		/// <summary>
		/// 生産するアイテムを設定
		/// </summary>
		/// <param name="factory"> 工房 </param>
		/// <returns> 設定したアイテムのid </returns>
		private static int ChoiceProductItem(Building factory) {
			// Returns -1 when there is no building. A workshop model makes its first product, and
			// a factory keeps a product already in progress.
			if(factory == null) {
				return -1;
			}
			ChipModel model = factory.model_;
			if(model.type_ == ChipModel.TYPE_WORKSHOP) {
				return model.productItems_[0];
			}
			if((factory.GetProductItem() != -1) && (factory.productTime_ > 0)) {
				return factory.GetProductItem();
			}
			// The shared static arrays are cleared on every call, so results must be used before
			// the next call.
			if(productRatio_ == null) {
				productRatio_ = new int[apdat_.itemData_.Length];
			}
			AppData.ArrayInit(productRatio_, 0);
			if(productStockRatio_ == null) {
				productStockRatio_ = new int[apdat_.itemData_.Length];
			}
			AppData.ArrayInit(productStockRatio_, 0);
			var locations = factory.GetAroundBuildings();
			if(choiceProductItem_AroundMaterial_ == null) {
				choiceProductItem_AroundMaterial_ = new int[apdat_.itemData_.Length];
			}
			int[] materialTotalStocks = choiceProductItem_AroundMaterial_;
			AppData.ArrayInit(materialTotalStocks, 0);
			// Only items 0 to 2 are summed as material totals, over the factory and nearby
			// workshops and stock buildings.
			for(int i = 0;i < 3;i++) {
				materialTotalStocks[i] += factory.stock_[i];
			}
			for(int i = 0;i < locations.Length;i++) {
				Building around = (Building)locations[i][0];
				if(around.model_.type_ != ChipModel.TYPE_WORKSHOP && around.model_.type_ != ChipModel.TYPE_STOCK) {
					continue;
				}
				for(int n = 0;n < 3;n++) {
					materialTotalStocks[n] += around.stock_[n];
				}
			}
			// Demand comes from nearby type-3 buildings that sell something and have room. Their
			// free share in tenths is squared, scaled by a distance weight from Graph.Easing, and
			// raised by 20 per param_[0] above 1. Example: 4 of 10 stocked gives 6 tenths, 36
			// before distance. A later building for the same item below the best adds 1.
			for(int i = 0;i < locations.Length;i++) {
				Building around = (Building)locations[i][0];
				int range = ((JInteger)locations[i][1]).IntValue();
				if(around.model_.type_ != 3 || around.saleItem_ == -1) {
					continue;
				}
				data.ItemData item = apdat_.itemData_[around.saleItem_];
				int stockTotal = around.GetStockTotal();
				int stockMax = around.GetStockMax();
				if(stockTotal >= stockMax) {
					continue;
				}
				int ratio = 0;
				ratio = (stockMax - stockTotal) * 10 / stockMax;
				ratio *= ratio;
				int rangeRate = Graph.Easing(100, 5, 15, range, -20);
				ratio = (ratio * rangeRate) / 100;
				ratio += AppData.ClampMin((around.param_[0] - 1) * 20, 0);
				if(productRatio_[item.id_] < ratio) {
					productRatio_[item.id_] = ratio;
				} else {
					productRatio_[item.id_]++;
				}
				int space = stockMax - stockTotal;
				if(space > 0) {
					// The share of that demand already covered by the factory's own stock of the
					// product, capped at the demand. The code returns a draw from these unless
					// RandomChoice gives -1.
					productStockRatio_[item.id_] = AppData.Clamp((factory.stock_[item.id_] * productRatio_[item.id_]) / space, 0, productRatio_[item.id_]);
				}
			}
			int stockRatio = AppData.RandomChoice(productStockRatio_);
			if(stockRatio != -1) {
				return stockRatio;
			}
			// Otherwise demand is scaled by how much of one batch the summed material stock
			// covers: needing 3 with 1 available keeps a third.
			for(int i = 0;i < productRatio_.Length;i++) {
				if(productRatio_[i] <= 0) {
					continue;
				}
				int totalMaterialNum = 0;
				int totalMaterialStock = 0;
				data.ItemData item = apdat_.itemData_[i];
				for(int mat1 = 0;mat1 < item.productMaterial_.Length;mat1++) {
					totalMaterialNum += item.productMaterial_[mat1][1];
					totalMaterialStock += materialTotalStocks[item.productMaterial_[mat1][0]];
				}
				totalMaterialStock = AppData.ClampMax(totalMaterialStock, totalMaterialNum);
				productRatio_[i] = productRatio_[i] * (totalMaterialStock) / totalMaterialNum;
			}
			for(int i = 0;i < productRatio_.Length;i++) {
				if(productRatio_[i] <= 0) {
					continue;
				}
				// Products the factory already holds jump to 10000.
				if(factory.stock_[i] > 0) {
					productRatio_[i] = 10000;
				}
			}
			// With no demand left, nothing is chosen.
			int maxRatio = AppData.GetMaxValue(productRatio_);
			if(maxRatio == 0) {
				return -1;
			}
			// Only products within 10 of the best stay: with a best of 36, 30 is kept and 26 or
			// less is zeroed. Then a weighted random draw picks one.
			for(int i = 0;i < productRatio_.Length;i++) {
				if(productRatio_[i] <= maxRatio - 10) {
					productRatio_[i] = 0;
				}
			}
			int choice = AppData.RandomChoice(productRatio_);
			return choice;
		}
		/// <summary>
		/// 行動処理
		/// </summary>
		public void Action() {
			// Other types, such as animals, do nothing here.
			if(type_ == TYPE_VILLAGER) {
				VillagerAction();
			} else if(type_ == TYPE_TRAVELER) {
				this.TravelerAction();
			}
		}
		/// <summary>
		/// 旅人の行動
		/// </summary>
		private void TravelerAction() {
			// No target, or a successful roll to leave, sends the traveler to the exit.
			if(!_travelerAction()) {
				ReturnExit();
			}
		}
		private static int[] _travelerAction_tmp = new int[10];
		/// <summary>
		/// 旅人の行動
		/// </summary>
		private bool _travelerAction() {
			data.Character chara = GetCharacter();
			int ratio = 0;
			// The leaving threshold grows with trips made: 0 with none, 30 after one, 100 from two
			// on.
			if(towardFacilityCount_ >= 2) {
				ratio = 100;
			} else if(towardFacilityCount_ == 1) {
				ratio = 30;
			} else if(towardFacilityCount_ == 0) {
				ratio = 0;
			}
			if(AppData.Random(100) < ratio) {
				return false;
			}
			var targetd = new Vector();
			Building[] allFacilities = apdat_.map_.GetMapChips(524288);
			// The static line-length scratch grows to the facility count; entries start at -1.
			if(_travelerAction_tmp.Length < allFacilities.Length) {
				_travelerAction_tmp = new int[allFacilities.Length];
			}
			var targetNums = _travelerAction_tmp;
			var minNum = int.MaxValue;
			AppData.ArrayInit(targetNums, -1);
			for(int i = 0;i < allFacilities.Length;i++) {
				Building around = allFacilities[i];
				int modelIndex = AppData.Search(apdat_.salableChipModels_, around.model_.id_);
				// Models already bought from are skipped. Workshops count only the stock of
				// products whose save flag is 1, and are skipped when that is nothing.
				if(visitedChipCount_[modelIndex] > 0) {
					continue;
				}
				int stockTotal = around.GetStockTotal();
				if(around.model_.type_ == ChipModel.TYPE_WORKSHOP) {
					stockTotal = 0;
					for(int l = 0;l < around.model_.productItems_.Length;l++) {
						data.ItemData item = apdat_.itemData_[around.model_.productItems_[l]];
						if(apdat_.save_.ints[35 + item.id_] == 1) {
							stockTotal += around.stock_[item.id_];
						}
					}
					if(stockTotal <= 0) {
						continue; // 売れるものがない
					}
				}
				int queueNum = apdat_.GetQueueNum((int)around.mapchip_.xi_, (int)around.mapchip_.yi_, 1);
				// Empty facilities are kept only as fallbacks, together with their line length,
				// and the shortest line is tracked.
				if(stockTotal <= 0) {
					targetNums[i] = queueNum;
					if(queueNum < minNum) {
						minNum = queueNum;
					}
				} else {
					// Two stock units are subtracted per person in line, and a non-sale facility
					// with anyone queued counts as empty. The weight is 1000 + 500 per unit,
					// doubled for affinity 1, halved for −1 and divided by 10 for non-sale
					// facilities. Example: a sale building with stock 3 and one person in line
					// keeps 1 unit, so 1500, or 3000 with affinity.
					stockTotal -= (queueNum * 2);
					if(around.model_.type_ != ChipModel.TYPE_SALE && queueNum > 0) {
						stockTotal = 0; // 売れないものだったら列に並んでるようじゃあかん
					}
					if(stockTotal <= 0) {
						continue;
					}
					int total = 0;
					if(stockTotal > 0) {
						total = 1000 + stockTotal * 500;
					} else {
						total = 100 / (queueNum + 1);
					}
					int aff = chara.GetAffinity(around.model_);
					if(aff == 1) {
						total = AppData.ClampMin(total * 200 / 100, 1);
					}
					if(aff == -1) {
						total = AppData.ClampMin(total * 50 / 100, 1);
					}
					if(around.model_.type_ != ChipModel.TYPE_SALE) {
						total = AppData.ClampMin(total / 10, 1);
					}
					if(stockTotal == 0) {
						total = 1;
					}
					around.points_ = total;
					targetd.AddElement(around);
				}
			}
			if(targetd.Size() == 0) {
				// Nothing worth buying on the first trip: every empty facility with the shortest
				// line gets weight 100.
				if(towardFacilityCount_ == 0 && minNum != int.MaxValue) {
					targetd.RemoveAllElements();
					for(int i = 0;i < allFacilities.Length;i++) {
						if(targetNums[i] != minNum) {
							continue;
						}
						targetd.AddElement(allFacilities[i]);
						allFacilities[i].points_ = 100;
					}
				}
				if(targetd.Size() == 0) {
					return false;
				}
			}
			// Targets go through AdjustLinkedBuildings with a route map built for range MOVE_RANGE
			// (21), and each chip's building points_ becomes its weight. points_ lives on the
			// shared Building, so it is written just before being read.
			var mapPos = apdat_.map_.GetCellLocation(this.x_, this.y_);
			RouteNode[][] routeMap = apdat_.map_.GetRouteMapDFS(mapPos[0], mapPos[1], MOVE_RANGE, null);
			MapChip[] targets = apdat_.AdjustLinkedBuildings(apdat_.BuildingVectorToArray(targetd), routeMap, false);
			int i1 = 0;
			int[] ratios = new int[targets.Length];
			for(int i = 0;i < targets.Length;i++) {
				ratios[i] = targets[i].GetBuilding().points_;
			}
			i1 = AppData.RandomChoice(ratios);
			if(i1 == -1) {
				return false;
			}
			MapChip chip = targets[i1];
			// The traveler commits: visit_ is set, the line is joined and the trip is counted.
			this.visit_ = chip.GetBuilding();
			SetQueue(QUEUETYPE_VISIT, (int)chip.xi_, (int)chip.yi_, 0);
			towardFacilityCount_++;
			return true;
		}
		/// <summary>
		/// 作業員の行動
		/// </summary>
		private void VillagerAction() {
			// Villager priorities, in order: deliver carried goods when there is no job; supply
			// the factory; models 111 and 112; go to the workplace; find a home or camp; rest when
			// exhausted; search for a job.
			if(this.pickItemNum_ > 0 && this.workshop_ == null) {
				Vector targets = new Vector();
				for(int i = 0;i < apdat_.map_.buildings_.Size();i++) {
					Building building = (Building)apdat_.map_.buildings_.ElementAt(i);
					data.ChipModel model = building.model_;
					if(model.type_ != ChipModel.TYPE_STOCK && model.type_ != ChipModel.TYPE_SALE) {
						continue;
					}
					int stockTotal = building.GetStockTotal();
					int stockMax = building.GetStockMax();
					int points = 0;
					// Stock buildings take materials and sale buildings take items they sell. Each
					// acceptable item scores 1, plus 10 per unit that still fits. Example: 3
					// materials for a stock with 2 free spaces gives 1 + 20 = 21.
					for(int n = 0;n < this.pickItemNum_;n++) {
						data.ItemData pickItem = apdat_.itemData_[this.pickItem_[n][0]];
						int num = this.pickItem_[n][1];
						if(model.type_ == ChipModel.TYPE_STOCK) {
							if(pickItem.category_ != ItemData.CATEGORY_MATERIAL) {
								num = 0;
							}
						} else if(model.type_ == ChipModel.TYPE_SALE) {
							if(!model.CheckSale(pickItem.id_)) {
								num = 0;
							}
						}
						if(num > 0) {
							points++;
						}
						num = AppData.ClampMax(num, stockMax - stockTotal);
						stockTotal += num;
						points += num * 10;
					}
					if(points == 0) {
						continue;
					}
					building.points_ = points;
					targets.AddElement(building);
				}
				if(targets.Size() > 0) {
					var mapPos = apdat_.map_.GetCellLocation(this.x_, this.y_);
					// Targets are filtered with a route map built for range WORK_RANGE (10). The
					// highest points win, and with none the villager goes home.
					RouteNode[][] routeMap = apdat_.map_.GetRouteMapDFS(mapPos[0], mapPos[1], WORK_RANGE, null);
					MapChip[] targetChips = apdat_.AdjustLinkedBuildings(apdat_.BuildingVectorToArray(targets), routeMap, false);
					MapChip targetChip = null;
					int targetPoints = int.MinValue;
					for(int i = 0;i < targetChips.Length;i++) {
						int points = targetChips[i].GetBuilding().points_;
						if(points > targetPoints) {
							targetPoints = points;
							targetChip = targetChips[i];
						}
					}
					if(targetChip != null) {
						SetQueue(QUEUETYPE_PUT, (int)targetChip.xi_, (int)targetChip.yi_, 0);
						return;
					}
				}
				ReturnHome();
				return;
			}
			if(this.workshop_ != null && this.workshop_.model_.type_ == ChipModel.TYPE_FACTORY && this.workshop_.GetProductItem() == -1) {
				this.workshop_.SetProductItem(ChoiceProductItem());
			}
			if(this.workshop_ != null && workshop_.model_.type_ == ChipModel.TYPE_FACTORY && workshop_.GetProductItem() != -1) {
				
				data.ItemData item = apdat_.itemData_[this.workshop_.GetProductItem()];
				
				if(facilityStock_ == null) {
					facilityStock_ = new int[apdat_.itemData_.Length];
				}
				int[] stock = facilityStock_;
				
				int productNum = GetProductNum(item, workshop_, true);
				// Not even one batch is possible and nothing is in progress. Nearby material
				// stores are scored by a simulated fetch within the carrying room; their stock is
				// copied into facilityStock_ so the buildings stay untouched.
				if(productNum == 0 && this.workshop_.productTime_ == 0) {
					int targetPoints = int.MinValue;
					Building targetBuilding = null;
					var locations = this.workshop_.GetAroundBuildings();
					for(int i = 0;i < locations.Length;i++) {
						Building around = (Building)locations[i][0];
						int range = ((JInteger)locations[i][1]).IntValue();
						if(!around.model_.CheckMaterialStock()) {
							continue;
						}
						JSystem.Arraycopy(around.stock_, 0, stock, 0, stock.Length);
						int pickTotal = GetCarryMax() - GetPickTotal();
						int points = 0;
						// n is the batch number. For batch n each material needs count·n, and the
						// missing part is taken within the room left and the source stock. Batch 1
						// scores 100·num/count per material, later batches a tenth of that (at
						// least 1). A batch that adds nothing stops the loop. Example: 2 of A
						// needed, none held, source has 3: batch 1 takes 2 (100), batch 2 takes 1
						// (50, so 5), batch 3 takes nothing: 105.
						for(int n = 1;pickTotal > 0 && n < GetCarryMax() - workshop_.stock_[item.id_];n++) {
							bool doBrk = true;
							for(int n2 = 0;n2 < item.productMaterial_.Length;n2++) {
								int itemId = item.productMaterial_[n2][0];
								int stockValue = item.productMaterial_[n2][1];
								int alreadyStock = GetPick(itemId) + workshop_.stock_[itemId];
								if(stockValue * n > alreadyStock) {
									int num = stockValue - AppData.ClampMin((alreadyStock) - (stockValue * (n - 1)), 0);
									num = AppData.ClampMax(num, pickTotal);
									num = AppData.ClampMax(num, stock[itemId]);
									if(num <= 0) {
										continue;
									}
									pickTotal -= num;
									stock[itemId] -= num;
									int temp = (num * 100 / stockValue);
									if(n != 1) {
										temp = AppData.ClampMin(temp / 10, 1);
									}
									points += temp;
									doBrk = false;
								}
							}
							if(doBrk) {
								break;
							}
						}
						if(points <= 0) {
							continue;
						}
						// A distance weight from Graph.Easing scales the score, and the best store
						// gets a PICK line.
						int rangeRate = Graph.Easing(100, 5, 15, range, -20);
						points *= rangeRate;
						if(targetPoints < points) {
							targetPoints = points;
							targetBuilding = around;
						}
					}
					if(targetBuilding != null) {
						SetQueue(Human.QUEUETYPE_PICK, (int)targetBuilding.mapchip_.xi_, (int)targetBuilding.mapchip_.yi_, 0);
						return;
					}

					// Finished goods are waiting in the factory, so the villager goes there.
					// ArriveQueue then clears the product so Control's shipping branch runs.
					if(this.workshop_.stock_[item.id_] > 0) {
						SetQueue(Human.QUEUETYPE_WORKSHOP, (int)this.workshop_.mapchip_.xi_, (int)this.workshop_.mapchip_.yi_, 0);
						return;
					}
					// Idle at the factory. The first four tries step aside near the center (+14,
					// +7, and from the third try another −10, +5) when more than 2 px away. The
					// first try waits, looks around and picks a product again; later tries give up
					// the job.
					if(this.GetBuilding() == workshop_) {
						this.factoryIdleCount_++;
						if(this.factoryIdleCount_ <= 4) {
							int[] pos = this.workshop_.mapchip_.GetCenter();
							pos[0] += 14;
							pos[1] += 7;
							if(this.factoryIdleCount_ > 2) {
								pos[0] -= 10;
								pos[1] += 5;
							}
							float bdx = pos[0] - this.x_;
							float bdy = pos[1] - this.y_;
							if(bdx * bdx + bdy * bdy > 2 * 2) {
								AddCommandMove(pos);
							}
						}
						if(this.factoryIdleCount_ <= 1) {
							AddCommandWait(20);
							AddCommandHead(-1, 22);
							AddCommandWait(10);
							AddCommandChoiseProduct();
						} else {
							SetWorkshop(null);
							ChangeState(STATE_NORMAL);
						}
						return;
					}
				}
			}
			if(this.workshop_ != null && this.workshop_.model_.id_ == 111) { // 植林
				if(this.GetPick(1) > 0) {
					SetQueue(Human.QUEUETYPE_WORKSHOP, (int)this.workshop_.mapchip_.xi_, (int)this.workshop_.mapchip_.yi_, 0);
					return;
				}
				if(this.power_ <= 0) {
					this.ReturnHome();
					return;
				}
				// doObserve is true once the hatchet flag is set or the villager stands at the
				// workshop; only then do buildings without output count.
				bool doObserve = this.Check(FLAG_HATCHET) || this.GetBuilding() == this.workshop_;
				int stockSpace = this.workshop_.GetStockSpace();
				if(stockSpace <= 0) {
					SetWorkshop(null);
					ChangeState(STATE_NORMAL);
					return;
				}
				var locations = this.workshop_.GetAroundBuildings();
				int[] ratios = new int[locations.Length];
				// Scoring of logging buildings: output equal to the free space scores 10000; other
				// output scores 2000 + 2000·output/space, at most 4000 (3 of 6 gives 3000); with
				// doObserve, a building without output scores 100 + 900·progress/time, at most
				// 1000 (half done gives 550). Buildings under construction without output are
				// skipped, and a distance weight from Graph.Easing follows.
				for(int i = 0;i < locations.Length;i++) {
					Building around = (Building)locations[i][0];
					if(around.model_.type_ != ChipModel.TYPE_LOGGING) {
						continue;
					}
					int dropItem = around.param_[1];
					if(dropItem == 0 && around.IsConstructing()) {
						continue;
					}
					int ratio = 0;
					if(dropItem > 0) {
						if(dropItem == stockSpace) {
							ratio = 10000;
						} else {
							ratio = AppData.ClampMax(2000 + dropItem * 2000 / stockSpace, 4000);
						}
					} else if(doObserve) {
						ratio = AppData.ClampMax(100 + around.param_[0] * 900 / around.model_.GetLoggingTime(), 1000);
					}
					if(ratio == 0) {
						continue;
					}
					int range = ((JInteger)locations[i][1]).IntValue();
					int rate = Graph.Easing(100, 30, MOVE_RANGE, range, 0);
					ratios[i] = AppData.ClampMin((ratio * rate) / 100, 1);
				}
				// With no target, an observing villager ends the job. Otherwise the villager is
				// sent to the workshop first, which makes doObserve true on the next try.
				int targetIndex = AppData.GetMaxIndex(ratios);
				if((targetIndex != -1) && (ratios[targetIndex] == 0)) {
					targetIndex = -1;
				}
				if(targetIndex == -1 && (doObserve)) {
					SetWorkshop(null);
					ChangeState(STATE_NORMAL);
					return;
				}
				if(targetIndex == -1) {
					SetQueue(QUEUETYPE_WORKSHOP, (int)this.workshop_.mapchip_.xi_, (int)this.workshop_.mapchip_.yi_, 0);
					return;
				}
				Building building = (Building)locations[targetIndex][0];
				// The hatchet flag marks the trip, then the villager lines up at the logging
				// building.
				flag_ |= Human.FLAG_HATCHET;
				SetQueue(QUEUETYPE_LOGGING, (int)building.mapchip_.xi_, (int)building.mapchip_.yi_, 0);
				return;
			}
			// Mining uses the same scoring, but carried items 2 or 3 trigger delivery, and mining
			// buildings under construction are not skipped.
			if(this.workshop_ != null && this.workshop_.model_.id_ == 112) { // 採掘
				if(this.GetPick(2) > 0 || this.GetPick(3) > 0) {
					SetQueue(Human.QUEUETYPE_WORKSHOP, (int)this.workshop_.mapchip_.xi_, (int)this.workshop_.mapchip_.yi_, 0);
					return;
				}
				if(this.power_ <= 0) {
					this.ReturnHome();
					return;
				}
				bool doObserve = this.Check(FLAG_PICKAXE) || this.GetBuilding() == this.workshop_;
				int stockSpace = this.workshop_.GetStockSpace();
				if(stockSpace <= 0) {
					SetWorkshop(null);
					ChangeState(STATE_NORMAL);
					return;
				}
				var locations = this.workshop_.GetAroundBuildings();
				int[] ratios = new int[locations.Length];
				for(int i = 0;i < locations.Length;i++) {
					Building around = (Building)locations[i][0];
					if(around.model_.type_ != ChipModel.TYPE_MINING) {
						continue;
					}
					int dropItem = around.param_[1];
					int ratio = 0;
					if(dropItem > 0) {
						if(dropItem == stockSpace) {
							ratio = 10000;
						} else {
							ratio = AppData.ClampMax(2000 + dropItem * 2000 / stockSpace, 4000);
						}
					} else if(doObserve) {
						ratio = AppData.ClampMax(100 + around.param_[0] * 900 / around.model_.GetMiningTime(), 1000);
					}
					if(ratio == 0) {
						continue;
					}
					int range = ((JInteger)locations[i][1]).IntValue();
					int rate = Graph.Easing(100, 30, MOVE_RANGE, range, 0);
					ratios[i] = AppData.ClampMin((ratio * rate) / 100, 1);
				}
				int targetIndex = AppData.GetMaxIndex(ratios);
				if((targetIndex != -1) && (ratios[targetIndex] == 0)) {
					targetIndex = -1;
				}
				if(targetIndex == -1 && (doObserve)) {
					SetWorkshop(null);
					ChangeState(STATE_NORMAL);
					return;
				}
				if(targetIndex == -1) {
					SetQueue(QUEUETYPE_WORKSHOP, (int)this.workshop_.mapchip_.xi_, (int)this.workshop_.mapchip_.yi_, 0);
					return;
				}
				Building building = (Building)locations[targetIndex][0];
				flag_ |= Human.FLAG_PICKAXE;
				SetQueue(QUEUETYPE_MINING, (int)building.mapchip_.xi_, (int)building.mapchip_.yi_, 0);
				return;
			}
			if(this.workshop_ != null) {
				SetQueue(Human.QUEUETYPE_WORKSHOP, (int)this.workshop_.mapchip_.xi_, (int)this.workshop_.mapchip_.yi_, 0);
				return;
			}
			// Homeless: every 20th call retries ReturnHome, with a balloon only at count 40, once
			// per 200-call cycle. If still homeless, and the chip lacks flag 4 or has flag 16, the
			// villager walks to GetCamp's chip and faces right or down at random.
			if(this.house_ == null) {
				if((this.searchHomeCount_ % 20) == 0) {
					this.ReturnHome(searchHomeCount_ == 40);
				}
				searchHomeCount_ = (searchHomeCount_ + 1) % (20 * 10);
				MapChip around = GetMapChip();
				if(this.house_ == null) {
					if(!around.Check(4) || around.Check(16)) {
						around = GetCamp(around.xi_, around.yi_);
						if(around != null) {
							var pos = around.GetCenter();
							this.MoveStart(pos[0], pos[1], 0, false, 0);
							this.AddCommandRotate((AppData.Random(2) == 0 ? Human.DIR_RIGHT : Human.DIR_DOWN));
						}
					}
				}
				return;
			}
			if(this.power_ <= 0) {
				ReturnHome();
				return;
			}
			// A villager at home searches for a job only every 10 to 19 calls.
			if(this.state_ == STATE_HOME) {
				if((this.jobSearchWait_ -= 1) > 0) {
					return;
				}
			}
			// A failed search sends a villager who is not home back home. A success calls
			// ChangeState(NORMAL), so the wait is reset only while still at home.
			bool rst = ChoiceWorkshop();
			if(!rst && (this.state_ != STATE_HOME)) {
				ReturnHome();
			}
			if(this.state_ == STATE_HOME) {
				jobSearchWait_ = 10 + AppData.Random(10);
			}
		}
		/// <summary>
		/// サーチ中に判定したときに参照
		/// </summary>
		private bool[][] getCamp_check;
		/// <summary>
		/// 出発チップから行ける道のない一番近い建物を返します。<br>
		/// 
		/// </summary>
		private MapChip GetCamp(int x, int y) {
			// Breadth-first search over map cells from (x, y), using the AppData.DIRECT1 steps. It
			// returns the first cell with territory state 2 or 3, flag 4 set, flag 16 clear and no
			// slope, or null. Cells are marked when taken from the front of cue.
			if(!apdat_.map_.CheckDataRange(x, y)) {
				return null;
			}
			if(getCamp_check == null) {
				// Per-instance visited grid, allocated once to the map size and cleared on each
				// call.
				getCamp_check = JTool.MakeArray<bool[][]>(new int[] { apdat_.map_.GetHeightNum(), apdat_.map_.GetWidthNum() });
			}
			var check = getCamp_check;
			AppData.ArrayInit(check, false);
			Vector<int[]> cue = new Vector<int[]>();
			cue.AddElement(new int[2] { x, y, });
			while(cue.Size() > 0) {
				int[] pos = (int[])cue.ElementAt(0);
				cue.RemoveElementAt(0);
				MapChip mapchip = apdat_.map_.mapchips_[pos[1]][pos[0]];
				check[mapchip.yi_][mapchip.xi_] = true;
				data.TerritoryData td = mapchip.GetTerritoryData();
				if((td.state_ == 2 || td.state_ == 3)) {	// 買った土地
					if(mapchip.Check(4) && !(mapchip.Check(16)) && mapchip.GetSlopeIndex() == -1) {
						return mapchip;
					}
				}
				for(int i = 0;i < AppData.DIRECT1.Length;i++) {
					int nextX = pos[0] + AppData.DIRECT1[i][0];
					int nextY = pos[1] + AppData.DIRECT1[i][1];
					if(!(apdat_.map_.CheckDataRange(nextX, nextY)) || check[nextY][nextX]) {
						continue;
					}
					cue.AddElement(new int[2] { nextX, nextY, });
				}
			}
			return null;
		}
		/// <summary>
		/// 家に帰る
		/// </summary>
		public void ReturnHome() {
			this.ReturnHome(true);
		}
		/// <summary>
		/// 家に帰る
		/// </summary>
		public void ReturnHome(bool fukidashi) {
			// Leaves the line, the script and the job first. The old workshop is kept in a local
			// for the balloon check below.
			ClearQueue();
			ClearScript();
			Building workshop = workshop_;
			SetWorkshop(null);
			bool isFirst = (house_ == null);
			// No house yet: claim a free, finished house from modelTypeTable_[1]. With several,
			// the nearest by Manhattan distance in cells wins.
			if(this.house_ == null) {
				Vector houses = apdat_.map_.modelTypeTable_[1];
				Vector homes = new Vector();
				for(int i = 0;i < houses.Size();i++) {
					Building house = (Building)houses.ElementAt(i);
					if(house.human_ == null && !house.IsConstructing()) {
						homes.AddElement(house);
					}
				}
				if(homes.Size() == 1) {
					Building home = (Building)homes.FirstElement();
					this.house_ = home;
					home.human_ = this;
				} else if(homes.Size() > 1) {
					var pos = this.GetLocation();
					Building target = null;
					int distance = int.MaxValue;
					for(int i = 0;i < homes.Size();i++) {
						Building home = (Building)homes.ElementAt(i);
						int dist = JMath.Abs(home.mapchip_.xi_ - pos[0]) + JMath.Abs(home.mapchip_.yi_ - pos[1]);
						if(dist < distance) {
							target = home;
							distance = dist;
						}
					}
					this.house_ = target;
					target.human_ = this;
				}
			}
			// Still homeless: stay NORMAL, showing balloon 3 if asked.
			if(this.house_ == null) {
				ChangeState(STATE_NORMAL);
				if(fukidashi) {
					SetFukidashi(3, 40);
				}
				return;
			}
			// The house is under construction: wait beside it at drawX_ + 50, drawY_ + 15, walking
			// there only when more than √3 px away.
			if(this.house_.IsConstructing()) {
				var x = this.house_.mapchip_.drawX_ + 60 - 10;
				var y = this.house_.mapchip_.drawY_ + 15;
				ChangeState(Human.STATE_NORMAL);
				float bdx = this.x_ - x;
				float bdy = this.y_ - y;
				if(bdx * bdx + bdy * bdy > 3) {
					this.MoveStart(x, y, 0, false, 0);
					AddCommandRotate(DIR_LEFT);
				}
				return;
			}
			if(state_ == STATE_HOME) {
				return;
			}
			MapChip mapchip = this.house_.mapchip_;
			// state_ is still WORKSHOP here because SetWorkshop does not change it. An exhausted
			// worker shows balloon 2 and, at a workshop flagged 131072, waits 25 calls first.
			if(state_ == STATE_WORKSHOP && power_ <= 0) {
				SetFukidashi(2, 20);
				if(workshop != null && workshop.Check(131072)) {
					AddCommandWait(25);
				}
			}
			SetQueue(QUEUETYPE_HOME, (int)mapchip.xi_, (int)mapchip.yi_, 0);
			// The first house claimed triggers event 131 once. eventNum_ is raised now, and the
			// event runs as a command after the line.
			if(isFirst) {
				if(!apdat_.CheckAlreadyEvent(131)) {
					apdat_.eventNum_[131]++;
					this.AddCommandEvent(131);
				}
			}
		}
		/// <summary>
		/// 境界矩形を取得
		/// <br>
		/// [0]=左、[1]=上、[2]=右、[3]=下
		/// 
		/// </summary>
		public int[] GetBoundingRect() {
			ResourceManager res = GetResource();
			// Reads row 0 of paintInfo_, so the result is valid only after UpdatePaintInfo.
			int[] rect = apdat_.GetBRectSeb(
				res.seb[paintInfo_[0][3]],
				paintInfo_[0][5],
				paintInfo_[0][6],
				paintInfo_[0][4]
			);
			return rect;
		}
		/// <summary>
		/// 使うリソースをゲット
		/// </summary>
		/// <returns> リソース </returns>
		public ResourceManager GetResource() {
			ResourceManager resource = apdat_.resBody_;
			return resource;
		}
		/// <summary>
		/// 描画情報を更新
		/// </summary>
		/// <param name="offsetX"> 物を置く位置をずらします </param>
		/// <param name="offsetY"> 物を置く位置をずらします </param>
		public void UpdatePaintInfo(int offsetX, int offsetY) {
			// Rebuilds the draw rows for this frame. Row 0 is the body at the smoothed position,
			// lifted by the terrain height and h_, with depth (y − h_)·100. It uses sprite set 3
			// by default, 13 when a type-0 character carries goods, and 17 when character flag 16
			// is set.
			data.Character chara = GetCharacter();
			paintCalcOffsetX_ = offsetX;
			paintCalcOffsetY_ = offsetY;
			paintNum_         = 0;
			var wx = drawX_;
			int wy = drawY_;
			int wy2 = wy - GetHeight();
			var mapPos = apdat_.map_.GetCellLocation(x_, y_);
			MapChip onChip = apdat_.map_.mapchips_[mapPos[1]][mapPos[0]];

			int[] info = AddPaintInfo();
			info[1] = -1;
			info[5] = wx + offsetX;
			info[6] = wy2 + offsetY - h_;
			info[0] = 1;
			int body = 3;
			if(chara.type_ == 0 && GetPickTotal() > 0) {
				body = 13;
			}
			if(chara.Check(16)) {
				body = 17;
			}
			info[2] = (wy - h_) * 100;
			info[3] = apdat_.GetRotateBody(body, dir_);
			// Walk frames advance every 4 frames at a move multiplier of 100 or less, every 3 up
			// to 150, otherwise every 2. Frame 10 at 120 gives frame 3 before wrapping.
			var magnify = chara.GetMoveMagnifying();
			if(magnify <= 100) {
				info[4] = (frame_ / 4) % apdat_.resBody_.seb[body].GetMaxFrame();
			} else if(magnify <= 150) {
				info[4] = (frame_ / 3) % apdat_.resBody_.seb[body].GetMaxFrame();
			} else {
				info[4] = (frame_ / 2) % apdat_.resBody_.seb[body].GetMaxFrame();
			}
			// On a chip with flag 16, the human's top-view position is split into a 3 × 3 grid
			// over the chip (dx and dy 0..2). The chip's frame lists the cells where the normal
			// body is drawn; any other cell draws sprite set 37 instead and returns. Example:
			// frame 1 with dx 0 draws the body.
			if(onChip != null && onChip.Check(16)) {
				int roofRotate = onChip.GetFrame();
				int[] src1 = null;
				src1 = apdat_.TransormTopView(onChip.drawX_ + 30, onChip.drawY_ + (0));
				int baseX = src1[0];
				int baseY = src1[1];
				src1 = apdat_.TransormTopView(onChip.drawX_ + (30), onChip.drawY_ + (30));
				int divX = src1[0] - baseX;
				int divY = src1[1] - baseY;
				src1 = apdat_.TransormTopView((int)this.x_, (int)this.y_);
				// Each axis is measured in thirds of the top-view span of the chip's edge: an
				// offset of 12 in a span of 30 gives 36 / 30 = 1.
				int dx = AppData.Clamp((src1[0] - baseX) * 3 / divX, 0, 2);
				int dy = AppData.Clamp((src1[1] - baseY) * 3 / divY, 0, 2);
				bool ok = true;
				switch(roofRotate) {
					case 1: {
							if(dx == 0) {
								ok = false;
							}
						}
						break;
					case 2: {
							if(dx == 0 || dx == 2) {
								ok = false;
							}
						}
						break;
					case 3: {
							if(dx == 0 || (dx == 2 && dy == 2)) {
								ok = false;
							}
						}
						break;
					case 4: {
							if(dx == 0 || (dx == 2 && dy == 0)) {
								ok = false;
							}
						}
						break;
					case 5: {
							if(dx == 0 || (dx == 2 && (dy == 0 || dy == 2))) {
								ok = false;
							}
						}
						break;
					case 6: {
							if(dy == 0) {
								ok = false;
							}
						}
						break;
					case 7: {
							if(dy == 0 || dy == 2) {
								ok = false;
							}
						}
						break;
					case 8: {
							if(dy == 0 || (dy == 2 && dx == 2)) {
								ok = false;
							}
						}
						break;
					case 9: {
							if(dy == 0 || (dy == 2 && dx == 0)) {
								ok = false;
							}
						}
						break;
					case 10: {
							if(dy == 0 || (dy == 2 && (dx == 0 || dx == 2))) {
								ok = false;
							}
						}
						break;
					case 11: {
							if(dx == 0 || dy == 0) {
								ok = false;
							}
						}
						break;
					case 12: {
							if(dx == 0 || dy == 0 || (dx == 2 && dy == 2)) {
								ok = false;
							}
						}
						break;
					case 13: {
							if(dx == 2 || dy == 2) {
								ok = false;
							}
						}
						break;
					case 14: {
							if(dx == 2 || dy == 2 || (dx == 0 && dy == 0)) {
								ok = false;
							}
						}
						break;
					case 15: {
							if(dy == 2) {
								ok = false;
							}
						}
						break;
					case 16: {
							if(dy == 2 || (dx == 0 && dy == 0)) {
								ok = false;
							}
						}
						break;
					case 17: {
							if((dy == 2) || (dx == 2 && dy == 0)) {
								ok = false;
							}
						}
						break;
					case 18: {
							if((dy == 2) || ((dx == 0 || dx == 2) && dy == 0)) {
								ok = false;
							}
						}
						break;
					case 19: {
							if(dx == 2) {
								ok = false;
							}
						}
						break;
					case 20: {
							if(dx == 2 || (dx == 0 && dy == 0)) {
								ok = false;
							}
						}
						break;
					case 21: {
							if(dx == 2 || (dx == 0 && dy == 2)) {
								ok = false;
							}
						}
						break;
					case 22: {
							if(dx == 2 || (dx == 0 && (dy == 0 || dy == 2))) {
								ok = false;
							}
						}
						break;
					case 23: {
							if(dx == 0 || dy == 2) {
								ok = false;
							}
						}
						break;
					case 24: {
							if(dx == 0 || dy == 2 || (dx == 2 && dy == 0)) {
								ok = false;
							}
						}
						break;
					case 25: {
							if(dx == 2 || dy == 0) {
								ok = false;
							}
						}
						break;
					case 26: {
							if(dx == 2 || dy == 0 || (dx == 0 && dy == 2)) {
								ok = false;
							}
						}
						break;
					case 27: {
							if(dx == 0 && dy == 0) {
								ok = false;
							}
						}
						break;
					case 28: {
							if(dx == 0 || dx == 2) {
								if(dy == 0) {
									ok = false;
								}
							}
						}
						break;
					case 29: {
							if((dx == 0 || dx == 2) && dy == 0 || (dx == 2 && dy == 2)) {
								ok = false;
							}
						}
						break;
					case 30: {
							if((dx == 0 || dx == 2) && dy == 0 || ((dx == 0 || dx == 2) && dy == 2)) {
								ok = false;
							}
						}
						break;
					case 31: {
							if((dx == 0 || dx == 2) && dy == 2 || (dx == 2 && dy == 0)) {
								ok = false;
							}
						}
						break;
					case 32: {
							if(dx == 0 || dx == 2) {
								if(dy == 2) {
									ok = false;
								}
							}
						}
						break;
					case 33: {
							if(dx == 0 && dy == 2) {
								ok = false;
							}
						}
						break;
					case 34: {
							if(dx == 0 || dx == 2 || dy == 2) {
								ok = false;
							}
						}
						break;
					case 35: {
							if(dy == 0 || dy == 2 || dx == 2) {
								ok = false;
							}
						}
						break;
					case 36: {
							if(dx == 0 || dx == 2 || dy == 0) {
								ok = false;
							}
						}
						break;
					case 37: {
							if(dx == 0 || dy == 0 || dy == 2) {
								ok = false;
							}
						}
						break;
					case 38: {
							if(dx != 1 || dy != 1) {
								ok = false;
							}
						}
						break;
					case 39: {
							if(dx == 0 || dx == 2) {
								ok = false;
							}
						}
						break;
					case 40: {
							if(dy == 0 || dy == 2) {
								ok = false;
							}
						}
						break;
				}
				if(ok) {
					info[0] = 3;
					info[3] = 37;
					info[4] = (frame_ / 5) % 2;
					headCenterX_ = info[5] - offsetX;
					headTopY_ = info[6] - offsetY;
					return;
				}
			}
			// During SCR_APPEAR the script's counter drives drawing. Below 5 nothing is drawn. The
			// next two values move the body to x −100. Up to 13 the body moves 35 px up with body
			// frame 5, then 6 from 7, plus a shadow row and, before 12, a second row above it.
			// From 14 on, the pose settles. A resCom_ row shows frame appearTime / 2 while such a
			// frame exists.
			int[] firstScript = this.GetFirstScript();
			int type = -1;
			if(firstScript != null) {
				type = firstScript[0];
			}
			if(type == SCR_APPEAR) {
				if(firstScript[1] < 5) {
					paintNum_ = 0;
				} else {
					int appearTime = firstScript[1] - 5;
					info[3] = apdat_.GetRotateBody(7, dir_);
					info[4] = 0;
					if(appearTime < 2) {
						info[5] = -100;
					} else if(appearTime < 14) {
						int frame = 5;
						if(appearTime >= 7) {
							frame = 6;
						}
						info[3] = 22;
						info[6] = offsetY + AppData.Easing2(wy2, wy2 - 35, 14, appearTime, 80);
						info[4] = apdat_.GetBodyFrame(chara, frame, 0, false, 0);
						if(appearTime >= 6) {
							info[2] += 2;
						}
						int[] ground = AddPaintInfo();
						ground[5] = wx + offsetX;
						ground[6] = wy - this.GetHeight() + offsetY;
						ground[0] = 3;
						ground[3] = 28;
						ground[4] = chara.shadow_;
						ground[2] = info[2] - 1000;
						if(appearTime < 12) {
							ground = AddPaintInfo();
							ground[5] = info[5];
							ground[6] = info[6] - 35;
							ground[0] = 0;
							ground[3] = 14;
							ground[4] = 7;
							ground[2] = info[2] + 10;
						}
					} else {
						info[3] = 22;
						info[4] = apdat_.GetBodyFrame(chara, 0, 0, false, 0);
					}
					int mapResId = appearTime / 2;
					if(0 <= mapResId && mapResId < apdat_.resCom_.seb[5].GetMaxFrame()) {
						int[] map = AddPaintInfo();
						map[5] = wx + offsetX;
						map[6] = wy - GetHeight() + offsetY;
						map[0] = 4;
						map[3] = 6;
						map[4] = mapResId;
						map[2] = info[2] + 1;
					}
				}
			} else if(state_ == Human.STATE_WORKSHOP && workshop_ != null) {
				// Workshop poses: model 103 uses set 11 with frames from GetBodyFrame. Model 104
				// uses set 12, with frame 0 before 5, 1 before 15, then 2 and 3 alternating every
				// 6 frames (frame 21 gives 3).
				int facilityId = this.workshop_.model_.id_;
				if(facilityId == 103) {
					info[3] = apdat_.GetRotateBody(11, dir_);
					info[4] = apdat_.GetBodyFrame(info[3], frame_);
				} else if(facilityId == 104) {
					info[3] = apdat_.GetRotateBody(12, dir_);
					if(this.frame_ < 5) {
						info[4] = 0;
					} else if(frame_ < 15) {
						info[4] = 1;
					} else {
						info[4] = 2 + (frame_ - 15) / 6 % 2;
					}
				}
			} else if(type_ == Human.TYPE_TRAVELER && state_ == STATE_VISIT) {
				info[4] = 0;
			} else if(state_ == STATE_LOGGING) {
				info[3] = apdat_.GetRotateBody(21, dir_);
				info[4] = 0;
				if(frame_ >= 10) {
					int lineCounter = 0;
					int tmp = (this.frame_ - 10) % 16;
					if(tmp < (lineCounter += 2)) {
						info[4] = 1;
					} else if(tmp < (lineCounter += 4)) {
						info[4] = 2;
					} else if(tmp < (lineCounter += 2)) {
						info[4] = 3;
					} else if(tmp < (lineCounter += 2)) {
						info[4] = 4;
					} else if(tmp < (lineCounter += 2)) {
						info[4] = 5;
					} else if(tmp < (lineCounter += 2)) {
						info[4] = 6;
					} else if(tmp < (lineCounter += 2)) {
						info[4] = 7;
					}
				}
			}
			// The frame is wrapped into the sprite set's count. The head anchor comes from the
			// first sprite whose def[1] is 0 or 1, at def[6] + def[4]/2 across and def[7] +
			// def[5]/2 − 6 down.
			info[4] = info[4] % apdat_.resBody_.seb[info[3]].GetMaxFrame();
			body = info[3];
			foreach(int[] def in apdat_.resBody_.seb[body].GetSprites(info[4])) {
				if(def[1] == 0 || def[1] == 1) {
					headCenterX_ = info[5] - offsetX + def[6] + def[4] / 2;
					headTopY_ = info[6] - offsetY + def[7] + def[5] / 2 - 6;
					break;
				}
			}
		}
		/// <summary>
		/// 描画情報を追加
		/// </summary>
		/// <returns> 追加した配列 </returns>
		private int[] AddPaintInfo() {
			// Reuses existing rows. When full, the array grows by exactly one new row and the
			// earlier row arrays are carried over, so references returned before stay valid.
			if(paintNum_ >= paintInfo_.Length) {
				int[][] copy = paintInfo_;
				paintInfo_ = new int[paintNum_ + 1][];
				JSystem.Arraycopy(copy, 0, paintInfo_, 0, paintNum_);
				paintInfo_[paintNum_] = new int[10];
			}
			JSystem.Arraycopy(PAINT_INITIALIZE, 0, paintInfo_[paintNum_], 0, PAINT_INITIALIZE.Length);
			paintNum_++;
			return paintInfo_[paintNum_ - 1];
		}
		/// <summary>
		/// 姿が見えるならtrue
		/// </summary>
		public bool Visible()
		{
			// Hidden while hideCount_ runs; when removed, hidden, at home or mining; and inside a
			// workshop or shop that is not flagged 131072.
			if(hideCount_ > 0) {
				return false;
			}
			if(state_ == STATE_REMOVED) {
				return false;
			}
			if(state_ == STATE_HIDE) {
				return false;
			}
			if(state_ == STATE_HOME) {
				return false;
			}
			if(state_ == STATE_MINING) {
				return false;
			}
			if(state_ == STATE_WORKSHOP && workshop_ != null && !workshop_.Check(131072)) { // 131072=イベント中
				return false;
			}
			if(state_ == STATE_VISIT && visit_ != null && !visit_.Check(131072)) { // 131072=イベント中
				return false;
			}
			MapChip onChip = this.GetMapChip();
			int onFacilityId = (onChip != null) ? onChip.GetModelId() : -1;
			// Also hidden when standing inside a triangle over a finished chip that lacks flag
			// 131072 and is not model 111 or 112. With ex 0 its corners are (8, 14), (52, 14) and
			// (30, 25) from the chip's draw origin; type-3 chips move them in by ex = 4.
			if((onChip != null) && !onChip.IsConstructing()) {
				if(!onChip.Check(131072) && (onFacilityId != 111) && (onFacilityId != 112)) {
					float bx = onChip.drawX_;
					float by = onChip.drawY_ + 14;
					int ex = 0;
					if(onChip.GetModelType() == 3/*売店*/) {
						ex = 4;
					}
					bool hit = AppData.CheckHitPointTriangle2D(
						(float)this.x_,
						(float)this.y_,
						bx + (8),
						by,
						bx + (60) - (8f) - ex * 2,
						by - ex,
						bx + (30) - ex * 2,
						by + (15) - (4f) - ex
						);
					if(hit) {
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// 動作を変更
		/// </summary>
		public void ChangeState(int state) {
			// Visibility is sampled before the change. A human who becomes visible while
			// frmGame_.state_ is 0 stays hidden for 7 more calls.
			bool oldVisible = this.Visible();
			frame_ = 0;
			headDir_ = -1;
			this.state_ = state;
			if(state == Human.STATE_VISIT) {
				buyItem_ = -1;
				buyNum_ = 0;
			}
			if((apdat_.frmGame_.state_ == 0) && (oldVisible == false) && (this.Visible())) {
				hideCount_ = 7;
			}
			this.factoryIdleCount_ = 0;
			// Entering HOME or WORKSHOP empties the hands. Items go into the workshop's stock only
			// when entering WORKSHOP with stock enabled, and pickItemNum_ becomes 0 either way.
			if(pickItemNum_ > 0) {
				if(state == Human.STATE_HOME || state == Human.STATE_WORKSHOP) {
					if(this.state_ == Human.STATE_WORKSHOP && this.workshop_ != null && this.workshop_.CheckStockEnable()) {
						for(int i = 0;i < pickItemNum_;i++) {
							this.workshop_.AddStock(pickItem_[i][0], pickItem_[i][1]);
						}
					}
					this.pickItemNum_ = 0;
				}
			}
			// Workers face DOWN and visitors face RIGHT.
			if(state_ == STATE_WORKSHOP) {
				dir_ = DIR_DOWN;
			} else if(state_ == STATE_VISIT) {
				dir_ = DIR_RIGHT;
			}
		}
		/// <summary>
		/// スクリプトを空に
		/// </summary>
		public void ClearScript() {
			script_.RemoveAllElements();
			// Inside Script, insertion restarts at 0, so commands added after the clear become the
			// new head, in order.
			if(insertScriptIndex_ != -1) {
				insertScriptIndex_ = 0;
			}
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandMove(int x, int y) {
			// rapid 0 means the current move speed, and a negative value teleports; see Move.
			AddCommand(new int[] { SCR_MOVE, x, y, 0, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandMove(int x, int y, int rapid) {
			AddCommand(new int[] { SCR_MOVE, x, y, rapid, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandMove(int[] pos, int rapid) {
			AddCommand(new int[] { SCR_MOVE, pos[0], pos[1], rapid, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandMove(int[] pos) {
			AddCommand(new int[] { SCR_MOVE, pos[0], pos[1], 0, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandMoveStep(int x, int y, int rapid, bool side) {
			// side 1 or 0 fixes the bend side of the two-leg step; -1 lets Script pick it from the
			// facing.
			AddCommand(new int[] { SCR_MOVE_STEP, x, y, rapid, (side ? 1 : 0), });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandMoveStep(int x, int y, int rapid) {
			AddCommand(new int[] { SCR_MOVE_STEP, x, y, rapid, -1, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandMoveStep(int[] pos, bool side) {
			AddCommand(new int[] { SCR_MOVE_STEP, pos[0], pos[1], 0, (side ? 1 : 0), });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandMoveStep(int[] pos) {
			AddCommand(new int[] { SCR_MOVE_STEP, pos[0], pos[1], 0, -1, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandMoveRoute(int x, int y, int rapid, int offset) {
			// offset shifts the final point sideways, as MoveStart does.
			AddCommand(new int[] { SCR_MOVE_ROUTE, x, y, rapid, offset, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandMoveRoute(int[] pos, int rapid, int offset) {
			AddCommand(new int[] { SCR_MOVE_ROUTE, pos[0], pos[1], rapid, offset, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandMoveRoute(int[] pos) {
			AddCommand(new int[] { SCR_MOVE_ROUTE, pos[0], pos[1], 0, 0, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandMoveRoute(int x, int y) {
			AddCommand(new int[] { SCR_MOVE_ROUTE, x, y, 0, 0, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandState(int state) {
			// A third element of 1 routes the change through ChangeState.
			AddCommand(new int[] { SCR_STATE, state, 1, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandState(int state, bool init) {
			AddCommand(new int[] { SCR_STATE, state, (init) ? 1 : 0, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandRemove() {
			AddCommand(new int[] { SCR_REMOVE, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandWait(int wait, bool stopAnimation) {
			// Counts down in [1]; a stopAnimation value of 1 holds frame_ at 0.
			AddCommand(new int[] { SCR_WAIT, wait, (stopAnimation) ? 1 : 0, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandWait(int wait) {
			AddCommandWait(wait, true);
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandRotate(int dir) {
			// [2] is the pause counter used for 180° turns and starts at 0.
			AddCommand(new int[] { SCR_ROTATE, dir, 0, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandAnimation(int seb, int frame, int count) {
			AddCommand(new int[] { SCR_ANIMATION, seb, frame, count, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandFukidashi(int fukidashiNo, int time) {
			AddCommand(new int[] { SCR_FUKIDASHI, fukidashiNo, time, 0, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandFukidashi(int fukidashiNo, int time, int delay) {
			AddCommand(new int[] { SCR_FUKIDASHI, fukidashiNo, time, delay, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandPick(int item, int num) {
			AddCommand(new int[] { SCR_PICK, item, num, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandPut() {
			AddCommand(new int[] { SCR_PUT, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandQueue(int time) {
			// A time of -1 waits forever. The trailing 0 is the patience counter, so the first
			// check is immediate.
			AddCommand(new int[] { SCR_QUEUE, time, 0, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandReturn() {
			AddCommand(new int[] { SCR_RETURN, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandCharaState(int state) {
			AddCommand(new int[] { SCR_CHARA_STATE, state, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandEvent(int evtId) {
			AddCommand(new int[] { SCR_EVENT, evtId, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandFlag(int flag) {
			AddCommand(new int[] { SCR_FLAG, flag, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandFlagOn(int bits) {
			AddCommand(new int[] { SCR_FLAG_ON, bits, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandFlagOff(int bits) {
			AddCommand(new int[] { SCR_FLAG_OFF, bits, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandClearQueue() {
			AddCommand(new int[] { SCR_CLEAR_QUEUE, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandIdle() {
			AddCommand(new int[] { SCR_IDLE, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandHead(int to, int wait) {
			AddCommand(new int[] { SCR_HEAD, to, wait, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandChoiseProduct() {
			AddCommand(new int[] { SCR_CHOICE_PRODUCT, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandAppear() {
			// The trailing 0 is the call counter that Script and UpdatePaintInfo read.
			AddCommand(new int[] { SCR_APPEAR, 0, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandComeEvent() {
			AddCommand(new int[] { SCR_COME_EVENT, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandReturnHome() {
			AddCommand(new int[] { SCR_RETURN_HOME, });
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommandScriptBind(int[] script) {
			// Prefixes the nested script with SCR_SCRIPT_BIND; Script strips the prefix again
			// before running it.
			int[] bindScript = new int[script.Length + 1];
			bindScript[0] = SCR_SCRIPT_BIND;
			JSystem.Arraycopy(script, 0, bindScript, 1, script.Length);
			AddCommand(bindScript);
		}
		/// <summary>
		/// 命令を追加
		/// </summary>
		public void AddCommand(int[] script) {
			// Outside Script this appends. Inside it, the command is inserted at the current
			// position, which then advances, so several added commands keep their order.
			if(insertScriptIndex_ == -1) {
				script_.AddElement(script);
			} else {
				script_.InsertElementAt(script, insertScriptIndex_);
				insertScriptIndex_ ++;
			}
		}
		/// <summary>
		/// 指定座標に歩かせていいならtrue
		/// </summary>
		public bool Move(float x, float y, float rapid) {
			// A rapid from 0 up to 0.1 means the current move speed. A negative rapid teleports,
			// resets smoothing and reports arrival.
			if((0 <= rapid) && (rapid < 0.1f)) {
				rapid = this.GetMoveSpeed();
			}
			float xHalf = x - x_;
			float yHalf = y - y_;
			if(rapid < 0) {
				this.x_ = x;
				this.y_ = y;
				positionListNum_ = 0;
				RecordPosition();
				odx_ = 0;
				ody_ = 0;
				ovx_ = 0;
				ovy_ = 0;
				return true;
			}
			float dd = xHalf * xHalf + yHalf * yHalf;
			// Within 0.5 px counts as arrived. The velocity is not set, so the human stops.
			if(dd < 0.5f * 0.5f) {
				odx_ = 0;
				ody_ = 0;
				ovx_ = 0;
				ovy_ = 0;
				return true;
			}
			// The velocity has length min(rapid, distance), so the last step lands exactly. From
			// (0, 0) to (3, 4) at 2.23 the length is 5 and the velocity (1.338, 1.784); once less
			// than 2.23 away, the step equals the distance.
			float length = FastMath.Sqrt(dd);
			if(length < rapid && (FastMath.FloatToInnerInt(dd) >= 0/* 正常値 */)) {
				rapid = length;
			}
			this.vx_ = xHalf * rapid / length;
			this.vy_ = yHalf * rapid / length;
			this.ovx_ = this.vx_;
			this.ovy_ = this.vy_;
			this.odx_ = xHalf;
			this.ody_ = yHalf;
			return false;
		}
		/// <summary>
		/// 点(x1,y1) &gt; 点(x2,y2)の方向を返す<br>
		/// ※成分の大きい方を
		/// </summary>
		public int GetDirect(int x1, int y1, int x2, int y2) {
			// Uses the same isometric projection as Update's facing, with ties giving UP. From (0,
			// 0) to (10, 5): x3 = 20, y3 = 0, so RIGHT.
			int x = x2 - x1;
			int y = y2 - y1;
			int x3 = x + (y * 30 / 15);
			int y3 = y - (x * 15 / 30);
			float tmpX = x3 >= 0 ? x3 : -x3;
			float tmpY = y3 >= 0 ? y3 : -y3;
			if(tmpX > tmpY) {
				if(x3 < 0) {
					return Human.DIR_LEFT;
				}
				return Human.DIR_RIGHT;
			} else if(tmpX < tmpY) {
				if(y3 < 0) {
					return Human.DIR_UP;
				}
				return Human.DIR_DOWN;
			}
			return Human.DIR_UP;
		}
		/// <summary>
		/// 座標(x1,y1)から座標(x2,y2)に行くまでの道順を取得して命令に追加
		/// </summary>
		public void AddMoveCommand(int x1, int y1, int x2, int y2, int rapid, bool side) {
			// GetCrossPoint gives the bend point; legs of zero length are not added.
			int[] crosspos = apdat_.GetCrossPoint(x1, y1, x2, y2, side);
			if((crosspos[0] != x1) || (crosspos[1] != y1)) {
				AddCommandMove(crosspos[0], crosspos[1], rapid);
			}
			if((crosspos[0] != x2) || (crosspos[1] != y2)) {
				AddCommandMove(x2, y2, rapid);
			}
		}
		/// <summary>
		/// 先頭スクリプトを取得
		/// </summary>
		/// <returns> スクリプト先頭 </returns>
		public int[] GetFirstScript() {
			if(script_.elementCount == 0) {
				return null;
			}
			return (int[])script_.elementData[0];
		}
		/// <summary>
		/// スクリプトを検索して先頭から数えてn番目の値を返す
		/// </summary>
		/// <param name="id"> スクリプト先頭にある数値 </param>
		/// <returns> 見つからなかったときには-1 </returns>
		public int SearchScript(int id) {
			// Returns the index of the first command with this opcode, or -1.
			for(int i = 0; i < this.script_.elementCount; i++) {
				if((((int[])this.script_.elementData[i])[0]) == id) {
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// DFSを使用して(x,y)に移動するパスを作成して命令に追加
		/// </summary>
		/// <param name="offset"> 壁に張り付いて歩く距離 </param>
		/// <returns> 壁に張り付いたあとの位置 </returns>
		public int[] MoveStart(int x, int y, int rapid, bool justStop, int offset) {
			return MoveStart(x, y, rapid, justStop, offset, null);
		}
		/// <summary>
		/// DFSを使用して(x,y)に移動するパスを作成して命令に追加
		/// </summary>
		public int[] MoveStart(int x, int y, int rapid, bool justStop, int offset, RouteNode[][] nodeMap) {
			return MoveStart(x, y, rapid, justStop, offset, nodeMap, null);
		}
		/// <summary>
		/// DFSを使用して(x,y)に移動するパスを作成して命令に追加
		/// </summary>
		/// <param name="queue"> 法線ベクトルを描く </param>
		public int[] MoveStart(int x, int y, int rapid, bool justStop, int offset, RouteNode[][] nodeMap, int[] queue) {
			Map map = apdat_.map_;
			var lines = new Vector();
			// Builds a route from the current cell to the cell of (x, y), both clamped to the map,
			// using the supplied route map or a new one from GetRouteMap.
			int[] cpos = map.GetCellLocation((int)this.x_, (int)this.y_);
			int toX = cpos[0];
			int toY = cpos[1];
			int toX2 = AppData.Clamp(toX, 0, map.GetWidthNum() - 1);
			int toY2 = AppData.Clamp(toY, 0, map.GetHeightNum() - 1);
			cpos = map.GetCellLocation(x, y);
			int x2 = cpos[0];
			int y2 = cpos[1];
			int x3 = AppData.Clamp(x2, 0, map.GetWidthNum() - 1);
			int y3 = AppData.Clamp(y2, 0, map.GetHeightNum() - 1);
			if(nodeMap == null) {
				nodeMap = map.GetRouteMap(toX2, toY2, x3, y3, this.dir_, true);
			}
			var node = nodeMap[y3][x3];
			// A target cell the route map did not reach (bit 1 clear) is replaced by the nearest
			// reached neighbor, and the real cell is appended after the path.
			bool noDest = (node.flag_ & 1) == 0;
			if(noDest) {
				node = apdat_.GetNearNeighborNode(nodeMap, x3, y3, -1);
			}
			// offset moves the end point sideways by the step from that node to the target cell:
			// mx 1, my 0 with offset 1 adds (2, 1).
			if(node != null) {
				int mx = x3 - node.x_;
				int my = y3 - node.y_;
				x += (mx - my) * 2 * offset;
				y += (mx + my) * 1 * offset;
			}
			if(node == null) {
				MapChip chip = apdat_.GetLowestMapChip(nodeMap, x3, y3);
				if(chip != null) {
					node = nodeMap[chip.yi_][chip.xi_];
					if((node.flag_ & 1) == 0) {
						node = apdat_.GetNearNeighborNode(nodeMap, chip.xi_, chip.yi_, -1);
					}
				}
			}
			// Follows the fromX_/fromY_ links back to the start, inserting at the front, so lines
			// runs from start to end.
			while(node != null) {
				lines.InsertElementAt(node, 0);
				if(node.fromX_ == -1) {
					break;
				}
				node = nodeMap[node.fromY_][node.fromX_];
			}
			if(noDest) {
				lines.AddElement(nodeMap[y3][x3]);
			}
			var dLines = new Vector();
			for(int i = 0;i < lines.Size();i++) {
				node = (RouteNode)lines.ElementAt(i);
				cpos = apdat_.GetCellCenter((int)node.x_, (int)node.y_);
				int[] center = new int[2];
				JSystem.Arraycopy(cpos, 0, center, 0, 2);
				// Cell centers are used in between; the first point is the current position and
				// the last is the exact target.
				if(i == 0) {
					center[0] = (int)this.x_;
					center[1] = (int)this.y_;
				}
				if(i == lines.Size() - 1) {
					center[0] = x;
					center[1] = y;
				}
				dLines.AddElement(center);
			}
			bool add = true;
			if(dLines.Size() > 0) {
				cpos = (int[])dLines.LastElement();
				if(cpos[0] == x && cpos[1] == y) {
					add = false;
				}
			}
			if(add) {
				dLines.AddElement(new int[] { x, y, });
			}
			// When queue is given, it is appended as an extra point if the DotProduct of the last
			// leg with it is not negative.
			if(dLines.Size() > 0 && queue != null) {
				int bx = (int)this.x_;
				int by = (int)this.y_;
				int tx = bx;
				int ty = by;
				if(dLines.Size() == 1) {
					cpos = (int[])dLines.ElementAt(0);
					tx = cpos[0];
					ty = cpos[1];
				} else {
					cpos = (int[])dLines.ElementAt(dLines.Size() - 2);
					bx = cpos[0];
					by = cpos[1];
					cpos = (int[])dLines.ElementAt(dLines.Size() - 1);
					tx = cpos[0];
					ty = cpos[1];
				}
				int xi = BririlinMath.DotProduct(tx, ty, bx, by, queue[0], queue[1]);
				if(xi >= 0) {
					dLines.AddElement(queue);
				}
			}
			Smooth(dLines);
			int x0 = (int)this.x_;
			int y0 = (int)this.y_;
			// Each smoothed point becomes a straight MOVE when the leg runs near the 2:1 diagonal
			// (||dx/2| − |dy|| ≤ 4), otherwise a two-leg MOVE_STEP. dx 20, dy 10 gives 0, a MOVE;
			// dx 20, dy 0 gives 10, a MOVE_STEP.
			for(int i = 0; i < dLines.Size(); i++) {
				int[] pos = (int[])dLines.ElementAt(i);
				int dx = pos[0] - x0;
				int dy = pos[1] - y0;
				int dd = JMath.Abs(JMath.Abs(dx / 2) - JMath.Abs(dy));
				if(dd <= 2 * 2) {
					AddCommandMove(pos[0], pos[1], rapid);
				} else {
					AddCommandMoveStep(pos[0], pos[1], rapid);
				}
				x0 = moveStart_tmp[0] = pos[0];
				y0 = moveStart_tmp[1] = pos[1];
			}
			// Returns the per-instance buffer holding the last point added; the next call
			// overwrites it.
			return moveStart_tmp;
		}
		private int[] moveStart_tmp = new int[2];
		/// <summary>
		/// 使うキャラクタを取得
		/// </summary>
		public data.Character GetCharacter() {
			// -1 means no character record.
			if(characterIndex_ == -1) {
				return null;
			}
			return apdat_.characters_[characterIndex_];
		}
		/// <summary>
		/// 戻る
		/// </summary>
		public void ReturnExit() {
			this.ReturnExit(true);
		}
		/// <summary>
		/// 戻る
		/// </summary>
		public void ReturnExit(bool clearScript) {
			// Leaves the line, and normally the script, then walks by route to the center of exit
			// gate exitGate_ and removes itself there. A human standing on a slope waits 10 calls
			// first.
			ClearQueue();
			if(clearScript) {
				ClearScript();
			}
			ChangeState(STATE_NORMAL);
			MapChip mapchip = GetMapChip();
			if(mapchip != null && mapchip.GetSlopeIndex() != -1) {
				AddCommandWait(10);
			}
			Building exit = apdat_.map_.GetTypeMapChips(4)[this.exitGate_];
			var center = apdat_.GetCellCenter(exit.mapchip_.xi_, exit.mapchip_.yi_);
			int[] dir = null;
			if(exit.mapchip_.yi_ == 0) {
				dir = AppData.DIRECT4[1];
			} else {
				dir = AppData.DIRECT4[3];
			}
			AddCommandMoveRoute(center[0], center[1]);
			AddCommandRemove();
			// FLAG_EXIT marks a human already on the way out.
			flag_ |= FLAG_EXIT;
		}
		/// <summary>
		/// 曲がり角をスムーズに
		/// </summary>
		/// <param name="lines"> 直線のリスト </param>
		public void Smooth(Vector lines) {
			// Straightens a point list in place with up to three passes. It stops after a pass
			// only while no pass so far has changed anything.
			bool chgd = false;
			for(int k = 0; k < 3; k++) {
				// Each corner between points c and c + 2 moves to one of the two GetCrossPoint
				// bends for that pair: the one on the same side of the line as the old corner; if
				// neither is, the first bend when it shares the old corner's cell, else the
				// second.
				for(int c = 0; c + 2 < lines.Size(); c += 2) {
					int[] src1 = (int[])lines.ElementAt(c);
					int[] bef = (int[])lines.ElementAt(c + 1);
					int[] aft = (int[])lines.ElementAt(c + 2);
					int[][] crosspos = apdat_.GetCrossPoint(src1[0], src1[1], aft[0], aft[1]);
					int befSide = BririlinMath.GetLineSide(bef[0], bef[1], src1[0], src1[1], aft[0], aft[1]);
					if(befSide == BririlinMath.GetLineSide(crosspos[0][0], crosspos[0][1], src1[0], src1[1], aft[0], aft[1])) {
						if(bef[0] != crosspos[0][0] || bef[1] != crosspos[0][1]) {
							chgd = true;
						}
						bef[0] = crosspos[0][0];
						bef[1] = crosspos[0][1];
					} else if(befSide == BririlinMath.GetLineSide(crosspos[1][0], crosspos[1][1], src1[0], src1[1], aft[0], aft[1])) {
						if(bef[0] != crosspos[1][0] || bef[1] != crosspos[1][1]) {
							chgd = true;
						}
						bef[0] = crosspos[1][0];
						bef[1] = crosspos[1][1];
					} else {
						int[] curCell = apdat_.map_.GetCellLocation(bef[0], bef[1]);
						int curX = curCell[0];
						int curY = curCell[1];
						curCell = apdat_.map_.GetCellLocation(crosspos[0][0], crosspos[0][1]);
						if(curX == curCell[0] && curY == curCell[1]) {
							if(bef[0] != crosspos[0][0] || bef[1] != crosspos[0][1]) {
								chgd = true;
							}
							bef[0] = crosspos[0][0];
							bef[1] = crosspos[0][1];
						} else {
							if(bef[0] != crosspos[1][0] || bef[1] != crosspos[1][1]) {
								chgd = true;
							}
							bef[0] = crosspos[1][0];
							bef[1] = crosspos[1][1];
						}
					}
				}
				// Removes repeated consecutive points.
				for(int i = 0; i < lines.Size() - 1; i++) {
					int[] src1 = (int[])lines.ElementAt(i);
					int[] dest1 = (int[])lines.ElementAt(i + 1);
					if(src1[0] == dest1[0] && src1[1] == dest1[1]) {
						lines.RemoveElementAt(i);
						i--;
						chgd = true;
					}
				}
				// Removes the middle of three points whose two steps are identical vectors.
				int[] lineLast1 = null;
				int[] lineLast2 = null;
				for(int i = 0; i < lines.Size(); i++) {
					int[] ln = (int[])lines.ElementAt(i);
					if(lineLast1 == null) {
						lineLast1 = ln;
					} else if(lineLast2 == null) {
						lineLast2 = ln;
					} else {
						if((lineLast2[0] - lineLast1[0]) == (ln[0] - lineLast2[0]) && (lineLast2[1] - lineLast1[1]) == (ln[1] - lineLast2[1])) {
							lines.RemoveElementAt(i - 1);
							i --;
							chgd = true;
						} else {
							lineLast1 = lineLast2;
						}
						lineLast2 = ln;
					}
				}
				// Drops a point within √2 px of the one before it.
				for(int i = 0; i < lines.Size() - 1; i++) {
					int[] src1 = (int[])lines.ElementAt(i);
					int[] dest1 = (int[])lines.ElementAt(i + 1);
					int tmpX = dest1[0] - src1[0];
					int tmpY = dest1[1] - src1[1];
					if(tmpX * tmpX + tmpY * tmpY <= 2) {
						lines.RemoveElementAt(i + 1);
						i --;
						chgd = true;
					}
				}
				// Drops a point where the path doubles back (negative DotProduct) within the cell
				// of the previous point, unless that cell has an evade map.
				int x0 = (int)this.x_;
				int y0 = (int)this.y_;
				for(int i = 0; i < lines.Size(); i++) {
					int[] pos = (int[])lines.ElementAt(i);
					int[] cell = apdat_.map_.GetCellLocation(x0, y0);
					if(i + 1 < lines.Size() && apdat_.map_.mapchips_[cell[1]][cell[0]].GetEvadeMap() == null) {
						int[] pos2 = (int[])lines.ElementAt(i + 1);
						int cross = BririlinMath.DotProduct(x0, y0, pos[0], pos[1], pos2[0], pos2[1]);
						if(cross < 0) {
							int cellx = cell[0];
							int celly = cell[1];
							cell = apdat_.map_.GetCellLocation(pos[0], pos[1]);
							if(cellx == cell[0] && celly == cell[1]) {
								lines.RemoveElementAt(i);
								i --;
								chgd = true;
								continue;
							}
						}
					}
					x0 = pos[0];
					y0 = pos[1];
				}
				if(!chgd) {
					break;
				}
			}
			// A first point equal to the current position is dropped.
			if(lines.Size() > 0) {
				int[] ln = (int[])lines.FirstElement();
				if((ln[0] == (int)this.x_) && (ln[1] == (int)this.y_)) {
					lines.RemoveElementAt(0);
				}
			}
		}
		/// <summary>
		/// シリアライズ
		/// </summary>
		public void Serialize(OutputStream os) {
			// The field order here must match Deserialize exactly. Byte and short fields
			// round-trip only within their ranges, e.g. −128..127 for queueXi_, queueYi_ and item
			// counts. Buildings are written as their index in map_.buildings_, or -1.
			StreamUtil.WriteInt(os, id_);
			StreamUtil.WriteShort(os, (short)characterIndex_);
			StreamUtil.WriteByte(os, (sbyte)type_);
			StreamUtil.WriteFloat(os, x_);
			StreamUtil.WriteFloat(os, y_);
			StreamUtil.WriteByte(os, (sbyte)h_);
			StreamUtil.WriteFloat(os, vx_);
			StreamUtil.WriteFloat(os, vy_);
			StreamUtil.WriteByte(os, (sbyte)dir_);
			StreamUtil.WriteInt(os, frame_);
			StreamUtil.WriteInt(os, flag_);
			StreamUtil.WriteInt(os, headDir_);
			StreamUtil.WriteInt(os, power_);
			StreamUtil.WriteInt(os, powerDecimal_);
			StreamUtil.WriteShort(os, (visit_ == null ? (short)-1 : (short)apdat_.map_.buildings_.IndexOf(visit_)));
			StreamUtil.WriteShort(os, (workshop_ == null ? (short)-1 : (short)apdat_.map_.buildings_.IndexOf(workshop_)));
			StreamUtil.WriteShort(os, (house_ == null ? (short)-1 : (short)apdat_.map_.buildings_.IndexOf(house_)));
			// Traveler-only block: trip count, one byte per salable model and the pending
			// purchase.
			if(type_ == TYPE_TRAVELER) {
				StreamUtil.WriteByte(os, (sbyte)towardFacilityCount_);
				for(int i = 0; i < visitedChipCount_.Length; i++) {
					StreamUtil.WriteByte(os, (sbyte)visitedChipCount_[i]);
				}
				StreamUtil.WriteShort(os, (short)buyItem_);
				StreamUtil.WriteByte(os, (sbyte)buyNum_);
			}
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteByte(os, (sbyte)queueType_);
			StreamUtil.WriteByte(os, (sbyte)queueXi_);
			StreamUtil.WriteByte(os, (sbyte)queueYi_);
			StreamUtil.WriteShort(os, (short)queueModelId_);
			StreamUtil.WriteByte(os, (sbyte)queueDirection_);
			StreamUtil.WriteByte(os, (sbyte)queueIndex_);
			if(type_ == TYPE_TRAVELER) {
				StreamUtil.WriteByte(os, (sbyte)exitGate_);
			}
			else if(type_ == TYPE_VILLAGER) {
				StreamUtil.WriteShort(os, (short)factoryIdleCount_);
			}
			StreamUtil.WriteByte(os, (sbyte)pickItemNum_);
			for(int i = 0;i < pickItemNum_;i++) {
				StreamUtil.WriteShort(os, (short)pickItem_[i][0]);
				StreamUtil.WriteByte(os, (sbyte)pickItem_[i][1]);
			}
			if(type_ == TYPE_TRAVELER) {
				StreamUtil.WriteByte(os, (sbyte)buyLog_.Size());
				for(int i = 0; i < buyLog_.Size(); i++) {
					int[] v = buyLog_.ElementAt(i);
					StreamUtil.WriteShort(os, (short)v[0]);
					StreamUtil.WriteByte(os, (sbyte)v[1]);
					StreamUtil.WriteShort(os, (short)v[2]);
				}
			}
			apdat_.SerializeScripts(os, script_);
		}
		/// <summary>
		/// デシリアライズする
		/// </summary>
		/// <param name="var_is"> インプットストリーム </param>
		public void Deserialize(InputStream var_is) {
			// Reads the layout Serialize writes. save_.ints[1] selects the version, so it must
			// already hold the value for the stream being read.
			id_                = StreamUtil.ReadInt(var_is);
			characterIndex_    = StreamUtil.ReadShort(var_is);
			type_              = StreamUtil.ReadByte(var_is);
			x_                 = StreamUtil.ReadFloat(var_is);
			y_                 = StreamUtil.ReadFloat(var_is);
			h_                 = StreamUtil.ReadByte(var_is);
			vx_                = StreamUtil.ReadFloat(var_is);
			vy_                = StreamUtil.ReadFloat(var_is);
			dir_               = StreamUtil.ReadByte(var_is);
			frame_             = StreamUtil.ReadInt(var_is);
			flag_              = StreamUtil.ReadInt(var_is);
			headDir_           = StreamUtil.ReadInt(var_is);
			power_             = StreamUtil.ReadInt(var_is);
			powerDecimal_      = StreamUtil.ReadInt(var_is);
			// Buildings stay as indices until DeserializeFinal.
			deserializeVisit_     = StreamUtil.ReadShort(var_is);
			deserializeWorkshop_  = StreamUtil.ReadShort(var_is);
			deserializeHouse_     = StreamUtil.ReadShort(var_is);
			if(type_ == TYPE_TRAVELER) {
				towardFacilityCount_ = StreamUtil.ReadByte(var_is);
				visitedChipCount_    = new int[apdat_.salableChipModels_.Length];
				for(int i = 0; i < visitedChipCount_.Length; i++) {
					visitedChipCount_[i] = StreamUtil.ReadByte(var_is);
				}
				buyItem_ = StreamUtil.ReadShort(var_is);
				buyNum_  = StreamUtil.ReadByte(var_is);
			}
			state_             = StreamUtil.ReadByte(var_is);
			queueType_         = StreamUtil.ReadByte(var_is);
			queueXi_           = StreamUtil.ReadByte(var_is);
			queueYi_           = StreamUtil.ReadByte(var_is);
			queueModelId_      = StreamUtil.ReadShort(var_is);
			queueDirection_    = StreamUtil.ReadByte(var_is);
			queueIndex_        = StreamUtil.ReadByte(var_is);
			// At version 0 or below, three extra bytes here and an int plus two bytes after the
			// carried items are skipped. The traveler buy log is read only from version 2 on.
			if(apdat_.save_.ints[1] <= 0) {
				StreamUtil.ReadByte(var_is);
				StreamUtil.ReadByte(var_is);
				StreamUtil.ReadByte(var_is);
			}
			if(type_ == TYPE_TRAVELER) {
				exitGate_ = StreamUtil.ReadByte(var_is);
			}
			else if(type_ == TYPE_VILLAGER) {
				factoryIdleCount_ = StreamUtil.ReadShort(var_is);
			}
			pickItemNum_       = StreamUtil.ReadByte(var_is);
			pickItem_ = JTool.MakeArray<int[][]>(new int[] { pickItemNum_, 2 });
			for(int i = 0; i < pickItemNum_; i++) {
				pickItem_[i][0] = StreamUtil.ReadShort(var_is);
				pickItem_[i][1] = StreamUtil.ReadByte(var_is);
			}
			if(apdat_.save_.ints[1] <= 0) {
				StreamUtil.ReadInt(var_is);
				StreamUtil.ReadByte(var_is);
				StreamUtil.ReadByte(var_is);
			}
			if(apdat_.save_.ints[1] >= 2 && type_ == Human.TYPE_TRAVELER) {
				int count = StreamUtil.ReadByte(var_is);
				buyLog_ = new Vector<int[]>();
				for(int n = 0; n < count; n++) {
					int[] data = new int[3];
					data[0] = StreamUtil.ReadShort(var_is);
					data[1] = StreamUtil.ReadByte(var_is);
					data[2] = StreamUtil.ReadShort(var_is);
					buyLog_.Add(data);
				}
			}
			// Rebuilds the smoothing ring and resets it at the loaded position, so drawX_/drawY_
			// are valid at once.
			this.script_ = apdat_.DeserializeScripts(var_is);
			this._setup();
			this.SetPosition(x_, y_, dir_);
		}
		/// <summary>
		/// デシリアライズの完了処理
		/// </summary>
		public void DeserializeFinal() {
			// Must run after map_.buildings_ is loaded in the saved order; an index of -1 leaves
			// the reference null.
			visit_    = null;
			workshop_ = null;
			house_  = null;
			if(deserializeVisit_ != -1) {
				visit_ = (Building)apdat_.map_.buildings_.ElementAt(deserializeVisit_);
			}
			if(deserializeWorkshop_ != -1) {
				workshop_ = (Building)apdat_.map_.buildings_.ElementAt(deserializeWorkshop_);
			}
			if(deserializeHouse_ != -1) {
				house_ = (Building)apdat_.map_.buildings_.ElementAt(deserializeHouse_);
			}
		}
		/// <summary>
		/// チップにアクセスしたいので列に並ぶ（offset=何歩か横にズレ）
		/// </summary>
		/// <param name="type"> 列の種類VISITorWORKSHOP </param>
		/// <param name="xi"> チップx座標 </param>
		/// <param name="yi"> チップy座標 </param>
		/// <param name="offset"> 目的地に行ったときのxとyのズレ数（進行方向に垂直に左右に寄る） </param>
		public void SetQueue(int type, int xi, int yi, int offset) {
			// Joins with offset 0 and waitTime -1, which means no timeout.
			SetQueue(type, xi, yi, 0, -1);
		}
		/// <summary>
		/// チップにアクセスしたいので列に並ぶ（offset=何歩か横にズレ）
		/// </summary>
		/// <param name="waitTime"> -1で一定 </param>
		public void SetQueue(int type, int xi, int yi, int offset, int waitTime) {
			// Starts from the current cell.
			int[] pos = apdat_.map_.GetCellLocation((int)x_, (int)y_);
			SetQueue(type, xi, yi, offset, waitTime, pos[0], pos[1]);
		}
		/// <summary>
		/// チップにアクセスしたいので列に並ぶ（offset=何歩か横にズレ）
		/// </summary>
		/// <param name="waitTime"> -1で一定 </param>
		/// <param name="startXi"> 座標から開始  </param>
		/// <param name="startYi"> 座標から開始  </param>
		public void SetQueue(int type, int xi, int yi, int offset, int waitTime, int startXi, int startYi) {
			MapChip[][] mapChips = apdat_.map_.mapchips_;
			// 0 and -1 both mean no timeout. Any current line is left first.
			if(waitTime == 0) {
				waitTime = -1;
			}
			ClearQueue();
			RouteNode[][] routeMap = null;
			RouteNode node = null;
			// The last argument passed to GetRouteMap differs when start and target are the same
			// cell.
			if(startXi == xi && startYi == yi) {
				routeMap = apdat_.map_.GetRouteMap(startXi, startYi, xi, yi, this.dir_, false);
			} else {
				routeMap = apdat_.map_.GetRouteMap(startXi, startYi, xi, yi, this.dir_, true);
			}
			// GetLowestMapChip may move the target to another cell.
			MapChip lowestChip = apdat_.GetLowestMapChip(routeMap, xi, yi);
			if(lowestChip != null) {
				xi = lowestChip.xi_;
				yi = lowestChip.yi_;
			}
			// The line forms on the side of the nearest reached neighbor, or UP if there is none.
			queueDirection_ = Human.DIR_UP;
			node = apdat_.GetNearNeighborNode(routeMap, xi, yi, -1);
			if(node != null) {
				if(node.y_ == yi - 1) {
					queueDirection_ = Human.DIR_UP;
				}
				if(node.y_ == yi + 1) {
					queueDirection_ = Human.DIR_DOWN;
				}
				if(node.x_ == xi - 1) {
					queueDirection_ = Human.DIR_LEFT;
				}
				if(node.x_ == xi + 1) {
					queueDirection_ = Human.DIR_RIGHT;
				}
			}
			MapChip chip = mapChips[yi][xi];
			// A missing chip aborts after ClearQueue, leaving no line.
			if(chip == null) {
				if(Config.PRINT) {
					Log.Info("[setQueue] nullチップを歩こうとしました。:" + xi + "," + yi, null);
				}
				return;
			}
			queueType_     = type;
			queueModelId_   = chip.GetModelId();
			queueXi_        = xi;
			queueYi_        = yi;
			queueIndex_     = -1;
			if(startXi == xi && startYi == yi && apdat_.GetLastQueueIndex(xi, yi, type_, type) < 0) { // 始点終点が同じ and そこに誰も並んでない
				// Immediate arrival: queueIndex_ becomes 0 and ArriveQueue appends the
				// destination's work.
				ClearScript();
				queueIndex_ = 0;
				ChangeState(STATE_NORMAL);
				ArriveQueue();
			} else {
				// Otherwise the human walks to the neighbor chip, and SCR_QUEUE then finds the
				// slot. If the neighbor is the start cell, no walk is added.
				AddCommandState(STATE_NORMAL);
				if((node != null) && (node.fromX_ != -1)) {
					MapChip nextChip = mapChips[(int)node.y_][(int)node.x_];
					int[] pos = nextChip.GetCenter();
					int[] wPos = null;
					int[][] evadeMap = nextChip.GetEvadeMap();
					// With an evade map, the neighbor's center subcell is checked in the
					// building's grid. The relational offset × 3 gives this chip's block, and (cx,
					// cy) the third the center lies in: a center at (30, 15) gives (1, 1). A
					// blocked subcell moves one step toward the target chip and is placed at
					// drawX_ + 30 + 10·(cx − cy), drawY_ + 5 + 5·(cx + cy); (2, 0) gives (50, 15).
					if(evadeMap != null) {
						int[] relational = nextChip.GeteRelationalOffset();
						int rx = relational[0] * 3;
						int ry = relational[1] * 3;
						int tx = pos[0] - nextChip.drawX_;
						int ty = pos[1] - nextChip.drawY_;
						int cx = AppData.Clamp((tx + ty * 30 / 15 - 30) * 3 / 60, 0, 2);
						int cy = AppData.Clamp((ty - tx * 15 / 30 + 15) * 3 / 30, 0, 2);
						if(evadeMap[ry + cy][rx + cx] == 0) {
							int bx = 10;
							int by = 5;
							int bdx = xi - nextChip.xi_;
							int bdy = yi - nextChip.yi_;
							cx = AppData.Clamp(cx + bdx, 0, 2);
							cy = AppData.Clamp(cy + bdy, 0, 2);
							pos[0] = nextChip.drawX_ + 30 + cx * bx - cy * bx;
							pos[1] = nextChip.drawY_ + by + cx * by + cy * by;
						}
					}
					MapChip mapChip = mapChips[yi][xi];
					this.MoveStart(pos[0], pos[1], 0, false, offset, routeMap, wPos);
				}
				AddCommandQueue(waitTime);
			}
		}
		/// <summary>
		/// 行列から抜ける
		/// </summary>
		public void ClearQueue() {
			// Before leaving, every other traveler in the same line whose head command is an
			// active SCR_QUEUE gets patience set to its slot + 1. The front then rechecks on its
			// next call, and those behind follow one call apart.
			if(apdat_.map_ != null && queueType_ != -1 && queueXi_ != -1 && queueYi_ != -1) {
				MapChip[][] mapChips = apdat_.map_.mapchips_;
				if(mapChips[queueYi_][queueXi_] != null) {
					Building building = mapChips[queueYi_][queueXi_].GetBuilding();
					for(int i = 0;i < apdat_.humans_[Human.TYPE_TRAVELER].elementCount;i++) {
						Human human = (Human)apdat_.humans_[Human.TYPE_TRAVELER].elementData[i];
						if(human == this) continue;
						if(human.queueType_ == -1) continue;
						var script = human.GetFirstScript();
						if(script == null || script[0] != SCR_QUEUE || script.Length == 2) continue;
						if(mapChips[human.queueYi_][human.queueXi_] == null) continue;
						Building fromBuilding = mapChips[human.queueYi_][human.queueXi_].GetBuilding();
						bool share = (building != null) && (building == fromBuilding) || (human.queueXi_ == queueXi_) && (human.queueYi_ == queueYi_);
						if(share) {
							script[2] = human.queueIndex_ + 1;
						}
					}
				}
			}
			// All fields at -1 means not in a line.
			queueType_   = -1;
			queueModelId_ = -1;
			queueXi_    = -1;
			queueYi_    = -1;
			queueDirection_ = -1;
			queueIndex_ = -1;
		}
		/// <summary>
		/// 列に並んだものをキャンセル
		/// </summary>
		/// <param name="timeout"> 時間切れのときには変更可している </param>
		private void ReturnQueue(bool timeout) {
			// Cancels the line: clears script and queue, returns to NORMAL and forgets visit_.
			bool doReturn = true;
			if(doReturn) {
				ClearScript();
				ClearQueue();
				ChangeState(STATE_NORMAL);
				visit_ = null;
			}
		}
		/// <summary>
		/// 列に並んだときに決まった行動開始
		/// </summary>
		private bool ArriveQueue() {
			MapChip[][] mapChips = apdat_.map_.mapchips_;
			// A chip that changed model cancels the line.
			if((mapChips[queueYi_][queueXi_] == null) || (this.queueModelId_ != mapChips[queueYi_][queueXi_].GetModelId())) {
				ReturnQueue(false);
				return true;
			}
			MapChip mapChip = mapChips[queueYi_][queueXi_];
			Building building = mapChip.GetBuilding();
			ChipModel chipModel = apdat_.chipModels_[queueModelId_];
			if(building != null) {
				mapChip = building.mapchip_;
			}
			// The default spot is the center of the building's main chip (drawX_ + 30, drawY_ +
			// 15).
			queueIndex_ = 0;
			int x = mapChip.drawX_ + 30;
			int y = mapChip.drawY_ + 15;
			// At models 103 and 104, villagers stand 8 px from the center toward their current
			// position. Others stand at (+2, +11) when arriving from below (dy ≥ 0), or at (+22,
			// +1) otherwise.
			if((chipModel.id_ == 103) || (chipModel.id_ == 104)) {
				if(queueType_ == QUEUETYPE_VISIT || queueType_ == QUEUETYPE_PICK || queueType_ == QUEUETYPE_PUT) {
					float dx = this.x_ - x;
					float dy = this.y_ - y;
					if(type_ == TYPE_VILLAGER) {
						float dd = dx * dx + dy * dy;
						if(dd > 0) {
							dd = FastMath.Sqrt(dd);
							x += (int)(dx * (4 * 2) / dd);
							y += (int)(dy * (4 * 2) / dd);
						}
					} else {
						x += 12;
						y += 6;
						if(dy >= 0) {
							x -= 10;
							y += 5;
						} else {
							x += 10;
							y -= 5;
						}
					}
				}
			}
			// Models 111 and 112 shift the spot 30 px sideways, by rotate direction, and 15 px up.
			if((chipModel.id_ == 111) || (chipModel.id_ == 112)) {
				if(mapChip.GetRotateDirect() == 1) {
					x += 30;
					y -= 15;
				} else {
					x -= 30;
					y -= 15;
				}
			}
			// Logging with no output uses the fixed spot (+55, +16). Mining stands on the stair
			// side given by the slope index, with wx −6 instead of −3 when output waits: slope 0
			// with wx −3 gives (+24, +18).
			if((chipModel.type_ == ChipModel.TYPE_LOGGING) && (building.param_[1] == 0)) {
				x = mapChip.drawX_ + 30 + 25;
				y = mapChip.drawY_ + 15 + 1;
			}
			if((chipModel.type_ == ChipModel.TYPE_MINING)) {
				int slopeIndex = mapChip.GetSlopeIndex();
				int wx = -3;
				if(building.param_[1] > 0) {
					wx = -6;
				}
				if(slopeIndex == 0) { // 上向き階段
					x = mapChip.drawX_ + 30 + wx * 2;
					y = mapChip.drawY_ + 15 - wx;
				} else { // 下向き階段
					x = mapChip.drawX_ + 30 - wx * 2;
					y = mapChip.drawY_ + 15 - wx;
				}
			}
			int rotate = -1;
			// Walks only if (dx/2)² + dy² ≥ 4, so x distance counts half.
			int dist = (x - (int)this.x_)/2;
			int ty = y - (int)this.y_;
			if(dist * dist + ty * ty >= 2 * 2) {
				AddCommandMoveRoute(x, y, 0, 0);
			}
			if(rotate != -1) {
				AddCommandRotate(rotate);
			}
			// Then the destination's work follows; VISIT and HOME only set their state.
			if(queueType_ == QUEUETYPE_VISIT) {
				if(visit_ != null) {
					chipModel = visit_.model_;
				}
				AddCommandState(STATE_VISIT);
			} else if(queueType_ == QUEUETYPE_HOME) {
				AddCommandState(STATE_HOME);
			} else if(queueType_ == QUEUETYPE_WORKSHOP) {
				// A factory that cannot make another batch but holds finished goods gets its
				// product cleared, so Control ships the goods.
				if(this.workshop_ != null && this.workshop_.model_.type_ == ChipModel.TYPE_FACTORY && this.workshop_.GetProductItem() != -1) {
					data.ItemData item = apdat_.itemData_[this.workshop_.GetProductItem()];
					if(GetProductNum(item, this.workshop_, true) == 0 && this.workshop_.stock_[item.id_] > 0) {
						this.workshop_.lastFactoryItem_ = item.id_;
						this.workshop_.SetProductItem(-1);
					}
				}
				AddCommandState(STATE_WORKSHOP);
				ClearQueue();
			} else if(queueType_ == QUEUETYPE_LOGGING) {
				// Logging and mining: collect waiting output, or start working, as Control does.
				this.ClearQueue();
				if(building == null || building.model_.type_ != ChipModel.TYPE_LOGGING || building.IsConstructing() && building.param_[1] == 0) {
					AddCommandState(STATE_NORMAL);
				} else if(building.param_[1] > 0) {
					int add = AppData.ClampMax(building.param_[1], GetCarryMax());
					add = AppData.ClampMax(add, this.workshop_.GetStockSpace());
					if(add > 0) {
						Pick(building.model_.data_[0], add);
						building.param_[1] -= add;
					}
					AddCommandState(STATE_NORMAL);
				} else {
					AddCommandState(STATE_LOGGING);
				}
			} else if(queueType_ == QUEUETYPE_MINING) {
				this.ClearQueue();
				if(building == null || building.model_.type_ != ChipModel.TYPE_MINING) {
					AddCommandState(STATE_NORMAL);
				} else if(building.param_[1] > 0) {
					int add = AppData.ClampMax(building.param_[1], GetCarryMax());
					add = AppData.ClampMax(add, this.workshop_.GetStockSpace());
					if(add > 0) {
						Pick(building.model_.data_[0], add);
						building.param_[1] -= add;
					}
					AddCommandState(STATE_NORMAL);
				} else {
					AddCommandState(STATE_MINING);
				}
			} else if(queueType_ == QUEUETYPE_PICK) {
				// PICK: for each material, the shortfall for one batch after factory stock and
				// carried goods; the carrying room left buys whole extra batches. Example: recipe
				// A×2, B×1, factory holds 1 A, nothing carried, carry 6: shortfall 1 and 1, room
				// 4; with a material total of 3 one more batch gives 3 A and 2 B, each limited to
				// the source stock.
				if(workshop_ == null) {
					ReturnQueue(false);
					return true;
				}
				data.ItemData item = apdat_.itemData_[this.workshop_.GetProductItem()];
				AppData.ArrayInit(lackMaterial_, 0);
				for(int i = 0;i < item.productMaterial_.Length;i++) {
					int[] raw = item.productMaterial_[i];
					lackMaterial_[raw[0]] = AppData.ClampMin(raw[1] - this.workshop_.stock_[raw[0]], 0);
				}
				for(int i = 0;i < this.pickItemNum_;i++) {
					int[] stock = this.pickItem_[i];
					lackMaterial_[stock[0]] = AppData.ClampMin(lackMaterial_[stock[0]] - stock[1], 0);
				}
				int n = GetCarryMax() - GetPickTotal() - AppData.Sum(lackMaterial_);
				int product = n / item.GetProductMaterialTotal();
				for(int i = 0;i < item.productMaterial_.Length;i++) {
					int[] raw = item.productMaterial_[i];
					lackMaterial_[raw[0]] += raw[1] * product;
				}
				// Picks are bracketed by 5-call waits, then the line is left.
				bool waited = false;
				for(int i = 0;i < lackMaterial_.Length;i++) {
					int pickNum = AppData.ClampMax(lackMaterial_[i], building.stock_[i]);
					if(pickNum <= 0) {
						continue;
					}
					if(!waited) {
						this.AddCommandWait(5);
					}
					this.AddCommandPick(i, pickNum);
					waited = true;
				}
				if(waited) {
					this.AddCommandWait(5);
				}
				this.AddCommandClearQueue();
			} else if(queueType_ == QUEUETYPE_PUT) { // 倉庫
				// PUT: sale buildings accept only their saleItem_. Each item goes in up to the
				// remaining space, then line, script and state are reset.
				int n = building.GetStockMax();
				int total = building.GetStockTotal();
				for(int i = 0;i < pickItemNum_;i++) {
					data.ItemData inItem = apdat_.itemData_[pickItem_[i][0]];
					int inNum = pickItem_[i][1];
					if(chipModel.type_ == ChipModel.TYPE_SALE) {
						if(building.saleItem_ != inItem.id_) {
							inNum = 0;
						}
					}
					inNum = AppData.ClampMax(inNum, n - total);
					if(inNum > 0) {
						this.Put(inItem.id_, inNum, building);
						total += inNum;
					}
				}
				this.ClearQueue();
				this.ClearScript();
				this.ChangeState(Human.STATE_NORMAL);
			}
			return true;
		}
		/// <summary>
		/// 移動の速さを取得
		/// </summary>
		public float GetMoveSpeed() {
			MapChip mapChip = apdat_.map_.GetMapChip(this.x_, this.y_, false);
			// 2.23 × move multiplier / 100, divided by 1.5 on a slope: a multiplier of 150 on a
			// slope gives 2.23.
			float speed = DEFAULT_SPEED;
			data.Character chara = GetCharacter();
			speed = speed * chara.GetMoveMagnifying() / 100f;
			if(mapChip != null && mapChip.GetSlopeIndex() != -1) {
				speed /= 1.5f;
			}
			return speed;
		}
		/// <summary>
		/// Fukidashi setter.
		/// </summary>
		public void SetFukidashi(int id, int time) {
			// An expired balloon is dropped first, so any new one can take its place; otherwise
			// CheckFukidashiPriority decides.
			if(this.fukidashiTime_ >= this.fukidashiTimeMax_) {
				this.fukidashiNo_ = -1;
			}
			if(apdat_.CheckFukidashiPriority(id, this.fukidashiNo_)) {
				this.fukidashiNo_ = id;
				this.fukidashiTimeMax_ = time;
				this.fukidashiTime_ = 0;
			}
		}
		/// <summary>
		/// 頭の上の座標を取得します。UFO.take()と一緒に。<br>
		/// 
		/// </summary>
		/// <returns> 座標 </returns>
		public int GetHeadTop2() {
			// The body row's y without the paint offset, minus the head height for its sprite set.
			return paintInfo_[0][6] - paintCalcOffsetY_ - apdat_.bodyHeadHeight_[paintInfo_[0][3]];
		}
		/// <summary>
		/// 売上金追加効果を追加
		/// </summary>
		public void AddMoney(int money) {
			// Uses money type 7.
			AddMoney(money, 7);
		}
		/// <summary>
		/// 売上金追加効果を追加
		/// </summary>
		public void AddMoney(int money, int type) {
			apdat_.AddMoney(money, type);
			// The floating number goes 6 px above the head, 10 px more when a balloon is showing.
			int y = this.headTopY_ - 6;
			if(this.fukidashiNo_ != -1) {
				y -= 10;
			}
			var mapPos = apdat_.map_.GetCellLocation((int)this.x_, (int)this.y_);
			apdat_.AddEffectSurplus(mapPos[0], mapPos[1], this.headCenterX_, y, money);
		}
		/// <summary>
		/// 性別を取得(0=男 1=女 2=その他)
		/// </summary>
		public int GetGender() {
			data.Character chara = GetCharacter();
			int gender = chara.gender_;
			return gender;
		}
		/// <summary>
		/// 列の最後のインデックス(queueIndex)を取得
		/// </summary>
		/// <param name="xi"> マップチップのx座標 </param>
		/// <param name="yi"> マップチップのy座標 </param>
		/// <param name="type"> 0 = 施設の中、1 = 施設待ち </param>
		/// <returns> 一番目から順にインクリメントした値を返す。並んでいない時には-1を返す </returns>
		public int GetLastQueueIndex(int xi, int yi, int type, int queueType) {
			int last = apdat_.GetLastQueueIndex(xi, yi, type, this, queueType);
			return last;
		}
		/// <summary>
		/// 列に並んでいる人の数を取得
		/// </summary>
		/// <param name="xi"> マップチップのx座標 </param>
		/// <param name="yi"> マップチップのy座標 </param>
		/// <param name="type"> 0 = 施設の中、1 = 施設待ち </param>
		public int GetQueueNum(int xi, int yi, int type, int queueType) {
			int n = apdat_.GetQueueNum(xi, yi, type, this, queueType);
			return n;
		}
		/// <summary>
		/// フラグをチェック
		/// </summary>
		/// <param name="bit"> 調べるビット </param>
		/// <returns> ビットが立っていたら<code>true</code>、立っていなかったら<code>false</code> </returns>
		public bool Check(int bit) {
			return BitUtil.Check(this.flag_, bit);
		}
		/// <summary>
		/// 高さを返す
		/// </summary>
		/// <returns> 高さ </returns>
		public int GetHeight() {
			// Mining chips use their altitude; other chips use the terrain height at this point.
			MapChip onChip = apdat_.map_.GetMapChip(this.x_, this.y_, false);
			if(onChip == null) {
				return 0;
			}
			int height = 0;
			if(onChip.GetModelType() == ChipModel.TYPE_MINING) {
				height = onChip.GetAltitudeHeight();
			} else {
				height = apdat_.map_.GetHeight(onChip, this.x_, this.y_);
			}
			// On the main chip of models 111 and 112, the stock adds 4 px at 5, 9, 12, 14 and 15
			// units: 10 units gives 8, and 15 or more gives 20.
			if(onChip.GetModelId() == 111 || onChip.GetModelId() == 112) {
				Building facility = onChip.GetBuilding();
				int stock = facility.GetStockTotal();
				if(stock > 0 && facility.mapchip_ == onChip) {
					if(stock >= 5) {
						height += 4;
					}
					if(stock >= 9) {
						height += 4;
					}
					if(stock >= 12) {
						height += 4;
					}
					if(stock >= 14) {
						height += 4;
					}
					if(stock >= 15) {
						height += 4;
					}
				}
			}
			return height;
		}
		/// <summary>
		/// 演出(売上金追加)
		/// </summary>
		public void AddEffectSurplus(int map, int deckNo, int xi, int yi, int x, int y, int value) {
			AddEffect(0, new int[1] { value, });
		}
		/// <summary>
		/// 演出に登録する
		/// </summary>
		/// <param name="type"> 数字の種類 </param>
		/// <param name="args"> 引数 </param>
		private void AddEffect(int type, int[] args) {
			// Adds an effect record {type, cell x, cell y, x, y, 0, value}, placed above the head.
			int x = this.headCenterX_;
			int y = this.headTopY_ - 10;
			if(this.fukidashiNo_ != -1) {
				y -= 10;
			}
			var mapPos = apdat_.map_.GetCellLocation((int)this.x_, (int)this.y_);
			apdat_.effect_.AddElement(new int[7]{
				type,
				mapPos[0],
				mapPos[1],
				x,
				y,
				0,
				args[0],
			});
		}
		/// <summary>
		/// 寿命を終了
		/// </summary>
		public void Dispose() {
			// Afterwards script_ and the draw buffers are null. Update and Control return early
			// for STATE_REMOVED, so they do not touch them.
			this.state_ = STATE_REMOVED;
			this.lastOnMapChip_ = null;
			this.visit_ = null;
			if(this.script_ != null) {
				this.script_.RemoveAllElements();
			}
			this.script_ = null;
			this.positionList_ = null;
			this.paintInfo_ = null;
		}
		/// <summary>
		/// 作業できる時間取得
		/// </summary>
		/// <returns> 時間 </returns>
		public int GetPowerMax() {
			// 20 without a house, otherwise the house model's data_[0].
			int work = 20;
			if(house_ != null) {
				work = house_.model_.data_[0];
			}
			return work;
		}
		/// <summary>
		/// 持っている商品の種類数を取得
		/// </summary>
		/// <returns> 種類数 </returns>
		public int GetPickNum() {
			return pickItemNum_;
		}
		/// <summary>
		/// 全持っているアイテムの数を取得
		/// </summary>
		/// <returns> 数 </returns>
		public int GetPickTotal() {
			int pickTotal = 0;
			for(int m = GetPickNum(), i = 0; i < m; i++) {
				pickTotal += pickItem_[i][1];
			}
			return pickTotal;
		}
		/// <summary>
		/// 特定のアイテムの数を取得
		/// </summary>
		/// <param name="item"> アイテム </param>
		/// <returns> 数 </returns>
		public int GetPick(int item) {
			for(int i = 0;i < pickItemNum_;i++) {
				if(pickItem_[i][0] == item) {
					return pickItem_[i][1];
				}
			}
			return 0;
		}
		/// <summary>
		/// アイテムを取得
		/// </summary>
		public void Pick(int item, int num) {
			Pick(item, num, null);
		}
		/// <summary>
		/// アイテムを取得
		/// </summary>
		public void Pick(int item, int num, Building fromStock) {
			// An item already carried has its count raised; otherwise a row is appended, growing
			// the array by one. fromStock loses the same count.
			int pickNum = GetPickNum();
			for(int i = 0;i < pickNum;i++) {
				if(pickItem_[i][0] == item) {
					pickItem_[i][1] += num;
					if(fromStock != null) {
						fromStock.SubStock(item, num);
					}
					return;
				}
			}
			if(pickNum >= pickItem_.Length) {
				int[][] copy = new int[pickNum + 1][];
				JSystem.Arraycopy(pickItem_, 0, copy, 0, pickItem_.Length);
				copy[copy.Length - 1] = new int[] { -1, 0, };
				pickItem_ = copy;
			}
			pickItem_[pickNum][0] = item;
			pickItem_[pickNum][1] = num;
			pickItemNum_++;
			if(fromStock != null) {
				fromStock.SubStock(item, num);
			}
		}
		/// <summary>
		/// アイテムを設置
		/// </summary>
		public void Put(int item, int num, Building toStock) {
			// Subtracts from the carried row, not below 0, and removes an emptied row by shifting
			// later rows down. The target building then receives num, and a sale building's
			// param_[0] resets to 0.
			int pickNum = GetPickNum();
			for(int i = 0;i < pickNum;i++) {
				if(pickItem_[i][0] != item) {
					continue;
				}
				pickItem_[i][1] = AppData.ClampMin(pickItem_[i][1] - num, 0);
				if(pickItem_[i][1] <= 0) {
					for(int i2 = i + 1; i2 < pickNum; i2++) {
						pickItem_[i2 - 1][0] = pickItem_[i2][0];
						pickItem_[i2 - 1][1] = pickItem_[i2][1];
					}
					pickItemNum_--;
				}
				break;
			}
			if(toStock != null) {
				toStock.AddStock(item, num);
			}
			if(toStock != null && toStock.model_.type_ == ChipModel.TYPE_SALE) {
				toStock.param_[0] = 0;
			}
		}
		/// <summary>
		/// チップを返す
		/// </summary>
		public MapChip GetMapChip() {
			if(this.x_ == 99999f) {
			}
			var pos = apdat_.map_.GetCellLocation(this.x_, this.y_);
			return apdat_.map_.mapchips_[pos[1]][pos[0]];
		}
		/// <summary>
		/// 現在のmapchip座標位置(x,y)をゲットする
		/// </summary>
		/// <returns> xi,yi配列(長さ2) </returns>
		public int[] GetLocation() {
			// Returns the static buffer shared by all instances.
			var pos = apdat_.map_.GetCellLocation(this.x_, this.y_);
			getLocation_tmp[0] = pos[0];
			getLocation_tmp[1] = pos[1];
			return getLocation_tmp;
		}
		/// <summary>
		/// 建物を返す
		/// </summary>
		public Building GetBuilding() {
			var pos = apdat_.map_.GetCellLocation(this.x_, this.y_);
			return (apdat_.map_.mapchips_[pos[1]][pos[0]]).GetBuilding();
		}
		/// <summary>
		/// 持っていられるアイテムの数
		/// </summary>
		public int GetCarryMax() {
			data.Character chara = GetCharacter();
			// 6, plus the skill's data_[0] for skill type 12.
			int carry = 6;
			if(chara.GetSkillType() == 12) {
				carry += chara.GetSkill().data_[0];
			}
			return carry;
		}
		/// <summary>
		/// 指定工房にセット
		/// </summary>
		public void SetWorkshop(Building workshop) {
			// Releases the old building only if this human holds it. Taking a building someone
			// else holds clears that human's workshop_, and the building's param_[0] restarts at
			// 0.
			if(workshop_ != null && workshop_.human_ == this) {
				workshop_.human_ = null;
			}
			workshop_ = workshop;
			if(workshop_ != null) {
				if(workshop_.human_ != null) {
					workshop_.human_.workshop_ = null;
				}
				workshop_.human_ = this;
				workshop_.param_[0] = 0;
			}
			flag_ = BitUtil.Off(flag_, Human.FLAG_HATCHET);
			flag_ = BitUtil.Off(flag_, Human.FLAG_PICKAXE);
		}
		/// <summary>
		/// 生産数を取得
		/// </summary>
		/// <param name="item"> 生産アイテム </param>
		/// <param name="facility"> 生産元 </param>
		/// <returns> 生産数 </returns>
		public int GetProductNum(data.ItemData item, Building facility) {
			return GetProductNum(item, facility, false);
		}
		/// <summary>
		/// 生産数を取得
		/// </summary>
		/// <param name="have"> 所持アイテムも含める </param>
		/// <param name="item"> 生産アイテム </param>
		/// <param name="facility"> 生産元 </param>
		/// <returns> 生産数 </returns>
		public int GetProductNum(data.ItemData item, Building facility, bool have) {
			// Batches possible from building stock plus carried goods: the minimum over materials
			// of (stock + carried) / count. A×2 with 5 and B×1 with 1 gives min(2, 1) = 1.
			// Disabled stock, or no materials, gives 0.
			if(!facility.CheckStockEnable()) {
				return 0;
			}
			int productNum = 0;
			for(int i = 0; i < item.productMaterial_.Length; i++) {
				int pn = (facility.stock_[item.productMaterial_[i][0]] + GetPick(item.productMaterial_[i][0])) / item.productMaterial_[i][1];
				if(i == 0) {
					productNum = pn;
				} else {
					productNum = AppData.ClampMax(pn, productNum);
				}
			}
			return productNum;
		}
		/// <summary>
		/// 体力を設定
		/// </summary>
		/// <param name="add"> 増減量 </param>
		public void AddStamina(int add) {
			// powerDecimal_ holds hundredths, and whole hundreds move into power_, truncated
			// toward zero. Power 10, decimal 50, add −60: decimal −10, power stays 10. Adding −95
			// more gives −105: power 9, decimal −5.
			powerDecimal_ += add;
			power_ = AppData.Clamp(power_ + (powerDecimal_ / 100), 0, GetPowerMax());
			powerDecimal_ = powerDecimal_ % 100;
		}
		/// <summary>
		/// 職場を探す
		/// </summary>
		public bool ChoiceWorkshop() {
			// Needs a house; candidates come from its GetAroundWorkshop.
			if(house_ == null) {
				return false;
			}
			var locations = house_.GetAroundWorkshop();
			if(choiceWorkshop_ratio == null || choiceWorkshop_ratio.Length < locations.Length) {
				choiceWorkshop_ratio = new int[locations.Length];
			}
			AppData.ArrayInit(choiceWorkshop_ratio, 0);
			for(int i = 0;i < locations.Length;i++) {
				Building around = (Building)locations[i][0];
				// Skips held buildings, full workshops, factories with nothing to make, model 111
				// without a logging building that has output or is not constructing, and model 112
				// without a mining building.
				if(around.human_ != null) {
					continue;
				}
				if(around.model_.type_ == ChipModel.TYPE_WORKSHOP && around.GetStockTotal() >= around.GetStockMax()) {
					continue;
				}
				if(around.model_.type_ == ChipModel.TYPE_FACTORY && ChoiceProductItem(around) == -1) {
					continue;
				}
				if(around.model_.id_ == 111) { // 植林
					bool ok = false;
					var locations2 = around.GetAroundBuildings();
					for(int n = 0;n < locations2.Length;n++) {
						Building around2 = (Building)locations2[n][0];
						if(around2.model_.type_ != ChipModel.TYPE_LOGGING) {
							continue;
						}
						if(around2.param_[1] > 0 || !around2.IsConstructing()) {
							ok = true;
							break;
						}
					}
					if(!ok) {
						continue;
					}
				}
				if(around.model_.id_ == 112) { // 採掘場
					bool ok = false;
					var locations2 = around.GetAroundBuildings();
					for(int n = 0;n < locations2.Length;n++) {
						Building around2 = (Building)locations2[n][0];
						if(around2.model_.type_ != ChipModel.TYPE_MINING) {
							continue;
						}
						ok = true;
						break;
					}
					if(!ok) {
						continue;
					}
				}
				// Base 100, or 150 for a factory, scaled by a distance weight from Graph.Easing
				// over WORK_RANGE (at least 1), plus 30 per param_[0] above 1. A weighted random
				// draw then picks one.
				int total = 100;
				if(around.model_.type_ == ChipModel.TYPE_FACTORY) {
					total = 150;
				}
				int range = ((JInteger)locations[i][1]).IntValue();
				int rate = Graph.Easing(100, 30, WORK_RANGE, range, 0);
				total = AppData.ClampMin((total * rate) / 100, 1);
				total += AppData.ClampMin((around.param_[0] - 1) * 30, 0);
				choiceWorkshop_ratio[i] = total;
			}
			int targetIndex = AppData.RandomChoice(choiceWorkshop_ratio);
			if(targetIndex == -1) {
				return false;
			}
			Building target = (Building)locations[targetIndex][0];
			// Claims the building and resets the state; VillagerAction then sends the villager
			// there.
			SetWorkshop(target);
			ChangeState(STATE_NORMAL);
			return true;
		}
	}
}
