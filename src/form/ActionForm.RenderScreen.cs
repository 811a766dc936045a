/*
 * Draws the battle screen for ActionForm and runs its per-frame update. InitOffscreen paints the
 * bottom information bar in two passes: a full-width pass for the banner, the lords' crests and
 * names, and five status rows, then a pass narrowed by the soft-key width for each soldier type's
 * label and per-side bars. RenderGameScreen clamps the scale, swaps VIEW_W/VIEW_H to the game size
 * while drawing, blends a sky colour from showDate_, draws the world through DrawWorld_, and
 * advances or expires effects_ entries; its finally block restores VIEW_W/VIEW_H. Update runs
 * fades and the corps-info overlay, and steps WarUpdate a number of times per call set by frame
 * rate and speed settings.
 */
using System;
using BririlinLibrary;

namespace form
{
    public partial class ActionForm : MyFormBase
    {
        /// <summary>
        /// Draws into g and leaves y1_ at the y just below the last labelled soldier-type row.
        /// Positions are relative to barY, the top of the bottom bar.
        /// </summary>
        void InitOffscreen(bririlin.unity.ui.Graphics g)
        {
            int softWidth = view_.GetSideSoftWidth();
            int x0 = 0, x1 = view_.GetGameWidth();
            x0 += 0;
            x1 -= 0;
            int w   = x1 - x0;
            float scaleRatio = w / (float)(240);
            // Everything below is laid out downward from this bar top.
            int barY = view_.GetGameHeight() - BOTTOM_INFO_BAR;
            apdat_.DrawSebScale(g, x0, barY, apdat_.resCom_.seb[64], 0, w, -1);
            int kamonW = 60, self = barY;
            // A crest is drawn only when kamon_ is not -1. The right crest is placed from x1
            // rather than x0, so the two mirror each other.
            if(warLords_[0].kamon_ != -1)  apdat_.resCom_.DrawSebAnchor(g, x0 + 1, self + 1, 22, warLords_[0].kamon_, 17);
            if(warLords_[1].kamon_ != -1)  apdat_.resCom_.DrawSebAnchor(g, x1 - 1, self + 1, 22, warLords_[1].kamon_, 20);
            // Leaves a 24-pixel margin on each side for the name strip. Example: w = 240 gives
            // headX = 24 and nameW = 192.
            int headX = x0 + (25 - 1);
            int nameW = w - (25 - 1) * 2;
            int nameHalfW = nameW / 2;
            // Frames 4 and 5 are the strip's end caps, drawn just outside it. Frames 0 and 1 are
            // repeated across rows 18 and 19 to fill the space between.
            apdat_.resBattle_.DrawSeb(g, headX - 1, self + 18, 18, 4);
            apdat_.resBattle_.DrawSeb(g, headX + nameW, self + 18, 18, 5);
            apdat_.DrawSebRepeat(g, headX, self + 18, apdat_.resBattle_.seb[18], 0, nameW, -1);
            apdat_.DrawSebRepeat(g, headX, self + 19, apdat_.resBattle_.seb[18], 1, nameW, -1);
            // Width limit handed to LF for both names. With x0 = 0 it is 106 - 25 = 81.
            int nameMaxSize = (148 - 42) - (x0 + 25);
            {
                g.SetColor(255, 255, 255);
                // The left side shows name_ and the right side shows gname_. Each is offset 68
                // pixels inward (38 plus half of kamonW) from its own edge.
                g.DrawStringBold(LF("10,,+1", g, warLords_[0].name_, nameMaxSize), warLords_[0].name_, x0 + 38 + kamonW / 2, self + 5, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0), 2);
                g.DrawStringBold(LF("10,,+1", g, warLords_[1].gname_, nameMaxSize), warLords_[1].gname_, x1 - 38 - kamonW / 2, self + 5, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0), 2);
            }
            apdat_.resBattle_.DrawSeb(g, x0 + w / 2, self + 5, 16);

            // Status rows begin 22 pixels below the bar top and are 18 pixels tall each.
            int statusBasePosYState = 22;
            int statusBasePosY      = statusBasePosYState + barY;
            int statusBarWidth      = 0;
            int statusBarHeight     = 0;
            int statusW             = 240;
            int statusH             = 0;
            int statusY             = statusBasePosY;

            statusW = 240;
            statusH = 18;
            {
                statusY = statusBasePosY + 0;
                {
                    // Draws five row backgrounds. Row 4 uses frames 5, 2, 9 and 6. Other rows use
                    // frames 3, 0, 7 and 4, except the row of the acting fighter once its frame
                    // reaches 2. That row draws only frame 1 at full width w and frame 8, both 2
                    // pixels lower.
                    for(int i = 0; i < 5; i++)
                    {
                        int sit = -1;
                        // sit stays -1 unless state_ is 2 and this row index equals
                        // WARACTION_ORDER[currentFighter_]. A value of -1 falls into the normal
                        // branch, since -1 < 2.
                        if(state_ == 2 && currentFighter_ != -1 && i == WARACTION_ORDER[currentFighter_])  sit = currentFighterFrame_;
                        if(i == 4)
                        {
                            apdat_.resBattle_.DrawSeb(g, x0, statusY, 17, 5);
                            apdat_.DrawSebScale(g, x0 + 2, statusY, apdat_.resBattle_.seb[17], 2, w - 4, -1);
                            apdat_.resBattle_.DrawSebAnchor(g, x0 + w / 2, statusY, 17, 9, 2);
                            apdat_.resBattle_.DrawSeb(g, x1 - 2, statusY, 17, 6);
                        }
                        else
                        if(sit < 2)
                        {
                            apdat_.resBattle_.DrawSeb(g, x0, statusY, 17, 3);
                            apdat_.DrawSebScale(g, x0 + 2, statusY, apdat_.resBattle_.seb[17], 0, w - 4, -1);
                            apdat_.resBattle_.DrawSebAnchor(g, x0 + w / 2, statusY, 17, 7, 2);
                            apdat_.resBattle_.DrawSeb(g, x1 - 2, statusY, 17, 4);
                        }
                        else
                        {
                            apdat_.DrawSebScale(g, x0 + 2, statusY + 2, apdat_.resBattle_.seb[17], 1, w, -1);
                            apdat_.resBattle_.DrawSebAnchor(g, x0 + w / 2, statusY + 2, 17, 8, 2);
                        }
                        // After the five rows, statusY ends at statusBasePosY + 90.
                        statusY += statusH;
                    }
                }
            }

            // Narrows the region by softWidth on each side for text and bars. Example: a game
            // width of 320 and softWidth 40 give x0 = 40, x1 = 280 and w = 240.
            x0 += softWidth;
            x1 -= softWidth;
            w   = x1 - x0;
            scaleRatio = w / (float)(240);

            statusH = 18;
            {
                // Restarts at the first row, so the four labelled rows are drawn over the first
                // four backgrounds.
                statusY = statusBasePosY + 0;
                for(int i = 0; i < 4; i++)
                {
                    // Centres each soldier type's name in the row, with text colour (254,244,129)
                    // and second colour (150,67,11).
                    String s = data.LordData.SOLDIERTYPENAMES[i];
                    g.SetColor(254, 244, 129);
                    g.DrawStringBold(LF("10,,+1"), s, x0 + w / 2, statusY + 3, bririlin.unity.ui.Graphics.GetColorOfRGB(150, 67, 11), 2);

                    for(int j = 0; j < 2; j++)
                    {
                        data.LordData warLord = warLords_[j];
                        // A side gets no bar for a soldier type whose soldierPowerMax_ entry is
                        // zero or less.
                        if(i < 4 && soldierPowerMax_[j][i] <= 0)  continue;
                        // Each bar is w/2 - 21 wide. statusBarHeight holds the bar's left x here:
                        // x0 for side 0, or x1 - width so that side 1 ends at x1. Example: w = 240
                        // gives width 99.
                        statusBarWidth = w / 2 - 21;

                        if(j == 0)  statusBarHeight = x0;
                        else        statusBarHeight = x1 - statusBarWidth;
                        DrawStatus(g, statusBarHeight, statusY, statusBarWidth, statusH, warLord, -1, i, true);
                    }
                    statusY += statusH;
                }
                // statusY is now statusBasePosY + 72.
                y1_ = statusY;
            }
        }

        /// <summary>
        /// The canvas is the game size times 100/60, plus 1. Example: a game width of 240 gives 400
        /// + 1 = 401. The format is RGBA8 with nearest filtering.
        /// </summary>
        public void GameScreenLayout(out int width, out int height, out bririlin.unity.ui.Image.Format format, out bririlin.unity.ui.Image.Filter filterMode)
        {
            width  = view_.GetGameWidth()  * 100 / 60 + 1;
            height = view_.GetGameHeight() * 100 / 60 + 1;
            format = bririlin.unity.ui.Image.Format.RGBA8;
            filterMode = bririlin.unity.ui.Image.Filter.NEAREST;
            float r = view_.GetScaleRatio() * scale_ / 100f;
            if((int)r % 100 == 0)  filterMode = bririlin.unity.ui.Image.Filter.NEAREST;
        }

        /// <summary>
        /// Same preamble as RenderGameScreen, but draws only DrawInfo. Returns false without
        /// drawing when offscreen is not empty and this form is not the top form.
        /// </summary>
        public bool RenderGameScreenB(bririlin.unity.ui.Graphics g, bririlin.unity.graphics.Offscreen offscreen)
        {
            if(!offscreen.IsEmpty && !apdat_.IsTopForm(this))  return false;

            bool loose = CheckWarMode();
            apdat_.offGameScreen_.Clear(0, 0, 0, 0);
            {
                // Keeps scale_ within GetScaleMin() to GetScaleMax() + 40. SetScale is called only
                // when the value actually changes.
                int scale2 = main.AppData.Clamp(scale_, GetScaleMin(), GetScaleMax() + 40);
                if(scale2 != scale_)  SetScale(scale2);

                // These view_-based sizes are saved in tmpViewW/H and restored in the finally
                // block. Drawing sees the GetGameWidth/Height values, even if DrawInfo throws.
                VIEW_W = view_.GetGameWidth() - VIEW_X;
                VIEW_H = view_.GetGameHeight() - VIEW_Y;

                int tmpViewW = VIEW_W, tmpViewH = VIEW_H;
                VIEW_W = GetGameWidth();
                VIEW_H = GetGameHeight();

                int tmpViewX = VIEW_X - camX_,
                    tmpViewY = VIEW_Y - camY_;

                try
                {
                    DrawInfo(g);
                }
                finally
                {
                    VIEW_W = tmpViewW;
                    VIEW_H = tmpViewH;
                }
            }
            return true;
        }

        public bool RenderGameScreen(bririlin.unity.ui.Graphics g, bririlin.unity.graphics.Offscreen offscreen)
        {
            try
            {
            if(!offscreen.IsEmpty && !apdat_.IsTopForm(this))  return false;

            bool loose = CheckWarMode();
            apdat_.offGameScreen_.Clear(0, 0, 0, 0);
            {
                int scale2 = main.AppData.Clamp(scale_, GetScaleMin(), GetScaleMax() + 40);
                if(scale2 != scale_)  SetScale(scale2);

                VIEW_W = view_.GetGameWidth() - VIEW_X;
                VIEW_H = view_.GetGameHeight() - VIEW_Y;

                int tmpViewW = VIEW_W, tmpViewH = VIEW_H;
                VIEW_W = GetGameWidth();
                VIEW_H = GetGameHeight();

                int tmpViewX = VIEW_X - camX_,
                    tmpViewY = VIEW_Y - camY_;

                // When view_'s game width changes, every type-6 effect is dropped. Each effects_
                // entry is an Object[] whose element 0 is an int[] holding the type in e[0]. The
                // loop runs backwards so that removals do not shift entries not yet visited.
                if(lastGameWidth_ != view_.GetGameWidth())
                {
                    lastGameWidth_ = view_.GetGameWidth();
                    for(int i = effects_.Size() - 1; i >= 0; i--)
                    {
                        int[] e = (int[])((Object[])effects_.ElementAt(i))[0];
                        if(e[0] == 6)
                        {
                            effects_.RemoveElementAt(i);
                        }
                    }
                }
                VIEW_W = GetGameWidth();
                VIEW_H = GetGameHeight();

                int viewCanvasW = view_.GetGameWidth() * 100 / 60 + 1, viewCanvasH = view_.GetGameHeight() * 100 / 60 + 1;
                try
                {
                // Sets camera depth from camY_, resets mesh depth, and moves the origin to
                // VIEW_X/VIEW_Y. Clipping is limited to the swapped VIEW_W by VIEW_H.
                g.SetCameraDepth(camY_ * 100);
                bririlin.unity.graphics.MeshManager kMeshManager = g.GetMeshManager();
                kMeshManager.SetDepth(0, true);
                g.SetOrigin(VIEW_X, VIEW_Y);
                g.SetClip(0, 0, VIEW_W, VIEW_H);
                {

        // The time literals below are written as hours*60+minutes. The three ratios each range
        // from 0 to 255 and are recomputed every frame.
        isMorning_ = CheckMorning(showDate_);
        morningRatio_ = sunsetRatio_ = nightRatio_ = 0;

        if(isMorning_)
        {
          // Morning fades in over 60 from TIMEZONE_MORNING, fades out from 17*60+30, and is 255 in
          // between. Sunset is then its complement, so the two always sum to 255.
          if(TIMEZONE_MORNING <= showDate_ && showDate_ < (7 * 60 + 30))  morningRatio_ = bririlin.unity.graph.Graph.Easing(0, 255, 60, showDate_ - TIMEZONE_MORNING, 0);
          else
          if(TIMEZONE_NIGHT > showDate_ && showDate_ >= (17 * 60 + 30))  morningRatio_ = bririlin.unity.graph.Graph.Easing(255, 0, 60, showDate_ - (17 * 60 + 30), 0);
          else                                                           morningRatio_ = 255;

          sunsetRatio_ = 255 - morningRatio_;
        }
        else
        {
          // Night mirrors the morning case: it fades in from TIMEZONE_NIGHT, fades out from
          // 5*60+30, and sunset takes the remainder.
          if(TIMEZONE_NIGHT <= showDate_ && showDate_ < (19 * 60 + 30))  nightRatio_ = bririlin.unity.graph.Graph.Easing(0, 255, 60, showDate_ - TIMEZONE_NIGHT, 0);
          else
          if(TIMEZONE_MORNING > showDate_ && showDate_ >= (5 * 60 + 30))  nightRatio_ = bririlin.unity.graph.Graph.Easing(255, 0, 60, showDate_ - (5 * 60 + 30), 0);
          else                                                            nightRatio_ = 255;

          sunsetRatio_ = 255 - nightRatio_;
        }

        // When save_.ints[2] is 0, the blend snaps to whichever phase dominates. Example: morning
        // 200 and sunset 55 become full morning. isMorning_ stays true for full sunset.
        if(apdat_.save_.ints[2] == 0)
        {
          if(morningRatio_ > sunsetRatio_)
          {
            morningRatio_ = 255;
            sunsetRatio_  = 0;
            nightRatio_   = 0;
            isMorning_    = true;
          }
          else
          if(sunsetRatio_ > nightRatio_)
          {
            morningRatio_ = 0;
            sunsetRatio_  = 255;
            nightRatio_   = 0;
            isMorning_    = true;
          }
          else
          {
            morningRatio_ = 0;
            sunsetRatio_  = 0;
            nightRatio_   = 255;
            isMorning_    = false;
          }
        }


        // The sky colour is a weighted sum of three base colours: morning (79,194,249), sunset
        // (255,100,50) and night (0,17,126). Example: morning 128 with sunset 127 gives
        // (166,146,148) after integer division.
        int r = main.AppData.Clamp((  79 * morningRatio_ / 255) + ( 255 * sunsetRatio_ / 255) + ( 0 * nightRatio_ / 255), 0, 255);
        int G = main.AppData.Clamp(( 194 * morningRatio_ / 255) + ( 100 * sunsetRatio_ / 255) + (17 * nightRatio_ / 255), 0, 255);
        int b = main.AppData.Clamp(( 249 * morningRatio_ / 255) + (  50 * sunsetRatio_ / 255) + (126 * nightRatio_ / 255), 0, 255);
        g.SetColor(r, G, b);
        g.FillRect(0, 0, VIEW_W, VIEW_H);

        DrawWorld_(g);

        // Effects are advanced only while formMan_ is not paused, iterating backwards so removal
        // is safe. Each type has its own lifetime in e[4] frames: type 0 lasts 20, type 6 lasts 5,
        // type 8 lasts 30, and skill icon and skill name last 10. Other types last until their
        // sprite's max frame.
        if(!formMan_.IsPause())
        {
        for(int a2 = effects_.elementCount - 1; a2 >= 0; a2--)
        {
		    Object[] effd = (Object[])effects_.elementData[a2];
		    int[] e = (int[])effd[0];
		    if(e[0] == 0)
		    {
		        if( (e[4] = ++e[4]) >= 20)  effects_.RemoveElementAt(a2);
		    }
		    else
		    if(e[0] == 1)
		    {
                int[] seb = (int[])effd[1];
                // Type 1 keeps its frame list in effd[1] and shows each entry for e[6] frames.
                // Example: 3 entries with e[6] = 4 are removed once e[4] reaches 12.
                if( ( e[4] = ++e[4] ) / e[6] >= seb.Length)  effects_.RemoveElementAt(a2);
		    }
		    else
		    if(e[0] == 2)
		    {
		        if( (e[4] = ++e[4]) >= apdat_.resBattle_.seb[e[5]].GetMaxFrame())  effects_.RemoveElementAt(a2);
		    }
		    else
		    if(e[0] == 3)
		    {
		        if( (e[4] = ++e[4]) >= apdat_.resBattle_.seb[e[5]].GetMaxFrame())  effects_.RemoveElementAt(a2);
		    }
		    else
		    if(e[0] == 4)
		    {
		        if( (e[4] = ++e[4]) >= apdat_.resBattle_.seb[e[5]].GetMaxFrame())  effects_.RemoveElementAt(a2);
		    }
		    else
		    if(e[0] == 5)
		    {
		        // Type 5 is never removed here. e[7] drops by 100 each frame and is added to e[6].
		        // Example: e[6] = 0 and e[7] = 250 give e[6] values of 150, 200, 150 and then 0.
		        // At that point both are zeroed and e[4] is held at 1.
		        e[4]++;
		        e[7] -= 100;
		        e[6] += e[7];
                if(e[6] <= 0)
                {
                  e[6] = e[7] = 0;
                  e[4] = 1;
                }
		    }
		    else
		    if(e[0] == 6)
		    {
		        if( (e[4] = ++e[4]) >= 5)  effects_.RemoveElementAt(a2);
		    }
		    else
		    if(e[0] == 8)
		    {
                if( (e[4] = ++e[4]) >= 30)  effects_.RemoveElementAt(a2);
		    }
		    else
		    if(e[0] == 7)
		    {
                if( (e[4] = ++e[4]) >= apdat_.resBattle_.seb[24].GetMaxFrame())  effects_.RemoveElementAt(a2);
		    }
		    else
		    if(e[0] == 10)
		    {
                if( (e[4] = ++e[4]) >= apdat_.resBattle_.seb[30].GetMaxFrame())  effects_.RemoveElementAt(a2);
		    }
		    else
		    if(e[0] == EFFID_POWERUP)
		    {
                if( (e[4] = ++e[4]) >= apdat_.resBattle_.seb[e[3]].GetMaxFrame())  effects_.RemoveElementAt(a2);
		    }
		    else
		    if(e[0] == EFFID_SKILLICON)
		    {
                if( (e[4] = ++e[4]) >= 10)  effects_.RemoveElementAt(a2);
		    }
		    else
		    if(e[0] == EFFID_SKILLNAME)
		    {
                if( (e[4] = ++e[4]) >= 10)  effects_.RemoveElementAt(a2);
		    }
		    else
		    if(e[0] == 9)
		    {
			            // A negative e[4] acts as a delay, and the effect does not move until the
			            // increment brings e[4] to 0. After that it moves by (e[5], e[6]), with
			            // e[6] rising by 3 per frame. It is removed once e[2] reaches 240.
			            e[4]++;
			            if(e[4] < 0)  continue;
			            e[1] += e[5];
			            e[2] += e[6];
			            e[6] += 3;
			            if(e[2] >= 240)  effects_.RemoveElementAt(a2);
		    }
        }
        }
                }
                }
                finally
                {
        // Restores the view_-based sizes saved before drawing.
        VIEW_W = tmpViewW;
        VIEW_H = tmpViewH;
                }
            }
            
            }
            finally
            {
            }
            return true;
        }

        /// <summary>
        /// With one camera, the view is centred on camX_, offset by half of GetGameWidth() - 240.
        /// In double-camera mode, the two camera x values are sorted. Overlapping half-width
        /// windows are merged into one view; otherwise the screen is split into two clipped halves
        /// with a 1-pixel black divider.
        /// </summary>
        void DrawWorld_(bririlin.unity.ui.Graphics g)
        {
            clipFlag     = false;
            clipFlag2    = false;
            int viewCanvasW = view_.GetGameWidth()  * 100 / 60 + 1,
                viewCanvasH = view_.GetGameHeight() * 100 / 60 + 1;
            int VIEW_WX = GetGameWidth() - 240;
            if(doubleCameraMode_)
            {
                // Each half of the split screen gets half of VIEW_W.
                viewCanvasW = VIEW_W / 2;
                int x0 = doubleCameraX_[0],
                    x1 = doubleCameraX_[1];
                x0 -= VIEW_WX / 2;
                if(doubleCameraX_[0] > doubleCameraX_[1])
                {
                    x0 = doubleCameraX_[1];
                    x1 = doubleCameraX_[0];
                    x0 -= VIEW_WX / 2;
                }
                // Only the x extents matter here, because both rectangles span 0 to 1000
                // vertically.
                if(bririlin.unity.math.BririlinMath.CheckHitRect(x0, 0, viewCanvasW, 1000, x1, 0, viewCanvasW, 1000))
                {
                    // Centres a single full view midway between the left window's right edge and
                    // x1. Example: viewCanvasW = 160, VIEW_W = 320, x0 = 100 and x1 = 200 give 260
                    // - 30 - 160 = 70.
                    x0 = (x0 + viewCanvasW) + (x1 - (x0 + viewCanvasW)) / 2 - VIEW_W / 2;
                    DrawWorld(g, x0, camY_, VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
                }
                else
                {
                // clipFlag is set for the left half and clipFlag2 for the right. Both are cleared
                // again, along with clip enabling, before returning.
                clipFlag = true;
                g.SetClipEnable(true);
                DrawWorld(g, x0, camY_, VIEW_X, VIEW_Y, viewCanvasW, VIEW_H);
                g.ClearClip();


                clipFlag2    = true;

                DrawWorld(g, x1, camY_, VIEW_X + viewCanvasW, VIEW_Y, viewCanvasW, VIEW_H);

                //boundary
                g.SetColor(0, 0, 0);
                // The divider sits at x = viewCanvasW, the seam between the halves.
                g.FillRect(viewCanvasW, VIEW_Y, 1, VIEW_H);


                clipFlag     = false;
                clipFlag2    = false;
                g.SetClipEnable(false);
                }
            }
            else
            {
                int x = camX_;
                x -= VIEW_WX / 2;
                DrawWorld(g, x, camY_, VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
            }
        }

        /// <summary>
        /// Scans the four rows with the same acting-fighter test that InitOffscreen uses, then
        /// redraws the bottom bar through InitOffscreen.
        /// </summary>
        void UpdateOffscreen(bririlin.unity.ui.Graphics g)
        {
                    int attackBarFighter = -1;
                    for(int i = 0; i < 4; i++)
                    {
                        int sit = -1;
                        if(state_ == 2 && currentFighter_ != -1 && i == WARACTION_ORDER[currentFighter_])  sit = currentFighterFrame_;
                        else                                                                               continue;
                        if(sit < 2)  continue;
                        attackBarFighter = i;
                    }
                            InitOffscreen(g);
        }

        /// <summary>
        /// proTime_ ends up holding the milliseconds spent in this call. The finally block sets it
        /// on every return path, including early returns during a fade.
        /// </summary>
        public override bool Update()
        {
            proTime_ = java.lang.JSystem.CurrentTimeMillis();
            try
            {
            base.Update();
            errLine_ = -1;
            int f = 1;
            // At a target of 10 fps or lower, each call counts double for both fade frames and war
            // steps.
            if(formMan_.GetTargetFps() <= 10)  f = 2;
            // While a fade runs, nothing else updates and the method returns true. Once fadeFrame_
            // passes 20, type 1 switches to frmGame_, and type 0 ends the fade, restores the soft
            // labels and returns false.
            if(fadeType_ != -1)
            {
              fadeFrame_ += f;
              if(fadeFrame_ > 20)
              {
                fadeFrame_ = 0;
                if(fadeType_ == 1)  return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
                else
                if(fadeType_ == 0)
                {
                  fadeType_ = -1;
                  SetStateSoftLabel(state_);
                  return false;
                }
              }
              return true;
            }
            apdat_.save_.ints[24]++;

            int count = 1;
            // The war runs 2 steps when save_.ints[3] is 1. In debug builds, holding key 16 gives
            // 20 steps, or 400 with key 32 also held.
            if(apdat_.save_.ints[3] == 1)  count = 2;
            if(bririlin.common.cfg.Config.DEBUG && canvas_.CheckKeyState(16))
            {
                count = 20;
                if(canvas_.CheckKeyState(32))  count = 400;
            }

            // Corps-info overlay states: 0 is closed, 1 is opening for 3 frames and then becomes 3
            // (open), and 2 is closing for 3 frames and then returns to 0. Opening copies
            // tacticsList_[0] into corpsInfoSkills_. It also records, for each skill, the
            // character id of the first player whose skill matches, or -1 if none does.
            if(corpsInfoState_ == 0)
            {
                if(apdat_.IsPushSoftLabel(17))
                {
                    corpsInfoState_ = 1;
                    corpsInfoOpenFrame_ = 0;
                    corpsInfoX_ = 0;
                    // The cursor starts on the extra row that follows the skill rows.
                    corpsInfoY_ = corpsInfoSkills_.Length;
                    main.AppData.ArrayInit(corpsInfoSkills_, -1);
                    main.AppData.ArrayInit(corpsInfoFighters_, -1);
                    for(int i = 0; i < tacticsList_[0].Length; i++)
                    {
                        for(int j = 0; j < tacticsList_[0][i].Length; j++)
                        {
                            int skill = tacticsList_[0][i][j];
                            corpsInfoSkills_[i][j] = skill;
                            for(int k = 0; k < players_.elementCount; k++)
                            {
                                battle.Fighter fighter = (battle.Fighter)players_.elementData[k];
                                data.SkillData fighterSkill = fighter.GetSkill();
                                if(fighterSkill != null && fighterSkill.id_ == skill)
                                {
                                    corpsInfoFighters_[i][j] = fighter.GetCharacter().id_;
                                    break;
                                }
                            }
                        }
                    }
                    SetSoftLabel(0, 0);
                }
            }
            else
            if(corpsInfoState_ == 1)
            {
                if((corpsInfoOpenFrame_ = ++corpsInfoOpenFrame_) >= 3)
                {
                    corpsInfoState_ = 3;
                    SetSoftLabel(2, 2);
                }
            }
            else
            if(corpsInfoState_ == 2)
            {
                if((corpsInfoOpenFrame_ = ++corpsInfoOpenFrame_) >= 3)
                {
                    corpsInfoState_ = 0;
                    SetStateSoftLabel();
                }
            }
            else
            if(corpsInfoState_ == 3)
            {
                if(apdat_.IsPushSoftLabel(2))
                {
                    corpsInfoState_ = 2;
                    corpsInfoOpenFrame_ = 0;
                    SetSoftLabel(0, 0);
                }
                else
                if(canvas_.CheckKeyPulse(0x00100000))
                {
                    corpsInfoState_ = 2;
                    corpsInfoOpenFrame_ = 0;
                    SetSoftLabel(0, 0);
                }
                else
                {
                    int oldCorpsInfoY = corpsInfoY_;
                    // There are skill rows plus one extra row, and moving wraps around. Example: 3
                    // skill rows give m = 4, so moving up from row 0 lands on row 3.
                    int m  = corpsInfoSkills_.Length + 1;
                    if(canvas_.CheckKeyRepeat(0x00020000))  corpsInfoY_ = (corpsInfoY_ - 1 + m) % m;
                    if(canvas_.CheckKeyRepeat(0x00080000))  corpsInfoY_ = (corpsInfoY_ + 1 + m) % m;
                    if(oldCorpsInfoY != corpsInfoY_)
                    {
                        // Leaving the extra row resets the column to 0, so it stays within the new
                        // row's length.
                        if(oldCorpsInfoY == m - 1)  corpsInfoX_ = 0;
                    }
                    if(corpsInfoY_ < corpsInfoSkills_.Length)
                    {
                        if(canvas_.CheckKeyRepeat(0x00010000))  corpsInfoX_ = (corpsInfoX_ - 1 + corpsInfoSkills_[corpsInfoY_].Length) % corpsInfoSkills_[corpsInfoY_].Length;
                        else
                        if(canvas_.CheckKeyRepeat(0x00040000))  corpsInfoX_ = (corpsInfoX_ + 1 + corpsInfoSkills_[corpsInfoY_].Length) % corpsInfoSkills_[corpsInfoY_].Length;
                    }
                    else
                    {
                        // On the extra row, left and right cycle save_.ints[48] through 0 to 4.
                        int noCount = 5;
                        if(canvas_.CheckKeyRepeat(0x00010000))  apdat_.save_.ints[48] = (apdat_.save_.ints[48] - 1 + noCount) % noCount;
                        if(canvas_.CheckKeyRepeat(0x00040000))  apdat_.save_.ints[48] = (apdat_.save_.ints[48] + 1 + noCount) % noCount;
                    }
                }
            }

            // The war advances only while the overlay is closed. The loop stops early if another
            // form takes the top or a fade starts.
            if(corpsInfoState_ == 0)
            {
            for(int i2 = 0; i2 < count * f; i2++)
            {
                  if(!apdat_.IsTopForm(this) || fadeType_ != -1)  break;
                    WarUpdate();
            }
            }
            // loopCounter_ wraps to 0 just before reaching int.MaxValue.
            loopCounter_ = (loopCounter_ + 1) % int.MaxValue;

            apdat_.resCom_.seb[11].Frame();
            apdat_.resCom_.seb[10].Frame();

            errLine_ = -1;
            }
            finally
            {
                proTime_ = java.lang.JSystem.CurrentTimeMillis() - proTime_;
            }
            return true;
        }
    }
}
