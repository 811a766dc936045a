using System.Reflection;
using bririlin.common.cfg;
using bririlin.unity.ui;
using UnityEngine;
using Xunit;
using data;
using form;
using game;
using main;

// Jobs 20, 23-27: the info menu, settings and manual, the end of the game and high scores, quit and the
// title, the error screen and the debug menu, each from a new game.
public class InfoTests
{
	private const int SELECT = 0x100000;
	private const int LEFT = 0x10000;
	private const int UP = 0x20000;
	private const int RIGHT = 0x40000;
	private const int DOWN = 0x80000;
	private const int SOFT_R = 0x400000;

	// info menu rows (SubForm(3)) and system menu rows (SubForm(4))
	private const int INFO_MATERIAL = 0;
	private const int INFO_FACILITY = 1;
	private const int INFO_VILLAGE = 2;
	private const int INFO_REPORT = 3;
	private const int INFO_ANIMAL = 4;
	private const int SYSTEM_CONFIG = 1;
	private const int SYSTEM_MANUAL = 2;
	private const int SYSTEM_RANK = 3;
	private const int SYSTEM_TITLE = 4;
	private const int SYSTEM_QUIT = 5;

	// a new game from the title, its opening talks read: the village map is on top
	private AppData NewGame()
	{
		menuFromBottom_ = 0;
		return GameDriver.NewGame();
	}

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

	// holds a key for one frame, then lets a frame pass
	private static void Press(int key, int times = 1)
	{
		for (int i = 0; i < times; i++) {
			Host.Step(1, key);
			Host.Step(1);
		}
	}

	// the main menu (kept by the game form) remembers its row; its last rows are 情報 (2 from the bottom) and
	// ｼｽﾃﾑ (1), the rows above them depend on what is unlocked. 0: still on its first row
	private int menuFromBottom_;

	private void MainMenu(int fromBottom)
	{
		Press(SOFT_R);
		TopSub(SubForm.TYPE_MAIN_MENU);
		if (menuFromBottom_ == 0) {
			Press(UP, fromBottom);
		} else if (menuFromBottom_ > fromBottom) {
			Press(DOWN, menuFromBottom_ - fromBottom);
		} else {
			Press(UP, fromBottom - menuFromBottom_);
		}
		menuFromBottom_ = fromBottom;
		Press(SELECT);
	}

	private void Info(int row)
	{
		MainMenu(2);
		TopSub(SubForm.TYPE_INFO_MENU);
		Press(DOWN, row);
		Press(SELECT);
	}

	private void SystemMenu(int row)
	{
		MainMenu(1);
		TopSub(SubForm.TYPE_SYSTEM_MENU);
		Press(DOWN, row);
		Press(SELECT);
	}

	private static bool Drawn(string s)
	{
		return Graphics.drawnStrings_.Contains(s);
	}

	[Fact]
	public void InfoMenuOpensEachScreenAndTheFacilityListMovesTheCamera()
	{
		AppData apdat = NewGame();
		Info(INFO_MATERIAL);
		SubForm material = TopSub(SubForm.TYPE_MATERIAL);
		int sale = apdat.save_.ints[35 + material.list1_[0]];
		Press(SELECT);
		Assert.Equal(1 - sale, apdat.save_.ints[35 + material.list1_[0]]);
		Press(SOFT_R);

		Info(INFO_VILLAGE);
		TopSub(SubForm.TYPE_VILLAGE);
		Press(SELECT);
		TopSub(SubForm.TYPE_UPKEEP);
		Press(SOFT_R, 2);

		apdat.AddReport(0, 0, 1234);
		Info(INFO_REPORT);
		TopSub(SubForm.TYPE_REPORT);
		Assert.True(Drawn("1,234円"));
		Press(SOFT_R);

		apdat.frmGame_.AppearNewVillager(apdat.characters_[9], true, false);
		Info(INFO_ANIMAL);
		TopSub(SubForm.TYPE_ANIMAL);
		Assert.True(Drawn(apdat.characters_[9].name_));
		Press(SOFT_R);

		Info(INFO_FACILITY);
		TopSub(SubForm.TYPE_FACILITY_GROUP_LIST);
		Press(SELECT);
		SubForm list = TopSub(SubForm.TYPE_FACILITY_LIST);
		MapChip chip = ((Building)list.ary1_.ElementAt(0)).mapchip_;
		Press(SELECT);
		Host.Step(8);
		Assert.IsType<GameForm>(Top());
		Assert.Equal(chip.GetDrawX() + 30, apdat.save_.ints[9]);
		Assert.Equal(chip.GetDrawY() + 15, apdat.save_.ints[10]);

		// the news (瓦版) comes in the second week; SELECT turns its pages and closes it
		apdat.save_.ints[7] = 2;
		for (int i = 0; i < 60 && !(Top() is SubForm); i++) {
			Host.Step(1);
		}
		TopSub(SubForm.TYPE_NEWS);
		for (int i = 0; i < 5 && !(Top() is GameForm); i++) {
			Press(SELECT);
		}
		Assert.IsType<GameForm>(Top());
	}

	private static int BgmVolume()
	{
		FieldInfo f = typeof(SoundPlayer).GetField("volumes_", BindingFlags.NonPublic | BindingFlags.Instance);
		return ((int[])f.GetValue(SoundPlayer.GetInstance()))[0];
	}

	[Fact]
	public void SettingsAreSavedAndReadBackAfterARestartAndTheManualTurnsPages()
	{
		AppData apdat = NewGame();
		SystemMenu(SYSTEM_CONFIG);
		TopSub(SubForm.TYPE_CONFIG);
		int bgm = (apdat.sysSave_.ints[3] + 2) % 6;
		Press(DOWN, 3);
		Press(RIGHT, 2);
		Assert.Equal(bgm, apdat.sysSave_.ints[3]);
		Press(SOFT_R);
		Assert.IsType<GameForm>(Top());

		SystemMenu(SYSTEM_MANUAL);
		SubForm manual = TopSub(SubForm.TYPE_MANUAL);
		Press(RIGHT);
		Assert.Equal(1, manual.page_);
		Press(SELECT);
		Assert.IsType<GameForm>(Top());

		// a restart reads the settings back and sets the BGM volume from them
		apdat.sysSave_.ints[3] = 0;
		SoundPlayer.GetInstance().SetVolume(0, 0);
		GameDriver.Play("wait 3");
		Assert.Equal(bgm, apdat.sysSave_.ints[3]);
		Assert.Equal(bgm * (255 / 5), BgmVolume());
	}

	[Fact]
	public void TheEndOfTheGameCountsClearPointsKeepsTheBestScoreAndCarriesVillagersOver()
	{
		AppData apdat = NewGame();
		apdat.sysSave_.lngs[0] = 0;
		apdat.takeCharas_ = new bool[apdat.takeCharas_.Length];
		GameDriver.LastTick(apdat);
		Host.Step(2);
		SubForm points = TopSub(SubForm.TYPE_CLEARPOINT);
		Assert.Equal(1, apdat.save_.ints[14]);
		for (int i = 0; i < 20 && Top() == points; i++) {
			Press(SELECT);
		}
		long best = apdat.sysSave_.lngs[0];
		Assert.True(best > 0);
		Assert.Equal(apdat.save_.strs[0], apdat.sysSave_.strs[0]);
		for (int i = 0; i < apdat.characters_.Length; i++) {
			Character c = apdat.characters_[i];
			Assert.Equal(c.CheckVillage() && c.type_ != 3, apdat.takeCharas_[i]);
		}

		// a restart reads them back; the system menu's high scores show the best score
		apdat.sysSave_.lngs[0] = 0;
		apdat.takeCharas_ = new bool[apdat.takeCharas_.Length];
		apdat = NewGame();
		Assert.Equal(best, apdat.sysSave_.lngs[0]);
		Assert.Contains(true, apdat.takeCharas_);
		SystemMenu(SYSTEM_RANK);
		Assert.IsType<RankForm>(Top());
		Host.Step(1);
		Assert.True(Drawn(AppData.CommaSeparate(best) + "P"));
	}

	[Fact]
	public void TitleReturnDropsTheUnsavedGameAndQuitEndsTheProgram()
	{
		AppData apdat = NewGame();
		byte[] saved = bririlin.unity.io.RecordStore.ReadRecord("save");
		apdat.AddMoney(12345);
		SystemMenu(SYSTEM_TITLE);
		TopSub(SubForm.TYPE_DIALOG);
		Press(LEFT);
		Press(SELECT);
		Assert.Same(apdat.frmTitle_, Top());
		Assert.Equal(saved, bririlin.unity.io.RecordStore.ReadRecord("save"));

		NewGame();
		SystemMenu(SYSTEM_QUIT);
		TopSub(SubForm.TYPE_DIALOG);
		Press(LEFT);
		Press(SELECT);
		Host.Step(1);
		Assert.True(IApplication.GetCurrentApp().IsTerminated());
	}

	[Fact]
	public void ACrashInAFrameIsLoggedAndSavedAndKey2048ShowsTheErrorScreen()
	{
		AppData apdat = NewGame();
		apdat.sysSave_.strs[11] = "";
		apdat.map_ = null;
		Host.Step(1, 2048);
		SpForm error = Assert.IsType<SpForm>(Top());
		Assert.Contains("NullReferenceException", apdat.sysSave_.strs[11]);

		string log = apdat.sysSave_.strs[11];
		Press(SELECT);
		Assert.True(IApplication.GetCurrentApp().IsTerminated());
		apdat.sysSave_.strs[11] = "";
		GameDriver.Play("wait 3");
		Assert.Equal(log, apdat.sysSave_.strs[11]);
	}

	[Fact]
	public void TheDebugMenuOpensWithKey1OnlyWithDebugOnAndChangesMoneyDateAndGoesToTheTitle()
	{
		AppData apdat = NewGame();
		Press(1);
		Assert.IsType<GameForm>(Top());
		bool debug = Config.DEBUG;
		try {
			Config.DEBUG = true;
			Press(1);
			Assert.IsType<DebugForm>(Top());
			long money = apdat.save_.lngs[0];
			Press(RIGHT);
			Assert.Equal(money + 10000, apdat.save_.lngs[0]);
			Press(DOWN);
			Press(RIGHT);
			Assert.Equal(1, apdat.save_.ints[5]);
			Press(DOWN, 2);
			Press(SELECT);
			Assert.Equal(0xFFFF, apdat.save_.ints[11] & 0xFFFF);
			// 記事確認 shows a news, タイトル画面へ (the last row) goes to the title
			Press(UP, 6);
			Press(SELECT);
			TopSub(SubForm.TYPE_NEWS);
			Press(SOFT_R);
			Press(DOWN, 2);
			Press(SELECT);
			Assert.Same(apdat.frmTitle_, Top());
		} finally {
			Config.DEBUG = debug;
		}
	}

	// rules the jobs rest on

	[Fact]
	public void TheSpeedSettingIsLockedUntilAGameWasCleared()
	{
		AppData apdat = NewGame();
		apdat.sysSave_.ints[11] = 0;
		int speed = apdat.save_.ints[3];
		SystemMenu(SYSTEM_CONFIG);
		Press(DOWN, 2);
		Press(RIGHT);
		Assert.Equal(speed, apdat.save_.ints[3]);
		apdat.sysSave_.ints[11] = 1;
		Press(RIGHT);
		Assert.Equal(1 - speed, apdat.save_.ints[3]);
	}

	[Fact]
	public void ALowerClearScoreKeepsTheBestScoreAndItsName()
	{
		AppData apdat = NewGame();
		apdat.sysSave_.lngs[0] = long.MaxValue;
		apdat.sysSave_.strs[0] = "best";
		GameDriver.LastTick(apdat);
		Host.Step(2);
		SubForm points = TopSub(SubForm.TYPE_CLEARPOINT);
		for (int i = 0; i < 20 && Top() == points; i++) {
			Press(SELECT);
		}
		Assert.NotSame(points, Top());
		Assert.Equal(long.MaxValue, apdat.sysSave_.lngs[0]);
		Assert.Equal("best", apdat.sysSave_.strs[0]);
	}

	[Fact]
	public void TheLiteVersionEndsAtItsTimeLimitAndOpensTheStorePage()
	{
		AppData apdat = NewGame();
		bool trial = Config.TRIAL_VERSION;
		try {
			Config.TRIAL_VERSION = true;
			apdat.save_.ints[5] = 2;
			Host.Step(2);
			TopSub(SubForm.TYPE_TALK);
			for (int i = 0; i < 20 && !IApplication.GetCurrentApp().IsTerminated(); i++) {
				Press(SELECT);
			}
			Assert.True(IApplication.GetCurrentApp().IsTerminated());
			Assert.Contains("browser: market://details?id=", Host.GetOutput().ToString());
		} finally {
			Config.TRIAL_VERSION = trial;
		}
	}
}
