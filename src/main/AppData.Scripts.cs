using System;
using java.io;
using java.lang;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using form;
using game;
using data;

namespace main
{
	/// <summary>
	/// 各種データ（イベント・スクリプト、セーブ・ロード、データ読み込み）
	/// </summary>
	public partial class AppData
	{
		//--------------------------------------------------------------------
		// 定数
		//--------------------------------------------------------------------
		// データ表のjar（レコード1の1番）
		private const int REC_TABLE = 1;
		// セーブのレコード名
		private const string REC_SAVE = "save";
		private const string REC_SYSTEM = "system";
		private const string REC_TAKE_ITEMS = "take_items";
		private const string REC_TAKE_CHIPS = "take_chips";
		private const string REC_TAKE_CHARAS = "take_charas";
		// セーブデータの版(save_.ints[1]。Human.Deserializeが見る)
		private const int SAVE_VERSION = 2;
		// 開始時の所持金と時刻
		private const int FIRST_MONEY = 30000;
		private const int FIRST_TIME = 6 * TIME_HOUR;
		// 評価ポイント(save_.ints)
		private const int SAVE_POINT = 17;
		// 確認用スクリプトのタイミング数（0:呼ばれた時のみ 1:毎回 2:6時間 3:週 4:月 5:季節）
		private const int CHECK_TIMING_NUM = 6;
		// イベント実行回数の最小の数（コードが直接番号で呼ぶイベントの分）
		private const int EVENT_NUM_MIN = 256;

		// 里のマップの元データ（Map.Initへ）
		private byte[] masterMap_;
		// 世界地図の元データ {移動可能, チップ...}
		private int[][][] masterWorldMap_;
		private bool[][] masterWorldMove_;
		// 待ちスクリプト(DelayEvent.delayId_ の指す先)
		private FastVector delayScripts_ = new FastVector();
		// 開始状態を作る間はスクリプトを動かさない
		private bool scriptLock_;
		// 実行中のスクリプトが作ったフォーム（一番外の実行の終わりに、行の順に見えるよう積む）
		private FastVector scriptForms_ = new FastVector();
		private int scriptDepth_;

		//--------------------------------------------------------------------
		// データの読み込み（起動時）
		//--------------------------------------------------------------------
		public void LoadData()
		{
			JarInflater jar = new JarInflater(RecordStore.ReadRecord(1, REC_TABLE));
			try {
				chipModels_ = (ChipModel[])AdjustDataList(LoadRows(jar, "chip.txt", (i, row) => new ChipModel(i, row)), 0);
				itemData_ = LoadRows(jar, "item.txt", (i, row) => new ItemData(i, row));
				lordData_ = LoadRows(jar, "lord.txt", (i, row) => new LordData(i, row));
				territoryData_ = (TerritoryData[])AdjustDataList(LoadRows(jar, "territory.txt", (i, row) => new TerritoryData(row)), 2);
				eventData_ = (EventData[])AdjustDataList(LoadRows(jar, "event.txt", (i, row) => new EventData(row)), 1);
				EventData.LoadStringTable(JString.New(jar.GetEntry("eventstr.txt")));
				skillData_ = LoadRows(jar, "skill.txt", (i, row) => new SkillData(i, row));
				imperialData_ = LoadRows(jar, "imperial.txt", (i, row) => new ImperialData(i, row));
				stageObjectData_ = (StageObjectData[])AdjustDataList(LoadRows(jar, "stageobj.txt", (i, row) => new StageObjectData(row)), 4);
				stageData_ = LoadRows(jar, "stage.txt", (i, row) => new StageData(i, row));
				flightData_ = LoadRows(jar, "flight.txt", (i, row) => new FlightData(i, row));
				equipImageData_ = LoadRows(jar, "equipimage.txt", (i, row) => new EquipImageData(i, row));
				motionSetData_ = (MotionSetData[])AdjustDataList(LoadRows(jar, "motionset.txt", (i, row) => new MotionSetData(row)), 3);
				characters_ = LoadRows(jar, "chara.txt", (i, row) => new Character(i, row));

				// 文章
				talks_ = LoadText(jar, "talk.txt");
				eventMsgs_ = LoadText(jar, "eventmsg.txt");
				manualTexts_ = LoadText(jar, "manual.txt");
				string[] rows = LoadText(jar, "news.txt");
				newsTitles_ = new string[rows.Length];
				newsTexts_ = new string[rows.Length];
				for (int i = 0; i < rows.Length; i++) {
					string[] cols = StringUtil.Split(rows[i], "\t");
					newsTitles_[i] = cols[0];
					newsTexts_[i] = cols[1];
				}

				// 里のマップ・川パターン・世界地図
				masterMap_ = TextToBytes(LoadTable(jar, "map.txt"));
				Map.LoadRiverPattern(jar.GetEntry("river.txt"));
				rows = LoadTable(jar, "world.txt");
				masterWorldMap_ = new int[rows.Length][][];
				masterWorldMove_ = new bool[rows.Length][];
				for (int yi = 0; yi < rows.Length; yi++) {
					string[] cells = StringUtil.Split(rows[yi], "\t");
					masterWorldMap_[yi] = new int[cells.Length][];
					masterWorldMove_[yi] = new bool[cells.Length];
					for (int xi = 0; xi < cells.Length; xi++) {
						if (StringEx.Length(cells[xi]) == 0) {
							continue;
						}
						int[] cell = GetIntArray(cells[xi]);
						masterWorldMove_[yi][xi] = cell[0] == 1;
						masterWorldMap_[yi][xi] = new int[cell.Length - 1];
						JSystem.Arraycopy(cell, 1, masterWorldMap_[yi][xi], 0, cell.Length - 1);
					}
				}
			} finally {
				jar.Close();
			}

			// データから作る表
			for (int i = 0; i < motionSetData_.Length; i++) {
				if (motionSetData_[i] != null) {
					motionSetData_[i].NewGame();
				}
			}
			for (int i = 0; i < stageData_.Length; i++) {
				stageData_[i].NewGame();
			}
			java.util.Vector salable = new java.util.Vector();
			for (int i = 0; i < chipModels_.Length; i++) {
				if (chipModels_[i] != null && chipModels_[i].Check(ChipModel.FLAG_SALE)) {
					salable.AddElement(new JInteger(chipModels_[i].id_));
				}
			}
			salableChipModels_ = IntegerVectorToIntAry(salable);

			// 確認用スクリプトをタイミングごとに分ける
			java.util.Vector[] timings = new java.util.Vector[CHECK_TIMING_NUM];
			for (int i = 0; i < timings.Length; i++) {
				timings[i] = new java.util.Vector();
			}
			AddCheckScripts(timings, eventData_);
			AddCheckScripts(timings, itemData_);
			AddCheckScripts(timings, territoryData_);
			AddCheckScripts(timings, lordData_);
			checkScriptData_ = new BaseData[CHECK_TIMING_NUM][];
			for (int i = 0; i < timings.Length; i++) {
				checkScriptData_[i] = new BaseData[timings[i].Size()];
				for (int j = 0; j < checkScriptData_[i].Length; j++) {
					checkScriptData_[i][j] = (BaseData)timings[i].ElementAt(j);
				}
			}

			// 待ちを含むスクリプト（番号がセーブに残るので順番は固定）
			delayScripts_.RemoveAllElements();
			for (int i = 0; i < eventData_.Length; i++) {
				if (eventData_[i] != null) {
					AddDelayScript(eventData_[i].execsScript_);
				}
			}
			for (int i = 0; i < itemData_.Length; i++) {
				ItemData item = itemData_[i];
				AddDelayScript(item.labScript_);
				AddDelayScript(item.purchaseScript_);
				AddDelayScript(item.findsScript_);
				AddDelayScript(item.execsScript_);
			}
			for (int i = 0; i < lordData_.Length; i++) {
				LordData lord = lordData_[i];
				AddDelayScript(lord.findsScript_);
				AddDelayScript(lord.execsScript_);
				AddDelayScript(lord.winScript_);
				AddDelayScript(lord.loseScript_);
			}
			for (int i = 0; i < territoryData_.Length; i++) {
				if (territoryData_[i] != null) {
					AddDelayScript(territoryData_[i].findsScript_);
					AddDelayScript(territoryData_[i].execsScript_);
				}
			}
			for (int i = 0; i < chipModels_.Length; i++) {
				if (chipModels_[i] != null) {
					AddDelayScript(chipModels_[i].findScript_);
					AddDelayScript(chipModels_[i].execScript_);
				}
			}
			for (int i = 0; i < imperialData_.Length; i++) {
				AddDelayScript(imperialData_[i].battleScript_);
				AddDelayScript(imperialData_[i].winScript_);
			}
			for (int i = 0; i < characters_.Length; i++) {
				AddDelayScript(characters_[i].employScript_);
				AddDelayScript(characters_[i].comeScript_);
			}

			// 特別な領主
			lordGeneral_ = lordData_[0];
			lordVillage_ = lordData_[0];
			for (int i = 0; i < lordData_.Length; i++) {
				if (lordData_[i].type_ == LordData.TYPE_IMPERIAL) {
					lordImperial_ = lordData_[i];
				}
			}

			LoadSystem();
			LoadTakeData();
		}

		// 表の行（空行は除く）
		private static string[] LoadTable(JarInflater jar, string name)
		{
			string[] lines = StringUtil.LoadStringArray(jar, name);
			java.util.Vector rows = new java.util.Vector();
			for (int i = 0; i < lines.Length; i++) {
				if (StringEx.Length(lines[i]) > 0) {
					rows.AddElement(lines[i]);
				}
			}
			string[] ret = new string[rows.Size()];
			for (int i = 0; i < ret.Length; i++) {
				ret[i] = (string)rows.ElementAt(i);
			}
			return ret;
		}

		// 文章の表（\n は改行）
		// 表の各行をデータに（i:行番号）
		private static T[] LoadRows<T>(JarInflater jar, string name, Func<int, string, T> make)
		{
			string[] rows = LoadTable(jar, name);
			T[] list = new T[rows.Length];
			for (int i = 0; i < rows.Length; i++) {
				list[i] = make(i, rows[i]);
			}
			return list;
		}

		private static string[] LoadText(JarInflater jar, string name)
		{
			string[] rows = LoadTable(jar, name);
			for (int i = 0; i < rows.Length; i++) {
				rows[i] = StringUtil.Replace(rows[i], "\\n", "\n");
			}
			return rows;
		}

		// 空白・タブ・カンマ区切りの数値をバイト列に
		private static byte[] TextToBytes(string[] rows)
		{
			string[] values = string.Join(" ", rows).Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
			byte[] bytes = new byte[values.Length];
			for (int i = 0; i < values.Length; i++) {
				bytes[i] = (byte)JInteger.ParseInt(values[i]);
			}
			return bytes;
		}

		private static void AddCheckScripts(java.util.Vector[] timings, BaseData[] list)
		{
			for (int i = 0; i < list.Length; i++) {
				if (list[i] == null) {
					continue;
				}
				int timing = list[i].GetTiming();
				if (0 <= timing && timing < timings.Length) {
					timings[timing].AddElement(list[i]);
				}
			}
		}

		private void AddDelayScript(int[][] script)
		{
			if (script != null && (EventData.CheckScript(script, EventData.SCR_DELAY) || EventData.CheckScript(script, EventData.SCR_WAIT))) {
				delayScripts_.AddElement(script);
			}
		}

		// スクリプトの番号（表になければ足す）
		private int GetDelayScriptId(int[][] script)
		{
			for (int i = 0; i < delayScripts_.elementCount; i++) {
				if (delayScripts_.elementData[i] == script) {
					return i;
				}
			}
			delayScripts_.AddElement(script);
			return delayScripts_.elementCount - 1;
		}

		public int[][] GetDelayScript(int delayId)
		{
			return (int[][])delayScripts_.elementData[delayId];
		}

		//--------------------------------------------------------------------
		// イベント
		//--------------------------------------------------------------------
		public bool CheckAlreadyEvent(int id)
		{
			return eventNum_[id] > 0;
		}

		public void ExecEvent(int id)
		{
			ExecEvent(id, null, null);
		}

		public void ExecEvent(int id, string args)
		{
			ExecEvent(id, args, null);
		}

		// イベントを実行済みにして、実行スクリプトを動かす
		public void ExecEvent(int id, string args, int[] argi)
		{
			if (scriptLock_) {
				return;
			}
			eventNum_[id]++;
			if (id < eventData_.Length && eventData_[id] != null) {
				ExecuteScript(eventData_[id].execsScript_, true, args, argi, 0);
			}
		}

		//--------------------------------------------------------------------
		// 条件スクリプト（全て満たせば真）
		//--------------------------------------------------------------------
		public bool CheckTermScript(int[][] script)
		{
			for (int i = 0; i < script.Length; i++) {
				if (!CheckTerm(script[i])) {
					return false;
				}
			}
			return true;
		}

		private bool CheckTerm(int[] c)
		{
			switch (c[0]) {
			case EventData.TERM_NG:
				return false;
			case EventData.TERM_MONEY:
				return save_.lngs[0] >= c[1];
			case EventData.TERM_EVENT:
				return CheckAlreadyEvent(c[1]);
			case EventData.TERM_YEAR:
				return save_.ints[5] >= c[1];
			case EventData.TERM_MONTH:
				return save_.ints[5] * 12 + save_.ints[6] >= c[1];
			case EventData.TERM_WEEK:
				return (save_.ints[5] * 12 + save_.ints[6]) * 4 + save_.ints[7] >= c[1];
			case EventData.TERM_FIND_CHARACTER: {
					int num = 0;
					for (int i = 0; i < characters_.Length; i++) {
						if (characters_[i].CheckVillage() && characters_[i].Check(c[1])) {
							num++;
						}
					}
					return num >= (c.Length > 2 ? c[2] : 1);
				}
			case EventData.TERM_BUILD: {
					int num = map_.modelTable_[c[1]].Size();
					return c[2] <= num && (c.Length <= 3 || num <= c[3]);
				}
			case EventData.TERM_LORD:
				return lordData_[c[1]].state_ >= c[2];
			case EventData.TERM_MISSION:
				return c[1] <= save_.ints[40] && save_.ints[40] <= c[2];
			case EventData.TERM_POINT:
				return c[1] <= save_.ints[SAVE_POINT] && (c.Length <= 2 || save_.ints[SAVE_POINT] <= c[2]);
			case EventData.TERM_CONQUEST:
				return GetConquestTotal() >= c[1];
			case EventData.TERM_GOODS_MAKES:
				return itemData_[c[1]].goodsMakes_ >= c[2];
			case EventData.TERM_GOODS_SALES:
				return itemData_[c[1]].goodsSales_ >= c[2];
			case EventData.TERM_TECK:
				return technology_[c[1]] >= c[2];
			case EventData.TERM_ITEM:
				return itemData_[c[1]].state_ >= c[2];
			case EventData.TERM_CORPS:
				return save_.ints[28 + c[1]] == 1;
			case EventData.TERM_FREELORD:
				return lordData_[c[1]].state_ == LordData.STATE_FINDED;
			case EventData.TERM_SPECIAL:
				// 0: 合戦演習場が開かれている
				return lordImperial_ != null && lordImperial_.state_ != LordData.STATE_UNFINDED;
			}
			return false;
		}

		//--------------------------------------------------------------------
		// 実行スクリプト（作ったフォームは積み、最初の一つを返す）
		//--------------------------------------------------------------------
		public SubForm ExecuteScript(int[][] script, bool message, string args)
		{
			return ExecuteScript(script, message, args, null, 0);
		}

		public SubForm ExecuteScript(int[] script, bool message, string args, int[] argi)
		{
			return ExecuteScript(script.Length == 0 ? new int[0][] : new int[][] { script }, message, args, argi, 0);
		}

		// message: ポップアップを出すか, args: 文章の引数(タブ区切り), argi: 数値の引数, line: 開始行
		public SubForm ExecuteScript(int[][] script, bool message, string args, int[] argi, int line)
		{
			if (scriptLock_) {
				return null;
			}
			scriptDepth_++;
			try {
				return RunScript(script, message, args, argi, line);
			} finally {
				if (--scriptDepth_ == 0) {
					// 最初に作ったフォームが一番上になるよう、後ろから積む
					object[] forms = new object[scriptForms_.elementCount];
					JSystem.Arraycopy(scriptForms_.elementData, 0, forms, 0, forms.Length);
					scriptForms_.RemoveAllElements();
					for (int i = forms.Length - 1; i >= 0; i--) {
						Push((SubForm)forms[i]);
					}
				}
			}
		}

		private SubForm RunScript(int[][] script, bool message, string args, int[] argi, int line)
		{
			SubForm first = null;
			for (int i = line; i < script.Length; i++) {
				int[] c = script[i];
				SubForm form = null;
				switch (c[0]) {
				case EventData.SCR_MONEY: {
						// {0, 金額, 数値引数の番号(省略可)}
						// 知らせは呼び出し側（ポップアップか会話の引数）
						AddMoney(c.Length > 2 && argi != null ? argi[c[2]] : c[1]);
					}
					break;
				case EventData.SCR_EVENT:
					ExecEvent(c[1], args, argi);
					break;
				case EventData.SCR_TALK:
					// 複数あればどれか一つ
					form = SubForm.MakeTalkForm(c[1 + Random(c.Length - 1)], args);
					break;
				case EventData.SCR_NEWS:
					form = SubForm.MakeNews(c[1], args);
					break;
				case EventData.SCR_EVTMSG:
					form = SubForm.MakeEvent(eventMsgs_[c[1]], args);
					break;
				case EventData.SCR_DELAY: {
						// {5, 待ちフレーム, 時刻(省略可)} 残りの行を後で実行
						if (i + 1 >= script.Length) {
							return first;
						}
						DelayEvent de = MakeDelayEvent(script, i + 1, args, argi);
						de.wait_ = c[1];
						de.hour_ = c.Length > 2 ? c[2] : -1;
						delayEvents_.AddElement(de);
					}
					return first;
				case EventData.SCR_WAIT: {
						// {6, フレーム} それまでのフォームが閉じ、フレーム待ってから残りを実行
						if (i + 1 >= script.Length) {
							return first;
						}
						if (scriptForms_.elementCount == 0 || c.Length > 1 && c[1] > 0) {
							scriptForms_.AddElement(SubForm.MakeWait(c.Length > 1 ? c[1] : 1));
						}
						SubForm last = (SubForm)scriptForms_.elementData[scriptForms_.elementCount - 1];
						SetFirst(ref first, last);
						last.delayEvent_ = MakeDelayEvent(script, i + 1, args, argi);
					}
					return first;
				case EventData.SCR_FLAG_ON:
					On(c[1]);
					break;
				case EventData.SCR_FLAG_OFF:
					Off(c[1]);
					break;
				case EventData.SCR_ITEM: {
						// {9, アイテム, 個数(省略時1)}
						ItemData item = itemData_[c[1]];
						item.stock_ += c.Length > 2 ? c[2] : 1;
						if (item.state_ == 0) {
							item.Find(!message);
						}
						if (message) {
							AddPopupMessage(0, MyFormBase.LT("『<co=0,0,200><0></co>』を入手", item.name_));
						}
					}
					break;
				case EventData.SCR_CHARACTER:
					// {10, キャラ, 状態(省略時1:登場)}
					characters_[c[1]].ChangeState(c.Length > 2 ? c[2] : 1);
					break;
				case EventData.SCR_BUILD: {
						// {11, チップモデル, 個数(省略時1)}
						ChipModel model = chipModels_[c[1]];
						model.haveNum_ += c.Length > 2 ? c[2] : 1;
						if (model.state_ != ChipModel.STATE_FINDED) {
							model.ChangeState(ChipModel.STATE_FINDED);
						}
						if (message) {
							AddPopupMessage(0, MyFormBase.LT("『<co=0,0,200><0></co>』を入手", model.name_));
						}
					}
					break;
				case EventData.SCR_RUN:
					// 指定イベントの実行スクリプトを子として実行（実行済みにはしない）
					SetFirst(ref first, ExecuteScript(eventData_[c[1]].execsScript_, message, args, argi, 0));
					break;
				case EventData.SCR_POINT:
					save_.ints[SAVE_POINT] += c[1];
					break;
				case EventData.SCR_CAPTURE:
					frmGame_.StartCapture(territoryData_[c[1]]);
					break;
				case EventData.SCR_VILLAGER:
					frmGame_.AppearNewVillager(characters_[c[1]]);
					break;
				case EventData.SCR_RESEARCH:
					if (itemData_[c[1]].state_ == 0) {
						itemData_[c[1]].Find(!message);
					}
					break;
				case EventData.SCR_CORPS:
					// 兵種の解禁と新着表示
					save_.ints[28 + c[1]] = 1;
					save_.ints[42 + c[1]] = 1;
					break;
				case EventData.SCR_TERRITORY_TICKET: {
						int num = c.Length > 1 ? c[1] : 1;
						save_.ints[33] += num;
						if (message) {
							AddPopupMessage(0, MyFormBase.LT("土地の権利書を<co=0,0,200><0>枚</co>入手", JString.ValueOf(num)));
						}
					}
					break;
				case EventData.SCR_LEADERSHIP:
					save_.ints[34] += c[1];
					break;
				case EventData.SCR_TECK:
					technology_[c[1]] = ClampMax(technology_[c[1]] + (c.Length > 2 ? c[2] : 1), technologyMax_[c[1]]);
					break;
				case EventData.SCR_LORD:
					// {21, 領主, 状態(省略時1:発見)}
					lordData_[c[1]].ChangeState(c.Length > 2 ? c[2] : LordData.STATE_FINDED);
					UpdateWorldMapLord();
					break;
				case EventData.SCR_SALE:
					// {22, アイテム, 数} 商人が売る数
					itemData_[c[1]].saleNum_ += c[2];
					break;
				case EventData.SCR_SOLDIERUP:
					// {23, 兵種, 増加量}
					lordGeneral_.soldierAddition_[c[1]] += c[2];
					break;
				case EventData.SCR_LORD_EVENT:
					lordEvents_.AddElement(new JInteger(c[1]));
					break;
				case EventData.SCR_SPECIAL_TALK:
					form = MakeSpecialTalk(script, c, args);
					break;
				case EventData.SCR_SPECIAL:
					// 0: 合戦演習場の出現
					if (lordImperial_ != null && lordImperial_.state_ == LordData.STATE_UNFINDED) {
						int[] pos = lordImperial_.GetAppearPosition();
						lordImperial_.position_ = ArrayCopy(pos);
						lordImperial_.ChangeState(LordData.STATE_FINDED);
						UpdateWorldMapLord();
					}
					break;
				}
				if (form != null) {
					scriptForms_.AddElement(form);
					SetFirst(ref first, form);
				}
			}
			return first;
		}

		private static void SetFirst(ref SubForm first, SubForm form)
		{
			if (first == null) {
				first = form;
			}
		}

		private DelayEvent MakeDelayEvent(int[][] script, int line, string args, int[] argi)
		{
			DelayEvent de = new DelayEvent();
			de.delayId_ = GetDelayScriptId(script);
			de.line_ = line;
			de.args_ = args;
			de.argi_ = argi;
			de.rideChara_ = save_.ints[13];
			de.hour_ = -1;
			return de;
		}

		// 領主・キャラの専用会話 {25} か {25, 領主, 番号(0:実行 1:勝利 2:敗北)}
		private SubForm MakeSpecialTalk(int[][] script, int[] c, string args)
		{
			if (c.Length > 2) {
				return MakeLordTalk(lordData_[c[1]], c[2], args);
			}
			for (int i = 0; i < lordData_.Length; i++) {
				LordData lord = lordData_[i];
				if (script == lord.GetExecScript() || script == lord.execsScript_) {
					return MakeLordTalk(lord, 0, args);
				}
				if (script == lord.GetWinScript() || script == lord.winScript_) {
					return MakeLordTalk(lord, 1, args);
				}
				if (script == lord.loseScript_) {
					return MakeLordTalk(lord, 2, args);
				}
			}
			for (int i = 0; i < characters_.Length; i++) {
				Character chara = characters_[i];
				if (script == chara.employScript_ && chara.specialEmployTalkText_ != null) {
					return SubForm.MakeTalkForm(chara.id_, chara.specialEmployTalkType_, chara.specialEmployTalkText_, args);
				}
				if (script == chara.comeScript_ && chara.specialComeTalkText_ != null) {
					return SubForm.MakeTalkForm(chara.id_, chara.specialComeTalkType_, chara.specialComeTalkText_, args);
				}
			}
			return null;
		}

		private SubForm MakeLordTalk(LordData lord, int index, string args)
		{
			if (lord.specialTalkText_[index] == null) {
				return null;
			}
			return SubForm.MakeTalkForm(lord.specialTalkChara_[index], lord.specialTalkType_[index], lord.specialTalkText_[index], args);
		}

		//--------------------------------------------------------------------
		// ニューゲーム（SubForm(35)の結果から）
		//--------------------------------------------------------------------
		// takeChara: 引き継いだ村人（-1:なし）。charaNameはその村人の名前
		public void NewGame(string villageName, string familyName, string charaName, int takeChara)
		{
			save_ = new SaveData();
			save_.ints[0] = 1; // GameForm.Initで全ての確認用スクリプトを調べる
			save_.ints[1] = SAVE_VERSION;
			save_.ints[8] = FIRST_TIME;
			save_.ints[13] = -1;
			save_.ints[25] = -1;
			save_.ints[40] = 1;
			save_.lngs[0] = FIRST_MONEY;
			save_.strs[0] = villageName;
			save_.strs[1] = familyName;

			ResetGameState();
			NewGameData();
			// 引き継ぎ
			scriptLock_ = true;
			for (int i = 0; i < itemData_.Length; i++) {
				if (takeItems_[i] && itemData_[i].state_ != 3) {
					itemData_[i].ChangeState(3);
				}
			}
			for (int i = 0; i < chipModels_.Length; i++) {
				if (takeChips_[i] && chipModels_[i] != null) {
					chipModels_[i].state_ = ChipModel.STATE_FINDED;
				}
			}
			lordGeneral_.ChangeState(LordData.STATE_COMPLETE);
			scriptLock_ = false;

			map_ = new Map();
			map_.Init(masterMap_);
			InitWorldMap();
			UpdateWorldMapLord();

			// 最初の村人
			save_.ints[9] = map_.viewX_ + map_.viewW_ / 2;
			save_.ints[10] = map_.viewY_ + map_.viewH_ / 2;
			if (takeChara != -1) {
				characters_[takeChara].SetName(charaName);
			}
			for (int i = 0; i < characters_.Length; i++) {
				if (characters_[i].CheckVillage() || i == takeChara) {
					frmGame_.AppearNewVillager(characters_[i], true, false);
				}
			}
		}

		// ゲームの状態を空にする
		private void ResetGameState()
		{
			eventNum_ = new int[Max(eventData_.Length, EVENT_NUM_MIN)];
			technology_ = new int[TECKNAME.Length];
			checkScriptIndex_ = new int[CHECK_TIMING_NUM];
			checkScriptWait_ = 0;
			delayEvents_.RemoveAllElements();
			popupMessages_.RemoveAllElements();
			popupScriptBuffer_.RemoveAllElements();
			lordEvents_.RemoveAllElements();
			lordEventWait_ = 0;
			effect_.RemoveAllElements();
			fireworks_.RemoveAllElements();
			objects_.RemoveAllElements();
			for (int i = 0; i < humans_.Length; i++) {
				humans_[i].RemoveAllElements();
			}
			allHumans_.RemoveAllElements();
			for (int i = 0; i < recordReports_.Length; i++) {
				for (int j = 0; j < recordReports_[i].Length; j++) {
					for (int k = 0; k < recordReports_[i][j].Length; k++) {
						recordReports_[i][j][k] = 0;
					}
				}
			}
			warLord_ = -1;
			warResultLord_ = -1;
			warResult_ = -99;
			warMarchTime_ = 0;
			warMarchTimeMax_ = -1;
			warBattleForce_ = new int[0];
			if (map_ != null) {
				map_.Dispose();
			}
			map_ = null;
		}

		// 全データを開始状態に（ロードはこの上に読み込む）
		private void NewGameData()
		{
			scriptLock_ = true;
			for (int i = 0; i < skillData_.Length; i++) {
				skillData_[i].NewGame();
			}
			for (int i = 0; i < characters_.Length; i++) {
				characters_[i].NewGame();
			}
			for (int i = 0; i < chipModels_.Length; i++) {
				if (chipModels_[i] != null) {
					chipModels_[i].NewGame();
				}
			}
			for (int i = 0; i < itemData_.Length; i++) {
				itemData_[i].NewGame();
			}
			for (int i = 0; i < territoryData_.Length; i++) {
				if (territoryData_[i] != null) {
					territoryData_[i].NewGame();
				}
			}
			for (int i = 0; i < lordData_.Length; i++) {
				lordData_[i].NewGame();
			}
			scriptLock_ = false;
			popupMessages_.RemoveAllElements();
			popupScriptBuffer_.RemoveAllElements();
		}

		// 世界地図を元データから作る（領主の位置も広げた分ずれる）
		private void InitWorldMap()
		{
			int height = masterWorldMap_.Length;
			int width = masterWorldMap_[0].Length;
			worldMap_ = new int[height][][];
			worldMapMove_ = new bool[height][];
			worldMapLord_ = java.util.JTool.MakeArray<int[][]>(height, width);
			worldMapRoad_ = java.util.JTool.MakeArray<int[][]>(height, width);
			for (int yi = 0; yi < height; yi++) {
				worldMap_[yi] = new int[width][];
				worldMapMove_[yi] = new bool[width];
				for (int xi = 0; xi < width; xi++) {
					if (masterWorldMap_[yi][xi] != null) {
						worldMap_[yi][xi] = ArrayCopy(masterWorldMap_[yi][xi]);
					}
					worldMapMove_[yi][xi] = masterWorldMove_[yi][xi];
				}
			}
			ArrayInit(worldMapLord_, -1);
			ArrayInit(worldMapRoad_, -1);
			WorldMapViewUpdate();
			WorldMapExpand();
			WorldMapSeaUpdate();
		}

		// 領主の位置を世界地図に置き、道を引き直す
		private void UpdateWorldMapLord()
		{
			ArrayInit(worldMapLord_, -1);
			for (int i = 0; i < lordData_.Length; i++) {
				LordData lord = lordData_[i];
				if (lord.position_.Length < 2) {
					continue;
				}
				// 出現型はまだ出ていない時、倒すと消える種類は制覇後は置かない
				if (lord.state_ == LordData.STATE_UNFINDED && !lord.autoConnect_) {
					continue;
				}
				if (lord.state_ == LordData.STATE_COMPLETE && (lord.type_ == LordData.TYPE_ANIMAL || lord.type_ == LordData.TYPE_INDEPENDENT || lord.type_ == LordData.TYPE_TOKUGAWA)) {
					continue;
				}
				worldMapLord_[lord.position_[1]][lord.position_[0]] = lord.id_;
			}
			WorldMapRoadUpdate();
		}

		//--------------------------------------------------------------------
		// セーブ・ロード
		//--------------------------------------------------------------------
		public void SaveGame()
		{
			SaveGame(false);
		}

		// auto: 週ごとの自動セーブ
		public void SaveGame(bool auto)
		{
			saveLine_ = 0;
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			WriteSaveData(os, save_);
			WriteInts(os, eventNum_);
			WriteInts(os, technology_);
			saveLine_ = 1;
			for (int i = 0; i < chipModels_.Length; i++) {
				if (chipModels_[i] != null) {
					chipModels_[i].Serialize(os);
				}
			}
			for (int i = 0; i < itemData_.Length; i++) {
				itemData_[i].Serialize(os);
			}
			for (int i = 0; i < lordData_.Length; i++) {
				lordData_[i].Serialize(os);
			}
			for (int i = 0; i < territoryData_.Length; i++) {
				if (territoryData_[i] != null) {
					territoryData_[i].Serialize(os);
				}
			}
			for (int i = 0; i < skillData_.Length; i++) {
				skillData_[i].Serialize(os);
			}
			for (int i = 0; i < characters_.Length; i++) {
				characters_[i].Serialize(os);
			}
			saveLine_ = 2;
			map_.Serialize(os);
			saveLine_ = 3;
			SerializeHumans(os, allHumans_);
			saveLine_ = 4;
			StreamUtil.WriteInt(os, delayEvents_.elementCount);
			for (int i = 0; i < delayEvents_.elementCount; i++) {
				DelayEvent de = (DelayEvent)delayEvents_.elementData[i];
				StreamUtil.WriteInt(os, de.delayId_);
				StreamUtil.WriteInt(os, de.line_);
				StreamUtil.WriteInt(os, de.wait_);
				StreamUtil.WriteInt(os, de.hour_);
				StreamUtil.WriteInt(os, de.rideChara_);
				StreamUtil.WriteBoolean(os, de.args_ != null);
				if (de.args_ != null) {
					StreamUtil.WriteString(os, de.args_);
				}
				WriteInts(os, de.argi_);
			}
			int[] lordEvents = IntegerVectorToIntAry(lordEvents_);
			WriteInts(os, lordEvents);
			for (int i = 0; i < recordReports_.Length; i++) {
				for (int j = 0; j < recordReports_[i].Length; j++) {
					for (int k = 0; k < recordReports_[i][j].Length; k++) {
						WriteLong(os, recordReports_[i][j][k]);
					}
				}
			}
			saveLine_ = 5;
			RecordStore.WriteRecord(REC_SAVE, os.ToByteArray());
			os.Close();
			saveLine_ = 6;
			// 記録（最高得点など）も一緒に
			SaveSystem();
		}

		public void DeleteGame()
		{
			RecordStore.DeleteRecord(REC_SAVE);
		}

		// 続きから（セーブがなければfalse）
		public bool LoadGame()
		{
			byte[] data = RecordStore.ReadRecord(REC_SAVE);
			if (data == null) {
				return false;
			}
			ByteArrayInputStream var_is = new ByteArrayInputStream(data);
			try {
				save_ = ReadSaveData(var_is);
				ResetGameState();
				NewGameData();
				InitWorldMap();
				int[] ints = ReadInts(var_is);
				JSystem.Arraycopy(ints, 0, eventNum_, 0, Min(ints.Length, eventNum_.Length));
				ints = ReadInts(var_is);
				JSystem.Arraycopy(ints, 0, technology_, 0, Min(ints.Length, technology_.Length));
				for (int i = 0; i < chipModels_.Length; i++) {
					if (chipModels_[i] != null) {
						chipModels_[i].Deserialize(var_is);
					}
				}
				for (int i = 0; i < itemData_.Length; i++) {
					itemData_[i].Deserialize(var_is);
				}
				for (int i = 0; i < lordData_.Length; i++) {
					lordData_[i].Deserialize(var_is);
				}
				for (int i = 0; i < territoryData_.Length; i++) {
					if (territoryData_[i] != null) {
						territoryData_[i].Deserialize(var_is);
					}
				}
				for (int i = 0; i < skillData_.Length; i++) {
					skillData_[i].Deserialize(var_is);
				}
				for (int i = 0; i < characters_.Length; i++) {
					characters_[i].Deserialize(var_is);
				}

				// 里：マップの大きさは元データから
				map_ = new Map();
				map_.LoadMap(masterMap_);
				map_.Deserialize(var_is);
				FastVector humans = DeserializeHumans(var_is);
				if (humans != null) {
					for (int i = 0; i < humans.elementCount; i++) {
						Human human = (Human)humans.elementData[i];
						allHumans_.AddElement(human);
						humans_[human.type_].AddElement(human);
					}
				}
				map_.DeserializeFinal();
				for (int i = 0; i < allHumans_.elementCount; i++) {
					((Human)allHumans_.elementData[i]).DeserializeFinal();
				}

				int num = StreamUtil.ReadInt(var_is);
				for (int i = 0; i < num; i++) {
					DelayEvent de = new DelayEvent();
					de.delayId_ = StreamUtil.ReadInt(var_is);
					de.line_ = StreamUtil.ReadInt(var_is);
					de.wait_ = StreamUtil.ReadInt(var_is);
					de.hour_ = StreamUtil.ReadInt(var_is);
					de.rideChara_ = StreamUtil.ReadInt(var_is);
					if (StreamUtil.ReadBoolean(var_is)) {
						de.args_ = StreamUtil.ReadString(var_is);
					}
					de.argi_ = ReadInts(var_is);
					delayEvents_.AddElement(de);
				}
				ints = ReadInts(var_is);
				for (int i = 0; i < ints.Length; i++) {
					lordEvents_.AddElement(new JInteger(ints[i]));
				}
				for (int i = 0; i < recordReports_.Length; i++) {
					for (int j = 0; j < recordReports_[i].Length; j++) {
						for (int k = 0; k < recordReports_[i][j].Length; k++) {
							recordReports_[i][j][k] = ReadLong(var_is);
						}
					}
				}
			} finally {
				var_is.Close();
			}
			UpdateWorldMapLord();
			return true;
		}

		// 設定・ハイスコアなど
		public void SaveSystem()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			WriteSaveData(os, sysSave_);
			RecordStore.WriteRecord(REC_SYSTEM, os.ToByteArray());
			os.Close();
		}

		private void LoadSystem()
		{
			byte[] data = RecordStore.ReadRecord(REC_SYSTEM);
			if (data == null) {
				return;
			}
			ByteArrayInputStream var_is = new ByteArrayInputStream(data);
			sysSave_ = ReadSaveData(var_is);
			var_is.Close();
			// 音量を戻す
			Main.SetJingle(null);
			SoundPlayer.GetInstance().SetVolume(1, sysSave_.ints[4] * (255 / 5));
		}

		// 次のゲームへの引き継ぎ
		public void SaveTakeData()
		{
			RecordStore.WriteRecord(REC_TAKE_ITEMS, BooleanToByteArray(takeItems_));
			RecordStore.WriteRecord(REC_TAKE_CHIPS, BooleanToByteArray(takeChips_));
			RecordStore.WriteRecord(REC_TAKE_CHARAS, BooleanToByteArray(takeCharas_));
		}

		private void LoadTakeData()
		{
			takeItems_ = LoadBooleans(REC_TAKE_ITEMS, itemData_.Length);
			takeChips_ = LoadBooleans(REC_TAKE_CHIPS, chipModels_.Length);
			takeCharas_ = LoadBooleans(REC_TAKE_CHARAS, characters_.Length);
		}

		private bool[] LoadBooleans(string name, int size)
		{
			byte[] data = RecordStore.ReadRecord(name);
			if (data == null) {
				return new bool[size];
			}
			return SbyteArrayToBoolean(data, size);
		}

		private static void WriteSaveData(OutputStream os, SaveData save)
		{
			WriteInts(os, save.ints);
			StreamUtil.WriteInt(os, save.lngs.Length);
			for (int i = 0; i < save.lngs.Length; i++) {
				WriteLong(os, save.lngs[i]);
			}
			StreamUtil.WriteInt(os, save.strs.Length);
			for (int i = 0; i < save.strs.Length; i++) {
				StreamUtil.WriteString(os, save.strs[i] != null ? save.strs[i] : string.Empty);
			}
		}

		private static SaveData ReadSaveData(InputStream var_is)
		{
			SaveData save = new SaveData();
			int[] ints = ReadInts(var_is);
			JSystem.Arraycopy(ints, 0, save.ints, 0, Min(ints.Length, save.ints.Length));
			int num = StreamUtil.ReadInt(var_is);
			for (int i = 0; i < num; i++) {
				long v = ReadLong(var_is);
				if (i < save.lngs.Length) {
					save.lngs[i] = v;
				}
			}
			num = StreamUtil.ReadInt(var_is);
			for (int i = 0; i < num; i++) {
				string s = StreamUtil.ReadString(var_is);
				if (i < save.strs.Length) {
					save.strs[i] = s;
				}
			}
			return save;
		}

		private static void WriteInts(OutputStream os, int[] ints)
		{
			if (ints == null) {
				StreamUtil.WriteInt(os, -1);
				return;
			}
			StreamUtil.WriteInt(os, ints.Length);
			for (int i = 0; i < ints.Length; i++) {
				StreamUtil.WriteInt(os, ints[i]);
			}
		}

		private static int[] ReadInts(InputStream var_is)
		{
			int num = StreamUtil.ReadInt(var_is);
			if (num == -1) {
				return null;
			}
			int[] ints = new int[num];
			for (int i = 0; i < num; i++) {
				ints[i] = StreamUtil.ReadInt(var_is);
			}
			return ints;
		}

		private static void WriteLong(OutputStream os, long v)
		{
			StreamUtil.WriteInt(os, (int)(v >> 32));
			StreamUtil.WriteInt(os, (int)v);
		}

		private static long ReadLong(InputStream var_is)
		{
			long hi = StreamUtil.ReadInt(var_is);
			long lo = StreamUtil.ReadInt(var_is) & 0xffffffffL;
			return (hi << 32) | lo;
		}
	}
}
