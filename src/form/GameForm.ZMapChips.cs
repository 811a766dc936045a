/*
 * Collects the map chips in view each frame and turns them into sorted draw entries.
 * Camera-clamped buckets from map.bspList_ give candidate chips, and each chip's parent is added
 * too. The inserted_ flags stop a chip being collected twice, and they are cleared again before
 * drawing. Each chip then emits territory overlays, ground, construction scaffolding, its own
 * sprite, border lines and building extras. Side walls for chips at an empty edge and building
 * speech bubbles come last. Every entry is kept only if GetZListBitsFront finds its bounding rect
 * touching frontClips, and InsertGameObjectLayer passes the set bits on to
 * apdat_.InsertGameObject.
 */
using UnityEngine;

using main;
using bririlin.unity.graph;
using bririlin.unity.util;
using bririlin.unity.ui;

namespace form {
	public partial class GameForm : MyFormBase{

        /// <summary>
        /// Buckets are 60 by 45 pixels of world offset, so camX_ - worldView_[0] = 130 starts at
        /// column 2. Each call also advances some building counters in param_[2] and
        /// drawFukidashiTime_.
        /// </summary>
        public void MakeZMapChips(int[] frontClips){
			bool enterTimeMask = apdat_.IsTimeEffectEnable();
			bool enterTerritoryEnable = apdat_.save_.ints[2] == 1;
			int[] cursorLocation = apdat_.map_.GetCellLocation(apdat_.save_.ints[9], apdat_.map_.GetCursorY());
			bool enterLotting = apdat_.map_.CheckLot(cursorLocation[0], cursorLocation[1]);
			game.Map map = apdat_.map_;
			int x = camX_ - map.worldView_[0];
			int y = camY_ - map.worldView_[1];
			int mcLeft = AppData.Clamp(x / 60, 0, map.bspList_[0].Length - 1);
			int mcTop = AppData.Clamp(y / 45, 0, map.bspList_.Length - 1);
			int mcRight = AppData.Clamp((x + GameForm.VIEW_W) / 60, 0, map.bspList_[0].Length - 1);
			int mcBottom = AppData.Clamp((y + GameForm.VIEW_H) / 45, 0, map.bspList_.Length - 1);
			// While capturing, the bucket range grows by 3 on each side, still clamped to the
			// grid.
			if(formMan_.IsCapturing()){
				mcLeft = AppData.Clamp(mcLeft - 3, 0, apdat_.map_.bspList_[0].Length - 1);
				mcTop = AppData.Clamp(mcTop - 3, 0, apdat_.map_.bspList_.Length - 1);
				mcRight = AppData.Clamp(mcRight + 3, 0, apdat_.map_.bspList_[0].Length - 1);
				mcBottom = AppData.Clamp(mcBottom + 3, 0, apdat_.map_.bspList_.Length - 1);
			}
			// drawMapChips_ is a shared scratch buffer that is refilled from index 0 on every
			// call.
			drawMapChipCount_ = 0;
			for(y = mcTop; y <= mcBottom; y++){
				for(x = mcLeft; x <= mcRight; x++){
					java.util.Vector zv = map.bspList_[y][x];
					if(zv == null){
						continue;
					}
					for(int j = 0; j < zv.Size(); j++){
						game.MapChip mc = (game.MapChip)(zv.ElementAt(j));
						// inserted_ marks chips already taken in this pass, so a chip reached from
						// several buckets or as a parent is added once.
						if(mc == null || mc.inserted_){
							continue;
						}
						// Buckets are coarse, so each chip is still tested against the map's chip
						// view rectangle.
						if(mc.xi_ < map.mcViewLeft_ || map.mcViewRight_ < mc.xi_ || mc.yi_ < map.mcViewTop_ || map.mcViewBottom_ < mc.yi_){
							continue;
						}
						drawMapChips_[drawMapChipCount_] = mc;
						drawMapChipCount_++;
						mc.inserted_ = true;
						// The parent is collected even when only a child cell passed the view
						// test. When a chip is its own parent, the flag set just above makes this
						// skip.
						mc = mc.GetParent();
						if(mc.inserted_){
							continue;
						}
						drawMapChips_[drawMapChipCount_] = mc;
						drawMapChipCount_++;
						mc.inserted_ = true;
					}
				}
			}
			// The flags are cleared only after collection ends, so every later call starts with
			// all flags false.
			for(int i = 0; i < drawMapChipCount_; i++){
				drawMapChips_[i].inserted_ = false;
			}
			int mcCount = drawMapChipCount_;
			game.MapChip[] mcs = drawMapChips_;
			for(int i = 0; i < mcCount; i++){
				game.MapChip mc = mcs[i];
				data.ChipModel cm = mc.GetModel();
				int modelId = cm.id_;
				int modelType = cm.type_;
				int drawX = mc.GetDrawX();
				int drawY = mc.GetDrawY();
				int depth = mc.GetDepth(0);
				int flag = 0;
				int alpha = 255;
				int slopeId = mc.GetSlopeIndex();
				data.TerritoryData td = apdat_.territoryData_[mc.territory_];
				// Territory state 0 draws only the seb 45 overlay and none of the chip. The layer
				// is 0 on flat ground, otherwise 1 + slopeId, so slope 3 gives layer 4.
				if(td.state_ == 0){
					int layer = 0;
					if(slopeId != -1){
						layer = 1 + slopeId;
					}
					Seb ins = apdat_.resGame_.seb[45];
					int[] r = apdat_.GetBRectSeb(ins, drawX, drawY, layer);
					int zlistBits = this.GetZListBitsFront(frontClips, r);
					if(zlistBits != 0){
						this.InsertGameObject(zlistBits, 3, -1, depth, 45, layer, drawX, drawY);
					}
				}else{
					// With territory view off, state 1 gets the seb 46 overlay at depth + 270 and
					// the chip is still drawn. With territory view on, the chip is dimmed to alpha
					// 96 instead.
					if(td.state_ == 1 && apdat_.save_.ints[2] == 0){
						int layer = 0;
						if(slopeId != -1){
							layer = 1 + slopeId;
						}
						Seb ins = apdat_.resGame_.seb[46];
						int[] r = apdat_.GetBRectSeb(ins, drawX, drawY, layer);
						int zlistBits = this.GetZListBitsFront(frontClips, r);
						if(zlistBits != 0){
							this.InsertGameObject(zlistBits, 3, -1, mc.GetDepth() + 200 + 70, 46, layer, drawX, drawY);
						}
					}
					if(td.state_ == 1 && apdat_.save_.ints[2] == 1){
						alpha = 96;
					}
					int chipModelId = modelId;
					int chipModelType = cm.type_;
					// The ground tile goes one depth step behind the chip so it sorts just under
					// it.
					if(mc.CheckSpace()){
						this.InsertGameObjectMapChip(drawX, drawY, depth - 1, flag, mc, (int)mc.groundModel_, (int)mc.groundFrame_, frontClips, alpha, true);
					}
					// Only anchor chips go on to the building drawing; child cells of a footprint
					// stop after their ground tile.
					if(mc.GetParent() != mc){
						continue;
					}
					// The anchor is the footprint's bottom-right cell, so the loop covers rows
					// yi-(h-1)..yi and columns xi-(w-1)..xi.
					if(mc.IsConstructing() && chipModelType != 8){
						int bs = apdat_.chipModels_[1].seb_;
						game.Building b = mc.GetBuilding();
						int w = cm.GetWidthNum(mc.GetFrame());
						int h = cm.GetHeightNum(mc.GetFrame());
						int ws = b.buildMaxWait_ - b.buildWait_;
						for(int yi = 0; yi < h; yi++){
							for(int xi = 0; xi < w; xi++){
								game.MapChip dmc = map.mapchips_[mc.yi_ - (h - 1) + yi][mc.xi_ - (w - 1) + xi];
								drawX = dmc.GetDrawX();
								drawY = dmc.GetDrawY();
								// Scaffold stage is elapsed * 3 / max, capped at 2. With
								// buildMaxWait_ 90 and buildWait_ 30, elapsed 60 gives 180 / 90 =
								// 2.
								int layer = AppData.ClampMax(ws * 3 / b.buildMaxWait_, 2);
								int[] r = apdat_.GetBRectSeb(apdat_.resChip_[0].seb[bs], drawX, drawY, layer);
								int zlistBits = this.GetZListBitsFront(frontClips, r);
								if(zlistBits != 0){
									this.DrawLayout(dmc, apdat_.resChip_[0], zlistBits, drawX, drawY, bs, layer, flag, 0, alpha);
								}
								layer = b.buildMaxWait_ - b.buildWait_;
								int residualX = 42;
								int residualY = 21;
								int HAMMER_WAIT = 20;
								int residualDepth = dmc.GetDepth(residualY);
								// Before the last 20 steps the hammer cycles frames 0-5 at half
								// speed. After that it shows 6 for six steps, then 7. With max 90,
								// elapsed 75 is 5 past 70 and gives 6; elapsed 80 gives 7.
								if(layer < b.buildMaxWait_ - HAMMER_WAIT){
									layer = (layer / 2) % 6;
								}else{
									layer = layer - (b.buildMaxWait_ - HAMMER_WAIT);
									if(layer < 6){
										layer = 6;
									}else{
										layer = 7;
									}
								}
								r = apdat_.GetBRectSeb(apdat_.resGame_.seb[50], drawX + residualX, drawY + residualY, layer);
								zlistBits = this.GetZListBitsFront(frontClips, r);
								if(zlistBits != 0){
									this.InsertGameObject(zlistBits, 3, -1, residualDepth, 50, layer, drawX + residualX, drawY + residualY, 0, alpha);
								}
							}
						}
					}else{
						if(mc.IsEmptyChip()){
							continue;
						}
						int frame = mc.GetFrame();
						// Type 8 chips are nudged 4 pixels left on even rows and 4 pixels right on
						// odd rows.
						if(cm.type_ == 8){
							if(mc.yi_ % 2 == 0){
								drawX -= 4;
							}else{
								drawX += 4;
							}
						}
						//箱に格納する
						if(state_ == STATE_CASKET && casket_ == mc){
							data.ChipModel casketModel = casket_.GetModel();
							data.ItemData item = null;
							int iconNo = 300;
							if(casketModel.execItem_ != -1){
								item = apdat_.itemData_[casketModel.execItem_];
								iconNo = item.icon_;
							}
							int dstx = drawX + 30 - 1;
							int dsty = drawY + 15;
							int operateFrame = 0;
							// Mode 0 eases the icon upward from frame_ 1 on. Mode 1 holds it 30
							// pixels above the target point.
							if(casketMode_ == 0){
								frame = 1;
								if(frame_ >= 1){
									int movx = dstx - 6;
									int movy = dsty - 6 - Graph.Easing(13, 30, 5, frame_ - 1, 80);
									int[] r = apdat_.GetBRectSeb(apdat_.resCom_.seb[20], movx, movy, iconNo);
									int zlistBits = GetZListBitsFront(frontClips, r);
									if(zlistBits != 0){
										InsertGameObject(zlistBits, 4, -1, mc.GetDepth() + 1, 20, iconNo, movx, movy);
									}
								}
							}else if(casketMode_ == 1){
								frame = 1;
								int movx = dstx - 6;
								int movy = dsty - 6 - 30;
								int[] r = apdat_.GetBRectSeb(apdat_.resCom_.seb[20], movx, movy, iconNo);
								int zlistBits = GetZListBitsFront(frontClips, r);
								if(zlistBits != 0){
									InsertGameObject(zlistBits, 4, -1, mc.GetDepth() + 1, 20, iconNo, movx, movy);
								}
							}else if(casketMode_ == 2){
								// Mode 2 steps the seb 5 animation at half speed from frame_ 10
								// until its last frame. From frame_ 10 on, the continue below
								// skips the chip sprite and everything drawn after it.
								if(frame_ >= 10){
									operateFrame = (frame_ - 10) / 2;
									if(operateFrame < apdat_.resCom_.seb[5].GetMaxFrame()){
										int opex = dstx;
										int opey = dsty;
										int[] opeg = apdat_.GetBRectSeb(apdat_.resCom_.seb[5], opex, opey, operateFrame);
										int zlistBits = GetZListBitsFront(frontClips, opeg);
										if(zlistBits != 0){
											InsertGameObject(zlistBits, 4, -1, mc.GetDepth() + 2, 5, operateFrame, opex, opey);
										}
									}
								}
								frame = 0;
								if(frame_ >= 10){
									continue;
								}
							}
						}

						InsertGameObjectMapChip(drawX, drawY, depth, flag, mc, chipModelId, frame, frontClips, alpha);
						//領地可視化が有効な場合は、領地の線を引く
						if(apdat_.save_.ints[2] == 1 && slopeId != -1 && td.CheckVisible()){
							frame = -1;
							if(slopeId == 5 || slopeId == 11){
								data.TerritoryData tda = map.GetTerritory(mc.xi_, mc.yi_ - 1);
								data.TerritoryData tdb = map.GetTerritory(mc.xi_ - 1, mc.yi_);
								if(tda != null && !tda.CheckVisible() && tdb != null && !tdb.CheckVisible()){
									frame = 0;
								}
							}else if(slopeId == 7 || slopeId == 8){
								data.TerritoryData tda = map.GetTerritory(mc.xi_, mc.yi_ - 1);
								data.TerritoryData tdb = map.GetTerritory(mc.xi_ + 1, mc.yi_);
								if(tda != null && !tda.CheckVisible() && tdb != null && !tdb.CheckVisible()){
									frame = 1;
								}
							}else if(slopeId == 10 || slopeId == 4){
								data.TerritoryData tda = map.GetTerritory(mc.xi_ + 1, mc.yi_);
								data.TerritoryData tdb = map.GetTerritory(mc.xi_, mc.yi_ + 1);
								if(tda != null && !tda.CheckVisible() && tdb != null && !tdb.CheckVisible()){
									frame = 2;
								}
							}else if(slopeId == 6 || slopeId == 9){
								data.TerritoryData tda = map.GetTerritory(mc.xi_ - 1, mc.yi_);
								data.TerritoryData tdb = map.GetTerritory(mc.xi_, mc.yi_ + 1);
								if(tda != null && !tda.CheckVisible() && tdb != null && !tdb.CheckVisible()){
									frame = 3;
								}
							}
							if(frame != -1){
								int tery = drawY;
								// These four slopes have the border 15 pixels higher.
								if(slopeId == 5 || slopeId == 7 || slopeId == 10 || slopeId == 6){
									tery -= 15;
								}
								Seb cma = cm.GetSeb();
								// Edges 0-3 use the last four frames of the chip's own seb, so a
								// seb with 20 frames and edge 2 uses frame 18.
								frame = cma.GetMaxFrame() - 4 + frame;
								int[] r = apdat_.GetBRectSeb(cma, drawX, tery, frame);
								int zlistBits = GetZListBitsFront(frontClips, r);
								if(zlistBits != 0){
									// The id packs model, row and column. Model 12 at row 3,
									// column 7 gives 120307.
									InsertGameObject(zlistBits, 5, chipModelId * 10000 + mc.yi_ * 100 + mc.xi_, mc.GetDepth() + 1, cm.seb_, frame, drawX, tery, 0, 96);
								}
							}
						}

						//建物
						game.Building building = mc.GetBuilding();
						int bubbleClipIndex = 0;
						int[] bubbleRect = null;
						int bubbleX = drawX;
						int bubbleY = drawY;
						frame = 0;
						if(building != null){
							this.InsertStockObject(mc, drawX, drawY, building.GetStockTotal(), frontClips, alpha);
						}
						// Production progress is a percentage: productTime_ 30 of a maximum of 120
						// gives metu 25. Chips flagged 131072 skip it.
						if(!mc.Check(131072) && building != null && building.GetProductItem() != -1 && building.productTime_ > 0 && building.human_ != null && building.human_.state_ == 2){
							//生産時間
							int[] fr = apdat_.resGame_.seb[32].GetSprite(0, 0);
							// The bar is centred 30 pixels into the chip, offset by half of the
							// sprite value fr[4].
							bubbleX = drawX + 30 - fr[4] / 2;
							bubbleY = drawY - 10;
							int metu = building.productTime_ * 100 / building.GetProductTimeMax();
							bubbleRect = apdat_.GetBRectSeb(apdat_.resGame_.seb[32], bubbleX, bubbleY, 0);
							bubbleClipIndex = GetZListBitsFront(frontClips, bubbleRect);
							if(bubbleClipIndex != 0){
								InsertGameObject(bubbleClipIndex, 6, -1, depth + 10000, 32, metu, bubbleX, bubbleY);
							}
							// For type 6 the item icon slides from the bar's left end + 3 to its
							// right end - 3 as metu goes from 0 to 100.
							if(building.model_.type_ == 6){
								//アイコン表示
								bubbleX = bririlin.unity.graph.Graph.Easing(bubbleX + 3, bubbleX + fr[4] - 3, 100, metu, 0);
								bubbleX -= 7;
								bubbleY = bubbleY + 5 - 8;
								data.ItemData item = apdat_.itemData_[building.GetProductItem()];
								bubbleRect = apdat_.GetBRectSeb(apdat_.resCom_.seb[20], bubbleX, bubbleY, item.icon_);
								bubbleClipIndex = GetZListBitsFront(frontClips, bubbleRect);
								if(bubbleClipIndex != 0){
									InsertGameObjectLayer(bubbleClipIndex, 4, -1, depth + 10100, 20, item.icon_, bubbleX, bubbleY, 1);
								}
							}
						}
						//井戸
						if(modelId == 111){
							if(building.human_ == null || !building.human_.Check(16)){
								frame = mc.GetFrame();
								if(frame == 0){
									bubbleX += 80;
									bubbleY = bubbleY;
								}else{
									bubbleX += -20;
									bubbleY = bubbleY;
								}
								bubbleRect = apdat_.GetBRectSeb(apdat_.resGame_.seb[5], bubbleX, bubbleY, frame);
								bubbleClipIndex = GetZListBitsFront(frontClips, bubbleRect);
								if(bubbleClipIndex != 0){
									// Depth is offset by drawY - bubbleY, so a bubble moved upward
									// sorts that much further ahead.
									InsertGameObject(bubbleClipIndex, 3, -1, mc.GetDepth(drawY - bubbleY), 5, frame, bubbleX, bubbleY);
								}
							}
						}
						//井戸 パワー
						if(modelId == 112){
							if(building.human_ == null || !building.human_.Check(32)){
								frame = mc.GetFrame();
								if(frame == 0){
									bubbleX += 80;
									bubbleY = bubbleY;
								}else{
									bubbleX += -20;
									bubbleY = bubbleY;
								}
								bubbleRect = apdat_.GetBRectSeb(apdat_.resGame_.seb[6], bubbleX, bubbleY, frame);
								bubbleClipIndex = GetZListBitsFront(frontClips, bubbleRect);
								if(bubbleClipIndex != 0){
									InsertGameObject(bubbleClipIndex, 3, -1, mc.GetDepth(drawY - bubbleY), 6, frame, bubbleX, bubbleY);
								}
							}
						}
						//乳酸菌の宇宙人
						if(modelType == 8){
							int yaku = building.param_[1];
							if(yaku > 0){
								bubbleY = AppData.Easing2(drawY, drawY - 10, 12, building.param_[2] + 3, 80);
								if(building.param_[2] < 12){
									building.param_[2] += 1;
								}
								this.InsertStockObject(mc, drawX, bubbleY, yaku, frontClips, alpha);
							}
						}
						//アリの宇宙人
						if(modelType == 9){
							// param_[2] counts up to 6 here, one step per call.
							int yaku = building.param_[1];
							if(yaku > 0){
								bubbleY = AppData.Easing2(drawY, drawY - 3, 6, building.param_[2] + 2, 80);
								bubbleX = drawX;
								bubbleX = bririlin.unity.graph.Graph.Easing(bubbleX, bubbleX - 10, 6, building.param_[2], 80);
								bubbleY = bririlin.unity.graph.Graph.Easing(bubbleY, bubbleY + 5, 6, building.param_[2], 80);
								if(building.param_[2] < 6){
									building.param_[2] += 1;
								}
							}
						}
						if(chipModelId == 127){
							int opTime = 15;
							bubbleX += 40;
							bubbleY += 18;
							// The cycle repeats every 98 steps of param_[0]. Steps 0-2 show frame
							// 2, 3-6 frame 3 and 7-10 frame 4. After that frames 0 and 1 swap
							// every 4 steps, so mg 19 gives (9 / 4) % 2 = 0. The sprite is drawn
							// 15 pixels higher.
							int mg = building.param_[0] % 98;
							if(mg <= 2){
								frame = 2;
							}else if(mg <= 6){
								frame = 3;
							}else if(mg <= 10){
								frame = 4;
							}else{
								mg -= 10;
								frame = (mg / 4) % 2;
							}
							bubbleRect = apdat_.GetBRectSeb(apdat_.resGame_.seb[38], bubbleX, bubbleY - opTime, frame);
							bubbleClipIndex = GetZListBitsFront(frontClips, bubbleRect);
							if(bubbleClipIndex != 0){
								InsertGameObject(bubbleClipIndex, 3, -1, mc.GetDepth(bubbleY - drawY), 38, frame, bubbleX, bubbleY - opTime);
							}

						}
						if(chipModelId == 128){
							bubbleX += 50;
							bubbleY += 15;
							// param_[2] 0 is idle at frame 0, 1 plays the timeline below and any
							// other value keeps frame 0.
							if(building.param_[2] == 0){
								frame = 0;
							}else if(building.param_[2] == 1){
								// param_[0] is a timeline. Steps 0-19 show item param_[1] resting
								// 8 pixels up.
								int mg = building.param_[0];
								if(0 <= mg && mg < 20){
									int movx = bubbleX - 4;
									int movy = bubbleY;
									int movh = 8;
									bubbleRect = apdat_.GetBRectSeb(apdat_.resGame_.seb[41], movx, movy - movh, building.param_[1]);
									bubbleClipIndex = GetZListBitsFront(frontClips, bubbleRect);
									if(bubbleClipIndex != 0){
										InsertGameObject(bubbleClipIndex, 3, -1, mc.GetDepth(bubbleY - drawY) + 1, 41, building.param_[1], movx, movy - movh);
									}
								}
								// Steps 20-34 arc the item up and across to the chip centre, using
								// frame 1 and then frame 2 from step 30.
								mg -= 20;
								if(0 <= mg && mg < 15){
									frame = 1;
									if(mg >= 10){
										frame = 2;
									}
									int movx = bubbleX - 5;
									int movy = bubbleY;
									int movh = 24;
									if(mg < 6){
										movh = bririlin.unity.graph.Graph.Easing(movh, movh + 12, 6, mg, 80);
									}else{
										movh = bririlin.unity.graph.Graph.Easing(movh + 12, movh - 12, 9, mg - 6, -80);
									}
									movx = bririlin.unity.graph.Graph.Easing(movx, drawX + 30 + 1, 12, mg, 0);
									bubbleRect = apdat_.GetBRectSeb(apdat_.resGame_.seb[41], movx, movy - movh, building.param_[1]);
									bubbleClipIndex = GetZListBitsFront(frontClips, bubbleRect);
									if(bubbleClipIndex != 0){
										InsertGameObject(bubbleClipIndex, 3, -1, mc.GetDepth(bubbleY - drawY) + 1, 41, building.param_[1], movx, movy - movh);
									}
								}
								mg -= 15;
								if(0 <= mg && mg < 4){
									frame = 2;
								}
								// From step 39 a sparkle plays at half speed while within seb 40's
								// frames. Frame 3 starts at step 64, and for item 1 seb 39 rises
								// between steps 64 and 74.
								mg -= 4;
								if(0 <= mg){
									frame = 2;
									if(mg / 2 < apdat_.resGame_.seb[40].GetMaxFrame()){
										int kirax = drawX + 30;
										int kiray = drawY + 15;
										int kirah = 20;
										bubbleRect = apdat_.GetBRectSeb(apdat_.resGame_.seb[40], kirax, kiray - kirah, mg / 2);
										bubbleClipIndex = GetZListBitsFront(frontClips, bubbleRect);
										if(bubbleClipIndex != 0){
											InsertGameObject(bubbleClipIndex, 3, -1, mc.GetDepth(bubbleY - drawY + 2), 40, mg / 2, kirax, kiray - kirah);
										}
									}
									if(25 <= mg){
										frame = 3;
									}
									if(25 <= mg && mg <= 35 && building.param_[1] == 1){
										mg -= 25;
										int movx = bubbleX;
										int movy = bubbleY - bririlin.unity.graph.Graph.Easing(20, 24, 3, mg, 80);
										bubbleRect = apdat_.GetBRectSeb(apdat_.resGame_.seb[39], movx, movy, 0);
										bubbleClipIndex = GetZListBitsFront(frontClips, bubbleRect);
										if(bubbleClipIndex != 0){
											InsertGameObject(bubbleClipIndex, 3, -1, mc.GetDepth(bubbleY - drawY) + 1, 39, 0, movx, movy);
										}
									}
								}
							}
							bubbleRect = apdat_.GetBRectSeb(apdat_.resGame_.seb[42], bubbleX, bubbleY, frame);
							bubbleClipIndex = GetZListBitsFront(frontClips, bubbleRect);
							if(bubbleClipIndex != 0){
								InsertGameObject(bubbleClipIndex, 3, -1, mc.GetDepth(bubbleY - drawY), 42, frame, bubbleX, bubbleY);
							}
						}
					}
				}
			}
			//高さや傾きの飾りを付ける
			game.MapChip[][] cms = map.mapchips_;
			// Chips whose right or lower neighbour is empty, or lies past the view edge, get side
			// walls stacked every 15 pixels from their altitude down to 0. Altitude 2 gives pieces
			// at drawY - 30, - 15 and 0.
			for(int mcy = map.mcViewTop_; mcy <= map.mcViewBottom_; mcy++){
				for(int mcx = map.mcViewLeft_; mcx <= map.mcViewRight_; mcx++){
					game.MapChip mc = cms[mcy][mcx];
					if(mc.IsEmptyChip()){
						continue;
					}
					int mcxr = mcx + 1;
					int mcyd = mcy + 1;
					int slopeId = cms[mcy][mcx].GetSlopeIndex();
					bool endEmptyBottom = mcyd == map.mcViewBottom_ + 1 || cms[mcyd][mcx].IsEmptyChip();
					bool endEmptyRight = mcxr == map.mcViewRight_ + 1 || cms[mcy][mcxr].IsEmptyChip();
					if(endEmptyRight || endEmptyBottom){
						int drawX = mc.drawX_;
						int drawY = mc.drawY_ + 15;
						Seb s = apdat_.resGame_.seb[3];
						for(int i = mc.altitude_; 0 <= i; i--){
							x = drawX;
							y = drawY - i * 15;
							// The wall frame is 1 when only the right side is empty, 0 when only
							// the bottom is empty and 2 when both are.
							int depth = 1;
							int[] r;
							int zlistBits;
							if(endEmptyRight || endEmptyBottom){
								if(endEmptyBottom){
									if(endEmptyRight){
										depth = 2;
									}else{
										depth = 0;
									}
								}
								r = apdat_.GetBRectSeb(s, x, y, depth);
								zlistBits = GetZListBitsFront(frontClips, r);
								if(zlistBits != 0){
									// Higher pieces get a slightly larger depth so they sort in
									// front of the pieces below them.
									InsertGameObject(zlistBits, 3, -1, mc.GetDepth(0) + i, 3, depth, x, y);
								}
							}
							// On the top piece a sloped chip also gets a slope cap, frame slopeId
							// + 3, 15 pixels higher and 10 depth steps ahead. Layer -1 draws the
							// whole frame, 0 the right face and 1 the bottom face.
							if(i == mc.altitude_ && slopeId != -1){
								depth = slopeId + 3;
								int dra = -99;
								if(endEmptyRight && endEmptyBottom){
									dra = -1;
								}else if(endEmptyRight){
									dra = 0;
								}else if(endEmptyBottom){
									dra = 1;
								}
								if(dra != -99){
									bool sl = true;
									// A face is skipped when that sprite layer's entry [1] is -1.
									if (dra != -1 && apdat_.resGame_.seb[3].GetSprite(depth, dra)[1] == -1){
										sl = false;
									}
									if(sl){
										r = apdat_.GetBRectSeb(s, x, y - 15, depth);
										zlistBits = GetZListBitsFront(frontClips, r);
										if(zlistBits != 0){
											if(dra == -1){
												InsertGameObject(zlistBits, 3, -1, mc.GetDepth(0) + i + 10, 3, depth, x, y - 15);
											}else{
												InsertGameObjectLayer(zlistBits, 3, -1, mc.GetDepth(0) + i + 10, 3, depth, x, y - 15, dra);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Speech bubbles are drawn only outside scene mode. They go straight to list 0 with no
			// clip test.
			if(!sceneMode_){
				for(int i = 0; i < map.buildings_.Size(); i++){
					game.Building b = (game.Building)(map.buildings_.ElementAt(i));
					game.MapChip mc = b.mapchip_;
					if(b.drawFukidashiNo_ == -1 && b.fukidashiNo_ == -1){
						continue;
					}
					data.ChipModel cm = b.model_;
					int w = cm.GetWidthNum(b.frame_);
					int h = cm.GetHeightNum(b.frame_);
					// The bubble is centred on the footprint. With w 2 and h 3, x is anchor + 30 -
					// 15 + 30 = +45 and y is anchor + 15 - 7 - 15 = -7.
					int drawX = mc.GetDrawX() + 30 - (w - 1) * 30 / 2 + (h - 1) * 30 / 2;
					int drawY = mc.GetDrawY() + 15 - (w - 1) * 15 / 2 - (h - 1) * 15 / 2;
					int depth = drawY * 100 + 20000;
					int fuky = -30 - b.GetHeight();
					// Models flagged 2 and caskets use a fixed -15 offset instead of one based on
					// height.
					if(cm.Check(2) || b.model_.type_ == data.ChipModel.TYPE_CASKET){
						fuky = -15;
					}
					x = drawX;
					y = drawY + fuky;
					// A one-shot bubble counts its time up and clears itself at
					// drawFukidashiTimeMax_. The standing bubble shows only when state_ is 0 and
					// its time is not advanced here.
					if(b.drawFukidashiNo_ != -1){
						apdat_.InsertGameObject(0, 0, -1, depth, 14, b.drawFukidashiNo_, x, y, 0, b.drawFukidashiTime_);
						if((b.drawFukidashiTime_ += 1) >= b.drawFukidashiTimeMax_){
							b.drawFukidashiNo_ = -1;
						}
					}else if(b.fukidashiNo_ != -1 && state_ == 0){
						apdat_.InsertGameObject(0, 0, -1, depth, 14, b.fukidashiNo_, x, y, 0, b.fukidashiTime_);
					}
				}
			}
		}
		/// <summary>
		/// Uses full alpha 255.
		/// </summary>
		public void InsertGameObjectMapChip(int x , int y , int depth , int flag , game.MapChip mc ,int modelId ,int frame ,int[] frontClips){
			this.InsertGameObjectMapChip(x, y, depth, flag, mc, modelId, frame, frontClips, 255);
		}
		/// <summary>
		/// Sets offscreen to true.
		/// </summary>
		public void InsertGameObjectMapChip(int x , int y , int depth , int flag , game.MapChip mc ,int modelId ,int frame ,int[] frontClips, int alpha){
			this.InsertGameObjectMapChip(x, y, depth, flag, mc, modelId, frame, frontClips, alpha, true);
		}
		/// <summary>
		/// Inserts one entry per depth layer of the chip's frame, then the territory sash parts for
		/// models flagged 16. Model -1 draws nothing, and model 51 appears only with territory view
		/// on, 200 depth steps further in.
		/// </summary>
		public void InsertGameObjectMapChip(int x , int y , int depth , int flag , game.MapChip mc ,int modelId ,int frame ,int[] frontClips, int alpha, bool offscreen){
			if (modelId == -1) {
				return;
			}
			if(modelId == 51 && apdat_.save_.ints[2] == 0){
				return;
			}
			if(modelId == 51){
				depth += 200;
			}
			data.ChipModel cm = apdat_.chipModels_[modelId];
			int zlistBits = 0;
			bool alwaysFront = cm.Check(2);
			Seb s = cm.GetSeb();
			int[] r = apdat_.GetBRectSeb(s, x, y, frame);
			// Bits are computed once for the whole frame. With a null frontClips every branch
			// below forces bit 1 for all layers, whereas GetZListBitsFront alone would give 0.
			zlistBits = this.GetZListBitsFront(frontClips, r);
			for(int i = 0; i < cm.depthLayers_[frame].Length; i++){
				// Each depth layer holds a layer index in [0] and a depth offset in [1].
				int depth_ = cm.depthLayers_[frame][i][1];
				int alpha_ = alpha;
				if(alwaysFront){
					if(frontClips == null){
						zlistBits = 1;
					}
				}else if(depth_ <= -99900){
					if(frontClips == null){
						zlistBits = 1;
					}
					// Offsets at or below -99900 are shifted by a net +91500, so -99950 becomes
					// -8450 before the chip depth is added.
					depth_ += 100000 + 1500;
					depth_ -= 10000;
				}else{
					if(frontClips == null){
						zlistBits = 1;
					}
				}
				if(zlistBits == 0){
					continue;
				}
				depth_ += depth;
				this.InsertGameObjectLayer(zlistBits, 2, cm.id_ * 10000 + mc.yi_ * 100 + mc.xi_, depth_, cm.seb_, frame, x, y, flag, cm.depthLayers_[frame][i][0], alpha_);
			}
			//領地の上に付く襷の部分
			if(cm.Check(16) && apdat_.save_.ints[2] == 1){
				data.TerritoryData td = mc.GetTerritoryData();
				int slopeId = mc.GetSlopeIndex();
				if(slopeId != -1){
					int layer = (apdat_.save_.ints[23] / 6 % 2) * 2 + slopeId;
					s = apdat_.resGame_.seb[33];
					r = apdat_.GetBRectSeb(s, x, y, layer);
					// A visible territory draws the sash at full alpha; otherwise the passed alpha
					// applies.
					if(td.CheckVisible()){
						zlistBits = this.GetZListBitsFront(frontClips, r);
						if(0 != zlistBits){
							this.InsertGameObject(zlistBits, 3, -1, depth + 500, 33, layer, x, y);
						}
					}else{
						zlistBits = this.GetZListBitsFront(frontClips, r);
						if(0 != zlistBits){
							this.InsertGameObject(zlistBits, 3, -1, depth + 500, 33, layer, x, y, 0, alpha);
						}
					}
					layer = -1;
					// Only slopes 0 and 1 get the extra piece 10000 depth steps behind the chip.
					if(slopeId == 0){
						layer = 1;
					}
					if(slopeId == 1){
						layer = 2;
					}
					if(layer != -1){
						s = apdat_.resGame_.seb[22];
						r = apdat_.GetBRectSeb(s, x, y, layer);
						zlistBits = this.GetZListBitsFront(frontClips, r);
						if(zlistBits != 0){
							this.InsertGameObject(zlistBits, 3, -1, depth - 10000, 26, layer, x, y, 0, alpha);
						}
					}
				}else if(td.CheckVisible()){
					s = apdat_.resGame_.seb[31];
					r = apdat_.GetBRectSeb(s, x, y, frame);
					zlistBits = this.GetZListBitsFront(frontClips, r);
					if(zlistBits != 0){
						this.InsertGameObject(zlistBits, 7, -1, depth, 31, frame, x, y);
					}
					if(slopeId == -1){
						s = apdat_.resGame_.seb[22];
						r = apdat_.GetBRectSeb(s, x, y, 0);
						zlistBits = this.GetZListBitsFront(frontClips, r);
						if(zlistBits != 0){
							this.InsertGameObject(zlistBits, 3, -1, depth - 10000, 26, 0, x, y);
						}
					}
				}else {
					s = apdat_.resGame_.seb[26];
					r = apdat_.GetBRectSeb(s, x, y, 0);
					zlistBits = this.GetZListBitsFront(frontClips, r);
					if(zlistBits != 0){
						this.InsertGameObject(zlistBits, 3, -1, depth - 10000, 26, 0, x, y, 0, alpha);
					}
				}
			}
			// With territory view off the sash is always drawn behind the chip. The extra pieces
			// use the fixed depth -10000, not one relative to the chip.
			if(cm.Check(16) && apdat_.save_.ints[2] == 0){
				data.TerritoryData td = mc.GetTerritoryData();
				int slopeId = mc.GetSlopeIndex();
				if(slopeId != -1){
					int layer = (apdat_.save_.ints[23] / 6 % 2) * 2 + slopeId;
					s = apdat_.resGame_.seb[33];
					r = apdat_.GetBRectSeb(s, x, y, layer);
					zlistBits = this.GetZListBitsFront(frontClips, r);
					if(zlistBits != 0){
						this.InsertGameObject(zlistBits, 3, -1, depth - 10000, 33, layer, x, y);
					}
					layer = -1;
					if(slopeId == 0){
						layer = 1;
					}
					if(slopeId == 1){
						layer = 2;
					}
					if(layer != -1){
						s = apdat_.resGame_.seb[26];
						r = apdat_.GetBRectSeb(s, x, y, layer);
						zlistBits = this.GetZListBitsFront(frontClips, r);
						if(zlistBits != 0){
							this.InsertGameObject(zlistBits, 3, -1, -10000, 26, layer, x, y);
						}
					}
				}else {
					s = apdat_.resGame_.seb[26];
					r = apdat_.GetBRectSeb(s, x, y, 0);
					zlistBits = this.GetZListBitsFront(frontClips, r);
					if(zlistBits != 0){
						this.InsertGameObject(zlistBits, 3, -1, -10000, 26, 0, x, y, 0, alpha);
					}
				}
			}
		}
		/// <summary>
		/// Returns 1 when the sprite rect (x, y, w, h) touches or overlaps the clip rect, and 0
		/// otherwise or when frontClips is null. Touching edges count: clip (0,0,100,100) and rect
		/// (100,50,10,10) give 1. Because only bit 0 can be set, entries passed through this test
		/// reach list 0 only.
		/// </summary>
		public int GetZListBitsFront(int[] frontClips, int[] rect){
			if(frontClips == null){
				return 0;
			}
			int bits = 0;
			if(frontClips[0] <= rect[0] + rect[2] && frontClips[1] <= rect[1] + rect[3] && frontClips[0] + frontClips[2] >= rect[0] && frontClips[1] + frontClips[3] >= rect[1]){
				bits = 1;
			}
			return bits;
		}
		/// <summary>
		/// Uses flag 0 and alpha 255.
		/// </summary>
		public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int layer){
			this.InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, 0, layer, 255);
		}
		/// <summary>
		/// Uses alpha 255.
		/// </summary>
		public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer){
			this.InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, flag, layer, 255);
		}
		/// <summary>
		/// Each set bit 0-3 sends the entry to the list with that index, so bits 5 fill lists 0 and
		/// 2.
		/// </summary>
		public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int alpha){
			if(zlistBits == 0){
				return;
			}
			for (int i = 0; i < 4; i++) {
				if(BitUtil.Check(zlistBits, 1 << i)){
					apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, layer, alpha);
				}
			}
		}
		/// <summary>
		/// Uses flag 0 and alpha 255.
		/// </summary>
		public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y){
			InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, 0, 255);
		}
		/// <summary>
		/// Uses alpha 255.
		/// </summary>
		public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag){
			InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, flag, 255);
		}
	}
}
