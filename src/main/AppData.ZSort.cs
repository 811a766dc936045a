/*
 * Draws menu selection rows and speech balloons, and keeps a depth-sorted draw queue of game
 * objects, along with time-of-day, sorting and rectangle helpers. For the queue, ClearZSortObjects
 * resets a list's count, InsertGameObject appends a 10-int record to gameObjects_[zlist], Zsort
 * orders the records by depth (field 2), and DrawZSortObjects walks them, choosing a drawing
 * routine by the record's type. Records are reused rows, so each insert overwrites every field.
 * The time helpers read save_.ints[7] and [8]. DrawSelect, GetEvenlyDivisionArea and
 * GetContainRect return a shared scratch array that the next call to the same method overwrites,
 * so callers must copy it if they keep it.
 */
using System;
using java.lang;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace main {
public partial class AppData {

	/// <summary>
	/// Measures str with the current font and places it with GetAnchorPosition. When active and
	/// form is the top form, it fills a highlight that is margin wider on each side and one pixel
	/// taller above and below. Example: text at (100,50), 40 wide, margin 4, gives the rect
	/// {96,49,48,strHeight+2}.
	/// </summary>
	public int[] DrawSelect(bririlin.unity.ui.Graphics g, System.String str, int x, int y,
			int anchor, bool active, int margin, bool cursor, bririlin.unity.form.FormBase form,
			int frame, int selectTextColor, bool shadow) {
		bririlin.unity.ui.Font orgfont = g.GetFont(null);
		int strWidth = orgfont.StringWidth(str);
		int strHeight = orgfont.GetHeight();
		int[] xy = Graphics.GetAnchorPosition(x, y, strWidth, strHeight, anchor);
		int orgColor = g.GetColor();
		if(active && this.IsTopForm(form) != false) {
			g.SetColor(COLOR_SELECT_BG);
			g.FillRect(xy[0] - margin, xy[1] - 1, strWidth + margin * 2, strHeight + 2);
			// Text drawn in mid grey keeps that grey on the highlight; any other color is replaced
			// by selectTextColor.
			if(orgColor != bririlin.unity.ui.Graphics.GetColorOfRGB(128, 128, 128)) {
				orgColor = selectTextColor;
			}
		}
		// The black shadow is drawn first, one pixel down and right, so the main text covers it.
		if(shadow) {
			g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
			g.DrawString(str, xy[0] + 1, xy[1] + 1);
		}
		g.SetColor(orgColor);
		g.DrawString(str, xy[0], xy[1]);
		// The cursor sits 7 pixels past the highlight's right edge. Taking frame modulo seb 10's
		// frame count loops its animation.
		if(cursor && this.IsTopForm(form) != false) {
			this.resCom_.DrawSeb(g, xy[0] + strWidth + margin + 7, xy[1] + 6, 10,
				frame % this.resCom_.seb[10].GetMaxFrame());
		}
		// The returned array is drawSelect_tmp itself, so the next DrawSelect call overwrites it.
		this.drawSelect_tmp[0] = xy[0] - margin;
		this.drawSelect_tmp[1] = xy[1] - 1;
		this.drawSelect_tmp[2] = strWidth + margin * 2;
		this.drawSelect_tmp[3] = strHeight + 2;
		return this.drawSelect_tmp;
	}

	/// <summary>
	/// Fixed-width form that passes shadow as false.
	/// </summary>
	public int[] DrawSelect(bririlin.unity.ui.Graphics g, System.String str, int x, int y, int w,
			int anchor, bool active, bool cursor,
			bririlin.unity.form.FormBase form, int frame) {

		return this.DrawSelect(g, str, x, y, w, anchor, active, cursor, form, frame, false);
	}

	public int[] DrawSelect(bririlin.unity.ui.Graphics g, System.String str, int x, int y, int w,
			int anchor, bool active, bool cursor,
			bririlin.unity.form.FormBase form, int frame, bool shadow) {

		bririlin.unity.ui.Font orgfont = g.GetFont(null);
		int fontHeight = orgfont.GetHeight();
		int x1 = x;
		int y1 = y;
		if((anchor & 2) != 0) {
			x1 = x + w / 2;
		} else if((anchor & 4) != 0) {
			x1 = x + w;
		}
		if((anchor & 32) != 0) {
			y1 = y + fontHeight / 2;
		} else if((anchor & 64) != 0) {
			y1 = y + fontHeight;
		}

		int orgColor = g.GetColor();
		// Unlike the measured overload, the highlight here does not check IsTopForm, and it spans
		// the full width w.
		if(active != false) {
			g.SetColor(COLOR_SELECT_BG);
			g.FillRect(x, y - 1, w, fontHeight + 2);
			if(orgColor != bririlin.unity.ui.Graphics.GetColorOfRGB(128, 128, 128)) {
				orgColor = COLOR_SELECT_TEXT;
			}
		}
		g.SetColor(orgColor);
		// When neither bit 16 nor bit 64 of anchor is set, bit 32 is added before the anchor is
		// handed to TextLayout.
		if((anchor & 80) == 0) {
			anchor |= 32;
		}

		TextLayout.Draw(g, str, x, y, w, 12, orgColor, 0, anchor);
		if(cursor && this.IsTopForm(form) != false) {
			this.resCom_.DrawSeb(g, x + w + 7, y + 6, 10,
				frame % this.resCom_.seb[10].GetMaxFrame());
		}
		// The returned height is fontHeight, without the two extra pixels the highlight uses.
		drawSelect_tmp[0] = x;
		drawSelect_tmp[1] = y;
		drawSelect_tmp[2] = w;
		drawSelect_tmp[3] = fontHeight;
		return this.drawSelect_tmp;
	}

	/// <summary>
	/// Always returns 1.
	/// </summary>
	public int GetMainBGM() {
		int bgmNo = 1;
		return bgmNo;
	}

	/// <summary>
	/// Adds to slot [type][index] of every report set in recordReports_. An index out of range
	/// throws IndexOutOfRangeException.
	/// </summary>
	public void AddReport(int type, int index, int add) {
		for(int i = 0; i < this.recordReports_.Length; i++) {
			this.recordReports_[i][type][index] += add;
		}
	}

	public static void Gc() {
	}

	/// <summary>
	/// Sorts in ascending order.
	/// </summary>
	public static void Sort(int[] list) {
		Sort(list, true);
	}

	/// <summary>
	/// In-place bubble sort: each pass runs from the end down to i, so the smallest value (or the
	/// largest when descending) settles at i. Example, ascending {3,1,2}: the first pass gives
	/// {1,3,2}, the second gives {1,2,3}. Arrays of length 0 or 1 make no passes.
	/// </summary>
	public static void Sort(int[] list, bool order) {
		if(order != false) {
			for(int i = 0; i < list.Length - 1; i++) {
				for(int j = list.Length - 1; i < j; j--) {
					if(list[j - 1] > list[j]) {
						int tmp = list[j];
						list[j] = list[j - 1];
						list[j - 1] = tmp;
					}
				}
			}
		} else {
			// Mirror of the ascending loop, with the comparison flipped.
			for(int i = 0; i < list.Length - 1; i++) {
				for(int j = list.Length - 1; i < j; j--) {
					if(list[j - 1] < list[j]) {
						int tmp = list[j];
						list[j] = list[j - 1];
						list[j - 1] = tmp;
					}
				}
			}
		}
	}

	public int GetTime() {
		return this.GetTime(this.save_.ints[7], this.save_.ints[8]);
	}

	public int GetHour() {
		return this.GetTime() / AppData.TIME_HOUR;
	}

	/// <summary>
	/// Each value of week modulo 4 adds 21600 (60*60*6) units, and time adds a quarter of itself.
	/// Example: week 5, time 400 gives 1*21600 + 100 = 21700.
	/// </summary>
	public int GetTime(int week, int time) {
		int t = 0;
		t += (week % 4) * 60 * 60 * 6;
		t += time / 4;
		return t;
	}

	public int GetTimezone() {
		return this.GetTimezone(this.GetTime());
	}

	/// <summary>
	/// Hours 9 to 16 are DAY. Hours 20 and above, or 4 and below, are NIGHT. Everything else, 5 to
	/// 8 and 17 to 19, is TWILIGHT.
	/// </summary>
	public int GetTimezone(int time) {
		int hour = time / AppData.TIME_HOUR;
		if(9 <= hour && hour <= 16) {
			return (int)game.Map.Timezones.DAY;
		}
		if(20 <= hour || hour <= 4) {
			return (int)game.Map.Timezones.NIGHT;
		}
		return (int)game.Map.Timezones.TWILIGHT;
	}

	public bool CheckNight() {
		return this.GetTimezone(this.GetTime()) == (int)game.Map.Timezones.NIGHT;
	}

	public bool CheckNight(int time) {
		return this.GetTimezone(time) == (int)game.Map.Timezones.NIGHT;
	}

	/// <summary>
	/// Lamps are on from hour 19 through hour 5, one hour wider on each side than NIGHT.
	/// </summary>
	public bool CheckLamp() {
		int hour = this.GetTime() / TIME_HOUR;
		if(19 <= hour || hour <= 5) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Winding-number test of the point against a closed polygon of {x,y} vertices. The index wraps
	/// modulo the length, so the last vertex joins the first. An edge counts only if it crosses the
	/// horizontal line through y at or to the right of x, and its sign depends on direction. When
	/// both ends are at or right of x, the edge counts without an intersection; otherwise the
	/// crossing x is computed with integer division. The divisor cannot be zero, because the two
	/// above-flags differ only when the vertices' y values differ. A nonzero total means the point
	/// is inside.
	/// </summary>
	internal bool CheckPointInPolygon(int x, int y, int[][] aPoint) {
		int winding = 0;
		int[] prev = aPoint[0];
		bool prevLeft = x <= prev[0];
		bool prevAbove = y <= prev[1];
		for(int i = 1; i < aPoint.Length + 1; i++) {
			int[] cur = aPoint[i % aPoint.Length];
			bool curLeft = x <= cur[0];
			bool curAbove = y <= cur[1];
			if(prevAbove != curAbove) {
				if(prevLeft == curLeft) {
					if(prevLeft) {
						winding += prevAbove ? -1 : 1;
					}
				} else if(x <= prev[0] + (cur[0] - prev[0]) * (y - prev[1]) / (cur[1] - prev[1])) {
					winding += prevAbove ? -1 : 1;
				}
			}
			prev = cur;
			prevLeft = curLeft;
			prevAbove = curAbove;
		}
		return (0 != winding);
	}

	public void DrawFukidashiWindow(bririlin.unity.ui.Graphics g, int x, int y, int width) {
		this.DrawFukidashiWindow(g, x, y, width, true);
	}

	/// <summary>
	/// The width is made even and then padded by 4. Example: 31 becomes 36, and 30 becomes 34. Caps
	/// (frames 0 and 1) are drawn at both ends, and the middle sprite (frame 2) is tiled across,
	/// with its last tile cut to fit.
	/// </summary>
	public void DrawFukidashiWindow(bririlin.unity.ui.Graphics g, int x, int y, int width, bool fukiTail) {
		int store = width;
		store += store % 2 + 4;
		this.resCom_.DrawSeb(g, x - (store / 2), y, 13, 0);
		this.resCom_.DrawSeb(g, x + (store / 2), y, 13, 1);
		int[] centerPos = resCom_.seb[13].GetSprite(2, 0);
		for(int i = 0; i < store;) {
			int w = centerPos[4];
			if(i + w > store) {
				w = store - i;
			}
			g.DrawImage(resCom_.img[centerPos[1]], x - (store / 2) + i + centerPos[6], y + centerPos[7],
				centerPos[2], centerPos[3], w, centerPos[5]);
			i += w;
		}
		if(fukiTail) {
			// The tail is frame 3, drawn at the centre x.
			this.resCom_.DrawSeb(g, x, y, 13, 3);
		}
	}

	/// <summary>
	/// Ids past FUKIDASHITEXT keep y unchanged. The mode in FUKIDASHIPARAM[id][0] picks the motion.
	/// Mode 1 bobs one pixel every 4 ticks for the first 16 ticks, for example time 5 gives y-1 and
	/// time 9 gives y. Modes 2 and 3 ease up or down. Mode 4 bobs forever. Mode 5 offsets by
	/// ClampMax(time,4) and then adds 2.
	/// </summary>
	public int GetFukidashiY(int y, int fukidashiId, int time) {
		if(fukidashiId >= FUKIDASHITEXT.Length) {
			return y;
		}
		int fukiMode = FUKIDASHIPARAM[fukidashiId][0];
		int ny = y;
		if(fukiMode == 1) {
			if(time < 16) {
				ny = y - time / 4 % 2;
			}
		} else if(fukiMode == 2) {
			ny = y - Graph.Easing(0, 3, 3, time, 0);
		} else if(fukiMode == 3) {
			ny = y + Graph.Easing(0, 3, 3, time, 0);
		} else if(fukiMode == 4) {
			ny = y - time / 4 % 2;
		} else if(fukiMode == 5) {
			ny = y - ClampMax(time, 4) + 2;
		}
		return ny;
	}

	public void DrawFukidashi(bririlin.unity.ui.Graphics g, int x, int y, int fukidashiId, int time) {
		if(fukidashiId >= FUKIDASHITEXT.Length) {
			return;
		}
		int fukiMode = FUKIDASHIPARAM[fukidashiId][0];
		int ny = GetFukidashiY(y, fukidashiId, time);
		int orgcolor = g.GetColor();
		// A FUKIDASHIPARAM[id][1] of 1 switches the text color. Ids 9, 11 and 13 attach frame 0 of
		// resCom_ seb 58, and ids 10, 12 and 14 attach frame 1.
		Balloon balloon = new Balloon(FUKIDASHITEXT[fukidashiId], -15972869);
		if(FUKIDASHIPARAM[fukidashiId][1] == 1) {
			balloon.TextColor = -51144;
		}
		if(fukidashiId == 9 || fukidashiId == 11 || fukidashiId == 13) {
			balloon.SetSpace(null, 0, resCom_.seb[58], 0, 0, 0, null);
		}
		if(fukidashiId == 10 || fukidashiId == 12 || fukidashiId == 14) {
			balloon.SetSpace(null, 0, resCom_.seb[58], 1, 0, 0, null);
		}
		balloon.Draw(g, x, ny);
		// Restores the caller's color after the balloon has drawn.
		g.SetColor(orgcolor);
	}

	/// <summary>
	/// Same vertical motion as DrawFukidashi, but draws frame fukidashiId of resCom_ seb 14 instead
	/// of building a Balloon.
	/// </summary>
	public void DrawFukidashiOrigin(bririlin.unity.ui.Graphics g, int x, int y, int fukidashiId, int time) {
		if(fukidashiId >= FUKIDASHITEXT.Length) {
			return;
		}
		int fukiMode = FUKIDASHIPARAM[fukidashiId][0];
		int ny = GetFukidashiY(y, fukidashiId, time);
		this.resCom_.DrawSeb(g, x, ny, 14, fukidashiId);
	}

	/// <summary>
	/// Priorities are only -1 (for id -1) or 0, so src wins unless src is -1 and dest is not.
	/// </summary>
	public bool CheckFukidashiPriority(int src, int dest) {
		return GetFukidashiPriority(src) >= GetFukidashiPriority(dest);
	}

	public int GetFukidashiPriority(int fukidashi) {
		if(fukidashi == -1) {
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Splits [left,right] into max equal slots separated by padding, and returns slot index.
	/// Integer division leaves any remainder unused at the right. Example: 0 to 100, padding 10,
	/// max 3 gives w=26, and index 2 is [72,98]. A max of 1 returns the whole span.
	/// </summary>
	public int[] GetEvenlyDivisionArea(int left, int right, int padding, int index, int max) {
		if(max == 1) {
			getEvenlyDivisionArea_tmp_[0] = left;
			getEvenlyDivisionArea_tmp_[1] = right;
			return getEvenlyDivisionArea_tmp_;
		}
		int w = (right - left - padding * (max - 1)) / max;
		getEvenlyDivisionArea_tmp_[0] = left + index * (w + padding);
		getEvenlyDivisionArea_tmp_[1] = left + index * (w + padding) + w;

		return getEvenlyDivisionArea_tmp_;
	}

	/// <summary>
	/// Linear scan that returns the first human whose id_ matches, or null.
	/// </summary>
	public game.Human SearchHumanId(int id) {
		for(int i = 0; i < this.allHumans_.elementCount; i++) {
			game.Human h = (game.Human)this.allHumans_.elementData[i];
			if(h.id_ == id) {
				return h;
			}
		}
		return null;
	}

	/// <summary>
	/// Descending bubble sort, the same as Sort(list, false).
	/// </summary>
	public void BubbleSort(int[] list) {
		for(int i = 0; i < list.Length - 1; i++) {
			for(int j = list.Length - 1; i < j; j--) {
				if(list[j - 1] < list[j]) {
					int tmp = list[j];
					list[j] = list[j - 1];
					list[j - 1] = tmp;
				}
			}
		}
	}

	/// <summary>
	/// Only the counts are reset; the row arrays stay for reuse by InsertGameObject.
	/// </summary>
	public void ClearZSortObjects() {
		for(int i = 0; i < 4; i++) {
			this.gameObjectSize_[i] = 0;
		}
	}

	public void ClearZSortObjects(int listId) {
		this.gameObjectSize_[listId] = 0;
	}

	/// <summary>
	/// The defaults are flag 0 and layer -1; the chained overload then adds alpha 255.
	/// </summary>
	public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y) {
		this.InsertGameObject(zlist, type, id, depth, seb, frame, x, y, 0, -1);
	}

	public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y,
			int flag) {
		this.InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, -1, 255);
	}

	public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y,
			int flag, int layer) {
		this.InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, layer, 255);
	}

	/// <summary>
	/// Record layout: 0 type, 1 id, 2 depth, 3 seb, 4 frame, 5 x, 6 y, 7 flag, 8 layer, 9 alpha.
	/// When full, the list grows by 100 pre-built rows and keeps the existing rows. The grown array
	/// is stored back into gameObjects_.
	/// </summary>
	public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y,
			int flag, int layer, int alpha) {
		int[][] objects = this.gameObjects_[zlist];
		int sizeObject = this.gameObjectSize_[zlist];

		if(objects.Length <= sizeObject) {
			int[][] tmp = new int[objects.Length + 100][];
			for(int i = 0; i < objects.Length; i++) {
				tmp[i] = objects[i];
			}
			for(int i = objects.Length; i < tmp.Length; i++) {
				tmp[i] = new int[10];
			}
			objects = tmp;
			this.gameObjects_[zlist] = objects;
		}
		int[] obj = objects[sizeObject];
		obj[0] = type;
		obj[1] = id;
		obj[2] = depth;
		obj[3] = seb;
		obj[4] = frame;
		obj[5] = x;
		obj[6] = y;
		obj[7] = flag;
		obj[8] = layer;
		obj[9] = alpha;
		this.gameObjectSize_[zlist]++;
	}

	public void DrawZSortObjects(bririlin.unity.ui.Graphics g, int zlist) {
		this.DrawZSortObjects(g, zlist, -1);
	}

	/// <summary>
	/// A record is skipped when BitUtil.Check fails for its type bit (1 &lt;&lt; type) against
	/// typeBits. The two-argument overload passes -1, which has every bit set.
	/// </summary>
	public void DrawZSortObjects(bririlin.unity.ui.Graphics g, int zlist, int typeBits) {

		game.Human human = null;
		data.Character ch = null;

		// In any render mode other than operator 0 with source ratio 255, records with an alpha
		// other than 255 are skipped.
		bool h3dmode = !(g.GetRenderModeOperator() == 0 && g.GetRenderModeSrcRatio() == 255);

		// Simple mode applies when there is no save or the quality level is 1.
		bool simpleMode = this.save_ == null || this.save_.ints[2] == 1;

		int size = this.gameObjectSize_[zlist];
		int[][] list = this.gameObjects_[zlist];
		bririlin.unity.graphics.MeshManager mm = g.GetMeshManager();
		for(int i = 0; i < size; i++) {
			int[] params_ = list[i];
			int type = params_[0];

			if(!BitUtil.Check(typeBits, 1 << type)) {
				continue;
			}

			if(params_[9] != 255 && h3dmode) {
				continue;
			}

			// An alpha of 1000 or more is clamped to value-1000 in the range 0..255 and uses blend
			// mode 1. Types 14, 23 and 15 use mode 1 directly, and other types use mode 0. After
			// each record, the mode is reset to (0,255,0).
			if(params_[9] != 255) {
				if(params_[9] >= 1000) {
					int value = params_[9] - 1000;
					value = Clamp(value, 0, 255);
					g.SetRenderMode(1, value, 255 - value);
				} else if(type == 14 ||
						type == 23 ||
						type == 15) {

					g.SetRenderMode(1, params_[9], 255 - params_[9]);
				} else {
					g.SetRenderMode(0, params_[9], 0);
				}
			}
			// Each record's depth goes to the mesh manager before it is drawn. After the loop,
			// SetDepthFront is called.
			mm.SetDepth(params_[2], false);
			switch(type) {
				case 0:
					this.DrawFukidashi(g, params_[5], params_[6], params_[4], params_[8]);
					break;
				case 1:
					// The id indexes allHumans_. Humans with hideCount_ above 0 are skipped.
					human = (game.Human)this.allHumans_.elementData[params_[1]];
					if(human.hideCount_ > 0) {
						continue;
					}

					game.MapChip chip = human.GetMapChip();
					// At quality 1, near a chip with an L3D model, the human fades by distance to
					// a point offset from the chip, with the x distance halved. alpha =
					// dist*255/12, so a distance of 6 gives 127, and a distance of 12 or more is
					// drawn opaque.
					if(this.save_.ints[2] == 1 && chip.GetModelType() == (int)game.MapChip.MODEL_TYPE.L3D) {
						float xx = ((chip.drawX_ + 30) - human.x_) / 2f;
						float yy = (chip.drawY_ + 15) - human.y_;
						float dist = FastMath.Sqrt((xx * xx) + (yy * yy));

						int alpha = (int)(dist * 255 / (12 * 1));
						if(alpha < 255) {
							g.PushRenderMode(1, alpha, 255 - alpha);
							this.DrawHuman(g, params_[5], params_[6], params_[3], params_[4], human);
							g.PopRenderMode();
						} else {
							this.DrawHuman(g, params_[5], params_[6], params_[3], params_[4], human);
						}
					} else {

						this.DrawHuman(g, params_[5], params_[6], params_[3], params_[4], human);
					}
					break;
				case 2:
					// Field 3 packs the resource index as /1000 and the seb as %1000. Example:
					// 2005 is resChip_[2], seb 5. A field 8 of -1 draws all layers; otherwise its
					// high 16 bits are the first layer and its low 16 bits the end layer, which is
					// excluded.
					ResourceManager res = this.resChip_[params_[3] / 1000];
					if(params_[1] == - 1) {
						bririlin.unity.ui.Seb seb = res.seb[params_[3] % 1000];
						if(params_[8] == -1) {
							seb.DrawFrame(g, params_[5], params_[6], res.img, params_[4], -1);
						} else {
							int startLayer = params_[8] >> 16;
							int endLayer = params_[8] & 0xffff;
							for(int iLayer = startLayer; iLayer < endLayer; iLayer++) {
								seb.DrawFrame(g, params_[5], params_[6], res.img, params_[4], iLayer);
							}
						}
					} else {
						// The id packs three numbers. Example: 30412 gives hitId 3, stageId 4 and
						// no 12.
						int hitId = params_[1] / 10000;
						int no = params_[1] % 10000 % 100;
						int stageId = params_[1] % 10000 / 100;

						game.MapChip chip2 = this.map_.mapchips_[stageId][no];

						data.ChipModel model = chipModels_[hitId];

						bririlin.unity.ui.Seb seb = res.seb[params_[3] % 1000];
						if(params_[8] == -1) {
							if(zlist == 1 || zlist == 2 || simpleMode) {
								seb.DrawFrame(g, params_[5], params_[6], res.img,
									params_[4], -1);

							} else {
								seb.DrawFrame(g, params_[5], params_[6], res.img,
									params_[4], -1);
							}
						} else {
							int startLayer = params_[8] >> 16;
							int endLayer = params_[8] & 0xffff;
							for(int iLayer = startLayer; iLayer < endLayer; iLayer++) {
								seb.DrawFrame(g, params_[5], params_[6], res.img,
									params_[4], iLayer);
							}
						}
						g.ClearImageClip();
					}
					break;
				case 4:
					this.resCom_.seb[params_[3]].DrawFrame(g, params_[5], params_[6], this.resCom_.img,
						params_[4], params_[8]);
					break;
				case 3:
					this.resGame_.seb[params_[3]].DrawFrame(g, params_[5], params_[6], this.resGame_.img,
						params_[4], params_[8]);
					break;
				case 5: {
					if(params_[9] != 255) {
						g.PushRenderMode(0, params_[9], 255 - params_[9]);
					}
					this.resChip_[params_[3] / 1000].seb[params_[3] % 1000].DrawFrame(g, params_[5], params_[6],
						this.resChip_[params_[3] / 1000].img,
						params_[4], params_[8]);
					if(params_[9] != 255) {
						g.PopRenderMode();
					}
					break;
				}
				case 6: {
					this.resGame_.DrawSeb(g, params_[5], params_[6],
						32, 0);
					DrawSeb(g, params_[5], params_[6],
						resGame_.seb[32], resGame_.img, 1,
						params_[4] * 10, 1000);
					break;
				}
				case 7: {
					// Sprites with a negative image index are skipped. The image index flips
					// between two neighbours every 12 counts of save_.ints[23].
					int[][] sp = this.resGame_.seb[31].GetSprites(params_[4]);
					foreach (int[] q in sp) {
						if(q[1] < 0) {
							continue;
						}
						int no = q[1] + this.save_.ints[23] / 12 % 2;
						g.DrawImage(this.resGame_.img[no],
							params_[5] + q[6], params_[6] + q[7],
							q[2], q[3], q[4], q[5]);
					} break;
				}
				case 8: {
					// Here the low 16 bits of field 8 are the first layer and the high 16 bits the
					// last, and the last is included.
					int start = 0;
					int end = resGadget_.seb[params_[3]].GetLayersNum() - 1;
					if(params_[8] != - 1) {
						start = params_[8] & 0xffff;
						end = (params_[8] >> 16) & 0xffff;
					}
					for(int i2 = start; i2 <= end; i2++) {
						this.resGadget_.DrawSeb(g, params_[5], params_[6],
							params_[3], params_[4], i2);
					}
					break;
				}
				case 9:
				{
					// Outlines a 60x30 diamond. Direction bits 1, 2, 4 and 8 each enable one edge.
					// Each corner is raised by its SLOPE_ALTITUDE entry times 15; with seb -1 the
					// raise is 0 and row 0 is used. The line color comes from field 7.
					int seb = params_[3];
					int heightOffset = 15;
					if(seb == -1) {
						heightOffset = 0;
					}
					int[] slopeInfo = game.Map.SLOPE_ALTITUDE[seb < 0 ? 0 : seb];
					int x = params_[5];
					int y = params_[6];
					int width = 30;
					int height = 15;
					int direction = params_[4];
					g.SetColor(params_[7]);
					if(params_[9] != 255) {
						g.PushRenderMode(1, params_[9], 255 - params_[9]);
					}
					if((direction & 1) != 0) {
						g.DrawLine(x + width, y - slopeInfo[0] * heightOffset,
								(x + width * 2), (y + height - slopeInfo[1] * heightOffset), 1);
					}
					if((direction & 2) != 0) {
						g.DrawLine((x + width * 2), (y + height - slopeInfo[1] * heightOffset),
								(x + width), (y + (height * 2) - slopeInfo[2] * heightOffset), 1);
					}
					if((direction & 4) != 0) {
						g.DrawLine((x + width), (y + (height * 2) - slopeInfo[2] * heightOffset),
								x, (y + height - slopeInfo[3] * heightOffset), 1);
					}
					if((direction & 8) != 0) {
						g.DrawLine(x, (y + height - slopeInfo[3] * heightOffset),
								(x + width), y - slopeInfo[0] * heightOffset, 1);
					} if(params_[9] != 255) {
						g.PopRenderMode();
					}
					break;
				}
				case 10: {
					this.resEquipAction_[0].seb[params_[3]].DrawFrame(g, params_[5], params_[6],
						this.resEquipAction_[0].img,
						params_[4], params_[8]);
					break;
				}
				case 11:
					// Ids below 1000 index allFighters_, and ids below 2000 index pop_. Ids of
					// 3000 or more index viewFighters2_. Ids from 2000 to 2999 use viewFighters_
					// if it is set; otherwise target stays null.
					battle.Fighter target = null;
					if(params_[1] < 1000) {
						target = (battle.Fighter)this.frmAction_.allFighters_.elementData[params_[1]];
					} else if(params_[1] < 2000) {
						target = (battle.Fighter)this.frmAction_.pop_.elementData[params_[1] % 1000];
					} else if(params_[1] >= 3000) {
						 target = (battle.Fighter)this.viewFighters2_.elementData[params_[1] % 1000];
					} else if(this.viewFighters_ != null) {
						target = (battle.Fighter)this.viewFighters_.elementData[params_[1] % 1000];
					}
					this.DrawHuman(g, params_[5], params_[6], params_[3],
						params_[4], target);
					break;
				case 12:
					// Any exception from resBody_.DrawSeb is swallowed so the remaining records
					// still draw.
					try{
						resBody_.DrawSeb(g, params_[5], params_[6], params_[3], params_[4]);
					}catch(System.Exception) {}
					break;
				case 13:
					this.resBattle_.seb[params_[3]].DrawFrame(g, params_[5], params_[6], this.resBattle_.img,
						params_[4], params_[8]);
					break;
				case 14:
					DrawNumImage(g, params_[3], params_[4], params_[5], params_[6], 0, 2);
					break;
				case 15: {
					int[][] sp = this.resFlight_.seb[params_[3]].GetSprites(params_[4]);
					for(int j = 0; j < sp.Length; j++) {
						DrawSebImage(g, params_[5], params_[6], sp[j], this.resFlight_.img[params_[8]]);
					} break;
				}
				case 16:
					// Clips horizontally: the clip x is the high 16 bits of field 8 and its width
					// the low 16 bits, over 1024 rows from y 0. PopClip removes the clip
					// afterwards.
					g.ClipRect((params_[8] >> 16) & 0xffff, 0, params_[8] & 0xffff, 1024, true);

					resGame_.seb[params_[3]].DrawFrame(g, params_[5], params_[6], this.resGame_.img,
						params_[4], -1);
					g.PopClip();
					break;
				case 17:
					resStgObj_.DrawSeb(g, params_[5], params_[6], params_[3], params_[4]);
					break;
				case 18: {
					short[] splitted = null;
					// Fields 5 and 6 each pack two shorts, read as x and width, then y and height.
					// A field 4 of 0 fills a rectangle. A positive value fills the triangle with
					// its right angle at the bottom right, and a negative value the one with its
					// right angle at the bottom left.
					splitted = BitUtil.Split(params_[5]);
					int x = splitted[0];
					int width = splitted[1];
					splitted = BitUtil.Split(params_[6]);
					int y = splitted[0];
					int height = splitted[1];
					g.SetColor(params_[3]);
					if(params_[4] == 0) {
						g.FillRect(x, y, width, height);
					} else if(params_[4] > 0) {
						g.FillTriangle(x, y + height,
							x + width, y, x + width, y + height);
					} else if(params_[4] < 0) {
						g.FillTriangle(x, y, x + width, y + height,
							x, y + height);
					}
					break;
				}
				case 19:
					this.DrawLight(g, params_[5], params_[6], params_[3], params_[4], params_[8]);
					break;
				case 20:
					resWorld_.DrawSeb(g, params_[5], params_[6], params_[3], params_[4]);
					break;
				case 21:
					this.DrawResident(g, params_[5], params_[6], params_[3], params_[4], params_[8]);
					break;
				case 22:
					this.DrawHuman(g, params_[5], params_[6], params_[3], params_[4], params_[8]);
					break;
				case 23:
					this.DrawNumImage(g, params_[3], params_[4], params_[5], params_[6], 0, 2);
					break;
				case 24: {
					// mapchips_ is indexed the same way as in type 2: the hundreds digits pick the
					// first index and the last two digits the second.
					int stageNo = params_[1] % 10000 % 100;
					int no = params_[1] % 10000 / 100;
					game.Building building = this.map_.mapchips_[no][stageNo].GetBuilding();
					game.Human target2 = building.human_;
					// Power is scaled by 100 plus its decimal part, against a maximum times 100.
					// At full power, frame 0 of seb 25 is drawn below the gauge.
					this.DrawGauge(g, params_[5] - 10, params_[6], 20,
						(target2.power_ * 100) + target2.powerDecimal_, target2.GetPowerMax() * 100,
						resCom_.seb[RESCOM_SEB_LIFE_GAUGE]);
					if(target2.power_ >= target2.GetPowerMax()) {
						this.resCom_.DrawSebAnchor(g, params_[5], params_[6] + 2, 25,
							0);
					} break;
				}
				case 25: {
					// Draws a 20x10 rounded highlight, grown by 5/scale upward and by 2/scale on
					// every side, so its on-screen padding stays fixed. Example: a scale of 200
					// gives 2.5 extra upward and a margin of 1.
					float x = params_[5];
					float y = params_[6];
					float width = 20;
					float height = 10;
					float scale = this.frmGame_.GetScale() / 100f;
					y -= (float)5 / scale;
					height += (float)5 / scale;
					float margin = 2f / scale;
					x -= margin;
					width += margin * 2;
					y -= margin;
					height += margin * 2;

					g.SetRenderMode(1, 220, 35);
					g.SetColor(COLOR_SELECT_BG);
					g.FillRoundRect(x, y, width, height, 2);
					g.SetRenderMode();
					break;
				}
			}
			if(params_[9] != 255) {
				g.SetRenderMode(0, 255, 0);
			}
		}
		// Restores front depth so later drawing is not left at the last record's depth.
		mm.SetDepthFront();
	}

	/// <summary>
	/// Draws only when lightType is 0 and the quality level is 1: three filled circles of radius 8,
	/// 14 and 50, drawn in blend mode 1.
	/// </summary>
	public void DrawLight(bririlin.unity.ui.Graphics g, int x, int y, int seb, int frame, int lightType) {
		bool simpleMode = this.save_.ints[2] == 1;
		if(lightType == 0 && simpleMode != false) {
			int alpha = 255;
			alpha = Clamp(alpha, 0, 255);

			g.SetRenderMode(1, alpha, 255);

			g.SetColor(Graphics.GetColorOfRGB(64, 48, 32));
			g.FillArc(x - 8,
					y - 8, 16, 16, 0, 360);
			g.SetColor(Graphics.GetColorOfRGB(40, 32, 24));
			g.FillArc(x - 14,
					y - 14, 28, 28, 0, 360);
			g.SetColor(Graphics.GetColorOfRGB(20, 12, 8));
			g.FillArc(x - 50,
					y - 50, 100, 100, 0, 360);

			g.SetRenderMode(0, 255, 0);

		}
	}

	/// <summary>
	/// f is sp[8] plus twice sp[9]. The flip mode is set, and then reset to 0, only when f is
	/// nonzero.
	/// </summary>
	public void DrawSebImage(bririlin.unity.ui.Graphics g, int x, int y, int[] sp, bririlin.unity.ui.Image img) {
		int f = (sp[8] * 1) + (sp[9] * 2);
		if(f != 0) {
			g.SetFlipMode(f);
		}
		g.DrawImage(img, x + sp[6], y + sp[7],
				sp[2], sp[3], sp[4], sp[5]);
		if(f != 0) {
			g.SetFlipMode(0);
		}
	}

	public void Zsort(int zlist) {
		this.Zsort(zlist, true);
	}

	/// <summary>
	/// Orders records by ascending depth. An empty list returns at once. The bubble-sort path keeps
	/// the order of equal depths, while the quicksort path may reorder them.
	/// </summary>
	public void Zsort(int zlist, bool quick) {
		if(this.gameObjectSize_[zlist] <= 0) {
			return;
		}
		if(quick) {
			QuickSort(this.gameObjects_[zlist], 0, this.gameObjectSize_[zlist] - 1);
		} else {
			int[][] list = this.gameObjects_[zlist];
			int size = this.gameObjectSize_[zlist];
			for(int i = 0; i < size - 1; i++) {
				for(int j = size - 1; i < j; j--) {
					if(list[j][2] < list[j - 1][2]) {
						int[] tmp = list[j];
						list[j] = list[j - 1];
						list[j - 1] = tmp;
					}
				}
			}
		}
	}

	/// <summary>
	/// Recursion stops on one-element ranges, and on ranges whose depths are all equal, where Pivot
	/// returns -1.
	/// </summary>
	private void QuickSort(int[][] a, int i, int j) {
		if(i == j) {
			return;
		}
		int pivotn = this.Pivot(a, i, j);
		if(pivotn != -1) {
			int p = this.Partition(a, i, j, a[pivotn][2]);
			this.QuickSort(a, i, p - 1);
			this.QuickSort(a, p, j);
		}
	}

	/// <summary>
	/// Finds the first depth that differs from a[i] and picks the larger of the two. Because
	/// something below the pivot always exists, both partitions are non-empty. Example: depths
	/// 5,5,3 use pivot 5, which splits into [3] and [5,5].
	/// </summary>
	private int Pivot(int[][] a, int i, int j) {
		int firstkey = a[i][2];
		int k = i + 1;
		while(k <= j && a[k][2] == firstkey) {
			k++;
		}
		if(k > j) {
			return - 1;
		}
		if(a[i][2] >= a[k][2]) {
			return i;
		}
		return k;
	}

	/// <summary>
	/// Moves depths below x to the left and depths of x or more to the right. Returns the first
	/// index of the right part.
	/// </summary>
	private int Partition(int[][] a, int i, int j, int x) {
		int l = i, r = j;

		while(l <= r) {
			for(; l <= j && (a[l][2] < x); l++);
			for(; r >= i && (a[r][2] >= x); r--);
			if(l > r) {
				break;
			}
			int[] tmp = a[l];
			a[l] = a[r];
			a[r] = tmp;
		}
		return l;
	}

	/// <summary>
	/// Null arguments become empty values. The entry is stored as an object array of script, boxed
	/// popId and message.
	/// </summary>
	public void AddPopupScriptBuffer(int[] script, int popId, string popMsg) {
		if(script == null) {
			script = new int[0];
		}
		if(popMsg == null) {
			popMsg = string.Empty;
		}
		this.popupScriptBuffer_.AddElement(new object[]{script, new JInteger(popId), popMsg });
	}

	/// <summary>
	/// Returns the model unchanged.
	/// </summary>
	public data.ChipModel ConvertRotateModel(data.ChipModel model) {
		if(model == null) {
			return null;
		}
		return model;
	}

	/// <summary>
	/// Clips the second rectangle to the first, and a miss returns width or height 0. Example:
	/// (0,0,100,100) with (90,-10,30,30) gives {90,0,10,20}. The result is a shared array.
	/// </summary>
	public int[] GetContainRect(int x1, int y1, int w1, int h1, int x2, int y2,
			int w2, int h2) {
		int right = x2 + w2;
		if(right > x1 + w1) {
			right = x1 + w1;
		}
		int bottom = y2 + h2;
		if(bottom > y1 + h1) {
			bottom = y1 + h1;
		}
		if(x2 < x1) {
			x2 = x1;
		}
		if(y2 < y1) {
			y2 = y1;
		}
		w2 = right - x2;
		h2 = bottom - y2;
		w2 = w2 < 0 ? 0 : w2;
		h2 = h2 < 0 ? 0 : h2;
		getContainRect_tmp[0] = x2;
		getContainRect_tmp[1] = y2;
		getContainRect_tmp[2] = w2;
		getContainRect_tmp[3] = h2;
		return getContainRect_tmp;
	}

	/// <summary>
	/// Quality level 1 is the value that selects simple mode and the light and fade effects above.
	/// </summary>
	public int GetQualityLevel() {
		return this.save_.ints[2];
	}

	/// <summary>
	/// These overloads fill in an empty header and footer, padding 0 and anchor 1 where they are
	/// not given.
	/// </summary>
	public void DrawNumImage(Graphics g, int seb, long value, int x, int y) {
		this.DrawNumImage(g, seb, System.String.Empty, value, System.String.Empty, x, y, 0, 1);
	}

	public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding) {
		this.DrawNumImage(g, seb, System.String.Empty, value, System.String.Empty, x, y, padding, 1);
	}

	public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding, int anchor) {
		this.DrawNumImage(g, seb, System.String.Empty, value, System.String.Empty, x, y, padding, anchor);
	}

	public void DrawNumImage(Graphics g, int seb, System.String header, long value, System.String footer,
			int x, int y) {
		this.DrawNumImage(g, seb, header, value, footer, x, y, 0, 1);
	}

	public void DrawNumImage(Graphics g, int seb, System.String header, long value, System.String footer,
			int x, int y, int padding) {
		this.DrawNumImage(g, seb, header, value, footer, x, y, padding, 1);
	}
}

}
