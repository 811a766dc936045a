// Stand-in for the native app plug-in (platform init / finish): does nothing.
namespace native
{
	public static class AppPlugin
	{
		public static void Init(object language, bool print, string publicKey)
		{
		}

		public static void Finish()
		{
		}
	}
}
