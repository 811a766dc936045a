using System.Collections;
using bririlin.unity.io;
using bririlin.unity.util;

namespace data
{
	/// <summary> 起動時に読み込む付属データ（禁止語） </summary>
	public class StreamingData
	{
		private static StreamingData instance_;

		/** 禁止語（無ければ空） */
		public string[] banWords_ = new string[0];

		public static StreamingData GetInstance ()
		{
			if (instance_ == null)
				instance_ = new StreamingData ();
			return instance_;
		}

		/** 禁止語の一覧 banword.txt（1行1語）があれば読み込む */
		public IEnumerator LoadBanWordData ()
		{
			byte[] data = RecordStore.ReadData ("banword.txt");
			if (data != null)
				banWords_ = StringUtil.Split (System.Text.Encoding.UTF8.GetString (data).Replace ("\r", ""), "\n", true, true, false);
			yield break;
		}
	}
}
