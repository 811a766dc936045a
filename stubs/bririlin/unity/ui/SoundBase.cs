// Stand-in for the framework's sound (bririlin.unity.ui.SoundBase): silent; keeps its play state
// (0 stopped, 3 played to its end).
namespace bririlin.unity.ui
{
	public class SoundBase
	{
		private int state_;

		public int GetState()
		{
			return state_;
		}

		internal void SetState(int state)
		{
			state_ = state;
		}

		public void Stop()
		{
			state_ = 0;
		}
	}
}
