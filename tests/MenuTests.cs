using System;
using UnityEngine;
using Xunit;
using data;
using form;
using game;
using main;

// Jobs 9-16: the village's menus (shops, villagers, merchant, research, territories, army), each from a new game.
public class MenuTests
{
	private const int SELECT = 0x100000;
	private const int UP = 0x20000;
	private const int DOWN = 0x80000;
	private const int SOFT_L = 0x200000;
	private const int SOFT_R = 0x400000;

	// main menu rows (SubForm(2) of a new game) and villager menu rows (SubForm(5))
	private const int MENU_PERSON = 1;
	private const int MENU_LAB = 2;
	private const int MENU_SHOP = 3;
	private const int MENU_ARMY = 4;
	private const int PERSON_EQUIP = 1;
	private const int PERSON_TRAINING = 2;
	private const int PERSON_EMPLOY = 3;

	private static object Top()
	{
		return form.FormManager.GetInstance().GetTopForm();
	}

	private static SubForm TopSub(int type)
	{
		SubForm sub = Assert.IsType<SubForm>(Top());
		Assert.Equal(type, sub.type_);
		return sub;
	}

	// holds a key for one frame, then lets two frames pass
	private static void Press(int key)
	{
		Host.Step(1, key);
		Host.Step(2);
	}

	private static void Press(int key, int times)
	{
		for (int i = 0; i < times; i++) {
			Press(key);
		}
	}

	// main menu row, then (if given) a row of the submenu it opens
	private static void Menu(int row, int subRow = -1)
	{
		Press(SOFT_R);
		TopSub(SubForm.TYPE_MAIN_MENU);
		Press(DOWN, row);
		Press(SELECT);
		if (subRow >= 0) {
			Press(DOWN, subRow);
			Press(SELECT);
		}
	}

	// the map cursor onto a chip, then SELECT: the map opens what is there
	private static void Inspect(AppData apdat, MapChip chip)
	{
		int[] c = chip.GetCenter();
		apdat.frmGame_.SetCursor(c[0], c[1]);
		Press(SELECT);
	}

	// job 9: a shop's building info → what it sells (SubForm(19)); its name (the text panel)
	[Fact]
	public void ShopSaleItemIsChosenAndBuildingRenamed()
	{
		AppData apdat = GameDriver.NewGame();
		Building shop = (Building)apdat.map_.modelTable_[102].ElementAt(0);
		Assert.Equal(3, shop.saleItem_);
		Inspect(apdat, shop.mapchip_);
		TopSub(SubForm.TYPE_BUILD_INFO);
		Press(SELECT);
		Assert.Equal(new int[] { -1, 3 }, TopSub(SubForm.TYPE_SALELIST).list1_);
		Press(UP);
		Press(SELECT);
		Assert.Equal(-1, shop.saleItem_);
		Press(SELECT);
		Press(SELECT);
		Assert.Equal(3, shop.saleItem_);

		Func<string> input = kfw.panel.MainPanel.NextInput;
		kfw.panel.MainPanel.NextInput = () => "団子屋";
		try {
			Press(SOFT_L);
		} finally {
			kfw.panel.MainPanel.NextInput = input;
		}
		Assert.Equal("団子屋", shop.GetName());
	}

	// job 10: villager menu → 人材登用 (SubForm(28)) → pay and the villager comes
	[Fact]
	public void HiringPaysTheCostAndTheVillagerAppears()
	{
		AppData apdat = GameDriver.NewGame();
		long money = apdat.save_.lngs[0];
		Menu(MENU_PERSON, PERSON_EMPLOY);
		SubForm employ = TopSub(SubForm.TYPE_EMPLOY);
		Character ronin = employ.chara_;
		Assert.Null(apdat.SearchHuman(ronin.id_));
		Press(SELECT);
		Press(SELECT);
		Assert.Equal(money - ronin.GetCost(), apdat.save_.lngs[0]);
		Assert.NotNull(apdat.SearchHuman(ronin.id_));
	}

	// job 11: villager menu → 修業する → a villager (SubForm(21)) → pay, and the level-up (SubForm(34)) raises them
	[Fact]
	public void TrainingPaysAndLevelsUp()
	{
		AppData apdat = GameDriver.NewGame();
		long money = apdat.save_.lngs[0];
		Menu(MENU_PERSON, PERSON_TRAINING);
		Press(SELECT);
		Character chara = TopSub(SubForm.TYPE_CHARAINFO).chara_;
		int level = chara.level_;
		int hp = chara.status_[0];
		int cost = chara.GetLevelUpCost();
		Press(SELECT);
		Assert.Equal(money - cost, apdat.save_.lngs[0]);
		SubForm up = TopSub(SubForm.TYPE_LEVELUP);
		for (int i = 0; i < 60 && up.value1_ != 2; i++) {
			Host.Step(3);
		}
		Press(SELECT);
		TopSub(SubForm.TYPE_CHARAINFO);
		Assert.Equal(level + 1, chara.level_);
		Assert.True(chara.status_[0] > hp);
	}

	// job 12: villager menu → 装備 → the weapon slot (SubForm(38)) → buy the sword and wear it
	[Fact]
	public void BuyAndEquipPaysAndEquips()
	{
		AppData apdat = GameDriver.NewGame();
		long money = apdat.save_.lngs[0];
		Menu(MENU_PERSON, PERSON_EQUIP);
		Press(SELECT);
		SubForm equip = TopSub(SubForm.TYPE_EQUIP);
		ItemData sword = apdat.itemData_[equip.qlist1_[0][0]];
		Assert.Equal(0, sword.stock_);
		sword.purchaseRaise_ = 100; // the price rises after each purchase: the one asked is paid
		int price = sword.price_;
		Press(SELECT);
		Press(SELECT);
		TopSub(SubForm.TYPE_CHARALIST);
		Assert.Equal(sword.id_, equip.chara_.equip_[0]);
		Assert.Equal(0, sword.stock_);
		Assert.True(sword.price_ > price);
		Assert.Equal(money - price, apdat.save_.lngs[0]);
	}

	// job 13: main menu → 商人 (SubForm(29)) → buy the first item, a basic good sold without a limit
	[Fact]
	public void MerchantSellsForItsPrice()
	{
		AppData apdat = GameDriver.NewGame();
		long money = apdat.save_.lngs[0];
		Menu(MENU_SHOP);
		SubForm shop = TopSub(SubForm.TYPE_SHOP);
		ItemData item = apdat.itemData_[((java.lang.JInteger)shop.qary1_[0].ElementAt(0)).IntValue()];
		int left = item.saleNum_;
		Press(SELECT);
		// the merchant thanks (event 116)
		Assert.Equal("お買い上げありがとうございます。", TopSub(SubForm.TYPE_TALK).textAry_[0]);
		Assert.Equal(1, item.stock_);
		Assert.Equal(left, item.saleNum_);
		Assert.Equal(0, AppData.Search(apdat.IntegerVectorToIntAry(shop.qary1_[0]), item.id_));
		Assert.Equal(money - item.price_, apdat.save_.lngs[0]);
	}

	// rule: not enough money, nothing is sold
	[Fact]
	public void MerchantRefusesWithoutMoney()
	{
		AppData apdat = GameDriver.NewGame();
		apdat.save_.lngs[0] = 10;
		Menu(MENU_SHOP);
		SubForm shop = TopSub(SubForm.TYPE_SHOP);
		ItemData item = apdat.itemData_[((java.lang.JInteger)shop.qary1_[0].ElementAt(0)).IntValue()];
		Press(SELECT);
		Assert.Equal("お金が足りません", TopSub(SubForm.TYPE_DIALOG).text_);
		Assert.Equal(0, item.stock_);
		Assert.Equal(10, apdat.save_.lngs[0]);
	}

	// rule: the last one of a limited item leaves the merchant's lists; the basic goods stay in every tab
	[Fact]
	public void MerchantSoldOutItemLeavesTheList()
	{
		AppData apdat = GameDriver.NewGame();
		Menu(MENU_SHOP);
		SubForm shop = TopSub(SubForm.TYPE_SHOP);
		int row = 0;
		while (apdat.itemData_[((java.lang.JInteger)shop.qary1_[0].ElementAt(row)).IntValue()].infinitySale_) {
			row++;
		}
		int id = ((java.lang.JInteger)shop.qary1_[0].ElementAt(row)).IntValue();
		ItemData item = apdat.itemData_[id];
		Press(DOWN, row);
		for (int left = item.saleNum_; left > 0; left--) {
			Press(SELECT);
			// read the merchant's thanks
			for (int i = 0; i < 10 && Top() != shop; i++) {
				Press(SELECT);
			}
		}
		Assert.Equal(0, item.saleNum_);
		foreach (java.util.Vector list in shop.qary1_) {
			Assert.Equal(-1, AppData.Search(apdat.IntegerVectorToIntAry(list), id));
			Assert.NotEqual(0, list.Size());
		}
	}

	// job 14: main menu → 研究 (SubForm(32)) → pay and the research starts
	[Fact]
	public void ResearchStartsForItsCost()
	{
		AppData apdat = GameDriver.NewGame();
		long money = apdat.save_.lngs[0];
		Menu(MENU_LAB);
		ItemData item = apdat.itemData_[TopSub(SubForm.TYPE_LABORATORY).list1_[0]];
		Press(SELECT);
		Press(SELECT);
		Assert.Equal(item.id_, apdat.save_.ints[25]);
		Assert.Equal(2, item.state_);
		Assert.Equal(money - item.labCost_, apdat.save_.lngs[0]);
	}

	// rule: research time adds up in ProgressTime; it ends (item ready) only when no popup is showing
	[Fact]
	public void ResearchProgressEndsWhenNoPopupShows()
	{
		AppData apdat = GameDriver.NewGame();
		Menu(MENU_LAB);
		ItemData item = apdat.itemData_[TopSub(SubForm.TYPE_LABORATORY).list1_[0]];
		Press(SELECT);
		Press(SELECT);
		int time = apdat.save_.ints[26];
		apdat.frmGame_.ProgressTime(100, 0);
		Assert.Equal(time + 100, apdat.save_.ints[26]);
		Assert.NotEqual(0, apdat.popupMessages_.elementCount);
		apdat.frmGame_.ProgressTime(item.labTimeMax_, 0);
		Assert.Equal(item.labTimeMax_ - 1, apdat.save_.ints[26]);
		Assert.Equal(2, item.state_);
		apdat.popupMessages_.RemoveAllElements();
		apdat.frmGame_.ProgressTime(1, 0);
		Assert.Equal(3, item.state_);
		Assert.Equal(-1, apdat.save_.ints[25]);
	}

	// job 15: a found territory on the map (SubForm(20)) → trade a land deed → it opens
	[Fact]
	public void LandDeedOpensTerritory()
	{
		AppData apdat = GameDriver.NewGame();
		TerritoryData land = apdat.territoryData_[2];
		Assert.Equal(1, land.state_);
		int deeds = apdat.save_.ints[33];
		Assert.True(deeds > 0);
		Inspect(apdat, apdat.map_.mapchips_[2][4]);
		Assert.Same(land, TopSub(SubForm.TYPE_TERRITORY).territoryData_);
		Press(SELECT);
		Press(SELECT);
		Assert.Equal(deeds - 1, apdat.save_.ints[33]);
		Assert.Equal(2, land.state_);
		Assert.Equal(GameForm.STATE_TERRITORY, apdat.frmGame_.state_);
		Host.Step(25);
		Assert.Equal(GameForm.STATE_MAIN, apdat.frmGame_.state_);
	}

	// rule: without a land deed the territory stays closed
	[Fact]
	public void TerritoryNeedsALandDeed()
	{
		AppData apdat = GameDriver.NewGame();
		apdat.save_.ints[33] = 0;
		Inspect(apdat, apdat.map_.mapchips_[2][4]);
		Press(SELECT);
		TopSub(SubForm.TYPE_TERRITORY);
		Assert.Equal(1, apdat.territoryData_[2].state_);
	}

	// job 16: main menu → 兵力 (SubForm(33)) → pay and the unit's strength grows by 20
	[Fact]
	public void ArmyStrengthRaisedForItsCost()
	{
		AppData apdat = GameDriver.NewGame();
		LordData lord = apdat.lordData_[0];
		long money = apdat.save_.lngs[0];
		int cost = lord.GetSoldierUpCost(0);
		int power = lord.GetSoldierPowerMax(0);
		Menu(MENU_ARMY);
		SubForm army = TopSub(SubForm.TYPE_SOLDIER_POWERUP);
		Press(SELECT);
		Assert.Equal(money - cost, apdat.save_.lngs[0]);
		for (int i = 0; i < 60 && !(army.mode_ == 2 && army.value1_ == 0); i++) {
			Host.Step(3);
		}
		Press(SELECT);
		Assert.Equal(power + 20, lord.GetSoldierPowerMax(0));
		Assert.Equal(1, lord.soldierUpCount_[0]);
		Assert.True(lord.GetSoldierUpCost(0) > cost);
	}

	// rule: a unit not yet usable cannot be raised, and nothing is paid
	[Fact]
	public void UnusableUnitIsNotRaised()
	{
		AppData apdat = GameDriver.NewGame();
		long money = apdat.save_.lngs[0];
		Menu(MENU_ARMY);
		SubForm army = TopSub(SubForm.TYPE_SOLDIER_POWERUP);
		Press(DOWN);
		Assert.NotEqual(1, apdat.save_.ints[28 + army.list1_[1]]);
		Press(SELECT);
		Assert.Equal(0, army.mode_);
		Assert.Equal(money, apdat.save_.lngs[0]);
		// the gun row: its unit has no soldier character yet, and the panel still draws
		Press(DOWN);
		Assert.Equal(-1, apdat.lordData_[0].soldiersChara_[army.list1_[2]]);
		army.Draw(bririlin.unity.ui.Canvas.GetInstance().GetGraphics());
	}
}
