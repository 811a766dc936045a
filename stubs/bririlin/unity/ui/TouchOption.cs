// Stand-in for the framework's touch-area options (bririlin.unity.ui.TouchOption): holds the values,
// drag steps, flags, margins and extended value that a touch area is registered with.
namespace bririlin.unity.ui
{
	public class TouchOption
	{
		public int[] values_ = new int[0];
		public int[] drag_;
		public int flag_;
		public int[] margin_ = new int[4];
		public int extendValue_;

		public static TouchOption Create()
		{
			return new TouchOption();
		}

		public static TouchOption Create(int value)
		{
			return Create(new int[] { value });
		}

		public static TouchOption Create(int[] values)
		{
			TouchOption option = new TouchOption();
			option.values_ = values;
			return option;
		}

		public static TouchOption Drag(int stepX, int stepY)
		{
			return Drag(stepX, stepY, 0, 0, 0, 0);
		}

		public static TouchOption Drag(int stepX, int stepY, int minX, int minY, int maxX, int maxY)
		{
			TouchOption option = new TouchOption();
			option.drag_ = new int[] { stepX, stepY, minX, minY, maxX, maxY };
			return option;
		}

		public TouchOption Flag(int flag)
		{
			flag_ |= flag;
			return this;
		}

		public TouchOption Margin(int left, int right, int top, int bottom)
		{
			margin_ = new int[] { left, right, top, bottom };
			return this;
		}

		public TouchOption ExtendValues(int value)
		{
			extendValue_ = value;
			return this;
		}
	}
}
