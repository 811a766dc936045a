// Stand-in for the framework's screen canvas (bririlin.unity.ui.Canvas): the keys the host types (each
// a fresh press held for one frame), soft-key labels; the browser is printed, vibration does nothing.
using bririlin.unity.surface;

namespace bririlin.unity.ui
{
	public class Canvas
	{
		private static Canvas instance_;

		private int keyState_;
		private int pulse_;
		private int clicked_;
		private object softLabelL_ = "";
		private object softLabelR_ = "";
		private SurfaceManagerBase surfaceManager_;
		private Graphics graphics_;

		public static Canvas GetInstance()
		{
			if (instance_ == null) {
				instance_ = new Canvas();
			}
			return instance_;
		}

		// the host sets the keys held in the next frame: each is a fresh press held for that frame only
		public void BeginFrame(int keys)
		{
			keyState_ = keys | clicked_;
			clicked_ = 0;
			pulse_ = keyState_;
		}

		public bool CheckKeyState(int key)
		{
			return (keyState_ & key) != 0;
		}

		public bool CheckKeyPulse(int key)
		{
			return (pulse_ & key) != 0;
		}

		// a key is never held past one frame, so it repeats only as it is pressed
		public bool CheckKeyRepeat(int key)
		{
			return CheckKeyPulse(key);
		}

		public int GetKeypadState()
		{
			return keyState_;
		}

		public void ClearKeyBuffer()
		{
			pulse_ = 0;
		}

		public void DecideKeyState()
		{
			pulse_ = 0;
		}

		// presses a key for the next frame
		public void KeyClick(int key)
		{
			clicked_ |= key;
		}

		public void SetSoftLabel(object left, object right)
		{
			// a soft key press belongs to the label it was pressed on, not to the one that replaces it
			if (!object.Equals(left, softLabelL_)) {
				pulse_ &= ~0x200000;
			}
			if (!object.Equals(right, softLabelR_)) {
				pulse_ &= ~0x400000;
			}
			softLabelL_ = left;
			softLabelR_ = right;
		}

		public object GetSoftLabelL()
		{
			return softLabelL_;
		}

		public object GetSoftLabelR()
		{
			return softLabelR_;
		}

		public void UpdateSoftLabel()
		{
		}

		public void SetBackground(int color)
		{
		}

		public void SetDisplayCurrent(IApplication app)
		{
		}

		public Graphics GetGraphics()
		{
			if (graphics_ == null) {
				graphics_ = new Graphics();
			}
			return graphics_;
		}

		public SurfaceManagerBase GetSurfaceManager()
		{
			if (surfaceManager_ == null) {
				surfaceManager_ = new SurfaceManagerBase();
			}
			return surfaceManager_;
		}

		public static void OpenBrowser(string url)
		{
			UnityEngine.Host.WriteLine("browser: " + url);
		}

		public static void Vibrator(bool on)
		{
		}
	}
}
