/*
 * Draws the game form's overlay layer each frame and handles its state changes. _draw2 runs fixed
 * passes in order: a drag cursor marker with edge strips inside the map view, then a 22-pixel
 * bottom bar whose contents depend on state_. After that come a countdown badge, clipped popup
 * messages and a prize window. Last, frame-timed lord updates for states 8 to 10 may call
 * ChangeState themselves. ChangeState clears the per-state fields, sets up world cursor travel and
 * casket or free-character data, and then calls SetStateSoftLabel, which reads buildNo_,
 * buildRoadStartX_ and state_ to choose the soft-key labels.
 */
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
        /// <summary>
        /// Besides drawing, this mutates game state in states 8, 9 and 10 through equality tests on
        /// frame_. Each step fires only on the call where frame_ holds exactly that value, so
        /// frame_ must pass through every value once.
        /// </summary>
        public void _draw2(Graphics g)
        {
            // Read before anything else so the popup pass near the end follows the scene flag;
            // ChangeState sets sceneMode_ only when entering state 14.
            bool drawPopup = !sceneMode_;
            // Confines the drag marker and edge strips to the map view; cleared right after this
            // block so the bottom bar can draw outside it.
            g.SetClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
            if (state_ == 1 || state_ == 4 || state_ == 2 || state_ == 3)
            {
                // The drag overlay needs an active first touch, no track build in progress and a
                // build drag; touchBuildDragFrame_ counts the frames this overlay has shown.
                if (view_.CheckFirstTouch(18) && !isBuildTrack_ && touchBuildDrag_)
                {
                    touchBuildDragFrame_++;
                    int alpha = 255;
                    // Alpha holds at 255 for the first 20 frames, then eases from 255 toward 0
                    // over 20 more, with the elapsed count starting at frame 21; once it reaches 0
                    // only the edge strips remain.
                    if (touchBuildDragFrame_ > 20)
                    {
                        alpha = Graph.Easing(255, 0, 20, touchBuildDragFrame_ - 20, 0);
                    }
                    if (alpha > 0)
                    {
                        g.SetRenderMode(1, alpha);
                        int[] curCellLocation = GetCurCellLocation();
                        int cellX = curCellLocation[0];
                        int cellY = curCellLocation[1];
                        // Starts from the grid-derived isometric position; a cell inside the map
                        // replaces it with the chip's own draw position, so the marker follows
                        // that chip's offset.
                        int[] isometric = apdat_.GetIsometric(cellX, cellY);
                        if (apdat_.map_.CheckDataRange(cellX, cellY))
                        {
                            isometric[0] = apdat_.map_.mapchips_[cellY][cellX].GetDrawX();
                            isometric[1] = apdat_.map_.mapchips_[cellY][cellX].GetDrawY();
                        }
                        // World to screen: offset into the cell, subtract the camera, scale by the
                        // percentage scale_. Example: isometric x 200, camX_ 100, scale_ 150 gives
                        // VIEW_X + 130*150/100 = VIEW_X + 195, with the multiply done before the
                        // truncating divide.
                        int x = VIEW_X + (isometric[0] + 30 - camX_) * scale_ / 100;
                        int y = VIEW_Y + (isometric[1] + 15 - camY_) * scale_ / 100;
                        // Four parts of sebset 54 are placed at ±60 by ±30 around the cell point;
                        // the fourth carries an extra (-2,-7) nudge.
                        apdat_.resGame_.DrawSeb(g, x + 60, y - 30, 54, 0);
                        apdat_.resGame_.DrawSeb(g, x + 60, y + 30, 54, 1);
                        apdat_.resGame_.DrawSeb(g, x - 60, y + 30, 54, 2);
                        apdat_.resGame_.DrawSeb(g, x - 60 - 2, y - 30 - 7, 54, 3);
                        g.SetRenderMode();
                    }
                    // The bar height of 22 is taken off the view height, so the bottom strip sits
                    // just above the bar; each edge within 24 pixels of the last touch gets a
                    // stretched strip and a centred arrow.
                    int lastTouchX = view_.lastTouchX;
                    int lastTouchY = view_.lastTouchY;
                    int areaW = VIEW_W;
                    int areaH = VIEW_H - 22;
                    // The four edges are tested independently, so a touch near a corner draws two
                    // strips at once.
                    if (lastTouchY < VIEW_Y + 24)
                    {
                        apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[52], 0, areaW, -1);
                        apdat_.resGame_.DrawSeb(g, VIEW_X + areaW / 2, VIEW_Y, 53, 0);
                    }
                    if (lastTouchX > VIEW_X + areaW - 24)
                    {
                        apdat_.DrawSebScale(g, VIEW_X + areaW, VIEW_Y, apdat_.resGame_.seb[52], 1, -1, areaH);
                        apdat_.resGame_.DrawSeb(g, VIEW_X + areaW, VIEW_Y + areaH / 2, 53, 1);
                    }
                    if (lastTouchY > VIEW_Y + areaH - 24)
                    {
                        apdat_.DrawSebScale(g, VIEW_X, VIEW_Y + areaH, apdat_.resGame_.seb[52], 2, areaW, -1);
                        apdat_.resGame_.DrawSeb(g, VIEW_X + areaW / 2, VIEW_Y + areaH, 53, 2);
                    }
                    if (lastTouchX < VIEW_X + 24)
                    {
                        apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[52], 3, -1, areaH);
                        apdat_.resGame_.DrawSeb(g, VIEW_X, VIEW_Y + areaH / 2, 53, 3);
                    }
                }
            }
            g.ClearClip();
            // barWidth is the game width minus the soft-key areas on both sides; the bottom bars
            // below are laid out against a 240-pixel base.
            int gameWidth = AppData.ClampMin(view_.GetGameWidth(), 240 + view_.GetSideSoftWidth() * 2);
            int sideWidth = view_.GetSideSoftWidth();
            int barWidth = gameWidth - sideWidth * 2;
            int barX = sideWidth;
            int viewBottom = VIEW_Y + VIEW_H;
            // barScale stretches the fixed column offsets used below (92, 110, 190, 100, 185) in
            // proportion to the bar's width over 240.
            float barScale = (float)AppData.ClampMin(barWidth, 240) / 240f;
            bool scaled = false;
            // A bar narrower than 240 is drawn at 240 in a scaled local space. For example, 180
            // gives a 0.75 scale, and barX and viewBottom are converted into that space. The
            // matrix is popped at the end of the bar section.
            if (barWidth < 240)
            {
                g.PushMatrix(Matrix.ScaleTemporary((float)barWidth / 240f, (float)barWidth / 240f, 0f, 0f));
                g.BeginLocalCoordination(ref barX, ref viewBottom);
                barWidth = 240;
                scaled = true;
            }
            int barRight = barX + barWidth;
            int num13 = 32;
            // bottom starts at the game height; each state-0 bar lifts it by 18 so the popup pass
            // later stacks above the bar.
            int bottom = view_.GetGameHeight();
            if (state_ == 1)
            {
                // buildNo_ indexes chipModels_ directly here, so it must be a valid model index
                // whenever state_ is 1.
                ChipModel chipModel = apdat_.chipModels_[buildNo_];
                string buildName = chipModel.name_;
                int buildPrice = chipModel.price_;
                apdat_.DrawSebScale(g, barX, bottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
                // While buildEffectWait_ is positive the bar shows only a name message, with one
                // of two texts chosen by whether the model's buildWait_ is zero; the cursor and
                // price are skipped.
                if (buildEffectWait_ > 0)
                {
                    string s;
                    if (chipModel.buildWait_ == 0)
                    {
                        s = LT("", new object[]
						{
						    buildName
						});
                    }
                    else
                    {
                        s = LT("", new object[]
						{
						    buildName
						});
                    }
                    g.SetColor(255, 255, 255);
                    // Text baseline is bottom - 16, inside the 22-pixel bar drawn at bottom - 22.
                    g.DrawString(s, barX + 8, bottom - 17 + 1);
                }
                else
                {
                    // Both values start at -1 meaning "do not draw"; at most one of them is set in
                    // each pass below.
                    int impossibleInfo = -1;
                    int price = -1;
                    MapChip cursorChip = GetCursorChip();
                    if (cursorChip != null)
                    {
                        // buildPermissions_ and buildPerInfo_ are indexed [row][column] by the
                        // chip's yi_ and xi_. A permitted cell shows coordinates and the price; a
                        // refused cell shows the reason code stored for it.
                        if (buildPermissions_[(int)cursorChip.yi_][(int)cursorChip.xi_])
                        {
                            g.SetColor(255, 255, 255);
                            // Both coordinates are passed as one tab-joined argument for the <0>
                            // and <1> placeholders.
                            g.DrawString(LT("住所(<0>,<1>)", cursorChip.xi_ + "\t" + cursorChip.yi_), barX + 8, bottom - 17 + 1);
                            if (cursorChip != null && cursorChip.GetModelType() == 1)
                            {
                                // Type-1 chips also get resident details, starting 92 pixels in
                                // scaled by barScale.
                                DrawHouseResidentInfo(g, barX + (int)(92f * barScale), bottom - 17 + 1, cursorChip);
                            }
                            price = buildPrice;
                        }
                        else
                        {
                            impossibleInfo = buildPerInfo_[(int)cursorChip.yi_][(int)cursorChip.xi_];
                        }
                    }
                    else
                    {
                        // With no chip under the cursor, reason code 1 is shown.
                        impossibleInfo = 1;
                    }
                    if (price != -1)
                    {
                        string priceText = YEN(price);
                        // Prices are drawn red when they exceed the amount in save_.lngs[0] and
                        // cyan otherwise; the same rule repeats in each state below.
                        if (price > apdat_.save_.lngs[0])
                        {
                            g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        }
                        else
                        {
                            g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                        }
                        g.DrawString(priceText, barRight - 8, bottom - 17 + 1, 4);
                    }
                    if (impossibleInfo != -1)
                    {
                        string buildImpossibleExplain = GetBuildImpossibleExplain(impossibleInfo);
                        g.SetColor(255, 255, 255);
                        g.DrawString(buildImpossibleExplain, barX + 8, bottom - 17 + 1);
                    }
                }
            }
            // While no start point is chosen (buildRoadStartX_ == -1), the name and removal cost
            // of the permitted chip under the cursor are shown. Once a start is picked, a fixed
            // prompt and GetDestructRoadPrice for destructRoadModel_ are shown instead.
            if (state_ == 3)
            {
                int destructPrice = -1;
                apdat_.DrawSebScale(g, barX, bottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
                MapChip cursorChip = GetCursorChip();
                if (buildRoadStartX_ == -1)
                {
                    string destructName = null;
                    if (cursorChip != null && cursorChip.GetModel() != null && buildPermissions_[(int)cursorChip.yi_][(int)cursorChip.xi_])
                    {
                        ChipModel destructModel = cursorChip.GetModel();
                        destructName = destructModel.name_;
                        destructPrice = destructModel.removal_;
                    }
                    if (destructName != null)
                    {
                        g.SetColor(255, 255, 255);
                        g.DrawString(LT("", new object[]
						{
						    destructName
						}), barX + 8, bottom - 17 + 1);
                    }
                }
                else
                {
                    g.SetColor(255, 255, 255);
                    g.DrawString("どこまで撤去しますか？", barX + 8, bottom - 17 + 1);
                    destructPrice = GetDestructRoadPrice(destructRoadModel_);
                }
                // Only a positive cost is drawn, so a model with zero removal cost shows its name
                // and no price.
                if (destructPrice > 0)
                {
                    string priceText = YEN(destructPrice);
                    if (destructPrice > apdat_.save_.lngs[0])
                    {
                        g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                    }
                    g.DrawString(priceText, barRight - 8, bottom - 17 + 1, 4);
                }
            }
            // Before a start point exists only the selected model's name is shown. Afterwards the
            // bar shows a fixed prompt and the span cost; a cost of -1 means nothing to price,
            // while 0 is still drawn.
            if (state_ == 2)
            {
                string name_ = apdat_.chipModels_[buildNo_].name_;
                apdat_.DrawSebScale(g, barX, bottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
                if (buildRoadStartX_ == -1)
                {
                    g.SetColor(255, 255, 255);
                    g.DrawString(LT("", new object[]
					{
					    name_
					}), barX + 8, bottom - 17 + 1);
                }
                else
                {
                    g.SetColor(255, 255, 255);
                    g.DrawString("どこまで敷きますか？", barX + 8, bottom - 17 + 1);
                    int buildRoadPrice = GetBuildRoadPrice();
                    if (buildRoadPrice != -1)
                    {
                        string priceText = YEN(buildRoadPrice);
                        if (buildRoadPrice > apdat_.save_.lngs[0])
                        {
                            g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        }
                        else
                        {
                            g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                        }
                        g.DrawString(priceText, barRight - 8, bottom - 17 + 1, 4);
                    }
                }
            }
            // buildNo_ == -1 means nothing is picked yet: pointing at a permitted chip shows its
            // name and the flat cost 20, anything else shows a fixed prompt.
            if (state_ == 4)
            {
                int replacePrice = -1;
                apdat_.DrawSebScale(g, barX, bottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
                MapChip cursorChip = GetCursorChip();
                if (buildNo_ == -1)
                {
                    string replaceName = null;
                    if (cursorChip != null && cursorChip.GetModel() != null && buildPermissions_[(int)cursorChip.yi_][(int)cursorChip.xi_])
                    {
                        ChipModel replaceModel = cursorChip.GetModel();
                        replaceName = replaceModel.name_;
                    }
                    if (replaceName != null)
                    {
                        g.SetColor(255, 255, 255);
                        g.DrawString(LT("", new object[]
						{
						    replaceName
						}), barX + 8, bottom - 17 + 1);
                        replacePrice = 20;
                    }
                    else
                    {
                        g.SetColor(255, 255, 255);
                        g.DrawString("どの施設を配置換えしますか？", barX + 8, bottom - 17 + 1);
                    }
                }
                else
                {
                    g.SetColor(255, 255, 255);
                    // With a chip picked, pointing back at the cell it came from (replaceFromX_,
                    // replaceFromY_) is free. The prompt depends on whether buildFrame_ still
                    // matches the chip's frame; it differs after a rotation. Any other cell costs
                    // 20.
                    if (cursorChip != null && cursorChip.xi_ == replaceFromX_ && cursorChip.yi_ == replaceFromY_)
                    {
                        if (buildFrame_ == (int)cursorChip.GetFrame())
                        {
                            g.DrawString("どこに移動しますか？", barX + 8, bottom - 17 + 1);
                        }
                        else
                        {
                            g.DrawString("その場で回転します", barX + 8, bottom - 17 + 1);
                        }
                    }
                    else
                    {
                        g.DrawString("どこに配置しますか？", barX + 8, bottom - 17 + 1);
                        replacePrice = 20;
                    }
                }
                if (replacePrice > 0)
                {
                    string priceText = YEN(replacePrice);
                    if (replacePrice > apdat_.save_.lngs[0])
                    {
                        g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                    }
                    g.DrawString(priceText, barRight - 8, bottom - 17 + 1, 4);
                }
            }
            // Inspection bar: the cell is taken from the column in save_.ints[9] and the map
            // cursor row, but a touched chip's building takes precedence over the cursor cell.
            if (state_ == 0 && Active())
            {
                int[] cellLocation = apdat_.map_.GetCellLocation(apdat_.save_.ints[9], apdat_.map_.GetCursorY());
                Building building = apdat_.map_.GetBuilding(apdat_.save_.ints[9], apdat_.map_.GetCursorY());
                if (touchChip_ != null)
                {
                    building = touchChip_.GetBuilding();
                }
                TerritoryData territory = apdat_.map_.GetTerritory(cellLocation[0], cellLocation[1]);
                // A missing territory counts as state -1, which falls through to the building
                // branches.
                int territoryState = (territory == null) ? -1 : territory.state_;
                // Territory state 1 shows its name, a label, and the lord's name from lordData_. A
                // ruler value of 3 is drawn with the resident routine using that character's
                // talk_; other rulers are drawn as a human portrait.
                if (territoryState == 1)
                {
                    apdat_.DrawSebScale(g, barX, bottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
                    int textX = barX + 8;
                    int textY = bottom - 17 + 1;
                    g.SetColor(255, 255, 255);
                    g.DrawString(LF("10,,+1"), territory.name_, textX, textY);
                    g.SetColor(200, 255, 255);
                    g.DrawString(LF("10,,+1"), "領主", barX + 110f * barScale, textY);
                    g.SetColor(255, 255, 255);
                    g.DrawString(LF("10,-10,+1"), apdat_.lordData_[(int)territory.lord_].fname_, barX + 190f * barScale, textY, 2);
                    if (territory.ruler_ == 3)
                    {
                        apdat_.DrawResident(g, barRight - 12, textY + 14, 0, 0, apdat_.characters_[territory.ruler_].talk_);
                    }
                    else
                    {
                        apdat_.DrawHuman(g, barRight - 12, textY + 14, 1, 0, territory.ruler_);
                    }
                    bottom -= 18;
                }
                else if (territoryState == 0)
                {
                    if (apdat_.map_.mcViewLeft_ <= cellLocation[0] && cellLocation[0] <= apdat_.map_.mcViewRight_ && apdat_.map_.mcViewTop_ <= cellLocation[1] && cellLocation[1] <= apdat_.map_.mcViewBottom_)
                    {
                        apdat_.DrawSebScale(g, barX, bottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
                        int textX = barX + 8;
                        int textY = bottom - 17 + 1;
                        g.SetColor(255, 255, 255);
                        g.DrawString(LF("10,,+1"), "この土地は見えていません", textX, textY);
                        bottom -= 18;
                    }
                }
                else
                {
                    // Building types 3 and 5 are shown only when focus_ is null; type 1 needs no
                    // such check. The if/else chain draws at most one bar, so bottom drops by 18
                    // at most once.
                    if (focus_ == null && building != null && (building.model_.type_ == 3 || building.model_.type_ == 5))
                    {
                        apdat_.DrawSebScale(g, barX, bottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
                        int textX = barX + 8;
                        int textY = bottom - 17 + 1;
                        g.SetColor(60, 100, 200);
                        if (building.model_.type_ == 3)
                        {
                            // saleItem_ == -1 shows the name with a red status label; otherwise it
                            // shows the item icon, name, a stock gauge of GetStockTotal over
                            // GetStockMax and the item price.
                            if (building.saleItem_ == -1)
                            {
                                g.SetColor(255, 255, 255);
                                g.DrawString(LF("10,,+1"), building.model_.name_, textX, textY);
                                g.SetColor(200, 0, 0);
                                g.DrawString(LF("10,,+1"), "営業停止中", barRight - 10, textY, 4);
                            }
                            else
                            {
                                apdat_.resCom_.DrawSeb(g, barX + 2, textY - 1, 20, (int)apdat_.itemData_[building.saleItem_].icon_);
                                g.SetColor(255, 255, 255);
                                g.DrawString(LF("10,,+1"), apdat_.itemData_[building.saleItem_].name_, textX + 15, textY);
                                textX += 80;
                                // Non-Japanese text shifts the gauge 10 pixels further right; the
                                // same shift is used for type 5.
                                if (!Jp())
                                {
                                    textX += 10;
                                }
                                int gaugeX = textX;
                                apdat_.DrawRankingGauge(g, gaugeX, textY + 1, (int)(100f * barScale), building.GetStockTotal(), building.GetStockMax(), 0);
                                g.SetColor(255, 255, 255);
                                apdat_.DrawMoney(g, barRight - 8, textY + 2, apdat_.itemData_[building.saleItem_].price_, 4, 35);
                            }
                        }
                        else if (building.model_.type_ == 5)
                        {
                            g.SetColor(255, 255, 255);
                            // Type 5 reports its product item rather than a sale item, with the
                            // name drawn 36 pixels in using anchor 2.
                            g.DrawString(LF("10,,+1"), apdat_.itemData_[building.GetProductItem()].name_, textX + 36, textY, 2);
                            textX += 77;
                            if (!Jp())
                            {
                                textX += 10;
                            }
                            int gaugeX = textX;
                            apdat_.DrawRankingGauge(g, gaugeX, textY + 1, (int)(100f * barScale), building.GetStockTotal(), building.GetStockMax(), 0);
                            g.SetColor(255, 255, 255);
                            apdat_.DrawMoney(g, barRight - 8, textY + 2, apdat_.itemData_[building.GetProductItem()].price_, 4, 35);
                        }
                        bottom -= 18;
                    }
                    else if (building != null && building.model_.type_ == 1)
                    {
                        apdat_.DrawSebScale(g, barX, bottom - 22, apdat_.resGame_.seb[0], 0, barWidth, -1);
                        int textX = barX + 8;
                        int textY = bottom - 17 + 1;
                        g.SetColor(255, 255, 255);
                        g.DrawString(LF("10,,+1"), building.model_.name_, textX, textY);
                        g.SetColor(200, 255, 255);
                        g.DrawString(LF("10,,+1"), "住民", (float)(int)(100f * barScale), textY);
                        Human human_ = building.human_;
                        g.SetColor(255, 255, 255);
                        // Without a resident, dashes fill the name column and no portrait is
                        // drawn.
                        if (human_ == null)
                        {
                            g.DrawString(LF("10,,+1"), "------", (float)(int)(185f * barScale), textY, 2);
                        }
                        else
                        {
                            g.DrawString(LF("10,,+1", new object[]
							{
							    g,
							    human_.GetCharacter().name_,
							    72
							}), human_.GetCharacter().name_, (float)(int)(185f * barScale), textY, 2);
                            apdat_.DrawHuman(g, barRight - 12, textY + 14, 1, 0, human_.characterIndex_);
                        }
                        bottom -= 18;
                    }
                }
            }
            // Undoes the scaling from the bar setup in reverse order: local coordinates first,
            // then the matrix.
            if (scaled)
            {
                g.EndLocalCoordination();
                g.PopMatrix();
            }
            // The countdown shows only while a war lord is set, a maximum is known and time
            // remains; ChangeState clears warLord_ when it enters states 8 and 10.
            if (apdat_.warLord_ != -1 && apdat_.warMarchTimeMax_ != -1 && apdat_.warMarchTime_ < apdat_.warMarchTimeMax_)
            {
                if (state_ == 0 || state_ == 7)
                {
                    int markX = 2;
                    int markY = 2;
                    if (CheckWorldMode())
                    {
                        markY += AppData.WORLDVIEW_Y;
                    }
                    else
                    {
                        markY += VIEW_Y;
                    }
                    int daySeconds = 86400;
                    // Days are rounded up after taking 7200 off the remaining time. Example:
                    // 100000 remaining gives (100000 + 86399 - 7200) / 86400 = 2, and 93600 gives
                    // 172799 / 86400 = 1.
                    int days = (apdat_.warMarchTimeMax_ - apdat_.warMarchTime_ + daySeconds - 1 - 7200) / daySeconds;
                    apdat_.resGame_.DrawSeb(g, markX, markY, 34);
                    bool blank = true;
                    // For "en-US" the number is drawn 10 pixels further right; every other
                    // language keeps the base position.
                    if (Language.GetLanguageCode() == "en-US")
                    {
                        blank = false;
                    }
                    apdat_.DrawNumImage(g, 65, days, markX + 77 + (blank ? 0 : 10), markY + 13, 0, 68);
                }
            }
            // Popups draw only when this form is on top and not in scene mode, and only in states
            // 0, 1, 2, 3 and 7.
            if (apdat_.IsTopForm(this) && drawPopup)
            {
                if (state_ == 0 || state_ == 7 || state_ == 1 || state_ == 2 || state_ == 3)
                {
                    int popupId = -1;
                    // States 1 to 3 pass popup id 100; states 0 and 7 pass -1.
                    if (state_ != 0 && state_ != 7)
                    {
                        popupId = 100;
                    }
                    // State 7 clips to the world view. The other states clip to the map view above
                    // bottom, which already includes any state-0 bar lift; states 1 to 3 subtract
                    // their 22-pixel bar here.
                    if (state_ == 7)
                    {
                        bottom = AppData.WORLDVIEW_Y + AppData.WORLDVIEW_H;
                        g.SetClip(AppData.WORLDVIEW_X, AppData.WORLDVIEW_Y, AppData.WORLDVIEW_W, bottom - AppData.WORLDVIEW_Y);
                    }
                    else
                    {
                        if (state_ == 1 || state_ == 2 || state_ == 3)
                        {
                            bottom -= 22;
                        }
                        g.SetClip(VIEW_X, VIEW_Y, VIEW_W, bottom - VIEW_Y);
                    }
                    apdat_.DrawPopupMessage(g, bottom, popupId);
                    apdat_.DrawPopupMessage(g, bottom, true, popupId);
                    g.ClearClip();
                }
            }
            // Prize window for casket mode 1: the prize is the model's execItem_ name, or, when
            // execItem_ is -1, the money amount execItemNum_ formatted by YEN.
            if (state_ == 13 && casketMode_ == 1)
            {
                ChipModel casketModel = casket_.GetModel();
                int icon = 300;
                ItemData itemData = null;
                string prizeName = null;
                if (casketModel.execItem_ != -1)
                {
                    itemData = apdat_.itemData_[casketModel.execItem_];
                    icon = (int)itemData.icon_;
                    prizeName = itemData.name_;
                }
                else
                {
                    prizeName = YEN(casketModel.execItemNum_);
                }
                int windowY = VIEW_X + VIEW_H / 2;
                int centerX = GetGameWidth() / 2;
                windowY -= 6;
                // Alpha eases in over 2 frames and, after frame 20, eases out over 2 frames. The
                // second render-mode value is its complement, 255 - alpha.
                int alpha = Graph.Easing(0, 255, 2, frame_, 0);
                if (frame_ > 20)
                {
                    alpha = Graph.Easing(255, 0, 2, frame_ - 20, 0);
                }
                g.SetRenderMode(1, alpha, 255 - alpha);
                apdat_.resWorld_.DrawSeb(g, view_.GetGameWidth() / 2, windowY, 9, 1);
                windowY -= 14;
                // Text appears from frame 3 and settles downward. Frames 3, 4 and 5 give offsets
                // 2, 1 and 0, and ClampMin holds it at 0 after that.
                if (frame_ >= 3)
                {
                    int textFrame = frame_ - 3;
                    g.SetColor(255, 255, 255);
                    g.DrawStringBold(LT("", new object[]
					{
					    prizeName
					}), view_.GetGameWidth() / 2, windowY + 8 + AppData.ClampMin(2 - textFrame, 0), Graphics.GetColorOfRGB(0, 0, 0), 2);
                }
                // From frame 5 the animated sebset 48 advances one step per draw before it is
                // drawn beside the text.
                if (frame_ >= 5)
                {
                    apdat_.resCom_.seb[48].Frame();
                    apdat_.resCom_.DrawSeb(g, view_.GetGameWidth() / 2 + 85, windowY + 20, 48);
                }
                g.SetRenderMode();
            }
            if (state_ == 8)
            {
                // In open mode 0 lords of types 4 and 5 change at frame 40 and are removed from
                // worldMapLord_. Type 1 changes at frame 42 but keeps its map cell. Every branch
                // resets the world camera, cursor markers and focus.
                if (worldOpenMode_ == 0)
                {
                    if (frame_ == 40)
                    {
                        if (openLord_.type_ == 4 || openLord_.type_ == 5)
                        {
                            openLord_.ChangeState(2);
                            apdat_.worldMapLord_[(int)openLord_.position_[1]][(int)openLord_.position_[0]] = -1;
                            // Both markers are set to int.MaxValue on every lord change here and
                            // in states 9 and 10.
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
                // Frame 23 puts openLord_ on the map at its position and focuses on it. Frame 26
                // posts a popup whose text and colour depend on the lord's type, then moves to
                // state 7.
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
                    // ChangeState(7) resets frame_ to 0 inside this draw, so none of the state 9
                    // steps can fire again. The type-5 road update runs after the switch.
                    ChangeState(7);
                    if (openLord_.type_ == 5)
                    {
                        apdat_.WorldMapRoadUpdate();
                    }
                }
            }
            else if (state_ == 10 && frame_ == 20)
            {
                // State 10 removes the lord at frame 20 in the same way as state 8 does for types
                // 4 and 5.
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
            // Always reports success whatever the base call does.
            base.Resume();
            return true;
        }

        public override bool Finish()
        {
            base.Finish();
            // Popups and effects are cleared on every finish. Orientation is reset only when
            // frmAction_ is not registered with the form manager (GetFormIndex returns -1).
            apdat_.ClearPopupMessages();
            apdat_.effect_.RemoveAllElements();
            if (formMan_.GetFormIndex(apdat_.frmAction_) == -1)
            {
                app_.ResetOrientation();
            }
            return true;
        }

        /// <summary>
        /// Order matters: the offscreen buffer is reset by comparing the new state with the old
        /// one. Soft labels are refreshed next, while state_ still holds the old value. Only then
        /// are the per-state fields cleared and state_ assigned.
        /// </summary>
        public void ChangeState(int state)
        {
            // Entering world mode resets the world offscreen, even when the old state was also a
            // world state; leaving world mode resets the normal offscreen; changes between two
            // non-world states reset neither.
            if (CheckWorldMode(state))
            {
                ResetOffscreenWorld();
            }
            else if (CheckWorldMode(state_))
            {
                ResetOffscreen();
            }
            SetStateSoftLabel(state);
            int oldState = state_;
            frame_ = 0;
            worldMarkLord_ = -1;
            worldMarkLordSelect_ = false;
            dialog_ = null;
            state_ = state;
            // On entering state 7, the value 4 is ORed into save_.ints[11] when apdat_.Check(4)
            // reports false.
            if (state == 7 && !apdat_.Check(4))
            {
                apdat_.save_.ints[11] |= 4;
            }
            // Cursor setup is skipped when returning from states 8, 9 and 10. For example, state 9
            // switching to 7 at frame 26 keeps the cursor where the transition left it.
            if (CheckWorldMode() && oldState != 8 && oldState != 9 && oldState != 10)
            {
                // Coming from a non-world state, the cursor is centred on lord 0's cell. It uses
                // the isometric point plus (10,5), raised by the first WORLDCHIPINFO value for the
                // terrain id stored at that cell.
                if (!CheckWorldMode(oldState))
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
                    // State 8 takes its lord from warLord_ and clears it, which also stops the
                    // countdown badge. The cursor travels from its current position to the lord's
                    // cell, computed as above.
                    LordData openLord = openLord_ = apdat_.lordData_[(int)apdat_.warLord_];
                    apdat_.warLord_ = -1;
                    worldBeginCursor_[0] = worldCursorX_;
                    worldBeginCursor_[1] = worldCursorY_;
                    int[] isometric = apdat_.GetIsometric((int)openLord.position_[0], (int)openLord.position_[1], 10, 5);
                    worldEndCursor_[0] = isometric[0] + 10;
                    worldEndCursor_[1] = isometric[1] + 5 - AppData.WORLDCHIPINFO[apdat_.worldMap_[(int)openLord.position_[1]][(int)openLord.position_[0]][0]][0];
                    worldFocusId_ = -1;
                    worldOpenMode_ = 0;
                    Vector vector = new Vector();
                    // Each win item that CheckGetWinItem accepts becomes a row {item, 0, 0, count}
                    // in worldOpenCasket_, in win-item order; with none the array is empty and the
                    // index starts at 0.
                    for (int i = 0; i < openLord.winItems_.Length; i++)
                    {
                        if (openLord.CheckGetWinItem(i))
                        {
                            vector.AddElement(new int[]
							{
							     openLord.winItems_[i][0],
							    0,
							    0,
							     openLord.winItems_[i][1]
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
                    // State 9 uses openLord_ as already set, so it must be assigned before
                    // ChangeState(9); the cursor travels to GetAppearPosition rather than the
                    // lord's position.
                    LordData openLord = openLord_;
                    int[] appearPosition = openLord.GetAppearPosition();
                    worldBeginCursor_[0] = worldCursorX_;
                    worldBeginCursor_[1] = worldCursorY_;
                    int[] isometric = apdat_.GetIsometric((int)appearPosition[0], (int)appearPosition[1], 10, 5);
                    worldEndCursor_[0] = isometric[0] + 10;
                    worldEndCursor_[1] = isometric[1] + 5 - AppData.WORLDCHIPINFO[apdat_.worldMap_[(int)appearPosition[1]][(int)appearPosition[0]][0]][0];
                    worldFocusId_ = -1;
                }
                if (state_ == 10)
                {
                    LordData openLord = openLord_ = apdat_.lordData_[(int)apdat_.warLord_];
                    apdat_.warLord_ = -1;
                    worldBeginCursor_[0] = worldCursorX_;
                    worldBeginCursor_[1] = worldCursorY_;
                    int[] isometric = apdat_.GetIsometric((int)openLord.position_[0], (int)openLord.position_[1], 10, 5);
                    worldEndCursor_[0] = isometric[0] + 10;
                    worldEndCursor_[1] = isometric[1] + 5 - AppData.WORLDCHIPINFO[apdat_.worldMap_[(int)openLord.position_[1]][(int)openLord.position_[0]][0]][0];
                    // Scans the win script in order for a freed character and stops at the first
                    // match. Opcode 15 gives it directly. Opcode 9 gives it when its item has
                    // category 4 and equipSpecial_[0] == 1, taken from equipSpecial_[1].
                    // worldFreeChara_ stays -1 when nothing matches.
                    int[][] winScript = openLord.GetWinScript();
                    worldFreeChara_ = -1;
                    for (int i = 0; i < winScript.Length; i++)
                    {
                        int opcode = winScript[i][0];
                        if (opcode == 15)
                        {
                            worldFreeChara_ = winScript[i][1];
                            break;
                        }
                        if (opcode == 9)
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
            // On entering state 7 before event 140 has run, BGM 2 starts and the event executes.
            // Any exception from it is caught and ignored, so the state change still completes.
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
            // Scene mode is cleared on every change and set again only for state 14.
            sceneMode_ = false;
            if (state == 14)
            {
                focus_ = null;
                trackingFocus_ = false;
                catchFrame_ = 0;
                // State 14 records the starting cursor from save_.ints[9] and [10]. It then
                // extends the map view 240 to the left and 120 upward while keeping its right and
                // bottom edges fixed.
                catchStartCursorX_ = apdat_.save_.ints[9];
                catchStartCursorY_ = apdat_.save_.ints[10];
                sceneMode_ = true;
                apdat_.map_.viewX_ -= 240;
                apdat_.map_.viewW_ += 240;
                apdat_.map_.viewY_ -= 120;
                apdat_.map_.viewH_ += 120;
            }
            // Any track build in progress is cancelled on every state change, which re-enables the
            // drag overlay in _draw2.
            isBuildTrack_ = false;
        }

        public void SetStateSoftLabel()
        {
            SetStateSoftLabel(state_);
        }

        public void SetStateSoftLabel(int state)
        {
            // During a fade (fadeType_ not -1) the labels are left as they are; calling
            // SetStateSoftLabel afterwards applies them.
            if (fadeType_ != -1)
            {
                return;
            }
            // softLabels_ holds a left and right label index per state; a state with a null row
            // keeps the current labels.
            int[] labels = softLabels_[state];
            if (labels != null)
            {
                int leftLabel = labels[0];
                int rightLabel = labels[1];
                // A rotatable model swaps the left label to 10 in state 1, in state 2 before a
                // start point and in state 4 once a chip is picked. Model 31 also needs
                // GetRotateBuildBridge() to return exactly two entries.
                if (state == 1 || (state == 2 && buildRoadStartX_ == -1) || (state == 4 && buildNo_ != -1))
                {
                    bool canRotate = apdat_.chipModels_[buildNo_].CheckRotate();
                    if (canRotate && buildNo_ == 31 && GetRotateBuildBridge().Length != 2)
                    {
                        canRotate = false;
                    }
                    if (canRotate)
                    {
                        leftLabel = 10;
                    }
                }
                // State 0 uses left label 13 when apdat_.Check(16) is true.
                if (state == 0 && apdat_.Check(16))
                {
                    leftLabel = 13;
                }
                // The right label becomes 18 in road state 2 once a start point is chosen; this
                // test reads state_ rather than the state argument.
                if (state_ == 2 && buildRoadStartX_ != -1)
                {
                    rightLabel = 18;
                }
                SetSoftLabel(AppData.softLabels_[leftLabel], AppData.softLabels_[rightLabel], null, null);
            }
        }
    }
}
