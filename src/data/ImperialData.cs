/*
 * Holds one quest record parsed from a tab-separated row, with its id supplied by the constructor
 * rather than read from the row. Columns are read in a fixed order: level, bonus item and count,
 * joining characters, battle and win scripts in EventData.ReadScript format, and finally the flag.
 */
using java.lang;

using bririlin.unity.util;

using main;

namespace data {
	/// <summary>公爵が実行するクエストを保持するクラス</summary>
	public class ImperialData : BaseData {
		/// <summary>ソート用</summary>
		public int level_;

		public int bonusItem_;

		public int bonusItemNum_;

		/// <summary>クエストに参加するキャラクター</summary>
		public int[][] joinCharacters_;

		public int[][] battleScript_;

		public int[][] winScript_;

		public ImperialData() {}

		public ImperialData(int no, string src) {
			id_ = no;
			Load(src);
		}

		/// <summary>CSVから読み込む</summary>
		public void Load(string src) {
			string[] row = StringUtil.Split(src, "\t");
			int i = 0;
			level_ = JInteger.ParseInt(row[i++]);
			bonusItem_ = JInteger.ParseInt(row[i++]);
			bonusItemNum_ = JInteger.ParseInt(row[i++]);
			joinCharacters_ = AppData.GetInt2Array(row[i++]);
			battleScript_ = EventData.ReadScript(row[i++]);
			winScript_ = EventData.ReadScript(row[i++]);
			flag_ = JInteger.ParseInt(row[i++]);
		}
	}
}
