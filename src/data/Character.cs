using System;
using java.io;
using java.lang;
using bririlin.unity.util;
using main;

namespace data
{
	/// <summary> キャラクターデータ（村人・旅人・兵士・動物） </summary>
	/// <remarks>
	/// chara.txt の1行（タブ区切り）。列の順番:
	///  0 名前  1 略名  2 種類(0:村人 1:旅人 2:兵士 3:動物 -1:未使用)  3 性別(0:男 1:女)
	///  4 頭  5 体(a,b)  6 会話絵(-1:なし)  7 影  8 装備絵(EquipImageDataの番号,...)
	///  9 モーション(-1:武器で決める)  10 兵種(-1:装備で決める)  11 系列(系列の先頭キャラ, -1:なし)
	///  12 兵力値  13 レベル  14 最大レベル  15 能力(体力,腕力,射撃,作業,攻撃,防御)  16 能力上限(同)
	///  17 特技(-1:なし)  18 習得特技(レベル,特技&...)  19 装備(武器,頭,体,特殊 のアイテム番号, -1:なし)
	///  20 配置(-1:指定なし)  21 雇用費  22 修行費(レベル毎)  23 遠征費(レベル毎)
	///  24 好きなチップ(番号,...)  25 嫌いなチップ  26 出現間隔  27 出現間隔の揺らぎ  28 初期状態
	///  29 雇用スクリプト  30 来訪スクリプト
	///  31 実行会話の種類  32 実行会話(|区切り)  33 雇用会話の種類  34 雇用会話  35 来訪会話の種類  36 来訪会話
	///  37 フラグ
	/// 空の一覧・会話は空欄。
	/// </remarks>
	public class Character : BaseData
	{
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		public const int STATE_VILLAGE = 2;
		public const int STATE_MARCH = 3;

		/// <summary> 兵士の種類 </summary>
		public const int FRAME_TYPE_SOLDIER = 2;

		/// <summary> 装備位置 </summary>
		public const int WEAPON = 0;

		public static readonly string[] STATUSNAME = { "体力", "腕力", "射撃", "作業", "攻撃力", "防御力" };
		public static readonly string[] STATUSNAME_OMIT = { "体", "腕", "射", "作", "攻撃", "防御" };
		public static readonly string[] STATUSNAME_OMIT2 = { " 体力 ", "腕", "射", "作", "攻", "防" };
		public static readonly string[] STATUSNAME_2CHARA = { "体力", "腕力", "射撃", "作業", "攻撃", "防御" };
		public static readonly int[] STATUSMAX = { 999, 99, 99, 99, 999, 999 };
		public static readonly int[] MAIN_STATUS = { 0, 1, 2, 3 };
		public static readonly int[] HPMP_STATUS = { 0, 3 };
		public static readonly int[] OFFDEF_STATUS = { 4, 5 };
		public static readonly int[] OFFHP_STATUS = { 4, 0 };

		public static readonly string[] EQUIPNAME = { "武器", "頭", "体", "特殊" };
		public static readonly string[] EQUIPNAME_LONG = { "武器", "頭防具", "体防具", "特殊装備" };
		public static readonly string[] EQUIPNAME_LONG2 = { "武器", "頭防具", "体防具", "特殊装備" };
		public static readonly string[] EQUIPNAME_OMIT = { "武", "頭", "体", "特" };
		public static readonly string[] FORMATIONNAME = { "前衛", "中衛", "後衛" };

		/// <summary> 系列の先頭キャラ番号ごとの、兵力値の小さい順の兵士 </summary>
		public static Character[][] seriesTable_ = new Character[0][];

		public string name_;
		public string omit_;
		public int type_;
		public int gender_;
		public int head_;
		public int[] body_;
		public int talk_;
		public int shadow_;
		public int[] equipImages_;
		public int motion_;
		public int soldierType_;
		public int series_;
		public int ratioValue_;
		public int level_;
		public int levelMax_;
		public int[] status_;
		public int[] statusMax_;
		public int skill_;
		public int[][] acquireSkills_;
		public int[] equip_;
		public int firstFormation_;
		public int formation_;
		public int cost_;
		public int levelUpCost_;
		public int marchCost_;
		public int[] likes_;
		public int[] dislikes_;
		public int appearBase_;
		public int appearRange_;
		public int appearTime_;
		public int state_;
		public int[][] employScript_;
		public int[][] comeScript_;
		public int specialExecTalkType_;
		public string[] specialExecTalkText_;
		public int specialEmployTalkType_;
		public string[] specialEmployTalkText_;
		public int specialComeTalkType_;
		public string[] specialComeTalkText_;

		/** 来訪スクリプトを実行済み */
		public bool comeScriptFlag_;
		/** 出陣したことがある */
		public bool join_;

		// 開始時の値
		private string firstName_;
		private string firstOmit_;
		private int[] images_;
		private int firstLevel_;
		private int[] firstStatus_;
		private int firstSkill_;
		private int[] firstEquip_;
		private int firstState_;

		public Character ()
		{
		}

		public Character (int no, String src)
		{
			id_ = no;
			Load (src);
			NewGame ();
			AddSeries (this);
		}

		/** 読み込み */
		public void Load (String src)
		{
			int i = 0;
			String[] columns = StringUtil.Split (src, "\t");
			name_ = firstName_ = columns [i++];
			omit_ = firstOmit_ = columns [i++];
			type_ = JInteger.ParseInt (columns [i++]);
			gender_ = JInteger.ParseInt (columns [i++]);
			head_ = JInteger.ParseInt (columns [i++]);
			body_ = GetIntList (columns [i++]);
			talk_ = JInteger.ParseInt (columns [i++]);
			shadow_ = JInteger.ParseInt (columns [i++]);
			images_ = GetIntList (columns [i++]);
			motion_ = JInteger.ParseInt (columns [i++]);
			soldierType_ = JInteger.ParseInt (columns [i++]);
			series_ = JInteger.ParseInt (columns [i++]);
			ratioValue_ = JInteger.ParseInt (columns [i++]);
			firstLevel_ = JInteger.ParseInt (columns [i++]);
			levelMax_ = JInteger.ParseInt (columns [i++]);
			firstStatus_ = AppData.GetIntArray (columns [i++]);
			statusMax_ = AppData.GetIntArray (columns [i++]);
			firstSkill_ = JInteger.ParseInt (columns [i++]);
			acquireSkills_ = EventData.ReadScript (columns [i++]);
			firstEquip_ = AppData.GetIntArray (columns [i++]);
			firstFormation_ = JInteger.ParseInt (columns [i++]);
			cost_ = JInteger.ParseInt (columns [i++]);
			levelUpCost_ = JInteger.ParseInt (columns [i++]);
			marchCost_ = JInteger.ParseInt (columns [i++]);
			likes_ = GetIntList (columns [i++]);
			dislikes_ = GetIntList (columns [i++]);
			appearBase_ = JInteger.ParseInt (columns [i++]);
			appearRange_ = JInteger.ParseInt (columns [i++]);
			firstState_ = JInteger.ParseInt (columns [i++]);
			employScript_ = EventData.ReadScript (columns [i++]);
			comeScript_ = EventData.ReadScript (columns [i++]);
			specialExecTalkType_ = JInteger.ParseInt (columns [i++]);
			specialExecTalkText_ = GetTexts (columns [i++]);
			specialEmployTalkType_ = JInteger.ParseInt (columns [i++]);
			specialEmployTalkText_ = GetTexts (columns [i++]);
			specialComeTalkType_ = JInteger.ParseInt (columns [i++]);
			specialComeTalkText_ = GetTexts (columns [i++]);
			flag_ = JInteger.ParseInt (columns [i++]);
		}

		private static int[] GetIntList (String src)
		{
			return StringEx.Length (src) == 0 ? new int[0] : AppData.GetIntArray (src);
		}

		private static String[] GetTexts (String src)
		{
			return StringEx.Length (src) == 0 ? null : StringUtil.Split (src, "|");
		}

		/** 系列表に兵力値の順で加える */
		private static void AddSeries (Character c)
		{
			if (c.series_ == -1)
				return;
			if (seriesTable_.Length <= c.series_) {
				Character[][] table = new Character[c.series_ + 1][];
				JSystem.Arraycopy (seriesTable_, 0, table, 0, seriesTable_.Length);
				seriesTable_ = table;
			}
			Character[] old = seriesTable_ [c.series_] ?? new Character[0];
			java.util.Vector v = new java.util.Vector ();
			for (int i = 0; i < old.Length; i++) {
				if (old [i].id_ != c.id_)
					v.AddElement (old [i]);
			}
			int at = 0;
			while (at < v.Size () && ((Character)v.ElementAt (at)).ratioValue_ <= c.ratioValue_)
				at++;
			v.InsertElementAt (c, at);
			Character[] series = new Character[v.Size ()];
			for (int i = 0; i < series.Length; i++)
				series [i] = (Character)v.ElementAt (i);
			seriesTable_ [c.series_] = series;
		}

		/** 初期化 */
		public void NewGame ()
		{
			SetName (firstName_);
			state_ = firstState_;
			level_ = firstLevel_;
			status_ = AppData.ArrayCopy (firstStatus_);
			skill_ = firstSkill_;
			equip_ = AppData.ArrayCopy (firstEquip_);
			formation_ = firstFormation_;
			appearTime_ = appearBase_;
			comeScriptFlag_ = false;
			join_ = false;
			UpdateRenderInfo ();
		}

		/** 状態変更 */
		public void ChangeState (int state)
		{
			if (state == STATE_MARCH)
				join_ = true;
			state_ = state;
		}

		/** 里にいる（出陣中を含む） */
		public bool CheckVillage ()
		{
			return state_ == STATE_VILLAGE || state_ == STATE_MARCH;
		}

		/** 装備中のアイテム */
		public ItemData GetEquip (int position)
		{
			if (equip_ [position] == -1)
				return null;
			return apdat_.itemData_ [equip_ [position]];
		}

		/** 装備を替える。外したものは在庫へ戻し、付けたものは在庫から出す */
		public void SetEquip (int position, int item)
		{
			if (equip_ [position] != -1)
				apdat_.itemData_ [equip_ [position]].stock_++;
			equip_ [position] = item;
			if (item != -1)
				apdat_.itemData_ [item].stock_ = AppData.ClampMin (apdat_.itemData_ [item].stock_ - 1, 0);
			UpdateRenderInfo ();
		}

		/** 装備絵を、素の絵に装備アイテムの絵を重ねて作り直す */
		public void UpdateRenderInfo ()
		{
			int[] images = AppData.ArrayCopy (images_);
			for (int i = 0; i < equip_.Length; i++) {
				ItemData item = GetEquip (i);
				if (item == null)
					continue;
				for (int j = 0; j < item.equipImages_.Length; j++) {
					if (item.equipImages_ [j] == -1)
						continue;
					if (images.Length <= j) {
						int[] tmp = new int[j + 1];
						AppData.ArrayInit (tmp, -1);
						JSystem.Arraycopy (images, 0, tmp, 0, images.Length);
						images = tmp;
					}
					images [j] = item.equipImages_ [j];
				}
			}
			equipImages_ = images;
		}

		/** ペット（特殊装備で連れている動物） */
		public Character GetPet ()
		{
			ItemData item = GetEquip (3);
			if (item == null || item.equipSpecial_ [0] != ItemData.EQUIPSPECIAL_PET)
				return null;
			return apdat_.characters_ [item.equipSpecial_ [1]];
		}

		/** 能力値（装備・特技を含む） */
		public int GetStatus (int status)
		{
			int value = status_ [status];
			for (int i = 0; i < equip_.Length; i++) {
				ItemData item = GetEquip (i);
				if (item != null && status < item.equipStatus_.Length)
					value += item.equipStatus_ [status];
			}
			SkillData skill = GetSkill ();
			if (status == 4) {
				value += CheckShortRange () ? GetStatus (1) : GetStatus (2);
				if (skill != null && skill.type_ == SkillData.TYPE_OFFENSE_UP)
					value = value * (100 + skill.data_ [0]) / 100;
			}
			if (status == 5 && skill != null && skill.type_ == SkillData.TYPE_DEFENSE_UP)
				value = value * (100 + skill.data_ [0]) / 100;
			return AppData.ClampMin (value, 0);
		}

		/** 修行で上がる能力の上限 */
		public int GetStatusMax (int status)
		{
			return statusMax_ [status];
		}

		/** ダメージを減らす割合(%) */
		public int GetGuardRatio ()
		{
			int defense = GetStatus (5);
			return defense * 100 / (defense + 100);
		}

		/** 到達HP */
		public int GetDurability ()
		{
			return GetStatus (0) * 100 / (100 - GetGuardRatio ());
		}

		public SkillData GetSkill ()
		{
			if (skill_ == -1)
				return null;
			return apdat_.skillData_ [skill_];
		}

		public int GetSkillType ()
		{
			SkillData skill = GetSkill ();
			return skill == null ? -1 : skill.type_;
		}

		/** 指定レベルで覚える特技(-1:なし) */
		public int GetAcquireSkill (int level)
		{
			for (int i = 0; i < acquireSkills_.Length; i++) {
				if (acquireSkills_ [i] [0] == level)
					return acquireSkills_ [i] [1];
			}
			return -1;
		}

		public bool CheckMaxLevel ()
		{
			return level_ >= levelMax_;
		}

		public int GetLevelUpCost ()
		{
			return levelUpCost_ * level_;
		}

		/** 雇用費 */
		public int GetCost ()
		{
			return cost_;
		}

		/** 遠征費（村の領地へは半分） */
		public int GetMarchCost (LordData lord)
		{
			int cost = marchCost_ * level_;
			if (lord != null && lord.type_ == LordData.TYPE_VILLAGE)
				cost /= 2;
			return cost;
		}

		/** 武器の種類 */
		public int GetArmsType ()
		{
			ItemData weapon = GetEquip (WEAPON);
			return weapon == null ? ItemData.ARMSTYPE_HAND : weapon.armsType_;
		}

		/** モーションの種類（動物は固有、人は武器の種類） */
		public int GetMotionType ()
		{
			if (motion_ != -1)
				return motion_;
			return GetArmsType ();
		}

		/** 兵種 */
		public int GetSoldierType ()
		{
			if (soldierType_ != -1)
				return soldierType_;
			Character pet = GetPet ();
			if (pet != null && pet.Check (8))
				return LordData.SOLDIERTYPE_CAVALRY;
			int arms = GetArmsType ();
			if (arms == ItemData.ARMSTYPE_BOW)
				return LordData.SOLDIERTYPE_BOW;
			if (arms == ItemData.ARMSTYPE_GUN)
				return LordData.SOLDIERTYPE_GUN;
			return LordData.SOLDIERTYPE_SWORD;
		}

		/** 武器を背負う */
		public bool CheckBackArms ()
		{
			ItemData weapon = GetEquip (WEAPON);
			return weapon != null && weapon.Check (ItemData.FLAG_BACK);
		}

		/** 近距離武器 */
		public bool CheckShortRange ()
		{
			int arms = GetArmsType ();
			return arms != ItemData.ARMSTYPE_BOW && arms != ItemData.ARMSTYPE_GUN;
		}

		/** チップの好み(1:好き -1:嫌い 0:普通) */
		public int GetAffinity (ChipModel model)
		{
			if (AppData.Search (likes_, model.id_) != -1)
				return 1;
			if (AppData.Search (dislikes_, model.id_) != -1)
				return -1;
			return 0;
		}

		/** 作業の速さ（描画コマの進み） */
		public int GetWorkMagnifying ()
		{
			return 1 + GetStatus (3) / 50;
		}

		/** 移動の速さ(%) */
		public int GetMoveMagnifying ()
		{
			int type = GetSkillType ();
			if (type == SkillData.TYPE_DOG_RUN || type == SkillData.LAND_WALK)
				return 100 + GetSkill ().data_ [0];
			return 100;
		}

		/** 読み込み処理 */
		public void Deserialize (InputStream Is)
		{
			state_ = StreamUtil.ReadByte (Is);
			comeScriptFlag_ = StreamUtil.ReadBoolean (Is);
			join_ = StreamUtil.ReadBoolean (Is);
			level_ = StreamUtil.ReadShort (Is);
			for (int i = 0; i < status_.Length; i++)
				status_ [i] = StreamUtil.ReadShort (Is);
			skill_ = StreamUtil.ReadShort (Is);
			for (int i = 0; i < equip_.Length; i++)
				equip_ [i] = StreamUtil.ReadShort (Is);
			formation_ = StreamUtil.ReadByte (Is);
			appearTime_ = StreamUtil.ReadInt (Is);
			SetName (StreamUtil.ReadString (Is));
			UpdateRenderInfo ();
		}

		/** 名前の変更（略名は名前の先頭2文字） */
		public void SetName (string name)
		{
			name_ = name;
			omit_ = name == firstName_ ? firstOmit_ : name.Substring (0, Math.Min (2, name.Length));
		}

		/** 書き込み処理 */
		public void Serialize (OutputStream os)
		{
			StreamUtil.WriteByte (os, (sbyte)state_);
			StreamUtil.WriteBoolean (os, comeScriptFlag_);
			StreamUtil.WriteBoolean (os, join_);
			StreamUtil.WriteShort (os, (short)level_);
			for (int i = 0; i < status_.Length; i++)
				StreamUtil.WriteShort (os, (short)status_ [i]);
			StreamUtil.WriteShort (os, (short)skill_);
			for (int i = 0; i < equip_.Length; i++)
				StreamUtil.WriteShort (os, (short)equip_ [i]);
			StreamUtil.WriteByte (os, (sbyte)formation_);
			StreamUtil.WriteInt (os, appearTime_);
			StreamUtil.WriteString (os, name_);
		}
	}
}
