// Stand-in for the J2ME runtime shim's raw java.util.Vector: a Vector of objects, so that
// the game's casts `(Vector<object>)vector` hold.
namespace java.util
{
	public class Vector : Vector<object>
	{
		public Vector()
		{
		}

		public Vector(int initialCapacity) : base(initialCapacity)
		{
		}
	}
}
