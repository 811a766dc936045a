// Stand-in for the storage first-copy helper of the Chinese release (bririlin.unity.ui.MonkeyForBanhao):
// there is nothing to copy, so its coroutine ends at once.
using System.Collections;

namespace bririlin.unity.ui
{
	public class MonkeyForBanhao
	{
		private static MonkeyForBanhao instance_;

		public static MonkeyForBanhao GetInstance()
		{
			if (instance_ == null) {
				instance_ = new MonkeyForBanhao();
			}
			return instance_;
		}

		public IEnumerator FirstTimeCopyStorage()
		{
			yield break;
		}
	}
}
