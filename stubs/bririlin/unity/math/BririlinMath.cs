// Stand-in for the in-house framework's geometry helpers (bririlin.unity.math.BririlinMath):
// rectangle hits, 2D dot/side tests, normals and the launch speed of a thrown shot.
using bririlin.unity.ui;

namespace bririlin.unity.math
{
	public static class BririlinMath
	{
		// do the rectangles (x, y, w, h) overlap?
		public static bool CheckHitRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
		{
			return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
		}

		// is the point inside the rectangle (x, y, w, h)?
		public static bool CheckHitPointRect(int px, int py, int x, int y, int w, int h)
		{
			return x <= px && px < x + w && y <= py && py < y + h;
		}

		// (p1 - p2) . (p3 - p2): the dot product of the two vectors from the middle point
		public static int DotProduct(int x1, int y1, int x2, int y2, int x3, int y3)
		{
			return (x1 - x2) * (x3 - x2) + (y1 - y2) * (y3 - y2);
		}

		// which side of the line (x1, y1)-(x2, y2) the point (px, py) lies on: -1, 0 or 1
		public static int GetLineSide(int px, int py, int x1, int y1, int x2, int y2)
		{
			long c = (long)(x2 - x1) * (py - y1) - (long)(y2 - y1) * (px - x1);
			return c > 0 ? 1 : (c < 0 ? -1 : 0);
		}

		// (p2 - p1) x (p3 - p1), not normalised
		public static Vector3D GetNormalVector(Vector3D p1, Vector3D p2, Vector3D p3)
		{
			float ax = p2.GetX() - p1.GetX(), ay = p2.GetY() - p1.GetY(), az = p2.GetZ() - p1.GetZ();
			float bx = p3.GetX() - p1.GetX(), by = p3.GetY() - p1.GetY(), bz = p3.GetZ() - p1.GetZ();
			Vector3D n = new Vector3D();
			n.Set(ay * bz - az * by, az * bx - ax * bz, ax * by - ay * bx);
			return n;
		}

		// unit normal {x, z} of the edge (x1, z1)->(x2, z2), pointing out of a triangle whose
		// GetNormalVector points up (+y)
		public static float[] GetNormalVector2D(float x1, float z1, float x2, float z2)
		{
			float dx = x2 - x1;
			float dz = z2 - z1;
			float len = System.MathF.Sqrt(dx * dx + dz * dz);
			if (len == 0f) {
				return new float[] { 0f, 0f };
			}
			return new float[] { -dz / len, dx / len };
		}

		// launch speed that carries a shot `distance` away when thrown at `angle` degrees under `gravity`
		public static float GetArrivalSpeed(float gravity, int angle, float distance)
		{
			float s = System.MathF.Sin(angle * 2 * System.MathF.PI / 180f);
			return System.MathF.Sqrt(System.MathF.Abs(distance * gravity / s));
		}
	}
}
