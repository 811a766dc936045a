using System;
using Xunit;
using UnityEngine;
using battle;
using data;
using form;
using main;
using bririlin.unity.util;

// Jobs 17-19: the world map, the march, the battle (ActionForm) and its result back in the village.
public class BattleTests
{
	private const int SELECT = 0x100000;
	private const int UP = 0x20000;
	private const int LEFT = 0x10000;
	private const int RIGHT = 0x40000;
	private const int SOFT_LEFT = 0x200000;
	private const int SOFT_RIGHT = 0x400000;

	private static bririlin.unity.form.FormBase Top()
	{
		return FormManager.GetInstance().GetTopForm();
	}

	private static void Key(int key)
	{
		Host.Step(1, key);
		Host.Step(2);
	}

	// runs frames until the condition holds, reading any talk window on the way with SELECT
	private static void Until(Func<bool> done, int frames)
	{
		for (int i = 0; i < frames && !done(); i++) {
			SubForm talk = Top() as SubForm;
			Host.Step(1, talk != null && talk.type_ == 0 && i % 4 == 0 ? SELECT : 0);
		}
		Assert.True(done(), "still " + Top());
	}

	// a new game through the opening talk to the village, its soft key 戦況 shown
	private static AppData NewVillage()
	{
		GameDriver.Play(GameDriver.NEW_GAME);
		AppData apdat = AppData.GetInstance();
		Until(() => Top() == apdat.frmGame_ && "戦況".Equals(bririlin.unity.ui.Canvas.GetInstance().GetSoftLabelL()), 80);
		return apdat;
	}

	// world map (soft key 戦況), the own lord's panel SubForm(27), right to 山田家, the party SubForm(30), 出陣する
	private static AppData MarchOnYamada()
	{
		AppData apdat = NewVillage();
		Key(SOFT_LEFT);
		Assert.Equal(GameForm.STATE_WORLD, apdat.frmGame_.state_);
		Key(SELECT);
		Assert.Equal(27, ((SubForm)Top()).type_);
		Key(RIGHT);
		Key(SELECT);
		Assert.Equal(30, ((SubForm)Top()).type_);
		Key(SELECT);
		return apdat;
	}

	// the march arrives (a day of game time, here set at once) and the battle starts: faded in, soft key ｽｷｯﾌﾟ shown
	private static ActionForm EnterBattle()
	{
		AppData apdat = MarchOnYamada();
		apdat.warMarchTime_ = apdat.warMarchTimeMax_;
		Until(() => Top() == apdat.frmAction_ && "ｽｷｯﾌﾟ".Equals(bririlin.unity.ui.Canvas.GetInstance().GetSoftLabelL()), 60);
		return apdat.frmAction_;
	}

	private static bool Has(FastVector list, object o)
	{
		return Array.IndexOf(list.elementData, o, 0, list.elementCount) >= 0;
	}

	private static void KillAll(FastVector side)
	{
		for (int i = side.elementCount - 1; i >= 0; i--) {
			((Fighter)side.elementData[i]).Damage(1000, false, true, null, null);
		}
	}

	[Fact]
	public void WorldMapPartyMarchesAndArrivesAtBattle()
	{
		AppData apdat = MarchOnYamada();
		LordData yamada = apdat.lordData_[1];
		Assert.Equal(yamada.id_, apdat.warLord_);
		Assert.Equal(yamada.GetMarchTime(), apdat.warMarchTimeMax_);
		// the route to a daimyo costs by its length, beside the characters' fees
		Assert.True(yamada.GetMarchCost() > 0);
		Assert.NotEmpty(apdat.warBattleForce_);
		Assert.Equal(3, apdat.characters_[apdat.warBattleForce_[0]].state_);
		apdat.frmGame_.ProgressTime(apdat.warMarchTimeMax_, 1);
		Host.Step(1);
		// the arrival talk (event 119), then the battle
		Assert.Equal("敵陣に着きました。いざ、勝負!", ((SubForm)Top()).textAry_[0]);
		Until(() => Top() == apdat.frmAction_, 40);
		Assert.Same(yamada, apdat.frmAction_.lord_);
		Assert.NotEmpty(apdat.frmAction_.villagers_);
		Assert.True(apdat.frmAction_.enemies_.elementCount > 0);
	}

	[Fact]
	public void BattleSkipsIntroSetsTargetAndRetreats()
	{
		ActionForm action = EnterBattle();
		AppData apdat = AppData.GetInstance();
		Assert.Equal(ActionForm.STATE_START, action.state_);
		Key(SELECT);
		Until(() => action.state_ == ActionForm.STATE_MAIN, 30);
		Key(SOFT_LEFT);
		Until(() => action.corpsInfoState_ == ActionForm.CINFOSTATE_SHOW, 5);
		Key(RIGHT);
		Assert.Equal(1, apdat.save_.ints[48]);
		Key(SELECT);
		Until(() => action.corpsInfoState_ == ActionForm.CINFOSTATE_NONE, 5);
		Key(SOFT_RIGHT);
		Assert.Equal(6, ((SubForm)Top()).type_);
		Key(UP);
		Key(SELECT);
		Key(SELECT);
		Assert.Same(action, Top());
		Assert.Equal(ActionForm.STATE_RESULT, action.state_);
		Assert.Equal(Fighter.TYPE_ENEMY, action.warWinner_);
	}

	[Fact]
	public void WonBattleConquersLordRevealsNeighbourAndPays()
	{
		ActionForm action = EnterBattle();
		AppData apdat = AppData.GetInstance();
		LordData yamada = apdat.lordData_[1];
		long money = apdat.save_.lngs[0] + yamada.GetRewardMoney();
		foreach (int[] item in yamada.winItems_) {
			money += item[0] == -1 ? item[1] : 0; // a casket of money
		}
		int member = apdat.warBattleForce_[0];
		Key(SELECT);
		KillAll(action.enemies_);
		Until(() => Top() == apdat.frmGame_, 200);
		Assert.Equal(0, apdat.warResult_);
		Assert.Equal(GameForm.STATE_WORLD_OPEN, apdat.frmGame_.state_);
		for (int i = 0; i < 200 && apdat.frmGame_.state_ != GameForm.STATE_WORLD; i++) {
			Host.Step(1, i % 10 == 0 ? SELECT : 0);
		}
		Assert.Equal(GameForm.STATE_WORLD, apdat.frmGame_.state_);
		Assert.Equal(LordData.STATE_COMPLETE, yamada.state_);
		Assert.Equal(LordData.STATE_FINDED, apdat.lordData_[2].state_);
		Assert.Equal(money, apdat.save_.lngs[0]);
		Assert.Equal(2, apdat.characters_[member].state_);
	}

	[Fact]
	public void DamageWoundsAndDeathRemovesFighter()
	{
		ActionForm action = EnterBattle();
		Fighter enemy = (Fighter)action.enemies_.elementData[0];
		int hp = enemy.hp_;
		int damage = enemy.Damage(3, false, true, null, null);
		Assert.Equal(hp - damage, enemy.hp_);
		Assert.True(enemy.hp_ > 0);
		Assert.Equal(damage, action.warDamage_[1]);
		enemy.Damage(1000, false, true, null, null);
		Assert.Equal(0, enemy.hp_);
		Assert.Equal(Fighter.STATE_DOWN, enemy.state_);
		Assert.False(Has(action.enemies_, enemy));
		Assert.True(Has(action.pop_, enemy));
	}

	[Fact]
	public void SwordStrikeHitsAtItsAttackFrame()
	{
		ActionForm action = EnterBattle();
		Fighter enemy = (Fighter)action.enemies_.elementData[0];
		Fighter sword = null;
		for (int i = 0; i < action.players_.elementCount; i++) {
			Fighter f = (Fighter)action.players_.elementData[i];
			if (f.GetArmsType() == ItemData.ARMSTYPE_SWORD) {
				sword = f;
			}
		}
		int hp = enemy.hp_;
		sword.x_ = enemy.x_ - 10;
		sword.z_ = enemy.z_;
		sword.actTarget_ = enemy.id_;
		action.AddCommandAttack(sword, false);
		Host.Step(12);
		Assert.True(enemy.hp_ < hp);
	}

	[Fact]
	public void ArrowHitsTheEnemyInItsWay()
	{
		ActionForm action = EnterBattle();
		Fighter shooter = action.villagers_[0];
		Fighter enemy = (Fighter)action.enemies_.elementData[0];
		int hp = enemy.hp_;
		action.ShotFlight(shooter, 0, enemy.x_ - 20, enemy.z_, 10, Flight.DIR_RIGHT, null, 5, false);
		Host.Step(10);
		Assert.True(enemy.hp_ < hp);
		Assert.Equal(0, action.flights_.elementCount);
	}

	[Fact]
	public void LostBattleReturnsToWorldMapUnconquered()
	{
		ActionForm action = EnterBattle();
		AppData apdat = AppData.GetInstance();
		Key(SELECT);
		KillAll(action.players_);
		Until(() => Top() == apdat.frmGame_, 200);
		Assert.Equal(Fighter.TYPE_ENEMY, apdat.warResult_);
		Assert.Equal(-1, apdat.warLord_);
		Assert.Equal(GameForm.STATE_WORLD, apdat.frmGame_.state_);
		Assert.Equal(LordData.STATE_FINDED, apdat.lordData_[1].state_);
		Assert.Empty(apdat.warBattleForce_);
	}

	// job 17-19 for a territory: the enemy-held territory's info on the village map (SubForm(20)), 領地に攻め込む,
	// the party SubForm(30), 出陣する, the battle won: the territory opens
	[Fact]
	public void TerritoryBattleFromItsInfoIsWonAndOpensTheTerritory()
	{
		AppData apdat = NewVillage();
		TerritoryData fort = apdat.territoryData_[3];
		int[] c = apdat.map_.mapchips_[1][6].GetCenter();
		apdat.frmGame_.SetCursor(c[0], c[1]);
		Key(SELECT);
		Assert.Same(fort, ((SubForm)Top()).territoryData_);
		Key(SELECT);
		Assert.Equal(30, ((SubForm)Top()).type_);
		Key(SELECT);
		Until(() => Top() == apdat.frmAction_ && "ｽｷｯﾌﾟ".Equals(bririlin.unity.ui.Canvas.GetInstance().GetSoftLabelL()), 60);
		ActionForm action = apdat.frmAction_;
		Assert.Same(apdat.lordData_[fort.lord_], action.lord_);
		Key(SELECT);
		KillAll(action.enemies_);
		Until(() => action.state_ == ActionForm.STATE_RESULT, 60);
		Assert.Equal(Fighter.TYPE_PLAYER, action.warWinner_);
		Until(() => Top() == apdat.frmGame_, 200);
		Assert.Equal(TerritoryData.STATE_OCCUPY, fort.state_);
		Assert.Equal(GameForm.STATE_TERRITORY, apdat.frmGame_.state_);
	}

	// the training ground: its event opens it once a daimyo is conquered; from the world map its battle, won,
	// raises the training level and its record (GameForm.Init)
	[Fact]
	public void TrainingGroundOpensAfterAConquestAndItsWinRaisesTheRecord()
	{
		AppData apdat = NewVillage();
		LordData ground = apdat.lordImperial_;
		Assert.Equal(LordData.STATE_UNFINDED, ground.state_);
		apdat.sysSave_.lngs[4] = 1;
		apdat.lordData_[1].ChangeState(LordData.STATE_COMPLETE);
		Until(() => ground.state_ == LordData.STATE_FINDED, 200);
		Key(SOFT_LEFT);
		Key(SELECT);
		Key(LEFT);
		SubForm panel = (SubForm)Top();
		Assert.Equal(ground.id_, panel.list1_[panel.page_]);
		Key(SELECT);
		Assert.Equal(30, ((SubForm)Top()).type_);
		Key(SELECT);
		Until(() => Top() == apdat.frmAction_ && "ｽｷｯﾌﾟ".Equals(bririlin.unity.ui.Canvas.GetInstance().GetSoftLabelL()), 60);
		ActionForm action = apdat.frmAction_;
		Assert.Same(ground, action.lord_);
		Key(SELECT);
		KillAll(action.enemies_);
		Until(() => Top() == apdat.frmGame_, 200);
		Assert.Equal(2, apdat.save_.ints[40]);
		Assert.Equal(2, apdat.sysSave_.lngs[4]);
		Assert.Equal(apdat.save_.strs[0], apdat.sysSave_.strs[2]);
	}

	[Fact]
	public void ConqueredLordFindsItsNeighbourAndOpensTheRoad()
	{
		AppData apdat = NewVillage();
		LordData general = apdat.lordData_[0];
		LordData next = apdat.lordData_[2];
		Assert.Equal(LordData.STATE_UNFINDED, next.state_);
		Assert.Empty(apdat.worldMapMarchRoute_[next.id_]);
		apdat.lordData_[1].ChangeState(LordData.STATE_COMPLETE);
		apdat.WorldMapRoadUpdate();
		Assert.Equal(LordData.STATE_FINDED, next.state_);
		Assert.True(next.new_);
		Assert.Equal(LordData.STATE_COMPLETE, general.state_);
		Assert.True(apdat.worldMapMarchRoute_[next.id_].Length > 2);
	}
}
