// Stand-in for the in-house framework's bririlin.common.util.Math: GameForm.Update.cs names it in a
// `using Math = ...` alias and calls nothing on it (its Math calls go to bririlin.unity.math.BririlinMath).
namespace bririlin.common.util
{
	public static class Math
	{
	}
}
