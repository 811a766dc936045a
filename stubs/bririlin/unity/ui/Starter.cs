// Stand-in for the framework's Unity start-up helper (bririlin.unity.ui.Starter): no global script
// object is needed outside Unity.
namespace bririlin.unity.ui
{
	public static class Starter
	{
		public static void CreateGlobalScript()
		{
		}
	}
}
