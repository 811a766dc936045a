/*
 * Hit-tests touches against isometric map cells, gates touch input on fade and game state, and
 * re-centres the stored map and world cursors on the camera. Touch points and cell corners are
 * both mapped through apdat_.TransormTopView so they are compared in the same space.
 */
using UnityEngine;
using PO;
using bririlin.unity.math;
using game;
using form;
using form.dlg;

//------------------------------------------------------------------------------
// name = form.GameForm
//------------------------------------------------------------------------------
namespace form
{
    /// <summary>
    /// ゲームのメイン
    /// セーブも
    /// </summary>
    public partial class GameForm : MyFormBase
    {
        public int[] GetBuildRoadLastLocation()
        {
            MapChip mapChip = this.GetBuildRoadLast();
            if (mapChip != null)
            {
                // The same array instance is reused and returned on every call, so a caller must
                // copy the values before the next call overwrites them; null means no last road
                // chip.
                int[] _result = getBuildRoadLastLocation_result;
                _result[0] = mapChip.xi_;
                _result[1] = mapChip.yi_;
                return _result;
            }
            return null;
        }
        bool CheckTouchCell(int xi, int yi, int tx, int ty)
        {
            // タッチ座標変換
            int[] resTarget = apdat_.TransormTopView(tx, ty);
            tx = resTarget[0];
            ty = resTarget[1];
            // セルチェック
            // 地上
            int g = 2000 / scale_;
            // 接地
            resTarget = apdat_.GetIsometric(xi, yi);
            resTarget[0] += 30;
            if (apdat_.map_.CheckDataRange(xi, yi))
            {
                // Higher cells sit 15 units higher per altitude step, so the hit box moves up with
                // them.
                resTarget[1] -= apdat_.map_.mapchips_[yi][xi].altitude_ * 15;
            }
            int[] resRect = apdat_.TransormTopView(resTarget[0], resTarget[1] - g);
            int sx = resRect[0];
            int sy = resRect[1];
            resRect = apdat_.TransormTopView(resTarget[0], resTarget[1] + 30 + g);
            int ex = resRect[0];
            int ey = resRect[1];
            return BririlinMath.CheckHitPointRect(tx, ty, sx, sy, ex - sx, ey - sy);
        }
        public bool CheckTouchEnable()
        {
            // Touch is accepted only while no fade runs (fadeType_ == -1) and state_ is 0–4 or 7.
            return fadeType_ == -1 && (
                state_ == 0
                || state_ == 1
                || state_ == 2
                || state_ == 3
                || state_ == 4
                || state_ == 7
                || state_ == 0
            );
        }
        public void ResetCursor()
        {
            // Multiplying by 100 before dividing keeps integer precision; e.g. width 1000, VIEW_X
            // 200, scale 100 puts the cursor camX_ + 400.
            this.apdat_.save_.ints[9] = this.camX_ + (this.view_.GetGameWidth() - VIEW_X) * 100 / this.GetScale() / 2;
            this.apdat_.save_.ints[10] = this.camY_ + (this.view_.GetGameHeight() - VIEW_Y) * 100 / this.GetScale() / 2;
            this.worldCursorX_ = this.worldCamX_ + (this.view_.GetGameWidth() - main.AppData.WORLDVIEW_X) * 100 / this.GetScale() / 2;
            // The world height is reduced by a further 94 before centring.
            this.worldCursorY_ = this.worldCamY_ + (this.view_.GetGameHeight() - main.AppData.WORLDVIEW_Y - 94) * 100 / this.GetScale() / 2;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
