/*
 * Holds one equipment-image master row: the constructor stores the row number as id_, and Load
 * parses tab-separated columns in a fixed order into image, offset, depth and flag fields.
 */
using java.lang;
using main;

namespace data {
	/// <summary>マスタデータを保持するクラス</summary>
	public class EquipImageData : BaseData {
		/// <summary>頭装備</summary>
		public const int FLAG_HEADGEAR = 1;

		public string tag_;

		public int resource_;

		public int image_;

		public int chimpanOffset_;

		public bool replace_;

		public int depthBase_;

		public int depthOffset_;

		public EquipImageData() {
		}

		public EquipImageData(int no, string src) {
			id_ = no;

			Load(src);
		}

		/// <summary>CSVから読み込む</summary>
		public void Load(string src) {
			string[] row = bririlin.unity.util.StringUtil.Split(src, "\t");
			int i = 0;
			// ブキ名
			tag_ = row[i++];
			// 画像リソース
			resource_ = JInteger.ParseInt(row[i++]);
			// 画像番号
			image_ = JInteger.ParseInt(row[i++]);
			// チンパンタイプオフセットY
			chimpanOffset_ = JInteger.ParseInt(row[i++]);
			// 差し替え可能か
			replace_ = JInteger.ParseInt(row[i++]) == 1;
			// 基本深度ずらし
			depthBase_ = JInteger.ParseInt(row[i++]);
			// 深度ずらし
			depthOffset_ = JInteger.ParseInt(row[i++]);
			// フラグ
			flag_ = JInteger.ParseInt(row[i++]);
		}
	}
}
