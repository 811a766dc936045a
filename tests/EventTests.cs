using bririlin.unity.form;
using data;
using form;
using main;
using Xunit;

// Events, scripts and talks (job 21): the opening event from a new game, the script opcodes through
// AppData.ExecuteScript and the conditions through AppData.CheckTermScript; in play, the events of the end
// of the game (job 24) and the stray dog's weekly event that opens the animal book (job 20).
public class EventTests
{
	// a new game from the title, then the given commands
	private static void NewGame(params string[] more)
	{
		string[] all = new string[GameDriver.NEW_GAME.Length + more.Length];
		GameDriver.NEW_GAME.CopyTo(all, 0);
		more.CopyTo(all, GameDriver.NEW_GAME.Length);
		GameDriver.Play(all);
	}

	private static SubForm Top()
	{
		return FormManager.GetInstance().GetTopForm() as SubForm;
	}

	private static SubForm Close()
	{
		FormManager.GetInstance().Pop(Top());
		return Top();
	}

	// after the opening talk: only the game form is left
	private static AppData InGame()
	{
		NewGame("wait 30");
		while (Top() != null) {
			Close();
		}
		return AppData.GetInstance();
	}

	// SELECT (every other frame) until another form than the village is on top
	private static SubForm Next()
	{
		SubForm form = Top();
		for (int i = 0; i < 60 && (Top() == form || Top() == null); i++) {
			UnityEngine.Host.Step(1, Top() == form && i % 2 == 0 ? 0x100000 : 0);
		}
		return Top();
	}

	private static SubForm Run(string script, int[] argi)
	{
		return AppData.GetInstance().ExecuteScript(EventData.ReadScript(script), true, null, argi, 0);
	}

	[Fact]
	public void NewGameOpeningEventShowsItsTalkAndTheFollowOnTalk()
	{
		NewGame("wait 30");
		Assert.True(AppData.GetInstance().CheckAlreadyEvent(100));
		Assert.Equal("ようこそ、新しい里へ!", Top().textAry_[0]);
		for (int i = 0; i < 4; i++) {
			UnityEngine.Host.Step(2, 0x100000);
		}
		Assert.Equal("困ったことがあれば、いつでも聞いてください。", Top().textAry_[0]);
	}

	[Fact]
	public void FormOpcodesShowInScriptOrderAndWaitRunsTheRestAfterThem()
	{
		AppData apdat = InGame();
		SubForm first = apdat.ExecuteScript(EventData.ReadScript("2,1&3,0&4,0&6&2,2"), true, "太郎");
		Assert.Same(first, Top());
		Assert.Equal(SubForm.TYPE_TALK, Top().type_);
		Assert.Equal(SubForm.TYPE_NEWS, Close().type_);
		Assert.Equal(SubForm.TYPE_EVENT, Close().type_);
		SubForm talk = Close();
		Assert.Equal("はじめまして、太郎です。", talk.textAry_[0]);
		Assert.Null(Close());

		apdat.ExecuteScript(EventData.ReadScript("6,2&2,1"), true, null);
		Assert.Equal(SubForm.TYPE_WAIT, Top().type_);
		UnityEngine.Host.Step(3);
		Assert.Equal(SubForm.TYPE_TALK, Top().type_);
	}

	[Fact]
	public void StateOpcodesChangeTheGame()
	{
		AppData a = InGame();
		long money = a.save_.lngs[0];
		int stock = a.itemData_[0].stock_;
		int tickets = a.save_.ints[33];
		int leadership = a.save_.ints[34];
		int sale = a.itemData_[4].saleNum_;
		int soldiers = a.lordGeneral_.soldierAddition_[1];
		a.itemData_[7].state_ = 0;
		Run("0,100&0,0,1&7,4096&8,8&9,0,3&10,3&11,120&13,5&16,7&17,1&18,2&19,1&20,2&21,2&22,4,2&23,1,7&24,106", new int[] { 0, 250 });
		Assert.Equal(money + 350, a.save_.lngs[0]);
		Assert.True(a.Check(4096));
		Assert.False(a.Check(8));
		Assert.Equal(stock + 3, a.itemData_[0].stock_);
		Assert.Equal(Character.STATE_FINDED, a.characters_[3].state_);
		Assert.Equal(1, a.chipModels_[120].haveNum_);
		Assert.Equal(ChipModel.STATE_FINDED, a.chipModels_[120].state_);
		Assert.Equal("新しい施設『見張り台』が建てられるようになりました。", Top().textAry_[0]);
		Assert.Equal(5, a.save_.ints[17]);
		Assert.Equal(1, a.itemData_[7].state_);
		Assert.Equal(1, a.save_.ints[29]);
		Assert.Equal(tickets + 2, a.save_.ints[33]);
		Assert.Equal(leadership + 1, a.save_.ints[34]);
		Assert.Equal(1, a.technology_[2]);
		Assert.Equal(LordData.STATE_FINDED, a.lordData_[2].state_);
		Assert.Equal(sale + 2, a.itemData_[4].saleNum_);
		Assert.Equal(soldiers + 7, a.lordGeneral_.soldierAddition_[1]);
		Assert.Equal(106, ((java.lang.JInteger)a.lordEvents_.elementData[a.lordEvents_.elementCount - 1]).IntValue());
	}

	[Fact]
	public void ControlOpcodesRunBufferedScriptsEventsDelaysSpecialTalksAndGameScenes()
	{
		AppData a = InGame();
		a.ClearPopupMessages();
		a.AddPopupScriptBuffer(null, 0, "お知らせ");
		UnityEngine.Host.Step(1);
		Assert.Equal(0, a.popupScriptBuffer_.elementCount);
		Assert.Equal(1, a.popupMessages_.elementCount);

		int done = a.eventNum_[100];
		Run("12,100", null);
		Assert.Equal(done, a.eventNum_[100]);
		Assert.Equal(1, a.delayEvents_.elementCount);
		UnityEngine.Host.Step(3);
		Assert.Equal(0, a.delayEvents_.elementCount);
		Assert.Equal("ようこそ、新しい里へ!", Top().textAry_[0]);
		Close();
		Run("1,100", null);
		Assert.Equal(done + 1, a.eventNum_[100]);

		int tickets = a.save_.ints[33];
		SubForm talk = a.ExecuteScript(a.lordData_[1].GetWinScript(), true, null);
		Assert.Equal("参りました…", talk.textAry_[0]);
		Assert.Equal(tickets + 1, a.save_.ints[33]);

		int humans = a.allHumans_.elementCount;
		Run("15,3&14,2", null);
		Assert.Equal(humans + 1, a.allHumans_.elementCount);
		Assert.Equal(11, a.frmGame_.state_);
	}

	[Fact]
	public void ConditionFamiliesThroughCheckTermScript()
	{
		AppData a = InGame();
		a.save_.lngs[0] = 500;
		a.save_.ints[5] = 1;
		a.save_.ints[6] = 2;
		a.save_.ints[7] = 3;
		a.save_.ints[17] = 3;
		a.save_.ints[29] = 1;
		a.save_.ints[40] = 2;
		a.characters_[0].ChangeState(Character.STATE_VILLAGE);
		a.characters_[0].flag_ |= 4096;
		a.lordData_[1].state_ = LordData.STATE_FINDED;
		a.lordData_[2].state_ = LordData.STATE_COMPLETE;
		a.itemData_[0].goodsMakes_ = 5;
		a.itemData_[0].goodsSales_ = 3;
		a.technology_[2] = 1;
		int houses = a.map_.modelTable_[100].Size();
		string h = houses.ToString();
		int conquered = a.GetConquestTotal();
		Assert.True(a.CheckTermScript(EventData.ReadScript(
			"1,500&2,100&3,1&4,14&5,59&6,4096&7,100," + h + "," + h + "&8,1,1&9,2,2&10,3,3&11," + conquered + "&12,0,5&13,0,3&14,2,1&15,7,1&16,1&17,1")));
		string[] unmet = {
			"0", "1,501", "2,99", "3,2", "4,15", "5,60", "6,4096,2", "7,100," + (houses + 1), "8,1,2", "9,3,3", "10,4",
			"11," + (conquered + 1), "12,0,6", "13,0,4", "14,2,2", "15,7,3", "16,2", "17,2", "18,0",
		};
		foreach (string term in unmet) {
			Assert.False(a.CheckTermScript(EventData.ReadScript(term)), term);
		}
	}

	[Fact]
	public void TheClearPointsAreFollowedByTheEndingTalksAWaitAndTheEndingScene()
	{
		AppData a = InGame();
		a.sysSave_.lngs[0] = 0;
		GameDriver.LastTick(a);
		UnityEngine.Host.Step(2);
		Assert.Equal(SubForm.TYPE_CLEARPOINT, Top().type_);
		string village = a.save_.strs[0];
		Assert.Equal(village + "の里づくりの16年が終わりました。", Next().textAry_[0]);
		SubForm score = Next();
		Assert.Equal(village + "の里は" + AppData.CommaSeparate(a.sysSave_.lngs[0]) + "点、これまでで最高の得点です!", score.textAry_[0]);
		Assert.Equal(SubForm.TYPE_WAIT, Next().type_);
		SubForm scene = Next();
		Assert.Equal(SubForm.TYPE_EVENT, scene.type_);
		UnityEngine.Host.Step(1);
		Assert.Contains("里の仲間たちは、次の里へ引き継がれます。", string.Join("", bririlin.unity.ui.Graphics.drawnStrings_));
	}

	[Fact]
	public void AStrayDogJoinsInTheFourthWeekAndTheAnimalBookOpensOnIt()
	{
		AppData a = InGame();
		a.save_.ints[7] = 2;
		a.save_.ints[8] = 86400 - 2 * 240;
		bool told = false;
		for (int i = 0; i < 300 && !a.characters_[9].CheckVillage(); i++) {
			told |= Top() != null && Top().type_ == SubForm.TYPE_TALK && Top().textAry_[0] == "野犬が里に住みつきました。";
			UnityEngine.Host.Step(1, Top() != null && i % 2 == 0 ? 0x100000 : 0);
		}
		Assert.True(told);
		Assert.True(a.characters_[9].CheckVillage());
		while (Top() != null) {
			Close();
		}
		// ﾒﾆｭｰ → 情報 (the second row from the bottom) → 動物図鑑 (its fifth row)
		int[] keys = { 0x400000, 0x20000, 0x20000, 0x100000, 0x80000, 0x80000, 0x80000, 0x80000, 0x100000 };
		foreach (int key in keys) {
			UnityEngine.Host.Step(1, key);
			UnityEngine.Host.Step(1);
		}
		Assert.Equal(SubForm.TYPE_ANIMAL, Top().type_);
		Assert.Contains("野犬", bririlin.unity.ui.Graphics.drawnStrings_);
	}
}
