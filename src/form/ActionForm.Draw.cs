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
			drawTime_ = JSystem.CurrentTimeMillis();
			try
			{
				base.Draw(g);
				this.VIEW_W = this.view_.GetGameWidth() - this.VIEW_X;
				this.VIEW_H = this.view_.GetGameHeight() - this.VIEW_Y - BOTTOM_INFO_BAR;
				if (this.showDate_ != this.date_)
				{
					int num = this.date_;
					if (num < this.showDate_)
					{
						num += 1440;
					}
					int num2 = num - this.showDate_;
					if (this.CheckWarMode())
					{
						if (num2 > 240 && this.state_ != 3 && (this.state_ != 2 || this.warMode_ != 4))
						{
							this.showDate_ = ((this.date_ - 60 + 1440) % 1440);
						}
						else
						{
							num2 = AppData.Clamp(num2 * 4 / 60, 3, num2);
							int num3 = this.showDate_;
							this.showDate_ = (this.showDate_ + num2) % 1440;
							if (num3 < this.date_ && this.date_ <= this.showDate_)
							{
								this.showDate_ = this.date_;
							}
						}
					}
					else
					{
						num2 = AppData.ClampMax(5, num2);
						this.showDate_ = (this.showDate_ + num2) % 1440;
					}
				}
				int num4 = AppData.Clamp(this.scale_, this.GetScaleMin(), this.GetScaleMax() + 40);
				if (num4 != this.scale_)
				{
					this.SetScale(num4);
				}
				this._draw(g);
				if (this.corpsInfoState_ != 0)
				{
					this.DrawCorpsInfo(g);
				}
				g.SetOrigin(0, 0);
				g.ClearClip();
				if (this.fadeType_ != -1)
				{
					int num5 = 0;
					if (this.fadeType_ == 1)
					{
						num5 = Graph.Easing(0, 255, 20, this.fadeFrame_, 0);
					}
					else
					{
						num5 = Graph.Easing(255, 0, 20, this.fadeFrame_, 0);
					}
					if (num5 != 0)
					{
						g.SetRenderMode(1, num5, 255 - num5);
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
			bool flag = this.CheckWarMode();
			if (this.corpsInfoState_ == 0)
			{
				GameView.AddTouch(g, 2, 0, 0, this.view_.GetGameWidth(), this.view_.GetGameHeight());
				if (this.view_.CheckFirstTouch(18))
				{
					GameView.AddTouch(g, 18, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
				}
				else
				{
					GameView.AddTouch(g, 18, this.VIEW_X, this.VIEW_Y, this.VIEW_W, this.VIEW_H, 0, TouchOption.Drag(1, 1));
				}
			}
			if (apdat_.offGameScreen_ != null)
			{
				g.DrawScaledImage(apdat_.offGameScreen_.Image, (float)this.VIEW_X, (float)this.VIEW_Y, (float)this.VIEW_W, (float)this.VIEW_H, this.VIEW_X, this.VIEW_Y, this.GetGameWidth(), this.GetGameHeight());
				g.DrawImage(apdat_.offScreenBottomBar_.Image, 0f, (float)(this.view_.GetGameHeight() - BOTTOM_INFO_BAR), 0, this.view_.GetGameHeight() - BOTTOM_INFO_BAR, this.view_.GetGameWidth(), BOTTOM_INFO_BAR);
			}
			if (this.state_ == 2 && this.currentFighter_ != -1 && WARACTION_ORDER[this.currentFighter_] == 0)
			{
				int num = 0;
				if (this.warAttackTime_ != -1)
				{
					int maxFrame = apdat_.resBattle_.seb[25].GetMaxFrame();
					num = AppData.Clamp((ActionForm.WARATTACK_TIME_MAX - this.warAttackTime_) * (maxFrame - 1) / ActionForm.WARATTACK_TIME_MAX, 0, maxFrame - 1);
				}
				apdat_.resBattle_.DrawSeb(g, 2f, 2f, 25, num);
			}
			int num2 = this.view_.GetSideSoftWidth();
			int num3 = 0;
			int num4 = this.view_.GetGameWidth();
			int x = num4 - num3;
			int num5 = this.view_.GetGameHeight() - (this.VIEW_Y + this.view_.GetGameHeight() - BOTTOM_INFO_BAR) + 2;
			int y = this.view_.GetGameHeight() - num5;
			int num6 = AppData.Sum(this.soldierPower_[0]);
			int num7 = AppData.Sum(this.soldierPowerMax_[0]);
			int num8 = AppData.Sum(this.soldierPower_[1]);
			int num9 = AppData.Sum(this.soldierPowerMax_[1]);
			int num10 = num6 * 1000 / num7;
			int num11 = num8 * 1000 / num9;
			int num12 = num10 + num11;
			int num13 = num3 + 24;
			int num14 = x - 48;
			int num15 = num14 / 2;
			if (num12 > 0)
			{
				num15 = num10 * num14 / num12;
			}
			apdat_.DrawSebRepeat(g, num13 + num15, y + 21, apdat_.resBattle_.seb[18], 2, num14 - num15, 3);
			apdat_.resBattle_.DrawSeb(g, (float)(num13 + num15 - 1), (float)(y + 21), 18, 3);
			float num16 = x / 240f;
			for (int i = 0; i < this.warLords_.Length; i++)
			{
				if (this.warDamage_[i] == 0)
				{
					continue;
				}
				if (this.warDamageFrame_[i] != 0)
				{
					this.warDamageFrame_[i] = (this.warDamageFrame_[i] + 1) % 6;
				}
				int num17 = this.view_.GetGameHeight() - num5 + 6;
				int num18 = num3 + x / 4;
				if (i == 1)
				{
					num18 = num4 - x / 4 - (int)(5f * num16);
				}
				int num19 = 0;
				if (this.warDamage_[i] >= 1000)
				{
					num19 = 2;
				}
				else if (this.warDamage_[i] >= 100)
				{
					num19 = 1;
				}
				int x2 = 0;
				int dw = 0;
				if (this.warDamageFrame_[i] != 0)
				{
					x2 = Graph.Easing(6, 0, 3, this.warDamageFrame_[i] - 1, -80);
					dw = Graph.Easing(10, 0, 3, this.warDamageFrame_[i] - 1, -80);
				}
				int[] sprite = apdat_.resBattle_.seb[29].GetSprite(num19, 0);
				g.DrawScaledImage(apdat_.resBattle_.img[sprite[1]], (float)(num18 + sprite[6] - dw), (float)(num17 + sprite[7] - dw), (float)(sprite[4] + dw * 2), (float)(sprite[5] + dw * 2), sprite[2], sprite[3], sprite[4], sprite[5]);
				if (this.warDamageFrame_[i] != 0)
				{
					num17 += AppData.Easing2(0, -4, 3, this.warDamageFrame_[i], 80);
				}
				apdat_.DrawNumImage(g, 72 + num19, (long)this.warDamage_[i], num18, num17, x2, 34);
			}
			num3 += num2;
			num4 -= num2;
			x = num4 - num3;
			int num22 = this.y1_;
			int num23 = num3 + 2;
			int num24 = num22;
			int num25 = AppData.ClampMax((x - 4) / this.apdat_.warBattleForce_.Length, 31) - 1;
			int num26 = 13;
			for (int j = 0; j < this.villagers_.Length; j++)
			{
				Character character = this.villagers_[j].GetCharacter();
				int equipSeb = apdat_.GetEquipSeb(character, 26);
				g.SetClip((float)num23, (float)num24, (float)num25, 13f);
				apdat_.DrawHuman(g, num23 + num25 / 2 - 4, num24 + num26, equipSeb, apdat_.GetBodyFrame(character, 18, 0, true, 0), character.id_);
				g.ClearClip();
				apdat_.DrawGauge(g, num23, num24 + num26, num25, this.villagers_[j].hp_, this.villagers_[j].GetStatus(0), apdat_.resBattle_.seb[34]);
				if (this.villagers_[j].hp_ <= 0)
				{
					apdat_.resBattle_.DrawSeb(g, (float)(num23 + num25 / 2), (float)(num24 + 6), 27);
				}
				num23 += num25 + 1;
			}
			if (this.state_ == 1)
			{
				int num27 = this.VIEW_Y + this.VIEW_H / 2;
				if (3 <= this.frame_ && this.frame_ < 5)
				{
					num27 = Graph.Easing(num27 + 4, num27, 2, this.frame_ - 3, 80);
					apdat_.resBattle_.DrawSeb(g, (float)(this.view_.GetGameWidth() / 2), (float)num27, 28, this.warTurn_);
				}
				else if (5 <= this.frame_ && this.frame_ < 18)
				{
					apdat_.resBattle_.DrawSeb(g, (float)(this.view_.GetGameWidth() / 2), (float)num27, 28, this.warTurn_);
				}
				else if (18 <= this.frame_)
				{
					num27 = Graph.Easing(num27, num27 - 4, 2, this.frame_ - 18, -80);
					apdat_.resBattle_.DrawSeb(g, (float)(this.view_.GetGameWidth() / 2), (float)num27, 28, this.warTurn_);
				}
			}
			g.SetOrigin(0, 0);
			if (this.state_ == 3)
			{
				int num28 = Graph.Easing(0, 60, 20, this.frame_, 50);
				if (this.warWinner_ == 0)
				{
					apdat_.resBattle_.DrawSeb(g, (float)(this.view_.GetGameWidth() / 2), (float)num28, 10, 0);
				}
				else if (this.warWinner_ == 1)
				{
					apdat_.resBattle_.DrawSeb(g, (float)(this.view_.GetGameWidth() / 2), (float)num28, 10, 1);
				}
				else if (this.warWinner_ == -1)
				{
					apdat_.resBattle_.DrawSeb(g, (float)(this.view_.GetGameWidth() / 2), (float)num28, 10, 2);
				}
			}
		}

		private void DrawInfo(Graphics g)
		{
			bool flag = this.CheckWarMode();
			int num = 0;
			int num2 = this.view_.GetGameWidth();
			int num3 = num2 - num;
			int sideSoftWidth = this.view_.GetSideSoftWidth();
			int gameWidth = this.view_.GetGameWidth();
			int num5 = this.view_.GetGameHeight() - (this.VIEW_Y + this.view_.GetGameHeight() - BOTTOM_INFO_BAR) + 2;
			g.BeginGLRender(true);
			this.UpdateOffscreen(g);
			g.EndGLRender(false);
			g.BeginGLRender(true);
			num5 -= 18;
			g.SetOrigin(this.VIEW_X, this.view_.GetGameHeight() - num5);
			g.SetClip(0f, 0f, (float)gameWidth, (float)num5);
			int num7 = 6;
			int num8 = 6;
			int num9 = num7;
			int num10 = 0;
			int num11 = 16;
			if (flag)
			{
				num8 = 0;
				num10 = this.view_.GetGameWidth();
				num11 = 18;
				num9 = num7;
				for (int i = 0; i < 4; i++, num9 += num11)
				{
					int num12 = -1;
					if (this.state_ == 2 && this.currentFighter_ != -1 && i == ActionForm.WARACTION_ORDER[this.currentFighter_])
					{
						num12 = this.currentFighterFrame_;
					}
					if (num12 < 0)
					{
						continue;
					}
					int num13 = num8 + 1;
					int num14 = num9 + 1;
					int num15 = num10 - 2;
					int num16 = num11 - 2;
					num12--;
					if (num12 < 2)
					{
						int num17 = 2 - num12 + 1;
						g.SetColor(255, 255, 0);
						g.DrawRect2((float)(num13 - num17), (float)(num14 - num17), (float)(num15 + num17 * 2), (float)(num16 + num17 * 2));
						num17 += 2;
						g.SetColor(255, 255, 204);
						g.DrawRect2((float)(num13 - num17), (float)(num14 - num17), (float)(num15 + num17 * 2), (float)(num16 + num17 * 2));
					}
					else
					{
						int num18 = (num12 - 2) % 20;
						if (num18 < 10)
						{
							g.SetColor(255, 255, Graph.Easing(255, 0, 10, num18, 0));
						}
						else
						{
							g.SetColor(255, 255, Graph.Easing(0, 255, 10, num18 - 10, 0));
						}
						g.DrawRect2((float)num13, (float)num14, (float)num15, (float)num16);
						if (num18 < 10)
						{
							g.SetColor(255, 255, Graph.Easing(255, 204, 10, num18, 0));
						}
						else
						{
							g.SetColor(255, 255, Graph.Easing(204, 255, 10, num18 - 10, 0));
						}
						g.DrawRect2((float)(num13 - 1), (float)(num14 - 1), (float)(num15 + 2), (float)(num16 + 2));
					}
				}
				num += sideSoftWidth;
				num2 -= sideSoftWidth;
				num3 = num2 - num;
				num9 = num7;
				int k = 0;
				while (k < 4)
				{
					for (int num19 = 0; num19 < 2; num19++)
					{
						LordData lordData = this.warLords_[num19];
						if (this.soldierPowerMax_[num19][k] > 0)
						{
							num10 = num3 / 2 - 21;
							if (num19 == 0)
							{
								num8 = num;
							}
							else
							{
								num8 = num2 - num10;
							}
							this.DrawStatus(g, num8, num9, num10, num11, lordData, -1, k, false);
						}
					}
					k++;
					num9 += num11;
				}
			}
			g.ClearClip();
			for (int num20 = this.effects_.elementCount - 1; num20 >= 0; num20--)
			{
				object[] array = (object[])this.effects_.elementData[num20];
				int[] array2 = (int[])array[0];
				int num21 = array2[1];
				int num22 = array2[2];
				if (array2[0] == 6)
				{
					num22 -= array2[4] * 2;
					apdat_.DrawSeb(g, num21, num22, apdat_.resCom_.seb[54], apdat_.resCom_.img, 3, 1000, 1000, array2[3], -1);
				}
				if (array2[0] != 9 || array2[4] < 0)
				{
					continue;
				}
				apdat_.resCom_.DrawSeb(g, (float)num21, (float)num22, 20, array2[3]);
			}
			g.EndGLRender(false);
		}

		private void DrawStatus(Graphics g, int x, int y, int w, int h, LordData lord, int current, int soldierType, bool offscreen)
		{
			int num = (lord.state_ != 2) ? 1 : 0;
			int num2;
			int num3;
			if (num == 0)
			{
				x += 2;
				w -= 2;
				num2 = x + 2;
				num3 = y + 1;
				x += 12;
				w -= 12;
			}
			else
			{
				x++;
				w--;
				num2 = x + w - 18;
				num3 = y + 1;
				w -= 12;
			}
			num3++;
			if (offscreen)
			{
				apdat_.resCom_.DrawSeb(g, (float)num2, (float)num3, 71);
			}
			if (!offscreen && this.tacticsList_[num][soldierType].Length > 0)
			{
				int num4 = this.tacticsList_[num][soldierType][this.tacticsCurrent_[num][soldierType]];
				apdat_.resCom_.DrawSeb(g, (float)num2, (float)num3, 20, apdat_.skillData_[num4].icon_);
			}
			if (this.tacticsIconPosition_ == null)
			{
				this.tacticsIconPosition_ = JTool.MakeArray<int[][][]>(2, 4, 2);
			}
			this.tacticsIconPosition_[num][soldierType][0] = num2;
			this.tacticsIconPosition_[num][soldierType][1] = num3;
			int num5 = x + 15;
			int num6 = y + h;
			if (num != 0)
			{
				num5 = x + w - 15;
			}
			if (!offscreen)
			{
				if (this.state_ != 0 && soldierType < 4 && this.soldierPowerShow_[num][soldierType] <= 0)
				{
					apdat_.resBattle_.DrawSeb(g, (float)num5, (float)num6, 15, num * 10 + soldierType * 2 + 1);
					apdat_.resBattle_.DrawSeb(g, (float)num5, (float)num6, 14, this.loopCounter_ / 2 % apdat_.resBattle_.seb[14].GetMaxFrame());
				}
				else
				{
					apdat_.resBattle_.DrawSeb(g, (float)num5, (float)num6, 15, num * 10 + soldierType * 2);
				}
			}
			int num8 = y + 3;
			int num9 = x;
			int num10 = w - 51;
			if (num == 0)
			{
				num9 = x + w - num10;
			}
			if (!offscreen)
			{
				if (this.soldierHpBegin_[num][soldierType] == 0)
				{
					return;
				}
				if (this.soldierPowerShow_[num][soldierType] != this.soldierPower_[num][soldierType])
				{
					if (this.state_ == 0 && this.fadeType_ == -1)
					{
						int num11 = this.soldierPower_[num][soldierType] - this.soldierPowerShow_[num][soldierType];
						num11 = AppData.ClampMin(num11 / 20, 2);
						this.soldierPowerShow_[num][soldierType] = AppData.ClampMax(this.soldierPowerShow_[num][soldierType] + num11, this.soldierPower_[num][soldierType]);
					}
					else if (this.state_ == 2)
					{
						int num12 = this.soldierPowerShow_[num][soldierType];
						int num13 = this.soldierPower_[num][soldierType] - this.soldierPowerShow_[num][soldierType];
						if (num13 > 0)
						{
							num13 = AppData.ClampMin(num13 / 5, 1);
						}
						else
						{
							num13 = AppData.ClampMax(num13 / 5, -1);
						}
						this.soldierPowerShow_[num][soldierType] += num13;
						int num14 = this.soldierPowerShow_[num][soldierType];
						int num15 = this.soldierPowerMax_[num][soldierType];
						int num16 = num12 * (num10 - 4) / num15;
						int num17 = num14 * (num10 - 4) / num15;
						if (num17 < num16)
						{
							int w2 = num16 - num17;
							if (num == 0)
							{
								this.AddEffectPower(num9 + 2 + num17, num8 + 2, w2, 0);
							}
							else
							{
								this.AddEffectPower(num9 + num10 - 2 - num16, num8 + 2, w2, 0);
							}
						}
					}
				}
				g.SetColor(255, 255, 255);
				if (num == 0)
				{
					apdat_.DrawForceNum(g, (long)this.soldierPowerShow_[num][soldierType], num9 - 2, num8, 4);
				}
				else
				{
					apdat_.DrawForceNum(g, (long)this.soldierPowerShow_[num][soldierType], num9 + num10 + 2, num8);
				}
				if (this.soldierDamageFrame_[num][soldierType] != 0)
				{
					this.soldierDamageFrame_[num][soldierType] = (this.soldierDamageFrame_[num][soldierType] + 1) % 6;
				}
				if (num == 0)
				{
					apdat_.DrawSoldierGauge(g, num9, num8, num10, this.soldierPowerShow_[num][soldierType], this.soldierPowerMax_[num][soldierType], false);
				}
				else
				{
					apdat_.DrawSoldierGauge(g, num9, num8, -num10, this.soldierPowerShow_[num][soldierType], this.soldierPowerMax_[num][soldierType], false);
				}
			}
			else if (num == 0)
			{
				apdat_.DrawSoldierGauge(g, num9, num8, num10, this.soldierPowerShow_[num][soldierType], this.soldierPowerMax_[num][soldierType], true);
			}
			else
			{
				apdat_.DrawSoldierGauge(g, num9, num8, -num10, this.soldierPowerShow_[num][soldierType], this.soldierPowerMax_[num][soldierType], true);
			}
		}

		private void DrawWorld(Graphics g, int camX, int camY, int viewX, int viewY, int viewWidth, int viewHeight)
		{
			apdat_.ClearZSortObjects(0);
			this.MakeZObjects(camX, camY, viewX, viewY, viewWidth, viewHeight, g);
			apdat_.Zsort(0, false);
			if (this.clipFlag && this.clipFlag2 || !this.CheckMorning())
			{
				g.SetClip((float)viewX, (float)viewY, (float)viewWidth, (float)viewHeight);
			}
			else if (this.clipFlag)
			{
				g.SetImageClip((float)viewX, (float)viewY, (float)viewWidth, (float)viewHeight);
			}
			apdat_.DrawZSortObjects(g, 0);
			if (this.clipFlag)
			{
				g.ClearImageClip();
			}
		}
	}
}
