/*
 * Parses one row of motion definitions into a table indexed by motion type and by two slots, then
 * fills gaps between the slots when a game starts. Load reads the id, name and flag, then reads
 * each remaining '#'-separated column. A column either creates a body MotionData or attaches
 * effect data to one that an earlier column created. Slot 1 holds entries carrying FLAG_ATTACK and
 * slot 0 holds the rest. NewGame resets every MotionData, then lets a missing slot or a missing
 * effect borrow from the other slot of the same type.
 */
using System;
using java.util;
using bririlin.common.cfg;
using bririlin.unity.util;

namespace data
{
	/// <summary> 主人公のモーションデータ </summary>
	public class MotionSetData : BaseData
	{
		// 標準モーション種類
		public const int MOTIONTYPE_HAND = 0;
		public const int MOTIONTYPE_SWORD = 1;
		public const int MOTIONTYPE_SPEAR = 2;
		public const int MOTIONTYPE_BOW = 3;
		public const int MOTIONTYPE_GUN = 4;
		public const int MOTIONTYPE_ANIMAL = 5;
		public const int MOTIONTYPE_DOG = 6;
		public const int MOTIONTYPE_FROG = 7;
		public const int MOTIONTYPE_HORSE = 8;
		public const int MOTIONTYPE_BIRD = 9;
		public const int MOTIONTYPE_END = 10;

		public const int FLAG_LOOP = 1;
		public const int FLAG_ATTACK = 2;
		public const int FLAG_SHOT = 4;

		public String name_;
		public MotionData[][] motions_;


		public MotionSetData ()
		{
		}

		public MotionSetData (String src)
		{
			Load (src);
		}

		/** 読み込み処理 */
		public void Load(String src)
		{
			int i = 0;
			String[] cols = StringUtil.Split (src, "\t");
			id_ = java.lang.JInteger.ParseInt (cols [i++]);
			name_ = cols [i++];
			flag_ = java.lang.JInteger.ParseInt (cols [i++]);

			// モーション数
			motions_ = new MotionData[MOTIONTYPE_END][];
			for (int j = 0; j < motions_.Length; j++)
				motions_[j] = new MotionData[2];

			// モーション    
			for (int j = i; j < cols.Length; j++) {
				// Fields are read in this order: type, seb file, wait, flag, then three speed and
				// frames pairs.
				String[] items = StringUtil.Split (cols [j], "#");
				int k = 0;
				int motionType = java.lang.JInteger.ParseInt (items [k++]);
				String sebFile = items [k++];
				int wait = java.lang.JInteger.ParseInt (items [k++]);
				int flag = java.lang.JInteger.ParseInt (items [k++]);
				int[] speed = new int[3];
				int[][][] frames = new int[3][][];
				for (int jj = 0; jj < 3; jj++) {
					speed [jj] = java.lang.JInteger.ParseInt (items [k++]);
					frames [jj] = main.AppData.GetInt2Array (items [k++]);
				}
				int mpos = (flag & FLAG_ATTACK) != 0 ? 1 : 0;
				// An effect column must come after the body column for the same type and slot.
				// Otherwise that slot is still null here.
				if ((flag & MotionData.FLAG_EFFECT) != 0) { // エフェクトを生成
					if (motions_ [motionType] [mpos] == null && Config.PRINT)
						bririlin.unity.util.Log.Error ("エフェクトの格納先 " + motionType + " が null");
					motions_ [motionType] [mpos].effectSpeed_ = speed;
					motions_ [motionType] [mpos].effectFrames_ = frames;
					motions_ [motionType] [mpos].effectSebFile_ = sebFile;
					if (motions_ [motionType] [mpos].effectSebFile_.LastIndexOf ('.') == -1)
						motions_ [motionType] [mpos].effectSebFile_ += ".seb";
				} else { // 本体を生成
					MotionData data = motions_ [motionType] [mpos] = new MotionData ();
					data.motionType_ = motionType;
					data.flag_ = flag;
					data.sebFile_ = sebFile;
					data.wait_ = wait;
					data.motionSpeed_ = speed;
					// The body keeps only the first element of each frame entry, while effects
					// keep the full nested frames.
					data.motionFrames_ = new int[frames.Length][];
					for (int jj = 0; jj < frames.Length; jj++) {
						data.motionFrames_ [jj] = new int[frames [jj].Length];
						for (int lp = 0; lp < data.motionFrames_ [jj].Length; lp++)
							data.motionFrames_ [jj] [lp] = frames [jj] [lp] [0];
					}
					// SEBの拡張子がなれけば追加
					if (data.sebFile_.LastIndexOf ('.') == -1)
						data.sebFile_ += ".seb";
                }
			}
		}

		/** 初期化 */
		public void NewGame ()
		{
			if (motions_ == null)
				return;
			for (int i = 0; i < motions_.Length; i++) {
				if (motions_ [i] == null)
					continue;
				for (int j = 0; j < motions_[i].Length; j++) {
					if (motions_ [i] [j] != null)
						motions_ [i] [j].NewGame ();
				}
			}
			// 手と武器で設定がないところを、他の情報で補完する
			for (int i = 0; i < motions_.Length; i++) {
				for (int j = 0; j < motions_[i].Length; j++) {
					// k is the other slot, 1 for 0 and 0 for 1.
					int k = (j + 1) % motions_ [i].Length;
					if (motions_ [i] [j] == null) {
						// 手モーションと武器モーションに共通しているものを補完
						motions_ [i] [j] = motions_ [i] [k];
					}
					if (motions_ [i] [j] != null && motions_ [i] [k] != null) {
						// エフェクトを補完
						if (motions_ [i] [j].effectFrames_ == null) {
							motions_ [i] [j].effectSebFile_ = motions_ [i] [k].effectSebFile_;
							motions_ [i] [j].effectSeb_ = motions_ [i] [k].effectSeb_;
							motions_ [i] [j].effectSpeed_ = motions_ [i] [k].effectSpeed_;
							motions_ [i] [j].effectFrames_ = motions_ [i] [k].effectFrames_;
						}
					}
				}
			}
		}
	}
}
