namespace main
{
	/// <summary>
	/// セーブデータ（ゲーム・システム共通の入れ物）
	/// </summary>
	public class SaveData
	{
		// ints[35 + アイテムID] まで使われるので余裕を持たせる
		public const int INTS_NUM = 512;
		public const int LNGS_NUM = 8;
		public const int STRS_NUM = 16;

		public int[] ints;
		public long[] lngs;
		public string[] strs;

		public SaveData()
		{
			ints = new int[INTS_NUM];
			lngs = new long[LNGS_NUM];
			strs = new string[STRS_NUM];
			for (int i = 0; i < strs.Length; i++) {
				strs[i] = string.Empty;
			}
		}
	}
}
