/*
 * The partial class holds the game screen's state: a numeric mode in state_, plus fields for each
 * mode (building, road building, demolition, relocation, capture, world map, casket) and for the
 * camera, touch and scaling. Init runs on each entry to the form. Its first-time block, guarded by
 * init_, clears flagged script checks, reloads the seasonal chip textures, restores the cursor and
 * resets timers and scale. It then rebuilds the game offscreen around RenderGameScreen,
 * StaticRender and GameScreenLayout, chooses the starting mode, and applies any pending war result
 * and returning battle force. StaticRender draws the map or the world map and lowers
 * resetOffscreen_, which ResetOffscreen raises.
 */
using bririlin.unity.graphics;
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.io;
using main;
using data;
using game;
using java.util;
using bririlin.unity.m3d4.intf3d;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.m3d4;

namespace form
{
    public partial class GameForm : MyFormBase
    {
        // モード
        public const int STATE_MAIN = 0; // メインモード
        /// <summary>
        /// Mode values held in state_ and passed to ChangeState; StaticRender draws the map for
        /// modes 0 to 6 and 11 to 14, and sends the world modes 7 to 10 to its world branch.
        /// </summary>
        public const int STATE_BUILD = 1; // 建築モード
        public const int STATE_BUILD_ROAD = 2; // 道路建築モード
        public const int STATE_DESTRUCT = 3; // 取壊しモード
        public const int STATE_REPLACE = 4; // 配置転換モード
        public const int STATE_CATCH = 5; // 捕獲モード
        public const int STATE_TERRITORY = 6; // 領地通知モード
        public const int STATE_WORLD = 7; // 世界地図
        public const int STATE_WORLD_OPEN = 8; // 世界イベント開始モード
        public const int STATE_WORLD_APPEAR = 9; // 世界領主出現モード
        public const int STATE_WORLD_ANIMAL = 10; // 世界地域通知モード
        public const int STATE_CAPTURE = 11; // 侵略開始モード
        public const int STATE_JOIN = 12; // 参加届モード
        public const int STATE_CASKET = 13; // 宝箱モード
        /// <summary>
        /// Although numbered last, this mode is in StaticRender's map-mode list, like
        /// STATE_TERRITORY.
        /// </summary>
        public const int STATE_TERRITORY_ENABLE = 14; // 領地通知モードＦＯＲスキップ

        // State

        public int state_;

        // 建築モード
        private int buildNo_; // 建築物のID
        private int buildFrame_;
        private bool[][] buildPermissions_;
        private int[][] buildPerInfo_;
        private int constructBlinkWait_;

        private bool[][] buildAreaPermissions_;

        public int buildEffectX_; // 建築エフェクトＸ
        public int buildEffectY_; // 建築エフェクトＹ
        public int buildEffectWait_; // 建築エフェクトウエイト

        // 道路建築
        private int buildRoadStartX_; // 建設開始地点
        private int buildRoadStartY_;

        // 配置転換
        private int replaceFromX_; // 配置転換開始地点
        private int replaceFromY_;

        // 建設回転
        private bool buildRotate_; // 建設回転
        private int buildTouchFrame_; // 建設タッチフレーム

        // 取壊し
        private int destructRoadModel_; // 撤去した街道
        private MapChip expandLotChip_; // 開拓地マップチップ
        private int[] expandLotArea_; // 開拓地の範囲
        private int[] expandLotCam_; // 開拓地の画面位置
        public const int BOTTOM_INFO_BAR = 0; // 下情報バー

        // カーソル移動
        private int camX_;
        private int camY_;
        private int qCamX_; // 前回のカメラ位置
        private int qCamY_;
        public float cursorAccel_ = 1;

        private int cursorPressCnt_; // カーソル押下カウント

        // カメラ演出
        private int cursorHideWait_; // カーソルを消すまでのウエイト
        private const int CURSOR_HIDE_WAIT = 40; // カーソルを消すまでのウエイト

        // 領主にフォーカスを合わせる
        public Human focus_; // フォーカスするヒューマン
        public bool trackingFocus_; // フォーカス追尾
        private int focusWait_; // フォーカス追加の通常バージョン

        // キャプチャ
        public Human catchHuman_; // キャプチャされたヒューマン
        public MapChip catchMapChip_; // キャプチャされたチップ
        private int catchFrame_; // キャプチャフレーム
        private int catchStartCursorX_;
        private int catchStartCursorY_;

        // シーズンを数えるために使う
        public int offSeason_; // 最後に通信したシーズン
        public int offYear_; // 最後に通信したシーズン
        public int offMonth_; // 最後に通信したシーズン
        public int offWeek_; // 最後に通信したシーズン

        public long offMoney_; // 最後に通信したときのお金

        // スクリプト
        public FastVector script_; // スクリプト

        // スクリプトで動かしているシーンか
        public bool sceneMode_;

        // スクリプトによるシーン中断の状態
        private int errFunc_, errLine_;

        // スクリプトを使った処理を排他するためのタイマー
        public const int SCR_EVENT = 0; // スクリプト
        public const int SCR_WAIT = 1; // ウエイト
        public const int SCR_SCENE = 2; // シーン
        public const int SCR_FADE = 3; // フェード
        public const int SCR_CHANGE_FORM = 4; // フォーム変更
        public const int SCR_SPECIAL = 5; // 特殊なイベント（共同押印など）

        // メニュー
        public SubForm menu_;

        // 汎用タイマー
        public int frame_;

        // ループを数える
        public int loopCounter_;

        // シーズン表示
        public int seasonFrame_;

        // フォーム遷移時に実行する一度きりの初期化
        private bool init_;

        // 領地の情報
        private TerritoryData territory_;

        // フェード
        private int fadeFrame_;
        /// <summary>
        /// Holds FADE_NONE, FADE_IN or FADE_OUT; the first-time block of Init sets FADE_NONE.
        /// </summary>
        private int fadeType_;
        public const int FADE_NONE = -1;
        public const int FADE_IN = 0;
        public const int FADE_OUT = 1;

        // 世界地図画面がやってきた
        public int worldCursorX_, worldCursorY_;
        public int worldFocusId_; // フォーカスするＬＯＲＤ名
        public int worldFocusFrame_; // フォーカスするフレーム

        public int worldCamX_, worldCamY_;
        public int[][] worldSoldier_; // 世界地図で現在表示している兵士

        public LordData openLord_; // 世界イベントを開くＬＯＲＤ
        public int worldOpenMode_; // イベント世界開放モード
        public const int WORLDOPENMODE_FALL = 0; // 侵略される
        public const int WORLDOPENMODE_CAPTURE = 1; // 侵略する
        public const int WORLDOPENMODE_CASKET = 2; // 宝箱を取った
        public const int WORLDOPENMODE_CASKET_GET = 3; // アイテム入手前
        public const int WORLDOPENMODE_CASKET_FIN = 4; // アイテム捕得
        public int[][] worldOpenCasket_; // 宝箱演出
        public int worldOpenCasketIndex_; // 宝箱の現在位置
        public int worldFreeChara_; // 浮遊する世界の魂
        public int worldMarkLord_; // 領地マークを表示中のＬＯＲＤ
        public int worldMarkFrame_; // 領地マークが現れるフレーム
        public bool worldMarkLordSelect_; // 領地に触ったかどうか

        public int[] worldUpdateSoldiers_ = new int[4];

        public int[] worldBeginCursor_ = new int[2];
        public int[] worldEndCursor_ = new int[2];
        private TerritoryData captureTerritory_; // 侵略開始で選ばれているエリア



        public int[] i4_ = new int[4];

        private int casketMode_; // 宝箱モード
        private MapChip casket_; // 宝箱
        /// <summary>
        /// Percentage factor: Init starts it at 100, and GameScreenLayout multiplies the view's
        /// scale ratio by scale_ / 100, so 100 leaves that ratio unchanged; the first-time block
        /// also sets the world pair to 100 and 120.
        /// </summary>
        public int scale_; // 拡縮
        public int pinchScaleValue_; // ピンチによるスケーリング

        public int worldScale_; // 拡縮
        public int worldPinchScaleValue_; // ピンチによるスケーリング

        public const int PINCH_SACLE_PADDING = 40;

        const int DLGID_TESTLIMIT = 100; // テスト制限ダイアログ

        /// <summary>
        /// Raised by Init and ResetOffscreen and lowered at the end of every StaticRender call.
        /// </summary>
        private bool resetOffscreen_;

        public bool isBuildTrack_;
        public int buildDownX_;
        public int buildDownY_;
        public bool buildLock_;

        public int touchBuildDragFrame_; // タッチが移動した場合
        public bool touchSkip_;
        public bool touchCursorRevision_;
        public MapChip touchChip_;

        public int backColor_ = Graphics.GetColorOfRGB(255, 0, 255);

        public int skyColor_ = Graphics.GetColorOfRGB(29, 48, 113);

        public bool autoSave_;

        public int qWorldCamX_;
        public int qWorldCamY_;

        public int qWorldCursorX_;
        public int qWorldCursorY_;

        public int offWorldFocusId_;

        /// <summary>
        /// Mode to enter on the next Init; -1 means none and gives STATE_MAIN. Init drops a world
        /// mode here when apdat_.Check(16) is false, and always puts the field back to -1 after
        /// use.
        /// </summary>
        public int initState_ = -1;

        public int qGameWidth;

        // カメラの移動量
        public int offX;
        public int offY;

        internal long lastKeyTime_;
        internal long diffKeyTime_;

        // 始めてタッチした時にカーソルを移動だけさせるフレーム
        internal bool touchDragCamera_;
        internal Vector3D touchCameraSpeed_ = new Vector3D();
        internal Vector3D touchCameraDecimal_ = new Vector3D();
        internal FastVector touchCameraPoint_ = new FastVector();
        internal bool touchBuildDrag_;

        public GameForm()
            : base(2)
        {
        }

        /// <summary>
        /// Fifteen pairs, as many as the STATE_ constants; each entry written as new int[2] is a
        /// pair of zeros.
        /// </summary>
        static readonly int[][] softLabels_ = new int[][] { new int[] { 0, 4 }, new int[]{ 0, 2 }, new int[] { 0, 2 }, new int[] { 0, 2 },  new int[] { 0, 2 }, new int[2 ], new int[2 ], new int[] { 2, 4 }, new int[2], new int[2], new int[2], new int[2], new int[2], new int[2], new int[2] };

        public static int VIEW_X = 0;
        public static int VIEW_Y = 24;
        public static int VIEW_W = 240;
        /// <summary>
        /// Evaluated once at static initialization: 240 - 24 = 216. Changing VIEW_Y later leaves
        /// VIEW_H at 216.
        /// </summary>
        public static int VIEW_H = 240 - VIEW_Y;

        public override string ToString()
        {
            // Reports the mode and the stored script interruption position, e.g. "GamemForm:1,0,0"
            // in build mode with no interruption.
            return "GamemForm:" + state_ + "," + errFunc_ + "," + errLine_;
        }

        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// フォーム遷移時に実行する一度きりの初期化
        /// </summary>
        /// <returns>状態</returns>
        ///------------------------------------------------------------------------------------------
        public override bool Init()
        {
            // The base initialization runs before anything here touches apdat_ or the offscreens.
            base.Init();

            Offscreen.SetLowDepthScaling(10.24f);


            // init_ is set only at the very end of Init, so this block runs on the first entry
            // alone. Later entries keep the cursor, timers, scale and script list.
            if (init_ == false)
            {

                // イベント例外を処理
                if (apdat_.save_.ints[0] == 1)
                {
                    // With save slot 0 at 1, each check entry from row 1 onward (row 0 is skipped)
                    // that CheckNotFind reports gets CheckTerm. Popups and objects are then
                    // cleared and the slot goes back to 0, so this cleanup happens once per
                    // flagged save.
                    for (int i = 1; i < apdat_.checkScriptData_.Length; i++)
                    {
                        for (int j = 0; j < apdat_.checkScriptData_[i].Length; j++)
                        {
                            BaseData cdata = apdat_.checkScriptData_[i][j];
                            if (cdata.CheckNotFind())
                            {
                                cdata.CheckTerm();
                            }
                        }
                    }
                    apdat_.popupMessages_.RemoveAllElements();
                    apdat_.objects_.RemoveAllElements();
                    apdat_.save_.ints[0] = 0;
                }

                // Slot 1 of the chip resources is disposed and nulled before the reload, so the
                // previous season's resource is not kept.
                if (apdat_.resChip_[1] != null) apdat_.resChip_[1].Dispose();
                apdat_.resChip_[1] = null;
                // The season comes from save slot 6 and names the info file. A season value of 2
                // gives "img2.inf".
                apdat_.loadedChipResourceSeason_ = apdat_.GetSeason(apdat_.save_.ints[6]);
                apdat_.resChip_[1] = new ResourceManager("img" + apdat_.loadedChipResourceSeason_ + ".inf", null, null, null, null, null, null);
                apdat_.resChip_[1].Load(RecordStore.ReadRecord(1, 6), 3); // テクスチャ

                // サブメニュー作成
                if (menu_ == null)
                {
                    // Created once; the same submenu object is kept across later entries.
                    menu_ = new SubForm(2, 5, 25);
                }


                // Cursor position is restored from save slots 9 and 10.
                SetCursor(apdat_.save_.ints[9], apdat_.save_.ints[10]);

                seasonFrame_ = int.MaxValue;
                loopCounter_ = 0;
                frame_ = 0;
                fadeType_ = FADE_NONE;
                // A fresh list replaces any script left from an earlier session of the form.
                script_ = new FastVector();
                // Objects are cleared here even when the flagged-save branch above did not run.
                apdat_.objects_.RemoveAllElements();
                apdat_.map_.UpdateAlpha();
                scale_ = 100;
                pinchScaleValue_ = 120;


                worldScale_ = 100;
                worldPinchScaleValue_ = 120;

                // Screen orientation comes from system save slot 12.
                app_.SetOrientation(apdat_.sysSave_.ints[12]);

                SetTouchValue(393216, GetTouchValue(393216, 0));
            }

            // Runs on every entry, unlike the SetCursor call inside the first-time block.
            ResetCursor();

            // オフスクリーン作成
            if (apdat_.offGameScreen_ != null)
            {
                // Both offscreens are disposed before the game screen offscreen is recreated; only
                // offGameScreen_ is built again in this method.
                apdat_.offGameScreen_.Dispose();
            }
            if (apdat_.offScreenBottomBar_ != null)
            {
                apdat_.offScreenBottomBar_.Dispose();
            }
            // Static content is drawn by StaticRender and the rest by RenderGameScreen, and
            // GameScreenLayout sizes the buffer.
            apdat_.offGameScreen_ = Offscreen.CreateOffscreen(
                    new Offscreen.RenderMethod(RenderGameScreen), new Offscreen.RenderMethod(StaticRender), new Offscreen.GetLayoutMethod(GameScreenLayout), 0);

            // Cached camera and cursor positions are marked with int.MaxValue before the first
            // frame, for both the map and the world views.
            resetOffscreen_ = true;
            ResetOffscreen();
            ResetOffscreenWorld();

            if (initState_ != -1)
            {
                // A pending world mode is dropped unless apdat_.Check(16) holds, which falls back
                // to STATE_MAIN.
                if (CheckWorldMode(initState_) && apdat_.Check(16) == false)
                {
                    initState_ = -1;
                }
            }

            if (initState_ != -1)
            {
                ChangeState(initState_);
            }
            else
            {
                ChangeState(STATE_MAIN);
            }
            initState_ = -1;

            // warResultLord_ other than -1 marks a pending war result. For lord types 0 and 3 both
            // warResultLord_ and warLord_ are cleared afterwards. Other types leave them
            // untouched, and the battle force block below needs warLord_ at -1.
            if (apdat_.warResultLord_ != -1)
            {
                LordData lord = apdat_.lordData_[apdat_.warResultLord_];
                if (lord.type_ == 0)
                {
                    // Result 1 runs event 135 only if it has not run before. Result 0 opens the
                    // first territory owned by the lord.
                    if (apdat_.warResult_ == 1)
                    {
                        if (apdat_.CheckAlreadyEvent(135) == false)
                        {
                            apdat_.ExecEvent(135);
                        }
                    }
                    else if (apdat_.warResult_ == 0)
                    {
                        TerritoryData td = null;
                        // The search stops at the first territory owned by the lord, in array
                        // order.
                        for (int i = 0; i < apdat_.territoryData_.Length; i++)
                        {
                            if (apdat_.territoryData_[i].lord_ == apdat_.warResultLord_)
                            {
                                td = apdat_.territoryData_[i];
                                break;
                            }
                        }
                        OpenTerritory(td.id_);
                    }
                    apdat_.warResultLord_ = -1;
                    apdat_.warLord_ = -1;
                }
                else if (lord.type_ == 3)
                {
                    // Type 3 branch: the lord's win script and the imperial data are looked up
                    // first. Result 0 pays the bonus and rewards; any other result runs event 159
                    // only.
                    int[][] s = lord.GetWinScript();
                    ImperialData im = apdat_.SearchImperial();
                    if (apdat_.warResult_ == 0)
                    {
                        int bonus = apdat_.GetImperialBonus();
                        apdat_.ExecEvent(165);
                        // Items with flag 512 go through the fullFlag check. The flag stays true
                        // only when the item has no stock and no village character holds it in
                        // equip slot 2. Then event 193 runs; otherwise a fixed 100000 is announced
                        // and event 191 gets both amounts.
                        if (im != null && im.bonusItem_ != -1 && apdat_.itemData_[im.bonusItem_].Check(512) == true)
                        {
                            bool fullFlag = true;
                            ItemData bi = apdat_.itemData_[im.bonusItem_];
                            if (bi.stock_ > 0)
                            {
                                fullFlag = false;
                            }
                            // Only equip slot 2 of village characters is checked, and the loop
                            // stops at the first match.
                            for (int j = 0; j < apdat_.characters_.Length; j++)
                            {
                                if (apdat_.characters_[j].CheckVillage() && apdat_.characters_[j].equip_[2] == bi.id_)
                                {
                                    fullFlag = false;
                                    break;
                                }
                            }
                            if (fullFlag == true)
                            {
                                apdat_.ExecEvent(193);
                            }
                            else
                            {
                                apdat_.AddPopupMessage(0, LT("お金『<co=0,0,200><0></co>』を入手", YEN(100000)));
                                apdat_.ExecEvent(191, YEN(bonus) + "\t" + YEN(100000), new int[] { bonus, 100000 }
                                    );
                            }
                        }
                        else
                        {
                            // Category 8 adds stock and calls Find. Category 9 runs the item's
                            // script instead of adding stock. Other categories add stock and post
                            // a popup prefixed with the equip position name when the item is
                            // equipment.
                            if (im != null && im.bonusItem_ != -1)
                            {
                                ItemData bi = apdat_.itemData_[im.bonusItem_];
                                if (bi.category_ == 8)
                                {
                                    bi.stock_ += im.bonusItemNum_;
                                    bi.Find();
                                }
                                else if (bi.category_ == 9)
                                {
                                    apdat_.ExecuteScript(bi.execsScript_, true, null, null, 0);
                                }
                                else
                                {
                                    bi.stock_ += im.bonusItemNum_;

                                    string equipst = string.Empty;
                                    if (bi.CheckEquip())
                                    {
                                        equipst = Character.EQUIPNAME_LONG[bi.GetEquipPosition()];
                                    }
                                    // One item uses the short message. A count of 3 for a
                                    // non-equipment item gives an empty prefix and the counted
                                    // message with 3.
                                    if (im.bonusItemNum_ == 1)
                                    {
                                        apdat_.AddPopupMessage(0, LT("<0>『<co=0,0,200><1></co>』を入手", equipst + "\t" + bi.name_));
                                    }
                                    else
                                    {
                                        apdat_.AddPopupMessage(0, LT("<0>『<co=0,0,200><1></co>を<co=0,0,200><2>個</co>』入手", equipst + "\t" + bi.name_ + "\t" + im.bonusItemNum_));
                                    }
                                }
                            }
                            else if (im != null && im.bonusItem_ == -1)
                            {
                                apdat_.AddPopupMessage(0, LT("お金『<co=0,0,200><0></co>』を入手", YEN(im.bonusItemNum_)));
                            }
                            // The event follows the reward kind: 160 with the item name, 191 with
                            // the money amount, or 158 with only the bonus when no imperial data
                            // was found.
                            if (im != null && im.bonusItem_ != -1)
                            {
                                apdat_.ExecEvent(160, YEN(bonus) + "\t" + apdat_.itemData_[im.bonusItem_].name_, new int[] { bonus });
                            }
                            else if (im != null && im.bonusItem_ == -1)
                            {
                                apdat_.ExecEvent(191, YEN(bonus) + "\t" + YEN(im.bonusItemNum_), new int[] { bonus, im.bonusItemNum_ }
                                    );
                            }
                            else
                            {
                                apdat_.ExecEvent(158, YEN(bonus), new int[] { bonus });
                            }
                        }
                        // The lord's win script runs after the reward events, and only when
                        // non-empty, with the bonus as text and as an integer argument.
                        if (s.Length > 0)
                        {
                            apdat_.ExecuteScript(s, true, YEN(bonus), new int[] { bonus }, 0);
                        }
                        // Save slot 40 counts these results. The system record in long slot 4
                        // keeps the highest count, with save string 0 beside it: a record of 5 and
                        // a new count of 6 store 6 and the current save's string.
                        apdat_.save_.ints[40]++;
                        apdat_.lordImperial_.ResetImperialCorps();
                        if(apdat_.sysSave_.lngs[4]<apdat_.save_.ints[40])
                        {
                            apdat_.sysSave_.lngs[4] = apdat_.save_.ints[40];
                            apdat_.sysSave_.strs[2] = apdat_.save_.strs[0];
                        }
                    }
                    else
                    {
                        apdat_.ExecEvent(159);
                    }
                    apdat_.warResultLord_ = -1;
                    apdat_.warLord_ = -1;
                }
            }

            // Runs only when no war is pending (warLord_ at -1) and forces are waiting. Each
            // member is spawned at a random type 4 chip and sent home or to an entrance. The list
            // is then emptied so this runs once.
            if (apdat_.warLord_ == -1 && apdat_.warBattleForce_.Length > 0)
            {
                // 支配戦争
                for (int i = 0; i < apdat_.warBattleForce_.Length; i++)
                {

                    Character c = apdat_.characters_[apdat_.warBattleForce_[i]];

                    c.ChangeState(2);

                    Building[] roads = apdat_.map_.GetTypeMapChips(4);
                    // Any type 4 chip can be chosen; the facing starts as 2 and becomes 0 when
                    // that chip's row index is above 0.
                    int r = AppData.Random(roads.Length);
                    Building road = roads[r];
                    int[] location = apdat_.GetCellCenter((int)road.mapchip_.xi_, (int)road.mapchip_.yi_);
                    int d = 2;
                    if (road.mapchip_.yi_ > 0)
                    {
                        d = 0;
                    }
                    Human human = apdat_.CreateHuman(0, c.id_);
                    // A house whose current human has the same character index is rebound to the
                    // new human, so AddCommandReturnHome below has a house to go to.
                    for (int j = 0; j < apdat_.map_.modelTypeTable_[1].Size(); j++)
                    {
                        Building house = (Building)apdat_.map_.modelTypeTable_[1].ElementAt(j);
                        if (house.human_ != null && house.human_.characterIndex_ == human.characterIndex_)
                        {
                            house.human_ = human;
                            human.house_ = house;
                            break;
                        }
                    }
                    human.SetPosition(location[0], location[1], d);
                    human.ChangeState(1);
                    // Starts are staggered by ten per member: the third (i = 2) waits 20 before
                    // changing state.
                    human.AddCommandWait(i * 10);
                    human.AddCommandState(0);
                    if (human.house_ != null)
                    {
                        human.AddCommandReturnHome();
                    }
                    else
                    {
                        // Without a house, the human walks to the chip in the entrance's row at
                        // the spawn chip's column, then to a point offset from the entrance chip's
                        // center.
                        int[] select = apdat_.map_.entrance_[AppData.Random(apdat_.map_.entrance_.Length)];
                        MapChip c1 = apdat_.map_.mapchips_[select[1]][(int)road.mapchip_.xi_];
                        MapChip c2 = apdat_.map_.mapchips_[select[1]][select[0]];
                        location = c2.GetCenter();
                        int x = location[0];
                        int y = location[1];

                        d = 0;
                        // Facing is taken from c1 toward c2. In the same row, c1.xi_ below c2.xi_
                        // gives 1, otherwise 3 (equal columns also give 3). Across rows, c1 above
                        // gives 2, otherwise 0.
                        if (c1.yi_ == c2.yi_)
                        {
                            if (c1.xi_ < c2.xi_)
                            {
                                d = 1;
                            }
                            else
                            {
                                d = 3;
                            }
                        }
                        else
                        {
                            if (c1.yi_ < c2.yi_)
                            {
                                d = 2;
                            }
                            else
                            {
                                d = 0;
                            }
                        }
                        human.AddCommandMove(c1.GetCenter());
                        // The route target lies 30 horizontal and 15 vertical units per DIRECT4
                        // step from the entrance center, along the chosen facing.
                        human.AddCommandMoveRoute(
                                x + AppData.DIRECT4[d][0] * 30,
                                y + AppData.DIRECT4[d][1] * 15);
                    }
                }
                apdat_.warBattleForce_ = new int[0];
            }

            // Set last, so the first-time block above runs again if Init is re-entered before
            // finishing.
            init_ = true;

            return true;
        }

        public void GameScreenLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
        {
            // Integer math sizes the buffer at 100/60 of the game area plus one pixel. A game
            // width of 240 gives 24000 / 60 + 1 = 401.
            width = view_.GetGameWidth() * 100 / 60 + 1;
            height = view_.GetGameHeight() * 100 / 60 + 1;
            format = Image.Format.A8B8G8R8;
            filterMode = Image.Filter.POINT;
            float ratio = view_.GetScaleRatio() * scale_ / 100;
            if ((int)ratio % 100 == 0)
            {
                filterMode = Image.Filter.POINT;
            }
        }

        public bool StaticRender(Graphics g, Offscreen offscreen)
        {
            // Map modes rebuild the static layer: the z-sort list is cleared, the background is
            // drawn at depth -10000, then the map chips are gathered at depth 0 and all sorted
            // objects are drawn.
            if (state_ == STATE_MAIN
                    || state_ == STATE_BUILD || state_ == STATE_DESTRUCT
                    || state_ == STATE_BUILD_ROAD || state_ == STATE_CATCH
                    || state_ == STATE_CAPTURE || state_ == STATE_TERRITORY_ENABLE || state_ == STATE_JOIN || state_ == STATE_CASKET || state_ == STATE_TERRITORY || state_ == STATE_REPLACE)
            {
                apdat_.ClearZSortObjects();
                MeshManager mm = g.GetMeshManager();
                mm.SetDepth(-10000, false);
                Bg(g);
                mm.SetDepth(0, false);
                MakeStaticsZMapChips();
                apdat_.DrawZSortObjects(g, 0, -1);
            }
            else if (CheckWorldMode())
            {
                UpdateOffscreenWorld(g);
            }
            // Cleared on every call, including when neither branch draws anything.
            resetOffscreen_ = false;
            return true;
        }

        public void ResetOffscreen()
        {
            // Every cached map camera, world camera, world cursor and world focus value is marked
            // with int.MaxValue, together with the reset flag.
            qCamX_ = int.MaxValue;
            qCamY_ = int.MaxValue;
            qWorldCamX_ = int.MaxValue;
            qWorldCamY_ = int.MaxValue;
            qWorldCursorX_ = int.MaxValue;
            qWorldCursorY_ = int.MaxValue;
            offWorldFocusId_ = int.MaxValue;
            resetOffscreen_ = true;
        }


        /// <summary>
        /// Build check result codes, numbered 0 through 9.
        /// </summary>
        private const int BUILDINFO_OK = 0;
        private const int BUILDINFO_NG = 1;
        private const int BUILDINFO_YET = 2;
        private const int BUILDINFO_EXIST = 3;
        private const int BUILDINFO_WALL = 4;
        private const int BUILDINFO_EQUAL_PLACE = 5;
        private const int BUILDINFO_NO_ROAD = 6;
        private const int BUILDINFO_BRIDGE_NO_LAND = 7;
        private const int BUILDINFO_SLOPE = 8;
        private const int BUILDINFO_UNSLOPE = 9;
        private int[] updateOffscreenTopBar_tmp = new int[2 ];

        private int[][] updateOffscreen_tmp = JTool.MakeArray<int[][]>(2, 4);
        private int[][] updateOffscreen_result1 = JTool.MakeArray<int[][]>(1, 4);
        private int[][] updateOffscreen_result2 = JTool.MakeArray<int[][]>(2, 4);

        private int[] bg_rect = new int[4];
        /// <summary>
        /// Fixed capacity of 1024 chips, with drawMapChipCount_ alongside as the count.
        /// </summary>
        private MapChip[] drawMapChips_ = new MapChip[1024 ];
        private int drawMapChipCount_;
        int[] getCurCellLocation_tmp = new int[2 ];
        int[] getCellLocation_tmp = new int[2 ];
        /// <summary>
        /// Three x,y offset pairs: (0,1), (1,0) and (1,1).
        /// </summary>
        int[][] getCellLocation_CHECK = new int[3][ ] { new int[2 ] { 0, 1 }, new int[2 ] { 1, 0 }, new int[2 ] { 1, 1 } };
        int count; // 追加における探索回数
        int[] insertStockObject_stock = new int [30];

        int[][] appearNewVillager_tmp = JTool.MakeArray<int[][]>(4, 4);

        int[] getRotateBuildBridge_tmp0 = new int[0 ];
        int[] getRotateBuildBridge_tmp1 = new int[1 ];

        int[] getScaleRange_tmp = new int[2 ];
        int[] getBuildRoadLastLocation_result = new int[2 ];
        int[] getRotateBuildBridge_tmp2 = new int[2 ];

        int[][] updateOffscreenWorld_tmp = JTool.MakeArray<int[][]>(2, 4);
        internal int cloudX_;
        internal int cloudY_;
    }

}
