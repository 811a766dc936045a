/*
 * Runs one frame of the army battle and returns true unless a SubForm is pushed, in which case it
 * returns Push's result. It recomputes the view size and picks the BGM. It rebuilds warGrid_, a
 * bucket grid of living player and enemy fighters, and resets fighter speeds with the walk bonuses
 * from tactics skills. It then steps state_ through START, READY, MAIN and RESULT; inside MAIN,
 * warMode_ cycles FORMATION, SHOT, optional SKILL_POWERUP, ATTACK and DAMAGE for each soldier type
 * in WARACTION_ORDER over three turns, then END. Afterwards it updates fighters, resolves cavalry
 * charge crossings, and moves and collides flights against the grid built earlier in the same
 * call. It then moves fighters, removes the dead, animates pop_ and cycles the tactics display.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.math;
using bririlin.unity.util;
using main;
using battle;
using data;
using bririlin.unity.m3d4.util3d;
using java.lang;
using java.util;
using bririlin.unity.graph;

namespace form
{
/// <summary>アクションフォーム</summary>
public partial class ActionForm : MyFormBase {

	/// <summary>戦闘更新</summary>
	private bool WarUpdate() {
		// The view size is recomputed every frame, so the camera limits and visibility tests later
		// in this call always use the current game size.
		VIEW_W = view_.GetGameWidth() - VIEW_X;
		VIEW_H = view_.GetGameHeight() - VIEW_Y - BOTTOM_INFO_BAR;

		//戦騎の場合は戦闘BGMを変更する
		if (lord_.CheckCorpsBattle()) {
			apdat_.PlayBgm(9);
		}
		else {
			apdat_.PlayBgm(8);
		}

		// In a debug build (not PTW), key pulse 1 during STATE_MAIN deals 1000 damage to every
		// living enemy fighter. It also zeroes enemy-side (index 1) soldier hp and power. That
		// makes the enemy power sum zero, which the FORMATION, ATTACK and END checks treat as the
		// enemy army being gone.
		if (Config.DEBUG && !Config.PTW && state_ == STATE_MAIN
				&& canvas_.CheckKeyPulse(1)) {
			for (int i = allFighters_.elementCount - 1;i >= 0;i--) {
				Fighter f = (Fighter) allFighters_.elementData[i];
				if (f.type_ != Fighter.TYPE_ENEMY) continue;
				if (f.hp_ <= 0) continue;
				f.Damage(1000, false,true,null,null);
			}
			
			//兵消滅
			for ( int i = 0;i < soldierHp_[1].Length ; i++ ) {
				soldierHp_[1][i] = 0;
			}
			//戦闘力消滅
			for ( int i = 0;i < soldierPower_[1].Length ; i++ ) {
				soldierPower_[1][i] = 0;
			}
		}

		//グリッドのクリア
		for (int u = 0;u < warGrid_.Length;u++) {
			for (int v = 0;v < warGrid_[u].Length;v++) {
				if (warGrid_[u][v] != null) warGrid_[u][v].RemoveAllElementsKeep();
			}
		}

		//格子登録
		for (int i = 0;i < allFighters_.elementCount;i++) {
			// Only living fighters of player or enemy type are registered. Integer x picks the
			// column and integer z the row, each clamped into the grid, so a fighter at x = -3
			// lands in column 0. The row index is kept in gridYi_, which the GetFrontFighter calls
			// below pass as their row range.
			Fighter f = (Fighter) allFighters_.elementData[i];
			if (f.hp_ <= 0) continue;
			if (f.type_ != Fighter.TYPE_PLAYER && f.type_ != Fighter.TYPE_ENEMY) continue;
			f.gridXi_ = AppData.Clamp((int) f.x_, 0, warGrid_[0].Length - 1);
			f.gridYi_ = AppData.Clamp((int) f.z_, 0, warGrid_.Length - 1);
			if (warGrid_[f.gridYi_][f.gridXi_] == null) warGrid_[f.gridYi_][f.gridXi_] = new FastVector();
			warGrid_[f.gridYi_][f.gridXi_].AddElement(f);
		}
		
		// Every fighter is reset to base speed 7 each frame before the bonuses are added, so the
		// walk bonus cannot accumulate across frames.
		for (int i = 0;i < allFighters_.elementCount;i++) {
			Fighter f = (Fighter) allFighters_.elementData[i];
			f.maxSpeed_ = 7;
			f.speed_ = f.maxSpeed_;
		}
		
		// tacticsList_[side][soldierType] holds skill ids. The data_[0] values of all LAND_WALK
		// skills in a list are summed. For example, two walk skills worth 2 and 1 give walk = 3,
		// and matching fighters get maxSpeed_ 10.
		for (int j = 0;j < tacticsList_.Length;j++) {
			for (int k = 0;k < tacticsList_[j].Length;k++) {
				int walk = 0;
				for (int c = 0;c < tacticsList_[j][k].Length;c++) {
					SkillData s = apdat_.skillData_[tacticsList_[j][k][c]];
					if (s.type_ == SkillData.LAND_WALK) {
						//各兵種ごとに足軽が補正する速度差
						walk += s.data_[0];
					}
				}
			
				if (walk == 0) continue;
				
				//速度補正
				for (int i = 0;i < allFighters_.elementCount;i++) {
					// Side 0's bonus skips enemy fighters and side 1's bonus skips player
					// fighters; only fighters whose soldierType_ equals the list index k are
					// affected.
					Fighter f = (Fighter) allFighters_.elementData[i];
					if (f.soldierType_ != k) continue;
					if (j == 0 && f.type_ == Fighter.TYPE_ENEMY) continue;
					if (j == 1 && f.type_ == Fighter.TYPE_PLAYER) continue;
					
					f.maxSpeed_ += walk;
					f.speed_ = f.maxSpeed_;
				}
			}
		}

		if (state_ == STATE_START) {
			int VX = 1;
			
			//戦闘開始直後
			fpsTotal_ +=  formMan_.GetFps();
			// The FPS is averaged over the frames spent in STATE_START. When the intro is skipped,
			// frameSkip_ is switched on only if that average is below 16.
			fpsCount_ ++;
			if (warReadySkip_) {
				//平均FPSが低い場合のみスキップONにする
				if (fpsCount_ > 0 && fpsTotal_ / fpsCount_ < 16) {
					frameSkip_ = true;
				}
				ChangeState(STATE_READY);
			}
			else {
				// warMode_ 0 pans the intro camera to the right toward the enemy; warMode_ 1 pulls
				// it back to the middle of the stage.
				if (warMode_ == 0) {
					//足軽の最大速度まで加速する
					int lastEnemyX = (int) GetEndEnemy().x_ - 200;
					// The pan stops 200 to the left of GetEndEnemy(); the enemy positions read
					// here mean both GetEndEnemy and GetHeadEnemy must return a fighter during
					// this phase.
					int VX_COMMON = 5;
					int firstX = (int) GetHead().x_;
					int lastEnemyX2 = (int) GetHeadEnemy().x_;
					// decX is the smaller of the distance already panned past the player head
					// (ackx) and the distance left to go (toe - ackx), so the speed rises and then
					// falls. Example: head at 0, enemy head at 1240, camX_ 500 gives toe 1000 and
					// decX 500, so 5 + 25 = 30, clamped to 20. With camX_ 40, decX is 40 and the
					// speed is 7.
					int ackx = camX_ - firstX;
					int toe = lastEnemyX2 - firstX - 240;
					
					int decX = 0;
					if (ackx < toe - ackx) {
						decX = ackx;
					}
					else {
						decX = toe - ackx;
					}
					
					VX_COMMON = AppData.Clamp( VX_COMMON + decX / 20, 5, 20);
					
					camX_ = AppData.ClampMax( camX_ + VX_COMMON, lastEnemyX);
					if (camX_ >= lastEnemyX) {
						// Once the camera reaches the limit, it waits until no fighter has queued
						// commands, then counts frame_. After 5 idle frames the lord's exec script
						// runs once if it is non-empty, and frame_ restarts so another 5 frames
						// pass after it. Clearing warStatementFlag_ keeps the script from running
						// twice.
						bool ok = true;
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							if (f.script_.elementCount > 0) {
								ok = false;
								break;
							}
						}
						
						if (ok == true) {
							frame_ ++;
							if (frame_ >= 5 && warStatementFlag_ == true) {
								int[][] es = lord_.GetExecScript();
								if (es.Length > 0) {
									// save_.ints[13] is set to lord_.talker_ before every
									// ExecuteScript call in this method.
									apdat_.save_.ints[13] = lord_.talker_;
									apdat_.ExecuteScript(es, true, null, null, 0);
									frame_ = 0;
								}
								warStatementFlag_ = false;
							}
							if (frame_ >= 5) {
								warMode_ = 1;
								frame_ = 0;
							}
						}
					}
				}
				else if (warMode_ == 1) {
					//ゆっくりと下がる
					int cameraBeginLimit = stage_.distance_ / 2 - VIEW_W / 2;
					// The camera moves back 40 per frame (VX is 1) until it reaches the view
					// centred on the stage. Example: distance_ 2000 and VIEW_W 480 stop it at 760,
					// and then the state becomes READY.
					camX_ = AppData.ClampMin( camX_ - 40 * VX, cameraBeginLimit);
					if (camX_ <= cameraBeginLimit) {
						ChangeState(STATE_READY);
					}
				}
				
				//全キャラクターを自由にさせる
				for (int i = 0;i < allFighters_.elementCount;i++) {
					// Every START frame, fighters inside the camera window with an empty script
					// are sent in, except those for which Check(1) holds. Fighters with an F_QUICK
					// item in equip slot 2 set bit 1 of flag_ and stand and appear at once. The
					// others wait 5 plus AppData.Random(3) frames before drawing.
					Fighter f = (Fighter) allFighters_.elementData[i];
					if (f.Check(1)) continue;
					if (f.script_.elementCount != 0) continue;
					if (camX_ < f.x_ && f.x_ < camX_ + VIEW_W) {
						Character chara = f.GetCharacter();
						ItemData e = chara.GetEquip(2);
						if (e != null && e.Check(ItemData.F_QUICK)) {
							f.flag_ |= 1;
							f.AddCommandState(Fighter.STATE_STAND);
							f.AddCommandAppear();
						}
						else {
							f.AddCommandWait(5 + AppData.Random(3));
							f.AddCommandDrow();
						}
					}
				}
				
				// Soft label 12 sets warReadySkip_, which moves to READY on the next frame. If the
				// lord's statement has not played yet, the camera jumps to the pan limit and the
				// script runs at once.
				if (apdat_.IsPushSoftLabel(12, 1048576)) {
					warReadySkip_ = true;
					if (warStatementFlag_ == true) {
						int[][] es = lord_.GetExecScript();
						if (es.Length > 0) {
							camX_ = (int) GetEndEnemy().x_ - 200;
							apdat_.save_.ints[13] = lord_.talker_;
							apdat_.ExecuteScript(es, true, null, null, 0);
						}
						warStatementFlag_ = false;
					}
				}
				else if (apdat_.IsPushSoftLabel(4)) {
					// Label 4 pushes the sub form and returns straight away, so fighter updates,
					// flights and removals are skipped for this frame.
					return Push(new SubForm(6, 5, 5));
				}
			}
		}
		else if (state_ == STATE_READY) {
			// READY only counts frame_ up to 20 and then enters MAIN.
			if ( ++frame_ >= 20) ChangeState(STATE_MAIN);
		}
		else if (state_ == STATE_MAIN) {
			if (currentFighter_ != -1) currentFighterFrame_ ++;

			int om = warMode_;

			//ダメージ説明カウント
			if (damageExplainFrame_ > 0) {
				// damageExplainFrame_ counts down one per frame. Event 184 fires once, on the
				// frame it reaches zero, and only when warDamage_[1] is positive.
				if ( --damageExplainFrame_ <= 0 ) {
					if ( warDamage_[1] > 0 ) {
						apdat_.ExecEvent(184,JString.ValueOf(warDamage_[1]),null);
					}
				}
			}
			
			//1.フォーメーション騎乗強制終了
			if (warMode_ == WARMODE_FORMATION) {
				// FORMATION waits 10 frames and clears all flights. If either side's summed
				// soldier power is zero, it clears the damage arrays and ends the battle.
				frame_ ++;
				if (frame_ >= 10) {
					flights_.RemoveAllElements();
					if (AppData.Sum(soldierPower_[Fighter.TYPE_PLAYER]) == 0 ||
							AppData.Sum(soldierPower_[Fighter.TYPE_ENEMY]) == 0) {
						AppData.ArrayInit(warDamage_, 0);
						AppData.ArrayInit(warDamageFrame_, 0);
						AppData.ArrayInit(soldierDamage_, 0);
						AppData.ArrayInit(soldierDamageFrame_, 0);
						warMode_ = WARMODE_END;
						return true;
					}
					//次のターンへ
					while (true) {
						// Advances through WARACTION_ORDER and skips soldier types that neither
						// side has power in. Past the last entry it starts the next turn through
						// SetWarTime and READY, or, after the third turn (warTurn_ 2), calls
						// SetWarTime(3) and goes to END. The loop moves forward only if
						// SetWarActionGroup sets currentFighter_ to the index it is given.
						if (currentFighter_ + 1 < WARACTION_ORDER.Length) {
							SetWarActionGroup(currentFighter_ + 1);
						}
						else {
							if (warTurn_ + 1 < 3) {
								warTurn_ ++;
								SetWarTime( warTurn_);
								ChangeState(STATE_READY);
								return true;
							}
							SetWarTime( 3);
							AppData.ArrayInit(warDamage_, 0);
							AppData.ArrayInit(warDamageFrame_, 0);
							AppData.ArrayInit(soldierDamage_, 0);
							AppData.ArrayInit(soldierDamageFrame_, 0);
							warMode_ = WARMODE_END;
							return true;
						}
						//行動する兵がいなければ即次の兵へ
						int nextAction = WARACTION_ORDER[currentFighter_];
						if (soldierPower_[Fighter.TYPE_PLAYER][nextAction] > 0 ||
								soldierPower_[Fighter.TYPE_ENEMY][nextAction] > 0) {
							break;
						}
					}
					
					//軍率消去
					ErasePet();
					//元の配置に戻す
					ResetFormation();
					
					// Both half-screen cameras start at camX_. Copying into the start and target
					// arrays gives SHOT a fixed start point to ease from.
					doubleCameraX_[Fighter.TYPE_PLAYER] = doubleCameraX_[Fighter.TYPE_ENEMY] = camX_;
					JSystem.Arraycopy(doubleCameraX_, 0, doubleCameraToX_, 0, doubleCameraX_.Length);
					JSystem.Arraycopy(doubleCameraX_, 0, doubleCameraStartX_, 0, doubleCameraX_.Length);

					// Finds the frontmost fighter of the acting type on each side: the largest x
					// for the player and the smallest x for the enemy.
					int actionType = WARACTION_ORDER[currentFighter_];					
					Fighter nearP = null;
					Fighter nearE = null;
					Fighter[][] nearArr = JTool.MakeArray<Fighter[][]>(new int[]{2,4});
					for (int i = 0;i < allFighters_.elementCount;i++) {
						Fighter f = (Fighter) allFighters_.elementData[i];
						if (f.soldierType_ != actionType ) continue;
						if (f.type_ == 0) {
							if (nearP == null || nearP.x_ < f.x_) nearP = f;
							if (nearArr[0][actionType] == null || nearArr[0][actionType].x_ < f.x_ ) nearArr[0][actionType] = f;
						}
						if (f.type_ == 1) {
							if (nearE == null || f.x_ < nearE.x_) nearE = f;
							if (nearArr[1][actionType] == null || f.x_ < nearArr[1][actionType].x_) nearArr[1][actionType] = f;
						}
					}
					
					if (nearArr[0][actionType] != null) nearP = nearArr[0][actionType];					
					if (nearArr[1][actionType] != null) nearE = nearArr[1][actionType];
					
					// Places each half-screen camera ahead of its front fighter. Example with the
					// default shift 60: a player front at 500 gives a target of 440 and an enemy
					// front at 900 gives 840. For type 3 the shift is 40, giving 420 and 860.
					int cameraShitX = 60;
					if (actionType == 3) cameraShitX = 40;
					
					if (nearP != null) {
						doubleCameraToX_[Fighter.TYPE_PLAYER] = (int) nearP.x_ - (120 - cameraShitX);
					}
					if (nearE != null) {
						doubleCameraToX_[Fighter.TYPE_ENEMY] = (int) nearE.x_ - cameraShitX;
					}
					
					doubleCameraMode_ = true;
					if (currentFighter_ >= WARACTION_ORDER.Length) {
						ChangeState(STATE_MAIN);
					}
				}
			}
			//足軽射撃
			else if (warMode_ == WARMODE_SHOT) {
				// On frame 0 of SHOT, in turn 0, each side's tactics list for the acting type is
				// filtered to its BORN skills, which are stored in tacticePowerUpEffect_ for
				// SKILL_POWERUP to show.
				if (frame_ == 0) {
					int actionType = WARACTION_ORDER[currentFighter_];
					if (warTurn_ == 0) {
						for (int p = 0;p < tacticsList_.Length;p++) {
							FastVector v = new FastVector();
							for (int c = 0;c < tacticsList_[p][actionType].Length;c++) {
								SkillData s = apdat_.skillData_[tacticsList_[p][actionType][c]];
								if (s.Check(SkillData.BORN)) {
									v.AddElement(new JInteger(tacticsList_[p][actionType][c]));
								}
							}
							tacticePowerUpEffect_[p] = apdat_.IntegerVectorToIntAry(v);
							if (v.elementCount == 0) continue;
							//陣形平均位置
							int hit = 0;
							// Aims the camera at the middle of that side's formation minus 60,
							// moved 10 toward the enemy. Example: player x spans 300 to 500 gives
							// 300 + 100 - 60 + 10 = 350. A side with no fighters of the type gets
							// an empty effect list.
							float nearX = int.MaxValue;
							float farX = int.MinValue;
							FastVector farray = p == 0 ? players_ : enemies_;
							for (int i = 0;i < farray.elementCount;i++) {
								Fighter f = (Fighter) farray.elementData[i];
								if (f.soldierType_ != actionType) continue;
								if (f.x_ < nearX) nearX = f.x_;
								if (f.x_ > farX) farX = f.x_;
								hit ++;
							}
							if (hit == 0) {
								tacticePowerUpEffect_[p] = new int[0];
								continue;
							}
							doubleCameraToX_[p] = (int) (nearX + (farX - nearX) / 2 - 60 );
							if (p == 0) {
								doubleCameraToX_[p] += 10;
							}
							else {
								doubleCameraToX_[p] -= 10;
							}
						}
					}
			
					// For type 0, shotAsigarus_ collects each side's fighters that still have
					// special equipment uses and whose weapon equipSpecial_[0] is 0, which are
					// exactly the ones ordered to shoot at ATTACK frame 5.
					if (actionType == 0) {
						//足軽の射撃
						FastVector[] choose = new FastVector[]{new FastVector(), new FastVector()};
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							if (f.soldierType_ != 0 || f.specialEquipNum_ == 0) continue;
							ItemData e = f.GetEquip(Character.WEAPON);
							if (e.equipSpecial_[0] != 0) continue;
							
							if (f.type_ == Fighter.TYPE_PLAYER) {
								choose[0].AddElement( f );
							}
							else {
								choose[1].AddElement( f );
							}
						}
						
						for (int p = 0;p < choose.Length;p++) {
							shotAsigarus_[p] = new Fighter[ choose[p].elementCount ];
							for (int i = 0;i < choose[p].elementCount;i++) {
								shotAsigarus_[p][i] = (Fighter) choose[p].elementData[i];
							}
							shotAsigaruCamera_[p] = int.MaxValue;
							if (shotAsigarus_[p].Length == 0) continue;
							if ( p == 0) {
								shotAsigaruCamera_[p] = int.MaxValue;
								for (int i = 0;i < shotAsigarus_[p].Length;i++) {
									if ( shotAsigarus_[p][i].x_ < shotAsigaruCamera_[p] ) {
										shotAsigaruCamera_[p] = (int) shotAsigarus_[p][i].x_;
									}
								}
								shotAsigaruCamera_[p] -= 20;
								if (warTurn_ == 0 && tacticePowerUpEffect_[p].Length == 0) {
									if (shotAsigaruCamera_[p] < doubleCameraToX_[p]) {
										doubleCameraToX_[p] = shotAsigaruCamera_[p];
									}
								}
							}
							else {
								shotAsigaruCamera_[p] = int.MinValue;
								for (int i = 0;i < shotAsigarus_[p].Length;i++) {
									if ( shotAsigaruCamera_[p] < shotAsigarus_[p][i].x_ ) {
										shotAsigaruCamera_[p] = (int) shotAsigarus_[p][i].x_;
									}
								}
								shotAsigaruCamera_[p] -= 80;
								if (warTurn_ == 0 && tacticePowerUpEffect_[p].Length == 0) {
									if (doubleCameraToX_[p] < shotAsigaruCamera_[p]) {
										doubleCameraToX_[p] = shotAsigaruCamera_[p];
									}
								}
							}
						}
					}
				}
				
				//カメラ移動
				for (int c = 0;c < doubleCameraX_.Length;c++) {
					// Each half-screen camera eases from its start to its target, with frame_ as
					// the progress argument.
					doubleCameraX_[c] = Graph.Easing( doubleCameraStartX_[c], doubleCameraToX_[c], 5, frame_, 80);
				}
				
				
				// After six SHOT frames it moves to ATTACK, or to SKILL_POWERUP first when it is
				// turn 0 and either side has a BORN skill to show.
				frame_ ++;
				if (frame_ > 5) {
					warMode_ = WARMODE_ATTACK;
					if (warTurn_ == 0 && (tacticePowerUpEffect_[0].Length > 0 || tacticePowerUpEffect_[1].Length > 0)) {
						warMode_ = WARMODE_SKILL_POWERUP;
					}
				}
			}
			else if (warMode_ == WARMODE_SKILL_POWERUP) {
				// On the first frame, every fighter of the acting type on a side with power-up
				// skills gets a power-up effect and one skill icon per skill, stacked 3 apart from
				// -8. Non-soldier characters also queue a 20-frame chant.
				frame_ ++;
				if (frame_ == 1) {
					int actionType = WARACTION_ORDER[currentFighter_];
					//エフェクト表示
					for (int p = 0;p < tacticsList_.Length;p++) {
						if (tacticePowerUpEffect_[p].Length == 0) {
							continue;
						}
						FastVector farray = p == 0 ? players_ : enemies_;
						for (int i = 0;i < farray.elementCount;i++) {
							Fighter f = (Fighter) farray.elementData[i];
							if (f.soldierType_ != actionType) continue;
							
							Character chara = f.GetCharacter();
							if (chara.type_ != Character.FRAME_TYPE_SOLDIER) {
								//兵以外は詠唱分を送る
								f.AddCommandChant(20);
							}
							
							AddEffectPowerUp(f.id_, 31, -2);
							//アイコン
							for (int c = 0;c < tacticePowerUpEffect_[p].Length;c++) {
								AddEffectSkillIcon(f.id_, -8 - c * 3, apdat_.skillData_[tacticePowerUpEffect_[p][c]].icon_);
							}
						}
						
					}
				}
				// The mode waits at least 10 frames and until every effect has finished. On the
				// first occurrence (event 173 not yet seen) it announces the player's MOVE_END
				// skill with the highest id_, naming the first player fighter of the acting type
				// whose GetSkill has that id, as "name<TAB>skill".
				if (frame_ >= 10 && effects_.elementCount == 0) {
					warMode_ = WARMODE_ATTACK;
					//各陣形効果スキルを足軽が覚えている場合は名前を表示させる
					if (apdat_.CheckAlreadyEvent(173) == false) {
						int actionType = WARACTION_ORDER[currentFighter_];
						SkillData foundSkill = null;
						
						//自身の陣形で一番下位を発動する
						for (int i = 0;i < tacticsList_[0][actionType].Length;i++) {
							SkillData s = apdat_.skillData_[tacticsList_[0][actionType][i]];
							if (s.type_ == SkillData.MOVE_END ) {
								if (foundSkill == null ||  foundSkill.id_ < s.id_) {
									foundSkill = s;
								}
							}
						}
						
						//発動名
						if (foundSkill != null) {
							//兵の名前を出す
							Fighter useFighter = null;
							for (int p = 0;p < players_.elementCount;p++) {
								Fighter f = (Fighter) players_.elementData[p];
								if (f.soldierType_ != actionType) continue;
								SkillData skill = f.GetSkill();
								if (skill != null && skill.id_ == foundSkill.id_) {
									useFighter = f;
									break;
								}
							}
							if (useFighter != null) {
								apdat_.ExecEvent(173, useFighter.GetCharacter().name_ + "\t" + foundSkill.name_, null);
							}
						}
					}
				}
			}
			
			//足軽射撃対決
			else if (warMode_ == WARMODE_ATTACK) {
				int actionType = WARACTION_ORDER[currentFighter_];
				// From frame 21, healing equipment fires when the missing hp is at least
				// equipSpecial_[1] percent of max hp. It heals that amount, capped at the missing
				// hp. Example: max 200 and 25% give a threshold of 50; at hp 120 it heals 50. With
				// first script id -1, 0 or 4 the script becomes a heal and a use is spent; with id
				// 20 it heals directly and keeps the use.
				if (frame_ > 20) {
					for (int i = 0;i < allFighters_.elementCount;i++) {
						Fighter f = (Fighter) allFighters_.elementData[i];
						ItemData e = f.GetEquip(Character.WEAPON);
						if (f.specialEquipNum_ <= 0 || e.equipSpecial_[0] != Fighter.SPECIAL_EQUIP_HEAL) continue;
						int[] ary = f.GetFirstScript();
						int id = ary == null ? -1 : ary[0];
						int maxHp = f.GetStatus(0);
						if (maxHp - f.hp_ < maxHp * e.equipSpecial_[1] / 100) continue;
						
						int addHp = AppData.ClampMax(maxHp * e.equipSpecial_[1] / 100, maxHp - f.hp_); 
						if (id == -1 || id == 0 || id == 4) {
							f.ClearScript();
							f.AddCommandHeal(addHp);
							f.specialEquipNum_ -- ;
						}
						else if (id == 20) {
							f.Heal(addHp);
						}
					}
				}
				
				if (actionType == 2 || actionType == 1) {
					if (frame_ == 5) {
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							if (f.soldierType_ == actionType && f.soldierType_ == 2 && f.posture_ == Fighter.POSTURE_STAND) {
								f.posture_ = Fighter.POSTURE_STAND2;
							}
						}
					}
					if (frame_ == 15) {
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							if (f.soldierType_ != actionType) continue;
							AddCommandAttack(f, false);
						}
					}
					if (frame_ == 60) {
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							if (f.soldierType_ == actionType && f.posture_ == Fighter.POSTURE_STAND2) {
								f.posture_ = Fighter.POSTURE_STAND;
							}
						}
					}
					
					//2画面追跡
					Fighter endP = GetEnd();
					// Each half-screen camera follows the leading tracked arrow of its side. The
					// player camera follows the rightmost right-moving one and the enemy camera
					// the leftmost left-moving one.
					Fighter endE = GetEndEnemy();
					Flight nearP = null;
					Flight nearE = null;
					for (int i = 0;i < flights_.elementCount;i++) {
						Flight f = (Flight) flights_.elementData[i];
						if (f.mode_ != Flight.NORMAL || f.track_ == false) continue;
						if (f.toDir_ == Flight.DIR_RIGHT) {
							if (nearP == null || nearP.x_ < f.x_) nearP = f; 
						}
						if (f.toDir_ == Flight.DIR_LEFT) {
							if (nearE == null || f.x_ < nearE.x_) nearE = f;
						}
					}
					
					if (nearP != null && endE != null) {
						// Moves two thirds of the gap to the arrow's x - 60, and only forward.
						// Example: camera 400 and arrow at 700 give (240 × 100) / 150 = 160, so
						// 560. The enemy camera moves only backward in the same way.
						doubleCameraX_[Fighter.TYPE_PLAYER] = AppData.ClampMin( doubleCameraX_[Fighter.TYPE_PLAYER] + ((int) (nearP.x_ - 60 - doubleCameraX_[Fighter.TYPE_PLAYER])) * 100 / 150, doubleCameraX_[Fighter.TYPE_PLAYER]);
					}
					if (nearE != null && endP != null) {
						doubleCameraX_[Fighter.TYPE_ENEMY] = AppData.ClampMax( doubleCameraX_[Fighter.TYPE_ENEMY] + ((int) (nearE.x_ - 60 - doubleCameraX_[Fighter.TYPE_ENEMY])) * 100 / 150, doubleCameraX_[Fighter.TYPE_ENEMY]);
					}
					if (endE != null) {
						// The player camera is kept at most 100 left of the enemy rear, and the
						// enemy camera at least 20 left of the player rear.
						doubleCameraX_[Fighter.TYPE_PLAYER] = AppData.ClampMax( doubleCameraX_[Fighter.TYPE_PLAYER], (int) endE.x_ - 100);
					}
					if (endP != null) {
						doubleCameraX_[Fighter.TYPE_ENEMY] = AppData.ClampMin( doubleCameraX_[Fighter.TYPE_ENEMY], (int) endP.x_ - 20);
					}
					
					// After frame 60 it waits until no flight is still in NORMAL flight, then goes
					// to DAMAGE.
					if (frame_ > 60) {
						bool wait = true;
						for (int i = 0;i < flights_.elementCount;i++) {
							Flight f = (Flight) flights_.elementData[i];
							if (f.mode_ == Flight.NORMAL) {
								wait = false;
								break;
							}
						}
						if (wait == true) {
							warMode_ = WARMODE_DAMAGE;
						}
					}
				}
				else if (actionType == 0) {
					//戦闘時間用タイマー
					if (warAttackTime_ != -1) {
						// warAttackTime_ counts down to 0 unless it is -1. While it is above 20
						// and neither side has type-0 power left, it is cut to 20 so the phase
						// ends sooner. It is reloaded to WARATTACK_TIME_MAX at frame 10, and
						// reaching 0 means timeout, except against BANDIT lords.
						warAttackTime_ = AppData.ClampMin( warAttackTime_ - 1, 0);
						if (warAttackTime_ > 20) {
							if (soldierPower_[Fighter.TYPE_PLAYER][actionType] == 0 &&
									soldierPower_[Fighter.TYPE_ENEMY][actionType] == 0) {
								warAttackTime_ = 20;
							}
						}
					}
					
					bool timeout = warAttackTime_ == 0;
					if (lord_.type_ == LordData.BANDIT) {
						timeout = false;
					}

					// At frame 5 each eligible type-0 shooter attacks: command 14 for shot flights
					// of type 4 or 5, and 13 for the rest.
					if (frame_ == 5) {
						//足軽の射撃
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							if (f.soldierType_ != actionType || f.specialEquipNum_ == 0) continue;
							ItemData e = f.GetEquip(Character.WEAPON);
							if (e.equipSpecial_[0] != 0) continue;
							FlightData flt = apdat_.flightData_[e.shot_];
							
							if (flt.type_ == 4 || flt.type_ == 5) {
							    f.AddCommandAttack(14);
							}
							else {
							    f.AddCommandAttack(13);
							}
						}
					}

					if (frame_ == 10) {
						//２画面追跡用タイマー
						warAttackTime_ = WARATTACK_TIME_MAX;	
					}
					
					//先頭兵探し
					Fighter endP = GetHead();
					Fighter endE = GetHeadEnemy();

					// On timeout, non-acting fighters whose first script id is 4 or 0 are cleared.
					if (timeout == true) {
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							if (f.soldierType_ == actionType ) continue;
							if (f.script_.elementCount == 0) continue;
							int id = f.GetFirstScript()[0];
							if (id == 4 || id == 0) {
								f.ClearScript();
							}
						}
					}
					
					// hitP and hitE record whether any non-acting fighter on that side is already
					// engaged; if so, that side's engage ranges below widen by 40.
					if (frame_ > 10 && timeout == false) {
						bool hitP = false;
						bool hitE = false;
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							if (f.soldierType_ != actionType) {
								if (f.counterAttack_) {
									if (f.type_ == Fighter.TYPE_PLAYER) hitP = true;
									else hitE = true;
								}
							}
						}
						
						// Only fighters with no script, or whose first script id is 0, are
						// handled; any other running command is left alone.
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							int[] va = f.GetFirstScript();
							switch (va == null ? -1 : va[0]) {
							case -1:
							case 0:
								break;
							default:
								continue;
							}
							
							Fighter end = f.type_ == Fighter.TYPE_PLAYER ? endE : endP;
							//格闘
							if (f.soldierType_ != actionType && !f.CheckShortRange() && end != null && JMath.Abs(end.x_ - f.x_) <= 200) {
								// Non-acting, non-short-range fighters within 200 of the opposing
								// front attack at once if the nearest fighter ahead in their row
								// is an opponent. Afterwards type 2 reloads and waits 60 frames,
								// and the others wait 20.
								Fighter f2 = GetFrontFighter(f, 200, f.gridYi_, f.gridYi_);
								if (  f2 != null  && f2.type_ != f.type_) {
									f.ClearScript();
									f.actType_ = 0;
									AddCommandAttack(f, true);
									if (f.soldierType_ == 2) {
										f.AddCommandReload();
										f.AddCommandWait(60);
									}
									else {
										f.AddCommandWait(20);	
									}
									continue;
								}
							}
							
							//乱戦
							if (f.soldierType_ != actionType) {
								// Engagement uses hysteresis: a fighter starts engaging when the
								// opposing front is closer than 60 and stops only when it is
								// beyond 70 (100 and 110 when widened). An ally within 120 ahead
								// in the same row cancels the engagement.
								int shit = 0;
								if (f.type_ == Fighter.TYPE_PLAYER && hitP == true) {
									shit = 40;
								}
								else if (f.type_ == Fighter.TYPE_ENEMY && hitE == true) {
									shit = 40 ;
								}

								Fighter f2 = GetFrontFighter(f, 120, f.gridYi_ , f.gridYi_);
									
								if ( f2 != null && f2.type_ == f.type_ ) {
									f.counterAttack_ = false;
								}
								else {
									if (f.counterAttack_ == true) {
										//範囲から外れた
										if ( end == null || JMath.Abs(end.x_ - f.x_) > 70 + shit ) {
											f.counterAttack_ = false;
										}
									}
									else {
										//範囲に入った
										if ( end != null && JMath.Abs(end.x_ - f.x_) < 60 + shit ) {
											f.counterAttack_ = true;
										}
									}
								}
							}
							
							//攻撃状態のみ乱戦をする
							if (f.soldierType_ != actionType && !f.counterAttack_) {
								// Non-acting fighters that are not engaged are cleared and stay
								// idle; acting and engaged fighters fall through to the target
								// search.
								f.ClearScript();
							}
							else {
								bool guard = false;
								Fighter target = null;
								int targetDistance = int.MaxValue;
								Fighter target2 = null;
								int target2Distance = int.MaxValue;
								// The grid is scanned only when the opposing front, after its next
								// velocity step, is within reach ahead of this fighter.
								int reach = f.GetReach();
								{
									Fighter reachEnd = null;
									if (f.type_ == Fighter.TYPE_PLAYER) {
										if (endE != null && endE.x_ + endE.vx_ < f.x_ + reach) reachEnd = endE;
									}
									else {
										if (endP != null && f.x_ - reach < endP.x_ + endP.vx_ ) reachEnd = endP;
									}
									
									if (reachEnd != null) {
										//攻撃力優先
										int sgih = 0;
										// The column range runs from the fighter's own column
										// forward by reach (to the right when dir_ is 1, otherwise
										// to the left), across every row.
										int jNear = f.gridXi_;
										int jMax = f.gridXi_;
										if ( f.dir_ == 1 ) {
											jMax = GetGridX( (int) f.x_ + reach);
										}
										else {
											jNear = GetGridX( (int) f.x_ - reach);
										}
										
										for (int j = jNear;j <= jMax ;j++) {
											for (int row = 0;row < warGrid_.Length;row++) {
												FastVector farray = warGrid_[row][j];
												if (farray == null) continue;
												for (int p = 0;p < farray.elementCount;p++) {
													Fighter f3 = (Fighter) farray.elementData[p];
													if (f3.check_) continue;
													f3.check_ = true;
													if (sgih >= checkFighters_.Length) {
														Fighter[] newC = new Fighter[checkFighters_.Length + 5];
														JSystem.Arraycopy(checkFighters_, 0, newC, 0, checkFighters_.Length);
														checkFighters_ = newC;
													}
													checkFighters_[sgih] = f3;
													sgih ++;
													if (f3 == f) continue;
													if (f.type_ == f3.type_) continue;
													if (f3.dir_ == f.dir_) continue;
													// target is the nearest opponent facing the other
													// way within reach, scored by |dx| + |dz|. target2
													// weights dz double and has no reach limit. Example:
													// dx 30 and dz 10 give 40 for target and 50 for
													// target2.
													int d1 = (int) (f3.x_ + f3.vx_ - f.x_);
													int d2 = JMath.Abs(d1);
													int score = d2 + (int) FastMath.Abs(f3.z_ - f.z_);
													//通常の戦闘攻撃
													if (score < targetDistance && d2 <= reach) {
														targetDistance = score;
														target = f3;
													}
													//敵を纏めて攻撃
													score = d2 + (int) FastMath.Abs(f3.z_ - f.z_) * 2;
													if (score < target2Distance) {
														target2Distance = score;
														target2 = f3;
													}
												}
											}
										}
										for (int p = 0;p < sgih;p++) {
											checkFighters_[p].check_ = false;
										}
										sgih = 0;
									}
									
									//格闘探し
									if (target == null) {	//射撃中止
										// With nothing in reach, an ally within 45 ahead makes the
										// fighter guard, which clears its script so its animation
										// does not play over the ally.
										Fighter f2 = GetFrontFighter(f, 45, f.gridYi_ , f.gridYi_, f.type_);
										if (f2 != null) {
											guard =  true;
										}
									}
								}

								// Any fighter that sets target is also scored for target2, so
								// target2 is never null here and the attack always aims at
								// target2.
								if (target != null) {
									//targetを複数発動の場合に塗り替える
									//攻撃
									if (target2 != null) {
										target = target2;
									}
									f.ClearScript();
									
									if (timeout == false) {
										int ag = f.GetArmsType();
										int skillt = f.GetSkillType();
										
										// DASH_LAUNCH_ATTACK fighters at short range trigger their
										// skill. If skillUsing_ is then set, they attack with act
										// type 1 and their skill id; otherwise they make a normal
										// act type 0 attack after a short random wait.
										if (skillt == SkillData.DASH_LAUNCH_ATTACK && f.CheckShortRange()) {
											f.UseActiveSkill();
										}
										
										if (skillt == SkillData.DASH_LAUNCH_ATTACK && f.skillUsing_) {
											f.actType_ = 1;
											f.actSkill_ = f.GetSkill().id_;
											f.actTarget_ = target.id_;
											AddCommandAttack(f, false);
											f.AddCommandWait(2 + AppData.Random(3));
										}
										else {
											f.actType_ = 0;
											f.actTarget_ = target.id_;
											f.AddCommandWait(AppData.Random(3));
											AddCommandAttack(f, true, true);
											f.AddCommandWait(2 + AppData.Random(3));
										}
									}
								}
								else {
									if (guard == true) {
										f.ClearScript();	//アニメーションが邪魔
									}
									else {
										// Idle acting or engaged fighters with no target march
										// toward the far stage edge at their current z: players to
										// distance_, enemies to 0.
										if (f.script_.elementCount == 0) {
											//誰もいない場合は軍率追い
											if (f.soldierType_ == actionType || f.counterAttack_) {
												if (timeout == false) {
													if (f.type_ == Fighter.TYPE_PLAYER) {
														f.AddCommandMove( stage_.distance_, (int) f.z_, 0);																
													}
													else if (f.type_ == Fighter.TYPE_ENEMY) {
														f.AddCommandMove( 0, (int) f.z_, 0);	
													}
												}
											}
										}
									}
								}
							}
						}
					}
				
					//２画面追跡
					int cam1 = doubleCameraX_[0];
					// Once the two half-views (VIEW_W/2 by 240) overlap, tracking is turned off
					// for every flight, so the arrow-following camera code stops pulling them
					// apart.
					int cam2 = doubleCameraX_[1];
					if (doubleCameraX_[0] > doubleCameraX_[1]) {
						cam1 = doubleCameraX_[1];
						cam2 = doubleCameraX_[0];
					}
					if (BririlinMath.CheckHitRect(cam1, 0, VIEW_W / 2, 240, cam2, 0, VIEW_W / 2, 240)) {
						for (int i = 0;i < flights_.elementCount;i++) {
							Flight f = (Flight) flights_.elementData[i];
							f.track_ = false; //合流が完了した場合は追跡を止める
						}
					}

					// endP and endE are recomputed as the frontmost acting-type fighters on each
					// side, which become the camera anchors.
					endP = null;
					endE = null;

					for (int i = 0;i < allFighters_.elementCount;i++) {
						Fighter f = (Fighter) allFighters_.elementData[i];
						if (f.soldierType_ != actionType) continue;
						if (f.type_ == Fighter.TYPE_PLAYER) {
							if (endP == null || endP.x_ < f.x_) endP = f;
						}
						if (f.type_ == Fighter.TYPE_ENEMY) {
							if (endE == null || f.x_ < endE.x_) endE = f;
						}
					}

					Flight nearP = null;
					Flight nearE = null;
					for (int i = 0;i < flights_.elementCount;i++) {
						Flight f = (Flight) flights_.elementData[i];
						if (f.shooter_.soldierType_ != actionType) continue;
						if (f.mode_ != Flight.NORMAL || f.track_ == false) continue;
						if (f.toDir_ == Flight.DIR_RIGHT) {
							if (nearP == null || nearP.x_ < f.x_) {
								nearP = f; 
							}
						}
						if (f.toDir_ == Flight.DIR_LEFT) {
							if (nearE == null || f.x_ < nearE.x_) {
								nearE = f;
							}
						}
					}
					
					
					// nearX and farX start at the stage edges and are pulled to the front
					// fighters. For the first 10 frames, or up to frame 30 while an arrow is
					// tracked, the shooter markers may pull them back to the shooters. Tracked
					// arrows then push them forward.
					float nearX = 0;
					float farX = stage_.distance_;
					if (endP != null && nearX < endP.x_) {
						nearX = endP.x_;
					}
					if (endE != null && endE.x_ < farX) {
						farX = endE.x_;
					}
					if (shotAsigaruCamera_[0] != int.MaxValue && shotAsigaruCamera_[0] < nearX) {
						if ( frame_ <= 10 || (frame_ <= 30 && nearP != null) ) {
							nearX = shotAsigaruCamera_[0];
						}
					}
					if (shotAsigaruCamera_[1] != int.MaxValue && farX < shotAsigaruCamera_[1]) {
						if ( frame_ <= 10 || (frame_ <= 30 && nearE != null) ) {
							farX = shotAsigaruCamera_[1];
						}
					}
					if (nearP != null && nearX < nearP.x_) nearX = nearP.x_;
					if (nearE != null && nearE.x_ < farX) farX = nearE.x_;
					if ( nearX > 0 ) {
						// Each camera moves a third of the gap to its anchor minus 60; it stays
						// put while its anchor remains at a stage edge. Example: camera 300 and
						// nearX 600 give (240 × 100) / 300 = 80, so 380.
						doubleCameraX_[0] = doubleCameraX_[0] + ((int) (nearX - 60 - doubleCameraX_[0])) * 100 / 300;
					}
					if ( farX < stage_.distance_ ) {
						doubleCameraX_[1] = doubleCameraX_[1] + ((int) (farX - 60 - doubleCameraX_[1])) * 100 / 300;
					}
					
					// After a timeout it waits until no fighter's first script is SCR_ATTACK, then
					// clears every script and goes to DAMAGE.
					if (timeout == true) {
						bool waitPowerUp = false;
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							int[] ary = f.GetFirstScript();
							if (ary != null && ary[0] == Fighter.SCR_ATTACK) {
								waitPowerUp = true;
								break;
							}
						}
					
						if (waitPowerUp == false) {
							for (int i = 0;i < allFighters_.elementCount;i++) {
								Fighter f = (Fighter) allFighters_.elementData[i];
								f.ClearScript();
							}
							warMode_ = WARMODE_DAMAGE;
						}
					}
				}
				else if (actionType == 3) {
					//騎兵
					//近くの兵からの攻撃
					if (frame_ == 5) {
						// At frame 5 each cavalry fighter's offense pool warOffense_ and its cap
						// are set from GetStatus(4). It draws, waits 10 frames and charges toward
						// the far stage edge at WARCAVALRY_SPEED.
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							if (f.soldierType_ != actionType) continue;
							f.warOffenseMax_ = f.warOffense_ = f.GetStatus(4);
							f.AddCommandDrow();
							f.AddCommandWait(10);
							if (f.type_ == Fighter.TYPE_PLAYER) {
								f.AddCommandCharge( stage_.distance_, (int) f.z_, 1, 2, WARCAVALRY_SPEED, true);
							}
							else if (f.type_ == Fighter.TYPE_ENEMY) {
								f.AddCommandCharge( 0, (int) f.z_, 1, 2, WARCAVALRY_SPEED, true);
							}
						}
					}
					if (frame_ >= 5) {
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							if (f.soldierType_ != actionType) continue;
							if (f.warOffense_ > 0) continue;
							int[] ary = f.GetFirstScript();
							// A rider whose offense is used up, with a first script of id 20 where
							// ary[9] is 1 and ary[3] is at most 100, drops that charge. It shifts
							// 2 in z, charges back to battleX_ at speed 8 and turns to rotation 1
							// (player) or 3 (enemy).
							if (ary != null && ary[0] == 20 && ary[9] == 1 && ary[3] <= 100) {
								//騎兵が一定距離まで来たら足軽を倒して再行動する
								f.ClearScript();
								
								f.z_ += 2;
								f.AddCommandCharge( (int) f.battleX_ , (int) f.z_, 1, 2, 8, false);
								if (f.type_ == Fighter.TYPE_PLAYER) {
									f.AddCommandRotate( 1 );
								}
								else {
									f.AddCommandRotate( 3 );
								}
							}
						}
						
						// Idle non-cavalry, non-short-range fighters react to the charge only when
						// no ally that is not short range stands within 240 ahead.
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							if (f.soldierType_ == actionType ) continue;
							if (f.CheckShortRange()) continue;
							
							int[] va = f.GetFirstScript();
							switch (va == null ? -1 : va[0]) {
							case -1:
							case 0:
								break;
							default:
								continue;
							}

							Fighter f2 = GetFrontFighter(f, 240, f.gridYi_ , f.gridYi_, f.type_);
							if ( f2 != null && f2.CheckShortRange() == false) {
								continue;	//場所攻撃
							} 
							
						
							// If the nearest opponent within 240 is cavalry, the fighter attacks
							// at once. Type 2 then reloads and waits 30 frames, and the others
							// wait 10.
							Fighter f3 = GetFrontFighter(f, 240, f.gridYi_ , f.gridYi_, f.type_ == 0 ? 1 : 0);
							if ( f3 != null && f3.soldierType_ == actionType ) {
								f.ClearScript();
								
								f.actType_ = 0;
								AddCommandAttack(f, true, false);
								if (f.soldierType_ == 2) {
									f.AddCommandReload();
									f.AddCommandWait(30);
								}
								else {
									f.AddCommandWait(10);	
								}
							}
						}
						
					
						// The cavalry phase ends once no rider has offense left and none is still
						// in a charge script with ary[9] equal to 1.
						bool end = true;
						for (int i = 0;i < allFighters_.elementCount;i++) {
							Fighter f = (Fighter) allFighters_.elementData[i];
							if (f.soldierType_ != actionType) continue;
							int[] va = f.GetFirstScript();
							if (f.warOffense_ > 0 || (va != null && va[0] == 20 && va[9] == 1)) {
								end = false;
								break;
							}
						}
						if (end == true) {
							warMode_ =WARMODE_DAMAGE;
						}
					}
					//２画面追跡
					Fighter endP = null;
					Fighter endE = null;
					for (int i = 0;i < allFighters_.elementCount;i++) {
						Fighter f = (Fighter) allFighters_.elementData[i];
						if (f.soldierType_ != actionType) continue;
						if (f.type_ == Fighter.TYPE_PLAYER) {
							if (endP == null || endP.x_ < f.x_) endP = f;
						}
						if (f.type_ == Fighter.TYPE_ENEMY) {
							if (endE == null || f.x_ < endE.x_) endE = f;
						}
					}
					// Each camera follows its leading rider at two thirds of the gap, with offsets
					// 80 and 40, and only moves toward the enemy side, as in the arrow tracking
					// above.
					if (endP != null) {
						doubleCameraX_[Fighter.TYPE_PLAYER] = AppData.ClampMin( doubleCameraX_[Fighter.TYPE_PLAYER] + ((int) (endP.x_ - 80 - doubleCameraX_[Fighter.TYPE_PLAYER])) * 100 / 150, doubleCameraX_[Fighter.TYPE_PLAYER]);
					}
					if (endE != null) {
						doubleCameraX_[Fighter.TYPE_ENEMY] = AppData.ClampMax( doubleCameraX_[Fighter.TYPE_ENEMY] + ((int) (endE.x_ - 40 - doubleCameraX_[Fighter.TYPE_ENEMY])) * 100 / 150, doubleCameraX_[Fighter.TYPE_ENEMY]);
					}
				}
				
				// If either army's summed power reaches zero during an attack, the mode goes
				// straight to DAMAGE.
				frame_ ++;
				//軍隊が全滅した場合
				if (AppData.Sum(soldierPower_[Fighter.TYPE_PLAYER]) == 0 || AppData.Sum(soldierPower_[Fighter.TYPE_ENEMY]) == 0) {
					warMode_ = WARMODE_DAMAGE;
					frame_ = 10; //ダメージ待機
				}
			}
			//ダメージ割り振り
			else if (warMode_ == WARMODE_DAMAGE) {
				// DAMAGE is a 20-frame pause before FORMATION sets up the next group.
				if ( ++frame_ >= 20) {
					warMode_ = WARMODE_FORMATION;
				}
			}
			else if (warMode_ == WARMODE_END) {
				if ( ++frame_ >= 10) {
					// The winner is decided by whose power sum is zero. If both are zero the
					// player wins, because the enemy count is checked first; if neither is zero
					// the result is -1.
					int countP = AppData.Sum(soldierPower_[Fighter.TYPE_PLAYER]);
					int countE = AppData.Sum(soldierPower_[Fighter.TYPE_ENEMY]);
					//勝敗
					if (countE == 0) {
						warWinner_ = Fighter.TYPE_PLAYER;
					}
					else if (countP == 0) {
						warWinner_ = Fighter.TYPE_ENEMY;
					}
					else {
						warWinner_ = -1;
					}

					if (warWinner_ == 0) {
						apdat_.PlayJingle( 15 );
					}
					else if (warWinner_ == 1) {
						apdat_.PlayJingle(16);
					}

					//戦兵の場合は将の経験値を上げる
					if (lord_.type_ == LordData.NORMAL || lord_.type_ == LordData.LORD) {
						// Only for NORMAL and LORD lords, and only on an enemy win or a draw, is a
						// soldier power increase awarded.
						if (warWinner_ == 1 || warWinner_ == -1) {
							// exp is ints[5] × 48 + ints[6] × 4 + ints[7], and addExp is its
							// increase since the value stored in ints[47]. The eased range yields
							// range / 100 points, plus one more when AppData.Random(100) is below
							// range % 100. For example, a range of 250 gives 2, with a chance of
							// 3.
							int exp = apdat_.save_.ints[5] * 12 * 4 + apdat_.save_.ints[6] * 4 + apdat_.save_.ints[7];
							int addExp = exp - apdat_.save_.ints[47];
							int range = Graph.Easing(100, 500, 8, addExp, 0);
							int get = range / 100;
							if (AppData.Random(100) < range % 100) get ++;

							// Each soldier type whose power max is positive and below the limit
							// gets weight 100. RandomChoice returns -1 when none qualifies, and
							// then nothing is awarded.
							int[] gs = new int[4];
							for (int soldier = 0;soldier < 4;soldier ++) {
								int max = apdat_.lordGeneral_.GetSoldierPowerMax(soldier);
								if (max >= apdat_.lordGeneral_.GetSoldierPowerMaxLimit()) continue;
								if (max <= 0) continue;
								gs[soldier] = 100;
							}
							int choose = AppData.RandomChoice(gs);
							if (choose != -1) {
								int first = 0;
								if (apdat_.save_.ints[54] == 0) {
									first = 1;
								}

								//上限に達していないかチェック
								get = AppData.ClampMax(get, apdat_.lordGeneral_.GetSoldierPowerMaxLimit() - apdat_.lordGeneral_.GetSoldierPowerMax(choose));
								
								// The popup is queued only when some gain remains after capping at
								// the limit. ints[54] still increases whenever a type was chosen,
								// and the popup's last field is 1 only while ints[54] was 0.
								if (get > 0) {
									apdat_.AddPopupScriptBuffer(new int[]{23, choose, get, first}, -1, null);
								}
	
								apdat_.save_.ints[54] ++;
							}
							apdat_.save_.ints[47] = exp;
						}
					}
					
					if (lord_.type_ == LordData.LORD) {
						apdat_.save_.ints[53] = 86400 * 2;
					}
					
					ErasePet();
					ChangeState(STATE_RESULT);
					return true;
				}
			}
			
			if (warMode_ != WARMODE_END) {
				Fighter endP = GetEnd();
				Fighter endE = GetEndEnemy();
				// Outside END, both half-screen cameras are clamped between player rear - 40 and
				// enemy rear - 80. If a side has no fighter, its previous limit stays in effect.
				if (endP != null) cameraBeginLimit_ = (int) endP.x_ - 40;
				if (endE != null) cameraLastLimit_ = (int) endE.x_ - 120 + 40;

				for (int i = 0;i < doubleCameraX_.Length;i++) {
					doubleCameraX_[i] = AppData.Clamp( doubleCameraX_[i], cameraBeginLimit_, cameraLastLimit_);
				}
			}

			// This reset is what makes every mode's frame_ tests (== 5, == 15, > 60, and so on)
			// count from the frame it was entered.
			if (warMode_ != om) {
				frame_ = 0;
			}
			if (apdat_.IsPushSoftLabel(4)) {
				return Push(new SubForm(6));
			}
		}
		else if (state_ == STATE_RESULT) {
			// An open dialog in RESULT ends the form with FADE_END and discards the dialog.
			if (dialog_ != null) {
				fadeType_ = FADE_END;
				dialog_ = null;
				return true;
			}
			++ frame_;
			// On the first RESULT frame the winner's side is cleared and marches off toward the
			// far edge, with the camera centred on its head and split-screen mode off.
			if (frame_ == 1) {
				if (warWinner_ == 0) {
					Fighter head = GetHead(true);
					if (head != null) camX_ = (int) head.x_ - VIEW_W / 2;
					for (int i = 0;i < allFighters_.elementCount;i++) {
						Fighter f = (Fighter) allFighters_.elementData[i];
						if (f.type_ == Fighter.TYPE_PLAYER) {

							f.ClearScript();
							f.AddCommandMove(stage_.distance_, (int) f.z_, Fighter.MOVE_RESULT);
						}
					}
					doubleCameraMode_ = false;
				}
				else if (warWinner_ == 1) {
					Fighter head = GetHeadEnemy(true);
					if (head != null) camX_ = (int) head.x_ - VIEW_W / 2;
					for (int i = 0;i < allFighters_.elementCount;i++) {
						Fighter f = (Fighter) allFighters_.elementData[i];
						if (f.type_ == Fighter.TYPE_ENEMY) {
							f.ClearScript();
							f.AddCommandMove(0, (int) f.z_, Fighter.MOVE_RESULT);
						}
					}
					doubleCameraMode_ = false;
				}
				else if (warWinner_ == -1) {
					// On a draw, idle fighters put away, wait 5 frames and walk back to their own
					// edge (players to 0, enemies to distance_). Busy fighters are cleared and
					// walk back with MOVE_WAIT.
					for (int i = 0;i < allFighters_.elementCount;i++) {
						Fighter f = (Fighter) allFighters_.elementData[i];
						if (f.type_ != Fighter.TYPE_PLAYER && f.type_ != Fighter.TYPE_ENEMY) continue;
						int x = 0;
						if (f.type_ != Fighter.TYPE_PLAYER) x = stage_.distance_;
						if (f.script_.elementCount == 0) {
							f.AddCommandPut();
							f.AddCommandWait(5);
							f.AddCommandMove(x, (int) f.z_, Fighter.MOVE_PRACTICE);
						}
						else {
							f.ClearScript();
							f.AddCommandMove(x, (int) f.z_, Fighter.MOVE_WAIT);
						}
					}
				}
			}
			// Waits 60 frames, or 30 when warWinner_ is -99, then publishes the result and sets
			// the game form's next init state from the winner and the lord type.
			if ( warWinner_ != -99 ? frame_ >= 60 : frame_ >= 30) {
				apdat_.warResultLord_ = apdat_.warLord_;
				apdat_.warResult_ = warWinner_;
				if (warWinner_ == -1) {
					fadeType_ = FADE_END;
					apdat_.warLord_ = -1;
					apdat_.frmGame_.initState_ = GameForm.INIT_RETURN;
				}
				else if (warWinner_ == 0) {
					if (lord_.type_ == LordData.NORMAL || lord_.type_ == LordData.GAMEOVER || lord_.type_ == LordData.IKKO) {
						apdat_.save_.ints[13] = lord_.talker_;
						apdat_.ExecuteScript(lord_.GetWinScript(), true, null, null, 0);
					}
					fadeType_ = FADE_END;
					if (lord_.type_ == LordData.NORMAL) {
						apdat_.frmGame_.initState_ = GameForm.INIT_CORPS;
					}
					else if (lord_.type_ == LordData.MERCENARY) {
						apdat_.frmGame_.initState_ = GameForm.INIT_MERCENARY_REGIST;
					}
					else if (lord_.type_ == LordData.LORD) {
						apdat_.frmGame_.initState_ = GameForm.INIT_RETURN;
					}
					else if (lord_.type_ == LordData.GAMEOVER) {
						apdat_.frmGame_.initState_ = GameForm.INIT_CORPS;
					}
					else if (lord_.type_ == LordData.IKKO) {
						apdat_.frmGame_.initState_ = GameForm.INIT_CORPS;	//一向宗は通常の戦兵と同じにする
					}
				}
				else if (warWinner_ == 1) {
					if (lord_.CheckCorpsBattle()) {
						apdat_.ExecEvent(127);
					}
					apdat_.save_.ints[13] = lord_.talker_;
					apdat_.ExecuteScript(lord_.loseScript_, true, null, null, 0);
					fadeType_ = FADE_END;
					apdat_.frmGame_.initState_ = GameForm.INIT_RETURN;
					apdat_.warLord_ = -1;
				}
				
				// After an enemy win or a draw in a corps battle, event 171 fires if it has not
				// run yet; otherwise event 172 fires if it has not run yet.
				if (warWinner_ == -1 || warWinner_ == 1) {
					if (lord_.CheckCorpsBattle()) {
						if (apdat_.CheckAlreadyEvent(171) == false) {
							apdat_.ExecEvent(171);
						}
						else if (apdat_.CheckAlreadyEvent(172) == false) {
							apdat_.ExecEvent(172);
						}
					}
				}
			}
		}
		
		// Each fighter updates once per frame in reverse order; fighters whose Update returns
		// false are collected and removed only after flights and movement are done.
		Fighter current = null;
		FastVector removes = null;
		int index = -1;
		index = allFighters_.elementCount - 1;
		for (; index >= 0 ;index--) {
			Fighter f = current = (Fighter) allFighters_.elementData[index];
			bool alive = f.Update();
			if (!alive) {
				if (removes == null) removes = new FastVector();
				removes.AddElement(f);
			}
		}
		
		// Cavalry crossings are resolved only while cavalry (type 3) is acting in ATTACK, from
		// frame 5.
		if (state_ == STATE_MAIN && warMode_ == WARMODE_ATTACK && WARACTION_ORDER[currentFighter_] == 3 && frame_ >= 5) {
			// Gathers riders per side that are still in a charge (script id 20 with ary[9] set)
			// and still have offense left.
			FastVector[] choose = new FastVector[]{new FastVector(), new FastVector()};
			for (int i = 0;i < allFighters_.elementCount;i++) {
				Fighter f = (Fighter) allFighters_.elementData[i];
				if (f.soldierType_ != 3) continue;
				int[] ary = f.GetFirstScript();
				if (ary == null || ary[0] != 20 || ary[9] == 0 || f.warOffense_ == 0) continue;
				if (f.type_ == Fighter.TYPE_PLAYER) {
					choose[0].AddElement(f);
				}
				else if (f.type_ == Fighter.TYPE_ENEMY) {
					choose[1].AddElement( f );
				}
			}
			
			// A bubble sort puts the leading rider first: descending x for the player and
			// ascending x for the enemy. Leading riders therefore spend their offense first.
			for (int k = 0;k < choose.Length;k++) {
				for (int i = 0;i < choose[k].elementCount - 1;i ++) {
					for (int j = choose[k].elementCount - 1;j > i;j--) {
						Fighter f1 = (Fighter) choose[k].elementData[j-1];
						Fighter f2 = (Fighter) choose[k].elementData[j];
						if ((k == 0 && f1.x_ < f2.x_) ||
								k == 1 && f2.x_ < f1.x_) {
							AppData.ArrayChange( choose[k], j - 1, j);
						}
					}
				}
			}
			
			// done stores pair hashes, so a cavalry-against-cavalry crossing is resolved once per
			// frame even though both riders appear in the lists.
			FastVector done = new FastVector();
			for (int i = 0;i < choose.Length ;i++) {
				for (int j = 0;j < choose[i].elementCount;j++) {
					Fighter f = (Fighter) choose[i].elementData[j];
					if (f.hp_ <= 0) continue;
					
					// A rider more than 60 past the opposing rear ends its charge: ary[5] of the
					// charge script and warOffense_ are set to zero.
					bool end = false;
					//離れたら消滅
					if (i == 0) {
						Fighter endE = GetEndEnemy();
						if (endE == null || endE.x_ + 60 < f.x_) {
							end = true;
						}
					}
					else {
						Fighter endP = GetEnd();
						if (endP == null || f.x_ < endP.x_  - 60 ) {
							end = true;
						}
					}
					if (end == true) {
						int[] ary = f.GetFirstScript();
						if (ary != null && ary[0] == 20 && ary[9] == 1) {
							ary[5] = 0;
						}
						f.warOffense_ = 0;
					}
					else {
						//予測位置
						int zmins = GetGridZ( (int) f.z_ - 10);
						int zmaxs = GetGridZ( (int) f.z_ + 10);
						int xmins = GetGridX( (int) f.x_ - WARCAVALRY_SPEED);
						int xmaxs = GetGridX( (int) f.x_ + WARCAVALRY_SPEED);
						
						FastVector foes = null;
						FastVector be2s = null;
						for (int x = xmins;x <= xmaxs ; x++ ) {
							for (int z = zmins;z <= zmaxs ; z++) {
								FastVector flee = warGrid_[z][x];
								if (flee == null) continue;
								for (int k2 = 0;k2 < flee.elementCount;k2++) {
									Fighter f2 = (Fighter) flee.elementData[k2];
									if ( f.type_ == f2.type_ || f2.hp_ <= 0 ) continue;
									
									if ( JMath.Abs( f.z_ - f2.z_ ) > 10f ) continue;
		
									// Example: the rider at 100 with vx 12 and a foe at 108 with
									// vx -2 give ww1 = -8 and ww2 = 112 - 106 = 6; the sign
									// changes, so it is a hit.
									float ww1 = f.x_ - f2.x_;
									float ww2 = f.x_ + f.vx_ - (f2.x_ + f2.vx_);
									if (ww1 >= 0 && ww2 < 0 || ww2 >= 0 && ww1 < 0) {
										if (foes == null) foes = new FastVector();
										if (be2s == null) be2s = new FastVector();
										foes.AddElement(f2);
										be2s.AddElement(new JInteger((int) JMath.Abs( ww2 )));
									}
								}
							}
						}
						if (foes == null) continue;
	
						// Foes are bubble-sorted by descending |ww2|.
						for (int k3 = 0;k3 < foes.elementCount - 1;k3++) {
							for (int k4 = foes.elementCount - 1;k4 > k3;k4--) {
								if (((JInteger) be2s.elementData[k4 - 1]).IntValue() < ((JInteger) be2s.elementData[k4]).IntValue()) {
									AppData.ArrayChange(foes,k4 - 1, k4);
									AppData.ArrayChange(be2s, k4 - 1, k4);
								}
							}
						}

						for (int k2 = 0;k2 < foes.elementCount;k2++) {
							Fighter f2 = (Fighter) foes.elementData[k2];
							// Each id is shifted by 16 × type, so a player and enemy pair gives
							// the same value whichever rider is processed.
							long hash = f.id_ << f.type_ * 16 | f2.id_ << f2.type_ * 16;
							if (f2.soldierType_ == 3) {
								//処理済みリストをチェックする
								bool ok = false;
								for (int va = 0;va < done.elementCount;va++) {
									if ( ((JLong) done.elementData[va]).LongValue() == hash ) {
										ok = true;
										break;
									}
								}
								if (ok == true) continue;
							}
							
							
							int woffset = 1;
							if (f2.soldierType_ == 3) {
								woffset = 4;
							}
							
							// Damage per crossing is warOffenseMax_ divided by 1 (or by 4 against
							// cavalry), at least 1, capped by the offense left and by the target's
							// hp. Example: max 40 and 25 left give 25 against infantry, or 10
							// against cavalry. Only cavalry deal return damage.
							int w = AppData.ClampMax( AppData.ClampMin( f.warOffenseMax_ / woffset , 1) , f.warOffense_);
							if (f2.hp_ < w) w = f2.hp_;
							
							int l = 0;
							if (f2.soldierType_ == 3) {
								l = AppData.ClampMax( AppData.ClampMin( f2.warOffenseMax_ / woffset, 1), f2.warOffense_);
							}
							if (f.hp_ < l) l = f.hp_;
							if (w == 0 && l == 0) continue;
							
							if (f2.soldierType_ == 3) {
								done.AddElement(new JLong( hash ));
							}
							// Each hit spends offense and applies damage. A target that is not
							// short range and has an attack in its script is interrupted with a
							// 10-frame damage command.
							if (w > 0) {
								f.warOffense_ = AppData.ClampMin( f.warOffense_ - w ,0);
								f2.Damage(w, false, true, true, f, null);
								if (f2.CheckShortRange() == false) {
									if ( f2.SearchScript(Fighter.SCR_ATTACK) != -1) {
										f2.ClearScript();
										f2.AddCommandDamage(10);
									}
								}
							}
							if (l > 0) {
								f2.warOffense_ = AppData.ClampMin (f2.warOffense_ - l, 0);
								f.Damage(l, false, true, true, f2, null);
								if (f.CheckShortRange() == false) {
									if ( f.SearchScript(Fighter.SCR_ATTACK) != -1) {
										f.ClearScript();
										f.AddCommandDamage(10);
									}
								}
							}
							
							// A surviving rider's charge script ary[5] is recomputed after the
							// hits: 0 when its offense is spent, otherwise eased between 800 and
							// 1600 by the offense remaining.
							if (f2 != null && f2.soldierType_ == 3 && f2.hp_ > 0) {
								int[] ary = f2.GetFirstScript();
								if (f2.warOffense_ == 0) {
									ary[5] = 0;
								}
								else {
									ary[5] = Graph.Easing( 800 , 1600, f2.warOffenseMax_, f2.warOffense_, 0);
								}
							}
						}
						
						if (f != null && f.hp_ > 0) {
							int[] ary = f.GetFirstScript();
							if (f.warOffense_ == 0) {
								ary[5] = 0;
							}
							else {
								ary[5] = Graph.Easing( 800 , 1600, f.warOffenseMax_, f.warOffense_, 0);
							}
						}
					}
				}
			}
		}
		
		
		//飛翔する矢
		for ( int i = flights_.elementCount - 1; i >= 0 ; i--) {
			// Only flights in NORMAL mode can hit. Iterating from the end lets RemoveElementAt
			// drop the current flight without skipping the next one.
			Flight f = (Flight) flights_.elementData[i];
			if (f.mode_ != Flight.NORMAL) continue;
			
			// The sweep covers the box from the current position to the next step, padded by 5 in
			// z and converted to grid cells.
			float x = f.x_ + f.vx_;
			float z = f.z_ + f.vz_;
			float h = f.h_ + f.vh_;
			int zmin,zmax;
			if (f.z_ <= z) {
				zmin = (int) f.z_;
				zmax = (int) z;
			}
			else {
				zmin = (int) z;
				zmax = (int) f.z_;
			}
			int xmin,xmax;
			if (f.x_ <= x) {
				xmin = (int) f.x_;
				xmax = (int) x;
			}
			else {
				xmin = (int) x;
				xmax = (int) f.x_;
			}
			
			int minXi = GetGridX(xmin);
			int maxXi = GetGridX(xmax);
			int minZi = GetGridZ(zmin - 5);
			int maxZi = GetGridZ(zmax + 5);
			
			//弓騎は伏兵を行う
			bool lurkHit = CheckWarMode() && JMath.Abs( f.gravity_ ) >= 0.001f;
			
			// lurkHit is on when CheckWarMode() is true and the flight has gravity. Then a fighter
			// is skipped if the flight's next height is above the fighter's h_ + 25 (23 in STAND2,
			// 30 in GUARD).
			Fighter target = null;
			float distance = float.MaxValue;
			for (int y = minZi;y <= maxZi;y++) {
				for (int x2 = minXi;x2 <= maxXi;x2++) {
					FastVector farray = warGrid_[y][x2];
					if (farray == null) continue;
					for (int k = 0;k < farray.elementCount;k++) {
						Fighter f2 = (Fighter) farray.elementData[k];
						if (f2.type_ == Fighter.TYPE_OTHER) continue;
						//同種の場合以外
						if ( f2.hp_ <= 0 || f.shooter_.type_ == f2.type_) continue;
						// The flight ignores fighters it has already passed or will not reach this
						// step. Before its first scan it also ignores anyone behind the shooter.
						// The closest fighter within 15 in z is chosen.
						if (f.toDir_ == Flight.DIR_RIGHT) {
							if ( (f.collision_ && f2.x_ < f.x_) || (x <= f2.x_ + f2.vx_)) continue;
							if ( f.collision_ == false && f2.x_ < f.shooter_.x_ ) continue;
						}
						else {
							if ( (f.collision_ && f.x_ < f2.x_) || (f2.x_ + f2.vx_ <= x)) continue;
							if ( f.collision_ == false && f2.x_ > f.shooter_.x_) continue;
						}
						if (lurkHit == true) {
							int va = 25;
							if (f2.posture_ == Fighter.POSTURE_STAND2) {
								va = 23;
							}
							else if (f2.posture_ == Fighter.POSTURE_GUARD) {
								va = 30;
							}
							if ( f2.h_ +va < h) continue;
						}
						
						float far = FastMath.Abs( f2.z_ - f.z_);
						if ( far < 15 && far < distance) {
							distance = far;
							target = f2;
						}
					}
				}
			}
			// Setting collision_ after the first scan switches the behind test from the shooter's
			// x to the flight's own x.
			f.collision_ = true;
			if (target != null) {
				// A flight is deflected by FLIGHT_GUARD, by an F_GUARD item in slot 2, by
				// FLIGHT_GUARD_ROUTED against type-0 flights, or by FLIGHT_GUARD_ANUGLES against
				// S_ANGULAR flights. A shield item marks a full block with no guard animation.
				FlightData flight = apdat_.flightData_[f.modelId_];
				int soldier = target.GetSkillType();	//	対抗系スキル判断用
				ItemData e = target.GetEquip(2);
				//敵が武将で盾持ちの場合は対象外 / 対抗スキル持ち
				if (soldier == SkillData.FLIGHT_GUARD || (e != null && e.Check(ItemData.F_GUARD) || (soldier == SkillData.FLIGHT_GUARD_ROUTED && flight.type_ == 0 || soldier == SkillData.FLIGHT_GUARD_ANUGLES && flight.Check(FlightData.S_ANGULAR)))) {
					apdat_.PlaySe(18);
					bool guard = true;
					if (e != null && e.Check(ItemData.F_GUARD)) {
						guard = false;	//盾持ちの場合は完全防御
					}
					
					// A deflected flight is lifted to at least height 22 and falls in mode 1. Type
					// 0 keeps a fifth of its speed with triple gravity and vh 6; the others keep
					// half with vh 4.
					int jump = 0;
					if (f.h_ < jump + 22) {
						f.h_ = jump + 22;
					}
					if (flight.type_ == 0) {
						f.mode_ = 1;
						f.frame_ = 0;
						f.vh_ = 6;
						f.vx_ /= 5;
						f.vz_ /= 5;
						f.gravity_ *= 3;
					}
					else {
						f.mode_ = 1;
						f.frame_ = 0;
						f.vh_ = 4;
						f.vx_ /= 2;
						f.vz_ /= 2;
					}
					
					//防御が無い場合はガード行動を取る
					if (guard == true && target.script_.elementCount == 0) {
						// An idle target guards for 4 frames if its type is acting and 15
						// otherwise. A target whose first script id is 0 swaps it for a 4-frame
						// guard.
						if (WARACTION_ORDER[currentFighter_] == target.soldierType_) {
							target.AddCommandGuard(4);
						}
						else {
							target.AddCommandGuard(15);
						}
					}
					//待機でガードと読み合う
					else if (guard == true){
						int[] ary = target.GetFirstScript();
						if (ary[0] == 0) {
							target.ClearScript();
							target.AddCommandGuard(4);
						}
					}
				}
				else {
					// A hit damages the target with the shooter's offense against it, adds an
					// explosion effect for explosive models and removes the flight at once.
					if (apdat_.flightData_[f.modelId_].CheckExplosion()) AddEffectExplosion( (int) f.x_, (int) (-f.z_ - f.h_), (int)((target.z_ - 1) * 100), 4);
					target.Damage(f.shooter_.CalcTargetOffense(target, f.offense_), f.critical_, true, null, f);
					flights_.RemoveElementAt(i);
					continue;
				}
			}
		}
		
		
		// Falling flights (mode 1) land in mode 2 once h_ reaches 0. Landed and falling flights
		// are removed after 200 frames.
		for ( int i = flights_.elementCount - 1;i >= 0; i--) {
			Flight f = (Flight) flights_.elementData[i];
			
			f.Update();
			if ( f.mode_ == 2) {
				if ( f.frame_ > 200) {
					flights_.RemoveElementAt(i);
					continue;
				}
			}
			else if ( f.mode_ == 1) {
				int ground = 0;
				if ( f.h_ <= ground) {
					f.h_ = ground;
					f.mode_ = 2;
					f.gravity_ = 0;
					f.vx_ = f.vz_ = f.vh_ = 0;
				}
				if ( f.frame_ > 200) {
					flights_.RemoveElementAt(i);
					continue;
				}
			}
			else if ( f.toDir_ == Flight.DIR_RIGHT) {
				// An arrow past the opposing rear is dropped once it leaves the camera area: more
				// than 140 beyond the player camera, or more than 20 before the enemy camera.
				Fighter e = GetEndEnemy();
				if (e == null || e.x_ < f.x_) {
					if ( doubleCameraX_[0] + 140 < f.x_) {
						flights_.RemoveElementAt(i);
						continue;
					}
				}
			}
			else if ( f.toDir_ == Flight.DIR_LEFT) {
				Fighter e = GetEnd();
				if (e == null || f.x_ < e.x_) {
					if ( f.x_ < doubleCameraX_[1] - 20) {
						flights_.RemoveElementAt(i);
						continue;
					}
				}
			}

			// Any flight more than 20 outside the stage or below ground is removed.
			if ( f.x_ < -20 || stage_.distance_ + 20 < f.x_ || f.h_ < 0) {
				flights_.RemoveElementAt(i);
			}
		}
		
		// Move runs for every fighter after the flights. A false return adds the fighter to the
		// same removal list as Update failures.
		index = allFighters_.elementCount - 1;
		for (; index >= 0 ;index--) {
			Fighter f = current = (Fighter) allFighters_.elementData[index];
			bool moved = f.Move();
			if (!moved) {
				if (removes == null) removes = new FastVector();
				removes.AddElement(f);
			}
		}

		//消滅したキャラクターの除去
		if (removes != null) {
			for ( int r = 0 ;r < removes.elementCount ; r++ ) {
			// Exceptions from RemoveFighter are caught and ignored, so the remaining removals
			// still run.
			try {
				RemoveFighter((Fighter) removes.elementData[r]);
			} catch (System.Exception) {
			}
			}
		}
		
		// pop_ entries fly on a simple arc: x and h advance by their velocities and vh drops by 2
		// per frame, so vh 10 rises 10, 8, 6 and so on until h goes below 0 and the entry is
		// removed.
		index = pop_.elementCount - 1;
		for (; index >= 0 ;index--) {
			Fighter f = current = (Fighter) pop_.elementData[index];
			f.frame_ ++;
			f.x_ += f.vx_;
			f.h_ += f.vh_;
			f.vh_ -= 2;
			int ground = 0;
			if ( f.h_ < ground) {
				pop_.RemoveElementAt(index);
			}
		}

		UpdateTactics();
		
		//陣形変更状態
		for ( int player = 0;player < 2;player++) {
			// For each side and each of the four types with tactics, the displayed tactic advances
			// every 20 frames and wraps. A list of 3 shows 0, 1, 2, 0.
			for ( int type = 0;type < 4;type++) {
				if (tacticsList_[player][type].Length <= 0) continue;
				tacticsFrame_[player][type] ++;
				if (tacticsFrame_[player][type] >= 20) {
					tacticsCurrent_[player][type] = (tacticsCurrent_[player][type] + 1 ) % tacticsList_[player][type].Length;
					tacticsFrame_[player][type] = 0; 
				}
			}
		}
		
		return true;
	}
}
}
