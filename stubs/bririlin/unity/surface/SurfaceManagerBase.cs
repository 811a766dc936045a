// Stand-in for the framework's surface manager: the console has no screen to rotate.
namespace bririlin.unity.surface
{
	public class SurfaceManagerBase
	{
		public void CheckScreenRotation()
		{
		}
	}
}
