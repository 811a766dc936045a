// Stand-in for the native licence plug-in (bririlin.unity.ui.BririlinPlugin): there is no licence
// server, so the check always refuses (status 1: not licensed).
namespace bririlin.unity.ui
{
	public static class BririlinPlugin
	{
		public static int LicenseCheck()
		{
			return 1;
		}
	}
}
