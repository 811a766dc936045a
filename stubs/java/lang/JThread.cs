// Stand-in for the J2ME runtime shim's java.lang.Thread (static sleep).
namespace java.lang
{
	public static class JThread
	{
		public static void Sleep(int millis)
		{
			System.Threading.Thread.Sleep(millis);
		}
	}
}
