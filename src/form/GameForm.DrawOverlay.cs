using System;

using java.util;

using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;

using data;

using game;

using main;

namespace form
{
    public partial class GameForm : MyFormBase
    {
        public void _draw2(Graphics g)
        {
            bool flag = !sceneMode_;
            g.SetClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
            if (state_ == 1 || state_ == 4 || state_ == 2 || state_ == 3)
            {
                if (view_.CheckFirstTouch(18) && !isBuildTrack_ && touchBuildDrag_)
                {
                    touchBuildDragFrame_++;
                    int num = 255;
                    if (touchBuildDragFrame_ > 20)
                    {
                        num = Graph.Easing(255, 0, 20, touchBuildDragFrame_ - 20, 0);
                    }
                    if (num > 0)
                    {
                        g.SetRenderMode(1, num);
                        int[] curCellLocation = GetCurCellLocation();
                        int num2 = curCellLocation[0];
                        int num3 = curCellLocation[1];
                        int[] isometric = apdat_.GetIsometric(num2, num3);
                        if (apdat_.map_.CheckDataRange(num2, num3))
                        {
                            isometric[0] = apdat_.map_.mapchips_[num3][num2].GetDrawX();
                            isometric[1] = apdat_.map_.mapchips_[num3][num2].GetDrawY();
                        }
                        int x = VIEW_X + (isometric[0] + 30 - camX_) * scale_ / 100;
                        int y = VIEW_Y + (isometric[1] + 15 - camY_) * scale_ / 100;
                        apdat_.resGame_.DrawSeb(g, (float)(x + 60), (float)(y - 30), 54, 0);
                        apdat_.resGame_.DrawSeb(g, (float)(x + 60), (float)(y + 30), 54, 1);
                        apdat_.resGame_.DrawSeb(g, (float)(x - 60), (float)(y + 30), 54, 2);
                        apdat_.resGame_.DrawSeb(g, (float)(x - 60 - 2), (float)(y - 30 - 7), 54, 3);
                        g.SetRenderMode();
                    }
                    int lastTouchX = view_.lastTouchX;
                    int lastTouchY = view_.lastTouchY;
                    int num4 = VIEW_W;
                    int num5 = VIEW_H - 22;
                    if (lastTouchY < VIEW_Y + 24)
                    {
                        apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[52], 0, num4, -1);
                        apdat_.resGame_.DrawSeb(g, (float)(VIEW_X + num4 / 2), (float)VIEW_Y, 53, 0);
                    }
                    if (lastTouchX > VIEW_X + num4 - 24)
                    {
                        apdat_.DrawSebScale(g, VIEW_X + num4, VIEW_Y, apdat_.resGame_.seb[52], 1, -1, num5);
                        apdat_.resGame_.DrawSeb(g, (float)(VIEW_X + num4), (float)(VIEW_Y + num5 / 2), 53, 1);
                    }
                    if (lastTouchY > VIEW_Y + num5 - 24)
                    {
                        apdat_.DrawSebScale(g, VIEW_X, VIEW_Y + num5, apdat_.resGame_.seb[52], 2, num4, -1);
                        apdat_.resGame_.DrawSeb(g, (float)(VIEW_X + num4 / 2), (float)(VIEW_Y + num5), 53, 2);
                    }
                    if (lastTouchX < VIEW_X + 24)
                    {
                        apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[52], 3, -1, num5);
                        apdat_.resGame_.DrawSeb(g, (float)VIEW_X, (float)(VIEW_Y + num5 / 2), 53, 3);
                    }
                }
            }
            g.ClearClip();
            int num6 = AppData.ClampMin(view_.GetGameWidth(), 240 + view_.GetSideSoftWidth() * 2);
            int num7 = view_.GetSideSoftWidth();
            int num8 = num6 - num7 * 2;
            int num9 = num7;
            int num10 = VIEW_Y + VIEW_H;
            float num11 = (float)AppData.ClampMin(num8, 240) / 240f;
            bool flag2 = false;
            if (num8 < 240)
            {
                g.PushMatrix(Matrix.ScaleTemporary((float)num8 / 240f, (float)num8 / 240f, 0f, 0f));
                g.BeginLocalCoordination(ref num9, ref num10);
                num8 = 240;
                flag2 = true;
            }
            int num12 = num9 + num8;
            int num13 = 32;
            int num14 = view_.GetGameHeight();
            if (state_ == 1)
            {
                ChipModel chipModel = apdat_.chipModels_[buildNo_];
                string text = chipModel.name_;
                int num15 = chipModel.price_;
                apdat_.DrawSebScale(g, num9, num14 - 22, apdat_.resGame_.seb[0], 0, num8, -1);
                if (buildEffectWait_ > 0)
                {
                    string s;
                    if (chipModel.buildWait_ == 0)
                    {
                        s = LT("", new object[]
						{
						    text
						});
                    }
                    else
                    {
                        s = LT("", new object[]
						{
						    text
						});
                    }
                    g.SetColor(255, 255, 255);
                    g.DrawString(s, (float)(num9 + 8), (float)(num14 - 17 + 1));
                }
                else
                {
                    int num16 = -1;
                    int num17 = -1;
                    MapChip cursorChip = GetCursorChip();
                    if (cursorChip != null)
                    {
                        if (buildPermissions_[(int)cursorChip.yi_][(int)cursorChip.xi_])
                        {
                            g.SetColor(255, 255, 255);
                            g.DrawString(LT("住所(<0>,<1>)", cursorChip.xi_ + "\t" + cursorChip.yi_), (float)(num9 + 8), (float)(num14 - 17 + 1));
                            if (cursorChip != null && cursorChip.GetModelType() == 1)
                            {
                                DrawHouseResidentInfo(g, num9 + (int)(92f * num11), num14 - 17 + 1, cursorChip);
                            }
                            num17 = num15;
                        }
                        else
                        {
                            num16 = buildPerInfo_[(int)cursorChip.yi_][(int)cursorChip.xi_];
                        }
                    }
                    else
                    {
                        num16 = 1;
                    }
                    if (num17 != -1)
                    {
                        string text2 = YEN((long)num17);
                        if (num17 > apdat_.save_.lngs[0])
                        {
                            g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        }
                        else
                        {
                            g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                        }
                        g.DrawString(text2, (float)(num12 - 8), (float)(num14 - 17 + 1), 4);
                    }
                    if (num16 != -1)
                    {
                        string buildImpossibleExplain = GetBuildImpossibleExplain(num16);
                        g.SetColor(255, 255, 255);
                        g.DrawString(buildImpossibleExplain, (float)(num9 + 8), (float)(num14 - 17 + 1));
                    }
                }
            }
            if (state_ == 3)
            {
                int num18 = -1;
                apdat_.DrawSebScale(g, num9, num14 - 22, apdat_.resGame_.seb[0], 0, num8, -1);
                MapChip cursorChip2 = GetCursorChip();
                if (buildRoadStartX_ == -1)
                {
                    string text3 = null;
                    if (cursorChip2 != null && cursorChip2.GetModel() != null && buildPermissions_[(int)cursorChip2.yi_][(int)cursorChip2.xi_])
                    {
                        ChipModel chipModel2 = cursorChip2.GetModel();
                        text3 = chipModel2.name_;
                        num18 = chipModel2.removal_;
                    }
                    if (text3 != null)
                    {
                        g.SetColor(255, 255, 255);
                        g.DrawString(LT("", new object[]
						{
						    text3
						}), (float)(num9 + 8), (float)(num14 - 17 + 1));
                    }
                }
                else
                {
                    g.SetColor(255, 255, 255);
                    g.DrawString("どこまで撤去しますか？", (float)(num9 + 8), (float)(num14 - 17 + 1));
                    num18 = GetDestructRoadPrice(destructRoadModel_);
                }
                if (num18 > 0)
                {
                    string text4 = YEN((long)num18);
                    if (num18 > apdat_.save_.lngs[0])
                    {
                        g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                    }
                    g.DrawString(text4, (float)(num12 - 8), (float)(num14 - 17 + 1), 4);
                }
            }
            if (state_ == 2)
            {
                string name_ = apdat_.chipModels_[buildNo_].name_;
                apdat_.DrawSebScale(g, num9, num14 - 22, apdat_.resGame_.seb[0], 0, num8, -1);
                if (buildRoadStartX_ == -1)
                {
                    g.SetColor(255, 255, 255);
                    g.DrawString(LT("", new object[]
					{
					    name_
					}), (float)(num9 + 8), (float)(num14 - 17 + 1));
                }
                else
                {
                    g.SetColor(255, 255, 255);
                    g.DrawString("どこまで敷きますか？", (float)(num9 + 8), (float)(num14 - 17 + 1));
                    int buildRoadPrice = GetBuildRoadPrice();
                    if (buildRoadPrice != -1)
                    {
                        string text5 = YEN((long)buildRoadPrice);
                        if (buildRoadPrice > apdat_.save_.lngs[0])
                        {
                            g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        }
                        else
                        {
                            g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                        }
                        g.DrawString(text5, (float)(num12 - 8), (float)(num14 - 17 + 1), 4);
                    }
                }
            }
            if (state_ == 4)
            {
                int num19 = -1;
                apdat_.DrawSebScale(g, num9, num14 - 22, apdat_.resGame_.seb[0], 0, num8, -1);
                MapChip cursorChip3 = GetCursorChip();
                if (buildNo_ == -1)
                {
                    string text6 = null;
                    if (cursorChip3 != null && cursorChip3.GetModel() != null && buildPermissions_[(int)cursorChip3.yi_][(int)cursorChip3.xi_])
                    {
                        ChipModel chipModel3 = cursorChip3.GetModel();
                        text6 = chipModel3.name_;
                    }
                    if (text6 != null)
                    {
                        g.SetColor(255, 255, 255);
                        g.DrawString(LT("", new object[]
						{
						    text6
						}), (float)(num9 + 8), (float)(num14 - 17 + 1));
                        num19 = 20;
                    }
                    else
                    {
                        g.SetColor(255, 255, 255);
                        g.DrawString("どの施設を配置換えしますか？", (float)(num9 + 8), (float)(num14 - 17 + 1));
                    }
                }
                else
                {
                    g.SetColor(255, 255, 255);
                    if (cursorChip3 != null && cursorChip3.xi_ == replaceFromX_ && cursorChip3.yi_ == replaceFromY_)
                    {
                        if (buildFrame_ == (int)cursorChip3.GetFrame())
                        {
                            g.DrawString("どこに移動しますか？", (float)(num9 + 8), (float)(num14 - 17 + 1));
                        }
                        else
                        {
                            g.DrawString("その場で回転します", (float)(num9 + 8), (float)(num14 - 17 + 1));
                        }
                    }
                    else
                    {
                        g.DrawString("どこに配置しますか？", (float)(num9 + 8), (float)(num14 - 17 + 1));
                        num19 = 20;
                    }
                }
                if (num19 > 0)
                {
                    string text7 = YEN((long)num19);
                    if (num19 > apdat_.save_.lngs[0])
                    {
                        g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                    }
                    g.DrawString(text7, (float)(num12 - 8), (float)(num14 - 17 + 1), 4);
                }
            }
            if (state_ == 0 && Active())
            {
                int[] cellLocation = apdat_.map_.GetCellLocation(apdat_.save_.ints[9], apdat_.map_.GetCursorY());
                Building building = apdat_.map_.GetBuilding(apdat_.save_.ints[9], apdat_.map_.GetCursorY());
                if (touchChip_ != null)
                {
                    building = touchChip_.GetBuilding();
                }
                TerritoryData territory = apdat_.map_.GetTerritory(cellLocation[0], cellLocation[1]);
                int num20 = (territory == null) ? -1 : territory.state_;
                if (num20 == 1)
                {
                    apdat_.DrawSebScale(g, num9, num14 - 22, apdat_.resGame_.seb[0], 0, num8, -1);
                    int num21 = num9 + 8;
                    int num22 = num14 - 17 + 1;
                    g.SetColor(255, 255, 255);
                    g.DrawString(LF("10,,+1"), territory.name_, (float)num21, (float)num22);
                    g.SetColor(200, 255, 255);
                    g.DrawString(LF("10,,+1"), "領主", num9 + 110f * num11, (float)num22);
                    g.SetColor(255, 255, 255);
                    g.DrawString(LF("10,-10,+1"), apdat_.lordData_[(int)territory.lord_].fname_, num9 + 190f * num11, (float)num22, 2);
                    if (territory.ruler_ == 3)
                    {
                        apdat_.DrawResident(g, num12 - 12, num22 + 14, 0, 0, apdat_.characters_[territory.ruler_].talk_);
                    }
                    else
                    {
                        apdat_.DrawHuman(g, num12 - 12, num22 + 14, 1, 0, territory.ruler_);
                    }
                    num14 -= 18;
                }
                else if (num20 == 0)
                {
                    if (apdat_.map_.mcViewLeft_ <= cellLocation[0] && cellLocation[0] <= apdat_.map_.mcViewRight_ && apdat_.map_.mcViewTop_ <= cellLocation[1] && cellLocation[1] <= apdat_.map_.mcViewBottom_)
                    {
                        apdat_.DrawSebScale(g, num9, num14 - 22, apdat_.resGame_.seb[0], 0, num8, -1);
                        int num23 = num9 + 8;
                        int num24 = num14 - 17 + 1;
                        g.SetColor(255, 255, 255);
                        g.DrawString(LF("10,,+1"), "この土地は見えていません", (float)num23, (float)num24);
                        num14 -= 18;
                    }
                }
                else
                {
                    if (focus_ == null && building != null && (building.model_.type_ == 3 || building.model_.type_ == 5))
                    {
                        apdat_.DrawSebScale(g, num9, num14 - 22, apdat_.resGame_.seb[0], 0, num8, -1);
                        int num25 = num9 + 8;
                        int num26 = num14 - 17 + 1;
                        g.SetColor(60, 100, 200);
                        if (building.model_.type_ == 3)
                        {
                            if (building.saleItem_ == -1)
                            {
                                g.SetColor(255, 255, 255);
                                g.DrawString(LF("10,,+1"), building.model_.name_, (float)num25, (float)num26);
                                g.SetColor(200, 0, 0);
                                g.DrawString(LF("10,,+1"), "営業停止中", (float)(num12 - 10), (float)num26, 4);
                            }
                            else
                            {
                                apdat_.resCom_.DrawSeb(g, (float)(num9 + 2), (float)(num26 - 1), 20, (int)apdat_.itemData_[building.saleItem_].icon_);
                                g.SetColor(255, 255, 255);
                                g.DrawString(LF("10,,+1"), apdat_.itemData_[building.saleItem_].name_, (float)(num25 + 15), (float)num26);
                                num25 += 80;
                                if (!Jp())
                                {
                                    num25 += 10;
                                }
                                int num27 = num25;
                                apdat_.DrawRankingGauge(g, num27, num26 + 1, (int)(100f * num11), building.GetStockTotal(), building.GetStockMax(), 0);
                                g.SetColor(255, 255, 255);
                                apdat_.DrawMoney(g, num12 - 8, num26 + 2, apdat_.itemData_[building.saleItem_].price_, 4, 35);
                            }
                        }
                        else if (building.model_.type_ == 5)
                        {
                            g.SetColor(255, 255, 255);
                            g.DrawString(LF("10,,+1"), apdat_.itemData_[building.GetProductItem()].name_, (float)(num25 + 36), (float)num26, 2);
                            num25 += 77;
                            if (!Jp())
                            {
                                num25 += 10;
                            }
                            int num28 = num25;
                            apdat_.DrawRankingGauge(g, num28, num26 + 1, (int)(100f * num11), building.GetStockTotal(), building.GetStockMax(), 0);
                            g.SetColor(255, 255, 255);
                            apdat_.DrawMoney(g, num12 - 8, num26 + 2, apdat_.itemData_[building.GetProductItem()].price_, 4, 35);
                        }
                        num14 -= 18;
                    }
                    else if (building != null && building.model_.type_ == 1)
                    {
                        apdat_.DrawSebScale(g, num9, num14 - 22, apdat_.resGame_.seb[0], 0, num8, -1);
                        int num29 = num9 + 8;
                        int num30 = num14 - 17 + 1;
                        g.SetColor(255, 255, 255);
                        g.DrawString(LF("10,,+1"), building.model_.name_, (float)num29, (float)num30);
                        g.SetColor(200, 255, 255);
                        g.DrawString(LF("10,,+1"), "住民", (float)(int)(100f * num11), (float)num30);
                        Human human_ = building.human_;
                        g.SetColor(255, 255, 255);
                        if (human_ == null)
                        {
                            g.DrawString(LF("10,,+1"), "------", (float)(int)(185f * num11), (float)num30, 2);
                        }
                        else
                        {
                            g.DrawString(LF("10,,+1", new object[]
							{
							    g,
							    human_.GetCharacter().name_,
							    72
							}), human_.GetCharacter().name_, (float)(int)(185f * num11), (float)num30, 2);
                            apdat_.DrawHuman(g, num12 - 12, num30 + 14, 1, 0, human_.characterIndex_);
                        }
                        num14 -= 18;
                    }
                }
            }
            if (flag2)
            {
                g.EndLocalCoordination();
                g.PopMatrix();
            }
            if (apdat_.warLord_ != -1 && apdat_.warMarchTimeMax_ != -1 && apdat_.warMarchTime_ < apdat_.warMarchTimeMax_)
            {
                if (state_ == 0 || state_ == 7)
                {
                    int num32 = 2;
                    int num33 = 2;
                    if (CheckWorldMode())
                    {
                        num33 += AppData.WORLDVIEW_Y;
                    }
                    else
                    {
                        num33 += VIEW_Y;
                    }
                    int num34 = 86400;
                    int num35 = (apdat_.warMarchTimeMax_ - apdat_.warMarchTime_ + num34 - 1 - 7200) / num34;
                    apdat_.resGame_.DrawSeb(g, (float)num32, (float)num33, 34);
                    bool blank = true;
                    if (Language.GetLanguageCode() == "en-US")
                    {
                        blank = false;
                    }
                    apdat_.DrawNumImage(g, 65, num35, num32 + 77 + (blank ? 0 : 10), num33 + 13, 0, 68);
                }
            }
            if (apdat_.IsTopForm(this) && flag)
            {
                if (state_ == 0 || state_ == 7 || state_ == 1 || state_ == 2 || state_ == 3)
                {
                    int num36 = -1;
                    if (state_ != 0 && state_ != 7)
                    {
                        num36 = 100;
                    }
                    if (state_ == 7)
                    {
                        num14 = AppData.WORLDVIEW_Y + AppData.WORLDVIEW_H;
                        g.SetClip(AppData.WORLDVIEW_X, AppData.WORLDVIEW_Y, AppData.WORLDVIEW_W, num14 - AppData.WORLDVIEW_Y);
                    }
                    else
                    {
                        if (state_ == 1 || state_ == 2 || state_ == 3)
                        {
                            num14 -= 22;
                        }
                        g.SetClip(VIEW_X, VIEW_Y, VIEW_W, num14 - VIEW_Y);
                    }
                    apdat_.DrawPopupMessage(g, num14, num36);
                    apdat_.DrawPopupMessage(g, num14, true, num36);
                    g.ClearClip();
                }
            }
            if (state_ == 13 && casketMode_ == 1)
            {
                ChipModel chipModel4 = casket_.GetModel();
                int num37 = 300;
                ItemData itemData = null;
                string s2 = null;
                if (chipModel4.execItem_ != -1)
                {
                    itemData = apdat_.itemData_[chipModel4.execItem_];
                    num37 = (int)itemData.icon_;
                    s2 = itemData.name_;
                }
                else
                {
                    s2 = YEN((long)chipModel4.execItemNum_);
                }
                int num38 = VIEW_X + VIEW_H / 2;
                int num39 = GetGameWidth() / 2;
                num38 -= 6;
                int num40 = Graph.Easing(0, 255, 2, frame_, 0);
                if (frame_ > 20)
                {
                    num40 = Graph.Easing(255, 0, 2, frame_ - 20, 0);
                }
                g.SetRenderMode(1, num40, 255 - num40);
                apdat_.resWorld_.DrawSeb(g, (float)(view_.GetGameWidth() / 2), (float)num38, 9, 1);
                num38 -= 14;
                if (frame_ >= 3)
                {
                    int num41 = frame_ - 3;
                    g.SetColor(255, 255, 255);
                    g.DrawStringBold(LT("", new object[]
					{
					    s2
					}), (float)(view_.GetGameWidth() / 2), (float)(num38 + 8 + AppData.ClampMin(2 - num41, 0)), Graphics.GetColorOfRGB(0, 0, 0), 2);
                }
                if (frame_ >= 5)
                {
                    apdat_.resCom_.seb[48].Frame();
                    apdat_.resCom_.DrawSeb(g, (float)(view_.GetGameWidth() / 2 + 85), (float)(num38 + 20), 48);
                }
                g.SetRenderMode();
            }
            if (state_ == 8)
            {
                if (worldOpenMode_ == 0)
                {
                    if (frame_ == 40)
                    {
                        if (openLord_.type_ == 4 || openLord_.type_ == 5)
                        {
                            openLord_.ChangeState(2);
                            apdat_.worldMapLord_[(int)openLord_.position_[1]][(int)openLord_.position_[0]] = -1;
                            qWorldCamX_ = int.MaxValue;
                            qWorldCursorX_ = int.MaxValue;
                            worldFocusId_ = -1;
                            worldFocusFrame_ = 0;
                        }
                    }
                    if (frame_ == 42 && openLord_.type_ == 1)
                    {
                        openLord_.ChangeState(2);
                        qWorldCamX_ = int.MaxValue;
                        qWorldCursorX_ = int.MaxValue;
                        worldFocusId_ = -1;
                        worldFocusFrame_ = 0;
                    }
                }
            }
            else if (state_ == 9)
            {
                if (frame_ == 23)
                {
                    openLord_.ChangeState(1);
                    apdat_.worldMapLord_[(int)openLord_.position_[1]][(int)openLord_.position_[0]] = (int)openLord_.id_;
                    qWorldCamX_ = int.MaxValue;
                    qWorldCursorX_ = int.MaxValue;
                    worldFocusId_ = (int)openLord_.id_;
                    worldFocusFrame_ = 0;
                }
                if (frame_ == 26)
                {
                    if (openLord_.type_ == 3)
                    {
                        apdat_.AddPopupMessage(0, LT("『<co=0,0,200><0></co>』が開放されました", new object[]
						{
							openLord_.name_
						}));
                    }
                    else if (openLord_.type_ == 4)
                    {
                        apdat_.AddPopupMessage(0, LT("『<co=200,0,0><0></co>』が出現しました", new object[]
						{
							openLord_.name_
						}));
                    }
                    else if (openLord_.type_ == 5)
                    {
                        apdat_.AddPopupMessage(0, LT("『<co=200,0,0><0></co>』が姿を現しました!!", new object[]
						{
							openLord_.name_
						}));
                    }
                    else
                    {
                        apdat_.AddPopupMessage(0, LT("『<co=200,0,0><0></co>』が出現しました", new object[]
						{
							openLord_.name_
						}));
                    }
                    ChangeState(7);
                    if (openLord_.type_ == 5)
                    {
                        apdat_.WorldMapRoadUpdate();
                    }
                }
            }
            else if (state_ == 10 && frame_ == 20)
            {
                openLord_.ChangeState(2);
                apdat_.worldMapLord_[(int)openLord_.position_[1]][(int)openLord_.position_[0]] = -1;
                qWorldCamX_ = int.MaxValue;
                qWorldCursorX_ = int.MaxValue;
                worldFocusId_ = -1;
                worldFocusFrame_ = 0;
            }
            errLine_ = 33;
        }

        public override bool Resume()
        {
            base.Resume();
            return true;
        }

        public override bool Finish()
        {
            base.Finish();
            apdat_.ClearPopupMessages();
            apdat_.effect_.RemoveAllElements();
            if (formMan_.GetFormIndex(apdat_.frmAction_) == -1)
            {
                app_.ResetOrientation();
            }
            return true;
        }

        public void ChangeState(int state)
        {
            if (CheckWorldMode(state))
            {
                ResetOffscreenWorld();
            }
            else if (CheckWorldMode(state_))
            {
                ResetOffscreen();
            }
            SetStateSoftLabel(state);
            int num3 = state_;
            frame_ = 0;
            worldMarkLord_ = -1;
            worldMarkLordSelect_ = false;
            dialog_ = null;
            state_ = state;
            if (state == 7 && !apdat_.Check(4))
            {
                apdat_.save_.ints[11] |= 4;
            }
            if (CheckWorldMode() && num3 != 8 && num3 != 9 && num3 != 10)
            {
                if (!CheckWorldMode(num3))
                {
                    LordData lordData = apdat_.lordData_[0];
                    int[] isometric = apdat_.GetIsometric((int)lordData.position_[0], (int)lordData.position_[1], 10, 5);
                    SetCursor(isometric[0] + 10, isometric[1] + 5 - AppData.WORLDCHIPINFO[apdat_.worldMap_[(int)lordData.position_[1]][(int)lordData.position_[0]][0]][0]);
                    worldFocusId_ = (int)lordData.id_;
                    worldFocusFrame_ = 0;
                }
                MakeLordSoldierView();
                if (state_ == 8)
                {
                    LordData lordData2 = openLord_ = apdat_.lordData_[(int)apdat_.warLord_];
                    apdat_.warLord_ = -1;
                    worldBeginCursor_[0] = worldCursorX_;
                    worldBeginCursor_[1] = worldCursorY_;
                    int[] isometric2 = apdat_.GetIsometric((int)lordData2.position_[0], (int)lordData2.position_[1], 10, 5);
                    worldEndCursor_[0] = isometric2[0] + 10;
                    worldEndCursor_[1] = isometric2[1] + 5 - AppData.WORLDCHIPINFO[apdat_.worldMap_[(int)lordData2.position_[1]][(int)lordData2.position_[0]][0]][0];
                    worldFocusId_ = -1;
                    worldOpenMode_ = 0;
                    Vector vector = new Vector();
                    for (int i = 0; i < lordData2.winItems_.Length; i++)
                    {
                        if (lordData2.CheckGetWinItem(i))
                        {
                            vector.AddElement(new int[]
							{
							     lordData2.winItems_[i][0],
							    0,
							    0,
							     lordData2.winItems_[i][1]
							});
                        }
                    }
                    worldOpenCasket_ = new int[vector.Size()][];
                    for (int i = 0; i < worldOpenCasket_.Length; i++)
                    {
                        worldOpenCasket_[i] = (int[])vector.ElementAt(i);
                    }
                    worldOpenCasketIndex_ = 0;
                }
                if (state_ == 9)
                {
                    LordData lordData3 = openLord_;
                    int[] appearPosition = lordData3.GetAppearPosition();
                    worldBeginCursor_[0] = worldCursorX_;
                    worldBeginCursor_[1] = worldCursorY_;
                    int[] isometric3 = apdat_.GetIsometric((int)appearPosition[0], (int)appearPosition[1], 10, 5);
                    worldEndCursor_[0] = isometric3[0] + 10;
                    worldEndCursor_[1] = isometric3[1] + 5 - AppData.WORLDCHIPINFO[apdat_.worldMap_[(int)appearPosition[1]][(int)appearPosition[0]][0]][0];
                    worldFocusId_ = -1;
                }
                if (state_ == 10)
                {
                    LordData lordData4 = openLord_ = apdat_.lordData_[(int)apdat_.warLord_];
                    apdat_.warLord_ = -1;
                    worldBeginCursor_[0] = worldCursorX_;
                    worldBeginCursor_[1] = worldCursorY_;
                    int[] isometric4 = apdat_.GetIsometric((int)lordData4.position_[0], (int)lordData4.position_[1], 10, 5);
                    worldEndCursor_[0] = isometric4[0] + 10;
                    worldEndCursor_[1] = isometric4[1] + 5 - AppData.WORLDCHIPINFO[apdat_.worldMap_[(int)lordData4.position_[1]][(int)lordData4.position_[0]][0]][0];
                    int[][] winScript = lordData4.GetWinScript();
                    worldFreeChara_ = -1;
                    for (int i = 0; i < winScript.Length; i++)
                    {
                        int num4 = winScript[i][0];
                        if (num4 == 15)
                        {
                            worldFreeChara_ = winScript[i][1];
                            break;
                        }
                        if (num4 == 9)
                        {
                            ItemData itemData = apdat_.itemData_[winScript[i][1]];
                            if (itemData.category_ == 4 && itemData.equipSpecial_[0] == 1)
                            {
                                worldFreeChara_ = (int)itemData.equipSpecial_[1];
                                break;
                            }
                        }
                    }
                    worldFocusId_ = -1;
                }
            }
            if (state == 7 && !apdat_.CheckAlreadyEvent(140))
            {
                apdat_.PlayBgm(2);
                try
                {
                    apdat_.ExecEvent(140, null, null);
                }
                catch (Exception)
                {
                }
            }
            sceneMode_ = false;
            if (state == 14)
            {
                focus_ = null;
                trackingFocus_ = false;
                catchFrame_ = 0;
                catchStartCursorX_ = apdat_.save_.ints[9];
                catchStartCursorY_ = apdat_.save_.ints[10];
                sceneMode_ = true;
                apdat_.map_.viewX_ -= 240;
                apdat_.map_.viewW_ += 240;
                apdat_.map_.viewY_ -= 120;
                apdat_.map_.viewH_ += 120;
            }
            isBuildTrack_ = false;
        }

        public void SetStateSoftLabel()
        {
            SetStateSoftLabel(state_);
        }

        public void SetStateSoftLabel(int state)
        {
            if (fadeType_ != -1)
            {
                return;
            }
            int[] array = softLabels_[state];
            if (array != null)
            {
                int num = array[0];
                int num2 = array[1];
                if (state == 1 || (state == 2 && buildRoadStartX_ == -1) || (state == 4 && buildNo_ != -1))
                {
                    bool flag = apdat_.chipModels_[buildNo_].CheckRotate();
                    if (flag && buildNo_ == 31 && GetRotateBuildBridge().Length != 2)
                    {
                        flag = false;
                    }
                    if (flag)
                    {
                        num = 10;
                    }
                }
                if (state == 0 && apdat_.Check(16))
                {
                    num = 13;
                }
                if (state_ == 2 && buildRoadStartX_ != -1)
                {
                    num2 = 18;
                }
                SetSoftLabel(AppData.softLabels_[num], AppData.softLabels_[num2], null, null);
            }
        }
    }
}
