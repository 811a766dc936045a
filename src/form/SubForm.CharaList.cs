/*
 * Draws a scrolling character list whose header and per-row columns depend on a page id, and
 * registers touch areas for the rows or, on page 8, for each equipment slot. Drawing reads shared
 * form state: scrollValue_ gives the first visible row, select_ the highlighted list position, and
 * value1_ the focused equipment column, while list1_ decides whether the row cursor appears. On
 * finishing, the form disposes its event resources and runs any pending delayed script. It then
 * disposes and clears the fighters held in apdat_.viewFighters_.
 */
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.surface;
using battle;
using surface;
using game;
using data;

namespace form
{
    public partial class SubForm : MyFormBase
    {
        /// <summary>
        /// Each entry of list is an index into apdat_.characters_, while check, when not null, is
        /// indexed by list position i and not by character id. The header row is drawn first, then
        /// up to showMax rows starting at scrollValue_.
        /// </summary>
        void DrawCharaList(Graphics g, int[] wnd, int pageId, int[] list,
            int showMax, bool[] check)
        {
            // x is the base for the figure, level and name columns; right-aligned columns are
            // measured from xmax instead.
            int x = wnd[WNDRET_BOX_LEFT] + 10;
            int y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);

            int xmax = wnd[WNDRET_BOX_RIGHT];
            // Page 8 skips DrawScroll and registers only a 3 px wide touch strip along the box's
            // right edge, passing the list length, showMax and 0x20000 as options.
            if (pageId != 8) // 訓練所以外はスクロールあり
                DrawScroll(g, wnd, list.Length, showMax, 0 ,0x20000);
            else
                GameView.AddTouch(g, 16, wnd[WNDRET_BOX_RIGHT] + 2, wnd[WNDRET_BOX_TOP] + 1, 3, wnd[WNDRET_BOX_BOTTOM] - wnd[WNDRET_BOX_TOP] - 2, 0x40000,
                    TouchOption.Create(new int[] { list.Length, showMax, 0x20000 }) );

            y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);
            apdat_.resCom_.DrawSebAnchor(g, x + 35, y, 23, 4);
            g.SetColor(60, 100, 200);
            if (pageId == 0)
            {
            }
            else if (pageId == 1) // ステータス
            {
                // Headers are right-aligned in 30 px steps so the last one ends at xmax - 5; with
                // three entries they land at xmax - 65, xmax - 35 and xmax - 5.
                for (int i = 0; i < Character.MAIN_STATUS.Length; i++)
                {
                    int type = Character.MAIN_STATUS[i];
                    g.DrawString(Character.STATUSNAME[type],
                        xmax - 5 + (i - Character.MAIN_STATUS.Length + 1) * 30, y, 4);

                }
            }
            else if (pageId == 2) // ステータス2
            {
                g.DrawString(LF("10,,+1"), Character.STATUSNAME_OMIT2[4], x + 90, y, 4);
                g.DrawString(LF("10,,+1"), Character.STATUSNAME_OMIT2[5], x + 90 + 25, y, 4);
                // Four equipment headers are placed 15 px apart when Jp() is true, putting the
                // last at xmax - 12, and 18 px apart otherwise, putting the last at xmax - 7.
                for (int i = 0; i < 4; i++)
                {
                    if (Jp())
                        g.DrawString(Character.EQUIPNAME_OMIT[i],
                            xmax - 5 + (i - 4 + 1) * 15 - 7, y, 2);
                    else
                        g.DrawString(LF("10,,+1"), Character.EQUIPNAME_OMIT[i],
                            xmax + 5 + (i - 4 + 1) * 18 - 7 - 5, y, 2);

                }
            }
            else if (pageId == 8) // 訓練所
            {
                g.DrawString(LF("10,,+1"), LT(Character.STATUSNAME_OMIT2[0]).Trim(), x + 60, y, 4);
                g.DrawString(LF("10,,+1"), Character.STATUSNAME_OMIT2[4], x + 60 + 24, y, 4);
                g.DrawString(LF("10,,+1"), Character.STATUSNAME_OMIT2[5], x + 60 + 48, y, 4);
                // The color is reset on each pass because the column equal to value1_ switches to
                // the selection colors and fills a 14 px box just left of its label.
                for (int i = 0; i < 4; i++)
                {
                    g.SetColor(60, 100, 200);
                    int xx = xmax - 5 + (i - 4 + 1) * 18;
                    if (!Jp()) xx = xmax + 5 + (i - 4 + 1) * 21;
                    if (value1_ == i)
                    {
                        g.SetColor(apdat_.COLOR_SELECT_BG);
                        g.FillRect(xx - 15 - 1, y - 1, 14, 14);
                        g.SetColor(apdat_.COLOR_SELECT_TEXT);
                    }
                    g.DrawString(LF("10,,+1"), Character.EQUIPNAME_OMIT[i], xx - 8, y, 2);
                }
            }
            else if (pageId == 3)
            {
                g.DrawString(LF(",-35"), "習得技能", xmax - 10, y, 4);
            }
            else if (pageId == 4)
            {
                g.DrawString("費用", xmax - 10, y, 4);
            }
            else if (pageId == 5)
            {
                g.DrawString(LF(",+8"), "体力", x + 73, y);
                g.DrawString(LF(",+2"), "攻", xmax - 100 + 30, y, 4);
                g.DrawString("防", xmax - 45, y, 4);
                g.DrawString("配属", xmax - 10, y, 4);
            }
            else if (pageId == 6)
            {
                g.DrawString("配属先", x + 90, y);
                g.DrawString("費用", xmax - 10, y, 4);
            }
            else if (pageId == 7)
            {
                g.DrawString("費用", xmax - 10, y, 4);
            }

            // The focused equipment slot's touch data is kept here and registered only after every
            // row has been drawn.
            int[] touch = null;
            y = wnd[WNDRET_BOX_TOP] + 9;
            // Rows are 16 px tall, start 9 px below the box top and stop early once i reaches
            // list.Length.
            for (int i = scrollValue_; i < scrollValue_ + showMax; i++)
            {
                if (i >= list.Length)
                    break;

                Character chara = apdat_.characters_[list[i]];
                // 選択
                if (select_ == i)
                {
                    g.SetColor(apdat_.COLOR_SELECT_BG);
                    int width = xmax - 10 + 1;
                    // The third argument is xmax - 9 by default, xmax - 70 on page 2 and xmax - 82
                    // on page 8, so the highlight ends before the equipment icon columns drawn on
                    // those pages.
                    if (pageId == 2)
                        width = xmax - 60 - 10;
                    if (pageId == 8)
                        width = xmax - 72 - 10;
                    if (pageId == 5 && !Jp())
                        width += 5;
                    g.FillRectPoint(x + 20 - 1, y - 1, width, y + 12 + 1);

                }

                // The row touch id carries the list position in its low bits (0x20000 | i); page 8
                // registers a touch per equipment slot instead.
                if(pageId != 8)
                    GameView.AddTouch(g, 11, x - 1, y - 1, xmax - 10 - x + 1, 14, 0x20000 | i);

                // The clip begins 3 px above the row so the figure, drawn upward from y + 13,
                // cannot spill above it; ClearClip restores full drawing afterwards.
                g.SetClip(0, y + 13 - 16, 240, 240);

                // 部隊在籍中
                if ((check != null && check[i])
                    || chara.state_ == 3)
                {
                    apdat_.DrawHuman(g, x + 12, y + 13, 1, 1, chara.id_, 0, -1, -1);
                    apdat_.resCom_.DrawSeb(g, x - 3 -3, y, 21);

                }
                else
                {
                    apdat_.DrawHuman(g, x + 7, y + 13, 1, 1, chara.id_);
                }
                g.ClearClip();

                apdat_.DrawNumImage(g, 62, chara.level_, x + 35, y + 2, 0, 4);

                int color = @select_ == i ?
                    apdat_.COLOR_SELECT_TEXT : apdat_.COLOR_FONT_BLACK;
                g.SetColor(color);


                g.SetColor(select_ == i ? apdat_.COLOR_SELECT_TEXT : apdat_.COLOR_FONT_BLACK);
                // From here each page fills the columns its header laid out, at matching x
                // positions.
                if (pageId == 0)
                {
                    g.DrawString(LF("10,,+1", g, chara.name_, 72), chara.name_, x + 40, y);
                }
                else if (pageId == 1) // ステータス
                {
                    g.DrawString(LF("10,,+1"), chara.omit_, x + 40, y);


                    // The font size is pushed and restored around each value; values step 30 px
                    // when Jp() is true, and otherwise step 28 px and sit 1 px lower.
                    for (int j = 0; j < Character.MAIN_STATUS.Length; j++)
                    {
                        int type = Character.MAIN_STATUS[j];
                        PushFontSize(g, 10, 1);
                        g.DrawString(LF("10,,+1"), (long)chara.GetStatus(type),
                          
                            xmax - 10 + (j - Character.MAIN_STATUS.Length + 1) * 
                            (Jp() ? 30 : 28), y + (Jp() ? 0 : 1), 4);
                        

                        BackFontSize(g);

                    }

                }
                else if (pageId == 2) // ステータス
                {
                    g.DrawString(LF("10,,+1"), chara.omit_, x + 40, y);
                    g.DrawString(LF("10,+9,+1"), (long)chara.GetStatus(4), x + 90, y, 4);
                    g.DrawString(LF("10,+6,+1"), (long)chara.GetStatus(5), x + 90 + 25, y, 4);

                    for (int j = 0; j < 4; j++)
                    {
                        int xx = xmax - 5 + (j - 4 + 1) * 15 - 2 - 14;
                        int yy = y - 2;
                        // An equip_ slot of -1 is empty and shows sprite 71; any other value
                        // indexes apdat_.itemData_ to get the item icon.
                        if (chara.equip_[j] == -1)
                        {

                            apdat_.resCom_.DrawSeb(g, xx, yy, 71);
                        }
                        else
                        {
                            apdat_.DrawIcon(g, xx, yy,
                                apdat_.itemData_[chara.equip_[j]].icon_);
                        }
                    }
                }
                else if (pageId == 8) // 訓練所
                {
                    g.DrawString(LF("10,,+1"), (long)chara.GetStatus(0), x + 60, y, 4);
                    g.DrawString(LF("10,,+1"), (long)chara.GetStatus(4), x + 60 + 24, y, 4);
                    g.DrawString(LF("10,,+1"), (long)chara.GetStatus(5), x + 60 + 48, y, 4);

                    // sx records the focused slot's x so the marker sprite can be drawn 20 px to
                    // its right after the loop.
                    int sx = 0;
                    for (int j = 0; j < 4; j++)
                    {
                        int xx = xmax - 5 + (j - 4 + 1) * 18 - 2 - 14;
                        int yy = y - 2;

                        if (value1_ == j && select_ == i)
                        {
                            sx = xx;

                            g.SetColor(apdat_.COLOR_SELECT_BG);
                            g.DrawRect2(xx - 1, yy - 1, 16, 16);
                        }

                        // Margins widen the hit area: the focused slot gets 3 px on every side,
                        // and the first slot's left margin reaches back to x + 19, where the row
                        // highlight starts, so a tap anywhere left of it still hits slot 0; the
                        // last slot gets 5 px above.
                        int offx = xx - 2;
                        int width = 18;
                        int left = 0;
                        int up = 0;
                        int right = 0;
                        int down = 0;
                        if (value1_ == j && select_ == i)
                        {
                            left = 3;
                            up = 3;
                            right = 3;
                            down = 3;
                        }
                        if (j == 0)
                            left = offx - (x + 20 - 1);
                        if(j == 3)
                            up = 5;
                        // Row i and slot j are packed with BitUtil.Join under 0x160000. The
                        // focused slot is held back and added after the loop with a different
                        // first argument, while the other slots are registered immediately.
                        if (value1_ == j && select_ == i) //リストにしてボタンを登録する
                            touch = new int[]{ offx, yy-1, width, 16, 0x160000 | BitUtil.Join((sbyte)i, (sbyte)j),
                                left, up, right, down};
                        else
                            GameView.AddTouch(g, 11, offx, yy-1, width, 16, 0x160000 | BitUtil.Join((sbyte)i, (sbyte)j),
                                TouchOption.Create(width)
                                .Margin(left, up, right, down)
                                );

                        if (chara.equip_[j] == -1)
                        {

                            apdat_.resCom_.DrawSeb(g, xx, yy, 71);
                        }
                        else
                        {
                            apdat_.DrawIcon(g, xx, yy,
                                apdat_.itemData_[chara.equip_[j]].icon_);
                        }
                    }

                    // The slot marker is drawn only while this form is the top form, the same
                    // condition the row cursor below uses.
                    if (select_ == i && apdat_.IsTopForm(this))
                        apdat_.resCom_.seb[10].Draw(g, sx + 20, y - 2 + 6, apdat_.resCom_.img);
                }
                else if (pageId == 3) // 習得技能
                {
                    // Both branches share one layout, but the skill column starts at xmax - 58
                    // when Jp() is true and at xmax - 87 otherwise. A skill_ of -1 prints gray
                    // dashes, and a skill otherwise shows its icon 20 px left of its name.
                    if (Jp())
                    {
                        g.DrawString(LF("10,,+1", g, chara.name_, 72), chara.name_, x + 40, y);
                        int offx = xmax - 10 - 48 + 24 - 24;
                        if (chara.skill_ == -1)
                        {
                            g.SetColor(128, 128, 128);
                            g.DrawString(LF("10,,+1"), "--------", offx, y);
                        }
                        else
                        {
                            SkillData skill = chara.GetSkill();
                            apdat_.resCom_.DrawSeb(g, offx - 20, y - 2, 20, skill.icon_);
                            g.SetColor(30, 30, 30);
                            g.DrawString(LF("10,,+1"), skill.name_, offx, y);
                        }
                    }
                    else
                    {
                        g.DrawString(LF("10,,+1"), chara.omit_, x + 40, y);
                        int offx = xmax - 10 - 72 - 5;
                        if (chara.skill_ == -1)
                        {
                            g.SetColor(128, 128, 128);
                            g.DrawString(LF("10,,+1"), "--------", offx, y);
                        }
                        else
                        {
                            SkillData skill = chara.GetSkill();
                            apdat_.resCom_.DrawSeb(g, offx - 20, y - 2, 20, skill.icon_);
                            g.SetColor(30, 30, 30);
                            g.DrawString(LF("10,,+1"), skill.name_, offx, y);
                        }
                    }
                }
                else if (pageId == 4)
                {
                    g.DrawString(LF("10,,+1", g, chara.name_, 72), chara.name_, x + 40, y);
                    // The cost is right-aligned at xmax - 10, the same position as the page 4
                    // header.
                    g.DrawString(LF("10,,+1"), YEN(chara.GetCost()), xmax - 10, y, 4);
                }
                else if (pageId == 5) // 配属
                {
                    g.DrawString(LF("10,,+1"), chara.omit_, x + 40, y);
                    PushFontSize(g, 10, 1);
                    // Columns are nudged by a few pixels depending on Jp(), and all three values
                    // share one pushed font size that is restored before the soldier type name.
                    g.DrawString(LF("10,+9,+1"), (long)chara.GetStatus(0), x + (Jp() ? 92 : 102), y + (Jp() ? 0 : 1), 4);
                    g.DrawString(LF("10,+2,+1"), (long)chara.GetStatus(4), xmax + (Jp() ? -70 : -67), y + (Jp() ? 0 : 1), 4);

                    g.DrawString(LF("10,,+1"), (long)chara.GetStatus(5), xmax - 45, y + (Jp() ? 0 : 1), 4);

                    BackFontSize(g);
                    g.DrawString(LF("10,+5,+1"), LordData.SOLDIERTYPENAMES[chara.GetSoldierType()], xmax - 10, y, 4);
                }
                else if (pageId == 6) // 配属先
                {
                    g.DrawString(LF("10,,+1"), chara.omit_, x + 40, y);
                    int type = chara.GetSoldierType();
                    // The soldier type sprite index is type * 2; icon and name shift 4 px right
                    // when Jp() is false.
                    apdat_.resBattle_.DrawSeb(g, x + 90 + (Jp() ? 0 : 4), y + 12, 15, type * 2);
                    g.DrawString(LF("10,,+1"), LordData.SOLDIERTYPENAMES[type], x + 90 + 10 + (Jp() ? 0 : 4), y);

                    g.DrawString(LF("10,,+1"), YEN(chara.GetMarchCost(lordData_)), xmax - 10, y, 4);
                }
                else if (pageId == 7) // 種族レベルUP
                {
                    g.DrawString(LF("10,,+1", g, chara.name_, 72), chara.name_, x + 40, y);
                    // No cost is shown at maximum level; otherwise the cost turns red when
                    // CheckMoney reports the money is not enough.
                    if (!chara.CheckMaxLevel())
                    {
                        int cost = chara.GetLevelUpCost();
                        if (!apdat_.CheckMoney(cost))
                            g.SetColor(200, 0, 0);
                        g.DrawString(LF("10,,+1"), YEN(cost), xmax - 10, y, 4);
                    }
                }
                // カーソル
                if (apdat_.IsTopForm(this) && select_ == i && list1_.Length > 0 && list1_[select_] > -10 && pageId != 8)
                {
                    apdat_.resCom_.seb[11].Draw(g, x - 12, y + 6, apdat_.resCom_.img);
                }

                y += 16;
            }

            // Registered after all other touches, with a different first argument and a fixed
            // option of 18.
            if(touch != null)
                GameView.AddTouch(g, 27, touch[0], touch[1], touch[2], touch[3], touch[4],
                    TouchOption.Create(18)
                    .Margin(touch[5], touch[6], touch[7], touch[8])
                    );
        }

        /// <summary>
        /// Event resources are disposed in reverse order and each entry is nulled before the array
        /// is dropped. Save slot 13 is filled from the pending delay event before its script runs.
        /// Only the first elementCount fighters are disposed, and the list is then emptied and
        /// detached.
        /// </summary>
        public override bool Finish()
        {
            base.Finish();
            if (resEvents_ != null)
            {
                for (int i = resEvents_.Length - 1; i >= 0; i--)
                {
                    if (resEvents_[i] != null)
                        resEvents_[i].Dispose();
                    resEvents_[i] = null;
                }
                resEvents_ = null;
            }
            if (delayEvent_ != null)
            {
                apdat_.save_.ints[13] = delayEvent_.rideChara_;
                apdat_.ExecuteScript(apdat_.GetDelayScript(delayEvent_.delayId_), true, delayEvent_.args_, delayEvent_.argi_, delayEvent_.line_);
            }

            if (@apdat_.viewFighters_ != null)
            {
                for (int i = 0; i < @apdat_.viewFighters_.elementCount; i++)
                {
                    Fighter f = (Fighter)@apdat_.viewFighters_.elementData[i];
                    if (f != null)
                        f.Dispose();
                }
                @apdat_.viewFighters_.RemoveAllElements();
            }
            @apdat_.viewFighters_ = null;
            return true;
        }

        /// <summary>
        /// Nothing happens beyond the base resume, and the method always reports true.
        /// </summary>
        public override bool Resume()
        {
            base.Resume();
            return true;
        }
    }
}
