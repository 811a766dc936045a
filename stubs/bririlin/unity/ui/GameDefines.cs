// Stand-in for the framework's build-time defines (bririlin.unity.ui.GameDefines): no ads, no SDK
// quit hook, and the site the game links to.
namespace bririlin.unity.ui
{
	public static class GameDefines
	{
		public static bool ADMOB_ENABLE = false;
		public static bool B_NeedCallSDKQuit = false;
		public static string URL_SITE = "http://www.gamesite.example/android/";
	}
}
