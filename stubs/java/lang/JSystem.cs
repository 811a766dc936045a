// Stand-in for the J2ME runtime shim's java.lang.System.
namespace java.lang
{
	public static class JSystem
	{
		public static void Arraycopy(object src, int srcPos, object dest, int destPos, int length)
		{
			System.Array.Copy((System.Array) src, srcPos, (System.Array) dest, destPos, length);
		}

		public static long CurrentTimeMillis()
		{
			return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}
}
