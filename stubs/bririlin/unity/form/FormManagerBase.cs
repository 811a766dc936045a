// Stand-in for the in-house framework's form stack (bririlin.unity.form.FormManagerBase): pushes and
// pops forms, runs the top form each frame and draws them all. form.FormManager derives from it and
// adds the frame pacing (PreUpdate/Updated) and its own SetTargetFps/GetTargetFps.
using System.Collections.Generic;
using bririlin.unity.ui;

namespace bririlin.unity.form
{
	public class FormManagerBase
	{
		private List<FormBase> forms_ = new List<FormBase>();
		private List<FormBase> popped_ = new List<FormBase>();
		private bool updating_;
		private bool resume_;

		public bool Push(FormBase form)
		{
			forms_.Add(form);
			form.Init();
			return true;
		}

		public bool Pop()
		{
			if (forms_.Count == 0) {
				return false;
			}
			return Pop(forms_[forms_.Count - 1]);
		}

		// takes the form off the stack, wherever it is
		public bool Pop(FormBase form)
		{
			int index = GetFormIndex(form);
			if (index < 0) {
				return false;
			}
			resume_ |= index == forms_.Count - 1;
			forms_.RemoveAt(index);
			popped_.Add(form);
			// popped by a form's update, it ends at the start of the next frame: this frame still draws the
			// forms under it as they were
			if (!updating_) {
				FinishPopped();
			}
			return true;
		}

		// the popped forms end, then, if the top one was among them, the form now on top resumes
		private void FinishPopped()
		{
			while (popped_.Count > 0) {
				FormBase form = popped_[0];
				popped_.RemoveAt(0);
				form.Finish();
			}
			if (resume_ && forms_.Count > 0) {
				GetTopForm().Resume();
			}
			resume_ = false;
		}

		public bool RemoveAllForms()
		{
			while (forms_.Count > 0) {
				FormBase form = forms_[forms_.Count - 1];
				forms_.RemoveAt(forms_.Count - 1);
				form.Finish();
			}
			return true;
		}

		// the form becomes the only one on the stack (every caller passes keep = false); a form already on
		// the stack is kept as it is and resumed, not initialised again (the build list sets the game
		// form's mode before it returns to it)
		public bool ChangeCurrentForm(FormBase form, bool keep)
		{
			if (GetFormIndex(form) < 0) {
				RemoveAllForms();
				return Push(form);
			}
			for (int i = forms_.Count - 1; i >= 0; i--) {
				if (forms_[i] != form) {
					FormBase other = forms_[i];
					forms_.RemoveAt(i);
					other.Finish();
				}
			}
			return form.Resume();
		}

		public FormBase GetTopForm()
		{
			return forms_.Count == 0 ? null : forms_[forms_.Count - 1];
		}

		// 0 is the bottom form
		public FormBase GetForm(int index)
		{
			return forms_[index];
		}

		public int GetFormIndex(FormBase form)
		{
			for (int i = 0; i < forms_.Count; i++) {
				if (forms_[i] == form) {
					return i;
				}
			}
			return -1;
		}

		public int GetFormsNum()
		{
			return forms_.Count;
		}

		// one frame: the top form's update
		public void Execute()
		{
			FinishPopped();
			// the application ends with its last form
			if (forms_.Count == 0) {
				IApplication.GetCurrentApp().Terminate();
			}
			if (forms_.Count == 0) {
				return;
			}
			PreUpdate();
			updating_ = true;
			try {
				GetTopForm().Update();
			} finally {
				updating_ = false;
			}
			Updated();
		}

		public void OnDraw()
		{
			if (forms_.Count == 0) {
				return;
			}
			PreDraw();
			DrawAllForms();
			Drawn();
		}

		public void DrawAllForms()
		{
			Graphics g = Canvas.GetInstance().GetGraphics();
			for (int i = 0; i < forms_.Count; i++) {
				forms_[i].Draw(g);
			}
		}

		protected virtual void PreUpdate()
		{
		}

		protected virtual void Updated()
		{
		}

		protected virtual void PreDraw()
		{
		}

		protected virtual void Drawn()
		{
		}

		public virtual void Resume()
		{
		}

		// nothing suspends the host in this build
		public bool IsPause()
		{
			return false;
		}

		// no screen capture in this build
		public bool IsCapturing()
		{
			return false;
		}

		// the quit request (the back key): true lets it go ahead; the host has no back key
		protected virtual bool DoTerminationDialog()
		{
			return true;
		}
	}
}
