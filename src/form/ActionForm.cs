/*
 * Builds and holds the state of a two-sided battle view. Init picks the two lords and turns each
 * side's soldier power and roster into per-type lists of character ids. It creates a fighter for
 * each id, plus any linked pet, and totals hit points per side and soldier type. It then lays the
 * stage objects along the roads as chip records, files them into fixed-width buckets, places the
 * camera behind the formation, and creates the offscreens that draw the game screen and bottom
 * bar. Most collections and [side][type] arrays are rebuilt on every Init call, and Init reads
 * lord_ and apdat_, so both must be set first.
 */
namespace form {
    using System;
    using java.lang;
    using java.util;
    using bririlin;
    using bririlin.unity;
    using bririlin.unity.graphics;
    using bririlin.unity.util;
    using UnityEngine;

    public partial class ActionForm : MyFormBase {
        /// <summary>
        /// War phases stored in state_; Init enters STATE_WAR_READY through ChangeState(0).
        /// </summary>
        public const int STATE_WAR_READY = 0;

        public const int STATE_WAR_TURN = 1;

        public const int STATE_WAR = 2;

        public const int STATE_WAR_RESULT = 3;

        /// <summary>
        /// Height kept free below the view; Init subtracts the same 114 from the game height when
        /// computing VIEW_H.
        /// </summary>
        public const int BOTTOM_INFO_BAR = 114;

        private const int CAMERA_SPACE = 90;

        /// <summary>
        /// Fade kinds; Init resets fadeType_ to 0, which is FADE_IN.
        /// </summary>
        public const int FADE_NONE = -1;

        public const int FADE_IN = 0;

        public const int FADE_OUT = 1;

        public const int FIRST_POSITION = 60;

        public const int SCR_EVENT = 0;

        public const int SCR_WAIT = 1;

        public const int SCR_STATE = 2;

        public const int SCR_FADE_OUT = 3;

        public const int SCR_SPECIAL = 4;

        public const int ACTION_ATTACK = 0;

        public const int ACTION_SKILL = 1;

        public const int ACTION_GUARD = 2;

        public const int ACTION_SNEAK_ATTACK = 3;

        public const int ACTION_SNEAK_HIDDEN = 4;

        public const int ACTION_ESCAPE = 5;

        private static readonly int[][] softLabels_ = new int[][] { new int[] { 12, 4 }, new int[] { 17, 4 }, new int[] { 17, 4 }, new int[2] };

        public const int EFFID_DAMAGEPOINT = 0;

        public const int EFFID_MOTION = 1;

        public const int EFFID_DAMAGE = 2;

        public const int EFFID_EXPLOSION = 3;

        public const int EFFID_DUST = 4;

        public const int EFFID_TORCH = 5;

        public const int EFFID_POWER = 6;

        public const int EFFID_HEAL = 7;

        public const int EFFID_HEALPOINT = 8;

        public const int EFFID_TACTICS = 9;

        public const int EFFID_GUARD = 10;

        public const int EFFID_POWERUP = 11;

        public const int EFFID_SKILLICON = 12;

        public const int EFFID_SKILLNAME = 13;

        /// <summary>
        /// Field indexes into the int[5] stage chip records that Init builds: object id, x, z,
        /// height and a check slot. Init fills the last two with 0.
        /// </summary>
        private const int CHIP_STGOBJ = 0;

        private const int CHIP_X = 1;

        private const int CHIP_Z = 2;

        private const int CHIP_H = 3;

        private const int CHIP_CHECK = 4;

        private const int CHIP_END = 5;

        /// <summary>
        /// Bucket width of bspList_; Init divides both the stage distance and each chip's
        /// horizontal extent by this same 60.
        /// </summary>
        private const int BSP_WIDTH = 60;

        private const int TIMEZONE_MORNING = 390;

        private const int TIMEZONE_NIGHT = 1110;

        public const int WARMODE_CAMERA_SPACE = 40;

        public const int WARMODE_TARGETCAMERA_SPACE = 60;

        public const int WARMODE_CAVARLYCAMERA_SPACE = 40;

        /// <summary>
        /// Cell size of warGrid_; Init rounds distance_ and lines_*15 up to whole 10-unit cells.
        /// </summary>
        public const int WARGRID_H = 10;

        public const int WARGRID_W = 10;

        public const int WARATTACK_TIME_MAX = 120;

        public const int WARCAVALRY_SPEED = 16;

        public const int WARTURN_MAX = 3;

        public const int CINFOSTATE_NONE = 0;

        public const int CINFOSTATE_OPEN = 1;

        public const int CINFOSTATE_CLOSE = 2;

        public const int CINFOSTATE_SHOW = 3;

        public const int CINFOFRAMELENGTH = 3;

        /// <summary>
        /// Holds the values of ACTION_GUARD, ACTION_SKILL, ACTION_ATTACK and ACTION_SNEAK_ATTACK,
        /// in that order.
        /// </summary>
        private static readonly int[] WARACTION_ORDER = new int[] { 2, 1, 0, 3 };

        public const int PINCH_SACLE_PADDING = 40;

        /// <summary>
        /// Init uses three times this width as the placement margin for stage objects, which is 720
        /// with the default of 240.
        /// </summary>
        public int VIEW_W = 240;

        /// <summary>
        /// One of the three values ToString reports.
        /// </summary>
        public int state_;

        public int VIEW_X;

        public int VIEW_Y;

        public int VIEW_H;

        /// カメラのX位置.
        public int camX_;

        public int camY_;

        public int frame_;

        /// ループカウンタ.
        public int loopCounter_;

        public int mode_;

        private bool frameSkip_;

        private int fpsTotal_;

        private int fpsCount_;

        private int fadeFrame_;

        private int fadeType_;

        internal int BASELINE;

        /// <summary>
        /// Array copy of allFighters_ taken near the end of Init; fighters added after that are not
        /// in it.
        /// </summary>
        public battle.Fighter[] system_managed_fighters_;

        public FastVector allFighters_;

        /// <summary>
        /// Three lists, reallocated by Init; Init itself only reads index 0, when it gathers
        /// villagers_.
        /// </summary>
        public FastVector[] fighters_;

        public FastVector flights_;

        public FastVector enemies_;

        /// <summary>
        /// Init removes riding fighters from this list and from enemies_, and picks side 0's talker
        /// from it.
        /// </summary>
        public FastVector players_;

        /// 村の系統の兵
        public battle.Fighter[] villagers_;

        /// ファイターに付与するID.
        private int fighterId_;

        private FastVector script_;

        public data.LordData lord_;

        /// 現在の操作ファイター.
        private int currentFighter_;

        private int currentFighterFrame_;

        public FastVector effects_;

        public FastVector pop_;

        /// 時間.
        public int timeMax_;

        /// 時間.
        public int time_;

        /// 開始時刻.
        public int startTimezone_;

        public int startDate_;

        /// 日付.
        public int date_;

        public int showDate_;

        public int lastTime_;

        public int lastTimeCount_;

        /// <summary>
        /// Every placed stage chip record, in the order the layer/road loops produced them.
        /// </summary>
        private int[][] stageChips_;

        /// <summary>
        /// For each 60-wide bucket, the chip records whose scaled extent overlaps it. The entries
        /// are the same array instances as in stageChips_, so a write to a record is seen through
        /// both.
        /// </summary>
        private int[][][] bspList_;

        public int warMode_;

        /// <summary>
        /// Index 0 is lordGeneral_ for a corps battle and lordVillage_ otherwise; index 1 is lord_.
        /// </summary>
        public data.LordData[] warLords_ = new data.LordData[2];

        public bool doubleCameraMode_;

        public int[] doubleCameraX_ = new int[2];

        public int[] doubleCameraToX_ = new int[2];

        public int[] doubleCameraStartX_ = new int[2];

        private bool warStatementFlag_;

        private bool warReadySkip_;

        public int[] warDamage_ = new int[2];

        public int[] warDamageFrame_ = new int[2];

        /// <summary>
        /// Grid of fighter lists sized in Init from the stage, in 10x10 cells.
        /// </summary>
        public FastVector[][] warGrid_;

        public int warFrontLine_;

        /// 攻撃カウント.
        public int warAttackTime_;

        public int warAttackCount_;

        /// カメラ移動範囲.
        internal int cameraBeginLimit_;

        internal int cameraLastLimit_;

        /// <summary>
        /// -1 after Init.
        /// </summary>
        public int warWinner_;

        public int warTurn_;

        /// 歩兵のターンごとの被害, と回復.
        private int[][] soldierHpBegin_ = JTool.MakeArray<int[][]>(new int[] { 2, 4 });

        /// <summary>
        /// Indexed [side][soldier type]; Init fills it with a copy of the starting totals in
        /// soldierHpBegin_.
        /// </summary>
        private int[][] soldierHp_ = JTool.MakeArray<int[][]>(new int[] { 2, 4 });

        /// <summary>
        /// Indexed [side][soldier type]. Init seeds each row from the lord's GetSoldierPowerMax.
        /// For side 0 it then adds one per war-force unit and per eligible companion, and for both
        /// sides one per join-character count.
        /// </summary>
        private int[][] soldierPower_ = JTool.MakeArray<int[][]>(new int[] { 2, 4 });

        /// <summary>
        /// Reassigned by a full copy of soldierPower_ at the end of each side's pass, so after Init
        /// it holds the final values of both rows.
        /// </summary>
        private int[][] soldierPowerMax_ = JTool.MakeArray<int[][]>(new int[] { 2, 4 });

        private int[][] soldierDamage_ = JTool.MakeArray<int[][]>(new int[] { 2, 4 });

        private int[][] soldierDamageFrame_ = JTool.MakeArray<int[][]>(new int[] { 2, 4 });

        private int[][] soldierPowerShow_ = JTool.MakeArray<int[][]>(new int[] { 2, 4 });

        /// <summary>
        /// Stays -1 unless set elsewhere; ToString includes it.
        /// </summary>
        private int errLine_ = -1;

        /// <summary>
        /// Two rows, both empty after Init; shotAsigaruCamera_ below has one entry per row.
        /// </summary>
        battle.Fighter[][] shotAsigarus_;

        int[] shotAsigaruCamera_;

        /// 全画面ウィンドウにした状態を見分けるための変数
        public int lastGameWidth_;

        /// <summary>
        /// Shape [2][4][0] after Init: every inner list is empty.
        /// </summary>
        public int[][][] tacticsList_;

        /// <summary>
        /// Shape [2][4][skill type count], where the last size is one more than the largest skill
        /// type_ found in Init.
        /// </summary>
        public int[][][] tacticsTable_;

        public int[][] tacticsCurrent_;

        public int[][] tacticsFrame_;

        public int[][][] tacticsIconPosition_;

        /// <summary>
        /// Two empty rows after Init.
        /// </summary>
        public int[][] tacticePowerUpEffect_;

        public int corpsInfoState_;

        public int corpsInfoX_;

        public int corpsInfoY_;

        public int corpsInfoOpenFrame_;

        /// <summary>
        /// 4x6, filled with -1 by Init.
        /// </summary>
        public int[][] corpsInfoSkills_;

        public int[][] corpsInfoFighters_;

        public int damageExplainFrame_;

        /// <summary>
        /// Taken from stageData_ at lord_.field_.
        /// </summary>
        private data.StageData stage_;

        private int morningRatio_;

        private int sunsetRatio_;

        private int nightRatio_;

        private bool isMorning_;

        /// <summary>
        /// Reset by Init to 100; pinchScaleValue_ to 120.
        /// </summary>
        public int scale_;

        public int pinchScaleValue_;

        public bool isBuildTrack_;

        public int buildDownX_;

        public int buildDownY_;

        public bool buildLock_;

        public int touchBuildDragFrame_;

        public bool touchSkip_;

        public bool touchCursorRevision_;

        private int y1_;

        private bool clipFlag;

        private bool clipFlag2;

        /// <summary>
        /// Static, so these timers are shared by every instance.
        /// </summary>
        private static long proTime_;

        private static long drawTime_;

        private static long showDrawTime_;

        public ActionForm() : base(3) {
        }

        /// <summary>
        /// Reports state_, warMode_ and errLine_ as comma-separated values.
        /// </summary>
        public override string ToString() {
            return "ActionForm:" + state_ + "," + warMode_ + "," + errLine_;
        }

        /// <summary>
        /// Rebuilds the battle from apdat_ and lord_ and always returns true. Steps run in this
        /// order: reset the collections, size the tactics tables, build fighters for both sides and
        /// their HP totals (only when lord_ is set), gather villagers_ and reset the formation,
        /// place the camera, lay out the stage chips and buckets, then create the offscreens. The
        /// camera step needs the fighters, because GetHead and GetEnd are read after
        /// ResetFormation.
        /// </summary>
        public override bool Init() {
            base.Init();
            this.loopCounter_ = 0;
            this.frame_ = 0;
            this.fadeType_ = 0;
            this.camX_ = 0;
            this.camY_ = 0;
            this.currentFighter_ = -1;
            this.currentFighterFrame_ = -1;
            this.lastTimeCount_ = -1;
            this.time_ = 0;
            this.fighterId_ = 0;
            // New vectors replace the old ones, so fighters from a previous run stay out of the
            // new battle.
            this.allFighters_ = new FastVector();
            this.fighters_ = new FastVector[3];
            for (int i = 0; i < this.fighters_.Length; i++) {
                this.fighters_[i] = new FastVector();
            }
            this.flights_ = new FastVector();
            this.enemies_ = new FastVector();
            this.players_ = new FastVector();
            this.villagers_ = new battle.Fighter[0];
            this.apdat_.objects_.RemoveAllElements();
            this.script_ = new FastVector();
            this.effects_ = new FastVector();
            this.pop_ = new FastVector();
            this.camX_ = 0;
            this.camY_ = 0;
            this.touchCameraPoint_ = new FastVector();
            this.warMode_ = 0;
            this.doubleCameraX_ = new int[2];
            this.doubleCameraMode_ = false;
            this.warStatementFlag_ = true;
            this.warReadySkip_ = false;
            this.warTurn_ = 0;
            this.damageExplainFrame_ = 0;
            this.lastGameWidth_ = 0;
            this.frameSkip_ = false;
            this.fpsTotal_ = 0;
            this.fpsCount_ = 0;
            this.corpsInfoState_ = 0;
            this.corpsInfoX_ = 0;
            this.corpsInfoY_ = 0;
            this.corpsInfoOpenFrame_ = 0;
            this.corpsInfoSkills_ = JTool.MakeArray<int[][]>(new int[] { 4, 6 });
            this.corpsInfoFighters_ = JTool.MakeArray<int[][]>(new int[] { 4, 6 });
            main.AppData.ArrayInit(this.corpsInfoSkills_, -1);
            // Finds the largest skill type_, starting from 0. With types 0, 2 and 5 it ends at 5,
            // and the increment below makes 6 slots.
            int skillTypeCount = 0;
            for (int j = 0; j < this.apdat_.skillData_.Length; j++) {
                if (this.apdat_.skillData_[j].type_ > skillTypeCount) {
                    skillTypeCount = this.apdat_.skillData_[j].type_;
                }
            }
            skillTypeCount++;
            this.tacticsList_ = JTool.MakeArray<int[][][]>(new int[] { 2, 4, 0 });
            this.tacticsTable_ = JTool.MakeArray<int[][][]>(new int[] { 2, 4, skillTypeCount });
            this.tacticsCurrent_ = JTool.MakeArray<int[][]>(new int[] { 2, 4 });
            this.tacticsFrame_ = JTool.MakeArray<int[][]>(new int[] { 2, 4 });
            this.tacticsIconPosition_ = null;
            this.tacticePowerUpEffect_ = JTool.MakeArray<int[][]>(new int[] { 2, 0 });
            this.shotAsigarus_ = JTool.MakeArray<battle.Fighter[][]>(new int[] { 2, 0 });
            this.shotAsigaruCamera_ = new int[2];
            this.stage_ = this.apdat_.stageData_[this.lord_.field_];
            this.scale_ = 100;
            this.pinchScaleValue_ = 120;
            // All per-side fighter and HP setup is skipped when there is no lord, leaving the war
            // arrays at their fresh defaults.
            if (this.lord_ != null) {
                this.BASELINE = -5;
                this.VIEW_H = this.view_.GetGameHeight() - this.VIEW_Y - 114;
                if (this.lord_.CheckCorpsBattle()) {
                    this.warLords_[0] = this.apdat_.lordGeneral_;
                }
                else {
                    this.warLords_[0] = this.apdat_.lordVillage_;
                }
                this.warLords_[1] = this.lord_;
                main.AppData.ArrayInit(this.warDamage_, 0);
                main.AppData.ArrayInit(this.warDamageFrame_, 0);
                main.AppData.ArrayInit(this.soldierDamage_, 0);
                main.AppData.ArrayInit(this.soldierDamageFrame_, 0);
                main.AppData.ArrayInit(this.soldierPowerShow_, 0);
                this.warWinner_ = -1;
                // Sets the war time and enters the ready phase before any fighter exists.
                this.SetWarTime(0);
                this.ChangeState(0);
                if (this.lord_.CheckCorpsBattle()) {
                    this.apdat_.PlaySe(12);
                }
                // 両軍の軍団兵力を設定。0番目が自分、1番目が敵.
                for (int side = 0; side < 2; side++) {
                    data.LordData lordData = this.warLords_[side];
                    // Zeroes the row, then sets every type to the lord's maximum power for that
                    // type.
                    main.AppData.ArrayInit(this.soldierPower_[side], 0);
                    for (int type = 0; type < this.soldierPower_[side].Length; type++) {
                        this.soldierPower_[side][type] = lordData.GetSoldierPowerMax(type);
                    }
                    if (side == 0) {
                        // 0番目が自分の班 (敵は城兵のデータで対応).
                        for (int forceIndex = 0; forceIndex < this.apdat_.warBattleForce_.Length; forceIndex++) {
                            data.Character member = this.apdat_.characters_[this.apdat_.warBattleForce_[forceIndex]];
                            int soldierType = member.GetSoldierType();
                            // A character whose equipment slot 2 carries flag 512 counts as two
                            // units here. The same test doubles its fighters further down.
                            int unitCount = 1;
                            if (member.GetEquip(2) != null && member.GetEquip(2).Check(512)) {
                                unitCount = 2;
                            }
                            for (int unit = 0; unit < unitCount; unit++) {
                                this.soldierPower_[side][soldierType]++;
                                data.ItemData equip = member.GetEquip(3);
                                // A slot-3 item whose first special value is 1 names a companion
                                // in its second value. The companion adds power to its own soldier
                                // type unless it has flag 8.
                                if (equip != null && equip.equipSpecial_[0] == 1 && !this.apdat_.characters_[equip.equipSpecial_[1]].Check(8)) {
                                    data.Character companion = this.apdat_.characters_[equip.equipSpecial_[1]];
                                    this.soldierPower_[side][companion.GetSoldierType()]++;
                                }
                            }
                        }
                    }
                    // Each row is an id and a count; an id of -1 marks an unused row.
                    int[][] joinCharacters = lordData.GetJoinCharacters();
                    for (int join = 0; join < joinCharacters.Length; join++) {
                        if (joinCharacters[join][0] != -1) {
                            data.Character joinChara = this.apdat_.characters_[joinCharacters[join][0]];
                            for (int count = 0; count < joinCharacters[join][1]; count++) {
                                this.soldierPower_[side][joinChara.GetSoldierType()]++;
                            }
                        }
                    }
                    this.soldierPowerMax_ = main.AppData.ArrayCopy(this.soldierPower_);
                    // 軍団兵力から歩兵作成プラグラムを作成する.
                    FastVector[] soldierLists = new FastVector[4];
                    for (int t = 0; t < soldierLists.Length; t++) {
                        soldierLists[t] = new FastVector();
                    }
                    // Rank soldiers are generated for the enemy side, and for side 0 only in a
                    // corps battle.
                    if (lordData.CheckCorpsBattle() || side == 1) {
                        for (int soldierIndex = 0; soldierIndex < lordData.soldiersChara_.Length; soldierIndex++) {
                            int power = lordData.GetSoldierPowerMax(soldierIndex);
                            if (power <= 0 || lordData.soldiersChara_[soldierIndex] == -1) {
                                continue;
                            }
                            data.Character[] series = data.Character.seriesTable_[lordData.soldiersChara_[soldierIndex]];
                            int soldierCount = 0;
                            // Soldier count scales with power against soldierMax_, with corps
                            // battles using half the share. For example, power 40 with soldierMax_
                            // 20 gives 40*20/200 = 4 in a corps battle and 40*20/100 = 8
                            // otherwise, clamped to 1..soldierMax_.
                            if (lordData.CheckCorpsBattle()) {
                                soldierCount = main.AppData.Clamp(power * lordData.soldierMax_ / 200, 1, lordData.soldierMax_);
                            }
                            else {
                                soldierCount = main.AppData.Clamp(power * lordData.soldierMax_ / 100, 1, lordData.soldierMax_);
                            }
                            if (soldierCount <= 0) {
                                continue;
                            }
                            // Splits the count into front, middle and back ranks: a quarter each
                            // for front and back, rounded down, and the rest in the middle. A
                            // count of 10 gives 2, 6 and 2. Every slot starts at -1, meaning no
                            // level yet.
                            int[][] ranks = new int[][] { new int[soldierCount * 25 / 100], null, new int[soldierCount * 25 / 100] };
                            ranks[1] = new int[soldierCount - ranks[0].Length - ranks[2].Length];
                            for (int rank = 0; rank < ranks.Length; rank++) {
                                main.AppData.ArrayInit(ranks[rank], -1);
                            }
                            // Power below the first level's ratio still yields one first-level
                            // soldier.
                            if (power < series[0].ratioValue_) {
                                soldierLists[soldierIndex].AddElement(new JInteger(series[0].id_));
                            }
                            else {
                                // Spends power raising slots one level per pass, with the front
                                // rank opening first, the middle on the second pass and the back
                                // from the third. A level costs the ratio difference from the
                                // level below, or the full ratio for level 0. With ratios 10, 25,
                                // 45, power 60 and ranks of 1, 2 and 1, the passes leave front at
                                // level 1, middle at levels 1 and 0, back empty, and power 0.
                                int activeRanks = 1;
                                while (power > 0) {
                                    // Exit is only possible once all three ranks are active and a
                                    // whole pass raises nothing, or when power runs out.
                                    bool done = activeRanks >= ranks.Length;
                                    for (int rank = 0; rank < activeRanks; rank++) {
                                        for (int slot = 0; slot < ranks[rank].Length; slot++) {
                                            // Slots already at the last level are skipped.
                                            int next = ranks[rank][slot] + 1;
                                            if (next >= series.Length) {
                                                continue;
                                            }
                                            int cost = 0;
                                            cost = ((next != 0) ? (series[next].ratioValue_ - series[next - 1].ratioValue_) : series[next].ratioValue_);
                                            if (cost <= power) {
                                                power -= cost;
                                                ranks[rank][slot] = next;
                                                done = false;
                                            }
                                        }
                                    }
                                    // Opens one more rank per pass, capped at the three ranks.
                                    activeRanks = main.AppData.ClampMax(activeRanks + 1, ranks.Length);
                                    if (done) {
                                        break;
                                    }
                                }
                                // Emits one id per filled slot, front to back; slots still at -1
                                // add no soldier.
                                for (int rank = 0; rank < ranks.Length; rank++) {
                                    for (int slot = 0; slot < ranks[rank].Length; slot++) {
                                        if (ranks[rank][slot] != -1) {
                                            soldierLists[soldierIndex].AddElement(new JInteger(series[ranks[rank][slot]].id_));
                                        }
                                    }
                                }
                            }
                            // Leftover power buys extra soldiers, each time the highest level
                            // whose ratio still fits. With ratios 10, 25, 45 and power 100 this
                            // adds 45, 45 and then 10. The inner loop stops at the first level too
                            // costly, so it expects ratios in rising order.
                            while (power > 0 && power >= series[0].ratioValue_) {
                                data.Character best = null;
                                for (int level = 0; level < series.Length && power >= series[level].ratioValue_; level++) {
                                    best = series[level];
                                }
                                if (best == null) {
                                    break;
                                }
                                soldierLists[soldierIndex].AddElement(new JInteger(best.id_));
                                power -= best.ratioValue_;
                            }
                        }
                    }
                    // Adds the war-force characters themselves. They use the same two-unit and
                    // companion rules as the power count above, so the lists stay in step with
                    // soldierPower_.
                    if (side == 0) {
                        // 自分の軍団の武将と部隊.
                        for (int forceIndex = 0; forceIndex < this.apdat_.warBattleForce_.Length; forceIndex++) {
                            int charaId = this.apdat_.warBattleForce_[forceIndex];
                            int soldierType = this.apdat_.characters_[charaId].GetSoldierType();
                            int unitCount = 1;
                            if (this.apdat_.characters_[charaId].GetEquip(2) != null && this.apdat_.characters_[charaId].GetEquip(2).Check(512)) {
                                unitCount = 2;
                            }
                            for (int unit = 0; unit < unitCount; unit++) {
                                soldierLists[soldierType].AddElement(new JInteger(charaId));
                                data.ItemData equip = this.apdat_.characters_[charaId].GetEquip(3);
                                if (equip != null && equip.equipSpecial_[0] == 1 && !this.apdat_.characters_[equip.equipSpecial_[1]].Check(8)) {
                                    data.Character companion = this.apdat_.characters_[equip.equipSpecial_[1]];
                                    // A companion with no first formation takes its owner's
                                    // formation_.
                                    if (companion.firstFormation_ == -1) {
                                        companion.formation_ = this.apdat_.characters_[charaId].formation_;
                                    }
                                    soldierLists[companion.GetSoldierType()].AddElement(new JInteger(equip.equipSpecial_[1]));
                                }
                            }
                        }
                    }
                    for (int join = 0; join < joinCharacters.Length; join++) {
                        if (joinCharacters[join][0] != -1) {
                            data.Character joinChara = this.apdat_.characters_[joinCharacters[join][0]];
                            int soldierType = joinChara.GetSoldierType();
                            for (int count = 0; count < joinCharacters[join][1]; count++) {
                                soldierLists[soldierType].AddElement(new JInteger(joinChara.id_));
                            }
                        }
                    }
                    // Turns every id into a fighter: side 1 gets type 1 and side 0 gets type 0.
                    // Each is marked with flag 2 and war mode.
                    for (int listIndex = 0; listIndex < soldierLists.Length; listIndex++) {
                        FastVector list = soldierLists[listIndex];
                        for (int index = 0; index < list.elementCount; index++) {
                            data.Character chara = this.apdat_.characters_[((JInteger)list.elementData[index]).IntValue()];
                            battle.Fighter fighter = new battle.Fighter((side != 0) ? 1 : 0, chara.id_);
                            fighter.flag_ |= 2;
                            fighter.soldierType_ = chara.GetSoldierType();
                            fighter.warMode_ = true;
                            if (lordData.CheckCorpsBattle()) {
                                // 軍団の場合、一定の確率で旗を変更.
                                if (main.AppData.Random(3) == 0) {
                                    fighter.flagNo_ = lordData.flagNo_;
                                }
                                // 忍者や村人は絶対にもともとの忍者や村人の旗のまま.
                                if (this.apdat_.characters_[fighter.chara_].CheckVillage()) {
                                    fighter.flagNo_ = 99;
                                }
                            }
                            this.AddFighter(fighter);
                            if (fighter.type_ == 1) {
                                this.enemies_.AddElement(fighter);
                            }
                            // A pet with flag 8 becomes a type-2 fighter placed 8 behind in x and
                            // 3 in z, facing the same way. The two fighters are linked as each
                            // other's partner.
                            data.Character pet = chara.GetPet();
                            if (pet != null && pet.Check(8)) {
                                battle.Fighter petFighter = new battle.Fighter(2, pet.id_);
                                petFighter.x_ = fighter.x_ - 8f;
                                petFighter.z_ = fighter.z_ - 3f;
                                petFighter.dir_ = fighter.dir_;
                                AddFighter(petFighter);
                                // "パートナー指定"
                                petFighter.partner_ = fighter;
                                fighter.partner_ = petFighter;
                            }
                        }
                    }
                }
                // Runs after both sides are built, so every fighter whose partner has flag 8 gets
                // posture 2.
                for (int index = 0; index < this.allFighters_.elementCount; index++) {
                    battle.Fighter fighter = (battle.Fighter)this.allFighters_.elementData[index];
                    if (fighter.partner_ != null && fighter.partner_.GetCharacter().Check(8)) {
                        fighter.posture_ = 2;
                    }
                }
                for (int index = this.allFighters_.elementCount - 1; index >= 0; index--) {
                    battle.Fighter fighter = (battle.Fighter)this.allFighters_.elementData[index];
                    if (fighter.CheckRideOn()) {
                        this.players_.RemoveElement(fighter);
                        this.enemies_.RemoveElement(fighter);
                    }
                }
                // 全ファイターの行動座標・攻撃範囲・ソルジャーのHP設定.
                this.warGrid_ = JTool.MakeArray<FastVector[][]>(new int[] {
                    (this.stage_.distance_ + 10 - 1) / 10, // 10 x 10.
                    (this.stage_.lines_ * 15 + 10 - 1) / 10
                });
                // Sums hit points of non-riding fighters into [side][soldier type]. Any type_
                // other than 0, including pets, counts under index 1.
                main.AppData.ArrayInit(this.soldierHpBegin_, 0);
                for (int index = 0; index < this.allFighters_.elementCount; index++) {
                    battle.Fighter fighter = (battle.Fighter)this.allFighters_.elementData[index];
                    if (!fighter.CheckRideOn()) {
                        int sideIndex = (fighter.type_ != 0) ? 1 : 0;
                        this.soldierHpBegin_[sideIndex][fighter.soldierType_] += fighter.hp_;
                    }
                }
                this.soldierHp_ = main.AppData.ArrayCopy(this.soldierHpBegin_);
                // 軍団兵力最高のキャラクター決定.
                for (int side = 0; side < 2; side++) {
                    // Picks each side's talker by score. Not having flag 128 adds 1000 to the
                    // ratio, the sum is multiplied by 100, and a type bonus is added (4, 1, 2, 3
                    // for types 0 to 3). Ratio 30 without flag 128 on type 0 scores 103004. A
                    // character of type_ 3 is divided back by 100, losing the bonus, so it scores
                    // 1030. The first highest score wins ties.
                    FastVector list = ((side != 0) ? this.enemies_ : this.players_);
                    int bestScore = int.MinValue;
                    data.Character best = null;
                    for (int index = 0; index < list.elementCount; index++) {
                        battle.Fighter fighter = (battle.Fighter)list.elementData[index];
                        data.Character chara = fighter.GetCharacter();
                        int score = chara.ratioValue_;
                        if (!chara.Check(128)) {
                            score += 1000;
                        }
                        score *= 100;
                        if (fighter.soldierType_ == 0) {
                            score += 4;
                        }
                        if (fighter.soldierType_ == 1) {
                            score++;
                        }
                        if (fighter.soldierType_ == 2) {
                            score += 2;
                        }
                        if (fighter.soldierType_ == 3) {
                            score += 3;
                        }
                        if (chara.type_ == 3) {
                            score /= 100;
                        }
                        if (bestScore < score) {
                            bestScore = score;
                            best = chara;
                        }
                    }
                    this.warLords_[side].talker_ = best.id_;
                }
            }
            // Collects side 0 fighters whose character is in warBattleForce_, in force order. Both
            // units of a two-unit character are kept.
            java.util.Vector vector = new java.util.Vector();
            for (int forceIndex = 0; forceIndex < this.apdat_.warBattleForce_.Length; forceIndex++) {
                int charaId = this.apdat_.warBattleForce_[forceIndex];
                for (int index = 0; index < this.fighters_[0].elementCount; index++) {
                    battle.Fighter fighter = (battle.Fighter)this.fighters_[0].elementData[index];
                    if (fighter.chara_ == charaId) {
                        vector.AddElement(fighter);
                    }
                }
            }
            this.villagers_ = new battle.Fighter[vector.Size()];
            for (int index = 0; index < this.villagers_.Length; index++) {
                this.villagers_[index] = (battle.Fighter)vector.ElementAt(index);
            }
            this.ResetFormation();
            // Two-unit characters' fighters are switched to state 2 after ResetFormation.
            for (int index = 0; index < this.villagers_.Length; index++) {
                battle.Fighter fighter = this.villagers_[index];
                data.Character chara = fighter.GetCharacter();
                if (chara.GetEquip(2) != null && chara.GetEquip(2).Check(512)) {
                    fighter.ChangeState(2);
                }
            }
            // The camera starts from the rear fighter, but at least 120 behind the head, then
            // moves 40 further back. With head 500 and end 450 the rear becomes 380 and camX_ 340.
            int headX = (int)this.GetHead().x_;
            int endX = (int)this.GetEnd().x_;
            endX = main.AppData.ClampMax(headX - 120, endX);
            this.camX_ = endX - 40;
            FastVector chips = new FastVector();
            // One bucket per 60 units of distance, rounded up: distance 250 gives 5.
            FastVector[] bsp = new FastVector[(this.stage_.distance_ + 60 - 1) / 60];
            for (int index = 0; index < bsp.Length; index++) {
                bsp[index] = new FastVector();
            }
            data.StageData stageData = this.stage_;
            int[][][] objects = stageData.objects_;
            int[][][] referTable = stageData.referTable_;
            int[][] roadList = stageData.roadList_;
            int margin = this.VIEW_W * 3;
            for (int layer = 0; layer < objects.Length; layer++) {
                for (int road = 0; road < roadList.Length; road++) {
                    // Empty entries place nothing; a first value of -1 means the entry is read
                    // from referTable_ instead.
                    if (objects[layer][road].Length == 0) {
                        continue;
                    }
                    int[] chip = objects[layer][road];
                    if (chip[0] == -1) {
                        chip = referTable[layer][road];
                    }
                    // Road rows give a start x in index 1 and a length in index 2, which bound
                    // where chips may land.
                    int startX = roadList[road][1];
                    int endLimit = startX + roadList[road][2];
                    data.StageObjectData objectData = this.apdat_.stageObjectData_[chip[0]];
                    bool ignoreSlope = objectData.Check(2);
                    int interval = chip[3];
                    // A chip interval of 0 on an object with flag 4 repeats at the object's width.
                    // Any interval above 0 tiles the object along the road.
                    if (interval == 0 && objectData.Check(4)) {
                        interval = objectData.width_;
                    }
                    // A repeating object carries on across following roads whose entries are -1
                    // references. Those roads are consumed here through road++ so they are not
                    // laid out again.
                    if (interval > 0) {
                        for (int nextRoad = road + 1; nextRoad < roadList.Length; nextRoad++) {
                            if (objects[layer][nextRoad].Length > 0 && objects[layer][nextRoad][0] == -1) {
                                endLimit = roadList[nextRoad][1] + roadList[nextRoad][2];
                            }
                            else {
                                break;
                            }
                            road++;
                        }
                    }
                    // Pulls the end in for scrolled layers: end 2000, margin 720 and scroll 2 give
                    // 1280/2+720 = 1360.
                    endLimit = (endLimit - margin) / objectData.scroll_ + margin;
                    int x = startX + chip[1];
                    while (true) {
                        // From index 4 the chip holds x offset and z pairs, each placing one copy
                        // per repeat.
                        for (int p = 4; p < chip.Length; p += 2) {
                            int chipX = x + chip[p];
                            if (chipX < startX || endLimit <= chipX) {
                                continue;
                            }
                            // The ground under the chip is the stage object of the road found at
                            // that x.
                            data.StageObjectData ground = this.apdat_.stageObjectData_[this.GetRoad(chipX)[0]];
                            // Only layers with scroll 1 or less react to slopes. On a rising or
                            // falling road an object without a matching slope variant, and without
                            // flag 2, is left out.
                            if (objectData.scroll_ <= 1 && ground.altitude_ != 0 && !ignoreSlope && (ground.altitude_ <= 0 || objectData.slopeUp_ == -1) && (ground.altitude_ >= 0 || objectData.slopeDown_ == -1)) {
                                continue;
                            }
                            int objectId = objectData.id_;
                            int height = 0;
                            int z = chip[p + 1];
                            if (ground.altitude_ > 0 && objectData.slopeUp_ != -1) {
                                objectId = objectData.slopeUp_;
                            }
                            if (ground.altitude_ < 0 && objectData.slopeDown_ != -1) {
                                objectId = objectData.slopeDown_;
                            }
                            data.StageObjectData placed = this.apdat_.stageObjectData_[objectId];
                            // A chip z of 0 takes the z from the placed object's coord_; any other
                            // value is used as given.
                            if (chip[2] == 0) {
                                z += placed.coord_[1];
                            }
                            else {
                                z += chip[2];
                            }
                            int[] chipData = new int[] { objectId, chipX, z, height, 0 };
                            chips.AddElement(chipData);
                            // The bounding box is scaled by the layer's scroll before bucketing.
                            // The left edge is widened by the margin, and both ends are clamped
                            // into the bucket range, so objects off either end still land in the
                            // first or last bucket.
                            int left = (chipX + placed.brect_[0] - margin) * objectData.scroll_;
                            int right = (chipX + placed.brect_[0] + placed.brect_[2]) * objectData.scroll_;
                            int first = main.AppData.Clamp(left / 60, 0, bsp.Length - 1);
                            int last = main.AppData.Clamp(right / 60, 0, bsp.Length - 1);
                            for (int cell = first; cell <= last; cell++) {
                                bsp[cell].AddElement(chipData);
                            }
                        }
                        // Advances to the next repeat, ending at the first x at or past the end.
                        // Non-repeating chips run once.
                        if (interval == 0 || endLimit <= (x += interval)) {
                            break;
                        }
                    }
                }
            }
            // Copies the vectors into plain arrays; bucket entries still share the chip records.
            this.stageChips_ = new int[chips.elementCount][];
            for (int index = 0; index < this.stageChips_.Length; index++) {
                this.stageChips_[index] = (int[])chips.elementData[index];
            }
            this.bspList_ = new int[bsp.Length][][];
            for (int cell = 0; cell < this.bspList_.Length; cell++) {
                this.bspList_[cell] = new int[bsp[cell].elementCount][];
                for (int index = 0; index < this.bspList_[cell].Length; index++) {
                    this.bspList_[cell][index] = (int[])bsp[cell].elementData[index];
                }
            }
            // Tactics are refreshed only after the fighters exist.
            this.UpdateTactics();
            this.showDate_ = this.date_;
            // An offscreen left by an earlier Init is disposed before a new one replaces it. Both
            // new offscreens share GameScreenLayout.
            if (this.apdat_.offGameScreen_ != null) {
                this.apdat_.offGameScreen_.Dispose();
            }
            this.apdat_.offGameScreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(this.RenderGameScreen), null, new Offscreen.GetLayoutMethod(this.GameScreenLayout), 0);
            this.apdat_.offScreenBottomBar_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(this.RenderGameScreenB), null, new Offscreen.GetLayoutMethod(this.GameScreenLayout), 0);
            this.system_managed_fighters_ = new battle.Fighter[this.allFighters_.elementCount];
            for (int index = 0; index < this.allFighters_.elementCount; index++) {
                this.system_managed_fighters_[index] = (battle.Fighter)this.allFighters_.elementData[index];
            }
            // Restores the orientation kept in the system save at index 12.
            this.app_.SetOrientation(this.apdat_.sysSave_.ints[12]);
            // Writes back the current touch value for this key, with 0 as the fallback when none
            // is stored.
            this.SetTouchValue(393216, this.GetTouchValue(393216, 0));
            return true;
        }

        /// <summary>
        /// Static, so shared by every instance.
        /// </summary>
        private static int drawCheckCount_ = 1;

        /// <summary>
        /// The static scratch lists here are shared by every instance; updateTactics_list holds 10
        /// slots.
        /// </summary>
        private static int[] updateTactics_list = new int[10];

        private int[] getScaleRange_tmp = new int[2];

        private static FastVector updateTactics_result = new FastVector();

        private static int[] getFormationPosition_tmp = new int[2];

        /// <summary>
        /// Each row gives slot order for 1 to 5 members, starting at the centre slot 2 and then
        /// moving outwards: 1, 3, 0, 4. POSITIONS2 does the same for up to 3 slots, starting at
        /// slot 1.
        /// </summary>
        internal int[][] POSITIONS = new int[][] { new int[] { 2 }, new int[] { 2, 1 }, new int[] { 2, 1, 3 }, new int[] { 2, 1, 3, 0 }, new int[] { 2, 1, 3, 0, 4 } };

        internal int[][] POSITIONS2 = new int[][] { new int[] { 1 }, new int[] { 1, 0 }, new int[] { 1, 0, 2 } };

        /// <summary>
        /// Fixed room for 10 fighters.
        /// </summary>
        public battle.Fighter[] checkFighters_ = new battle.Fighter[10];

        internal FastVector touchCameraPoint_ = new FastVector();

        /// <summary>
        /// Two-entry buffer that is reused, not reallocated per call.
        /// </summary>
        internal int[] getGrid_result = new int[2];
    }
}
