// Stand-in for the in-house framework's settings class (bririlin.common.cfg.Config). The shipped
// values live in cfg.MyConfig (which derives from this class); the code reads them as Config.X, so
// each setting here takes MyConfig's value. Static fields: a test may change one for its own process.
namespace bririlin.common.cfg
{
	public class Config
	{
		public static bool DEBUG = global::cfg.MyConfig.DEBUG;
		public static bool PTW = global::cfg.MyConfig.PTW;
		public static bool PRINT = global::cfg.MyConfig.PRINT;
		public static string BASE64_PUBLIC_KEY = global::cfg.MyConfig.BASE64_PUBLIC_KEY;
		public static bool TRACE_URL = global::cfg.MyConfig.TRACE_URL;
		public static bool REGIST_ENABLE = global::cfg.MyConfig.REGIST_ENABLE;
		public static bool TRIAL_VERSION = global::cfg.MyConfig.TRIAL_VERSION;
		public static bool DEBUG_CMD = global::cfg.MyConfig.DEBUG_CMD;
		public static bool FPS_UNLIMITED = global::cfg.MyConfig.FPS_UNLIMITED;
		public static bool DEBUG_SLOW = global::cfg.MyConfig.DEBUG_SLOW;
		public static bool DEBUG_FAST = global::cfg.MyConfig.DEBUG_FAST;
		public static bool DEBUG_MONEYUP = global::cfg.MyConfig.DEBUG_MONEYUP;
		// not in MyConfig: HttpObject appends a check mark to posted data when set; off
		public static bool POST_MARK = false;
	}
}
