/*
 * Advances the game screen by one tick. It recomputes the view sizes and clears the script
 * arguments, then stops early while a dialog is open or, on a nonzero frameCount, while another
 * form is on top. Next it bumps the tick counters and dispatches on state_: transitional states
 * (cursor catch, territory capture or opening, joining, casket, world-map lord opening) play
 * frame_-timed sequences, and most of them finish through ChangeState. States 0 and 7 run the main
 * simulation in a fixed order: scripts, popups, delayed and check scripts, one-shot events,
 * fireworks, time, humans, then buildings. Much of this is shared state in apdat_, including
 * save_.ints slots used as counters; the tick ends by reading keys and refreshing flagged
 * buildings.
 */
using System;

using java.lang;
using java.util;

using bririlin.common;
using bririlin.common.cfg;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.util;

using data;
using main;
using game;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Returns true or false from the early exits; otherwise it returns the result of Key(), or
		/// true when Key() is not called because frameCount is nonzero or the state is STATE_JOIN.
		/// </summary>
		private bool _update(int frameCount, bool skip)
		{
			// ゲーム画面のサイズ
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			// The world view height subtracts an extra 94 px; for example, a game height of 600
			// and WORLDVIEW_Y of 40 give WORLDVIEW_H = 466.
			VIEW_H = view_.GetGameHeight() - VIEW_Y;
			AppData.WORLDVIEW_W = view_.GetGameWidth() - AppData.WORLDVIEW_X;
			AppData.WORLDVIEW_H = view_.GetGameHeight() - AppData.WORLDVIEW_Y - 94;
			
			// エラー行數
			errLine_ = 1;
			
			// スクリプトに渡す引數
			apdat_.scriptArgCharacter_   = -1;
			// These are reset before any script can run this tick, so scripts started below never
			// see a value left over from an earlier tick.
			apdat_.scriptArgMapChip_     = null;
			apdat_.scriptArgVisitMoney_  = -1;
			apdat_.scriptArgVisitSatisfaction_ = -1;
			
			// errLine_ is overwritten with a marker at each stage, and the markers are not in
			// numeric order (5, 10, 13, 134, 22…), so search for the literal value rather than
			// assume a sequence.
			errLine_ = 2;
			// While dialog_ is set, the whole tick is skipped, including the frame_ advance, and
			// true is returned.
			if(dialog_ != null) return true;
			
			//
			// ★別の画面が前面にある場合は、マップを動かさない
			//
			if(frameCount > 0 && formMan_.GetTopForm() != this) return false;
			// Reached when frameCount is 0 or this form is topmost; with frameCount 0 the top-form
			// test above is skipped, so the first pass of a tick runs even under another form.
			errLine_ = 5;
			
			// 現在の時刻
			int hour = apdat_.save_.ints[8] / 3600;
			
			// frame
			frame_ = (frame_ + 1) % System.Int32.MaxValue;
			// frame_ is the per-state timer that the handlers below compare with values such as 4,
			// 10, 20 or 40 and sometimes reset to 0; both counters wrap to 0 when they reach
			// Int32.MaxValue.
			apdat_.save_.ints[23] = (apdat_.save_.ints[23] + 1) % System.Int32.MaxValue;
			
			// focusが退去中は、解除
			if(focus_ != null){
				Human focus = focus_;
				// The focus is dropped when the human is in state 4 or 1 or is no longer in
				// allHumans_, so later code never follows a removed human.
				if(focus.state_ == 4 || focus.state_ == 1 || apdat_.allHumans_.IndexOf(focus) == -1){
					focus_ = null;
				}
			}
			
			// カーソルを移動後、ゲーム画面に戻す
			if(state_ == 5 || isBuildTrack_){
				// The target is the point above a caught human (its y minus 10, h_ and its height)
				// or, with no human caught, 30/15 px from catchMapChip_'s draw position, so
				// catchMapChip_ must be set in that case.
				int cx;
				int cy;
				if(catchHuman_ != null){
					cx = (int)catchHuman_.x_;
					cy = (int)catchHuman_.y_ - 10 - catchHuman_.h_ - catchHuman_.GetHeight();
				} else{
					cx = catchMapChip_.GetDrawX() + 30;
					cy = catchMapChip_.GetDrawY() + 15;
				}
				// Graph.Easing gets the starting cursor, the target, a length of 5 and the step
				// catchFrame_, so the cursor is repositioned on each tick of the catch.
				cx = Graph.Easing(catchStartCursorX_, cx, 5, catchFrame_, 0);
				cy = Graph.Easing(catchStartCursorY_, cy, 5, catchFrame_, 0);
				SetCursor(cx, cy);
				cursorHideWait_ = 40;
				// After the increment, the sixth tick (catchFrame_ 6) ends the catch: state 5 goes
				// back to 0, and track building simply stops.
				if(++catchFrame_ >= 6){
					if(state_ == 5){
						ChangeState(0);
					} else{
						isBuildTrack_ = false;
					}
				}
			}
			// During track building, everything below is skipped for the tick, including effects,
			// key input and the building refresh.
			if(isBuildTrack_) return true;
			
			// 陣地が陥落した
			if(state_ == STATE_CAPTURE){
				data.TerritoryData terrDat = captureTerritory_;
				
				// カーソルを移動する
				game.MapChip mapc = apdat_.map_.mapchips_[terrDat.center_[1]][terrDat.center_[0]];
				// Pre-increment means the cursor moves only while catchFrame_ is 1 to 5; after
				// that it stays put until frame_ reaches 30.
				if(++catchFrame_ < 6){
					// カーソルを移動する距离を決める
					int cx = mapc.GetDrawX() + 30;
					int cy = mapc.GetDrawY() + 15;
					// For the territory with id_ 2, the cursor target sits 60 px further right
					// than its centre chip.
					if(terrDat.id_ == 2) cx += 60;
					cx = Graph.Easing(catchStartCursorX_, cx, 5, catchFrame_, 0);
					cy = Graph.Easing(catchStartCursorY_, cy, 5, catchFrame_, 0);
					SetCursor(cx, cy);
					cursorHideWait_ = 40;
	
				}
				
				// From frame_ 30 the territory is marked captured, event 133 gets its name, and
				// the state returns to 0.
				if(frame_ >= 30){
					terrDat.capture_ = true;
					apdat_.ExecEvent(133, terrDat.name_, null);
					ChangeState(0);
				}
			}
			
			// 陣地が1つ開通した
			if(state_ == STATE_TERRITORY_ENABLE){
				// カーソルを移動する
				if(++catchFrame_ < 6){
					// カーソルを移動する距离を決める
					game.MapChip mapc = apdat_.map_.mapchips_[apdat_.map_.mcViewTop_+2][apdat_.map_.mcViewLeft_-3];
					// The target chip is two rows below the view top and three columns left of the
					// view's left edge.
					int cx = mapc.GetDrawX() + 30;
					int cy = mapc.GetDrawY() + 15;
					cx = Graph.Easing(catchStartCursorX_, cx, 5, catchFrame_, 0);
					cy = Graph.Easing(catchStartCursorY_, cy, 5, catchFrame_, 0);
					SetCursor(cx, cy);
					cursorHideWait_ = 40;
				}
				
				// Bit 128 of save_.ints[11] is set before UpdateFindTerritory runs, and the
				// offscreen is rebuilt in the same tick; event 168 and the return to state 0
				// follow at frame_ 40.
				if(frame_ == 20){
					apdat_.save_.ints[11] |= 128;
					apdat_.map_.UpdateFindTerritory();
					ResetOffscreen();
				}
				if(frame_ >= 40){
					apdat_.ExecEvent(168, null, null);
					ChangeState(0);
				}
			}
			
			// 全員の移動が終わるまで待つ
			if(state_ == STATE_JOIN){
				// Each human in humans_[0] that still has script 23 gets one extra Update(-1) and
				// keeps the state open. The state returns to 0 on the first pass that finds none,
				// which is the first pass if the list is empty.
				bool allOK = true;
				for(int i = 0; i < apdat_.humans_[0].elementCount; i++){
					Human man = (Human)apdat_.humans_[0].elementData[i];
					int op = man.SearchScript(23);
					if(op != -1){
						man.Update(-1);
						allOK = false;
					}
				}
				
				if(allOK){
					ChangeState(0);
				}
			}
			
			// 棺桶
			if(state_ == STATE_CASKET){
				// Three phases share frame_: mode 0 lasts until frame_ 10, mode 1 until 25 and
				// mode 2 until 20. Modes 0 and 1 reset frame_ to 0 when they hand over.
				if(casketMode_ == 0){
					if(frame_ == 10){
						casketMode_ = 1;
						frame_ = 0;
					}
				}
				else if(casketMode_ == 1){
					if(frame_ == 18){
						frame_ = 17;
					}
					if(frame_ >= 25){
						casketMode_ = 2;
						frame_ = 0;
					}
				}
				else if(casketMode_ == 2){
					if(frame_ >= 20){
						// The casket is destroyed before the state change, and the
						// around-buildings cache is cleared afterwards.
						apdat_.map_.Destruct(casket_);
						ChangeState(0);
						apdat_.map_.ClearAroundBuildingsCache();
					}
				}
			}
			
			// 光のエフェクトを更新
			apdat_.UpdateEffect();
			
			// 3D的なエフェクトの更新
			apdat_.UpdateEffect3D();
			
			// 
			// 陣地を開放した
			// 
			if(state_ == 6){
				// 画像を作つて見えるようにする
				if(frame_ == 4){
					// At frame_ 4, one territory effect is added per chip of the opened territory,
					// using each chip's draw position and altitude height.
					for(int i = 0; i < territory_.mapchips_.Size(); i++){
						game.MapChip mapc = (game.MapChip)territory_.mapchips_.ElementAt(i);
						apdat_.AddEffectTerritory(mapc.drawX_, mapc.drawY_, mapc.GetAltitudeHeight());
					}
				}
				
				// 陣地内の建物を更新する
				if(frame_ == 10){
					for(int i = 0; i < territory_.mapchips_.Size(); i++){
						game.MapChip mapc = (game.MapChip)territory_.mapchips_.ElementAt(i);
						// The model is fetched before any Destruct call on this chip; the
						// state-change branch below uses it.
						data.ChipModel model = mapc.GetModel();
						
						// Chips with model id 51 are removed only when their ground model lacks
						// flag 16.
						if(mapc.GetModelId() == 51){
							if(!apdat_.chipModels_[mapc.groundModel_].Check(16)){
								apdat_.map_.Destruct(mapc);
							}
						}
						else if(mapc.Check(4096)){ // 建物だつた
							// 別のモデルに置き換える
							if(mapc.Check(262144)){
								// The cell is saved before Destruct so that Build can place model
								// 105 on the same cell.
								int xi = mapc.xi_;
								int yi = mapc.yi_;
								
								// 解體して、
								apdat_.map_.Destruct(mapc);
								
								apdat_.map_.Build(105, xi, yi, true);
								
							// それ以外は、テーブルに戻す
							}else{
								// Buildings not replaced are put back into both lookup tables:
								// modelTable_ by model id and modelTypeTable_ by model type.
								game.Building bld = mapc.GetBuilding();
								
								// 建物テーブルに復活
								((Vector)apdat_.map_.modelTable_[bld.model_.id_]).AddElement(bld);
								
								// モデルタイプテーブルに復活
								((Vector)apdat_.map_.modelTypeTable_[bld.model_.type_]).AddElement(bld);
								
								if(bld != null && bld.model_.type_ == ChipModel.TYPE_CASKET){
									// save_.ints[49] counts restored caskets. The first one sets
									// save_.ints[50] to 40, which the waiting-bubble countdown in
									// the state 0/7 block decrements.
									apdat_.save_.ints[49]++;
									if(apdat_.save_.ints[49] == 1){
										// 待機フキダシ
										apdat_.save_.ints[50] = 40;
									}
								}
								
								// The test is on the building's model, but ChangeState(1) and the
								// new_ reset act on the chip's model. Types 8 and 9 fire events
								// 148 and 149 once each, passing the model name and the name of
								// item data_[0], separated by a tab.
								if(bld != null && bld.model_.Check(2048) && bld.model_.state_ == 0){
									model.ChangeState(1);	// OPEN
									if(model.new_){
										model.new_ = false;
									}
									
									if(model.type_ == 8){
										if(!apdat_.CheckAlreadyEvent(148)){
											apdat_.ExecEvent(148, model.name_ + "\t" + apdat_.itemData_[model.data_[0]].name_);
										}
									}
									
									if(model.type_ == 9){
										if(!apdat_.CheckAlreadyEvent(149)){
											apdat_.ExecEvent(149, model.name_ + "\t" + apdat_.itemData_[model.data_[0]].name_);
										}
									}
									
								}
							}
						}
					}
					
					// 通行可能エリアを再計算
					apdat_.map_.UpdateNeighborRouteCost(territory_.rect_[0], territory_.rect_[1], territory_.rect_[2], territory_.rect_[3]);
				}
				// This runs at frame_ 10 after the building pass and the route-cost update above,
				// because the blocks execute in that order within the tick.
				if(frame_ == 10){
					apdat_.map_.UpdateFindTerritory();
				}
				
				// スクリプト実行
				if(frame_ >= 19){
					// From frame_ 19 the cache is cleared, the territory event and script run, the
					// state returns to 0, and entrances are recomputed last.
					apdat_.map_.ClearAroundBuildingsCache();
					
					// 陣地獲得のシステムイベント
					try{
						// An exception from event 110 is discarded so that the territory's own
						// script and the state change still happen.
						apdat_.ExecEvent(110, territory_.name_);
					}catch(System.Exception){
					}
					
					apdat_.ExecuteScript(territory_.execsScript_, true, null, null, 0);
					
					ChangeState(0);
					apdat_.map_.UpdateEntrance();
				}
			}
			
			// 陣地を選んだ
			if(state_ == 7){
				// State 7 counts worldFocusFrame_ here and also runs the full simulation below,
				// unlike the other transitional states.
				worldFocusFrame_++;
			}
			
			if(state_ == 0 || state_ == 7){
				
				// スクリプトを實行しているなら、マップを動かさない
				errLine_ = 10;
				// While script_ holds entries, only Script() runs and the tick returns true here,
				// so humans, buildings, time and keys wait.
				if(script_.elementCount > 0){
					Script();
					return true;
				}
				
				// バッファに溜まっていた分のスクリプトを使つて
				if(apdat_.popupMessages_.elementCount == 0 && apdat_.popupScriptBuffer_.elementCount > 0){
					// Only one buffered entry is taken per tick, and only when no popup message is
					// showing. An entry holds [int[] script, JInteger kind, string message]; the
					// script's second argument is true only when the message is empty, and a
					// non-empty message becomes a popup of that kind.
					object[] script = (object[])apdat_.popupScriptBuffer_.elementData[0];
					apdat_.popupScriptBuffer_.RemoveElementAt(0);
					string popMsgs = (string)script[2];
					apdat_.ExecuteScript((int[])script[0], StringEx.Length(popMsgs) == 0, null, null);
					if(StringEx.Length(popMsgs) > 0){
						int popKind = ((JInteger)script[1]).IntValue();
						apdat_.AddPopupMessage(popKind, (string)script[2]);
					}
				}
				
				// 待ちスクリプト
				for(int i = apdat_.delayEvents_.elementCount, j = 0; j < i; j++){
					// i holds the count and is decremented together with j on removal, so the
					// element that slides into slot j is not skipped.
					game.DelayEvent de = (game.DelayEvent)apdat_.delayEvents_.elementData[j];
					// 指定した時刻か、countが0になれば起動
					if(de.hour_ != -1){
						// The hour is save_.ints[8] / 3600, so 34200 gives 9. An event with hour_
						// 9 and wait_ 3 is released at hour 9 (hour_ becomes -1, wait_ 2) and
						// fires two ticks later, when wait_ reaches 0.
						if(hour == de.hour_){
							de.hour_ = -1;
						}else{
							continue;
						}
					}
					
					de.wait_--;
					if(de.wait_ <= 0){
						apdat_.delayEvents_.RemoveElementAt(j);
						j--;
						i--;
						// save_.ints[13] is loaded with the event's rideChara_ just before its
						// script runs; the world-animal branch does the same with talker_.
						apdat_.save_.ints[13] = de.rideChara_;
						apdat_.ExecuteScript(apdat_.GetDelayScript(de.delayId_), true, de.args_, de.argi_, de.line_);
					}
				}
				
				// ●毎回確認すること
				errLine_ = 13;
				// Group 1 is scanned from the start every tick. CheckTerm runs only when
				// CheckNotFind is true, and the scan stops as soon as a popup message or buffered
				// popup exists, so that popup is shown before more checks run.
				apdat_.checkScriptIndex_[1] = 0;
				BaseData[] bdz = apdat_.checkScriptData_[1];
				for(int i = 0; i < bdz.Length; i++){
					if(apdat_.popupMessages_.elementCount > 0 ||
					   apdat_.popupScriptBuffer_.elementCount > 0){
						break; // ポップアップを出す機會を逃さないため
					}
					if(bdz[i].CheckNotFind()){
					    bdz[i].CheckTerm();
					}
				}
				
				// ●確認用スクリプトの開始
				if(apdat_.checkScriptWait_ > 0){
					apdat_.checkScriptWait_--;
				}else{
					// Groups 2 and up keep their cursor in checkScriptIndex_ between ticks: an
					// element that fails is passed over for good, while the first element that
					// passes stops the scan without advancing and sets a pause of 40 +
					// AppData.Random(40) ticks.
					int[] CIndex = apdat_.checkScriptIndex_;
					bool found = false;
					
					for(int i = 2; i < apdat_.checkScriptData_.Length && !found; i++){
						BaseData[] bd = apdat_.checkScriptData_[i];
						while(CIndex[i] < bd.Length){
							BaseData b = bd[CIndex[i]];
							if(b.CheckNotFind() && b.CheckTerm()){
								apdat_.checkScriptWait_ = 40 + AppData.Random(40);
								found = true;
								break;
							}else{
								CIndex[i]++;
							}
						}
					}
				}
				
				// Only the pass with frameCount 0 ticks seb[10] and seb[11] and reads the debug
				// key.
				if(frameCount == 0){
					apdat_.resCom_.seb[10].Frame();
					
					apdat_.resCom_.seb[11].Frame();
					
					//
					// デバッグ時にボタンを押すとお金が貯まる
					//
					if(Config.DEBUG_MONEYUP){
						if(canvas_.CheckKeyRepeat(2048)){
							// With Config.DEBUG_MONEYUP, each key repeat on bit 2048 adds 100000
							// to save_.lngs[0].
							apdat_.save_.lngs[0] += 100000;
						}
					}
				}
				
				if(apdat_.CheckAlreadyEvent(139) == false){
					if(apdat_.Check(32) == true){
						apdat_.ExecEvent(139);
					}
				}
				// save_.ints[32] counts ticks in which any type-0 character is in state 1, and
				// event 145 fires once the count reaches 200. The counter is not reset between
				// stretches, so separate stretches add up.
				if(apdat_.eventNum_[145] == 0){
					bool isInBattle = false;
					for(int i = 0; i < apdat_.characters_.Length; i++){
						if(apdat_.characters_[i].type_ == 0 &&
						   apdat_.characters_[i].state_ == 1){
							isInBattle = true;
							break;
						}
					}
					if(isInBattle){
						if(++apdat_.save_.ints[32] >= 200){
							apdat_.ExecEvent(145);
						}
					}
				}
				

				if(apdat_.CheckAlreadyEvent(161) == false){
					
					// Event 161 gets the name of the first category-4 item with stock; at most one
					// item is reported per tick.
					for(int i = 0; i < apdat_.itemData_.Length; i++){
						if(apdat_.itemData_[i].category_ == 4 && apdat_.itemData_[i].stock_ > 0){
							apdat_.ExecEvent(161, apdat_.itemData_[i].name_);
							break;
						}
					}
				}
				
				// 打ち上げ花火のエフェクトを更新
				for(int i = apdat_.fireworks_.elementCount-1; i >= 0; i--){
					// Entries are Int32 arrays: [0] mode, [1] counter, [2] limit, [4]/[5] cell,
					// [6] height offset. The loop runs backwards so RemoveElementAt(i) does not
					// skip an entry.
					Int32[] fw = (Int32[])apdat_.fireworks_.elementData[i];
					
					// 打ち上げ
					if(fw[0] == 0){
						// A mode-0 rocket stays until its counter passes fw[2] plus twice
						// seb[43]'s frame count.
						if(++fw[1] >= fw[2] + apdat_.resGame_.seb[43].GetMaxFrame()*2){
							apdat_.fireworks_.RemoveElementAt(i);
						}
					}
					else if(fw[0] == 1){
						if(++fw[1] >= fw[2]){
							// A mode-1 firework pays 10 money with kind 2 when its counter reaches
							// fw[2], and shows the surplus effect 20 px above its height offset.
							int money = 10;
							apdat_.AddMoney(money, 2);
							int[] cxy = apdat_.map_.GetCellLocation(fw[4], fw[5]);
							apdat_.AddEffectSurplus(cxy[0], cxy[1], fw[4], fw[5]-fw[6]-20, money);
							// エフェクトを消す
							apdat_.fireworks_.RemoveElementAt(i);
						}
					}
				}
				// 待機フキダシ
				if(apdat_.save_.ints[50] > 0){
					// When save_.ints[50] counts down to 0, the first casket in the type table
					// shows bubble 8 for 40 and event 152 fires. If there is no casket, event
					// 152's count is reset to 0.
					apdat_.save_.ints[50]--;
					if(apdat_.save_.ints[50] <= 0){
						if(((Vector)apdat_.map_.modelTypeTable_[ChipModel.TYPE_CASKET]).Size() > 0){
							game.Building bld = ((game.Building)((Vector)apdat_.map_.modelTypeTable_[ChipModel.TYPE_CASKET]).ElementAt(0));
							bld.SetFukidashi(8, 40);
							apdat_.ExecEvent(152);
						}else{
						// なければイベントをリセットする
							apdat_.eventNum_[152] = 0;
						}
					}
				}
				
				// 領主の招待イベント
				if(apdat_.lordEvents_.elementCount > 0){
					// Queued lord events fire one per countdown, oldest first. When the wait is 0,
					// it is armed at 2000 ticks only if fewer than two lords are in state 1 with
					// Check(1); otherwise the queue holds.
					if(apdat_.lordEventWait_ > 0){
						if(--apdat_.lordEventWait_ <= 0){
							int no = ((JInteger)apdat_.lordEvents_.elementData[0]).IntValue();
							apdat_.lordEvents_.RemoveElementAt(0);
							apdat_.ExecEvent(no);
						}
					}else{
						int count = 0;
						for(int i = 0; i < apdat_.lordData_.Length; i++){
							data.LordData lord = apdat_.lordData_[i];
							if(lord.state_ == 1 && lord.Check(1)){
								count++;
							}
						}
						if(count < 2){
							apdat_.lordEventWait_ = 2000;
						}
					}
				}
				
				// 敵の領主を全滅させた
				if(apdat_.CheckAlreadyEvent(176) == false){
					// Type-1 lords other than lordGeneral_ must all be in state 2; if there are no
					// such lords, allKill stays true.
					bool allKill = true;
					for(int i = 0 ; i < apdat_.lordData_.Length; i++){
						if(apdat_.lordData_[i].type_ != 1) continue;
						if(apdat_.lordData_[i] == apdat_.lordGeneral_) continue; // 大將は除く
						if(apdat_.lordData_[i].state_ != 2){
							allKill = false;
							break;
						}
					}
					
					if(allKill){
						// save_.ints[56] is year*48 + month*4 + day, so year 2, month 3, day 1
						// gives 96 + 12 + 1 = 109.
						apdat_.save_.ints[56] = apdat_.save_.ints[5] * 12*4 + apdat_.save_.ints[6]*4 + apdat_.save_.ints[7];
						apdat_.ExecEvent(176, YEN(50000), new Int32[]{50000});
					}
				}
				
				// ゲームの時間を進める
				int time = 240;
				// 240 is the step passed to ProgressTime, and the same value is used by the
				// deadline checks and the practice-ground countdown below.
				ProgressTime(time,frameCount);
				
				errLine_ = 14;
				
				//
				// 体験版の期間制限
				//
				if(Config.TRIAL_VERSION){
					int year = apdat_.save_.ints[5];
					int month = apdat_.save_.ints[6];
					int day = apdat_.save_.ints[7];
					int sec = apdat_.save_.ints[8];
					// The limit is hit after year 1, after month 2 of year 1, or on year 1 month 2
					// day 3 when this tick's 240 seconds would reach 86400.
					if(year > 1 || (year == 1 && month > 2) || (year == 1 && month == 2 && day == 3 && sec + time >= 86400)){
						base.Push(SubForm.MakeTalkForm(0, "おつかれさまでした。\nここでLite版は終了となります", null));
						base.Push(SubForm.MakeTalkForm(0, "なお製品版では年数制限なく心ゆくまでゲームが遊べ、天下統一を目指せます。", null));
						base.Push(SubForm.MakeTalkForm(0, "このあと正式版のサイトにアクセスすることが出来ます。", null));
						dialog_ = SubForm.MakeTalkForm(0, "それではまた会いましょう。", null);
						dialog_.dialogId_ = DLGID_TESTLIMIT;
						// The three talk forms are pushed first, then dialog_ with
						// DLGID_TESTLIMIT; because dialog_ is now set, later ticks stop at the
						// dialog check.
						return base.Push(dialog_);
					}
				}
				
				//
				// 最終期限に達した
				//
				if(apdat_.save_.ints[14] == 0 && apdat_.save_.ints[5] == 15 && apdat_.save_.ints[6] == 2 && apdat_.save_.ints[7] == 3 && apdat_.save_.ints[8] + time >= 86400){
					// save_.ints[14] goes from 0 to 1 so this ending fires once. The system save
					// is written before event 101, which receives the save name and 16 joined by a
					// tab.
					apdat_.save_.ints[14] = 1;
					apdat_.sysSave_.ints[11] = 1;
					apdat_.SaveSystem();
					apdat_.ExecEvent(101, apdat_.save_.strs[0] + "\t" + 16, null);
					return base.Push(new SubForm(SubForm.TYPE_CLEARPOINT));
				}
				
				errLine_ = 15;
				
				//
				// 合戦演習場の準備
				//
				if(apdat_.save_.ints[53] > 0){
					// The value drops by 240 per tick and is clamped at 0; for example, 500
					// becomes 260, then 20, then 0, and the popup appears on that third tick.
					apdat_.save_.ints[53] = AppData.ClampMin(apdat_.save_.ints[53] - time, 0);
					if(apdat_.save_.ints[53] <= 0){
						apdat_.AddPopupMessage(0, "合戦演習場の準備が出来ました");
					}
				}
				
				// 別の窓が出た時は、動作をやめる
				if(Active() == false) return true;
				
				//
				// 旅人人が現れる場合がある
				//
				AppearTraveler();
				
				
				//
				// ●人物の移動
				//
				Human human = null;
				// Control runs for every human before any Update, both loops in reverse index
				// order. An exception ends that loop for the tick: the failing human is removed if
				// Check(2), or otherwise loses its house link, workshop, queue and script, while
				// humans at lower indexes miss that step this tick.
				Vector rm = null;
				int index = -1;
				try{
					for(index = apdat_.allHumans_.elementCount-1; index >= 0; index--){
						human = (Human)apdat_.allHumans_.elementData[index];
						human.Control(index);
					}
				}catch(System.Exception error){
					if(Config.PRINT){
						Log.Info(error);
						apdat_.AddErrorLog("human.control["+index+"]でｴﾗｰが発生");
						apdat_.AddErrorLog(
							string.Empty + human.characterIndex_+":"+
							human.GetCharacter().name_+":state="+
							human.state_+
							(human.GetFirstScript() != null ? ":scr="+human.GetFirstScript()[0] : string.Empty)
							);
					}
					// 堅牢にする
					if(human.Check(2)){
						apdat_.RemoveHuman(human);
					}else{
						if(human.house_ != null && human.house_.human_ == human){
							human.house_ = null;
						}
						human.SetWorkshop(null);
						human.ClearQueue();
						human.ClearScript();
						human.Check(0);
					}
				}
				errLine_ = 134;
				try{
					for(index = apdat_.allHumans_.elementCount-1; index >= 0; index--){
						human = (Human)apdat_.allHumans_.elementData[index];
						// A false result marks the human for removal after the loop, so allHumans_
						// is not changed while it is iterated; a true result records its position.
						bool result = human.Update(-1);
						if(result == false){
							if(rm == null){
								rm = new Vector();
							}
							rm.AddElement(human);
						}else{
							human.RecordPosition();
						}
					}
				}catch(System.Exception error){
					if(Config.PRINT){
						Log.Info(error);
						apdat_.AddErrorLog("human.update["+index+"]でｴﾗｰが発生");
						apdat_.AddErrorLog(
							string.Empty + human.characterIndex_+":"+
							human.GetCharacter().name_+":state="+
							human.state_+
							(human.GetFirstScript() != null ? ":scr="+human.GetFirstScript()[0] : string.Empty)
							);
					}
					// 堅牢にする
					if(human.Check(2)){
						apdat_.RemoveHuman(human);
					}else{
						if(human.house_ != null && human.house_.human_ == human){
							human.house_ = null;
						}
						human.SetWorkshop(null);
						human.ClearQueue();
						human.ClearScript();
						human.Check(0);
					}
				}
				errLine_ = 135;
				if(rm != null){
					for(int j = 0; j < rm.Size(); j++){
						try{
							// A failure on one removal is swallowed so that the remaining humans
							// are still removed.
							apdat_.RemoveHuman((Human)rm.ElementAt(j));
						}catch(System.Exception){}
					}
				}
				
				//
				// ●建物の更新
				//
				errLine_ = 22;
				bool roadUpdate = false;
				apdat_.map_.update_ = false; // 建物の壊滅の際は、リストに穴が開くので、一回りするまでupdate=falseとする
				for(int m = 0; m < apdat_.map_.updateBuildings_.Size(); m++){
					try{
						game.Building b = (game.Building)apdat_.map_.updateBuildings_.ElementAt(m);
						if(b.Update() == true){
							roadUpdate = true;
						}
					}catch(System.Exception){
						// A building whose Update throws is dropped from updateBuildings_, and m
						// is stepped back so the next building is not skipped.
						apdat_.map_.updateBuildings_.RemoveElementAt(m);
						m--;
					}
				}
				apdat_.map_.update_ = true;
				// If any building reported true, the cache clear and offscreen rebuild happen once
				// after the loop rather than once per building.
				if (roadUpdate)
				{
					apdat_.map_.ClearAroundBuildingsCache();
					ResetOffscreen();
				}
				
				apdat_.UpdatePopupMessage();
			}
			
			//
			// 演出
			//
			else if(state_ == 1){ // 建設時の演出
				// State 1 only counts buildEffectWait_ down to 0.
				if(buildEffectWait_ > 0){
					buildEffectWait_--;
				}
			}
			//
			// 領主の陣を開く
			//
			else if(state_ == 8){
				// Each worldOpenCasket_ row uses [1] as a phase and [2] as a counter within that
				// phase; counters advance for every row whose phase is not 0 or -1, so each phase
				// change resets [2] to 0.
				int curX = worldEndCursor_[0];
				int curY = worldEndCursor_[1];
				for(int i = 0; i < worldOpenCasket_.Length; i++){
					if(worldOpenCasket_[i][1] == 0 || worldOpenCasket_[i][1] == -1){
						continue;
					}
					worldOpenCasket_[i][2]++;
				}
				
				if(worldOpenMode_ == 0){
					if(frame_ >= 5 && frame_ <= 15){
						// frame_-5 gives Easing steps 0 to 10 of 10 across frames 5 to 15; at
						// frame_ 15 the world focus moves to openLord_.
						SetCursor(
							Graph.Easing(worldBeginCursor_[0], worldEndCursor_[0], 10, frame_-5, 0),
							Graph.Easing(worldBeginCursor_[1], worldEndCursor_[1], 10, frame_-5, 0)
							);
						if(frame_ == 15){
							worldFocusId_ = openLord_.id_;
						}
					}
					if(frame_ <= 25 && frame_ % 4 == 1){
						// frame_ % 4 == 1 up to 25 gives seven smoke puffs (frames 1, 5, … 25),
						// each with a random x offset of -5 to +4 around the cursor.
						apdat_.AddEffectWorldSmoke(curX-5+AppData.Random(10), curY, 5+AppData.Random(6));
					}
					if(frame_ == 40){
						apdat_.AddEffectWorldExplosion(curX, curY, 0);
					}
					// 爆発後に棺桶が出現
					if(frame_ == 41){
						for(int i = 0; i < worldOpenCasket_.Length; i++){
							worldOpenCasket_[i][1] = 1;
							worldOpenCasket_[i][2] = 0;
						}
					}
					// 棺桶がなければ結果へ
					if(frame_ == 50 && worldOpenCasket_.Length == 0){
						worldOpenMode_ = 1;
						frame_ = 0;
					}
					// 一体目の棺桶を開封する
					if(frame_ == 60 && worldOpenCasket_.Length > 0){
						worldOpenMode_ = 2;
						frame_ = 0;
					}
				// 結果
				}else if(worldOpenMode_ == 1){
					// Type-1 lords wait for the road update at frame_ 10 and hand out rewards at
					// frame_ 25, while types 4 and 5 act on the first tick in this mode. Reward
					// items not yet obtained and lordless characters in state 0 are queued as
					// popup scripts.
					int lid1;
					if(openLord_.type_ == 1){
						if(frame_ == 10){
							apdat_.WorldMapRoadUpdate();
							ResetOffscreenWorld();
						}
						if(frame_ == 25){
							int money = openLord_.GetRewardMoney();
							apdat_.ExecEvent(126, openLord_.fname_);
							apdat_.ExecEvent(153, YEN(money), new Int32[]{money});
							ChangeState(7);
							for(int i = 0; i < openLord_.winItems_.Length; i++){
								if(openLord_.CheckGetWinItem(i) == false){
									apdat_.AddPopupScriptBuffer(new Int32[]{9, openLord_.winItems_[i][0]}, -1, null);
								}
							}
							for(int i = 0; i < openLord_.lordlessChara_.Length; i++){
								lid1 = openLord_.lordlessChara_[i];
								data.Character c = apdat_.characters_[lid1];
								if(c.state_ == 0){
									apdat_.AddPopupScriptBuffer(new Int32[]{EventData.SCR_CHARACTER, c.id_}, -1, null);
								}
							}
							if(openLord_.customer_ != -1){
								lid1 = openLord_.customer_;
								data.Character c = apdat_.characters_[lid1];
								c.ChangeState(1);
								// The lord's customer character is set to state 1 with appearTime_
								// 200.
								c.appearTime_ = 200;
							}
							
							// 各領主の力を更新する
							for(int i = 0; i < apdat_.lordData_.Length; i++){
								data.LordData lord = apdat_.lordData_[i];
								lord.UpdatePower();
							}
							
							apdat_.UpdateLordSoldierRatio();
						}
					}
					if(openLord_.type_ == 4){
						ChangeState(7);
						for(int i = 0; i < openLord_.winItems_.Length; i++){
							if(openLord_.CheckGetWinItem(i) == false){
								apdat_.AddPopupScriptBuffer(new Int32[]{9, openLord_.winItems_[i][0]}, -1, null);
							}
						}
						for(int i = 0; i < openLord_.lordlessChara_.Length; i++){
							lid1 = openLord_.lordlessChara_[i];
							data.Character c = apdat_.characters_[lid1];
							if(c.state_ == 0){
								apdat_.AddPopupScriptBuffer(new Int32[]{EventData.SCR_CHARACTER, c.id_}, -1, null);
							}
						}
						if(openLord_.customer_ != -1){
							lid1 = openLord_.customer_;
							data.Character c = apdat_.characters_[lid1];
							c.ChangeState(1);
							c.appearTime_ = 200;
						}
					}
					if(openLord_.type_ == 5){
						bool noItem = true;
						// The loop ends after the first item with flag 256. That item counts as
						// owned if it has stock or is in equip slot 2 of any village character;
						// event 177 fires when it is not owned, 178 when it is.
						for(int i = 0; i < apdat_.itemData_.Length; i++){
							data.ItemData item = apdat_.itemData_[i];
							if(!item.Check(256)){
								continue;
							}
							if(item.stock_ > 0){
								noItem = false;
							}
							for(int j = 0; j < apdat_.characters_.Length; j++){
								if(apdat_.characters_[j].CheckVillage() && apdat_.characters_[j].equip_[2] == item.id_){
									noItem = false;
									break;
								}
							}
							break;
						}
						if(noItem){
							apdat_.ExecEvent(177);
						}else{
							apdat_.ExecEvent(178, YEN(50000), new Int32[]{50000});
						}
						ChangeState(7);
					}
				// 棺桶を開ける
				}else if(worldOpenMode_ == 2){
					if(frame_ == 5){
						// Mode 2 moves the current casket to phase 2 at frame_ 5 and hands over to
						// mode 3 at frame_ 15.
						worldOpenCasket_[worldOpenCasketIndex_][1] = 2;
						worldOpenCasket_[worldOpenCasketIndex_][2] = 0;
					}
					if(frame_ == 15){
						worldOpenMode_ = 3;
						frame_ = 0;
					}
				}
				// 棺桶が崩れる
				else if(worldOpenMode_ == 3){
					if(frame_ == 18){
						frame_ = 17;
					}
					if(frame_ == 21){
						// The casket enters phase 3 at frame_ 21. At frame_ 25 the index advances
						// and goes to the next casket, or, after the last one, every casket enters
						// phase 4.
						worldOpenCasket_[worldOpenCasketIndex_][1] = 3;
						worldOpenCasket_[worldOpenCasketIndex_][2] = 0;
					}
					if(frame_ == 25){
						worldOpenCasketIndex_++;
						frame_ = 0;
						// 次もある
						if(worldOpenCasketIndex_ < worldOpenCasket_.Length){
							worldOpenMode_ = 2;
						}
						// 最後だつた
						else{
							worldOpenMode_ = 4;
							for(int i = 0; i < worldOpenCasket_.Length; i++){
								worldOpenCasket_[i][1] = 4;
								worldOpenCasket_[i][2] = 0;
							}
						}
					}
				}
				// 陣がなごり惜しそうに消えていく
				else if(worldOpenMode_ == 4){
					// After 20 ticks of fading, mode 4 goes to results. Sound 17 plays on the tick
					// any phase-4 counter reaches 10, at most once per tick because of the break.
					if(frame_ >= 20){
						worldOpenMode_ = 1;
						frame_ = 0;
					}
					for(int i = 0; i < worldOpenCasket_.Length; i++){
						if(worldOpenCasket_[i][1] == 4 && worldOpenCasket_[i][2] == 10){
							apdat_.PlaySe(17);
							break;
						}
					}
				}
			}
			else if(state_ == 9){
				int curX = worldEndCursor_[0];
				int curY = worldEndCursor_[1];
				// Same cursor move as state 8, then a single explosion at frame_ 20; this branch
				// does not change the state.
				if(frame_ >= 5 && frame_ <= 15){
					SetCursor(
						Graph.Easing(worldBeginCursor_[0], worldEndCursor_[0], 10, frame_-5, 0),
						Graph.Easing(worldBeginCursor_[1], worldEndCursor_[1], 10, frame_-5, 0)
					);
				}
				if(frame_ == 20){
					apdat_.AddEffectWorldExplosion(curX, curY, 0);
				}
			}
			else if(state_ == STATE_WORLD_ANIMAL){
				int curX = worldEndCursor_[0];
				int curY = worldEndCursor_[1];
				if(frame_ >= 5 && frame_ <= 15){
					SetCursor(
						Graph.Easing(worldBeginCursor_[0], worldEndCursor_[0], 10, frame_-5, 0),
						Graph.Easing(worldBeginCursor_[1], worldEndCursor_[1], 10, frame_-5, 0)
					);
				}
				if(frame_ == 20){
					apdat_.AddEffectWorldExplosion(curX, curY, 0);
				}
				if(frame_ == 40){
					// The win script runs with talker_ in save_.ints[13]. It is then scanned for
					// command 9 (the character at the item's equipSpecial_[1]) and command 15 (a
					// character id); the last match wins.
					Int32[][] sc = openLord_.GetWinScript();
					apdat_.save_.ints[13] = openLord_.talker_;				
					apdat_.ExecuteScript(sc, true, null, null, 0);
					
					data.Character develop = null;
					for(int i = 0; i < sc.Length; i++){
						if(sc[i][0] == 9){ // アイテム取得
							develop = apdat_.characters_[apdat_.itemData_[sc[i][1]].equipSpecial_[1]];
						}else if(sc[i][0] == 15){
							develop = apdat_.characters_[sc[i][1]];
						}
					}
					// Only a type-3 character triggers event 186 (once) and pushes SubForm 47 with
					// that character's id.
					if(develop != null && develop.type_ == 3){
						if(apdat_.CheckAlreadyEvent(186) == false){
							apdat_.ExecEvent(186, develop.name_);
						}
						SubForm form = new SubForm(47);
						form.list1_ = new Int32[]{develop.id_};
						base.Push(form);
					}
					ChangeState(7);
				}
			}
			
			// キー操作
			bool flag = true;
			// Keys are read only on the pass with frameCount 0 and never during STATE_JOIN; all
			// states that get this far reach this point.
			if(frameCount == 0 && state_ != STATE_JOIN){
				flag = Key();
			}
			
			// 周囲への影響を更新
			try{
				// Buildings still flagged invalidAroundInfluence_ recompute their influence,
				// walking the list from the end. An exception stops the walk, but the list is
				// emptied below either way.
				for(int i = apdat_.map_.invalidBuildings_.Size() - 1; i >= 0; i--){
					game.Building b = (game.Building)apdat_.map_.invalidBuildings_.ElementAt(i);
					if(b.invalidAroundInfluence_){
						b.UpdateAroundInfluence(true);
					}
				}
			}catch(System.Exception e){
				if(Config.PRINT){
					Log.Info(e);
				}
			}
			if(apdat_.map_.invalidBuildings_.Size() > 0){
				apdat_.map_.invalidBuildings_.RemoveAllElements();
			}
			
			return flag;
			
		}
	}
}
