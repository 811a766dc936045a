using bririlin.unity.ui;
using form;
using game;
using main;
using UnityEngine;
using Xunit;

// The village (jobs 5-8): time passes and travellers buy, inspecting the map, building, roads,
// demolishing and relocating; and the rules they rest on.
public class VillageTests
{
	const int SELECT = 0x100000, RIGHT = 0x40000, DOWN = 0x80000, MENU = 0x400000; // MENU: the right soft key (ﾒﾆｭｰ / 戻る)

	static bririlin.unity.form.FormBase Top()
	{
		return FormManager.GetInstance().GetTopForm();
	}

	static int TopType()
	{
		return Top() is SubForm ? ((SubForm)Top()).type_ : -1;
	}

	static void Key(int key)
	{
		Host.Step(1, key);
		Host.Step(3);
	}

	// SELECT until the talks are gone
	static void CloseTalks()
	{
		for (int i = 0; i < 10 && TopType() == 0; i++) {
			Key(SELECT);
		}
	}

	// puts the map cursor on a cell (as the arrow keys would, a step at a time)
	static void Cursor(AppData a, int xi, int yi)
	{
		int[] c = a.GetCellCenter(xi, yi);
		a.frmGame_.SetCursor(c[0], c[1]);
	}

	// taps the screen where a map point is drawn (the camera follows the cursor as SetCursor places it)
	static void Tap(AppData a, int x, int y)
	{
		GameForm g = a.frmGame_;
		int camX = AppData.Clamp(a.save_.ints[9] - g.GetGameWidth() / 2, a.map_.viewX_, a.map_.viewX_ + a.map_.viewW_ - g.GetGameWidth());
		int camY = AppData.Clamp(a.save_.ints[10] - g.GetGameHeight() / 2, a.map_.viewY_, a.map_.viewY_ + a.map_.viewH_ - g.GetGameHeight());
		Host.Touch(GameForm.VIEW_X + x - camX, GameForm.VIEW_Y + y - camY);
		Host.Step(3);
	}

	static void TapHuman(AppData a, Human h)
	{
		Tap(a, h.drawX_, h.drawY_ - h.GetHeight() - h.h_ - 12);
	}

	// no villager stands where a tap on the traveller would land
	static bool Alone(AppData a, Human h)
	{
		for (int i = 0; i < a.humans_[0].elementCount; i++) {
			Human o = (Human)a.humans_[0].elementData[i];
			if (System.Math.Abs(o.drawX_ - h.drawX_) < 20 && System.Math.Abs(o.drawY_ - h.drawY_) < 30) {
				return false;
			}
		}
		return true;
	}

	// a frame of the village, fast (no drawing); a talk or scene that comes up is closed with SELECT
	static void Run(AppData a)
	{
		if (Top() == a.frmGame_) {
			a.frmGame_.Update();
		} else {
			Key(SELECT);
		}
	}

	// menu → 建築 → the build list, moved with the keys given → SELECT
	static void BuildList(params int[] keys)
	{
		Key(MENU);
		Key(SELECT);
		Assert.Equal(17, TopType());
		foreach (int k in keys) {
			Key(k);
		}
		Key(SELECT);
		CloseTalks();
	}

	// the calendar (save_.ints[6] month, [7] week, [8] seconds) in seconds
	static long Time(AppData a)
	{
		return (a.save_.ints[6] * 4L + a.save_.ints[7]) * 86400 + a.save_.ints[8];
	}

	static string Drawn()
	{
		return string.Join("\n", Graphics.drawnStrings_);
	}

	// job 5: the days go by, villagers go to work, travellers come in from the highway and buy at the tea house
	[Fact]
	public void TimePassesAndTravellersBuy()
	{
		AppData a = GameDriver.NewGame();
		Building shop = (Building)a.map_.modelTable_[102].ElementAt(0);
		shop.saleItem_ = shop.model_.saleItems_[0];
		shop.AddStock(shop.saleItem_, 5);
		foreach (data.Character c in a.characters_) {
			if (c.type_ == 1) {
				c.appearTime_ = 1; // the first traveller now, not after the usual wait
			}
		}
		long money = a.save_.lngs[0];
		long time = Time(a);
		bool worked = false;
		for (int i = 0; i < 1500 && a.save_.lngs[0] == money; i++) {
			Run(a);
			foreach (object o in a.humans_[0].elementData) {
				worked |= o != null && ((Human)o).workshop_ != null;
			}
		}
		Assert.True(worked);
		Assert.True(a.save_.lngs[0] > money);
		Assert.True(shop.thisMonthProfit_ > 0);
		Assert.True(Time(a) > time);
		// what is taken from a stock leaves it, also when the same item is carried already
		Human h = (Human)a.humans_[0].elementData[0];
		int stock = shop.stock_[shop.saleItem_];
		h.Pick(shop.saleItem_, 1, shop);
		h.Pick(shop.saleItem_, 1, shop);
		Assert.Equal(stock - 2, shop.stock_[shop.saleItem_]);
	}

	// job 6: SELECT on a facility and on a field not yet ours; a tap on a villager and on a traveller
	[Fact]
	public void InspectAFacilityAFieldAVillagerAndATraveller()
	{
		AppData a = GameDriver.NewGame();
		Cursor(a, 3, 5);
		Key(SELECT);
		Assert.Equal(18, TopType());
		Assert.Equal(102, ((SubForm)Top()).mapchip_.GetModelId());
		Key(MENU);
		Cursor(a, 4, 1);
		Key(SELECT);
		Assert.Equal(20, TopType());
		Key(MENU);
		Human villager = (Human)a.humans_[0].elementData[0];
		TapHuman(a, villager);
		Assert.Equal(21, TopType());
		Assert.Equal(Human.TYPE_VILLAGER, ((SubForm)Top()).human_.type_);
		Key(MENU);
		Human traveller = null;
		for (int i = 0; i < 1500 && traveller == null; i++) {
			Run(a);
			Human t = a.humans_[1].elementCount > 0 ? (Human)a.humans_[1].elementData[0] : null;
			if (t != null && t.visit_ != null && t.state_ == Human.STATE_NORMAL) { // in the village, on its way to a facility
				a.frmGame_.SetCursor(t.drawX_, t.drawY_); // scroll to it: only what is on screen is drawn
				Host.Step(1);
				traveller = t.draw_ && t.Visible() && Alone(a, t) ? t : null;
			}
		}
		TapHuman(a, traveller);
		Assert.Equal(48, TopType());
	}

	// job 7: menu → 建築 → 家, the cursor on an empty cell of the village, SELECT
	[Fact]
	public void BuildAHouseChargesItsPrice()
	{
		AppData a = GameDriver.NewGame();
		long money = a.save_.lngs[0];
		BuildList(RIGHT, RIGHT, RIGHT, RIGHT);
		Assert.Equal(GameForm.STATE_BUILD, a.frmGame_.state_);
		Cursor(a, 7, 6);
		Key(SELECT);
		Assert.Equal(100, a.map_.mapchips_[6][7].GetModelId());
		Assert.Equal(money - a.chipModels_[100].price_, a.save_.lngs[0]);
	}

	// job 8: 道 from one cell to another; 撤去 of a house; 配置替え of the tea house
	[Fact]
	public void LayARoadThenDemolishAndRelocate()
	{
		AppData a = GameDriver.NewGame();
		long money = a.save_.lngs[0];
		BuildList();
		Assert.Equal(GameForm.STATE_BUILD_ROAD, a.frmGame_.state_);
		Cursor(a, 6, 6);
		Key(SELECT);
		Cursor(a, 8, 6);
		Key(SELECT);
		Assert.Equal(2, a.map_.mapchips_[6][7].GetModelId());
		Assert.Equal(2, a.map_.mapchips_[6][8].GetModelId());
		Assert.Equal(money -= 3 * a.chipModels_[2].price_, a.save_.lngs[0]);
		Key(MENU);
		BuildList(RIGHT);
		Assert.Equal(GameForm.STATE_DESTRUCT, a.frmGame_.state_);
		Cursor(a, 1, 5);
		Key(SELECT);
		Assert.NotEqual(100, a.map_.mapchips_[5][1].GetModelId());
		Assert.Equal(money -= a.chipModels_[100].removal_, a.save_.lngs[0]);
		Key(MENU);
		BuildList(RIGHT, DOWN);
		Assert.Equal(GameForm.STATE_REPLACE, a.frmGame_.state_);
		Cursor(a, 3, 5);
		Key(SELECT);
		Cursor(a, 7, 7);
		Key(SELECT);
		Assert.Equal(102, a.map_.mapchips_[7][7].GetModelId());
		Assert.NotEqual(102, a.map_.mapchips_[5][3].GetModelId());
		Assert.Equal(money -= 20, a.save_.lngs[0]);
		a.chipModels_[2].removal_ = 5; // a road that costs to remove
		Key(MENU);
		BuildList(RIGHT);
		Cursor(a, 6, 6);
		Key(SELECT);
		Cursor(a, 8, 6);
		Key(SELECT);
		Assert.NotEqual(2, a.map_.mapchips_[6][7].GetModelId());
		Assert.Equal(money - 3 * 5, a.save_.lngs[0]);
	}

	// SELECT where GetBuildPossible refuses: an explaining dialog, no money taken, still building
	[Fact]
	public void BuildingWhereRefusedOnlyExplains()
	{
		AppData a = GameDriver.NewGame();
		long money = a.save_.lngs[0];
		BuildList(RIGHT, RIGHT, RIGHT, RIGHT);
		Assert.Equal(1, a.frmGame_.GetBuildPossible(100, 4, 1)); // the north field is not ours yet
		Cursor(a, 3, 5);
		Key(SELECT);
		Assert.Contains("施設と重なっています", Drawn());
		Key(SELECT);
		Assert.Equal(money, a.save_.lngs[0]);
		Assert.Equal(102, a.map_.mapchips_[5][3].GetModelId());
		Assert.Equal(GameForm.STATE_BUILD, a.frmGame_.state_);
	}

	// the build list refuses what the money does not cover
	[Fact]
	public void TooLittleMoneyBuildsNothing()
	{
		AppData a = GameDriver.NewGame();
		a.save_.lngs[0] = 100;
		BuildList(RIGHT, RIGHT, RIGHT, RIGHT);
		Assert.Contains("資金が足りません", Drawn());
		Assert.Equal(GameForm.STATE_MAIN, a.frmGame_.state_);
		Assert.Equal(100, a.save_.lngs[0]);
	}

	// the last week of February: March begins, the month's upkeep is paid, the textures turn to spring
	[Fact]
	public void MonthEndPaysUpkeepAndChangesTheSeason()
	{
		AppData a = GameDriver.NewGame();
		a.save_.ints[6] = 1;
		a.save_.ints[7] = 3;
		a.save_.ints[8] = 86400 - 240;
		long money = a.save_.lngs[0];
		int upkeep = a.GetUpkeep();
		Assert.True(upkeep > 0);
		a.frmGame_.ProgressTime(240, 0);
		Assert.Equal(2, a.save_.ints[6]);
		Assert.Equal(0, a.save_.ints[7]);
		Assert.Equal(money - upkeep, a.save_.lngs[0]);
		Assert.Equal(a.GetSeason(2), a.loadedChipResourceSeason_);
		Assert.True(a.frmGame_.autoSave_);
		Host.Step(1);
		Assert.Contains("維持費が", Drawn());
	}

	// a traveller entering the village anywhere along the highway finds a way to the tea house
	[Fact]
	public void RouteFromEveryEntranceReachesTheShop()
	{
		AppData a = GameDriver.NewGame();
		Assert.True(a.map_.entrance_.Length > 1);
		foreach (int[] e in a.map_.entrance_) {
			int[] goal = new int[2];
			a.map_.GetRouteMap(e[0], e[1], 3, 5, -1, false, goal);
			Assert.NotEqual(-1, goal[0]);
		}
		int[] none = new int[2];
		a.map_.GetRouteMap(1, 8, 4, 1, -1, false, none); // the north field has no road
		Assert.Equal(-1, none[0]);
	}

	// visitors who line up at a facility are counted whichever of its cells they queue for
	[Fact]
	public void QueueCountsTheVisitorsOfAFacility()
	{
		AppData a = GameDriver.NewGame();
		Building shop = (Building)a.map_.modelTable_[102].ElementAt(0);
		int[] gate = a.GetCellCenter(5, 8);
		for (int i = 0; i < 2; i++) {
			Human h = a.CreateHuman(Human.TYPE_TRAVELER, a.characters_[0].id_);
			h.SetPosition(gate[0], gate[1], 0);
			h.SetQueue(Human.QUEUETYPE_VISIT, shop.mapchip_.xi_, shop.mapchip_.yi_, 0);
		}
		Assert.Equal(2, a.GetQueueNum(shop.mapchip_.xi_, shop.mapchip_.yi_, Human.TYPE_TRAVELER));
		Assert.Equal(0, a.GetQueueNum(1, 5, Human.TYPE_TRAVELER));
	}
}
