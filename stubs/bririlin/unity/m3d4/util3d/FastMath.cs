// Stand-in for the in-house framework's fast maths (bririlin.unity.m3d4.util3d.FastMath): float
// helpers; angles in degrees.
namespace bririlin.unity.m3d4.util3d
{
	public static class FastMath
	{
		public static float Sqrt(float v)
		{
			return System.MathF.Sqrt(v);
		}

		public static float Abs(float v)
		{
			return System.MathF.Abs(v);
		}

		public static float Sin(float degree)
		{
			return System.MathF.Sin(degree * System.MathF.PI / 180f);
		}

		public static float Cos(float degree)
		{
			return System.MathF.Cos(degree * System.MathF.PI / 180f);
		}

		// the float's bits as an int (negative for a negative value)
		public static int FloatToInnerInt(float v)
		{
			return System.BitConverter.SingleToInt32Bits(v);
		}
	}
}
