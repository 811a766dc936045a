// Stand-in for Unity's UnityEngine.QualitySettings (only the v-sync setting the game writes).
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}
}
