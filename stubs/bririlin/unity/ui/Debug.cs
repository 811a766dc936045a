// Stand-in for the engine's debug log as the framework exposes it (bririlin.unity.ui.Debug): quiet.
namespace bririlin.unity.ui
{
	public static class Debug
	{
		public static void LogWarning(string message)
		{
		}
	}
}
