// Stand-in for the in-house framework's bit helpers (bririlin.unity.util.BitUtil): flag masks, and
// two values packed into one (two bytes into 16 bits, two shorts into 32 bits).
namespace bririlin.unity.util
{
	public static class BitUtil
	{
		public static bool Check(int value, int mask)
		{
			return (value & mask) != 0;
		}

		public static int On(int value, int mask)
		{
			return value | mask;
		}

		public static int Off(int value, int mask)
		{
			return value & ~mask;
		}

		// hi in bits 8-15, lo in bits 0-7
		public static int Join(sbyte hi, sbyte lo)
		{
			return ((hi & 0xff) << 8) | (lo & 0xff);
		}

		public static sbyte[] Split(short value)
		{
			return new sbyte[] { (sbyte)(value >> 8), (sbyte)value };
		}

		// hi in bits 16-31, lo in bits 0-15
		public static int Join(short hi, short lo)
		{
			return (hi << 16) | (lo & 0xffff);
		}

		public static short[] Split(int value)
		{
			return new short[] { (short)(value >> 16), (short)value };
		}
	}
}
