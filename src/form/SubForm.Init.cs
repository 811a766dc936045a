/*
 * Prepares a sub-form before it is shown. Init resets the per-open counters, fills building_ and
 * chipModel_ from mapchip_ when they are unset, and then branches on type_ to build that form's
 * data. Depending on the branch, it adds menu entries through AddMenu, fills index arrays (list1_,
 * list2_, qlist1_, tabs_) from the shared apdat_ game data, or computes display values. Most lists
 * are gathered in a Vector of JInteger, turned into int[] by IntegerVectorToIntAry, and then
 * ordered with an in-place adjacent-swap sort. Several branches keep a list1_ or tabs_ that is
 * already set, so a caller can preset them before Init. SetSoftlabel runs last, once every branch
 * has set its state.
 */
using System;
using java.lang;
using java.util;
using bririlin;
using bririlin.unity.ui;
using bririlin.unity.util;
using game;
using data;
using main;

namespace form {
    public partial class SubForm : MyFormBase {

		/// <summary>
		/// Always returns true; the result of base.Init() is ignored.
		/// </summary>
		public override bool Init() {
			base.Init();
			// -1 is the default; only the event branch for types 23 to 26 sets a jingle.
			jingle_ = -1;
			frame_ = 0;
			menuFrameDecimal_ = 0f;
			// building_ and chipModel_ are filled only when null, so values set before Init are
			// kept; the type 18 branch later replaces chipModel_ from mapchip_ anyway.
			if(mapchip_  != null && building_ == null) building_  = mapchip_.GetBuilding();
			if(mapchip_  != null && chipModel_ == null) chipModel_ = mapchip_.GetModel();
			// Scratch vector that many branches replace or reuse.
			Vector v = new Vector();
			if(type_ == 2) {
				// Clearing menus_ here keeps a repeated Init from adding the same entries twice;
				// the other menu branches add without clearing.
				menus_ = null;
				AddMenu(11, 1);
				AddMenu(12, 1);
				// Entry 19 needs both flag 64 and flag 1, while entry 18 needs only flag 1.
				if(apdat_.Check(64) && apdat_.Check(1))
					AddMenu(19, 1);
				if(apdat_.Check(1))
					AddMenu(18, 1);
				if(apdat_.Check(16))
					AddMenu(25, 1);
				AddMenu(10, 1);
				AddMenu(0, 1);
			}else if(type_ == 3) {
				AddMenu(20, 1);
				AddMenu(23, 1);
				AddMenu(21, 1);
				AddMenu(24, 1);
				// The second AddMenu argument becomes 0 when no animals are listed.
				int[] animals = apdat_.GetAnimalList();
				AddMenu(35, (animals.Length > 0)? 1: 0);
			}else if(type_ == 5) {
				AddMenu(15, 1);
				AddMenu(14, 1);
				AddMenu(13, 1);
				// Counts characters with state_ 1 and type_ 0 that have no Human; only whether the
				// count is above zero matters, and the type 28 list uses the same filter.
				int cnum = 0;
				for(int i = 0; i < apdat_.characters_.Length; i++) {
					Character c = apdat_.characters_[i];
					if(c.state_ != 1 || c.type_ != 0)continue;
					if(apdat_.SearchHuman(c.id_) != null)continue;
					cnum++;
				}
				AddMenu(17, (cnum > 0)? 1: 0);
			}else if(type_ == 4) {
				AddMenu(1, 1);
				AddMenu(2, 1);
				AddMenu(3, 1);
				AddMenu(4, 1);
				AddMenu(9, 1);
				AddMenu(5, 1);
			}else if(type_ == 6) {
				AddMenu(2, 1);
				AddMenu(3, 1);
				// Entry 22 gets 0 while the action form's state_ is 3.
				AddMenu(22, (apdat_.frmAction_.state_ == 3)? 0: 1);
			}else if(type_ == 9) {
				textLay_ = new TextLayout();
				// Jp() picks a narrower 146-wide box with line space 6; otherwise the box is 186
				// wide with line space 8 and font size 10. page_ must index manualTexts_.
				if(Jp()) {
					textLay_.SetSize(146f, 124f);
					textLay_.SetLineSpace(6);
				}else{
					textLay_.SetSize(186f, 124f);
					textLay_.SetLineSpace(8);
					textLay_.SetFontSize(10);
				}
				textLay_.SetTextCheckSize(-1);
				textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				textLay_.SetText(apdat_.manualTexts_[page_]);
				textLay_.Flush();
			}else if(type_ == 10) {
				InitDialog("ゲームセーブ中", "");
			}else if(type_ == 11) {
			}else if(type_ == 13) {
				// Builds eleven result slots; slots 5 and 10 hold subtotals that are filled after
				// the per-slot points are known.
				long[] record = new long[11];
				edItems_  = new string[11];
				edPoints_ = new long[11];
				edEffectPoints_ = new long[11];
				record[0] = apdat_.save_.lngs[0];
				for(int i = 0; i < apdat_.characters_.Length; i++) {
					Character c = apdat_.characters_[i];
					if(c == null || c.type_ != 0)continue;
					if(c.CheckVillage()) {
						record[6]++;
						// Holds the level of the last village character in array order, not the
						// highest level.
						record[3] = c.level_;
					}
				}
				for(int i = 0; i < apdat_.itemData_.Length; i++) {
					ItemData item = apdat_.itemData_[i];
					if(item.labTimeMax_ == -1 || item.state_ != 3)continue;
					record[7]++;
				}
				for(int i = 0; i < apdat_.lordData_.Length; i++) {
					LordData lord = apdat_.lordData_[i];
					// lordGeneral_ is excluded even when its state_ is 2.
					if(lord == apdat_.lordGeneral_ || lord.state_ != 2)continue;
					record[2]++;
				}
				for(int i = 0; i < 4; i++)record[1] += apdat_.lordGeneral_.GetSoldierPowerMax(i);
				record[8] = apdat_.save_.ints[55];
				record[4] = apdat_.save_.ints[40];
				int landMax = 728;
				int terrianLeftNum = apdat_.save_.ints[56];
				// With no land left the slot stays 0. Example: 364 of 728 left gives 20000 +
				// 364*100000/728 = 70000; ClampMin keeps the result at least 20000 if more than
				// 728 were left.
				if(terrianLeftNum != 0) {
					record[9] = AppData.ClampMin(20000 + (landMax - terrianLeftNum) * 100000 / landMax, 20000);
				}
				// Each slot is scaled by its percentage in long arithmetic, e.g. 500 at 150
				// becomes 750. Slots 5 and 10 are still 0 here and are overwritten below.
				for(int i = 0; i < record.Length; i++)edPoints_[i] = record[i] * POINT_MUL[i] / 100;
				// Subtotal over indices below POINT_PAGE[0]-1; slots 5 and 10 are skipped so
				// neither subtotal counts the other.
				for(int i = 0; i < POINT_PAGE[0] - 1; i++) {
					if(i == 5 || i == 10)continue;
					record[5] += edPoints_[i];
				}
				// The subtotal is stored unscaled in edPoints_.
				edPoints_[5] = record[5];
				// Second subtotal over indices below POINT_PAGE[1]-1, with the same skips.
				for(int i = 0; i < POINT_PAGE[1] - 1; i++) {
					if(i == 5 || i == 10)continue;
					record[10] += edPoints_[i];
				}
				edPoints_[10] = record[10];
				for(int i = 0; i < edPoints_.Length; i++) {
					// Slot 9 shows an achieved or not-achieved label depending on whether ints[56]
					// is zero, slot 0 is formatted as money, and the rest are comma-separated.
					if(i == 9) {
                        if(apdat_.save_.ints[56] == 0) {
                            edItems_[i] = LT(POINT_STR[i], LT("未達成"));
                        }else{
                            edItems_[i] = LT(POINT_STR[i], LT("達成"));
                        }
					}else if(i == 0) {
						edItems_[i] = LT(POINT_STR[i], YEN(record[i]));
					}else{
						edItems_[i] = LT(POINT_STR[i], AppData.CommaSeparate(record[i]));
					}
				}
			}else if(type_ == 7) {
				// Five event resource slots are allocated before the first event is set.
				resEvents_ = new ResourceManager[5];
                SetEvent(0);
			}else if(type_ == 16) {
				AddMenu(6, 1);
				AddMenu(7, 1);
				AddMenu(8, 1);
			}else if(type_ == 17) {
				// Collects placed chip models with flag 2048 into three groups by category_. A
				// negative category is clamped to 0, and categories must be below 3 to index vs.
				Vector[] vs = new Vector[3];
				for(int j = 0; j < vs.Length; j++)vs[j] = new Vector();
				for(int i = 0; i < apdat_.chipModels_.Length; i++) {
					if(apdat_.chipModels_[i] == null || apdat_.chipModels_[i].state_ != 1)continue;
					ChipModel mod = apdat_.chipModels_[i];
					if(!mod.Check(2048))continue;
					int cat = AppData.ClampMin(mod.category_, 0);
					vs[cat].AddElement(new JInteger(i));
				}
				for(int j = 0; j < vs.Length; j++) {
					v = vs[j];
					// Adjacent-swap sort by sort_ ascending; it swaps only on strictly greater
					// values, so equal keys keep their order.
					for(int k = 0; k < v.Size() - 1; k++) {
						for(int l = v.Size() - 1; l > k; l--) {
							if(apdat_.chipModels_[((JInteger)v.ElementAt(l-1)).IntValue()].sort_ > apdat_.chipModels_[((JInteger)v.ElementAt(l)).IntValue()].sort_) {
								object obj = v.ElementAt(l);
								v.SetElementAt(v.ElementAt(l - 1), l);
								v.SetElementAt(obj, l - 1);
							}
						}
					}
				}
				// Flag 256 reserves two extra leading slots in category 0, and one slot otherwise.
				bool isMine = apdat_.Check(256);
				buildList_ = new int[3][][];
				for(int j = 0; j < vs.Length; j++) {
					int offset = 0;
					if(j == 0) {
						if(isMine) {
							offset = 2;
						}else{
							offset = 1;
						}
					}
					// Each entry is {haveNum_, model index}, shifted right by offset so the front
					// slots stay free.
					buildList_[j] = new int[vs[j].Size() + offset][];
					for(int i = 0; i < vs[j].Size(); i++) {
						int id = ((JInteger)vs[j].ElementAt(i)).IntValue();
						buildList_[j][i+offset] = new int[]{apdat_.chipModels_[id].haveNum_, id};
					}
				}
				// Moves the first models forward and places marker rows between them. With models
				// A, B and C and the flag set, [_, _, A, B, C] becomes [A, {-1}, B, {-2}, C];
				// without it, [_, A, B] becomes [A, {-1}, B]. This needs at least two category-0
				// models with the flag and one without.
				if(isMine) {
					buildList_[0][0] = buildList_[0][2];
					buildList_[0][1] = new int[]{-1};
					buildList_[0][2] = buildList_[0][3];
					buildList_[0][3] = new int[]{-2};
				}else{
					buildList_[0][0] = buildList_[0][1];
					buildList_[0][1] = new int[]{-1};
				}
				buildCategory_ = 0;
				// Event 109 runs only the first time this form opens.
				if(!apdat_.CheckAlreadyEvent(109))apdat_.ExecEvent(109);
			}else if(type_ == 18) {
				// This first value dereferences chipModel_, so chipModel_ must be set on entry,
				// and both branches below overwrite it.
				buildFrame_ = chipModel_.frame_ * 100;
				workerFrame_ = 0;
				tabs_ = new int[1];
				if(mapchip_ != null) {
					chipModel_ = mapchip_.GetModel();
					buildFrame_ = mapchip_.GetFrame();
				}else{
					buildFrame_ = AppData.ClampMin(chipModel_.frame_, 0);
				}
				if(chipModel_.id_ == 108 && !apdat_.CheckAlreadyEvent(136))apdat_.ExecEvent(136);
				if(chipModel_.id_ == 110 && !apdat_.CheckAlreadyEvent(137))apdat_.ExecEvent(137);
				if(mapchip_ != null) {
					// Model types 5, 3, 6 and 1 load the building's effect list. ary1_ is not
					// reset here, so an earlier value also enables the second tab.
					int type = chipModel_.type_;
					bool isChange = (type == 5 || type == 3 || type == 6 || type == 1);
					if(isChange) {
						Building building = mapchip_.GetBuilding();
						ary1_ = building.GetEffectValueList();
					}
				}
				if(ary1_ != null)tabs_ = new int[]{ 0, 1 };
				// link_ stays true unless one of the route checks below applies and finds no
				// reachable building.
				link_ = true;
				if(mapchip_ != null) {
					ChipModel chipModel = mapchip_.GetModel();
					if(chipModel.type_ == 3) {
						link_ = false;
						// Type 3 models search routes from their own chip with limit 21, then look
						// for any building in modelTable_[110] near a route node; the first match
						// sets link_ and stops.
						RouteNode[][] checkList = apdat_.map_.GetRouteMapDFS((int)mapchip_.xi_, (int)mapchip_.yi_, 21, null);
						for(int j = 0; j < apdat_.map_.modelTable_[110].Size(); j++) {
							Building house = (Building)apdat_.map_.modelTable_[110].ElementAt(j);
							RouteNode getNode = apdat_.GetNearNeighborNode(checkList, house.mapchip_.xi_, house.mapchip_.yi_, 0);
							if(getNode == null)continue;
							link_ = true;
							break;
						}
					}else if(chipModel.Check(32768)) {
						link_ = false;
						RouteNode[][] checkList = apdat_.map_.GetRouteMapDFS((int)mapchip_.xi_, (int)mapchip_.yi_, 10, null);
						for(int j = 0; j < apdat_.map_.modelTypeTable_[1].Size(); j++) {
							Building house = (Building)apdat_.map_.modelTypeTable_[1].ElementAt(j);
							if(house.human_ == null)continue;
							RouteNode getNode = apdat_.GetNearNeighborNode(checkList, house.mapchip_.xi_, house.mapchip_.yi_, 0);
							if(getNode == null)continue;
							link_ = true;
							break;
						}
					}
				}
			}else if(type_ == 19) {
				v = new Vector();
				for(int i = 0; i < chipModel_.saleItems_.Length; i++) {
					ItemData item = apdat_.itemData_[chipModel_.saleItems_[i]];
					if(item.state_ != 3)continue;
					v.AddElement(new JInteger(item.id_));
				}
				// When the building already sells something, -1 is put first in the list.
				if(building_.saleItem_ != -1)v.InsertElementAt(new JInteger(-1), 0);
				list1_  = apdat_.IntegerVectorToIntAry(v);
				// Selects the current sale item, or index 0 when Search finds no match.
				select_ = AppData.ClampMin(AppData.Search(list1_, building_.saleItem_), 0);
				ScrollUpdate(list1_.Length, 6);
			}else if(type_ == 21) {
				if(list1_ == null) {
					if(chara_ == null)chara_ = human_.GetCharacter();
					v = new Vector();
					// Only a type 0 chara_ gets a list: itself plus village characters, excluding
					// type 3. page_ is taken right after the add, so it is chara_'s own position;
					// for other types the list stays empty.
					if(chara_.type_ == 0) {
						for(int i = 0; i < apdat_.characters_.Length; i++) {
							Character person = apdat_.characters_[i];
							if(person.type_ == 3)continue;
							if(person == chara_ || person.CheckVillage()) v.AddElement(new JInteger(i));
							if(person == chara_)page_ = v.Size() - 1;
						}
					}
					list1_ = apdat_.IntegerVectorToIntAry(v);
				}
				// Reloads chara_ and human_ from the page, so page_ must be within list1_.
				if(list1_.Length > 0) {
					chara_ = apdat_.characters_[list1_[page_]];
					human_ = apdat_.SearchHuman(chara_.id_);
				}
				if(tabs_ == null) {
					v = new Vector();
					if(arg1_ == 13) {
						v.AddElement(new JInteger(2));
					}else{
						v.AddElement(new JInteger(0));
					}
					tabs_ = apdat_.IntegerVectorToIntAry(v);
				}
				// arg2_ picks the tab whose value matches it; an unknown value leaves tab_
				// unchanged.
				if(arg2_ != -1) {
					int index = AppData.Search(tabs_, arg2_);
					if(index != -1)tab_ = index;
				}
			}else if(type_ == 22 || type_ == TYPE_TAKECHARA) {
				if(list1_ == null) {
					v = new Vector();
					for(int i = 0; i < apdat_.characters_.Length; i++) {
						Character person = apdat_.characters_[i];
						// Lists village characters other than type 3, unless a list was preset.
						if(!person.CheckVillage())continue;
						if(person.type_ == 3)continue;
						v.AddElement(new JInteger(i));
					}
					list1_ = apdat_.IntegerVectorToIntAry(v);
				}
				if(tabs_ == null) {
					v = new Vector();
					if(arg1_ == 13) {
						v.AddElement(new JInteger(7));
						v.AddElement(new JInteger(1));
						v.AddElement(new JInteger(2));
						v.AddElement(new JInteger(3));
					}else if(arg1_ == 14) {
						v.AddElement(new JInteger(1));
						v.AddElement(new JInteger(8));
						v.AddElement(new JInteger(3));
					}else{
						v.AddElement(new JInteger(1));
						v.AddElement(new JInteger(2));
						v.AddElement(new JInteger(3));
					}
					tabs_ = apdat_.IntegerVectorToIntAry(v);
					// page_ is set only when tabs are built here: arg1_ 15 gives 0 and arg1_ 14
					// gives 1.
					if(arg1_ == 15) {
						page_ = 0;
					}else if(arg1_ == 14) {
						page_ = 1;
					}
				}
				// Only TYPE_TAKECHARA sets up scrolling, with 7 visible rows.
				if(type_ == TYPE_TAKECHARA)ScrollUpdate(list1_.Length, 7);
			}else if(type_ == 31) {
				tabs_ = new int[]{ 6, 5, 1, 2, 3 };
			}else if(
				type_ == 23 || 
				type_ == 25 || 
				type_ == 26 || 
				type_ == 24
			) {
				resEvents_ = new ResourceManager[5];
				// eventIds_ is assigned before SetEvent(0), and the jingle overrides the -1 reset.
				eventIds_ = new int[]{ 2 };
				SetEvent(0);
				jingle_ = 3;
			}else if(type_ == 27) {
				if(list1_ == null) {
					v = new Vector();
					for(int i = 0; i < apdat_.lordData_.Length; i++) {
						LordData lord = apdat_.lordData_[i];
						if(lord == null || lord.state_ == 0 || lord.type_ == 0)continue;
						// Skips lords with state_ 0 or type_ 0, and lords with state_ 2 unless
						// they are lordGeneral_.
						if(lord.state_ == 2 && lord != apdat_.lordGeneral_)continue;
						v.AddElement(new JInteger(i));
					}
					list1_ = apdat_.IntegerVectorToIntAry(v);
				}
			}else if(type_ == 29) {
				v = new Vector();
				for(int i = 0; i < apdat_.itemData_.Length; i++) {
					ItemData item = apdat_.itemData_[i];
					if(item.state_ != 3)continue;
					if(!item.Check(8))continue;
					if(item.saleNum_ > 0 || item.infinitySale_)v.AddElement(new JInteger(i));
				}
				// Keys are list positions, plus 10000 for equipment, so a swap happens only when
				// equipment sits just before a non-equipment item. Non-equipment moves ahead of
				// all equipment and order within each group is kept.
				for(int j = 0; j < v.Size() - 1; j++) {
					for(int i = v.Size() - 1; i > j; i--) {
						ItemData item1 = apdat_.itemData_[((JInteger)v.ElementAt(i-1)).IntValue()];
						ItemData item2 = apdat_.itemData_[((JInteger)v.ElementAt(i)).IntValue()];
						int id1 = i-1, id2 = i;
						if(item1.CheckEquip())id1 += 10000;
						if(item2.CheckEquip())id2 += 10000;
						if(id1 > id2)AppData.ArrayChange(v, i, i-1);
					}
				}
				int[] saleList = apdat_.IntegerVectorToIntAry(v);
				// Each row is {tab id, category bitmask}; an item joins a tab when bit (1 <<
				// category_) is set, so one item can appear in several tabs.
				int[][] lists = new int[][]{
					new int[]{ -1, 0xffff },
					new int[]{ -2, BitUtil.Off(0xffff, 30) },
					new int[]{ 1, 2 },
					new int[]{ 3, 8 },
					new int[]{ 2, 4 },
					new int[]{ 4, 16 }
				};
				Vector sales = new Vector();
				Vector vs2   = new Vector();
				for(int i = 0; i < lists.Length; i++) {
					int    flag = lists[i][1];
					v = new Vector();
					for(int j = 0; j < saleList.Length; j++) {
						ItemData item = apdat_.itemData_[saleList[j]];
						if(!BitUtil.Check(flag, 1 << item.category_))continue;
						v.AddElement(new JInteger(item.id_));
					}
					// Empty tabs are dropped, which keeps tabs_ and qary1_ parallel.
					if(v.Size() > 0) {
						sales.AddElement(new JInteger(lists[i][0]));
						vs2.AddElement(v);
					}
				}
				qary1_ = new Vector[vs2.Size()];
				for(int i = 0; i < vs2.Size(); i++)qary1_[i] = (Vector)vs2.ElementAt(i);
				this.tabs_ = apdat_.IntegerVectorToIntAry(sales);
				this.list2_ = new int[apdat_.itemData_.Length];
				if(!apdat_.CheckAlreadyEvent(114))apdat_.ExecEvent(114, null, null);
			}else if(type_ == 28) {
				v = new Vector();
				for(int i = 0; i < apdat_.characters_.Length; i++) {
					Character c = apdat_.characters_[i];
					if(c.state_ != 1 || c.type_ != 0)continue;
					if(apdat_.SearchHuman(c.id_) != null)continue;
					v.AddElement(new JInteger(i));
				}
				list1_ = apdat_.IntegerVectorToIntAry(v);
				// page_ must be a valid index when the list is not empty.
				if(list1_.Length > 0)chara_ = apdat_.characters_[list1_[page_]];
				v = new Vector();
				v.AddElement(new JInteger(1));
				tabs_ = apdat_.IntegerVectorToIntAry(v);
				list2_ = new int[apdat_.characters_.Length];
				if(list1_.Length > 0) {
					// A non-empty list sets event counter 145 to 1.
					apdat_.eventNum_[145] = 1;
				}
			}else if(type_ == 30) {
				apdat_.viewFighters_ = null;
				ary1_ = new Vector();
				for(int i = 0; i < apdat_.characters_.Length; i++) {
					if (apdat_.characters_[i].state_ != 2 || apdat_.characters_[i].type_ != 0) continue;
					ary1_.AddElement(new JInteger(i));
				}
				list1_ = apdat_.IntegerVectorToIntAry(ary1_);
				int[] sortData = new int[list1_.Length];
				for(int i = 0; i < list1_.Length; i++) {
					Character c = apdat_.characters_[list1_[i]];
					// Sort key is status 4 times 3 plus durability, plus 100000 when join_ is set.
					// Example: 10 and 20 give 50, or 100050 when joined, so joined characters sort
					// first; the sort is descending.
					sortData[i] = c.GetStatus(4) * 3 + c.GetDurability();
					if(c.join_)sortData[i] += 100000;
				}
				for(int j = 0; j < list1_.Length - 1; j++) {
					for(int i = list1_.Length - 1; i > j; i--) {
						if(sortData[i-1] < sortData[i]) {
							AppData.ArrayChange(list1_, i-1, i);
							AppData.ArrayChange(sortData, i-1, i);
						}
					}
				}
				int amax = apdat_.GetBattleForceMax(lordData_);
				// Keeps at most amax characters from the front of the sorted list.
				int[] list = new int[AppData.ClampMax(amax, list1_.Length)];
				Array.Copy(list1_, 0, list, 0, list.Length);
				list1_ = list;
				qlist1_ = JTool.MakeArray<int[][]>(new int[]{ amax, 2 });
				for(int i = 0; i < qlist1_.Length; i++) {
					// Places amax slots in rows of six, with ynum counting the rows in column x.
					// Example: amax 8, i 7 gives x 1, y 1, ynum 2, so the position is (70-28+4-8,
					// -8+16) = (38, 8).
					int xnum = AppData.ClampMax(amax, 6);
					int x = i % 6;
					int ynum = (amax + 5-x) / 6;
					int y = i / 6;
					qlist1_[i][0] = (xnum-1)*28/2 - x*28 + (ynum-1)*8/2 - y*8;
					qlist1_[i][1] = -(ynum-1)*16/2 + y*16;
				}
				select_ = 2;
			}else if(type_ == 32) {
				v = new Vector();
				for(int i = 0; i < apdat_.itemData_.Length; i++) {
					ItemData item = apdat_.itemData_[i];
					// Takes items with state_ 1 that have a lab time; the sort below puts their
					// indices in ascending order.
					if(item.state_ != 1 || item.labTimeMax_ == -1)continue;
					v.AddElement(new JInteger(i));
				}
				list1_ = apdat_.IntegerVectorToIntAry(v);
				for(int j = 0; j < list1_.Length - 1; j++) {
					for(int i = list1_.Length - 1; i > j; i--) {
						int id1 = list1_[i-1];
						int id2 = list1_[i];
						if(id1 > id2)AppData.ArrayChange(list1_, i, i-1);
					}
				}
				list2_ = new int[apdat_.itemData_.Length];
			}else if(type_ == 33) {
				v = new Vector();
				for(int i = 0; i < 4; i++)v.AddElement(new JInteger(i));
				list1_ = apdat_.IntegerVectorToIntAry(v);
				if(!apdat_.CheckAlreadyEvent(162))apdat_.ExecEvent(162);
			}else if(type_ == 34) {
				qlist1_ = JTool.MakeArray<int[][]>(new int[]{ Character.MAIN_STATUS.Length, 4 });
				for(int i = 0; i < qlist1_.Length; i++) {
					int status = Character.MAIN_STATUS[i];
					qlist1_[i][0] = chara_.GetStatus(status);
					int upMin = 0;
					int upMax = 4;
					if(status == 0) {
						upMax = 20;
						upMin = 5;
					}
					// The gain is a fifth of the gap to the maximum, capped at upMax. Example: a
					// gap of 30 gives 6, capped to 4, so range is 2; after the adjustment up is 3
					// and range is 3. For status 0 the result is at least 5.
					int up = AppData.ClampMax((chara_.GetStatusMax(status) - chara_.status_[status]) / 5, upMax);
					int range = AppData.ClampMin((up + 1) / 2, 1);
					if(up > 0) {
						up--;
						range++;
					}
					// Slots 1 and 3 both hold the rolled gain, and slot 2 holds the value after
					// the gain.
					qlist1_[i][1] = qlist1_[i][3] = AppData.ClampMin(up + AppData.Random(range), upMin);
					qlist1_[i][2] = qlist1_[i][0] + qlist1_[i][1];
				}
				int skill = chara_.GetAcquireSkill(chara_.level_ + 1);
				if(skill != -1)skillData_ = apdat_.skillData_[skill];
				mode_ = 1;
			}else if(type_ == TYPE_MATERIAL) {
				v = new Vector();
				for(int i = 0; i < 3; i++) {
					// Only the first three items are considered, and list2_ keeps one total for
					// each of them.
					if(apdat_.itemData_[i].state_ == 3)v.AddElement(new JInteger(i));
				}
				list1_ = apdat_.IntegerVectorToIntAry(v);
				list2_ = new int[3];
				for(int i = 0; i < apdat_.map_.buildings_.Size(); i++) {
					Building building = (Building)apdat_.map_.buildings_.ElementAt(i);
					TerritoryData territory = building.GetTerritoryData();
					if(territory.state_ != 2)continue;
					if(building.model_.type_ == 1)continue;
					// Sums stock from buildings in territories with state_ 2, skipping model type
					// 1. Each stock_ must have at least three entries.
					if(building.stock_ == null || building.stock_.Length == 0)continue;
					for(int j = 0; j < list2_.Length; j++)list2_[j] += building.stock_[j];
				}
				// Adds items carried by humans in the first humans_ group that hold any picked
				// items.
				for(int i = 0; i < apdat_.humans_[0].elementCount; i++) {
					Human human = (Human)apdat_.humans_[0].elementData[i];
					if(human.pickItemNum_ <= 0)continue;
					for(int j = 0; j < list2_.Length; j++)list2_[j] += human.GetPick(j);
				}
			}else if(type_ == TYPE_EQUIP) {
				qlist1_ = new int[4][];
				for(int pos = 0; pos < 4; pos++) {
					v = new Vector();
					for(int i = 0; i < apdat_.itemData_.Length; i++) {
						ItemData item = apdat_.itemData_[i];
						if(item.GetEquipPosition() != pos)continue;
						bool usable = false;
						// An item counts as usable when it has state_ 3 and flag 1 is on, when it
						// is in stock, or when a village character wears it in this slot.
						if((item.state_ == 3 && apdat_.Check(1)) || item.stock_ > 0)usable = true;
						if(!usable) {
							for(int j = 0; j < apdat_.characters_.Length; j++) {
								Character c = apdat_.characters_[j];
								if(c.CheckVillage() && c.equip_[pos] == item.id_) {
									usable = true;
									break;
								}
							}
						}
						if(usable)v.AddElement(new JInteger(i));
					}
					qlist1_[pos] = apdat_.IntegerVectorToIntAry(v);
				}
				int equip = chara_.equip_[page_];
				// If the equipped value is not found, select_ keeps its value and no scroll update
				// happens.
				for(int i = 0; i < qlist1_[page_].Length; i++) {
					if(equip == qlist1_[page_][i]) {
						select_ = i;
						ScrollUpdate(qlist1_[page_].Length, 6);
						break;
					}
				}
			}else if(type_ == TYPE_FACILITY_GROUP_LIST) {
				v = new Vector();
				for(int i = 0; i < apdat_.chipModels_.Length; i++) {
					ChipModel mod = apdat_.chipModels_[i];
					if(mod == null || !mod.Check(1048576) || apdat_.map_.modelTable_[i].Size() <= 0)continue;
					v.AddElement(new JInteger(i));
				}
				// -1 goes first, and the sort starts at j = 1 so index 0 is never moved.
				if(v.Size() > 0)v.InsertElementAt(new JInteger(-1), 0);
				list1_ = apdat_.IntegerVectorToIntAry(v);
				for(int j = 1; j < list1_.Length - 1; j++) {
					for(int i = list1_.Length - 1; i > j; i--) {
						int sort1 = apdat_.chipModels_[list1_[i-1]].sort_;
						int sort2 = apdat_.chipModels_[list1_[i]].sort_;
						if(sort1 > sort2)AppData.ArrayChange(list1_, i, i-1);
					}
				}
			}else if(type_ == TYPE_FACILITY_LIST) {
				ary1_ = new Vector();
				// With no chipModel_, every building of a model with flag 1048576 is listed;
				// otherwise only buildings of that model are listed.
				if(chipModel_ == null) {
					for(int i = 0; i < apdat_.chipModels_.Length; i++) {
						if(apdat_.chipModels_[i] == null || apdat_.map_.modelTable_[i] == null)continue;
						ChipModel mod = apdat_.chipModels_[i];
						if(!mod.Check(1048576))continue;
						for(int j = 0; j < apdat_.map_.modelTable_[i].Size(); j++) {
							Building building = (Building)apdat_.map_.modelTable_[i].ElementAt(j);
							ary1_.AddElement(building);
						}
					}
				}else{
					for(int j = 0; j < apdat_.map_.modelTable_[chipModel_.id_].Size(); j++) {
						ary1_.AddElement(apdat_.map_.modelTable_[chipModel_.id_].ElementAt(j));
					}
				}
			}else if(type_ == TYPE_UPKEEP) {
				int[] counts = new int[apdat_.chipModels_.Length];
				for(int i = 0; i < apdat_.chipModels_.Length; i++) {
					if(apdat_.chipModels_[i] == null || apdat_.map_.modelTable_[i].Size() == 0 || apdat_.chipModels_[i].upkeep_ == 0)continue;
					counts[i] += apdat_.map_.modelTable_[i].Size();
				}
				ary1_ = new Vector();
				for(int i = 0; i < counts.Length; i++) {
					if(counts[i] == 0)continue;
					// value1_ and value2_ are added to, not reset, so they total on top of their
					// current values. Each row is {0, model index, count, upkeep times count},
					// e.g. 4 buildings at upkeep 3 give 12.
					value1_ += counts[i];
					value2_ += apdat_.chipModels_[i].upkeep_ * counts[i];
					ary1_.AddElement(new int[]{ 0, i, counts[i], apdat_.chipModels_[i].upkeep_ * counts[i] });
				}
				for(int j = 0; j < ary1_.Size() - 1; j++) {
					for(int i = ary1_.Size() - 1; i > j; i--) {
						int[] row1 = (int[])ary1_.ElementAt(i-1);
						int[] row2 = (int[])ary1_.ElementAt(i);
						if(apdat_.chipModels_[row1[1]].sort_ > apdat_.chipModels_[row2[1]].sort_) {
							ary1_.SetElementAt(row2, i-1);
							ary1_.SetElementAt(row1, i);
						}
					}
				}
			}else if(type_ == TYPE_SORT_MENU) {
				AddMenu(26, 1);
				AddMenu(27, 1);
				AddMenu(28, 1);
				// Entry 33 appears only when arg1_ is 1.
				if(arg1_ == 1)AddMenu(33, 1);
				AddMenu(29, 1);
				AddMenu(30, 1);
				AddMenu(31, 1);
				AddMenu(32, 1);
				AddMenu(34, 1);
				x_ = 0;
				y_ = view_.GetGameHeight();
				list2_ = new int[20];
			}else if(type_ == TYPE_FORMATION) {
				list1_ = AppData.ArrayCopy(list1_);
				// Sorts by soldier type ascending so each type forms one run.
				for(int j = 0; j < list1_.Length - 1; j++) {
					for(int i = list1_.Length - 1; i > j; i--) {
						Character chara1 = apdat_.characters_[list1_[i - 1]];
						Character chara2 = apdat_.characters_[list1_[i]];
						if(chara1.GetSoldierType() > chara2.GetSoldierType())AppData.ArrayChange(list1_, i-1, i);
					}
				}
				v = new Vector();
				int old = -1;
				for(int i = 0; i < list1_.Length; i++) {
					Character chara1 = apdat_.characters_[list1_[i]];
					int type = chara1.GetSoldierType();
					// A header value of 1000 + type is placed before each run, and characters are
					// then stored by id_ rather than array index. select_ 1 skips the first
					// header.
					if(old != type) {
						old = type;
						v.AddElement(new JInteger(1000 + old));
					}
					v.AddElement(new JInteger(chara1.id_));
				}
				list1_ = apdat_.IntegerVectorToIntAry(v);
				if(list1_.Length > 0)select_ = 1;
				if(!apdat_.CheckAlreadyEvent(187))apdat_.ExecEvent(187);
			}else if(type_ == TYPE_ANIMAL) {
				if(list1_ == null)list1_ = apdat_.GetAnimalList();
				// When arg1_ is 1, page_ moves to the position of arg2_ if it is present.
				if(arg1_ == 1) {
					int index = AppData.Search(list1_, arg2_);
					if(index != -1)page_ = index;
				}
			}
			// Runs after every branch, so it sees the menus and lists built above.
			SetSoftlabel();
			return true;
		}
	}
}
