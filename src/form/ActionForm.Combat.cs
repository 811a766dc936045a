/*
 * Runs the battle screen's combat logic: per-round reset of fighters, mapping positions to grid
 * cells, damage and healing of each side's troop pools, removing defeated fighters, building
 * formations, finding the nearest fighter ahead, choosing attack motions, rebuilding tactics
 * lists, drawing the corps info panel and queuing screen script commands. Troop state lives in
 * arrays indexed [lordIndex][soldierType], where index 0 is the player side (fighter type_ 0) and
 * 1 is every other type. ResetFormation stores each fighter's battleX_/battleZ_ and grid slot
 * (xi_, yi_). SetWarActionGroup later returns fighters to those stored positions, and GetFighter
 * finds fighters by that slot.
 */
namespace form {
	using System;
	using main;
	using sound;
	using battle;
	using data;
	using surface;
	using connection;
	using bririlin.input;
	using bririlin.resource;
	using bririlin.surface;
	using bririlin.unity.io;
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using bririlin.unity.input;
	using bririlin.unity.graph;
	using bririlin.unity.surface;
	/*
	 * 戦闘画面
	 */
	public partial class ActionForm:MyFormBase {
		/// <summary>
		/// Damage and Heal use this check to return early outside states 0 to 3. Death uses it to
		/// choose where a fleeing partner goes.
		/// </summary>
		private bool CheckWarMode() {
			//戦闘画面かどうか。
			return state_ == 0 || state_ == 1 || state_ == 2 || state_ == 3;
		}

		/// <summary>
		/// Starts a new action round for the fighter at index order. It zeroes all damage tallies
		/// and flash counters. Every fighter in allFighters_ loses its target and action, goes back
		/// to the battleX_/battleZ_ stored by ResetFormation, and faces its side's direction (type_
		/// 0 faces 1, all others face 3).
		/// </summary>
		private void SetWarActionGroup(int order) {
			currentFighter_ = order;
			currentFighterFrame_ = 0;
			warMode_ = 1;
			warFrontLine_ = -1;
			warAttackTime_ = -1;
			warAttackCount_ = 0;
			AppData.ArrayInit(warDamage_, 0);
			AppData.ArrayInit(warDamageFrame_, 0);
			AppData.ArrayInit(soldierDamage_, 0);
			AppData.ArrayInit(soldierDamageFrame_, 0);
			for (int i = 0; i < allFighters_.elementCount; i++) {
				Fighter ftr = (Fighter) allFighters_.elementData[i];
				ftr.actTarget_ = -1;
				ftr.actType_ = -1;
				ftr.counterAttack_ = false;
				ftr.x_ = ftr.battleX_;
				ftr.z_ = ftr.battleZ_;
				if (ftr.type_ == 0) {
					ftr.dir_ = 1;
				} else {
					ftr.dir_ = 3;
				}
				ftr.ClearScript();
			}
		}

		/**
		 * 座標からグリッドを取得する。
		 */
		internal int[] GetGrid(int x, int z) {
			// Returns the same getGrid_result array on every call, so a second call overwrites the
			// first result. warGrid_ is indexed [z][x]. x is clamped to the column count of row 0
			// and z to the row count; with 10 columns, x = -3 gives 0 and x = 15 gives 9.
			getGrid_result[0] = AppData.Clamp(x, 0, warGrid_[0].Length- 1);
			getGrid_result[1] = AppData.Clamp(z, 0, warGrid_.Length - 1);
			return getGrid_result;
		}

		/**
		 * Ｘ座標からグリッドＸ軸を取得する。
		 */
		internal int GetGridX(int x) {
			// Only clamps to the valid column range; the value is not scaled. GetFrontFighter
			// passes x_ plus or minus a range here.
			return AppData.Clamp(x, 0, warGrid_[0].Length - 1);
		}

		/**
		 * Ｚ座標からグリッドＺ軸を取得する。
		 */
		internal int GetGridZ(int z) {
			// Only clamps to the valid row range of warGrid_.
			return AppData.Clamp(z, 0, warGrid_.Length - 1);
		}

		/**
		 * 兵を傷つけて、それをPowerの値に反映させる。
		 */
		public void Damage(Fighter fighter, int value) {
			//戦闘画面でなければ何もしない。
			if (CheckWarMode() == false) {
				return;
			}
			//キャラクターが、プレイヤーならば0かエネミーならば1。
			int lordIndex = fighter.type_ == 0 ? 0 : 1;
			//何の兵種か？
			int soldierType = fighter.soldierType_;
			//
			LordData lord = warLords_[lordIndex];
			//ＨＰを軍総合力から消す。
			soldierHp_[lordIndex][soldierType] = AppData.ClampMin(soldierHp_[lordIndex][soldierType] - value, 0);
			//軍総合力を計算。
			int power = soldierPowerMax_[lordIndex][soldierType] * soldierHp_[lordIndex][soldierType] / soldierHpBegin_[lordIndex][soldierType];
			// Power is proportional to remaining HP. Example: soldierPowerMax_ 100,
			// soldierHpBegin_ 500 and HP left 3 give 100*3/500 = 0, which is raised to 1 because
			// troops remain. Power reaches 0 only when HP is 0, and the HP clamp above keeps it
			// from going negative.
			if (soldierHp_[lordIndex][soldierType] > 0) {
				power = AppData.ClampMin(power, 1);
			}
			//影響値。
			int damagePower = soldierPower_[lordIndex][soldierType] - power;
			//どれだけ被ったか。
			soldierDamage_[lordIndex][soldierType] += damagePower;
			//戦力を更新する。
			soldierPower_[lordIndex][soldierType] = power;
			
			if (damagePower > 0) {
				soldierDamageFrame_[lordIndex][soldierType] = 2;
			}
			//どれだけ被ったか。
			warDamage_[lordIndex] += value;
			if (value > 0) {
				warDamageFrame_[lordIndex] = 1;
			}
			//戦闘した回数を加算する。	
			warAttackCount_ ++;
			// Only when event 184 is not yet recorded, the enemy side was hit and no explanation
			// is pending: if the enemy power summed over all soldier types is 0 or less,
			// damageExplainFrame_ is set to 15.
			if (apdat_.CheckAlreadyEvent(184) == false && lordIndex == 1 && damageExplainFrame_ == 0) {
				if (AppData.Sum(soldierPower_[1]) <= 0) {
					damageExplainFrame_ = 15;
				}
			}
		}
	
		/// <summary>
		/// Mirrors Damage but adds HP, capped at soldierHpBegin_. It uses the same power formula
		/// with the same minimum of 1. It leaves the damage tallies, flash frames and
		/// warAttackCount_ unchanged.
		/// </summary>
		public void Heal(Fighter fighter, int value) {
			//戦闘画面でなければ何もしない。
			if (CheckWarMode() == false) {
				return;
			}
			//キャラクターが、プレイヤーならば0かエネミーならば1。
			int lordIndex = fighter.type_ == 0 ? 0 : 1;
			//何の兵種か？
			int soldierType = fighter.soldierType_;
			//ＨＰを軍総合力に戻す。
			soldierHp_[lordIndex][soldierType] = AppData.ClampMax(soldierHp_[lordIndex][soldierType] + value, soldierHpBegin_[lordIndex][soldierType]);
			//軍総合力を計算。
			int power = soldierPowerMax_[lordIndex][soldierType] * soldierHp_[lordIndex][soldierType] / soldierHpBegin_[lordIndex][soldierType];
			if (soldierHp_[lordIndex][soldierType] > 0) {
				power = AppData.ClampMin(power, 1);
			}
			//どれだけ回復したか。
			soldierPower_[lordIndex][soldierType] = power;
		}
	
		/////////////////////////////////
		//軍に関係する。
		/////////////////////////////////
		public Fighter Death(Fighter fighter) {
			// Plays sound 11, deals with any partner, then knocks the fighter out. It clears its
			// script, sets state 3, gives it horizontal speed 5 and upward speed 15, removes it
			// from the field and adds it to pop_. The same fighter is returned.
			apdat_.PlaySe(11);
			//相方が居たら逃がす。
			if (fighter.partner_ != null) {
				Fighter pet = fighter.partner_;
				// A ridden partner is first moved to the rider's position and facing, so it leaves
				// from where the rider fell.
				if (pet.CheckRideOn()) {
					pet.dir_ = fighter.dir_;
					pet.x_ = fighter.x_;
					pet.z_ = fighter.z_;
				}
				int[] script = fighter.GetFirstScript();
				if (CheckWarMode()) {
					// Script fields 3 and 5 are divided by 100 before being passed to
					// AddCommandMove. After the move the partner is removed. With any other first
					// script, or none, the partner gets no commands here during battle.
					if (script != null && (script[0] == 0 || script[0] == 20)) {
						//発進待ちスクリプトや座標のスクリプトであれば、
						//指定された場所まで連れて行く。
						pet.dir_ = fighter.dir_;
						pet.AddCommandMove(script[1], script[2], script[3] / 100, script[4], script[5]/100);
						pet.AddCommandRemove();
					}
				} else {
					//戦闘画面でなければ、そこから逃げる。
					//画面の端まで行ったら消す。
					if (fighter.type_ == 0) {
						pet.dir_ = 3;
						pet.AddCommandMove(camX_ - 30, ((int) pet.z_), 5);
					} else {
						pet.dir_ = 1;
						pet.AddCommandMove(camX_ + VIEW_W + 30, ((int) pet.z_), 5);
					}
					pet.AddCommandRemove();
				}
			} 
			fighter.ClearScript();
			fighter.ChangeState(3);
			fighter.vx_ = 5;//NOLIMIT
			fighter.vh_ = 15;
			// Facing 1 looks toward larger x, as GetFrontFighter shows. Negating vx therefore
			// throws the fighter backward, away from the way it faced.
			if (fighter.dir_ == 1) {
				fighter.vx_ = -fighter.vx_;
			}
			RemoveFighter(fighter);
			pop_.AddElement(fighter);
			return fighter;
		}

		/// <summary>
		/// Side 1 searches enemies_; any other value searches players_. Fighters of type_ 2 are
		/// skipped. The match is on the formation slot set by ResetFormation (xi_ is the rank, yi_
		/// the position in it). Returns the first match, or null.
		/// </summary>
		public Fighter GetFighter(int side, int xi, int yi) {
			FastVector fighters = players_;
			if (side == 1) {
				fighters = enemies_;
			}
			for (int i = 0; i < fighters.elementCount; i ++) {
				Fighter fighter = (Fighter) fighters.elementData[i];
				if (fighter.type_ == 2) {
					continue;
				}
				if (fighter.xi_ == xi && fighter.yi_ == yi) {
					return fighter;
				}
			}
			return null;
		}

		/*
		 * 戦闘時間の進行を設定する。
		 */
		internal void SetWarTime(int turn) {
			// Turn 0 sets date_ and startDate_ together. Turns 1 and 2 copy the current date_ into
			// showDate_ before moving on. Turn 3 sets showDate_ to TIMEZONE_NIGHT instead of
			// copying. Any other turn value changes nothing.
			if (turn == 0) {//昼
				date_ = startDate_ = 440;
			} else if (turn == 1) {//夕
				showDate_ = date_;
				date_ = 930;
			} else if (turn == 2) {//夜
				showDate_ = date_;
				date_ = TIMEZONE_NIGHT;
			} else if (turn == 3) {//朝
				date_ = 1290;
				showDate_ = TIMEZONE_NIGHT; 
			}
		}

		internal void UpdateTactics() {
			// Rebuilds the tactics of both sides for soldier types 0 to 3. When the rebuild
			// returns ids and icon positions exist, one effect per id is spawned at that type's
			// icon. Each effect is passed an extra offset of -j*10 and a drift of (3, -12), with x
			// mirrored for the enemy side.
			for (int lord = 0; lord < 2; lord ++) {
				for (int type = 0; type < 4; type ++) {
					int[] effects = UpdateTactics(lord, type);
					if (effects == null) {
						continue;
					}
					if (tacticsIconPosition_ == null) {
						continue;
					}
					int xv = 3;
					int yv = -12;
					if (lord == 1) {
						xv = -xv;
					}
					for (int j = 0; j < effects.Length; j ++) {
						AddEffectTactics(tacticsIconPosition_[lord][type][0], tacticsIconPosition_[lord][type][1],
						apdat_.skillData_[effects[j]].icon_, -j * 10, xv, yv);
					}
				}
			}
		}

		internal int[] UpdateTactics(int lord, int soldierType) {
			// tacticsTable_[lord][soldierType] is indexed by skill type_ and reset to -1. For each
			// fighter of this soldier type whose skill passes Check(2), the highest id_ per skill
			// type is kept. Example: skills of type 1 with ids 7 and 12 leave value[1] = 12.
			int[] value = tacticsTable_[lord][soldierType];
			AppData.ArrayInit(value, - 1);
			//指定兵種のスキル一覧の適用範囲を作成する。
			int lordIndex = lord == 0 ? 0 : 1;
			for (int i = 0; i < fighters_[lordIndex].elementCount; i ++) {
				Fighter fighter = (Fighter) fighters_[lordIndex].elementData[i];
				if (fighter.soldierType_ != soldierType) {
					continue;
				}
				SkillData skill = fighter.GetSkill();
				if (skill == null || skill.Check(2) == false) {
					continue;
				}
				if (value[skill.type_] < skill.id_) {
					value[skill.type_] = skill.id_;
				}
			}

			//更新するリストを作成する。
			int[] update = updateTactics_list;
			int updateCount = 0;
			for (int j = 0; j < value.Length; j ++) {
				if (value[j] == - 1) {
					continue;
				}
				update[updateCount] = value[j];
				updateCount ++;
			}
			//プラスエフェクト用リストを作成する。（引いた集合を求める。）
			FastVector result = updateTactics_result;
			// result is a reused field, emptied before each rebuild. It collects the ids in the
			// previous tacticsList_ that are missing from the rebuilt list.
			if (result.elementCount > 0) {
				result.RemoveAllElements();
			}
			int[] list = tacticsList_[lord][soldierType];
			for (int j = 0; j < list.Length; j ++) {
				int next = list[j];
				bool existed = false;
				for (int k = 0; k < updateCount; k ++) {
					if (update[k] == next) {
						existed = true;
						break;
					}
				}
				if (existed) {
					continue;
				}
				result.AddElement(new java.lang.JInteger(next));
			}
			//現在指している陣法をチェックする。
			int current = - 1;
			if (0 <= tacticsCurrent_[lord][soldierType] && tacticsCurrent_[lord][soldierType] < list.Length) {
				current = list[tacticsCurrent_[lord][soldierType]];
			}

			//新しい陣法リストを割り当てる。
			if (list.Length != updateCount) {
				tacticsList_[lord][soldierType] = new int[updateCount];
			}
			for (int j = 0; j < updateCount; j ++) {
				tacticsList_[lord][soldierType][j] = update[j];
			}
			//なんの陣法にカーソルをあてるか？
			int toSelect = - 1;
			for (int j = 0; j < updateCount; j ++) {
				if (update[j] == current) {
					toSelect = j;
					break;
				}
			}
			//最もデフォルトっぽいもの
			if (toSelect == - 1) {
				tacticsCurrent_[lord][soldierType] = 0;
				tacticsFrame_[lord][soldierType] = 0;
			} else {
				tacticsCurrent_[lord][soldierType] = toSelect;
			}
			
			// Null means no id was dropped, and UpdateTactics() then spawns no effects for this
			// type.
			if (result.elementCount == 0) {
				return null;
			}
			return apdat_.IntegerVectorToIntAry(result);
		}
		
		//相方が居ないか倒れたペットを取り除く。
		private void ErasePet() {
			// Walks fighters_[2] from the end. Only characters passing Check(8) are candidates,
			// and each is removed when it has no partner or its partner's hp_ is 0 or less.
			for (int i = fighters_[2].elementCount - 1; i >= 0; i --) {
				Fighter fighter = ((Fighter) fighters_[2].elementData[i]);
				Character character = fighter.GetCharacter();
				if (character.Check(8)) {
					if (fighter.partner_ == null || fighter.partner_.hp_ <= 0) {
						RemoveFighter(fighter);
					}
				}
			}
		}
	
		/// <summary>
		/// For each side, fighters are bucketed by soldierType_ (which must be 0 to 3).
		/// GetFormationRanks splits each bucket into ranks, and the ranks are joined in type order
		/// 0, 2, 1, 3. Rank index i becomes the x offset and xi_, and the slot from
		/// POSITIONS/POSITIONS2 becomes yi_.
		/// </summary>
		private void ResetFormation() {
			for (int lord = 0; lord < 2; lord ++) {
				FastVector party = lord == 0 ? players_ : enemies_;
				FastVector[] ranks = new FastVector[4];
				for (int j = 0; j < ranks.Length; j++) {
					ranks[j] = new FastVector();
				}
				for (int i = 0; i < party.elementCount; i ++) {
					Fighter fighter = (Fighter) party.elementData[i];
					ranks[fighter.soldierType_].AddElement(fighter);
				}
				FastVector[] formation = new FastVector[ranks.Length];
				for (int i = 0; i < ranks.Length ; i++) {
					formation[i] = GetFormationRanks(ranks[i]);
				}
				FastVector conbined = new FastVector();
				for (int i = 0; i < formation[0].elementCount; i++) {
					conbined.AddElement(formation[0].elementData[i]);
				}
				for (int i = 0; i < formation[2].elementCount; i++) {
					conbined.AddElement(formation[2].elementData[i]);
				}
				for (int i = 0; i < formation[1].elementCount; i++) {
					conbined.AddElement(formation[1].elementData[i]);
				}
				for (int i = 0; i < formation[3].elementCount; i++) {
					conbined.AddElement(formation[3].elementData[i]);
				}
				int biasViewX = 0;
				// The player side is centred 250 units left of the stage midpoint and the enemy
				// side 250 units right. Example: distance_ 1000 puts them at 250 and 750 before
				// the per-slot offsets.
				int centerViewX = stage_.distance_ /  2;
				//布陣並べ替え中発生する、武力のＣａｓｔ結果の保存用一時変数。
				int[] buffer = new int[stage_.lines_]; //NOLIMIT;
				//そして今度は別の場所を使って配置を行う。
				for (int i = 0; i < conbined.elementCount; i ++) {
					FastVector rank = (FastVector) conbined.elementData[i];
					for (int j = 0;j < rank.elementCount ; j++) {
						Fighter fighter = (Fighter) rank.elementData[j];
						Character character = fighter.GetCharacter();
						// Placement key within a rank: status 4 times 5, minus durability, plus
						// 10000 when Check(128) fails. Example: status 20 and durability 3 give
						// 97, or 10097 without that flag.
						int power = fighter.GetStatus(4) * 5 - fighter.GetDurability();
						if (character.Check(128) == false) {
							power += 10000;//前に立つべき個体の定義はここです。
						}
			    	            buffer[j] = power;
					}
					//ソートを行う。
					for (int k = 0; k < rank.elementCount - 1; k++) {
						for (int l = rank.elementCount - 1; l > k; l--) {
							if (buffer[l - 1] < buffer[l]) {
								AppData.ArrayChange(buffer, l - 1, l);
								AppData.ArrayChange(rank, l - 1, l);
							}
						}
					}
					//配置を配列に従う。
					int[] positions = null;
					// A 5-line stage uses POSITIONS, any other uses POSITIONS2. The row is chosen
					// by rank size, and positions[j] is the slot k for the j-th fighter after
					// sorting.
					if (stage_.lines_ == 5) {
						positions = POSITIONS[rank.elementCount - 1];
					} else {
						positions = POSITIONS2[rank.elementCount - 1];
					}
					for (int j = 0; j < rank.elementCount; j++) {
						Fighter fighter = (Fighter) rank.elementData[j];
						int k = positions[j];
						if (fighter.type_ == 0) {
							fighter.dir_ = 1;
						} else {
							fighter.dir_ = 3;
						}
						int[] pos = this.GetFormationPosition(i, k, fighter.dir_, stage_.lines_);
						int biasX = pos[0];
						int biasZ = pos[1];
						if (lord == 0) {
							fighter.x_ = centerViewX - 250 + biasX;
						} else {
							fighter.x_ = centerViewX + 250 + biasX;
						}
						fighter.z_ = biasZ;
						fighter.flag_ |= 2;
						fighter.xi_ = i;
						fighter.yi_ = k;
						//射撃兵は下がる。
						if (fighter.soldierType_ == 3) {
							if (lord == 0) {
								fighter.x_ -= biasViewX;
							} else {
								fighter.x_ += biasViewX;
							}
						}
						// These stored coordinates are where SetWarActionGroup puts the fighter
						// back at the start of every round.
						fighter.battleX_ = fighter.x_;
						fighter.battleZ_ = fighter.z_;
						fighter.actType_ = -1;
						fighter.ClearScript();
						fighter.ChangeState(0);
					}
					//射撃兵の奥行きばかり増える。
					if (rank.elementCount > 0) {
						if (((Fighter) rank.elementData[0]).soldierType_ == 3) {
							biasViewX += 2;//NOLIMIT
						}
					}
				}
			}

		}

		/**
		 * 兵を武力順に並べ、列ごとに分けた配置を得る。
		 */
		private FastVector GetFormationRanks(FastVector fighters) {
			
			//列数
			int lines = stage_.lines_;
			
			//武力の数値だけを一時的に保存するやつ。
			int[] power = new int[fighters.elementCount];

			//武力の数値だけを取り出す。
			for (int i = 0; i < fighters.elementCount; i ++) {
				// Key: status 4 times 10, minus durability. The bubble sort below is ascending, so
				// the weakest fighter comes first. The caller's vector is reordered and later
				// edited in place.
				Fighter fighter = (Fighter) fighters.elementData[i];
				int powerValue = fighter.GetStatus(4);
				int badge = fighter.GetDurability();
				int sortValue = powerValue * 10 - badge;//バッジを引く
				power[i] = sortValue;
			}
			//並び替えを行う。
			for (int i = 0; i < power.Length - 1; i ++) {
				for (int j = power.Length - 1; j > i; j --) {
					if (power[j - 1] > power[j]) {
						AppData.ArrayChange(power, j - 1, j);
						AppData.ArrayChange(fighters, j - 1, j);
					}
				}
			}
			FastVector[] rank3 = new FastVector[3];
			for (int i = 0; i < rank3.Length; i ++) {
				rank3[i] = new FastVector();
			}
			
			//並び替え後の配列から、配置の指定があるやつを連れて来る。
			for (int i = 0; i < fighters.elementCount; i++) {
				// Fighters with a fixed formation_ of 0, 1 or 2 are moved into that bucket,
				// keeping their sorted order. i-- makes up for the removal so the next fighter is
				// not skipped.
				Fighter fighter = (Fighter) fighters.elementData[i];
				Character character = fighter.GetCharacter();
				if (character.formation_ == - 1) {
					continue;
				}
				rank3[character.formation_].AddElement(fighter);
				fighters.RemoveElementAt(i);
				i --;
			}
			int backCount = rank3[2].elementCount;
			int middleCount = fighters.elementCount;
			//最前線配置を先頭に置く。
			for (int i = 0; i < rank3[2].elementCount; i ++) {
				Fighter fighter = (Fighter) rank3[2].elementData[i];
				fighters.InsertElementAt(fighter, i);
			}
			int line1 = backCount + middleCount /  2;
			if (line1 < lines) {
				line1 = AppData.ClampMax(lines, fighters.elementCount);
			}
			//一列目に二番目の配置を置く。
			for (int i = 0; i < rank3[1].elementCount; i ++) {
				Fighter fighter = (Fighter) rank3[1].elementData[i];
				fighters.InsertElementAt(fighter, line1 + i);
			}
			
			//最後に最次線配置を置く。
			for (int i = 0; i < rank3[0].elementCount; i ++) {
				Fighter fighter = (Fighter) rank3[0].elementData[i];
				fighters.AddElement(fighter);
			}
			
			//ようやく列でわける
			FastVector results = new FastVector();
			FastVector out1 = new FastVector();
			for (int i = 0; i < fighters.elementCount; i ++) {
				Fighter fighter = (Fighter) fighters.elementData[i];
				out1.AddElement(fighter);
				if (out1.elementCount >= lines) {
					results.AddElement(out1);
					out1 = new FastVector();
				}
			}
			if (out1.elementCount > 0) {
				results.AddElement(out1);
			}
			return results;
		}

		private Fighter GetFrontFighter(Fighter fighter, int range, int beginGridY, int lastGridY) {
			// Type -1 accepts a fighter of any type.
			return GetFrontFighter(fighter, range, beginGridY, lastGridY, -1);
		}

		/**
		 * 兵に前にいる人物を取得する。
		 * 敵か味方かは問わない。
		 */
		private Fighter GetFrontFighter(Fighter fighter, int range, int beginGridY, int lastGridY, int type) {
			// Scans the grid columns from the fighter's own gridXi_ up to the column of x + range
			// (facing 1), or from x - range back to gridXi_ (facing 3), over rows beginGridY to
			// lastGridY. Only targets strictly ahead and at most range away count, and the nearest
			// wins. On a tie the first one found is kept.
			Fighter result = null;
			int beginGridX = fighter.gridXi_;
			int lastGridX = fighter.gridXi_;
			if (fighter.dir_ == 1) {
				lastGridX = GetGridX((int) fighter.x_ + range);
			} else {
				beginGridX = GetGridX((int) fighter.x_ - range);
			}
			int minRange = range + 1;
			for (int gx = beginGridX; gx <= lastGridX; gx ++) {
				for (int gz = beginGridY; gz <= lastGridY; gz ++) {
					FastVector fighters = warGrid_[gz][gx];
					if (fighters == null) {
						continue;
					}
					for (int i = 0; i < fighters.elementCount; i ++) {
						Fighter target = (Fighter) fighters.elementData[i];
						if (fighter == target) {
							continue;
						}
						if (type != - 1 && target.type_ != type) {
							continue;
						}
						// Example: x 100, facing 1, range 30. Targets at 110 and 125 give 110. A
						// target at 131 fails dis < 31, and one at 90 is behind.
						int dis = java.lang.JMath.Abs((int) (target.x_ - fighter.x_));
						if (fighter.dir_ == 1 && fighter.x_ < target.x_||
					    	fighter.dir_ == 3 && target.x_ < fighter.x_) {
							if (dis < minRange) {
								minRange = dis;
								result = target;
							}
						}
					}
				}
			}
			return result;
		}
	
		//////////////////////////////////
		//戦闘画面制御コンポーネント部分
		//////////////////////////////////
		public void Retire() {
			// Marks side 1 as winner, plays jingle 16, clears pets without a living partner, then
			// moves to state 3.
			warWinner_ = 1;
			apdat_.PlayJingle(16);
			ErasePet();
			ChangeState(3);
		}

		/**
		 * 攻撃コマンドを追加する。
		 */
		public void AddCommandAttack(Fighter fighter, bool counterAttack) {
			AddCommandAttack(fighter, counterAttack, false);
		}

		/**
		 * 攻撃コマンドを追加する。
		 */
		public void AddCommandAttack(Fighter fighter, bool counterAttack, bool longReachStrike) {
			// Repeat count comes from the first equipment's attackCount_, at least 1, or 1 with
			// nothing equipped. It doubles for skill type 3 when UseActiveSkill succeeds and this
			// is not a long-reach strike.
			Character character = fighter.GetCharacter();
			int armsType = fighter.GetArmsType();
			int skillType = fighter.GetSkillType();
			ItemData item1 = fighter.GetEquip(0);
			int attackCount = 1;
			if (item1 != null) {
				attackCount = AppData.ClampMin(item1.attackCount_, 1);
			}
			if (fighter.GetSkillType() == 3 && fighter.UseActiveSkill() && longReachStrike == false) {
				attackCount *= 2;//攻撃速度系は、攻撃速度二回化。
			}
			// Fighters of type_ 2 and characters of type_ 3 queue a single motion 21 and ignore
			// attackCount.
			if (fighter.type_ == 2) {
				fighter.AddCommandAttack(21);
			} else if (character.type_ == 3) {
				fighter.AddCommandAttack(21);
			} else {
				int motion = 21;
				bool skillMotion = false;
				// Skill type 2 replaces the motion with the skill's motion_ only for soldier type
				// 0 or a long-reach strike, and only when UseActiveSkill succeeds. skillCount_ is
				// counted then.
				if (skillType == 2) {
					if (fighter.soldierType_ == 0
						|| longReachStrike) {
						if (fighter.UseActiveSkill()) {
							fighter.skillCount_ ++;
							motion = fighter.GetSkill().motion_;
							skillMotion = true;
						}
					}
				}
				if (skillMotion == false) {
					//強攻のスキルを付けていない人。
					if (armsType == 3 && longReachStrike == false) {//太刀は斬り付ける。
						if (counterAttack) {
							motion = 24;
						} else {
							motion = 34;
						}
					} else if (armsType == 4 && longReachStrike == false) {
						if (counterAttack) {
							motion = 24;
						} else {//弓矢。
							motion = 30;
						}
					} else if (item1 == null) {
						//未装備ならばランダムに打つ
						int r = AppData.Random(3);
						if (r == 0) {
							motion = 21;
						} else if (r == 1) {
							motion = 23;
						} else {
							motion = 22;
						}
					} else {
						int r = AppData.RandomChoice(item1.strikeMotionRatio_);
						if (r == 0) {
							motion = 21;
						} else if (r == 1) {
							motion = 22;
						} else {
							motion = 23;
						}
					}
				}
				// Each attack after the first is passed a negative second argument of attackFrame_
				// minus 2, read for the posture-adjusted motion. Example: attackFrame_ 8 gives -6.
				int subMotion = fighter.ConvertPosture(motion, fighter.posture_);
				MotionData motionData = apdat_.GetMotion(character, motion, true);
				for (int i = 0; i < attackCount; i++) {
					if (i == 0) {
						fighter.AddCommandAttack(motion);
					} else {
						//２つ目以降は
						fighter.AddCommandAttack(motion, -(motionData.attackFrame_[subMotion] - 2));
					}
				}
			}
		}
		
		internal void DrawCorpsInfo(Graphics g) {
			// Panel is at most 240 wide and 150 high, centred, with a top edge never above 0.
			// State 1 grows the box and state 2 shrinks it, both eased by corpsInfoOpenFrame_ over
			// 80. State 3 draws the contents, and other states draw nothing.
			int w = AppData.ClampMax(240, VIEW_W); //NOLIMIT
			int h = 150; 
			int cx = (VIEW_W - w) / 2;
			int cy = (VIEW_H - h) / 2;
			if (cy < 0) {
				cy = 0;
			}
			int x2 = cx + w;
			int y2 = cy + h;
			int centerX = cx + w / 2;
			int centerY = cy + h / 2;
			if (corpsInfoState_ == 1) {
				//開く。
				int fw1 = Graph.Easing(0, w, 3, corpsInfoOpenFrame_, 80);
				int fh1 = Graph.Easing(0, h, 3, corpsInfoOpenFrame_, 80);
				g.SetRenderMode(1, 220, 0x23);
				apdat_.DrawBox(g, centerX - fw1 / 2, centerY - fh1 / 2, centerX + fw1 / 2, centerY + fh1 / 2);
				g.SetRenderMode();
			} else if (corpsInfoState_ == 2) {
				//閉じる。
				int fw1 = Graph.Easing(w, 0, 3, corpsInfoOpenFrame_, 80);
				int fh1 = Graph.Easing(h, 0, 3, corpsInfoOpenFrame_, 80);
				g.SetRenderMode(1, 220, 0x23);
				apdat_.DrawBox(g, centerX - fw1 / 2, centerY - fh1 / 2, centerX + fw1 / 2, centerY + fh1 / 2);
				g.SetRenderMode();
			} else if (corpsInfoState_ == 3) {
				//枠を書く。
				g.SetRenderMode(1, 230, 0x19);
				apdat_.DrawBox(g, centerX - w / 2, centerY - h / 2, centerX + w / 2, centerY + h / 2);
				g.SetRenderMode();
				int baseValue = 10;
				int baseX = centerX - w / 2;
				int baseX2 = centerX + w / 2;
				int baseY = centerY - h / 2;
				int baseY2 = centerY + h / 2;
				int baseXIconStart = baseX + 0 + baseValue + 5;//NOLIMIT
				int buttonWaku = 14;
				int buttonSpan = 26;
				//スキルリスト表示
				int rowSpan = 18;
				int top = baseY + baseValue;
				int cursorX = Int32.MaxValue;
				int cursorY = Int32.MaxValue;
				for (int j = 0; j < corpsInfoSkills_.Length; j ++) {
					apdat_.resBattle_.DrawSeb(g, baseXIconStart, top + 12, 15, j * 2);
					g.SetColor(60, 100, 200);
					//指導兵種名
					g.DrawString(LF("10,,+1"), LordData.SOLDIERTYPENAMES[j], baseX + 30, top);
					for (int i = 0; i < corpsInfoSkills_[j].Length; i ++) {
						// Buttons are right-aligned. Example with 3 skills: i = 2 sits at baseX2 -
						// 24 and i = 0 at baseX2 - 76, spaced 26 apart.
						int imgX = baseX2 - baseValue - (corpsInfoSkills_[j].Length - 1 - i) * buttonSpan - buttonWaku;
						int imgY = top - 1;
						// cursorX/cursorY stay at Int32.MaxValue unless the selection is on a
						// skill cell, so the cursor and description are skipped on the
						// archer-target row.
						if (corpsInfoX_ == i && corpsInfoY_ == j) {
							g.SetColor(apdat_.COLOR_SELECT_BG);
							//選択しているやつ。
							g.FillRect(imgX - buttonWaku - 1, imgY - 1, 16, 16);
							//カーソル移動アニメーション
							cursorX = imgX + 8;
							cursorY = top + 5;
						}
						// Touch areas are widened by 50 left of the first column and right of the
						// last, and by 20 above the top row and below the bottom row. Each carries
						// 0x0E0000 combined with the column and row through BitUtil.Join.
						int touchPanelOfButtonX = imgX - buttonWaku - 6;
						int touchPanelOfButtonY = imgY - 3;
						int touchPanelOfButtonW = buttonSpan;
						int touchPanelOfButtonH = buttonWaku + 6;
						if (i == 0) {
							touchPanelOfButtonX -= 50;
							touchPanelOfButtonW += 50;
						}
						if (i == corpsInfoSkills_[j].Length - 1) {
							touchPanelOfButtonW += 50;
						}
						if (j == 0) {
							touchPanelOfButtonY -= 20;
							touchPanelOfButtonH += 20;
						}
						if (j == corpsInfoSkills_.Length - 1) {
							touchPanelOfButtonH += 20;
						}
						GameView.AddTouch(g, 23, touchPanelOfButtonX, touchPanelOfButtonY, touchPanelOfButtonW, touchPanelOfButtonH, 0x0E0000 | BitUtil.Join((sbyte) i, (sbyte) j));
						//戦闘技
						apdat_.resCom_.DrawSebAnchor(g, imgX, imgY, 71, 0, 4);
						// -1 marks an empty slot, which draws only the frame.
						if (corpsInfoSkills_[j][i] != - 1) {
							apdat_.resCom_.DrawSebAnchor(g, imgX, imgY, 20, apdat_.skillData_[corpsInfoSkills_[j][i]].icon_, 4);
						}
					}
					top += rowSpan;
				}
				if (cursorX != Int32.MaxValue) {
					apdat_.resCom_.seb[10].Draw(g, cursorX, cursorY, apdat_.resCom_.img, -1); 
				}
				
				top += 4;
				//説明欄
				SkillData skill = null;
				Character character = null;
				// corpsInfoFighters_ shares the indices of corpsInfoSkills_ and gives the
				// character that owns the selected skill.
				if (cursorX != Int32.MaxValue && corpsInfoSkills_[corpsInfoY_][corpsInfoX_] != - 1) {
					character = apdat_.characters_[corpsInfoFighters_[corpsInfoY_][corpsInfoX_]];
					skill = apdat_.skillData_[corpsInfoSkills_[corpsInfoY_][corpsInfoX_]];
				}
				int xk2 = baseX + 10;
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), "技能", xk2, top);
				if (skill != null) {
					g.SetColor(30, 30, 30);
					g.DrawString(LF("10,,+1"), skill.name_, xk2 + 30, top);
				}
				xk2 = baseX + 10 + 90;
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,+10,+1"), "使用者", xk2, top);
				if (cursorX != Int32.MaxValue && corpsInfoSkills_[corpsInfoY_][corpsInfoX_] != - 1) {
					int equip = apdat_.GetEquipSeb(character, 26);
					int frame = apdat_.GetBodyFrame(character, 18, 0, true, 0);
					apdat_.DrawHuman(g, xk2 + 45, top + 12, equip, frame, character.id_);
					g.SetColor(30, 30, 30);
					g.DrawString(LF("10,,+1", g, character.name_, 72), character.name_, xk2 + 45 + 19, top);
				}
				
				top += 18;
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), "効果", baseX + 10, top);
				if (skill != null) {
					xk2 = baseX + 10 + 24;
					g.SetColor(30, 30, 30);
					g.DrawString2(LF("10,,+1"), skill.explain_, xk2 + (baseX2 - xk2) / 2, top, 2);
				}
				
				
				top += 18;
				//区切り線
				g.SetColor(apdat_.COLOR_RULED_LINE);
				g.DrawLine(baseX + 2, top, baseX2 - 3, top, 1);//NOLIMIT

				// frame1 switches between 2 and 3 every 5 ticks of loopCounter_, so the arrow
				// bobs. Its direction depends on whether the extra row is selected.
				int frame1 = 2 + loopCounter_ / 5 % 2;
				if (corpsInfoY_ == corpsInfoSkills_.Length) {
					apdat_.resCom_.DrawSebAnchor(g, centerX, top + 1 - frame1, 27, 2, 34);
				} else {
					apdat_.resCom_.DrawSebAnchor(g, centerX, top - 1 + frame1, 27, 3, 34);
				}
				top += 9;
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), "弓矢の攻撃対象", baseX + 10, top);
				//矢に当たってもいい兵を交替する。
				int x = x2 - 60;
				int w1 = 50;
				if (!Jp()) {
					w1 += 10;
				}
				// Row index corpsInfoSkills_.Length is the extra archer-target row below the skill
				// grid.
				bool selected = corpsInfoY_ == corpsInfoSkills_.Length;
				if (selected) {
					g.SetColor(apdat_.COLOR_COMMAND_BG);
					g.FillRect(x - w1 / 2 - 1, top - 1, w1 + 2, 14);
				}
				int xk1 = x - w1 / 2 - 1;
				g.SetColor(selected ? apdat_.COLOR_COMMAND_TEXT : Graphics.GetColorOfRGB(30, 30, 30));
				// A saved value of 0 shows the default label. Values 1 to 4 show soldier type
				// value - 1 and its icon.
				if (apdat_.save_.ints[48] == 0) {
					g.DrawString("おまかせ", xk1 + w1 / 2, top, 2);
				} else {
					g.DrawString(LF("10,+3,+1"), LordData.SOLDIERTYPENAMES[apdat_.save_.ints[48] - 1], xk1, top);
					apdat_.resBattle_.DrawSeb(g, xk1 + w1 - 14 + (Jp() ? 0 : 3), top + 14, 15, 10 + (apdat_.save_.ints[48] - 1) * 2);//NOLIMIT
				}
				int frame3 = 2 + loopCounter_ / 5 % 4;
				int COUNTER = 5;
				// The arrows carry the saved value stepped by one modulo 5. Example: 0 gives 4 on
				// the left arrow and 1 on the right, and 4 gives 0 on the right. Both also carry
				// the extra row's column-and-row value.
				GameView.AddTouch(g, 28, x - w1 / 2 - 6 - frame3, top + 6, apdat_.resCom_.seb[1], 3, 0x0F0000 | ((apdat_.save_.ints[48] - 1 + COUNTER) % COUNTER), TouchOption.Create().Margin(50, 5, 20, 20).ExtendValues(0x0E0000 | BitUtil.Join((sbyte) 0, (sbyte) corpsInfoSkills_.Length)));
				GameView.AddTouch(g, 29, x + w1 / 2 + 2 + frame3, top + 6, apdat_.resCom_.seb[1], 1, 0x0F0000 | ((apdat_.save_.ints[48] + 1 + COUNTER) % COUNTER), TouchOption.Create().Margin(5, 50, 20, 20).ExtendValues(0x0E0000 | BitUtil.Join((sbyte) 0, (sbyte) corpsInfoSkills_.Length)));
			}
		}
	
		/////////////////////////////////
		//動作
		/////////////////////////////////
		public void ClearScript() {
			// Each script_ entry is an Object[] holding one int[] whose first element selects the
			// command: 0 event, 1 wait, 2 state, 3 fade out, 4 special.
			script_.RemoveAllElements();
		}

		public void AddCommandWait(int wait) {
			script_.AddElement(new System.Object[]{new int[]{1, wait}});
		}

		public void AddCommandEvent(int evtId) {
			script_.AddElement(new System.Object[]{new int[]{0, evtId}});
		}

		/**
		 * 状態を変更する。
		 */
		public void AddCommandState(int state) {
			script_.AddElement(new System.Object[]{new int[]{2, state}});
		}

		public void AddCommandFadeOut() {
			script_.AddElement(new System.Object[]{new int[]{3}});
		}

		public void AddCommandSpecial(int[] arg) {
			// A null argument is treated as empty and queues just {4}. Example: {7, 9} is stored
			// as {4, 7, 9}.
			if (arg == null) {
				arg = new int[0];
			}
			int[] data = new int[arg.Length + 1];
			data[0] = 4;
			if (arg.Length > 0) {
				java.lang.JSystem.Arraycopy(arg, 0, data, 1, arg.Length);
			}
			script_.AddElement(new System.Object[]{data});
		}
	}
}
