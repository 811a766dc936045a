/*
 * Runs a queue of scripted commands, maps stage distances to road entries, turns touch input on
 * the camera component into drag history, taps and pinch zoom, and manages the zoom scale that the
 * view-size helpers use. Script only removes commands from the head of script_ and stops at the
 * first one that must wait. Touch coordinates become world coordinates through camX_, camY_ and
 * scale_, and pinch changes pinchScaleValue_, which SetScale clamps into scale_. GetGameWidth and
 * GetGameHeight also divide by scale_, so every conversion changes once the scale changes.
 */
using System;
using data;
using main;
using java.lang;
using bririlin.unity.base_;
using bririlin.unity.surface;
using bririlin.unity.util;

namespace form
{
    public partial class ActionForm : MyFormBase
    {
        public void Script()
        {
            // Each entry holds an int array whose first value is a command code and whose second
            // is its argument. Commands 0, 2, 3 and 4 run and are removed at once, so several can
            // run in one call.
            while (script_.elementCount > 0)
            {
                object[] e = (object[])script_.elementData[0];
                int[] a = (int[])e[0];
                int c = a[0];
                if (c == 1)
                {
                    // Code 1 is a countdown. With {1, 3}, the first call leaves 2 and stops the
                    // loop, so later entries wait. The entry is removed on the call that brings it
                    // to 0.
                    if ((a[1] -= 1) <= 0)
                    {
                        script_.RemoveElementAt(0);
                        continue;
                    }
                }
                else
                {
                    if (c == 0)
                    {
                        // Code 0 runs event a[1], passing the first saved string.
                        apdat_.ExecEvent(a[1], apdat_.save_.strs[0], null);
                        script_.RemoveElementAt(0);
                        continue;
                    }
                    else
                    {
                        if (c == 2)
                        {
                            ChangeState(a[1]);
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        else
                        {
                            if (c == 3)
                            {
                                fadeType_ = 1;
                                script_.RemoveElementAt(0);
                                continue;
                            }
                            else
                            {
                                if (c == 4)
                                {
                                    script_.RemoveElementAt(0);
                                    continue;
                                }
                            }
                        }
                    }
                }
                // The loop also stops on any other code, and that entry stays at the head of the
                // queue.
                break;
            }
        }

        /// <summary>
        /// Each road stores its start in [1] and its length in [2] and covers the range [start,
        /// start + length). A road {_, 100, 50} matches positions 100 to 149. Positions at or below
        /// 0 give the first road, positions at or past distance_ give the last, and a position that
        /// no road covers gives -1.
        /// </summary>
        public int GetRoadIndex(int pos)
        {
            if (pos <= 0)
            {
                return 0;
            }
            if (pos >= stage_.distance_)
            {
                return stage_.roadList_.Length - 1;
            }
            for (int a = 0; a < stage_.roadList_.Length; a++)
            {
                int[] road = (int[])stage_.roadList_[a];
                if (road[1] <= pos && pos < road[1] + road[2])
                {
                    return a;
                }
            }
            return -1;
        }

        public int[] GetRoad(int pos)
        {
            // An uncovered position gives null instead of an index error.
            int i = GetRoadIndex(pos);
            if (i == -1)
            {
                return null;
            }
            return (int[])stage_.roadList_[i];
        }

        public int[] GetFormationPosition(int xi, int yi, int dir)
        {
            return GetFormationPosition(xi, yi, dir, stage_.lines_);
        }

        public int[] GetFormationPosition(int xi, int yi, int dir, int lines)
        {
            return GetFormationPosition(xi, yi, dir, lines, 100);
        }

        public int[] GetFormationPosition(int xi, int yi, int dir, int lines, int percent)
        {
            // The result is written into the shared getFormationPosition_tmp, so the next call
            // overwrites it. Callers must copy it before calling again.
            int[] a = stage_.GetFormationPosition(xi, yi, dir, lines, true, percent);
            getFormationPosition_tmp[0] = a[0];
            getFormationPosition_tmp[1] = a[1];
            return getFormationPosition_tmp;
        }

        public override int GetTouchValue(int type, int index)
        {
            // Only the upper 16 bits choose the value. For 0xE0000, corpsInfoX_ and corpsInfoY_
            // are cut to sbyte and combined with BitUtil.Join, and SetTouchValue splits the low 16
            // bits back apart.
            type = (int)(type & 0xFFFF0000);
            switch (type)
            {
            case 0xE0000:
                return BitUtil.Join((sbyte)corpsInfoX_, (sbyte)corpsInfoY_);
            }
            return base.GetTouchValue(type, index);
        }

        public override void SetTouchValue(int type, int value)
        {
            type = (int)(type & 0xFFFF0000);
            switch (type)
            {
            case 0xE0000:
                corpsInfoX_ = BitUtil.Split((short)value)[0];
                corpsInfoY_ = BitUtil.Split((short)value)[1];
                break;
            default:
                base.SetTouchValue(type, value);
                break;
            }
        }

        public override bool OnTouchEvent(TouchEvent e)
        {
            // Only component 18 is handled here, and it returns false. Every other component
            // returns true.
            if (e.component.id == 18)
            {
                OnTouchCamera(e.type, e.component.value, e);
                return false;
            }
            return true;
        }

        public void OnTouchCamera(int type, int v, TouchEvent e)
        {
            TouchComponent comp = e.component;
            int[] p = null;
            // Screen points become world points. With scale_ 200 and e.x 50, x is camX_ + 25. The
            // deltas are divided as integers before the float cast.
            int x = camX_ + e.x * 100 / scale_;
            int y = camY_ + (e.y - VIEW_Y) * 100 / scale_;
            float dx = (float)(e.dx * 100 / scale_);
            float dy = (float)(e.dy * 100 / scale_);
            switch (type)
            {
            case 0:
                {
                    // A press clears the drag history and records where it started.
                    touchCameraPoint_.RemoveAllElements();
                    buildDownX_ = e.x;
                    buildDownY_ = e.y;
                    buildLock_ = true;
                    break;
                }
            case 8:
                {
                    // While the lock is held, moves under 4 pixels from the press point on both
                    // axes are ignored. The first larger move releases the lock, and after that
                    // every move counts.
                    if (buildLock_
                        && java.lang.JMath.Abs(buildDownX_ - e.x) < 4
                        && java.lang.JMath.Abs(buildDownY_ - e.y) < 4)
                    {
                        break;
                    }
                    buildLock_ = false;
                    p = null;
                    // The history keeps up to 5 deltas, newest first. Once it is full, the oldest
                    // array is reused for the new delta.
                    if (touchCameraPoint_.Size() < 5)
                    {
                        p = new int[]{(int)dx, (int)dy};
                    }
                    else
                    {
                        p = (int[])touchCameraPoint_.LastElement();
                        p[0] = (int)dx;
                        p[1] = (int)dy;
                        touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
                    }
                    touchCameraPoint_.InsertElementAt(p, 0);
                    break;
                }
            case 5:
                {
                    // A release with no recorded drag is treated as a tap and sends a key click.
                    if (touchCameraPoint_.Size() == 0)
                    {
                        canvas_.KeyClick(0x100000);
                    }
                    break;
                }
            case 1:
                {
                    break;
                }
            //ピンチ
            case 12:
                {
                    // Pinch builds up in [min, max + 40], and values above 100 lose 40 but never
                    // drop below 100. Because of that, 100 to 140 all give 100, and 160 gives 120.
                    pinchScaleValue_ = AppData.Clamp(pinchScaleValue_ + e.pinch, GetScaleMin(), GetScaleMax() + 40);
                    int v2 = pinchScaleValue_;
                    if (v2 > 100)
                    {
                        v2 = AppData.ClampMin(v2 - 40, 100);
                    }
                    SetScale(v2);
                    break;
                }
            }
        }

        private int[] GetScaleRange()
        {
            // The result is written into a shared buffer that the next call overwrites.
            getScaleRange_tmp[0] = GetScaleMin();
            getScaleRange_tmp[1] = GetScaleMax();
            return getScaleRange_tmp;
        }

        private int GetScaleMin()
        {
            // Wider screens cannot zoom out as far: the minimum is 75 instead of 60.
            if (view_.GetGameWidth() > 240)
            {
                return 75;
            }
            return 60;
        }

        private int GetScaleMax()
        {
            return 200;
        }

        private void SetScale(int scale)
        {
            int[] range = GetScaleRange();
            scale = AppData.Clamp(scale, range[0], range[1]);
            // The scale only changes after clamping and only when it differs from the current
            // value.
            if (scale == scale_)
            {
                return;
            }
            int w = GetGameWidth();
            int h = GetGameHeight();
            scale_ = scale;
        }

        public int GetGameWidth()
        {
            // The visible world width is the view width minus VIEW_X, times 100 over scale_. At
            // scale 200, 240 pixels give 120.
            return (view_.GetGameWidth() - VIEW_X) * 100 / scale_;
        }

        public int GetGameHeight()
        {
            // The bottom info bar is also taken off the visible height.
            return (view_.GetGameHeight() - VIEW_Y - BOTTOM_INFO_BAR) * 100 / scale_;
        }

        public int GetViewOffsetX()
        {
            return (VIEW_X - camX_);
        }

        public int GetViewOffsetY()
        {
            return (VIEW_Y - camY_);
        }

        public bool CheckFrameSkip()
        {
            return frameSkip_;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
