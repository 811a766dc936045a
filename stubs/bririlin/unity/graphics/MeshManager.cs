// Stand-in for the framework's mesh manager (draw-depth control of the GL renderer): keeps the depth set.
namespace bririlin.unity.graphics
{
	public class MeshManager
	{
		public void SetDepth(int depth, bool front)
		{
			this.depth_ = depth;
			this.front_ = front;
		}

		public void SetDepthFront()
		{
			this.front_ = true;
		}

		protected int depth_;
		protected bool front_;
	}
}
