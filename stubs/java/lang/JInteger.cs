// Stand-in for the J2ME runtime shim's java.lang.Integer (boxed int, parseInt).
namespace java.lang
{
	public class JInteger
	{
		public JInteger(int value)
		{
			this.value_ = value;
		}

		public int IntValue()
		{
			return this.value_;
		}

		public static int ParseInt(string s)
		{
			return int.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
		}

		protected int value_;
	}
}
