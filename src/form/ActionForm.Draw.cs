/*
 * Draws the battle screen of the partial ActionForm class. Draw times each frame, moves the shown
 * clock toward the real one and clamps the zoom. It then calls _draw for the blitted world image,
 * the force balance bar, damage numbers, villager gauges and the turn and result banners, and ends
 * with an optional black fade. DrawInfo calls UpdateOffscreen, then draws the war row cursor, each
 * side's soldier rows through DrawStatus, and the queued effects. DrawStatus also steps the shown
 * soldier power toward the real value and spawns power-loss effects, so each call advances those
 * counters.
 */
using java.lang;
using bririlin.unity;
using bririlin.unity.graph;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using UnityEngine;
using battle;
using data;
using java.util;
using surface;

namespace form
{
	using Character = data.Character;
	using Graphics = bririlin.unity.ui.Graphics;

	public partial class ActionForm : MyFormBase
	{
		public override void Draw(Graphics g)
		{
			// drawTime_ holds the start timestamp here, and the finally block turns it into the
			// elapsed milliseconds, even when drawing throws.
			drawTime_ = JSystem.CurrentTimeMillis();
			try
			{
				base.Draw(g);
				this.VIEW_W = this.view_.GetGameWidth() - this.VIEW_X;
				this.VIEW_H = this.view_.GetGameHeight() - this.VIEW_Y - BOTTOM_INFO_BAR;
				// Time values wrap at 1440, so showDate_ chases date_ around that cycle instead of
				// jumping to it.
				if (this.showDate_ != this.date_)
				{
					int targetDate = this.date_;
					// A target below the shown value means the clock wrapped, so 1440 is added to
					// keep the gap forward: showDate_ 1430 and date_ 10 give target 1450 and a gap
					// of 20.
					if (targetDate < this.showDate_)
					{
						targetDate += 1440;
					}
					int dateDiff = targetDate - this.showDate_;
					if (this.CheckWarMode())
					{
						// In war mode a gap over 240 is not animated; the shown time jumps to 60
						// behind date_. The jump is skipped in state 3, and in state 2 when
						// warMode_ is 4.
						if (dateDiff > 240 && this.state_ != 3 && (this.state_ != 2 || this.warMode_ != 4))
						{
							this.showDate_ = ((this.date_ - 60 + 1440) % 1440);
						}
						else
						{
							// The step is four sixtieths of the gap, at least 3, at most the gap:
							// a gap of 120 advances 8 per frame.
							dateDiff = AppData.Clamp(dateDiff * 4 / 60, 3, dateDiff);
							int prevDate = this.showDate_;
							this.showDate_ = (this.showDate_ + dateDiff) % 1440;
							// If the step passed date_ without wrapping, the shown time snaps back
							// onto date_.
							if (prevDate < this.date_ && this.date_ <= this.showDate_)
							{
								this.showDate_ = this.date_;
							}
						}
					}
					else
					{
						// Outside war mode the clock moves at most 5 per frame, or less when the
						// gap is smaller.
						dateDiff = AppData.ClampMax(5, dateDiff);
						this.showDate_ = (this.showDate_ + dateDiff) % 1440;
					}
				}
				// Zoom may run up to 40 past GetScaleMax; SetScale is called only when the clamp
				// changed the value.
				int scale = AppData.Clamp(this.scale_, this.GetScaleMin(), this.GetScaleMax() + 40);
				if (scale != this.scale_)
				{
					this.SetScale(scale);
				}
				this._draw(g);
				if (this.corpsInfoState_ != 0)
				{
					this.DrawCorpsInfo(g);
				}
				// Origin and clip are reset so the fade covers the whole game screen rather than
				// the last clipped area.
				g.SetOrigin(0, 0);
				g.ClearClip();
				if (this.fadeType_ != -1)
				{
					int fadeAlpha = 0;
					// fadeType_ 1 eases alpha from 0 to 255 over 20 frames (fade to black); any
					// other value eases back from 255 to 0.
					if (this.fadeType_ == 1)
					{
						fadeAlpha = Graph.Easing(0, 255, 20, this.fadeFrame_, 0);
					}
					else
					{
						fadeAlpha = Graph.Easing(255, 0, 20, this.fadeFrame_, 0);
					}
					if (fadeAlpha != 0)
					{
						g.SetRenderMode(1, fadeAlpha, 255 - fadeAlpha);
						g.SetColor(0, 0, 0);
						g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
						g.SetRenderMode();
					}
				}
			}
			finally
			{
				drawTime_ = JSystem.CurrentTimeMillis() - drawTime_;
				showDrawTime_ = drawTime_;
			}
		}

		public void _draw(Graphics g)
		{
			bool warMode = this.CheckWarMode();
			if (this.corpsInfoState_ == 0)
			{
				// Touch areas are registered only while the corps info panel is closed.
				GameView.AddTouch(g, 2, 0, 0, this.view_.GetGameWidth(), this.view_.GetGameHeight());
				if (this.view_.CheckFirstTouch(18))
				{
					// While touch 18 is the first touch, its drag area grows to a 2000 by 2000
					// square around the origin, so a drag keeps tracking after leaving the view.
					GameView.AddTouch(g, 18, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
				}
				else
				{
					GameView.AddTouch(g, 18, this.VIEW_X, this.VIEW_Y, this.VIEW_W, this.VIEW_H, 0, TouchOption.Drag(1, 1));
				}
			}
			if (apdat_.offGameScreen_ != null)
			{
				// The off-screen world image, rendered at game size, is scaled into the view
				// rectangle, and the bottom bar strip is copied under it.
				g.DrawScaledImage(apdat_.offGameScreen_.Image, this.VIEW_X, this.VIEW_Y, this.VIEW_W, this.VIEW_H, this.VIEW_X, this.VIEW_Y, this.GetGameWidth(), this.GetGameHeight());
				g.DrawImage(apdat_.offScreenBottomBar_.Image, 0f, this.view_.GetGameHeight() - BOTTOM_INFO_BAR, 0, this.view_.GetGameHeight() - BOTTOM_INFO_BAR, this.view_.GetGameWidth(), BOTTOM_INFO_BAR);
			}
			// The attack sprite 25 is shown only in state 2 for a fighter whose WARACTION_ORDER
			// entry is 0.
			if (this.state_ == 2 && this.currentFighter_ != -1 && WARACTION_ORDER[this.currentFighter_] == 0)
			{
				int attackFrame = 0;
				if (this.warAttackTime_ != -1)
				{
					int maxFrame = apdat_.resBattle_.seb[25].GetMaxFrame();
					// Elapsed attack time maps linearly to a frame: warAttackTime_ at
					// WARATTACK_TIME_MAX gives frame 0, and 0 gives the last frame.
					attackFrame = AppData.Clamp((ActionForm.WARATTACK_TIME_MAX - this.warAttackTime_) * (maxFrame - 1) / ActionForm.WARATTACK_TIME_MAX, 0, maxFrame - 1);
				}
				apdat_.resBattle_.DrawSeb(g, 2f, 2f, 25, attackFrame);
			}
			int sideSoftWidth = this.view_.GetSideSoftWidth();
			int left = 0;
			int right = this.view_.GetGameWidth();
			int x = right - left;
			// This works out to BOTTOM_INFO_BAR - VIEW_Y + 2, independent of the game height.
			int infoHeight = this.view_.GetGameHeight() - (this.VIEW_Y + this.view_.GetGameHeight() - BOTTOM_INFO_BAR) + 2;
			int y = this.view_.GetGameHeight() - infoHeight;
			int leftPower = AppData.Sum(this.soldierPower_[0]);
			int leftPowerMax = AppData.Sum(this.soldierPowerMax_[0]);
			int rightPower = AppData.Sum(this.soldierPower_[1]);
			int rightPowerMax = AppData.Sum(this.soldierPowerMax_[1]);
			// Each side's strength is a per-mille share of its own maximum, so sides of different
			// size compare fairly.
			int leftRate = leftPower * 1000 / leftPowerMax;
			int rightRate = rightPower * 1000 / rightPowerMax;
			int rateSum = leftRate + rightRate;
			int barX = left + 24;
			int barWidth = x - 48;
			int leftBarWidth = barWidth / 2;
			// The bar splits in proportion to the two rates: rates 600 and 200 with a 192-pixel
			// bar give the left side 144 pixels. With both at zero it stays at half.
			if (rateSum > 0)
			{
				leftBarWidth = leftRate * barWidth / rateSum;
			}
			// Only the right part is tiled, starting at the split, and sprite 18 frame 3 marks the
			// split point.
			apdat_.DrawSebRepeat(g, barX + leftBarWidth, y + 21, apdat_.resBattle_.seb[18], 2, barWidth - leftBarWidth, 3);
			apdat_.resBattle_.DrawSeb(g, barX + leftBarWidth - 1, y + 21, 18, 3);
			// Horizontal offsets scale against a 240-pixel base width.
			float widthScale = x / 240f;
			for (int i = 0; i < this.warLords_.Length; i++)
			{
				if (this.warDamage_[i] == 0)
				{
					continue;
				}
				if (this.warDamageFrame_[i] != 0)
				{
					// A running damage frame counts 1 to 5 and wraps to 0, which stops the pop
					// animation after five frames.
					this.warDamageFrame_[i] = (this.warDamageFrame_[i] + 1) % 6;
				}
				int damageY = this.view_.GetGameHeight() - infoHeight + 6;
				int damageX = left + x / 4;
				if (i == 1)
				{
					damageX = right - x / 4 - (int)(5f * widthScale);
				}
				int numSize = 0;
				// The plate size follows the digit count: 0 below 100, 1 from 100 to 999, 2 from
				// 1000.
				if (this.warDamage_[i] >= 1000)
				{
					numSize = 2;
				}
				else if (this.warDamage_[i] >= 100)
				{
					numSize = 1;
				}
				int padding = 0;
				int dw = 0;
				if (this.warDamageFrame_[i] != 0)
				{
					// padding and dw start at 6 and 10 and ease to 0, so the plate and digits
					// start enlarged and settle.
					padding = Graph.Easing(6, 0, 3, this.warDamageFrame_[i] - 1, -80);
					dw = Graph.Easing(10, 0, 3, this.warDamageFrame_[i] - 1, -80);
				}
				int[] sprite = apdat_.resBattle_.seb[29].GetSprite(numSize, 0);
				g.DrawScaledImage(apdat_.resBattle_.img[sprite[1]], damageX + sprite[6] - dw, damageY + sprite[7] - dw, sprite[4] + dw * 2, sprite[5] + dw * 2, sprite[2], sprite[3], sprite[4], sprite[5]);
				if (this.warDamageFrame_[i] != 0)
				{
					damageY += AppData.Easing2(0, -4, 3, this.warDamageFrame_[i], 80);
				}
				apdat_.DrawNumImage(g, 72 + numSize, (long)this.warDamage_[i], damageX, damageY, padding, 34);
			}
			// The villager row is inset by the side soft width on both edges.
			left += sideSoftWidth;
			right -= sideSoftWidth;
			x = right - left;
			int baseY = this.y1_;
			int villagerX = left + 2;
			int villagerY = baseY;
			// Slot width divides the row by the warBattleForce_ length, capped at 31, minus 1 for
			// the gap: 236 pixels over 8 slots gives 28.
			int villagerWidth = AppData.ClampMax((x - 4) / this.apdat_.warBattleForce_.Length, 31) - 1;
			int villagerHeight = 13;
			for (int j = 0; j < this.villagers_.Length; j++)
			{
				Character character = this.villagers_[j].GetCharacter();
				int equipSeb = apdat_.GetEquipSeb(character, 26);
				// The clip cuts each villager sprite to the 13-pixel slot height.
				g.SetClip(villagerX, villagerY, villagerWidth, 13f);
				apdat_.DrawHuman(g, villagerX + villagerWidth / 2 - 4, villagerY + villagerHeight, equipSeb, apdat_.GetBodyFrame(character, 18, 0, true, 0), character.id_);
				g.ClearClip();
				apdat_.DrawGauge(g, villagerX, villagerY + villagerHeight, villagerWidth, this.villagers_[j].hp_, this.villagers_[j].GetStatus(0), apdat_.resBattle_.seb[34]);
				// Villagers with no hit points get marker sprite 27 over their slot.
				if (this.villagers_[j].hp_ <= 0)
				{
					apdat_.resBattle_.DrawSeb(g, villagerX + villagerWidth / 2, villagerY + 6, 27);
				}
				villagerX += villagerWidth + 1;
			}
			// The turn banner shows nothing before frame 3. It rises 4 pixels into place over
			// frames 3 and 4, holds through frame 17, then lifts 4 pixels from frame 18.
			if (this.state_ == 1)
			{
				int turnY = this.VIEW_Y + this.VIEW_H / 2;
				if (3 <= this.frame_ && this.frame_ < 5)
				{
					turnY = Graph.Easing(turnY + 4, turnY, 2, this.frame_ - 3, 80);
					apdat_.resBattle_.DrawSeb(g, this.view_.GetGameWidth() / 2, turnY, 28, this.warTurn_);
				}
				else if (5 <= this.frame_ && this.frame_ < 18)
				{
					apdat_.resBattle_.DrawSeb(g, this.view_.GetGameWidth() / 2, turnY, 28, this.warTurn_);
				}
				else if (18 <= this.frame_)
				{
					turnY = Graph.Easing(turnY, turnY - 4, 2, this.frame_ - 18, -80);
					apdat_.resBattle_.DrawSeb(g, this.view_.GetGameWidth() / 2, turnY, 28, this.warTurn_);
				}
			}
			g.SetOrigin(0, 0);
			if (this.state_ == 3)
			{
				// The result banner drops from 0 to 60 over 20 frames. warWinner_ 0, 1 and -1 pick
				// banner frames 0, 1 and 2; any other value draws nothing.
				int resultY = Graph.Easing(0, 60, 20, this.frame_, 50);
				if (this.warWinner_ == 0)
				{
					apdat_.resBattle_.DrawSeb(g, this.view_.GetGameWidth() / 2, resultY, 10, 0);
				}
				else if (this.warWinner_ == 1)
				{
					apdat_.resBattle_.DrawSeb(g, this.view_.GetGameWidth() / 2, resultY, 10, 1);
				}
				else if (this.warWinner_ == -1)
				{
					apdat_.resBattle_.DrawSeb(g, this.view_.GetGameWidth() / 2, resultY, 10, 2);
				}
			}
		}

		private void DrawInfo(Graphics g)
		{
			bool warMode = this.CheckWarMode();
			int left = 0;
			int right = this.view_.GetGameWidth();
			int areaWidth = right - left;
			int sideSoftWidth = this.view_.GetSideSoftWidth();
			int gameWidth = this.view_.GetGameWidth();
			int infoHeight = this.view_.GetGameHeight() - (this.VIEW_Y + this.view_.GetGameHeight() - BOTTOM_INFO_BAR) + 2;
			// The off-screen update runs in its own GL pass, closed before the info panel starts a
			// new one.
			g.BeginGLRender(true);
			this.UpdateOffscreen(g);
			g.EndGLRender(false);
			g.BeginGLRender(true);
			// The panel drops 18 pixels of the info height, and its origin is its top-left corner.
			infoHeight -= 18;
			g.SetOrigin(this.VIEW_X, this.view_.GetGameHeight() - infoHeight);
			g.SetClip(0f, 0f, gameWidth, infoHeight);
			int startY = 6;
			int rowX = 6;
			int rowY = startY;
			int rowWidth = 0;
			int rowHeight = 16;
			if (warMode)
			{
				rowX = 0;
				rowWidth = this.view_.GetGameWidth();
				rowHeight = 18;
				rowY = startY;
				// Only the row matching the acting fighter's WARACTION_ORDER gets a cursor; the
				// others are skipped.
				for (int i = 0; i < 4; i++, rowY += rowHeight)
				{
					int cursorFrame = -1;
					if (this.state_ == 2 && this.currentFighter_ != -1 && i == ActionForm.WARACTION_ORDER[this.currentFighter_])
					{
						cursorFrame = this.currentFighterFrame_;
					}
					if (cursorFrame < 0)
					{
						continue;
					}
					int rectX = rowX + 1;
					int rectY = rowY + 1;
					int rectW = rowWidth - 2;
					int rectH = rowHeight - 2;
					// After the decrement, frames 0 and 1 draw two expanding outlines (grow 3,
					// then 2, plus 2 for the outer one). Later frames blink.
					cursorFrame--;
					if (cursorFrame < 2)
					{
						int grow = 2 - cursorFrame + 1;
						g.SetColor(255, 255, 0);
						g.DrawRect2(rectX - grow, rectY - grow, rectW + grow * 2, rectH + grow * 2);
						grow += 2;
						g.SetColor(255, 255, 204);
						g.DrawRect2(rectX - grow, rectY - grow, rectW + grow * 2, rectH + grow * 2);
					}
					else
					{
						// The blink repeats every 20 frames: the blue channel eases to 0 over 10
						// frames and back over the next 10.
						int blinkFrame = (cursorFrame - 2) % 20;
						if (blinkFrame < 10)
						{
							g.SetColor(255, 255, Graph.Easing(255, 0, 10, blinkFrame, 0));
						}
						else
						{
							g.SetColor(255, 255, Graph.Easing(0, 255, 10, blinkFrame - 10, 0));
						}
						g.DrawRect2(rectX, rectY, rectW, rectH);
						if (blinkFrame < 10)
						{
							g.SetColor(255, 255, Graph.Easing(255, 204, 10, blinkFrame, 0));
						}
						else
						{
							g.SetColor(255, 255, Graph.Easing(204, 255, 10, blinkFrame - 10, 0));
						}
						g.DrawRect2(rectX - 1, rectY - 1, rectW + 2, rectH + 2);
					}
				}
				left += sideSoftWidth;
				right -= sideSoftWidth;
				areaWidth = right - left;
				rowY = startY;
				// Rows go by soldier type 0 to 3. A side's row is drawn only when its maximum
				// power for that type is above 0, left-aligned for side 0 and right-aligned for
				// side 1.
				int k = 0;
				while (k < 4)
				{
					for (int side = 0; side < 2; side++)
					{
						LordData lordData = this.warLords_[side];
						if (this.soldierPowerMax_[side][k] > 0)
						{
							rowWidth = areaWidth / 2 - 21;
							if (side == 0)
							{
								rowX = left;
							}
							else
							{
								rowX = right - rowWidth;
							}
							this.DrawStatus(g, rowX, rowY, rowWidth, rowHeight, lordData, -1, k, false);
						}
					}
					k++;
					rowY += rowHeight;
				}
			}
			g.ClearClip();
			// Effects run from last to first. Type 6 rises by twice its fourth parameter; type 9
			// is drawn only while that parameter is not negative.
			for (int effectIndex = this.effects_.elementCount - 1; effectIndex >= 0; effectIndex--)
			{
				object[] effect = (object[])this.effects_.elementData[effectIndex];
				int[] effectParams = (int[])effect[0];
				int effectX = effectParams[1];
				int effectY = effectParams[2];
				if (effectParams[0] == 6)
				{
					effectY -= effectParams[4] * 2;
					apdat_.DrawSeb(g, effectX, effectY, apdat_.resCom_.seb[54], apdat_.resCom_.img, 3, 1000, 1000, effectParams[3], -1);
				}
				if (effectParams[0] != 9 || effectParams[4] < 0)
				{
					continue;
				}
				apdat_.resCom_.DrawSeb(g, effectX, effectY, 20, effectParams[3]);
			}
			g.EndGLRender(false);
		}

		private void DrawStatus(Graphics g, int x, int y, int w, int h, LordData lord, int current, int soldierType, bool offscreen)
		{
			// A lord in state 2 is the left side (0); every other state is the right side (1).
			int side = (lord.state_ != 2) ? 1 : 0;
			int iconX;
			int iconY;
			// The left layout puts the icon at the left and shifts the content 12 pixels right;
			// the right layout puts the icon 18 pixels from the right edge.
			if (side == 0)
			{
				x += 2;
				w -= 2;
				iconX = x + 2;
				iconY = y + 1;
				x += 12;
				w -= 12;
			}
			else
			{
				x++;
				w--;
				iconX = x + w - 18;
				iconY = y + 1;
				w -= 12;
			}
			iconY++;
			if (offscreen)
			{
				apdat_.resCom_.DrawSeb(g, iconX, iconY, 71);
			}
			// The icon is the skill at this row's tacticsCurrent_ index in tacticsList_; empty
			// tactic lists draw no icon.
			if (!offscreen && this.tacticsList_[side][soldierType].Length > 0)
			{
				int skillId = this.tacticsList_[side][soldierType][this.tacticsCurrent_[side][soldierType]];
				apdat_.resCom_.DrawSeb(g, iconX, iconY, 20, apdat_.skillData_[skillId].icon_);
			}
			// The position table is allocated once as [2][4][2], and each draw overwrites it with
			// the icon's latest position.
			if (this.tacticsIconPosition_ == null)
			{
				this.tacticsIconPosition_ = JTool.MakeArray<int[][][]>(2, 4, 2);
			}
			this.tacticsIconPosition_[side][soldierType][0] = iconX;
			this.tacticsIconPosition_[side][soldierType][1] = iconY;
			int soldierX = x + 15;
			int soldierY = y + h;
			if (side != 0)
			{
				soldierX = x + w - 15;
			}
			if (!offscreen)
			{
				// Outside state 0, a type whose shown power is 0 or less uses its defeated sprite
				// (frame +1), overlaid with an animation that advances every two loop counts.
				if (this.state_ != 0 && soldierType < 4 && this.soldierPowerShow_[side][soldierType] <= 0)
				{
					apdat_.resBattle_.DrawSeb(g, soldierX, soldierY, 15, side * 10 + soldierType * 2 + 1);
					apdat_.resBattle_.DrawSeb(g, soldierX, soldierY, 14, this.loopCounter_ / 2 % apdat_.resBattle_.seb[14].GetMaxFrame());
				}
				else
				{
					apdat_.resBattle_.DrawSeb(g, soldierX, soldierY, 15, side * 10 + soldierType * 2);
				}
			}
			int gaugeY = y + 3;
			int gaugeX = x;
			// The gauge leaves 51 pixels for the number. On the left side it is pushed to the
			// right end of the row.
			int gaugeWidth = w - 51;
			if (side == 0)
			{
				gaugeX = x + w - gaugeWidth;
			}
			if (!offscreen)
			{
				// Types with zero starting hit points stop here, with no number or gauge.
				if (this.soldierHpBegin_[side][soldierType] == 0)
				{
					return;
				}
				if (this.soldierPowerShow_[side][soldierType] != this.soldierPower_[side][soldierType])
				{
					// In state 0 without a fade, the shown power climbs a twentieth of the gap per
					// frame, at least 2: a gap of 100 steps 5. A drop snaps straight to the real
					// value through the cap.
					if (this.state_ == 0 && this.fadeType_ == -1)
					{
						int powerStep = this.soldierPower_[side][soldierType] - this.soldierPowerShow_[side][soldierType];
						powerStep = AppData.ClampMin(powerStep / 20, 2);
						this.soldierPowerShow_[side][soldierType] = AppData.ClampMax(this.soldierPowerShow_[side][soldierType] + powerStep, this.soldierPower_[side][soldierType]);
					}
					else if (this.state_ == 2)
					{
						// In state 2 the shown power moves a fifth of the gap each frame, at least
						// 1 either way: a gap of -23 steps -4.
						int prevPower = this.soldierPowerShow_[side][soldierType];
						int powerDelta = this.soldierPower_[side][soldierType] - this.soldierPowerShow_[side][soldierType];
						if (powerDelta > 0)
						{
							powerDelta = AppData.ClampMin(powerDelta / 5, 1);
						}
						else
						{
							powerDelta = AppData.ClampMax(powerDelta / 5, -1);
						}
						this.soldierPowerShow_[side][soldierType] += powerDelta;
						int newPower = this.soldierPowerShow_[side][soldierType];
						int powerMax = this.soldierPowerMax_[side][soldierType];
						// Shrinking is measured in gauge pixels. A loss of at least one pixel
						// spawns a power effect over the lost strip, mirrored for the right side.
						int prevBarWidth = prevPower * (gaugeWidth - 4) / powerMax;
						int newBarWidth = newPower * (gaugeWidth - 4) / powerMax;
						if (newBarWidth < prevBarWidth)
						{
							int lostWidth = prevBarWidth - newBarWidth;
							if (side == 0)
							{
								this.AddEffectPower(gaugeX + 2 + newBarWidth, gaugeY + 2, lostWidth, 0);
							}
							else
							{
								this.AddEffectPower(gaugeX + gaugeWidth - 2 - prevBarWidth, gaugeY + 2, lostWidth, 0);
							}
						}
					}
				}
				g.SetColor(255, 255, 255);
				if (side == 0)
				{
					// The left side's number sits just left of the gauge; the right side's sits
					// just right of it.
					apdat_.DrawForceNum(g, (long)this.soldierPowerShow_[side][soldierType], gaugeX - 2, gaugeY, 4);
				}
				else
				{
					apdat_.DrawForceNum(g, (long)this.soldierPowerShow_[side][soldierType], gaugeX + gaugeWidth + 2, gaugeY);
				}
				if (this.soldierDamageFrame_[side][soldierType] != 0)
				{
					this.soldierDamageFrame_[side][soldierType] = (this.soldierDamageFrame_[side][soldierType] + 1) % 6;
				}
				if (side == 0)
				{
					apdat_.DrawSoldierGauge(g, gaugeX, gaugeY, gaugeWidth, this.soldierPowerShow_[side][soldierType], this.soldierPowerMax_[side][soldierType], false);
				}
				else
				{
					// A negative width mirrors the gauge so the right side drains toward the
					// right.
					apdat_.DrawSoldierGauge(g, gaugeX, gaugeY, -gaugeWidth, this.soldierPowerShow_[side][soldierType], this.soldierPowerMax_[side][soldierType], false);
				}
			}
			else if (side == 0)
			{
				// The off-screen path draws only the gauge, passing true, and does not step the
				// shown power.
				apdat_.DrawSoldierGauge(g, gaugeX, gaugeY, gaugeWidth, this.soldierPowerShow_[side][soldierType], this.soldierPowerMax_[side][soldierType], true);
			}
			else
			{
				apdat_.DrawSoldierGauge(g, gaugeX, gaugeY, -gaugeWidth, this.soldierPowerShow_[side][soldierType], this.soldierPowerMax_[side][soldierType], true);
			}
		}

		private void DrawWorld(Graphics g, int camX, int camY, int viewX, int viewY, int viewWidth, int viewHeight)
		{
			// Layer 0 is cleared and rebuilt from MakeZObjects, then sorted before drawing, so
			// stale objects never carry over.
			apdat_.ClearZSortObjects(0);
			this.MakeZObjects(camX, camY, viewX, viewY, viewWidth, viewHeight, g);
			apdat_.Zsort(0, false);
			// A hard clip is used when both clip flags are set or when CheckMorning is false.
			// Otherwise clipFlag alone selects an image clip, which is cleared after drawing.
			if (this.clipFlag && this.clipFlag2 || !this.CheckMorning())
			{
				g.SetClip(viewX, viewY, viewWidth, viewHeight);
			}
			else if (this.clipFlag)
			{
				g.SetImageClip(viewX, viewY, viewWidth, viewHeight);
			}
			apdat_.DrawZSortObjects(g, 0);
			if (this.clipFlag)
			{
				g.ClearImageClip();
			}
		}
	}
}
