// Stand-in for the in-house framework's list of objects (bririlin.unity.util.FastVector), a
// java.util.Vector whose array and count are public fields (the code indexes elementData directly).
namespace bririlin.unity.util
{
	public class FastVector : FastVector<object>
	{
	}
}
