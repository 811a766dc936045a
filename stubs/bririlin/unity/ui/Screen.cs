// Stand-in for the framework's screen class (bririlin.unity.ui.Screen), named only by a using alias.
namespace bririlin.unity.ui
{
	public class Screen
	{
	}
}
