// Stand-in for the in-house framework's application base (bririlin.unity.ui.IApplication):
// the Unity host (UnityEngine.Host) calls its lifecycle; coroutines are stepped once a frame.
using System.Collections;
using System.Collections.Generic;
using bririlin.unity.form;

namespace bririlin.unity.ui
{
	public abstract class IApplication
	{
		public delegate object UIMethod();

		private static IApplication current_;
		private readonly List<IEnumerator> coroutines_ = new List<IEnumerator>();
		private bool terminated_;
		private int viewWidth_;
		private int viewHeight_;
		private int orientation_;

		public static IApplication GetCurrentApp()
		{
			return current_;
		}

		protected void Init(IApplication app)
		{
			current_ = app;
		}

		protected virtual void OnCreate() { }
		protected virtual void OnUpdate() { }
		protected virtual void OnDraw() { }
		protected virtual void OnSuspend() { }
		protected virtual void OnResume() { }
		protected virtual void OnDestroy() { }

		public abstract FormManagerBase GetFormManager();

		// the host's calls into the lifecycle
		internal void CallCreate() { OnCreate(); }
		internal void CallUpdate() { OnUpdate(); }
		internal void CallDraw() { OnDraw(); }
		internal void CallDestroy() { OnDestroy(); }

		internal void StepCoroutines()
		{
			for (int i = 0; i < coroutines_.Count; i++) {
				if (!coroutines_[i].MoveNext()) {
					coroutines_.RemoveAt(i--);
				}
			}
		}

		public void StartCoroutine(IEnumerator routine)
		{
			if (routine != null) {
				coroutines_.Add(routine);
			}
		}

		public void SetViewport(int width, int height)
		{
			viewWidth_ = width;
			viewHeight_ = height;
		}

		public void Terminate()
		{
			terminated_ = true;
		}

		public bool IsTerminated()
		{
			return terminated_;
		}

		public string GetPackageName()
		{
			return "jp.example.ninjal";
		}

		public int GetOrientation() { return orientation_; }
		public void SetOrientation(int orientation) { orientation_ = orientation; }
		public void ResetOrientation() { orientation_ = 0; }

		public object RunOnUiThread(UIMethod method, bool wait)
		{
			return method();
		}

		public object RunOnUiThread(System.Threading.ThreadStart method, bool wait)
		{
			method();
			return null;
		}
	}
}
