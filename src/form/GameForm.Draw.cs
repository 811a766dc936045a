/*
 * Renders one frame of the game form. Draw refreshes the view size, clamps the zoom scale, calls
 * _draw for the state-specific content and then paints a black fade overlay on top. _draw picks
 * between the map-style states and world mode. In each it registers touch regions and draws the
 * top bar and the off-screen game image. World mode adds the focused lord's soldier figures, a
 * pulsing mark around a marked lord, corner pieces and a casket popup, and then _draw2 runs.
 * errFunc_ and errLine_ record how far drawing got, so a thrown exception can be logged with the
 * last step reached.
 */
using game;
using bririlin;
using bririlin.common;
using bririlin.common.cfg;
using bririlin.common.file.binary_handling;
using bririlin.unity;
using bririlin.unity.audio;
using bririlin.unity.graph;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;

namespace form
{
    public partial class GameForm : MyFormBase
    {
        /// <summary>
        /// Adds the same object to every draw list whose bit is set in zlistBits. Only bits 0 to 3
        /// are examined, so zlistBits 5 (binary 101) inserts into lists 0 and 2, and higher bits
        /// are ignored. The -1 before alpha fills an extra parameter of the inner InsertGameObject
        /// that this method does not expose.
        /// </summary>
        public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int alpha)
        {
            if (zlistBits == 0)
            {
                return;
            }

            for (int i = 0; i < 4; i++)
            {
                if (BitUtil.Check(zlistBits, 1 << i))
                {
                    apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, -1, alpha);
                }
            }
        }

        /// <summary>
        /// Order matters: VIEW_W and VIEW_H are refreshed before _draw uses them, and the fade
        /// overlay is painted after _draw so it covers everything the scene drew.
        /// </summary>
        public override void Draw(Graphics g)
        {
            base.Draw(g);

            // save_.ints[2] equal to 1 is the same flag _draw reads as shaderless. In that mode
            // the clip is set to the view rectangle and then cleared.
            if (apdat_.save_.ints[2] == 1)
            {
                g.SetClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
                g.ClearClip();
            }

            // The view spans from its origin to the right and bottom edges of the game area. It is
            // recomputed every frame, so a change in game size is picked up.
            VIEW_W = view_.GetGameWidth() - VIEW_X;
            VIEW_H = view_.GetGameHeight() - VIEW_Y;

            // errFunc_ 2 marks Draw as in progress, and errLine_ is raised step by step inside
            // _draw. errFunc_ goes back to -1 only when Draw finishes without throwing.
            errFunc_ = 2;
            errLine_ = 0;

            // The upper bound is 40 above GetScaleMax(). With min 50 and max 200, a scale of 260
            // becomes 240 and 30 becomes 50. SetScale runs only when clamping changed the value.
            int limit_scale = main.AppData.Clamp(GetScale(), GetScaleMin(), GetScaleMax() + 40);
            if (limit_scale != GetScale())
            {
                SetScale(limit_scale);
            }

            try
            {
                _draw(g);

                // While count is nonzero, a fixed label is drawn at the centre of the game area
                // over the scene.
                if (count != 0)
                {
                    g.DrawString("更新", view_.GetGameWidth() / 2, view_.GetGameHeight() / 2);
                }

                g.SetColor(255, 255, 0);
            }
            catch (System.Exception err)
            {
                // errLine_ is logged only when Config.PRINT is on, and the exception is rethrown
                // either way. For that frame the fade overlay and the errFunc_ reset are skipped.
                if (Config.PRINT)
                {
                    Log.Info("errLine=" + errLine_);
                }

                throw err;
            }

            // fadeType_ -1 means no fade. Type 1 eases alpha from 0 up to 255, and any other type
            // eases it from 255 down to 0, passing 20 and fadeFrame_ to Graph.Easing.
            if (fadeType_ != -1)
            {
                int alpha = 0;
                if (fadeType_ == 1)
                {
                    alpha = Graph.Easing(0, 255, 20, fadeFrame_);
                }
                else
                {
                    alpha = Graph.Easing(255, 0, 20, fadeFrame_);
                }

                // At zero alpha the black full-screen rectangle is skipped. Render mode 1 takes
                // alpha and its complement, and SetRenderMode() restores the default afterwards.
                if (alpha != 0)
                {
                    g.SetRenderMode(1, alpha, 255 - alpha);
                    g.SetColor(0, 0, 0);
                    g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                    g.SetRenderMode();
                }
            }

            errFunc_ = -1;
        }

        /// <summary>
        /// Builds the state-specific part of the frame and ends with _draw2 whichever branch ran. A
        /// state that matches neither branch gets only what _draw2 adds.
        /// </summary>
        public void _draw(Graphics g)
        {
            bool shaderless = apdat_.save_.ints[2] == 1;

            // The map origin on screen is the view origin shifted by the camera.
            int x = VIEW_X - camX_;
            int y = VIEW_Y - camY_;

            // draw_3d starts true only outside scene mode, and is forced false during a fade and
            // in state 6.
            bool draw_3d = !sceneMode_;
            if (fadeType_ != -1)
            {
                draw_3d = false;
            }

            errLine_ = 3;

            if (state_ == 6)
            {
                draw_3d = false;
            }

            // The map-style states, including the named capture, territory, join and casket
            // states, share this branch. World mode is checked only when none of them matches.
            if (state_ == 0 
                || state_ == 1 
                || state_ == 3
                || state_ == 2
                || state_ == 5
                || state_ == STATE_CAPTURE
                || state_ == STATE_TERRITORY_ENABLE
                || state_ == STATE_JOIN
                || state_ == STATE_CASKET
                || state_ == 6
                || state_ == 4)
            {
                // Touch 18 is a drag area. On its first touch it is registered over a rectangle
                // reaching 1000 units past the origin in every direction, with flag 40; otherwise
                // it covers only the view rectangle.
                if (CheckTouchEnable())
                {
                    if (view_.CheckFirstTouch(18))
                    {
                        surface.GameView.AddTouch(g, 18, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
                    }
                    else
                    {
                        surface.GameView.AddTouch(g, 18, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, 0, TouchOption.Drag(1, 1));
                    }
                }
                else
                {
                    // With touch disabled, the casket state still registers touch 2 without an
                    // area.
                    if (state_ == STATE_CASKET)
                    {
                        surface.GameView.AddTouch(2);
                    }
                }

                if (state_ == 0)
                {
                    // Touch 4 covers a strip from 200 units above the screen top down to 10 units
                    // below VIEW_Y.
                    surface.GameView.AddTouch(g, 4, VIEW_X, -200, VIEW_W, 200 + VIEW_Y + 10, 22, TouchOption.Create(32));
                }

                // The territory under the cursor is looked up only when a chip exists and its
                // territory index is not -1; otherwise territory stays null.
                game.MapChip chip = GetCursorChip(); 
                data.TerritoryData territory = null;
                if (chip != null)
                {
                    if (chip.territory_ != -1)
                    {
                        territory = apdat_.territoryData_[chip.territory_];
                    }
                }

                errLine_ = 4;

                DrawTopBar(g);

                // Skipped while no off-screen surface exists. The image is drawn scaled between
                // the view rectangle and a rectangle at the same origin with the full game size.
                if(apdat_.offGameScreen_ != null)
                {
                    g.DrawScaledImage
                    (
                        apdat_.offGameScreen_.Image,
                        VIEW_X,
                        VIEW_Y,
                        VIEW_W,
                        VIEW_H,
                        VIEW_X, 
                        VIEW_Y, 
                        GetGameWidth(),
                        GetGameHeight()
                    );
                }

                errLine_ = 5;

                int limit_y = VIEW_H;

                errLine_ = 6;

                errLine_ = 7;
            }
            else if (CheckWorldMode())
            {
                // Same drag registration as the map branch, but with no casket fallback when touch
                // is disabled.
                if (CheckTouchEnable())
                {
                    if (view_.CheckFirstTouch(18))
                    {
                        surface.GameView.AddTouch(g, 18, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
                    }
                    else
                    {
                        surface.GameView.AddTouch(g, 18, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, 0, TouchOption.Drag(1, 1));
                    }
                }

                if (state_ == 7)
                {
                    surface.GameView.AddTouch(g, 4, VIEW_X, -200, VIEW_W, 200 + VIEW_Y + 10, 22, TouchOption.Create(32));
                }

                DrawTopBar(g);

                if(apdat_.offGameScreen_ != null)
                {
                    // The height here is VIEW_H - 94, the same line at which the lower corner
                    // pieces are drawn further down.
                    g.DrawScaledImage
                    (
                        apdat_.offGameScreen_.Image,
                        VIEW_X,
                        VIEW_Y,
                        VIEW_W,
                        VIEW_H - 94,
                        VIEW_X,
                        VIEW_Y,
                        GetGameWidth(),
                        GetGameHeight()
                    );
                }

                UpdateWorldInfoImage(g);
   
                // Rebuilds the soldier view when any of the focused lord's four soldier maximums
                // differs from the values in worldUpdateSoldiers_.
                if (worldFocusId_ != -1)
                {
                    data.LordData lord = apdat_.lordData_[worldFocusId_];

                    bool update = false;

                    for (int i = 0; i < 4; i++)
                    {
                        if (lord.GetSoldierPowerMax(i) != worldUpdateSoldiers_[i])
                        {
                            update = true;
                        }
                    }

                    if (update == true)
                    {
                        MakeLordSoldierView();
                    }
                }

                try
                {
                    if (state_ == 8)
                    {
                        surface.GameView.AddTouch(2);
                    }
                }
                finally
                {

                }

                g.SetColor(0, 0, 0);
                // A 0.5-unit black line centred on VIEW_Y runs across the full width.
                g.FillRect(0, VIEW_Y - 0.25f, view_.GetGameWidth(), 0.5f);

                if (worldFocusId_ != -1)
                {
                    if (state_ == 7 ||
                        state_ == 9)
                    {
                        data.LordData lord = apdat_.lordData_[worldFocusId_];

                        // Only lords of type 2 or 4 get soldier figures, and only in states 7 or
                        // 9.
                        if (lord.type_ == 2 ||
                            lord.type_ == 4)
                        {
                            // ry2 ends up 24 below the bottom of the world view and ry_add becomes
                            // 33. The figures' base is therefore ry + 53, with the side figures at
                            // ry + 50 and ry + 56.
                            int ry = main.AppData.WORLDVIEW_Y + main.AppData.WORLDVIEW_H;

                            int ry2 = ry;
                            int ry_add = 24;
                            ry2 += ry_add;
                            ry_add = 33;

                            data.Character chara = null;

                            // The first soldier slot that is not -1 chooses the character series,
                            // and its first entry is used. If every slot is -1, chara stays null
                            // and no figure is drawn.
                            for (int i = 0; i < lord.soldiersChara_.Length; i++)
                            {
                                if (lord.soldiersChara_[i] == -1)
                                {
                                    continue;
                                }
                                else
                                {
                                    chara = data.Character.seriesTable_[lord.soldiersChara_[i]][0];
                                    break;
                                }
                            }

                            if (chara != null)
                            {
                                int seb = apdat_.GetEquipSeb(chara, 27);
                                int frame = apdat_.GetBodyFrame(chara, 3, loopCounter_, true, 0);

                                // Three copies 20 units apart, the centre one 80 from the right
                                // edge, each 3 units lower than the one to its left.
                                apdat_.DrawHuman(g, view_.GetGameWidth() - 80 - 20, ry2 + ry_add - 4 - 3, seb, frame, chara.id_);
                                apdat_.DrawHuman(g, view_.GetGameWidth() - 80, ry2 + ry_add - 4, seb, frame, chara.id_);
                                apdat_.DrawHuman(g, view_.GetGameWidth() - 80 + 20, ry2 + ry_add - 4 + 3, seb, frame, chara.id_);
                            }
                        }
                    }
                }

                // The mark is drawn only while drag touch 18 is not held.
                if (worldMarkLord_ != -1 && 
                    !view_.CheckTouch(18))
                {
                    // zoom is the scale as a fraction, so scale 150 gives 1.5. The offsets turn
                    // world coordinates into screen coordinates by subtracting the zoomed camera
                    // from the world view origin.
                    float zoom = GetScale() / 100.0f;

                    float offset_x = main.AppData.WORLDVIEW_X - worldCamX_ * zoom;
                    float offset_y = main.AppData.WORLDVIEW_Y - worldCamY_ * zoom;

                    data.LordData lord = apdat_.lordData_[worldMarkLord_];

                    int lord_x = lord.position_[0];
                    int lord_y = lord.position_[1];

                    int[] lord_pos = apdat_.GetIsometric(lord_x, lord_y, 10, 5);

                    float lord_pos_x = lord_pos[0];
                    float lord_pos_y = lord_pos[1] - 5;

                    float lord_size_x = 20;
                    float lord_size_y = 10;

                    // Padding is divided by zoom so it keeps a fixed screen size after the later
                    // multiplication by zoom. At zoom 2 the top grows by 2.5 units, which is 5
                    // pixels, and thickness is 1 unit, which is 2 pixels per side.
                    lord_pos_y -= 5.0f / zoom;
                    lord_size_y += 5.0f / zoom;

                    float thickness = 2 / zoom;

                    lord_pos_x -= thickness;
                    lord_size_x += thickness * 2;

                    lord_pos_y -= thickness;
                    lord_size_y += thickness * 2;

                    int mark_frame_max = 6;
                    int mark_speed = 2;
                    int mark_seek = 2;
                    int mark_add = 3;

                    // worldMarkFrame_ advances once per drawn mark, so each of the six phases
                    // lasts two frames and the cycle repeats every 12. The brightness falls from
                    // 255 through 224 down to 96 in steps of 32.
                    int mf = (worldMarkFrame_ / mark_speed) % mark_frame_max;
                    int mf_cl;
                    if (mf == 0)
                    {
                        mf_cl = 255;
                    }
                    else if (mf == 1)
                    {
                        mf_cl = 224;
                    }
                    else if (mf == 2)
                    {
                        mf_cl = 192;
                    }
                    else if (mf == 3)
                    {
                        mf_cl = 160;
                    }
                    else if (mf == 4)
                    {
                        mf_cl = 128;
                    }
                    else
                    {
                        mf_cl = 96;
                    }

                    // mark_add grows the box 3 units at top and bottom, and mark_seek narrows it 2
                    // units on each side, before zoom converts it to screen units.
                    float mark_y = ((lord_pos_y - mark_add) * zoom);
                    
                    float mark_size_y = (lord_size_y + mark_add * 2) * zoom;

                    g.SetRenderMode(1, mf_cl, 255 -  mf_cl);

                    float mark_x = ((lord_pos_x + mark_seek) * zoom);
                    float mark_size_x = (lord_size_x - mark_seek * 2) * zoom;
                    // Each outline has three pieces: 5-unit images 8 and 10 at the left and right,
                    // and image 9 stretched across the middle.
                    view_.DrawScaledImage(g, offset_x + mark_x - 5, offset_y + mark_y, 5, mark_size_y, 8);
                    view_.DrawScaledImage(g, offset_x + mark_x, offset_y + mark_y, mark_size_x, mark_size_y, 9);
                    view_.DrawScaledImage(g, offset_x + mark_x + mark_size_x, offset_y + mark_y, 5, mark_size_y, 10);

                    // From phase 1 on, a second copy expanded by mf pixels on every side is drawn,
                    // so the outline spreads 1 to 5 pixels outward as it dims.
                    if (mf > 0)
                    {
                        view_.DrawScaledImage(g, offset_x + mark_x - 5 - mf, offset_y + mark_y - mf, 5, mark_size_y + mf * 2, 8);
                        view_.DrawScaledImage(g, offset_x + mark_x - 0 - mf, offset_y + mark_y - mf, mark_size_x + mf * 2, mark_size_y + mf * 2, 9);
                        view_.DrawScaledImage(g, offset_x + mark_x + mark_size_x + mf, offset_y + mark_y - mf, 5, mark_size_y + mf * 2, 10);
                    }

                    // Render mode is reset to opaque so later drawing is not blended with the
                    // mark's alpha.
                    g.SetRenderMode(0, 255, 0);

                    worldMarkFrame_++;
                }


                // Corner pieces of group 3 at the world view's top corners and at the bottom
                // corners, 94 above the screen bottom.
                apdat_.resWorld_.DrawSeb(g, main.AppData.WORLDVIEW_X, main.AppData.WORLDVIEW_Y, 3, 0);
                apdat_.resWorld_.DrawSeb(g, view_.GetGameWidth(), main.AppData.WORLDVIEW_Y, 3, 1);
                apdat_.resWorld_.DrawSeb(g, main.AppData.WORLDVIEW_X, view_.GetGameHeight() - 94, 3, 2);
                apdat_.resWorld_.DrawSeb(g, view_.GetGameWidth(), view_.GetGameHeight() - 94, 3, 3);

                if (state_ == 8)
                {
                    if (worldOpenMode_ == 3)
                    {
                        data.ItemData item = null;

                        // When the opened entry's first field is -1, the popup shows field 3
                        // formatted by YEN; otherwise it shows the item name from itemData_.
                        if (worldOpenCasket_[worldOpenCasketIndex_][0] != -1)
                        {
                            item = apdat_.itemData_[worldOpenCasket_[worldOpenCasketIndex_][0]];
                        }

                        int center_x = view_.GetGameWidth() / 2;
                        int center_y = view_.GetGameHeight() / 2;

                        center_y -= 6;

                        // Alpha eases in from frame 0 and eases out once frame_ passes 20, with 2
                        // passed to Graph.Easing each time.
                        int alpha = Graph.Easing(0, 255, 2, frame_);
                        if (frame_ > 20)
                        {
                            alpha = Graph.Easing(255, 0, 2, frame_ - 20);
                        }

                        g.SetRenderMode(1, alpha, 255 - alpha);

                        apdat_.resWorld_.DrawSeb(g, center_x, center_y, 9, 1);  

                        center_y -= 14;

                        // Text appears at frame 3 two units low and rises one unit per frame,
                        // settling at frame 5 because ClampMin stops the offset at 0.
                        if (frame_ >= 3)
                        {
                            int text_frame = frame_ - 3;

                            string text = string.Empty;

                            if (item != null)
                            {
                                text = item.name_;
                            }
                            else
                            {
                                text = YEN(worldOpenCasket_[worldOpenCasketIndex_][3]);
                            }

                            g.SetColor(255, 255, 255);
                            g.DrawStringBold(LT("", text), center_x, center_y + 8 + main.AppData.ClampMin(2 - text_frame, 0), Graphics.GetColorOfRGB(0, 0, 0), 2);
                        }

                        // From frame 5, resCom_ sequence 48 is advanced and drawn beside the text
                        // each frame.
                        if (frame_ >= 5)
                        {
                            apdat_.resCom_.seb[48].Frame();
                            apdat_.resCom_.DrawSeb(g, center_x + 85, center_y + 20, 48);
                        }

                        g.SetRenderMode();
                    }
                }
            }

            // Runs after both branches and also for states that neither branch matches.
            _draw2(g);
        }
    }
}
