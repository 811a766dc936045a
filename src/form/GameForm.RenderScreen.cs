/*
 * Draws one frame of the playing field into g. For the town-map states it draws the map and the
 * world-map states get the world overview; any other state draws nothing and still returns true.
 * Both views work the same way: they queue sprites into apdat_'s depth-sorted object list through
 * InsertGameObject, sort or draw that list inside a clip rectangle, and then paint cursors and
 * overlays on top. VIEW_W/VIEW_H, and in world mode the AppData world-view size, are swapped for
 * the frame and restored in finally blocks. Blink, ripple and animation timing comes from
 * loopCounter_, frame_ and two 20-step counters that advance once per call.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using main;
using game;
using Math=bririlin.unity.math.BririlinMath;

namespace form {

public partial class GameForm : MyFormBase {
	public bool RenderGameScreen(Graphics g, bririlin.unity.graphics.Offscreen offscreen) {
		bool showCursor = !sceneMode_;
		if (fadeType_ != -1) {
			showCursor = false;
		}
		// These values are what the finally block at the end of the town branch restores. They
		// also stay in place when the method returns false below.
		VIEW_W = view_.GetGameWidth() - VIEW_X;
		VIEW_H = view_.GetGameHeight() - VIEW_Y;
		// Keeps scale_ within [GetScaleMin(), GetScaleMax() + 40] and calls SetScale only when
		// clamping changed it. For example, with a maximum of 200, a stored 260 becomes 240.
		int scale = AppData.Clamp(scale_, GetScaleMin(), GetScaleMax() + 40);
		if (scale != scale_) {
			SetScale(scale);
		}
		// Skips drawing when the offscreen already holds content, another form is on top, and
		// world mode is off. Returning false tells the caller nothing was drawn this frame.
		if (!offscreen.IsEmpty && !apdat_.IsTopForm(this) && !CheckWorldMode()) {
			return false;
		}
		// errLine_ is set to increasing markers (3, 16, 17, 20, 26, 31, 32) as the town-view
		// rendering moves forward.
		errLine_ = 3;
		int savedViewW = VIEW_W;
		int savedViewH = VIEW_H;
		// For the rest of the town branch, culling uses the full game size rather than the inset
		// size computed above.
		VIEW_W = GetGameWidth();
		VIEW_H = GetGameHeight();
		MapChip cursorChip = GetCursorChip();
		// offX/offY map world coordinates to screen coordinates: screen = world + VIEW_X - camX_.
		offX = VIEW_X - camX_;
		offY = VIEW_Y - camY_;
		// The town-map states: selection, building, road laying, replacing, capture, territory,
		// join and casket.
		if (state_ == 0 || state_ == 1 || state_ == 3 || state_ == 2 || state_ == 5 || state_ == STATE_CAPTURE || state_ == STATE_TERRITORY_ENABLE || state_ == STATE_JOIN || state_ == STATE_CASKET || state_ == 6 || state_ == 4) {
			apdat_.offGameScreen_.Clear(0, 0, 0, 0);
			TerritoryData cursorTerritory = null;
			if (cursorChip != null && cursorChip.territory_ != -1) {
				// The territory under the cursor drives the outline and highlight overlays further
				// down.
				cursorTerritory = apdat_.territoryData_[cursorChip.territory_];
			}
			try
			{
				if (resetOffscreen_) {
					offscreen.RenderStatics();
				}
				try
				{
					// Each human's draw_ is cleared first, and the head anchor is taken from the
					// drawX_/drawY_ of the last paint, before UpdatePaintInfo refreshes it. The
					// visibility test uses a 20x32 box that starts 10 px left of the feet and
					// height+30 px above them. For example, with x_=100, offX=-50 and height=10,
					// the box spans screen x 40 to 60.
					for (int i = 0; i < ((bririlin.unity.util.FastVector<object>)apdat_.allHumans_).elementCount; i++) {
						Human human = (Human)((bririlin.unity.util.FastVector<object>)apdat_.allHumans_).elementData[i];
						human.draw_ = false;
						int height = human.GetHeight();
						human.headCenterX_ = human.drawX_;
						human.headTopY_ = human.drawY_ - height;
						if (!human.Visible()) {
							continue;
						}
						int left = (int)human.x_ + offX - 10;
						int top = (int)human.y_ + offY - height - 30;
						int boxWidth = 20;
						int boxHeight = 32;
						if (VIEW_X <= left + boxWidth && VIEW_Y <= top + boxHeight && VIEW_X + GetGameWidth() >= left && VIEW_Y + GetGameHeight() >= top) {
							human.draw_ = true;
							human.UpdatePaintInfo(offX, offY);
						}
					}
				}
				catch (System.Exception exception)
				{
					// A failure in one human stops the rest of the human loop, but the frame
					// continues. The exception is logged only when Config.PRINT is set.
					if (bririlin.common.cfg.Config.PRINT) {
						Log.Info(exception);
					}
				}
				offscreen.SetStaticsTransform(offX, offY, 0, 1f, 1f);
				offscreen.SetDynamicsTransform(offX, offY, 0, 1f, 1f);
				// Camera depth follows the camera's y position, scaled by 100, which is the same
				// factor used for object depths.
				g.SetCameraDepth(camY_ * 100);
				if (resetOffscreen_) {
					offscreen.RenderStatics();
				}
				apdat_.ClearZSortObjects();
				g.SetColor(255, 255, 255);
				// i4_ holds the camera rectangle that MakeZObjects uses to choose what to queue.
				i4_[0] = camX_;
				i4_[1] = camY_;
				i4_[2] = VIEW_W;
				i4_[3] = VIEW_H;
				MakeZMapChips_();
				MakeZObjects(i4_);
				// In states 0 and 5, the cursor chip is treated as selectable only if it passes
				// CheckSelect and no focus or focus tracking is active. The build states leave it
				// selectable but advance two counters that cycle 0..19. They only advance while a
				// cursor chip exists.
				bool cursorSelectable = cursorChip != null;
				if (cursorSelectable) {
					if (state_ == 0 || state_ == 5) {
						if (!cursorChip.CheckSelect()) {
							cursorSelectable = false;
						}
						if (trackingFocus_ || focus_ != null) {
							cursorSelectable = false;
						}
					} else if (state_ == 1 || state_ == 2) {
						constructBlinkWait_ = (constructBlinkWait_ + 1) % 20;
						buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
					} else if (state_ == 3) {
						buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
					} else if (state_ == 4) {
						constructBlinkWait_ = (constructBlinkWait_ + 1) % 20;
						buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
					}
				}
				errLine_ = 16;
				// When placing a type-1 model, every permitted cell that already holds a type-1
				// model gets sprite 10, if that cell's bounds overlap the camera window. The
				// object id packs the cell as row*100+col, so row 3, col 7 gives 307.
				if (state_ == 1 && apdat_.chipModels_[buildNo_].type_ == 1) {
					for (int row = 0; row < buildAreaPermissions_.Length; row++) {
						for (int col = 0; col < buildAreaPermissions_[row].Length; col++) {
							if (!buildAreaPermissions_[row][col]) {
								continue;
							}
							MapChip chip = apdat_.map_.mapchips_[row][col];
							if (chip == null) {
								continue;
							}
							if (chip.GetModelType() != 1) {
								continue;
							}
							int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[10], chip.GetDrawX(), chip.GetDrawY(), 0);
							if (camX_ - VIEW_X <= rect[0] + rect[2] && camY_ - VIEW_Y <= rect[1] + rect[3] && camX_ - VIEW_X + VIEW_W >= rect[0] && camY_ - VIEW_Y + VIEW_H >= rect[1]) {
								int sprite = 10;
								int frame = 0;
								int depth = chip.GetDepth(240);
								int drawY = chip.GetDrawY();
								// Finished chips are drawn lifted by their model height, while
								// chips under construction sit at ground level.
								if (!chip.IsConstructing()) {
									drawY -= chip.GetModel().height_;
								}
								apdat_.InsertGameObject(0, 3, row * 100 + col, depth, sprite, frame, chip.GetDrawX(), drawY);
							}
						}
					}
				}
				if (cursorTerritory != null && cursorTerritory.state_ == 1) {
					// With save_.ints[2] equal to 1, every chip of the territory gets a blue
					// overlay at frame 15. Otherwise only the outline cells get a magenta overlay,
					// using the frame stored in outline[2].
					if (apdat_.save_.ints[2] == 1) {
						for (int i = 0; i < ((java.util.Vector<object>)cursorTerritory.mapchips_).Size(); i++) {
							MapChip chip = (MapChip)((java.util.Vector<object>)cursorTerritory.mapchips_).ElementAt(i);
							int slope = chip.GetSlopeIndex();
							int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[12], chip.GetDrawX(), chip.GetDrawY(), 0);
							// The bounds are stretched 15 px upward so an overlay raised above its
							// tile is not culled while the overlay is still visible.
							rect[1] -= 15;
							rect[3] += 15;
							if (camX_ - VIEW_X <= rect[0] + rect[2] && camY_ - VIEW_Y <= rect[1] + rect[3] && camX_ - VIEW_X + VIEW_W >= rect[0] && camY_ - VIEW_Y + VIEW_H >= rect[1]) {
								int drawY = chip.GetDrawY();
								apdat_.InsertGameObject(0, 9, 0, chip.GetDepth(30) - 15, slope, 15, chip.GetDrawX(), drawY, Graphics.GetColorOfRGB(0, 55, 255));
							}
						}
					} else {
						for (int i = 0; i < cursorTerritory.outlines_.Length; i++) {
							int[] outline = cursorTerritory.outlines_[i];
							MapChip chip = apdat_.map_.mapchips_[outline[1]][outline[0]];
							int slope = chip.GetSlopeIndex();
							int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[12], chip.GetDrawX(), chip.GetDrawY(), 0);
							rect[1] -= 15;
							rect[3] += 15;
							if (camX_ - VIEW_X <= rect[0] + rect[2] && camY_ - VIEW_Y <= rect[1] + rect[3] && camX_ - VIEW_X + VIEW_W >= rect[0] && camY_ - VIEW_Y + VIEW_H >= rect[1]) {
								int drawY = chip.GetDrawY();
								apdat_.InsertGameObject(0, 9, 0, chip.GetDepth(30) - 15, slope, outline[2], chip.GetDrawX(), drawY, Graphics.GetColorOfRGB(255, 0, 255));
							}
						}
					}
				}
				errLine_ = 17;
				// The cursor-cell highlight needs a selectable chip in a territory whose state is
				// 2. It appears when the cursor timer is running and the cursor is shown, or at
				// any time in states 1 to 4.
				if (cursorTerritory != null && cursorTerritory.state_ == 2 && cursorSelectable) {
					if ((cursorHideWait_ > 0 && showCursor) || (state_ == 3 || state_ == 1 || state_ == 2 || state_ == 4)) {
						if (cursorChip != null) {
							// In state 1 the highlight shows only while constructBlinkWait_ is at
							// 10 or above. The ghost model further down shows while it is below
							// 10, so the two alternate every 10 frames.
							if (state_ != 1 || constructBlinkWait_ >= 10) {
								int frame = 0;
								int drawY = cursorChip.GetDrawY();
								if (!cursorChip.IsConstructing()) {
									drawY -= cursorChip.GetModel().height_;
								}
								MapChip parent = cursorChip.GetParent();
								if (state_ == 3) {
									int sprite = 11;
									// Depth comes from the parent chip, so a multi-cell building
									// sorts as one unit. State 3 adds 1 so the road marker lies
									// above the parent.
									int depth = parent.GetDepth(240) + 1;
									// The frame advances once every 4 loops and wraps at the
									// sprite's frame count.
									frame = loopCounter_ / 4 % apdat_.resGame_.seb[13].GetMaxFrame();
									apdat_.InsertGameObject(0, 3, cursorChip.yi_ * 100 + cursorChip.xi_, depth, sprite, frame, cursorChip.GetDrawX(), drawY);
								} else {
									int depth = parent.GetDepth(240);
									frame = loopCounter_ / 4 % apdat_.resGame_.seb[27].GetMaxFrame();
									apdat_.InsertGameObject(0, 3, cursorChip.yi_ * 100 + cursorChip.xi_, depth, 27, frame, cursorChip.GetDrawX(), drawY);
									if (state_ == 4 && buildNo_ == -1) {
										apdat_.InsertGameObject(0, 3, cursorChip.yi_ * 100 + cursorChip.xi_, cursorChip.GetDepth(30) - 1, 2, 1, cursorChip.GetDrawX(), cursorChip.GetDrawY() - 5);
									}
								}
							}
						}
					}
				}
				// For type-7 models, an influence band is drawn around the footprint, centered on
				// the cursor cell. The skip test leaves out the interior and keeps a border two
				// cells wide. For a 7x7 rectangle, rows and columns 0, 1, 5 and 6 are drawn, and
				// the inner 3x3 block is skipped.
				if (state_ == 1 && apdat_.chipModels_[buildNo_].type_ == 7 && cursorChip != null) {
					int[] around = game.Building.GetAroundRect(apdat_.chipModels_[buildNo_], cursorChip.xi_, cursorChip.yi_, buildFrame_, 2);
					for (int row = 0; row < around[3]; row++) {
						for (int col = 0; col < around[2]; col++) {
							if (1 < row && row < around[3] - 2 && 1 < col && col < around[2] - 2) {
								continue;
							}
							int x = cursorChip.xi_ + col - around[2] / 2;
							int y = cursorChip.yi_ + row - around[3] / 2;
							if (!apdat_.map_.CheckDataRange(x, y)) {
								continue;
							}
							MapChip chip = apdat_.map_.mapchips_[y][x];
							TerritoryData territory = chip.GetTerritoryData();
							if (territory.state_ != 2) {
								continue;
							}
							// Only flat cells (slope index -1) inside territories whose state is 2
							// receive the marker. Its frame strength comes from the cell's
							// position in the band.
							if (chip.GetSlopeIndex() != -1) {
								continue;
							}
							int power = game.Building.GetAttractionEffectPower(col, row, around[2], around[3]);
							apdat_.InsertGameObject(0, 3, chip.yi_ * 100 + chip.xi_, chip.GetDepth() + 15 + 25, 48, power, chip.GetDrawX(), chip.GetDrawY() - chip.GetHeight());
						}
					}
				}
				if (cursorChip != null && cursorChip.GetModelType() == 1) {
					game.Building building = cursorChip.GetBuilding();
					// A marker is placed beside the building under the cursor while its occupant
					// is in state 5.
					if (building.human_ != null && building.human_.state_ == 5) {
						apdat_.InsertGameObject(0, 24, cursorChip.yi_ * 100 + cursorChip.xi_, cursorChip.GetDepth(16) + 50, 0, 1, cursorChip.GetDrawX() + 30, cursorChip.GetDrawY() + 15 - 20);
					}
				}
				// Each captured territory (state 1, capture_ set, flag 8 clear) gets three stacked
				// pieces at its center: a base, an animated piece, and a piece 12 px lower at
				// depth 315. The animated frame cycles 1..3 every 2 loops, so loopCounter_ = 7
				// gives frame 1 + 3 % 3 = 1.
				for (int i = 0; i < apdat_.territoryData_.Length; i++) {
					TerritoryData territory = apdat_.territoryData_[i];
					if (territory.state_ == 1 && !territory.Check(8) && territory.capture_) {
						int[] center = territory.center_;
						MapChip chip = apdat_.map_.mapchips_[center[1]][center[0]];
						int x = chip.GetDrawX() + 30;
						int y = chip.GetDrawY() + 15;
						apdat_.InsertGameObject(0, 3, -1, chip.GetDepth(15) + 4, 35, 0, x, y);
						apdat_.InsertGameObject(0, 3, -1, chip.GetDepth(15) + 5, 35, 1 + loopCounter_ / 2 % 3, x, y);
						apdat_.InsertGameObject(0, 3, -1, chip.GetDepth(315), 35, 4, x, y + 12);
					}
				}
				// The capture animation starts at frame_ 10. The middle piece eases from an offset
				// of (-6, -18) down to zero while alpha rises toward 255. Ten frames later, the
				// lower piece eases in from 3 px below.
				if (state_ == STATE_CAPTURE && frame_ >= 10) {
					int elapsed = frame_ - 10;
					TerritoryData territory = captureTerritory_;
					int[] center = territory.center_;
					int moveX = Graph.Easing(-6, 0, 2, elapsed, 0);
					int moveY = Graph.Easing(-18, 0, 2, elapsed, 0);
					int alpha = Graph.Easing(0, 255, 2, elapsed + 1, 80);
					MapChip chip = apdat_.map_.mapchips_[center[1]][center[0]];
					int x = chip.GetDrawX() + 30;
					int y = chip.GetDrawY() + 15;
					apdat_.InsertGameObject(0, 3, -1, chip.GetDepth(15) + 4, 35, 0, x, y, 0, -1, 1000 + alpha);
					apdat_.InsertGameObject(0, 3, -1, chip.GetDepth(15) + 5, 35, 1, x + moveX, y + moveY, 0, -1, 1000 + alpha);
					if (elapsed >= 10) {
						elapsed -= 10;
						moveY = Graph.Easing(3, 0, 4, elapsed, 80);
						alpha = Graph.Easing(0, 255, 4, elapsed + 1, 80);
						apdat_.InsertGameObject(0, 3, -1, chip.GetDepth(315), 35, 4, x, y + 12 + moveY, 0, -1, 1000 + alpha);
					}
				}
				// Sorted objects are drawn in passes inside the view clip. The main pass uses the
				// BitUtil.Off(-1, 1) mask here. The pass with mask 2 runs only for the touch value
				// checked below, and the pass with mask 1 runs only while the cursor is shown.
				g.SetClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
				apdat_.DrawZSortObjects(g, 0, BitUtil.Off(-1, 1));
				int[] cell = GetCurCellLocation();
				// A touch ripple is drawn while building, or on a lot during road mode, replacing
				// or road drawing once a start point exists.
				if (state_ == 1 || (state_ == 2 && apdat_.map_.CheckLot(cell[0], cell[1]) || (state_ == 4 && replaceFromX_ != -1 || state_ == 3 && buildRoadStartX_ != -1))) {
					if (apdat_.map_.CheckDataRange(cell[0], cell[1])) {
						// The ripple phase is shifted 14 steps in the 20-step cycle. Zoom grows
						// from 1.1 to 1.48 while alpha eases from 128 toward 0.
						int touchFrame = (buildTouchFrame_ + 14) % 20;
						int sprite = 13;
						int frame = 0;
						if (state_ == 3) {
							sprite = 11;
							frame = 1;
							// If sprite 11 has only one frame, the clamp falls back to that last
							// frame.
							if (frame >= apdat_.resGame_.seb[sprite].GetMaxFrame()) {
								frame = apdat_.resGame_.seb[sprite].GetMaxFrame() - 1;
							}
						}
						int[] spriteInfo = apdat_.resGame_.seb[sprite].GetSprite(frame, 0);
						float zoom = 1.1f + touchFrame * 0.02f;
						int alpha = Graph.Easing(128, 0, 20, touchFrame, 0);
						// The scaled sprite is centered on the original. For example, with width
						// 60 and zoom 1.1, the width becomes 66 and the x offset is (60 - 66) / 2
						// = -3.
						int width = (int)(spriteInfo[4] * zoom);
						int height = (int)(spriteInfo[5] * zoom);
						if (apdat_.map_.CheckDataRange(cell[0], cell[1])) {
							g.SetRenderMode(1, alpha);
							MapChip chip = apdat_.map_.mapchips_[cell[1]][cell[0]];
							// While a road is being laid, the ripple follows the last road cell
							// rather than the cell under the pointer.
							if (state_ == 2 || state_ == 3 && buildRoadStartX_ != -1) {
								chip = GetBuildRoadLast();
							}
							apdat_.DrawSebScale(g, chip.GetDrawX() + (spriteInfo[4] - width) / 2, chip.GetDrawY() - chip.GetHeight() + (spriteInfo[5] - height) / 2, apdat_.resGame_.seb[sprite], frame, width, height);
							g.SetRenderMode();
						}
					}
				}
				if (GetTouchValue(393216, 0) == 1) {
					g.SetRenderMode(1, 96, 159);
					apdat_.DrawZSortObjects(g, 0, 2);
					g.SetRenderMode(0, 255, 0);
				}
				// This is the ghost preview of the model being placed. It is shown during the half
				// of the blink cycle when the highlight is hidden.
				if (cursorSelectable && buildNo_ != -1) {
					if (state_ == 1 || (state_ == 4 && buildNo_ != -1)) {
						if (constructBlinkWait_ < 10 && cursorChip != null) {
							ChipModel chipModel = apdat_.chipModels_[buildNo_];
							if (state_ != 2 || buildRoadStartX_ == -1) {
								apdat_.DrawChipModel(g, chipModel, cursorChip.GetDrawX(), cursorChip.GetDrawY(), false, buildFrame_, false, (data.Character)null, (Human)null, loopCounter_);
							}
						}
					}
				}
				errLine_ = 20;
				if (showCursor) {
					apdat_.DrawZSortObjects(g, 0, 1);
				}
				if (state_ == 1) {
					ChipModel chipModel = apdat_.chipModels_[buildNo_];
					// Models with flag 128 show their haveNum_ count beside the cursor cell.
					if (cursorChip != null && chipModel.Check(128)) {
						apdat_.DrawNumImage(g, 34, ":", (long)chipModel.haveNum_, string.Empty, cursorChip.GetDrawX() + 60 + 11, cursorChip.GetDrawY() - 14, 2, 4);
					}
				}
				errLine_ = 26;
				// Each cell of the planned road path draws seb 55 directly. Frame 0 is used for
				// flat cells, frame 1 for slopes 0 and 2, and frame 2 for slopes 1 and 3. A cell
				// is drawn only when its bounds overlap the camera window.
				if (state_ == 2 || state_ == 3 && buildRoadStartX_ != -1) {
					java.util.Vector roadList = GetBuildRoadList();
					for (int i = 0; i < ((java.util.Vector<object>)roadList).Size(); i++) {
						int[] position = (int[])((java.util.Vector<object>)roadList).ElementAt(i);
						MapChip chip = apdat_.map_.mapchips_[position[1]][position[0]];
						int x = chip.GetDrawX();
						int y = chip.GetDrawY();
						g.SetColor(255, 0, 0);
						int slope = chip.GetSlopeIndex();
						if (slope == -1) {
							int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[55], x, y, 0);
							if (Math.CheckHitRect(camX_ - VIEW_X, camY_ - VIEW_Y, VIEW_W, VIEW_H, rect[0], rect[1], rect[2], rect[3])) {
								apdat_.resGame_.seb[55].DrawFrame(g, x, y, apdat_.resGame_.img, 0, -1);
							}
						} else {
							if (slope == 0 || slope == 2) {
								int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[55], x, y, 1);
								if (Math.CheckHitRect(camX_ - VIEW_X, camY_ - VIEW_Y, VIEW_W, VIEW_H, rect[0], rect[1], rect[2], rect[3])) {
									apdat_.resGame_.seb[55].DrawFrame(g, x, y, apdat_.resGame_.img, 1, -1);
								}
							}
							if (slope == 1 || slope == 3) {
								int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[55], x, y, 2);
								if (Math.CheckHitRect(camX_ - VIEW_X, camY_ - VIEW_Y, VIEW_W, VIEW_H, rect[0], rect[1], rect[2], rect[3])) {
									apdat_.resGame_.seb[55].DrawFrame(g, x, y, apdat_.resGame_.img, 2, -1);
								}
							}
						}
					}
				}
				if (state_ == 0) {
					apdat_.DrawEffect(g, 0, 0);
				}
				errLine_ = 31;
				// The focus marker's x converts paintInfo_[0][5] back by subtracting offX, and it
				// sits 4 px above the focused human's head.
				if (apdat_.IsTopForm(this) && !trackingFocus_ && cursorHideWait_ > 0 && showCursor && focus_ != null && state_ != STATE_JOIN) {
					apdat_.resCom_.DrawSeb(g, focus_.paintInfo_[0][5] - offX, focus_.headTopY_ - 4, 9, 0);
				}
				if (apdat_.IsTopForm(this) && cursorHideWait_ > 0 && !trackingFocus_ && showCursor && state_ != STATE_JOIN) {
					int cursorFrame = 0;
					// In states 1, 3 and 4 the pointer switches to frame 1 when there is no chip
					// or the cell is not in buildPermissions_. While a build effect is waiting in
					// state 1, the pointer stays on frame 0.
					if (state_ == 1 || state_ == 3 || state_ == 4) {
						if (cursorChip == null || !buildPermissions_[cursorChip.yi_][cursorChip.xi_]) {
							cursorFrame = 1;
						}
					}
					if (state_ == 1 && buildEffectWait_ > 0) {
						cursorFrame = 0;
					}
					// The pointer position is read from save_.ints[9] and [10], not from the
					// camera.
					apdat_.resCom_.DrawSeb(g, apdat_.save_.ints[9], apdat_.save_.ints[10], 4, cursorFrame);
				}
				errLine_ = 32;
				g.ClearClip();
			}
			finally
			{
				// Restoring in finally keeps the inset view size even if drawing throws.
				VIEW_W = savedViewW;
				VIEW_H = savedViewH;
			}
		} else if (CheckWorldMode()) {
			// World mode uses its own camera, so screen = world + WORLDVIEW_X - worldCamX_.
			offX = AppData.WORLDVIEW_X - worldCamX_;
			offY = AppData.WORLDVIEW_Y - worldCamY_;
			apdat_.offGameScreen_.Clear(0, 0, 0, 0);
			offscreen.SetStaticsTransform(offX, offY, 0, 1f, 1f);
			offscreen.SetDynamicsTransform(offX, offY, 0, 1f, 1f);
			int savedWorldW = AppData.WORLDVIEW_W;
			int savedWorldH = AppData.WORLDVIEW_H;
			try
			{
				// The offscreen world cache is rebuilt when the world camera, world cursor or game
				// width differs from the q-prefixed values.
				if (qWorldCamX_ != worldCamX_ || qWorldCamY_ != worldCamY_ || qWorldCursorX_ != worldCursorX_ || qWorldCursorY_ != worldCursorY_ || qGameWidth != view_.GetGameWidth()) {
					ResetOffscreenWorld();
				}
				if (resetOffscreen_) {
					offscreen.RenderStatics();
				}
				g.SetColor(255, 255, 0);
				apdat_.ClearZSortObjects(0);
				g.SetColor(255, 255, 0);
				// Tiles are placed isometrically in 10x5 steps, and depth is the tile's y times
				// 100, so lower rows draw in front. Culling uses a 20x30 box that starts 20 px
				// above the tile.
				for (int row = 0; row < apdat_.worldMap_.Length; row++) {
					for (int col = 0; col < apdat_.worldMap_[row].Length; col++) {
						int[] iso = apdat_.GetIsometric(col, row, 10, 5);
						int tileX = iso[0];
						int tileY = iso[1];
						int depth = iso[1] * 100;
						if (!Math.CheckHitRect(worldCamX_ - AppData.WORLDVIEW_X, worldCamY_ - AppData.WORLDVIEW_Y, AppData.WORLDVIEW_W, AppData.WORLDVIEW_H, tileX, tileY - 20, 20, 30)) {
							continue;
						}
						int stack = 0;
						for (int layer = 0; layer < apdat_.worldMap_[row][col].Length; layer++) {
							if (apdat_.worldMap_[row][col][layer] == -1) {
								continue;
							}
							int worldChip = apdat_.worldMap_[row][col][layer];
							// stack adds up the heights in WORLDCHIPINFO[chip][0] so each layer
							// sits on the ones beneath it. Zero-height chips, and positive-height
							// chips with flag 1, only raise the stack and are not queued here.
							if (AppData.WORLDCHIPINFO[worldChip][0] == 0 || AppData.WORLDCHIPINFO[worldChip][0] > 0 && BitUtil.Check(AppData.WORLDCHIPINFO[worldChip][1], 1)) {
								stack += AppData.WORLDCHIPINFO[worldChip][0];
							} else {
								int chipDepth = depth;
								// Flagged chips are pushed 10000 depth units behind. Unflagged
								// ones are skipped on cells that a lord occupies.
								if (BitUtil.Check(AppData.WORLDCHIPINFO[worldChip][1], 1)) {
									chipDepth -= 10000;
								} else if (apdat_.worldMapLord_[row][col] != -1) {
									continue;
								}
								stack += AppData.WORLDCHIPINFO[worldChip][0];
								apdat_.InsertGameObject(0, 20, -1, chipDepth, 7, worldChip, tileX, tileY - stack);
							}
						}
						if (apdat_.worldMapLord_[row][col] != -1) {
							LordData lord = apdat_.lordData_[apdat_.worldMapLord_[row][col]];
							// The lord marker sits 5 px up, regardless of the terrain stack.
							stack = 5;
							if (lord.state_ != 0) {
								int lordDepth = depth - 3 - 10000;
								// The marked lord is lifted from 10000 behind to 400 in front and
								// gets an extra marker, unless touch 18 is active.
								if (worldMarkLord_ == lord.id_ && !view_.CheckTouch(18)) {
									lordDepth = depth + 400;
									apdat_.InsertGameObject(0, 25, -1, depth + 300, 0, 0, tileX, tileY - stack - 1);
								}
								if (lord.state_ == 2) {
									apdat_.InsertGameObject(0, 20, -1, lordDepth, 7, 3, tileX, tileY - stack);
								} else if (lord.state_ == 1) {
									apdat_.InsertGameObject(0, 20, -1, lordDepth, 7, 4, tileX, tileY - stack);
								}
								int lordChip = lord.GetWorldChip();
								// Lord chip 26 alternates with 27 every 8 frames.
								if (lordChip == 26) {
									lordChip += frame_ / 8 % 2;
								}
								apdat_.InsertGameObject(0, 20, -1, depth + 500, 7, lordChip, tileX, tileY - stack - 1);
							}
							if (apdat_.warLord_ == lord.id_) {
								// The war lord gets a blinking marker that switches every 10
								// loops. It sits 10000 depth units in front so it stays above
								// everything else.
								apdat_.InsertGameObject(0, 20, -1, depth + 10000, 0, loopCounter_ / 10 % 2, tileX + 10, tileY - stack - 15);
							}
						}
						if (state_ == 7 && apdat_.worldMapLord_[row][col] != -1 && apdat_.worldMapLord_[row][col] == worldFocusId_) {
							apdat_.InsertGameObject(0, 20, -1, depth - 1, 4, 0, tileX, tileY - stack);
						}
					}
				}
				// The marching army's position comes from warMarchTime_ / warMarchTimeMax_ along
				// the route. Every segment counts as 100 units, and progress runs from 25 to
				// (n-1)*100 - 50. For a 4-point route at half time, 25 + 225 / 2 = 137, which is
				// step 1, next step 2, and 37% of the way between them. A maximum of -1 means the
				// march is complete.
				if (apdat_.warLord_ != -1) {
					if (apdat_.lordData_[apdat_.warLord_].type_ == 1 || apdat_.lordData_[apdat_.warLord_].type_ == 5) {
						LordData lord = apdat_.lordData_[apdat_.warLord_];
						int[][] route = apdat_.worldMapMarchRoute_[lord.id_];
						int routeLength = AppData.ClampMin((route.Length - 1) * 100 - 50 - 25, 0);
						int progress = 25;
						if (apdat_.warMarchTimeMax_ == -1) {
							progress += routeLength;
						} else {
							progress += routeLength * apdat_.warMarchTime_ / apdat_.warMarchTimeMax_;
						}
						int step = progress / 100;
						int nextStep = AppData.ClampMax(step + 1, route.Length - 1);
						int stepProgress = progress % 100;
						int[] iso = apdat_.GetIsometric(route[step][0], route[step][1], 10, 5);
						int fromX = iso[0] + 10;
						int fromY = iso[1] + 5;
						iso = apdat_.GetIsometric(route[nextStep][0], route[nextStep][1], 10, 5);
						int toX = iso[0] + 10;
						int toY = iso[1] + 5;
						int x = fromX + (toX - fromX) * stepProgress / 100;
						int y = fromY + (toY - fromY) * stepProgress / 100;
						int marchDepth = y * 100;
						// Direction follows the y change first and then the x change: y up gives
						// 2, y down gives 0, x up gives 1 and x down gives 3. Each direction has 5
						// frames, and the walk cycles through 3 of them every 4 loops.
						int direction = 1;
						if (route[step][1] < route[nextStep][1]) {
							direction = 2;
						} else if (route[step][1] > route[nextStep][1]) {
							direction = 0;
						} else if (route[step][0] < route[nextStep][0]) {
							direction = 1;
						} else if (route[step][0] > route[nextStep][0]) {
							direction = 3;
						}
						apdat_.InsertGameObject(0, 20, -1, marchDepth, 10, direction * 5 + loopCounter_ / 4 % 3, x, y - 5);
					}
				}
				// i4_ is reused as the world view rectangle for the 3D effects. The object list is
				// then sorted before it is drawn clipped.
				i4_[0] = AppData.WORLDVIEW_X;
				i4_[1] = AppData.WORLDVIEW_Y;
				i4_[2] = AppData.WORLDVIEW_W;
				i4_[3] = AppData.WORLDVIEW_H;
				apdat_.DrawEffect3D(0, 0, i4_, true);
				apdat_.Zsort(0);
				g.SetClip(AppData.WORLDVIEW_X, AppData.WORLDVIEW_Y, AppData.WORLDVIEW_W, AppData.WORLDVIEW_H);
				apdat_.DrawZSortObjects(g, 0);
				g.ClearClip();
				if (state_ == STATE_WORLD_ANIMAL && worldFreeChara_ != -1 && frame_ > 20) {
					int elapsed = frame_ - 20;
					int bodySeb = 27;
					int downCount = 0;
					int rightCount = 0;
					int lordX = openLord_.position_[0];
					int lordY = openLord_.position_[1];
					// The animal's body sprite is chosen by counting occupied lords below and to
					// the right of the opened lord. A lord in state 1 counts 2 at either distance,
					// and a lord in state 2 counts 1 only when adjacent. For example, below =
					// state 1 at +1 and right = state 2 at +1 gives 2 > 1, so seb 26 is used.
					for (int offset = 1; offset <= 2; offset++) {
						int downLord = apdat_.worldMapLord_[lordY + offset][lordX];
						if (downLord != -1) {
							if (apdat_.lordData_[downLord].state_ == 1) {
								downCount += 2;
							} else if (apdat_.lordData_[downLord].state_ == 2 && offset == 1) {
								downCount++;
							}
						}
						int rightLord = apdat_.worldMapLord_[lordY][lordX + offset];
						if (rightLord != -1) {
							if (apdat_.lordData_[rightLord].state_ == 1) {
								rightCount += 2;
							} else if (apdat_.lordData_[rightLord].state_ == 2 && offset == 1) {
								rightCount++;
							}
						}
					}
					if (downCount > rightCount) {
						bodySeb = 26;
					}
					int drawX = Graph.Easing(worldEndCursor_[0], worldEndCursor_[0], 8, elapsed, 20);
					int drawY = worldEndCursor_[1] + 4;
					// The jump height eases upward from 0. Poses 5 and 6 each cover four frames of
					// the landing animation, and after that pose 0 is used.
					int jump = AppData.Easing2(0, 12, 8, elapsed, 80);
					int pose = 0;
					if (elapsed <= 4) {
						pose = 5;
					} else if (elapsed <= 8) {
						pose = 6;
					}
					data.Character character = apdat_.characters_[worldFreeChara_];
					// The shadow is drawn at ground level only while the character is in the air.
					if (jump > 0) {
						apdat_.resGame_.DrawSeb(g, drawX, drawY, 28, character.shadow_);
					}
					bodySeb = apdat_.GetEquipSeb(character, bodySeb);
					int bodyFrame = apdat_.GetBodyFrame(character, pose, frame_, false, 0);
					apdat_.DrawHuman(g, drawX, drawY - jump, bodySeb, bodyFrame, character.id_);
				}
				if (state_ == 8) {
					for (int i = 0; i < worldOpenCasket_.Length; i++) {
						// In each casket entry, [1] is the phase, [2] the phase timer and [0] the
						// item. Phase 0 is hidden.
						if (worldOpenCasket_[i][1] == 0) {
							continue;
						}
						int baseX = worldEndCursor_[0];
						int baseY = worldEndCursor_[1];
						int frame = 0;
						int x = baseX;
						int y = baseY;
						// Entry 0 lands 25 px to the left, entry 1 lands 23 px to the right, and
						// any other entry lands 20 px below.
						if (i == 0) {
							x -= 25;
						} else if (i == 1) {
							x += 23;
						} else {
							x -= 3;
							y += 20;
						}
						// Phase 1 flies from the base point to the target with a jump. Phases 2
						// and 3 show the open frame. Phase 4 shows the closed frame and then hides
						// it after 10 ticks.
						if (worldOpenCasket_[i][1] == 1) {
							x = Graph.Easing(baseX, x, 8, worldOpenCasket_[i][2] + 1, 20);
							y = Graph.Easing(baseY, y, 8, worldOpenCasket_[i][2] + 1, 20);
							int jump = AppData.Easing2(0, 12, 8, worldOpenCasket_[i][2] + 1, 80);
							y -= jump;
						} else if (worldOpenCasket_[i][1] == 2) {
							frame = 1;
						} else if (worldOpenCasket_[i][1] == 3) {
							frame = 1;
						} else if (worldOpenCasket_[i][1] == 4) {
							frame = 0;
							if (worldOpenCasket_[i][2] >= 10) {
								frame = -1;
							}
						}
						if (frame != -1) {
							apdat_.resWorld_.DrawSeb(g, x, y, 8, frame);
						}
						if (worldOpenCasket_[i][1] == 2 && worldOpenCasket_[i][2] >= 1) {
							// Icon 300 is used when the casket holds no item (item -1). The icon
							// rises as its timer runs.
							int icon = 300;
							if (worldOpenCasket_[i][0] != -1) {
								icon = apdat_.itemData_[worldOpenCasket_[i][0]].icon_;
							}
							apdat_.resCom_.DrawSeb(g, -6 + x, -7 + y - Graph.Easing(13, 30, 5, worldOpenCasket_[i][2] - 1, 80), 20, icon);
						}
						if (worldOpenCasket_[i][1] == 4 && worldOpenCasket_[i][2] >= 10) {
							// After the casket vanishes, the effect frames advance every 2 ticks
							// until seb 5 runs out of frames.
							frame = (worldOpenCasket_[i][2] - 10) / 2;
							if (frame < apdat_.resCom_.seb[5].GetMaxFrame()) {
								apdat_.resCom_.DrawSeb(g, x, y + 10, 5, frame);
							}
						}
					}
				}
				// The world cursor is drawn only when the camera's touch speed is zero on both
				// axes.
				if (state_ == 7 && apdat_.IsTopForm(this) && showCursor && !view_.CheckTouch(18) && touchCameraSpeed_.GetX() == 0f && touchCameraSpeed_.GetZ() == 0f) {
					apdat_.resCom_.DrawSeb(g, worldCursorX_, worldCursorY_, 4);
				}
			}
			finally
			{
				AppData.WORLDVIEW_W = savedWorldW;
				AppData.WORLDVIEW_H = savedWorldH;
				// The game width is stored so that the next call can detect a width change.
				qGameWidth = view_.GetGameWidth();
			}
			g.SetColor(0, 0, 0);
			// A half-pixel black line centered on VIEW_Y runs across the full width and is drawn
			// only in world mode.
			g.FillRect(0f, VIEW_Y - 0.25f, (float)view_.GetGameWidth(), 0.5f);
		}
		return true;
	}
}
}
