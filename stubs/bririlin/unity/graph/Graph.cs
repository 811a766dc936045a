// Stand-in for the in-house framework's curve helper (bririlin.unity.graph.Graph).
namespace bririlin.unity.graph
{
	public static class Graph
	{
		public static int Easing(int start, int end, int length, int frame)
		{
			return Easing(start, end, length, frame, 0);
		}

		// The value from `start` (frame <= 0) to `end` (frame >= length). `edging` (-100..100) bends the
		// curve: 0 linear, > 0 fast start and slow end (100: quadratic ease-out), < 0 slow start
		// (-100: quadratic ease-in). f(t) = t + edging/100 * t * (1 - t), t = frame / length.
		public static int Easing(int start, int end, int length, int frame, int edging)
		{
			if (frame >= length) {
				return end;
			}
			if (frame <= 0) {
				return start;
			}
			long num = 100L * frame * length + (long)edging * frame * (length - frame);
			long den = 100L * length * length;
			return start + (int)((end - start) * num / den);
		}
	}
}
