// Stand-in for the framework's sound player (bririlin.unity.ui.SoundPlayer): silent; keeps the volumes
// and marks a played sound as played to its end (3): a silent sound has no length, so a jingle ends at once
// and the game gives the BGM its volume back.
namespace bririlin.unity.ui
{
	public class SoundPlayer
	{
		private static SoundPlayer instance_;

		private readonly int[] volumes_ = new int[] { 255, 255 };

		public static SoundPlayer GetInstance()
		{
			if (instance_ == null) {
				instance_ = new SoundPlayer();
			}
			return instance_;
		}

		public void Play(SoundBase sound)
		{
			if (sound != null) {
				sound.SetState(3);
			}
		}

		public void SetVolume(int channel, int volume)
		{
			volumes_[channel] = volume;
		}
	}
}
