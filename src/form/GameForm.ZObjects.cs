/*
 * Builds the game view's draw list for one frame by handing sprites to InsertGameObject with a
 * depth key, where a larger offset such as +10000 or -10000 pushes a sprite in front of or behind
 * its neighbours. MakeZObjects is the main pass: map chips first, then every human's paint entries
 * and balloons and work gauges. Outside scene mode it goes on to item icons over shops, fireworks
 * and the 3D effects clipped to the camera view. MakeZMapChips_ and MakeStaticsZMapChips walk the
 * same visible chip window with the same territory and alpha rules. The second uses a depth
 * shifted by -12 and also lays ground sprites under chips.
 */
using UnityEngine;
using bririlin.unity.script;
using data;
using game;
using bririlin;
using bririlin.unity;
using bririlin.unity.util;
using bririlin.unity.view;
using bririlin.unity.ui;
using bririlin.unity.graph;
using bririlin.unity.math;
using Assets.resources.scripts.bririlin.unity.platform;


namespace form
{
    public partial class GameForm : MyFormBase
    {
        public void MakeZObjects(int[] frontClips)
        {
            bool timeEffEnabled;
            bool grayScale;
            bool humanExtend;
            FastVector<object> allhumans;

            timeEffEnabled = apdat_.IsTimeEffectEnable();
            grayScale = apdat_.save_.ints[2] == 1;
            // Speech balloons are drawn only outside scene mode.
            humanExtend = !sceneMode_;

            // background
            MakeZMapChips(frontClips);
            errLine_ = 13;

            // human
            allhumans = apdat_.allHumans_;
            for (int i = 0; i < allhumans.elementCount; i++)
            {
                Human hu = (Human)allhumans.elementData[i];
                // The cell comes back as {column, row}, so the chip lookup indexes the row first
                // with gtc[1].
                int[] gtc = apdat_.map_.GetCellLocation((int)hu.x_, (int)hu.y_);
                var chipResult = apdat_.map_.mapchips_[gtc[1]][gtc[0]];

                int zType = 0;
                int zType2 = 0;
                int a = 255;
                // With the time effect on, a human takes the alpha of the chip it stands on, so it
                // darkens together with the ground under it.
                if (timeEffEnabled && chipResult != null) a = chipResult.alpha_;

                if (hu.draw_)
                {

                    for (int j = 0; j < hu.paintNum_; j++)
                    {
                        int[] paintInfo = hu.paintInfo_[j];
                        // A source of -1 is replaced by this human's list index. The replacement
                        // is written into the stored paint entry, so later frames see the index
                        // and skip this step.
                        if (paintInfo[1] == -1) paintInfo[1] = i;
                        apdat_.InsertGameObject(zType, /*dlg pos type*/paintInfo[0], /*dlg src type*/paintInfo[1], paintInfo[2],
                            paintInfo[3], paintInfo[4], paintInfo[5] - offX, paintInfo[6] - offY, zType2, paintInfo[8],
                            a);
                    }

                    if (humanExtend && hu.fukidashiNo_ != -1 && state_ == 0)
                    {
                        int cx = hu.headCenterX_;
                        int cy = hu.headTopY_ - 2 - 4;
                        int fno = hu.fukidashiNo_;
                        // The balloon's depth is one more than the first paint entry's depth,
                        // which sorts it just after the human's body. It is placed 6 pixels above
                        // the top of the head.
                        apdat_.InsertGameObject(0, 0, -1, hu.paintInfo_[0][2] + 1, 14, hu.fukidashiNo_, cx, cy, 0, hu.fukidashiTime_);
                    }

                }

                if (!sceneMode_)
                {
                    // その他
                    Building building = hu.GetBuilding();
                    if (chipResult != null)
                    {
                        // A progress gauge is shown while a human logs on a type-8 chip (state 7)
                        // or mines on a type-9 chip (state 8), and only while the building's
                        // param_[1] is 0.
                        if ((hu.state_ == 7 && chipResult.GetModelType() == 8 && building.param_[1] == 0) ||
                            (hu.state_ == 8 && chipResult.GetModelType() == 9 && building.param_[1] == 0))
                        {
                            int[] G2dRect = apdat_.resGame_.seb[32].GetSprite(0, 0);
                            // Subtracting half of the sprite's G2dRect[4] centres the gauge on
                            // drawX + 30. It sits 20 pixels above the chip.
                            int cx = chipResult.GetDrawX() + 30 - G2dRect[4] / 2;
                            int cy = chipResult.GetDrawY() - 20;
                            int gauge = 0;
                            // The gauge is a percentage of elapsed work. For example, param_[0] =
                            // 30 with a logging time of 120 gives 30 * 100 / 120 = 25.
                            if (hu.state_ == 7) gauge = building.param_[0] * 100 / chipResult.GetModel().GetLoggingTime();
                            else if (hu.state_ == 8) gauge = building.param_[0] * 100 / chipResult.GetModel().GetMiningTime();
                            int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[32], cx, cy, 0);
                            // A zero result means the gauge rectangle misses the front clip area,
                            // so nothing is inserted.
                            int zt = this.GetZListBitsFront(frontClips, rect);

                            if (zt != 0)
                            {
                                this.InsertGameObject(zt, /*dlg pos type*/6, -1, chipResult.GetDepth(0) + 10000, 32, gauge,
                                    cx, cy);
                            }
                        }
                    }
                }
            }

            // In scene mode, shop icons, fireworks and the 3D effect pass are all skipped.
            if (sceneMode_) return;


            var amValpChips = apdat_.humans_[1];
            for (int i = 0; i < amValpChips.elementCount; i++)
            {
                Human hu = (Human)amValpChips.elementData[i];
                // Only humans in state 6 that bought at least one item are animated here, and only
                // when the visited chip's model type is 3.
                if (hu.state_ != 6) continue;
                if (hu.buyItem_ == -1 || hu.buyNum_ == 0) continue;
                var chip = hu.visit_.mapchip_;


                if (chip.GetModelType() != 3) continue;

                // The icon animation runs from frame 10 to frame 24 (ct from 0 to 14). Frames
                // after 24 are dropped.
                int ct = hu.frame_ - 10;
                if (ct > 14) continue;
                // The base point is the chip's draw position shifted by (+23, +8), raised by the
                // chip's altitude. Rotate directions 1 and 2 then move it 14 pixels right or left
                // and 1 pixel up.
                int mcx = -7 + chip.drawX_ + 30;
                int mcy = -7 + chip.drawY_ + 15 - chip.GetAltitudeHeight();
                int rd = chip.GetRotateDirect();
                if (rd == 1)
                {
                    mcx += 14;
                    mcy += -1;
                }
                else if (rd == 2)
                {
                    mcx += -14;
                    mcy += -1;
                }

                for (int j = 0; j < hu.buyNum_; j++)
                {
                    // Icons fan out 10 pixels apart around mcx. With buyNum_ = 3 the target
                    // offsets are -10, 0 and +10. With 2 they are -5 and +5, after integer
                    // division of 10 / 2.
                    int cx = Graph.Easing(mcx, mcx - (hu.buyNum_ - 1) * 10 / 2 + j * 10, 14,
                        ct + 2, 80);
                    // Each icon rises 20 pixels over the first 8 steps. Once ct passes 8 it eases
                    // back down over the next steps.
                    int cy = Graph.Easing(mcy - 10, mcy - 30, 8, ct, 80);
                    if (ct > 8)
                        cy = Graph.Easing(mcy - 30, mcy - 10, 8, ct - 8, -80);

                    // The icon's 20x20 box, with its bottom centre at (cx, cy), must overlap the
                    // frontClips rectangle to be drawn.
                    if (BririlinMath.CheckHitRect(frontClips[0], frontClips[1], frontClips[2], frontClips[3],
                        cx - 10, cy - 20, 20, 20))
                        apdat_.InsertGameObject(0, /*dlg pos type*/4, -1, chip.GetDepth(20), 20, apdat_.itemData_[hu.buyItem_].icon_,
                            cx, cy, 0, 1);

                }

            }

            // 花火を描く

            for (int i = 0; i < apdat_.fireworks_.elementCount; i++)
            {
                // A firework entry holds its kind in [0] and its current step in [1]. [2] is the
                // step count, [4]..[6] are the start x, y and height, and [7]..[9] are the end
                // values.
                int[] prm = (int[])apdat_.fireworks_.elementData[i];

                if (prm[0] == 0)
                {
                    int x = Graph.Easing(prm[4], prm[7], prm[2], prm[1], 0);
                    int y = Graph.Easing(prm[5], prm[8], prm[2], prm[1], 0);
                    int watch = Graph.Easing(prm[6], prm[9], prm[2], prm[1], 60);
                    // The depth key comes from the ground y before the height is subtracted, so a
                    // firework sorts by where it stands rather than where it is drawn.
                    int zType2 = y * 100 + 1;
                    y = y - watch;

                    // Even and odd steps alternate frames 0 and 1 of the rising sprite.
                    int cmode = (prm[1]) % 2;

                    // The rising sprite is drawn until six steps before the end. The two steps
                    // before that cutoff fade it from 255 towards 0, with 1000 added to the alpha
                    // value. With prm[2] = 30, steps 0 to 23 are drawn, 22 and 23 fade, and steps
                    // 24 to 29 draw nothing.
                    if (prm[1] < prm[2] - 6)
                    {
                        int a = 255;
                        if (prm[1] >= prm[2] - 8) a = 1000 +
                               Graph.Easing(255, 0, 2, prm[1] - (prm[2] - 8), 0);
                        int cx = x;
                        int cy = y;
                        int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[44], cx, cy, cmode);
                        int zt = this.GetZListBitsFront(frontClips, rect);

                        if (zt != 0)
                        {
                            this.InsertGameObject(zt, /*dlg pos type*/3, -1, zType2, 44, cmode,
                                x, y, 0, a);
                        }
                    }
                    else if (prm[1] >= prm[2])
                    {
                        // After the last step the burst sprite plays, and each of its frames is
                        // held for two steps, so ctrl 0 to 1 gives frame 0 and ctrl 2 to 3 gives
                        // frame 1.
                        int ctrl = prm[1] - prm[2];
                        cmode = ctrl / 2;
                        int cx = x;
                        int cy = y;
                        int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[43], cx, cy, cmode);
                        int zt = this.GetZListBitsFront(frontClips, rect);

                        if (zt != 0)
                        {
                            this.InsertGameObject(zt, 3, -1, zType2, 43, cmode, x, y);
                        }
                    }
                }
                else if (prm[0] == 1)
                {
                    int x = Graph.Easing(prm[4], prm[7], prm[2], prm[1], 0);
                    int y = Graph.Easing(prm[5], prm[8], prm[2], prm[1], 0);
                    // Kind 1 eases its height with AppData.Easing2 instead of Graph.Easing and
                    // always shows frame 1 of sprite 41.
                    int s2 = main.AppData.Easing2(prm[6], prm[9], prm[2], prm[1], 80);

                    int zType2 = y * 100 + 1;

                    y = y - s2;

                    int cmode = 1;
                    int cx = x;
                    int cy = y;
                    int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[41], cx, cy, cmode);
                    int zt = this.GetZListBitsFront(frontClips, rect);

                    if (zt != 0)
                    {
                        this.InsertGameObject(zt, 3, -1, zType2, 41, cmode, x, y);
                    }
                }
            }

            // i4_ is reused as the view rectangle in map coordinates: the camera position minus
            // the view origin, plus the view size.
            this.i4_[0] = camX_ - GameForm.VIEW_X;
            this.i4_[1] = camY_ - GameForm.VIEW_Y;
            this.i4_[2] = GameForm.VIEW_W;
            this.i4_[3] = GameForm.VIEW_H;
            apdat_.DrawEffect3D(0, 0, i4_);
        }

        public void MakeZMapChips_()
        {
            var timeEffEnabled = apdat_.IsTimeEffectEnable();
            bool grayScale = apdat_.save_.ints[2] == 1;
            // Rows from mcViewTop_ to mcViewBottom_ and columns from mcViewLeft_ to mcViewRight_
            // are all inclusive.
            for (int i = apdat_.map_.mcViewTop_; i <= apdat_.map_.mcViewBottom_; i++)
            {
                for (int j = apdat_.map_.mcViewLeft_; j <= apdat_.map_.mcViewRight_; j++)
                {
                    var chip = apdat_.map_.mapchips_[i][j];
                    if (chip == null) continue;
                    // A chip that is not its own parent is skipped, so a multi-cell chip is drawn
                    // once, from its parent cell.
                    if (chip.GetParent() != chip) continue;


                    Building building = chip.building_;

                    ChipModel model;
                    // A building on the chip supplies both the model and the animation frame in
                    // place of the chip's own.
                    if (chip.building_ != null) model = chip.building_.model_;
                    else model = chip.model_;

                    int frame;
                    if (chip.building_ != null) frame = chip.building_.frame_;
                    else frame = chip.frame_;
                    if (model == null) continue;
                    int cx = chip.GetDrawX();
                    int cy = chip.GetDrawY();
                    int zt = chip.GetDepth(0);
                    int zt2 = 0;
                    int a = 255;
                    if (timeEffEnabled) a = chip.alpha_;

                    int cmodel = model.id_;
                    int ctype = model.type_;
                    int slopeType = chip.GetSlopeIndex();

                    data.TerritoryData tdat = apdat_.territoryData_[chip.territory_];
                    // Territory state 0 hides the chip entirely. State 1 with save_.ints[2] equal
                    // to 1 draws it at alpha 96.
                    if (tdat.state_ == 0)
                        continue;
                    else if (tdat.state_ == 1 && apdat_.save_.ints[2] == 1)
                        a = 96;


                    // A building is drawn only from the chip it is anchored to. Chips under
                    // construction are hidden unless their type is 8.
                    if (building != null && building.mapchip_ != chip) continue;
                    if (chip.GetParent() != chip) continue;
                    if (chip.IsConstructing() && ctype != 8) continue;
                    if (chip.IsEmptyChip()) continue;
                    if (ctype == 0) continue;
                    // Sloped chips are drawn here only when their model type is 9. Type 0 chips
                    // are left out of this pass, but MakeStaticsZMapChips draws them.
                    if (slopeType != -1 && model.type_ != 9) continue;
                    // チップの背景を描く
                    if (chip.groundModel_ == -1) zt -= 10000;
                    else if (slopeType != -1 && model.type_ == 9)
                    {
                        InsertGameObjectMapChip(cx, cy, zt, zt2, chip, cmodel, frame, null, a, true);
                        continue;
                    }
                    // Type 7 chips get +500 so they sort in front of nearby chips.
                    if (ctype == 7)
                        InsertGameObjectMapChip(cx, cy, zt + 500, zt2, chip, cmodel, frame, null, a, true);
                    else if (ctype == ChipModel.TYPE_CASKET)
                    {
                        var cur = GetCursorChip();
                        // The casket under the cursor shows frame 1 while the casket state is
                        // active and casketMode_ is not 2. Every other casket shows frame 0.
                        if (state_ == STATE_CASKET && casketMode_ != 2 && cur == chip)
                            InsertGameObjectMapChip(cx, cy, zt, zt2, chip, cmodel, 1, null, a, true);
                        else
                            InsertGameObjectMapChip(cx, cy, zt, zt2, chip, cmodel, 0, null, a, true);
                    }
                    else
                        InsertGameObjectMapChip(cx, cy, zt, zt2, chip, cmodel, frame, null, a, true);
                }
            }
        }

        public void MakeStaticsZMapChips()
        {
            var timeEffEnabled = apdat_.IsTimeEffectEnable();
            bool grayScale = apdat_.save_.ints[2] == 1;
            for (int i = apdat_.map_.mcViewTop_; i <= apdat_.map_.mcViewBottom_; i++)
            {
                for (int j = apdat_.map_.mcViewLeft_; j <= apdat_.map_.mcViewRight_; j++)
                {
                    var chip = apdat_.map_.mapchips_[i][j];
                    if (chip == null) continue;
                    if (chip.GetParent() != chip) continue;

                    Building building = chip.building_;

                    ChipModel model;
                    if (chip.building_ != null) model = chip.building_.model_;
                    else model = chip.model_;

                    int frame;
                    if (chip.building_ != null) frame = chip.building_.frame_;
                    else frame = chip.frame_;
                    if (model == null) continue;

                    int cmodel = model.id_;
                    int ctype = model.type_;
                    int cx = chip.GetDrawX();
                    int cy = chip.GetDrawY();
                    int zt = 0;
                    // Depth -12 places these static layers just behind anything the dynamic pass
                    // inserts at depth 0 on the same chip.
                    zt = chip.GetDepth(-12);
                    int zt2 = 0;
                    int a = 255;
                    if (timeEffEnabled) a = chip.alpha_;
                    int slopeType = chip.GetSlopeIndex();

                    data.TerritoryData tdat = apdat_.territoryData_[chip.territory_];
                    if (tdat.state_ == 0)
                        continue;
                    else if (tdat.state_ == 1 && apdat_.save_.ints[2] == 1)
                        a = 96;

                    // When the model's spaceTable_ marks the current frame, the chip's ground
                    // sprite is drawn 10000 behind. The index is checked against the table's
                    // bounds first. This runs before the building, construction and empty checks,
                    // so the ground shows even under chips that those checks skip.
                    if (model.spaceTable_ != null && frame >= 0 && model.spaceTable_.Length > frame && model.spaceTable_[frame])
                        InsertGameObjectMapChip(cx, cy, zt - 10000, zt2, chip, (int)chip.groundModel_, (int)chip.groundFrame_, null, a, true);

                    if (building != null && building.mapchip_ != chip) continue;
                    if (chip.GetParent() != chip) continue;
                    if (chip.IsConstructing() && ctype != 8) continue;
                    if (chip.IsEmptyChip()) continue;
                    // Sloped chips whose model type is not 9 are drawn here as ground, 10000
                    // behind, and drawing continues to the checks below.
                    if (slopeType != -1 && model.type_ != 9)
                        InsertGameObjectMapChip(cx, cy, zt - 10000, zt2, chip, cmodel, frame, null, a, true);

                    // Model 31 is drawn 2000 in front. Otherwise only types 0 and 4 are drawn in
                    // this pass.
                    if (model.id_ == 31)
                        InsertGameObjectMapChip(cx, cy, zt + 2000, zt2, chip, cmodel, frame, null, a, true);
                    else switch (ctype)
                        {
                            case 0:
                            case 4:
                                InsertGameObjectMapChip(cx, cy, zt, zt2, chip, cmodel, frame, null, a, true);
                                break;
                        }
                }
            }
        }


    }
}
