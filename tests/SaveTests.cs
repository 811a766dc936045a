using System.Collections.Generic;
using Xunit;
using main;

// Jobs 2, 3, 4, 22: new game, save (menu and weekly autosave), continue after a restart, delete.
public class SaveTests
{
	const string SELECT = "key 0x100000";

	// title → SubForm(16) 最初から → はい → SubForm(35): the village name typed, then ｹﾞｰﾑをｽﾀｰﾄする
	static readonly string[] NEW_GAME = {
		"wait 3", SELECT, "wait 2", "key 0x80000", SELECT, "wait 2", "key 0x10000", SELECT, "wait 3",
		SELECT, "テスト村", "key 0x20000", SELECT, "wait 10",
	};

	// title → SubForm(16) 続きから
	static readonly string[] CONTINUE = { "wait 3", SELECT, "wait 2", SELECT, "wait 1", "screen" };

	static AppData NewGame()
	{
		GameDriver.DeleteSaves();
		GameDriver.Play(NEW_GAME);
		AppData apdat = AppData.GetInstance();
		// the opening talk
		for (int i = 0; i < 6 && form.FormManager.GetInstance().GetTopForm() is form.SubForm; i++) {
			UnityEngine.Host.Step(20, 0x100000);
		}
		Assert.Same(apdat.frmGame_, form.FormManager.GetInstance().GetTopForm());
		return apdat;
	}

	// money, date, buildings and villagers
	static string Village(AppData apdat)
	{
		List<string> list = new List<string>();
		list.Add(apdat.save_.strs[0] + " " + apdat.save_.lngs[0] + " " + apdat.save_.ints[5] + "/" + apdat.save_.ints[6] + "/" + apdat.save_.ints[7] + " " + apdat.save_.ints[8]);
		for (int i = 0; i < apdat.map_.buildings_.Size(); i++) {
			game.Building b = (game.Building)apdat.map_.buildings_.ElementAt(i);
			list.Add("b" + b.model_.id_ + "@" + b.mapchip_.xi_ + "," + b.mapchip_.yi_);
		}
		for (int i = 0; i < apdat.humans_[game.Human.TYPE_VILLAGER].elementCount; i++) {
			game.Human h = (game.Human)apdat.humans_[game.Human.TYPE_VILLAGER].elementData[i];
			list.Add("h" + h.characterIndex_ + " " + apdat.characters_[h.characterIndex_].name_);
		}
		return string.Join("\n", list);
	}

	[Fact]
	public void NewGameBuildSaveRestartContinueGivesTheSameVillage()
	{
		AppData apdat = NewGame();
		Assert.Equal("テスト村", apdat.save_.strs[0]);
		Assert.NotEqual(0, apdat.humans_[game.Human.TYPE_VILLAGER].elementCount);
		// build a tea house on a free lot
		game.MapChip free = null;
		foreach (game.MapChip[] row in apdat.map_.mapchips_) {
			foreach (game.MapChip mc in row) {
				if (free == null && mc != null && mc.GetModelId() == 0 && mc.GetBuilding() == null && apdat.map_.CheckLot(mc)) {
					free = mc;
				}
			}
		}
		apdat.SubMoney(apdat.chipModels_[102].price_, 2);
		apdat.map_.Build(102, free.xi_, free.yi_, true);
		// menu → ｾｰﾌﾞ: SubForm(10)
		UnityEngine.Host.Step(3, 0x400000);
		UnityEngine.Host.Step(3, 0x200000);
		Assert.Equal(10, ((form.SubForm)form.FormManager.GetInstance().GetTopForm()).type_);
		string saved = Village(apdat);
		Assert.Contains("b102@" + free.xi_ + "," + free.yi_, saved);

		apdat.save_ = new SaveData();
		string screen = GameDriver.Play(CONTINUE);
		Assert.Contains("form: GameForm", screen);
		Assert.Equal(saved, Village(apdat));
	}

	[Fact]
	public void WeeklyAutosaveWritesTheSaveAndDeleteRemovesIt()
	{
		AppData apdat = NewGame();
		Assert.False(apdat.LoadGame());
		// the last second of the week
		apdat.save_.ints[8] = 86400 - 1;
		apdat.frmGame_.ProgressTime(60, 0);
		UnityEngine.Host.Step(1);
		Assert.Equal(1, apdat.save_.ints[7]);
		Assert.NotNull(bririlin.unity.io.RecordStore.ReadRecord("save"));
		// title → SubForm(16) 削除する → はい
		string screen = GameDriver.Play("wait 3", SELECT, "wait 2", "key 0x80000", "key 0x80000", SELECT, "wait 2", "key 0x10000", SELECT, "wait 3", "screen");
		Assert.Contains("セーブデータを削除しました", screen);
		Assert.Null(bririlin.unity.io.RecordStore.ReadRecord("save"));
		screen = GameDriver.Play("wait 3", SELECT, "wait 2", SELECT, "wait 3", "screen");
		Assert.Contains("セーブデータがありません", screen);
	}

	[Fact]
	public void CarriedOverVillagerSurvivesRestartAndJoinsTheNewVillage()
	{
		GameDriver.DeleteSaves();
		GameDriver.Play("wait 3");
		AppData apdat = AppData.GetInstance();
		int take = 0;
		while (apdat.characters_[take].type_ != 0 || apdat.characters_[take].CheckVillage()) {
			take++;
		}
		apdat.takeCharas_[take] = true;
		apdat.SaveTakeData();
		apdat.takeCharas_[take] = false;
		try {
			// SubForm(35) with five rows: an empty village name (kept as it was), the villager's name, ｹﾞｰﾑをｽﾀｰﾄする
			GameDriver.Play("wait 3", SELECT, "wait 2", "key 0x80000", SELECT, "wait 2", "key 0x10000", SELECT, "wait 3",
				SELECT, "", "key 0x80000", "key 0x80000", SELECT, "サスケ", "key 0x80000", "key 0x80000", SELECT, "wait 3");
			Assert.Equal("にんじゃ", apdat.save_.strs[0]);
			Assert.Equal("サスケ", apdat.characters_[take].name_);
			Assert.Equal("サス", apdat.characters_[take].omit_);
			Assert.True(apdat.characters_[take].CheckVillage());
		} finally {
			apdat.takeCharas_[take] = false;
			apdat.SaveTakeData();
		}
	}

	[Fact]
	public void SettingsAndBestScoreSurviveRestart()
	{
		GameDriver.Play("wait 3");
		AppData apdat = AppData.GetInstance();
		SaveData sys = apdat.sysSave_;
		try {
			apdat.sysSave_ = new SaveData();
			apdat.sysSave_.ints[3] = 2;
			apdat.sysSave_.lngs[0] = 12345;
			apdat.sysSave_.strs[0] = "テスト村";
			apdat.SaveSystem();
			apdat.sysSave_ = new SaveData();
			GameDriver.Play("wait 3");
			Assert.Equal(2, apdat.sysSave_.ints[3]);
			Assert.Equal(12345, apdat.sysSave_.lngs[0]);
			Assert.Equal("テスト村", apdat.sysSave_.strs[0]);
		} finally {
			apdat.sysSave_ = sys;
			apdat.SaveSystem();
		}
	}
}
