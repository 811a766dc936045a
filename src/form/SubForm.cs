/*
 * Builds the game's popup forms. Each SubForm holds a type_ code from the TYPE_ set that picks
 * which screen it is, plus many fields that the screen fills while it runs. Static factories set
 * up the common kinds. Dialogs go through InitDialog, which splits tab-separated button labels.
 * Talk forms split tab-separated text into pages and lay out the first page, event forms parse
 * id&text pairs, and news forms get a page count from the laid-out text height. Static tables hold
 * menu labels, ranking rows and config rows, each lined up by position with its constant set.
 */
using java.lang;
using java.util;
using bririlin;
using bririlin.unity.ui;
using bririlin.unity.util;
using game;
using data;
using main;

namespace form {
    ///<summary>サブメニューを扱うフォームクラス</summary>
    public partial class SubForm : MyFormBase {

        ///<summary>会話</summary>
        public const int TYPE_TALK = 0;
        ///<summary>確認ダイアログ</summary>
        public const int TYPE_DIALOG = 1;
        ///<summary>メインメニュー</summary>
        public const int TYPE_MAIN_MENU = 2;
        ///<summary>情報メニュー</summary>
        public const int TYPE_INFO_MENU = 3;
        ///<summary>システムメニュー</summary>
        public const int TYPE_SYSTEM_MENU = 4;
        ///<summary>村人メニュー</summary>
        public const int TYPE_PERSON_MENU = 5;
        ///<summary>兵力メニュー</summary>
        public const int TYPE_WAR_MENU = 6;
        ///<summary>イベント発生</summary>
        public const int TYPE_EVENT = 7;
        ///<summary>設定画面</summary>
        public const int TYPE_CONFIG = 8;
        ///<summary>つかいかた</summary>
        public const int TYPE_MANUAL = 9;
        ///<summary>「レッツセーブ」セーブ画面</summary>
        public const int TYPE_SAVE = 10;
        ///<summary>ニュース</summary>
        public const int TYPE_NEWS = 11;
        ///<summary>ウェイト</summary>
        public const int TYPE_WAIT = 12;
        ///<summary>「勝利条件」達成</summary>
        public const int TYPE_CLEARPOINT = 13;
        ///<summary>エンディング</summary>
        public const int TYPE_ENDING = 14;
        ///<summary>マイメニュー無効表示</summary>
        public const int TYPE_NO_MYMENU = 15;
        ///<summary>セーブ／ロードメニュー</summary>
        public const int TYPE_SAVE_MENU = 16;
        ///<summary>建設場所選択</summary>
        public const int TYPE_BUILD = 17;
        ///<summary>施設情報</summary>
        public const int TYPE_BUILD_INFO = 18;
        ///<summary>商人販売</summary>
        public const int TYPE_SALELIST = 19;
        ///<summary>領土</summary>
        public const int TYPE_TERRITORY = 20;
        ///<summary>能力者情報</summary>
        public const int TYPE_CHARAINFO = 21;
        ///<summary>能力者一覧</summary>
        public const int TYPE_CHARALIST = 22;
        ///<summary>新規施設</summary>
        public const int TYPE_NEW_BUILD = 23;
        ///<summary>新規村</summary>
        public const int TYPE_NEW_VILLAGE = 24;
        ///<summary>新規資源</summary>
        public const int TYPE_NEW_GOODS = 25;
        ///<summary>新規装備</summary>
        public const int TYPE_NEW_EQUIP = 26;
        ///<summary>領主選択</summary>
        public const int TYPE_LORD = 27;
        ///<summary>雇用情報</summary>
        public const int TYPE_EMPLOY = 28;
        ///<summary>商店</summary>
        public const int TYPE_SHOP = 29;
        /// <summary>
        /// The 49 TYPE_ codes run from 0 to 48 with no gaps or repeats. configData_ has the same
        /// count of rows, 49.
        /// </summary>
        public const int TYPE_FORCE_EDIT = 30;
        public const int TYPE_FORCE_MEMBERS = 31;
        ///<summary>研究</summary>
        public const int TYPE_LABORATORY = 32;
        ///<summary>強化成功</summary>
        public const int TYPE_SOLDIER_POWERUP = 33;
        ///<summary>レベルアップ</summary>
        public const int TYPE_LEVELUP = 34;
        ///<summary>ゲーム開始</summary>
        public const int TYPE_NEWGAME = 35;
        ///<summary>材料情報表示</summary>
        public const int TYPE_MATERIAL = 36;
        public const int TYPE_FORMATION = 37;
        public const int TYPE_EQUIP = 38;
        public const int TYPE_VILLAGE = 39;
        public const int TYPE_UPKEEP = 40;
        public const int TYPE_FACILITY_GROUP_LIST = 41;
        public const int TYPE_FACILITY_LIST = 42;
        ///<summary>能力者引き抜き</summary>
        public const int TYPE_TAKECHARA = 43;
        ///<summary>会話2</summary>
        public const int TYPE_DIALOG2 = 44;
        ///<summary>報告書</summary>
        public const int TYPE_REPORT = 45;
        public const int TYPE_SORT_MENU = 46;
        ///<summary>動物図鑑</summary>
        public const int TYPE_ANIMAL = 47;
        ///<summary>旅人</summary>
        public const int TYPE_TRAVELER = 48;

        // ******** Menus ********
        // --- Category
        private const int MENU_SYSTEM = 0;
        /// <summary>
        /// The MENU_ codes 0 to 35 line up by position with the 36 entries of MENU_STR, so
        /// MENU_SAVE (1) matches "セーブ" and MENU_ANIMAL (35) matches "動物図鑑".
        /// </summary>
        private const int MENU_SAVE = 1;
        private const int MENU_CONFIG = 2;
        private const int MENU_TUTORIAL = 3;
        private const int MENU_RANKING = 4;
        private const int MENU_EXIT = 5;
        private const int MENU_CONTINUE = 6;
        private const int MENU_NEWGAME = 7;
        private const int MENU_DELETE = 8;
        private const int MENU_TITLE = 9;
        private const int MENU_INFO = 10;
        private const int MENU_BUILD = 11;
        private const int MENU_PERSON = 12;
        private const int MENU_TRAINING = 13;
        private const int MENU_EQUIP = 14;
        private const int MENU_STATUS = 15;
        private const int MENU_LORD = 16;
        private const int MENU_EMPLOY = 17;
        private const int MENU_SHOP = 18;
        private const int MENU_LAB = 19;
        private const int MENU_MATERIAL = 20;
        private const int MENU_VILLAGE = 21;
        private const int MENU_RETIRE = 22;
        private const int MENU_FACILITY_LIST = 23;
        private const int MENU_REPORT = 24;
        private const int MENU_GENERAL = 25;
        private const int MENU_SORT_LEVEL = 26;
        private const int MENU_SORT_OFFENSE = 27;
        private const int MENU_SORT_DEFENSE = 28;
        private const int MENU_SORT_HP = 29;
        private const int MENU_SORT_STR = 30;
        private const int MENU_SORT_SHT = 31;
        private const int MENU_SORT_WRK = 32;
        private const int MENU_SORT_CORPS = 33;
        private const int MENU_SORT_SKILL = 34;
        private const int MENU_ANIMAL = 35;

        ///<summary>「はい」「いいえ」</summary>
        public const string BUTTONSTR_HAI_IIE = "はい\tいいえ";

        // **** 会話フォーム用 ****
        private const int TALKTYPE_NORMAL = 0;
        /// <summary>
        /// talkType_ takes one of these codes from the second field of a talk row. TALKTYPE_NORMAL
        /// (0) is also the field's default, which the MakeTalkForm overloads that don't set it rely
        /// on.
        /// </summary>
        private const int TALKTYPE_DORON_SHOW = 1;
        private const int TALKTYPE_NINJA = 2;
        private const int TALKTYPE_NINJA_RUN = 3;
        private const int TALKTYPE_DORON_HIDE = 4;

        // **** 商人用 ****
        private const int SHOW_SALELIST_H = 6;

        // **** 装備品用 ****
        private const int SHOW_EQUIP_H = 6;

        // **** 能力者一覧用 ****
        private const int SHOW_CHARALIST_H = 7;

        // **** 派遣用 ****
        private const int SHOW_DISPATCH_H = 6;

        // **** 商店商品一覧用 ****
        private const int SHOW_SHOP_H = 6;

        // **** 研究施設用 ****
        private const int SHOW_RESEARCH_H = 6;

        // **** 編成用 ****
        private const int SHOW_FORMATION_H = 7;

        // **** 施設選択画面／商人用 ****
        private const int SHOW_FACILITY_H = 7;

        // **** 維持費一覧用 ****
        private const int SHOW_UPKEEP_H = 7;

        //バトルエフェクト
        private const int SHOW_EFFECT_H = 7;

        // **** イベント発生 ****
        /** ハッピー村人イベント */
        public const int EVENT_HAPPY = 0;
        /** アンハッピー村人イベント */
        public const int EVENT_UNHAPPY = 1;
        /** 仁王立ち村人イベント */
        public const int EVENT_SPECIAL = 2;
        /** 装備剣豪イベント */
        public const int EVENT_JUDGE = 3;
        /// <summary>
        /// EVENT_END sits one past the last event kind, so the kinds run from EVENT_HAPPY (0) to
        /// EVENT_CUSTOMER (4).
        /// </summary>
        public const int EVENT_CUSTOMER = 4;
        public const int EVENT_END = 5;

        /** 背景 */
        private const int RESHAPPY_SEB_BG = 0;
        /** 村人 */
        private const int RESHAPPY_SEB_CHARA = 1;
        /** 小さい顔 */
        private const int RESHAPPY_SEB_MINI = 2;

        /** 背景 */
        private const int RESSPECIAL_SEB_BG = 0;
        /** セリフ男 */
        private const int RESSPECIAL_SEB_HAPPY_MALE = 1;
        /** セリフ女 */
        private const int RESSPECIAL_SEB_HAPPY_FEMALE = 2;
        /** 巻物 */
        private const int RESSPECIAL_SEB_SCROLL = 3;

        // **** 道具表示フォーム用 ****
        /** 道具 */
        public const int GETITEM_ITEM = 0;

        // **** ニュース用 ****
        private const int NEWS_LINES = 6;

        // **** エンディング用 ****
        private const int POINT_MONEY = 0;
        /// <summary>
        /// POINT_END (11) equals the length of POINT_ADD, POINT_MUL, POINT_STR and POINT_LINES, so
        /// each POINT_ code picks one row in each of those tables.
        /// </summary>
        private const int POINT_SOLDIER = 1;
        private const int POINT_LORD = 2;
        private const int POINT_VILLAGE_LEVEL = 3;
        private const int POINT_IMPERIAL_LEVEL = 4;
        private const int POINT_TOTAL1 = 5;
        private const int POINT_VILLAGE = 6;
        private const int POINT_LAB = 7;
        private const int POINT_CUSTOMER = 8;
        private const int POINT_COUNTRY_UNION = 9;
        private const int POINT_TOTAL2 = 10;
        private const int POINT_END = 11;

        // **** 建物カテゴリ用 ****
        private const int BCATEGORY_ENVIRONMENT = 0;
        /// <summary>
        /// BCATEGORY_END (3) is one past the last building category, giving three categories.
        /// </summary>
        private const int BCATEGORY_WORKSHOP = 1;
        private const int BCATEGORY_SIGHTSEEING = 2;
        private const int BCATEGORY_END = 3;

        // **** 能力者情報画面用 ****
        private const int CHARAPAGE_MAIN = 0;
        /// <summary>
        /// Page numbers for the character info screen, counted from CHARAPAGE_MAIN (0).
        /// </summary>
        private const int CHARAPAGE_EMPLOY = 1;
        private const int CHARAPAGE_TRAINING = 2;

        // **** 能力者一覧画面用 ****
        private const int CHARALISTPAGE_MAIN = 0;
        /// <summary>
        /// Page numbers for the character list screen, running from 0 to 8.
        /// </summary>
        private const int CHARALISTPAGE_STATUS = 1;
        private const int CHARALISTPAGE_EQUIP = 2;
        private const int CHARALISTPAGE_SKILL = 3;
        private const int CHARALISTPAGE_MISSION = 4;
        private const int CHARALISTPAGE_BATTLE = 5;
        private const int CHARALISTPAGE_BATTLE2 = 6;
        private const int CHARALISTPAGE_TRAINING = 7;
        private const int CHARALISTPAGE_EQUIPCHANGE = 8;

        // **** 施設情報画面用 ****
        public const int BUILDINFOPAGE_DEFAULT = 0;
        /// <summary>
        /// BUILDINFOPAGE_DEFAULT is 0, the same as an unset int page field.
        /// </summary>
        public const int BUILDINFOPAGE_EFFECT = 1;

        // **** メニュー用変数 ****
        private const int MENUHEIGHT_L = 26;
        /// <summary>
        /// menuHeight_ starts at MENUHEIGHT_L, so MENUHEIGHT_M applies only after code switches it.
        /// </summary>
        private const int MENUHEIGHT_M = 24;

        /** 画面表示状態 */
        public int type_;
        /** スクロールバーの最大値 */
        private int scrollMaximum_;
        /** スクロールバーの値 */
        private int scrollValue_;
        /** アクティブでなくなると、ステートを解除する */
        public bool untilActiveHide_;
        /** 添え字 */
        private int select_;
        /** 添え字 */
        private int[] qselect_;
        /** 原点座標。 */
        private int x_, y_;
        /// <summary>
        /// Counter with no meaning set by the code shown; its starting value is the int default, 0.
        /// </summary>
        private int loopCounter_;

        /// <summary>
        /// Frame counters; frame2_ is marked for battle use and is kept apart from frame_.
        /// </summary>
        private int frame_;
        private int frame2_; // バトル用
        /// <summary>
        /// errLine_ and dialogId_ start at -1 rather than 0, and errLine_ appears in ToString.
        /// </summary>
        public int errLine_ = -1;
        public int dialogId_ = -1;

        /// <summary>
        /// Talk and news factories build this layout. Dialog and event forms leave it null.
        /// </summary>
        private bririlin.unity.ui.TextLayout textLay_;
        /// <summary>
        /// Row height for menus, starting at the larger value, 26.
        /// </summary>
        private int menuHeight_ = MENUHEIGHT_L;

        /// <summary>
        /// Menu rows as int arrays; MENU_ codes index MENU_STR for their labels.
        /// </summary>
        private int[][] menus_;

        /** viewButton_に表示する文字列配列 */
        private string[] selectButtons_;

        /// <summary>
        /// Generic scratch values and a mode flag that the screen code fills; none are set here.
        /// </summary>
        public int value1_;
        public int value2_;
        public int value3_;
        public int mode_;
        public float menuFrameDecimal_;

        /** 表示文字列 */
        public string text_;
        /// <summary>
        /// Talk pages: textAry_ holds every page, and textIdx_ is the page shown. The factories set
        /// textIdx_ to 0 and lay out textAry_[0].
        /// </summary>
        public string[] textAry_;
        private int textIdx_;
        /// <summary>
        /// Set by MakeNews to the number of NEWS_LINES-sized pages; page_ starts at 0.
        /// </summary>
        private int pagesNum_;
        public int page_;
        public int humanCharaIndex_;
        /// <summary>
        /// Keeps the arg given to the talk factory, after it has been applied to the text.
        /// </summary>
        private string talkArg_;
        private int talkType_;
        /** -1 なら、次のインデックスが無い */
        private int nextIndex_;
        /// <summary>
        /// References to the game object the current screen is about; each screen fills only the
        /// ones it needs.
        /// </summary>
        public int humanIndex_;
        public Human human_;
        public MapChip mapchip_;
        public Building building_;
        public Character chara_;
        public ChipModel chipModel_;
        public ItemData itemData_;
        public TerritoryData territoryData_;
        public LordData lordData_;
        public SkillData skillData_;
        /// <summary>
        /// Frame counters for build and worker display.
        /// </summary>
        public int buildFrame_;
        public int workerFrame_;

        /// <summary>
        /// Generic int lists and nested lists that screens fill with their own data.
        /// </summary>
        public int[] list1_;
        public int[] list2_;
        public int[] list3_;
        public int[] list4_;
        public int[] list5_;
        public int[][] qlist1_;
        public int[][] qlist2_;
        public int[][] qlist3_;
        public int[][][] clist1_;
        public int[] tabs_;
        public int tab_;

        /// <summary>
        /// Generic Vector holders; backup_ is a separate Vector next to the three working ones.
        /// </summary>
        public Vector ary1_;
        public Vector ary2_;
        public Vector ary3_;
        public Vector backup_;
        public Vector[] qary1_;

        /** 選択情報を管理する配列 */
        public bool[] selectList_;

        /// <summary>
        /// Starts null; set only when a screen queues a delayed event.
        /// </summary>
        public DelayEvent delayEvent_ = null;

        /** イベント番号 */
        private int[] eventIds_;
        /** イベント演出制御用フラグ */
        private int[] eventAnim_;
        /** イベント説明文。 */
        private string[] eventTexts_;
        /** イベント時のジングル。 */
        private int jingle_;
        /// <summary>
        /// One resource manager slot for each event being shown; the event factory does not create
        /// them.
        /// </summary>
        private bririlin.unity.ui.ResourceManager[] resEvents_;

        /// <summary>
        /// Step state of the save screen, starting at 0.
        /// </summary>
        private int saveState_;

        /// <summary>
        /// Ending data: item labels with their point and effect-point values, in parallel arrays.
        /// </summary>
        private string[] edItems_;
        private long[] edPoints_;
        private long[] edEffectPoints_;
        /// <summary>
        /// The chosen building category, matching the BCATEGORY_ codes, and its lists.
        /// </summary>
        private int buildCategory_;
        private int[][][] buildList_;

        /// <summary>
        /// Extra caller arguments; wait_ is the duration that MakeWait stores.
        /// </summary>
        public int arg1_;
        public int arg2_;
        public int arg3_;
        public int wait_;
        public int waitArg_;

        /// <summary>
        /// State for number entry, linking and touch timing; touchInvalidTime_ is a long time
        /// value.
        /// </summary>
        private bool inputMode_;
        private int inputFig_;
        private bool link_;
        public long touchInvalidTime_;
        /// <summary>
        /// For a nested submenu, the SubForm that opened it and this menu's index within it.
        /// </summary>
        private SubForm submenuParent_;
        private int submenuIndex_;

        /// <summary>コンストラクタ</summary>
        public SubForm () : base (5) {
            // type_ stays 0, which is TYPE_TALK, so any factory using this constructor must set
            // type_ itself.
            untilActiveHide_ = true;
        }

        /// <summary>コンストラクタ</summary>
        public SubForm (int type) : base (5) {
            // select_ is set to 0 here even though that is already the int default.
            type_ = type;
            select_ = 0;
            untilActiveHide_ = true;
        }

        /// <summary>コンストラクタ</summary>
        public SubForm (int type, int x, int y) : base (5) {
            // x_ and y_ are the origin coordinates; the factories that use the other constructors
            // reset them to 0.
            type_ = type;
            x_ = x;
            y_ = y;
            select_ = 0;
            untilActiveHide_ = true;
        }

        /// <summary>
        /// Holds 49 rows of four ints, the same count as the TYPE_ codes 0 to 48. Leave the values
        /// as they are unless the code that reads them is known.
        /// </summary>
        private static readonly int[][] configData_ = {
			new int[]{0, 0, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{3, 2, 3, 1},
			new int[]{0, 2, 3, 1},
			new int[]{5, 2, 3, 1},
			new int[]{0, 2, 3, 1},
			new int[]{0, 2, 0, 1},
			new int[]{0, 0, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 0, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 0, 13, 0},
			new int[]{0, 0, 13, 0},
			new int[]{0, 0, 13, 0},
			new int[]{0, 0, 13, 0},
			new int[]{0, 2, 0, 1},
			new int[]{0, 2, 0, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{6, 2, 13, 0},
			new int[]{16, 2, 13, 0},
			new int[]{0, 0, 13, 0},
			new int[]{0, 0, 13, 0},
			new int[]{0, 0, 13, 0},
			new int[]{0, 0, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{11, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{16, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 0, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{16, 2, 13, 0},
			new int[]{0, 0, 13, 0},
			new int[]{0, 2, 13, 0},
			new int[]{2, 2, 13, 1},
			new int[]{0, 2, 13, 0},
			new int[]{0, 2, 13, 0}
		};

		/// <summary>
		/// The 36 labels sit in MENU_ code order, and some carry a trailing space that is part of
		/// the label.
		/// </summary>
		private static readonly string[] MENU_STR = {
			"ｼｽﾃﾑ", "セーブ",
			"設定変更", "遊び方", "ハイスコア", "ｹﾞｰﾑ終了",
			"続きから", "最初から",
			"削除する", "ﾀｲﾄﾙへ",
			"情報", "建築", "村人 ",
			"修業する", "装備", "強さ", "地図",
			"人材登用", "商人", "研究 ",
			"材料情報 ", "里の情報 ", "退却",
			"施設一覧 ", "収支報告 ",
			"兵力", "ﾚﾍﾞﾙ", "攻撃 ", "防御 ",
			"体力 ", "腕力 ", "射撃 ", "労働 ", "配属 ",
			"技能 ", "動物図鑑",
		};

		// *******************************************
		// 村のランキング
		// *******************************************
		private static readonly int[] POINT_ADD = {
			400, 400, 400, 400,	400, 1000000,
			400, 400, 400, 400, 1000000
		};

		/// <summary>
		/// POINT_ADD and POINT_MUL both have 11 entries, matching POINT_END. The two total rows (5
		/// and 10) hold 1000000 and 100, which differ from the item rows.
		/// </summary>
		private static readonly int[] POINT_MUL = {
			16, 2800, 220000, 10000,60000, 100,
			60000, 40000, 1000, 100, 100
		};
		/// <summary>
		/// Each ranking row's label has a "&lt;0&gt;" placeholder for its value; the total rows end
		/// in "P".
		/// </summary>
		private static readonly string[] POINT_STR = {
			"最終資金  <0>", "幕府兵力  <0>  ", "攻略勢力  <0>個", "村人Lv    <0>  ",
			"演習場Lv  <0>  ", "小計 <0>P",
			"村人      <0>人", "研究      <0>個", "来里      <0>人", "天下統一  <0>  ",
			"合計 <0>P !!"
		};
		/// <summary>
		/// Splits the 11 rows into two runs, 0 to 5 ending at POINT_TOTAL1 and 6 to 10 ending at
		/// POINT_TOTAL2; 6 and 11 are the exclusive ends.
		/// </summary>
		private static readonly int[] POINT_PAGE = { 6, 11 };

		/// <summary>
		/// Lines each ranking row takes up: 2 for money and the country-union row, 1 for all the
		/// rest.
		/// </summary>
		private static readonly int[] POINT_LINES = {
			2, 1, 1, 1, 1, 1, 1, 1, 1, 2, 1
		};

		// 設定画面用行
		internal static readonly int CONFIG_QUALITY = 0;
		/// <summary>
		/// Row indexes 0 to 5 into CONFIG_NAMES, CONFIG_VALUE_NAMES, CONFIG_VALUES,
		/// CONFIG_VALUE_REVERSE and CONFIG_VALUE_MAX, which all have six entries.
		/// </summary>
		internal static readonly int CONFIG_FRAMESKIP = 1;
		internal static readonly int CONFIG_SPEED = 2;
		internal static readonly int CONFIG_BGM = 3;
		internal static readonly int CONFIG_SE = 4;
		internal static readonly int CONFIG_ORIENTATION = 5;

		/// <summary>
		/// Display names of the six config rows, in CONFIG_ order.
		/// </summary>
		internal static readonly string[] CONFIG_NAMES = new string[]{
			"画面", "ﾌﾚｰﾑｽｷｯﾌﾟ", "ｽﾋﾟｰﾄﾞ", "BGM", "効果音", "画面回転"
		};
		/// <summary>
		/// For QUALITY, FRAMESKIP, SPEED and ORIENTATION, the number of names equals
		/// CONFIG_VALUE_MAX (2, 3, 2, 2). BGM and SE have no names but a maximum of 6.
		/// </summary>
		internal static readonly string[][] CONFIG_VALUE_NAMES = new string[][]{
			new string[]{"描画優先", "速度優先"}, new string[]{"無効", "有効", "自動"}, new string[]{"高速", "普通"},
			new string[]{}, new string[]{}, new string[]{"自動", "固定"}
		};
		/// <summary>
		/// One int for each config row, in CONFIG_ order; the values are kept exactly as given.
		/// </summary>
		internal static readonly int[] CONFIG_VALUES = new int[] {393216, 524288, 458752, 589824, 655360, 786432};

		/// <summary>
		/// 設定を逆に表示するフラグ----見た目が逆方向のもの（「有効」〜「無効」など）
		/// </summary>
		internal static readonly bool[] CONFIG_VALUE_REVERSE = new bool[] {true, false, true, false, false, false};

		/// <summary>
		/// Number of choices on each config row, in CONFIG_ order.
		/// </summary>
		internal static readonly int[] CONFIG_VALUE_MAX = new int[]{2, 3, 2, 6, 6, 2};

		/// <summary>
		/// Public and static, so one value is shared by every SubForm instance.
		/// </summary>
		public static int bkSize = 0;

		/// <summary>
		/// Three width values, with no meaning set by the code shown.
		/// </summary>
		private static readonly int[] MENU_WIDTH = { 82, 75, 42 };

		/// <summary>
		/// Static, so a single three-slot array is shared by every SubForm rather than one per
		/// form.
		/// </summary>
		private static object[] getNotes_result = new object[]{null, null, null};

		/// <summary>
		/// A dialog that never set errLine_ prints as "SubForm:1,-1".
		/// </summary>
		public override string ToString () {
			return "SubForm:" + type_ + "," + errLine_;
		}

		/// <summary>
		/// Resets the origin and selection, so a select_ given before this call is lost. An empty
		/// buttons string becomes the single label "了解", and BUTTONSTR_HAI_IIE splits into the two
		/// buttons はい and いいえ.
		/// </summary>
		public void InitDialog (string text, string buttons) {
			x_ = 0;
			y_ = 0;
			select_ = 0;
			text_ = text;
			if (StringEx.Length (buttons) == 0) {
				buttons = "了解";
			}

			selectButtons_ = StringUtil.Split (buttons, "\t");
		}

		/// <summary>メッセージダイアログ</summary>
		public static SubForm MakeDialog (string text, string buttons) {
			// Type is set before InitDialog, which does not touch type_.
			SubForm form = new SubForm ();
			form.type_ = TYPE_DIALOG;
			form.InitDialog (text, buttons);
			return form;
		}

		/// <summary>メッセージダイアログ</summary>
		public static SubForm MakeDialog (int type, string text, string buttons) {
			// Same setup as a plain dialog, but the caller picks the TYPE_ code, so any screen can
			// reuse the text and button fields.
			SubForm form = new SubForm ();
			form.type_ = type;
			form.InitDialog (text, buttons);
			return form;
		}

		/// <summary>メッセージダイアログ</summary>
		public static SubForm MakeDialog (string text) {
			// The empty buttons string makes InitDialog fall back to the single "了解" button.
			SubForm form = MakeDialog (text, string.Empty);
			return form;
		}

		/// <summary>メッセージダイアログ</summary>
		public static SubForm MakeDialog (string text, string buttons, int defaultSelect) {
			// select_ is set after MakeDialog because InitDialog resets it to 0. defaultSelect is
			// not checked against the number of buttons.
			SubForm form = MakeDialog (text, buttons);
			form.select_ = defaultSelect;
			return form;
		}

		/// <summary>メッセージダイアログ</summary>
		public static SubForm MakeNoMymenu (string text) {
			// Builds the same yes/no buttons as BUTTONSTR_HAI_IIE, then changes the type after
			// InitDialog; the button setup stays.
			SubForm form = MakeDialog (text, "はい" + '\t' + "いいえ");
			form.type_ = TYPE_NO_MYMENU;
			return form;
		}

		/// <summary>ウェートフォーム</summary>
		public static SubForm MakeWait(int wait){
			// Only wait_ is set; the origin and select_ keep their defaults.
			SubForm form = new SubForm (TYPE_WAIT);
			form.wait_ = wait;
			return form;
		}
		/// <summary>
		/// CSVから、会話フォーム生成する。
		/// </summary>
		/// <param name="msgId">メッセージ番号</param>
		/// <returns>会話フォーム</returns>
		public static SubForm MakeTalkForm(int msgId, string arg){
			// Looks up the raw talk row by message number and hands it to the string overload,
			// which parses its header fields.
			return MakeTalkForm (AppData.talks_ [msgId], arg);
		}

		/// <summary>会話フォーム生成</summary>
		public static SubForm MakeTalkForm (string text, string arg) {
			// The arg is applied only when it is not null, and before the split, so replaced text
			// can't add fields unless it holds tabs.
			AppData appData = AppData.GetInstance ();
			if (arg != null) {
				text = appData.Replace (text, arg);
			}

			// Field layout: character index, talk type, next index, then one page per further
			// field. For example, "-1\t0\t-1\tA\tB" gives the saved character, TALKTYPE_NORMAL, no
			// next row, and pages {"A","B"}. At least four fields are needed, since textAry_[0] is
			// read below.
			string[] strList = StringUtil.Split (text, "\t");
			int characterIndex = JInteger.ParseInt (strList [0]);
			// -1 means use the character stored in save_.ints[13]. If that is also -1, index 0 is
			// used.
			if (characterIndex == -1) {
				characterIndex = appData.save_.ints [13];
			}
			if (characterIndex == -1) {
				characterIndex = 0;
			}

			SubForm form = new SubForm ();
			form.talkArg_ = arg;
			form.type_ = TYPE_TALK;
			form.x_ = 0;
			form.y_ = 0;
			form.select_ = 0;
			form.humanCharaIndex_ = characterIndex;
			form.talkType_ = JInteger.ParseInt (strList [1]);
			form.nextIndex_ = JInteger.ParseInt (strList [2]);
			// Fields 3 and later are copied into textAry_ in order; three fields would leave it
			// empty.
			form.textAry_ = new string[strList.Length - 3];
			JSystem.Arraycopy (strList, 3, form.textAry_, 0, strList.Length - 3);
			form.textIdx_ = 0;
			// Only the first page is laid out now; textIdx_ picks later pages.
			form.textLay_ = CreateTextLayout (172, 60, 3000, Graphics.GetColorOfRGB (7, 7, 7), 4, form.textAry_ [form.textIdx_]);
			return form;
		}

		/// <summary>会話フォーム生成</summary>
		public static SubForm MakeTalkForm(int characterIndex, string text, string arg)
		{
			// Unlike the row-based overload, characterIndex is used as given, so -1 is not
			// replaced here.
			AppData appData = AppData.GetInstance();
			if (arg != null)
			{
				text = appData.Replace(text, arg);
			}

			SubForm form = new SubForm();
			form.talkArg_ = arg;
			form.type_ = TYPE_TALK;
			form.x_ = 0;
			form.y_ = 0;
			form.select_ = 0;
			form.humanCharaIndex_ = characterIndex;
			// This text has no header fields: every tab-separated piece is a page, nextIndex_ is
			// -1, and talkType_ stays TALKTYPE_NORMAL.
			form.nextIndex_ = -1;
			form.textAry_ = StringUtil.Split(text, "\t");
			form.textIdx_ = 0;
			form.textLay_ = CreateTextLayout (172, 60, 3000, Graphics.GetColorOfRGB (7,7,7), 4, form.textAry_ [form.textIdx_]);
			return form;
		}


		/// <summary>
		/// Takes pages from textList up to the first empty entry. For example, {"A","","B"} gives
		/// the single page "A".
		/// </summary>
		public static SubForm MakeTalkForm(int charaIndex, int talkType, string[] textList, string arg){
			AppData appData = AppData.GetInstance();
			Vector textVec = new Vector ();
			for (int i = 0; i < textList.Length; i++) {
				if (StringEx.Length (textList [i]) == 0)
					break;
				if (arg != null) {
					// Writes the replaced text back into the caller's textList, so the entries
					// reached are changed for the caller as well.
					textList [i] = appData.Replace (textList [i], arg);
				}
				textVec.AddElement (textList [i]);
			}
			// Ensures at least one page exists, so that reading textAry_[0] below always works.
			if (textVec.Size () == 0) {
				textVec.AddElement (string.Empty);
			}
			// Same fallback as the row overload: -1 takes save_.ints[13], and a second -1 becomes
			// 0.
			if (charaIndex == -1) {
				charaIndex = appData.save_.ints [13];
			}
			if (charaIndex == -1) {
				charaIndex = 0;
			}

			SubForm form = new SubForm ();
			form.talkArg_ = arg;
			form.type_ = TYPE_TALK;
			form.x_ = 0;
			form.y_ = 0;
			form.select_ = 0;
			form.humanCharaIndex_ = charaIndex;
			form.talkType_ = talkType;
			form.nextIndex_ = -1;
			// Copies the collected pages into a fresh array; textList itself is not kept.
			form.textAry_ = new string[textVec.Size ()];
			for (int i = 0; i < textVec.Size (); ++i) {
				form.textAry_ [i] = (string)textVec.ElementAt (i);
			}
			form.textIdx_ = 0;
			form.textLay_ = CreateTextLayout (172, 60, 3000, Graphics.GetColorOfRGB (7, 7, 7), 4, form.textAry_[form.textIdx_]);
			return form;
		}

		/// <summary>
		/// イベント発生用。
		/// </summary>
		/// <param name="var_event">イベント文字列。</param>
		/// <returns>イベント画面フォーム。</returns>
		public static SubForm MakeEvent(string var_event, string arg)
		{
			// Replace runs even when arg is null, unlike the talk factories.
			AppData appData = AppData.GetInstance();
			var_event = appData.Replace(var_event, arg);
			// Each tab-separated entry is "id&text". For example, "0&A\t2&B" gives eventIds_ {0,2}
			// (EVENT_HAPPY, EVENT_SPECIAL) and eventTexts_ {"A","B"}. An entry without "&" has no
			// second field to read.
			string[] strList = StringUtil.Split(var_event, "\t");
			SubForm form = new SubForm();
			form.eventIds_ = new int[strList.Length];
			form.eventTexts_ = new string[strList.Length];
			for (int i = 0; i < strList.Length; i++)
			{
				string[] splited = StringUtil.Split(strList[i], "&", false, false, false);
				form.eventIds_[i] = JInteger.ParseInt(splited[0]);
				form.eventTexts_[i] = splited[1];
			}
			form.type_ = TYPE_EVENT;
			form.x_ = 0;
			form.y_ = 0;
			form.select_ = 0;
			// Four animation slots, a fixed count however many events were parsed.
			form.eventAnim_ = new int[]{0,0,0,0};
			return form;
		}

		///<summary>ニュース</summary>
		public static SubForm MakeNews(int id, string arg){
			// Looks up the news text by id and applies arg, with no null check on arg.
			AppData appData = AppData.GetInstance();
			string setText = appData.Replace(appData.newsTexts_[id], arg);
			SubForm form = new SubForm();
			form.type_ = TYPE_NEWS;
			form.x_ = 0;
			form.y_ = 0;
			form.select_ = 0;
			form.text_ = setText;
            form.textLay_ = CreateTextLayout (146, 106, 3000, Graphics.GetColorOfRGB (37, 35, 54), 6, setText,false);
            // Flush runs before GetHeight, whose result the page count below reads.
            form.textLay_.Flush();
            form.page_ = 0;
			// Ceiling division: (height+6)/18 counts lines, and adding NEWS_LINES-1 before
			// dividing by NEWS_LINES rounds up. Height 102 gives 6 lines, then (6+5)/6 = 1 page.
			// Height 120 gives 7 lines, then 12/6 = 2 pages.
			form.pagesNum_ = (form.textLay_.GetHeight () + 6)
					/ 18 + NEWS_LINES - 1;
			form.pagesNum_ /= NEWS_LINES;
			return form;
		}
	}
}
