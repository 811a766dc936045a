/*
 * Advances the in-game clock and runs the work tied to it. It also holds the game screen's cursor
 * movement, map sprite layout, a small command queue and the build/destruct grid setup.
 * ProgressTime adds seconds to the save counters and carries them through a four-step, a
 * twelve-step and an open-ended counter. It then compares before/after values to run
 * once-per-boundary work: profit rollover, upkeep, report resets, resource reloads, countdown
 * timers and events. MoveCursor turns key, edge-touch and touch-inertia input into cursor and
 * camera moves that speed up the longer a direction is held, while the Add* methods queue
 * int-array commands that Script drains from the front.
 */
using main;
using java.util;
using java.lang;
using game;
using data;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.util;
using bririlin.unity.m3d4.util3d;

namespace form
{
    /// <summary>
    /// 売買ゲーム画面
    /// </summary>
    public partial class GameForm
    : MyFormBase
    {
        //--------------------------------------------------------------
        public void ProgressTime(int add, int frameCount)
        {
            // The calendar counters are captured before anything changes, and each boundary check
            // below compares these copies against the updated save values, so this block must stay
            // ahead of the increment.
            int lastTimeL = apdat_.save_.ints[8];
            // This is the index of the 21600-second quarter of the 86400-second counter, e.g.
            // 30000 / 21600 = 1; a change in this value later restarts the timer at index 18.
            int lastSeasonL = apdat_.save_.ints[8] / (60 * 60 * 6);
            int lastDay = apdat_.save_.ints[5];
            int lastMonth = apdat_.save_.ints[6];
            int lastSeason = apdat_.save_.ints[7];
            int lastTime = apdat_.GetTime();
            int lastSeasonTime = apdat_.GetSeasonTime();
            int lastSeasonTimeH = lastSeasonTime / 3600;

            // errLine_ is set to a new marker at each phase, recording how far the method got.
            errLine_ = 10000;
            //カウントアップ
            apdat_.save_.ints[8] += add;
            // This total counts calls rather than seconds, and it stops at int.MaxValue instead of
            // wrapping.
            apdat_.save_.ints[27] = AppData.ClampMax(apdat_.save_.ints[27]+1, int.MaxValue);	// total time

            // Index 25 holds the item under research, or -1 for none; index 26 is its progress,
            // kept in the same units as add.
            if (apdat_.save_.ints[25] != -1) {
                ItemData item = apdat_.itemData_[apdat_.save_.ints[25]];

                // Progress is clamped to labTimeMax_, so it can reach the target but never exceed
                // it.
                apdat_.save_.ints[26] = AppData.ClampMax(apdat_.save_.ints[26] + add, item.labTimeMax_);
                if (apdat_.save_.ints[26] >= item.labTimeMax_) {
                    // Completion only proceeds when no popup is queued; otherwise progress is held
                    // one short of the target, so the next call reaches it again and retries.
                    if (apdat_.popupMessages_.elementCount <= 0) {
                        // Inside this branch the count is zero; it is compared after
                        // ChangeState(3) to detect a popup that call queued.
                        int popupMessageCount = apdat_.popupMessages_.elementCount;
                        item.ChangeState(3);
                        if (item.CheckEquip()) {
                            // When the item is equipped, the popup just added by ChangeState is
                            // dropped in favour of dialog 26 and the "received" message added
                            // next.
                            if (popupMessageCount != apdat_.popupMessages_.elementCount) {
                                apdat_.popupMessages_.RemoveElementAt(apdat_.popupMessages_.elementCount-1);
                            }
                            SubForm s = new SubForm(26);
                            s.itemData_ = item;
                            Push(s);
                            apdat_.ExecEvent(169);
                            item.stock_++;
                            apdat_.AddPopupMessage(0, LT("『<co=0,0,200><0></co>』を貰いました", item.name_));
                        }
                        // The item's script runs for every completed item, equipped or not, before
                        // the research slot is cleared.
                        apdat_.ExecuteScript(item.execsScript_, true, item.name_, null, 0);
                        if (item.category_ == 7) {
                            SubForm s = new SubForm(25);
                            s.itemData_ = item;
                            Push(s);
                        }
                        // Clearing the slot ends the research, while the progress at index 26
                        // keeps its final value.
                        apdat_.save_.ints[25] = -1;
                    } else {
                        apdat_.save_.ints[26] = item.labTimeMax_-1;
                    }
                }
            }
            // March progress advances only while both a war lord and a march length are set, and
            // it is clamped to that length.
            if (apdat_.warLord_ != -1 && apdat_.warMarchTimeMax_ != -1) {
                apdat_.warMarchTime_ = AppData.ClampMax(apdat_.warMarchTime_ + add, apdat_.warMarchTimeMax_);
            }

            //秒から日付に変換
            errLine_ = 10001;
            // Carries whole 86400-second blocks: index 8 keeps the remainder, and index 7 counts
            // blocks, wrapping at 4 into index 6, which wraps at 12 into index 5. Example: 86000
            // plus an add of 1000 gives 87000, so one pass leaves 600 and bumps index 7; a large
            // add loops several times.
            while (apdat_.save_.ints[8] >= 86400) {
                apdat_.save_.ints[7]++;
                apdat_.save_.ints[8] -= 86400;
                if (apdat_.save_.ints[7] >= 4) {
                    apdat_.save_.ints[7] = 0;
                    apdat_.save_.ints[6] ++;
                    if (apdat_.save_.ints[6] >= 12) {
                        apdat_.save_.ints[6] = 0;
                        apdat_.save_.ints[5] ++;
                    }
                }
            }
            // Any change of index 7 requests an autosave; the flag is only ever set here.
            if (lastSeason != apdat_.save_.ints[7]) {
                autoSave_ = true;
            }

            errLine_ = 10002;
            int time = apdat_.GetTime();
            int seasonTime = apdat_.GetSeasonTime();
            int seasonTimeH = seasonTime / 3600;
            int tmpTimeL = apdat_.save_.ints[8];
            int nextSeasonL = apdat_.save_.ints[8] / (60 * 60 * 6);

            // The timers at indices 18 to 21 start on a quarter change, an index-7 change, an
            // index-6 change and every third index-6 change, running 40, 80, 120 and 160 calls.
            // They are decremented later in this same call, so a fresh 40 is already 39 on return.
            if (lastSeasonL != nextSeasonL) {
                apdat_.save_.ints[18] = 40;
            }
            if (lastSeason != apdat_.save_.ints[7]) {
                apdat_.save_.ints[19] = 80;
            }
            /* 月替わり */
            if (lastMonth != apdat_.save_.ints[6]) {
                apdat_.save_.ints[20] = 120;
                // Index-6 values 0, 3, 6 and 9 (those divisible by 3) also start the index-21
                // timer.
                if (apdat_.save_.ints[6] % 3 == 0) {
                    apdat_.save_.ints[21] = 160;
                }
                /* 収益計算 */
                for (int i = 0; i < apdat_.chipModels_.Length; i++) {
                    if (apdat_.chipModels_[i] == null) { continue; }
                    ChipModel cmodel = apdat_.chipModels_[i];
                    cmodel.lastMonthProfit_ = cmodel.thisMonthProfit_ - cmodel.upkeep_ * apdat_.map_.modelTable_[i].Size();
                    cmodel.thisMonthProfit_ = 0;
                }
                // Each building closes its own month the same way, using its own GetUpkeep.
                for (int i = 0; i < apdat_.map_.buildings_.Size(); i++ ) {
                    Building building = (Building)(apdat_.map_.buildings_.ElementAt(i));
                    building.lastMonthProfit_ = building.thisMonthProfit_ - building.GetUpkeep();
                    building.thisMonthProfit_ = 0;
                }
            }

            //いろいろなカウントアップ
            if (apdat_.save_.ints[18] > 0) {
                if (--apdat_.save_.ints[18] <= 0) {
                    apdat_.checkScriptIndex_[2] = 0;
                }
            }
            if (apdat_.save_.ints[19] > 0) {
                if (--apdat_.save_.ints[19] <= 0) {
                    apdat_.checkScriptIndex_[3] = 0;
                }
            }
            if (apdat_.save_.ints[20] > 0) {
                if (--apdat_.save_.ints[20] <= 0) {
                    apdat_.checkScriptIndex_[4] = 0;
                }
            }
            if (apdat_.save_.ints[21] > 0) {
                if (--apdat_.save_.ints[21] <= 0) {
                    apdat_.checkScriptIndex_[5] = 0;
                }
            }

            errLine_ = 10003;
            // The seasonal chip image set is reloaded whenever the season derived from index 6
            // differs from the loaded one. The old set is disposed and collected first, so the two
            // sets are never held together, and the offscreen buffers are then rebuilt.
            if (apdat_.loadedChipResourceSeason_ != apdat_.GetSeason(apdat_.save_.ints[6])) {
                if (apdat_.resChip_[1] != null) {
                    apdat_.resChip_[1].Dispose();
                }
                apdat_.resChip_[1] = null;
                main.AppData.Gc();
                apdat_.loadedChipResourceSeason_ = apdat_.GetSeason(apdat_.save_.ints[6]);
                apdat_.resChip_[1] = new ResourceManager("img" + apdat_.loadedChipResourceSeason_ + ".inf");
                apdat_.resChip_[1].Load(RecordStore.ReadRecord(1, 6), 3);
                main.AppData.Gc();
                ResetOffscreen();
            }

            // This one-time bonus of 400 is passed to event 105. It fires only while that event
            // has not yet run and lngs[0] is below 60, and the check repeats each call until it
            // fires.
            if ( !apdat_.CheckAlreadyEvent(105) && apdat_.save_.lngs[0]<60 ) {
                int money = 400;
                apdat_.ExecEvent(105, null, new int[]{ money });
                apdat_.AddPopupMessage(0, MyFormBase.LT("臨時収入 <co=000080><0></co>を入手しました", YEN(money) ));
            }

            errLine_ = 10004;

            errLine_ = 10005;

            //個人月別集計
            errLine_ = 10006;
            // On a month boundary, report set 0 is cleared and the counter at index 16 is
            // incremented.
            if (lastMonth != apdat_.save_.ints[6]) {
                for (int a = 0; a < apdat_.recordReports_[0].Length; a ++) {
                    for (int b = 0; b < apdat_.recordReports_[0][a].Length; b ++) {
                        apdat_.recordReports_[0][a][b] = 0;
                    }
                }
                apdat_.save_.ints[16]++;

                data.LordData governor = null;
                data.LordData lord = null;
                // Scans active lords (state_ 1); if several share a type category, the last one in
                // the array wins.
                for (int i = 0; i < apdat_.lordData_.Length; i++ ) {
                    data.LordData v = apdat_.lordData_[i];
                    if (v.state_ != 1) { continue; }
                    if (v.type_ == 3) { governor = v; } // 代官
                    if (v.type_ == 2 || v.type_ == 4) { lord = v; } //領主 or 天皇
                }
                // A lord currently marked as warLord_ cancels the match for its type category, so
                // the corresponding counter below does not advance.
                if (apdat_.warLord_ != -1) {
                    data.LordData v = apdat_.lordData_[apdat_.warLord_];
                    if (v.type_ == 3) { governor = null; } // 代官が侵略
                    if (v.type_ == 2 || v.type_ == 4) { lord = null; } //領主 or 天皇
                }
                // Counters 51 and 52 count months with an active type-3 entry and an active
                // type-2/4 entry. Events 179 and 180 each fire once, after 13 and 7 such months
                // respectively.
                if (governor != null) {
                    apdat_.save_.ints[51]++;
                    if (apdat_.save_.ints[51] > 12 && !apdat_.CheckAlreadyEvent(179)) {
                        apdat_.ExecEvent(179);
                    }
                }
                if (lord != null) {
                    apdat_.save_.ints[52]++;
                    if (apdat_.save_.ints[52] > 6 && !apdat_.CheckAlreadyEvent(180)) {
                        apdat_.ExecEvent(180, lord.name_);
                    }
                }

                // Upkeep is charged once per call that changes index 6, and only when it is
                // positive.
                int upkeep = apdat_.GetUpkeep();
                if (upkeep > 0) {
                    apdat_.SubMoney(upkeep, 4);
                    apdat_.AddPopupMessage(0, LT("維持費が <0> ひかれました", YEN(upkeep)));
                }
            }

            //大集計
            errLine_ = 10008;
            // A change of index 5 clears report set 1.
            if (lastDay != apdat_.save_.ints[5]) {
                for (int a = 0; a < apdat_.recordReports_[1].Length; a ++) {
                    for (int b = 0; b < apdat_.recordReports_[1][a].Length; b ++) {
                        apdat_.recordReports_[1][a][b] = 0;
                    }
                }
            }
            errLine_ = 10009;
            if (lastSeason != apdat_.save_.ints[7]) {
                // Event 132 fires once, on a change into index-7 value 2; the first character
                // passing Check(4) is stored at index 13 and named in the event.
                if (!apdat_.CheckAlreadyEvent(132) && apdat_.save_.ints[7] == 2) {
                    data.Character caskeer = null;
                    for (int i = 0; i < apdat_.characters_.Length; i ++) {
                        if (apdat_.characters_[i].Check(4)) {
                            caskeer = apdat_.characters_[i];
                            break;
                        }
                    }
                    apdat_.save_.ints[13] = caskeer.id_;
                    apdat_.ExecEvent(132, caskeer.name_);
                }

                // Entrances are refreshed on every change of index 7.
                apdat_.map_.UpdateEntrance();

                // Each building in type table 3 that has a sale item but no stock adds one to
                // param_[0] per index-7 change; event 189 fires once any such building passes 12.
                for (int i = 0; i < apdat_.map_.modelTypeTable_[3].Size(); i++) {
                    Building building = (Building)apdat_.map_.modelTypeTable_[3].ElementAt(i);

                    if (building.saleItem_ != -1 && building.GetStockTotal() == 0) {
                        building.param_[0]++;
                        if (!apdat_.CheckAlreadyEvent(189) && building.param_[0] > 12) {
                            apdat_.ExecEvent(189, building.mapchip_.GetModelAndBuildingName());
                        }
                    }
                }

                // For chip models flagged 32768, each placed building with no human_ adds one to
                // param_[0].
                for (int i = 0; i < apdat_.chipModels_.Length; i++) {
                    if (apdat_.chipModels_[i] == null || !apdat_.chipModels_[i].Check(32768)) { continue; }

                    for ( int n = 0; n < apdat_.map_.modelTable_[i].Size(); n ++) {
                        Building castle = (Building)apdat_.map_.modelTable_[i].ElementAt(n);
                        if (castle.human_ == null) {
                            castle.param_[0]++;
                        }
                    }
                }
            }

            errLine_ = 10010;
            errLine_ = 10020;
            errLine_ = 10021;
            errLine_ = 10022;
            errLine_ = 10026;
            errLine_ = 10027;
            errLine_ = 10028;
            errLine_ = 10029;
            errLine_ = 10042;
            // LostwayCheck runs on an index-7 change, or when index 8 crosses 43200 within the
            // same block; a call that carries into a new block triggers it through the first
            // condition instead.
            if ((lastSeason != apdat_.save_.ints[7])
             || (lastTimeL < 43200 && 43200 <= apdat_.save_.ints[8])) { //12:00
                LostwayCheck();
            }
            errLine_ = 10043;
        }

        //--------------------------------------------------------------
        // coordinate.

        /**
         * 画面レイヤーにマップのタイルチップ追加
         */
        public void DrawLayout(MapChip mc, ResourceManager res, int zlistBits, int x, int y, int seb, int frame)
        {
            // These overloads fill in defaults: flag 0, depth offset 0, alpha 0xff and, finally,
            // an id built from the chip's grid position.
            DrawLayout(mc, res, zlistBits, x, y, seb, frame, 0, 0, 0xff);
        }

        public void DrawLayout(MapChip mc, ResourceManager res, int zlistBits, int x, int y, int seb, int frame, int flag)
        {
            DrawLayout(mc, res, zlistBits, x, y, seb, frame, flag, 0, 0xff);
        }

        public void DrawLayout(MapChip mc, ResourceManager res, int zlistBits, int x, int y, int seb, int frame, int flag, int depthOffset)
        {
            DrawLayout(mc, res, zlistBits, x, y, seb, frame, flag, depthOffset, 0xff);
        }

        public void DrawLayout(MapChip mc, ResourceManager res, int zlistBits, int x, int y, int seb, int frame, int flag, int depthOffset, int alpha)
        {
            // The id is yi_ * 100 + xi_, e.g. row 12, column 5 gives 1205.
            DrawLayout(mc, res, zlistBits, x, y, seb, frame, flag, depthOffset, alpha, mc.yi_ * 100 + mc.xi_);
        }
        public void DrawLayout(
            MapChip mc, ResourceManager res, int zlistBits,
            int x, int y, int seb, int frame, int flag, int depthOffset, int alpha, int id)
        {
            // A null chip, or a frame with no sprites, adds nothing to the layer.
            if (mc == null)return;
            int[][] draws = res.seb[seb].GetSprites(frame);
            if (draws.Length <= 0) {
                return;
            }
            // The value passed as exit is 3 for resGame_, 5 for resChip_[0] and 4 for any other
            // resource, compared by reference.
            int exit = 4;
            if (res == apdat_.resGame_) { exit = 3; }
            else if (res == apdat_.resChip_[0]) { exit = 5; }
            // Depth starts at the chip's base plus the offset. Sprite entries whose second field
            // is -9 are not drawn; instead they reset depth from that sprite's field 7 for every
            // later sprite in the frame, so entry order matters.
            int depth = mc.GetDepth() + depthOffset;
            for (int i = 0; i < draws.Length; i++) {
                if (draws[i][1] == -9) {
                    depth = mc.GetDepth(res.seb[seb].GetSprite(frame, i)[7]) + depthOffset;
                } else {
                    InsertGameObjectLayer(zlistBits, exit, id, depth, seb, frame, x, y, flag, i, alpha);
                }
            }
        }

        /**
         * カーソルを移動する
         * @return true=移動した・false=動いていない
         */
        public bool MoveCursor()
        {
            return MoveCursor(true);
        }
        /**
         * カーソルを移動する
         * @param key キー入力を処理するならtrue
         * @return　trueならカーソル位置は変更されている
         */
        public bool MoveCursor(bool key)
        {
            // Acceleration is diffKeyTime_ / 50, limited to the range 1 to 2, e.g. 75 gives 1.5.
            // It scales the speeds and shortens the hold thresholds: at 1.5 the first tier lasts
            // while cursorPressCnt_ is at most 2, and the second while it is at most 13.3.
            cursorAccel_ = AppData.Clamp(diffKeyTime_ / 50.0f, 1,2);

            int dirX = 0;
            int dirY = 0;
            int speed;
            int speedB;
            // There are three speed tiers, chosen by how long a direction has been held; speed is
            // used for straight moves and speedB for diagonals, with world mode using lower
            // values. Example: world mode at acceleration 1.5 in the middle tier gives speed 6 and
            // speedB 9.
            if (CheckWorldMode()) {
                if (cursorPressCnt_ <= 3f / cursorAccel_) {
                    speed = (int)(2.0f * cursorAccel_);
                    speedB = (int)(3.0f * cursorAccel_);
                } else if (cursorPressCnt_ <= 20 / cursorAccel_) {
                    speed = (int)(4.0f * cursorAccel_);
                    speedB = (int)(6.0f * cursorAccel_);
                } else {
                    speed = (int)(10.0f * cursorAccel_);
                    speedB = (int)(8.0f * cursorAccel_);
                }
            } else {
                if (cursorPressCnt_ <= 3 / cursorAccel_) {
                    speed = (int)(3.0f * cursorAccel_);
                    speedB = (int)(4.0f * cursorAccel_);
                } else if (cursorPressCnt_ <= 20 / cursorAccel_) {
                    speed = (int)(6.0f * cursorAccel_);
                    speedB = (int)(8.0f * cursorAccel_);
                } else {
                    speed = (int)(12.0f * cursorAccel_);
                    speedB = (int)(10.0f * cursorAccel_);
                }
            }
            bool keyU = canvas_.CheckKeyState(131072);
            bool keyD = canvas_.CheckKeyState(524288);
            bool keyL = canvas_.CheckKeyState(65536);
            bool keyR = canvas_.CheckKeyState(262144);
            bool check = false;
            // With no key held, in states 1 to 4 or world mode, a first touch within 24 pixels of
            // the view's edge acts as the matching direction. This applies only while a build drag
            // is active and not tracking, and check records that this edge scroll is the source.
            if (!keyU && !keyD && !keyL && !keyR) {
                if (state_ == 1 || state_ == 2 || state_ == 3 || state_ == 4 || CheckWorldMode()) {
                    if (view_.CheckFirstTouch(18) && !isBuildTrack_ && touchBuildDrag_) {
                        int px = view_.lastTouchX;
                        int py = view_.lastTouchY;
                        int w = VIEW_W;
                        int h = VIEW_H - 22;
                        if (py < (VIEW_Y + 24)) {
                            keyU = true;
                        }
                        if (px > VIEW_X + w - 24) {
                            keyR = true;
                        }
                        if (py > VIEW_Y + h - 24) {
                            keyD = true;
                        }
                        if (px < VIEW_X + 24) {
                            keyL = true;
                        }
                        check = keyU || keyR || keyD || keyL;
                    }
                }
            }
            // Diagonals move speedB horizontally and half of it vertically, using integer
            // division, e.g. speedB 9 gives (9, -4) for up-right.
            if (keyR && keyU) {
                dirX = speedB / 1;
                dirY = -speedB / 2;
            } else if (keyR && keyD) {
                dirX = speedB / 1;
                dirY = speedB / 2;
            } else if (keyL && keyU) {
                dirX = -speedB / 1;
                dirY = -speedB / 2;
            } else if (keyL && keyD) {
                dirX = -speedB / 1;
                dirY = speedB / 2;
            } else if (keyU) {
                dirY = -speed;
            } else if (keyD) {
                dirY = speed;
            } else if (keyR) {
                dirX = speed;
            } else if (keyL) {
                dirX = -speed;
            }

            bool isWorldMapMode = CheckWorldMode();
            int xx = isWorldMapMode ? worldCursorX_ : apdat_.save_.ints[9];
            int yy = isWorldMapMode ? worldCursorY_ : apdat_.save_.ints[10];
            int ox = xx;
            int oy = yy;

            // With no direction, the hold counter resets and any touch inertia is applied instead.
            if (dirX == 0 && dirY == 0) {
                cursorPressCnt_ = 0;
                if (touchCameraSpeed_.GetX() != 0 || touchCameraSpeed_.GetZ() != 0) {
                    // Inertia speed is added to a fractional accumulator, then decays by a factor
                    // of 1.75 per call and snaps to 0 below 0.5; only the accumulator's integer
                    // part moves anything, and the remainder carries over. Example: an X speed of
                    // 3.5 adds 3.5, moves 3, leaves 0.5, and the speed becomes 2.0.
                    touchCameraDecimal_.Add(touchCameraSpeed_);
                    touchCameraSpeed_.Set(touchCameraSpeed_.GetX() / 1.75f, touchCameraSpeed_.GetY() / 1.75f, touchCameraSpeed_.GetZ() / 1.75f);
                    if (JMath.Abs(touchCameraSpeed_.GetX()) < 0.5f) {
                        touchCameraSpeed_.SetX(0);
                    }
                    if (JMath.Abs(touchCameraSpeed_.GetZ()) < 0.5f) {
                        touchCameraSpeed_.SetZ(0);
                    }
                    dirX = (int)touchCameraDecimal_.GetX();
                    dirY = (int)touchCameraDecimal_.GetZ();
                    touchCameraDecimal_.Add(-dirX, 0, -dirY);
                    if (state_ == 1 || state_ == 2 || state_ == 3 || state_ == 4 || CheckWorldMode()) {
                        SetCursor(xx + dirX, yy + dirY);
                    } else if (CheckWorldMode()) {
                        SetCameraPosition(worldCamX_ + dirX, worldCamY_ + dirY);
                    } else {
                        SetCameraPosition(camX_ + dirX, camY_ + dirY);
                    }
                    // cursorHideWait_ becomes 40 once inertia stops; in the listed states it is 0
                    // while inertia continues.
                    if (touchCameraSpeed_.GetX() == 0 && touchCameraSpeed_.GetZ() == 0) {
                        cursorHideWait_ = 40;
                    } else if (state_ == 0 || state_ == 5 || CheckWorldMode() || state_ == STATE_CAPTURE || state_ == STATE_CASKET || state_ == 6 || state_ == STATE_TERRITORY_ENABLE || state_ == STATE_JOIN) {
                        cursorHideWait_ = 0;
                    }
                    // Returns true on every inertia step without comparing positions.
                    return true;
                }
            } else {
                cursorPressCnt_ ++;
                // Edge scrolling moves the cursor and camera together, each clamped to the view:
                // the cursor's maximum is the view end minus 6, and the camera's is the view end
                // minus the game size.
                if (check) {
                    Map map_ = apdat_.map_;
                    if (CheckWorldMode()) {
                        int maxX = apdat_.worldMapView_[0] + apdat_.worldMapView_[2];
                        int maxY = apdat_.worldMapView_[1] + apdat_.worldMapView_[3];
                        // worldMapView_ is read as an origin at [0],[1] and an extent at [2],[3],
                        // while the cursor's lower bounds come from map_.viewX_ and viewY_.
                        worldCursorX_ = AppData.Clamp(worldCursorX_ + dirX, map_.viewX_, maxX - 6);
                        worldCursorY_ = AppData.Clamp(worldCursorY_ + dirY, map_.viewY_, maxY - 6);
                        worldCamX_ = AppData.Clamp(worldCamX_ + dirX, apdat_.worldMapView_[0], maxX - GetGameWidth());
                        worldCamY_ = AppData.ClampMin(worldCamY_ + dirY, apdat_.worldMapView_[1]);
                        worldCamY_ = AppData.ClampMax(worldCamY_, maxY - GetGameHeight());
                        // A world view narrower than the game area centres the camera with a
                        // negative offset, e.g. an extent of 200 in a width of 240 gives -20.
                        if (apdat_.worldMapView_[2] < GetGameWidth()) {
                            worldCamX_ = (apdat_.worldMapView_[2]-GetGameWidth())/2;
                        }
                        if (apdat_.worldMapView_[3] < GetGameHeight()) {
                            worldCamY_ = (apdat_.worldMapView_[3]-GetGameHeight())/2;
                        }
                    } else {
                        int maxX = map_.viewX_ + map_.viewW_;
                        int maxY = map_.viewY_ + map_.viewH_;
                        apdat_.save_.ints[9] = AppData.Clamp(apdat_.save_.ints[9] + dirX, map_.viewX_, maxX - 6);
                        apdat_.save_.ints[10] = AppData.Clamp(apdat_.save_.ints[10] + dirY, map_.viewY_, maxY - 6);
                        camX_ = AppData.Clamp(camX_ + dirX, map_.viewX_, maxX - GetGameWidth());
                        camY_ = AppData.ClampMin(camY_ + dirY, map_.viewY_);
                        camY_ = AppData.ClampMax(camY_, maxY - GetGameHeight());
                    }
                } else {
                    // touchCursorRevision_ recentres the cursor on the camera once before the key
                    // move, and is then cleared.
                    if (touchCursorRevision_) {
                        if (CheckWorldMode()) {
                            worldCursorX_ = worldCamX_ + GetGameWidth() / 2;
                            worldCursorY_ = worldCamY_ + GetGameHeight() / 2;
                        } else {
                            apdat_.save_.ints[9] = camX_ + GetGameWidth() / 2;
                            apdat_.save_.ints[10] = camY_ + GetGameHeight() / 2;
                        }
                        touchCursorRevision_ = false;
                    }
                    SetCursor(xx + dirX, yy + dirY);
                }
                // Any direction input cancels touch inertia.
                touchCameraSpeed_.Set(0, 0, 0);
            }
            // Whether the cursor moved is decided by re-reading it after the move, so clamping to
            // the same spot counts as not moved. A move shows the cursor for 40 calls; otherwise
            // the wait counts down to 0.
            xx = isWorldMapMode ? worldCursorX_ : apdat_.save_.ints[9];
            yy = isWorldMapMode ? worldCursorY_ : apdat_.save_.ints[10];
            bool moved = ox != xx
                      || oy != yy;
            if (moved) {
                cursorHideWait_ = 40;
            } else {
                cursorHideWait_ = AppData.ClampMin(cursorHideWait_ - 1, 0);
            }
            return moved;
        }

        //--------------------------------------------------------------
        // script.

        public int[] GetFirstScript()
        {
            // Returns the head command without removing it, or null when the queue is empty.
            if (script_.elementCount == 0) {
                return null;
            }
            return (int[])script_.elementData[0];
        }
        public void ClearScript()
        {
            script_.RemoveAllElements();
        }
        public void AddCommandWait(int wait)
        {
            // Each command is an int array whose first element is the opcode (0 event, 1 wait, 2
            // scene, 3 fade, 4 form change, 5 special) and whose remaining elements are its
            // arguments.
            script_.AddElement(new int[]{1, wait});
        }
        public void AddCommandEvent(int evtId)
        {
            script_.AddElement(new int[]{0, evtId});
        }
        public void AddCommandScene(int on)
        {
            script_.AddElement(new int[]{2, on});
        }
        public void AddCommandFade(int fadeType)
        {
            script_.AddElement(new int[]{3, fadeType});
        }
        public void AddCommandChangeForm(int formId)
        {
            script_.AddElement(new int[]{4, formId});
        }
        public void AddCommandSpecial(int[] arg)
        {
            if (arg == null) {
                arg = new int[0];
            }
            // A special command carries opcode 5 followed by a copy of the given arguments; a null
            // argument array becomes no arguments.
            int[] narg = new int[arg.Length+1];
            narg[0] = 5; // cmdSpecial;
            if (arg.Length > 0) {
                JSystem.Arraycopy(arg, 0, narg, 1, arg.Length);
            }
            script_.AddElement(narg);
        }

        public void Script()
        {
            // Each call consumes any number of leading scene commands and then at most one other
            // command. A wait pushes a wait dialog, an event runs with strs[0], a fade restarts
            // the fade and enters scene mode, a form change acts only for id 3, and a special is
            // just removed.
            while (script_.elementCount > 0) {
                int[] cmd = GetFirstScript();
                int commandId = cmd[0];
                if (commandId == 1) { // cmdWait:
                    Push(SubForm.MakeWait(cmd[1]));
                    script_.RemoveElementAt(0);
                    break;
                } else if (commandId == 0) { // cmdEvent:
                    apdat_.ExecEvent(cmd[1], apdat_.save_.strs[0]);
                    script_.RemoveElementAt(0);
                } else if (commandId == 2) { // cmdScene:
                    sceneMode_ = cmd[1] == 1;
                    script_.RemoveElementAt(0);
                    continue;
                } else if (commandId == 3) { // cmdFade:
                    fadeType_ = cmd[1];
                    fadeFrame_ = 0;
                    sceneMode_ = true;
                    SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0]);
                    script_.RemoveElementAt(0);
                    break;
                } else if (commandId == 4) { // cmdChangeForm:
                    if (cmd[1] == 3) {
                        formMan_.ChangeCurrentForm(apdat_.frmAction_, false);
                    }
                    script_.RemoveElementAt(0);
                    break;
                } else if (commandId == 5) { // cmdSpecial
                    script_.RemoveElementAt(0);
                    break;
                }
                break;
            }
        }

        //--------------------------------------------------------------
        private MapChip GetCursorChip()
        {
            // Converts the saved cursor (indices 9 and 10) to a cell, returning null outside the
            // map data and otherwise the chip at row y, column x.
            int[] paxy = GetCurCellLocation();
            if ( ! apdat_.map_.CheckDataRange(paxy[0], paxy[1])) {
                return null;
            }
            return apdat_.map_.mapchips_[paxy[1]][paxy[0]];
        }
        private int[] GetCurCellLocation()
        {
            // The result is copied into a shared buffer that the next call overwrites, so callers
            // must copy it if they keep it.
            int[] paxy = GetCellLocation(apdat_.save_.ints[9], apdat_.save_.ints[10]);
            getCurCellLocation_tmp[0] = paxy[0];
            getCurCellLocation_tmp[1] = paxy[1];
            return getCurCellLocation_tmp;
        }
        private int[] GetCellLocation(int px, int py)
        {
            int x = px;
            // First finds the cell under the point, then tries each offset in
            // getCellLocation_CHECK in order. For a valid lot the lookup is repeated with y
            // shifted by that chip's height, and the first shift that lands in a different cell is
            // taken, so a raised chip can claim the point.
            int y = apdat_.map_.GetPointY(px, py);
            int[] refPaxy = apdat_.map_.GetCellLocation(x, y);
            int px2 = refPaxy[0];
            int py2 = refPaxy[1];
            int[][] CHECK = getCellLocation_CHECK;
            for (int i = 0; i < CHECK.Length; i ++) {
                int x2 = px2 + CHECK[i][0];
                int y2 = py2 + CHECK[i][1];
                if ( ! apdat_.map_.CheckLot(x2, y2)) {
                    continue;
                }
                refPaxy = apdat_.map_.GetCellLocation(x, y + apdat_.map_.mapchips_[y2][x2].GetHeight());
                if (refPaxy[0] != px2 || refPaxy[1] != py2) {
                    px2 = refPaxy[0];
                    py2 = refPaxy[1];
                    break;
                }
            }
            // Returns a shared buffer that every call reuses.
            getCellLocation_tmp[0] = px2;
            getCellLocation_tmp[1] = py2;
            return getCellLocation_tmp;
        }
        //--------------------------------------------------------------
        /**
         * 建築モードにする
         * @param no 建物のID
         * @return 成否
         */
        public bool BuildMode(int no)
        {
            // Without a frame, the model's own frame_ is used; init defaults to false and replace
            // to null.
            return BuildMode(no, false, null);
        }
        public bool BuildMode(int no, bool init)
        {
            return BuildMode(no, init, null);
        }
        public bool BuildMode(int no, bool init, MapChip replace)
        {
            return BuildMode(no, init, replace, apdat_.chipModels_[no].frame_);
        }
        public bool BuildMode(int no, bool init, MapChip replace, int frame)
        {
            ChipModel model = apdat_.chipModels_[no];
            this.buildNo_ = no;
            // Negative frames are clamped to 0, and a road start of -1 means no road drag has
            // begun.
            this.buildFrame_ = AppData.ClampMin(frame, 0);
            this.buildRoadStartX_ = -1;
            this.buildRoadStartY_ = -1;
            // Rotation is kept across calls unless init is true.
            if (init) {
                this.buildRotate_ = false;
            }
            // Models with flag 512 use state 2; all others use state 1.
            if (BitUtil.Check(model.flag_, 512)) {
                ChangeState(2);
            } else {
                ChangeState(1);
            }
            AutoRotateBuilde();
            // Permissions are computed after buildNo_ is set, because UpdateBuildPermissions reads
            // it.
            UpdateBuildPermissions(replace);
            // Focus, tracking, the held human and the touch-build state are cleared; the method
            // always returns true.
            this.constructBlinkWait_ = 0;
            this.focus_ = null;
            this.trackingFocus_ = false;
            this.catchHuman_ = null;
            this.buildTouchFrame_ = 0;
            this.isBuildTrack_ = false;
            return true;
        }
        public void UpdateBuildPermissions()
        {
            UpdateBuildPermissions(null);
        }
        public void UpdateBuildPermissions(MapChip replace)
        {
            Map map = apdat_.map_;
            int width = map.GetWidthNum();
            int height = map.GetHeightNum();
            // Grids are allocated as [height][width], so they are indexed [y][x], and they are
            // reallocated only when missing or when the map size has changed.
            if (this.buildPermissions_ == null
             || this.buildPermissions_.Length != height
             || this.buildPermissions_[0].Length != width) {
                this.buildPermissions_ = JTool.MakeArray<bool[][]>(height, width);
            }
            if (this.buildPerInfo_ == null
             || this.buildPerInfo_.Length != height
             || this.buildPerInfo_[0].Length != width) {
                this.buildPerInfo_ = JTool.MakeArray<int[][]>(height, width);
            }
            for (int y = 0; y < this.buildPermissions_.Length; y++) {
                for (int x = 0; x < this.buildPermissions_[y].Length; x++) {
                    // buildPerInfo_ keeps GetBuildPossible's code for each cell, where 0 means
                    // buildable; buildPermissions_ stores that case as true.
                    this.buildPerInfo_[y][x] = GetBuildPossible(this.buildNo_, x, y, replace);
                    this.buildPermissions_[y][x] = (this.buildPerInfo_[y][x] == 0); 
                }
            }
            if (this.buildAreaPermissions_ == null
             || this.buildAreaPermissions_.Length != height
             || this.buildAreaPermissions_[0].Length != width) {
                this.buildAreaPermissions_ = JTool.MakeArray<bool[][]>(height, width);
            }
            for (int y = 0; y < this.buildAreaPermissions_.Length; y++) {
                for (int x = 0; x < this.buildAreaPermissions_[y].Length; x++) {
                    // The area grid uses the same check with the extra true argument, giving a
                    // second, separate yes/no answer per cell.
                    this.buildAreaPermissions_[y][x] = (GetBuildPossible(this.buildNo_, x, y, replace, true) == 0);
                }
            }
        }
        public bool DestructMode()
        {
            // Enters state 3 and reuses the build grids to mark cells whose chip allows
            // destruction; empty cells are false.
            ChangeState(3);
            this.buildRoadStartX_ = -1;
            this.buildRoadStartY_ = -1;
            Map map = apdat_.map_;
            int width = map.GetWidthNum();
            int height = map.GetHeightNum();
            if (this.buildPermissions_ == null
             || this.buildPermissions_.Length != height
             || this.buildPermissions_[0].Length != width) {
                this.buildPermissions_ = JTool.MakeArray<bool[][]>(height, width);
            }
            // buildPerInfo_ is kept sized to the map, but its values are not rewritten here.
            if (this.buildPerInfo_ == null
             || this.buildPerInfo_.Length != height
             || this.buildPerInfo_[0].Length != width) {
                this.buildPerInfo_ = JTool.MakeArray<int[][]>(height, width);
            }
            for (int y = 0; y < this.buildPermissions_.Length; y++) {
                for (int x = 0; x < this.buildPermissions_[y].Length; x++) {
                    this.buildPermissions_[y][x] = false;
                    MapChip mc = map.mapchips_[y][x];
                    if (mc != null) {
                        this.buildPermissions_[y][x] = mc.CheckDestruction();
                    }
                }
            }
            if (this.buildAreaPermissions_ == null
             || this.buildAreaPermissions_.Length != height
             || this.buildAreaPermissions_[0].Length != width) {
                this.buildAreaPermissions_ = JTool.MakeArray<bool[][]>(height, width);
            }
            for (int y = 0; y < this.buildAreaPermissions_.Length; y++) {
                for (int x = 0; x < this.buildAreaPermissions_[y].Length; x++) {
                    // The area grid is a straight copy of the destruction grid.
                    this.buildAreaPermissions_[y][x] = this.buildPermissions_[y][x];
                }
            }
            // Focus and touch-build state are cleared as in BuildMode; the method always returns
            // true.
            this.focus_ = null;
            this.trackingFocus_ = false;
            this.catchHuman_ = null;
            this.buildTouchFrame_ = 0;
            this.isBuildTrack_ = false;
            return true;
        }
    }
}
