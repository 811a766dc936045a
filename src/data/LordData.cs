/*
 * Describes one lord on the world map: a definition parsed from a tab-separated row, plus per-game
 * state that NewGame builds and Serialize/Deserialize persist. That state covers discovery state,
 * position, power, soldier-type ratios and the neighbor table. NewGame must run before
 * Deserialize, because it allocates the arrays whose lengths decide how many values are read.
 * Discovery runs through CheckTerm, Find and ChangeState; on completion ChangeState reveals
 * neighbors, and on first discovery it sets power or the imperial corps. The cost, time, reward
 * and soldier-power methods derive their numbers from power_, soldiersRatio_, shared data in
 * apdat_ and the conquest total.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.graph;
using bririlin.unity.util;

namespace data
{
	/// <summary> 領主環境データ </summary>
	public class LordData : BaseData 
	{
		public const int STATE_UNFINDED  = 0;
		public const int STATE_FINDED    = 1;
		public const int STATE_COMPLETE  = 2;

		public static readonly string[] SOLDIERTYPENAMES = { "足軽", "弓隊", "鉄砲", "騎馬" };
		public static readonly string[] SOLDIERTYPENAMES_OMIT = { "剣", "弓", "銃", "騎" };
		public static readonly string[] SOLDIERTYPENAMES_LONG = { "足軽隊", "弓射隊", "鉄砲隊", "騎馬隊" };

		/// <summary>
		/// Indices into soldiersRatio_, soldierAddition_, soldierUpCount_ and the name arrays;
		/// SOLDIERTYPE_END is the count used to size the per-type arrays in NewGame.
		/// </summary>
		public const int SOLDIERTYPE_SWORD = 0;
		public const int SOLDIERTYPE_BOW = 1;
		public const int SOLDIERTYPE_GUN = 2;
		public const int SOLDIERTYPE_CAVALRY = 3;
		public const int SOLDIERTYPE_END = 4;

		public const int SOLDIER_ADD = 20;

		public const int TYPE_VILLAGE = 0;
		public const int TYPE_DAIMYO = 1;
		public const int TYPE_ANIMAL = 2;
		public const int TYPE_IMPERIAL = 3;
		public const int TYPE_INDEPENDENT = 4;
		public const int TYPE_TOKUGAWA = 5;

		// 合戦の相手としての種類
		public const int BANDIT = TYPE_VILLAGE;
		public const int NORMAL = TYPE_DAIMYO;
		public const int MERCENARY = TYPE_ANIMAL;
		public const int LORD = TYPE_IMPERIAL;
		public const int IKKO = TYPE_INDEPENDENT;
		public const int GAMEOVER = TYPE_TOKUGAWA;

		public const int FLAG_MOB = 1;
		public string name_;
		public string fname_;
		public string gname_;
		public int type_;
		public int[] firstPosition_;
		public int[] appear_;
		public int kamon_;
		public int flagNo_;
		public int icon_;

		public int[] neighbors_;

		/// <summary>
		/// Four parameters passed to Graph.Easing; index 0 is also the starting power in NewGame
		/// and the power a TYPE_TOKUGAWA lord takes on discovery.
		/// </summary>
		public int[] powerDefine_;
		public int[][] winItems_;
		/** チェックするキャラ達 */
		public int[] lordlessChara_;
		public int customer_;
		public int bonusMoney_;
		public int field_;
		public int[] baseSoldiersRatio_;
		public int[] soldiersChara_;
		public int soldierMax_;
		public int[][] joinCharacters_;
		public int timing_;
		public int[][] termsScript_, findsScript_, execsScript_, winScript_, loseScript_;
		public int[] specialTalkChara_;
		public int[] specialTalkType_;
		public String[][] specialTalkText_;

		/// <summary>
		/// Fields from here down are per-game state set by NewGame and the save data, not by Load.
		/// </summary>
		public int state_;
		public bool new_;
		public int[] position_;
		public int power_;
		public int[] soldiersRatio_;
		/// <summary>
		/// Indexed by lord id; true when either lord lists the other in neighbors_, so adjacency is
		/// two-way.
		/// </summary>
		public bool[] neighborTable_;

		public int[] soldierAddition_;
		public int talker_;
		/// <summary>
		/// Conquest total at first discovery; zero means not yet recorded, which lets ChangeState
		/// set the power of animal and independent lords only once.
		/// </summary>
		public int findedConquest_;
		public int[] soldierUpCount_;
		public bool autoConnect_;

		/// <summary>
		/// Shared buffer returned by GetAppearPosition; every call overwrites it, so callers keep a
		/// copy, as NewGame does with ArrayCopy.
		/// </summary>
		private static int[] getAppearPosition_tmp = new int[2];
		/// <summary>
		/// One row per soldier type; columns 0–1 and 2–3 are the start and end values eased for the
		/// minimum and the random span of the imperial ratio, and column 4 is the third Easing
		/// argument for both.
		/// </summary>
		private static readonly int[][] IMPERIAL_CORPD_RND = { new int[] { 40, 0, 40, 150, 30 }, new int[] { 30, 0, 30, 125, 30 }, new int[] { 0, 0, 0, 100, 30 }, new int[] { 0, 0, 0, 100, 30 } };

		public LordData ()
		{
		}

		public LordData (int no, String src)
		{
			id_ = no;
			Load (src);
		}

		/** 読み込み */
		public void Load(String src)
		{
			int i = 0;
			// Columns are read strictly in order by the running index i, so the row layout must
			// match this sequence exactly; a bare i++ skips a column unread.
			String[] columns = StringUtil.Split (src, "\t");
			name_ = columns [i++];
			fname_ = columns [i++];
			gname_ = columns [i++];
			type_ = java.lang.JInteger.ParseInt (columns [i++]);

			firstPosition_ = main.AppData.GetIntArray (columns [i++]);
			appear_ = main.AppData.GetIntArray (columns [i++]);

			kamon_ = java.lang.JInteger.ParseInt (columns [i++]);
			flagNo_ = java.lang.JInteger.ParseInt (columns [i++]);
			icon_ = java.lang.JInteger.ParseInt (columns [i++]);
			i++;
			neighbors_ = main.AppData.GetIntArray (columns [i++]);
			powerDefine_ = main.AppData.GetIntArray (columns [i++]);
			winItems_ = main.AppData.GetInt2Array (columns [i++]);
			lordlessChara_ = main.AppData.GetIntArray (columns [i++]);
			customer_ = java.lang.JInteger.ParseInt (columns [i++]);
			bonusMoney_ = java.lang.JInteger.ParseInt (columns [i++]);
			field_ = java.lang.JInteger.ParseInt (columns [i++]);
			baseSoldiersRatio_ = main.AppData.GetIntArray (columns [i++]);
			soldiersChara_ = main.AppData.GetIntArray (columns [i++]);
			soldierMax_ = java.lang.JInteger.ParseInt (columns [i++]);
			joinCharacters_ = main.AppData.GetInt2Array (columns [i++]);
			timing_ = java.lang.JInteger.ParseInt (columns [i++]);

			termsScript_ = EventData.ReadScript (columns [i++]);
			findsScript_ = EventData.ReadScript (columns [i++]);
			execsScript_ = EventData.ReadScript (columns [i++]);
			winScript_ = EventData.ReadScript (columns [i++]);
			loseScript_ = EventData.ReadScript (columns [i++]);

			// Three talk slots, each taking three columns: chara, type and a '|'-separated text
			// list.
			specialTalkChara_ = new int[3];
			specialTalkType_ = new int[3];
			specialTalkText_ = new String[3][];
			for (int j = 0; j < specialTalkChara_.Length; j++) {
				specialTalkChara_ [j] = java.lang.JInteger.ParseInt (columns [i++]);
				specialTalkType_ [j] = java.lang.JInteger.ParseInt (columns [i++]);
				specialTalkText_ [j] = StringUtil.Split (columns [i++], "|");
			}
			i++;

			flag_ = java.lang.JInteger.ParseInt (columns [i++]);
			// When an exec, win or lose script is empty but talk slot 0, 1 or 2 has text, a
			// one-entry script {25} is put in its place.
			if (execsScript_.Length == 0 && specialTalkText_ [0].Length > 0)
				execsScript_ = new int[][] { new int[] { 25 } };
			if (winScript_.Length == 0 && specialTalkText_ [1].Length > 0)
				winScript_ = new int[][] { new int[] { 25 } };
			if (loseScript_.Length == 0 && specialTalkText_ [2].Length > 0)
				loseScript_ = new int[][] { new int[] { 25 } };
			// This must follow the checks above, which read Length; after it an empty talk slot is
			// null, so readers must test for null.
			for (int j = 0; j < specialTalkText_.Length; j++) {
				if (specialTalkText_ [j].Length == 0)
					specialTalkText_ [j] = null;
			}
			if (name_.Equals (fname_))
				fname_ = name_;
			if (name_.Equals (gname_))
				gname_ = name_;
		}


		/** 状態変更 */
		public void ChangeState(int state)
		{
			// The old state is kept because the discovery branches below fire only on the
			// unfound-to-found transition, not on repeated calls with STATE_FINDED.
			int oldState = state_;
			if (state_ == STATE_UNFINDED && state == STATE_FINDED)
				new_ = true;
			state_ = state;

			// 制覇したら、未発見の隣接領地を発見済みにする
			if (state_ == STATE_COMPLETE) {
				// Revealing a neighbor calls its ChangeState, so its own first-discovery logic
				// runs; the cascade stops there because only STATE_COMPLETE reveals neighbors.
				for (int i = 0; i < neighborTable_.Length; i++) {
					if (neighborTable_ [i] && apdat_.lordData_ [i].state_ == STATE_UNFINDED)
						apdat_.lordData_ [i].ChangeState (STATE_FINDED);
				}
			}

			// 帝が見つかったら「帝直属」を構築
			if (oldState == STATE_UNFINDED && state_ == STATE_FINDED && type_ == TYPE_IMPERIAL) {
				ResetImperialCorps ();
			}

			// 発見済みになったら、戦力を設定
			if (oldState == STATE_UNFINDED && state_ == STATE_FINDED) {
				if (type_ == TYPE_ANIMAL || type_ == TYPE_INDEPENDENT) {
					// Power is fixed from the conquest total at first discovery and is not moved
					// by later conquests; e.g. a total of 3 gives a = 2 as the Easing position.
					if (findedConquest_ == 0) {
						findedConquest_ = apdat_.GetConquestTotal ();
						int a = findedConquest_ - 1;
						power_ = Graph.Easing (powerDefine_ [0], powerDefine_ [1], powerDefine_ [2], a, powerDefine_ [3]);
					}
				}
			}
			// 発見済みになったら、徳川軍の力を強化
			if (oldState == STATE_UNFINDED && state_ == STATE_FINDED && type_ == TYPE_TOKUGAWA)
				power_ = powerDefine_ [0];
		}

		/** 初期化 */
		public void NewGame ()
		{
			// Rebuilds per-game state from the loaded definition; it reads every lord's neighbors_
			// and, for auto placement, another lord's position_, so all lords must be loaded and
			// the referenced lord placed before this runs.
			state_ = STATE_UNFINDED;
			new_ = false;
			position_ = main.AppData.ArrayCopy (firstPosition_);
			power_ = powerDefine_ [0];

			soldiersRatio_ = main.AppData.ArrayCopy (baseSoldiersRatio_);
			// Entries of -1 in neighbors_ are empty slots; the second loop adds lords that list
			// this one.
			neighborTable_ = new bool[apdat_.lordData_.Length];
			for (int i = 0; i < neighbors_.Length; i++) {
				if (neighbors_ [i] != -1)
					neighborTable_ [neighbors_ [i]] = true;
			}
			for (int i = 0; i < apdat_.lordData_.Length; i++) {
				LordData data = apdat_.lordData_ [i];
				if (data.id_ == id_)
					continue;
				for (int ii = 0; ii < data.neighbors_.Length; ii++) {
					if (data.neighbors_ [ii] == id_)
						neighborTable_ [data.id_] = true;
				}
			}
			soldierUpCount_ = new int[SOLDIERTYPE_END];
			soldierAddition_ = new int[SOLDIERTYPE_END];
			autoConnect_ = true;
			talker_ = -1;
			findedConquest_ = 0;

			// 自動配置にする
			if (position_.Length == 0) {
				int[] pos = GetAppearPosition ();
				if (pos != null) {
					position_ = main.AppData.ArrayCopy (pos);
					autoConnect_ = false;
				}
			}

			// The state is already unfound, so none of ChangeState's transition branches fire
			// here.
			ChangeState (STATE_UNFINDED);
		}

		/** 読み込み処理 */
		public void Deserialize (java.io.InputStream Is)
		{
			// プレイヤー大名のみ。セーブされた兵士増加数を読み込み
			if (id_ == 0) {
				// Reads in exactly the order Serialize writes; array lengths are not stored, so
				// the arrays set up by NewGame decide how many values are read. Only the player
				// lord (id 0) has the leading soldierUpCount_ block.
				for (int i = 0; i < soldierUpCount_.Length; i++)
					soldierUpCount_ [i] = StreamUtil.ReadInt (Is);
			}

			// 領地位置
			for (int i = 0; i < position_.Length; i++)
				position_ [i] = StreamUtil.ReadInt (Is);

			// 発見時の征夷数
			findedConquest_ = StreamUtil.ReadInt (Is);

			// 会話の話者
			talker_ = StreamUtil.ReadInt (Is);

			// 戦力
			power_ = StreamUtil.ReadInt (Is);

			// 状態
			state_ = StreamUtil.ReadByte (Is);

			// 新規
			new_ = StreamUtil.ReadBoolean (Is);

			// 兵士種類比
			for (int i = 0; i < soldiersRatio_.Length; i++)
				soldiersRatio_ [i] = StreamUtil.ReadShort (Is);

			// 兵士増加数
			for (int i = 0; i < soldierAddition_.Length; i++)
				soldierAddition_ [i] = StreamUtil.ReadInt (Is);
		}

		/** 書き込み処理  */
		public void Serialize (java.io.OutputStream os)
		{
			// プレイヤー大名のみ。兵士増加数をセーブ
			if (id_ == 0) {
				// Order and widths must mirror Deserialize; state_ is written as one signed byte
				// and each ratio as a 16-bit short, so these values must fit those ranges.
				for (int i = 0; i < soldierUpCount_.Length; i++)
					StreamUtil.WriteInt (os, soldierUpCount_ [i]);
			}

			// 領地位置 
			for (int i = 0; i < position_.Length; i++)
				StreamUtil.WriteInt (os, position_ [i]);

			// 発見時の征夷数
			StreamUtil.WriteInt (os, findedConquest_);

			// 会話の話者
			StreamUtil.WriteInt (os, talker_);

			// 戦力
			StreamUtil.WriteInt (os, power_);

			// 状態
			StreamUtil.WriteByte (os, (sbyte)state_);

			// 新規
			StreamUtil.WriteBoolean (os, new_);

			// 兵士種類比
			for (int i = 0; i < soldiersRatio_.Length; i++)
				StreamUtil.WriteShort (os, (short)soldiersRatio_ [i]);
			
			// 兵士増加数    
			for (int i = 0; i < soldierAddition_.Length; i++)
				StreamUtil.WriteInt (os, soldierAddition_ [i]);
		}

		/** 実行するタイミング */
		public override int GetTiming ()
		{
			return timing_;
		}

		/** 条件をチェック */
		public override bool CheckTerm ()
		{
			// On success the lord is found at once, which changes its state and runs findsScript_
			// with fname_.
			bool ok = apdat_.CheckTermScript (termsScript_);
			if (ok) {
				Find ();
			}
			return ok;
		}

		/** 未発見なら真 */
		public override bool CheckNotFind ()
		{
			return state_ == STATE_UNFINDED;
		}

		/** 発見 */
		public void Find ()
		{
			ChangeState (STATE_FINDED);
			apdat_.ExecuteScript (findsScript_, true, fname_);
		}

		/** 兵士の戦力総値 */
		public int GetSoldierPowerMax (int soldierType)
		{
			// Splits power_ across types by ratio, multiplying before dividing to keep integer
			// precision, then adds the per-type bonus and caps the result with
			// GetSoldierPowerMaxLimit. Example: power 300 with ratios {3,1,0,0} gives sword
			// 300*3/4 = 225 plus soldierAddition_[0].
			return main.AppData.ClampMax (power_ * soldiersRatio_ [soldierType] / main.AppData.Sum (soldiersRatio_) + soldierAddition_ [soldierType], GetSoldierPowerMaxLimit ());
		}

		/** 兵士戦力総値上限 */
		public int GetSoldierPowerMaxLimit ()
		{
			if (id_ == 0) {
				return 999;
			} else
				return 9999;
		}

		/** 占領したマップポイントに表示するチップNO */
		public int GetWorldChip ()
		{
			if (state_ == STATE_COMPLETE && id_ > 0)
				return 24; // 黄金の丸
			return icon_;
		}

		/** 兵士の増加 何回目かのコスト */
		public int GetSoldierUpCost (int soldierType)
		{
			// Base unit 20 is scaled per type (bow ×2.5, gun ×4, cavalry ×8), multiplied by
			// (count+1)*4 and by (20 + 2·count)/20, then halved above 2000, 8000 and 16000 in
			// turn. Example: cavalry with count 5 gives 6*160*4 = 3840, times 30/20 = 5760, then
			// 2000 + 3760/2 = 3880.
			int unit = SOLDIER_ADD; //戦力+20のため
			if (soldierType == SOLDIERTYPE_BOW) {
				unit = (unit * 250 / 100);
			}
			if (soldierType == SOLDIERTYPE_GUN) {
				unit *= 4;
			}
			if (soldierType == SOLDIERTYPE_CAVALRY) {
				unit *= 8;
			}
			int count = soldierUpCount_ [soldierType];
			int ret = (count + 1) * unit * 4;
			ret = ret * (SOLDIER_ADD + count * 2) / SOLDIER_ADD;
			if (ret > 2000) 
				ret = 2000 + (ret - 2000) / 2;
			if (ret > 8000)
				ret = 8000 + (ret - 8000) / 2;
			if (ret > 16000)
				ret = 16000 + (ret - 16000) / 2;
			return ret;
		}

		/** 勝利獲得アイテムがもらえるか */
		public bool CheckGetWinItem (int index)
		{
			int itemNo = winItems_ [index] [0];
			if (itemNo < 0)
				return true;
			return true;
		}
		/** 大名に遠征する必要コスト */
		public int GetMarchCost ()
		{
			return GetMarchCost (null);
		}

		/** 大名に遠征する必要コスト */
		public int GetMarchCost (int[] charas)
		{
			// Daimyo and Tokugawa lords pay 100 per route entry beyond two. Villages use cost_
			// from the first territory whose lord_ is this lord, or 0 if none, and other types
			// start at 0. The base is halved above 400 and rounded down to 20 before unrounded
			// character costs are added. Example: route length 7 gives 500, then 450, then 440.
			int ret = 0;
			if (type_ == TYPE_DAIMYO || type_ == TYPE_TOKUGAWA) {
				int[][] route = apdat_.worldMapMarchRoute_ [id_];
				int routeSize = route.Length - 2;
				ret = routeSize * 100;
			} else if (type_ == TYPE_VILLAGE) {
				for (int i = 0; i < apdat_.territoryData_.Length; i++) {
					if (apdat_.territoryData_ [i].lord_ != id_)
						continue;
					ret = apdat_.territoryData_ [i].cost_;
					break;
				}
			}
			if (ret > 400)
				ret = 400 + (ret - 400) / 2;
			ret = ret / 20 * 20;
			if (charas != null) {
				for (int i = 0; i < charas.Length; i++) {
					// -1 marks an empty slot; each character adds its own cost toward this lord.
					if (charas [i] != -1)
						ret += apdat_.characters_ [charas [i]].GetMarchCost (this);
				}
			}
			return ret;
		}

		/** 大名に遠征する必要時間 */
		public int GetMarchTime ()
		{
			// One day in seconds plus an eighth of a day per route entry beyond three, halved
			// above two days. Example: route length 19 gives 86400 + 86400*16/8 = 259200, then
			// 172800 + 43200 = 216000.
			int[][] route = apdat_.worldMapMarchRoute_ [id_];
			int routeSize = main.AppData.ClampMin (route.Length - 3, 0);
			int unit = 24 * 60 * 60; //1日=24時間*60分*60秒
			int ret = unit + unit * routeSize / 8;
			if (ret > 2 * unit)
				ret = 2 * unit + (ret - 2 * unit) / 2;
			return ret;
		}

		/** 制覇数による兵士種類比調整 */
		public void UpdateSoldierRatio ()
		{
			// Ratios are rebuilt from baseSoldiersRatio_ on each call, so repeated calls with the
			// same conquest total give the same result. Imperial ratios keep the values
			// ResetImperialCorps set, and non-daimyo lords keep their base ratios.
			if (type_ == TYPE_IMPERIAL) { //帝の場合
				// 種類の比を固定する
				return;
			}
			int conTotal = apdat_.GetConquestTotal () - 1; //皇居を除く全部クリアで8
			for (int i = 0; i < soldiersRatio_.Length; i++) {
				int ratio = baseSoldiersRatio_ [i];

				if (ratio <= 0)
					continue;
				if (type_ == TYPE_DAIMYO || type_ == TYPE_IMPERIAL) { //大名or帝の場合
					// チュートリアルの五箇条を達成していなければ、種類を制限する
					if (id_ == 0) { // プレイヤー大名の場合
						// Player-only gates on saved values; a zero removes the bow, gun or
						// cavalry type entirely.
						if (i == SOLDIERTYPE_BOW && apdat_.save_.ints [29] == 0)
							ratio = 0;
						if (i == SOLDIERTYPE_GUN && apdat_.save_.ints [30] == 0)
							ratio = 0;
						if (i == SOLDIERTYPE_CAVALRY && apdat_.save_.ints [31] == 0)
							ratio = 0;
					}
					// 制覇数による種類比の調整
					if (ratio > 0) {
						// Guns stay at 0 until conTotal reaches 2 and then ease toward the base
						// ratio from conTotal − 2; cavalry eases from conTotal itself.
						if (i == SOLDIERTYPE_GUN) {
							if (conTotal < 2)
								ratio = 0;
							else
								ratio = Graph.Easing (0, ratio, 5, conTotal - 2, 0);
						} else if (i == SOLDIERTYPE_CAVALRY)
							ratio = Graph.Easing (0, ratio, 5, conTotal, 0);
					}
				}
				soldiersRatio_ [i] = ratio;
			}
		}

		/** 勝利した時の報酬金額 */
		public int GetRewardMoney ()
		{
			int unit = 20;
			// Example: power 37 with bonusMoney_ 100 gives (200 + 148) * 100 / 100 = 348, rounded
			// down to 340; the result then goes through ClampMin with 20.
			int ret = (200 + power_ * 4) * bonusMoney_ / 100;
			ret = ret / unit * unit;
			return main.AppData.ClampMin (ret, unit);
		}

		/** 座標周辺にランダムで出撃 */
		public int[] GetAppearPosition ()
		{
			// appear_ holds a base lord id or -1, then an x and a y offset; with -1 the offsets
			// are taken from 0. Returns the shared static buffer, or null when appear_ is empty.
			if (appear_.Length == 0)
				return null;
			int[] ret = getAppearPosition_tmp;
			ret [0] = ret [1] = 0;
			if (appear_[0] != -1) {
				LordData data = apdat_.lordData_ [appear_[0]];
				ret [0] = data.position_ [0];
				ret [1] = data.position_ [1];
			}
			ret [0] += appear_[1];
			ret [1] += appear_[2];
			return ret;
		}

		/** 戦国のバトルか */
		public bool CheckCorpsBattle ()
		{
			if (type_ == TYPE_DAIMYO || type_ == TYPE_IMPERIAL || type_ == TYPE_TOKUGAWA)
				return true;
			return false;
		}

		/** 帝の軍団をリセットする */
		public void ResetImperialCorps ()
		{
			// 帝の軍団は帝を見つける度にリセットする
			int seed = 15687002;
			// Reseeding with a constant makes the ratios depend only on the stored count, so each
			// discovery with the same count rebuilds the same corps.
			main.AppData.Randomize (seed);
			int conNum = apdat_.save_.ints [40]; // 帝の軍団討伐人数
			// Power starts at 80 and gains 30 per count above one for the first 20, then 40 for
			// each after that; e.g. a count of 26 gives 80 + 20*30 + 5*40 = 880.
			power_ = 80;
			conNum--;
			int unit = 30;
			while (conNum > 0) {
				int n = main.AppData.ClampMax (20, conNum);
				conNum -= n;
				power_ += unit * n;
				unit = main.AppData.ClampMax (unit + 10, 40);
			}
			conNum = apdat_.save_.ints [40]; // 帝の軍団討伐人数
			for (int i = 0; i < soldiersRatio_.Length; i++) {
				// Each type's ratio is min plus a Random(max) draw, both eased from
				// IMPERIAL_CORPD_RND by the count minus one; with max 0 no draw is made.
				int max = Graph.Easing (IMPERIAL_CORPD_RND [i] [2], IMPERIAL_CORPD_RND [i] [3], IMPERIAL_CORPD_RND [i] [4], conNum - 1, 0);
				int min = Graph.Easing (IMPERIAL_CORPD_RND [i] [0], IMPERIAL_CORPD_RND [i] [1], IMPERIAL_CORPD_RND [i] [4], conNum - 1, 0);
				if (max > 0)
					soldiersRatio_ [i] = min + main.AppData.Random (max);
				else
					soldiersRatio_ [i] = min;
			}
		}

		/** 配下にできるキャラの設定を返す */
		public int[][] GetJoinCharacters ()
		{
			// For the imperial lord, join characters, exec script and win script come from
			// ImperialData when SearchImperial finds one; otherwise this lord's own fields are
			// used.
			if (type_ == TYPE_IMPERIAL) {
				// 帝直属
				ImperialData id = apdat_.SearchImperial ();
				if (id != null)
					return id.joinCharacters_;
			}
			return joinCharacters_;
		}

		/** イベント実行スクリプトの設定を返す */
		public int[][] GetExecScript ()
		{
			if (type_ == TYPE_IMPERIAL) {
				// 帝直属
				ImperialData id = apdat_.SearchImperial ();
				if (id != null)
					return id.battleScript_;
			}
			return execsScript_;
		}

		/** 勝利したイベント実行スクリプトの設定を返す */
		public int[][] GetWinScript ()
		{
			if (type_ == TYPE_IMPERIAL) {
				// 帝直属
				ImperialData id = apdat_.SearchImperial ();
				if (id != null)
					return id.winScript_;
			}
			return winScript_;
		}

		/** 戦国領主の戦力更新 */
		public void UpdatePower ()
		{
			// Only daimyo power follows the conquest total on every call; animal and independent
			// lords use the same formula only once, at discovery.
			if (type_ == TYPE_DAIMYO) {
				int a = apdat_.GetConquestTotal () - 1;
				power_ = Graph.Easing (powerDefine_ [0], powerDefine_ [1], powerDefine_ [2], a, powerDefine_ [3]);
			}
		}
	}
}
