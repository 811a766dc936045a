/*
 * Runs the game form's per-frame update and places the cursor and camera. Update clears any
 * pending dialog and sends one dialog id to a store page, then picks the music. It works out how
 * many inner steps to run, handles soft-label presses and advances any running fade. It then calls
 * _update up to fastRatio times, finishes a completed march and performs a pending autosave.
 * ResetOffscreenWorld and InitOffscreen put sentinel values into cached camera, cursor and display
 * fields. SetCursor clamps the cursor and centres the camera on it, in world-map or local-map
 * coordinates.
 */
namespace form
{
	using System;
	using form;
	using game;
	using game.soldier;
	using java.lang;
	using java.util;
	using bririlin.common.data;
	using bririlin.unity.form;
	using bririlin.unity.game;
	using bririlin.unity.sound;
	using bririlin.unity.ui;
	using main;
	using UnityEngine;
	using Math = bririlin.common.util.Math;
	using FormBase = bririlin.unity.form.FormBase;
	using Graphics = bririlin.unity.ui.Graphics;
	using Canvas = bririlin.unity.ui.Canvas;

	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// reset offscreen.
		/// </summary>
		///
		public void ResetOffscreenWorld()
		{
			// cam.
			qCamX_ = qCamY_ = int.MaxValue;
			
			//
			qWorldCamX_ = qWorldCamY_ = int.MaxValue;
			qWorldCursorX_ = qWorldCursorY_ = int.MaxValue;
			
			offWorldFocusId_ = int.MaxValue;
			
			resetOffscreen_ = true;
		}

		/// <summary>
		/// initialize offscreen.
		/// </summary>
		///
		public void InitOffscreen(Graphics g)
		{
			offYear_ = -1;
			offMonth_ = -1;
			offWeek_ = -1;
			offMoney_ = -1;
			offSeason_ = -1;

			// means not setted.
			g.SetColor(backColor_);
			g.FillRect(0, 0, apdat_.offGameScreen_.GetWidth(), apdat_.offGameScreen_.GetHeight());

			// qxxx.
			ResetOffscreen();
		}

		public override bool Update()
		{
			// for checking where exception.
			errFunc_ = 1;
			errLine_ = 0;

			// subformstate, dialog.
			base.Update();

			// open the store page if limit.
			if (dialog_ != null) 
			{
				// The finally clears dialog_ on both the early return and the fall-through, so
				// each closed dialog is handled in one frame only.
				try {
					if (dialog_.dialogId_ == DLGID_TESTLIMIT) {
						formMan_.RemoveAllForms();
						string t = IApplication.GetCurrentApp().GetPackageName();
						// Drops the last character of the package name before building the store
						// link, so "abcX" becomes "abc".
						t = StringEx.SubstringJ(t, 0, StringEx.Length(t) - 1);
						Canvas.OpenBrowser ("market://details?id=" + t);
						return true;
					}
				} finally {
					// DO! 
					dialog_ = null;					
				}
			}

			// debugform.
			if (bririlin.common.cfg.Config.DEBUG && canvas_.CheckKeyPulse(1))
			{
				errFunc_ = -1;
				return formMan_.Push(new DebugForm());
			}

			/*-----------*
			 * bgm set.
			 *------------*/
			int bgmNo = 1;
			if (apdat_.Check(4))
			{	// in battle.
				bgmNo = 2;
			}
			apdat_.PlayBgm(bgmNo);

			/*------------*
			 * fast flag
			 *------------*/
			int fastRatio = 1;
			if (state_ == 0 /* in point */ || state_ == 7/* in caencip */)
			{	// in map's fastflag
				if (apdat_.save_.ints[3] /* fast-flag */ == 1)
				{
					fastRatio = 2;
				}
			}
			if (bririlin.common.cfg.Config.DEBUG && canvas_.CheckKeyState(16))
			{	/* debug fast key */
				fastRatio = (canvas_.CheckKeyState(32) ? 400 : 20);
			}

			//---
			bool touchSkip = touchSkip_;
			// touchSkip_ is read and cleared in the same frame, so a skip request forces a single
			// step for this frame only.
			touchSkip_ = false;
			if (touchSkip)
			{	// dont fast scene
				fastRatio = 1;
			}

			/*--------------------*
			 * SoftLable Menu
			 *--------------------*/
			if (apdat_.IsPushSoftLabel(4))// menu
			{
				errFunc_ = -1;
				return Push(menu_);
			}
			else if (apdat_.IsPushSoftLabel(3)) 
			{
				errFunc_ = -1;
				return Push (new SubForm (SubForm.TYPE_SAVE));
			}
			else
			{
				if (apdat_.IsPushSoftLabel(13))
				{
					ChangeState(7/*Status*/ );
				}
			}

			/*-------------------*
			 * update forms.
			 *-------------------*/
			errLine_ = 2020;
			// At 10 fps or less the fade advances 2 per update, so it ends after 11 updates
			// instead of 21. While a fade runs, the rest of the frame, including _update, is
			// skipped.
			int fastNormal = (formMan_.GetTargetFps() <= 10 ? 2 : 1);
			if (fadeType_ != -1)
			{	// fade (fast!)
				fadeFrame_ += fastNormal; 
				if (fadeFrame_ > 20)
				{
					fadeFrame_ = 0;
					fadeType_ = -1;
					sceneMode_ = false;
					return false;
				}
				return true;
			}
			// Steps stop once this form is no longer on top or a fade has begun. Steps after the
			// first also require Active().
			for (int k = 0; k < fastRatio; k++)
			{
				if (!apdat_.IsTopForm(this) || (fadeType_ != -1)) 
				{	// not off changed.
					break;
				}

				// update child state.
				if (k == 0 || Active())
					_update(k, touchSkip);
			}
			// if warlord on world-map. moving.
			if (apdat_.warLord_ != -1 && apdat_.warMarchTimeMax_ != -1 && apdat_.warMarchTime_ >= apdat_.warMarchTimeMax_) {
				// Setting the maximum back to -1 makes this block run once per march.
				apdat_.warMarchTimeMax_ = -1;
				apdat_.frmAction_.lord_ = apdat_.lordData_[apdat_.warLord_];
				apdat_.ExecEvent(119);
				// ActionFormのMainBodyで止められているので開始。
				apdat_.frmGame_.AddCommandFade(1);
				apdat_.frmGame_.AddCommandChangeForm(3);
			}


			/*------------*
			 * autosave
			 *------------*/
			if (autoSave_)
			{
				apdat_.SaveGame(true);
				autoSave_ = false;
			}

			// return true to continue update.
			errFunc_ = -1;
			// The modulo wraps the counter to 0 when it reaches int.MaxValue, so it never
			// overflows.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			return true;
		}

		public void SetCursor(int x, int y)
		{
			if (CheckWorldMode()) 
			{
				// worldMapView_ holds x, y, width and height, so ex and ey are its right and
				// bottom edges. For example, with x 0, width 100, screen width 40 and cursor 90,
				// the camera becomes Clamp(70, 0, 60), which is 60.
				int ex = apdat_.worldMapView_[0] + apdat_.worldMapView_[2];
				int ey = apdat_.worldMapView_[1] + apdat_.worldMapView_[3];   
				worldCursorX_ = AppData.Clamp(x, apdat_.worldMapView_[0], ex - 6);
				worldCursorY_ = AppData.Clamp(y, apdat_.worldMapView_[1], ey - 6);
				worldCamX_ = AppData.Clamp(worldCursorX_ - GetGameWidth() / 2, apdat_.worldMapView_[0], ex - GetGameWidth());
				worldCamY_ = AppData.Clamp(worldCursorY_ - GetGameHeight() / 2, apdat_.worldMapView_[1], ey - GetGameHeight());
				
				// If the view is narrower than the screen, the camera sits at a negative offset
				// that centres the view. With width 30 and screen 40, the camera is x - 5.
				if (apdat_.worldMapView_[2] < GetGameWidth())
					worldCamX_ = apdat_.worldMapView_[0] + (apdat_.worldMapView_[2] - GetGameWidth()) / 2;
				if (apdat_.worldMapView_[3] < GetGameHeight())
					worldCamY_ = apdat_.worldMapView_[1] + (apdat_.worldMapView_[3] - GetGameHeight()) / 2;
			}
			else
			{
				game.Map map = apdat_.map_;
				int ex = map.viewX_ + map.viewW_;
				int ey = map.viewY_ + map.viewH_;   
				// On the local map the cursor is kept in save_.ints[9] and [10] rather than in
				// fields.
				apdat_.save_.ints[9] = AppData.Clamp(x, map.viewX_, ex - 6);
				apdat_.save_.ints[10] = AppData.Clamp(y, map.viewY_, ey - 6);
				camX_ = AppData.Clamp(apdat_.save_.ints[9] - GetGameWidth() / 2, map.viewX_, ex - GetGameWidth());
				camY_ = AppData.Clamp(apdat_.save_.ints[10] - GetGameHeight() / 2, map.viewY_, ey - GetGameHeight());
			}
		}
	}
}
