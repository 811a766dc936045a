// Stand-in for the framework's 3D vector (bririlin.unity.ui.Vector3D).
namespace bririlin.unity.ui
{
	public class Vector3D
	{
		private float x_;
		private float y_;
		private float z_;

		public Vector3D()
		{
		}

		public Vector3D(float x, float y, float z)
		{
			Set(x, y, z);
		}

		public float GetX() { return x_; }
		public float GetY() { return y_; }
		public float GetZ() { return z_; }
		public void SetX(float x) { x_ = x; }
		public void SetZ(float z) { z_ = z; }

		public void Set(float x, float y, float z)
		{
			x_ = x;
			y_ = y;
			z_ = z;
		}

		public void Add(Vector3D v)
		{
			Add(v.x_, v.y_, v.z_);
		}

		public void Add(float x, float y, float z)
		{
			x_ += x;
			y_ += y;
			z_ += z;
		}

		public static float Dot(Vector3D a, Vector3D b)
		{
			return a.x_ * b.x_ + a.y_ * b.y_ + a.z_ * b.z_;
		}

		public void Normalize()
		{
			float len = (float)System.Math.Sqrt(Dot(this, this));
			if (len != 0) {
				Set(x_ / len, y_ / len, z_ / len);
			}
		}
	}
}
