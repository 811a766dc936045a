/*
 * Represents one combatant on the battlefield: its position, velocity, hit points, facing, status
 * bits, and a queue of integer-array commands that drives it. Each tick, Update advances the
 * speech-bubble timer and calls Script, which runs the command at the head of the queue. Script
 * consumes instant commands in a loop and stops at the first command that spans several ticks.
 * Move then applies the velocity that Move(x, z, rapid) left in vx_/vz_, and UpdatePaintInfo
 * rebuilds the draw entries from the state and the head command. Damage and Heal change hp_ and
 * report to apdat_.frmAction_, and all instances share one AppData fetched by the first
 * constructor.
 */
using System;

using java.lang;
using java.util;

using data;

namespace battle
{


	using AppData = main.AppData;

	using BitUtil = bririlin.unity.util.BitUtil;

	using BririlinMath = bririlin.unity.math.BririlinMath;
	using FastVector = bririlin.unity.util.FastVector;

	using Config = bririlin.common.cfg.Config;
	using Graph = bririlin.unity.graph.Graph;
	using FastMath = bririlin.unity.m3d4.util3d.FastMath;
	using Log = bririlin.unity.util.Log;

	public class Fighter
	{
		/// <summary>
		/// 種別
		/// </summary>
		public const int TYPE_PLAYER = 0;
		public const int TYPE_NPC = 1;
		public const int TYPE_PET = 2;
		public const int TYPE_END = 3;
		// 合戦での陣営（soldierPower_ などの添え字）
		public const int TYPE_ENEMY = TYPE_NPC;
		// 合戦の対象にならない（ペット）
		public const int TYPE_OTHER = TYPE_PET;

		/// <summary>
		/// 状態
		/// </summary>
		public const int FLAG_DROW = 0x1;
		/// <summary>
		/// Each flag is a distinct bit, so several can be set in flag_ at once. Check tests them,
		/// SCR_FLAG replaces the whole word, and SCR_FLAG_ON/SCR_FLAG_OFF set or clear individual
		/// bits.
		/// </summary>
		public const int FLAG_CAUTION = 0x2;
		public const int FLAG_TORCH = 0x4;
		public const int FLAG_DUMMY = 0x8;

		/// <summary>
		/// Command ids, stored in slot 0 of every queued int array. Script switches on this value,
		/// and the AddCommand methods below fix the layout of the remaining slots for each id.
		/// </summary>
		public const int SCR_MOVE = 0;
		public const int SCR_ROTATE = 1;
		public const int SCR_STATE = 2;
		public const int SCR_REMOVE = 3;
		public const int SCR_WAIT = 4;
		public const int SCR_APPEAR = 5;
		public const int SCR_FLAG = 6;
		public const int SCR_FLAG_ON = 7;
		public const int SCR_FLAG_OFF = 8;
		public const int SCR_DROW = 9;
		public const int SCR_PUT = 10;
		public const int SCR_ATTACK = 11;
		public const int SCR_SKILL = 12;
		public const int SCR_DAMAGE = 13;
		public const int SCR_INTERRUPT = 14;
		public const int SCR_HEAD = 15;
		public const int SCR_SEARCH = 16;
		public const int SCR_FUKIDASHI = 17;
		public const int SCR_POSTURE = 18;
		public const int SCR_RELOAD = 19;
		public const int SCR_CHARGE = 20;
		public const int SCR_ACTCLEAR = 21;
		public const int SCR_GUARD = 22;
		public const int SCR_HEAL = 23;
		public const int SCR_CHANT = 24;

		/// <summary>
		/// Values for state_. Update, Move and UpdatePaintInfo branch on them; STATE_REMOVED stops
		/// all three early.
		/// </summary>
		public const int STATE_NORMAL = 0;
		public const int STATE_REMOVED = 1;
		public const int STATE_HIDE = 2;
		public const int STATE_DOWN = 3;
		public const int STATE_SNEAK = 4;
		public const int STATE_SNEAK_HIDE = 5;
		public const int STATE_ARREST = 6;
		// 立っている（隠れ状態から出る）
		public const int STATE_STAND = STATE_NORMAL;

		/// <summary>
		/// 姿勢（posture_）
		/// </summary>
		public const int POSTURE_STAND = 0;
		// しゃがんで構える（射撃）
		public const int POSTURE_STAND2 = 1;
		// 騎乗
		public const int POSTURE_GUARD = 2;

		/// <summary>
		/// 合戦の後の移動の速さ（AddCommandMove の rapid、0 は自分の速さ）
		/// </summary>
		public const int MOVE_WAIT = 0;
		/// <summary>
		/// Both are 0, which Move(x, z, rapid) replaces with speed_ because any rapid from 0 up to
		/// just under 0.1 falls back to the fighter's own speed.
		/// </summary>
		public const int MOVE_RESULT = 0;
		// 演習の後は歩いて戻る
		public const int MOVE_PRACTICE = 3;

		/// <summary>
		/// 特殊装備（equipSpecial_[0]）: 0 何度でも、1 動物、2 一度だけの回復
		/// </summary>
		public const int SPECIAL_EQUIP_HEAL = 2;

		public const int FUKIDASHI_HEIGHT = 25;

		/// <summary>
		/// AppDataのインスタンス
		/// </summary>
		private static AppData apdat_ = null;

		/// <summary>
		/// Passed to frmAction_ when guard, skill-name and heal effects are attached to this
		/// fighter.
		/// </summary>
		public int id_;

		/// <summary>
		/// キャラクター
		/// </summary>
		public int chara_;

		/// <summary>
		/// 種別
		/// </summary>
		public int type_;

		/// <summary>
		/// 位置
		/// </summary>
		public float x_;
		public float z_;
		public int xi_;
		public int yi_;
		/// <summary>
		/// oldH_ receives h_ at the start of each Update, so UpdatePaintInfo can compare h_ &gt;
		/// oldH_ to tell a rising jump from a falling one. h_ is the height above ground set by
		/// jump moves.
		/// </summary>
		public float oldH_;
		public float h_;

		/// <summary>
		/// 移動
		/// </summary>
		public float vx_;
		/// <summary>
		/// Per-tick velocity written by Move(x, z, rapid) during Script, added to the position in
		/// Move(), then zeroed there, so it lasts for one tick only.
		/// </summary>
		public float vz_;
		public float vh_;

		/// <summary>
		/// 装備データ
		/// </summary>
		public int[] equip_;

		/// <summary>
		/// ステータス
		/// </summary>
		public int hp_;
		/// <summary>
		/// Facing: Move sets 1 when vx_ is positive and 3 when it is negative, and SCR_ROTATE can
		/// pass through 0 or 2. frame_ is the animation counter that Update advances.
		/// </summary>
		public int dir_;
		public int frame_;
		/// <summary>
		/// Move() ramps speed_ toward maxSpeed_ by 0.5 per tick, starting from at least 2.
		/// </summary>
		public float speed_;
		public float maxSpeed_;

		/// <summary>
		/// 状態
		/// </summary>
		public int flag_;

		/// <summary>
		/// 相棒
		/// </summary>
		public Fighter partner_;

		/// <summary>
		/// 戦闘時
		/// </summary>
		public bool warMode_;
		public float battleX_;
		public float battleZ_;

		/// <summary>
		/// 探索対象
		/// </summary>
		public int searchChara_;
		public int searchTime_;

		/// <summary>
		/// 姿勢
		/// </summary>
		public int posture_;

		/// <summary>
		/// 配置
		/// </summary>
		public bool draw_;

		/// <summary>
		/// 記憶領域（主にスクリプトでの利用）
		/// </summary>
		public int tmp_;

		/// <summary>
		/// 部隊種別
		/// </summary>
		public int soldierType_;

		/// <summary>
		/// 戦法用
		/// </summary>
		public int warOffense_;
		public int warOffenseMax_;

		/// <summary>
		/// -1 means no action is selected. Values 0 and 3 pick motion 19 and 2 picks motion 20 in
		/// UpdatePaintInfo, and 2 also halves incoming damage; SCR_ACTCLEAR resets it to -1.
		/// </summary>
		public int actType_ = -1;
		public int actSkill_ = -1;
		/// <summary>
		/// Id resolved through frmAction_.GetFighter when an attack reaches its hit frame; it is
		/// the only target that a melee hit damages.
		/// </summary>
		public int actTarget_ = -1;

		/// <summary>
		/// Counts ticks of fast movement so dust appears on ticks 0, 3, 6 and so on; slow ticks
		/// reset it to 0.
		/// </summary>
		public int dustFrame_;


		/// <summary>
		/// 反撃するか
		/// </summary>
		public bool counterAttack_;

		public int flagNo_;

		/// <summary>
		/// キャラクタの後ろに描画するキャラクタ
		/// </summary>
		public int back_;

		/// <summary>
		/// 基本配置座標のXZ座標のマス座標
		/// </summary>
		public int gridXi_;
		public int gridYi_;

		/// <summary>
		/// 特別な装備数（槍術などでターン終了後に効果を発揮するもの）
		/// </summary>
		public int specialEquipNum_;

		/// <summary>
		/// デバッグ用
		/// </summary>
		public bool check_;
		
		/// <summary>
		/// キャラクタイメージの描画情報
		/// </summary>
		public int[][] paintInfo_ = JTool.MakeArray<int[][]>(new int[]{3, 10});
		/// <summary>
		/// Template copied over the first nine slots of each entry that AddPaintInfo hands out.
		/// Slots 0, 1, 3 and 8 therefore start at -1 and the rest at 0.
		/// </summary>
		private static int[] PAINT_INITIALIZE = {-1, -1, 0, -1, 0, 0, 0, 0, -1};
		/// <summary>
		/// Number of valid entries in paintInfo_ for the current frame. UpdatePaintInfo resets it
		/// to 0, and entries past it are left over from earlier frames.
		/// </summary>
		public int paintNum_;
		/// <summary>
		/// Saved so paintX_/paintY_ can be stored relative to the offsets passed to
		/// UpdatePaintInfo.
		/// </summary>
		public int paintCalcOffsetX_;
		public int paintCalcOffsetY_;
		/// <summary>
		/// Position of the main body entry minus the draw offsets. Damage and Heal spawn their
		/// number effects here, so the values come from the latest UpdatePaintInfo.
		/// </summary>
		public int paintX_;
		public int paintY_;
		/// <summary>
		/// Mount drawing data filled by UpdatePaintInfo while riding: screen x, screen y, body
		/// sprite, sprite frame and the mount character's id.
		/// </summary>
		public int[] pet_ = new int[5];

		/// <summary>
		/// スクリプト
		/// </summary>
		public FastVector script_;
		/// <summary>
		/// -1 means commands are appended. Script sets it to 1 before each command so that commands
		/// added during that command go right after the head, in the order they are added, and it
		/// resets it to -1 afterwards. Its initial value is 0, so before any command has been
		/// processed AddCommand inserts at a clamped, advancing index.
		/// </summary>
		private int insertScriptIndex_;

		/// <summary>
		/// 状態
		/// </summary>
		public int state_;

		/// <summary>
		/// エフェクトの時間
		/// </summary>
		private int effectFrame_;

		/// <summary>
		/// fukidashiNo_ is -1 when no bubble is shown. Update waits out fukidashiDelay_, then
		/// counts fukidashiTime_ up to fukidashiTimeMax_ and clears the bubble.
		/// </summary>
		public int fukidashiTime_;
		public int fukidashiTimeMax_;
		public int fukidashiNo_;
		public int fukidashiDelay_;

		/// <summary>
		/// 能動的技能を使用できるか。
		/// </summary>
		public bool skillPossible_;
		/// <summary>
		/// 能動的技能を使用中
		/// </summary>
		public bool skillUsing_;
		/// <summary>
		/// 能動的技能の使用回数
		/// </summary>
		public int skillCount_;
		/// <summary>
		/// 能動的技能の使用フレーム
		/// </summary>
		public int skillFrame_;

		/// <summary>
		/// The AppData singleton is fetched by the first construction and kept in the static field
		/// that every instance method uses.
		/// </summary>
		public Fighter()
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="type">種別</param>
		/// <param name="chara">チャラクターの種類</param>
		public Fighter(int type, int chara) : this()
		{
			Init(type, chara);
		}

		/// <summary>
		/// 変数の設定
		/// </summary>
		public void Init(int type, int chara)
		{
			// chara_ is then set from c.id_, and GetCharacter later uses it as the index into
			// characters_.
			Character c = apdat_.characters_[chara];

			// Players and pets start facing 1, and everything else (NPCs) starts facing 3,
			// matching the toDir values used for projectiles.
			if (type == TYPE_PLAYER || type == TYPE_PET)
			{
				dir_ = 1;
			}
			else
			{
				dir_ = 3;
			}
			chara_ = c.id_;
			type_ = type;
			// -1 marks "none" for the search target, speech bubble, flag and back-drawn character.
			searchChara_ = -1;
			fukidashiNo_ = -1;
			flagNo_ = -1;
			back_ = -1;
			posture_ = 0;

			// A character whose pet passes Check(0x8) starts in posture 2, the riding posture.
			if (c.GetPet() != null && c.GetPet().Check(0x8))
			{
				posture_ = 2;
			}
			equip_ = AppData.ArrayCopy(c.equip_);

			script_ = new FastVector();

			// Starts at status 0, the same maximum that Heal caps against, so every fighter begins
			// at full hit points.
			hp_ = GetStatus(0);
			skillPossible_ = true;
			skillUsing_ = false;
			skillCount_ = 0;
			skillFrame_ = 0;

			// The equip-slot-3 item's special value sets the count: 2 gives one use, 0 gives
			// int.MaxValue for unlimited use, and any other value leaves 0.
			specialEquipNum_ = 0;
			ItemData itemData = c.GetEquip(3);
			if (itemData != null)
			{
				int special = itemData.equipSpecial_[0];
				if (special == 2)
				{
					specialEquipNum_ = 1;
				}
				else if (special == 0)
				{
					specialEquipNum_ = int.MaxValue;
				}
			}
		}


		/// <summary>
		/// 操作
		/// </summary>
		public void Control()
		{
			if (state_ == Fighter.STATE_REMOVED)
			{
				return;
			}
			int time = apdat_.GetTime();
			int h = time / 3600;
			int num = ((FastVector)script_).elementCount;
			if (num > 0)
			{
				return;
			}
		}

		/// <summary>
		/// Returns false only when Script reaches SCR_REMOVE; a removed fighter returns true
		/// without doing anything.
		/// </summary>
		public bool Update()
		{
			if (state_ == Fighter.STATE_REMOVED)
			{
				return true;
			}
			Character c = GetCharacter();

			// Recorded before Script can change h_ this tick.
			oldH_ = h_;

			/// フキダシ
			if (fukidashiNo_ != -1)
			{
				// Post-decrement: a delay of 0 starts counting at once, while a delay of 2 is
				// tested as 2, 1 and 0, so the bubble timer first advances on the third tick.
				if (fukidashiDelay_-- <= 0)
				{
					// Pre-increment: with fukidashiTimeMax_ 30, the bubble clears on the 30th
					// counted tick.
					if (++fukidashiTime_ >= fukidashiTimeMax_)
					{
						fukidashiNo_ = -1;
					}
				}
			}
			if (skillUsing_)
			{
				// skillFrame_ drives the blinking skill overlay in UpdatePaintInfo.
				skillFrame_++;
			}

			/// スクリプト解析
			bool ret = Script();
			// Skipping the frame advance here leaves SCR_REMOVE at the head of the queue, so later
			// calls keep returning false.
			if (!ret)
			{
				return false;
			}
			// The skill state is checked only once the queue is empty, so an active skill stays on
			// for the whole command sequence.
			if (skillUsing_)
			{
				if (((FastVector)script_).elementCount == 0)
				{
					SkillData skillData = GetSkill();
					if (skillData.type_ == 2)
					{
						// A type 2 skill ends when skillCount_ reaches data_[0]; a type 3 skill
						// ends as soon as its commands finish.
						if (skillCount_ >= skillData.data_[0])
						{
							skillUsing_ = false;
						}
					}
					else if (skillData.type_ == 3)
					{
						skillUsing_ = false;
					}
				}
			}
			int a = 1;
			/// フレームの進行
			if (state_ == Fighter.STATE_NORMAL)
			{
				// Moving fighters wrap frame_ at 1073741823, while standing ones simply increment
				// it.
				if (vx_ != 0 || vz_ != 0)
				{
					frame_ = (frame_ + a) % 1073741823;
				}
				else
				{
					frame_++;
				}
			}
			else if (state_ == Fighter.STATE_ARREST)
			{
				frame_ = ((frame_ + a) % int.MaxValue);
			}
			else if (state_ == Fighter.STATE_SNEAK)
			{
				frame_ = ((frame_ + a) % int.MaxValue);
			}
			else if (state_ == Fighter.STATE_SNEAK_HIDE)
			{
				// The hiding crouch holds frame_ at 10, which stops the easing applied in
				// UpdatePaintInfo.
				frame_ = AppData.ClampMax(frame_ + a, 10);
			}
			else
			{
				// STATE_HIDE and STATE_DOWN keep frame_ at 0.
				frame_ = 0;
			}
			return true;
		}

		public bool Move()
		{
			Character c = GetCharacter();

			/// 非表示時は情報更新のみ
			if (state_ == Fighter.STATE_REMOVED)
			{
				return true;
			}
			// The velocity was set by this tick's Script through Move(x, z, rapid).
			x_ += vx_;
			z_ += vz_;
			// A squared step of at least 25 means moving 5 or more units per tick; carrying a
			// torch suppresses dust.
			if (vx_ * vx_ + vz_ * vz_ >= 5 * 5 && !Check(Fighter.FLAG_TORCH))
			{
				// No dust for characters passing Check(32) or for fighters flagged FLAG_DUMMY, but
				// dustFrame_ still counts.
				if (dustFrame_ % 3 == 0 && !c.Check(32) && !Check(Fighter.FLAG_DUMMY))
				{
					// Screen y is -z_ minus height and altitude, and the depth key is (-z_ + 1) *
					// 100, the same scheme used by ThrowTorch.
					apdat_.frmAction_.AddEffectDust((int)x_, (int)(-z_-h_-GetAltitudeHeight()), (int)((-z_+1)*100), 5);
				}
				dustFrame_++;
			}
			else
			{
				dustFrame_ = 0;
			}
			if (speed_ < maxSpeed_)
			{
				// Result is min(max(speed_ + 0.5, 2), maxSpeed_). From 0 with a maximum of 6 it
				// goes 2, 2.5, 3 and so on up to 6; with a maximum of 1.5 it jumps straight to
				// 1.5.
				speed_ = AppData.ClampMax(AppData.ClampMin(speed_ + 0.5f, 2), maxSpeed_);
			}
			// Covers a maxSpeed_ lowered below the current speed_.
			if (speed_ > maxSpeed_)
			{
				speed_ = maxSpeed_;
			}
			// In war mode, facing follows horizontal velocity only during move or charge commands,
			// and a zero vx_ keeps the old facing.
			if (this.warMode_)
			{
				int[] script = GetFirstScript();
				if (script != null)
				{
					if (script[0] == SCR_MOVE || script[0] == SCR_CHARGE)
					{
						if (vx_ > 0)
						{
							dir_ = 1;
						}
						else if (vx_ < 0)
						{
							dir_ = 3;
						}
						// While mounted, the partner mount turns with the rider.
						if (posture_ == 2 && partner_ != null)
						{
							partner_.dir_ = dir_;
						}
					}
				}
			}
			// Cleared so the fighter stops unless next tick's Script sets a new velocity.
			vx_ = 0;
			vz_ = 0;

			// A ridden pet snaps to its rider's position after the rider has moved.
			if (CheckRideOn())
			{
				x_ = partner_.x_;
				z_ = partner_.z_;
			}
			return true;
		}

		/// <summary>
		/// 高度の取得
		/// </summary>
		/// <returns></returns>
		public int GetAltitudeHeight()
		{
			return 0;
		}

		/// <summary>
		/// 騎乗上下移動取得
		/// </summary>
		/// <returns></returns>
		public int GetRideAltitude()
		{
			// 8 only while mounted with a partner, otherwise 0.
			if (posture_ != 2 || partner_ == null)
			{
				return 0;
			}
			return 8;// ペットの高さの取得
		}

		/// <summary>
		/// 描画情報の更新
		/// </summary>
		public void UpdatePaintInfo(int offsetX, int offsetY)
		{
			Character c = GetCharacter();

			paintCalcOffsetX_ = offsetX;
			paintCalcOffsetY_ = offsetY;
			// Entries are rebuilt from scratch each call.
			paintNum_ = 0;
			// Hidden or removed fighters add no entries, and paintX_/paintY_ keep their previous
			// values.
			if (state_ == Fighter.STATE_HIDE || state_ == Fighter.STATE_REMOVED)
			{
				return;
			}
			// y is the ground line on screen; h lifts the body by the jump height, while shadows
			// stay at y.
			int x = (int)x_;
			int y = -GetAltitudeHeight() - (int)z_;
			int h = y - (int)h_;

			// A ridden pet draws nothing itself, because its rider adds the mount entry from pet_.
			if (CheckRideOn())
			{
				return;
			}

			// First entry is the body. Slots 5 and 6 hold its screen position and slot 2 a key
			// derived from -z_ * 100; other entries add to or subtract from that key.
			int[] paintInfo = AddPaintInfo();
			paintInfo[1] = -1;
			paintInfo[5] = x + offsetX;
			paintInfo[6] = h + offsetY;
			paintInfo[2] = (int)(-z_ * 100);
			int frame = frame_;

			// While arrested, an extra icon blinks for 8 of every 16 ticks. It sits 28 pixels
			// above, is mirrored by facing, and the body frame is frozen at 0.
			if (state_ == Fighter.STATE_ARREST)
			{
				if (frame_ % 16 >= 8)
				{
					int px = -6;
					int gt = 0;
					if (dir_ == 3)
					{
						px *= -1;
						gt = 1;
					}
					int[] paintInfo2 = AddPaintInfo();
					paintInfo2[5] = paintInfo[5] + px;
					paintInfo2[6] = paintInfo[6] - 28;
					paintInfo2[0] = 13;
					paintInfo2[3] = 23;
					paintInfo2[4] = gt;
					paintInfo2[2] = paintInfo[2] + 100 + 90;
				}
				frame = 0;
			}

			// Characters without equipment images draw a single talk image or body sprite and
			// return early, so they get no mount, shadow, torch or skill overlays.
			if (c.equipImages_.Length == 0)
			{
				if (c.talk_ != -1 || c.body_[0] != -1)
				{
					if (c.talk_ != -1)
					{
						paintInfo[0] = 21;
						paintInfo[3] = 0;
						// The frame wraps at the resource's frame count.
						paintInfo[4] = frame % (apdat_.resResident_.seb[paintInfo[3]].GetMaxFrame());
						paintInfo[8] = c.talk_;
					}
					else if (c.body_[0] != -1)
					{
						paintInfo[0] = 22;
						paintInfo[3] = 9;
						paintInfo[4] = apdat_.GetBodyFrame(9, frame);
						paintInfo[8] = c.id_;
					}
					paintX_ = paintInfo[5] - paintCalcOffsetX_;
					paintY_ = paintInfo[6] - paintCalcOffsetY_;
					return;
				}
			}
			// Body sprite chosen from the equipment. ead holds the motion id passed to
			// GetBodyFrame and is overridden below by state or the head command.
			int body = apdat_.GetEquipSeb(c, 26);

			int ead = 0;
			/// 攻撃モーションの変更
			if (actType_ != -1)
			{
				if (actType_ == 0 || actType_ == 3)
				{
					ead = 19;
				}
				else if (actType_ == 2)
				{
					ead = 20;
				}
			}
			// The hiding crouch freezes the body frame and shifts the sprite down by an eased
			// offset from 0 to 5 as frame_ advances.
			int frame2 = frame;
			if (state_ == Fighter.STATE_SNEAK_HIDE)
			{
				frame2 = 0;
			}
			paintInfo[0] = 11;
			paintInfo[3] = apdat_.GetRotateBody(body, dir_);
			paintInfo[4] = GetBodyFrame(ead, frame2);
			if (state_ == Fighter.STATE_SNEAK_HIDE)
			{
				paintInfo[6] += Graph.Easing(0, 5, 3, frame, 80);
			}
			// A downed fighter always uses motion 8 and ignores the queue.
			if (state_ == Fighter.STATE_DOWN)
			{
				ead = 8;
				paintInfo[4] = GetBodyFrame(ead, frame2);
			}
			else
			{
				int[] script = GetFirstScript();
				if (script != null)
				{
					int id = script[0];
					if (id == SCR_APPEAR)
					{
						// The appear counter runs from 0 to 16 before Script removes the command.
						// Below 14 the fighter jumps, using motion 5 for the first 7 ticks and 6
						// after that, with y eased between h and h - 35.
						int arg1 = script[1];
						if (arg1 < 14)
						{
							ead = 5;
							if (arg1 >= 7)
							{
								ead = 6;
							}
							paintInfo[6] = offsetY + AppData.Easing2(h, h - 35, 14, arg1, 80);
							paintInfo[4] = GetBodyFrame(ead, 0, 0, 0);
							if (arg1 >= 6)
							{
								paintInfo[2] += 2;
							}

							/// 接地時の影の表示
							int[] paintInfo2 = AddPaintInfo();
							// Ground shadow kept 10000 below the body's key while in the air.
							paintInfo2[5] = x + offsetX;
							paintInfo2[6] = y + offsetY;
							paintInfo2[0] = 3;
							paintInfo2[3] = 28;
							paintInfo2[4] = c.shadow_;
							paintInfo2[2] = paintInfo[2] - 10000;
						}
						else
						{
							paintInfo[4] = GetBodyFrame(ead = 0, 0);
						}
						// Counter values 0 to 7 show an extra effect with frames 0 to 3, since
						// arg1 / 2 advances every second tick.
						if (arg1 < 8)
						{
							int[] paintInfo3 = AddPaintInfo();
							paintInfo3[5] = x + offsetX;
							paintInfo3[6] = y + offsetY;
							paintInfo3[0] = 4;
							paintInfo3[3] = 6;
							paintInfo3[4] = arg1 / 2;
							paintInfo3[2] = (int)(-z_ * 100) + 1;
						}
					}
					else if (id == SCR_MOVE || id == SCR_CHARGE)
					{
						// Slot 3 is the speed, stored times 100 for move type 2, and 0 means the
						// fighter's own speed_. For example AddCommandMove(x, y, 4, 2, 8) stores
						// 400, which reads back here as 4.
						float rapid = script[3];
						if (script[4] == 2)
						{
							rapid /= 100;
						}
						if (script[3] == 0)
						{
							rapid = speed_;
						}
						// On a mount whose motion type is not 7, the rider never takes jump poses;
						// the mount branch below handles that height instead.
						float h2 = h_;
						if (posture_ == 2 && partner_ != null && partner_.GetCharacter().GetMotionType() != 7)
						{
							h2 = 0;
						}
						// Jump pose: motion 5 while h_ is growing, 6 while it is falling or level.
						if (h2 >= 1)
						{
							if (h_ > oldH_)
							{
								paintInfo[4] = GetBodyFrame(ead = 5, 0);
							}
							else
							{
								paintInfo[4] = GetBodyFrame(ead = 6, 0);
							}
						}
						else if (id == SCR_CHARGE && script[9] == 1)
						{
							// Charges enabled through slot 9 use motion 0 when slot 5 is 0,
							// otherwise motion 31.
							if (script[5] == 0)
							{
								paintInfo[4] = GetBodyFrame(ead = 0, frame2);
							}
							else
							{
								paintInfo[4] = GetBodyFrame(ead = 31, frame2);
							}
						}
						else if (rapid <= 3 || Check(Fighter.FLAG_TORCH))
						{
							// Speeds up to 3, or carrying a torch, walk with motion 1.
							paintInfo[4] = GetBodyFrame(ead = 1, frame2);
						}
						else
						{
							// Faster runs use motion 2 with a smaller speed argument as rapid
							// grows: rapid 6 gives 2, and 10 gives 1.
							int speed = 3;
							if (rapid >= 9)
							{
								speed = 1;
							}
							else if (rapid >= 5)
							{
								speed = 2;
							}
							paintInfo[4] = GetBodyFrame(ead = 2, frame2, speed);
						}
					}
					else if (id == SCR_DROW)
					{
						paintInfo[4] = GetBodyFrame(ead = 9, script[1]);
					}
					else if (id == SCR_PUT)
					{
						paintInfo[4] = GetBodyFrame(ead = 11, script[1]);
					}
					else if (id == SCR_ATTACK || id == SCR_SKILL)
					{
						// Slot 2 is the motion id and slot 1 the frame counter, which starts
						// negative while the attack waits.
						ead = script[2];
						paintInfo[4] = GetBodyFrame(ead, script[1]);
					}
					else if (id == SCR_DAMAGE)
					{
						// The flinch pushes the sprite up to 3 pixels away from its facing.
						paintInfo[4] = GetBodyFrame(ead = 7, script[1]);
						if (dir_ == 1)
						{
							paintInfo[5] -= Graph.Easing(0, 3, 2, script[1], 80);
						}
						else if (dir_ == 3)
						{
							paintInfo[5] += Graph.Easing(0, 3, 2, script[1], 80);
						}
					}
					else if (id == SCR_RELOAD)
					{
						paintInfo[4] = GetBodyFrame(25, script[1]);
					}
					else if (id == SCR_GUARD)
					{
						// Weapons passing Check(32) guard with motion 22, others with 21; the
						// counter is offset by 3, as in Script.
						ItemData itemData = GetEquip(0);
						if (itemData != null && itemData.Check(32))
						{
							paintInfo[4] = GetBodyFrame(22, 3 + script[1]);
						}
						else
						{
							paintInfo[4] = GetBodyFrame(21, 3 + script[1]);
						}
					}
					else if (id == SCR_HEAL)
					{
						paintInfo[4] = GetBodyFrame(15, script[1]);
					}
					else if (id == SCR_CHANT)
					{
						paintInfo[4] = GetBodyFrame(37, script[1]);
					}
				}
			}
			// Mounted drawing: posture here indexes apdat_.motionSetData_ for the mount, with 3
			// when on caution or not an NPC, and 0 otherwise when idle.
			if (posture_ == 2 && partner_ != null)
			{
				Character mount = partner_.GetCharacter();
				int motionId = mount.GetMotionType();
				int posture = 0;
				if (Check(Fighter.FLAG_CAUTION) || type_ != Fighter.TYPE_NPC)
				{
					posture = 3;
				}
				// pet_ starts at the rider's lifted position and is adjusted below.
				pet_[0] = x + offsetX;
				pet_[1] = h + offsetY;
				pet_[2] = 0;
				pet_[3] = 0;
				pet_[4] = mount.id_;

				int speed = -1;
				int ride_height = 0;
				int petFrame = frame;
				int[] script = GetFirstScript();
				if (script != null)
				{
					int id = script[0];
					if (id == SCR_APPEAR)
					{
					}
					else if (id == SCR_MOVE || id == SCR_CHARGE)
					{
						// Same speed decoding as the rider's move branch above.
						float rapid = script[3];
						if (script[4] == 2)
						{
							rapid /= 100;
						}
						if (script[3] == 0)
						{
							rapid = speed_;
						}
						// Airborne mounts use sets 5 (rising) and 6 (falling).
						if (h_ >= 1)
						{
							if (h_ > oldH_)
							{
								posture = 5;
							}
							else
							{
								posture = 6;
							}
						}
						else if (script[4] == 2 && script[5] == 0)
						{
							// A type 2 move whose target speed is 0 is decelerating to a stop, so
							// the mount shows set 3 pinned at its last frame.
							posture = 3;
							petFrame = apdat_.motionSetData_[posture].motions_[motionId][0].motionMaxFrame_[0];
						}
						else if (rapid <= 2)
						{
							posture = 1;
						}
						else
						{
							posture = 2;
						}
						// Mount types other than 7 swap jump sets for run (2) or walk (1). Adding
						// h_ back through ride_height cancels the lift, so the rider and mount are
						// drawn at ground level.
						if (motionId != 7)
						{
							if (posture == 5)
							{
								posture = 2;
							}
							else if (posture == 6)
							{
								posture = 1;
							}
							ride_height = (int)h_;
						}
						// Faster mounts, at rapid 6 and above, animate with speed argument 2
						// instead of 3.
						speed = 3;
						if (rapid >= 6)
						{
							speed = 2;
						}
					}
				}

				body = apdat_.GetRotateBody(apdat_.motionSetData_[posture].motions_[motionId][0].seb_, dir_);
				pet_[2] = body;
				if (speed == -1)
				{
					pet_[3] = apdat_.GetBodyFrame(mount, posture, petFrame, Check(Fighter.FLAG_DROW), 0);
				}
				else
				{
					pet_[3] = apdat_.GetBodyFrame(mount, posture, petFrame, Check(FLAG_DROW), 0, speed);
				}
				pet_[1] += ride_height;

				// If the rider's motion resolves to the mounted posture, every rider entry except
				// those with slot 2 at -100000 shifts by the mount sprite's attach offset, from
				// layer 1 values 6 and 7. In this branch a separate mount entry is added only
				// while an appear counter is at least 1.
				if (ConvertPosture(ConvertMotion(ead)) == 2)
				{
					int[] args = apdat_.resBody_.seb[pet_[2]].GetSprite(pet_[3], 1);
					for (int i = 0; i < paintNum_; i++)
					{
						if (paintInfo_[i][2] == -100000)
						{
							continue;
						}
						paintInfo_[i][5] += args[6];
						paintInfo_[i][6] += args[7] + ride_height;
					}
					if (script != null)
					{
						if (script[0] == SCR_APPEAR)
						{
							if (script[1] >= 1)
							{
								int[] paintInfo2 = AddPaintInfo();
								// Slot 1 holds the mount's index in allFighters_, then in
								// viewFighters_, and stays -1 if it is in neither.
								paintInfo2[1] = apdat_.frmAction_.allFighters_.IndexOf(partner_);
								if (paintInfo2[1] == -1 && apdat_.viewFighters_ != null)
								{
									paintInfo2[1] = apdat_.viewFighters_.IndexOf(partner_);
								}
								paintInfo2[5] = pet_[0];
								paintInfo2[6] = pet_[1];
								paintInfo2[3] = pet_[2];
								paintInfo2[4] = pet_[3];
								paintInfo2[2] = (int)(-z_ * 100) - 50;
								paintInfo2[0] = 11;
							}
						}
					}
				}
				else
				{
					// Otherwise the mount is drawn 5 pixels behind the rider's facing and 3 pixels
					// higher, with its key 50 below the rider.
					if (dir_ == 1)
					{
						pet_[0] -= 5;
					}
					else
					{
						pet_[0] += 5;
					}
					pet_[1] -= 3;

					int[] paintInfo2 = AddPaintInfo();
					paintInfo2[1] = apdat_.frmAction_.allFighters_.IndexOf(partner_);
					if (paintInfo2[1] == -1 && apdat_.viewFighters_ != null)
					{
						paintInfo2[1] = apdat_.viewFighters_.IndexOf(partner_);
					}
					paintInfo2[5] = pet_[0];
					paintInfo2[6] = pet_[1];
					paintInfo2[3] = pet_[2];
					paintInfo2[4] = pet_[3];
					paintInfo2[2] = (int)(-z_ * 100) - 50;
					paintInfo2[0] = 11;
				}
			}

			/// 跳躍時の影の表示
			if (h_ >= 1 || (c.type_ == 3 && ead == 7))
			{
				// A shadow is also drawn for type 3 characters in damage motion 7, even on the
				// ground.
				int[] paintInfo2 = AddPaintInfo();
				paintInfo2[0] = 3;
				paintInfo2[3] = 28;
				paintInfo2[4] = c.shadow_;
				paintInfo2[2] = paintInfo[2] - 10000;
				paintInfo2[5] = paintInfo[5];
				paintInfo2[6] = y + offsetY;
			}

			// Conversion first maps torch motions to 32 or 33, so the flame below depends on
			// FLAG_TORCH.
			ead = ConvertMotion(ead);

			if (ead == 32 || ead == 33)
			{
				// One flame entry is added for each sprite record in the current body frame whose
				// second value is 39. It is placed at that record's offset plus 32 and the flame
				// resource's own offset, with its key 5000 above the body.
				int[][] sprites = apdat_.resBody_.seb[paintInfo[3]].GetSprites(paintInfo[4]);
				for (int i = 0; i < sprites.Length; i++)
				{
					if (sprites[i][1] != 39)
					{
						continue;
					}
					int[] paintInfo2 = AddPaintInfo();
					paintInfo2[0] = 19;
					paintInfo2[3] = 8 + sprites[i][8];
					paintInfo2[2] = paintInfo[2] + 5000;
					paintInfo2[5] = paintInfo[5] + 32 + sprites[i][6];
					paintInfo2[6] = paintInfo[6] + 32 + sprites[i][7];
					paintInfo2[8] = 0;
					paintInfo2[4] = apdat_.save_.ints[24];
					int[] args = apdat_.resBattle_.seb[8 + sprites[i][8]].GetSprite(0, 0);
					paintInfo2[5] += args[6];
					paintInfo2[6] += args[7] - 6;
				}
			}

			/// 能動系技能・持続アニメーションの表示
			if (skillUsing_)
			{
				// Blinking skill overlay: skillFrame_ 0 and 1 give frame 6, 2 and 3 give frame 7,
				// and so on. Its key is one below the body.
				int[] paintInfo2 = AddPaintInfo();
				paintInfo2[0] = 13;
				paintInfo2[3] = 26;
				paintInfo2[4] = 6 + skillFrame_ / 2 % 2;
				paintInfo2[2] = paintInfo[2] - 1;
				paintInfo2[5] = paintInfo[5];
				paintInfo2[6] = paintInfo[6];
			}
			// Relative to the offsets, taken from the main entry after any mount shift.
			paintX_ = paintInfo[5] - paintCalcOffsetX_;
			paintY_ = paintInfo[6] - paintCalcOffsetY_;
		}

		/// <summary>
		/// Entries are reused between frames. When all are in use the array grows by exactly one,
		/// keeping existing references.
		/// </summary>
		private int[] AddPaintInfo()
		{
			if (paintNum_ >= paintInfo_.Length)
			{
				int[][] tmp = paintInfo_;
				paintInfo_ = new int[paintNum_+1][];
				Array.Copy(tmp, 0, paintInfo_, 0, paintNum_);
				paintInfo_[paintNum_] = new int[10];
			}
			Array.Copy(PAINT_INITIALIZE, 0, paintInfo_[paintNum_], 0, PAINT_INITIALIZE.Length);
			paintNum_++;
			return paintInfo_[paintNum_-1];
		}

		/// <summary>
		/// データ取得
		/// </summary>
		public Character GetCharacter()
		{
			// -1 yields null, and callers such as GetStatus use the result directly, so they need
			// chara_ to be set.
			if (chara_ == -1)
			{
				return null;
			}
			return apdat_.characters_[chara_];
		}

		/// <summary>
		/// 状態変更
		/// </summary>
		/// <param name="state">状態</param>
		public void ChangeState(int state)
		{
			// Every state change restarts the animation and drops the posture. Sneaking crouches
			// (1); normal and hidden ride again (2) only if the partner is alive and its character
			// passes Check(8); down and arrest stay dismounted.
			frame_ = 0;
			state_ = state;
			posture_ = 0;
			if (state_ == Fighter.STATE_SNEAK || state_ == Fighter.STATE_SNEAK_HIDE)
			{
				posture_ = 1;
			}
			else if (state_ == Fighter.STATE_NORMAL || state_ == Fighter.STATE_HIDE)
			{
				if (partner_ != null && partner_.hp_ > 0 && partner_.GetCharacter().Check(8))
				{
					posture_ = 2;
				}
			}
		}

		/// <summary>
		/// スクリプト
		/// </summary>
		/// <returns></returns>
		public bool Script()
		{
			// Runs as many queued commands as finish instantly in one tick. A command that needs
			// more ticks leaves the switch, reaches the outer break and ends the loop, while
			// finished commands are removed and followed by continue.
			Character c = GetCharacter();

			while (((FastVector)script_).elementCount > 0)
			{
				// Commands added while this one runs, for example by Damage, are inserted right
				// behind it.
				insertScriptIndex_ = 1;
				try
				{
					int[] script = GetFirstScript();
					int id = script[0];
					switch (id)
					{
						case SCR_MOVE:
						case SCR_CHARGE:
							bool stop = false;
							// Slot 6 counts ticks. On the first tick, slots 7 and 8 replace their
							// int.MaxValue placeholders with the start position.
							if (script[6] == 0)
							{
								script[7] = (int)x_;
								script[8] = (int)z_;
							}
							if (script[4] == 0)
							{
								stop = Move(script[1], script[2], script[3]);
							}
							else if (script[4] == 1)
							{
								// Jump arc: d is the start-to-target distance and d2 the distance
								// left after this tick's step. h_ eases between 0 and the peak in
								// slot 5 from those two, and drops to 0 on arrival.
								stop = Move(script[1], script[2], script[3]);
								int dx = script[1] - script[7];
								int dz = script[2] - script[8];
								int d = (int)FastMath.Sqrt(dx * dx + dz * dz);
								dx = script[1] - (int)(x_ + vx_);
								dz = script[2] - (int)(z_ + vz_);
								int d2 = (int)FastMath.Sqrt(dx * dx + dz * dz);
								if (stop)
								{
									h_ = 0;
								}
								else
								{
									h_ = AppData.Easing2(0, script[5], d, d2, 80);
								}
								if (h_ >= 1)
								{
									frame_ = 0;
								}
							}
							else if (script[4] == 2)
							{
								// Type 2 keeps the speed times 100 in slot 3 and moves it toward
								// slot 5. Speeding up adds 25 (0.25 units) per tick. Slowing down
								// moves a third of the gap, at least 1, clamped at the target: 800
								// toward 200 gives 600, then about 467.
								if (script[3] <= script[5])
								{
									script[3] = AppData.ClampMax(script[3] + 25, script[5]);
								}
								else
								{
									script[3] = AppData.ClampMin(script[3] + AppData.ClampMax((script[5] - script[3]) / 3, -1), script[5]);
								}
								stop = Move(script[1], script[2], (script[3] / 100));
							}
							script[6]++;
							// After arrival the next command starts in the same tick.
							if (stop)
							{
								((FastVector)script_).RemoveElementAt(0);
								continue;
							}
							break;
						// Slot 2 set to 1 goes through ChangeState, which resets frame and
						// posture; 0 only sets state_.
						case SCR_STATE:
							if (script[2] == 1)
							{
								ChangeState(script[1]);
							}
							else
							{
								state_ = script[1];
							}
							if (((FastVector)script_).elementCount > 0)
							{
								((FastVector)script_).RemoveElementAt(0);
							}
							continue;
						// The command stays at the head, so Update keeps returning false.
						case SCR_REMOVE:
							return false;
						// Slot 1 counts down and the command ends once it drops below 0. A wait of
						// 3 holds for three ticks and the next command runs on the fourth. Slot 2
						// set to 1 keeps frame_ reset.
						case SCR_WAIT:
						case SCR_INTERRUPT:
							if (script[2] == 1)
							{
								frame_ = 0;
							}
							script[1]--;
							if (script[1] < 0)
							{
								((FastVector)script_).RemoveElementAt(0);
								continue;
							}
							break;
						// Slot 2 is a delay counter. Turning to the opposite direction first
						// passes through an intermediate facing. From 3 toward 1: facing becomes 2
						// with a one-tick delay, the next tick burns the delay, and the third tick
						// sets 1.
						case SCR_ROTATE:
							if (script[2] > 0)
							{
								script[2]--;
							}
							else if (System.Math.Abs(dir_ - script[1]) == 2)
							{
								// 0 and 2 pass through 1, and 1 and 3 pass through 2.
								if (dir_ == 0 || dir_ == 2)
								{
									dir_ = 1;
								}
								else
								{
									dir_ = 2;
								}

								if (posture_ == 2 && partner_ != null)
								{
									partner_.dir_ = dir_;
								}

								script[2] = 1;
							}
							else
							{
								dir_ = script[1];

								if (posture_ == 2 && partner_ != null)
								{
									partner_.dir_ = dir_;
								}

								((FastVector)script_).RemoveElementAt(0);
								continue;
							}
							break;
						// The sound plays on the first tick; after 17 ticks the command ends.
						// UpdatePaintInfo reads the counter to animate the jump.
						case SCR_APPEAR:
							if (script[1] == 0)
							{
								apdat_.PlaySe(17);
							}
							if ((script[1] += 1) >= 17)
							{
								((FastVector)script_).RemoveElementAt(0);
								continue;
							}
							break;
						// Flag commands take effect instantly and never hold the queue.
						case SCR_FLAG:
							flag_ = script[1];
							((FastVector)script_).RemoveElementAt(0);
							continue;
						case SCR_FLAG_ON:
							flag_ = BitUtil.On(flag_, script[1]);
							((FastVector)script_).RemoveElementAt(0);
							continue;
						case SCR_FLAG_OFF:
							flag_ = BitUtil.Off(flag_, script[1]);
							((FastVector)script_).RemoveElementAt(0);
							continue;
						// Throwing the torch clears FLAG_TORCH, so the continue reruns this same
						// command without the torch and the draw animation starts that tick.
						case SCR_DROW:
							if (Check(Fighter.FLAG_TORCH))
							{
								ThrowTorch();
								continue;
							}
							else if ((script[1] += 1) >= GetMotionLength(9))
							{
								flag_ |= Fighter.FLAG_DROW;
								((FastVector)script_).RemoveElementAt(0);
								continue;
							}
							break;
						// Finishing the put-away clears FLAG_DROW, which changes the motions
						// GetMotion returns.
						case SCR_PUT:
							if ((script[1] += 1) >= GetMotionLength(11))
							{
								flag_ = BitUtil.Off(flag_, Fighter.FLAG_DROW);
								((FastVector)script_).RemoveElementAt(0);
								continue;
							}
							break;
						case SCR_ATTACK:
						case SCR_SKILL:
							SkillData skillData = null;
							if (id == SCR_SKILL)
							{
								skillData = apdat_.skillData_[script[4]];
							}
							// Outside war mode, effectFrame_ is disabled until the motion proper
							// starts; it restarts at 0 when a hit lands.
							if (script[1] <= 0 && !warMode_)
							{
								effectFrame_ = -1;
							}
							if (effectFrame_ != -1)
							{
								effectFrame_++;
							}

							// body and frame are computed for the current counter and the next
							// one.
							int ead = script[2];
							bool first = false;
							int body = apdat_.GetRotateBody(apdat_.GetEquipSeb(c, 26), dir_);
							int frame = GetBodyFrame(ead, script[1]);
							int frame2 = GetBodyFrame(ead, script[1]+1);
							// A hit is checked only when the sprite frame changes, or on the
							// counter value -1 just before the motion proper.
							if (frame != frame2 || script[1] == -1)
							{
								int[] args = apdat_.resBody_.seb[body].GetSprite(frame, 0);
								int def = args[1];
								args = apdat_.resBody_.seb[body].GetSprite(frame2, 0);
								int def2 = args[1];

								// The hit fires when the next frame's first record carries the
								// marker -10 and the previous one did not, so it fires once per
								// transition.
								if (def2 == -10)
								{
									if (def2 != def || script[1] == -1)
									{
										first = true;
										// The marker sprite's offsets give the launch point for
										// projectiles.
										int px = args[6];
										int py = args[7];
										int armsType = GetArmsType();
										Vector list = new Vector();
										// Only the fighter at actTarget_ can be hit; if there is
										// none the list is empty and melee damages nobody.
										Fighter target = apdat_.frmAction_.GetFighter(actTarget_);
										if (target != null)
										{
											list.AddElement(target);
										}
										Fighter target2 = null;
										if (list.Size() > 0)
										{
											target2 = (Fighter)list.FirstElement();
										}

										/// ペット
										int px2 = 0;
										int py2 = 0;
										int mid = ConvertMotion(script[2]);
										int posture = ConvertPosture(mid);
										// When mounted, the mount sprite's layer 1 offset raises
										// the launch point, so partner_ must be set in that
										// posture.
										if (posture == 2)
										{
											Character mount = partner_.GetCharacter();
											int motionType = mount.GetMotionType();
											int posture2 = 3;
											body = apdat_.GetRotateBody(apdat_.motionSetData_[posture2].motions_[motionType][0].seb_, dir_);
											int frame3 = apdat_.GetBodyFrame(mount, posture2, frame_, Check(Fighter.FLAG_DROW), 0);
											args = apdat_.resBody_.seb[body].GetSprite(frame3, 1);
											px2 = args[6];
											py2 = args[7];
										}

										// The motion id doubles as the index into motionSetData_.
										MotionSetData motionSetData = apdat_.motionSetData_[ead];
										int offense = GetStatus(4);
										// Motions 13 and 14 throw the slot-3 item, replacing
										// offense with its throwOffense_ plus a third of status 2.
										if (script[2] == 13 || script[2] == 14)
										{
											ItemData shot = apdat_.itemData_[equip_[3]];
											if (shot.shot_ != -1 && apdat_.motionSetData_[script[2]].Check(4))
											{
												offense = shot.throwOffense_ + GetStatus(2) / 3;
											}
										}

										// Motion sets passing Check(4) are ranged, either thrown
										// items or weapons of arms type 3 or 4; the else branch
										// handles melee.
										if (motionSetData.Check(4))
										{
											if (script[2] == 13 || script[2] == 14)
											{
												ItemData shot = apdat_.itemData_[equip_[3]];
												if (shot.shot_ != -1 && apdat_.motionSetData_[script[2]].Check(4))
												{
													FlightData flightData = apdat_.flightData_[shot.shot_];
													float x = x_;
													float z = z_;
													/// 高さ
                                                    float h = GetAltitudeHeight() + h_;
													// Projectiles fly toward the opposing side: 3 for
													// NPCs, 1 otherwise.
													int toDir = 1;
													if (type_ == Fighter.TYPE_NPC)
													{
														toDir = 3;
													}
													Flight flight = apdat_.frmAction_.ShotFlight(this, flightData.id_, x + px + px2, z, h - py - py2, toDir, target2, offense, script[3] == 1);
													// Type 4 items are lobbed with upward speed 6 and
													// gravity 0.75 from 10 higher. Type 0 is stepped
													// once immediately.
													if (flightData.type_ == 4)
													{
														flight.vh_ = 6;
														flight.gravity_ = 0.75f;
														flight.h_ += 10;
													}
													if (flightData.type_ == 0)
													{
														flight.Update();
													}
												}
											}
											else if (armsType == 3 || armsType == 4)
											{
												ItemData rightArms = GetEquip(0);
												if (rightArms.shot_ != -1 && apdat_.motionSetData_[script[2]].Check(4))
												{
													if (rightArms.attackCount_ > 0)
													{
														// Ceiling division spreads offense over the weapon's
														// attack count: offense 10 with 3 attacks gives (10
														// + 2) / 3 = 4 per shot.
														offense = (offense + rightArms.attackCount_ - 1) / rightArms.attackCount_;
													}
													FlightData flightData = apdat_.flightData_[rightArms.shot_];
													float x = x_;
													float z = z_;
													/// 高さ
													float h = GetAltitudeHeight() + h_;
													int toDir = 1;
													if (type_ == Fighter.TYPE_NPC)
													{
														toDir = 3;
													}
													// The muzzle sits the weapon length ahead in the
													// facing direction.
													if (toDir == 1)
													{
														x += rightArms.length_;
													}
													else
													{
														x -= rightArms.length_;
													}
													Flight flight = apdat_.frmAction_.ShotFlight(this, flightData.id_, x + px + px2, z, h - py - py2, toDir, target2, offense, script[3] == 1);
													if (flightData.type_ == 4)
													{
														flight.h_ -= 4;
													}
													// Motion 34 lobs the shot with gravity 0.25. Its
													// range is chosen from where both sides stand rather
													// than from the target.
													if (script[2] == 34)
													{
														flight.gravity_ = 0.25f;
														Fighter h1 = null;
														Fighter h2 = null;
														Fighter np1 = null;
														Fighter np2 = null;
														Fighter rg1 = null;
														Fighter rg2 = null;

														// For players ww is 1. np1/np2 become the rivals
														// with the smallest and largest x, and h1/h2 the
														// largest and smallest x among mates of the same
														// soldier type. For NPCs ww is -1 and both orders
														// flip.
														int rivalType = Fighter.TYPE_NPC;
														int mateType = Fighter.TYPE_PLAYER;
														int ww = 1;
														if (type_ == Fighter.TYPE_NPC)
														{
															rivalType = Fighter.TYPE_PLAYER;
															mateType = Fighter.TYPE_NPC;
															ww = -1;
														}

														// rg1/rg2 track the same extremes among preferred
														// rivals. For a player with save_.ints[48] nonzero
														// these are that soldier type minus 1; otherwise
														// they are soldier types 1 and 2.
														for (int i = 0; i < apdat_.frmAction_.allFighters_.elementCount; i++)
														{
															Fighter p = (Fighter)apdat_.frmAction_.allFighters_.elementData[i];
															if (p.type_ == mateType && p.soldierType_ == soldierType_)
															{
																if (h1 == null || p.x_ * ww * -1 < h1.x_ * ww * -1)
																{
																	h1 = p;
																}
																if (h2 == null || h2.x_ * ww * -1 < p.x_ * ww * -1)
																{
																	h2 = p;
																}
															}
															if (p.type_ == rivalType)
															{
																if (np1 == null || p.x_ * ww < np1.x_ * ww)
																{
																	np1 = p;
																}
																if (np2 == null || np2.x_ * ww < p.x_ * ww)
																{
																	np2 = p;
																}
																if (type_ == Fighter.TYPE_PLAYER && apdat_.save_.ints[48] != 0)
																{
																	if (p.soldierType_ == apdat_.save_.ints[48]-1)
																	{
																		if (rg1 == null || p.x_ * ww < rg1.x_ * ww)
																		{
																			rg1 = p;
																		}
																		if (rg2 == null || rg2.x_ * ww < p.x_ * ww)
																		{
																			rg2 = p;
																		}
																	}
																}
																else if (p.soldierType_ == 1 || p.soldierType_ == 2)
																{
																	if (rg1 == null || p.x_ * ww < rg1.x_ * ww)
																	{
																		rg1 = p;
																	}
																	if (rg2 == null || rg2.x_ * ww < p.x_ * ww)
																	{
																		rg2 = p;
																	}
																}
															}
														}

														float speed = flight.speed_;
														// d1/d2 are distances to the nearest and farthest
														// rivals, dd1 to the nearest preferred rival.
														if (np1 != null)
														{
															float d1 = FastMath.Abs(np1.x_ - flight.x_);
															float d2 = FastMath.Abs(np2.x_ - flight.x_);
															float dd1 = d1;
															float dd2 = d2;
															if (rg1 != null)
															{
																dd1 = FastMath.Abs(rg1.x_ - flight.x_);
																dd2 = FastMath.Abs(rg2.x_ - flight.x_);
															}
															int dd = 0;
															if (h1 != null)
															{
																dd = (int)FastMath.Abs(h1.x_ - h2.x_);
															}

															// Window width mm is the own unit's width, at least
															// 40. The window starts at dd1, is capped at d2,
															// shifts back to keep its width, and never starts
															// before d1. With d1 100, d2 300, no preferred
															// rivals and width 30: window 100 to 140, and rgx is
															// 80 plus a random amount below 40.
															int mm = AppData.ClampMin(dd, 40);
															float rgx1 = dd1;
															float rgx2 = AppData.ClampMax(rgx1 + mm, d2);
															if (rgx2 - rgx1 < mm)
															{
																rgx1 = rgx2 - mm;
															}
															if (rgx1 < d1)
															{
																rgx1 = d1;
															}
															float rgx = rgx1 - 20;
															if (rgx2 - rgx1 > 1)
															{
																rgx += AppData.Random((int)(rgx2 - rgx1));
															}

															// Launch speed for an angle of 20 that reaches rgx
															// under this gravity; the horizontal part becomes
															// vx_, flipped for toDir 3, and vh_ follows from the
															// flight time rgx / speed_.
															speed = BririlinMath.GetArrivalSpeed(flight.gravity_, 20, rgx);
															flight.speed_ = FastMath.Cos(20) * speed;
															flight.vx_ = flight.speed_;
															if (flight.toDir_ == 3)
															{
																flight.vx_ *= -1;
															}
															float t = rgx / flight.speed_;
															flight.vh_ = flight.gravity_ * (t + 1) / 2 - flight.gravity_;
														}
													}
													// Types 0 and 4 are stepped once immediately.
													if (flightData.type_ == 0 || flightData.type_ == 4)
													{
														flight.Update();
													}
													// Sound depends on arms type 3 or 4.
													if (armsType == 3)
													{
														apdat_.PlaySe(13);
													}
													else if (armsType == 4)
													{
														apdat_.PlaySe(14);
													}
												}
											}
										}
										else
										{
											/// 遠距離は攻撃力を下げる
											if (!CheckShortRange())
											{
												// Melee with a weapon that is not short-range deals
												// a third. Short-range weapons split offense across
												// attackCount_ with the same ceiling division as
												// shots.
												offense /= 3;
											}
											else
											{
												/// 攻撃回数
												ItemData leftArms = GetEquip(0);
												// GetEquip(0) is the same weapon slot used for shots
												// and reach.
												if (leftArms != null && leftArms.attackCount_ > 0)
												{
													offense = (offense + leftArms.attackCount_ - 1) / leftArms.attackCount_;
												}
											}
											
											bool first2 = false;
											// Dead targets are skipped, only the first hit plays
											// its sound, and effectFrame_ restarts on the first
											// hit that does damage.
											for (int k = 0; k < list.Size(); k++)
											{
												target2 = (Fighter)list.ElementAt(k);
												if (target2.hp_ <= 0)
												{
													continue;
												}
												int damage = target2.Damage(CalcTargetOffense(target2, offense), script[3] == 1, !first2, this, null);
												if (damage > 0)
												{
													if (!first2)
													{
														effectFrame_ = 0;
													}
													first2 = true;
												}
											}
										}
									}
								}
							}
							// The command lasts the motion length plus the motion's wait.
							MotionData motionData = apdat_.GetMotion(c, ConvertMotion(script[2]), Check(Fighter.FLAG_DROW));
							int frameMax = GetMotionLength(script[2]) + motionData.wait_;

							/// 遠距離攻撃の飛翔体が生きているときは終了を延ばす
							if (script[2] == 14 || script[2] == 13)
							{
								// While any flight exists, the end is pushed 10 past the counter,
								// so thrown and shot motions (13, 14) hold until their projectiles
								// are gone.
								if (apdat_.frmAction_.CheckFlight())
								{
									frameMax = script[1] + 10;
								}
							}

							// The counter always advances, so negative wait values count up toward
							// the motion.
							if ((script[1] += 1) >= frameMax)
							{
								((FastVector)script_).RemoveElementAt(0);
								continue;
							}
							// Effects are keyed to motion steps, not raw ticks.
							MotionEffect(script[2], script[1]);

							// On the tick a hit fires, a queued follow-up attack cuts the current
							// one short and starts at once, chaining the attacks.
							if (first && ((FastVector)script_).elementCount > 1)
							{
								if (((int[])((FastVector)script_).elementData[1])[0] == SCR_ATTACK)
								{
									((FastVector)script_).RemoveElementAt(0);
									continue;
								}
							}
							break;
						// Lasts slot 2 ticks, 5 by default.
						case SCR_DAMAGE:
							if ((script[1] += 1) >= script[2])
							{
								((FastVector)script_).RemoveElementAt(0);
								continue;
							}
							break;
						// A wait of 0 or 1 ends on the first tick; slot 1 is not read here.
						case SCR_HEAD:
							script[2]--;
							if (script[2] <= 0)
							{
								((FastVector)script_).RemoveElementAt(0);
								continue;
							}
							break;
						// Sets the search target and restarts its timer.
						case SCR_SEARCH:
							searchChara_ = script[1];
							searchTime_ = 0;
							((FastVector)script_).RemoveElementAt(0);
							continue;
						// Slots 1 to 3 are the bubble id, duration and delay.
						case SCR_FUKIDASHI:
							SetFukidashi(script[1], script[2], script[3]);
							((FastVector)script_).RemoveElementAt(0);
							continue;
						case SCR_POSTURE:
							posture_ = script[1];
							((FastVector)script_).RemoveElementAt(0);
							continue;
						case SCR_RELOAD:
							if ((script[1] += 1) >= GetMotionLength(25))
							{
								((FastVector)script_).RemoveElementAt(0);
								continue;
							}
							break;
						case SCR_ACTCLEAR:
							actType_ = -1;
							((FastVector)script_).RemoveElementAt(0);
							continue;
						case SCR_GUARD:
							// The counter advances before the effect, so frames start at 3 + 1. A
							// length of 10 holds for nine ticks and ends on the tenth, which also
							// runs the next command.
							script[1]++;
							ItemData equip = GetEquip(0);
							if (equip != null && equip.Check(32))
							{
								MotionEffect(22, 3 + script[1]);
							}
							else
							{
								MotionEffect(21, 3 + script[1]);
							}
							if (script[1] < script[2])
							{
								break;
							}
							((FastVector)script_).RemoveElementAt(0);
							continue;
						case SCR_HEAL:
							// Healing happens on the frame transition into a -10 marker, like the
							// attack hit test. The command ends once the counter reaches the
							// motion 15 length plus one.
							script[1]++;
							int body2 = apdat_.GetRotateBody(apdat_.GetEquipSeb(c, 26), dir_);
							int frame_a = GetBodyFrame(15, script[1]);
							int frame_b = GetBodyFrame(15, script[1] + 1);
							if (frame_a != frame_b || script[1] == -1)
							{
								int[] args = apdat_.resBody_.seb[body2].GetSprite(frame_a, 0);
								int def = args[1];
								args = apdat_.resBody_.seb[body2].GetSprite(frame_b, 0);
								int def2 = args[1];

								if (def2 == -10)
								{
									if (def2 != def || script[1] == -1)
									{
										Heal(script[2]);
									}
								}
							}
							if (script[1] < GetMotionLength(15) + 1)
							{
								break;
							}
							((FastVector)script_).RemoveElementAt(0);
							continue;
						// Lasts slot 2 ticks.
						case SCR_CHANT:
							script[1]++;
							if (script[1] >= script[2])
							{
								((FastVector)script_).RemoveElementAt(0);
								continue;
							}
							break;
					}
					// Reached only by commands that must continue next tick.
					break;
				}
				catch (Exception e)
				{
					// With Config.PRINT set, the head command's slots are logged comma-separated
					// before the exception is rethrown.
					if (Config.PRINT)
					{
						string value = string.Empty;
						if (((FastVector)script_).elementCount > 0)
						{
							int[] script = (int[])((FastVector)script_).elementData[0];
							for (int i = 0; i < script.Length; i++)
							{
								if (i != 0)
								{
									value += ",";
								}
								value += script[i];
							}
						}
						Log.Info("script="+value);
					}
					throw e;
				}
				finally
				{
					// Runs after every command, including ones that continue, so commands added
					// between Script calls are appended.
					insertScriptIndex_ = -1;
				}
			}
			return true;
		}

		/// <summary>
		/// 先頭のスクリプトの取得
		/// </summary>
		/// <returns></returns>
		public int[] GetFirstScript()
		{
			// Returns the queued array itself, so writes through it change the command in place,
			// as Script's counters do.
			if (((FastVector)script_).elementCount == 0)
			{
				return null;
			}
			return (int[])((FastVector)script_).elementData[0];
		}

		/// <summary>
		/// スクリプトの検索
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public int SearchScript(int id)
		{
			// Index of the first queued command with that id, or -1.
			for (int i = 0; i < ((FastVector)script_).elementCount; i++)
			{
				if (((int[])((FastVector)script_).elementData[i])[0] == id)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// スクリプトの消去
		/// </summary>
		public void ClearScript()
		{
			((FastVector)script_).RemoveAllElements();
			// When cleared during Script, commands added afterward in the same run go to the
			// front, in order.
			if (insertScriptIndex_ != -1)
			{
				insertScriptIndex_ = 0;
			}
		}

		public void AddCommandMove(int x, int y)
		{
			AddCommandMove(x, y, 0, 0, 0);
		}

		public void AddCommandMove(int x, int y, int rapid)
		{
			AddCommandMove(x, y, rapid, 0, 0);
		}

		/// <summary>
		/// Layout: 1 and 2 target x and z, 3 speed, 4 move type, 5 jump peak for type 1 or target
		/// speed for type 2, 6 tick count, 7 and 8 start position filled on the first tick. Type 2
		/// scales speeds by 100 so Script can change them in 0.25-unit integer steps.
		/// </summary>
		public void AddCommandMove(int x, int y, int rapid, int moveType, int moveTypeArg)
		{
			if (moveType == 2)
			{
				rapid *= 100;
				moveTypeArg *= 100;
			}
			AddCommand(new int[]{SCR_MOVE, x, y, rapid, moveType, moveTypeArg, 0, int.MaxValue, int.MaxValue});
		}

		/// <summary>
		/// Same layout as a move plus slot 9, the enable flag read by the charge drawing.
		/// </summary>
		public void AddCommandCharge(int x, int y, int rapid, int moveType, int moveTypeArg, bool enable)
		{
			if (moveType == 2)
			{
				rapid *= 100;
				moveTypeArg *= 100;
			}
			AddCommand(new int[]{SCR_CHARGE, x, y, rapid, moveType, moveTypeArg, 0, int.MaxValue, int.MaxValue, enable ? 1 : 0});
		}

		public void AddCommandState(int state)
		{
			AddCommand(new int[]{SCR_STATE, state, 1});
		}

		public void AddCommandState(int state, bool init)
		{
			AddCommand(new int[]{SCR_STATE, state, init ? 1 : 0});
		}

		public void AddCommandRemove()
		{
			AddCommand(new int[]{SCR_REMOVE});
		}

		public void AddCommandWait(int wait, bool stopAnimation)
		{
			AddCommand(new int[]{SCR_WAIT, wait, stopAnimation ? 1 : 0});
		}

		public void AddCommandWait(int wait)
		{
			AddCommandWait(wait, true);
		}

		public void AddCommandInterrupt(int wait, bool stopAnimation, int value)
		{
			AddCommand(new int[]{SCR_INTERRUPT, wait, stopAnimation ? 1 : 0, value});
		}

		public void AddCommandRotate(int dir)
		{
			AddCommand(new int[]{SCR_ROTATE, dir, 0});
		}

		public void AddCommandAppear()
		{
			AddCommand(new int[]{SCR_APPEAR, 0});
		}

		public void AddCommandFlag(int flag)
		{
			AddCommand(new int[]{SCR_FLAG, flag});
		}

		public void AddCommandFlagOn(int bits)
		{
			AddCommand(new int[]{SCR_FLAG_ON, bits});
		}

		public void AddCommandFlagOff(int bits)
		{
			AddCommand(new int[]{SCR_FLAG_OFF, bits});
		}

		public void AddCommandDrow()
		{
			AddCommand(new int[]{SCR_DROW, 0});
		}

		public void AddCommandPut()
		{
			AddCommand(new int[]{SCR_PUT, 0});
		}

		public void AddCommandAttack(int action)
		{
			AddCommandAttack(action, 0, false);
		}

		public void AddCommandAttack(int action, int wait)
		{
			AddCommandAttack(action, wait, false);
		}

		public void AddCommandAttack(int action, bool critical)
		{
			AddCommandAttack(action, 0, critical);
		}

		public void AddCommandAttack(int action, int wait, bool critical)
		{
			// Slot 1 starts at -(wait + 1): wait 2 gives -3, and the counter reaches -1 on the
			// tick before the motion proper. Slot 3 marks a critical hit.
			AddCommand(new int[]{SCR_ATTACK, -(wait + 1), action, critical ? 1 : 0});
		}

		public void AddCommandSkill(int action, int skill)
		{
			AddCommandSkill(action, skill, 0);
		}

		public void AddCommandSkill(int action, int skill, int wait)
		{
			// Slot 4 carries the skill id, and slot 3 is 0 so a skill is never critical.
			AddCommand(new int[]{SCR_SKILL, -(wait + 1), action, 0, skill});
		}

		public void AddCommandDamage()
		{
			AddCommandDamage(5);
		}

		public void AddCommandDamage(int length)
		{
			AddCommand(new int[]{SCR_DAMAGE, 0, length});
		}

		public void AddCommandHead(int to, int wait)
		{
			AddCommand(new int[]{SCR_HEAD, to, wait});
		}

		public void AddCommandSearch(int id)
		{
			AddCommand(new int[]{SCR_SEARCH, id});
		}

		public void AddCommandPosture(int posture)
		{
			AddCommand(new int[]{SCR_POSTURE, posture});
		}

		public void AddCommandReload()
		{
			AddCommand(new int[]{SCR_RELOAD, 0});
		}

		public void AddCommandActionClear()
		{
			AddCommand(new int[]{SCR_ACTCLEAR});
		}

		public void AddCommandGuard(int length)
		{
			AddCommand(new int[]{SCR_GUARD, 0, length});
		}

		public void AddCommandHeal(int heal)
		{
			AddCommand(new int[]{SCR_HEAL, 0, heal});
		}

		public void AddCommandChant(int length)
		{
			AddCommand(new int[]{SCR_CHANT, 0, length});
		}

		/// <summary>
		/// 指令
		/// </summary>
		/// <param name="script"></param>
		public void AddCommand(int[] script)
		{
			// The insert index is clamped to the queue size before use and advanced afterwards, so
			// several commands added in one run keep their order.
			if (insertScriptIndex_ == -1)
			{
				((FastVector)script_).AddElement(script);
			}
			else
			{
				insertScriptIndex_ = AppData.Clamp(insertScriptIndex_, 0, ((FastVector)script_).elementCount);
				((FastVector)script_).InsertElementAt(script, insertScriptIndex_);
				insertScriptIndex_++;
			}
		}

		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="x">X座標</param>
		/// <param name="z">Z座標</param>
		/// <param name="rapid">スピード</param>
		public bool Move(float x, float z, float rapid)
		{
			// Speeds from 0 up to 0.1 fall back to speed_. A negative speed teleports and reports
			// arrival.
			if (0 <= rapid && rapid < 0.1)
			{
				rapid = speed_;
			}
			float dx = x - x_;
			float dz = z - z_;
			if (rapid < 0)
			{
				x_ = x;
				z_ = z;
				return true;
			}
			float length2 = dx * dx + dz * dz;
			// Within 0.5 of the target counts as arrived, and no velocity is set.
			if (length2 < 0.5f * 0.5f)
			{
				return true;
			}
			float length = FastMath.Sqrt(length2);
			// The last step is shortened to the remaining distance: from 0 toward 10 at speed 4
			// the steps are 4, 4 and 2, and arrival is reported on the following call.
			if (length < rapid)
			{
				if (FastMath.FloatToInnerInt(length2) >= 0)
				{
					rapid = length;
				}
			}
			vx_ = dx * rapid / length;
			vz_ = dz * rapid / length;
			return false;
		}

		public int GetDirect(int x1, int z1, int x2, int z2)
		{
			return 0;
		}

		/// <summary>
		/// 状態チェック
		/// </summary>
		/// <param name="bit"></param>
		/// <returns></returns>
		public bool Check(int bit)
		{
			return ((flag_ & bit) != 0);
		}

		/// <summary>
		/// ステータス取得
		/// </summary>
		/// <param name="status"></param>
		/// <returns></returns>
        public int GetStatus(int status)
        {
            // Status 4 is the offense value used by attacks. Each type 7 tactics skill scales it
            // in turn with integer division: 50 with a bonus of 20 gives 60.
            Character c = GetCharacter();

            int value = c.GetStatus(status);
            if (status == 4)
            {
                /// 戦法
                int[] tacticsSkills = GetTacticsSkills();
                for (int i = 0; i < tacticsSkills.Length; i++)
                {
                    SkillData skillData = apdat_.skillData_[tacticsSkills[i]];
                    if (skillData.type_ == 7)
                    {
                        value = (value * (100 + skillData.data_[0])) / 100;
                    }
                }
            }
            return value;
        }

		/// <summary>
		/// ガード率を取得する。
		/// </summary>
		/// <returns></returns>
		public int GetGuardRatio()
		{
			Character c = GetCharacter();
			return c.GetGuardRatio();
		}

		/// <summary>
		/// 武器の種類を取得する。
		/// </summary>
		/// <returns></returns>
		public int GetArmsType()
		{
			Character c = GetCharacter();
			return c.GetArmsType();
		}

        public int Damage(int offense, bool critical, bool se, Fighter formFighter, Flight fromFlight)
        {
            // Always plays the flinch reaction when the target survives.
            return Damage(offense, critical, se, true, formFighter, fromFlight);
        }

        /// <summary>
		/// ダメージ
		/// </summary>
		/// <param name="offense">攻撃力</param>
		/// <param name="critical">会心の一撃かどうか</param>
		/// <param name="se">ダメージSEが鳴るかどうか</param>
		/// <param name="fromFighter">攻撃者</param>
		/// <returns>実際に受けたダメージ</returns>
		public int Damage(int offense, bool critical, bool se, bool motion, Fighter fromFighter, Flight fromFlight)
		{
			// Hits from a flight are credited to its shooter.
			if (fromFighter == null && fromFlight != null)
			{
				fromFighter = fromFlight.shooter_;
			}
			int soldierType = 0;
			if (fromFighter != null)
			{
				soldierType = fromFighter.soldierType_;
			}

			/// ダメージ軽減
			int soldierTypeDamage = 0;
            // Tactics of types 8 to 11 each cut damage from attackers of soldier types 0 to 3 by
            // data_[0] percent, summed. With 20 and 10 the offense becomes 70 percent and guard
            // effects are shown.
            int[] tacticsSkills = GetTacticsSkills();
			for (int i = 0; i < tacticsSkills.Length; i++)
			{
				SkillData skillData = apdat_.skillData_[tacticsSkills[i]];
				if (skillData.type_ == 8 && soldierType == 0)
				{
					soldierTypeDamage += skillData.data_[0];
				}
				if (skillData.type_ == 9 && soldierType == 1)
				{
					soldierTypeDamage += skillData.data_[0];
				}
				if (skillData.type_ == 10 && soldierType == 2)
				{
					soldierTypeDamage += skillData.data_[0];
				}
				if (skillData.type_ == 11 && soldierType == 3)
				{
					soldierTypeDamage += skillData.data_[0];
				}
			}
			if (soldierTypeDamage > 0)
			{
				offense = offense * (100 - soldierTypeDamage) / 100;
				apdat_.frmAction_.AddEffectGuard(id_);
				apdat_.frmAction_.AddEffectSkillName(id_, 0, 0);
			}

			// Adds a random amount bounded by offense / 5, with 3 as the smallest bound.
			offense += AppData.Random(AppData.ClampMin(offense / 5, 3));

			/// 会心の一撃
			if (critical)
			{
				offense *= 2;
			}

			// Guard ratio is a percentage and the result is at least 1: offense 50 with guard 30
			// gives 35.
			int damage = AppData.ClampMin(offense - (offense * GetGuardRatio() / 100), 1);
			if (Check(Fighter.FLAG_TORCH))
			{
				ThrowTorch();
			}
			/// ガード中ならダメージ半減
			if (actType_ == 2)
			{
				damage = AppData.ClampMin(damage / 2, 1);
			}

			/// ダメージ処理
			apdat_.frmAction_.Damage(this, AppData.ClampMax(damage, hp_));
			apdat_.PlaySe(10);
			if (damage > 0)
			{
				int soldierDamageOffsetX = 0;
				if (soldierTypeDamage > 0)
				{
					soldierDamageOffsetX = 13;
				}
				// The guard-adjusted effect is mirrored for NPCs.
				if (type_ == Fighter.TYPE_NPC)
				{
					soldierDamageOffsetX *= -1;
				}
				apdat_.frmAction_.AddEffectDamagePoint(paintX_, paintY_, (int)((-z_ + 3) * 100), damage,false);
				apdat_.frmAction_.AddEffectDamage(paintX_ + soldierDamageOffsetX, paintY_ - 10, (int)((-z_ + 2) * 100), 2);
			}
			hp_ = AppData.ClampMin(hp_ - damage, 0);
			if (hp_ <= 0)
			{
				// A fatal melee hit from a weapon passing Check(32) doubles the horizontal speed
				// of the fighter that Death returns.
				Fighter actFighter = apdat_.frmAction_.Death(this);
				if (fromFlight == null && fromFighter != null && fromFighter.GetEquip(0) != null && fromFighter.GetEquip(0).Check(32))
				{
					actFighter.vx_ *= 2;
				}
			}
			else
			{
				// Survivors flinch only when idle or moving, so attacks in progress are not
				// interrupted. The queue is cleared, and soldier type 3 attackers cause a 10-tick
				// flinch.
				if (motion)
				{
					int[] script = GetFirstScript();
					if (script == null || script[0] == SCR_MOVE)
					{
						ClearScript();
						if (fromFighter != null && fromFighter.soldierType_ == 3)
						{
							AddCommandDamage(10);
						}
						else
						{
							AddCommandDamage();
						}
					}
				}
			}
			// Set after every hit, fatal or not.
			counterAttack_ = true;
			return damage;
		}

		/// <summary>
		/// キャラクター用フキダシ
		/// </summary>
		/// <param name="id"></param>
		/// <param name="time"></param>
		public void SetFukidashi(int id, int time)
		{
			SetFukidashi(id, time, false);
			fukidashiDelay_ = 0;
		}

		public void SetFukidashi(int id, int time, int delay)
		{
			SetFukidashi(id, time, false);
			fukidashiDelay_ = delay;
		}

		public void SetFukidashi(int id, int time, bool draw)
		{
			// An expired bubble is cleared first, so the priority check compares against no
			// bubble.
			if (fukidashiTime_ >= fukidashiTimeMax_)
			{
				fukidashiNo_ = -1;
			}
			if (apdat_.CheckFukidashiPriority(id, fukidashiNo_))
			{
				fukidashiNo_ = id;
				fukidashiTimeMax_ = time;
				fukidashiTime_ = 0;
				fukidashiDelay_ = 0;
			}
		}

		/// <summary>
		/// モーションIDと様子のフレーム数よりSEBのフレーム数を取得する。
		/// </summary>
		/// <param name="motionId"></param>
		/// <param name="frame"></param>
		public int GetBodyFrame(int motionId, int frame)
		{
			return GetBodyFrame(motionId, frame, 0);
		}

        public int GetBodyFrame(int motionId, int frame, int speed)
        {
            return GetBodyFrame(motionId, frame, speed, posture_);
        }

        /// <summary>
        /// The motion is converted first (torch, caution and low-hp variants), then the posture
        /// falls back to one that has frames.
        /// </summary>
        public int GetBodyFrame(int motionId, int frame, int speed, int posture)
		{
			motionId = ConvertMotion(motionId);

			posture = ConvertPosture(motionId, posture);

			return apdat_.GetBodyFrame(GetCharacter(), motionId, frame, Check(FLAG_DROW), posture, speed);
		}

		/// <summary>
		/// モーションIDの終了フレームを取得する
		/// </summary>
		/// <param name="motionId"></param>
		/// <returns></returns>
		public int GetMotionLength(int motionId)
		{
			return GetMotionLength(motionId, 0);
		}

		/// <summary>
		/// The length is the converted motion's frame count in the resolved posture.
		/// </summary>
		public int GetMotionLength(int motionId, int speed)
		{
			motionId = ConvertMotion(motionId);

			int posture = ConvertPosture(motionId);
			MotionData motionData = apdat_.GetMotion(GetCharacter(), motionId, Check(FLAG_DROW));
			return motionData.motionMaxFrame_[posture];
		}

		/// <summary>
		/// The torch remap runs first, so with a torch motion 0 becomes 32 and never 3.
		/// </summary>
		public int ConvertMotion(int motionId)
		{
			Character c = GetCharacter();

			/// たいまつを掲げているときは次の姿勢へ
			if (Check(Fighter.FLAG_TORCH))
			{
				if (motionId == 0 || motionId == 3)
				{
					motionId = 32;
				}
				if (motionId == 1 || motionId == 2)
				{
					motionId = 33;
				}
			}

			if (motionId == 0)
			{
				// Idle becomes a ready pose (3) on caution or for non-NPCs outside war mode, and a
				// low-hp pose (4) below 10 percent of status_[0] when not crouching. With 200, hp
				// 19 qualifies.
				if (Check(FLAG_CAUTION) || (type_ != TYPE_NPC && !warMode_))
				{
					motionId = 3;
					if (posture_ != 1 && hp_ < c.status_[0] * 10 / 100)
					{
						motionId = 4;
					}
				}
			}
			if (motionId == 9 || motionId == 10)
			{
				// Draw and put-away pick the variant for weapons carried on the back.
				if (c.CheckBackArms())
				{
					motionId = 10;
				}
				else
				{
					motionId = 9;
				}
			}
			if (motionId == 11 || motionId == 12)
			{
				if (c.CheckBackArms())
				{
					motionId = 12;
				}
				else
				{
					motionId = 11;
				}
			}
			return motionId;
		}

        public int ConvertPosture(int motionId)
        {
            return ConvertPosture(motionId, posture_);
        }

        /// <summary>
        /// If the requested posture has no frames, postures 0 and then 1 are tried. If those are
        /// empty too, 2 is returned without being checked.
        /// </summary>
        public int ConvertPosture(int motionId, int posture)
		{
			Character c = GetCharacter();

			MotionData motionData = apdat_.GetMotion(c, motionId, Check(Fighter.FLAG_DROW));
			for (int i = 0; i < 3; i++)
			{
				if (motionData.motionMaxFrame_[posture] > 0)
				{
					break;
				}
				posture = i;
			}
			return posture;
		}

		/// <summary>
		/// True for a pet whose rider is in the mounted posture.
		/// </summary>
		public bool CheckRideOn()
		{
			if (type_ == Fighter.TYPE_PET && partner_ != null && partner_.posture_ == 2)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 装備情報の取得
		/// </summary>
		/// <param name="equipNo"></param>
		/// <returns></returns>
		public ItemData GetEquip(int equipNo)
		{
			Character c = GetCharacter();
			return c.GetEquip(equipNo);
		}

		/// <summary>
		/// リーチ
		/// </summary>
		/// <returns></returns>
		public int GetReach()
		{
			// Type 3 characters use 25 in motion 9 and 20 otherwise, and unarmed fighters use 15.
			// Arms types 1 to 4 add the weapon length to 30, 45, 33 or 28, and any other type
			// gives 20.
			Character c = GetCharacter();
			if (c.type_ == 3)
			{
				if (c.motion_ == 9)
				{
					return 25;
				}
				return 20;
			}
			ItemData l = GetEquip(0);
			if (l == null)
			{
				return 15;
			}
			if (l.armsType_ == 1)
			{
				return 30 + l.length_;
			}
			if (l.armsType_ == 2)
			{
				return 45 + l.length_;
			}
			if (l.armsType_ == 3)
			{
				return 33 + l.length_;
			}
			if (l.armsType_ == 4)
			{
				return 28 + l.length_;
			}
			return 20;
		}

		public void ThrowTorch()
		{
			// Clears the same bit as FLAG_TORCH and drops the torch 6 pixels ahead of the facing,
			// with a variant for each direction.
			flag_ = BitUtil.Off(flag_, 0x4);
			if (dir_ == 1)
			{
				apdat_.frmAction_.AddEffecTorcht((int)x_ + 6, (int)(-z_-h_-GetAltitudeHeight()), (int)((-z_+1)*100), 6, 20);
			}
			else
			{
				apdat_.frmAction_.AddEffecTorcht((int)x_ - 6, (int)(-z_-h_-GetAltitudeHeight()), (int)((-z_+1)*100), 7, 20);
			}
		}

		public bool CheckCompatibleReach()
		{
			return true;
		}

		/// <summary>
		/// 近距離武器かを判定する。
		/// </summary>
		/// <returns></returns>
		public bool CheckShortRange()
		{
			Character c = GetCharacter();
			return c.CheckShortRange();
		}

		/// <summary>
		/// 到達HPを求める
		/// </summary>
		/// <returns></returns>
		public int GetDurability()
		{
			// Hit points scaled up by the guard ratio: 100 with guard 20 gives 125.
			return GetStatus(0) * 100 / (100 - GetGuardRatio());
		}

		/// <summary>
		/// 攻撃力の計算
		/// </summary>
		/// <param name="target"></param>
		/// <param name="offense"></param>
		/// <returns></returns>
		public int CalcTargetOffense(Fighter target, int offense)
		{
			return offense;
		}

		/// <summary>
		/// 能動的技能の発動
		/// </summary>
		/// <returns></returns>
		public bool UseActiveSkill()
		{
			// A skill already in use reports success. Type 2 (short-range weapons only) can be
			// activated once. Type 3 (not short-range) counts activations and is disabled once
			// skillCount_ reaches data_[0], so a limit of 3 allows three uses. Type 3 characters
			// cannot use either.
			Character c = GetCharacter();
			SkillData skillData = c.GetSkill();
			if (skillData == null)
			{
				return false;
			}
			if (skillUsing_)
			{
				return true;
			}
			if (!skillPossible_)
			{
				return false;
			}
			if (skillData.type_ == 2)
			{
				if (!CheckShortRange() || c.type_ == 3)
				{
					return false;
				}
				skillUsing_ = true;
				skillCount_ = 0;
				skillFrame_ = 0;
				skillPossible_ = false;
				return true;
			}
			else if (skillData.type_ == 3)
			{
				if (CheckShortRange() || c.type_ == 3)
				{
					return false;
				}
				skillUsing_ = true;
				skillCount_++;
				skillFrame_ = 0;
				if (skillCount_ >= skillData.data_[0])
				{
					skillPossible_ = false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// 現在の技能の取得
		/// </summary>
		/// <returns></returns>
		public SkillData GetSkill()
		{
			Character c = GetCharacter();
			return c.GetSkill();
		}

		/// <summary>
		/// 現在の技能のタイプの取得
		/// </summary>
		/// <returns></returns>
		public int GetSkillType()
		{
			Character c = GetCharacter();
			return c.GetSkillType();
		}

		/// <summary>
		/// 戦法の取得
		/// </summary>
		/// <returns></returns>
		public int[] GetTacticsSkills()
		{
			// Row 0 is for players and row 1 for everyone else, then the soldier type selects the
			// list.
			int i = 0;
			if (type_ != Fighter.TYPE_PLAYER)
			{
				i = 1;
			}
			return apdat_.frmAction_.tacticsList_[i][soldierType_];
        }

		/// <summary>
		/// Frames are divided by motionSpeed_, and an effect fires only when that step changes.
		/// With speed 2, frame 4 fires (steps 1 to 2) but frame 5 does not. The effect is offset by
		/// the mount when riding and by the weapon length, to the left for NPCs.
		/// </summary>
		private void MotionEffect(int motion, int frame)
		{
			Character c = GetCharacter();
			int mid = ConvertMotion(motion);
			int posture = ConvertPosture(mid);
			MotionData md = apdat_.GetMotion(c, mid, Check(FLAG_DROW));
			int frame1 = AppData.ClampMin(frame - 1, 0) / md.motionSpeed_[posture];
			int frame2 = AppData.ClampMin(frame, 0) / md.motionSpeed_[posture];
			if (frame1 != frame2)
			{
				if (frame2 >= 0)
				{
					if (md.effectFrames_ != null)
					{
						if (md.effectFrames_[posture] != null)
						{
							if (frame2 < md.effectFrames_[posture].Length && md.effectFrames_[posture][frame2].Length > 0)
							{
								int x = (int)x_;
								int y = (int)(-GetAltitudeHeight() - z_ - h_);

								/// ペット
								if (posture == 2)
								{
									Character mount = partner_.GetCharacter();
									int motionId = mount.GetMotionType();
									int posture2 = 3;
									int body2 = apdat_.GetRotateBody(apdat_.motionSetData_[posture2].motions_[motionId][1].seb_, dir_);
									int frame_b = apdat_.GetBodyFrame(mount, posture2, frame_, Check(Fighter.FLAG_DROW), 0);
									int[] args = apdat_.resBody_.seb[body2].GetSprite(frame_b, 1);
									x += args[6];
									y += args[7];
								}

								ItemData leftArms = GetEquip(0);
								if (leftArms != null)
								{
									if (type_ == Fighter.TYPE_NPC)
									{
										x -= leftArms.length_;
									}
									else
									{
										x += leftArms.length_;
									}
								}

								apdat_.frmAction_.AddEffectMotion(x, y, (int)((-z_ + 1) * 100 + 1), apdat_.GetRotateBody(md.effectSeb_, dir_), md.effectFrames_[posture][frame2], md.effectSpeed_[posture]);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 回復
		/// </summary>
		/// <param name="v"></param>
		public void Heal(int v)
		{
			// Healing is capped at the missing hit points: maximum 100, hp 90 and a heal of 30
			// gives 10.
			int d = GetStatus(0);
			int h = AppData.ClampMax(v, d-hp_);
			hp_ += h;
			apdat_.frmAction_.AddEffectHealPoint(paintX_, paintY_, (int)((z_ - 3) * 100), h);
			apdat_.frmAction_.AddEffectHeal(id_);
			apdat_.frmAction_.Heal(this, h);
		}

		public void Dispose()
		{
			// Drops references and empties the queue; afterwards any method that touches script_,
			// paintInfo_ or pet_ cannot be used.
			equip_ = null;
			partner_ = null;
			pet_ = null;
			if (paintInfo_ != null)
			{
				for (int i = 0; i < paintInfo_.Length; i++)
				{
					paintInfo_[i] = null;
				}
			}
			paintInfo_ = null;
			if (script_ != null)
			{
				((FastVector)script_).RemoveAllElements();
			}
			script_ = null;
		}
	}
}
