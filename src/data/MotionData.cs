/*
 * Resolves a motion's sprite-bank file names to indices in the shared resource list and derives
 * per-posture timing from them. NewGame must run after resBody_.seb is loaded. It sets seb_ and
 * effectSeb_, using −1 when a name isn't found. It then computes each posture's total frame length
 * and attack frame from motionFrames_ and motionSpeed_.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;
using UnityEngine;

namespace data
{
	public class MotionData : BaseData
	{ 
		public const int FLAG_EFFECT = 1;
		public const int FLAG_DROW = 2;

		public const int POSTURE_STAND = 0;
		public const int POSTURE_SIT = 1;
		public const int POSTURE_RIDE = 2;
		public const int POSTURE_END = 3;
		
		/** モーションのタイプNO */
		public int motionType_;
		public String sebFile_;
		public int seb_;
		/** モーション間のウェイト */
		public int wait_;
		/** モーションのスピード */
		public int[] motionSpeed_;
		/** モーションのパターン */
		public int[][] motionFrames_;
		/** モーションの最大フレーム数 */
		public int[] motionMaxFrame_;
		/** モーションの攻撃タイミング */
		public int[] attackFrame_;
		/** エフェクトファイル名 */
		public String effectSebFile_;
		/** エフェクトSEB */
		public int effectSeb_;
		/** エフェクトスピード */
		public int[] effectSpeed_;
		/** エフェクトパターン [アニメーション][フレーム][パーツ情報] */
		public int[][][] effectFrames_;

		public MotionData ()
		{
			
		}

		/** 初期化 */
		public void NewGame ()
		{
			main.AppData data = main.AppData.GetInstance ();
			seb_ = -1;
			// Linear search by name; the first match wins.
			for (int i = 0; i < data.resBody_.seb.Length; i++) {
				if (data.resBody_.seb [i] != null && sebFile_.Equals (data.resBody_.seb [i].GetName ())) {
					seb_ = i;
					break;
				}
			}
			if (seb_ == -1 && Config.PRINT)
				Log.Info ("MotionData.newGame() " + sebFile_ + "が見つかりません");
			effectSeb_ = -1;
			if (effectSebFile_ != null) {
				for (int i = 0; i < data.resBody_.seb.Length; i++) {
					if (data.resBody_.seb [i] != null && effectSebFile_.Equals (data.resBody_.seb [i].GetName ())) {
						effectSeb_ = i;
						break;
					}
				}
				if (effectSeb_ == -1 && Config.PRINT)
					Log.Info ("MotionData.newGame() " + effectSebFile_ + "が見つかりません");
			}

			// モーションの最大フレーム計算
			motionMaxFrame_ = new int[3];
			// Example: 6 frames at speed 4 give a maximum of 24; a null frame list leaves 0.
			for (int i=0; i<motionMaxFrame_.Length; i++) {
				if (motionFrames_ [i] != null)
					motionMaxFrame_ [i] = motionFrames_ [i].Length * motionSpeed_ [i];
			}

			// 攻撃タイミング検出
			attackFrame_ = new int[3];
			// The attack frame is the first pattern whose sprite holds -10 in its second value,
			// turned into time by the speed; e.g. index 2 at speed 4 gives 8. It stays 0 when
			// nothing matches or seb_ is -1.
			for (int i = 0; seb_ != -1 && i < attackFrame_.Length; i++) {
				Seb seb = apdat_.resBody_.seb [seb_];
				for (int j = 0; j < motionFrames_[i].Length; j++) {
					int[] sprite = seb.GetSprite (motionFrames_ [i] [j], 0);
					if (sprite[1] == -10) { //  攻撃チップ
						attackFrame_ [i] = j * motionSpeed_ [i];
						break;
					}
				}
			}
		}
	}
}
