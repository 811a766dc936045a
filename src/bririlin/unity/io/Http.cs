namespace bririlin.unity.io
{
	/// <summary>通信の共通情報. 最後に失敗した通信のエラー文</summary>
	public static class Http
	{
		private static string errorText_;

		/// <summary>最後の通信エラーの文(無ければnull)</summary>
		public static string GetErrorText()
		{
			return errorText_;
		}

		public static void SetErrorText(string text)
		{
			errorText_ = text;
		}
	}
}
