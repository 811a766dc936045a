// Stand-in for the in-house framework's boxed long (bririlin.unity.util.JLong, like java.lang.Long).
namespace bririlin.unity.util
{
	public class JLong
	{
		private long value_;

		public JLong(long value)
		{
			value_ = value;
		}

		public long LongValue()
		{
			return value_;
		}
	}
}
