// Stand-in for the J2ME runtime shim's java.lang.Math.
namespace java.lang
{
	public static class JMath
	{
		public static int Abs(int a)
		{
			return a < 0 ? -a : a;
		}

		public static long Abs(long a)
		{
			return a < 0 ? -a : a;
		}

		public static float Abs(float a)
		{
			return System.Math.Abs(a);
		}

		public static double Abs(double a)
		{
			return System.Math.Abs(a);
		}
	}
}
