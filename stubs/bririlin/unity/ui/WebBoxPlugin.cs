// Stand-in for the native web-view plug-in (bririlin.unity.ui.WebBoxPlugin): there is no web view,
// so Create fails.
namespace bririlin.unity.ui
{
	public static class WebBoxPlugin
	{
		public static bool Create() { return false; }
		public static void Dispose() { }
		public static void LoadUrl(string url) { }
		public static void SetViewRect(int x, int y, int width, int height) { }
		public static void SetVisible(bool visible) { }
		public static bool Visible() { return false; }
	}
}
