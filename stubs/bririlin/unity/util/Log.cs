// Stand-in for the in-house framework's log (bririlin.unity.util.Log): writes to standard error,
// so standard output stays the host's.
namespace bririlin.unity.util
{
	public static class Log
	{
		public static void Info(string message)
		{
			System.Console.Error.WriteLine(message);
		}

		public static void Info(System.Exception e)
		{
			System.Console.Error.WriteLine(e);
		}

		public static void Info(string message, object arg)
		{
			System.Console.Error.WriteLine(arg == null ? message : message + " " + arg);
		}

		public static void Error(string message)
		{
			System.Console.Error.WriteLine("ERROR " + message);
		}
	}
}
