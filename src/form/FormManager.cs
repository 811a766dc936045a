/*
 * Paces the frame loop of a lazily created singleton form manager. Each update picks a target
 * frame rate from the top form and saved settings, then spins until the frame interval since the
 * last frame has passed. Once a second it records how many frames ran, and it runs a timed
 * vibration from the measured elapsed time. PreUpdate remembers the previous top form so a SubForm
 * can react to what came before it.
 */
using bririlin.unity.ui;
using main;
using System;
using java.lang;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.surface;

namespace form
{
	public class FormManager : FormManagerBase
	{
		class Const
		{
			public const int NORMAL_FPS = 20;
			public const int LOW_FPS = 9;
			public const int MAX_FPS = 120;
			public const int LOOP_COUNTER_MAX = 0x7FFFFFFF;
		}
		
		private long oldTime_;
		private long fpsTime_;
		private bool fpsUnlimited_;
		private int tagFps_;
		private int fps_;
		private int frameCount_;
		private int vibeTime_;
		private int vibeFlag_;
		private int lastTopFormId_;
		private int lastTopFormType_;
		private int lastTopFormChara_;
		
		public int loopCounter_;
		
		internal FormManager()
		{
			oldTime_ = java.lang.JSystem.CurrentTimeMillis();
			SetTargetFps(Const.NORMAL_FPS);
			fps_ = 1;
			lastTopFormId_ = -1;
			lastTopFormType_ = -1;
		}
		
		private static FormManager instance_ = null;
		public static FormManager GetInstance()
		{
			if (instance_ == null){
				instance_ = new FormManager();
			}
			return instance_;
		}
		public override void Resume()
		{
			base.Resume();
		}
		
		protected override void PreUpdate()
		{
			base.PreUpdate();
			FormBase tf = GetTopForm();
			// Only a top form with id 5 is cast to SubForm and has its type and character index
			// tracked.
			if (tf.GetId() == 5){
				SubForm sf = (SubForm)tf;
				if (tf.GetId() == lastTopFormId_
				 && sf.type_ == 0
				 && sf.type_ == lastTopFormType_
				 && sf.humanCharaIndex_ != lastTopFormChara_)
				{
					// This runs when the same type-0 SubForm stays on top across frames while its
					// character index changes.
					sf.wait_ = 5;
				}
				if (lastTopFormId_ == 2
				    && sf.type_ == 0)
				{
					sf.touchInvalidTime_
					 = JSystem.CurrentTimeMillis();
				}
				lastTopFormType_ = sf.type_;
				lastTopFormChara_ = sf.humanCharaIndex_;
			}
			// This is written after the checks, so the next frame compares against this frame's
			// top form.
			lastTopFormId_ = tf.GetId();
		}
		
		protected override void Updated()
		{
			AppData appData = AppData.GetInstance();
			//タイマー処理
			int tFps;
			// The rate chosen below takes effect from the next frame, because the target is read
			// here first.
			tFps = tagFps_;
			if (Config.DEBUG_SLOW && Canvas.GetInstance().CheckKeyState(1024)){
				tFps = 1;
			}
			appData.PlaySeFinal();
			FormBase topForm = GetTopForm();
			int fps = Const.NORMAL_FPS;
			if (topForm == appData.frmGame_
			    || topForm == appData.frmAction_
			){
				if (appData.save_.ints[4] == 1
				    && appData.save_.ints[3] == 0
				){
					fps = Const.LOW_FPS;
				}
				if (appData.save_.ints[4] == 2
				    && appData.save_.ints[3] == 0
				    && topForm == appData.frmAction_
				    && appData.frmAction_.CheckFrameSkip()
				){
					fps = Const.LOW_FPS;
				}
			}
			if (Config.DEBUG_FAST){
				Canvas canvas = Canvas.GetInstance();
				if (canvas.CheckKeyState(16) || canvas.CheckKeyState(32)){
					fps = Const.MAX_FPS;
				}
			}
			if (fps != GetTargetFps()){
				SetTargetFps(fps);
			}
			// With the stored value as target plus one, 20 fps gives 1000/21 = 47 ms, 9 fps gives
			// 100 ms and 120 fps gives 8 ms.
			int waitTimes = 1000 / tFps;
			if (!fpsUnlimited_) {
				//fps制御
				try {
					Canvas canvas = Canvas.GetInstance();
					SurfaceManagerBase surfaceManager = canvas.GetSurfaceManager();
					// The 0 <= test ends the wait if the clock goes backwards.
					while (0 <= java.lang.JSystem.CurrentTimeMillis() - oldTime_
						   && java.lang.JSystem.CurrentTimeMillis() - oldTime_ < waitTimes) {
						java.lang.JThread.Sleep(0);
						surfaceManager.CheckScreenRotation();
					}
				} catch (System.Exception) {
					
				}
			}
			long ellapsedTime = java.lang.JSystem.CurrentTimeMillis() - oldTime_;
			//タイマー現在値更新
			oldTime_ = java.lang.JSystem.CurrentTimeMillis();
			if (ellapsedTime < 0) {
				ellapsedTime = waitTimes;
			}
			// The frame that resets the count is not itself counted, and the rate is kept at least
			// 1.
			if (java.lang.JSystem.CurrentTimeMillis() - fpsTime_ >= 1000) {
				fps_ = frameCount_;
				if (fps_ <= 0) {
					fps_ = 1;
				}
				frameCount_ = 0;
				fpsTime_ = java.lang.JSystem.CurrentTimeMillis();
			} else {
				frameCount_++;
			}
			// Flag 1 starts the vibrator and moves to 2; state 2 subtracts real elapsed time until
			// the duration runs out.
			switch (vibeFlag_) {
			case 1:
				Canvas.Vibrator(true);
				vibeFlag_ = 2;
				break;
			case 2:
				vibeTime_ -= (int)ellapsedTime;
				if (vibeTime_ <= 0) {
					Canvas.Vibrator(false);
					vibeFlag_ = 0;
					vibeTime_ = 0;
				}
				break;
			}
			// The modulo wraps to 0 before the int can overflow.
			loopCounter_ = (loopCounter_ + 1) % Const.LOOP_COUNTER_MAX;
			base.Updated();
		}
		
		protected override void PreDraw()
		{
			base.PreDraw();
		}
		
		protected override void Drawn()
		{
			base.Drawn();
		}

		public int GetFps()
		{
			return fps_;
		}
		
		public void StartVibrator(int ms)
		{
			vibeFlag_ = 1;
			vibeTime_ = ms;
		}
		
		public void StopVibrator()
		{
			vibeFlag_ = 0;
		}
		
		public void SetTargetFps(int fps)
		{
			// The stored value is one above the requested rate, and GetTargetFps subtracts it
			// back.
			tagFps_ = fps + 1;
		}
		
		public int GetTargetFps()
		{
			return tagFps_ - 1;
		}
		
		protected override bool DoTerminationDialog ()
		{
			Debug.LogWarning("DoTerminationDialog");
			// When this flag is set, the SDK quit runs and the base dialog is skipped.
			if(GameDefines.B_NeedCallSDKQuit)
			{
				TalkingDataGA.DoSDKCallQuit();
				return false;
			}
			return base.DoTerminationDialog ();
		}
	}
}
