/*
 * Draws one sub-window per frame, chosen by type_: land information, a character's detail or
 * recruitment page, character lists, battle force selection, animated "new item" announcements,
 * faction information, the item shop, or battle participants. Any other type_ goes to _draw3. Each
 * branch lays its content out from the box array returned by DrawWindow, reads game state from
 * apdat_, and registers tappable regions with GameView.AddTouch so that input handling can map
 * touches back to ids and indices. Paging and selection come from page_, tab_, tabs_, select_,
 * scrollValue_ and list1_, which must already be valid for the current type_. Some branches also
 * change state while drawing: frame_ advances the announcement animation, list2_ counts how often
 * new shop items are shown, and fighters' paint data and the depth-sorted object list 0 are filled
 * in before drawing.
 */
using java.lang;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using surface;
using bririlin.unity.surface;

namespace form
{
    public partial class SubForm : MyFormBase
    {
        /// <summary>
        /// Draws only and returns nothing; touch handling is left to whatever reads the AddTouch
        /// registrations, so every tappable region must be registered in the same frame it is
        /// drawn. The id passed to AddTouch (2, 3 or 11), together with an optional 131072 | index
        /// value, is the only link between what is drawn and which row or command was tapped.
        /// </summary>
        private void _draw2(Graphics g)
        {
            // Land information window for a single territory (territoryData_), with its ruler's
            // sprite and either a deed exchange or an attack command in the footer.
            if (this.type_ == 20)
            {
                // DrawWindow returns an int array indexed by the MyFormBase.WNDRET_* constants;
                // the rest of this branch positions everything relative to those box edges rather
                // than the screen.
                int[] box = base.DrawWindow(g, 218, 156, "土地の情報", 8, 24, 21, MyFormBase.WNDFLAG_BOX);
                int left = box[MyFormBase.WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(box[MyFormBase.WNDRET_BOX_TOP]);
                // The ruler is looked up by index in apdat_.characters_, so ruler_ must be a valid
                // index there; that entry decides below whether a resident or a human sprite is
                // drawn.
                data.Character ruler = this.apdat_.characters_[this.territoryData_.ruler_];
                y = GetBoxHeaderY(box[MyFormBase.WNDRET_BOX_TOP]);
                g.SetColor(60, 100, 200);
                // The Check(32) flag selects one of two modes, and the same test is repeated for
                // the header text, the bottom row and the footer. When it is unset, the land is
                // exchanged for deeds counted in save_.ints[33]; when it is set, the land is
                // attacked for cost_. All three places must change together to keep the window
                // consistent.
                if (!this.territoryData_.Check(32))
                {
                    g.DrawString("土地の権利証と交換出来ます", 120f, y, 2);
                }
                else
                {
                    g.DrawString("戦闘に勝利すると領地が獲得可能", 120f, y, 2);
                }
                y = box[MyFormBase.WNDRET_BOX_TOP] + 11;
                int labelX = left + 60;
                int rowY = y + 2;
                // Places the value column halfway between the end of a 24 px label and the box's
                // right edge. For example, labelX = 100 and right edge = 220 gives 100 + (24 +
                // (220 - 124) / 2) = 172.
                int valueX = labelX + (24 + (box[MyFormBase.WNDRET_BOX_RIGHT] - (labelX + 24)) / 2);
                g.SetColor(60, 100, 200);
                g.DrawString(LF("10,,+1"), "地名", labelX, rowY);
                g.SetColor(30, 30, 30);
                g.DrawString(LF("10,,+1"), this.territoryData_.name_, valueX, rowY, 2);
                rowY += 18;
                g.SetColor(60, 100, 200);
                g.DrawString(LF("10,,+1"), "面積", labelX, rowY);
                g.SetColor(30, 30, 30);
                // LT fills the <0> placeholder with the area value, and the text is drawn at the
                // value column like the name above it.
                g.DrawString(LF("10,,+1"), LT("<0> ﾏｽ", (long)this.territoryData_.area_), valueX, rowY, 2);
                rowY += 18;
                g.SetColor(60, 100, 200);
                g.DrawString(LF("10,,+1"), "領主", labelX, rowY);
                g.SetColor(30, 30, 30);
                // The lord's display name is looked up in lordData_ by the territory's lord_
                // index.
                g.DrawString(LF("10,,+1"), this.apdat_.lordData_[this.territoryData_.lord_].fname_, valueX, rowY, 2);
                int charaX = left + 20;
                int charaY = rowY + 10;
                // A ruler with talk_ set is drawn as a resident using talk_ as its sprite id. The
                // frame is loopCounter_ modulo the frame count of resResident_ seb[2], so it loops
                // however large the counter gets, but only if GetMaxFrame is non-zero, because
                // integer modulo by zero throws.
                if (ruler.talk_ != -1)
                {
                    this.apdat_.DrawResident(g, charaX, charaY, 2, this.loopCounter_ % this.apdat_.resResident_.seb[2].GetMaxFrame(), ruler.talk_);
                }
                else
                {
                    // Otherwise the ruler is drawn as a human: the equipment sheet comes from
                    // GetEquipSeb, and the body frame is animated from loopCounter_.
                    int sheetBgColor = this.apdat_.GetEquipSeb(ruler, 26);
                    this.apdat_.DrawHuman(g, charaX, charaY, sheetBgColor, this.apdat_.GetBodyFrame(ruler, 3, this.loopCounter_, true, 0), ruler.id_);
                }
                // The bottom row sits 21 px above the box bottom and shows either the deed count
                // or the attack cost, matching the mode chosen above.
                rowY = box[MyFormBase.WNDRET_BOX_BOTTOM] - 21;
                if (!this.territoryData_.Check(32))
                {
                    this.apdat_.resCom_.DrawSeb(g, box[MyFormBase.WNDRET_BOX_LEFT] + 55, rowY - 1, 20, 33);
                    g.SetColor(30, 30, 30);
                    g.DrawString(LF("10,,+1"), "残り", box[MyFormBase.WNDRET_BOX_LEFT] + 55 + 25, rowY);
                    // The remaining deed count comes straight from save_.ints[33]. It is drawn as
                    // digit images ending 20 px left of the unit label, which is itself placed 55
                    // px in from the right edge.
                    this.apdat_.DrawNumImage(g, 33, (long)this.apdat_.save_.ints[33], box[MyFormBase.WNDRET_BOX_RIGHT] - 55 - 20, rowY, 0, 4);
                    g.SetColor(30, 30, 30);
                    g.DrawString(LF("10,,+1"), "枚", box[MyFormBase.WNDRET_BOX_RIGHT] - 55, rowY, 4);
                }
                else
                {
                    g.SetColor(60, 100, 200);
                    g.DrawString(LF("10,,+1"), "攻略費用", 110f, rowY, 4);
                    g.SetColor(30, 30, 30);
                    // The cost text starts dark and turns red only when CheckMoney reports that
                    // the player cannot afford cost_. The command is not hidden here; only the
                    // colour changes.
                    if (!this.apdat_.CheckMoney(this.territoryData_.cost_))
                    {
                        g.SetColor(200, 0, 0);
                    }
                    g.DrawString(LF("10,,+1"), YEN(this.territoryData_.cost_), 130f, rowY);
                }
                y = GetBoxFooterY(box[MyFormBase.WNDRET_BOX_BOTTOM]);
                if (!this.territoryData_.Check(32))
                {
                    // The exchange command and its touch region (id 2, with the rectangle
                    // DrawCommand returns) exist only while at least one deed is held. With zero
                    // or a negative count, a red notice is shown instead and nothing is tappable.
                    if (this.apdat_.save_.ints[33] > 0)
                    {
                        int[] cmd = DrawCommand(g, "交換する", 120, y, 2, true, 10, true);
                        GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
                    }
                    else
                    {
                        g.SetColor(200, 0, 0);
                        g.DrawString("土地の権利証がありません", 120f, y, 2);
                    }
                }
                else if (!this.territoryData_.capture_)
                {
                    g.SetColor(200, 0, 0);
                    g.DrawString("まだ攻略出来ません", 120f, y, 2);
                }
                else
                {
                    g.SetColor(30, 30, 30);
                    int[] cmd = DrawCommand(g, "領地に攻め込む", 120, y, 2, true, 10, true);
                    GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
                }
            }
            else if (this.type_ == 21 || this.type_ == 28)
            {
                int[] box = null;
                if (this.type_ == 28)
                {
                    box = base.DrawWindow(g, 218, 186, "人材の登用", 8, 24, 21, MyFormBase.WNDFLAG_BOX, this.page_, this.list1_.Length);
                }
                else
                {
                    box = base.DrawWindow(g, 218, 202, "村人の情報", 8, 24, 21, MyFormBase.WNDFLAG_BOX, this.page_, this.list1_.Length);
                }
                int left = box[MyFormBase.WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(box[MyFormBase.WNDRET_BOX_TOP]);
                // The displayed character is the characters_ entry whose index is stored at
                // list1_[page_]. tabs_[tab_] gives the tab content code (0, 1 or 2) used by every
                // branch below.
                data.Character chara = this.apdat_.characters_[this.list1_[this.page_]];
                int tab = this.tabs_[this.tab_];
                // The scroll indicator is sized from the number of tabs, with one visible at a
                // time; the final argument is passed as 1048576.
                DrawScroll(g, box, this.tabs_.Length, 1, 0, 1048576);
                y = GetBoxHeaderY(box[MyFormBase.WNDRET_BOX_TOP]);
                g.SetColor(0, 0, 0);
                g.DrawString(chara.name_, 100f, y, 2);
                // Level icon and number sit at the right of the header; the number is drawn with
                // anchor 4 at the box's right edge, and the icon 40 px to its left.
                this.apdat_.resCom_.DrawSeb(g, box[MyFormBase.WNDRET_BOX_RIGHT] - 40, y, 23);
                this.apdat_.DrawNumImage(g, 32, (long)chara.level_, box[MyFormBase.WNDRET_BOX_RIGHT], y, 0, 4);
                y = box[MyFormBase.WNDRET_BOX_TOP] + 9 + 4;
                int drawX = left;
                int drawY = y;
                // Codes 0 and 2 share the equipment, status and cursor layout; code 1 is the
                // separate recruitment layout. Any other code draws only the header.
                if (tab == 0 || tab == 2 || tab == 1)
                {
                    if (tab == 0 || tab == 2)
                    {
                        // Right-hand status column starts at x = 125, moved 5 px right when the UI
                        // language is not Japanese to fit wider labels.
                        int statusX = 125;
                        if (!MyFormBase.Jp())
                        {
                            statusX += 5;
                        }
                        drawX = left + 60;
                        drawY = y + 35;
                        game.Human human = this.apdat_.SearchHuman(chara.id_);
                        // The house sprite appears only when the character has a live Human with a
                        // house. The clip keeps the house inside the left area up to x = 100 so it
                        // cannot overlap the status column.
                        if (human != null && human.house_ != null)
                        {
                            g.SetClip(box[MyFormBase.WNDRET_BOX_LEFT] + 3, box[MyFormBase.WNDRET_BOX_TOP] - 2, 100 - (box[MyFormBase.WNDRET_BOX_LEFT] + 3), 240f);
                            this.apdat_.resChip_[0].DrawSeb(g, drawX - 55 - 2, drawY - 28 - 5, human.house_.model_.seb_, 0);
                            g.ClearClip();
                        }
                        drawY -= 5;
                        int equipSeb = this.apdat_.GetEquipSeb(chara, 26);
                        this.apdat_.DrawHuman(g, drawX + 10 - 8, drawY, equipSeb, this.apdat_.GetBodyFrame(chara, 3, this.loopCounter_, false, 0), chara.id_);
                        // A pet, if present, is drawn 8 px left of and 3 px below its owner, using
                        // its own equipment sheet and body frame.
                        data.Character pet = chara.GetPet();
                        if (pet != null)
                        {
                            equipSeb = this.apdat_.GetEquipSeb(pet, 26);
                            this.apdat_.DrawHuman(g, drawX + 10 - 8 - 8, drawY + 3, equipSeb, this.apdat_.GetBodyFrame(pet, 3, this.loopCounter_, false, 0), pet.id_);
                        }
                        // The cursor position starts at int.MaxValue. If no row matches select_ on
                        // tab 0, the cursor sprite drawn after the status columns lands far
                        // outside the visible area.
                        int cursorX = int.MaxValue;
                        int cursorY = int.MaxValue;
                        drawX = box[MyFormBase.WNDRET_BOX_LEFT] + 10;
                        drawY = y + 24;
                        int areaWidth = statusX - drawX - 10;
                        drawY += 13;
                        // Draws equip_.Length + 1 rows. Rows with an index inside EQUIPNAME_OMIT
                        // show an equipment slot; any row past that table, including the final
                        // one, shows the skill. Each row is a ruled box with a short label cell on
                        // the left.
                        for (int i = 0; i < chara.equip_.Length + 1; i++)
                        {
                            int dividerX = drawX + 17;
                            g.SetColor(this.apdat_.COLOR_RULED_LINE);
                            g.DrawRect2(drawX - 1, drawY - 3, areaWidth + 2, 18f);
                            g.DrawLine(dividerX, drawY - 3, dividerX, drawY - 2 + 12 + 6 - 2, 1f);
                            g.SetColor(255, 255, 255);
                            g.FillRect(drawX, drawY - 2, dividerX - drawX, 16f);
                            string label = "技";
                            if (i < data.Character.EQUIPNAME_OMIT.Length)
                            {
                                label = data.Character.EQUIPNAME_OMIT[i];
                            }
                            g.SetColor(60, 100, 200);
                            g.DrawString(LF("10,,+1"), label, drawX + (dividerX - drawX) / 2 + 1, drawY, 2);
                            // Selection highlighting and touch regions exist only on tab 0, so tab
                            // 2 shows the same rows read-only.
                            bool selected = this.select_ == i && tab == 0;
                            if (selected)
                            {
                                g.SetColor(this.apdat_.COLOR_SELECT_BG);
                                // The highlight fills the value cell, from 2 px past the divider
                                // to 1 px inside the row's right border, and is 14 px high inside
                                // the 18 px row box.
                                g.FillRect(dividerX + 1 + 1, drawY - 2 + 1, drawX + areaWidth - (dividerX + 1) - 2, 14f);
                                cursorX = drawX - 10;
                                cursorY = drawY + 6;
                            }
                            if (tab == 0)
                            {
                                // Touch id 3 carries 131072 | i, so the handler can take the row
                                // index from the low bits. The margins enlarge the tappable area
                                // beyond the drawn cell.
                                GameView.AddTouch(g, 3, dividerX + 1 + 1, drawY - 2 + 1, drawX + areaWidth - (dividerX + 1) - 2, 14, 131072 | i, TouchOption.Create().Margin(16, 26, 8, 8));
                            }
                            if (selected)
                            {
                                g.SetColor(this.apdat_.COLOR_SELECT_TEXT);
                            }
                            else
                            {
                                g.SetColor(30, 30, 30);
                            }
                            if (i < data.Character.EQUIPNAME_OMIT.Length)
                            {
                                // An equipment entry of -1 means an empty slot and shows "-". Any
                                // other value is used as an index into itemData_ to get the item
                                // name.
                                g.DrawString(LF("8,,+2"), (chara.equip_[i] == -1) ? "-" : this.apdat_.itemData_[chara.equip_[i]].name_, dividerX + (drawX + areaWidth - dividerX) / 2 + 1, drawY, 2);
                            }
                            else if (chara.skill_ == -1)
                            {
                                g.DrawString(LF("8,,+2"), "-", dividerX + (drawX + areaWidth - dividerX) / 2 + 1, drawY, 2);
                            }
                            else
                            {
                                // A learned skill is shown as its icon, 2 px past the divider,
                                // followed by its name 18 px past the divider.
                                data.SkillData skill = chara.GetSkill();
                                this.apdat_.resCom_.DrawSeb(g, dividerX + 2, drawY - 1, 20, skill.icon_);
                                g.DrawString(LF("8,,+2"), skill.name_, dividerX + 18, drawY);
                            }
                            // Rows advance 17 px while each box is 18 px tall, so neighbouring
                            // boxes share one border line.
                            drawY += 17;
                        }
                        drawX = statusX;
                        drawY = y;
                        areaWidth = box[MyFormBase.WNDRET_BOX_RIGHT] - 10 - drawX;
                        // Offense and defense statuses are listed in OFFDEF_STATUS order. Each
                        // gauge runs from 26 px past the label to 32 px inside the right edge,
                        // leaving room for the right-aligned value at right - 10.
                        for (int j = 0; j < data.Character.OFFDEF_STATUS.Length; j++)
                        {
                            int status = data.Character.OFFDEF_STATUS[j];
                            int labelX = drawX;
                            g.SetColor(60, 100, 200);
                            g.DrawString(LF("10,,+1"), data.Character.STATUSNAME_OMIT[status], labelX, drawY);
                            int gaugeX = labelX + 24 + 2;
                            int gaugeEnd = box[MyFormBase.WNDRET_BOX_RIGHT] - 10 - 18 - 4;
                            // The gauge is scaled against STATUSMAX for that status; the final
                            // argument (1 here, 2 for the main statuses) is passed through to
                            // DrawRankingGauge.
                            this.apdat_.DrawRankingGauge(g, gaugeX, drawY, gaugeEnd - gaugeX, chara.GetStatus(status), data.Character.STATUSMAX[status], 1);
                            g.SetColor(30, 30, 30);
                            // PushFontSize and BackFontSize must stay paired around the value so
                            // that later text keeps the previous font size.
                            this.PushFontSize(g, 10, 1);
                            g.DrawString(LF("10,,+1"), (long)chara.GetStatus(status), box[MyFormBase.WNDRET_BOX_RIGHT] - 10, drawY, 4);
                            this.BackFontSize(g);
                            drawY += 17;
                        }
                        g.SetColor(this.apdat_.COLOR_RULED_LINE);
                        g.DrawLine(drawX, drawY, drawX + areaWidth, drawY, 1f);
                        drawY += 7;
                        // Main status rows are 16 px apart, or 20 px with a 2 px lead-in on tab 0.
                        // Tab 2 keeps the tighter spacing to leave room for the cost row below.
                        int rowStep = 16;
                        if (tab == 0)
                        {
                            rowStep = 20;
                            drawY += 2;
                        }
                        for (int k = 0; k < data.Character.MAIN_STATUS.Length; k++)
                        {
                            int status = data.Character.MAIN_STATUS[k];
                            g.SetColor(60, 100, 200);
                            g.DrawString(LF("10,,+1"), data.Character.STATUSNAME[status], drawX, drawY);
                            int gaugeX = drawX + 24 + 2;
                            int gaugeEnd = box[MyFormBase.WNDRET_BOX_RIGHT] - 10 - 18 - 4;
                            this.apdat_.DrawRankingGauge(g, gaugeX, drawY, gaugeEnd - gaugeX, chara.GetStatus(status), data.Character.STATUSMAX[status], 2);
                            g.SetColor(30, 30, 30);
                            this.PushFontSize(g, 10, 1);
                            g.DrawString(LF("10,,+1"), (long)chara.GetStatus(status), box[MyFormBase.WNDRET_BOX_RIGHT] - 10, drawY, 4);
                            this.BackFontSize(g);
                            drawY += rowStep;
                        }
                        if (tab == 2)
                        {
                            drawY--;
                            g.SetColor(this.apdat_.COLOR_RULED_LINE);
                            g.DrawLine(drawX, drawY, drawX + areaWidth, drawY, 1f);
                            drawY += 5;
                            g.SetColor(60, 100, 200);
                            g.DrawString(LF("10,,+1"), "費用", drawX, drawY);
                            // At maximum level, the training cost shows dashes. Otherwise
                            // GetLevelUpCost is shown, in red when CheckMoney fails.
                            if (chara.CheckMaxLevel())
                            {
                                g.SetColor(30, 30, 30);
                                g.DrawString(LF("10,,+1"), "------", box[MyFormBase.WNDRET_BOX_RIGHT] - 10, drawY, 4);
                            }
                            else
                            {
                                int cost = chara.GetLevelUpCost();
                                g.SetColor(30, 30, 30);
                                if (!this.apdat_.CheckMoney(cost))
                                {
                                    g.SetColor(200, 0, 0);
                                }
                                g.DrawString(LF("10,,+1"), YEN(cost), box[MyFormBase.WNDRET_BOX_RIGHT] - 10, drawY, 4);
                            }
                        }
                        // The cursor is drawn once, after all rows, at the position recorded for
                        // the selected row, or at the off-screen default.
                        this.apdat_.resCom_.DrawSeb(g, cursorX, cursorY, 11);
                        y = GetBoxFooterY(box[MyFormBase.WNDRET_BOX_BOTTOM]);
                        // The footer depends on the tab and the selection. Tab 2 shows the
                        // training command, or a maximum-level note. Otherwise, a select_ below
                        // equip_.Length shows the touch-to-change-equipment hint, and select_
                        // equal to equip_.Length (the skill row) shows the skill's description.
                        if (tab == 2)
                        {
                            if (chara.CheckMaxLevel())
                            {
                                g.SetColor(60, 100, 200);
                                g.DrawString("最大レベルに達しています", 120f, y, 2);
                            }
                            else
                            {
                                g.SetColor(30, 30, 30);
                                // The training command is registered under touch id 2, like the
                                // other primary commands in this method.
                                int[] cmd = DrawCommand(g, "修行する", 120, y, 2, true, 5, true);
                                GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
                            }
                        }
                        else if (this.select_ < chara.equip_.Length)
                        {
                            g.SetColor(60, 100, 200);
                            g.DrawString("タッチで装備を変更します", 120f, y, 2);
                        }
                        else
                        {
                            data.SkillData skill = chara.GetSkill();
                            if (skill == null)
                            {
                                g.SetColor(60, 100, 200);
                                g.DrawString("技能を習得していません", 120f, y, 2);
                            }
                            else
                            {
                                g.SetColor(60, 100, 200);
                                // skill.Check(2) selects the scope label: "部隊" (unit) when the
                                // flag is set, "個人" (individual) otherwise. The description is
                                // drawn centred at x = 144.
                                g.DrawString(LF("10,,+1"), skill.Check(2) ? "部隊" : "個人", box[MyFormBase.WNDRET_BOX_LEFT], y);
                                g.SetColor(30, 30, 30);
                                g.DrawString2(LF("10,-5,+1"), skill.explain_, 144f, y, 2);
                            }
                        }
                    }
                    else if (tab == 1)
                    {
                        drawY = y - 4;
                        // Centres the sprite column between the box content's left edge and x =
                        // 105; for example, left = 18 gives 18 + 87 / 2 = 61.
                        drawX = left + (105 - left) / 2;
                        drawY = y + 15;
                        // Element 4 of the sprite record is used as its width, and half of it is
                        // subtracted so the sprite is centred on drawX.
                        int spriteWidth = this.apdat_.resGame_.seb[24].GetSprite(0, 0)[4];
                        this.apdat_.resGame_.DrawSeb(g, drawX - spriteWidth / 2, drawY, 24, 0);
                        drawY += 55;
                        int equipSeb = this.apdat_.GetEquipSeb(chara, 26);
                        this.apdat_.DrawHuman(g, drawX, drawY, equipSeb, this.apdat_.GetBodyFrame(chara, 0, this.loopCounter_, false, 0), chara.id_);
                        drawX = 115;
                        drawY = y + 15;
                        int areaWidth = box[MyFormBase.WNDRET_BOX_RIGHT] - 10 - drawX;
                        for (int l = 0; l < data.Character.MAIN_STATUS.Length; l++)
                        {
                            int status = data.Character.MAIN_STATUS[l];
                            g.SetColor(60, 100, 200);
                            g.DrawString(LF("10,,+1"), data.Character.STATUSNAME[status], drawX, drawY);
                            int gaugeX = drawX + 24 + 2;
                            int gaugeEnd = box[MyFormBase.WNDRET_BOX_RIGHT] - 10 - 18 - 4;
                            this.apdat_.DrawRankingGauge(g, gaugeX, drawY, gaugeEnd - gaugeX, chara.GetStatus(status), data.Character.STATUSMAX[status], 2);
                            g.SetColor(30, 30, 30);
                            g.DrawString(LF("10,,+1"), (long)chara.GetStatus(status), box[MyFormBase.WNDRET_BOX_RIGHT] - 10, drawY, 4);
                            drawY += 17;
                        }
                        drawX = 110;
                        drawY = box[MyFormBase.WNDRET_BOX_BOTTOM] - 24;
                        g.SetColor(60, 100, 200);
                        g.DrawString(LF("10,,+1"), "交渉費用", drawX, drawY, 4);
                        g.SetColor(30, 30, 30);
                        // The negotiation cost from GetCost turns red when it cannot be afforded.
                        // The recruit command below is drawn and registered whether or not the
                        // player can pay.
                        if (!this.apdat_.CheckMoney(chara.GetCost()))
                        {
                            g.SetColor(200, 0, 0);
                        }
                        g.DrawString(LF("10,,+1"), YEN((long)chara.GetCost()), drawX + 56, drawY, 4);
                        y = GetBoxFooterY(box[MyFormBase.WNDRET_BOX_BOTTOM]);
                        g.SetColor(30, 30, 30);
                        int[] cmd = DrawCommand(g, "登用する", 120, y, 2, true, 10, true);
                        GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
                    }
                }
            }
            else if (this.type_ == 22 || this.type_ == SubForm.TYPE_TAKECHARA)
            {
                string title = string.Empty;
                if (this.type_ == 22)
                {
                    title = "村人の一覧";
                }
                else if (this.type_ == SubForm.TYPE_TAKECHARA)
                {
                    title = "コピーする村人を選択";
                }
                // Here the pager counts tabs_ rather than list entries, and 23 << 16 is passed
                // through as DrawWindow's extra argument.
                int[] box = base.DrawWindow(g, 222, 186, title, 10, 24, 21, MyFormBase.WNDFLAG_BOX, this.page_, this.tabs_.Length, 23 << 16);
                int left = box[MyFormBase.WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(box[MyFormBase.WNDRET_BOX_TOP]);
                // DrawCharaList draws seven rows of list1_ in the column style given by the
                // current tab code.
                DrawCharaList(g, box, this.tabs_[this.page_], this.list1_, 7);
                y = GetBoxFooterY(box[MyFormBase.WNDRET_BOX_BOTTOM]);
                data.Character chara = null;
                // An empty list1_ leaves chara null, and the footer then falls through to the
                // plain hint. Otherwise select_ must be a valid index into list1_.
                if (this.list1_.Length > 0)
                {
                    chara = this.apdat_.characters_[this.list1_[this.select_]];
                }
                // Tab code 3 shows the selected character's skill scope and description, but only
                // when a skill is learned (skill_ not -1).
                if (this.tabs_[this.page_] == 3 && chara != null && chara.skill_ != -1)
                {
                    data.SkillData skill = chara.GetSkill();
                    g.SetColor(60, 100, 200);
                    g.DrawString(LF("10,,+1"), skill.Check(2) ? "部隊" : "個人", box[MyFormBase.WNDRET_BOX_LEFT], y);
                    g.SetColor(30, 30, 30);
                    g.DrawString2(LF("10,-5,+1"), skill.explain_, 144f, y, 2);
                }
                else if (this.tabs_[this.page_] == 8 && chara != null)
                {
                    g.SetColor(30, 30, 30);
                    // The LF overload given the name and 72 is used for the name text, which is
                    // centred in the left part of the footer.
                    g.DrawString(LF("10,,+1", g, chara.name_, 72), chara.name_, box[MyFormBase.WNDRET_BOX_LEFT] + 5 + (105 - (box[MyFormBase.WNDRET_BOX_LEFT] + 5)) / 2, y, 2);
                    // Splits the footer area from x = 110 to the right edge into two halves,
                    // showing status 1 in the first and status 2 in the second.
                    for (int m = 0; m < 2; m++)
                    {
                        int[] area = this.apdat_.GetEvenlyDivisionArea(110, (int)(box[MyFormBase.WNDRET_BOX_RIGHT] - 5), 10, m, 2);
                        int status = 1;
                        if (m == 1)
                        {
                            status = 2;
                        }
                        g.SetColor(60, 100, 200);
                        g.DrawString(LF("10,,+1"), data.Character.STATUSNAME[status], area[0], y);
                        int sprNo = 37;
                        // The larger of the two statuses gets sprite 34 and the other gets 37; a
                        // tie gives both 34. For example, status 1 = 50 and status 2 = 30 draws 50
                        // with 34 and 30 with 37.
                        if ((m == 0 && chara.GetStatus(1) >= chara.GetStatus(2)) || (m == 1 && chara.GetStatus(1) <= chara.GetStatus(2)))
                        {
                            sprNo = 34;
                        }
                        this.apdat_.DrawNumImage(g, sprNo, (long)chara.GetStatus(status), area[1], y + 1, 0, 4);
                    }
                }
                else
                {
                    g.SetColor(60, 100, 200);
                    if (this.type_ == 22)
                    {
                        g.DrawString("タッチで詳細を見ます", 120f, y, 2);
                    }
                    else if (this.type_ == SubForm.TYPE_TAKECHARA)
                    {
                        g.DrawString("タッチでコピーします", 120f, y, 2);
                    }
                }
            }
            else if (this.type_ == 31)
            {
                int[] box = base.DrawWindow(g, 222, 186, "合戦部隊の編成", 10, 24, 21, MyFormBase.WNDFLAG_BOX, this.page_, this.tabs_.Length);
                int x = box[MyFormBase.WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(box[MyFormBase.WNDRET_BOX_TOP]);
                int tab = this.tabs_[this.page_];
                // selectList_ is passed so the list can mark chosen rows, and it must have the
                // same length as list1_, because both are indexed by n below.
                DrawCharaList(g, box, tab, this.list1_, 6, this.selectList_);
                int battleForceMax = this.apdat_.GetBattleForceMax(this.lordData_);
                x = box[MyFormBase.WNDRET_BOX_LEFT] + 5;
                y = box[MyFormBase.WNDRET_BOX_BOTTOM] - 19;
                int cost = 0;
                int count = 0;
                FastVector members = new FastVector();
                // Collects the chosen character ids into members and adds each one's march cost
                // for lordData_, counting how many are selected.
                for (int n = 0; n < this.selectList_.Length; n++)
                {
                    if (this.selectList_[n])
                    {
                        members.AddElement(new JInteger(this.list1_[n]));
                        if (this.type_ == 31)
                        {
                            cost += this.apdat_.characters_[this.list1_[n]].GetMarchCost(this.lordData_);
                        }
                        else
                        {
                            cost += this.apdat_.characters_[this.list1_[n]].GetCost();
                        }
                        count++;
                    }
                }
                g.SetColor(this.apdat_.COLOR_RULED_LINE);
                g.DrawLine(box[MyFormBase.WNDRET_BOX_LEFT] + 2, y, box[MyFormBase.WNDRET_BOX_RIGHT] - 3, y, 1f);
                y += 3;
                g.SetColor(60, 100, 200);
                g.DrawString(LF("10,,+1"), "計", x + 1, y, 17);
                g.SetColor(this.apdat_.COLOR_RULED_LINE);
                g.DrawLine(x + 14 + (MyFormBase.Jp() ? 0 : 18), y - 3, x + 14 + (MyFormBase.Jp() ? 0 : 18), y - 4 + 18, 1f);
                g.DrawLine(x + 90, y - 3, x + 90, y - 4 + 18, 1f);
                int countOffset = 0;
                int maxOffset = 0;
                // Languages other than Japanese and en-US move the count 10 px left and the
                // maximum 2 px right, to fit longer text around the dividers.
                if (!MyFormBase.Jp() && Language.GetLanguageCode() != "en-US")
                {
                    countOffset = -10;
                    maxOffset = 2;
                }
                g.SetColor(30, 30, 30);
                // The member count turns red when more characters are selected than
                // GetBattleForceMax allows.
                if (count > battleForceMax)
                {
                    g.SetColor(200, 0, 0);
                }
                this.PushFontSize(g, 10, 1);
                g.DrawString(LF("10,,+1"), (long)count, x + 85 - 3 - 42 + (MyFormBase.Jp() ? 0 : 20) + countOffset, y + (MyFormBase.Jp() ? 0 : 1), 4);
                this.BackFontSize(g);
                g.SetColor(30, 30, 30);
                g.DrawString(LF("10,,+1"), LT("", (long)battleForceMax), x + 85 - 3 + maxOffset, y, 4);
                // The lord's own march cost is added after the per-member sum, so the displayed
                // total, and the affordability check that colours it, include it.
                cost += this.lordData_.GetMarchCost();
                g.SetColor(30, 30, 30);
                if (!this.apdat_.CheckMoney(cost))
                {
                    g.SetColor(200, 0, 0);
                }
                g.DrawString(LF("10,,+1"), YEN(cost), box[MyFormBase.WNDRET_BOX_RIGHT] - 10, y, 4);
                y = GetBoxFooterY(box[MyFormBase.WNDRET_BOX_BOTTOM]);
                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("参加する人を選択してください", 120f, y, 2);
            }
            else if (this.type_ == 23 || this.type_ == 24 || this.type_ == 25 || this.type_ == 26)
            {
                // Returns before frame_ is advanced, so the animation pauses at its current frame
                // while another form is on top.
                if (!this.apdat_.IsTopForm(this))
                {
                    return;
                }
                string title = string.Empty;
                if (this.type_ == 23)
                {
                    if (this.arg1_ == 1)
                    {
                        title = "施設の取得";
                    }
                    else
                    {
                        title = "新しい施設";
                    }
                }
                else if (this.type_ == 24)
                {
                    title = "新しい村人";
                }
                else if (this.type_ == 25)
                {
                    title = "新しい商品";
                }
                else if (this.type_ == 26)
                {
                    title = "新しい装備";
                }
                this.apdat_.DrawWindow(g, 200, 170, 0, title);
                this.apdat_.DrawBox(g, 26, 54, 212, 199);
                int eventId = this.eventIds_[this.page_];
                int top = 56;
                int y = top + 80;
                // The looping side sprites hold their first frame until loopCounter_ passes 5,
                // because the value is clamped at 0.
                int animFrame = main.AppData.ClampMin(this.loopCounter_ - 5, 0);
                this.resEvents_[eventId].seb[0].DrawFrame(g, 29f, top + 2, this.resEvents_[eventId].img, 0, -1);
                this.resEvents_[eventId].DrawSeb(g, 40f, y, 1, animFrame % this.resEvents_[eventId].seb[1].GetMaxFrame());
                this.resEvents_[eventId].DrawSeb(g, 195f, y, 2, animFrame % this.resEvents_[eventId].seb[2].GetMaxFrame());
                int slideX = 158;
                int slideWidth = 0;
                // Timeline driven by frame_: nothing is drawn before frame 2; from frames 2 to 11
                // a closed sprite eases down from 4 px above its resting y; from frame 12 the
                // panel opens leftward by slideWidth.
                if (this.frame_ >= 12)
                {
                    slideWidth = Graph.Easing(-20, 80, 8, this.frame_ - 12, 0) + 8;
                }
                y = top + 40;
                if (this.frame_ < 12)
                {
                    if (this.frame_ >= 2)
                    {
                        this.resEvents_[eventId].DrawSeb(g, slideX, (float)Graph.Easing(y - 4, y, 2, this.frame_ - 2, 0), 3, 0);
                    }
                }
                else
                {
                    // The open span is filled with 8 px tiles from -1 up to openWidth, clipped to
                    // that span, and the right and left end pieces are drawn over it.
                    int openWidth = slideWidth - 8;
                    if (openWidth > 0)
                    {
                        g.SetClip(slideX - openWidth - 1, 0f, openWidth + 2, 240f);
                        for (int offset = -1; offset < openWidth + 1; offset += 8)
                        {
                            this.resEvents_[eventId].DrawSeb(g, slideX - openWidth + offset, y, 3, 3);
                        }
                        g.ClearClip();
                    }
                    this.resEvents_[eventId].DrawSeb(g, slideX, y, 3, 2);
                    this.resEvents_[eventId].DrawSeb(g, slideX - openWidth, y, 3, 1);
                }
                // frame_ advances once per draw call, so every timing threshold below counts drawn
                // frames, not elapsed time.
                this.frame_++;
                // The message is revealed 3 px per frame after frame 10 and stops at 49 px. For
                // example, frame_ = 20 gives 30 px, and frame_ = 27 gives 51, which is capped to
                // 49.
                int textHeight = main.AppData.ClampMin(this.frame_ - 10, 0) * 3;
                if (textHeight >= 49)
                {
                    textHeight = 49;
                }
                if (this.type_ == 23)
                {
                    // The chip resource is chosen by seb_ / 1000; for example, a seb_ of 2005
                    // selects resChip_[2].
                    ResourceManager resourceManager = this.apdat_.resChip_[this.chipModel_.seb_ / 1000];
                    g.SetClip(slideX - slideWidth + 1, top + 42 - 32, 240f, 64f);
                    int chipFrame = main.AppData.ClampMin(this.chipModel_.frame_, 0);
                    int chipX = 85;
                    y = top + 70 - 29;
                    int widthNum = this.chipModel_.GetWidthNum(chipFrame);
                    int heightNum = this.chipModel_.GetHeightNum(chipFrame);
                    // Lower and shift the model by its footprint: 9 cells moves it down 29 px and
                    // 6 to 8 cells down 15 px; a taller model moves 15 px left and a wider one 15
                    // px right. For example, 2 wide by 3 tall gives y + 15 and chipX = 70.
                    if (widthNum * heightNum == 9)
                    {
                        y += 29;
                    }
                    else if (widthNum * heightNum >= 6)
                    {
                        y += 15;
                    }
                    if (widthNum != heightNum)
                    {
                        if (widthNum < heightNum)
                        {
                            chipX -= 15;
                        }
                        else
                        {
                            chipX += 15;
                        }
                    }
                    this.apdat_.DrawChipModel(g, this.chipModel_, chipX, y, false, chipFrame, true);
                    g.ClearClip();
                }
                else if (this.type_ == 24)
                {
                    g.SetClip(slideX - slideWidth, top + 42 - 32, 240f, 64f);
                    // The new villager is drawn at a fixed spot with a speech balloon 35 px above,
                    // inside the same clip that reveals the panel.
                    this.apdat_.DrawHuman(g, 115, y + 30, 4, this.apdat_.GetBodyFrame(4, this.loopCounter_), this.chara_.id_);
                    this.apdat_.DrawFukidashi(g, 115, y + 30 - 35, 6, 0);
                    g.ClearClip();
                }
                else if (this.type_ == 25)
                {
                    g.SetClip(slideX - slideWidth, top + 42 - 32, 240f, 64f);
                    // The new product is shown against its first sale facility's chip model, drawn
                    // in render mode 1, which is reset straight afterwards so later drawing is not
                    // affected.
                    data.ChipModel chipModel = this.apdat_.chipModels_[this.itemData_.saleFacility_[0]];
                    g.SetRenderMode(1, 100, 155);
                    this.apdat_.DrawChipModel(g, chipModel, 70, y + 10, false, main.AppData.ClampMin(chipModel.frame_, 0), true);
                    g.SetRenderMode();
                    // The item icon eases up 30 px from frame 20. From frame 27, sprite 69 plays
                    // once above it, stopping after its last frame, because frames past
                    // GetMaxFrame are skipped.
                    int iconY = Graph.Easing(y + 15, y - 15, 8, this.frame_ - 20, 80);
                    this.apdat_.resCom_.DrawSebAnchor(g, 115f, iconY, 20, this.itemData_.GetIcon(), 2);
                    g.ClearClip();
                    if (this.frame_ >= 27)
                    {
                        int sprFrame = this.frame_ - 27;
                        if (sprFrame < this.apdat_.resCom_.seb[69].GetMaxFrame())
                        {
                            this.apdat_.resCom_.DrawSeb(g, 115f, iconY + 7, 69, sprFrame);
                        }
                    }
                }
                else if (this.type_ == 26)
                {
                    g.SetClip(slideX - slideWidth, top + 42 - 32, 240f, 64f);
                    // The equipment announcement reuses the resident sprite of characters_[4],
                    // passing frame_ as its frame argument.
                    this.apdat_.DrawResident(g, 95, y + 30, 2, this.frame_, this.apdat_.characters_[4].talk_);
                    int iconY = Graph.Easing(y + 15, y - 15, 8, this.frame_ - 20, 80);
                    this.apdat_.resCom_.DrawSebAnchor(g, 115f, iconY, 20, this.itemData_.GetIcon(), 2);
                    g.ClearClip();
                    if (this.frame_ >= 27)
                    {
                        int sprFrame = this.frame_ - 27;
                        if (sprFrame < this.apdat_.resCom_.seb[69].GetMaxFrame())
                        {
                            this.apdat_.resCom_.DrawSeb(g, 115f, iconY + 7, 69, sprFrame);
                        }
                    }
                }
                // The clip height is textHeight, so the message appears top-down as textHeight
                // grows.
                g.SetClip(28f, top + 90, 182f, textHeight);
                string message = null;
                if (this.type_ == 23)
                {
                    if (this.arg1_ == 1)
                    {
                        message = LT("<co=3c64c8><0></co>が<br>増えました!!", this.chipModel_.name_);
                    }
                    else
                    {
                        // "新たに" ("newly") is prefixed only when the chip model's Check(128) flag
                        // is not set.
                        message = LT(((!this.chipModel_.Check(128)) ? "新たに" : string.Empty) + "<co=3c64c8><0></co>が<br>建築可能になりました!!", this.chipModel_.name_);
                    }
                }
                else if (this.type_ == 24)
                {
                    message = LT("<co=3c64c8><0></co>さんが<br>里の仲間になりました!!", this.chara_.name_);
                }
                else if (this.type_ == 25)
                {
                    message = LT("<co=3c64c8><0></co>が<br>販売可能になりました!!", this.itemData_.name_);
                }
                else if (this.type_ == 26)
                {
                    // The slot name and item name are joined with a tab into one argument to fill
                    // the <0> and <1> placeholders, as the war progress text later does.
                    message = LT("<0> <co=3c64c8><1></co> が<br>購入可能になりました!!", data.Character.EQUIPNAME_LONG2[this.itemData_.GetEquipPosition()] + "\t" + this.itemData_.name_);
                }
                TextLayout.Draw(g, message, 28f, top + 90, 182f, 44f, Graphics.GetColorOfRGB(37, 35, 54), 4, 34);
                g.ClearClip();
                // The extra sprite appears from frame 27 onward, the same point at which the icon
                // effect starts.
                if (this.frame_ >= 27)
                {
                    this.apdat_.resCom_.seb[48].Draw(g, 203f, top + 145, this.apdat_.resCom_.img, -1);
                }
                GameView.AddTouch(2);
            }
            else if (this.type_ == 27)
            {
                int[] box = base.DrawWindow(g, 218, 186, "勢力情報", 8, 24, 21, MyFormBase.WNDFLAG_BOX, this.page_, this.list1_.Length);
                int left = box[MyFormBase.WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(box[MyFormBase.WNDRET_BOX_TOP]);
                data.LordData lordData = this.apdat_.lordData_[this.list1_[this.page_]];
                // A faction other than the player's general (lordGeneral_) that has state_ 2
                // counts as conquered: its previews show only the field, with no troops, labels or
                // darkening.
                bool conquered = lordData != this.apdat_.lordGeneral_ && lordData.state_ == 2;
                y = GetBoxHeaderY(box[MyFormBase.WNDRET_BOX_TOP]);
                if (lordData.kamon_ != -1)
                {
                    this.apdat_.resCom_.DrawSeb(g, box[MyFormBase.WNDRET_BOX_LEFT], y - 5, 22, lordData.kamon_);
                }
                g.SetColor(30, 30, 30);
                g.DrawString(lordData.fname_, 120f, y, 2);
                y = box[MyFormBase.WNDRET_BOX_TOP] + 8;
                int fieldY = box[MyFormBase.WNDRET_BOX_TOP] + 7;
                int fieldHeight = 55;
                // Each soldier type gets a quarter of the width. The stage background and that
                // type's fighters are inserted into object list 0, depth-sorted, drawn clipped to
                // the cell, and then framed.
                for (int soldierType = 0; soldierType < 4; soldierType++)
                {
                    int[] area = this.apdat_.GetEvenlyDivisionArea((int)(box[MyFormBase.WNDRET_BOX_LEFT] + 5), (int)(box[MyFormBase.WNDRET_BOX_RIGHT] - 5), 1, soldierType, 4);
                    int soldierPowerMax = lordData.GetSoldierPowerMax(soldierType);
                    int outX = area[0];
                    int fieldWidth = area[1] - area[0];
                    // The stage is drawn at angle 60 when CheckCorpsBattle is true and 40
                    // otherwise.
                    int rotAngle = 60;
                    if (!lordData.CheckCorpsBattle())
                    {
                        rotAngle = 40;
                    }
                    MakeZStageObject(this.apdat_.stageData_[lordData.field_], outX, fieldY, fieldWidth, fieldHeight, rotAngle, 0);
                    if (soldierPowerMax > 0 && !conquered && this.apdat_.viewFighters_.elementData[soldierType] != null)
                    {
                        battle.Fighter fighter = (battle.Fighter)this.apdat_.viewFighters_.elementData[soldierType];
                        // For lord types 1 and 5, the view fighter's flag is overwritten with this
                        // lord's flagNo_ before its paint info is rebuilt.
                        if (lordData.type_ == 1 || lordData.type_ == 5)
                        {
                            fighter.flagNo_ = lordData.flagNo_;
                        }
                        fighter.UpdatePaintInfo(outX + fieldWidth / 3, fieldY + fieldHeight - 2);
                        for (int paintIndex = 0; paintIndex < fighter.paintNum_; paintIndex++)
                        {
                            int[] info = fighter.paintInfo_[paintIndex];
                            // Paint entries with id -1 get 2000 + soldierType. This writes into
                            // the fighter's own paintInfo_ array, so the id stays after this
                            // frame.
                            if (info[1] == -1)
                            {
                                info[1] = 2000 + soldierType;
                            }
                            this.apdat_.InsertGameObject(0, info[0], info[1], info[2], info[3], info[4], info[5], info[6], 0, info[8]);
                        }
                    }
                    this.apdat_.Zsort(0);
                    g.SetClip(outX, fieldY, fieldWidth, fieldHeight);
                    this.apdat_.DrawZSortObjects(g, 0);
                    g.ClearClip();
                    g.SetColor(30, 30, 30);
                    g.DrawRect2(outX, fieldY, fieldWidth, fieldHeight);
                    if (conquered)
                    {
                        continue;
                    }
                    // A soldier type with no power is darkened with a translucent fill instead of
                    // being labelled.
                    if (soldierPowerMax == 0)
                    {
                        g.SetColor(0, 0, 0);
                        g.SetRenderMode(1, 28, 128);
                        g.FillRect(outX + 1, fieldY + 1, fieldWidth - 2, fieldHeight - 2);
                        g.SetRenderMode();
                    }
                    else
                    {
                        g.SetColor(255, 255, 255);
                        g.DrawStringBold(LF("10,,+1"), data.LordData.SOLDIERTYPENAMES_LONG[soldierType], outX + fieldWidth / 2, fieldY + 3, Graphics.GetColorOfRGB(30, 30, 30), 2);
                        this.apdat_.DrawForceNum(g, (long)lordData.GetSoldierPowerMax(soldierType), outX + fieldWidth - 2, fieldY + fieldHeight - 2, 68);
                    }
                }
                y = fieldY + fieldHeight + 8;
                if (lordData == this.apdat_.lordGeneral_)
                {
                    g.SetColor(60, 100, 200);
                    g.DrawString(LF("10,,+1"), "領国", box[MyFormBase.WNDRET_BOX_LEFT] + 10, y);
                    g.SetColor(30, 30, 30);
                    g.DrawString(LF("10,,+1"), LT("<0>ヶ国", (long)this.apdat_.GetConquestTotal()), 95f, y, 4);
                    string state = LT("状態");
                    g.SetColor(60, 100, 200);
                    g.DrawString(LF("10,,+1"), state, 105f, y);
                    // The state value starts 3 px after the measured width of the localised "状態"
                    // label, so it follows the label in any language.
                    int stateX = 105 + g.GetFont((Font)null).StringWidth(LF("10,,+1"), state) + 3;
                    state = "待機中";
                    g.SetColor(30, 30, 30);
                    // warLord_ of -1 means no campaign is running and shows "待機中" (standing by);
                    // otherwise the target lord's name fills the campaign text.
                    if (this.apdat_.warLord_ != -1)
                    {
                        state = LT("<0>征伐", this.apdat_.lordData_[this.apdat_.warLord_].name_);
                    }
                    TextLayout.Draw(LF("10,,+1"), g, state, stateX, y, box[MyFormBase.WNDRET_BOX_RIGHT] - 10 - stateX, 12f, g.GetColor(), 0, 36);
                    y = box[MyFormBase.WNDRET_BOX_BOTTOM] - 35;
                    data.Character advisor = this.apdat_.characters_[0];
                    this.apdat_.DrawResident(g, box[MyFormBase.WNDRET_BOX_LEFT] + 15, y + 16 + 12, 2, this.loopCounter_, advisor.id_);
                    TextLayout.Draw(LF("10,,+1"), g, LT("幕府軍の部隊内容です<br>里から <co=30,30,30><0>名</co> 参加可能です", (long)this.apdat_.GetBattleForceMax(lordData)), box[MyFormBase.WNDRET_BOX_LEFT] + 35, y, box[MyFormBase.WNDRET_BOX_RIGHT] - 5 - (box[MyFormBase.WNDRET_BOX_LEFT] + 35), 28f, Graphics.GetColorOfRGB(60, 100, 200), 4, 0);
                }
                else if (lordData.type_ == 2)
                {
                    y = box[MyFormBase.WNDRET_BOX_BOTTOM] - 35;
                    data.Character advisor = this.apdat_.characters_[0];
                    this.apdat_.DrawResident(g, box[MyFormBase.WNDRET_BOX_LEFT] + 15, y + 16 + 12, 2, this.loopCounter_, advisor.id_);
                    TextLayout.Draw(LF("10,,+1"), g, LT("道が狭いので幕府は不参加<br>里から <co=30,30,30><0>名</co> 参加可能です", (long)this.apdat_.GetBattleForceMax(lordData)), box[MyFormBase.WNDRET_BOX_LEFT] + 35, y, box[MyFormBase.WNDRET_BOX_RIGHT] - 5 - (box[MyFormBase.WNDRET_BOX_LEFT] + 35), 28f, Graphics.GetColorOfRGB(60, 100, 200), 4, 0);
                }
                else if (lordData.type_ == 4)
                {
                    int bottomY = box[MyFormBase.WNDRET_BOX_BOTTOM] - 35;
                    data.Character advisor = this.apdat_.characters_[0];
                    this.apdat_.DrawResident(g, box[MyFormBase.WNDRET_BOX_LEFT] + 15, bottomY + 16 + 12 + 3, 1, 1, advisor.id_);
                    TextLayout.Draw(LF("10,,+1"), g, "道が狭いので幕府は不参加", box[MyFormBase.WNDRET_BOX_LEFT] + 35, bottomY + 16, box[MyFormBase.WNDRET_BOX_RIGHT] - 5 - (box[MyFormBase.WNDRET_BOX_LEFT] + 35), 12f, Graphics.GetColorOfRGB(60, 100, 200), 4, 0);
                }
                else if (lordData.type_ == 3)
                {
                    this.apdat_.resCom_.DrawSeb(g, box[MyFormBase.WNDRET_BOX_LEFT] + 10 + 7, y - 1, 23, 0);
                    this.apdat_.DrawNumImage(g, 32, (long)this.apdat_.save_.ints[40], box[MyFormBase.WNDRET_BOX_LEFT] + 70, y - 1, 0, 4);
                    g.SetColor(60, 100, 200);
                    g.DrawString("報酬", 125f, y);
                    g.SetColor(30, 30, 30);
                    g.DrawString(YEN((long)this.apdat_.GetImperialBonus()), box[MyFormBase.WNDRET_BOX_RIGHT] - 10, y, 4);
                    y = box[MyFormBase.WNDRET_BOX_BOTTOM] - 35;
                    data.Character advisor = this.apdat_.characters_[0];
                    this.apdat_.DrawResident(g, box[MyFormBase.WNDRET_BOX_LEFT] + 15, y + 16 + 12, 2, this.loopCounter_, advisor.id_);
                    TextLayout.Draw(LF("10,,+1"), g, LT("国王と模擬戦を行います<br>里から <co=30,30,30><0>名</co> 参加可能です", (long)this.apdat_.GetBattleForceMax(lordData)), box[MyFormBase.WNDRET_BOX_LEFT] + 35, y, box[MyFormBase.WNDRET_BOX_RIGHT] - 5 - (box[MyFormBase.WNDRET_BOX_LEFT] + 35), 28f, Graphics.GetColorOfRGB(60, 100, 200), 4, 0);
                }
                else if (lordData.type_ == 5)
                {
                    data.Character advisor = this.apdat_.characters_[0];
                    this.apdat_.DrawResident(g, box[MyFormBase.WNDRET_BOX_LEFT] + 15, y + 16 + 16 + 12, 2, this.loopCounter_, advisor.id_);
                    TextLayout.Draw(LF("10,,+1"), g, "天下分け目の最終決戦です!!<br>徳川の野望を打ち砕き、<br>真の平和を実現させましょう!!", box[MyFormBase.WNDRET_BOX_LEFT] + 35, y, box[MyFormBase.WNDRET_BOX_RIGHT] - 5 - (box[MyFormBase.WNDRET_BOX_LEFT] + 35), 44f, Graphics.GetColorOfRGB(60, 100, 200), 4, 0);
                }
                // Reward rows are shown for non-general type 1 lords (3 rows) and for type 4 lords
                // (2 rows).
                if ((lordData != this.apdat_.lordGeneral_ && lordData.type_ == 1) || lordData.type_ == 4)
                {
                    int listTop = y;
                    int rowHeight = 18;
                    int rowCount = 3;
                    int nameX = box[MyFormBase.WNDRET_BOX_LEFT] + 10 + 24 + 9 + ((!MyFormBase.Jp()) ? 14 : 0);
                    if (lordData.type_ == 4)
                    {
                        rowCount = 2;
                    }
                    int rowY = listTop - 4;
                    // Rows step rowHeight - 1 = 17 px, so each row's box shares its border with
                    // the next one.
                    for (int row = 0; row < rowCount; row++, rowY += rowHeight - 1)
                    {
                        int rightX = box[MyFormBase.WNDRET_BOX_RIGHT] - 10 - 1;
                        data.ItemData itemData = null;
                        // itemData stays null when the row is past winItems_ or its item id is -1.
                        // Rows past the array still get empty boxes, then are skipped.
                        if (row < lordData.winItems_.Length && lordData.winItems_[row][0] != -1)
                        {
                            itemData = this.apdat_.itemData_[lordData.winItems_[row][0]];
                        }
                        g.SetColor(this.apdat_.COLOR_RULED_LINE);
                        g.DrawRect(box[MyFormBase.WNDRET_BOX_LEFT] + 10, rowY, 33 + ((!MyFormBase.Jp()) ? 14 : 0), rowHeight - 1);
                        g.SetColor(this.apdat_.COLOR_RULED_LINE);
                        g.DrawRect(nameX, rowY, rightX - nameX, rowHeight - 1);
                        if (row >= lordData.winItems_.Length)
                        {
                            continue;
                        }
                        string label = string.Empty;
                        // The row label is "お店" (shop) only for an item with Check(8); otherwise,
                        // including money rows, it is "財宝" (treasure).
                        if (itemData == null || !itemData.Check(8))
                        {
                            label = "財宝";
                        }
                        else
                        {
                            label = "お店";
                        }
                        g.SetColor(60, 100, 200);
                        g.DrawString(LF("10,,+1"), label, box[MyFormBase.WNDRET_BOX_LEFT] + 10 + 5 + 12 + ((!MyFormBase.Jp()) ? 14 : 0) / 2, rowY + 3, 2);
                        if (itemData != null)
                        {
                            this.apdat_.resCom_.DrawSeb(g, nameX + 2, rowY + 3 - 1, 20, itemData.icon_);
                            g.SetColor(30, 30, 30);
                            g.DrawString(LF("10,,+1"), itemData.name_, nameX + 2 + 20, rowY + 3);
                        }
                        else
                        {
                            // A money reward (item id -1) is drawn as icon 300 with the yen amount
                            // taken from winItems_[row][1].
                            this.apdat_.resCom_.DrawSeb(g, nameX + 2, rowY + 3 - 1, 20, 300);
                            g.SetColor(30, 30, 30);
                            g.DrawString(LF("10,,+1"), YEN(lordData.winItems_[row][1]), nameX + 2 + 20, rowY + 3);
                        }
                    }
                }
                y = GetBoxFooterY(box[MyFormBase.WNDRET_BOX_BOTTOM]);
                // Footer checks run in priority order: id 0 first, then types 2, 4 and 3, then the
                // war state. The first match decides which command or status is shown.
                if (lordData.id_ == 0)
                {
                    g.SetColor(30, 30, 30);
                    int[] cmd = DrawCommand(g, "兵力を増強する", 120, y, 2, true, 10, true);
                    GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
                }
                else if (lordData.type_ == 2)
                {
                    g.SetColor(30, 30, 30);
                    int[] cmd = DrawCommand(g, "退治する", 120, y, 2, true, 10, true);
                    GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
                }
                else if (lordData.type_ == 4)
                {
                    g.SetColor(30, 30, 30);
                    int[] cmd = DrawCommand(g, "鎮圧する", 120, y, 2, true, 10, true);
                    GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
                }
                else if (lordData.type_ == 3)
                {
                    // The training command is offered only when save_.ints[53] is 0 or less;
                    // otherwise the value is treated as remaining preparation time.
                    if (this.apdat_.save_.ints[53] <= 0)
                    {
                        g.SetColor(30, 30, 30);
                        int[] cmd = DrawCommand(g, "鍛錬する", 120, y, 2, true, 10, true);
                        GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
                    }
                    else
                    {
                        // Percent done = (172800 - remaining) × 100 / 172800 in integer maths. For
                        // example, 86400 remaining gives 50%; the largest product, 17,280,000,
                        // fits in an int.
                        int prepareTime = 2880 * 60;
                        g.SetColor(30, 30, 30);
                        TextLayout.Draw(g, LT("演習場の準備 <co=60,100,200><0>%</co> 完了", (long)((prepareTime - this.apdat_.save_.ints[53]) * 100 / prepareTime)), box[MyFormBase.WNDRET_LEFT] + 5, y, box[MyFormBase.WNDRET_WIDTH] - 10, 12f, g.GetColor(), 0, 34);
                    }
                }
                else if (this.apdat_.warLord_ == -1)
                {
                    // With no campaign running, state_ 1 offers the campaign command (the final
                    // battle wording for type 5), state_ 2 shows a conquered notice, and any other
                    // state leaves the footer empty.
                    if (lordData.state_ == 1)
                    {
                        g.SetColor(30, 30, 30);
                        if (lordData.type_ == 5)
                        {
                            int[] cmd = DrawCommand(g, "徳川家と決戦を行う", 120, y, 2, true, 10, true);
                            GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
                        }
                        else
                        {
                            int[] cmd = DrawCommand(g, "攻略を進言する", 120, y, 2, true, 10, true);
                            GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3]);
                        }
                    }
                    else if (lordData.state_ == 2)
                    {
                        g.SetColor(60, 100, 200);
                        TextLayout.Draw(g, "この勢力は攻略済みです", box[MyFormBase.WNDRET_LEFT] + 5, y, box[MyFormBase.WNDRET_WIDTH] - 10, 12f, g.GetColor(), 0, 34);
                    }
                }
                else
                {
                    g.SetColor(30, 30, 30);
                    // Progress is 100% when warMarchTimeMax_ is -1; otherwise it is warMarchTime_
                    // × 100 / warMarchTimeMax_ with integer truncation, and a maximum of 0 would
                    // throw DivideByZeroException.
                    int progress = 100;
                    if (this.apdat_.warMarchTimeMax_ != -1)
                    {
                        progress = this.apdat_.warMarchTime_ * 100 / this.apdat_.warMarchTimeMax_;
                    }
                    TextLayout.Draw(g, LT("<0>領へ <co=60,100,200><1>%</co> 進軍中", this.apdat_.lordData_[this.apdat_.warLord_].name_ + "\t" + progress), box[MyFormBase.WNDRET_LEFT] + 5, y, box[MyFormBase.WNDRET_WIDTH] - 10, 12f, g.GetColor(), 0, 34);
                }
            }
            else if (this.type_ == 29)
            {
                int[] box = base.DrawWindow(g, 218, 186, "かぼちゃ家", 8, 24, 21, MyFormBase.WNDFLAG_BOX, this.page_, this.tabs_.Length);
                int x = box[MyFormBase.WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(box[MyFormBase.WNDRET_BOX_TOP]);
                int tab = this.tabs_[this.page_];
                // Each page's list in qary1_ holds JInteger item ids, and its size drives both the
                // scroll bar and the visible rows.
                java.util.Vector items = this.qary1_[this.page_];
                DrawScroll(g, box, items.Size(), 6, 0, 131072);
                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("価格", box[MyFormBase.WNDRET_BOX_RIGHT] - 10, y, 4);
                int attackX = box[MyFormBase.WNDRET_BOX_RIGHT] - 95;
                int defenseX = box[MyFormBase.WNDRET_BOX_RIGHT] - 65;
                // mode_ 0 shows an owned-count column; any other mode shows attack and defense
                // headers, although values are filled in below only when mode_ is 1.
                if (this.mode_ == 0)
                {
                    g.DrawString("所有", defenseX - 10, y, 2);
                }
                else
                {
                    g.DrawString("攻撃", attackX, y, 2);
                    g.DrawString("防御", defenseX, y, 2);
                }
                attackX += 2;
                defenseX -= 2;
                this.apdat_.DrawResident(g, x, y + 15, 1, 1, this.apdat_.characters_[4].talk_);
                // A tab code of -1 is labelled as all items, -2 as other, and any other value is
                // an index into CATEGORYNAMES.
                if (this.tabs_[this.page_] == -1)
                {
                    g.DrawString("全て", x + 20, y);
                }
                else if (this.tabs_[this.page_] == -2)
                {
                    g.DrawString("その他", x + 20, y);
                }
                else
                {
                    g.DrawString(data.ItemData.CATEGORYNAMES[this.tabs_[this.page_]], x + 20, y);
                }
                y = box[MyFormBase.WNDRET_BOX_TOP] + 7;
                // Draws at most six rows, starting at scrollValue_, and stops early at the end of
                // the list. select_ and the touch value use the absolute list index, not the row
                // on screen.
                for (int index = this.scrollValue_; index < this.scrollValue_ + 6; index++)
                {
                    if (index >= items.Size())
                    {
                        break;
                    }
                    int itemId = ((JInteger)items.ElementAt(index)).IntValue();
                    data.ItemData item = this.apdat_.itemData_[itemId];
                    int textColor = (this.select_ == index) ? this.apdat_.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
                    if (this.select_ == index)
                    {
                        int selX = x + 20;
                        g.SetColor(this.apdat_.COLOR_SELECT_BG);
                        g.FillRect(selX - 1, y - 1, box[MyFormBase.WNDRET_BOX_RIGHT] - 10 - selX + 2, 14f);
                    }
                    int touchX = x + 20;
                    // Touch id 11 with 131072 | index identifies the tapped item by its position
                    // in the current list.
                    GameView.AddTouch(g, 11, touchX - 1, y - 1, box[MyFormBase.WNDRET_BOX_RIGHT] - 10 - touchX + 2, 14, 131072 | index, TouchOption.Create(16));
                    g.SetColor(textColor);
                    g.DrawString(LF("10,,+1"), item.name_, x + 20, y, 17);
                    // The price turns red when it cannot be afforded; otherwise it uses the row's
                    // normal or selected text colour.
                    g.SetColor((!this.apdat_.CheckMoney(item.price_)) ? Graphics.GetColorOfRGB(200, 0, 0) : textColor);
                    g.DrawString(LF("10,,+1"), YEN(item.price_), box[MyFormBase.WNDRET_BOX_RIGHT] - 10, y, 4);
                    this.apdat_.DrawIcon(g, x, y - 3, item.icon_);
                    if (item.new_)
                    {
                        this.apdat_.resCom_.DrawSeb(g, x - 6, y - 2, 28);
                    }
                    if (this.mode_ == 1 && item.CheckEquip())
                    {
                        // equipStatus_ entries 4 and 5 fill the attack and defense columns; a zero
                        // value is left blank and a negative one is red.
                        if (item.equipStatus_[4] != 0)
                        {
                            if (item.equipStatus_[4] < 0)
                            {
                                g.SetColor(200, 0, 0);
                            }
                            else
                            {
                                g.SetColor(30, 30, 30);
                            }
                            g.DrawString(LF("10,,+1"), (long)item.equipStatus_[4], attackX, y, 2);
                        }
                        if (item.equipStatus_[5] != 0)
                        {
                            if (item.equipStatus_[5] < 0)
                            {
                                g.SetColor(200, 0, 0);
                            }
                            else
                            {
                                g.SetColor(30, 30, 30);
                            }
                            g.DrawString(LF("10,,+1"), (long)item.equipStatus_[5], defenseX, y, 2);
                        }
                    }
                    else if (this.mode_ == 0)
                    {
                        // Owned count = shop stock_ plus every village character whose equipment
                        // in this item's slot is this item id.
                        int owned = item.stock_;
                        if (item.CheckEquip())
                        {
                            int equipPosition = item.GetEquipPosition();
                            for (int charaIndex = 0; charaIndex < this.apdat_.characters_.Length; charaIndex++)
                            {
                                data.Character chara = this.apdat_.characters_[charaIndex];
                                if (chara != null && chara.CheckVillage() && chara.equip_[equipPosition] == item.id_)
                                {
                                    owned++;
                                }
                            }
                        }
                        g.SetColor(30, 30, 30);
                        g.DrawString(LF("10,+6,+1"), (long)owned, defenseX - 10, y, 2);
                    }
                    if (this.select_ == index)
                    {
                        this.apdat_.resCom_.seb[11].Draw(g, x - 10, y + 6, this.apdat_.resCom_.img, -1);
                    }
                    y += 16;
                    // Each draw of a visible new item increments its list2_ counter, so the count
                    // grows by one per frame while the row is on screen.
                    if (item.new_)
                    {
                        this.list2_[item.id_]++;
                    }
                }
                if (items.Size() == 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LF("10,,+1"), "在庫切れです", 120f, y, 2);
                }
                y = box[MyFormBase.WNDRET_BOX_BOTTOM] - 21;
                data.ItemData selectedItem = null;
                // A select_ past the end of the list, including any select_ when the list is
                // empty, leaves no selected item, and only the ruled line and purchase hint are
                // drawn.
                if (this.select_ < items.Size())
                {
                    selectedItem = this.apdat_.itemData_[((JInteger)items.ElementAt(this.select_)).IntValue()];
                }
                if (selectedItem != null && selectedItem.CheckEquip())
                {
                    this.DrawEquipItemSpeck(g, box, y, selectedItem);
                }
                else
                {
                    g.SetColor(this.apdat_.COLOR_RULED_LINE);
                    g.DrawLine(box[MyFormBase.WNDRET_BOX_LEFT] + 2, y, box[MyFormBase.WNDRET_BOX_RIGHT] - 3, y, 1f);
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    if (selectedItem != null)
                    {
                        g.DrawString2(LF("10,,+1"), selectedItem.explain_, 120f, y + 4, 2);
                    }
                }
                x = box[MyFormBase.WNDRET_BOX_LEFT] + 5;
                y = GetBoxFooterY(box[MyFormBase.WNDRET_BOX_BOTTOM]);
                if (selectedItem != null && selectedItem.CheckEquip())
                {
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString2(selectedItem.explain_, 120f, y, 2);
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("タッチで購入します", 120f, y, 2);
                }
            }
            else if (this.type_ == 30)
            {
                int[] box = base.DrawWindow(g, 218, 186, "合戦参加者", 8, 24, 21, MyFormBase.WNDFLAG_BOX);
                data.LordData lord = this.lordData_;
                data.StageData stageData = this.apdat_.stageData_[lord.field_];
                int x = box[MyFormBase.WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(box[MyFormBase.WNDRET_BOX_TOP]);
                g.SetColor(60, 100, 200);
                g.DrawString("合戦に参加する人を選びましょう", 120f, y, 2);
                y = box[MyFormBase.WNDRET_BOX_TOP] + 7;
                int fieldWidth = box[MyFormBase.WNDRET_BOX_WIDTH] - 20;
                int fieldHeight = 60;
                g.SetColor(0, 0, 0);
                g.DrawRect2(x - 1, y - 1, fieldWidth + 2, fieldHeight + 2);
                int rotAngle = 40;
                // Stages with 3 or fewer lines are viewed at angle 15 instead of 40.
                if (stageData.lines_ <= 3)
                {
                    rotAngle = 15;
                }
                MakeZStageObject(stageData, x, y, fieldWidth, fieldHeight, rotAngle, 0);
                int baseY = y + fieldHeight + 20;
                // Each qlist1_ slot is an offset from (120, 35). For example, {10, 5} gives posX
                // 130 and posZ 40, and the marker object is drawn at baseY - 40 with depth -(140 ×
                // 100) = -14000.
                for (int slot = 0; slot < this.qlist1_.Length; slot++)
                {
                    int posX = 120 + this.qlist1_[slot][0];
                    int posZ = 35 + this.qlist1_[slot][1];
                    this.apdat_.InsertGameObject(0, 13, -1, -(posZ + 100) * 100, 1, 0, posX, baseY - posZ);
                    // Slots beyond the number of view fighters get only the marker, and a fighter
                    // present in a slot is moved to that slot's position before its paint info is
                    // rebuilt.
                    if (slot < this.apdat_.viewFighters_.elementCount)
                    {
                        battle.Fighter fighter = (battle.Fighter)this.apdat_.viewFighters_.elementData[slot];
                        fighter.x_ = posX;
                        fighter.z_ = posZ;
                        fighter.UpdatePaintInfo(0, baseY);
                        for (int paintIndex = 0; paintIndex < fighter.paintNum_; paintIndex++)
                        {
                            int[] info = fighter.paintInfo_[paintIndex];
                            if (info[1] == -1)
                            {
                                info[1] = 2000 + slot;
                            }
                            // Every fighter paint entry gets depth 1000000, replacing the value
                            // UpdatePaintInfo produced, so it sorts separately from the slot
                            // markers with their negative depths.
                            info[2] = 1000000;
                            this.apdat_.InsertGameObject(0, info[0], info[1], info[2], info[3], info[4], info[5], info[6], 0, info[8]);
                        }
                    }
                }
                this.apdat_.Zsort(0);
                g.ClipRect(x, y, fieldWidth, fieldHeight, true);
                this.apdat_.DrawZSortObjects(g, 0);
                g.ClearClip();
                y += fieldHeight + 5;
                // For each of the four soldier types, counts the view fighters whose character has
                // that type; the count is shown under the type name only when it is above zero.
                for (int soldierType = 0; soldierType < 4; soldierType++)
                {
                    int[] area = this.apdat_.GetEvenlyDivisionArea((int)(box[MyFormBase.WNDRET_BOX_LEFT] + 10), (int)(box[MyFormBase.WNDRET_BOX_RIGHT] - 10), 0, soldierType, 4);
                    int centerX = area[0] + (area[1] - area[0]) / 2;
                    int count = 0;
                    for (int fighterIndex = 0; fighterIndex < this.apdat_.viewFighters_.elementCount; fighterIndex++)
                    {
                        battle.Fighter fighter = (battle.Fighter)this.apdat_.viewFighters_.elementData[fighterIndex];
                        if (fighter.GetCharacter().GetSoldierType() == soldierType)
                        {
                            count++;
                        }
                    }
                    g.SetColor(60, 100, 200);
                    g.DrawString(data.LordData.SOLDIERTYPENAMES[soldierType], centerX, y, 2);
                    if (count > 0)
                    {
                        this.apdat_.DrawNumImage(g, 41, ";", (long)count, string.Empty, centerX, y + 16, 2, 2);
                    }
                }
                y = box[MyFormBase.WNDRET_BOX_BOTTOM] - 22;
                g.SetColor(this.apdat_.COLOR_RULED_LINE);
                g.DrawLine(box[MyFormBase.WNDRET_BOX_LEFT] + 2, y, box[MyFormBase.WNDRET_BOX_RIGHT] - 3, y, 1f);
                y += 5;
                g.SetColor(60, 100, 200);
                g.DrawString("進軍費用", box[MyFormBase.WNDRET_BOX_LEFT] + 40, y);
                // The march cost is computed by the lord from the whole list1_, and turns red when
                // it cannot be afforded.
                int marchCost = lord.GetMarchCost(this.list1_);
                if (this.apdat_.CheckMoney(marchCost))
                {
                    g.SetColor(30, 30, 30);
                }
                else
                {
                    g.SetColor(200, 0, 0);
                }
                g.DrawString(YEN(marchCost), box[MyFormBase.WNDRET_BOX_RIGHT] - 40, y, 4);
                x = box[MyFormBase.WNDRET_BOX_LEFT] + 5;
                y = GetBoxFooterY(box[MyFormBase.WNDRET_BOX_BOTTOM]);
                // Draws the three commands in reverse order, each in a third of the width that is
                // widened 5 px per side outside Japanese. The command equal to select_ is
                // highlighted, and touches carry 131072 | command.
                for (int command = 2; command >= 0; command--)
                {
                    int[] area = this.apdat_.GetEvenlyDivisionArea((int)(box[MyFormBase.WNDRET_BOX_LEFT] + ((!MyFormBase.Jp()) ? (-5) : 0)), (int)(box[MyFormBase.WNDRET_BOX_RIGHT] + ((!MyFormBase.Jp()) ? 5 : 0)), 0, command, 3);
                    string label = string.Empty;
                    if (command == 0)
                    {
                        label = "参加者";
                    }
                    else if (command == 1)
                    {
                        label = "配置変更";
                    }
                    else if (command == 2)
                    {
                        label = "出陣する";
                    }
                    g.SetColor(30, 30, 30);
                    int[] cmd = DrawCommand(LF("9,,+2"), g, label, area[0] + (area[1] - area[0]) / 2, y, 2, this.select_ == command, 5, this.select_ == command);
                    GameView.AddTouch(g, 2, cmd[0], cmd[1], cmd[2], cmd[3], 131072 | command);
                }
            }
            else
            {
                // Any type_ not handled above is passed on unchanged to _draw3.
                this._draw3(g);
            }
        }
    }
}
