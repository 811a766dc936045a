/*
 * Advances one SubForm by a single frame, reading keys and soft labels from the canvas and
 * choosing the branch for the kind of screen stored in type_. Menus, dialogs, talk boxes,
 * settings, save, build and shop lists, character and lord screens and march setup all run from
 * this one method, and any type not matched here goes to _update2. The branches share select_,
 * page_, frame_, scrollValue_, value1_ and list1_, whose meaning changes with type_. A child form
 * is often pushed and kept in dialog_; on a later frame, when this form updates again, the child's
 * result_ is read and dialog_ is cleared. A branch either returns straight away (from Push, Pop, a
 * form change or true), or it falls through to SetSoftlabel at the end.
 */
using form;
using game;
using bririlin.common.cfg;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.sound;
using bririlin.unity.ui;
using bririlin.unity.util;
using System;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		//-----------------------------------------------------------------------
		public override bool Update()
		{
			// The base update runs first, and the untilActiveHide_ flag is cleared on every frame
			// before any branch runs.
			base.Update();
			FormManager formMan = FormManager.GetInstance();
			this.untilActiveHide_ = false;
			
			// The wait_ countdown redraws all forms and skips input while it lasts. Only the frame
			// on which wait_ drops to zero goes on. Example: with wait_ = 3, two frames return
			// early and the third frame continues into the branches below.
			if (wait_ > 0)
			{
				formMan_.DrawAllForms();
				wait_--;
				if (wait_ > 0)
				{
					return true;
				}
			}

			// Counts how many of the four key codes 131072, 524288, 65536 and 262144 are held. The
			// branches below use these codes to move selections. When two or more are held at the
			// same time, the canvas key buffer is cleared.
			int dirKeyCount = 0;
			if (this.canvas_.CheckKeyState(131072))
			{
				dirKeyCount++;
			}
			if (this.canvas_.CheckKeyState(524288))
			{
				dirKeyCount++;
			}
			if (this.canvas_.CheckKeyState(65536))
			{
				dirKeyCount++;
			}
			if (this.canvas_.CheckKeyState(262144))
			{
				dirKeyCount++;
			}
			if (dirKeyCount > 1)
			{
				this.canvas_.ClearKeyBuffer();
			}
			// The modulo keeps the counter from overflowing. The talk branch compares it with 2 to
			// decide whether text may advance yet.
			this.loopCounter_ = (this.loopCounter_ + 1) % 2147483647;
			// A queued jingle plays once, and jingle_ is reset to -1 right after, so setting
			// jingle_ again is the only way to play another one.
			if (this.jingle_ != -1)
			{
				this.apdat_.PlayJingle(this.jingle_);
			}
			this.jingle_ = -1;
			// These two shared animations advance on every frame, whatever type_ is.
			this.apdat_.resCom_.seb[10].Frame();
			this.apdat_.resCom_.seb[11].Frame();
			// Choice dialogs. Key 262144 moves forward and 65536 moves back, both wrapping around.
			// Example: with three buttons and select_ 0, stepping back gives (0 - 1 + 3) % 3 = 2.
			// On confirm, the index is copied to result_ before the pop, so the parent can read it
			// through its dialog_ reference.
			if (this.type_ == 1 || this.type_ == 15 || SubForm.TYPE_DIALOG2 == this.type_)
			{
				if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.select_ = (this.select_ + 1) % this.selectButtons_.Length;
				}
				else if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.select_ = (this.select_ - 1 + this.selectButtons_.Length) % this.selectButtons_.Length;
				}
				else if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
				{
					this.result_ = this.select_;
					formMan.Pop();
					// Choosing the first button of a type 15 dialog also opens a web page. Jp()
					// picks which of the two addresses is used.
					if (this.type_ == 15 && this.result_ == 0)
					{
						if (MyFormBase.Jp())
						{
							Canvas.OpenBrowser("http://www.gamesite.example/android/faq.html#licence");
						}
						else
						{
							Canvas.OpenBrowser("http://www.gamesite.example/android/en/faq.html#licence");
						}
					}
				}
				else if (this.apdat_.IsPushSoftLabel(2))
				{
					formMan.Pop();
				}
			}
			else if (2 == this.type_)
			{
				// The x offset and y are passed to MakeSubMenu to place the submenus built below.
				int x = this.x_ + 81;
				int y = this.y_;
				// A null from FrameMenu means no entry was picked this frame. Otherwise element 0
				// is the menu id and element 1 is its state.
				int[] menu = this.FrameMenu();
				if (menu != null)
				{
					int menuId = menu[0];
					int menuState = menu[1];
					if (11 == menuId)
					{
						// A branch that pushes a form without returning falls through to
						// RemoveAllMenuForms below. The new form is pushed first, and then the
						// menu forms are removed.
						base.Push(new SubForm(17));
					}
					else if (12 == menuId)
					{
						// The submenu branches return straight from Push, so this menu stays open
						// beneath its submenu.
						return base.Push(this.MakeSubMenu(5, x, y, this.select_));
					}
					else if (16 == menuId)
					{
						this.apdat_.frmGame_.ChangeState(7);
						return base.Pop();
					}
					else if (18 == menuId)
					{
						base.Push(new SubForm(29));
					}
					else if (19 == menuId)
					{
						// save_.ints[25] holds the id of the item being researched, or -1 when
						// nothing is being researched; the research screen (type 32) writes it.
						// The progress text is ints[26] * 100 / labTimeMax_ with integer division.
						// Example: 30 and 120 give 25. With no research running, the research list
						// is opened instead.
						if (-1 != this.apdat_.save_.ints[25])
						{
							data.ItemData itemData = this.apdat_.itemData_[this.apdat_.save_.ints[25]];
							this.apdat_.ExecEvent(154, itemData.name_+"\t"+this.apdat_.save_.ints[26] * 100 / itemData.labTimeMax_);
						}
						else
						{
							base.Push(new SubForm(32));
						}
					} 
					else if (25 == menuId)
					{
						SubForm subForm = new SubForm(33);
						base.Push(subForm);
					}
					else if (10 == menuId)
					{
						return base.Push(this.MakeSubMenu(3, x, y, this.select_));
					}
					else if (0 == menuId)
					{
						return base.Push(this.MakeSubMenu(4, x, y, this.select_));
					}
					
					// Every menu id that has not returned above ends here, including ids that
					// matched nothing.
					return this.apdat_.RemoveAllMenuForms();
				}
				else if (this.apdat_.IsPushSoftLabel(3))
				{
					// Soft label 3 opens the save screen (type 10) and closes the menus in the
					// same frame.
					base.Push(new SubForm(10));
					return this.apdat_.RemoveAllMenuForms();
				}
			}
			else if (3 == this.type_)
			{
				int[] menu = this.FrameMenu();
				if (menu != null)
				{
					int menuId = menu[0];
					int menuState = menu[1];
					if (20 == menuId)
					{
						base.Push(new SubForm(SubForm.TYPE_MATERIAL));
					}
					else if (21 == menuId)
					{
						base.Push(new SubForm(SubForm.TYPE_VILLAGE));
					}
					else if (23 == menuId)
					{
						base.Push(new SubForm(SubForm.TYPE_FACILITY_GROUP_LIST));
					}
					else if (24 == menuId)
					{
						base.Push(new SubForm(SubForm.TYPE_REPORT));
					}
					else if (menuId == 35 && menuState == 1)
					{
                        base.Push(new SubForm(SubForm.TYPE_ANIMAL));
					}
					return this.apdat_.RemoveAllMenuForms();
				}
			}
			else if (5 == this.type_)
			{
				int[] menu = this.FrameMenu();
				if (menu != null)
				{
					int menuId = menu[0];
					int menuState = menu[1];
					// In this menu, only entries with state 1 do anything. A pick with another
					// state leaves the menu open and falls through to the soft label update.
					if (1 == menuState)
					{
						if (15 == menuId)
						{
							// Character lists (type 22) receive the picked menu id in arg1_. The
							// list later passes it on to the detail form it opens.
							SubForm charaList = new SubForm(22);
							charaList.arg1_ = 15;
							base.Push(charaList);
						}
						else if (14 == menuId)
						{
							SubForm charaList = new SubForm(22);
							charaList.arg1_ = 14;
							base.Push(charaList);
						}
						else if (17 == menuId)
						{
							SubForm employForm = new SubForm(28);
							base.Push(employForm);
						}
						else if (13 == menuId)
						{
							SubForm charaList = new SubForm(22);
							charaList.arg1_ = 13;
							base.Push(charaList);
						}
						return this.apdat_.RemoveAllMenuForms();
					}
				}
			} 
			else if (4 == this.type_)
			{
				// Handles the answer from the dialog opened by this menu. Id 99 opens the site, id
				// 100 changes to the title form, and any other confirmed dialog removes all forms.
				// A non-zero result_ only clears dialog_, and the menu carries on.
				if (null != this.dialog_)
				{
					if (this.dialog_.result_ == 0)
					{
						if (99 == this.dialog_.dialogId_)
						{
							this.dialog_ = null;
							Canvas.OpenBrowser(GameDefines.URL_SITE);
						}
						else if (100 == this.dialog_.dialogId_)
						{
							this.dialog_ = null;
							return formMan_.ChangeCurrentForm(this.apdat_.frmTitle_, false);
						}							
						else
						{
							return this.formMan_.RemoveAllForms();
						}
					}
					this.dialog_ = null;
				}
				int[] menu = this.FrameMenu();
				if (menu != null)
				{
					int menuId = menu[0];
					int menuState = menu[1];
					if (1 == menuId)
					{
						base.Push(new SubForm(10));
					}
					else if (2 == menuId)
					{
						base.Push(new SubForm(8));
					}
					else if (3 == menuId)
					{
						base.Push(new SubForm(9));
					}
					else if (4 == menuId)
					{
						// In the trial build, high scores show a talk message instead of the rank
						// form.
						if (Config.TRIAL_VERSION)
						{
							return base.Push(MakeTalkForm(0, "ハイスコアは<br>正式版でご利用頂けます!!", null));
						}
						base.Push(new RankForm());
					}
					else if (5 == menuId)
					{
						// When B_NeedCallSDKQuit is set, quitting goes to the SDK call and no
						// confirmation dialog is shown.
						if (GameDefines.B_NeedCallSDKQuit)
						{
							TalkingDataGA.DoSDKCallQuit();
							return true;
						}
						this.dialog_ = MakeDialog("ゲームを終了します", SubForm.BUTTONSTR_HAI_IIE, 1);
						return base.Push(this.dialog_);
					}
					else if (9 == menuId)
					{
						this.dialog_ = MakeDialog(MyFormBase.En() ? "Return to the title screen without saving?" : "ゲームを保存せず\nタイトルへ戻りますか？", SubForm.BUTTONSTR_HAI_IIE, 1);
						// Tagging the dialog with id 100 is what routes its confirmation to the
						// title screen at the check above.
						this.dialog_.dialogId_ = 100; 
						return base.Push(this.dialog_);
					}
					return this.apdat_.RemoveAllMenuForms();
				}
				else if (this.apdat_.IsPushSoftLabel(5))
				{
					Canvas.OpenBrowser(GameDefines.URL_SITE);
					return true;
				}
			}
			else if (16 == this.type_)
			{
				// Entry 6 pops at once with result_ 0. Entries 7 and 8 first set result_ to 1 or 2
				// and ask for confirmation. On a confirmed answer, the pop keeps that result_. A
				// cancel clears dialog_, and the menu is shown again.
				if (null != this.dialog_)
				{
					if (this.dialog_.result_ == 0)
					{
						return base.Pop();
					}
					this.dialog_ = null;
				}
				int[] menu = this.FrameMenu();
				if (menu != null)
				{
					int menuId = menu[0];
					int menuState = menu[1];
					if (6 == menuId)
					{
						this.result_ = 0;
						return base.Pop();
					}
					if (7 == menuId)
					{
						this.result_ = 1;
						this.dialog_ = MakeDialog("今のセーブデータに\n上書きされます", SubForm.BUTTONSTR_HAI_IIE, 1);
						return base.Push(this.dialog_);
					}
					if (8 == menuId)
					{
						this.result_ = 2;
						this.dialog_ = MakeDialog("今のセーブデータは\n消えてしまいます", SubForm.BUTTONSTR_HAI_IIE, 1);
						return base.Push(this.dialog_);
					}
				}
			} 
			else if (6 == this.type_)
			{
				// A confirmed dialog here triggers Retire on the action form and closes every menu
				// form.
				if (null != this.dialog_ && this.dialog_.result_ == 0)
				{
					this.apdat_.frmAction_.Retire();
					return this.apdat_.RemoveAllMenuForms();
				}
				int[] menu = this.FrameMenu();
				if (menu != null)
				{
					int menuId = menu[0];
					int menuState = menu[1];
					if (2 == menuId)
					{
						base.Push(new SubForm(8));
					}
					else if (3 == menuId)
					{
						base.Push(new SubForm(9));
					}
					else if (22 == menuId && menuState == 1)
					{
						// Entry 22 counts only when its state is 1. Then it asks for confirmation,
						// and the check at the top of this branch acts on the answer.
						return this.Push("戦場から退却します", SubForm.BUTTONSTR_HAI_IIE);
					}
					return this.apdat_.RemoveAllMenuForms();
				}
			}
			else if (0 == this.type_)
			{
				// Talk box. frame_ counts the frames since this form started talking, or since
				// mode_ 1 began.
				this.frame_++;
				if (this.mode_ == 1)
				{
					// mode_ 1 is the closing phase, reached only for talkType_ 4. It plays sound
					// 17 on its first frame. It pops once frame_ / 2 reaches seb[5].GetMaxFrame()
					// + 2. Example: with a maximum frame of 10, the pop happens when frame_
					// reaches 24.
					if (4 == this.talkType_ && 1 == this.frame_)
					{
						this.apdat_.PlaySe(17);
					}
					if (4 == this.talkType_ && this.frame_ / 2 >= this.apdat_.resCom_.seb[5].GetMaxFrame() + 2)
					{
						return base.Pop();
					}
					return true;
				}
				else
				{
					if (1 == this.talkType_ && 1 == this.frame_)
					{
						this.apdat_.PlaySe(17);
					}
					bool updateText = true;
					// For talkType_ 1, the text layout is not advanced while loopCounter_ is below
					// 2.
					if (1 == this.talkType_ && this.loopCounter_ < 2)
					{
						updateText = false;
					}
					if (updateText)
					{
						this.textLay_.Frame();
					}
					this.apdat_.resCom_.seb[48].Frame();
					// Confirm either moves to the next text page, when the current one has fully
					// appeared, or calls Flush to finish the current one at once.
					if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
					{
						if (this.textLay_.IsEnd())
						{
							this.textIdx_++;
							if (this.textIdx_ < this.textAry_.Length)
							{
								this.textLay_.SetText(this.textAry_[this.textIdx_]);
							}
							else if (-1 == this.nextIndex_)
							{
								if (4 == this.talkType_)
								{
									this.mode_ = 1;
									this.frame_ = 0;
								}
								else
								{
									return base.Pop();
								}
							}
							else
							{
								// Loads the next talk entry as tab-separated fields, after any
								// substitution from talkArg_. Field 0 is the character, field 2 is
								// the next entry and fields 3 onward are the text pages; field 1
								// is not read. The entry needs at least four fields, because
								// textAry_[0] is read. Example: "-1\tx\t5\tA\tB" uses
								// save_.ints[13] as the character, moves on to entry 5, and gives
								// two pages.
								string talkText = main.AppData.talks_[this.nextIndex_];
								if (this.talkArg_ != null)
								{
									talkText = this.apdat_.Replace(talkText, this.talkArg_);
								}
								string[] strList = StringUtil.Split(talkText, "\t");
								int charaIndex = java.lang.JInteger.ParseInt(strList[0]);
								int num15 = 0;
								// Character -1 first falls back to save_.ints[13], which other
								// branches fill from GetBattleForceTalker. If that is also -1, it
								// falls back to 0.
								if (-1 == charaIndex)
								{
									charaIndex = this.apdat_.save_.ints[13];
								}
								if (-1 == charaIndex)
								{
									charaIndex = 0;
									num15 = 0;
								}
								this.humanCharaIndex_ = charaIndex;
								this.nextIndex_ = java.lang.JInteger.ParseInt(strList[2]);
								this.textAry_ = new string[strList.Length - 3];
								java.lang.JSystem.Arraycopy(strList, 3, this.textAry_, 0, strList.Length - 3);
								this.textIdx_ = 0;
								this.textLay_.SetText(this.textAry_[this.textIdx_]);
							}
						}
						else
						{
							this.textLay_.Flush();
						}
					}
				}
			}
			else if (7 == this.type_)
			{
				if (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))
				{
					this.frame_ = 17;
				}
				// Nothing reacts until frame_ reaches 17. With DEBUG_CMD, key 64 jumps to that
				// point.
				if (this.frame_ >= 17)
				{
					this.apdat_.resCom_.seb[48].Frame();
					if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
					{
						// Confirm steps page_ through eventIds_ and pops after the last one. If
						// SetEvent throws, the form pops early, and the exception is logged only
						// when PRINT is set.
						this.page_++;
						if (this.page_ < this.eventIds_.Length)
						{
							try
							{
								this.SetEvent(this.page_);
							}
							catch (Exception ex)
							{
								if (Config.PRINT)
								{
									Log.Info(ex);
								}
								return base.Pop();
							}
						}
						else
						{
							return base.Pop();
						}
					}
				}
			}
			else if (8 == this.type_)
			{
				// Settings screen. frame_ cycles through 0–19, and select_ wraps over CONFIG_NAMES
				// with keys 131072 and 524288.
				this.frame_ = (this.frame_ + 1) % 20;
				if (this.canvas_.CheckKeyRepeat(131072))
				{
					this.select_ = (this.select_ - 1 + SubForm.CONFIG_NAMES.Length) % SubForm.CONFIG_NAMES.Length;
				}
				if (this.canvas_.CheckKeyRepeat(524288))
				{
					this.select_ = (this.select_ + 1) % SubForm.CONFIG_NAMES.Length;
				}
				// The stored value is turned into the shown value first. Reversed items swap 0 and
				// 1. Orientation maps -1 to 0 and any other stored value to 1.
				int touchValue = this.GetTouchValue(SubForm.CONFIG_VALUES[this.select_], 0);
				if (SubForm.CONFIG_VALUE_REVERSE[this.select_])
				{
					touchValue = (touchValue + 1) % 2;
				}
				if (this.select_ == SubForm.CONFIG_ORIENTATION)
				{
					if (-1 == touchValue)
					{
						touchValue = 0;
					}
					else
					{
						touchValue = 1;
					}
				}
				int prevValue = touchValue;
				// The speed item can be changed only while sysSave_.ints[11] is non-zero. Every
				// other item cycles modulo its CONFIG_VALUE_MAX entry.
				if (this.select_ != SubForm.CONFIG_SPEED || 0 != this.apdat_.sysSave_.ints[11])
				{
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						touchValue = (touchValue - 1 + SubForm.CONFIG_VALUE_MAX[this.select_]) % SubForm.CONFIG_VALUE_MAX[this.select_];
					}
					if (this.canvas_.CheckKeyRepeat(262144))
					{
						touchValue = (touchValue + 1) % SubForm.CONFIG_VALUE_MAX[this.select_];
					}
				}
				// Only a real change is written back, after undoing the shown-value mapping.
				// Example: a reversed item stored as 1 shows 0; key 262144 with a maximum of 2
				// makes it 1, which is stored as 0. Orientation 0 is stored as -1, and 1 stores
				// the app's current orientation.
				if (prevValue != touchValue)
				{
					if (SubForm.CONFIG_VALUE_REVERSE[this.select_])
					{
						touchValue = (touchValue + 1) % 2;
					}
					if (this.select_ == SubForm.CONFIG_ORIENTATION)
					{
						if (0 == touchValue)
						{
							touchValue = -1;
						}
						else
						{
							touchValue = this.app_.GetOrientation();
						}
					}
					this.SetTouchValue(SubForm.CONFIG_VALUES[this.select_], touchValue);
				}
				// Closing saves the system settings. The form still pops if that save throws.
				if (this.apdat_.IsPushSoftLabel(2))
				{
					try
					{
						this.apdat_.SaveSystem();
					}
					catch (Exception ex)
					{
						if (Config.PRINT)
						{
							Log.Info(ex);
						}
					}
					return base.Pop();
				}
			}
			else if (9 == this.type_)
			{
				// Manual pages wrap over manualTexts_. frame2_ wraps at int.MaxValue so it cannot
				// overflow.
				this.frame_ = (this.frame_ + 1) % 20;
				this.frame2_ = (this.frame2_ + 1) % 2147483647;
				int prevPage = this.page_;
				if (this.canvas_.CheckKeyPulse(1048576) || this.canvas_.CheckKeyRepeat(262144))
				{
					this.page_ = (this.page_ + 1) % this.apdat_.manualTexts_.Length;
				}
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.page_ = (this.page_ - 1 + this.apdat_.manualTexts_.Length) % this.apdat_.manualTexts_.Length;
				}
				// After a page change the new page is set and flushed, so it is shown whole and
				// not typed out.
				if (prevPage != this.page_)
				{
					this.textLay_.SetText(this.apdat_.manualTexts_[this.page_]);
					this.textLay_.Flush();
				}
				if (this.apdat_.IsPushSoftLabel(2, 1048576))
				{
					return base.Pop();
				}
			}
			else if (10 == this.type_)
			{
				// The save runs in steps kept in saveState_. Step 0 only moves to step 1, so
				// SaveGame runs on the form's second update and not its first. Step 1 saves and
				// sets text_ to either the success text or the failure text, which includes
				// saveLine_ and the exception. Step 2 waits for the close input.
				if (0 == this.saveState_)
				{
					this.saveState_ = 1;
				}
				else if (1 == this.saveState_)
				{
					try
					{
						this.apdat_.SaveGame();
						this.text_ = "ゲームセーブ完了";
					}
					catch (Exception ex)
					{
						if (Config.PRINT)
						{
							Log.Info(ex);
						}
						this.text_ = string.Concat(new object[]
						                           {
							"セーブに失敗しました【",
							this.apdat_.saveLine_,
							"】",
							ex
						});
					}
					this.saveState_ = 2;
				}
				else if (2 == this.saveState_ && this.apdat_.IsPushSoftLabel(2, 1048576))
				{
					return base.Pop();
				}
			}
			else if (11 == this.type_)
			{
				// Keys 65536 and 262144 wrap page_ over pagesNum_. Confirm also advances page_,
				// but it pops once it passes the last page and does not wrap.
				this.frame_ = (this.frame_ + 1) % 20;
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.page_ = (this.page_ - 1 + this.pagesNum_) % this.pagesNum_;
				}
				if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.page_ = (this.page_ + 1 + this.pagesNum_) % this.pagesNum_;
				}
				if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
				{
					this.page_++;
					if (this.page_ >= this.pagesNum_)
					{
						return base.Pop();
					}
				}
				if (this.apdat_.IsPushSoftLabel(2))
				{
					return base.Pop();
				}
			}
			else if (12 == this.type_)
			{
				// value1_ works as a countdown. Example: starting from 60, the form pops on its
				// 60th update.
				this.value1_--;
				if (this.value1_ <= 0)
				{
					return base.Pop();
				}
			}
			else if (13 == this.type_)
			{
				// Score tally. select_ is the row being counted up, and POINT_PAGE[page_] is the
				// row index where this page stops. On each frame the row grows by POINT_ADD,
				// clamped to its edPoints_ target. Example: a step of 10 toward 25 gives 10, 20,
				// 25, and then the next row starts. Confirm fills the row at once.
				if (this.select_ < SubForm.POINT_PAGE[this.page_])
				{
					this.edEffectPoints_[this.select_] = main.AppData.ClampMax(this.edEffectPoints_[this.select_] + SubForm.POINT_ADD[this.select_], this.edPoints_[this.select_]);
					if (this.edEffectPoints_[this.select_] >= this.edPoints_[this.select_] || this.canvas_.CheckKeyPulse(1048576))
					{
						this.edEffectPoints_[this.select_] = this.edPoints_[this.select_];
						this.select_++;
					}
				}
				else if (this.canvas_.CheckKeyPulse(1048576))
				{
					// After the second page, edPoints_[10] replaces the high score in
					// sysSave_.lngs[0] only if it is higher. Event 102 runs on a new record and
					// 103 otherwise.
					this.page_++;
					if (this.page_ >= 2)
					{
						int id = 103;
						if (this.apdat_.sysSave_.lngs[0] < this.edPoints_[10])
						{
							this.apdat_.sysSave_.lngs[0] = this.edPoints_[10];
							this.apdat_.sysSave_.strs[0] = this.apdat_.save_.strs[0];
							id = 102;
						}
						this.apdat_.ExecEvent(id, this.apdat_.save_.strs[0] + "\t" + main.AppData.CommaSeparate(this.edPoints_[10]), null);
						// Marks every chip model with type 7 and state 1, and every village
						// character whose type is not 3, as carried over, then saves that data
						// before event 104 and the pop.
						for (int i = 0; i < this.apdat_.chipModels_.Length; i++)
						{
							data.ChipModel chipModel = this.apdat_.chipModels_[i];
							if (chipModel != null && chipModel.type_ == 7 && chipModel.state_ == 1)
							{
								this.apdat_.takeChips_[i] = true;
							}
						}
						for (int j = 0; j < this.apdat_.characters_.Length; j++)
						{
							data.Character character = this.apdat_.characters_[j];
							if (character.CheckVillage() && character.type_ != 3)
							{
								this.apdat_.takeCharas_[j] = true;
							}
						}
						this.apdat_.SaveTakeData();
						this.apdat_.ExecEvent(104, null, null);
						return base.Pop();
					}
				}
			}
			else if (17 == this.type_)
			{
				// Build list laid out as a two-column grid. Even indices are the first column and
				// odd indices the second. selectMax is at least 5 and is forced odd so the last
				// row has both cells. Example: a list of 9 gives 8, then 9; a list of 4 gives 5.
				this.formMan_.DrawAllForms();
				if (this.frame_ >= 3)
				{
					int selectMax = 5;
					if (this.buildList_[this.buildCategory_].Length - 1 > selectMax)
					{
						selectMax = this.buildList_[this.buildCategory_].Length - 1;
					}
					if (selectMax % 2 == 0)
					{
						selectMax++;
					}
					int prevCategory = this.buildCategory_;
					int prevSelect = this.select_;
					int categoryDir = 0;
					// Key 131072 moves up one row. From the top row it wraps to the bottom row in
					// the same column. Example: with selectMax 9, select_ 1 goes to 9, and select_
					// 0 goes to 9 and then to 8 to stay in column 0.
					if (this.canvas_.CheckKeyRepeat(131072))
					{
						if (this.select_ - 2 >= 0)
						{
							this.select_ -= 2;
						}
						else
						{
							int column = this.select_ % 2;
							this.select_ = selectMax;
							if (this.select_ % 2 != column)
							{
								this.select_ = this.select_ - 1;
								this.select_ = main.AppData.ClampMin(this.select_, 0);
							}
						}
					}
					// Key 524288 moves down one row and wraps to the top row in the same column.
					// From index 0 or 1, that gives 0 or 1.
					if (this.canvas_.CheckKeyRepeat(524288))
					{
						if (this.select_ + 2 <= selectMax)
						{
							this.select_ += 2;
						}
						else
						{
							int column = this.select_ % 2;
							this.select_ = 0;
							if (this.select_ % 2 != column)
							{
								this.select_ = this.select_ + 1;
								this.select_ = main.AppData.ClampMax(this.select_, selectMax);
							}
						}
					}
					// Key 65536 in the second column moves to the first. In the first column it
					// switches to the previous category. Key 262144 does the mirror image.
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						if (this.select_ % 2 == 1)
						{
							this.select_--;
						}
						else
						{
							categoryDir = -1;
						}
					}
					if (this.canvas_.CheckKeyRepeat(262144))
					{
						if (this.select_ % 2 == 0)
						{
							this.select_++;
						}
						else
						{
							categoryDir = 1;
						}
					}
					// Categories cycle through three. Changing category resets scroll and
					// selection. Going back lands on index 1, the second-column cell of the first
					// row.
					if (categoryDir != 0)
					{
						this.buildCategory_ = (this.buildCategory_ + categoryDir + 3) % 3;
						this.scrollValue_ = 0;
						this.select_ = 0;
						if (categoryDir == -1)
						{
							this.select_++;
						}
					}
					// When the selection changes, the left soft label becomes entry 7 (info) only
					// for a real chip entry whose model has flag 64. Otherwise both labels come
					// from configData_ for this type.
					if (prevCategory != this.buildCategory_ || prevSelect != this.select_)
					{
						if (this.select_ < this.buildList_[this.buildCategory_].Length && this.buildList_[this.buildCategory_][this.select_][0] >= 0 && this.apdat_.chipModels_[this.buildList_[this.buildCategory_][this.select_][1]].Check(64))
						{
							this.SetSoftLabel(main.AppData.softLabels_[7], main.AppData.softLabels_[configData_[this.type_][1]], null, null);
						}
						else
						{
							this.SetSoftLabel(main.AppData.softLabels_[configData_[this.type_][0]], main.AppData.softLabels_[configData_[this.type_][1]], null, null);
						}
					}
					// Keeps the selected row within the three visible rows. Example: row 5 with
					// scrollValue_ 2 gives scrollValue_ 3.
					int row = this.select_ / 2;
					if (row >= this.scrollValue_ + 3)
					{
						this.scrollValue_ = row - 2;
					}
					if (row < this.scrollValue_)
					{
						this.scrollValue_ = row;
					}
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (this.select_ < this.buildList_[this.buildCategory_].Length)
						{
							// Element 0 of an entry is -1 for destruct mode or -2 for replace
							// mode. Any other value means element 1 is a chip model index.
							int[] buildEntry = this.buildList_[this.buildCategory_][this.select_];
							if (-1 == buildEntry[0])
							{
								if (this.apdat_.frmGame_.DestructMode())
								{
									return this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, false);
								}
							}
							else if (-2 == buildEntry[0])
							{
								if (this.apdat_.frmGame_.ReplaceMode(null))
								{
									return this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, false);
								}
							}
							else
							{
								data.ChipModel chipModel = this.apdat_.chipModels_[buildEntry[1]];
								int price = chipModel.price_;
								// Models with flag 128 need stock in hand. When none is held, the
								// message depends on whether any of that model is already placed
								// on the map.
								if (chipModel.Check(128) && chipModel.haveNum_ <= 0)
								{
									if (this.apdat_.map_.modelTable_[chipModel.id_].Size() == 0)
									{
										return base.Push(MakeDialog("その施設は持っていません"));
									}
									return base.Push(MakeDialog("在庫がありません<br>既存の施設を撤去してください"));
								}
								else if (!this.apdat_.CheckMoney(price))
								{
									return base.Push(MakeDialog("資金が足りません"));
								}
								else if (this.apdat_.frmGame_.BuildMode(buildEntry[1], true))
								{
									// After a successful BuildMode, control passes to the game
									// form. Bits 512 and 1024 of save_.ints[11] make each
									// placement hint appear only once.
									this.apdat_.frmGame_.buildEffectWait_ = 0;
									this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, false);
									if (this.apdat_.frmGame_.state_ == 1 && !BitUtil.Check(this.apdat_.save_.ints[11], 512))
									{
										base.Push(MakeTalkForm(0, "画面をスクロールしながら建てる場所を選びます。建物をタッチしながら動かせば細かい調整もできます。", string.Empty));
										this.apdat_.save_.ints[11] |= 512;
									}
									else if (this.apdat_.frmGame_.state_ == 2 && !BitUtil.Check(this.apdat_.save_.ints[11], 1024))
									{
										base.Push(MakeTalkForm(0, LT("これから<0>を敷きます!!<br>敷き始めたい場所をタッチで決めると、そのままドラッグで<0>を伸ばせます。", chipModel.name_), string.Empty));
										this.apdat_.save_.ints[11] |= 1024;
									}
									return true;
								}
							}
						}
					}
					else if (this.apdat_.IsPushSoftLabel(7))
					{
						// Soft label 7 opens the info form (type 18) for the model of the selected
						// entry.
						SubForm infoForm = new SubForm(18);
						infoForm.chipModel_ = this.apdat_.chipModels_[this.buildList_[this.buildCategory_][this.select_][1]];
						return base.Push(infoForm);
					}
				}
				if (this.apdat_.IsPushSoftLabel(2))
				{
					return base.Pop();
				}
			}
			else if (18 == this.type_)
			{
				if (null != this.dialog_)
				{
					// A sale-item picker (type 19) returns -99 on cancel, and that leaves
					// saleItem_ unchanged. A confirmed detail form (type 21) closes this form too.
					if (this.dialog_.type_ == 19)
					{
						if (-99 != this.dialog_.result_)
						{
							this.building_.saleItem_ = this.dialog_.result_;
						}
					}
					else if (21 == this.dialog_.type_ && 0 == this.dialog_.result_)
					{
						return base.Pop();
					}
					this.dialog_ = null;
				}
				game.Human human = null;
				if (this.building_ != null && null != this.building_.human_)
				{
					human = this.building_.human_;
				}
				int prevPage = this.page_;
				// page_ wraps over tabs_. Switching tabs resets scroll and selection.
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
				}
				if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.page_ = (this.page_ + 1) % this.tabs_.Length;
				}
				if (prevPage != this.page_)
				{
					this.scrollValue_ = 0;
					this.select_ = 0;
				}
				int tab = this.tabs_[this.page_];
				if (this.apdat_.IsPushSoftLabel(9))
				{
					// Renaming goes through a text panel. The new name is applied inside its
					// callback, and only when it is non-null and different; isNameChange_ is set
					// then. The callback also redraws all forms.
					kfw.panel.MainPanel mainPanel = new kfw.panel.MainPanel(LT("施設の名前変更"), this.building_.name_, 10);
					mainPanel.Show(this.canvas_, delegate(string name)
					{
						if (name != null && !this.building_.name_.Equals(name))
						{
							this.building_.name_ = name;
							this.building_.isNameChange_ = true;
						}
						this.formMan_.DrawAllForms();
					});
					return true;
				}
				if (0 == tab)
				{
					// On the first tab, confirm does one of three things depending on the model
					// type: opens the sale-item picker, opens the resident's details, or opens the
					// materials list.
					if (this.building_ != null && 3 == this.chipModel_.type_ && this.canvas_.CheckKeyPulse(1048576))
					{
						this.dialog_ = new SubForm(19);
						this.dialog_.chipModel_ = this.chipModel_;
						this.dialog_.mapchip_ = this.mapchip_;
						return base.Push(this.dialog_);
					}
					else if (this.building_ != null && 1 == this.chipModel_.type_ && null != this.building_.human_ && this.canvas_.CheckKeyPulse(1048576))
					{
						this.dialog_ = new SubForm(21);
						this.dialog_.human_ = this.building_.human_;
						return base.Push(this.dialog_);
					}
					else if (this.building_ != null && 5 == this.chipModel_.type_ && this.canvas_.CheckKeyPulse(1048576))
					{
						SubForm materialForm = new SubForm(SubForm.TYPE_MATERIAL);
						// Model ids 111 and 112 open the materials list with row 1 or row 2
						// selected.
						if (111 == this.chipModel_.id_)
						{
							materialForm.select_ = 1;
						}
						if (112 == this.chipModel_.id_)
						{
							materialForm.select_ = 2;
						}
						return base.Push(materialForm);
					}
				}
				else if (1 == tab)
				{
					if (this.canvas_.CheckKeyRepeat(131072))
					{
						this.scrollValue_ = main.AppData.ClampMin(this.scrollValue_ - 1, 0);
					}
					else if (this.canvas_.CheckKeyRepeat(524288))
					{
						// The scroll stops at ary1_.Size() - 7, and never goes below 0. Example:
						// 10 entries allow scrolling up to 3.
						this.scrollValue_ = main.AppData.ClampMax(this.scrollValue_ + 1, main.AppData.ClampMin(this.ary1_.Size() - 7, 0));
					}
				}
				if (this.apdat_.IsPushSoftLabel(2))
				{
					return base.Pop();
				}
			}
			else if (19 == this.type_)
			{
				// The picker pops with the chosen value from list1_, or with -99 on cancel, which
				// the facility screen checks.
				this.ScrollControl(this.list1_.Length, 6);
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					return this.Pop(this.list1_[this.select_]);
				}
				if (this.apdat_.IsPushSoftLabel(2))
				{
					return this.Pop(-99);
				}
			}
			else if (20 == this.type_)
			{
				if (null != this.dialog_)
				{
					// A confirmed march setup (type 30) with at least one member readies the war,
					// runs event 134 and queues a fade and a form change before popping. A
					// confirmed dialog of type 1 uses up one save_.ints[33] and opens the
					// territory.
					if (30 == this.dialog_.type_ && 0 == this.dialog_.result_ && this.dialog_.list1_.Length > 0)
					{
						data.LordData lordData = this.apdat_.lordData_[this.territoryData_.lord_];
						this.WarReady(lordData, this.dialog_.list1_);
						this.apdat_.save_.ints[13] = this.apdat_.GetBattleForceTalker();
						this.apdat_.ExecEvent(134, this.territoryData_.name_, null);
						this.apdat_.warMarchTimeMax_ = -1;
						this.apdat_.frmAction_.lord_ = lordData;
						this.apdat_.frmGame_.AddCommandFade(1);
						this.apdat_.frmGame_.AddCommandChangeForm(3);
						return base.Pop();
					}
					else if (1 == this.dialog_.type_ && 0 == this.dialog_.result_)
					{
						this.apdat_.save_.ints[33]--;
						this.apdat_.frmGame_.OpenTerritory(this.territoryData_.id_);
						return base.Pop();
					}
				}
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					// A territory without flag 32 can be exchanged only while save_.ints[33] is
					// positive. A flagged territory with capture_ set opens the march setup for
					// its lord.
					if (!this.territoryData_.Check(32))
					{
						if (this.apdat_.save_.ints[33] > 0)
						{
							return this.Push("土地の権利証と交換します", SubForm.BUTTONSTR_HAI_IIE);
						}
					}
					else if (this.territoryData_.capture_)
					{
						this.dialog_ = new SubForm(30);
						this.dialog_.lordData_ = this.apdat_.lordData_[this.territoryData_.lord_];
						return base.Push(this.dialog_);
					}
				}
				else if (this.apdat_.IsPushSoftLabel(2))
				{
					return this.Pop(-99);
				}
			}
			else if (21 == this.type_ || 28 == this.type_)
			{
				// On the hire screen (type 28), a confirmed answer pays the character's cost,
				// counts the hire in save_.ints[39] and adds the villager before popping.
				if (null != this.dialog_ && 28 == this.type_ && 0 == this.dialog_.result_)
				{
					data.Character employChara = this.apdat_.characters_[this.list1_[this.page_]];
					this.apdat_.SubMoney(employChara.GetCost(), 5);
					this.apdat_.save_.ints[39]++;
					this.apdat_.frmGame_.AppearNewVillager(employChara);
					return base.Pop();
				}
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
				}
				else if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
				}
				data.Character chara = this.apdat_.characters_[this.list1_[this.page_]];
				// The tab comes from tabs_[tab_], while page_ picks the character from list1_.
				int tab = this.tabs_[this.tab_];
				if (1 == tab)
				{
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (!this.apdat_.CheckMoney(chara.GetCost()))
						{
							return this.Push("お金が足りません");
						}
						return this.Push(LT("<0>を支払い、<br>里の仲間に加えます", YEN((long)chara.GetCost())), SubForm.BUTTONSTR_HAI_IIE);
					}
					else if (this.apdat_.IsPushSoftLabel(2))
					{
						return base.Pop();
					}
				}
				else if (2 == tab)
				{
					// The level-up cost is paid before the level-up form (type 34) is pushed.
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (!chara.CheckMaxLevel())
						{
							int levelUpCost = chara.GetLevelUpCost();
							if (!this.apdat_.CheckMoney(levelUpCost))
							{
								return this.Push("お金が足りません");
							}
							this.apdat_.SubMoney(levelUpCost, 5);
							SubForm levelUpForm = new SubForm(34);
							levelUpForm.chara_ = chara;
							return base.Push(levelUpForm);
						}
					}
					else if (this.apdat_.IsPushSoftLabel(2))
					{
						return base.Pop();
					}
				}
				else
				{
					// There is one row per equipment slot, plus one extra row at the end. Example:
					// three slots give rows 0–3, and confirm on row 3 runs event 190.
					int rowCount = chara.equip_.Length + 1;
					if (this.canvas_.CheckKeyRepeat(131072))
					{
						this.select_ = (this.select_ - 1 + rowCount) % rowCount;
					}
					else if (this.canvas_.CheckKeyRepeat(524288))
					{
						this.select_ = (this.select_ + 1 + rowCount) % rowCount;
					}
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (this.select_ < chara.equip_.Length)
						{
							SubForm equipForm = new SubForm(SubForm.TYPE_EQUIP);
							equipForm.chara_ = chara;
							equipForm.page_ = this.select_;
							return base.Push(equipForm);
						}
						this.apdat_.ExecEvent(190);
					}
					else
					{
						if (this.apdat_.IsPushSoftLabel(2))
						{
							return base.Pop();
						}
						if (this.apdat_.IsPushSoftLabel(8))
						{
							chara.SetEquip(this.select_, -1);
						}
					}
				}
				// Soft label 6 looks for the character's human in the village. If found, the game
				// state changes and that human is caught. Otherwise it shows a popup, after first
				// removing earlier popups with id 100. Both paths pop with 0.
				if (this.apdat_.IsPushSoftLabel(6))
				{
					game.Human human = this.apdat_.SearchHuman(chara.id_);
					if (null != human)
					{
						this.apdat_.frmGame_.ChangeState(0);
						this.apdat_.frmGame_.StartCatch(human);
						return this.Pop(0);
					}
					this.apdat_.RemovePopupMessages(100);
					this.apdat_.AddPopupMessage(0, LT("<co=200,0,0><0>さんは里にいません</co>", chara.name_), 100, 22, SubForm.TYPE_DIALOG2, 0);
					this.apdat_.frmGame_.ChangeState(0);
					return this.Pop(0);
				}
			}
			else if (22 == this.type_ || SubForm.TYPE_TAKECHARA == this.type_)
			{
				if (null != this.dialog_)
				{
					// When the equipment form returns, its page_ (the slot) goes back into
					// value1_. When a detail form returns, a confirmed result closes this list;
					// otherwise the detail's last page_ becomes select_, and the scroll is
					// refreshed.
					if (this.dialog_.type_ == SubForm.TYPE_EQUIP)
					{
						this.value1_ = this.dialog_.page_;
					}
					else
					{
						if (this.dialog_.type_ == 21 && 0 == this.dialog_.result_)
						{
							return base.Pop();
						}
						this.select_ = this.dialog_.page_;
						this.ScrollUpdate(this.list1_.Length, 7);
					}
					this.dialog_ = null;
				}
				this.ScrollControl(this.list1_.Length, 7);
				// On tab 8, value1_ picks one of four equipment columns, 0–3. Stepping past either
				// end moves to the next tab. Entering tab 8 from the right starts at column 3, and
				// from the left at column 0.
				if (this.tabs_[this.page_] == 8)
				{
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						this.value1_--;
					}
					else if (this.canvas_.CheckKeyRepeat(262144))
					{
						this.value1_++;
					}
					if (this.value1_ < 0)
					{
						this.value1_ = 0;
						this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
					}
					else if (this.value1_ >= 4)
					{
						this.value1_ = 3;
						this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
					}
				}
				else if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
					if (this.tabs_[this.page_] == 8)
					{
						this.value1_ = 3;
					}
				}
				else if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
					if (this.tabs_[this.page_] == 8)
					{
						this.value1_ = 0;
					}
				}
				// The character-pick variant pops with select_. Otherwise, confirm opens either
				// the equipment form for the chosen slot or the detail form. The detail form gets
				// arg2_ 0 on tab 2 and -1 on any other tab.
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					if (SubForm.TYPE_TAKECHARA == this.type_)
					{
						return this.Pop(this.select_);
					}
					if (this.tabs_[this.page_] == 8)
					{
						this.dialog_ = new SubForm(SubForm.TYPE_EQUIP);
						this.dialog_.chara_ = this.apdat_.characters_[this.list1_[this.select_]];
						this.dialog_.page_ = this.value1_;
						return base.Push(this.dialog_);
					}
					this.dialog_ = new SubForm(21);
					this.dialog_.list1_ = this.list1_;
					this.dialog_.page_ = this.select_;
					this.dialog_.arg1_ = this.arg1_;
					this.dialog_.arg2_ = -1;
					if (this.tabs_[this.page_] == 2)
					{
						this.dialog_.arg2_ = 0;
					}
					return base.Push(this.dialog_);
				}
				else if (this.apdat_.IsPushSoftLabel(2))
				{
					return base.Pop();
				}
				else if (this.apdat_.IsPushSoftLabel(16))
				{
					// The sort menu receives the same list1_ and selectList_ array objects, not
					// copies.
					SubForm sortMenu = new SubForm(SubForm.TYPE_SORT_MENU);
					sortMenu.list1_ = this.list1_;
					sortMenu.selectList_ = this.selectList_;
					return base.Push(sortMenu);
				}
			}
			else if (31 == this.type_)
			{
				this.ScrollControl(this.list1_.Length, 6);
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
				}
				else if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
				}
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					// Confirm toggles whether the entry under the cursor joins. Closing checks the
					// number of selected members against GetBattleForceMax, where -1 means no
					// limit.
					this.selectList_[this.select_] = !this.selectList_[this.select_];
				}
				else
				{
					if (this.apdat_.IsPushSoftLabel(2))
					{
						int memberCount = 0;
						int totalCost = 0;
						for (int k = 0; k < this.selectList_.Length; k++)
						{
							if (this.selectList_[k])
							{
								totalCost += this.apdat_.characters_[this.list1_[k]].GetCost();
								memberCount++;
							}
						}
						int battleForceMax = this.apdat_.GetBattleForceMax(this.lordData_);
						if (-1 != battleForceMax && memberCount > battleForceMax)
						{
							return this.Push("参加出来る最大人数を<br>超えています");
						}
						return base.Pop();
					}
					else if (this.apdat_.IsPushSoftLabel(14))
					{
						// The detail view opens only for an entry that is not -1.
						if (this.list1_[this.select_] != -1)
						{
							SubForm charaInfo = new SubForm(21);
							charaInfo.list1_ = this.list1_;
							charaInfo.page_ = this.select_;
							return base.Push(charaInfo);
						}
					}
					else if (this.apdat_.IsPushSoftLabel(16))
					{
						SubForm sortMenu = new SubForm(SubForm.TYPE_SORT_MENU);
						sortMenu.list1_ = this.list1_;
						sortMenu.selectList_ = this.selectList_;
						sortMenu.arg1_ = 1;
						return base.Push(sortMenu);
					}
				}
			}
			else
			{
				if (23 == this.type_ || 24 == this.type_ || 25 == this.type_ || 26 == this.type_)
				{
					if (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))
					{
						this.frame_ = 27;
					}
					// These screens ignore input until frame_ reaches 27. With DEBUG_CMD, key 64
					// jumps there; after that, confirm closes the screen.
					if (this.frame_ >= 27)
					{
						this.apdat_.resCom_.seb[48].Frame();
						if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
						{
							return base.Pop();
						}
					}
				}
				else if (27 == this.type_)
				{
					if (null != this.dialog_)
					{
						// A confirmed march setup sends its member list to WarReady. Lord types 1
						// and 5 with no members run event 123 and queue no march. Types 1 and 5
						// with members set the talker and run event 122 or 192. Every other type
						// sets the talker, runs event 155 or 156, and queues the fade and form
						// change.
						if (0 == this.dialog_.result_)
						{
							data.LordData lordData = this.apdat_.lordData_[this.list1_[this.page_]];
							int[] members = this.dialog_.list1_;
							if (3 == lordData.type_)
							{
								this.apdat_.save_.ints[51] = 0;
							}
							this.WarReady(lordData, members);
							if (1 == lordData.type_)
							{
								if (members.Length == 0)
								{
									this.apdat_.ExecEvent(123);
								}
								else
								{
									this.apdat_.save_.ints[13] = this.apdat_.GetBattleForceTalker();
									this.apdat_.ExecEvent(122);
								}
							}
							else if (5 == lordData.type_)
							{
								if (members.Length == 0)
								{
									this.apdat_.ExecEvent(123);
								}
								else
								{
									this.apdat_.save_.ints[13] = this.apdat_.GetBattleForceTalker();
									this.apdat_.ExecEvent(192);
								}
							}
							else
							{
								this.apdat_.save_.ints[13] = this.apdat_.GetBattleForceTalker();
								if (2 == lordData.type_)
								{
									this.apdat_.ExecEvent(155, lordData.name_, null);
								}
								else if (4 == lordData.type_)
								{
									this.apdat_.ExecEvent(155, lordData.name_, null);
								}
								else
								{
									this.apdat_.ExecEvent(156, lordData.name_, null);
								}
								this.apdat_.warMarchTimeMax_ = -1;
								this.apdat_.frmAction_.lord_ = lordData;
								this.apdat_.frmGame_.AddCommandFade(1);
								this.apdat_.frmGame_.AddCommandChangeForm(3);
							}
							return base.Pop();
						}
						this.dialog_ = null;
					}
					int prevPage = this.page_;
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
					}
					else if (this.canvas_.CheckKeyRepeat(262144))
					{
						this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
					}
					// The preview fighters are rebuilt when none exist or the lord changes. There
					// is one slot for each of the four soldier types. A slot with soldiersChara_
					// -1 uses the first joined character of that soldier type. Otherwise it uses
					// the first character of the series table entry. An empty slot stays null.
					if (null == this.apdat_.viewFighters_ || this.page_ != prevPage)
					{
						this.apdat_.viewFighters_ = new FastVector();
						data.LordData lordData = this.apdat_.lordData_[this.list1_[this.page_]];
						for (int l = 0; l < 4; l++)
						{
							data.Character chara = null;
							if (lordData.soldiersChara_[l] == -1)
							{
								for (int m = 0; m < lordData.joinCharacters_.Length; m++)
								{
									if (lordData.joinCharacters_[m][0] != -1 && this.apdat_.characters_[lordData.joinCharacters_[m][0]].GetSoldierType() == l)
									{
										chara = this.apdat_.characters_[lordData.joinCharacters_[m][0]];
										break;
									}
								}
							}
							else
							{
								chara = data.Character.seriesTable_[lordData.soldiersChara_[l]][0];
							}
							if (chara == null)
							{
								this.apdat_.viewFighters_.AddElement(null);
							}
							else
							{
								battle.Fighter fighter = new battle.Fighter(0, chara.id_);
								this.apdat_.viewFighters_.AddElement(fighter);
								// A pet with flag 8 gets its own fighter linked through partner_,
								// and the owner's posture_ becomes 2. The pet fighter is not added
								// to viewFighters_.
								data.Character pet = chara.GetPet();
								if (pet != null && pet.Check(8))
								{
									battle.Fighter petFighter = new battle.Fighter(2, pet.id_);
									petFighter.partner_ = fighter;
									fighter.partner_ = petFighter;
									fighter.posture_ = 2;
								}
							}
						}
					}
					for (int n = 0; n < this.apdat_.viewFighters_.elementCount; n++)
					{
						if (this.apdat_.viewFighters_.elementData[n] != null)
						{
							battle.Fighter fighter = (battle.Fighter)this.apdat_.viewFighters_.elementData[n];
							fighter.Update();
							fighter.Move();
						}
					}
					// Lord id 0 opens form 33. Other lords start battle setup only while warLord_
					// is -1. Lord type 3 with save_.ints[53] positive runs event 185 instead.
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						data.LordData lordData = this.apdat_.lordData_[this.list1_[this.page_]];
						if (0 == lordData.id_)
						{
							SubForm powerUpForm = new SubForm(33);
							return base.Push(powerUpForm);
						}
						if (-1 == this.apdat_.warLord_ && 3 == lordData.type_ && 0 < this.apdat_.save_.ints[53])
						{
							this.apdat_.ExecEvent(185);
						}
						else if (-1 == this.apdat_.warLord_ && 1 == lordData.state_)
						{
							this.dialog_ = new SubForm(30);
							this.dialog_.lordData_ = lordData;
							return base.Push(this.dialog_);
						}
					}
					else if (this.apdat_.IsPushSoftLabel(2))
					{
						return base.Pop();
					}
				}
				else if (29 == this.type_)
				{
					// While a dialog's result_ stays 0, every frame returns here before any input
					// is read.
					if (null != this.dialog_)
					{
						if (0 == this.dialog_.result_)
						{
							return true;
						}
						this.dialog_ = null;
					}
					this.frame_ = (this.frame_ + 1) % 20;
					int prevPage = this.page_;
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
					}
					if (this.canvas_.CheckKeyRepeat(262144))
					{
						this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
					}
					// On a tab change, the cursor keeps its position relative to the visible top
					// and is clamped to the new tab's size minus one.
					if (prevPage != this.page_)
					{
						this.select_ = main.AppData.ClampMax(this.select_ - this.scrollValue_, this.qary1_[this.page_].Size() - 1);
						this.scrollValue_ = 0;
					}
					java.util.Vector vector = this.qary1_[this.page_];
					if (vector.Size() > 0)
					{
						this.ScrollControl(vector.Size(), 6);
					}
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (vector.Size() > 0)
						{
							// A purchase pays the price, counts it in buyNum_ and stock_, and
							// raises the price. Limited stock is decremented only when saleNum_ is
							// positive and not infinite. When it reaches zero, the item is removed
							// from every tab, and the backwards loop keeps the removals from
							// skipping entries.
							data.ItemData itemData = this.apdat_.itemData_[((java.lang.JInteger)vector.ElementAt(this.select_)).IntValue()];
							if (!this.apdat_.CheckMoney(itemData.price_))
							{
								return base.Push(MakeDialog("お金が足りません"));
							}
							this.apdat_.SubMoney(itemData.price_, 3);
							itemData.buyNum_++;
							itemData.stock_++;
							itemData.RaisePrice();
							if (itemData.saleNum_ > 0 && !itemData.infinitySale_ && (itemData.saleNum_ -= 1) <= 0)
							{
								for (int tab = 0; tab < this.qary1_.Length; tab++)
								{
									for (int index = this.qary1_[tab].Size() - 1; index >= 0; index--)
									{
										int itemId = ((java.lang.JInteger)this.qary1_[tab].ElementAt(index)).IntValue();
										if (itemId == itemData.id_)
										{
											this.qary1_[tab].RemoveElementAt(index);
										}
									}
								}
							}
							SubForm scriptForm = this.apdat_.ExecuteScript(itemData.purchaseScript_, true, null, null, 0);
							// When the first tab becomes empty, the shop runs event 115, clears
							// new_ on the items marked in list2_, and closes. Otherwise the cursor
							// is clamped to the shortened list, and event 116 runs.
							if (this.qary1_[0].Size() == 0)
							{
								this.apdat_.ExecEvent(115);
								for (int itemId = 0; itemId < this.list2_.Length; itemId++)
								{
									if (this.list2_[itemId] > 0)
									{
										this.apdat_.itemData_[itemId].new_ = false;
									}
								}
								return base.Pop();
							}
							this.select_ = main.AppData.ClampMax(this.select_, vector.Size() - 1);
							this.ScrollUpdate(vector.Size(), 6);
							this.apdat_.ExecEvent(116);
						}
					}
					else
					{
						if (this.apdat_.IsPushSoftLabel(2))
						{
							// Closing runs event 115 only if it has not run before, then clears
							// the new_ marks the same way as above.
							if (!this.apdat_.CheckAlreadyEvent(115))
							{
								this.apdat_.ExecEvent(115, null, null);
							}
							for (int itemId = 0; itemId < this.list2_.Length; itemId++)
							{
								if (this.list2_[itemId] > 0)
								{
									this.apdat_.itemData_[itemId].new_ = false;
								}
							}
							return base.Pop();
						}
						if (this.apdat_.IsPushSoftLabel(11))
						{
							// Soft label 11 toggles mode_ between 0 and 1.
							this.mode_ = (this.mode_ + 1) % 2;
						}
					}
				}
				else if (30 == this.type_)
				{
					bool membersChanged = false;
					// When the member picker (type 31) returns, list1_ is rebuilt from its
					// selected entries in picker order. Every character's join_ flag is cleared,
					// and then the flag is set for each member. membersChanged forces the preview
					// to rebuild.
					if (null != this.dialog_)
					{
						java.util.Vector memberVec = new java.util.Vector();
						for (int index = 0; index < this.dialog_.selectList_.Length; index++)
						{
							if (this.dialog_.selectList_[index])
							{
								memberVec.AddElement(new java.lang.JInteger(this.dialog_.list1_[index]));
							}
						}
						this.list1_ = this.apdat_.IntegerVectorToIntAry(memberVec);
						for (int charaIndex = 0; charaIndex < this.apdat_.characters_.Length; charaIndex++)
						{
							this.apdat_.characters_[charaIndex].join_ = false;
						}
						for (int index = 0; index < this.list1_.Length; index++)
						{
							this.apdat_.characters_[this.list1_[index]].join_ = true;
						}
						membersChanged = true;
						this.dialog_ = null;
					}
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						// select_ cycles through the three actions: members, formation, march.
						this.select_ = (this.select_ - 1 + 3) % 3;
					}
					if (this.canvas_.CheckKeyRepeat(262144))
					{
						this.select_ = (this.select_ + 1 + 3) % 3;
					}
					if (null == this.apdat_.viewFighters_ || membersChanged)
					{
						// Each member gets a war-mode fighter, tagged with its soldier type and
						// flag 2. A pet is placed 8 units behind on x and 3 on z. A bubble sort
						// then orders the fighters by soldierType_ ascending.
						this.apdat_.viewFighters_ = new FastVector();
						for (int num41 = 0; num41 < this.list1_.Length; num41++)
						{
							data.Character chara = this.apdat_.characters_[this.list1_[num41]];
							battle.Fighter fighter = new battle.Fighter(0, chara.id_);
							fighter.warMode_ = true;
							fighter.soldierType_ = chara.GetSoldierType();
							fighter.flag_ |= 2;
							this.apdat_.viewFighters_.AddElement(fighter);
							data.Character pet = chara.GetPet();
							if (pet != null && pet.Check(8))
							{
								battle.Fighter petFighter = new battle.Fighter(2, pet.id_);
								petFighter.x_ = fighter.x_ - 8f;
								petFighter.z_ = fighter.z_ - 3f;
								petFighter.partner_ = fighter;
								fighter.partner_ = petFighter;
								fighter.posture_ = 2;
							}
						}
						for (int i = 0; i < this.apdat_.viewFighters_.elementCount - 1; i++)
						{
							for (int j = this.apdat_.viewFighters_.elementCount - 1; j > i; j--)
							{
								battle.Fighter prevFighter = (battle.Fighter)this.apdat_.viewFighters_.elementData[j - 1];
								battle.Fighter nextFighter = (battle.Fighter)this.apdat_.viewFighters_.elementData[j];
								if (prevFighter.soldierType_ > nextFighter.soldierType_)
								{
									main.AppData.ArrayChange(this.apdat_.viewFighters_, j - 1, j);
								}
							}
						}
					}
					for (int i = 0; i < this.apdat_.viewFighters_.elementCount; i++)
					{
						battle.Fighter fighter = (battle.Fighter)this.apdat_.viewFighters_.elementData[i];
						fighter.Update();
						fighter.Move();
					}
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (0 == this.select_)
						{
							// The picker lists characters with type 0 and state 2; when there are
							// none, a message is shown instead. Current members are found with
							// Search and pre-selected. The pass that follows moves the selected
							// entries to the front and keeps their order. Example: F,T,F,T becomes
							// T,T,F,F.
							this.dialog_ = new SubForm(31);
							this.dialog_.lordData_ = this.lordData_;
							bool[] joinable = new bool[this.apdat_.characters_.Length];
							for (int charaIndex = 0; charaIndex < this.apdat_.characters_.Length; charaIndex++)
							{
								data.Character chara = this.apdat_.characters_[charaIndex];
								if (0 == chara.type_ && 2 == chara.state_)
								{
									joinable[charaIndex] = true;
								}
							}
							java.util.Vector joinableVec = new java.util.Vector();
							for (int charaIndex = 0; charaIndex < joinable.Length; charaIndex++)
							{
								if (joinable[charaIndex])
								{
									joinableVec.AddElement(new java.lang.JInteger(charaIndex));
								}
							}
							if (joinableVec.Size() == 0)
							{
								return this.Push("参加出来る人がいません");
							}
							this.dialog_.list1_ = this.apdat_.IntegerVectorToIntAry(joinableVec);
							this.dialog_.selectList_ = new bool[joinableVec.Size()];
							for (int i = 0; i < this.list1_.Length; i++)
							{
								int listIndex = this.list1_[i];
								listIndex = main.AppData.Search(this.dialog_.list1_, listIndex);
								if (listIndex != -1)
								{
									this.dialog_.selectList_[listIndex] = true;
								}
							}
							for (int i = 0; i < this.dialog_.selectList_.Length; i++)
							{
								for (int j = this.dialog_.selectList_.Length - 1; j > i; j--)
								{
									if (!this.dialog_.selectList_[j - 1] && this.dialog_.selectList_[j])
									{
										main.AppData.ArrayChange(this.dialog_.selectList_, j - 1, j);
										main.AppData.ArrayChange(this.dialog_.list1_, j - 1, j);
									}
								}
							}
							return base.Push(this.dialog_);
						}
						else if (1 == this.select_)
						{
							if (this.list1_.Length == 0)
							{
								return this.Push("参加者がいません");
							}
							SubForm formationForm = new SubForm(SubForm.TYPE_FORMATION);
							formationForm.list1_ = this.list1_;
							return base.Push(formationForm);
						}
						else if (2 == this.select_)
						{
							// A march needs at least one member and enough money for GetMarchCost.
							// It then pays and pops with 0. The type 20 and type 27 screens treat
							// result_ 0 from this form as the go-ahead.
							if (this.list1_.Length == 0)
							{
								return this.Push("最低１人は参加してください");
							}
							int marchCost = this.lordData_.GetMarchCost(this.list1_);
							if (!this.apdat_.CheckMoney(marchCost))
							{
								return this.Push("お金が足りません");
							}
							this.apdat_.SubMoney(marchCost, 1);
							return this.Pop(0);
						}
					}
					else if (this.apdat_.IsPushSoftLabel(2))
					{
						return base.Pop();
					}
				}
				else if (32 == this.type_)
				{
					if (null != this.dialog_)
					{
						// Confirming research runs the item's lab script, sets its state to 2 and
						// pays labCost_. It stores the item id in save_.ints[25] with progress 0
						// in ints[26], clears the new_ marks and shows a popup before closing.
						if (0 == this.dialog_.result_)
						{
							data.ItemData itemData = this.apdat_.itemData_[this.list1_[this.select_]];
							this.apdat_.ExecuteScript(itemData.labScript_, true, null, null, 0);
							itemData.ChangeState(2);
							this.apdat_.SubMoney(itemData.labCost_, 6);
							this.apdat_.save_.ints[25] = itemData.id_;
							this.apdat_.save_.ints[26] = 0;
							for (int itemId = 0; itemId < this.list2_.Length; itemId++)
							{
								if (this.list2_[itemId] > 0)
								{
									this.apdat_.itemData_[itemId].new_ = false;
								}
							}
							this.apdat_.AddPopupMessage(0, LT("『<co=0,0,255><0></co>』の研究開始", itemData.name_));
							return base.Pop();
						}
						this.dialog_ = null;
					}
					this.ScrollControl(this.list1_.Length, 6);
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						// With nothing left to research, confirm just clears the new_ marks and
						// closes.
						if (this.list1_.Length == 0)
						{
							for (int itemId = 0; itemId < this.list2_.Length; itemId++)
							{
								if (this.list2_[itemId] > 0)
								{
									this.apdat_.itemData_[itemId].new_ = false;
								}
							}
							return base.Pop();
						}
						data.ItemData itemData = this.apdat_.itemData_[this.list1_[this.select_]];
						if (!this.apdat_.CheckMoney(itemData.labCost_))
						{
							return base.Push(MakeDialog("お金が足りません"));
						}
						return this.Push(LT("<0>支払い<br><1>を研究します", YEN(itemData.labCost_) + "\t" + itemData.name_), SubForm.BUTTONSTR_HAI_IIE);
					}
					else if (this.apdat_.IsPushSoftLabel(2))
					{
						for (int itemId = 0; itemId < this.list2_.Length; itemId++)
						{
							if (this.list2_[itemId] > 0)
							{
								this.apdat_.itemData_[itemId].new_ = false;
							}
						}
						return base.Pop();
					}
				}
				else
				{
					// Every type not handled above is updated in _update2, and its result is
					// returned as is.
					return this._update2();
				}
			}
			// Branches that did not return refresh the soft labels here and report true.
			this.SetSoftlabel();
			return true;
		}
	}
}
