// Stand-in for the framework's touch effect (the mark shown on a tapped control): keeps its speed, draws nothing.
namespace surface
{
	public class TouchEffect
	{
		public float vx_;
	}
}
