/*
 * Sets up and runs the application through its lifecycle callbacks. OnCreate starts the native
 * plugin, begins loading ban-word data in the background, sets a 240x280 viewport and a black
 * background, and shows the boot form. It then loads the softkey and text tables from an archive
 * kept in record 1. Each OnUpdate drives the form manager at a target frame rate, counts down the
 * static jingle wait, and turns any exception into an error dialog, clears the forms and ends the
 * app when none remain.
 */
using System;
using form;
using analytics;
using data;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using Assets.Scripts.data;

namespace main
{
	public class Main:IApplication
	{
		/// <summary>
		/// The cast fails if the registered current application is not a Main.
		/// </summary>
		public static Main GetInstance()
		{
			return (Main)GetCurrentApp();
		}
		
		public Main()
		{
			base.Init(this);
		}
		
		protected override void OnCreate()
		{
			base.OnCreate();
			
			native.AppPlugin.Init(Language.Get(), Config.PRINT, Config.BASE64_PUBLIC_KEY);
			
			data.StreamingData sdata = data.StreamingData.GetInstance();
			// This runs as a coroutine, so OnCreate carries on without waiting for the ban-word
			// data to load.
			StartCoroutine(sdata.LoadBanWordData());
			
			Starter.CreateGlobalScript();
			
			SetViewport(240, 280);
			AppData apdat = AppData.GetInstance();
			Canvas cvs = Canvas.GetInstance();
			cvs.SetBackground(Graphics.GetColorOfRGB(0, 0, 0));
			FormManager fmg = FormManager.GetInstance();
			cvs.SetDisplayCurrent(this);
			fmg.ChangeCurrentForm(apdat.frmBoot_, false);
			{
				// This is declared outside the try so that finally can close it even when reading
				// or parsing fails partway.
				JarInflater langJI = null;
				try {
					String[]rdata = null;
					String[][] table = null;
					
					// If anything fails here, such as a missing record or a bad archive, the catch
					// below logs it and the language tables are left unset.
					byte[] temp = RecordStore.ReadRecord(1, 0);
					langJI = new JarInflater(temp);
					
					rdata = StringUtil.LoadStringArray(langJI, "softkey.txt");
					if(rdata!=null)
					{
						table = new String[rdata.Length][];
						for (int i = 0; i < table.Length; i++) {
							// Each line becomes one row of tab-separated columns, so "a\tb" gives
							// {"a","b"}.
							table[i] = StringUtil.Split(rdata[i], "\t", false, false, false);
						}
						Language.SetSoftLabelTable(table);
					}
					
					rdata = StringUtil.LoadStringArray(langJI, "text.txt");
					if(rdata!=null)
					{
						table = new String[rdata.Length][];
						for (int i = 0; i < table.Length; i++) {
							// A literal backslash-n is turned into a real newline before
							// splitting, so one-line entries can hold line breaks.
							rdata[i] = StringUtil.Replace(rdata[i], "\\n", "\n");
							table[i] = StringUtil.Split(rdata[i], "\t", false, false, false);
						}
						Language.SetTextTable(table);
					}
				} catch (Exception e) {
					if(Config.PRINT) Log.Info(e);
				} finally {
					if(langJI!=null)
				        langJI.Close();
				}
			}
			
			StartCoroutine(MonkeyForBanhao.GetInstance().FirstTimeCopyStorage());
			
		}
		
		protected override void OnUpdate()
		{
			AppData apdat = AppData.GetInstance();
			FormManager fmg = FormManager.GetInstance();
			Canvas cvs = Canvas.GetInstance();
			try {
				// The rate is reset to 20 every frame before the overrides below, so a debug
				// override lasts only while its condition holds.
				fmg.SetTargetFps(20);
				fmg.Execute();
				
				if(jingle_ != null)
				{
					if(jingle_.GetState() == 3 || jingle_.GetState() == 0)
					{
						// With the default wait of 20, the post-decrement lets 20 idle frames
						// pass, and SetJingle(null) runs on the 21st.
						if(jingleWait_-- <= 0)
						{
							SetJingle(null);
						}
					}
				}
				
				if(Config.FPS_UNLIMITED)
				{
					fmg.SetTargetFps(120);
				}
				// Later checks win, so when both keys are held the rate ends at 2.
				if(Config.DEBUG_FAST && cvs.CheckKeyState(16))
				{
					fmg.SetTargetFps(400);
				}
				if(Config.DEBUG_SLOW && cvs.CheckKeyState(1024))
				{
					fmg.SetTargetFps(2);
				}
				// vSync is turned off so that targetFrameRate alone sets the pacing.
				UnityEngine.QualitySettings.vSyncCount = 0;
				UnityEngine.Application.targetFrameRate = fmg.GetTargetFps();
			} catch(NotPermitException e) {
				Dialog dialog = new Dialog(0, "確認");
				dialog.SetText(Language.LT("起動できません。")+"<br>"+e.DisplayMessage);
				dialog.Show();
				fmg.RemoveAllForms();
				if(fmg.GetFormsNum() == 0)
				{
					Terminate();
				}
			} catch (Exception e) {
				if(Config.PRINT) Log.Info(e);
				
				bool spForm = false;
				// With no save loaded the error is only shown. Otherwise it is appended to system
				// string 11 together with the list of open forms.
				if(apdat.save_ == null)
				{
					Dialog dialog = new Dialog(0, "ｴﾗｰ");
					dialog.SetText("エラーが発生しました。"+(Config.DEBUG?"\n"+e:""));
					dialog.Show();
					
					if((cvs.GetKeypadState() & 2048) != 0)
					{
						spForm = true;
					}
				} else {
					String spName = "";
					for(int i=0;i<fmg.GetFormsNum();i++)
					{
						spName = spName+fmg.GetForm(i)+"\n";
					}
					apdat.sysSave_.strs[11] += e.ToString()+":"+spName;
					// Only the last 1024 characters are kept. A length of 1100 keeps the text from
					// index 76 onward.
					if(java.lang.StringEx.Length(apdat.sysSave_.strs[11]) > 1024)
					{
						apdat.sysSave_.strs[11] = java.lang.StringEx.SubstringJ(apdat.sysSave_.strs[11],
							java.lang.StringEx.Length(apdat.sysSave_.strs[11])-1024);
					}
					try {
						apdat.SaveSystem();
					} catch (Exception) { }
					Dialog dialog = new Dialog(0, "ｴﾗｰ");
					dialog.SetText("エラーが発生しました。"+(Config.DEBUG?"\n"+e:""));
					dialog.Show();
					if((cvs.GetKeypadState() & 2048) != 0)
					{
						spForm = true;
					}
				}
				// When that keypad bit is set, an SpForm holding the exception replaces the
				// cleared forms, and the app keeps running.
				if(spForm)
				{
					fmg.RemoveAllForms();
					fmg.Push(new SpForm(e));
				} else {
					fmg.RemoveAllForms();
				}
				if(fmg.GetFormsNum() == 0)
				{
					Terminate();
				}
			}
		}
		
		protected override void OnDraw()
		{
			try {
				FormManager fmg = FormManager.GetInstance();
				fmg.OnDraw();
			} catch (Exception e) {
				// Draw errors are logged even when Config.PRINT is off, and the forms are left in
				// place.
				Log.Info(e);
			}
		}
		
		protected override void OnResume()
		{
			// 何もしない
		}
		
		protected override void OnSuspend()
		{
			AnalyticsTracker.DispatchPageView();
		}
		
		protected override void OnDestroy()
		{
			native.AppPlugin.Finish();
		}
		
		public static SoundBase jingle_;
		// ジングルが終了後20フレーム安全ウェイト
		public static int jingleWait_ = 0;
		/// <summary>
		/// Channel 0 is muted while a jingle plays. Clearing the jingle restores it as the saved
		/// level times 51 (255/5 in integer math), so level 3 gives 153.
		/// </summary>
		public static void SetJingle(SoundBase sound, int wait = 20)
		{
			AppData apdat = AppData.GetInstance();
			SoundPlayer soundPlayer = SoundPlayer.GetInstance();
			Main.jingle_ = sound;
			Main.jingleWait_ = wait;
			
			if(Main.jingle_ == null)
			{
				soundPlayer.SetVolume(0, apdat.sysSave_.ints[3]*(255/5));
			} else {
				soundPlayer.SetVolume(0, 0);
			}
		}
		public static SoundBase GetJingle()
		{
			return Main.jingle_;
		}
		
		public override FormManagerBase GetFormManager()
		{
			return FormManager.GetInstance();
		}
	}
}
