/*
 * Holds one event loaded from a tab-separated row: its id, type, timing and two integer scripts,
 * one for conditions and one for actions. ReadScript turns '&'- and ','-delimited text into jagged
 * int arrays, and CheckScript scans those arrays by each command's first number. Conditions are
 * evaluated through the inherited apdat_ object, and CheckTerm calls Find when they pass, so a
 * successful check also executes the event. Search finds an event by id in an array, and
 * LoadStringTable fills a static text table shared by all instances.
 */
using java.lang;

using bririlin.unity.util;

using main;

namespace data {
	/// <summary>イベントを保持するクラス</summary>
	public class EventData : BaseData {
		public const int TYPE_SYSTEM = 0;

		/// <summary>終了</summary>
		public const int TERM_NG = 0;

		/// <summary>所持金が超過しています</summary>
		public const int TERM_MONEY = 1;

		/// <summary>イベントが発見済み</summary>
		public const int TERM_EVENT = 2;

		/// <summary>年初です</summary>
		public const int TERM_YEAR = 3;

		/// <summary>月初です</summary>
		public const int TERM_MONTH = 4;

		/// <summary>週初です</summary>
		public const int TERM_WEEK = 5;

		/// <summary>仲間を設定フラグで条件チェック</summary>
		public const int TERM_FIND_CHARACTER = 6;

		/// <summary>施設が最大個数に収まっているか</summary>
		public const int TERM_BUILD = 7;

		public const int TERM_LORD = 8;

		/// <summary>難易度がイベント番号で指定された範囲の間です</summary>
		public const int TERM_MISSION = 9;

		/// <summary>評価ポイントの範囲をスクリプトでチェック</summary>
		public const int TERM_POINT = 10;

		public const int TERM_CONQUEST = 11;

		public const int TERM_GOODS_MAKES = 12;

		public const int TERM_GOODS_SALES = 13;

		public const int TERM_TECK = 14;

		public const int TERM_ITEM = 15;

		public const int TERM_CORPS = 16;

		public const int TERM_FREELORD = 17;

		public const int TERM_SPECIAL = 18;

		public const int SCR_MONEY = 0;

		public const int SCR_EVENT = 1;

		/// <summary>会話の発生 （ランダム会話を発生させ会話中か）</summary>
		public const int SCR_TALK = 2;

		public const int SCR_NEWS = 3;

		/// <summary>イベントの進行に応じて出てくるメッセージ</summary>
		public const int SCR_EVTMSG = 4;

		/// <summary>条件が満たされた後、指定の時間後に実行する</summary>
		public const int SCR_DELAY = 5;

		public const int SCR_WAIT = 6;

		public const int SCR_FLAG_ON = 7;

		public const int SCR_FLAG_OFF = 8;

		public const int SCR_ITEM = 9;

		public const int SCR_CHARACTER = 10;

		public const int SCR_BUILD = 11;

		/// <summary>指定スクリプトを子スクリプトとして実行する</summary>
		public const int SCR_RUN = 12;

		public const int SCR_POINT = 13;

		public const int SCR_CAPTURE = 14;

		public const int SCR_VILLAGER = 15;

		public const int SCR_RESEARCH = 16;

		public const int SCR_CORPS = 17;

		public const int SCR_TERRITORY_TICKET = 18;

		public const int SCR_LEADERSHIP = 19;

		public const int SCR_TECK = 20;

		public const int SCR_LORD = 21;

		public const int SCR_SALE = 22;

		public const int SCR_SOLDIERUP = 23;

		public const int SCR_LORD_EVENT = 24;

		public const int SCR_SPECIAL_TALK = 25;

		public const int SCR_SPECIAL = 26;

		public int type_;

		public int timing_;

		/// <summary>
		/// One inner array per command, with the command code as its first element, which is what
		/// CheckScript compares.
		/// </summary>
		public int[][] termsScript_;

		public int[][] execsScript_;

		/// <summary>
		/// Static, so every EventData shares one table, and each LoadStringTable call replaces it.
		/// </summary>
		public static string[] stringTable_;

		public EventData() {}

		public EventData(string src) {
			Load(src);
		}

		/// <summary>
		/// Columns are read by position: id, a name column that is skipped, type, timing, condition
		/// script, action script. A change to the column order shifts every field after it.
		/// </summary>
		public void Load(string src) {
			string[] row = StringUtil.Split(src, "\t");
			int i = 0;
			id_ = JInteger.ParseInt(row[i++]);
			i++; // 名称
			type_ = JInteger.ParseInt(row[i++]);
			timing_ = JInteger.ParseInt(row[i++]);
			termsScript_ = ReadScript(row[i++]);
			execsScript_ = ReadScript(row[i++]);
		}

		/// <summary>
		/// Null or empty text gives an empty outer array, so callers can loop over the result
		/// without a null check. Commands split on '&amp;' and their numbers on ','; for example
		/// "5,10&amp;7,3" gives {{5,10},{7,3}}.
		/// </summary>
		public static int[][] ReadScript(string source) {
			if (source == null || StringEx.Length(source) == 0) {
				return new int[0][];
			}
			string[] strs = StringUtil.Split(source, "&");
			int[][] ary = new int[strs.Length][];
			for (int i = 0; i < strs.Length; i++) {
				string[] c = StringUtil.Split(strs[i], ",");
				ary[i] = new int[c.Length];
				for (int j = 0; j < c.Length; j++) {
					ary[i][j] = JInteger.ParseInt(c[j]);
				}
			}
			return ary;
		}

		/// <summary>
		/// Returns true as soon as any command's first number equals scrId, and false for an empty
		/// script.
		/// </summary>
		public static bool CheckScript(int[][] script, int scrId) {
			for (int i = 0; i < script.Length; i++) {
				if (script[i][0] == scrId) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Linear scan that returns the index of the first event with a matching id, or -1 when
		/// none matches.
		/// </summary>
		public static int Search(EventData[] events, int id) {
			for (int i = 0; i < events.Length; i++) {
				if (events[i].id_ == id) {
					return i;
				}
			}
			return -1;
		}

		public static void LoadStringTable(string src) {
			stringTable_ = StringUtil.Split(src, "\n");
		}

		public override int GetTiming() {
			return timing_;
		}

		/// <summary>
		/// Testing the conditions is not side-effect free: when they pass, Find executes the event
		/// at once, so this method cannot be used just to check conditions.
		/// </summary>
		public override bool CheckTerm() {
			bool term = apdat_.CheckTermScript(termsScript_);
			if (term) {
				Find();
			}
			return term;
		}

		/// <summary>
		/// True while apdat_ does not report this event id as already handled.
		/// </summary>
		public override bool CheckNotFind() {
			return !apdat_.CheckAlreadyEvent(id_);
		}

		/// <summary>running側でも使いたい、条件チェックと発見が一緒になっていて困っていた</summary>
		public void Find() {
			apdat_.ExecEvent(id_);
		}
	}
}
