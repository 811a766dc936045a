/*
 * Draws the contents of one sub-window, picked by type_, through a single if/else chain; any type
 * not handled here is passed on to _draw4. Each branch calls DrawWindow to draw the frame, reads
 * the box edges from the returned array through the WNDRET_* indices, and lays out rows from
 * list1_ or qlist1_. The visible rows start at scrollValue_ and the highlighted row is select_.
 * mode_, frame_ and value1_ choose which animation stage is drawn, and GameView.AddTouch registers
 * a touch region for each control. The code only reads this state, except that it bumps list2_
 * entries for new research items and steps the animation of sprite 48.
 */
using data;
using bririlin.unity.graph;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;

namespace form
{
    public partial class SubForm : MyFormBase
    {
        /// <summary>
        /// Several branches index list1_[select_] or qlist1_[page_] with no bounds check, so the
        /// caller must keep select_ and page_ inside their lists for types 33, TYPE_MATERIAL and
        /// TYPE_EQUIP.
        /// </summary>
        private void _draw3(Graphics g)
        {
            // Research list: list1_ holds item indices, six rows are visible at a time, and the
            // detail area under the list depends on the category of the selected item.
            if (this.type_ == 32)
            {
                int[] p = DrawWindow(g, 218, 186, "研究", 8, 24, 21, WNDFLAG_BOX);
                int x = p[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(p[WNDRET_BOX_TOP]);
                // DrawScroll gets the full list length and a page size of 6, matching the row loop
                // below, plus the same 131072 touch base the rows use.
                DrawScroll(g, p, this.list1_.Length, 6, 0, 131072);
                y = GetBoxHeaderY(p[WNDRET_BOX_TOP]);
                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                // The cost column header is drawn with anchor 4 at the right box edge minus 10,
                // which is the same right edge used for each row's cost.
                g.DrawString("費用", p[WNDRET_BOX_RIGHT] - 10, y, 4);
                y = p[WNDRET_BOX_TOP] + 10;
                // On an empty list only the message is drawn; the loop below runs zero times and
                // the detail block is skipped because item stays null.
                if (this.list1_.Length == 0)
                {
                    g.SetColor(30, 30, 30);
                    g.DrawString(LF("10,,+1"), "研究出来る物がありません", 120.0f, y, 2);
                }
                // The loop stops at whichever comes first, six rows after scrollValue_ or the end
                // of list1_. For example, scrollValue_ 4 with 7 entries draws rows 4, 5 and 6.
                for (int n = this.scrollValue_; n < this.scrollValue_ + 6 && n < this.list1_.Length; n++)
                {
                    ItemData id = this.apdat_.itemData_[this.list1_[n]];
                    if (this.select_ == n)
                    {
                        g.SetColor(this.apdat_.COLOR_SELECT_BG);
                        // The highlight spans from x + 20 to the right edge minus 10, one pixel
                        // wider and taller than the text, so it sits behind both the name and the
                        // cost.
                        g.FillRect(x + 20 - 1, y - 1, ((p[WNDRET_BOX_RIGHT] - 10) - (x + 20)) + 1, 14.0f);
                    }
                    int bx = x + 20;
                    // The touch value ORs the row index onto 131072 (2^17), so any index below
                    // that value sits in the lower bits, and the handler can read back which row
                    // was hit.
                    GameView.AddTouch(g, 11, bx - 1, y - 1, ((p[WNDRET_BOX_RIGHT] - 10) - bx) + 2, 14, 131072 | n, TouchOption.Create(16));
                    this.apdat_.resCom_.DrawSeb(g, x, y - 1, 20, id.GetIcon());
                    g.SetColor(30, 30, 30);
                    if (this.select_ == n)
                    {
                        g.SetColor(this.apdat_.COLOR_SELECT_TEXT);
                    }
                    g.DrawString(LF("10,,+1"), id.name_, x + 20, y);
                    // If CheckMoney refuses the lab cost, the price switches to red. Otherwise it
                    // keeps the colour set for the name, which is the selection text colour on the
                    // selected row.
                    if (!this.apdat_.CheckMoney(id.labCost_))
                    {
                        g.SetColor(200, 0, 0);
                    }
                    g.DrawString(LF("10,,+1"), YEN(id.labCost_), p[WNDRET_BOX_RIGHT] - 10, y, 4);
                    // While an item is flagged new, a marker sprite is drawn over its icon, and
                    // list2_ at the item's id is incremented each time this row is drawn, so the
                    // count grows once per frame the row is visible.
                    if (id.new_)
                    {
                        this.apdat_.resCom_.DrawSeb(g, x - 6, y - 2, 28);
                        int[] iArr = this.list2_;
                        int i = id.id_;
                        iArr[i] = iArr[i] + 1;
                    }
                    if (this.select_ == n)
                    {
                        // Sprite 11 is drawn left of the icon as the cursor for the selected row
                        // only.
                        this.apdat_.resCom_.seb[11].Draw(g, x - 10, y + 6, this.apdat_.resCom_.img, -1);
                    }
                    y += 16;
                }
                int y2 = p[WNDRET_BOX_BOTTOM] - 21;
                ItemData item = null;
                // select_ is checked against the list length so that an empty list or an
                // out-of-range selection leaves item null and skips the detail area.
                if (this.select_ < this.list1_.Length)
                {
                    item = this.apdat_.itemData_[this.list1_[this.select_]];
                }
                if (item != null)
                {
                    g.SetColor(this.apdat_.COLOR_RULED_LINE);
                    g.DrawLine(p[WNDRET_BOX_LEFT] + 2, y2, p[WNDRET_BOX_RIGHT] - 3, y2, 1.0f);
                    // Category 7 items show their production materials: each productMaterial_
                    // entry is a pair of material item index and count, and GetEvenlyDivisionArea
                    // splits the span from the left edge + 10 to 140 into two parts, choosing the
                    // part for entry i2.
                    if (item.category_ == 7)
                    {
                        y2 += 4;
                        g.SetColor(60, 100, 200);
                        for (int i2 = 0; i2 < item.productMaterial_.Length; i2++)
                        {
                            int[] pm = item.productMaterial_[i2];
                            int[] area = this.apdat_.GetEvenlyDivisionArea(p[WNDRET_BOX_LEFT] + 10, 140, 10, i2, 2);
                            g.SetColor(60, 100, 200);
                            g.DrawString(this.apdat_.itemData_[pm[0]].name_, area[0], y2);
                            g.SetColor(30, 30, 30);
                            g.DrawString(LT("<0>個", (long) pm[1]), area[1], y2, 4);
                        }
                        g.SetColor(60, 100, 200);
                        g.DrawString("売価", p[WNDRET_BOX_RIGHT] - 50, y2, 4);
                        g.SetColor(30, 30, 30);
                        // The sale price is right-aligned at the box edge on the same line as the
                        // materials, with its label 40 pixels to the left of it.
                        g.DrawString(YEN(item.price_), p[WNDRET_BOX_RIGHT] - 10, y2, 4);
                    }
                    else if (item.CheckEquip())
                    {
                        // Equipment gets its stat block from DrawEquipItemSpeck here, and its
                        // explain_ text moves to the footer below, because this area is taken.
                        DrawEquipItemSpeck(g, p, y2, item);
                    }
                    else
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString2(item.explain_, 120.0f, y2 + 4, 2);
                    }
                }
                int y3 = GetBoxFooterY(p[WNDRET_BOX_BOTTOM]);
                // Footer choice: an equipment item shows its description, any other item or no
                // item shows the prompt to start research, and only category 7 falls through to
                // the sale-facility line.
                if (item == null || item.category_ != 7)
                {
                    if (item != null && item.CheckEquip())
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString2(item.explain_, 120.0f, y3, 2);
                        return;
                    }
                    g.SetColor(60, 100, 200);
                    g.DrawString("タッチで研究を開始します", 120.0f, y3, 2);
                    return;
                }
                g.SetColor(30, 30, 30);
                // Only the first entry of saleFacility_ is named, and its chip model name is put
                // into the coloured placeholder of the message.
                g.DrawString2(LT("<co=60,100,200><0></co>で販売出来ます", this.apdat_.chipModels_[item.saleFacility_[0]].name_), 120.0f, y3, 2);
            }
            else if (this.type_ == 33)
            {
                // Troop strengthening for lord 0: the left panel shows the soldier character for
                // the selected type, and the right panel shows each type's maximum strength and
                // upgrade cost.
                int[] p2 = DrawWindow(g, 218, 131, "兵力の増強", 8, 8, 21, WNDFLAG_BOX);
                int x2 = p2[WNDRET_BOX_LEFT] + 10;
                int y4 = GetBoxHeaderY(p2[WNDRET_BOX_TOP]);
                data.LordData ld = this.apdat_.lordData_[0];
                // no is the soldier type of the selected row. It indexes soldiersChara_, so list1_
                // must be non-empty and select_ must be in range.
                int no = this.list1_[this.select_];
                int y5 = GetBoxHeaderY(p2[WNDRET_BOX_TOP]);
                int y6 = p2[WNDRET_BOX_TOP] + 10;
                int bodyH = 72;
                this.apdat_.resGame_.DrawSeb(g, (p2[WNDRET_BOX_LEFT] + 5) + 2, (p2[WNDRET_BOX_TOP] + 5) + 2, 24, 1);
                // The clip keeps the animated figure inside a 50 by 72 panel drawn at the same
                // corner as the background sprite.
                g.SetClip((p2[WNDRET_BOX_LEFT] + 5) + 2, (p2[WNDRET_BOX_TOP] + 5) + 2, 50.0f, bodyH);
                int bx2 = (p2[WNDRET_BOX_LEFT] + 5) + 20;
                int by = ((p2[WNDRET_BOX_TOP] + 5) + bodyH) - 5;
                // A soldiersChara_ entry of -1 means no character for that type, so no figure is
                // drawn. Otherwise the first entry of that series in Character.seriesTable_ is
                // used.
                data.Character chara = ld.soldiersChara_[no] == -1 ? null : data.Character.seriesTable_[ld.soldiersChara_[no]][0];
                if (chara != null && (this.mode_ == 0 || this.mode_ == 2))
                {
                    this.apdat_.DrawHuman(g, bx2, by, this.apdat_.GetEquipSeb(chara, 26), this.apdat_.GetBodyFrame(chara, 3, this.frame_, false, 0), chara.id_);
                }
                else if (chara != null && this.mode_ == 1)
                {
                    // During mode 1 the body frame cycles 0 to 11 with frame_, and from frame_ 36
                    // onward it is fixed at 100. For example, frame_ 25 gives 1 and frame_ 40
                    // gives 100.
                    int frame = this.frame_ % 12;
                    if (this.frame_ >= 36)
                    {
                        frame = 100;
                    }
                    this.apdat_.DrawHuman(g, bx2, by, this.apdat_.GetEquipSeb(chara, 26), this.apdat_.GetBodyFrame(chara, 21, frame, false, 0), chara.id_);
                }
                g.ClearClip();
                int x3 = p2[WNDRET_BOX_LEFT] + 65;
                // Modes 0 and 2 draw the type list. Only mode 0 adds the highlight, touches and
                // costs, and only mode 2 shows the value1_ gain.
                if (this.mode_ == 0 || this.mode_ == 2)
                {
                    for (int n2 = 0; n2 < this.list1_.Length; n2++)
                    {
                        int no2 = this.list1_[n2];
                        // Whether a soldier type can be used comes from save_.ints at offset 28
                        // plus the type number; a value of 1 means enabled.
                        bool enable = this.apdat_.save_.ints[28 + no2] == 1;
                        // Rows are 18 pixels apart here, compared with 16 in the scrolling lists,
                        // and this list does not scroll.
                        int y7 = y6 + (n2 * 18);
                        if (this.mode_ == 0 && this.select_ == n2)
                        {
                            g.SetColor(this.apdat_.COLOR_SELECT_BG);
                            g.FillRect(x3 - 1, y7 - 1, ((p2[WNDRET_BOX_RIGHT] - 10) - x3) + 2, 14.0f);
                        }
                        if (this.mode_ == 0)
                        {
                            GameView.AddTouch(g, 2, x3 - 1, y7 - 1, ((p2[WNDRET_BOX_RIGHT] - 10) - x3) + 2, 14, 131072 | n2, TouchOption.Create(16));
                        }
                        if (this.mode_ == 0 && this.select_ == n2)
                        {
                            g.SetColor(this.apdat_.COLOR_SELECT_TEXT);
                        }
                        else
                        {
                            g.SetColor(30, 30, 30);
                        }
                        if (!enable)
                        {
                            g.SetColor(128, 128, 128);
                        }
                        g.DrawString(LF("10,,+1"), LordData.SOLDIERTYPENAMES[no2], x3, y7);
                        if (enable)
                        {
                            // Outside Japanese, every column to the right of the name moves 15
                            // pixels, giving the longer type names room.
                            this.apdat_.DrawForceNum(g, (long) ld.GetSoldierPowerMax(no2), x3 + 55 + (Jp() ? 0 : 15), y7, 4);
                            // The gain in value1_ shows next to the selected row's maximum only
                            // after frame_ 4, and its x offset comes from Graph.Easing on frame_ -
                            // 4.
                            if (this.mode_ == 2 && this.value1_ > 0 && this.select_ == n2 && this.frame_ >= 4)
                            {
                                this.apdat_.DrawNumImage(g, 41, ";", this.value1_, "", x3 + 55 + (Jp() ? 0 : 15) + 2 + Graph.Easing(0, 5, 3, this.frame_ - 4, 80), y7 + 1, 0);
                            }
                            // The cost is shown only while the type is below
                            // GetSoldierPowerMaxLimit. At the limit the column stays empty and the
                            // footer explains why.
                            if (this.mode_ == 0 && ld.GetSoldierPowerMax(no2) < ld.GetSoldierPowerMaxLimit())
                            {
                                g.SetColor(30, 30, 30);
                                int cost = ld.GetSoldierUpCost(no2);
                                if (!this.apdat_.CheckMoney(cost))
                                {
                                    g.SetColor(200, 0, 0);
                                }
                                g.DrawString(LF("10,,+1"), YEN(cost), p2[WNDRET_BOX_RIGHT] - 10, y7, 4);
                            }
                        }
                        else
                        {
                            g.SetColor(128, 128, 128);
                            g.DrawString(LF("10,,+1"), "運用不可", p2[WNDRET_BOX_RIGHT] - 10, y7, 4);
                        }
                        if (this.mode_ == 0 && this.select_ == n2)
                        {
                            this.apdat_.resCom_.DrawSeb(g, (p2[WNDRET_BOX_RIGHT] - 10) + 10, y7 + 5, 10);
                        }
                        // The new marker reads save_.ints at offset 42 plus the row position n2,
                        // not the soldier type no2.
                        if (this.apdat_.save_.ints[42 + n2] == 1)
                        {
                            this.apdat_.resCom_.DrawSeb(g, x3 - 6, y7 - 6, 28);
                        }
                    }
                    // Once the result has no gain left to show (value1_ zero or less), sprite 48
                    // is stepped with Frame() and drawn at the bottom-right corner.
                    if (this.mode_ == 2 && this.value1_ <= 0)
                    {
                        this.apdat_.resCom_.seb[48].Frame();
                        this.apdat_.resCom_.DrawSeb(g, p2[WNDRET_BOX_RIGHT] - 10, p2[WNDRET_BOX_BOTTOM] - 8, 48);
                    }
                }
                else if (this.mode_ == 1)
                {
                    // xx is the centre of the right panel, used for the centred progress text.
                    int xx = x3 + (((p2[WNDRET_BOX_RIGHT] - 10) - x3) / 2);
                    g.SetColor(60, 100, 100);
                    g.DrawString(LF("11,,+1"), LT("<0>の増強中", LordData.SOLDIERTYPENAMES[no]), xx, y6 + 15, 2);
                    if (this.frame_ >= 50)
                    {
                        // After frame_ 50 the gauge is replaced by the finished text. The 12-pixel
                        // clip band hides it until the offset ClampMax(frame_ - 50, 12) lifts it
                        // from the band's bottom edge into view.
                        g.SetClip(0.0f, y6 + 40, 240.0f, 12.0f);
                        g.SetColor(30, 30, 30);
                        g.DrawString(LF("11,,+1"), "完了", xx, ((y6 + 40) + 12) - AppData.ClampMax(this.frame_ - 50, 12), 2);
                        g.ClearClip();
                    }
                    else
                    {
                        // Before frame_ 50 the progress gauge gets frame_ and 40, drawn across the
                        // panel inset by 20 pixels on each side.
                        this.apdat_.DrawRankingGauge(g, x3 + 20, y6 + 40, ((p2[WNDRET_BOX_RIGHT] - 10) - 20) - (x3 + 20), this.frame_, 40, 0);
                    }
                }
                int y8 = GetBoxFooterY(p2[WNDRET_BOX_BOTTOM]);
                if (this.mode_ != 0)
                {
                    // Outside mode 0 no row touches exist, and this single-argument AddTouch with
                    // id 2 is the only touch registered.
                    GameView.AddTouch(2);
                }
                else
                {
                    g.SetColor(60, 100, 200);
                    // Footer order: at the limit it shows a cannot-increase message. Below the
                    // limit, a disabled type gets a not-yet-usable message, and an enabled type
                    // gets the touch prompt.
                    if (ld.GetSoldierPowerMax(this.list1_[this.select_]) < ld.GetSoldierPowerMaxLimit())
                    {
                        if (this.apdat_.save_.ints[28 + this.list1_[this.select_]] == 0)
                        {
                            g.DrawString("この部隊はまだ運用出来ません", 120.0f, y8, 2);
                            return;
                        }
                        g.DrawString("タッチで兵力を増強します", 120.0f, y8, 2);
                    }
                    else
                    {
                        g.DrawString("これ以上増やせません", 120.0f, y8, 2);
                    }
                }
            }
            else if (this.type_ == 34)
            {
                // Training for chara_: the left shows the character animating, and the right lists
                // main stats from qlist1_, where each row holds the current value at [0] and the
                // gain at [1].
                int[] p3 = DrawWindow(g, 218, 150, "修行", 8, 24, 8, WNDFLAG_BOX);
                int x4 = p3[WNDRET_BOX_LEFT] + 10;
                int y9 = GetBoxHeaderY(p3[WNDRET_BOX_TOP]);
                int x22 = p3[WNDRET_BOX_LEFT] + 85;
                int y10 = GetBoxHeaderY(p3[WNDRET_BOX_TOP]);
                g.SetColor(30, 30, 30);
                // The name is centred over the 70-pixel figure panel, with the graphics, the name
                // and a width of 72 passed to LF.
                g.DrawString(LF((string) null, g, this.chara_.name_, 72), this.chara_.name_, p3[WNDRET_BOX_LEFT] + 42, y10, 2);
                this.apdat_.resCom_.DrawSeb(g, x22 + 30, y10, 23);
                // The character level is drawn as digit images right-aligned 75 pixels past x22,
                // after sprite 23.
                this.apdat_.DrawNumImage(g, 32, (long) this.chara_.level_, x22 + 75, y10, 0, 4);
                int y11 = p3[WNDRET_BOX_TOP] + 10;
                int bodyH2 = 72;
                this.apdat_.resGame_.DrawSeb(g, (p3[WNDRET_BOX_LEFT] + 5) + 2, (p3[WNDRET_BOX_TOP] + 5) + 2, 24, 2);
                g.SetClip((p3[WNDRET_BOX_LEFT] + 5) + 2, (p3[WNDRET_BOX_TOP] + 5) + 2, 70.0f, bodyH2);
                int bx3 = ((p3[WNDRET_BOX_LEFT] + 5) + 20) + 5;
                int by2 = ((p3[WNDRET_BOX_TOP] + 5) + bodyH2) - 5;
                if (this.mode_ == 0 || this.mode_ == 2)
                {
                    this.apdat_.DrawHuman(g, bx3, by2, this.apdat_.GetEquipSeb(this.chara_, 26), this.apdat_.GetBodyFrame(this.chara_, 3, this.frame_, false, 0), this.chara_.id_);
                }
                else if (this.mode_ == 1)
                {
                    // Same animation timing as the strengthening view: frames 0 to 11 repeat until
                    // frame_ 36, then frame 100 is held.
                    int frame2 = this.frame_ % 12;
                    if (this.frame_ >= 36)
                    {
                        frame2 = 100;
                    }
                    this.apdat_.DrawHuman(g, bx3, by2, this.apdat_.GetEquipSeb(this.chara_, 26), this.apdat_.GetBodyFrame(this.chara_, 21, frame2, false, 0), this.chara_.id_);
                }
                g.ClearClip();
                if (this.mode_ == 0 || this.mode_ == 2)
                {
                    // Row n3 takes its stat index from Character.MAIN_STATUS[n3], so qlist1_ must
                    // be in the same order as MAIN_STATUS and no longer than it.
                    for (int n3 = 0; n3 < this.qlist1_.Length; n3++)
                    {
                        int no3 = Character.MAIN_STATUS[n3];
                        int y12 = y11 + (n3 * 18);
                        if (this.mode_ == 0 && this.select_ == n3)
                        {
                            g.SetColor(this.apdat_.COLOR_SELECT_BG);
                            g.FillRect(x22 - 1, y12 - 1, ((p3[WNDRET_BOX_RIGHT] - 10) - x22) + 2, 14.0f);
                        }
                        if (this.mode_ == 0 && this.select_ == n3)
                        {
                            g.SetColor(this.apdat_.COLOR_SELECT_TEXT);
                        }
                        else
                        {
                            g.SetColor(30, 30, 30);
                        }
                        g.DrawString(Character.STATUSNAME[no3], x22, y12);
                        this.apdat_.DrawForceNum(g, (long) this.qlist1_[n3][0], x22 + 75, y12, 4);
                        // Gains show only in mode 2, only for stats whose gain is above 0, and
                        // only from frame_ 4 onward, with the same eased offset as the
                        // strengthening view.
                        if (this.mode_ == 2 && this.qlist1_[n3][1] > 0 && this.frame_ >= 4)
                        {
                            this.apdat_.DrawNumImage(g, 41, ";", (long) this.qlist1_[n3][1], "", x22 + 75 + 2 + Graph.Easing(0, 5, 3, this.frame_ - 4, 80), y12 + 1, 0);
                        }
                    }
                    // value1_ 1 slides the result line up inside a 14-pixel clip as frame_ grows;
                    // value1_ 2 leaves it at rest and adds the sprite 48 indicator.
                    if (this.mode_ == 2 && this.value1_ >= 1)
                    {
                        int y13 = p3[WNDRET_BOX_BOTTOM] - 18;
                        g.SetClip(0.0f, y13 - 1, 240.0f, 14.0f);
                        if (this.value1_ == 1)
                        {
                            y13 = (y13 + 12) - AppData.ClampMax(this.frame_, 12);
                        }
                        g.SetColor(60, 100, 200);
                        // If skillData_ is set, the message names the learned skill. Otherwise it
                        // reports only that stats rose.
                        if (this.skillData_ != null)
                        {
                            g.DrawString2(LT("<0> <co=30,30,30>を習得しました!!</co>", this.skillData_.name_), 120.0f, y13, 2);
                        }
                        else
                        {
                            g.DrawString("能力値が上昇しました!!", 120.0f, y13, 2);
                        }
                        g.ClearClip();
                    }
                    if (this.mode_ == 2 && this.value1_ == 2)
                    {
                        this.apdat_.resCom_.seb[48].Frame();
                        this.apdat_.resCom_.DrawSeb(g, p3[WNDRET_BOX_RIGHT] - 10, p3[WNDRET_BOX_BOTTOM] - 8, 48);
                    }
                }
                else if (this.mode_ == 1)
                {
                    int xx2 = x22 + (((p3[WNDRET_BOX_RIGHT] - 10) - x22) / 2);
                    g.SetColor(60, 100, 100);
                    g.DrawString("修行中", xx2, y11 + 15, 2);
                    if (this.frame_ >= 50)
                    {
                        g.SetClip(0.0f, y11 + 40, 240.0f, 12.0f);
                        g.SetColor(30, 30, 30);
                        g.DrawString("完了", xx2, ((y11 + 40) + 12) - AppData.ClampMax(this.frame_ - 50, 12), 2);
                        g.ClearClip();
                    }
                    else
                    {
                        this.apdat_.DrawRankingGauge(g, x22 + 20, y11 + 40, ((p3[WNDRET_BOX_RIGHT] - 10) - 20) - (x22 + 20), this.frame_, 40, 0);
                    }
                }
                // This view adds no row touches in any mode, so the one touch with id 2 is
                // registered every frame.
                GameView.AddTouch(2);
            }
            else if (this.type_ == 35)
            {
                // New-game setup. The window grows 60 pixels when list1_ has characters to copy
                // from, making room for the villager section.
                int width = 198;
                int height = 116;
                if (this.list1_.Length > 0)
                {
                    height += 60;
                }
                int[] p4 = DrawWindow(g, width, height, "ニューゲーム", 8, 24, 21, WNDFLAG_BOX);
                int x5 = p4[WNDRET_BOX_LEFT] + 10;
                int y14 = GetBoxHeaderY(p4[WNDRET_BOX_TOP]);
                // Selection indices: village name 0, family name 1, start 2. With the villager
                // section, character name becomes 2, copy source 3 and start 4. Unused slots are
                // -1.
                int idx_vilName = 0;
                int idx_firName = 1;
                int idx_chaName = -1;
                int idx_chaDat = -1;
                int idx_goSt = 2;
                if (this.list1_.Length > 0)
                {
                    idx_chaName = 2;
                    idx_chaDat = 3;
                    idx_goSt = 4;
                }
                int y15 = GetBoxHeaderY(p4[WNDRET_BOX_TOP]);
                // The hint always starts with the move text and adds the action that fits the
                // selected field; every field says change except the start slot.
                string move = LT("↑↓で移動") + " ";
                if (this.select_ == idx_vilName)
                {
                    move = move + LT("タッチで変更");
                }
                else if (this.select_ == idx_firName)
                {
                    move = move + LT("タッチで変更");
                }
                else if (this.select_ == idx_goSt)
                {
                    move = move + LT("タッチでｽﾀｰﾄ");
                }
                else if (this.select_ == idx_chaName)
                {
                    move = move + LT("タッチで変更");
                }
                else if (this.select_ == idx_chaDat)
                {
                    move = move + LT("タッチで変更");
                }
                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString(move, 120.0f, y15, 2);
                int y16 = p4[WNDRET_BOX_TOP] + 10;
                // Only indices 0 and 1 are checked here because the two name fields are fixed at
                // those positions whichever layout is in use.
                for (int i = 0; i < 2; i++)
                {
                    int y17 = y16 + (i * 20);
                    if (i == idx_vilName)
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString(LF("10,,+1"), "里の名前", p4[WNDRET_BOX_LEFT] + 10, y17);
                        g.SetColor(30, 30, 30);
                        // DrawCommand returns the drawn rectangle as left, top, width, height, and
                        // that rectangle is reused as the touch region so the hit area matches the
                        // text.
                        int[] s = DrawCommand(LF("10,,+1", g, this.textAry_[i], 84), g, this.textAry_[i], p4[WNDRET_BOX_RIGHT] - 10, y17, 4, this.select_ == idx_vilName, this.select_ == idx_vilName);
                        GameView.AddTouch(g, 2, s[0], s[1], s[2], s[3], 131072 | idx_vilName, TouchOption.Create(256));
                    }
                    else if (i == idx_firName)
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString(LF("10,,+1"), "家の苗字", p4[WNDRET_BOX_LEFT] + 10, y17);
                        g.SetColor(30, 30, 30);
                        g.DrawString(LF("10,,+1"), "家", p4[WNDRET_BOX_RIGHT] - 10, y17, 4);
                        g.SetColor(30, 30, 30);
                        // The family-name field ends 22 pixels left of the box edge, which leaves
                        // room for the fixed suffix character drawn right-aligned at the edge.
                        int[] s2 = DrawCommand(LF("10,-5,+1", g, this.textAry_[i], 79), g, this.textAry_[i], ((p4[WNDRET_BOX_RIGHT] - 10) - 12) - 10, y17, 4, this.select_ == idx_firName, this.select_ == idx_firName);
                        GameView.AddTouch(g, 2, s2[0], s2[1], s2[2], s2[3], 131072 | idx_firName, TouchOption.Create(256));
                    }
                }
                if (this.list1_.Length > 0)
                {
                    int y18 = y16 + 40;
                    g.SetColor(this.apdat_.COLOR_RULED_LINE);
                    // The rule is split into two lines with a gap from 84 to 156 so the heading
                    // centred at 120 does not cross it.
                    g.DrawLine(p4[WNDRET_BOX_LEFT] + 2, y18 + 6, 84.0f, y18 + 6, 1.0f);
                    g.DrawLine(156.0f, y18 + 6, p4[WNDRET_BOX_RIGHT] - 3, y18 + 6, 1.0f);
                    g.SetColor(60, 100, 200);
                    g.DrawString(LF("10,,+1"), "村人の作成", 120.0f, y18, 2);
                    int y19 = y18 + 20;
                    g.SetColor(60, 100, 200);
                    g.DrawString(LF("10,,+1"), "名前", 80.0f, y19);
                    g.SetColor(30, 30, 30);
                    int[] s3 = DrawCommand(LF("10,,+1", g, this.textAry_[2], 72), g, this.textAry_[2], p4[WNDRET_BOX_RIGHT] - 10, y19, 4, this.select_ == idx_chaName, this.select_ == idx_chaName);
                    GameView.AddTouch(g, 2, s3[0], s3[1], s3[2], s3[3], 131072 | idx_chaName, TouchOption.Create(256));
                    int y20 = y19 + 20;
                    g.SetColor(60, 100, 200);
                    g.DrawString(LF("10,,+1"), "ｺﾋﾟｰ元", 80.0f, y20);
                    g.SetColor(30, 30, 30);
                    // value1_ is a position in list1_, not a character index. The copy-source name
                    // and the figure below both resolve through list1_[value1_].
                    int[] s4 = DrawCommand(LF("10,,+1"), g, this.apdat_.characters_[this.list1_[this.value1_]].name_, p4[WNDRET_BOX_RIGHT] - 10, y20, 4, this.select_ == idx_chaDat, this.select_ == idx_chaDat);
                    GameView.AddTouch(g, 2, s4[0], s4[1], s4[2], s4[3], 131072 | idx_chaDat, TouchOption.Create(256));
                    Character ch2 = this.apdat_.characters_[this.list1_[this.value1_]];
                    int equip = this.apdat_.GetEquipSeb(ch2, 26);
                    int frame3 = this.apdat_.GetBodyFrame(ch2, 3, this.loopCounter_, false, 0);
                    // The figure is centred between the box left edge and the label column at 80.
                    // For example, a left edge of 21 gives 21 + (59 / 2) = 50.
                    this.apdat_.DrawHuman(g, p4[WNDRET_BOX_LEFT] + ((80 - p4[WNDRET_BOX_LEFT]) / 2), y20 + 10, equip, frame3, ch2.id_);
                }
                int y21 = GetBoxFooterY(p4[WNDRET_BOX_BOTTOM]);
                // The start button is centred at 120 in the footer, and its touch uses option 2
                // rather than the 256 used by the text fields.
                int[] s5 = DrawCommand(g, "ｹﾞｰﾑをｽﾀｰﾄする", 120, y21, 2, this.select_ == idx_goSt, 1, this.select_ == idx_goSt);
                GameView.AddTouch(g, 2, s5[0], s5[1], s5[2], s5[3], 131072 | idx_goSt, TouchOption.Create(2));
            }
            else if (this.type_ == TYPE_MATERIAL)
            {
                // Material info: the first three itemData_ entries are listed with their stock
                // from list2_ and a sale toggle stored in save_.ints at offset 35 plus the item
                // index.
                int[] p5 = DrawWindow(g, 208, 147, "材料情報", 8, 24, 21, WNDFLAG_BOX);
                int x6 = p5[WNDRET_BOX_LEFT] + 10;
                int y22 = GetBoxHeaderY(p5[WNDRET_BOX_TOP]);
                int y23 = GetBoxHeaderY(p5[WNDRET_BOX_TOP]);
                int x1 = x6 + 20;
                int x2 = x6 + 90;
                int x32 = p5[WNDRET_BOX_RIGHT] - 42;
                g.SetColor(60, 100, 200);
                g.DrawString(LF(",-20"), "材料", x1, y23);
                g.DrawString("在庫", x2, y23, 4);
                g.DrawString("販売許可", x32, y23, 2);
                int y24 = p5[WNDRET_BOX_TOP] + 12;
                // xi is the item index of the selected list1_ entry. Only the toggle cell of that
                // item is highlighted.
                int xi = this.list1_[this.select_];
                for (int i2 = 0; i2 < 3; i2++)
                {
                    ItemData id2 = this.apdat_.itemData_[i2];
                    // Only materials whose state_ is 3 get an icon, values and arrow touches. Any
                    // other state shows dashes and cannot be touched.
                    if (id2.state_ == 3)
                    {
                        this.apdat_.resCom_.DrawSeb(g, x6, y24 - 1, 20, id2.icon_);
                        g.SetColor(30, 30, 30);
                        g.DrawString(id2.name_, x1, y24);
                        g.DrawString(LT("<0>個", (long) this.list2_[i2]), x2, y24, 4);
                        if (xi == i2)
                        {
                            g.SetColor(this.apdat_.COLOR_SELECT_BG);
                            g.FillRect(x32 - 23, y24 - 1, 46.0f, 14.0f);
                            g.SetColor(this.apdat_.COLOR_SELECT_TEXT);
                        }
                        g.DrawString(this.apdat_.save_.ints[35 + i2] == 1 ? "する" : "しない", x32, y24, 2);
                        // dp cycles 2, 3, 4, 5 every five loopCounter_ ticks so the arrows bob
                        // outward. For example, loopCounter_ 37 gives 37 / 5 = 7, 7 % 4 = 3, so dp
                        // is 5.
                        int dp = 2 + ((this.loopCounter_ / 5) % 4);
                        // Both arrows carry the same extended value: 1114112 plus the item index
                        // shifted left 16, plus the flipped flag. For example, item 1 with the
                        // flag at 1 gives 1114112 + 65536 + 0 = 1179648, so either arrow toggles
                        // it.
                        GameView.AddTouch(g, 28, (x32 - 28) - dp, y24 + 6, this.apdat_.resCom_.seb[1], 3, 131072 | AppData.Search(this.list1_, i2), TouchOption.Create().Margin(40, 5, 20, 20).ExtendValues(1114112 + (i2 << 16) + ((this.apdat_.save_.ints[35 + i2] + 1) % 2)));
                        GameView.AddTouch(g, 29, (24 + x32) + dp, y24 + 6, this.apdat_.resCom_.seb[1], 1, 131072 | AppData.Search(this.list1_, i2), TouchOption.Create().Margin(5, 40, 20, 20).ExtendValues(1114112 + (i2 << 16) + ((this.apdat_.save_.ints[35 + i2] + 1) % 2)));
                    }
                    else
                    {
                        g.SetColor(128, 128, 128);
                        g.DrawString("----", x1, y24);
                        g.DrawString("--", x2, y24, 4);
                    }
                    y24 += 24;
                }
                int y25 = GetBoxFooterY(p5[WNDRET_BOX_BOTTOM]);
                g.SetColor(60, 100, 200);
                g.DrawString("左右キーで販売許可の切り替え", 120.0f, y25, 2);
            }
            else if (this.type_ == TYPE_FORMATION)
            {
                // Unit placement: list1_ mixes group headers, stored as 1000 plus a soldier type,
                // with character indices; seven 20-pixel rows are visible at a time.
                int[] p6 = DrawWindow(g, 218, 210, "部隊配置", 8, 24, 21, WNDFLAG_BOX);
                int x7 = p6[WNDRET_BOX_LEFT] + 10;
                int y26 = GetBoxHeaderY(p6[WNDRET_BOX_TOP]);
                int xr = p6[WNDRET_BOX_RIGHT] - 10;
                // A 3-pixel strip just right of the box gets touch id 16 and value 262144, with
                // the list length, the page size 7 and the row base 131072 as options.
                GameView.AddTouch(g, 16, p6[WNDRET_BOX_RIGHT] + 2, p6[WNDRET_BOX_TOP] + 1, 3, (p6[WNDRET_BOX_BOTTOM] - p6[WNDRET_BOX_TOP]) - 2, 262144, TouchOption.Create(new int[] { this.list1_.Length, 7, 131072 }));
                int y27 = GetBoxHeaderY(p6[WNDRET_BOX_TOP]);
                this.apdat_.resCom_.DrawSebAnchor(g, x7 + 35, y27, 23, 4);
                g.SetColor(60, 100, 200);
                g.DrawString("配置箇所", (float) (p6[WNDRET_BOX_RIGHT] - 10) - 3.0f, y27, 4);
                int y28 = p6[WNDRET_BOX_TOP] + 9;
                for (int xi2 = this.scrollValue_; xi2 < this.scrollValue_ + 7 && xi2 < this.list1_.Length; xi2++)
                {
                    // Header rows get a filled band, the soldier sprite (frame gi * 2) on both
                    // sides and the long type name. They have no touch, so they cannot be
                    // selected.
                    if (this.list1_[xi2] >= 1000)
                    {
                        int gi = this.list1_[xi2] - 1000;
                        g.SetColor(200, 240, 255);
                        g.FillRect(p6[WNDRET_BOX_LEFT] + 5, y28 - 1, p6[WNDRET_BOX_WIDTH] - 10, 14.0f);
                        this.apdat_.resBattle_.DrawSeb(g, 85.0f, (y28 + 12) + 2, 15, gi * 2);
                        this.apdat_.resBattle_.DrawSeb(g, 155.0f, (y28 + 12) + 2, 15, gi * 2);
                        g.SetColor(0, 0, 0);
                        g.DrawString(LordData.SOLDIERTYPENAMES_LONG[gi], 120.0f, y28, 2);
                    }
                    else
                    {
                        Character ch3 = this.apdat_.characters_[this.list1_[xi2]];
                        if (this.select_ == xi2)
                        {
                            g.SetColor(this.apdat_.COLOR_SELECT_BG);
                            g.FillRect(x7 - 1, y28 - 1, 66 + (Jp() ? 0 : 12), 14.0f);
                        }
                        // The clip starts 3 pixels above the row and cuts off the top of the small
                        // figure, so it does not spill into the row above.
                        g.SetClip(0.0f, (y28 + 13) - 16, 240.0f, 240.0f);
                        this.apdat_.DrawHuman(g, x7 + 7, y28 + 13, 1, 1, ch3.id_, 0, -1, -1);
                        g.ClearClip();
                        GameView.AddTouch(g, 11, x7, y28 - 1, 64, 14, 131072 | xi2);
                        this.apdat_.DrawNumImage(g, 62, (long) ch3.level_, x7 + 35, y28 + 2, 0, 4);
                        int color = this.select_ == xi2 ? this.apdat_.COLOR_SELECT_TEXT : this.apdat_.COLOR_FONT_BLACK;
                        g.SetColor(color);
                        g.DrawString(LF("10,,+1"), ch3.omit_, x7 + 40, y28);
                        // The three formation columns are spaced evenly between x8 and xr2, and
                        // outside Japanese xr2 moves 25 pixels right and each label gets a
                        // 24-pixel highlight instead of 12.
                        int x8 = (p6[WNDRET_BOX_RIGHT] - 65) - 35;
                        int xr2 = (p6[WNDRET_BOX_RIGHT] - 10) - 35;
                        if (!Jp())
                        {
                            xr2 += 25;
                        }
                        for (int ii = 0; ii < 3; ii++)
                        {
                            int[] xxx = this.apdat_.GetEvenlyDivisionArea(x8, xr2, 0, ii, 3);
                            int xx3 = xxx[0] + ((xxx[1] - xxx[0]) / 2);
                            int no4 = ch3.GetSoldierType();
                            int wdt = 12;
                            if (!Jp())
                            {
                                wdt = 24;
                            }
                            // The highlight marks the formation the character already has, not a
                            // cursor, so every character row always shows one of the three
                            // highlighted.
                            if (ch3.formation_ == ii)
                            {
                                g.SetColor(this.apdat_.COLOR_SELECT_BG);
                                g.FillRect((xx3 - (wdt / 2)) - 1, y28 - 1, wdt + 2, 14.0f);
                                g.SetColor(this.apdat_.COLOR_SELECT_TEXT);
                            }
                            g.DrawString(LF("8,,+2"), Character.FORMATIONNAME[ii], xx3, y28, 2);
                        }
                        int dp2 = 0 + ((this.loopCounter_ / 5) % 4);
                        // The left arrow sends the previous formation, wrapped through three (0
                        // goes to 2), joined by BitUtil.Join with the character id onto the base
                        // 1376256.
                        GameView.AddTouch(g, 28, ((x8 - dp2) - 5) - 1, y28 + 6, this.apdat_.resCom_.seb[1], 3, 131072 | xi2, TouchOption.Create().Margin(30, 10, 5, 5).ExtendValues(1376256 | BitUtil.Join((sbyte) ch3.id_, (sbyte) (((ch3.formation_ - 1) + 3) % 3))).Flag(2));
                        // The right arrow sends the next formation the same way, so formation 2
                        // wraps to 0.
                        GameView.AddTouch(g, 29, ((dp2 + xr2) + 1) + 1, y28 + 6, this.apdat_.resCom_.seb[1], 1, 131072 | xi2, TouchOption.Create().Margin(10, 30, 5, 5).ExtendValues(1376256 | BitUtil.Join((sbyte) ch3.id_, (sbyte) (((ch3.formation_ + 1) + 3) % 3))).Flag(2));
                    }
                    y28 += 20;
                }
                int y29 = GetBoxFooterY(p6[WNDRET_BOX_BOTTOM]);
                // The footer shows stats only when the selection points at a character, not at a
                // header (1000 or more) or -1. The values shown are GetStatus(0) and GetStatus(4),
                // plus the skill if the character has one.
                if (this.select_ < this.list1_.Length && this.list1_[this.select_] != -1 && this.list1_[this.select_] < 1000)
                {
                    Character ch = this.apdat_.characters_[this.list1_[this.select_]];
                    SkillData skillData = ch.GetSkill();
                    int x9 = p6[WNDRET_BOX_LEFT];
                    g.SetColor(60, 100, 200);
                    g.DrawString("体力", x9, y29);
                    this.apdat_.DrawNumImage(g, 37, (long) ch.GetStatus(0), x9 + 50, y29 + 1, 0, 4);
                    int x10 = x9 + 56;
                    g.SetColor(60, 100, 200);
                    g.DrawString("攻撃", x10, y29);
                    this.apdat_.DrawNumImage(g, 37, (long) ch.GetStatus(4), x10 + 50, y29 + 1, 0, 4);
                    int x92 = x10 + 56 + 5;
                    if (skillData != null)
                    {
                        g.SetColor(30, 30, 30);
                        this.apdat_.resCom_.DrawSeb(g, x92, y29 - 1, 20, skillData.icon_);
                        g.DrawString(LF("10,,+1"), skillData.name_, x92 + 20, y29);
                    }
                }
            }
            else if (this.type_ == TYPE_EQUIP)
            {
                // Equipment change: page_ picks the slot and the list of item indices in qlist1_,
                // and DrawWindow gets page_ and the page count for its page display.
                int[] p7 = DrawWindow(g, 218, 190, "装備の変更", 8, 30, 21, WNDFLAG_BOX, this.page_, this.qlist1_.Length);
                int x10 = p7[WNDRET_BOX_LEFT] + 10;
                int y30 = GetBoxHeaderY(p7[WNDRET_BOX_TOP]);
                int[] list = this.qlist1_[this.page_];
                DrawScroll(g, p7, list.Length, 6, 0, 131072);
                int x11 = p7[WNDRET_BOX_LEFT] + 15;
                int y31 = p7[WNDRET_BOX_TOP] - 1;
                int equip2 = this.apdat_.GetEquipSeb(this.chara_, 26);
                this.apdat_.DrawHuman(g, x11, y31, equip2, this.apdat_.GetBodyFrame(this.chara_, 3, this.loopCounter_, false, 0), this.chara_.id_);
                // A pet, if present, is drawn 6 pixels left of the owner and 3 pixels lower, with
                // the same body frame timing.
                Character pet = this.chara_.GetPet();
                if (pet != null)
                {
                    int equip3 = this.apdat_.GetEquipSeb(pet, 26);
                    this.apdat_.DrawHuman(g, ((x11 + 10) - 8) - 8, y31 + 3, equip3, this.apdat_.GetBodyFrame(pet, 3, this.loopCounter_, false, 0), pet.id_);
                }
                // Every page except 0 gets the equipment suffix added to its slot name.
                string label = Character.EQUIPNAME[this.page_];
                if (this.page_ != 0)
                {
                    label = label + "装備";
                }
                g.SetColor(60, 100, 200);
                g.DrawString(label, x10 + 30, y30);
                if (this.page_ == 0)
                {
                    g.DrawString("攻撃力", (p7[WNDRET_BOX_RIGHT] - 60) + 6, y30, 4);
                }
                else if (this.page_ == 2)
                {
                    g.DrawString("防御力", (p7[WNDRET_BOX_RIGHT] - 60) + 6, y30, 4);
                }
                g.DrawString("残り", p7[WNDRET_BOX_RIGHT] - 10, y30, 4);
                int y32 = p7[WNDRET_BOX_TOP] + 7;
                for (int i3 = this.scrollValue_; i3 < this.scrollValue_ + 6 && i3 < list.Length; i3++)
                {
                    ItemData item2 = this.apdat_.itemData_[list[i3]];
                    g.SetColor(0, 0, 255);
                    // The equipped marker compares the item id with chara_.equip_ for the current
                    // slot, so only the row holding the worn item gets it.
                    if (item2.id_ == this.chara_.equip_[this.page_])
                    {
                        g.DrawString(LF("10,,+1"), "E", x10, y32);
                    }
                    int color2 = this.select_ == i3 ? this.apdat_.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
                    // The equipped row gets a light blue band first, so if it is also selected,
                    // the selection band drawn next covers it.
                    if (item2.id_ == this.chara_.equip_[this.page_])
                    {
                        g.SetColor(0, 0, 255);
                        int x102 = x10 + 30;
                        g.SetColor(180, 220, 255);
                        g.FillRect(x102 - 1, y32 - 1, ((p7[WNDRET_BOX_RIGHT] - 10) - x102) + 2, 14.0f);
                    }
                    if (this.select_ == i3)
                    {
                        int x103 = x10 + 30;
                        g.SetColor(this.apdat_.COLOR_SELECT_BG);
                        g.FillRect(x103 - 1, y32 - 1, ((p7[WNDRET_BOX_RIGHT] - 10) - x103) + 2, 14.0f);
                    }
                    int x104 = x10 + 30;
                    TouchOption vo = TouchOption.Create(16);
                    GameView.AddTouch(g, 11, x104 - 1, y32 - 1, ((p7[WNDRET_BOX_RIGHT] - 10) - x104) + 2, 14, 131072 | i3, vo);
                    this.apdat_.DrawIcon(g, x10 + 10, y32 - 1, item2.icon_);
                    // Items are greyed when out of stock or when the gender check fails: gender 0
                    // needs CheckEquipTerm(4) and gender 1 needs CheckEquipTerm(8).
                    if (item2.stock_ <= 0)
                    {
                        color2 = Graphics.GetColorOfRGB(128, 128, 128);
                    }
                    if ((this.chara_.gender_ == 0 && !item2.CheckEquipTerm(4)) || (this.chara_.gender_ == 1 && !item2.CheckEquipTerm(8)))
                    {
                        color2 = Graphics.GetColorOfRGB(128, 128, 128);
                    }
                    g.SetColor(color2);
                    g.DrawString(LF("10,,+1"), item2.name_, x10 + 30, y32);
                    g.DrawString(LF("10,,+1"), LT("<0>個", (long) item2.stock_), p7[WNDRET_BOX_RIGHT] - 10, y32, 4);
                    // The stat column depends on the page: page 0 shows equipStatus_[4], page 2
                    // shows equipStatus_[5] only if it is non-zero, and page 1 shows the first
                    // non-zero stat with its short name.
                    if (this.page_ == 0)
                    {
                        g.DrawString(LF("10,+10,+1"), (long) item2.equipStatus_[4], p7[WNDRET_BOX_RIGHT] - 60, y32, 4);
                    }
                    else if (this.page_ == 2)
                    {
                        if (item2.equipStatus_[5] != 0)
                        {
                            g.DrawString(LF("10,,+1"), (long) item2.equipStatus_[5], p7[WNDRET_BOX_RIGHT] - 60, y32, 4);
                        }
                    }
                    else if (this.page_ == 1)
                    {
                        for (int i4 = 0; i4 < item2.equipStatus_.Length; i4++)
                        {
                            if (item2.equipStatus_[i4] != 0)
                            {
                                g.SetColor(60, 100, 200);
                                g.DrawString(LF("10,,+1"), Character.STATUSNAME_2CHARA[i4], ((p7[WNDRET_BOX_RIGHT] + 6) - 60) - 20, y32, 4);
                                g.SetColor(30, 30, 30);
                                g.DrawString(LF("10,,+1"), "+" + item2.equipStatus_[i4], ((p7[WNDRET_BOX_RIGHT] + 6) - 60) + 6, y32, 4);
                                break;
                            }
                        }
                    }
                    if (this.select_ == i3)
                    {
                        this.apdat_.resCom_.seb[11].Draw(g, x10 - 10, y32 + 6, this.apdat_.resCom_.img, -1);
                    }
                    y32 += 16;
                }
                // The empty message is drawn at y32, which is still the first-row position because
                // the loop did not run.
                if (list.Length == 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
                    g.DrawString(LF("10,,+1"), "装備品がありません", 120.0f, y32, 2);
                }
                int y33 = p7[WNDRET_BOX_BOTTOM] - 21;
                ItemData item3 = null;
                if (this.select_ < list.Length)
                {
                    item3 = this.apdat_.itemData_[list[this.select_]];
                }
                // DrawEquipItemSpeck is called even when item3 is null, for example on an empty
                // page.
                DrawEquipItemSpeck(g, p7, y33, item3);
                int x112 = p7[WNDRET_BOX_LEFT] + 5;
                int y34 = GetBoxFooterY(p7[WNDRET_BOX_BOTTOM]);
                // Footer order: an unequipped item with no stock shows purchase info beside
                // characters_[4]; otherwise any pending text_ message is shown in red; otherwise
                // the item description is shown.
                if (item3 != null && item3.stock_ <= 0 && item3.id_ != this.chara_.equip_[this.page_])
                {
                    this.apdat_.resCom_.DrawSeb(g, p7[WNDRET_BOX_LEFT] + 16, y34 - 3, 53);
                    this.apdat_.DrawResident(g, p7[WNDRET_BOX_LEFT] + 4, y34 + 15, 1, 1, this.apdat_.characters_[4].talk_);
                    // An item counts as buyable only with state_ 3, Check(8), and either saleNum_
                    // above 0 or infinitySale_. The price turns red when CheckMoney fails.
                    if (item3.state_ == 3 && item3.Check(8) && (item3.saleNum_ > 0 || item3.infinitySale_))
                    {
                        g.SetColor(60, 100, 200);
                        g.DrawString("タッチで購入可能。", p7[WNDRET_BOX_LEFT] + 25, y34);
                        g.SetColor(30, 30, 30);
                        if (!this.apdat_.CheckMoney(item3.price_))
                        {
                            g.SetColor(200, 0, 0);
                        }
                        g.DrawString(YEN(item3.price_), p7[WNDRET_BOX_RIGHT] - 10, y34, 4);
                    }
                    else
                    {
                        g.SetColor(200, 0, 0);
                        g.DrawString("取り扱いしていません。", p7[WNDRET_BOX_LEFT] + 25, y34);
                    }
                }
                else if (this.text_ != null)
                {
                    g.SetColor(200, 0, 0);
                    g.DrawString(this.text_, 120.0f, y34, 2);
                }
                else if (item3 != null)
                {
                    g.SetColor(60, 100, 200);
                    g.DrawString2(item3.explain_, 120.0f, y34, 2);
                }
            }
            else if (this.type_ == TYPE_VILLAGE)
            {
                // Village info. Outside Japanese the window is 12 pixels wider, and the title row
                // shows the village name from save_.strs[0].
                int[] p8 = DrawWindow(g, 218 + (Jp() ? 0 : 12), 186, "里の情報", 8, 24, 21, WNDFLAG_BOX);
                int x12 = p8[WNDRET_BOX_LEFT] + 10;
                int y35 = GetBoxHeaderY(p8[WNDRET_BOX_TOP]);
                g.SetColor(60, 100, 200);
                g.DrawString(this.apdat_.save_.strs[0], 120.0f, y35, 2);
                int y36 = p8[WNDRET_BOX_TOP] + 14;
                g.SetColor(60, 100, 200);
                g.DrawString("維持費", x12, y36);
                g.SetColor(30, 30, 30);
                // The upkeep line is a command drawn 100 pixels in and highlighted when select_ is
                // 0. Its touch region has no value, unlike the row touches.
                int[] s6 = DrawCommand(g, LT("<0>/月", YEN((long) this.apdat_.GetUpkeep())), 100, y36, (p8[WNDRET_BOX_RIGHT] - 10) - 100, 2, this.select_ == 0, this.select_ == 0);
                GameView.AddTouch(g, 2, s6[0], s6[1], s6[2], s6[3]);
                int y37 = y36 + 18;
                g.SetColor(60, 100, 200);
                g.DrawString("幕府領", x12, y37);
                g.SetColor(30, 30, 30);
                g.DrawString(LT("<0>国", (long) this.apdat_.GetConquestTotal()), 115.0f, y37, 4);
                g.SetColor(60, 100, 200);
                g.DrawString("村人", 125.0f, y37);
                // Residents are counted by scanning every character and counting those that pass
                // CheckVillage.
                int residentNum = 0;
                for (int i5 = 0; i5 < this.apdat_.characters_.Length; i5++)
                {
                    if (this.apdat_.characters_[i5].CheckVillage())
                    {
                        residentNum++;
                    }
                }
                g.SetColor(30, 30, 30);
                g.DrawString(LT("", (long) residentNum), p8[WNDRET_BOX_RIGHT] - 10, y37, 4);
                int y38 = y37 + 16;
                int y39 = y38 + 5;
                g.SetColor(60, 100, 200);
                g.DrawString("技術", 120.0f, y39, 2);
                g.SetColor(this.apdat_.COLOR_RULED_LINE);
                g.DrawLine(p8[WNDRET_BOX_LEFT] + 2, y39 + 5, 100.0f, y39 + 5, 1.0f);
                g.DrawLine(140.0f, y39 + 5, p8[WNDRET_BOX_RIGHT] - 3, y39 + 5, 1.0f);
                int y40 = y39 + 21;
                // Technologies are laid out two per row, 16 pixels apart, in the order given by
                // AppData.TECKORDER. Even i6 goes in the left column and odd i6 in the right.
                for (int i6 = 0; i6 < this.apdat_.technology_.Length; i6++)
                {
                    int[] area2 = this.apdat_.GetEvenlyDivisionArea(p8[WNDRET_BOX_LEFT] + 10, (p8[WNDRET_BOX_RIGHT] - 10) + (Jp() ? 0 : 4), 4, i6 % 2, 2);
                    int y41 = y40 + ((i6 / 2) * 16);
                    // The two columns are pulled 12 pixels toward each other: the right edge of
                    // the left column and the left edge of the right column.
                    if (i6 % 2 == 0)
                    {
                        area2[1] = area2[1] - 12;
                    }
                    else
                    {
                        area2[0] = area2[0] - 12;
                    }
                    int index = AppData.TECKORDER[i6];
                    g.SetColor(60, 100, 200);
                    g.DrawString(LF("10,,+1"), LT(AppData.TECKNAME[index]).Trim(), area2[0] + ((Jp() || i6 % 2 != 0) ? 0 : -6), y41);
                    int right = 4;
                    if (i6 % 2 == 0)
                    {
                        right = 3;
                    }
                    // The icon row starts 15 pixels per slot before the column's right edge, with
                    // 3 slots for the left column and 4 for the right. For example, a left column
                    // ending at 110 starts at 65.
                    int xx4 = area2[1] - (15 * right);
                    // One icon is drawn per level up to technologyMax_: the technology's own icon
                    // below the current level, otherwise empty sprite 76. For example, level 1 of
                    // 3 draws one filled icon and two empty ones.
                    for (int k = 0; k < this.apdat_.technologyMax_[index]; k++)
                    {
                        if (k < this.apdat_.technology_[index])
                        {
                            this.apdat_.resCom_.DrawSebAnchor(g, xx4, y41 - 1, 20, this.apdat_.technologyIcon_[index], 4);
                        }
                        else
                        {
                            this.apdat_.resCom_.DrawSebAnchor(g, xx4, y41 - 1, 76, 0, 4);
                        }
                        xx4 += 15;
                    }
                }
                int y42 = GetBoxFooterY(p8[WNDRET_BOX_BOTTOM]);
                g.DrawString("技術が上がると装備が増えます", 120.0f, y42, 2);
            }
            else if (this.type_ == TYPE_REPORT)
            {
                string[] HEADINGS = { "月間", "年間" };
                // page_ 0 is the monthly report and 1 the yearly one; the title adds the page
                // number over the two headings.
                int[] p9 = DrawWindow(g, 218, 202, LT("収支報告(<0>)", LT(HEADINGS[this.page_])) + " " + (this.page_ + 1) + "/" + HEADINGS.Length, 8, 24, 21, WNDFLAG_BOX | WNDFLAG_LEFT_ARW | WNDFLAG_RIGHT_ARW);
                int x13 = p9[WNDRET_BOX_LEFT];
                int y43 = p9[WNDRET_BOX_TOP];
                int y44 = GetBoxHeaderY(p9[WNDRET_BOX_TOP]);
                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("収入", x13 + 83, y44);
                g.DrawString("支出", x13 + 156, y44);
                int y45 = p9[WNDRET_BOX_TOP];
                long inc = 0;
                long dec = 0;
                // recordReports_[page_] holds incomes in row 0 and expenses in row 1, with one
                // column for each of the eight report lines drawn below.
                long[][] r = this.apdat_.recordReports_[this.page_];
                for (int i7 = 0; i7 <= 7; i7++)
                {
                    int y46 = y45 + 9 + (i7 * 16);
                    string label2 = AppData.REPORTTEXT[i7];
                    long ii2 = r[0][i7];
                    long dd = r[1][i7];
                    // Both totals add every line, even when that line's flag hides the amount from
                    // its column.
                    inc += ii2;
                    dec += dd;
                    g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString(LF("10,,+1"), label2, x13 + 53, y46, 4);
                    // Bits 1 and 2 of REPORTFLAGS[i7], checked through BitUtil.Check, decide
                    // whether the income amount and the expense amount are drawn for that line.
                    if (BitUtil.Check(AppData.REPORTFLAGS[i7], 1))
                    {
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 230));
                        g.DrawString(LF("10,,+1"), YEN(ii2), x13 + 119, y46, 4);
                    }
                    if (BitUtil.Check(AppData.REPORTFLAGS[i7], 2))
                    {
                        g.SetColor(Graphics.GetColorOfRGB(230, 30, 30));
                        g.DrawString(LF("10,,+1"), YEN(dd), x13 + 197, y46, 4);
                    }
                    g.SetColor(Graphics.GetColorOfRGB(240, 240, 255));
                    g.DrawLine(x13 + 24, y46 + 12, p9[WNDRET_BOX_RIGHT] - 6, y46 + 12, 1.0f);
                }
                int y47 = GetBoxFooterY(p9[WNDRET_BOX_BOTTOM]);
                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                g.DrawString("合計", x13 + 53, y47, 4);
                g.SetColor(Graphics.GetColorOfRGB(30, 30, 230));
                g.DrawString(YEN(inc), x13 + 119, y47, 4);
                g.SetColor(Graphics.GetColorOfRGB(230, 30, 30));
                g.DrawString(YEN(dec), x13 + 197, y47, 4);
            }
            else if (this.type_ == TYPE_FACILITY_GROUP_LIST)
            {
                // Facility list. list1_ holds chip model ids, and an entry of -1 is the all row,
                // which totals every group in the list.
                int[] p10 = DrawWindow(g, 218, 186, "施設の一覧", 8, 24, 21, WNDFLAG_BOX);
                int x14 = p10[WNDRET_BOX_LEFT] + 10;
                int y48 = GetBoxHeaderY(p10[WNDRET_BOX_TOP]);
                DrawScroll(g, p10, this.list1_.Length, 7, 0, 131072);
                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("名前", p10[WNDRET_BOX_LEFT] + 10, y48);
                g.DrawString("建築", p10[WNDRET_BOX_RIGHT] - 90, y48, 4);
                g.DrawString("先月利益", p10[WNDRET_BOX_RIGHT] - 10, y48, 4);
                int y49 = p10[WNDRET_BOX_TOP] + 7;
                // The loop always runs seven times, and rows past the end are skipped, so y49 only
                // moves for rows that are drawn.
                for (int i8 = 0; i8 < 7; i8++)
                {
                    int no5 = this.scrollValue_ + i8;
                    if (no5 < this.list1_.Length)
                    {
                        ChipModel chipModel = null;
                        if (this.list1_[no5] != -1)
                        {
                            chipModel = this.apdat_.chipModels_[this.list1_[no5]];
                        }
                        if (this.select_ == no5)
                        {
                            g.SetColor(this.apdat_.COLOR_SELECT_BG);
                            g.FillRect(x14 - 1, y49 - 1, ((p10[WNDRET_BOX_RIGHT] - 10) - x14) + 1, 14.0f);
                        }
                        int xx5 = x14;
                        GameView.AddTouch(g, 11, xx5 - 1, y49 - 1, ((p10[WNDRET_BOX_RIGHT] - 10) - xx5) + 2, 14, 131072 | no5);
                        string name = "全て";
                        if (chipModel != null)
                        {
                            name = chipModel.name_;
                        }
                        if (chipModel != null)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        }
                        else
                        {
                            g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                        }
                        g.DrawString(LF("10,,+1"), name, x14, y49);
                        int num = 0;
                        int profit = 0;
                        if (chipModel == null)
                        {
                            // For the all row, the count is the sum of the modelTable_ vector
                            // sizes, and profit adds lastMonthProfit_ for every real entry without
                            // skipping the value -1.
                            for (int ii3 = 0; ii3 < this.list1_.Length; ii3++)
                            {
                                int no6 = this.list1_[ii3];
                                if (no6 != -1)
                                {
                                    num += ((java.util.Vector<object>) this.apdat_.map_.modelTable_[no6]).Size();
                                    profit += this.apdat_.chipModels_[no6].lastMonthProfit_;
                                }
                            }
                        }
                        else
                        {
                            // A single group's count is the size of its modelTable_ vector, looked
                            // up by the chip model id.
                            num = ((java.util.Vector<object>) this.apdat_.map_.modelTable_[chipModel.id_]).Size();
                            profit = chipModel.lastMonthProfit_;
                        }
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(LF("10,,+1"), LT("", (long) num), p10[WNDRET_BOX_RIGHT] - 90, y49, 4);
                        // Profits below zero are drawn in red, and zero or above in the default
                        // dark colour.
                        if (((long) profit) < 0)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        }
                        else
                        {
                            g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        }
                        g.DrawString(LF("10,,+1"), YEN(profit), p10[WNDRET_BOX_RIGHT] - 10, y49, 4);
                        if (this.select_ == no5)
                        {
                            this.apdat_.resCom_.seb[11].Draw(g, x14 - 10, y49 + 6, this.apdat_.resCom_.img, -1);
                        }
                        y49 += 16;
                    }
                }
                int y50 = GetBoxFooterY(p10[WNDRET_BOX_BOTTOM]);
                g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
                g.DrawString("合計", x14, y50);
                int profit2 = 0;
                // The footer total skips models whose lastMonthProfit_ is exactly -1, so it can
                // differ from the all row, which adds every value.
                for (int i9 = 0; i9 < this.list1_.Length; i9++)
                {
                    if (this.list1_[i9] != -1)
                    {
                        ChipModel chipModel2 = this.apdat_.chipModels_[this.list1_[i9]];
                        if (chipModel2.lastMonthProfit_ != -1)
                        {
                            profit2 += chipModel2.lastMonthProfit_;
                        }
                    }
                }
                g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                // The type count subtracts one for the all entry, with ClampMin at 0 applied, so
                // an empty list does not produce -1.
                g.DrawString(LT("<0>種類", (long) AppData.ClampMin(this.list1_.Length - 1, 0)), x14 + 65, y50, 4);
                if (((long) profit2) < 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                }
                g.DrawString(YEN(profit2), p10[WNDRET_BOX_RIGHT] - 10, y50, 4);
            }
            else
            {
                // Every type not matched above goes to _draw4, which continues the same dispatch
                // on type_.
                _draw4(g);
            }
        }
    }
}
