// Stand-in for Unity's UnityEngine.Application (only the frame-rate setting the game writes).
namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate = -1;
	}
}
