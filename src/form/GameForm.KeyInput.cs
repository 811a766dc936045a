/*
 * Handles per-tick input for the town and world map screens, and draws the top status bar and the
 * ground tiles around the map. Key branches on state_. State 0 manages cursor focus on people and
 * opens info sub-forms. States 1 to 4 place, lay in lines, remove and relocate map chips. States
 * 7, 8 and STATE_CASKET handle the world map and casket rewards. Map changes are wrapped in
 * BuildBefore and BuildAfter and followed by ClearAroundBuildingsCache, and money in save_.lngs[0]
 * is checked before SubMoney charges it.
 */
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.math;
using bririlin.unity.ui;
using bririlin.unity.util;
using java.lang;
using java.util;
using main;
using game;
using data;
using form;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Called once per input tick. It measures the time since the previous call, then runs only
		/// the branch for the current state_. It returns true after refreshing the soft labels, or
		/// returns early (false or the Push result) when it opens a sub-form or dialog.
		/// </summary>
		public bool Key()
		{
			long _time = JSystem.CurrentTimeMillis();
			// The gap is clamped to 0..1000 ms, so a 1500 ms pause stores 1000 and a clock that
			// steps backwards stores 0.
			diffKeyTime_ = AppData.Clamp(_time - lastKeyTime_, 0L, 1000L);
			lastKeyTime_ = _time;
			if (state_ == 0)
			{
				// focusWait_ counts down every tick, so a focus set below can outlast the cursor
				// leaving the person by up to 6 ticks.
				focusWait_--;
				Human newFocus = null;
				// The cursor position in screen pixels is kept in the save data at ints[9] and
				// ints[10].
				int cPX = apdat_.save_.ints[9];
				int cPY = apdat_.save_.ints[10];
				bool moveCursor = MoveCursor();
				if (moveCursor)
				{
					// People are scanned in list order and the first hit wins, so when two overlap
					// the earlier entry in allHumans_ takes focus.
					for (int i = 0; i < apdat_.allHumans_.elementCount; i++)
					{
						Human human = (Human)apdat_.allHumans_.elementData[i];
						// Only drawn people of type 0 or 1 can take focus.
						if (!human.draw_ || human.type_ != 0 && human.type_ != 1)
						{
							continue;
						}
						int[] p = human.paintInfo_[0];
						// The hit box is 15 by 25 pixels, placed from the paint point. With
						// p[5]=100 and no offset, x=93, so cursor x must be 94 to 107 because the
						// bounds are exclusive.
						int x = p[5] - human.paintCalcOffsetX_ - 7;
						int y = p[6] - human.paintCalcOffsetY_ - 25;
						bool hit = x < cPX && cPX < x + 15 && y < cPY && cPY < y + 25;
						// Visible is tested only after the box test here, while the idle scan
						// below tests it first.
						if (hit && human.Visible())
						{
							newFocus = human;
							break;
						}
					}
					// When the cursor moves onto empty ground, focus is dropped at once if the
					// chip there is selectable, and otherwise only after focusWait_ has run out.
					if (newFocus == null && focus_ != null)
					{
						MapChip cC = GetCursorChip();
						if (cC != null && cC.CheckSelect())
						{
							focus_ = null;
						}
						if (focusWait_ <= 0)
						{
							focus_ = null;
						}
					}
					else
					{
						if (newFocus != null)
						{
							focus_ = newFocus;
							focusWait_ = 6;
						}
					}
					// Any cursor movement ends tracking of the focused person.
					trackingFocus_ = false;
				}
				else
				{
					// While the cursor is idle and cursorHideWait_ is positive, the same hit test
					// is repeated so a person walking under the cursor gains focus. This scan only
					// sets focus and never clears it.
					if (!trackingFocus_ && cursorHideWait_ > 0)
					{
						for (int i = 0; i < apdat_.allHumans_.elementCount; i++)
						{
							Human human = (Human)apdat_.allHumans_.elementData[i];
							if (!human.draw_ || !human.Visible() || human.type_ != 0 && human.type_ != 1)
							{
								continue;
							}
							int[] paintInfo = human.paintInfo_[0];
							if (BririlinMath.CheckHitPointRect(cPX, cPY, paintInfo[5] - human.paintCalcOffsetX_ - 7, paintInfo[6] - human.paintCalcOffsetY_ - 25, 15, 25))
							{
								newFocus = human;
								break;
							}
						}
						if (newFocus != null)
						{
							focus_ = newFocus;
							focusWait_ = 6;
						}
					}
				}
				// While tracking, the cursor follows the focused person to a point 10 pixels above
				// their height. Losing the focus stops tracking.
				if (trackingFocus_)
				{
					if (focus_ != null)
					{
						SetCursor(focus_.drawX_, focus_.drawY_ - focus_.GetHeight() - 10);
					}
					else
					{
						trackingFocus_ = false;
					}
				}
				// A pulse on key mask 0x100000 acts on the focused person first, and on the map
				// chip under the cursor only when nobody is focused.
				if (canvas_.CheckKeyPulse(0x100000))
				{
					if (focus_ != null)
					{
						// Type 1 people open sub-form 48 and all others open sub-form 21. This
						// path returns false rather than the Push result.
						if (focus_.type_ == 1)
						{
							SubForm sf = new SubForm(48);
							sf.human_ = focus_;
							Push(sf);
						}
						else
						{
							SubForm charaInfoForm = new SubForm(21);
							charaInfoForm.human_ = focus_;
							Push(charaInfoForm);
						}
						return false;
					}
					else
					{
						MapChip c = GetCursorChip();
						// Chips with territory -1 belong to no territory and ignore the press.
						if (c != null && c.territory_ != -1)
						{
							TerritoryData t = apdat_.territoryData_[c.territory_];
							// In a territory of state 2, a selectable chip either starts the
							// casket scene or opens sub-form 18 for its building. In state 1 the
							// whole territory opens sub-form 20.
							if (t.state_ == 2 && c.CheckSelect())
							{
								if (c.GetModelType() == ChipModel.TYPE_CASKET)
								{
									// casketMode_ starts at 0 here. The STATE_CASKET branch
									// further down reacts to modes 1 and 2.
									casket_ = c;
									casketMode_ = 0;
									ChangeState(GameForm.STATE_CASKET);
									sceneMode_ = true;
								}
								else
								{
									SubForm buildInfoForm = new SubForm(18);
									buildInfoForm.mapchip_ = c;
									return Push(buildInfoForm);
								}
							}
							else
							{
								if (t.state_ == 1)
								{
									SubForm territoryForm = new SubForm(20);
									territoryForm.territoryData_ = t;
									return Push(territoryForm);
								}
							}
						}
					}
				}
			}
			else
			{
				if (state_ == 1)
				{
					// State 1 places one model, buildNo_, with frame buildFrame_, at the cursor
					// chip.
					MoveCursor();
					AutoRotateBuilde();
					MapChip cC = GetCursorChip();
					// The build effect is cancelled when the cursor is off the map or has left the
					// cell of the last build.
					if (cC == null || buildEffectWait_ > 0 && (cC.xi_ != buildEffectX_ || cC.yi_ != buildEffectY_))
					{
						buildEffectWait_ = 0;
					}
					if (canvas_.CheckKeyPulse(0x100000) && cC != null)
					{
						ChipModel cM = apdat_.chipModels_[buildNo_];
						// buildPermissions_ and buildPerInfo_ are grids indexed [y][x] for the
						// current model and frame. RotateBuildModel recomputes them.
						if (buildPermissions_[cC.yi_][cC.xi_])
						{
							// The price is checked before anything is charged, so a short balance
							// leaves the map untouched.
							if (cM.price_ > apdat_.save_.lngs[0])
							{
								return Push(SubForm.MakeDialog("資\u91d1が足り\u307eせん"));
							}
							Human firstHuman = null;
							// When a type 1 model goes over a chip whose model is also type 1, the
							// old building's resident is kept and moved into the new building
							// after Build.
							if (cM.type_ == 1 && cC.GetModelType() == 1)
							{
								Building cB = cC.GetBuilding();
								if (cB != null)
								{
									firstHuman = cB.human_;
								}
							}
							apdat_.RemovePopupMessages(100);
							apdat_.SubMoney(cM.price_, 2);
							apdat_.PlaySe(5);
							BuildBefore();
							int buildW = cM.GetWidthNum(buildFrame_);
							int buildH = cM.GetHeightNum(buildFrame_);
							// The footprint extends up and left from the cursor chip. For example,
							// a 2 by 3 model at (10,8) covers x 9..10 and y 6..8, so the cursor
							// cell is the bottom-right corner.
							for (int by = 0; by < buildH; by++)
							{
								for (int bx = 0; bx < buildW; bx++)
								{
									int cx = cC.xi_ - bx;
									int cy = cC.yi_ - by;
									MapChip cc = apdat_.map_.mapchips_[cy][cx];
									// Existing non-type-0 chips flagged 4 are pushed onto their
									// under-stack, unless that model is already there, before
									// Build covers them.
									if (cc.Check(4) && cc.GetModelType() != 0 && !cc.CheckEqualUnderStack(cc.GetModelId()))
									{
										cc.InsertUnderStack(cc.GetModelId(), cc.GetFrame(), 0);
									}
								}
							}
							// Models flagged 128 are counted stock. haveNum_ drops by one per
							// placement, and ClampMin keeps it from going below 0.
							if (cM.Check(128))
							{
								apdat_.chipModels_[buildNo_].haveNum_ = AppData.ClampMin(apdat_.chipModels_[buildNo_].haveNum_ - 1, 0);
							}
							MapChip build = apdat_.map_.Build(buildNo_, cC.xi_, cC.yi_, false, buildFrame_);
							if (firstHuman != null)
							{
								Building fB = build.GetBuilding();
								fB.human_ = firstHuman;
								firstHuman.house_ = fB;
							}
							// With no stock left the form returns to state 0. Otherwise BuildMode
							// re-arms the same model and frame for another placement.
							if (apdat_.chipModels_[buildNo_].Check(128) && apdat_.chipModels_[buildNo_].haveNum_ <= 0)
							{
								apdat_.RemovePopupMessages(100);
								ChangeState(0);
							}
							else
							{
								BuildMode(buildNo_, false, null, buildFrame_);
							}
							// The placed cell and a 40-tick wait drive the build effect, which the
							// check at the start of this branch cancels once the cursor moves
							// away.
							buildEffectX_ = cC.xi_;
							buildEffectY_ = cC.yi_;
							buildEffectWait_ = 40;
							BuildAfter();
							// Only model index 31 triggers a territory refresh after placement.
							if (buildNo_ == 31)
							{
								apdat_.map_.UpdateFindTerritory();
							}
							apdat_.map_.ClearAroundBuildingsCache();
						}
						else
						{
							// A forbidden cell shows a dialog built from the reason stored for
							// that cell in buildPerInfo_.
							return Push(SubForm.MakeDialog(GetBuildImpossibleExplain(buildPerInfo_[cC.yi_][cC.xi_])));
						}
					}
					else
					{
						if (apdat_.IsPushSoftLabel(2))
						{
							apdat_.RemovePopupMessages(100);
							ChangeState(0);
						}
						else
						{
							if (apdat_.IsPushSoftLabel(10))
							{
								buildRotate_ = true;
								RotateBuildModel();
							}
						}
					}
				}
				else
				{
					// State 3 removes chips. A chip flagged 512 is removed as a line over two
					// presses, and any other chip is removed with one press.
					if (state_ == 3)
					{
						int[] stateCallback = apdat_.map_.GetCellLocation(apdat_.save_.ints[9], apdat_.map_.GetCursorY());
						int lPX = stateCallback[0];
						int lPY = stateCallback[1];
						MoveCursor();
						if (canvas_.CheckKeyPulse(0x100000))
						{
							bool moneyShortage = false;
							// When a start cell is already set, this press ends the line. Every
							// chip in GetBuildRoadList whose model equals the one picked at the
							// start is destroyed, and other models on the path are left.
							if (buildRoadStartX_ != -1)
							{
								int destructPrice = GetDestructRoadPrice(destructRoadModel_);
								// A price of 0 or less never counts as a shortage.
								if (destructPrice > 0 && destructPrice > apdat_.save_.lngs[0])
								{
									moneyShortage = true;
								}
								else
								{
									apdat_.SubMoney(destructPrice, 2);
									apdat_.PlaySe(6);
									BuildBefore();
									Vector buildRoadList = GetBuildRoadList();
									for (int i = 0; i < buildRoadList.Size(); i++)
									{
										int[] position = (int[])buildRoadList.ElementAt(i);
										MapChip mc = apdat_.map_.mapchips_[position[1]][position[0]];
										ChipModel m = mc.GetModel();
										if (m.id_ == destructRoadModel_)
										{
											apdat_.map_.Destruct(mc);
										}
									}
									// ChangeMapChip and ResetOffscreen run once after the loop,
									// not once per removed chip.
									apdat_.map_.ChangeMapChip();
									ResetOffscreen();
									DestructMode();
									BuildAfter();
									apdat_.map_.ClearAroundBuildingsCache();
								}
							}
							else
							{
								MapChip sC = GetCursorChip();
								if (sC != null && buildPermissions_[sC.yi_][sC.xi_])
								{
									// The first press on a flag-512 chip only records its model
									// and the start cell. Nothing is charged until the second
									// press.
									if (sC.Check(512))
									{
										destructRoadModel_ = sC.GetModelId();
										buildRoadStartX_ = sC.xi_;
										buildRoadStartY_ = sC.yi_;
									}
									else
									{
										ChipModel destructModel = sC.GetModel();
										int destructFrame = sC.GetFrame();
										// removal_ is charged only when positive and affordable
										// according to CheckMoney. A shortage falls through to the
										// dialog below.
										if (destructModel.removal_ > 0 && !apdat_.CheckMoney(destructModel.removal_))
										{
											moneyShortage = true;
										}
										if (!moneyShortage)
										{
											apdat_.SubMoney(destructModel.removal_, 2);
											// Removing a flag-128 model returns one unit to its
											// stock, the reverse of the decrement in state 1.
											if (sC.Check(128))
											{
												int bm = sC.GetModelId();
												apdat_.chipModels_[bm].haveNum_++;
											}
											apdat_.PlaySe(6);
											apdat_.map_.Destruct(sC, true);
											apdat_.map_.ClearAroundBuildingsCache();
											DestructMode();
										}
									}
								}
							}
							if (moneyShortage)
							{
								return Push(SubForm.MakeDialog("資\u91d1が足り\u307eせん"));
							}
						}
						else
						{
							if (apdat_.IsPushSoftLabel(2))
							{
								// Unlike state 1, leaving this state also resets the off-screen
								// buffer.
								ResetOffscreen();
								apdat_.RemovePopupMessages(100);
								ChangeState(0);
							}
						}
					}
					else
					{
						// State 2 lays buildNo_ along a path. The first press fixes the start, and
						// the second charges GetBuildRoadPrice and builds the whole path.
						if (state_ == 2)
						{
							int[] cell = apdat_.map_.GetCellLocation(apdat_.save_.ints[9], apdat_.map_.GetCursorY());
							int x = cell[0];
							int y = cell[1];
							MoveCursor();
							MapChip cC = GetCursorChip();
							if (canvas_.CheckKeyPulse(0x100000))
							{
								// Both presses require CheckLot on the cursor chip. The start cell
								// is kept in buildRoadStartX_, where -1 means no start yet.
								if (cC != null && apdat_.map_.CheckLot(cC))
								{
									if (buildRoadStartX_ == -1)
									{
										if (cC != null)
										{
											buildRoadStartX_ = cC.xi_;
											buildRoadStartY_ = cC.yi_;
											SetStateSoftLabel();
										}
									}
									else
									{
										ChipModel buildModel = apdat_.chipModels_[buildNo_];
										int price = GetBuildRoadPrice();
										// The full path price is checked up front. Cells that fail
										// IsBuildPossible are then skipped by the loop below.
										if (price > apdat_.save_.lngs[0])
										{
											return Push(SubForm.MakeDialog("資\u91d1が足り\u307eせん"));
										}
										apdat_.PlaySe(5);
										apdat_.SubMoney(price, 2);
										BuildBefore();
										Vector buildRoadList = GetBuildRoadList();
										for (int i = 0; i < buildRoadList.Size(); i++)
										{
											int[] position = (int[])buildRoadList.ElementAt(i);
											MapChip mc = apdat_.map_.mapchips_[position[1]][position[0]];
											ChipModel m = mc.GetModel();
											if (IsBuildPossible(apdat_.chipModels_[buildNo_].id_, mc.xi_, mc.yi_))
											{
												// An existing model other than type 0 is saved to
												// the under-stack before being built over. A model
												// id of -1 means the chip holds no model.
												if (mc.GetModelId() != -1 && mc.GetModelType() != 0)
												{
													mc.InsertUnderStack(mc.GetModelId(), mc.GetFrame(), 0);
												}
												mc = apdat_.map_.Build(buildNo_, position[0], position[1], false);
											}
										}
										apdat_.map_.ChangeMapChip();
										ResetOffscreen();
										BuildMode(buildNo_, false, null, buildFrame_);
										BuildAfter();
										apdat_.map_.ClearAroundBuildingsCache();
									}
								}
							}
							else
							{
								if (apdat_.IsPushSoftLabel(2))
								{
									ResetOffscreen();
									apdat_.RemovePopupMessages(100);
									ChangeState(0);
								}
								else
								{
									if (apdat_.IsPushSoftLabel(10))
									{
										RotateBuildModel();
									}
									else
									{
										// Soft label 18 discards the start cell, so the next press
										// picks a new one.
										if (apdat_.IsPushSoftLabel(18))
										{
											apdat_.RemovePopupMessages(100);
											buildRoadStartX_ = -1;
											buildRoadStartY_ = -1;
										}
									}
								}
							}
						}
						else
						{
							// State 4 moves or rotates an existing building. While buildNo_ is -1,
							// a press picks the chip through ReplaceMode(cC); after that, buildNo_
							// and replaceFromX_/replaceFromY_ describe the picked building.
							if (state_ == 4)
							{
								MoveCursor();
								// Auto rotation only applies once a building has been picked.
								if (buildNo_ != -1)
								{
									AutoRotateBuilde();
								}
								MapChip cC = GetCursorChip();
								if (canvas_.CheckKeyPulse(0x100000) && cC != null)
								{
									bool moneyShortage = false;
									if (buildNo_ != -1)
									{
										if (buildPermissions_[cC.yi_][cC.xi_])
										{
											ChipModel buildModel = apdat_.chipModels_[buildNo_];
											// The building at the origin cell is read before it is
											// destroyed, so its resident, sale item and name can
											// be copied to the rebuilt building.
											MapChip neckMapChip = apdat_.map_.mapchips_[replaceFromY_][replaceFromX_];
											Building neckBuilding = neckMapChip.GetBuilding();
											// Pressing on the origin cell with the same frame
											// cancels the move. With a different frame, the
											// building is rotated in place without charge.
											if (cC.xi_ == replaceFromX_ && cC.yi_ == replaceFromY_)
											{
												if (cC.GetFrame() == buildFrame_)
												{
													ReplaceMode(null);
												}
												else
												{
													Human human = null;
													int humanState = -1;
													int itemId = -1;
													string replaceMapChipName = null;
													bool replaceMapChipNameIsChange = false;
													if (neckBuilding != null)
													{
														if (neckBuilding.model_.type_ == 1 && neckBuilding.human_ != null)
														{
															human = neckBuilding.human_;
															humanState = human.state_;
														}
														if (neckBuilding.model_.type_ == 3)
														{
															itemId = neckBuilding.saleItem_;
														}
														replaceMapChipName = neckBuilding.name_;
														replaceMapChipNameIsChange = neckBuilding.isNameChange_;
													}
													// destructDust_ is off only around this Destruct
													// call and is set back to true right after it.
													apdat_.map_.destructDust_ = false;
													apdat_.map_.Destruct(cC, true);
													apdat_.map_.destructDust_ = true;
													for (int replaceCellY = 0; replaceCellY < buildModel.GetHeightNum(buildFrame_); replaceCellY++)
													{
														for (int replaceCellX = 0; replaceCellX < buildModel.GetWidthNum(buildFrame_); replaceCellX++)
														{
															int mcX = cC.xi_ - replaceCellX;
															int mcY = cC.yi_ - replaceCellY;
															neckMapChip = apdat_.map_.mapchips_[mcY][mcX];
															// Unlike state 1, this test uses "or": chips flagged
															// 4, or of model type 0, are saved to the
															// under-stack when not already there.
															if (neckMapChip.Check(4) || neckMapChip.GetModelType() == 0)
															{
																if (!neckMapChip.CheckEqualUnderStack(neckMapChip.GetModelId()))
																{
																	neckMapChip.InsertUnderStack(neckMapChip.GetModelId(), neckMapChip.GetFrame(), 0);
																}
															}
														}
													}
													// Build gets true here and false in the move branch.
													// In both branches buildCount_ of the built model is
													// decremented right after Build.
													neckMapChip = apdat_.map_.Build(buildModel.id_, cC.xi_, cC.yi_, true, buildFrame_);
													neckBuilding = neckMapChip.GetBuilding();
													ChipModel m = neckMapChip.GetModel();
													m.buildCount_--;
													// A resident moves into the new building and, if it
													// was in state 5, is put back into state 5.
													if (m.type_ == 1 && human != null)
													{
														neckBuilding.human_ = human;
														human.house_ = neckBuilding;
														if (humanState == 5)
														{
															human.ChangeState(5);
														}
													}
													if (m.type_ == 3 && itemId != -1)
													{
														neckBuilding.saleItem_ = itemId;
													}
													if (neckBuilding != null)
													{
														neckBuilding.name_ = replaceMapChipName;
														neckBuilding.isNameChange_ = replaceMapChipNameIsChange;
													}
													if (neckBuilding != null)
													{
														// fukidashiNo_ and drawFukidashiNo_ are reset to -1
														// only in the rotate branch.
														neckBuilding.fukidashiNo_ = neckBuilding.drawFukidashiNo_ = -1;
													}
													apdat_.map_.ClearAroundBuildingsCache();
													ReplaceMode(null);
												}
											}
											else
											{
												// Pressing elsewhere moves the building. The origin
												// is destroyed, a flat 20 is charged, and the same
												// model is built at the cursor with the picked
												// frame.
												Human movedHuman = null;
												int movedHumanState = -1;
												int movedItemId = -1;
												string movedMapChipName = null;
												bool movedMapChipNameIsChange = false;
												if (neckBuilding != null)
												{
													if (neckBuilding.model_.type_ == 1 && neckBuilding.human_ != null)
													{
														movedHuman = neckBuilding.human_;
														movedHumanState = movedHuman.state_;
													}
													if (neckBuilding.model_.type_ == 3)
													{
														movedItemId = neckBuilding.saleItem_;
													}
													movedMapChipName = neckBuilding.name_;
													movedMapChipNameIsChange = neckBuilding.isNameChange_;
												}
												apdat_.map_.Destruct(neckMapChip, true);
												apdat_.PlaySe(5);
												// Money for the move was checked against 20 when the
												// building was picked, not here.
												apdat_.SubMoney(20, 2);
												BuildBefore();
												for (int replaceCellY = 0; replaceCellY < buildModel.GetHeightNum(buildFrame_); replaceCellY++)
												{
													for (int replaceCellX = 0; replaceCellX < buildModel.GetWidthNum(buildFrame_); replaceCellX++)
													{
														int mcX = cC.xi_ - replaceCellX;
														int mcY = cC.yi_ - replaceCellY;
														neckMapChip = apdat_.map_.mapchips_[mcY][mcX];
														if (neckMapChip.Check(4) || neckMapChip.GetModelType() == 0)
														{
															if (!neckMapChip.CheckEqualUnderStack(neckMapChip.GetModelId()))
															{
																neckMapChip.InsertUnderStack(neckMapChip.GetModelId(), neckMapChip.GetFrame(), 0);
															}
														}
													}
												}
												neckMapChip = apdat_.map_.Build(buildModel.id_, cC.xi_, cC.yi_, false, buildFrame_);
												neckBuilding = neckMapChip.GetBuilding();
												ChipModel movedModel = neckMapChip.GetModel();
												movedModel.buildCount_--;
												if (movedModel.type_ == 1 && movedHuman != null)
												{
													neckBuilding.human_ = movedHuman;
													movedHuman.house_ = neckBuilding;
													if (movedHumanState == 5)
													{
														movedHuman.ChangeState(5);
													}
												}
												if (movedModel.type_ == 3 && movedItemId != -1)
												{
													neckBuilding.saleItem_ = movedItemId;
												}
												if (neckBuilding != null)
												{
													neckBuilding.name_ = movedMapChipName;
													neckBuilding.isNameChange_ = movedMapChipNameIsChange;
												}
												ReplaceMode(null);
												buildEffectWait_ = 40;
												BuildAfter();
												apdat_.map_.ClearAroundBuildingsCache();
											}
										}
									}
									else
									{
										if (buildPermissions_[cC.yi_][cC.xi_])
										{
											// Picking requires at least 20 in save_.lngs[0], the
											// fee charged when the move completes.
											if (20L > apdat_.save_.lngs[0])
											{
												return Push(SubForm.MakeDialog("資\u91d1が足り\u307eせん"));
											}
											ReplaceMode(cC);
										}
									}
								}
								else
								{
									if (apdat_.IsPushSoftLabel(2))
									{
										apdat_.RemovePopupMessages(100);
										ChangeState(0);
									}
									else
									{
										if (apdat_.IsPushSoftLabel(10))
										{
											buildRotate_ = true;
											RotateBuildModel();
										}
									}
								}
							}
							else
							{
								// State 7 is the world map. Moving the cursor to a new spot
								// searches for the nearest lord, and a press opens sub-form 27.
								if (state_ == 7)
								{
									int old_x = worldCursorX_;
									int old_y = worldCursorY_;
									bool moveCursor = MoveCursor();
									if (moveCursor)
									{
										if (old_x != worldCursorX_ || old_y != worldCursorY_)
										{
											worldMarkLord_ = -1;
											worldMarkLordSelect_ = false;
											int focusId = -1;
											int focusDirect = int.MaxValue;
											for (int i = 0; i < apdat_.lordData_.Length; i++)
											{
												LordData ld = apdat_.lordData_[i];
												// A lord counts only if it has a position and
												// worldMapLord_ at that cell holds its id. Only
												// lords of state 1 or 2 are then measured.
												if (ld.position_.Length == 0 || apdat_.worldMapLord_[ld.position_[1]][ld.position_[0]] != ld.id_)
												{
													continue;
												}
												if (ld.state_ == 1 || ld.state_ == 2)
												{
													int[] pos = apdat_.GetIsometric(ld.position_[0], ld.position_[1], 10, 5);
													pos[0] = 10 + pos[0];
													// The marker point is the isometric cell position
													// shifted by 10 and 5, then raised by the tile
													// height from WORLDCHIPINFO plus 4.
													pos[1] = 5 + pos[1] - AppData.WORLDCHIPINFO[apdat_.worldMap_[ld.position_[1]][ld.position_[0]][0]][0] - 4;
													int ox = pos[0] - worldCursorX_;
													// Vertical distance is doubled. With ox=15 and a raw
													// vertical gap of 10, oy=20 and the squared distance
													// is 625, which is not below the 625 limit, so no
													// lord is focused.
													int oy = (pos[1] - worldCursorY_) * 2;
													int direct = ox * ox + oy * oy;
													if (direct < focusDirect)
													{
														focusDirect = direct;
														focusId = i;
													}
												}
											}
											int oldId = worldFocusId_;
											if (focusDirect < 625)
											{
												worldFocusId_ = focusId;
											}
											else
											{
												worldFocusId_ = -1;
											}
											// Only a change of focus restarts worldFocusFrame_ and
											// rebuilds the soldier view and the world off-screen.
											if (oldId != worldFocusId_)
											{
												worldFocusFrame_ = 0;
												MakeLordSoldierView();
												ResetOffscreenWorld();
											}
										}
									}
									if (canvas_.CheckKeyPulse(0x100000) && worldFocusId_ != -1)
									{
										LordData ld = apdat_.lordData_[worldFocusId_];
										// A lord in state 2 opens the list only when it is
										// lordGeneral_.
										if (ld.state_ != 2 || ld == apdat_.lordGeneral_)
										{
											SubForm sf = new SubForm(27);
											Vector v = new Vector();
											// The list holds indices of lords that are non-null,
											// not state 0 and not type 0, excluding state 2 lords
											// other than lordGeneral_. page_ is the focused lord's
											// place in it: with matches 2, 5 and 7 and focus 5,
											// page_ is 1.
											for (int i = 0; i < apdat_.lordData_.Length; i++)
											{
												ld = apdat_.lordData_[i];
												if (ld == null || ld.state_ == 0 || ld.type_ == 0)
												{
													continue;
												}
												if (ld.state_ == 2 && ld != apdat_.lordGeneral_)
												{
													continue;
												}
												v.AddElement(new JInteger(i));
												if (i == worldFocusId_)
												{
													sf.page_ = v.Size() - 1;
												}
											}
											sf.list1_ = apdat_.IntegerVectorToIntAry(v);
											return Push(sf);
										}
									}
									else
									{
										if (apdat_.IsPushSoftLabel(2))
										{
											ChangeState(0);
										}
									}
								}
								else
								{
									if (state_ == 8)
									{
										// Pressing before frame 20 jumps the animation to frame 20
										// and grants the reward. The frame_ < 20 guard then fails,
										// so repeated presses grant nothing more.
										if (worldOpenMode_ == 3 && canvas_.CheckKeyPulse(0x100000) && frame_ < 20)
										{
											frame_ = 20;
											// A casket row with -1 in slot 0 holds a money amount
											// in slot 3. Otherwise slot 0 is an item index.
											if (worldOpenCasket_[worldOpenCasketIndex_][0] == -1)
											{
												apdat_.AddMoney(worldOpenCasket_[worldOpenCasketIndex_][3], 1);
											}
											else
											{
												ItemData item = apdat_.itemData_[worldOpenCasket_[worldOpenCasketIndex_][0]];
												item.Find(true);
												// An item's stock grows only when its state is 3
												// after Find.
												if (item.state_ == 3)
												{
													item.stock_++;
												}
											}
										}
									}
									else
									{
										if (state_ == GameForm.STATE_CASKET)
										{
											// casketMode_ 1 grants the chip model's reward the
											// same way, using execItemNum_ as money when execItem_
											// is -1, and then runs execScript_.
											if (casketMode_ == 1 && canvas_.CheckKeyPulse(0x100000) && frame_ < 20)
											{
												frame_ = 20;
												ChipModel cM = casket_.GetModel();
												if (cM.execItem_ == -1)
												{
													apdat_.AddMoney(cM.execItemNum_, 2);
												}
												else
												{
													ItemData item = apdat_.itemData_[cM.execItem_];
													item.Find(true);
													if (item.state_ == 3)
													{
														item.stock_++;
													}
												}
												apdat_.ExecuteScript(cM.execScript_, true, null, null, 0);
											}
											// In casketMode_ 2 a sound plays at frame 10, whether
											// or not a key is pressed.
											if (casketMode_ == 2 && frame_ == 10)
											{
												apdat_.PlaySe(17);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// This line is skipped whenever a branch above returns early.
			SetStateSoftLabel();
			return true;
		}

		/// <summary>
		/// Advances buildFrame_ to the frame of the next rotate_ entry, wrapping to the first. With
		/// three entries and a match at index 2, the frame becomes rotate_[0][1]. A frame found in
		/// no entry stays unchanged.
		/// </summary>
		private void RotateBuildModel()
		{
			ChipModel m = apdat_.chipModels_[buildNo_];
			for (int i = 0; i < m.rotate_.Length; i++)
			{
				if (m.rotate_[i][1] == buildFrame_)
				{
					buildFrame_ = m.rotate_[(i + 1) % m.rotate_.Length][1];
					break;
				}
			}
			AutoRotateBuilde();
			// In state 4 with a picked building, permissions are computed relative to the origin
			// chip. In every other case the plain overload is used.
			if (state_ == 4 && buildNo_ != -1)
			{
				UpdateBuildPermissions(apdat_.map_.mapchips_[replaceFromY_][replaceFromX_]);
			}
			else
			{
				UpdateBuildPermissions();
			}
			constructBlinkWait_ = 0;
		}

		/// <summary>
		/// Draws the top bar: background pieces, the year, month and week from save ints 5, 6 and 7
		/// each shown plus one, the season icon, and money. The drawn values are stored in
		/// offYear_, offMonth_, offWeek_, offSeason_ and offMoney_. Nothing is drawn when VIEW_Y is
		/// 0.
		/// </summary>
		public void DrawTopBar(Graphics g)
		{
			if (VIEW_Y == 0)
			{
				return;
			}
			int[] ints = apdat_.save_.ints;
			long[] lngs = apdat_.save_.lngs;
			int offSeasonFix = apdat_.GetSeason(ints[6]);
			Font f = g.GetFont(null);
			apdat_.resGame_.DrawSeb(g, 0, 0, 30, 0);
			apdat_.resGame_.DrawSeb(g, 24, 0, 30, 1);
			// The money panel stretches from x 145 to the game width.
			int moneyLeft = 145;
			int moneyWidth = view_.GetGameWidth() - moneyLeft;
			apdat_.DrawSebScale(g, moneyLeft, 0, apdat_.resGame_.seb[30], 2, moneyWidth, -1);
			int yearShift = 0;
			// Outside Jp(), a shown year of 100 or more (ints[5] of 99 or more) moves the en-US
			// month label 10 pixels right and the week number 5 pixels right.
			if (!Jp() && 100 <= apdat_.save_.ints[5] + 1)
			{
				yearShift = 10;
			}
			// When Jp() is true or the language code is not en-US, fixed positions are used. Only
			// en-US uses the shifted layout.
			if (Jp() || Language.GetLanguageCode() != "en-US")
			{
				apdat_.resGame_.DrawSeb(g, 47, 6, 1, 0);
				apdat_.DrawNumImage(g, 40, string.Empty, apdat_.save_.ints[5] + 1, string.Empty, 45, 6, 0, 
					4);
			}
			else
			{
				apdat_.resGame_.DrawSeb(g, 28, 6, 1, 0);
				apdat_.DrawNumImage(g, 40, JString.ValueOf(apdat_.save_.ints[5] + 1), yearShift + 60, 7, 0, 4);
			}
			offYear_ = apdat_.save_.ints[5];
			if (Jp() || Language.GetLanguageCode() != "en-US")
			{
				apdat_.resGame_.DrawSeb(g, 83, 6, 1, 1);
				apdat_.DrawNumImage(g, 40, string.Empty, apdat_.save_.ints[6] + 1, string.Empty, 81, 6, 0, 
					4);
			}
			else
			{
				apdat_.resGame_.DrawSeb(g, yearShift + 66, 6, 1, 1);
				apdat_.DrawNumImage(g, 40, string.Empty, apdat_.save_.ints[6] + 1, string.Empty, yearShift + 98, 6, 0, 4);
			}
			offMonth_ = apdat_.save_.ints[6];
			if (Jp() || Language.GetLanguageCode() != "en-US")
			{
				apdat_.resGame_.DrawSeb(g, 114, 6, 1, 2);
				apdat_.DrawNumImage(g, 40, string.Empty, apdat_.save_.ints[7] + 1, string.Empty, 112, 6, 0, 
					4);
			}
			else
			{
				apdat_.resGame_.DrawSeb(g, yearShift + 100, 6, 1, 2);
				apdat_.DrawNumImage(g, 40, string.Empty, apdat_.save_.ints[7] + 1, string.Empty, yearShift
					 / 2 + 130, 6, 0, 4);
			}
			offWeek_ = apdat_.save_.ints[7];
			// seasonFrame_ at int.MaxValue means no animation, so the current season icon is drawn
			// statically.
			if (seasonFrame_ == int.MaxValue)
			{
				int season = apdat_.GetSeason(apdat_.save_.ints[6]);
				apdat_.resGame_.DrawSeb(g, 0, 0, 25, season);
				offSeason_ = offSeasonFix;
			}
			else
			{
				// During the animation the icon area is clipped to 24 by 21, and the current
				// season and frame 4 slide by the eased offset. After 15 frames seasonFrame_
				// returns to int.MaxValue; offSeason_ is -1 while the slide runs.
				int[] frames = this.updateOffscreenTopBar_tmp;
				frames[0] = apdat_.GetSeason(apdat_.save_.ints[6]);
				frames[1] = 4;
				g.SetClip(1, 1, 24, 21);
				seasonFrame_++;
				int sin = Graph.Easing(0, 24, 15, seasonFrame_, 50);
				apdat_.resGame_.DrawSeb(g, 0, sin - 24, 25, frames[0]);
				apdat_.resGame_.DrawSeb(g, 0, sin, 25, frames[1]);
				if (seasonFrame_ >= 15)
				{
					seasonFrame_ = int.MaxValue;
				}
				g.ClearClip();
				offSeason_ = -1;
			}
			// Money is drawn yellow when zero or more and red when negative, with the second color
			// passed to DrawStringBold.
			if (apdat_.save_.lngs[0] >= 0)
			{
				g.SetColor(Graphics.GetColorOfRGB(0xff, 0xff, 0)
					);
			}
			else
			{
				g.SetColor(Graphics.GetColorOfRGB(0xff, 0, 0));
			}
			g.DrawStringBold(YEN(apdat_.save_.lngs[0]), view_.GetGameWidth() - 9, 6, Graphics.GetColorOfRGB
				(34, 16, 9), 4);
			offMoney_ = apdat_.save_.lngs[0];
		}

		/// <summary>
		/// Fills the ground around the map with background tile 14. The grid reaches 15 cells past
		/// the top and bottom and 16 to 17 cells past the sides, and skips cells inside the map's
		/// view bounds.
		/// </summary>
		public void Bg(Graphics g)
		{
			MapChip[][] mcs = apdat_.map_.mapchips_;
			game.Map map = apdat_.map_;
			apdat_.resGame_.DrawSeb(g, 100, 100, 14, 0);
			for (int cellY = -15; cellY < mcs.Length + 15; cellY++)
			{
				for (int cellX = -17; cellX < mcs[0].Length + 16; cellX++)
				{
					if (map.mcViewTop_ <= cellY && cellY <= map.mcViewBottom_ && map.mcViewLeft_ <= 
						cellX && cellX <= map.mcViewRight_)
					{
						continue;
					}
					// Isometric placement: cell (2,1) lands at x (2-1)*30=30 and y (2+1)*15=45.
					int tileX = cellX * 30 - cellY * 30;
					int tileY = cellY * 15 + cellX * 15;
					short[] rect = apdat_.resGame_.seb[14].GetBoundingRect(0);
					this.bg_rect[0] = tileX + rect[0];
					this.bg_rect[1] = tileY + rect[1];
					this.bg_rect[2] = rect[2];
					this.bg_rect[3] = rect[3];
					apdat_.resGame_.DrawSeb(g, tileX, tileY, 14, 0);
				}
			}
		}
	}
}
