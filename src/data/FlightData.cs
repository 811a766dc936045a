/*
 * Holds one projectile master row parsed from tab-separated columns, with the row number as id_;
 * CheckExplosion classifies it by type_.
 */
using java.lang;
using main;

namespace data {
	/// <summary>矢や銃弾のデータ</summary>
	public class FlightData : BaseData {
		public const int TYPE_ARROW = 0;
		public const int TYPE_SYURIKEN = 1;
		public const int TYPE_BULLET = 2;
		public const int TYPE_MISSILE = 3;
		public const int TYPE_BOMB = 4;
		public const int TYPE_BALL = 5;

		public const int FLAG_BULLET = 1;
		// まっすぐ飛ぶ（弾丸）
		public const int S_ANGULAR = FLAG_BULLET;

		public int type_;

		public int sebR_;

		public int sebL_;

		public int image_;

		public int speed_;

		public FlightData() {}

		public FlightData(int no, string src) {
			id_ = no;
			Load(src);
		}

		public void Load(string src) {
			string[] row = bririlin.unity.util.StringUtil.Split(src, "\t");
			int i = 0;
			// The first column is a name and is skipped, so type_ comes from the second column.
			i++; // 名称
			type_ = JInteger.ParseInt(row[i++]);
			sebR_ = JInteger.ParseInt(row[i++]); // 右向きのseb番号
			sebL_ = JInteger.ParseInt(row[i++]); // 左向きのseb番号
			image_ = JInteger.ParseInt(row[i++]); // 弾の絵
			speed_ = JInteger.ParseInt(row[i++]);
			flag_ = JInteger.ParseInt(row[i++]);
		}

		/// <summary>爆発的に消滅するなら true、草にめり込んで停止するなら false</summary>
		public bool CheckExplosion() {
			// Only the missile and bomb types explode; arrows, shuriken, bullets and balls return
			// false.
			return type_ == TYPE_MISSILE || type_ == TYPE_BOMB;
		}
	}
}
