// Stand-in for the J2ME runtime shim's java.lang.String constructors and String.valueOf.
namespace java.lang
{
	public static class JString
	{
		// new String(byte[]): the game's text files are UTF-8
		public static string New(byte[] bytes)
		{
			return System.Text.Encoding.UTF8.GetString(bytes);
		}

		public static string ValueOf(int i)
		{
			return i.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string ValueOf(long l)
		{
			return l.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
