// Stand-in for the framework's 2D transform (bririlin.unity.ui.Matrix); the renderer stand-in ignores it.
namespace bririlin.unity.ui
{
	public class Matrix
	{
		public static Matrix ScaleTemporary(float scaleX, float scaleY, float x, float y)
		{
			return new Matrix();
		}
	}
}
