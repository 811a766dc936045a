using bririlin.unity.ui;
using data;
using game;
using main;

namespace form
{
    public partial class GameForm : MyFormBase
    {
        // 合戦から戻った時の状態（initState_）
        public const int INIT_RETURN = STATE_WORLD; // 世界地図へ戻る
        public const int INIT_CORPS = STATE_WORLD_OPEN; // 勢力を攻略した
        public const int INIT_MERCENARY_REGIST = STATE_WORLD_ANIMAL; // 仲間が加わる

        // 世界地図の下の情報欄の高さ
        private const int WORLD_INFO_H = 94;

        // 拡縮（%）。Init の前（ニューゲームでカーソルを置く時）は 100%
        public int GetScale()
        {
            int scale = CheckWorldMode() ? worldScale_ : scale_;
            return scale == 0 ? 100 : scale;
        }

        public int GetScaleMin()
        {
            if (view_.GetGameWidth() > 240)
            {
                return 75;
            }
            return 60;
        }

        public int GetScaleMax()
        {
            return 200;
        }

        /// <summary>拡縮を変える（画面の中心はそのまま）</summary>
        public void SetScale(int scale)
        {
            scale = AppData.Clamp(scale, GetScaleMin(), GetScaleMax());
            if (scale == GetScale())
            {
                return;
            }
            int w = GetGameWidth();
            int h = GetGameHeight();
            if (CheckWorldMode())
            {
                worldScale_ = scale;
                SetCameraPosition(worldCamX_ + (w - GetGameWidth()) / 2, worldCamY_ + (h - GetGameHeight()) / 2);
            }
            else
            {
                scale_ = scale;
                SetCameraPosition(camX_ + (w - GetGameWidth()) / 2, camY_ + (h - GetGameHeight()) / 2);
            }
            ResetOffscreen();
        }

        /// <summary>見えているゲーム画面の幅（地図の座標で）</summary>
        public int GetGameWidth()
        {
            if (CheckWorldMode())
            {
                return (view_.GetGameWidth() - AppData.WORLDVIEW_X) * 100 / GetScale();
            }
            return (view_.GetGameWidth() - VIEW_X) * 100 / GetScale();
        }

        /// <summary>見えているゲーム画面の高さ（地図の座標で）</summary>
        public int GetGameHeight()
        {
            if (CheckWorldMode())
            {
                return (view_.GetGameHeight() - AppData.WORLDVIEW_Y - WORLD_INFO_H) * 100 / GetScale();
            }
            return (view_.GetGameHeight() - VIEW_Y - BOTTOM_INFO_BAR) * 100 / GetScale();
        }

        /// <summary>カメラを動かす（地図の外は見せない）</summary>
        public void SetCameraPosition(int x, int y)
        {
            if (CheckWorldMode())
            {
                int[] view = apdat_.worldMapView_;
                worldCamX_ = AppData.Clamp(x, view[0], view[0] + view[2] - GetGameWidth());
                worldCamY_ = AppData.Clamp(y, view[1], view[1] + view[3] - GetGameHeight());
                if (view[2] < GetGameWidth())
                {
                    worldCamX_ = view[0] + (view[2] - GetGameWidth()) / 2;
                }
                if (view[3] < GetGameHeight())
                {
                    worldCamY_ = view[1] + (view[3] - GetGameHeight()) / 2;
                }
            }
            else
            {
                Map map = apdat_.map_;
                camX_ = AppData.Clamp(x, map.viewX_, map.viewX_ + map.viewW_ - GetGameWidth());
                camY_ = AppData.Clamp(y, map.viewY_, map.viewY_ + map.viewH_ - GetGameHeight());
            }
        }

        /// <summary>地図へのタッチ：触った場所にカーソルを置いて決定キーを押す（調べる・建てる・撤去する）</summary>
        public override bool OnTouchEvent(bririlin.unity.util.TouchEvent e)
        {
            if (e.component.id != 18 || !CheckTouchEnable())
            {
                return true;
            }
            if (e.type == 5)
            {
                int viewX = CheckWorldMode() ? AppData.WORLDVIEW_X : VIEW_X;
                int viewY = CheckWorldMode() ? AppData.WORLDVIEW_Y : VIEW_Y;
                int x = CheckWorldMode() ? worldCamX_ : camX_;
                int y = CheckWorldMode() ? worldCamY_ : camY_;
                SetCursor(x + (e.x - viewX) * 100 / GetScale(), y + (e.y - viewY) * 100 / GetScale());
                cursorHideWait_ = CURSOR_HIDE_WAIT;
                focus_ = null; // 触った所にいる人だけを選ぶ
                trackingFocus_ = false;
                canvas_.KeyClick(0x100000);
            }
            return false;
        }

        /// <summary>道を敷く時の終点（始点から縦か横にまっすぐ）</summary>
        public MapChip GetBuildRoadLast()
        {
            int[] cur = GetCurCellLocation();
            int x = cur[0];
            int y = cur[1];
            if (buildRoadStartX_ != -1)
            {
                if (java.lang.JMath.Abs(x - buildRoadStartX_) > java.lang.JMath.Abs(y - buildRoadStartY_))
                {
                    y = buildRoadStartY_;
                }
                else
                {
                    x = buildRoadStartX_;
                }
            }
            if (!apdat_.map_.CheckDataRange(x, y))
            {
                return null;
            }
            return apdat_.map_.mapchips_[y][x];
        }

        /// <summary>下の情報欄に家の住民を出す</summary>
        public void DrawHouseResidentInfo(Graphics g, int x, int y, MapChip chip)
        {
            Building building = chip.GetBuilding();
            Human human = building == null ? null : building.human_;
            g.SetColor(200, 255, 255);
            g.DrawString(LF("10,,+1"), "住民", x, y);
            g.SetColor(255, 255, 255);
            if (human == null)
            {
                g.DrawString(LF("10,,+1"), "------", x + 30, y);
            }
            else
            {
                string name = human.GetCharacter().name_;
                g.DrawString(LF("10,,+1", g, name, 72), name, x + 30, y);
            }
        }

        /// <summary>世界地図の動かない部分（海）をオフスクリーンに描く（地図の座標で）</summary>
        public void UpdateOffscreenWorld(Graphics g)
        {
            int[][] rect = updateOffscreenWorld_tmp;
            // 見えている範囲
            rect[0][0] = worldCamX_;
            rect[0][1] = worldCamY_;
            rect[0][2] = GetGameWidth();
            rect[0][3] = GetGameHeight();
            // 地図の範囲
            for (int i = 0; i < 4; i++)
            {
                rect[1][i] = apdat_.worldMapView_[i];
            }
            g.SetColor(skyColor_);
            g.FillRect(rect[0][0], rect[0][1], rect[0][2], rect[0][3]);
            g.SetColor(Graphics.GetColorOfRGB(58, 96, 170));
            g.FillRect(rect[1][0], rect[1][1], rect[1][2], rect[1][3]);
            // 描いた時の位置
            qWorldCamX_ = worldCamX_;
            qWorldCamY_ = worldCamY_;
            qWorldCursorX_ = worldCursorX_;
            qWorldCursorY_ = worldCursorY_;
        }

        /// <summary>世界地図の下の情報欄（選んでいる勢力の名前と兵力）</summary>
        public void UpdateWorldInfoImage(Graphics g)
        {
            int w = view_.GetGameWidth();
            int top = view_.GetGameHeight() - WORLD_INFO_H;
            g.SetColor(42, 40, 46);
            g.FillRect(0, top, w, WORLD_INFO_H);
            g.SetColor(209, 218, 200);
            g.FillRect(1, top + 1, w - 2, WORLD_INFO_H - 2);
            offWorldFocusId_ = worldFocusId_;
            if (worldFocusId_ == -1)
            {
                g.SetColor(30, 30, 30);
                g.DrawString("勢力を選んでください", w / 2, top + 8, 2);
                return;
            }
            LordData lord = apdat_.lordData_[worldFocusId_];
            g.SetColor(30, 30, 30);
            g.DrawString(lord.name_, 8, top + 4);
            if (lord.state_ == LordData.STATE_COMPLETE)
            {
                g.SetColor(200, 0, 0);
                g.DrawString("攻略済み", w - 8, top + 4, 4);
            }
            // 兵種ごとの兵力
            for (int i = 0; i < LordData.SOLDIERTYPE_END; i++)
            {
                int[] area = apdat_.GetEvenlyDivisionArea(8, w - 8, 0, i, LordData.SOLDIERTYPE_END);
                g.SetColor(60, 100, 200);
                g.DrawString(LF("10,,+1"), LordData.SOLDIERTYPENAMES_OMIT[i], area[0], top + 22);
                g.SetColor(30, 30, 30);
                g.DrawString(LF("10,,+1"), (long)lord.GetSoldierPowerMax(i), area[1], top + 22, 4);
            }
            // 兵士（MakeLordSoldierView で並べたもの）
            if (worldSoldier_ != null)
            {
                for (int i = 0; i < worldSoldier_.Length; i++)
                {
                    int[] s = worldSoldier_[i];
                    int frame = 5 + loopCounter_ / 4 % 3;
                    if (s[3] == 1)
                    {
                        frame = 5;
                    }
                    apdat_.resWorld_.DrawSeb(g, s[1], top + 66 + s[2], 10, frame);
                }
            }
        }
    }
}
