/*
 * Holds one item's fixed definition, parsed from a tab-separated row, together with its per-game
 * progress: discovery state, stock, price and sale counts. Load fills the definition fields in a
 * fixed column order. NewGame resets progress from those loaded values, and Serialize/Deserialize
 * persist only the progress fields, so Load must run before either of them. ChangeState moves the
 * state and, on first reaching STATE_COMPLETE, sends category-specific popups or events through
 * the shared BaseData.apdat_. Find and CheckTerm drive discovery from the term and find scripts,
 * and RaisePrice grows the price by a step that shrinks as buyNum_ rises.
 */
using System;
using java.io;
using bririlin.unity.util;
using main;
using form;
using java.lang;
namespace data
{
	public class ItemData : BaseData
	{
		public const int FLAG_INIT_FIND = 1;

		public const int FLAG_NINJA = 2;

		public const int FLAG_SHEATH_EMPTY = 4;

		public const int FLAG_SHOP = 8;

		public const int FLAG_DEFAULT_GOODS = 16;

		public const int FLAG_BAT = 32;

		public const int FLAG_BACK = 64;

		public const int FLAG_TAKE = 128;

		public const int FLAG_BRIRILIN_ARMOR = 256;

		public const int FLAG_BRIRILIN_NINJA = 512;

		/// <summary>隠れていて、合戦ですぐ現れる</summary>
		public const int F_QUICK = FLAG_BRIRILIN_NINJA;

		/// <summary>盾（矢弾を防ぐ）</summary>
		public const int F_GUARD = 1024;

		/// <summary>
		/// Indexed by category_; entry 5 is empty because no CATEGORY_ constant uses 5.
		/// </summary>
		public static readonly string[] CATEGORYNAMES = new string[]
		{
			"道具",
			"武器",
			"頭",
			"体",
			"特殊",
			string.Empty,
			"材料",
			"商品",
			"施設",
			"その他"
		};

		public const int PURCHASE_NUM = 0;

		public const int STATE_UNFINDED = 0;

		public const int STATE_FINDED = 1;

		public const int STATE_RESEARCH = 2;

		public const int STATE_COMPLETE = 3;

		public const int CATEGORY_ITEM = 0;

		public const int CATEGORY_ARMS = 1;

		public const int CATEGORY_HELM = 2;

		public const int CATEGORY_ARMOR = 3;

		public const int CATEGORY_SPECIAL = 4;

		public const int CATEGORY_MATERIAL = 6;

		public const int CATEGORY_GOODS = 7;

		public const int CATEGORY_BUILD = 8;

		public const int CATEGORY_ETC = 9;

		public const int EQUIP_HP = 0;

		public const int EQUIP_STR = 1;

		public const int EQUIP_SHT = 2;

		public const int EQUIP_WRK = 3;

		public const int EQUIP_OFFENSE = 4;

		public const int EQUIP_DEFENSE = 5;

		public const int EQUIP_SEARCH = 6;

		/// <summary>
		/// Both orders list the EQUIP_ indices HP through DEFENSE (0..5) unchanged; EQUIP_SEARCH
		/// (6) is left out.
		/// </summary>
		public static readonly int[] EQUIPORDER_ARMS = new int[]
		{
			0,
			1,
			2,
			3,
			4,
			5
		};

		public static readonly int[] EQUIPORDER_ARMORS = new int[]
		{
			0,
			1,
			2,
			3,
			4,
			5
		};

		public const int ARMSTYPE_HAND = 0;

		public const int ARMSTYPE_SWORD = 1;

		public const int ARMSTYPE_SPEAR = 2;

		public const int ARMSTYPE_BOW = 3;

		public const int ARMSTYPE_GUN = 4;

		/// <summary>
		/// Indexed by armsType_, in the same order as the ARMSTYPE_ constants 0..4.
		/// </summary>
		public static readonly string[] ARMSTYPENAME = new string[]
		{
			"殴",
			"刀",
			"槍",
			"弓",
			"銃"
		};

		/// <summary>
		/// Permutations of the EQUIP_ indices 0..5: this table puts OFFENSE (4) before DEFENSE (5),
		/// while the armor table below puts DEFENSE first.
		/// </summary>
		public static readonly int[] EQUIPARMS_STATUS = new int[]
		{
			4,
			5,
			0,
			1,
			2,
			3
		};

		public static readonly int[] EQUIPAROMOR_STATUS = new int[]
		{
			5,
			4,
			0,
			1,
			2,
			3
		};

		public const int EQUIPSPECIAL_THROW = 0;

		public const int EQUIPSPECIAL_PET = 1;

		public const int EQUIPSPECIAL_HEAL = 2;

		/// <summary>
		/// Bit flags matched against equipTerm_ by CheckEquipTerm.
		/// </summary>
		public const int EQUIPTERM_HUMAN = 1;

		public const int EQUIPTERM_ANIMAL = 2;

		public const int EQUIPTERM_MALE = 4;

		public const int EQUIPTERM_FEMALE = 8;

		public string name_;

		public int category_;

		public int icon_;

		public int image_;

		public int firstStock_;

		public int firstPrice_;

		public int labTimeMax_;

		public int labCost_;

		/// <summary>
		/// Script rows from EventData.ReadScript. Find compares element 0 of each execsScript_ row
		/// with 17 and 20 and reads element 1 as the value.
		/// </summary>
		public int[][] labScript_;

		/// <summary>
		/// Only element 0 is read here: NewGame copies it into saleNum_, and Load uses it with the
		/// shop flag to derive infinitySale_.
		/// </summary>
		public int[] purchaseData_;

		public int purchaseRaise_;

		public int[][] purchaseScript_;

		public int productTime_;

		public int[] productFacility_;

		/// <summary>
		/// Rows whose element 1 is summed by GetProductMaterialTotal.
		/// </summary>
		public int[][] productMaterial_;

		/// <summary>
		/// Element 0 indexes apdat_.chipModels_ when a goods item completes.
		/// </summary>
		public int[] saleFacility_;

		public int armsType_;

		public int shot_;

		public int attackCount_;

		public int throwOffense_;

		public int length_;

		public int[] strikeMotionRatio_;

		public int targetSide_;

		public int targetRange_;

		public int targetReach_;

		public int[] equipImages_;

		public int[] equipStatus_;

		/// <summary>
		/// For a special item, element 0 equal to 1 (EQUIPSPECIAL_PET) makes element 1 a character
		/// index whose state is set to 2 on completion.
		/// </summary>
		public int[] equipSpecial_;

		public int equipTerm_;

		public int[][] data_;

		public int timing_;

		public int[][] termsScript_;

		public int[][] findsScript_;

		public int[][] execsScript_;

		public string explain_;

		/// <summary>
		/// One of the STATE_ values; it is persisted as a single signed byte.
		/// </summary>
		public int state_;

		public bool new_;

		public int saleNum_;

		public int buyNum_;

		public int price_;

		public int stock_;

		public int goodsMakes_;

		public int goodsSales_;

		/// <summary>
		/// Derived in Load and never persisted.
		/// </summary>
		public bool infinitySale_;

		public ItemData()
		{
		}

		public ItemData(int no, string src)
		{
			// id_ is set before Load, and ChangeState later indexes apdat_.takeItems_ with it.
			this.id_ = no;
			this.Load(src);
		}

		/// <summary>
		/// Columns are consumed strictly in order through num, so inserting or removing a column
		/// shifts every later field. A row needs at least 36 columns, or the indexing throws.
		/// </summary>
		public void Load(string src)
		{
			int num = 0;
			string[] columns = StringUtil.Split(src, "\t");
			this.name_ = columns[num++];
			this.category_ = JInteger.ParseInt(columns[num++]);
			this.icon_ = JInteger.ParseInt(columns[num++]);
			this.image_ = JInteger.ParseInt(columns[num++]);
			this.firstStock_ = JInteger.ParseInt(columns[num++]);
			this.firstPrice_ = JInteger.ParseInt(columns[num++]);
			this.labTimeMax_ = JInteger.ParseInt(columns[num++]);
			this.labCost_ = JInteger.ParseInt(columns[num++]);
			this.labScript_ = EventData.ReadScript(columns[num++]);
			this.purchaseData_ = AppData.GetIntArray(columns[num++]);
			this.purchaseRaise_ = JInteger.ParseInt(columns[num++]);
			this.purchaseScript_ = EventData.ReadScript(columns[num++]);
			// The stored value is the column value times 100; for example, 5 becomes 500.
			this.productTime_ = JInteger.ParseInt(columns[num++]) * 100;
			this.productFacility_ = AppData.GetIntArray(columns[num++]);
			this.productMaterial_ = AppData.GetInt2Array(columns[num++]);
			this.saleFacility_ = AppData.GetIntArray(columns[num++]);
			this.armsType_ = JInteger.ParseInt(columns[num++]);
			this.shot_ = JInteger.ParseInt(columns[num++]);
			this.attackCount_ = JInteger.ParseInt(columns[num++]);
			this.throwOffense_ = JInteger.ParseInt(columns[num++]);
			this.length_ = JInteger.ParseInt(columns[num++]);
			this.strikeMotionRatio_ = AppData.GetIntArray(columns[num++]);
			this.targetSide_ = JInteger.ParseInt(columns[num++]);
			this.targetRange_ = JInteger.ParseInt(columns[num++]);
			this.targetReach_ = JInteger.ParseInt(columns[num++]);
			this.equipImages_ = AppData.GetIntArray(columns[num++]);
			this.equipStatus_ = AppData.GetIntArray(columns[num++]);
			this.equipSpecial_ = AppData.GetIntArray(columns[num++]);
			this.equipTerm_ = JInteger.ParseInt(columns[num++]);
			this.data_ = AppData.GetInt2Array(columns[num++]);
			this.timing_ = JInteger.ParseInt(columns[num++]);
			this.termsScript_ = EventData.ReadScript(columns[num++]);
			this.findsScript_ = EventData.ReadScript(columns[num++]);
			this.execsScript_ = EventData.ReadScript(columns[num++]);
			this.explain_ = columns[num++];
			this.flag_ = JInteger.ParseInt(columns[num++]);
			// Goods always get a product time of 1000, whatever the column held.
			if (this.category_ == 7)
			{
				this.productTime_ = 1000;
			}
			// A zero first purchase value combined with flag 8 (FLAG_SHOP) marks the item as
			// unlimited for sale.
			if (this.purchaseData_[0] == 0 && this.Check(8))
			{
				this.infinitySale_ = true;
			}
		}

		public void ChangeState(int state)
		{
			this.ChangeState(state, false);
		}

		/// <summary>
		/// The side effects below run only when the item enters state 3 from another state, because
		/// they compare the old state_. Assigning 3 again does nothing extra. When delay is true,
		/// messages go to AddPopupScriptBuffer instead of appearing through AddPopupMessage.
		/// </summary>
		public void ChangeState(int state, bool delay)
		{
			if (this.state_ != 3 && state == 3)
			{
				if (this.category_ == 4 && this.equipSpecial_[0] == 1)
				{
					BaseData.apdat_.characters_[this.equipSpecial_[1]].ChangeState(2);
				}
				// Armor, arms, helm, special and build categories announce completion only if they
				// have sale count left or unlimited sale.
				if (this.category_ == 3 || this.category_ == 1 || this.category_ == 2 || this.category_ == 4 || this.category_ == 8)
				{
					if (this.saleNum_ > 0 || this.infinitySale_)
					{
						string explain = MyFormBase.LT("“{0}ÌŒ¤‹†‚ÌŒ‹‰Ê•¨‚Í“X–Ü‚É‚Ä”–Ì‚·‚é‚±‚Æ‚ª‚Å‚«‚Ü‚·", this.name_);
						if (delay)
						{
							BaseData.apdat_.AddPopupScriptBuffer(null, 2, explain);
						}
						else
						{
							BaseData.apdat_.AddPopupMessage(2, explain);
						}
					}
				}
				else if (this.category_ == 6)
				{
					string successExplain = MyFormBase.LT("“`{0}”[™ì•¨‚ÌŖd—v‚ÌŒ¤‹†‚É¬Œ÷‚µ‚Ü‚µ‚½", this.name_);
					if (delay)
					{
						BaseData.apdat_.AddPopupScriptBuffer(null, 0, successExplain);
					}
					else
					{
						BaseData.apdat_.AddPopupMessage(0, successExplain);
					}
				}
				else if (this.category_ == 7)
				{
					ChipModel chipModels = BaseData.apdat_.chipModels_[this.saleFacility_[0]];
					// Flag 16 (FLAG_DEFAULT_GOODS) suppresses both the sale message and the event.
					if (!this.Check(16))
					{
						// The item and facility names are joined with a tab to match the two
						// placeholders.
						string saleExplain = MyFormBase.LT("『<co=0,0,255><0></co>』<co=0,0,255><1></co>で販売可能", this.name_ + "\t" + chipModels.name_);
						if (delay)
						{
							BaseData.apdat_.AddPopupScriptBuffer(null, 0, saleExplain);
						}
						else
						{
							BaseData.apdat_.AddPopupMessage(0, saleExplain);
						}
						// Event 164 runs only once. Any exception it throws is swallowed, so the
						// state change still completes.
						if (!BaseData.apdat_.CheckAlreadyEvent(164))
						{
							try
							{
								BaseData.apdat_.ExecEvent(164, this.name_ + "\t" + chipModels.name_, new int[]
								{
									this.id_
								});
							}
							catch (System.Exception)
							{
							}
						}
					}
				}
			}
			// new_ is raised only on 0→1 and 1→3; a direct jump from 0 to 3 leaves it unchanged.
			if (this.state_ == 0 && state == 1)
			{
				this.new_ = true;
			}
			if (this.state_ == 1 && state == 3)
			{
				this.new_ = true;
			}
			// Assigned only after the checks above, which depend on the previous state.
			this.state_ = state;
			// Records the item in takeItems_ once and saves it; a failed save is ignored and the
			// flag stays set.
			if (this.state_ == 3 && this.Check(128) && !BaseData.apdat_.takeItems_[this.id_])
			{
				BaseData.apdat_.takeItems_[this.id_] = true;
				try
				{
					BaseData.apdat_.SaveTakeData();
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// Progress is rebuilt from the loaded definition. ChangeState(0) triggers no completion
		/// side effects.
		/// </summary>
		public void NewGame()
		{
			this.state_ = 0;
			this.new_ = false;
			this.stock_ = this.firstStock_;
			this.saleNum_ = this.purchaseData_[0];
			this.buyNum_ = 0;
			this.price_ = this.firstPrice_;
			this.goodsMakes_ = 0;
			this.goodsSales_ = 0;
			this.ChangeState(0);
			// Items with flag 1 (FLAG_INIT_FIND) start found, or complete at once when labTimeMax_
			// is -1.
			if (this.Check(1))
			{
				if (this.labTimeMax_ == -1)
				{
					this.ChangeState(3);
				}
				else
				{
					this.ChangeState(1);
				}
			}
		}

		/// <summary>
		/// Reads fields in the same order Serialize writes them. Goods carry two extra ints, so
		/// category_ must already be loaded or the stream falls out of step.
		/// </summary>
		public void Deserialize(InputStream var_is)
		{
			this.state_ = (int)StreamUtil.ReadByte(var_is);
			this.new_ = StreamUtil.ReadBoolean(var_is);
			this.stock_ = StreamUtil.ReadInt(var_is);
			this.saleNum_ = StreamUtil.ReadInt(var_is);
			this.buyNum_ = StreamUtil.ReadInt(var_is);
			this.price_ = StreamUtil.ReadInt(var_is);
			if (this.category_ == 7)
			{
				this.goodsMakes_ = StreamUtil.ReadInt(var_is);
				this.goodsSales_ = StreamUtil.ReadInt(var_is);
			}
			// For goods, the saved price is read and then replaced by firstPrice_.
			if (this.category_ == 7)
			{
				this.price_ = this.firstPrice_;
			}
		}

		public void Serialize(OutputStream os)
		{
			// The cast to sbyte keeps only the low byte; the state values 0..3 fit.
			StreamUtil.WriteByte(os, (sbyte)this.state_);
			StreamUtil.WriteBoolean(os, this.new_);
			StreamUtil.WriteInt(os, this.stock_);
			StreamUtil.WriteInt(os, this.saleNum_);
			StreamUtil.WriteInt(os, this.buyNum_);
			StreamUtil.WriteInt(os, this.price_);
			if (this.category_ == 7)
			{
				StreamUtil.WriteInt(os, this.goodsMakes_);
				StreamUtil.WriteInt(os, this.goodsSales_);
			}
		}

		public int GetIcon()
		{
			return this.icon_;
		}

		public override int GetTiming()
		{
			return this.timing_;
		}

		/// <summary>
		/// A satisfied term has a side effect: it calls Find before returning true.
		/// </summary>
		public override bool CheckTerm()
		{
			bool satisfied = BaseData.apdat_.CheckTermScript(this.termsScript_);
			if (satisfied)
			{
				this.Find();
			}
			return satisfied;
		}

		public override bool CheckNotFind()
		{
			return this.state_ == 0;
		}

		public void Find()
		{
			this.Find(false);
		}

		/// <summary>
		/// Marks the item found and runs its find script. When labTimeMax_ is -1, the item also
		/// completes immediately and runs its exec script; otherwise research starts.
		/// </summary>
		public void Find(bool delay)
		{
			this.ChangeState(1, delay);
			BaseData.apdat_.ExecuteScript(this.findsScript_, true, this.name_, null, 0);
			if (this.labTimeMax_ == -1)
			{
				this.ChangeState(3, delay);
				BaseData.apdat_.ExecuteScript(this.execsScript_, true, this.name_, null, 0);
			}
			else
			{
				string explain = MyFormBase.LT("{0}‚ÌŒ¤‹†‚ðŠJŽn‚µ‚Ü‚µ‚½", this.name_);
				if (delay)
				{
					BaseData.apdat_.AddPopupScriptBuffer(null, 0, explain);
				}
				else
				{
					BaseData.apdat_.AddPopupMessage(0, explain);
				}
				// Sets bit 64 of save_.ints[11] only when apdat_.Check(64) reports it unset.
				if (!BaseData.apdat_.Check(64))
				{
					BaseData.apdat_.save_.ints[11] |= 64;
				}
				int corpsType = -1;
				int techId = -1;
				// Every row is scanned, so if several rows share a code, the last one wins.
				for (int i = 0; i < this.execsScript_.Length; i++)
				{
					if (this.execsScript_[i][0] == 17)
					{
						corpsType = this.execsScript_[i][1];
					}
					if (this.execsScript_[i][0] == 20)
					{
						techId = this.execsScript_[i][1];
					}
				}
				// Events 182 and 183 each run only once, and only if the exec script contained the
				// matching code.
				if (corpsType != -1 && !BaseData.apdat_.CheckAlreadyEvent(182))
				{
					BaseData.apdat_.ExecEvent(182, LordData.SOLDIERTYPENAMES_LONG[corpsType]);
				}
				if (techId != -1 && !BaseData.apdat_.CheckAlreadyEvent(183))
				{
					BaseData.apdat_.ExecEvent(183, this.name_);
				}
			}
		}

		/// <summary>
		/// An empty material list gives 0. For example, rows {a,2} and {b,3} give 5.
		/// </summary>
		public int GetProductMaterialTotal()
		{
			int total = 0;
			for (int i = 0; i < this.productMaterial_.Length; i++)
			{
				total += this.productMaterial_[i][1];
			}
			return total;
		}

		/// <summary>
		/// Maps arms→0, helm→1, armor→2 and special→3; every other category gives -1, which
		/// CheckEquip relies on.
		/// </summary>
		public int GetEquipPosition()
		{
			switch (this.category_)
			{
			case 1:
				return 0;
			case 2:
				return 1;
			case 3:
				return 2;
			case 4:
				return 3;
			default:
				return -1;
			}
		}

		/// <summary>
		/// Ids 0 to 3 map to 15, 17, 18 and 16; every other id falls back to 15.
		/// </summary>
		public int GetSymbolSeb()
		{
			if (this.id_ == 0)
			{
				return 15;
			}
			if (this.id_ == 1)
			{
				return 17;
			}
			if (this.id_ == 2)
			{
				return 18;
			}
			if (this.id_ == 3)
			{
				return 16;
			}
			return 15;
		}

		public bool CheckEquip()
		{
			return this.GetEquipPosition() != -1;
		}

		public bool CheckEquipTerm(int bits)
		{
			return BitUtil.Check(this.equipTerm_, bits);
		}

		/// <summary>
		/// The step is a percentage of purchaseRaise_ that falls by 10 points per band of five
		/// purchases, from 80% (up to 5 bought) down to 10% (over 35). For example, a raise of 1000
		/// with buyNum_ 12 gives 600, so a price of 12345 becomes 12945, which is capped at 200000
		/// and then rounded down to 12940. Integer division truncates small steps, so a raise of 7
		/// at 80% gives 5.
		/// </summary>
		public void RaisePrice()
		{
			if (this.purchaseRaise_ <= 0)
			{
				return;
			}
			int raise = this.purchaseRaise_;
			if (this.buyNum_ <= 5)
			{
				raise = raise * 80 / 100;
			}
			else if (this.buyNum_ <= 10)
			{
				raise = raise * 70 / 100;
			}
			else if (this.buyNum_ <= 15)
			{
				raise = raise * 60 / 100;
			}
			else if (this.buyNum_ <= 20)
			{
				raise = raise * 50 / 100;
			}
			else if (this.buyNum_ <= 25)
			{
				raise = raise * 40 / 100;
			}
			else if (this.buyNum_ <= 30)
			{
				raise = raise * 30 / 100;
			}
			else if (this.buyNum_ <= 35)
			{
				raise = raise * 20 / 100;
			}
			else
			{
				raise = raise * 10 / 100;
			}
			this.price_ = AppData.ClampMax(this.price_ + raise, 200000);
			this.price_ = this.price_ / 10 * 10;
		}

		/// <summary>
		/// True for item, arms, helm, armor and special. Unlike ChangeState's sale check, this list
		/// leaves out build.
		/// </summary>
		public bool CheckStock()
		{
			return this.category_ == 3 || this.category_ == 1 || this.category_ == 2 || this.category_ == 0 || this.category_ == 4;
		}
	}
}
