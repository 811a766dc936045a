// Stand-in for the in-house framework's touch event (bririlin.unity.util.TouchEvent): what happened
// (type), on which component, where, the drag delta and the pinch amount.
namespace bririlin.unity.util
{
	public class TouchEvent
	{
		public int type;
		public TouchComponent component;
		public int x;
		public int y;
		public int dx;
		public int dy;
		public int pinch;
	}
}
