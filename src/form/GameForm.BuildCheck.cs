/*
 * Decides where the selected model may be built or moved to, and handles several other game-form
 * actions: catching a human or chip, capture and territory opening, spawning travellers and new
 * villagers, drawing stock piles on buildings, and laying out a lord's soldier icons on the world
 * view. ReplaceMode fills the per-cell permission grids and enters state 4. GetBuildPossible is
 * the core footprint test; it returns a numeric reason code that IsBuildPossible, the road price
 * sums and GetBuildImpossibleExplain consume. The footprint and the 0x1F neighbour tests read the
 * shared buildFrame_ and buildNo_ fields, so these must be set before checking. The rotation
 * helpers hand back preallocated arrays that the next call overwrites.
 */
using System;
using game;
using protocol.game_commu;
using java.lang;
using java.util;
using main;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.util;
using UnityEngine;
using data;
using Screen = bririlin.unity.ui.Screen;
namespace form {
public partial class GameForm : MyFormBase {

	/// <summary>
	/// With a null chip, this rebuilds the permission grids for a fresh build: a cell is allowed
	/// only when its chip exists, has flag 0x800, a nonzero model type and territory state 2, and
	/// buildAreaPermissions_ receives a copy. With a chip, it targets that chip's parent, records
	/// its cell and model id, and enters BuildMode with the parent's frame. Both paths then switch
	/// to state 4 and clear focus, catch and touch tracking. The return value is true on every
	/// path.
	/// </summary>
	public bool ReplaceMode(MapChip from) {
        game.Map map = apdat_.map_;
        int widthNum = map.GetWidthNum();
        int heightNum = map.GetHeightNum();
        // The grids are reallocated only when missing or when the map size no longer matches;
        // otherwise the old arrays are reused and overwritten below.
        if (buildPermissions_ == null || buildPermissions_.Length != heightNum || buildPermissions_[0].Length != widthNum) {
            buildPermissions_ = java.util.JTool.MakeArray<bool[][]>(new int[] {
                        heightNum, 
                        widthNum});
        }
        if (buildPerInfo_ == null || buildPerInfo_.Length != heightNum || buildPerInfo_[0].Length != widthNum) {
            buildPerInfo_ = java.util.JTool.MakeArray<int[][]>(new int[] {
                        heightNum, 
                        widthNum});
        }
        if (from == null) {
            for (int row = 0; row < buildPermissions_.Length; row++) {
                for (int col = 0; col < buildPermissions_[row].Length; col++) {
                    this.buildPermissions_[row][col] = false;
                    MapChip chip = map.mapchips_[row][col];
                    if (chip != null) {
                        if (chip.Check(0x800) && (chip.GetModelType() != 0) && (chip.GetTerritoryData().state_ == 2)) {
                            this.buildPermissions_[row][col] = true;
                        }
                    }
                }
            }
            // buildAreaPermissions_ is sized separately because it is only refreshed on the
            // null-chip path.
            if (this.buildAreaPermissions_ == null || this.buildAreaPermissions_.Length != heightNum || this.buildAreaPermissions_[0].Length != widthNum) {
                this.buildAreaPermissions_ = java.util.JTool.MakeArray<bool[][]>(new int[] {
                            heightNum, 
                            widthNum});
            }
            for (int row = 0; row < this.buildAreaPermissions_.Length; row++) {
                for (int col = 0; col < this.buildAreaPermissions_[row].Length; col++) {
                    this.buildAreaPermissions_[row][col] = this.buildPermissions_[row][col];
                }
            }
            // -1 in replaceFromX_/Y_ and buildNo_ marks that no existing chip is being moved.
            this.replaceFromX_ = this.replaceFromY_ = -1;
            this.buildNo_ = -1;
        } else {
            // A chip of a multi-cell building resolves to its parent, whose xi_/yi_ is the anchor
            // GetBuildPossible measures the footprint from.
            from = from.GetParent();
            this.replaceFromX_ = from.xi_;
            this.replaceFromY_ = from.yi_;
            this.buildNo_ = from.GetModelId();
            this.BuildMode(this.buildNo_, false, from, from.GetFrame());
            // Reset after BuildMode returns, so anything BuildMode set for buildRotate_ is
            // overridden on the replace path.
            this.buildRotate_ = false;
        }
        this.ChangeState(4);
        this.focus_ = null;
        this.trackingFocus_ = false;
        this.catchHuman_ = null;
        this.buildTouchFrame_ = 0;
        this.isBuildTrack_ = false;
        return true;
    }
	/// <summary>
	/// Only code 0 from GetBuildPossible counts as buildable; every failure code gives false.
	/// </summary>
	public bool IsBuildPossible(int id, int xi, int yi) {
		return GetBuildPossible(id, xi, yi, (MapChip)null)==0;
	}
	public bool IsBuildPossible(int id, int xi, int yi, MapChip replace) {
		return GetBuildPossible(id, xi, yi, replace)==0;
	}
	public int GetBuildPossible(int id, int xi, int yi) {
		return GetBuildPossible(id, xi, yi, (MapChip)null);
	}
	public int GetBuildPossible(int id, int xi, int yi, bool once) {
		return GetBuildPossible(id, xi, yi, (MapChip)null, once);
	}
	public int GetBuildPossible(int id, int xi, int yi, MapChip replace) {
		return GetBuildPossible(id, xi, yi, replace, false);
	}
	/// <summary>
	/// The footprint is anchored at its bottom-right cell, so cells run from xi-(w-1) to xi and
	/// from yi-(h-1) to yi; a 2x3 model at (10,5) covers x 9..10 and y 3..5. With once set, only
	/// the anchor cell is tested. The first failing test returns its code: 1 not buildable, 3
	/// overlaps the same model or a 0x800 chip, 7 model 0x1F has no connection, 8 slope without a
	/// matching frame, 9 a type 9 model on the wrong slope.
	/// </summary>
	public int GetBuildPossible(int id, int xi, int yi, MapChip replace,		bool once) {
        game.Map map = apdat_.map_;
        MapChip[][] mapchips = map.mapchips_;
        ChipModel model = apdat_.chipModels_[id];
        // The size comes from buildFrame_ rather than from a parameter, so a rotated footprint
        // depends on the frame the form currently holds.
        int widthNum = model.GetWidthNum(this.buildFrame_);
        int heightNum = model.GetHeightNum(this.buildFrame_);
        if (once) {
            widthNum = heightNum = 1;
        }
        for (int i = 0; i < heightNum; i++) {
            for (int j = 0; j < widthNum; j++) {
                int cx = xi - j;
                int cy = yi - i;
                if (!map.CheckLot(cx, cy)) {
                    return 1;
                }
                // Cells covered by the chip being replaced are skipped, because that chip leaves
                // them when it moves; the test uses the same bottom-right anchored rectangle as
                // the footprint.
                if (replace != null) {
                    ChipModel replaceModel = replace.GetModel();
                    int replaceWidth = replaceModel.GetWidthNum(replace.GetFrame());
                    int replaceHeight = replaceModel.GetHeightNum(replace.GetFrame());
                    if (((((replace.xi_ - (replaceWidth - 1)) <= cx) && (cx <= replace.xi_)) && ((replace.yi_ - (replaceHeight - 1)) <= cy)) && (cy <= replace.yi_)) {
                        continue;
                    }
                }
                MapChip target = mapchips[cy][cx];
                if (target == null) {
                    return 1;
                }
                ChipModel targetModel = target.GetModel();
                int targetId = targetModel.id_;
                // Model id 0 may only go on chips that report themselves empty.
                if (((model.id_ == 0) && !target.IsEmptyChip())) {
                    return 1;
                }
                if (targetId == model.id_) {
                    return 3;
                }
                // A type 0 model on a space chip with a different ground returns 0 at once,
                // without testing the footprint's remaining cells. With no buildGrounds_ list, the
                // existing ground must be set and be of type 0; otherwise the ground id must
                // appear in the list.
                if (((model.type_ == 0) && target.CheckSpace()) && (target.groundModel_ != model.id_)) {
                    if (model.buildGrounds_.Length == 0) {
                        if (((target.groundModel_ != -1) && (apdat_.chipModels_[target.groundModel_].type_ == 0))) {
                            return 0;
                        }
                    } else if (main.AppData.Search(model.buildGrounds_, (int)target.groundModel_) != -1) {
                        return 0;
                    }
                }
                // The chip underneath must carry flag 4 or be destructible before any finer test
                // applies.
                if (!targetModel.Check(4) && !targetModel.CheckDestruction()) {
                    return 1;
                }
                int slopeIndex = target.GetSlopeIndex();
                // Type 9 models must match the slope under them exactly; any other model on a
                // slope needs a frame for that slope index, or code 8 results.
                if (model.type_ == 9 && model.GetSlopeIndex(this.buildFrame_) != slopeIndex) {
                    return 9;
                }
                if ((slopeIndex != -1) && (model.GetSlopeFrame(slopeIndex) == -1)) {
                    return 8;
                }
                // The connection test looks at the anchor (xi, yi), not the current cell, in the
                // two opposite directions DIRECT1[d] and DIRECT1[(d+2)%4]; for d=1 these are
                // entries 1 and 3. A neighbour in range connects unless it is another 0x1F facing
                // a different way, a space chip whose ground has flag 0x10, or a chip with flag
                // 0x10.
                if (id == 0x1F) {
                    bool connected = false;
                    int rotateDirect = model.GetRotateDirect(this.buildFrame_);
                    for (int k = 0; k < 2; k++) {
                        int nx = xi + main.AppData.DIRECT1[(rotateDirect + (k * 2)) % 4][0];
                        int ny = yi + main.AppData.DIRECT1[(rotateDirect + (k * 2)) % 4][1];
                        if (this.apdat_.map_.CheckDataRange(nx, ny)) {
                            MapChip neighbor = this.apdat_.map_.mapchips_[ny][nx];
                            if (neighbor.GetModelId() == 0x1F) {
                                if (neighbor.GetRotateDirect() != rotateDirect) {
                                    continue;
                                }
                            } else if (neighbor.CheckSpace()) {
                                if (this.apdat_.chipModels_[neighbor.groundModel_].Check(0x10)) {
                                    continue;
                                }
                            } else if (neighbor.Check(0x10)) {
                                continue;
                            }
                            connected = true;
                            break;
                        }
                    }
                    if (!connected) {
                        return 7;
                    }
                }
                // Placing a type 1 model over a type 1 chip skips the ground-list test for that
                // cell.
                if ((model.type_ == 1) && (targetModel.type_ == 1)) {
                    continue;
                }
                // With no ground list, a target whose model type is not 0 fails unless it has flag
                // 0x4000, reporting 3 when it carries 0x800 and 1 otherwise. With a list, the
                // target's model id must be in it.
                if (model.buildGrounds_.Length == 0) {
                    if (((apdat_.chipModels_[targetId].type_ != 0) && !targetModel.Check(0x4000))) {
                        if (targetModel.Check(0x800)) {
                            return 3;
                        }
                        return 1;
                    }
                } else if (main.AppData.Search(model.buildGrounds_, targetId) == -1) {
                    return 1;
                }
            }
        }
        return 0;
    }
	/// <summary>
	/// Maps a code to its user message; 0 and any unlisted code give an empty string.
	/// GetBuildPossible yields only 0, 1, 3, 7, 8 and 9, so codes 2, 4, 5 and 6 must come from
	/// other callers.
	/// </summary>
	public string GetBuildImpossibleExplain(int info) {
        switch (info) {
            case 1:
                return "そこには建てられません";

            case 2:
                return "そこにはまだ建てられません";

            case 3:
                return "施設と重なっています";

            case 4:
                return "壁と重なっています";

            case 5:
                return "同じ場所に配置替えは出来ません";

            case 6:
                return "道路に面していません";

            case 7:
                return "橋は陸に接続して下さい";

            case 8:
                return "坂には建てられません";

            case 9:
                return "坂以外には建てられません";
        }
        return string.Empty;
    }
	/// <summary>
	/// Turns a drag from buildRoadStartX_/Y_ to the cursor cell into a straight line of {x, y,
	/// direct} entries. The longer span wins and ties go vertical. From start (3,4) to cursor
	/// (7,5), dx 4 beats dy 1, so the row y=4 from x 3 to 7 is listed with direct 4. The list is
	/// empty when no drag has started (start x is -1).
	/// </summary>
	public Vector GetBuildRoadList() {
        int[] curCellLocation = GetCurCellLocation();
        Vector v = new Vector();
        if (this.buildRoadStartX_ != -1) {
            int min = main.AppData.Min(this.buildRoadStartX_, curCellLocation[0]);
            int minY = main.AppData.Min(this.buildRoadStartY_, curCellLocation[1]);
            int max = main.AppData.Max(this.buildRoadStartX_, curCellLocation[0]);
            int maxY = main.AppData.Max(this.buildRoadStartY_, curCellLocation[1]);
            int direct = 0;
            if ((max - min) > (maxY - minY)) {
                // The other axis is pinned to the start cell, so the line always passes through
                // where the drag began, whatever the cursor's offset on that axis.
                maxY = minY = this.buildRoadStartY_;
                direct = 4;
            } else {
                max = min = this.buildRoadStartX_;
                direct = 0;
            }
            for (int i = minY; i <= maxY; i++) {
                for (int j = min; j <= max; j++) {
                    if (((0 <= j) && (j < this.apdat_.map_.GetWidthNum())) && ((0 <= i) && (i < this.apdat_.map_.GetHeightNum()))) {
                        MapChip chip = this.apdat_.map_.mapchips_[i][j];
                        // Only in-map cells with territory state 2 and a model are listed; others
                        // leave gaps in the line.
                        if (chip.GetTerritoryData().state_ == 2) {
                            ChipModel model = chip.GetModel();
                            if (model != null) {
                                v.AddElement(new int[] {
                                            chip.xi_, 
                                            chip.yi_, 
                                            direct});
                            }
                        }
                    }
                }
            }
        }
        return v;
    }
	/// <summary>
	/// Sums the price_ of model buildNo_ over listed cells that pass IsBuildPossible, so cells
	/// where the road cannot go cost nothing. A line of five cells with two blocked and price 10
	/// gives 30.
	/// </summary>
	public int GetBuildRoadPrice() {
        Vector buildRoadList = GetBuildRoadList();
        int num = 0;
        for (int i = 0; i < buildRoadList.Size(); i++) {
            int[] cell = (int[]) buildRoadList.ElementAt(i);
            MapChip chip = this.apdat_.map_.mapchips_[cell[1]][cell[0]];
            ChipModel model = chip.GetModel();
            if (IsBuildPossible(this.apdat_.chipModels_[this.buildNo_].id_, chip.xi_, chip.yi_)) {
                num += this.apdat_.chipModels_[this.buildNo_].price_;
            }
        }
        return num;
    }
	/// <summary>
	/// Sums destruction costs only for listed cells whose model id equals modelNo; cells holding
	/// anything else add nothing.
	/// </summary>
	public int GetDestructRoadPrice(int modelNo) {
        Vector buildRoadList = GetBuildRoadList();
        int num = 0;
        for (int i = 0; i < buildRoadList.Size(); i++) {
            int[] cell = (int[]) buildRoadList.ElementAt(i);
            MapChip chip = this.apdat_.map_.mapchips_[cell[1]][cell[0]];
            ChipModel model = chip.GetModel();
            if ((chip != null) && (chip.GetModelId() == modelNo)) {
                num += chip.GetDestructCost();
            }
        }
        return num;
    }

	public void BuildBefore() {
	}
	/// <summary>
	/// Clears the model's new_ flag once it has been used, except while the form is in state 3.
	/// </summary>
	public void BuildAfter() {
        if ((this.state_ != 3) && ((this.buildNo_ != -1) && this.apdat_.chipModels_[this.buildNo_].new_)) {
            this.apdat_.chipModels_[this.buildNo_].new_ = false;
        }
    }

	/// <summary>
	/// Records the human as both focus and catch target and stores save ints 9 and 10 as the cursor
	/// start point. It enters state 5 with focus tracking on, so the view follows the human.
	/// </summary>
	public void StartCatch(Human human) {
        this.focus_ = human;
        this.catchHuman_ = human;
        this.catchMapChip_ = null;
        this.catchFrame_ = 0;
        this.catchStartCursorX_ = this.apdat_.save_.ints[9];
        this.catchStartCursorY_ = this.apdat_.save_.ints[10];
        ChangeState(5);
        this.trackingFocus_ = true;
    }

    /// <summary>
    /// Same entry into state 5, but for a map chip: a null chip is ignored, any human focus is
    /// dropped, and the view does not track.
    /// </summary>
    public void StartCatch(MapChip mc) {
        if (mc != null) {
            this.focus_ = null;
            this.catchHuman_ = null;
            this.catchMapChip_ = mc;
            this.catchFrame_ = 0;
            this.catchStartCursorX_ = this.apdat_.save_.ints[9];
            this.catchStartCursorY_ = this.apdat_.save_.ints[10];
            ChangeState(5);
            this.trackingFocus_ = false;
        }
    }

	/// <summary>
	/// For each finished building from GetMapChips(0x400), only the edge chips of its mapchips_
	/// grid (first or last row or column) are examined; in a 3x3 grid only the centre (1,1) is
	/// skipped. When no edge chip has any nonnegative cost in neighborRouteCost_[0], the building
	/// gets fukidashiNo_ 4 with a 40-tick timer restarted from 0, and the map's building list is
	/// updated.
	/// </summary>
	public void LostwayCheck() {
        Building[] buildingArray = this.apdat_.map_.GetMapChips(0x400);
        for (int i = 0; i < buildingArray.Length; i++) {
            Building building = buildingArray[i];
            if (!building.IsConstructing()) {
                bool flag = false;
                // The loops stop on the first connected edge chip, because flag is also part of
                // their conditions.
                for (int j = 0; j < building.mapchips_.Length && !flag; j++) {
                    for (int k = 0; k < building.mapchips_[j].Length && !flag; k++) {
                        if (((0 >= j) || (j >= (building.mapchips_.Length - 1))) || ((0 >= k) || (k >= (building.mapchips_[j].Length - 1)))) {
                            MapChip chip = building.mapchips_[j][k];
                            if (chip == null) {
                                continue;
                            }
                            for (int m = 0; m < chip.neighborRouteCost_[0].Length; m++) {
                                int cost = chip.neighborRouteCost_[0][m];
                                if (cost >= 0) {
                                    flag = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (!flag) {
                    buildingArray[i].fukidashiNo_ = 4;
                    buildingArray[i].fukidashiTimeMax_ = 40;
                    buildingArray[i].fukidashiTime_ = 0;
                    this.apdat_.map_.UpdateBuildingList(buildingArray[i]);
                }
            }
        }
    }

	private void AppearTraveler() {
        bool unlock = false;
        // When flag 8 is not yet set and save int 0x1B has reached 150, bit 8 is set in save int
        // 11. unlock is true only in that call and goes to every traveller spawned during it.
        if (!apdat_.Check(8) && (apdat_.save_.ints[0x1B] >= 150)) {
            apdat_.save_.ints[11] |= 8;
            unlock = true;
        }
        if (apdat_.Check(8)) {
            for (int i = 0; i < apdat_.characters_.Length; i++) {
                data.Character character = apdat_.characters_[i];
                // Each type 1 character in state 1 counts appearTime_ down once per call and
                // spawns at zero. The timer restarts at appearBase_ plus a random amount when
                // appearRange_ is positive.
                if ((character.type_ == 1) && (character.state_ == 1)) {
                    character.appearTime_--;
                    if (character.appearTime_ <= 0) {
                        this.AppearTraveler(character, unlock);
                        character.appearTime_ = character.appearBase_;
                        if (character.appearRange_ > 0) {
                            character.appearTime_ += main.AppData.Random(character.appearRange_);
                        }
                        // After a spawn, each later eligible character with fewer than 5 ticks
                        // left gets 5 more, so a timer at 3 becomes 8; this spaces arrivals within
                        // the same call.
                        for (int j = i + 1; j < apdat_.characters_.Length; j++) {
                            character = apdat_.characters_[j];
                            if (((character.type_ == 1) && (character.state_ == 1)) && (character.appearTime_ < 5)) {
                                character.appearTime_ += 5;
                            }
                        }
                    }
                }
            }
        }
    }
	private void AppearTraveler(data.Character chara) {
        AppearTraveler(chara, false);
    }
	/// <summary>
	/// Needs at least one type 4 building, used as gates. The human starts at a random gate (index
	/// 1 when firstTraveler is set), facing 2, or 0 when the gate's row is above 0. The exit gate
	/// is the next one in the list, wrapping to 0.
	/// </summary>
	private void AppearTraveler(data.Character chara, bool firstTraveler) {
        Building[] typeMapChips = apdat_.map_.GetTypeMapChips(4);
        if (typeMapChips.Length != 0) {
            int gate = main.AppData.Random(typeMapChips.Length);
            if (firstTraveler) {
                gate = 1;
            }
            Building building = typeMapChips[gate];
            int[] cellCenter = apdat_.GetCellCenter(building.mapchip_.xi_, building.mapchip_.yi_);
            int rotate = 2;
            if (building.mapchip_.yi_ > 0) {
                rotate = 0;
            }
            Human human = apdat_.CreateHuman(1, chara.id_);
            human.SetPosition(cellCenter[0], cellCenter[1], rotate);
            human.ChangeState(0);
            human.exitGate_ = (gate + 1) % typeMapChips.Length;
            building = typeMapChips[human.exitGate_];
            cellCenter = apdat_.GetCellCenter(building.mapchip_.xi_, building.mapchip_.yi_);
            int[] entrance = null;
            // Picks an entrance weighted by entrance_[i][2]: a point drawn from
            // entrancePointTotal_ selects the first entry whose running sum exceeds it. With
            // weights 3 and 1, points 0 to 2 choose the first entry and 3 chooses the second.
            if (apdat_.map_.entrance_.Length > 0) {
                int total = 0;
                int point = main.AppData.Random(apdat_.map_.entrancePointTotal_);
                for (int i = 0; i < apdat_.map_.entrance_.Length; i++) {
                    total += apdat_.map_.entrance_[i][2];
                    if (point < total) {
                        entrance = apdat_.map_.entrance_[i];
                        break;
                    }
                }
            }
            // With no entrance, the traveller walks to the exit gate and is removed. With one, it
            // gets flag 8 and walks to the cell in the entrance's row and the exit gate's column.
            // It then routes beside the entrance, offset by DIRECT4[rotate] times 12 horizontally
            // and 6 vertically, and triggers its arrival event.
            if (entrance == null) {
                human.AddCommandMove(cellCenter[0], cellCenter[1]);
                human.AddCommandRemove();
            } else {
                human.flag_ |= 8;
                MapChip chip = this.apdat_.map_.mapchips_[entrance[1]][building.mapchip_.xi_];
                MapChip entranceChip = this.apdat_.map_.mapchips_[entrance[1]][entrance[0]];
                cellCenter = entranceChip.GetCenter();
                int startX = cellCenter[0];
                int startY = cellCenter[1];
                rotate = 0;
                // rotate comes from where the approach chip lies relative to the entrance: same
                // row gives 1 when the chip is left of it, else 3; a chip in an earlier row gives
                // 2, otherwise 0.
                if (chip.yi_ == entranceChip.yi_) {
                    if (chip.xi_ < entranceChip.xi_) {
                        rotate = 1;
                    } else {
                        rotate = 3;
                    }
                } else if (chip.yi_ < entranceChip.yi_) {
                    rotate = 2;
                } else {
                    rotate = 0;
                }
                this.ClearScript();
                human.AddCommandMove(chip.GetCenter());
                human.AddCommandMoveRoute(startX + ((main.AppData.DIRECT4[rotate][0] * 6) * 2), startY + (main.AppData.DIRECT4[rotate][1] * 6));
                human.AddCommandComeEvent();
            }
        }
    }
	/// <summary>
	/// Puts the territory into state 2, switches the form to state 6 and resets the offscreen
	/// buffer before storing it as territory_.
	/// </summary>
	public void OpenTerritory(int territory) {
        TerritoryData data = apdat_.territoryData_[territory];
        data.ChangeState(2);
        ChangeState(6);
        this.ResetOffscreen();
        this.territory_ = data;
    }
	/// <summary>
	/// Draws a building's stock. Nothing is drawn for zero stock, for model ids 0x67 and 0x68, or
	/// for type 6. A model with stockShow_ gets one layered sprite. Other models get item sprites
	/// stacked in rows that shrink by one per row.
	/// </summary>
	private void InsertStockObject(MapChip mc, int x, int y, int stock, int[] clip, int alpha) {
        int camX = VIEW_X - this.camX_;
        int camY = VIEW_Y - this.camY_;
        ChipModel model = mc.GetModel();
        if (stock != 0) {
            if (((model.id_ != 0x67) && (model.id_ != 0x68)) && (model.type_ != 6)) {
                int stockShow = model.stockShow_;
                if (stockShow != -1) {
                    Seb seb = apdat_.resGadget_.seb[stockShow];
                    int frame = mc.GetFrame();
                    int[] numArray = seb.GetSprite(frame, 0);
                    int depthOffset = 0x19;
                    // The depth offset is 0x19 unless the sprite's second value is -9, in which
                    // case sprite value 7 is used, raised to at least 15.
                    if (numArray[1] == -9) {
                        depthOffset = main.AppData.ClampMin(numArray[7], 15);
                    }
                    // layer = min(1 + stock*(L-1)/capacity, L-1) for L layers; with L=5, capacity
                    // 20 and stock 10 that is 1 + 40/20 = 3, so fuller storage shows a higher
                    // layer while layer 0 is never chosen.
                    int layer = main.AppData.ClampMax(1 + (stock * (seb.GetLayersNum() - 1)) / model.capacity_, seb.GetLayersNum() - 1);
                    int[] shareRect = this.apdat_.GetBRectSeb(seb, x, y, frame);
                    int bits = this.GetZListBitsFront(clip, shareRect);
                    if (bits != 0) {
                        this.InsertGameObjectLayer(bits, 8, -1, mc.GetDepth(depthOffset) + 1, stockShow, frame, x, y, 0, (layer << 0x10) | 1, alpha);
                    }
                    return;
                }
                int baseX = x;
                int baseY = y;
                int capacity = model.capacity_;
                // The base row width grows with capacity: over 10 gives 5, over 6 gives 4, over 3
                // gives 3, over 1 gives 2, else 1. A base of 5 holds 5+4+3+2+1 = 15 items before
                // rows run out.
                int columnSize = 1;
                if (capacity > 10) {
                    columnSize = 5;
                } else if (capacity > 6) {
                    columnSize = 4;
                } else if (capacity > 3) {
                    columnSize = 3;
                } else if (capacity > 1) {
                    columnSize = 2;
                }
                int stockFrame = 0;
                int sign = 1;
                // Types 3 and 5 take the sprite frame from the parity of the chip's rotation;
                // frame 1 flips sign so the pile stacks toward the other side.
                if ((model.type_ == 3) || (model.type_ == 5)) {
                    stockFrame = (mc.GetRotateDirect() + 1) % 2;
                }
                if (stockFrame == 1) {
                    sign = -1;
                }
                int rowHeight = 4;
                int depthBonus = 0;
                int step = 2;
                int sebNo = -1;
                x += 30;
                y += 15;
                // Only model ids 4, 10, 11, 0x6f and 0x70 have an item sprite; any other id
                // returns without drawing.
                switch (model.id_) {
                    case 4:
                        sebNo = 0x11;
                        x -= 12 * sign;
                        y -= 6;
                        depthBonus = 0x4b0;
                        break;

                    case 10:
                        sebNo = 0x12;
                        step = 3;
                        break;

                    case 11:
                        sebNo = 0x10;
                        step = 3;
                        break;

                    case 0x6f:
                        sebNo = 0x11;
                        break;

                    case 0x70:
                        sebNo = 0x12;
                        step = 2;
                        break;
                }
                if (sebNo == -1) {
                    return;
                }
                // Every stock slot first gets the same sprite. Type 5 then overwrites slots in
                // productItems_ order with each item's symbol sprite, building.stock_[index] times
                // per item. This leaves sebNo as the last item's sprite for the check below.
                for (int n = 0; n < stock; n++) {
                    this.insertStockObject_stock[n] = sebNo;
                }
                if (model.type_ == 5) {
                    Building building = mc.GetBuilding();
                    int count = 0;
                    for (int i = 0; i < model.productItems_.Length; i++) {
                        int index = model.productItems_[i];
                        sebNo = this.apdat_.itemData_[index].GetSymbolSeb();
                        for (int j = 0; j < building.stock_[index]; j++) {
                            this.insertStockObject_stock[count++] = sebNo;
                        }
                    }
                }
                if (sebNo != -1) {
                    int clipStart = 0;
                    int clipEnd = VIEW_W;
                    // Type 9 clips the pile horizontally: both branches end at clipEnd = drawX +
                    // 30, and a nonzero frame also sets clipStart to VIEW_W minus that. Start and
                    // end are packed as (clipStart << 16) | clipEnd.
                    if (model.type_ == 9) {
                        int drawX = camX + mc.GetDrawX();
                        if (mc.GetFrame() == 0) {
                            clipEnd = drawX + 30;
                        } else {
                            clipStart = VIEW_W - (drawX + 30);
                            clipEnd = VIEW_W - clipStart;
                        }
                    }
                    if (clipEnd > 0) {
                        int stockIndex = 0;
                        int row = 0;
                        // Each row starts at x + step*columnSize*sign and y - step*columnSize/2 -
                        // row*4, then each item moves -2*step*sign across and +step down. With
                        // step 2, width 3 and sign 1, a row sits at x+6, x+2 and x-2. Depth grows
                        // by 800 per row so upper rows draw in front.
                        while (stock > 0) {
                            int ox = x + (((step * 2) * columnSize) / 2) * sign;
                            int oy = (y - ((step * columnSize) / 2)) - (row * rowHeight);
                            for (int k = 0; (k < columnSize) && (stock > 0); k++) {
                                int[] shareRect = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[sebNo], ox, oy, stockFrame);
                                int bits = this.GetZListBitsFront(clip, shareRect);
                                if (bits != 0) {
                                    this.InsertGameObjectLayer(bits, 0x10, -1, mc.GetDepth(oy - baseY) + ((row * (rowHeight * 2)) * 100) + depthBonus, this.insertStockObject_stock[stockIndex++], stockFrame, ox, oy, 0, (clipStart << 0x10) | clipEnd, alpha);
                                }
                                stock--;
                                ox += -step * 2 * sign;
                                oy += step;
                            }
                            row++;
                            columnSize--;
                        }
                    }
                }
            }
        }
    }
	public void AppearNewVillager(data.Character chara) {
        AppearNewVillager(chara, false);
    }
	public void AppearNewVillager(data.Character chara, bool skip) {
        AppearNewVillager(chara, skip, true);
    }
	/// <summary>
	/// Searches outward from the cell at the screen centre, clamped to the map, in square rings of
	/// odd size 1 to 19. It looks for a cell that is not under construction, has no slope, has flag
	/// 4 and lacks 0x10, and where no house-less villager stands. Each ring is walked corner to
	/// corner; for size 3 the corners are (-1,-1), (1,-1), (1,1) and (-1,1), with two steps along
	/// each side.
	/// </summary>
	public void AppearNewVillager(data.Character chara, bool skip, bool var_event) {
        int[] cellLocation = GetCellLocation(this.camX_ + (VIEW_W / 2), this.camY_ + (VIEW_H / 2));
        int xi = main.AppData.Clamp(cellLocation[0], 0, this.apdat_.map_.GetWidthNum() - 1);
        int yi = main.AppData.Clamp(cellLocation[1], 0, this.apdat_.map_.GetHeightNum() - 1);
        MapChip firstFree = null;
        MapChip firstChip = null;
        MapChip target = null;
        bool found = false;
        for (int size = 1; size < 0x15 && !found; size += 2) {
            int[][] offsets = this.appearNewVillager_tmp;
            offsets[0][0] = -size / 2;
            offsets[0][1] = -size / 2;
            offsets[0][2] = 1;
            offsets[0][3] = 0;
            offsets[1][0] = size / 2;
            offsets[1][1] = -size / 2;
            offsets[1][2] = 0;
            offsets[1][3] = 1;
            offsets[2][0] = size / 2;
            offsets[2][1] = size / 2;
            offsets[2][2] = -1;
            offsets[2][3] = 0;
            offsets[3][0] = -size / 2;
            offsets[3][1] = size / 2;
            offsets[3][2] = 0;
            offsets[3][3] = -1;
            for (int j = 0; j < offsets.Length; j++) {
                int cx = xi + offsets[j][0];
                int cy = yi + offsets[j][1];
                int endX = xi + offsets[(j + 1) % offsets.Length][0];
                int endY = yi + offsets[(j + 1) % offsets.Length][1];
                // size 1 has start equal to end, so the extra condition lets the single centre
                // cell be tested once; the breaks below stop both loops after it.
                while ((cx != endX) || (cy != endY) || (size == 1)) {
                    if (this.apdat_.map_.CheckLot(cx, cy)) {
                        MapChip candidate = this.apdat_.map_.mapchips_[cy][cx];
                        if (firstChip == null) {
                            firstChip = candidate;
                        }
                        if ((!candidate.IsConstructing() && (candidate.GetSlopeIndex() == -1)) && (candidate.Check(4) && !candidate.Check(0x10))) {
                            if (firstFree == null) {
                                firstFree = candidate;
                            }
                            target = candidate;
                            bririlin.unity.util.FastVector<object> villagers = (bririlin.unity.util.FastVector<object>) this.apdat_.humans_[0];
                            for (int k = 0; k < villagers.elementCount; k++) {
                                Human human = (Human) villagers.elementData[k];
                                if ((human.house_ == null) && (human.GetMapChip() == target)) {
                                    target = null;
                                    break;
                                }
                            }
                            if (target != null) {
                                found = true;
                                break;
                            }
                        }
                    }
                    cx += offsets[j][2];
                    cy += offsets[j][3];
                    if (size == 1) {
                        break;
                    }
                }
                if (found) {
                    break;
                }
                if (size == 1) {
                    break;
                }
            }
        }
        // When no ring cell qualifies, the clamped centre chip is used. firstFree and then
        // firstChip serve only if that map entry is null.
        if (!found) {
            target = this.apdat_.map_.mapchips_[yi][xi];
        }
        if (target == null) {
            target = firstFree;
        }
        if (target == null) {
            target = firstChip;
        }
        // The newcomer is placed at the chip's draw point offset by (30, 15), facing 1, with
        // hideCount_ 7. With skip, the character goes straight to state 2 and, if var_event is
        // set, an employ sub-form is pushed and employScript_ runs with the id in save int 13. Any
        // exception from the script is discarded. Without skip, an appear command is queued
        // instead.
        Human newcomer = apdat_.CreateHuman(0, chara.id_);
        newcomer.SetPosition(target.drawX_ + 30, target.drawY_ + 15, 1);
        newcomer.ChangeState(0);
        newcomer.hideCount_ = 7;
        if (skip) {
            chara.ChangeState(2);
            if (var_event) {
                SubForm subForm = new SubForm(0x18);
                subForm.chara_ = chara;
                apdat_.Push(subForm);
                try {
                    apdat_.save_.ints[13] = chara.id_;
                    apdat_.ExecuteScript(chara.employScript_, true, null, null, 0);
                } catch (System.Exception) {
                }
            }
        } else {
            newcomer.AddCommandAppear();
        }
    }

	/// <summary>
	/// Builds worldSoldier_ for the focused lord as {type, x, depth offset, flag} entries. Each of
	/// the four types gets one icon per 70 power, rounded up, so 150 power gives 3 icons. Icons are
	/// grouped in threes, and each group gets an even share of the span 20..220.
	/// </summary>
	public void MakeLordSoldierView() {
        if (this.worldFocusId_ != -1) {
            int[] counts = new int[4];
            int[] maxCounts = new int[4];
            LordData data = this.apdat_.lordData_[this.worldFocusId_];
            for (int i = 0; i < this.worldUpdateSoldiers_.Length; i++) {
                this.worldUpdateSoldiers_[i] = data.GetSoldierPowerMax(i);
            }
            for (int j = 0; j < 4; j++) {
                int power = data.GetSoldierPowerMax(j);
                int maxPower = power;
                counts[j] = (power + 70 - 1) / 70;
                maxCounts[j] = (maxPower + 70 - 1) / 70;
            }
            java.util.Vector groups = new java.util.Vector();
            for (int k = 0; k < 4; k++) {
                while (counts[k] > 0) {
                    int count = main.AppData.ClampMax(3, counts[k]);
                    int[][] group = java.util.JTool.MakeArray<int[][]>(new int[]{count, 4});
                    for (int m = 0; m < count; m++) {
                        group[m][0] = k;
                        group[m][1] = 0;
                        group[m][2] = 0;
                        group[m][3] = 0;
                        // The fourth value is 1 only while the form is in state 8 or 10.
                        if ((this.state_ == 10) || (this.state_ == 8)) {
                            group[m][3] = 1;
                        }
                        counts[k]--;
                    }
                    groups.AddElement(group);
                }
            }
            java.util.Vector soldiers = new java.util.Vector();
            for (int n = 0; n < groups.Size(); n++) {
                int[] area = this.apdat_.GetEvenlyDivisionArea(20, 220, 0, n, groups.Size());
                int[][] members = (int[][]) groups.ElementAt(n);
                for (int r = 0; r < members.Length; r++) {
                    // Members spread around their area's centre by 3 per member: a group of three
                    // gets x offsets +3, 0 and -3 and depth offsets 3, 0 and -3.
                    members[r][1] = (area[0] + ((area[1] - area[0]) / 2)) + (((members.Length - 1) * 3) / 2);
                    members[r][1] -= r * 3;
                    members[r][2] = (((members.Length - 1) * 3) / 2) - (r * 3);
                    soldiers.AddElement(members[r]);
                }
            }
            this.worldSoldier_ = new int[soldiers.Size()][];
            for (int i = 0; i < this.worldSoldier_.Length; i++) {
                this.worldSoldier_[i] = (int[]) soldiers.ElementAt(i);
            }
            // A bubble sort by depth offset, ascending, so later entries have larger offsets;
            // equal offsets keep their group order.
            for (int i = 0; i < (this.worldSoldier_.Length - 1); i++) {
                for (int j = this.worldSoldier_.Length - 1; j > i; j--) {
                    if (this.worldSoldier_[j - 1][2] > this.worldSoldier_[j][2]) {
                        int[] swap = this.worldSoldier_[j];
                        this.worldSoldier_[j] = this.worldSoldier_[j - 1];
                        this.worldSoldier_[j - 1] = swap;
                    }
                }
            }
        }
    }

	public bool CheckWorldMode() {
        return CheckWorldMode(this.state_);
    }
	/// <summary>
	/// World mode covers states 7, 8, 9 and STATE_WORLD_ANIMAL; every other state is treated as the
	/// town view.
	/// </summary>
	private bool CheckWorldMode(int state) {
        return ((((state == 7) || (state == 8)) || (state == 9)) || (state == STATE_WORLD_ANIMAL));
    }
	/// <summary>
	/// Like StartCatch but with no catch target: stores the territory, enters state 11 and turns on
	/// sceneMode_ after recording the cursor start point.
	/// </summary>
	public void StartCapture(TerritoryData territory) {
        this.focus_ = null;
        this.trackingFocus_ = false;
        this.catchFrame_ = 0;
        this.catchStartCursorX_ = this.apdat_.save_.ints[9];
        this.catchStartCursorY_ = this.apdat_.save_.ints[10];
        this.captureTerritory_ = territory;
        ChangeState(11);
        this.sceneMode_ = true;
    }
	/// <summary>
	/// For model 0x1F, the frame switches only when exactly one orientation connects at the cursor
	/// and it differs from buildFrame_. For model 10, the frame follows the slope under the cursor
	/// when the model has one for it. Either change refreshes permissions, passing the chip being
	/// replaced while in state 4.
	/// </summary>
	public void AutoRotateBuilde() {
        if (this.buildNo_ == 0x1F) {
            int[] rotateBuildBridge = GetRotateBuildBridge();
            if ((rotateBuildBridge.Length == 1) && (this.buildFrame_ != rotateBuildBridge[0])) {
                this.buildFrame_ = rotateBuildBridge[0];
                if ((this.state_ == 4) && (this.buildNo_ != -1)) {
                    this.UpdateBuildPermissions(this.apdat_.map_.mapchips_[this.replaceFromY_][this.replaceFromX_]);
                } else {
                    this.UpdateBuildPermissions();
                }
            }
        } else if (this.buildNo_ == 10) {
            int[] curCellLocation = GetCurCellLocation();
            int xi = curCellLocation[0];
            int yi = curCellLocation[1];
            if (this.apdat_.map_.CheckDataRange(xi, yi)) {
                int slopeIndex = this.apdat_.map_.mapchips_[yi][xi].GetSlopeIndex();
                int slopeFrame = this.apdat_.chipModels_[this.buildNo_].GetSlopeFrame(slopeIndex);
                if (slopeFrame != -1) {
                    this.buildFrame_ = slopeFrame;
                    if ((this.state_ == 4) && (this.buildNo_ != -1)) {
                        this.UpdateBuildPermissions(this.apdat_.map_.mapchips_[this.replaceFromY_][this.replaceFromX_]);
                    } else {
                        this.UpdateBuildPermissions();
                    }
                }
            }
        }
    }
	/// <summary>
	/// Tests frames 0 and 1 with the same neighbour rule GetBuildPossible uses, but at the cursor
	/// cell. It returns getRotateBuildBridge_tmp0 when the model is not 0x1F or nothing connects,
	/// tmp2 when both frames connect, and tmp1 holding the single connecting frame otherwise. These
	/// are shared fields, so callers should copy what they need before the next call.
	/// </summary>
	public int[] GetRotateBuildBridge() {
        if (this.buildNo_ != 0x1F) {
            return this.getRotateBuildBridge_tmp0;
        }
        int[] curCellLocation = GetCurCellLocation();
        int xi = curCellLocation[0];
        int yi = curCellLocation[1];
        ChipModel model = this.apdat_.chipModels_[this.buildNo_];
        int[] frames = this.getRotateBuildBridge_tmp2;
        int count = 0;
        for (int i = 0; i < 2; i++) {
            int rotateDirect = model.GetRotateDirect(i);
            bool connected = false;
            for (int j = 0; j < 2; j++) {
                int nx = xi + main.AppData.DIRECT1[(rotateDirect + (j * 2)) % 4][0];
                int ny = yi + main.AppData.DIRECT1[(rotateDirect + (j * 2)) % 4][1];
                if (this.apdat_.map_.CheckDataRange(nx, ny)) {
                    MapChip chip = this.apdat_.map_.mapchips_[ny][nx];
                    if (chip.GetModelId() == 0x1F) {
                        if (chip.GetRotateDirect() != rotateDirect) {
                            continue;
                        }
                    } else if (chip.CheckSpace()) {
                        if (this.apdat_.chipModels_[chip.groundModel_].Check(0x10)) {
                            continue;
                        }
                    } else if (chip.Check(0x10)) {
                        continue;
                    }
                    connected = true;
                    break;
                }
            }
            if (connected) {
                frames[count] = i;
                count++;
            }
        }
        if (count == 0) {
            return this.getRotateBuildBridge_tmp0;
        }
        if (count == 2) {
            return this.getRotateBuildBridge_tmp2;
        }
        // With exactly one hit, it sits in tmp2[0] and is copied into tmp1, so AutoRotateBuilde
        // can tell a single answer by length 1.
        this.getRotateBuildBridge_tmp1[0] = this.getRotateBuildBridge_tmp2[0];
        return this.getRotateBuildBridge_tmp1;
    }
}
}
