// Stand-in for the in-house framework's touch area (bririlin.unity.util.TouchComponent): the id and
// value the form gave the area, and where it was painted.
namespace bririlin.unity.util
{
	public class TouchComponent
	{
		public int id;
		public int value;
		public int paintX;
		public int paintY;
	}
}
