/*
 * Helpers for the sub-window form, and for how it behaves in each window type. They draw
 * digit-entry boxes, commands and selections, pick the soft-key labels, build text layouts, sort
 * characters, prepare a war and fill the z-sorted stage drawing list. They also draw equipment
 * stats, map touch values to fields and switch build categories by touch. Most methods read or
 * change the shared selection state (type_, mode_, select_, page_, buildCategory_, value1_, tab_),
 * so touch and soft-label logic must stay in step with the drawing code. GetTouchValue and
 * SetTouchValue mirror each other on the upper 16 bits of a touch id, so a case added to one needs
 * the matching case in the other.
 */
namespace form {

    using System;
    using bririlin.common.cfg;
    using bririlin.unity;
    using bririlin.unity.form;
    using bririlin.unity.ui;
    using bririlin.unity.surface;
    using bririlin.unity.util;
    using java.lang;
    using java.util;
    using main;
    using data;
    using game;


    public partial class SubForm : MyFormBase {

        /// <summary>
        /// Draws a fig-digit number right-aligned at right, with each digit taking 10 px; width =
        /// 10*fig - 2, so fig=3 gives 28 and left = right-28. When active and not in input mode,
        /// the whole field is filled with a 1 px border. In input mode, only the digit at inputFig_
        /// (0 = rightmost) is lit; the number is drawn last in every case, over any highlight.
        /// </summary>
        public void DrawInputValue(Graphics g, int right, int top, int value, bool inputMode, bool active, int fig) {
            g.SetColor(apdat_.COLOR_SELECT_BG);
            int width = 10 * fig - 2;
            int heightL = 10 + 2;
            int left = right - width;
            if (active) {
                if (!inputMode) {
                    //四角形
                    g.FillRectPoint(left - 1, top - 1, right + 1, top + heightL + 1);
                }
                else {

                    // Left edge of the digit being edited, counted from the right: inputFig_=0
                    // gives right-8 and inputFig_=1 gives right-18, and the lit box is 8 px wide
                    // plus a 1 px border.
                    int digitLeft = right - ((inputFig_ + 1) * 10 - 2);
                    // 明るく表示
                    g.SetColor(apdat_.COLOR_SELECT_BG);
                    g.FillRectPoint(digitLeft - 1, top - 1, digitLeft + 8 + 1, top + heightL +1);

                    // The cursor arrows appear only on the topmost form, so a covered form shows
                    // the lit digit without the arrows.
                    if (apdat_.IsTopForm(this)) {
                        int arrowY = top + 4;
                        apdat_.resCom_.DrawSebAnchor(g, left - 3, arrowY, 27, 0, 4);
                        apdat_.resCom_.DrawSebAnchor(g, right + 3, arrowY, 27, 1, 1);
                        // The up and down anchors sit at digitLeft+4, the middle of the 8 px
                        // digit, just above and below the lit box.
                        apdat_.resCom_.DrawSebAnchor(g, digitLeft + 4, top - 3, 27, 2, 66);
                        apdat_.resCom_.DrawSebAnchor(g, digitLeft + 4, top + heightL + 3, 27, 3, 18);

                    }
                }
            }

            apdat_.DrawNumImage(g, 33, value, right,  top, 2, 4);
        }
        
        public bool IsMenu() {
            // Column 3 of the type's config row is the menu flag; columns 0 and 1 are the default
            // left and right soft-label indices used by SetSoftlabel.
            return configData_[type_][3] == 1;
        }

        /// <summary>
        /// Header text sits 16 px above the box, e.g. a boxTop of 100 gives 84.
        /// </summary>
        public static int GetBoxHeaderY(int boxTop) {
            return boxTop - 15 - 1;
        }
        
        /// <summary>
        /// Footer text starts 4 px below the box bottom, e.g. a boxBottom of 200 gives 204.
        /// </summary>
        public static int GetBoxFooterY(int boxBottom) {
            return boxBottom + 3 + 1;
        }
        
        /// <summary>
        /// The DrawCommand overloads fill in anchor 0 and margin 1 when not given. They forward to
        /// apdat_ together with this form and loopCounter_, and return apdat_'s int array
        /// unchanged.
        /// </summary>
        public int[] DrawCommand(Graphics g, string str, int x, int y, bool active, bool cursor) {
            return DrawCommand(g, str, x, y, 0, active, 1, cursor);
        }
        
        public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, bool cursor) {
            return DrawCommand(g, str, x, y, anchor, active, 1, cursor);
        }

        public int[] DrawCommand(TextFormat lf, Graphics g, string str, int x, int y, int anchor, bool active, bool cursor) {
            return DrawCommand(lf, g, str, x, y, anchor, active, 1, cursor);
        }

        public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor) {
            return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
        }

        public int[] DrawCommand(TextFormat lf, Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor) {
            return apdat_.DrawCommand(lf, g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
        }

        public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, int color) {
            return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_, color);
        }

        public int[] DrawCommand(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor) {
            return apdat_.DrawCommand(g, str, x, y, w, anchor, active, cursor, this, loopCounter_);
        }

        /// <summary>
        /// A SubForm never reports itself as the main window.
        /// </summary>
        public override bool CheckMainWindow() {
            return false;
        }

        /// <summary>
        /// Starts from the config row's default left and right label indices, lets later checks
        /// overwrite the left one (and both for the inventory) by type and state, then looks both
        /// up in AppData.softLabels_. A type-specific override replaces the trial-menu value 5 when
        /// its own condition holds.
        /// </summary>
        public void SetSoftlabel() {
            int leftLabel = configData_[type_][0];
            int rightLabel = configData_[type_][1];

            //制限版はメニューの決定キー操作不可
            if (Config.TRIAL_VERSION && IsMenu()) {
                leftLabel = 5;
            }
            
            if (type_ == 17)
            {
                // 建築
                int[][] buildList = buildList_[buildCategory_];
                // select_ is bounds-checked before indexing, since the cursor can sit past the
                // last entry. An entry with a non-negative first column whose chip model (column
                // 1) has flag 64 gets label 7.
                if (select_ < buildList.Length && buildList[select_][0] >= 0 && apdat_.chipModels_[buildList[select_][1]].Check(64) )
                {
                    leftLabel = 7;
                }
            }
            else if (type_ == 21)
            {
                // チーム
                int tabType = tabs_[tab_];
                if (tabType == 0)  // メンバー情報
                {
                    if (mode_ == 1 || mode_ == 2)
                    {
                        // Only the first four rows are equipment slots of the character at
                        // list1_[page_]; -1 marks an empty slot, which keeps the default label.
                        if (select_ < 4 && apdat_.characters_[list1_[page_]].equip_[select_] != -1)
                        {
                            leftLabel = 8;
                        }
                    }
                }
            }
            else if (type_ == 33)
            {
                // インベントリー
                if (mode_ != 0) {
                    // アイテムオプションのときは戻るを無効に
                    leftLabel = rightLabel = 0;
                }
                // The flag for the selected item is stored at save_.ints[28 + item index], and a
                // value of 1 switches the left label to 15; this can happen only in mode 0, so it
                // never undoes the disabling above.
                if (mode_ == 0 && apdat_.save_.ints[28 + list1_[select_]] == 1)
                {
                    // 修理可能マーク
                    leftLabel = 15;
                }            
            }
            else if (type_ == 18)
            {
                // 建築
                if (mapchip_ != null && mapchip_.Check(1048576))
                {
                    // A null mapchip_ skips the check and keeps the default label.
                    leftLabel = 9;
                }
            }
            else if (type_ == TYPE_EQUIP)
            {
                // 装備変更
                if (select_ < qlist1_[page_].Length)
                {
                    // Only special-category items (category 4) whose equipSpecial_[0] is 1 get
                    // label 7; the bounds check guards pages with fewer items than select_.
                    ItemData item = apdat_.itemData_[qlist1_[page_][select_]];
                    if (item.category_ == 4 && item.equipSpecial_[0] == 1) {
                        leftLabel = 7;
                    }
                }
            }

            SetSoftLabel(AppData.softLabels_[leftLabel], AppData.softLabels_[rightLabel], null, null);
        }
        /// <summary>
        /// The DrawSelect overloads mirror DrawCommand: anchor 0 and margin 1 by default, forwarded
        /// to apdat_ together with this form and loopCounter_.
        /// </summary>
        public int[] DrawSelect(Graphics g, string str, int x, int y, bool active, bool cursor) {
            return DrawSelect(g, str, x, y, 0, active, 1, cursor);
        }

        public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, bool cursor) {
            return DrawSelect(g, str, x, y, anchor, active, 1, cursor);
        }

        public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor) {
            return apdat_.DrawSelect(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
        }
        
        public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, int color) {
            return apdat_.DrawSelect(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_, color);
        }

        public int[] DrawSelect(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor) {
            return apdat_.DrawSelect(g, str, x, y, w, anchor, active, cursor, this, loopCounter_);
        }

        /// <summary>
        /// Sets the first RGB triple when b is true and the second one otherwise.
        /// </summary>
        internal void SetColor(Graphics g, bool b, int r1, int g1, int b1, int r2, int g2, int b2) {
            if (b) {
                g.SetColor(r1, g1, b1);
            }
            else {
                g.SetColor(r2, g2, b2);
            }
        }
        
        /// <summary>
        /// The shorter overloads default text to null and autoScale to true.
        /// </summary>
        internal static TextLayout CreateTextLayout(int width, int height, int speed, int color, int lineSpace) {
            return CreateTextLayout(width, height, speed, color, lineSpace, null);
        }

        internal static TextLayout CreateTextLayout(int width, int height, int speed, int color, int lineSpace, string text) {
            return CreateTextLayout(width, height, speed, color, lineSpace, text, true);
        }
        
        /// <summary>
        /// The second TextLayout constructor argument is always true here. Text is set only when
        /// non-null, so a null text gives an empty layout of the given size, speed, colour and line
        /// spacing.
        /// </summary>
        internal static TextLayout CreateTextLayout(int width, int height, int speed, int color, int lineSpace, string text, bool autoScale) {

            TextLayout lf = new TextLayout(autoScale, true);
            lf.SetSize(width, height);  
            lf.SetSpeed(speed);
            lf.SetColor(color);
            lf.SetLineSpace(lineSpace);
            lf.SetTextCheckSize(-1);
            if (text != null) {
                lf.SetText(text);
            }           
            return lf;
        }
        /// <summary>
        /// In-place bubble sort of a Vector of boxed character indices by GetStatus(status). Each
        /// outer pass walks from the end toward i and swaps adjacent out-of-order pairs, so
        /// position i ends with the smallest value (ascending) or the largest (descending). The
        /// comparison is strict, so equal statuses keep their order; lists of 0 or 1 entries are
        /// left untouched.
        /// </summary>
        internal void SortCharaList(Vector indexList, int status, bool ascendingOrder) {

            for (int i = 0; i < indexList.Size() - 1; i++) {
                for (int j = indexList.Size() - 1; j > i; j--) {
                    Character prevChara = apdat_.characters_[((JInteger)indexList.ElementAt(j - 1)).IntValue()];
                    Character nextChara = apdat_.characters_[((JInteger)indexList.ElementAt(j)).IntValue()];
                    if (ascendingOrder ? prevChara.GetStatus(status) > nextChara.GetStatus(status) : prevChara.GetStatus(status) < nextChara.GetStatus(status)) {
                        AppData.ArrayChange(indexList, j - 1, j);
                    }
                }
            }
        }
        /// <summary>
        /// Stores the member array itself as warBattleForce_ and saves it to save_.strs[4] as
        /// comma-separated indices, e.g. {3,7,12} becomes "3,7,12" and an empty array gives an
        /// empty string. Each member's field Human is then cleared and removed and the character
        /// set to state 3 before StartWar runs.
        /// </summary>
        private void WarReady(LordData lord, int[] member) {

            apdat_.warBattleForce_ = member;

            apdat_.save_.strs[4] = string.Empty;
            for (int i = 0; i < apdat_.warBattleForce_.Length; i++) {
                if (i != 0)
                    apdat_.save_.strs[4] += ",";
                apdat_.save_.strs[4] += apdat_.warBattleForce_[i];
            }

            // 戦闘出陣メンバーを記録
            for (int i = 0 ; i < member.Length; i++) {
                Character chara = apdat_.characters_[member[i]];
                Human human = apdat_.SearchHuman(chara.id_);
                human.ClearQueue();
                human.ClearScript();
                apdat_.RemoveHuman(human);
                chara.ChangeState(3);   // 行動終了状態
            }

            apdat_.StartWar(lord);
        }

        /// <summary>
        /// Rebuilds the z-sort drawing list from scratch for one stage. Each object row can repeat
        /// horizontally and place several copies vertically, and each copy is inserted with a depth
        /// from its scroll layer and height.
        /// </summary>
        public void MakeZStageObject(StageData stage, int dx, int dy, int dw, int dh, int offset, int timezone) {

            // 描画キャッシュクリア
            apdat_.ClearZSortObjects();

            // ステージの背景・オブジェクトを描画
            // 描画したスプライトを記録
            int alpha = 255;
            // The half alpha for timezone 1 applies only when an object has no image of its own
            // for that timezone and falls back to image 0.
            if (timezone == 1) {
                alpha = 128;
            }
            int left = dx;
            // The vertical origin is the bottom of the drawing area plus offset; each copy is then
            // raised or lowered by yOffset.
            int top = dy + dh + offset;

            for (int i = 0; i < stage.objects_.Length; i++) {
                // Row layout: [0] object data index (empty or -1 means skip), [1] start x, [2] y
                // base (0 means use the object's coord_[1]), [3] repeat width, then pairs from
                // index 4 whose second element is a y coordinate.
                int[] map = stage.objects_[i][0];
                if (map.Length == 0 || map[0] == -1) {
                    continue;
                }
                StageObjectData stageObj = apdat_.stageObjectData_[map[0]];
                int mw = map[3];
                // With no repeat width in the row, an object with flag 4 repeats at its own
                // width_; if mw stays 0, the break below stops the loop after one copy, since j +=
                // 0 would never end.
                if (mw == 0) {
                    if (stageObj.Check(4)) {
                        mw = stageObj.width_;
                    }
                }
                // Tiles start at map[1] and continue while j < dw + mw, so one extra tile may pass
                // the right edge. For example, start 0, mw 64 and dw 200 give x = 0, 64, 128, 192
                // and 256.
                for (int j = map[1]; j < dw + mw; j += mw) {
                    for (int k = 4; k < map.Length; k += 2) {
                        int coord = map[k + 1];
                        if (map[2] == 0) {
                            coord += stageObj.coord_[1];
                        }
                        else {
                            coord += map[2];
                        }
                        // Each scroll_ step above 1 shifts depth by -100000. Type 0 objects get a
                        // fixed -50000 within their layer, and others get (coord_[0] - coord)*100;
                        // for example scroll_ 1, coord_[0] 50 and coord 30 give z = 2000.
                        int z = (stageObj.scroll_ - 1) * -100000;
                        if (stageObj.type_ == 0) {
                            z += -50000;
                        }
                        else {
                            z += (-coord + stageObj.coord_[0]) * 100;
                        }
                        int yOffset = stageObj.coord_[0] - coord;

                        // An image for the current timezone is drawn at full opacity; otherwise
                        // image 0 is drawn with the alpha chosen above.
                        if (stageObj.image_[timezone] != -1) {
                            apdat_.InsertGameObject(0, 17, -1, z, 0, stageObj.image_[timezone], left + j, top + yOffset);
                        }
                        else {
                            apdat_.InsertGameObject(0, 17, -1, z, 0, stageObj.image_[0], left + j, top + yOffset, 0 ,  -1, alpha);
                        }
                    }
                    if (mw == 0) {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a horizontal rule across the box at y and a vertical divider 40 px from the box's
        /// left edge down to near the bottom. A null item leaves just these lines. Otherwise it
        /// writes the item's kind label and its non-zero stat modifiers in a two-column grid.
        /// </summary>
        private void DrawEquipItemSpeck(Graphics g, int[] wnd, int y, ItemData item) {

            g.SetColor(apdat_.COLOR_RULED_LINE);
            g.DrawLine(wnd[WNDRET_BOX_LEFT] + 2, y, wnd[WNDRET_BOX_RIGHT] - 3, y, 1f);
            g.DrawLine(wnd[WNDRET_BOX_LEFT] + 10 + 24 + 6, y, wnd[WNDRET_BOX_LEFT] + 10 + 24 + 6, wnd[WNDRET_BOX_BOTTOM] - 3, 1f);

            y += 4;
            if (item == null) {
                return;
            }
            string armsType = string.Empty;
            // Weapons (category 1) show their weapon-type name, and categories 3, 2 and 4 show the
            // fixed labels for body, head and special; other categories show nothing.
            if (item.category_ == 1)
                armsType = ItemData.ARMSTYPENAME[item.armsType_];
            else if (item.category_ == 3)
                armsType = "体";
            else if (item.category_ == 2)
                armsType = "頭";
            else if (item.category_ == 4)
                armsType = "特殊";
            int x = wnd[WNDRET_BOX_LEFT] + 10;
            g.SetColor(60, 100, 200);
            g.DrawString(LF("10,,+1"), armsType, x + 12, y, 2);
            x += 44;

            // Head and body armour use the armour stat list; every other category uses the weapon
            // stat list.
            int[] statusList = (item.category_ == 3 || item.category_ == 2) ? ItemData.EQUIPAROMOR_STATUS : ItemData.EQUIPARMS_STATUS;

            int count = 0;
            for (int i = 0; i < statusList.Length; i++) {
                int s = statusList[i];
                if (item.equipStatus_[s] == 0)
                    continue;

                // Zero-valued stats are skipped without using a slot, so count alone sets each
                // shown stat's grid cell; st[0] is the name x and st[1] the value x.
                int[] st = apdat_.GetEvenlyDivisionArea(x, wnd[WNDRET_BOX_RIGHT] - 15, 20, count, 2);

                g.SetColor(60, 100, 200);
                // Statuses 4 and 5 use the shortened names table.
                if (s == 4 || s == 5) {
                    g.DrawString(LF("10,,+1"), Character.STATUSNAME_OMIT[s], st[0], y);                    
                }
                else {
                    g.DrawString(LF("10,,+1"), Character.STATUSNAME[s], st[0], y);
                }

                // Negative modifiers are drawn in red and positive ones get a "+", e.g. 3 shows
                // "+3" and -2 shows "-2" in red.
                if (item.equipStatus_[s] < 0) {
                    g.SetColor(200, 0, 0);
                }
                else {
                    g.SetColor(30, 30, 30);
                }
                g.DrawString(LF("10,,+1"), (item.equipStatus_[s] > 0 ? "+" : string.Empty) + item.equipStatus_[s] , st[1], y, 4);
                count++;
            }
            // Throw power is drawn with its own label in grid cell 0 whenever it is non-zero.
            if (item.throwOffense_ != 0) {
                int[] st = apdat_.GetEvenlyDivisionArea(x, wnd[WNDRET_BOX_RIGHT] - 15, 20, 0, 2);
                g.SetColor(60, 100, 200);
                g.DrawString(LF("10,,+1"), "威力", st[0], y);
                g.SetColor(30, 30, 30);
                g.DrawString(LF("10,,+1"), item.throwOffense_, st[1], y, 4);
                count++;
            }
        }

        /// <summary>
        /// The upper 16 bits of type choose the field: 0x20000 select_, 0x40000 scrollValue_,
        /// 0x50000 buildCategory_, 0xD0000 value1_, 0x100000 tab_, 0x160000 select_ and value1_
        /// packed, 0x170000 page_. Other ids go to the base class with the masked type.
        /// </summary>
        public override int GetTouchValue(int type, int index) {
            type = (int)((long)type & 0xffff0000);
            switch (type) {
            case 131072:
                return select_;
            case 262144:
                return scrollValue_;
            case 327680:
                return buildCategory_;
            case 851968:
                return value1_;
            case 1048576:
                return tab_;
            case 1441792:
                Log.Info("タッチ1", null);
                // select_ and value1_ are each cast to a signed byte before BitUtil.Join, so
                // values outside -128..127 do not survive the round trip through SetTouchValue.
                return BitUtil.Join((sbyte) select_, (sbyte) value1_);
            case 1507328:
                return page_;
            }
            return base.GetTouchValue(type, index);
        }

        public override void SetTouchValue(int type, int value) {
            type = (int) (type & 0xffff0000);
            switch (type) {
            case 131072:
                select_ = value;
                break;
            case 262144:
                scrollValue_ = value;
                break;
            case 327680:
                buildCategory_ = value;
                break;
            case 851968:
                value1_ = value;
                break;
            case 1048576:
                tab_ = value;
                break;
            case 1441792:
                Log.Info("タッチ2", null);
                // Reverses the packed case: the low 16 bits are split, with element 0 going to
                // select_ and element 1 to value1_.
                select_ =  BitUtil.Split((short)value)[0];
                value1_ =   BitUtil.Split((short)value)[1];
                break;
            case 1507328:
                page_ =  value;
                break;
            default:
                base.SetTouchValue(type, value);
                break;
            }
        }

        /// <summary>
        /// Touch handling applies only to the build window (type 17); all other types return true
        /// straight away. Touching a category tab (component 3 with id 0x50000|category) or a side
        /// arrow (component 19) gives a category step. Both return false, and the step is applied
        /// below.
        /// </summary>
        public override bool OnTouchEvent(TouchEvent e) {
            TouchComponent touchComponent = e.component;
            if (type_ == 17) {
                bool result = true;
                int delta = 0;
                switch (touchComponent.id) {
                    case 3:
                        if ((long) (touchComponent.value & 0xffff0000) != 327680L) {
                            break;
                        }
                        if (e.type == 1 || e.type == 2) {
                            // A press (event 1 or 2) on a tab gives the distance to that tab's
                            // category, from the low 16 bits of its value.
                            delta = (touchComponent.value & 65535) - buildCategory_;
                        }
                        result = false;
                        break;
                    case 19:
                        if (e.type == 5) {
                            surface.TouchEffect effect = view_.AddEffect(0, touchComponent.paintX, touchComponent.paintY,
                                touchComponent.value == 16 ? 2 : 3, touchComponent);
                            // Arrow value 16 steps left with an effect moving at -10; any other
                            // arrow value steps right.
                            if (touchComponent.value == 16) {
                                effect.vx_ = -10f;
                                delta = -1;
                            }
                            else {
                                effect.vx_ = 10f;
                                delta = 1;
                            }
                            result = false;
                        }
                        break;
                }

                if (delta != 0) {
                    int prevCategory = buildCategory_;
                    // Wraps over the three categories: category 0 with delta -1 gives 2, and
                    // category 2 with +1 gives 0; the +3 keeps the sum non-negative for deltas
                    // down to -3.
                    buildCategory_ = (buildCategory_ + delta + 3) % 3;
                    // The list shows two entries per row, so the last scroll row is ceil(n/2) - 1,
                    // e.g. 5 entries give 2.
                    scrollMaximum_ = (buildList_[buildCategory_].Length + 1)/2 - 1;
                    scrollValue_ = 0;
                    select_ = 0;
                    // Recomputes the left soft label as SetSoftlabel's build branch does for
                    // select_ 0, but only when the category actually changed.
                    if (prevCategory != buildCategory_) {
                        if (select_ < buildList_[buildCategory_].Length &&
                            buildList_[buildCategory_][select_][0] != -1 &&
                            apdat_.chipModels_[buildList_[buildCategory_][select_][1]].Check(64)) {
                            SetSoftLabel(AppData.softLabels_[7], AppData.softLabels_[configData_[type_][1]], null, null);
                        }
                        else {
                            SetSoftLabel(AppData.softLabels_[configData_[type_][0]], AppData.softLabels_[configData_[type_][1]], null, null);
                        }
                        
                    }
                    // Plays the tab effect on the newly selected category's tab when that
                    // component exists.
                    TouchComponent component = view_.GetComponent(3, 327680 | buildCategory_);
                    if (component != null) {
                        view_.AddEffect(1, component.paintX, component.paintY, -1, component);
                    }
                }
                return result;
            }
            return true;
        }

        /// <summary>
        /// The parent link and index let UpdateMenuLayout place the submenu level with its parent's
        /// entry.
        /// </summary>
        public SubForm MakeSubMenu(int type, int x, int y, int menuIndex) {
            SubForm subFeatureMenu = new SubForm(type, x, y);
            subFeatureMenu.submenuParent_ = this;
            subFeatureMenu.submenuIndex_ = menuIndex;
            return subFeatureMenu;
        }
        
        /// <summary>
        /// Chooses 24 or 26 px rows depending on whether the menu, or a submenu's parent, fits the
        /// usable height. It then aligns a submenu with its parent entry.
        /// </summary>
        public void UpdateMenuLayout() {

            //仮想画面サイズ
            int h = view_.GetGameHeight();
            
            // バーチャルパッド領域
            if (pad_.GetMode() == 2) {
                // In pad mode 2 the virtual pad's height (44 scaled from pad to view ratio, plus
                // 10) is removed from the usable height.
                h -= (int) (44f * pad_.GetScaleRatio() / view_.GetScaleRatio() + 10f);
            }

            // とりあえず単純に全部入るか確認
            int lastMenuHeight = y_ + menus_.Length * 26;
            if (submenuParent_ != null) {
                // For a submenu the fit test uses the parent's rows at 25 px instead of its own
                // rows.
                lastMenuHeight = submenuParent_.y_ + submenuParent_.menus_.Length * 25;
            }
            if (h < lastMenuHeight) {
                menuHeight_ = 24;
            }
            else {
                menuHeight_ = 26;
            }

            // メニュー位置決め
            if (submenuParent_ != null) {
                // Rows overlap by 1 px, so index 3 with 26 px rows starts 75 px below the parent's
                // top.
                y_ = submenuParent_.y_ + submenuIndex_ * (menuHeight_ - 1);
            }
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public object[] GetNotes() {

            return null;

        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

    }
}
