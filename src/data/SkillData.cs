/*
 * Holds one skill's definition, parsed from a tab-separated row, and its per-game discovery state.
 * Load fills the fixed fields. NewGame resets the state and, when Check(FLAG_INIT_FIND) holds,
 * marks the skill found. Serialize and Deserialize write and read state_ and new_ in the same
 * order.
 */
using System;
using bririlin.unity.util;

namespace data
{
	/// <summary> 特技データ </summary>
	public class SkillData : BaseData
	{
		// 特技フラグ
		public const int FLAG_INIT_FIND = 1;
		// 必ず発動する
		public const int FLAG_FORCE = 2;
		// 強化系か
		public const int FLAG_POWERUP = 4;
		// 陣形の強化効果を出す
		public const int BORN = FLAG_POWERUP;

		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;

		// 特技の種類    
		public const int TYPE_OFFENSE_UP = 0;
		public const int TYPE_DEFENSE_UP = 1;
		public const int TYPE_ATTACK = 2;
		public const int TYPE_SHOOT = 3;
		public const int TYPE_VOID_ARROW = 4;
		public const int TYPE_VOID_BULLET = 5;
		public const int TYPE_VOID_FLIGHT = 6;
		public const int TYPE_OFFENSE_TACTICS = 7;
		public const int TYPE_GUARD_SWORD = 8;
		public const int TYPE_GUARD_BOW = 9;
		public const int TYPE_GUARD_GUN = 10;
		public const int TYPE_GUARD_CAVALRY = 11;
		public const int TYPE_CARRY = 12;
		public const int TYPE_DOG_RUN = 14;
		// 足軽の歩く速さ
		public const int LAND_WALK = 13;
		// 合戦で使われる種類
		public const int DASH_LAUNCH_ATTACK = TYPE_ATTACK;
		public const int FLIGHT_GUARD_ANUGLES = TYPE_VOID_BULLET;
		public const int FLIGHT_GUARD_ROUTED = TYPE_VOID_ARROW;
		public const int FLIGHT_GUARD = TYPE_VOID_FLIGHT;
		public const int MOVE_END = TYPE_OFFENSE_TACTICS;
		
		public String name_;
		public int type_;
		public int icon_;
		public int[] data_;
		public int motion_;
		public String explain_;

		/** 状態 */
		public int state_;
		/** 見つけた瞬間だけ真 */
		public bool new_;


		public SkillData ()
		{
		}

		public SkillData (int no, String src)
		{
			id_ = no;
			Load (src);
		}

		/** 読み込み処理 */
		public void Load(String src)
		{
			// Seven tab-separated columns, read in this order by the running index i.
			int i = 0;
			String[] columns = StringUtil.Split (src, "\t");
			name_ = columns [i++];
			type_ = java.lang.JInteger.ParseInt (columns [i++]);
			icon_ = java.lang.JInteger.ParseInt (columns [i++]);
			data_ = main.AppData.GetIntArray (columns [i++]);
			motion_ = java.lang.JInteger.ParseInt (columns [i++]);
			explain_ = columns [i++];
			flag_ = java.lang.JInteger.ParseInt (columns [i++]);
		}

		/** 状態変更 */
		public void ChangeState(int state)
		{
			// new_ is set only on the unfound-to-found step and is never cleared here, so a call
			// with the current state leaves it unchanged.
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				new_ = true;
			}
			state_ = state;
		}

		/** 初期化 */
		public void NewGame ()
		{
			// After the reset, a skill flagged FLAG_INIT_FIND goes through the found transition,
			// so it starts found with new_ set.
			state_ = STATE_UNFINDED;
			new_ = false;
			ChangeState (STATE_UNFINDED);
			if (Check (FLAG_INIT_FIND)) {
				ChangeState (STATE_FINDED);
			}
		}

		/** 読み込み処理 */
		public void Deserialize (java.io.InputStream Is)
		{
			// 状態
			state_ = StreamUtil.ReadByte (Is);
			// 新規
			new_ = StreamUtil.ReadBoolean (Is);
		}

		/** 書き込み処理 */
		public void Serialize (java.io.OutputStream os)
		{
			// 状態
			StreamUtil.WriteByte (os, (sbyte)state_);
			// 新規
			StreamUtil.WriteBoolean (os, new_);
		}
	}
}
