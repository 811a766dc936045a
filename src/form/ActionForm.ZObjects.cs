/*
 * Builds the draw list for the battle view each frame and keeps the fighter, flight and effect
 * collections that the list is built from. MakeZObjects turns world positions into screen
 * positions with one offset pair and culls against the view rectangle. It then submits, in order,
 * stage objects, the moon, fighters' paint items with speech bubbles, flights with shadows and
 * trails, effects, and pop entries, each through apdat_.InsertGameObject with a depth. The
 * AddEffect methods queue effects as object arrays whose first int array starts with a type code,
 * and MakeZObjects reads them by that code. Finish clears or nulls all of this state.
 */
using bririlin.unity.debug;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.math;
using bririlin.unity.system;
using bririlin.unity.ui;
using bririlin.unity.util;
using java.lang;
using battle;
using data;
using main;

namespace form
{
    public partial class ActionForm : MyFormBase
    {
        private void MakeZObjects(int camX, int camY, int viewX, int viewY, int viewWidth, int viewHeight, Graphics g) {
			// Screen x is offsetX plus world x, and screen y is offsetY minus height, so world
			// height grows upward. With viewX 0 and camX 100, a fighter at x_ 160 lands at screen
			// x 60.
			int offsetX = (viewX - camX);
			int offsetY = (viewY + viewHeight - BASELINE + camY);
			for (int i = 0; i < allFighters_.elementCount; i ++) {
				Fighter human = (Fighter)allFighters_.elementData[i];
				int drawX = (offsetX + (int)human.x_);
				int drawY = (offsetY - (int)human.h_ - human.GetAltitudeHeight());
				// The cull box is 60 wide and 65 tall, centred on drawX and reaching 60 above
				// drawY and 5 below it.
				human.draw_ = BririlinMath.CheckHitRect(viewX, viewY, viewWidth, viewHeight, drawX - 30, drawY - 60, 60, 65);
				if (human.draw_ == false) {
					// Off-screen fighters skip UpdatePaintInfo but still get paintX_ and paintY_
					// in world terms, with no view offsets added.
					int paintY = -human.GetAltitudeHeight() - (int)human.z_;
					human.paintX_ = (int)human.x_;
					human.paintY_ = paintY;
					continue;
				}
				human.UpdatePaintInfo(offsetX, offsetY);
			}
			//人のグラフィック登録
			for (int i = 0; i < pop_.elementCount; i ++) {
				Fighter pop = (Fighter)pop_.elementData[i];
				int drawX = (offsetX + (int)pop.x_);
				int drawY = (offsetY - (int)pop.h_ - pop.GetAltitudeHeight());
				pop.draw_ = BririlinMath.CheckHitRect(viewX, viewY, viewWidth, viewHeight, drawX - 30, drawY - 60, 60, 65);
				if (pop.draw_ == false) {
					continue;
				}
				pop.UpdatePaintInfo(offsetX, offsetY);
			}
			// bspList_ buckets stage objects by 60-pixel columns of x. With camX 250 and viewWidth
			// 240, the buckets visited are 4 through 8, clamped to the array bounds.
			int min = (main.AppData.Clamp(camX / 60, 0, bspList_.Length - 1));
			int max = (main.AppData.Clamp((camX + viewWidth) / 60, 0, bspList_.Length - 1));
			int objx = 0, objy = 0;
			for (int i = min; i <= max; i ++) {
				foreach (int[] info in bspList_[i]) {
					// An entry whose info[4] already equals drawCheckCount_ was handled earlier in
					// this pass. Stamping it keeps it from being submitted twice, and
					// drawCheckCount_ is incremented after the loops so the next call sees every
					// entry as fresh.
					if (info[4] == drawCheckCount_) {
						continue;
					}
					info[4] = drawCheckCount_;
					StageObjectData obj = apdat_.stageObjectData_[info[0]];
					// Parallax: with scroll_ 1, x is info[1]; with scroll_ 2 and camX 400, x is
					// info[1] plus 200, so the object moves at half the camera's speed. y scales
					// camY the same way.
					int x = info[1] + camX - camX / obj.scroll_;
					int y = - info[3] - info[2] - camY + camY / obj.scroll_ + obj.coord_[0];
					// The first test drops objects whose right edge, x plus brect_[0] plus
					// brect_[2], lies left of camX.
					if (x + obj.brect_[0] + obj.brect_[2] < camX || camX + viewWidth < y + obj.brect_[0]) {
						continue;
					}
					// Deeper parallax layers get lower depth: scroll_ 1 gives 0 and scroll_ 3
					// gives -6000. Type 0 then adds -1500, and other types add (coord_[0] -
					// info[2]) * 100.
					int depth = (obj.scroll_ - 1) * -3000;
					if (obj.type_ == 0) {
						depth += -1500;
					} else {
						depth += (-info[2] + obj.coord_[0]) * 100;
					}
					// objx ends as the depth of the last type 1 object visited, and the moon's
					// depth below is built from it. If no type 1 object was visited, the moon's
					// depth is 5002.
					if (obj.type_ == 1) {
						objx = depth;
						objy = offsetY + y;
						int[] sprBox = apdat_.resStgObj_.seb[0].GetSprite(obj.image_[0], 1);
						objy += sprBox[7];
					}
					// image_[0] is drawn alone when morningRatio_ is 255, or when nightRatio_ is 0
					// and there is no image_[1]. At nightRatio_ 255, image_[2] is used, or
					// image_[0] with last argument 128 when image_[2] is -1. Otherwise the
					// transition branches apply.
					if (morningRatio_ == 255 || (nightRatio_ == 0 && obj.image_[1] == -1)) {
						apdat_.InsertGameObject(0, 17, -1,
							       depth, 
							       0, obj.image_[0], offsetX + x, offsetY + y);
					} else if (nightRatio_ == 255) {
						if (obj.image_[2] != -1) {
							apdat_.InsertGameObject(0, 17, -1,
								       depth, 
								       0, obj.image_[2], offsetX + x, offsetY + y);
						} else {
							apdat_.InsertGameObject(0, 17, -1,
								       depth, 
								       0, obj.image_[0], offsetX + x, offsetY + y, 0, -1, 128);
						}
					} else {
						// During a transition the base image goes at depth and an overlay at depth
						// + 1 so it layers above. The overlay takes 1000 + sunsetRatio_ as its
						// last argument.
						if (isMorning_ == true) {
							apdat_.InsertGameObject(0, 17, -1,
									       depth, 0, 
									       obj.image_[0], offsetX + x, offsetY + y, 0, -1);
							apdat_.InsertGameObject(0, 17, -1,
									       depth + 1, 0, 
									       obj.image_[1], offsetX + x, offsetY + y, 0, -1, 1000 + sunsetRatio_);
						} else {
							if (obj.image_[2] != -1) {
								apdat_.InsertGameObject(0, 17, -1,
									       depth, 0, 
									       obj.image_[2], offsetX + x, offsetY + y, 0, -1);
							} else {
								apdat_.InsertGameObject(0, 17, -1,
									       depth, 0, 
									       obj.image_[0], offsetX + x, offsetY + y, 0, -1);
							}
							// When image_[1] is missing, image_[0] serves as the overlay.
							apdat_.InsertGameObject(0, 17, -1,
									       depth + 1, 0, 
									       obj.image_[1] != -1 ? obj.image_[1] : obj.image_[0], offsetX + x, offsetY + y, 0, -1, 1000 + sunsetRatio_);
						}
					}
				}
			}
			// tmpDate is minutes since TIMEZONE_NIGHT wrapped into 0..1439, shifted by 120
			// minutes. It is then scaled to 0..360 at a quarter unit per minute, so a showDate_
			// equal to TIMEZONE_NIGHT gives 120 and an angle of 30.
			int tmpDate = showDate_ - TIMEZONE_NIGHT;
			if (tmpDate < 0) {
				tmpDate += 1440;
			}
			tmpDate = (tmpDate + 120) % 1440;
			float moonRad = (float)tmpDate * 360.0f / 1440.0f;
			int moonDiv = 10;
			// Dividing the camera by moonDiv makes the moon shift at a tenth of camera speed. It
			// moves on an ellipse with radii 120 and 90, lifted 100 and centred near
			// stage_.distance_ / 2 - 250 scaled down.
			int moonRight = viewX - (camX / moonDiv);
			int moonDown = viewY + viewHeight - BASELINE + (camY / moonDiv);
			float moonX = moonRight + ((this.stage_.distance_ / 2 - 250) / moonDiv) 
				+ FastMath.Cos(moonRad) * 120;
			float moonY = moonDown - FastMath.Sin(moonRad) * 90 - 100;
			this.apdat_.InsertGameObject(0, 13, -1, objx + 2 + 5000, 3, 0, (int)moonX, (int)moonY);
			//空登録
			drawCheckCount_ ++;
			// wait is the last argument for fighter items, flights and some effects. It is 255
			// outside night mornings; otherwise it eases from 255 to 128 as nightRatio_ runs
			// 0..255.
			int wait = 255;
			if (isMorning_ == false) {
				wait = Graph.Easing(255, 128, 255, nightRatio_, 0);
			}
			//空非表示
			if (apdat_.save_.ints[2] == 0) {
				wait = 255;
			}
			// order is added to every depth submitted from here on.
			int order = 5000;
			for (int i = 0; i < allFighters_.elementCount; i ++) {
				Fighter human = (Fighter)allFighters_.elementData[i];
				if (human.draw_ == false) {
					continue;
				}
				for (int j = 0; j < human.paintNum_; j ++) {
					int[] item = human.paintInfo_[j];
					// A paint item with owner -1 is stamped with the fighter's index and written
					// back into paintInfo_, so the value persists. Pop entries use 1000 + i, which
					// keeps the two ranges apart while allFighters_ holds fewer than 1000 entries.
					if (item[1] == -1) {
						item[1] = i;
					}
					apdat_.InsertGameObject(0, item[0], item[1], item[2] + order, item[3], item[4], item[5], item[6], 0, item[8], wait);
				}
				//吹き出し
				if (human.fukidashiNo_ != -1 && human.fukidashiDelay_ <= 0) {
					int bubbleX = human.paintX_ + offsetX;
					int bubbleY = human.paintY_ + offsetY - 25;
					apdat_.InsertGameObject(0, 0, -1,
						human.paintInfo_[0][2] + 1 + order, 
						14, human.fukidashiNo_, bubbleX, bubbleY, 0, human.fukidashiTime_);
				}
			}
			//飛行物登録
			for (int i = 0; i < flights_.elementCount; i++) {
				Flight flight = (Flight)flights_.elementData[i];
				int drawX = (int)flight.x_ + offsetX;
				int drawY = (int)(- flight.z_ - flight.h_) + offsetY;
				FlightData type = apdat_.flightData_[flight.modelId_];
				// ao is the animation frame. Types 1 and 5 loop over the sebL_ frame count; type 4
				// shows frame 1 in mode_ 0 and frame 0 otherwise.
				int ao = 0;
				if (type.type_ == 1 || type.type_ == 5) {
					ao = flight.frame_ % apdat_.resFlight_.seb[type.sebL_].GetMaxFrame();
				}
				if (type.type_ == 4) {
					if (flight.mode_ == 0) {
						ao = 1;
					} else {
						ao = 0;
					}
				}
				// For type 0 in mode_ 1 facing right, frames run 4 to 11 forward. For other
				// directions, 11 - ((frame_ + 3) % 8) runs 11 down to 4: frame_ 0 gives 8 and
				// frame_ 5 gives 11. Mode_ 2 gives 3, vh_ of 2 or more gives 1, vh_ of -2 or less
				// gives 2, and anything else stays 0.
				if (type.type_ == 0) {
					if (flight.mode_ == 1) {
						if (flight.toDir_ == 1) {
							ao = 4 + flight.frame_ % 8;
						} else {
							ao = 3 + 8 - ((flight.frame_ + 3) % 8);
						}
					} else if (flight.mode_ == 2) {
						ao = 3;
					} else if (flight.vh_ >= 2) {
						ao = 1;
					} else if (flight.vh_ <= -2) {
						ao = 2;
					}
				}
				int sebIndex = flight.toDir_ == 1 ? type.sebR_ : type.sebL_;
				short[] brect = apdat_.resFlight_.seb[sebIndex].GetBoundingRect(ao);
				if (BririlinMath.CheckHitRect(viewX, viewY, viewWidth, viewHeight, drawX + brect[0], drawY + brect[1], (int)brect[2], (int)brect[3]) == false) {
					continue;
				}
				// The cast happens before the multiply, so z_ 2.7 gives (int)(-1.7) = -1 and a
				// depth of -100 + 60 + 5000 = 4960.
				apdat_.InsertGameObject(0, 15, -1, 
					(int)(- flight.z_ + 1) * 100 + 60 + order,
					sebIndex, ao,
					drawX, drawY, 0, type.image_, wait);
				// The shadow is a flat strip at ground level (height 0). Type 0 uses 15 for both
				// the x shift and hy, moving left 15 only when toDir_ is 1; other types shift 2
				// left with hy 4. Its last argument fades from 1255 toward 1000 as h_ rises from 0
				// to 100, and its depth sits 6000 below the flight's own layer.
				int hx = drawX;
				int hy = 0;
				if (type.type_ == 0) {
					hy = 15;
					if (flight.toDir_ == 1) {
						hx -= hy;
					}
				} else {
					hx -= 2;
					hy = 4;
				}
				int foh = 0;
				int hh = -(int)flight.z_ - foh + offsetY;
				apdat_.InsertGameObject(0, 18, -1, 
					(int)(-flight.z_ + 1f - 60f) * 100 + order,
					Graphics.GetColorOfRGB(72, 52, 52), 
					0, BitUtil.Join((short)hx, (short)hy), BitUtil.Join((short)(hh - 1), (short)1), 0, -1, 
					1000 + Graph.Easing(255, 0, 100, (int)flight.h_ - foh, 0));
				// Trails are not drawn in war mode.
				if (CheckWarMode() == true) {
					continue;
				}
				// The trail follows half the vector from the current position toward qx_, qh_,
				// qz_, stepping 2 units at a time. A 20-unit x difference gives hypo 10 and ghosts
				// at x + 2, 4, 6, 8 and 10. Each ghost fades from wait / 2 toward 10 and sits
				// slightly lower in depth as j grows.
				if (flight.x_ != flight.qx_ || flight.z_ != flight.qz_ || flight.h_ != flight.qh_) {
					float ax = (flight.qx_ - flight.x_) / 2.0f;
					float ay = (flight.qh_ - flight.h_) / 2.0f;
					float az = (flight.qz_ - flight.z_) / 2.0f;
					float hypo = FastMath.Sqrt(ax * ax +  ay * ay + az * az);
					ax /= hypo;
					ay /= hypo;
					az /= hypo;
					float w = flight.x_;
					float z = flight.z_;
					float h = flight.h_;
					int diff = 2;
					for (int j = 0; j < hypo; j += diff) {
						w += ax * diff;
						h += ay * diff;
						z += az * diff;
						int wt = Graph.Easing(wait / 2, 10, (int)hypo, j, 0);
						apdat_.InsertGameObject(0, 15, -1, 
							(int)((-z + 1f) * 100.0f) + 60 - j + order,
							sebIndex, ao,
							(int)w + offsetX, (int) (-z - h) + offsetY, 0, type.image_, wt);
					}
				}
			}
			//エフェクト登録
			for (int i = (int)effects_.elementCount - 1; i >= 0; i--) {
				object[] eff = (object[])effects_.elementData[i];
				int[] data = (int[])eff[0];
				int effX = data[1] + offsetX;
				int effY = data[2] + offsetY;
				if (data[0] == 0) {
					//ダメージポイント
					if (data[4] >= 0) {  //ポイント開始
						if (BririlinMath.CheckHitRect(viewX, viewY, viewWidth, viewHeight, effX - 30, effY - 20, 60, 40) == false) {
							continue;
						}
						int color = 255;
						if (data[4] >= 15) {
							color = Graph.Easing(255, 0, 5, data[4] - 15, 0);
						}
						int width = 37;
						if (data[6] == 1) {
							width = 33;
						}
						effY -= Graph.Easing(30, 55, 10, data[4], 80);
						//ダメージポイント非表示
						if (apdat_.save_.ints[2] == 0) {
							color = 255;
						}
						apdat_.InsertGameObject(0, 14, -1,
							data[3] + order, 
							width, data[5], effX, effY, 0, -1, color);
					}
				} else if (data[0] == 1) {
					//クリティカル
					int[] effFrames = (int[])eff[1];
					// data[6] is the speed, so with speed 2 and data[4] 5 the shown frame is
					// effFrames[2]. Speed must be nonzero.
					short[] brect = apdat_.resBody_.seb[data[5]].GetBoundingRect(effFrames[data[4] / data[6]]);
					if (BririlinMath.CheckHitRect(viewX, viewY, viewWidth, viewHeight, effX + brect[0], effY + brect[1], (int)brect[2], (int)brect[3]) == false) {
						continue;
					}
					apdat_.InsertGameObject(0, 12, -1,
						data[3] + order, 
						data[5], effFrames[data[4] / data[6]], effX, effY, 0);
				} else if (data[0] == 2) {
					//攻撃ダメージ
					short[] brect = apdat_.resBattle_.seb[data[5]].GetBoundingRect(data[4]);
					if (BririlinMath.CheckHitRect(viewX, viewY, viewWidth, viewHeight, effX + brect[0], effY + brect[1], (int)brect[2], (int)brect[3]) == false) {
						continue;
					}
					apdat_.InsertGameObject(0, 13, -1,
						data[3] + order, 
						data[5], data[4], effX, effY, 0);
				} else if (data[0] == 3) {
					//爆発
					short[] brect = apdat_.resBattle_.seb[data[5]].GetBoundingRect(data[4]);
					if (BririlinMath.CheckHitRect(viewX, viewY, viewWidth, viewHeight, effX + brect[0], effY + brect[1], (int)brect[2], (int)brect[3]) == false) {
						continue;
					}
					apdat_.InsertGameObject(0, 13, -1,
						data[3] + order, 
						data[5], data[4], effX, effY, 0);
				} else if (data[0] == 4) {
					//土
					short[] brect = apdat_.resBattle_.seb[data[5]].GetBoundingRect(data[4]);
					if (BririlinMath.CheckHitRect(viewX, viewY, viewWidth, viewHeight, effX + brect[0], effY + brect[1], (int)brect[2], (int)brect[3]) == false) {
						continue;
					}
					apdat_.InsertGameObject(0, 13, -1,
						data[3] + order, 
						data[5], data[4], effX, effY, 0, -1, wait);
				} else if (data[0] == 5) {
					// data[6] holds h * 100 from AddEffecTorcht, so this raises the torch by h.
					// The body cycles sprites 1 to 4 with data[4]. A second sprite from seb 9,
					// anchored at the body sprite's [6] and [7], alternates every 5 ticks of
					// save_.ints[24], and a type 19 object is placed at the same anchor 5000 depth
					// units higher.
					effY -= data[6] / 100;
					if (BririlinMath.CheckHitRect(viewX, viewY, viewWidth, viewHeight, effX - 100, effY - 100, 200, 200) == false) {
						continue;
					}
					int mode = 1 + data[4] % 4;
					apdat_.InsertGameObject(0, 13, -1, 
						data[3] + order, 
						data[5], mode, effX, effY, 0, -1, wait);
					int[] brect = apdat_.resBattle_.seb[data[5]].GetSprite(mode, 0);
					mode = (int)(apdat_.save_.ints[24] / 5) % 2;
					apdat_.InsertGameObject(0, 13, -1,
						data[3] + 1 + order, 
						9, mode, effX + brect[6], effY + brect[7], 0, -1);
					apdat_.InsertGameObject(0, 19, -1,
						data[3] + 5000 + order, 
						-1, apdat_.save_.ints[24], effX + brect[6], effY + brect[7], 0, 0);
				} else if (data[0] == 8) {
					//ヒールポイント
					if (BririlinMath.CheckHitRect(viewX, viewY, viewWidth, viewHeight, effX - 30, effY - 20, 60, 40) == false) {
						continue;
					}
					int color = 255;
					if (data[4] >= 15) {
						color = Graph.Easing(255, 0, 5, data[4] - 15, 0);
					}
					int width = 45;
					effY -= Graph.Easing(30, 40, 10, data[4], 80);
					//ヒールポイント非表示
					if (apdat_.save_.ints[2] == 0) {
						color = 255;
					}
					apdat_.InsertGameObject(0, 14, -1,
						data[3] + order, 
						width, data[5], effX, effY, 0, -1, color);
				} else if (data[0] == 7) {
					//ヒール
					Fighter fighter = GetFighter(data[5]);
					if (fighter != null) {
						int x2 = (int)fighter.x_;
						int z2 = (int)fighter.z_;
						int h = (int)fighter.h_ + fighter.GetAltitudeHeight() + fighter.GetRideAltitude();
						apdat_.InsertGameObject(0, 13, -1,
							(int)(- z2 + 1) * 100 + 40 + order,
							24, data[4], x2 + offsetX,(int)(- z2 - h) + offsetY);
					}
				} else if (data[0] == 10) {
					//ガード
					Fighter fighter = GetFighter(data[5]);
					if (fighter != null) {
						int x2 = (int)fighter.x_;
						int z2 = (int)fighter.z_;
						int h = (int)fighter.h_ + fighter.GetAltitudeHeight() + fighter.GetRideAltitude();
						apdat_.InsertGameObject(0, 13, -1,
							(int)(- z2 + 2) * 100 + 50 + order,
							30, data[4], x2 + offsetX,(int)(- z2 - h) + offsetY);
					}
				} else if (data[0] == EFFID_POWERUP) {
					//アイコン
					if (data[4] >= 0) {
						// For power-up effects, data[3] carries the seb from AddEffectPowerUp, and
						// ride altitude is not added to the height here.
						Fighter fighter = GetFighter(data[5]);
						if (fighter != null) {
							int x2 = (int)fighter.x_;
							int z2 = (int)fighter.z_;
							int h = (int)fighter.h_ + fighter.GetAltitudeHeight();
							apdat_.InsertGameObject(0, 13, -1,
								(int)(- z2 + 1) * 100 + 50 + order,
								data[3], data[4], x2 + offsetX,(int)(- z2 - h) + offsetY);
						}
					}
				} else if (data[0] == EFFID_SKILLICON) {
					//アイコン
					if (data[4] >= 0) {
						Fighter fighter = GetFighter(data[5]);
						if (fighter != null) {
							int x2 = (int)fighter.x_;
							int z2 = (int)fighter.z_;
							int h = (int)fighter.h_ + fighter.GetAltitudeHeight() + fighter.GetRideAltitude();
							// The skill icon rises from 0 to 20 over 6 frames, and its depth drops
							// by one per frame.
							apdat_.InsertGameObject(0, 4, -1,
								(int)(- z2 + 1) * 100 + 90 - data[4] + order,
								20, data[3], x2 + offsetX - 7, (int)(- z2 - h) + offsetY - 30 - Graph.Easing(0, 20, 6, data[4], 80));
						}
					}
				} else if (data[0] == EFFID_SKILLNAME) {
					if (data[4] >= 0) {
						//スキル名
						Fighter fighter = GetFighter(data[5]);
						if (fighter != null) {
							int x2 = (int)fighter.x_;
							int z2 = (int)fighter.z_;
							int h = (int)fighter.h_ + fighter.GetAltitudeHeight() + fighter.GetRideAltitude();
							int ze = 255;
							// After frame 7 the skill name fades as 1000 + an eased 255 to 0 over
							// 3 frames, while rising half a unit per frame.
							if (data[4] > 7) {
								ze = 1000 + Graph.Easing(255, 0, 3, data[4] - 7, 0);
							}
							//スキル名非表示
							if (apdat_.save_.ints[2] == 0) {
								ze = 255;
							}
							apdat_.InsertGameObject(0, 13, -1,
								(int)(- z2 + 3) * 100 + 50 - data[4] + order,
								32, data[3], x2 + offsetX,(int)(- z2 - h) + offsetY - 30 - (int)(data[4] / 2), 0, -1, ze);
						}
					}
				}
			}
			//人のグラフィック描画
			for (int i = 0; i < pop_.elementCount; i ++) {
				Fighter pop = (Fighter)pop_.elementData[i];
				if (pop.draw_ == false) {
					continue;
				}
				for (int j = 0; j < pop.paintNum_; j ++) {
					int[] item = pop.paintInfo_[j];
					if (item[1] == -1) {
						// Pop owners are numbered from 1000 to keep them apart from fighter
						// indices.
						item[1] = 1000 + i;
					}
					apdat_.InsertGameObject(0, item[0], item[1], item[2] + order, item[3], item[4], item[5], item[6], 0, item[8], wait);
				}
			}
        }

        public override bool Resume()
        {
            base.Resume();
            return (true);
        }

        /// <summary>
        /// system_managed_fighters_ are disposed and released. Vectors are emptied in place, while
        /// arrays and stage data are nulled. ResetOrientation runs only when frmGame_ is no longer
        /// registered with formMan_.
        /// </summary>
        public override bool Finish()
        {
            base.Finish();
            if (system_managed_fighters_ != null) {
                for (int i = 0; i < system_managed_fighters_.Length; i ++) {
                    Fighter human = system_managed_fighters_[i];
                    human.Dispose();
                    system_managed_fighters_[i] = null;
                }
                system_managed_fighters_ = null;
            }
            if (allFighters_ != null) {
                allFighters_.RemoveAllElements();
            }
            if (fighters_ != null) {
                for (int i = 0; i < fighters_.Length; i ++) {
                    fighters_[i] = null;
                }
            }
            fighters_ = null;
            if (flights_ != null) {
                flights_.RemoveAllElements();
            }
            if (enemies_ != null) {
                enemies_.RemoveAllElements();
            }
            if (players_ != null) {
                players_.RemoveAllElements();
            }
            if (script_ != null) {
                script_.RemoveAllElements();
            }
            if (effects_ != null) {
                effects_.RemoveAllElements();
            }
            if (pop_ != null) {
                pop_.RemoveAllElements();
            }
            if (villagers_ != null) {
                for (int i = 0; i < villagers_.Length; i ++) {
                    villagers_[i] = null;
                }
            }
            villagers_ = null;
            stageChips_ = null;
            bspList_ = null;
            warGrid_ = null;
            shotAsigarus_ = null;
            shotAsigaruCamera_ = null;
            tacticsList_ = null;
            tacticsTable_ = null;
            tacticsCurrent_ = null;
            tacticsFrame_ = null;
            tacticsIconPosition_ = null;
            tacticePowerUpEffect_ = null;
            corpsInfoSkills_ = null;
            corpsInfoFighters_ = null;
            stage_ = null;
            if (formMan_.GetFormIndex(apdat_.frmGame_) == -1) {
                app_.ResetOrientation();
            }
            return (true);
        }

		/// <summary>
		/// Soft labels are set from the incoming state before state_ changes. Entering state 1 sets
		/// the low two bits of every fighter's flag_ and empties its script. It copies each
		/// soldierPower_ row into soldierPowerShow_, whose rows must be at least as long, and
		/// centres camX_ on the stage. ErasePet and ResetFormation run only after the first war
		/// turn.
		/// </summary>
		public void ChangeState(int state)
		{
			SetStateSoftLabel(state);
			frame_ = 0;
			warMode_ = 0;
			mode_ = 0;
			if (state == 1) {
				if (warTurn_ > 0) {
					ErasePet();
					ResetFormation();
				}
				for (int i = 0; i < allFighters_.elementCount; i ++) {
					Fighter human = (Fighter)allFighters_.elementData[i];
					human.flag_ = human.flag_ | 3;
					if (human.script_.elementCount > 0) {
						human.script_.RemoveAllElements();
					}
				}
				for (int i = 0; i < soldierPower_.Length; i ++) {
					java.lang.JSystem.Arraycopy(soldierPower_[i], 0, soldierPowerShow_[i], 0, soldierPower_[i].Length);
				}
				currentFighter_ = -1;
				currentFighterFrame_ = 0;
				camX_ = stage_.distance_ / 2 - VIEW_W / 2;
			}
			dialog_ = null;
			state_ = state;
		}

		public void SetStateSoftLabel() {
			SetStateSoftLabel(state_);
		}

		/// <summary>
		/// Labels stay unchanged while a fade is active (fadeType_ != -1) or when softLabels_ has
		/// no entry for the state.
		/// </summary>
		public void SetStateSoftLabel(int state) {
			if (fadeType_ != -1) {
				return;
			}
			var softList = softLabels_[state];
			if (softList != null) {
				int labelLeft = softList[0];
				int labelRight = softList[1];
				SetSoftLabel(labelLeft, labelRight);
			}
		}

		/// <summary>
		/// ids come from fighterId_ post-increment, so each added fighter gets a higher id than the
		/// previous one. GetFighter searches for it linearly.
		/// </summary>
		public void AddFighter(Fighter human) {
			allFighters_.AddElement(human);
			fighters_[human.type_].AddElement(human);
			if (human.type_ == 0 || human.type_ == 2) {
				players_.AddElement(human);
			}
			
			human.id_ = fighterId_ ++;
		}

		public void RemoveFighter(Fighter human) {
			allFighters_.RemoveElement(human);
			fighters_[human.type_].RemoveElement(human);
			if (human.type_ == 0 || human.type_ == 2) {
				players_.RemoveElement(human);
			} else {
				enemies_.RemoveElement(human);
			}
		}

		public Fighter GetHead() {
			return GetHead(false);
		}

		/// <summary>
		/// Picks the type 0 fighter with the largest x_, keeping the first on ties. It returns null
		/// when the list is empty or every fighter is skipped for a queued script. GetEnd takes the
		/// smallest x_, and the enemy pair mirrors these over enemies_.
		/// </summary>
		public Fighter GetHead(bool scriptEmptyOnly)
		{
			float max = float.MinValue;
			Fighter head = null;
			for (int i = 0; i < fighters_[0].elementCount; i ++) {
				Fighter human = (Fighter)fighters_[0].elementData[i];
				if (scriptEmptyOnly == true && human.script_.elementCount > 0) {
					continue;
				}
				if (max < human.x_) {
					max = human.x_;
					head = human;
				}
			} 
			return (head);
		}

		public Fighter GetEnd() {
			return GetEnd(false);
		}

		public Fighter GetEnd(bool scriptEmptyOnly)
		{
			float min = float.MaxValue;
			Fighter head = null;
			for (int i = 0; i < fighters_[0].elementCount; i ++) {
				Fighter human = (Fighter)fighters_[0].elementData[i];
				if (scriptEmptyOnly == true && human.script_.elementCount > 0) {
					continue;
				}
				if (min > human.x_) {
					min = human.x_;
					head = human;
				}
			} 
			return (head);
		}

		public Fighter GetHeadEnemy() {
			return GetHeadEnemy(false);
		}

		public Fighter GetHeadEnemy(bool scriptEmptyOnly)
		{
			float min = float.MaxValue;
			Fighter head = null;
			for (int i = 0; i < enemies_.elementCount; i ++) {
				Fighter human = (Fighter)enemies_.elementData[i];
				if (scriptEmptyOnly == true && human.script_.elementCount > 0) {
					continue;
				}
				if (min > human.x_) {
					min = human.x_;
					head = human;
				}
			} 
			return (head);
		}

		public Fighter GetEndEnemy() {
			return GetEndEnemy(false);
		}

		public Fighter GetEndEnemy(bool scriptEmptyOnly)
		{
			float max = float.MinValue;
			Fighter head = null;
			for (int i = 0; i < enemies_.elementCount; i ++) {
				Fighter human = (Fighter)enemies_.elementData[i];
				if (scriptEmptyOnly == true && human.script_.elementCount > 0) {
					continue;
				}
				if (max < human.x_) {
					max = human.x_;
					head = human;
				}
			} 
			return (head);
		}

		public Fighter GetFighter(int id) {
			for (int i = 0; i < allFighters_.elementCount; i ++) {
				Fighter human = (Fighter)allFighters_.elementData[i];
				if (human.id_ == id) {
					return (human);
				}
			}
			return (null);
		}

		/// <summary>
		/// Returns true only when no fighter has script entries queued and no flight still has a
		/// target.
		/// </summary>
		internal bool CheckPlayerCommand() {
			for (int i = 0; i < allFighters_.elementCount; i ++) {
				Fighter human = (Fighter)allFighters_.elementData[i];
				if (human.script_.elementCount > 0) {
					return (false);
				}
			}
			if (CheckFlight()) {
				return (false);
			}
			return (true);
		}

		/// <summary>
		/// The frame slot starts at 0, so the number shows at once.
		/// </summary>
		public void AddEffectDamagePoint(int x, int y, int depth, int damage, bool critical) {
			effects_.AddElement(new object[]{new int[]{0, x, y, depth, 0, damage, critical ? 1 : 0}});
		}

		public void AddEffectDamagePoint(int x, int y, int depth, int damage, bool critical, int frame) {
			effects_.AddElement(new object[]{new int[]{0, x, y, depth, frame, damage, critical ? 1 : 0}});
		}

		public void AddEffectMotion(int x, int y, int depth, int seb, int[] frames, int speed) {
			effects_.AddElement(new object[]{new int[]{1, x, y, depth, 0, seb, speed}, frames});
		}

		public void AddEffectDamage(int x, int y, int depth, int seb) {
			effects_.AddElement(new object[]{new int[]{2, x, y, depth, 0, seb}});
		}

		public void AddEffectExplosion(int x, int y, int depth, int seb) {
			effects_.AddElement(new object[]{new int[]{3, x, y, depth, 0, seb}});
		}

		public void AddEffectDust(int x, int y, int depth, int seb) {
			effects_.AddElement(new object[]{new int[]{4, x, y, depth, 0, seb}});
		}

		/// <summary>
		/// h is stored times 100; the trailing 1000 is not read by MakeZObjects.
		/// </summary>
		public void AddEffecTorcht(int x, int y, int depth, int seb, int h) {
			effects_.AddElement(new object[]{new int[]{5, x, y, depth, 0, seb, h * 100, 1000}});
		}

		public void AddEffectPower(int x, int y, int w, int frame) {
			effects_.AddElement(new object[]{new int[]{6, x, y , w, frame}});
		}

		public void AddEffectHeal(int fighterId) {
			effects_.AddElement(new object[]{new int[]{7, 0, 0, 0, 0, fighterId}});
		}

		public void AddEffectHealPoint(int x, int y, int depth, int heal) {
			effects_.AddElement(new object[]{new int[]{8, x, y, depth, 0, heal}});
		}

		public void AddEffectTactics(int x, int y, int icon, int frame, int vx, int vy) {
			effects_.AddElement(new object[]{new int[]{9, x, y, icon, frame, vx, vy}});
		}

		public void AddEffectGuard(int fighterId) {
			effects_.AddElement(new object[]{new int[]{10, 0, 0, 0, 0, fighterId}});
		}

		public void AddEffectPowerUp(int fighterId, int seb, int frame) {
			effects_.AddElement(new object[]{new int[]{EFFID_POWERUP, 0, 0, seb, frame, fighterId}});
		}

		public void AddEffectSkillIcon(int fighterId, int frame, int skillIcon) {
			effects_.AddElement(new object[]{new int[]{EFFID_SKILLICON, 0, 0, skillIcon, frame, fighterId}});
		}

		public void AddEffectSkillName(int fighterId, int frame, int name) {
			effects_.AddElement(new object[]{new int[]{EFFID_SKILLNAME, 0, 0, name, frame, fighterId}});
		}

		/// <summary>
		/// In war mode the flight's speed is half of type.speed_.
		/// </summary>
		public Flight ShotFlight(Fighter shooter, int model, float x, float y, float h, int toDir, Fighter target, int offense, bool critical)
		{
			FlightData type = apdat_.flightData_[model];
			float speed = type.speed_;
			if (CheckWarMode() == true) {
				speed /= 2;
			}
			Flight flight = new Flight(shooter, model, x, y, h, toDir, target, offense, critical, speed);
			flights_.AddElement(flight);
			return (flight);
		}

		void SetTime(int time)
		{
			time_ = time;
			// One full timeMax_ span covers 12 hours of clock time. With startDate_ 360 and time
			// at half of timeMax_, date_ is 720, wrapped into 0..1439; timeMax_ must be nonzero.
			date_ = (int)((startDate_ + time_ * 12 * 60 / timeMax_) % (24 * 60));
		}

        bool CheckMorning()
        {
            return CheckMorning(date_);
        }

        bool CheckMorning(int date)
        {
            // The range is half-open: TIMEZONE_NIGHT itself already counts as not morning.
            return (TIMEZONE_MORNING <= date && date < TIMEZONE_NIGHT);
        }

		public bool CheckFlight() {
			for (int i = 0; i < flights_.elementCount; i ++) {
				Flight flight = (Flight)flights_.elementData[i];
				if (flight.target_ != null) {
					return (true);
				}
			}
			return (false);
		}
    }
}
