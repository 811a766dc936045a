// Stand-in for the in-house framework's screen base (bririlin.unity.form.FormBase): a form on the
// FormManagerBase stack, with its id and the lifecycle the manager calls.
using bririlin.unity.ui;

namespace bririlin.unity.form
{
	public class FormBase
	{
		private int formId_;

		public FormBase(int id)
		{
			formId_ = id;
		}

		public int GetId()
		{
			return formId_;
		}

		// pushed onto the stack
		public virtual bool Init()
		{
			return true;
		}

		// one frame, while the form is on top
		public virtual bool Update()
		{
			return true;
		}

		// every frame, bottom form first
		public virtual void Draw(Graphics g)
		{
		}

		// on top again after the form above it was popped
		public virtual bool Resume()
		{
			return true;
		}

		// taken off the stack
		public virtual bool Finish()
		{
			return true;
		}
	}
}
