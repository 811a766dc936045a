// Stand-in for the framework's clock (bririlin.unity.ui.ClockTime): the system time in milliseconds.
namespace bririlin.unity.ui
{
	public static class ClockTime
	{
		public static long GetTime()
		{
			return System.DateTimeOffset.Now.ToUnixTimeMilliseconds();
		}
	}
}
