// Stand-in for the TalkingData analytics SDK (bririlin.unity.ui.TalkingDataGA): does nothing.
namespace bririlin.unity.ui
{
	public static class TalkingDataGA
	{
		public static void DoSDKCallQuit()
		{
		}
	}
}
