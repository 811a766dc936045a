/*
 * Draws a SubForm according to its numeric type_, and each branch paints its window, text and
 * sprites and registers touch regions through GameView.AddTouch. Before anything else it can draw
 * the form beneath it in the form manager's list when this form is waiting, and then it decides
 * from wait, active and stacking state whether this form draws at all. Several branches change
 * state while drawing: frame_, frame2_ and eventAnim_ advance on every call, so animation speed
 * follows how often the form is drawn. Types that no branch handles are passed on to _draw2.
 */
using System;

using java.lang;
using java.util;

using bririlin.common.app;
using bririlin.common.cfg;
using bririlin.common.form;
using bririlin.common.speech;
using bririlin.common.util;

using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.util;

using main;
using data;
using game;
using sound;
using surface;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		//------------------------------------------------------------------
		private void _draw(Graphics g)
		{
			// While this form is waiting with waitArg_ 1, the form just below it in the manager's
			// list is drawn first. Any exception from that lookup or draw is swallowed, so this
			// form's own drawing still goes ahead.
			try
			{
				if(this.wait_ > 0 && this.waitArg_ == 1)
				{
					int index = this.formMan_.GetFormIndex(this);
					if(index > 0)
					{
						FormBase form = this.formMan_.GetForm(index - 1);
						SubForm sub = null;
						// Only a form with id 5 is cast to SubForm. Its waitArg_ is 1 for the
						// length of its Draw call and 0 afterwards. If Draw throws, control jumps
						// to the outer catch before the reset, so the value stays 1.
						if(form.GetId() == 5)
							sub = (SubForm)form;
						if(sub != null)	sub.waitArg_ = 1;
						form.Draw(g);
						if(sub != null)	sub.waitArg_ = 0;
					}
				}
			}
			catch(Exception e)
			{
			}
			
			// A waiting or hidden-until-active form draws nothing of its own, even when it has
			// just drawn the form below. A menu form other than type 2 also draws nothing unless
			// it is active.
			if(this.untilActiveHide_ || this.wait_ > 0)	return;
			if(this.IsMenu() && this.type_ != 2 && !this.Active())	return;
			
			// A non-menu form that is not on top, and is not being drawn as the underlying form,
			// stays visible only if two things hold. The top form must be a SubForm that is a menu
			// or has this same type_, and every form between the top and this one must be a menu
			// SubForm.
			if(this.waitArg_ == 0 && !this.IsMenu() && !this.apdat_.IsTopForm(this))
			{
				FormBase form = this.formMan_.GetTopForm();
				
				if(form.GetId() != 5)	return;
				
				SubForm topForm = (SubForm)form;
				if(!topForm.IsMenu() && topForm.type_ != this.type_)	return;
				
				// The scan starts one below the last index and stops on reaching this form. With
				// five forms and this one at index 2, only index 3 is checked. If this form is
				// never met, every index down to 0 must pass.
				for(int i = this.formMan_.GetFormsNum() - 2;i >= 0;i--)
				{
					form = this.formMan_.GetForm(i);
					if(form == this)	break;
					if(form.GetId() != 5 || !((SubForm)form).IsMenu())	return;
				}
			}
			
			// The current font object is kept so that the button widths can be measured and, for
			// type 2, so that its size can be changed and then restored.
			Font cfont = g.GetFont(null);
			// These four types share one message window: wrapped text in a box, then an optional
			// row of buttons.
			if(this.type_ == 1 || this.type_ == 10 || this.type_ == 15 || this.type_ == TYPE_DIALOG2)
			{
				this.apdat_.DrawWindow(g, 210, 110, 0, "メッセージ");
				this.apdat_.DrawBox(g, 26, 90, 213, 148);
				
				TextLayout.Draw(g, this.text_, 26, 105, 187, 32,
					Graphics.GetColorOfRGB(37, 35, 54),
					6, 34);
				// Type 10 shows buttons only once saveState_ is 2, and the other dialog types
				// always show them.
				if(this.type_ != 10 || this.saveState_ == 2)
				{
					// All buttons share one width: the widest label plus 2. Every highlight and
					// touch box is therefore the same size.
					float width = 0;
					for(int i = 0;i < this.selectButtons_.Length;i++)
					{
						float btnWidth = cfont.StringWidthF(this.selectButtons_[i]);
						if(width < btnWidth)	width = btnWidth;
					}
					width += 2;
					
					for(int i = 0;i < this.selectButtons_.Length;i++)
					{
						// The buttons are centred on x 120, 65 apart. With 3 buttons the offset is
						// 2*65/2 = 65, giving x 55, 120 and 185. With 2 buttons the offset is 65/2
						// = 32 in integer division, giving 88 and 153.
						int x = 120 - (this.selectButtons_.Length - 1) * 65 / 2 + i * 65;
						if(i == this.select_)
						{
							g.SetColor(Graphics.GetColorOfRGB(255, 157, 187));
							// The highlight runs from x - width/2 - 9 and is width + 18 wide, so
							// it is symmetric about the button centre. The touch area is narrower:
							// it starts at x - width/2 - 5 and is width + 10 wide.
							g.FillRect(x - width / 2 - 5 - 4, 153,
								width + 10 + 8, 16);
						}
						g.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
						g.DrawString(this.selectButtons_[i], x, 155, 2);
						
						// A single button registers the area-less AddTouch(2). With several
						// buttons, each gets its own rectangle tagged 131072 | i, so button 1
						// yields 131073.
						if(this.selectButtons_.Length == 1)
						{
							GameView.AddTouch(2);
						}
						else
						{
							GameView.AddTouch(g, 2, (int)(x - width / 2 - 5), 154,
								(int)(width + 10), 14, 131072 | i);
						}
					}
				}
			}
			else if(this.type_ == 2)
			{
				// メニュー
				if(this.apdat_.IsTopForm(this))
				{
					// The loop does not break, so index ends on the last menu row whose first
					// entry is 19. It stays -1 if there is none.
					int index = -1;
					for(int i = 0;i < this.menus_.Length;i++)
					{
						if(this.menus_[i][0] == 19)
						{
							index = i;
						}
					}
					
					int x = 85;
					
					// Wider game areas push the bar 5 px right. The bar width comes from
					// AppData.ClampMax applied to 161 and the width left after x and an 8 px
					// margin.
					if(this.view_.GetGameWidth() > 240)
						x += 5;
					
					int width = AppData.ClampMax(161, this.view_.GetGameWidth() - x - 8);
					
					// The font size is dropped to 10 for the progress label and put back
					// afterwards. Without the restore, later text drawn with this same font
					// object, including DrawMenu below, would keep the small size.
					int prevFontSize = cfont.GetSize();
					
					const int smallFontSize = 10;
					
					cfont.SetSize(smallFontSize, true);
					
					int heightPerMenu = this.menuHeight_ - 1;
					// The progress bar appears only when save_.ints[25] is not -1 and some menu
					// row matched. Its y is 8 + (menuHeight_ - 1) * index; with menuHeight_ 20 and
					// index 3 that is 8 + 57 = 65.
					if(this.apdat_.save_.ints[25] != -1 && index != -1)
					{
						int y = 8 + heightPerMenu * index;
						
						data.ItemData item = this.apdat_.itemData_[this.apdat_.save_.ints[25]];
						this.apdat_.DrawSebScale(g, x, y - 4,
							this.apdat_.resGame_.seb[19],
							0, width, -1);
						
						g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
						
						// The percentage uses integer division of ints[26] * 100 by labTimeMax_.
						// For example, 37 * 100 / 120 gives 30, shown after the item name as 30%.
						TextLayout.Draw(LF("10"), g, (item.name_ + " " + this.apdat_.save_.ints[26] * 100 / item.labTimeMax_ + "%"),
							x + 4,
							y, width - 8, 12,
							g.GetColor(), 0, 34);
					}
					
					cfont.SetSize(prevFontSize, true);
				}
				
				// While mode_ is 0 the menu is drawn with its third argument true, and otherwise
				// false. Types 3, 4, 5, 6 and 16 below all call DrawMenu with 1 and register the
				// same touch.
				this.DrawMenu(g, 0, this.mode_ == 0);
				GameView.AddTouch(4, 22, TouchOption.Create(2));
			}
			else if(this.type_ == 3)
			{
				this.DrawMenu(g, 1);
				GameView.AddTouch(4, 22, TouchOption.Create(2));
			}
			else if(this.type_ == 5)
			{
				this.DrawMenu(g, 1);
				GameView.AddTouch(4, 22, TouchOption.Create(2));
			}
			else if(this.type_ == 4)
			{
				this.DrawMenu(g, 1);
				GameView.AddTouch(4, 22, TouchOption.Create(2));
			}
			else if(this.type_ == 16)
			{
				this.DrawMenu(g, 1);
				GameView.AddTouch(4, 22, TouchOption.Create(2));
			}
			else if(this.type_ == 6)
			{
				this.DrawMenu(g, 1);
				GameView.AddTouch(4, 22, TouchOption.Create(2));
			}
			else if(this.type_ == 0)
			{
				// Only the low 16 bits of humanCharaIndex_ pick the character. For example,
				// 0x00030007 selects index 7.
				data.Character talkHuman = this.apdat_.characters_[this.humanCharaIndex_ & 0xffff];
				
				this.apdat_.DrawWindow(g, 204, 132, 0, "会話ウィンドウ");
				this.apdat_.DrawBox(g, 26, 81, 213, 158);
				this.apdat_.resCom_.seb[15].Draw(g, 166, 154, this.apdat_.resCom_.img, -1);
				this.textLay_.Draw(g, 36, 90);
				// The indicator sprite 48 is shown only after the text layout reports its end
				// while mode_ is 0.
				if(this.textLay_.IsEnd() && this.mode_ == 0)
					this.apdat_.resCom_.seb[48].Draw(g, 201, 151, this.apdat_.resCom_.img, -1);

				g.SetColor(Graphics.GetColorOfRGB(7, 7, 7));
				g.DrawString(talkHuman.name_, 104, 166, 2);
				
				// humanTalkFrame starts at 9 only as a "draw" marker, and -1 suppresses the
				// character. With talkType_ 1 the index is frame_/2 - 1: frames 0 to 3 give -1 or
				// 0, so the character is hidden, and from frame 4 it appears. With talkType_ 4 in
				// mode_ 1 the index is frame_/2, and the character is hidden from frame 2 on.
				int humanTalkFrame = 9;
				int humanTalkIndex = this.frame_;
				int humanX = 186;
				int humanY = 179;
				
				if(this.talkType_ == 1)
					humanTalkIndex = humanTalkIndex / 2 - 1;
				
				if(this.talkType_ == 1 && humanTalkIndex < 1)
					humanTalkFrame = -1;
				
				if(this.talkType_ == 4 && this.mode_ == 1)
					humanTalkIndex /= 2;
				
				if(this.talkType_ == 4 && this.mode_ == 1 && humanTalkIndex >= 1)
					humanTalkFrame = -1;
				
				if(humanTalkFrame != -1)
				{
					// A talk_ of -1 draws the character as a human with equipment sprites. Any
					// other value draws a resident sprite whose frame is loopCounter_ modulo the
					// frame count of resident sprite 0.
					if(talkHuman.talk_ == -1)
					{
						// talkType_ 2 and 3 both use equipment slot 27, with body-frame mode 0 and
						// 2 respectively. A character whose body_[0] is -1 also uses slot 27 with
						// mode 0. All others use slot 9 and the two-argument GetBodyFrame.
						int divide = 0;
						if(this.talkType_ == 2)
						{
							humanTalkFrame = this.apdat_.GetEquipSeb(talkHuman, 27);
							
							divide = this.apdat_.GetBodyFrame(
									talkHuman,
									0,
									this.loopCounter_, false, 0);
						}
						else if(this.talkType_ == 3)
						{
							humanTalkFrame = this.apdat_.GetEquipSeb(talkHuman, 27);
							
							divide = this.apdat_.GetBodyFrame(
									talkHuman,
									2,
									this.loopCounter_, false, 0);
						}
						else if(talkHuman.body_[0] == -1)
						{
							humanTalkFrame = this.apdat_.GetEquipSeb(talkHuman, 27);
							
							divide = this.apdat_.GetBodyFrame(
									talkHuman,
									0,
									this.loopCounter_, false, 0);
						}
						else
						{
							humanTalkFrame = this.apdat_.GetEquipSeb(talkHuman, 9);
							
							divide = this.apdat_.GetBodyFrame(humanTalkFrame, this.loopCounter_);
						}
						
						this.apdat_.DrawHuman(g, humanX, humanY, humanTalkFrame, divide, talkHuman.id_);
					}
					else
					{
						this.apdat_.DrawResident(g, humanX, humanY, 0,
							this.loopCounter_ % this.apdat_.resResident_.seb[0].GetMaxFrame(),
							talkHuman.talk_);
					}
				}
				
				// The overlay sprite 5 plays while the index lies in 0 to maxFrame - 1. For
				// talkType_ 1, index 0 shows the overlay alone and later indices show it with the
				// character. For talkType_ 4 in mode_ 1, index 0 shows both and later indices show
				// the overlay alone.
				if(this.talkType_ == 1 && 0 <= humanTalkIndex && humanTalkIndex < this.apdat_.resCom_.seb[5].GetMaxFrame())
				{
					this.apdat_.resCom_.DrawSeb(g, humanX, humanY,
						5, humanTalkIndex);
				}
				if(this.talkType_ == 4 && this.mode_ == 1 && 0 <= humanTalkIndex && humanTalkIndex < this.apdat_.resCom_.seb[5].GetMaxFrame())
				{
					this.apdat_.resCom_.DrawSeb(g, humanX, humanY,
						5, humanTalkIndex);
				}
				GameView.AddTouch(2);
				return;
			}
			else if(this.type_ == 7)
			{
				// The event window draws only when this form is the top form.
				if(!this.apdat_.IsTopForm(this))	return;
				
				this.apdat_.DrawWindow(g, 200, 170, 0, "イベント");
				this.apdat_.DrawBox(g, 26, 54, 212, 199);
				
				// eventIds_[page_] chooses the event resource. frame2_ loops sprite 0 modulo its
				// frame count, and frame_ grows on every draw to drive the text reveal.
				int eventId = this.eventIds_[this.page_];
				
				const int Y = 56;
				
				this.resEvents_[eventId].seb[0].DrawFrame(g,
					29, Y + 2,
					this.resEvents_[eventId].img, this.frame2_, -1);
				
				this.frame2_ = (this.frame2_ + 1) %
						this.resEvents_[eventId].seb[0].GetMaxFrame();
				
				this.frame_++;
				
				// The text clip grows 3 px per draw up to 49. Frame 10 shows 30 px, frame 16 shows
				// 48, and frame 17 (51) is clamped to 49. That is the same frame at which the
				// continue indicator appears.
				int clipHeight = this.frame_ * 3;
				if(clipHeight >= 49)
					clipHeight = 49;
				
				g.SetClip(28, Y + 90,
					182, clipHeight);
				
				TextLayout.Draw(g, this.eventTexts_[this.page_], 28,
					Y + 90, 182, 44,
					Graphics.GetColorOfRGB(37, 35, 54),
					4, 34);
				
				// The second clip keeps the per-event figures inside the picture area above the
				// text.
				g.SetClip(30, Y + 2 + 1,
					178, 78);
				
				if(eventId == 0 || eventId == 1)
				{
					// Each offset table entry lasts two draws, because it is indexed by
					// eventAnim_[i] / 2. A negative counter uses entry 0, and counters past the
					// end hold the last entry. For example, a counter of 7 reads entry 3, which is
					// 7 for event 0, and a counter of 60 reads the last entry.
					int[] decY;
					if(eventId == 0)
					{
						decY = new int[]{
							10, 9, 8, 7, 6, 5, 4, 3, 2, 1,
							0, 0, 0, 0, 0, 0, 1, 2, 3, 4,
							4, 3, 2, 1, 0,
						};
					}
					else
					{
						decY = new int[]{
							0, 0, 1, 1, 2, 2, 3, 4, 4, 5,
							5, 6, 6, 7, 7, 6, 5, 4, 3, 2,
							1, 1, 1, 2, 3,
						};
					}
					
					// Figure i is drawn at x 74 + 46*i using frame i, and its counter rises once
					// per draw. A counter that starts negative therefore holds at entry 0 until it
					// reaches 0.
					for(int i = 0;i < this.eventAnim_.Length;i++)
					{
						int decInd = decY[0];
						if(this.eventAnim_[i] >= 0)
						{
							if(decY.Length > this.eventAnim_[i] / 2)
								decInd = decY[this.eventAnim_[i] / 2];
							else
								decInd = decY[decY.Length - 1];
						}
						
						this.resEvents_[eventId].seb[1].DrawFrame(
							g,
							74 + i * 46,
							Y + 82 + decInd,
							this.resEvents_[eventId].img, i,
							-1);
						this.eventAnim_[i]++;
					}
				}
				
				// The clip is cleared so that the indicator below the text area is not cut off.
				g.ClearClip();
				
				if(this.frame_ >= 17)
					this.apdat_.resCom_.seb[48].Draw(g,
						203, Y + 145,
						this.apdat_.resCom_.img, -1);
				
				GameView.AddTouch(2);
				return;
			}
			else if(this.type_ == 8)
			{
				// DrawWindow returns the inner box edges, which are read through the WNDRET_*
				// indices.
				int[] box = this.DrawWindow(g, 210, 210, "設定", 4, 4,
					39, WNDFLAG_BOX);
				int x = box[WNDRET_BOX_LEFT] + 10;
				int y = box[WNDRET_BOX_TOP] + 10;
				
				// ex is the left edge of the value column and rex its right edge. Both the value
				// slots and the arrow sprites are placed between them.
				int ex = x + 65;
				int rex = box[WNDRET_BOX_RIGHT] - 15;
				
				for(int i = 0;i < CONFIG_NAMES.Length;i++)
				{
					// The highlight width depends on the row: 36 by default, 54 for BGM, SE and
					// frame skip, and 48 for orientation. When Jp() is false every row uses 56
					// instead.
					int fontAreaWidth = 36;
					
					if(i == CONFIG_BGM || i == CONFIG_SE)
						fontAreaWidth = 54;
					else if(i == CONFIG_ORIENTATION)
						fontAreaWidth = 48;
					else if(i == CONFIG_FRAMESKIP)
						fontAreaWidth = 54;

					if(this.select_ == i)
					{
						g.SetColor(159, 189, 255);
						if(Jp())
							g.FillRect(x - 1, y - 1, fontAreaWidth + 2, 14);
						else
							g.FillRect(x - 1, y - 1, 56, 14);
					}

					int leftWidth = x + 30;
					
					// The row's label touch runs from x -120 to leftWidth, so the left margin also
					// selects the row. Its tag is 131072 | i.
					GameView.AddTouch(g, 6,
						-120, y - 6,
						120 + leftWidth,
						24, 131072 | i);
					
					g.SetColor(30, 30, 30);
					g.DrawString(CONFIG_NAMES[i], x, y);
					
					// Rows marked reversed swap 0 and 1 here: (0+1)%2 = 1 and (1+1)%2 = 0. The
					// same flip is applied to disp below, so the slot shown as selected maps back
					// to the stored value.
					int val = this.GetTouchValue(CONFIG_VALUES[i], 0);
					if(CONFIG_VALUE_REVERSE[i])
						val = (val + 1) % 2;
					
					// Volume rows show a number with two arrow touch areas (kinds 22 and 21) and a
					// drag bar of kind 20 between ex + 25 and rex - 25. For example, with ex 100
					// and rex 200 the bar starts at 125 and is 50 wide.
					if(i == CONFIG_BGM || i == CONFIG_SE)
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(val, ex - 12, y, 4);
						
						GameView.AddTouch(g, 22, leftWidth, y - 6,
							ex + 20 - leftWidth,
							24, 131072 | i,
							TouchOption.Create().ExtendValues(65552));
						
						GameView.AddTouch(g, 21, rex - 20, y - 6,
							240, 24, 131072 | i,
							TouchOption.Create().ExtendValues(65554));
						
						GameView.AddTouch(g, 20, ex + 25, y - 6,
							rex - ex - 50, 24, CONFIG_VALUES[i],
							TouchOption.Drag(g.GetOriginX() + ex + 25, g.GetOriginY(),
								rex - ex - 50, 0,
								6, 0).Flag(4).ExtendValues(131072 | i));
					}
					else
					{
						for(int j = 0;j < CONFIG_VALUE_NAMES[i].Length;j++)
						{
							// The value span ex to rex is divided into at least two equal slots.
							// move[0] and move[1] are used as the slot's left and right edges, and
							// the label is centred between them.
							int[] move = this.apdat_.GetEvenlyDivisionArea(
								ex, rex,
								2, j,
								AppData.ClampMin(CONFIG_VALUE_NAMES[i].Length, 2));
							
							bool select = false;
							
							// For orientation, slot 0 is selected when the value is -1 and slot 1
							// for any other value. Other rows select the slot equal to the value.
							if(i == CONFIG_ORIENTATION)
							{
								if(j == 0 && val == -1)
									select = true;
								if(j == 1 && val != -1)
									select = true;
							}
							else if(val == j)
								select = true;
							
							if(select)
							{
								// The selection box is 48 wide, or 24 when the row offers three
								// choices.
								int roundWidth = 48;
								
								if(CONFIG_VALUE_NAMES[i].Length == 3)
									roundWidth = 24;
								
								g.SetColor(159, 189, 255);
								g.FillRect(move[0] + (move[1] - move[0]) / 2 - (roundWidth + 4) / 2 - 1,
									y - 1, roundWidth + 4 + 2, 14);
							}
							
							g.SetColor(30, 30, 30);
							
							// While sysSave_.ints[11] is 0, speed slot 0 is greyed and gets no
							// touch area, because the continue below skips AddTouch. Orientation
							// slot 0 is greyed when ADMOB_ENABLE and TRIAL_VERSION are both set,
							// but it stays touchable.
							if(i == CONFIG_SPEED && j == 0 &&
								this.apdat_.sysSave_.ints[11] == 0)
							{
								g.SetColor(128, 128, 128);
							}
							
							if(i == CONFIG_ORIENTATION && j == 0 &&
								GameDefines.ADMOB_ENABLE && Config.TRIAL_VERSION)
							{
								g.SetColor(128, 128, 128);
							}
							
							g.DrawString(CONFIG_VALUE_NAMES[i][j],
								move[0] + (move[1] - move[0]) / 2, y,
								2);
							
							if(i == CONFIG_SPEED && j == 0 &&
								this.apdat_.sysSave_.ints[11] == 0)
							{
								continue;
							}
							
							// disp is the value tied to the slot's touch. For orientation it is -1
							// for slot 0 and the app's current orientation for slot 1. Otherwise
							// it is the slot index, flipped for reversed rows.
							int disp;
							if(i == CONFIG_ORIENTATION)
							{
								if(j == 0)	disp = -1;
								else	disp = this.app_.GetOrientation();
							}
							else
							{
								disp = j;
								if(CONFIG_VALUE_REVERSE[i])	disp = (disp + 1) % 2;
							}
							
							// The first slot's touch stretches left to leftWidth and the last
							// stretches 240 px right, so the edge areas absorb the margins. Middle
							// slots cover their own bounds plus 2 px on each side. A row with one
							// choice takes the first branch.
							if(j == 0)
							{
								GameView.AddTouch(g, 6, leftWidth, y - 6,
									move[1] + 2 - leftWidth, 24, this.Tv(CONFIG_VALUES[i], disp),
									TouchOption.Create().ExtendValues(131072 | i));
							}
							else if(j == CONFIG_VALUE_NAMES[i].Length - 1)
							{
								GameView.AddTouch(g, 6, move[0] - 2, y - 6,
									240, 24, this.Tv(CONFIG_VALUES[i], disp),
									TouchOption.Create().ExtendValues(131072 | i));
							}
							else
							{
								GameView.AddTouch(g, 6, move[0] - 2, y - 6,
									move[1] - move[0] + 4, 24, this.Tv(CONFIG_VALUES[i], disp),
									TouchOption.Create().ExtendValues(131072 | i));
							}
						}
						
						// loopCounter_ % 20 / 5 cycles 0 to 3, so the arrows bob up to 3 px
						// outward. For example, a counter of 13 gives 2.
						this.apdat_.resCom_.DrawSeb(g, 
							ex - 7 - this.loopCounter_ % 20 / 5,
							y + 4,
							1, 3);
						
						this.apdat_.resCom_.DrawSeb(g, 
							rex + this.loopCounter_ % 20 / 5,
							y + 4,
							1, 1);
					}
					// Rows are spaced 24 px apart.
					y += 24;
				}
				
				// The text below the box explains whichever row is selected.
				y = GetBoxFooterY(box[WNDRET_BOX_BOTTOM]);
				
				// 説明
				if(this.select_ == CONFIG_QUALITY)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString("速度優先にすると一部の演出や",
						box[WNDRET_BOX_LEFT] + 15,
						y, 17);
					g.DrawString("表示が削除されます",
						box[WNDRET_BOX_LEFT] + 15,
						y + 18,
						17);
				}
				else if(this.select_ == CONFIG_FRAMESKIP)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString("ゲーム動作が遅い場合は",
						box[WNDRET_BOX_LEFT] + 15,
						y, 17);
					g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
					g.DrawString("有効にして下さい",
						box[WNDRET_BOX_LEFT] + 15,
						y + 18);
				}
				else if(this.select_ == CONFIG_SPEED)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString("ゲームの動作速度を変更します",
						box[WNDRET_BOX_LEFT] + 15,
						y, 17);
					g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
					g.DrawString("ｹﾞｰﾑをｸﾘｱすると変更できます",
						box[WNDRET_BOX_LEFT] + 15,
						y + 18);
				}
				else if(this.select_ == CONFIG_BGM || this.select_ == CONFIG_SE)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString("ゲーム中のボリュームを",
						box[WNDRET_BOX_LEFT] + 15,
						y, 17);
					g.DrawString("設定します",
						box[WNDRET_BOX_LEFT] + 15,
						y + 18,
						17);
				}
				else if(this.select_ == CONFIG_ORIENTATION)
				{
					if(GameDefines.ADMOB_ENABLE && Config.TRIAL_VERSION)
					{
						g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
						g.DrawString("横画面モードは",
							box[WNDRET_BOX_LEFT] + 15,
							y, 17);
						g.DrawString("正式版でご利用頂けます!!",
							box[WNDRET_BOX_LEFT] + 15,
							y + 18,
							17);
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString("本体の向きに合わせて",
							box[WNDRET_BOX_LEFT] + 15,
							y, 17);
						g.DrawString("画面を回転するか設定します",
							box[WNDRET_BOX_LEFT] + 15,
							y + 18,
							17);
					}
				}
			}
			else if(this.type_ == 9)
			{
				// Outside Jp() the window is 40 px wider, and the arrows and box each shift 20 px
				// outward. The page arrows bob by frame_ % 20 / 5.
				int width = 0;
				if(!Jp())	width = 40;
				this.apdat_.DrawWindow(g, 180 + width, 180, 0,
					"遊び方 " + (this.page_ + 1) + "/" + this.apdat_.manualTexts_.Length);
				GameView.AddTouch(g, 1, 44 - this.frame_ % 20 / 5 - width / 2,
					37,
					this.apdat_.resCom_.seb[1], 3, 16);
				GameView.AddTouch(g, 1, 193 + this.frame_ % 20 / 5 + width / 2,
					37,
					this.apdat_.resCom_.seb[1], 1, 18);
				this.apdat_.DrawBox(g, 37 - width / 2, 55,
					203 + width / 2, 202);
				// The final page replaces the manual text with a credits screen. It shows
				// character 8 and the last two entries of characters_.
				if(this.page_ == this.apdat_.manualTexts_.Length - 1)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString("このゲームについて", 120, 70, 2);
					int y = 145;
					data.Character c = this.apdat_.characters_[8];
					int sebId = this.apdat_.GetEquipSeb(c, 26);
					int divide = this.apdat_.GetBodyFrame(c, 2, this.loopCounter_, false, 0);
					this.apdat_.DrawHuman(g, 150, y, sebId, divide, c.id_);
					
					c = this.apdat_.characters_[this.apdat_.characters_.Length - 2];
					sebId = this.apdat_.GetEquipSeb(c, 26);
					divide = this.apdat_.GetBodyFrame(c, 2, this.loopCounter_, false, 0);
					this.apdat_.DrawHuman(g, 90, y - 5, sebId, divide, c.id_);
					
					c = this.apdat_.characters_[this.apdat_.characters_.Length - 1];
					sebId = this.apdat_.GetEquipSeb(c, 26);
					divide = this.apdat_.GetBodyFrame(c, 2, this.loopCounter_, false, 0);
					this.apdat_.DrawHuman(g, 76, y + 2, sebId, divide, c.id_);
					
					// In the trial build a second label is appended to the title.
					g.DrawString(LT("にんじゃ村") + (Config.TRIAL_VERSION?(" " + LT("Lite")) : string.Empty), 120, 162, 2);
					g.DrawString("(C)サンプル工房", 120, 178, 2);
				}
				else
				{
					this.textLay_.Draw(g, 48 - width / 2,
						70);
				}
				GameView.AddTouch(2, TouchOption.Create(2));
			}
			else if(this.type_ == 11)
			{
				int[] box = this.DrawWindow(g, 180, 183, "いろは日報", 8, 40,
					8, WNDFLAG_BOX, this.page_, this.pagesNum_);
				int titleY = GetBoxHeaderY(box[WNDRET_BOX_TOP]);
				
				this.apdat_.resCom_.DrawSeb(g, box[WNDRET_BOX_LEFT], box[WNDRET_BOX_TOP], 29);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				
				// When En() is true the date moves 5 px up. The save values in ints[6] and ints[7]
				// are shown 1-based.
				int margin = 0;
				if(En())	margin = -5;
				string date = LT("<0>月 <1>週", (this.apdat_.save_.ints[6] + 1) + "\t" + (this.apdat_.save_.ints[7] + 1));
				g.DrawString(LF("10,+3,+5"),
						date , 174,
						titleY - 13 + margin,
						4);
				
				// The text is offset by page_ * 18 * 6, so each page advances six 18 px lines. For
				// example, page 2 starts 216 px in.
				this.textLay_.Draw(g, 47, box[WNDRET_BOX_TOP] + 9, this.page_ *
					18 * 6);
				
				GameView.AddTouch(2, TouchOption.Create(2));
			}
			else if(this.type_ == 12 || this.type_ == 14)
			{
				// Types 12 and 14 draw nothing beyond what the top of the method may already have
				// drawn.
				return;
			}
			else if(this.type_ == 13)
			{
				int[] box = this.DrawWindow(g, 228, 170, "クリアポイント", 8, 24, 21, WNDFLAG_BOX);
				int titleY = 0;
				
				int y = 0;
				
				int x = box[WNDRET_BOX_LEFT] + 10;
				int rx = box[WNDRET_BOX_RIGHT] - 10;
				
				titleY = GetBoxHeaderY(box[WNDRET_BOX_TOP]);
				
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				// The page letter is 'A' plus page_, so page 0 shows A and page 2 shows C.
				g.DrawString(LT("ｸﾘｱﾎﾟｲﾝﾄの計算") + " " + (char)('A' + this.page_), 120, titleY, 2);
				
				y = box[WNDRET_BOX_TOP] + 10;
				
				int plus = 0;
				
				int ind = 0;
				// POINT_PAGE holds the end index of each page. Page p starts at POINT_PAGE[p-1],
				// or 0 for the first page. Entries appear only up to select_, which reveals them
				// one at a time.
				if(this.page_ > 0)	ind = POINT_PAGE[this.page_ - 1];
				
				for(;ind <= this.select_ && ind < POINT_PAGE[this.page_];ind++)
				{
					// 合計
					if(ind == POINT_PAGE[this.page_] - 1)
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(edItems_[ind], 120, GetBoxFooterY(box[WNDRET_BOX_BOTTOM]), 2);
						break;
					}
					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(edItems_[ind], x, y + plus * 16);
					// plus is the line counter, stepped 16 px per line. An entry with POINT_LINES
					// 2 takes an extra line, so its points drop to the next line.
					if(POINT_LINES[ind] == 2)	plus++;
					
					if(ind == 9)
					{
						g.SetColor(0, 0, 60);
						
						// Entry 9 also shows a date from ints[56] when it is non-zero: value/48,
						// value/4 % 12 and value % 4, each shown plus 1. For example, 101 gives
						// 2+1, 1+1 and 1+1, that is 3, 2 and 2.
						if(this.apdat_.save_.ints[56] != 0)
						{
							int y2 = this.apdat_.save_.ints[56] / 48;
							int m = this.apdat_.save_.ints[56] /
								4 % 12;
							int d = this.apdat_.save_.ints[56] %
								4;
							g.DrawString(LT("<0>年 <1>月 <2>週", (y2 + 1) + ("\t" + (m + 1)) + ("\t" + (d + 1))), 38, y + plus * 16);
						}
					}
					
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
					g.DrawString(LT("= + <0>P", AppData.CommaSeparate(edEffectPoints_[ind])), rx, y + plus * 16, 4);
					
					plus++;
				}
				
				y = GetBoxFooterY(box[WNDRET_BOX_BOTTOM]);
				
				// The next command appears only once select_ is one past the page's last index.
				if(this.select_ == POINT_PAGE[this.page_])
					this.DrawCommand(g, "次へ", box[WNDRET_BOX_RIGHT] - 1, y, 4, true, 1, false);
				
				GameView.AddTouch(2);
				return;
			}
			else if(this.type_ == 17)
			{
				int x = -26;
				int ty = 4;
				
				// frame_ climbs to 3 and stops, driving the opening animation. Sizes scale by
				// frame_/3, so at frame 1 the outer frame is 56 wide. move is passed to DrawSeb as
				// 333, 666 and then 1000.
				this.frame_++;
				if(this.frame_ > 3)	this.frame_ = 3;
				
				int areaX = x + 64;
				int areaY = ty + 24;
				int wayFrame = this.frame_;
				
				g.SetColor(61, 60, 56);
				g.DrawRect(areaX - 1, areaY - 1, 168 * wayFrame / 3,
					188 * wayFrame / 3);
				g.SetColor(117, 118, 66);
				g.DrawRect(areaX, areaY, 166 * wayFrame / 3,
					186 * wayFrame / 3);
				g.SetColor(150, 157, 74);
				g.DrawRect(areaX, areaY, 166 * wayFrame / 3 - 1,
					186 * wayFrame / 3 - 1);
				
				string[] names = new string[]{"環境 ", "労働  ", "お店 "};
				int[] categories = new int[]{0, 1, 2};
				for(int i = 0;i < names.Length;i++)
				{
					int move = 1000 * this.frame_ / 3;
					int cx = x + 66 + 53 * i;
					
					names[i] = LT(names[i]).Trim();
					
					// DrawSeb is called first with null graphics to get the sprite bounds (x, y,
					// width, height) for the backing rectangle, then again with the real graphics.
					// The third tab's rectangle is widened by 5.
					int[] size2 = this.apdat_.DrawSeb(null, cx, ty + 20 + 6,
							this.apdat_.resCom_.seb[3], this.apdat_.resCom_.img, i == this.buildCategory_?
							1 : 0, move, move);
					if(i == 2)
						size2[2] += 5;
					
					g.SetColor(201, 220, 104);
					g.FillRect(size2[0] - 1, size2[1] - 1, size2[2] + 2, size2[3] + 2);
					
					this.apdat_.DrawSeb(g, cx, ty + 20 + 6,
							this.apdat_.resCom_.seb[3], this.apdat_.resCom_.img, i == this.buildCategory_?
							1 : 0, move, move);
					if(i == this.buildCategory_)
					{
						g.SetColor(0, 0, 0);
						g.DrawString(names[i], cx + 26, ty + 31 - 2, 2);
					}
					else
					{
						g.SetColor(233, 233, 233);
						g.DrawString(names[i], cx + 26, ty + 31 - 2, 2);
					}
					
					// A category tab shows the new badge when any non-null chip model in that
					// category has new_ set.
					bool new_ = false;
					for(int j = 0;j < this.apdat_.chipModels_.Length;j++)
					{
						if(this.apdat_.chipModels_[j] == null || !this.apdat_.chipModels_[j].new_)	continue;
						if(this.apdat_.chipModels_[j].category_ == categories[i])
						{
							new_ = true;
							break;
						}
					}
					if(new_)
						this.apdat_.resCom_.DrawSeb(g, cx + 3,
							ty + 29, 28);
				}
				
				// Six cells are laid out as two columns by three rows. Row 2 uses sprite action 4
				// and the others 2, plus 1 for the selected cell. scrollValue_ counts rows of two,
				// so the first visible item is scrollValue_ * 2.
				for(int i = 0;i < 6;i++)
				{
					int col = i % 2;
					int row = i / 2;
					
					int move = 1000 * this.frame_ / 3;
					int action = row == 2 ? 4 : 2;
					int iconX = x + 69 + 78 * col - 2;
					int iconY = ty + 49 + 54 * row - 3;
					
					int[] size2 = this.apdat_.DrawSeb(null, iconX, iconY,
							this.apdat_.resCom_.seb[3], this.apdat_.resCom_.img,
							action + (this.select_ == this.scrollValue_ * 2 + i ? 1 : 0), move, move);
					if(col == 0)
					{
						size2[0]--;
						size2[2]++;
					}
					if(col == 1)
					{
						size2[2] += 7;
					}
					if(row == 2)	size2[3]++;
					
					g.SetColor(201, 220, 104);
					g.FillRect(size2[0] - 1, size2[1] - 1, size2[2] + 2, size2[3] + 2);
					
					this.apdat_.DrawSeb(g, iconX, iconY,
							this.apdat_.resCom_.seb[3], this.apdat_.resCom_.img,
							action + (this.select_ == this.scrollValue_ * 2 + i ? 1 : 0), move, move);
					
					// Because | binds looser than * and +, the tag is 131072 | (scrollValue_*2 +
					// i). For example, scroll 1 and cell 3 give 131072 | 5 = 131077.
					GameView.AddTouch(g, 11, x + 66 + 78 * col, ty + 46 + 54 * row,
						79 * this.frame_ / 3, 56 * this.frame_ / 3,
						131072 | this.scrollValue_ * 2 + i,
						TouchOption.Create(16).Margin(col == 0 ? 10 : 0, 0, 0, 0));
					
					int ind2 = this.scrollValue_ * 2 + i;
					
					// Cells past the end of the list still get a frame and a touch area, but no
					// contents.
					if(ind2 < this.buildList_[this.buildCategory_].Length)
					{
						g.SetClip(x + 69 + 78 * col, ty + 49 + 54 * row - 1,
							73 * this.frame_ / 3, 51 * this.frame_ / 3);
						
						int ix = x + 69 + 78 * col + 9 - 2;
						int iy = ty + 49 + 54 * row + 44 - 2 - 25;
						
						int[] buildItem = this.buildList_[this.buildCategory_][ind2];
						
						// Remove
						if(buildItem[0] == -1)
						{
							this.apdat_.resGame_.seb[11].Draw(g, ix, iy, this.apdat_.resGame_.img, -1);
						}
						else if(buildItem[0] == -2)
						{
							this.apdat_.resGame_.seb[2].Draw(g, ix - 6, iy + 10,
									this.apdat_.resGame_.img, -1);
						}
						else
						{
							ChipModel chip = this.apdat_.chipModels_[buildItem[1]];
							int maxw = chip.GetWidthNum(chip.frame_) - 1;
							int maxh = chip.GetHeightNum(chip.frame_) - 1;
							
							// This offsets an isometric footprint from its tile counts minus one.
							// A 2x2 chip gives x2 = ix and y2 = iy - (-30/4) = iy + 7. A 3x1 chip
							// gives x2 = ix + 30 and y2 = iy + 7.
							int x2 = ix - (-maxw + maxh) * 30 / 2;
							int y2 = iy - (-maxw - maxh) * 15 / 4;
							
							this.apdat_.DrawChipModel(g, chip, x2, y2 + chip.viewOffset_, false, chip.frame_,
								true, null, null, this.loopCounter_);
							
							if(this.apdat_.chipModels_[chip.id_].new_)
								this.apdat_.resCom_.DrawSeb(g,
									x + 69 + 78 * col + 2, ty + 49 + 54 * row + 3,
									28);
							
							if(chip.Check(128))
							{
								ix = x + 69 + 78 * col + 73;
								iy = ty + (49 + 54 * row);
								this.apdat_.DrawNumImage(g, 34, ":" + buildItem[0],
									ix - 2, iy + 3, 2, 4);
							}
						}
						
						g.ClearClip();
					}
				}
				
				// The three category tabs get touch tags 327680 | i.
				for(int i = 0;i < 3;i++)
				{
					int cx = x + 66 + 53 * i;
					GameView.AddTouch(g, 3, cx, ty + 20 + 6,
						54, 20,
						327680 | i, TouchOption.Create().Margin(0, 0, 30, 0));
				}
				
				// The scroll bar is set up with the row count (length + 1) / 2, so 7 items give 4
				// rows, and with 3 visible rows.
				GameView.AddTouch(g, 14,
					x + 64 + 164 - 6 + 1,
					ty + 46 + 1, 3, 163,
					262144,
					TouchOption.Create(new int[]{(this.buildList_[this.buildCategory_].Length + 1) / 2, 3, 131072}));
				
				GameView.AddTouch(g, 19,
					x + 64 + 10 - this.loopCounter_ % 20 / 5 - 5,
					ty + 31 + 4,
					this.apdat_.resCom_.seb[1], 3, 16,
					TouchOption.Create().Margin(50, 5, 20, 20));
				
				GameView.AddTouch(g, 19,
					x + 64 + 164 - 10 + this.loopCounter_ % 20 / 5,
					ty + 31 + 4,
					this.apdat_.resCom_.seb[1], 1, 18,
					TouchOption.Create().Margin(5, 50, 20, 20));
				
				// The info bar is drawn in screen coordinates. The origin is saved, set to 0,0 and
				// restored after the bar. gameRatio scales the 8 px text margin to the usable
				// width; for example, a width of 320 gives a margin of about 10.7.
				int gameL = this.view_.GetSideSoftWidth();
				int gameR = gameL + this.view_.GetGameWidth() - this.view_.GetSideSoftWidth() * 2;
				int gameW = gameR - gameL;
				float gameRatio = gameW / 240f;
				
				int ox = g.GetOriginX();
				int oy = g.GetOriginY();
				g.SetOrigin(0, 0);
				
				int area2_BottomY = this.view_.GetGameHeight() - 22;
				
				this.apdat_.DrawSebScale(g, gameL, area2_BottomY, this.apdat_.resGame_.seb[0],
						0, gameW, -1);
				
				// A selection past the list shows an empty bar. The first special entry has no
				// cost, the second costs 20, and a chip shows its price, drawn in red when
				// CheckMoney fails.
				if(this.select_ < this.buildList_[this.buildCategory_].Length)
				{
					int[] buildItem = this.buildList_[this.buildCategory_][this.select_];
					
					string text = string.Empty;
					int cost = -1;
					ChipModel chip = null;
					
					if(buildItem[0] == -1)
					{
						text = "撤去";
					}
					else if(buildItem[0] == -2)
					{
						text = "配置替え";
						cost = 20;
					}
					else
					{
						chip = this.apdat_.chipModels_[buildItem[1]];
						
						text = chip.name_;
						cost = chip.price_;
					}
					
					g.SetColor(255, 255, 255);
					g.DrawString(text, gameL + 8f * gameRatio, area2_BottomY + 6);
					
					if(cost != -1)
					{
						g.SetColor(255, 255, 255);
						
						if(!this.apdat_.CheckMoney(cost))
						{
							g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
						}
						
						g.DrawString(YEN(cost), gameR - 8f * gameRatio, area2_BottomY + 6, 4);
					}
				}
				
				g.SetOrigin(ox, oy);
				
				// The cursor cell is found relative to the first visible item. For example,
				// select_ 5 with scrollValue_ 1 gives offset 3, which is column 1, row 1.
				int selCol = (this.select_ - this.scrollValue_ * 2) % 2;
				int selRow = (this.select_ - this.scrollValue_ * 2) / 2;
				this.apdat_.resCom_.seb[10].Draw(g, x + 135 + 78 * selCol, 80 + 54 * selRow - 2, this.apdat_.resCom_.img, -1);
			}
			else if(this.type_ == 18)
			{
				string title = "施設情報";
				
				int[] box = this.DrawWindow(g, 218, 186, title, 8, 24, 21, WNDFLAG_BOX, this.page_, this.tabs_.Length);
				int chipType = this.chipModel_.type_;
				int left = box[WNDRET_BOX_LEFT] + 10;
				
				data.ItemData item = null;
				// The item is the product item for chip types 5 and 6 and the sale item for type
				// 3. It stays null when there is no building or no item.
				if(this.building_ != null)
				{
					if(chipType == 5 && this.building_.GetProductItem() != -1)
						item = this.apdat_.itemData_[this.building_.GetProductItem()];
					if(chipType == 3 && this.building_.saleItem_ != -1)
						item = this.apdat_.itemData_[this.building_.saleItem_];
					if(chipType == 6 && this.building_.GetProductItem() != -1)
						item = this.apdat_.itemData_[this.building_.GetProductItem()];
				}
				
				int y = GetBoxHeaderY(box[WNDRET_BOX_TOP]);
				
				// tabs_ maps the current page to tab 0 or tab 1.
				int tab = this.tabs_[this.page_];
				if(tab == 0)
				{
					string name = this.chipModel_.name_;
					// When the map chip has a building, the combined model and building name
					// replaces the model name.
					if(this.mapchip_ != null && this.mapchip_.GetBuilding() != null)
						name = this.mapchip_.GetModelAndBuildingName();
					
					// A non-zero upkeep moves the name left of x 150 so the upkeep label and
					// amount fit on the right. Otherwise the name is centred at 120.
					if(this.chipModel_.upkeep_ != 0)
					{
						g.SetColor(30, 30, 30);
						g.DrawString(name, box[WNDRET_BOX_LEFT] + (150 - box[WNDRET_BOX_LEFT]) / 2, y, 2);
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(LF("10,,+1"), "維持費", 155, y);
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(LF("10,,+1"), this.chipModel_.upkeep_ == 0 ? "--" : YEN(this.chipModel_.upkeep_),
							box[WNDRET_BOX_RIGHT], y, 4);
					}
					else
					{
						g.SetColor(30, 30, 30);
						g.DrawString(name, 120, y, 2);
					}
					
					int infoLeft = 95;
					// Chip types 5, 3, 6 and 1 have a stats column. For them, the preview clip
					// ends at infoLeft: 95, or 87 when Jp() is false.
					bool hasInfo = chipType == 5 || chipType == 3 || chipType == 6 || chipType == 1;
					if(!Jp() && hasInfo)	infoLeft -= 8;
					
					int clipX = box[WNDRET_BOX_LEFT] + 2;
					int clipY = box[WNDRET_BOX_TOP] + 2;
					int clipW = box[WNDRET_BOX_RIGHT] - 5 - 2 - clipX;
					int clipH = 70;
					if(hasInfo)	clipW = infoLeft - clipX;
					
					g.SetClip(clipX, clipY, clipW, clipH + 10);
					int maxw = this.chipModel_.GetWidthNum(this.buildFrame_) - 1;
					int maxh = this.chipModel_.GetHeightNum(this.buildFrame_) - 1;
					// The chip is centred in the clip, shifted by its footprint difference times
					// 15. The clip is 10 px taller than clipH, so the model's base is not cut.
					int chipX = clipX + clipW / 2 - 30 + (maxw - maxh) * 30 / 2;
					int chipY = clipY + clipH - 29 + this.chipModel_.viewOffset_;
					this.apdat_.DrawChipModel(g, this.chipModel_, chipX, chipY, true, this.buildFrame_,
						true, null, null, this.mapchip_, this.loopCounter_);
					g.ClearClip();
					
					// A house (type 1) with a resident also draws that character beside the
					// building.
					if(chipType == 1 && this.building_ != null && this.building_.human_ != null)
					{
						int hx = clipX + clipW / 2 + 18;
						int hy = clipY + clipH;
						data.Character chara = this.building_.human_.GetCharacter();
						int sebId = this.apdat_.GetEquipSeb(chara, 26);
						this.apdat_.DrawHuman(g, hx, hy, sebId,
							this.apdat_.GetBodyFrame(chara, 0, this.loopCounter_, false, 0), chara.id_);
					}
					
					int x = infoLeft + 5;
					int y2 = box[WNDRET_BOX_TOP] + 16;
					
					// Type 6 shows no stock gauge. The stock count is drawn only with an item, and
					// an item is only set when building_ is not null, so GetStockTotal there has a
					// building to call.
					if(chipType == 5 || chipType == 3 || chipType == 6)
					{
						g.SetColor(60, 100, 200);
						g.DrawString(LF("10,,+1"), "在庫", x, y2);
						
						if(chipType != 6)
						{
							int gaugeX = x + 24 + 5;
							int gaugeW = box[WNDRET_BOX_RIGHT] - 10 - 29 - gaugeX;
							this.apdat_.DrawRankingGauge(g, gaugeX, y2, gaugeW,
								this.building_ != null ? this.building_.GetStockTotal() : 0,
								this.building_ != null ? this.building_.GetStockMax() : 0, 0);
						}
						
						g.SetColor(30, 30, 30);
						if(item != null)
						{
							g.DrawString(LF("10,,+1"), LT("<0>個", JString.ValueOf(this.building_.GetStockTotal())),
								box[WNDRET_BOX_RIGHT] - 10, y2, 4);
						}
						
						y2 += 20;
						
						int sep = box[WNDRET_BOX_RIGHT] - 10 - 40;
						int right = box[WNDRET_BOX_RIGHT] - 10;
						// This is a two-row table. Row 0 holds the headers and the item icon, and
						// row 1 holds the item name and price, or dashes when there is no item.
						for(int row = 0;row < 2;row++)
						{
							g.SetColor(206, 187, 153);
							g.DrawRectPoint(x, y2, right, y2 + 17 + 1);
							g.SetColor(206, 187, 153);
							g.DrawLine(sep, y2, sep, y2 + 17, 1);
							
							int textY = y2 + 3;
							if(row == 0)
							{
								int cx = x + (sep - x) / 2;
								if(!Jp() && item != null)	cx += 8;
								
								g.SetColor(60, 100, 200);
								if(this.chipModel_.type_ == 3)
									g.DrawString(LF("10,,+1"), "商品", cx, textY, 2);
								else
									g.DrawString(LF("10,,+1"), "生産", cx, textY, 2);
								g.DrawString(LF("10,,+1"), "価格", sep + (right - sep) / 2, textY, 2);
								
								if(item != null)
									this.apdat_.DrawIcon(g, x - 1 + 4, textY - 1, item.icon_);
							}
							else if(item == null)
							{
								g.SetColor(30, 30, 30);
								g.DrawString(LF("10,,+1"), "------", x + (sep - x) / 2, textY, 2);
							}
							else
							{
								g.SetColor(30, 30, 30);
								g.DrawString(LF("10,,+1"), item.name_, x + (sep - x) / 2, textY, 2);
								g.DrawString(LF("10,,+1"), YEN(item.price_), sep + (right - sep) / 2, textY, 2);
							}
							
							y2 += 17;
						}
					}
					
					// For a house, missing buildings or residents show dashes in place of the name
					// and every status value.
					if(chipType == 1)
					{
						Human human = null;
						data.Character chara = null;
						if(this.building_ != null)
							human = this.building_.human_;
						if(human != null)
							chara = human.GetCharacter();
						
						g.SetColor(60, 100, 200);
						g.DrawString(LF("10,,+1"), "住民", x, y2);
						g.SetColor(30, 30, 30);
						string residentName = human == null ? "------" : chara.name_;
						g.DrawString(LF("10,,+1", g, residentName, 72), residentName,
							box[WNDRET_BOX_RIGHT] - 10 - 36, y2, 2);
						
						y2 += 25;
						
						// Each status pair is placed in column i % 2 of two equal columns on the
						// same line.
						for(int i = 0;i < data.Character.HPMP_STATUS.Length;i++)
						{
							int status = data.Character.HPMP_STATUS[i];
							int[] area = this.apdat_.GetEvenlyDivisionArea(x, box[WNDRET_BOX_RIGHT] - 10, 10, i % 2, 2);
							g.SetColor(60, 100, 200);
							g.DrawString(LF("10,,+1"), data.Character.STATUSNAME[status], area[0], y2);
							g.SetColor(30, 30, 30);
							g.DrawString(LF("10,,+1"), chara == null ? "--" : JString.ValueOf(chara.GetStatus(status)), area[1], y2, 4);
						}
						
						y2 += 17;
						
						for(int i = 0;i < data.Character.OFFDEF_STATUS.Length;i++)
						{
							int status = data.Character.OFFDEF_STATUS[i];
							int[] area = this.apdat_.GetEvenlyDivisionArea(x, box[WNDRET_BOX_RIGHT] - 10, 10, i % 2, 2);
							g.SetColor(60, 100, 200);
							g.DrawString(LF("10,,+1"), data.Character.STATUSNAME_OMIT[status], area[0], y2);
							g.SetColor(30, 30, 30);
							g.DrawString(LF("10,,+1"), chara == null ? "--" : JString.ValueOf(chara.GetStatus(status)), area[1], y2, 4);
						}
					}
					
					y = box[WNDRET_BOX_BOTTOM] - 5 - 35;
					// The effect row appears only when GetSpec(0) is not -1. It shows the
					// building's GetSpec(1) as a number, or dashes without a building.
					int spec = this.chipModel_.GetSpec(0);
					if(spec != -1)
					{
						int sx = infoLeft + 5;
						int sep = box[WNDRET_BOX_RIGHT] - 10 - 40;
						int right = box[WNDRET_BOX_RIGHT] - 10;
						
						g.SetColor(206, 187, 153);
						g.DrawRectPoint(sx, y - 4, right, y + 13 + 1);
						g.DrawLine(sep, y - 4, sep, y + 13, 1);
						
						g.SetColor(60, 100, 200);
						g.DrawString(LF("10,,+1"), ChipModel.SPECEFFNAMES_LONG[spec], sx + (sep - sx) / 2, y, 2);
						
						if(this.building_ == null)
						{
							g.SetColor(30, 30, 30);
							g.DrawString(LF("10,,+1"), "--", right - 10, y, 4);
						}
						else
						{
							this.apdat_.DrawNumImage(g, 41, this.building_.GetSpec(1), right - 10, y, 0, 4);
						}
					}
					
					int explainY = box[WNDRET_BOX_BOTTOM] - 5 - 12 - 2;
					int explainH = 12;
					// Chip types 7, 8 and 9 get a 28 px explanation area starting 16 px higher.
					if(chipType == 7 || chipType == 9 || chipType == 8)
					{
						explainY -= 16;
						explainH += 16;
					}
					
					// Materials count as short when a type 3 product has any material whose item
					// state_ is 0. A shortage message comes first. Next, when link_ is false, a
					// warning is chosen by flag 32768 or type 3, and nothing is drawn if neither
					// applies. Otherwise explain_ is shown.
					bool foundShort = false;
					if(chipType == 3 && item != null)
					{
						for(int i = 0;i < item.productMaterial_.Length;i++)
						{
							int[] mat = item.productMaterial_[i];
							if(this.apdat_.itemData_[mat[0]].state_ == 0)
								foundShort = true;
						}
					}
					
					if(foundShort)
					{
						g.SetColor(200, 0, 0);
						g.DrawString(LF("10,,+1"), "商品の生産材料が入手出来ません", 120, explainY, 2);
					}
					else if(!this.link_)
					{
						if(this.chipModel_.Check(32768))
						{
							g.SetColor(200, 0, 0);
							g.DrawString(LF("10,,+1"), "近くに働ける人が住んでいません", 120, explainY, 2);
						}
						else if(this.chipModel_.type_ == 3)
						{
							g.SetColor(200, 0, 0);
							g.DrawString(LF("10,,+1"), "近くに工房がありません", 120, explainY, 2);
						}
					}
					else
					{
						string explain = this.chipModel_.explain_;
						if(explain != null)
						{
							TextLayout.Draw(g, explain, box[WNDRET_BOX_LEFT] + 8, explainY,
								box[WNDRET_BOX_RIGHT] - box[WNDRET_BOX_LEFT] - 16, explainH,
								Graphics.GetColorOfRGB(30, 30, 30), 4, 34);
						}
					}
					
					y = GetBoxFooterY(box[WNDRET_BOX_BOTTOM]);
					
					// DrawCommand returns the command's rectangle, which is reused as its touch
					// area.
					if(this.building_ != null && chipType == 3)
					{
						int[] cmd = this.DrawCommand(g, "商品を変更する", 120, y, 2, true, 10, true);
						GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
					}
					if(chipType == 5)
					{
						int[] cmd = this.DrawCommand(g, "材料情報を見る", 120, y, 2, true, 10, true);
						GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
					}
					if(chipType == 1 && this.building_ != null)
					{
						int[] cmd = null;
						g.SetColor(60, 100, 200);
						if(this.building_.human_ == null)
							g.DrawString("この家は空き家です", 120, y, 2);
						else
							cmd = this.DrawCommand(g, "住民の情報を見る", 120, y, 2, true, 10, true);
						
						if(cmd != null)
							GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
					}
				}
				else if(tab == 1)
				{
					// Each ary1_ entry holds map x, map y and effect, with 7 rows visible.
					this.DrawScroll(g, box, this.ary1_.Size(), 7, 0, -1);
					
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString("周りの施設", left, y);
					g.DrawString(ChipModel.SPECEFFNAMES_LONG[this.chipModel_.GetSpec(0)], box[WNDRET_BOX_RIGHT] - 10, y, 4);
					
					y = box[WNDRET_BOX_TOP] + 7;
					for(int i = 0;i < this.ary1_.Size();i++)
					{
						int[] entry = (int[])this.ary1_.ElementAt(i);
						int mx = entry[0];
						int my = entry[1];
						int effect = entry[2];
						MapChip chip = this.apdat_.map_.mapchips_[my][mx];
						
						g.SetColor(60, 100, 200);
						// Coordinates go through StringUtil.FormatString with width 2.
						g.DrawString(LF("10,,+1"), "(" + StringUtil.FormatString(JString.ValueOf(mx), 2) + "," +
							StringUtil.FormatString(JString.ValueOf(my), 2) + ")", left, y);
						g.SetColor(60, 100, 200);
						g.DrawString(LF("10,,+1"), chip.GetModel().name_, left + 50, y);
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						// Only positive effects get a plus sign: 3 shows +3, -2 shows -2 and 0
						// shows 0.
						g.DrawString(LF("10,,+1"), (effect > 0 ? "+" : string.Empty) + effect, box[WNDRET_BOX_RIGHT] - 10 - 12, y, 4);
						
						y += 16;
						
						g.SetColor(Graphics.GetColorOfRGB(206, 187, 153));
						g.DrawLine(box[WNDRET_BOX_LEFT] + 2, y - 3, box[WNDRET_BOX_RIGHT] - 3, y - 3, 1);
					}
					
					y = GetBoxFooterY(box[WNDRET_BOX_BOTTOM]);
					g.SetColor(60, 100, 200);
					g.DrawString("周囲から受けている影響です", 120, y, 2);
				}
			}
			else if(this.type_ == 19)
			{
				string title = "商品の一覧";
				
				int[] box = this.DrawWindow(g, 218, 186, title , 8, 24, 21, WNDFLAG_BOX);
				
				int x = box[WNDRET_BOX_LEFT] + 10;
				int y = GetBoxHeaderY(box[WNDRET_BOX_TOP]);
				
				// Six rows are visible, starting at scrollValue_ and spaced 18 px apart. An entry
				// of -1 is the row for stopping sales.
				this.DrawScroll(g, box, this.list1_.Length, 6, 0, 131072);
				
				y = GetBoxHeaderY(box[WNDRET_BOX_TOP]);
				int rmx = box[WNDRET_BOX_RIGHT] - 70;
				g.SetColor(60, 100, 200);
				g.DrawString("材料", rmx, y, 4);
				g.DrawString("価格", box[WNDRET_BOX_RIGHT] - 6, y,
					4);
				y = box[WNDRET_BOX_TOP] + 9;
				// 一覧
				for(int i = this.scrollValue_;i < this.scrollValue_ + 6;i++)
				{
					if(i >= this.list1_.Length)	break;
					
					data.ItemData item = this.list1_[i] == -1 ? null : this.apdat_.itemData_[this.list1_[i]];
					if(this.select_ == i)
					{
						g.SetColor(this.apdat_.COLOR_SELECT_BG);
						g.FillRectPoint(x + 20 - 1,
							y - 1,
							box[WNDRET_BOX_RIGHT] - 10 + 1,
							y + 12 + 1);
					}
					
					int sx = x + 20;
					GameView.AddTouch(g, 11,
						sx - 1, y - 1,
						box[WNDRET_BOX_RIGHT] - 10 - sx + 2,
						14, 131072 | i, TouchOption.Create(16));
					
					int color = this.select_ == i ? this.apdat_.COLOR_SELECT_TEXT : this.apdat_.COLOR_FONT_BLACK;
					
					g.SetColor(color);
					
					if(item == null)
					{
						g.DrawString(LF("10,,+1"), "[ 販売を停止する ]", box[WNDRET_BOX_LEFT] + box[WNDRET_BOX_WIDTH] / 2, y
							, 2);
					}
					else
					{
						this.apdat_.DrawIcon(g, x - 1, y - 1, item.icon_);
						g.DrawString(LF("10,,+1"), item.name_, x + 20, y);
						
						int kx = 0;
						// Materials are drawn right to left from rmx, 15 px apart, so the last
						// material is rightmost. With three materials, j = 2 sits at rmx, j = 1 at
						// rmx - 15 and j = 0 at rmx - 30.
						for(int j = item.productMaterial_.Length - 1;j >= 0;j--)
						{
							int[] mat = item.productMaterial_[j];
							
							int dx = rmx - kx * 15;
							this.apdat_.resCom_.DrawSebAnchor(g,
								dx, y - 1,
								20,
								this.apdat_.itemData_[mat[0]].icon_, 4);
							
							this.apdat_.DrawNumImage(g, 62, mat[1],
								dx, y + 12, 0,
								68);
							
							kx++;
						}
						
						// 値段
						g.DrawString(LF("10,,+1"), YEN(item.price_), box[WNDRET_BOX_RIGHT] - 10, y,
								4);
					}
					
					if(this.select_ == i)
					{
						this.apdat_.resCom_.seb[11].Draw(g, x - 10, y + 6,
								this.apdat_.resCom_.img, -1);
					}

					y += 18;
				}
				
				y = box[WNDRET_BOX_BOTTOM] - 20;
				
				g.SetColor(this.apdat_.COLOR_RULED_LINE);
				g.DrawLine(box[WNDRET_BOX_LEFT] + 2, y, box[WNDRET_BOX_RIGHT] - 3, y, 1);
				g.DrawLine(box[WNDRET_BOX_LEFT] + 10 + 24 + 5, y, box[WNDRET_BOX_LEFT] + 10 + 24 + 5,
					box[WNDRET_BOX_BOTTOM] - 3, 1);
				
				y += 4;
				
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), "材料 ", box[WNDRET_BOX_LEFT] + 10, y);
				
				// The selected item's materials are spread evenly across the bottom strip, right
				// of the divider at box left + 39.
				if(this.list1_[this.select_] != -1)
				{
					data.ItemData item = this.apdat_.itemData_[this.list1_[this.select_]];
					
					for(int i = 0;i < item.productMaterial_.Length;i++)
					{
						int[] mat = item.productMaterial_[i];
						
						data.ItemData mdata = this.apdat_.itemData_[mat[0]];
						
						int[] ents = this.apdat_.GetEvenlyDivisionArea(
							box[WNDRET_BOX_LEFT] + 10 + 24 + 5 + 5, box[WNDRET_BOX_RIGHT] - 10, 10, i,
							item.productMaterial_.Length);
						
						string mname = LT("<0> <1>個", mdata.name_ + "\t" + mat[1]);
						int x2 = ents[0] + (ents[1] - ents[0]) / 2 - 34;
						
						this.apdat_.resCom_.DrawSeb(g, x2, y - 1, 20, mdata.icon_);
						
						g.SetColor(30, 30, 30);
						g.DrawString(LF("10,,+1"), mname, x2 + 20, y);
					}
				}
				
				y = GetBoxFooterY(box[WNDRET_BOX_BOTTOM]);
				
				// The shortage check matches the facility view: any material whose item state_ is
				// 0 replaces the hint with a warning.
				bool foundShort = false;
				if(this.list1_[this.select_] != -1)
				{
					data.ItemData item = this.apdat_.itemData_[this.list1_[this.select_]];
					
					for(int i = 0;i < item.productMaterial_.Length;i++)
					{
						int[] mat = item.productMaterial_[i];
						
						if(this.apdat_.itemData_[mat[0]].state_ == 0)
						{
							foundShort = true;
						}
					}
				}

				if(foundShort)
				{
					g.SetColor(200, 0, 0);
					g.DrawString("材料が入手出来ません", 120, y, 2);
				}
				else
				{
					g.SetColor(60, 100, 200);
					g.DrawString("タッチで商品を変更します", 120, y,
						2);
				}
			}
			else
			{
				// Any type without its own branch is drawn by _draw2.
				_draw2(g);
			}
		}
	}
}
