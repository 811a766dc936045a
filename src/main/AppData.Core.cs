using System;
using java.lang;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using form;
using game;
using data;

namespace main
{
	/// <summary>
	/// 各種データ（本体：インスタンス、定数、テーブル、リソース、汎用処理）
	/// </summary>
	public partial class AppData
	{
		//--------------------------------------------------------------------
		// 定数
		//--------------------------------------------------------------------
		// 4方向（上、右、下、左）のマップ上の隣接オフセット
		public static readonly int[][] DIRECT1 = { new int[]{0, -1}, new int[]{1, 0}, new int[]{0, 1}, new int[]{-1, 0} };
		// 経路探索用の隣接オフセットとその方向
		public static readonly int[][] DIRECT3 = { new int[]{0, -1}, new int[]{1, 0}, new int[]{0, 1}, new int[]{-1, 0} };
		public static readonly int[] DIRECT3_DIR = { 0, 1, 2, 3 };
		// DIRECT1の方向をアイソメ画面上で見た向き（x:30,y:15単位）
		public static readonly int[][] DIRECT4 = { new int[]{1, -1}, new int[]{1, 1}, new int[]{-1, 1}, new int[]{-1, -1} };

		// 1時間の秒数
		public const int TIME_HOUR = 60 * 60;

		// resCom_のSEB番号
		public const int RESCOM_SEB_NUM5_MONEY = 37;
		public const int RESCOM_SEB_NUM26 = 46;
		public const int RESCOM_SEB_LIFE_GAUGE = 50;
		public const int RESCOM_SEB_WNDCORNER = 60;

		// フラグ(save_.ints[11])：所有者のいない領地も探索対象にする
		public const int SAVE_FLAGS_TERRITORY_ENABLE_SEARCH = 2048;
		// 自動設置時に資材を補充する領地ID
		public const int TERRITORY_ID_ERASE = 99;
		// チップモデルの種類（ChipModel.TYPE_*の続き）
		public const int TYPE_GATE = ChipModel.TYPE_GATE;
		public const int TYPE_TRANSPORTATION = 11;
		public const int TYPE_GIVE_FREE = 12;

		// 世界地図の表示領域（240x280の画面内。幅と高さは画面サイズで更新される）
		public static int WORLDVIEW_X = 0;
		public static int WORLDVIEW_Y = 24;
		public static int WORLDVIEW_W = 240;
		public static int WORLDVIEW_H = 280 - 24 - 94;

		// 世界地図チップ情報 {高さ, フラグ(1:重ねる 2:海)}
		public static readonly int[][] WORLDCHIPINFO = {
			new int[]{5, 0}, new int[]{5, 0}, new int[]{5, 0}, new int[]{5, 0}, new int[]{5, 0}, new int[]{5, 0}, new int[]{5, 0}, new int[]{5, 0},
			new int[]{0, 2}, new int[]{0, 2}, new int[]{0, 2}, new int[]{0, 2},
			new int[]{0, 1}, new int[]{0, 1}, new int[]{0, 1}, new int[]{0, 1}, new int[]{0, 1}, new int[]{0, 1}, new int[]{0, 1}, new int[]{0, 1},
			new int[]{0, 1}, new int[]{0, 1}, new int[]{0, 1}, new int[]{0, 1},
			new int[]{5, 0}, new int[]{5, 0}, new int[]{5, 0}, new int[]{5, 0},
		};
		// 道チップの接続パターン（上右下左を16進の各桁で）。チップ番号は12+行番号
		public static readonly int[][] WORLDROAD_TABLE = {
			new int[]{0x1010, 0x1000, 0x0010}, new int[]{0x0101, 0x0100, 0x0001},
			new int[]{0x1100}, new int[]{0x0110}, new int[]{0x0011}, new int[]{0x1001},
			new int[]{0x1110}, new int[]{0x0111}, new int[]{0x1011}, new int[]{0x1101},
			new int[]{0x1111},
		};

		// BGMのサウンド番号
		public static readonly int[] BGM = { 0, 1, 2, 8, 9 };

		// 体SEBの情報 {アニメ速度, ループ(1)/止め(0), 回転セット(BODY_SETS)}
		public static readonly int[][] BODY_PARAMS = {
			new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, 0}, new int[]{4, 1, 0}, new int[]{4, 1, 0}, new int[]{4, 1, 0}, new int[]{2, 0, 1},
			new int[]{2, 0, 1}, new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, 2}, new int[]{4, 1, 2}, new int[]{4, 1, 2},
			new int[]{4, 1, 2}, new int[]{4, 1, 3}, new int[]{4, 1, 3}, new int[]{4, 1, 3}, new int[]{4, 1, 3}, new int[]{4, 1, -1}, new int[]{4, 1, 4}, new int[]{4, 1, 4},
			new int[]{4, 1, 4}, new int[]{4, 1, 4}, new int[]{4, 1, 5}, new int[]{4, 1, 5}, new int[]{4, 1, 5}, new int[]{4, 1, 5}, new int[]{4, 1, 6}, new int[]{4, 1, 6},
			new int[]{4, 1, 6}, new int[]{4, 1, 6}, new int[]{4, 1, 7}, new int[]{4, 1, 7}, new int[]{4, 1, 7}, new int[]{4, 1, 7}, new int[]{4, 1, 8}, new int[]{4, 1, 8},
			new int[]{4, 1, 8}, new int[]{4, 1, 8}, new int[]{4, 1, 9}, new int[]{4, 1, 9}, new int[]{4, 1, 10}, new int[]{4, 1, 10}, new int[]{4, 1, 11}, new int[]{4, 1, 11},
			new int[]{4, 1, 12}, new int[]{4, 1, 12}, new int[]{4, 1, 13}, new int[]{4, 1, 13}, new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, -1},
			new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, -1}, new int[]{4, 1, -1},
		};
		// 方向（上、右、下、左）ごとの体SEB
		public static readonly int[][] BODY_SETS = {
			new int[]{3, 4, 5, 6}, new int[]{8, 7, 7, 8}, new int[]{13, 14, 15, 16}, new int[]{17, 18, 19, 20},
			new int[]{23, 24, 22, 25}, new int[]{27, 28, 26, 29}, new int[]{31, 32, 30, 33}, new int[]{35, 36, 34, 37},
			new int[]{39, 40, 38, 41}, new int[]{43, 42, 42, 43}, new int[]{45, 44, 44, 45}, new int[]{47, 46, 46, 47},
			new int[]{49, 48, 48, 49}, new int[]{51, 50, 50, 51},
		};

		// フキダシ
		public static readonly string[] FUKIDASHITEXT = {
			"完成!", "?", "疲れた…", "家がない", "!", "品切れ", "♪", "怒", "!!", "", "", "", "", "", "",
		};
		// フキダシ {動き, 赤文字}
		public static readonly int[][] FUKIDASHIPARAM = {
			new int[]{1, 0}, new int[]{4, 0}, new int[]{3, 0}, new int[]{4, 1}, new int[]{1, 1}, new int[]{4, 1}, new int[]{2, 0}, new int[]{5, 1},
			new int[]{1, 0}, new int[]{0, 0}, new int[]{0, 0}, new int[]{0, 0}, new int[]{0, 0}, new int[]{0, 0}, new int[]{0, 0},
		};

		// 収支報告の項目 {1:収入, 2:支出}
		public static readonly string[] REPORTTEXT = { "販売", "合戦", "建築", "購入", "維持費", "人件費", "研究", "その他" };
		public static readonly int[] REPORTFLAGS = { 1, 3, 3, 2, 2, 2, 2, 3 };

		// 技術
		public static readonly string[] TECKNAME = { "刀", "槍", "弓", "鉄砲", "防具", "装飾" };
		public static readonly int[] TECKORDER = { 0, 1, 2, 3, 4, 5 };

		// ソフトキーの表示
		public static string[] softLabels_ = {
			"", "決定", "戻る", "ｾｰﾌﾞ", "ﾒﾆｭｰ", "ｻｲﾄ", "探す", "詳細", "外す", "名前", "回転", "切替", "ｽｷｯﾌﾟ", "戦況", "情報", "説明", "並替", "部隊", "取消",
		};

		// 色
		public int COLOR_COMMAND_BG = Graphics.GetColorOfRGB(60, 100, 200);
		public int COLOR_COMMAND_TEXT = Graphics.GetColorOfRGB(255, 255, 255);
		public int COLOR_FONT_BLACK = Graphics.GetColorOfRGB(30, 30, 30);
		public int COLOR_RULED_LINE = Graphics.GetColorOfRGB(200, 190, 160);
		public int COLOR_SELECT_BG = Graphics.GetColorOfRGB(255, 210, 90);
		public int COLOR_SELECT_TEXT = Graphics.GetColorOfRGB(30, 30, 30);

		// ポップアップの表示時間
		private const int POPUP_TIME = 60;
		private const int POPUP_HEIGHT = 20;

		// 3Dエフェクトの種類 {SEB, 世界地図か}
		private static readonly int[][] EFFECT3D_INFO = {
			new int[]{5, 0}, new int[]{6, 0}, new int[]{5, 0}, new int[]{6, 0}, new int[]{5, 1}, new int[]{4, 1},
		};

		//--------------------------------------------------------------------
		// インスタンス
		//--------------------------------------------------------------------
		public static AppData apdat_;
		private static RandomGenerator random = new RandomGenerator(JSystem.CurrentTimeMillis());
		public static int[] getImageRect_tmp;
		public static string[] talks_;

		public Canvas canvas_;

		// フォーム
		public BootForm frmBoot_;
		public TitleForm frmTitle_;
		public GameForm frmGame_;
		public ActionForm frmAction_;

		// リソース
		public ResourceManager resCom_;
		public ResourceManager resGame_;
		public ResourceManager resBody_;
		public ResourceManager resHead_;
		public ResourceManager resResident_;
		public ResourceManager resBattle_;
		public ResourceManager resFlight_;
		public ResourceManager resGadget_;
		public ResourceManager resStgObj_;
		public ResourceManager resWorld_;
		public ResourceManager resSound_;
		public ResourceManager[] resChip_ = new ResourceManager[2];
		public ResourceManager[] resEquipAction_ = new ResourceManager[1];
		public int loadedChipResourceSeason_ = -1;
		public int[] bodyHeadHeight_;
		public bririlin.unity.graphics.Offscreen offGameScreen_;
		public bririlin.unity.graphics.Offscreen offScreenBottomBar_;

		// セーブ
		public SaveData save_;
		public SaveData sysSave_;
		public int saveLine_;
		public bool[] takeItems_;
		public bool[] takeChips_;
		public bool[] takeCharas_;

		// データ
		public Character[] characters_;
		public ItemData[] itemData_;
		public ChipModel[] chipModels_;
		public LordData[] lordData_;
		public TerritoryData[] territoryData_;
		public SkillData[] skillData_;
		public FlightData[] flightData_;
		public MotionSetData[] motionSetData_;
		public EquipImageData[] equipImageData_;
		public StageData[] stageData_;
		public StageObjectData[] stageObjectData_;
		public ImperialData[] imperialData_;
		public EventData[] eventData_;
		public int[] eventNum_;
		public string[] eventMsgs_;
		public string[] newsTitles_;
		public string[] newsTexts_;
		public string[] manualTexts_;
		public int[] salableChipModels_;
		public int[] technology_ = new int[TECKNAME.Length];
		public int[] technologyMax_ = { 3, 3, 3, 3, 3, 3 };
		public int[] technologyIcon_ = { 0, 1, 2, 3, 4, 5 };

		// イベント・スクリプト
		public BaseData[][] checkScriptData_;
		public int[] checkScriptIndex_ = new int[6];
		public int checkScriptWait_;
		public FastVector delayEvents_ = new FastVector();
		public FastVector popupMessages_ = new FastVector();
		public FastVector popupScriptBuffer_ = new FastVector();
		public FastVector lordEvents_ = new FastVector();
		public int lordEventWait_;
		public int scriptArgCharacter_ = -1;
		public MapChip scriptArgMapChip_;
		public int scriptArgVisitMoney_ = -1;
		public int scriptArgVisitSatisfaction_ = -1;

		// 里
		public Map map_;
		public FastVector allHumans_ = new FastVector();
		public FastVector[] humans_ = new FastVector[Human.TYPE_END];
		public FastVector effect_ = new FastVector();
		public FastVector fireworks_ = new FastVector();
		private FastVector effect3D_ = new FastVector();
		// 収支 [月間,年間][収入,支出][項目]
		public long[][][] recordReports_ = new long[2][][];

		// 世界地図
		public int[][][] worldMap_;
		public int[][] worldMapLord_;
		public int[][] worldMapRoad_;
		public bool[][] worldMapMove_;
		public int[][][] worldMapMarchRoute_;
		public int[] worldMapView_ = new int[4];
		public LordData lordGeneral_;
		public LordData lordImperial_;
		public LordData lordVillage_;

		// 合戦
		public int warLord_ = -1;
		public int warResultLord_ = -1;
		public int warResult_ = -99;
		public int warMarchTime_;
		public int warMarchTimeMax_;
		public int[] warBattleForce_ = new int[0];
		public FastVector viewFighters_;
		public FastVector viewFighters2_ = new FastVector();
		public FastVector objects_ = new FastVector();

		// 効果音
		public int[] playSeTable_;
		public long[] playSeTime_;
		public int[] playSeFinal_table;
		public int playSeCount_;

		// Zソート
		public int[][][] gameObjects_ = new int[4][][];
		public int[] gameObjectSize_ = new int[4];

		// 作業用
		public Image imgOutline1_;
		public Image imgOutline2_;
		public Graphics graOutline1_;
		public Graphics graOutline2_;
		public int[] drawMoney_tmp1 = new int[32];
		public int[] drawMoney_tmp2 = new int[32];
		public int[] crossPointTmp_ = new int[2];
		public int[][] crossPoint2Tmp_ = { new int[2], new int[2] };
		public int[] rotatePoint_tmp = new int[2];
		public float[] rotatePointF_tmp = new float[2];
		public int[] rotateCellPoint_tmp = new int[2];
		public int[] drawCommand_tmp = new int[4];
		public int[] drawSelect_tmp = new int[4];
		public int[] drawSeb_tmp = new int[4];
		public int[] getBRectSeb_tmp = new int[4];
		public int[] getContainRect_tmp = new int[4];
		public int[] getCellCenter_tmp = new int[2];
		public int[] getIsometricView_tmp = new int[2];
		public int[] transormTopView_tmp = new int[2];
		public int[] transormIsometricView_tmp = new int[2];
		public int[] getDrawChipModelPosition_tmp = new int[2];
		public int[] getEvenlyDivisionArea_tmp_ = new int[2];
		public int[] getNearNeighborNode_list = new int[2];
		public int[] getOrderNodePosition = new int[3];
		public int[] getWorldMapLocation_tmp = new int[2];
		public bool[] getAnimalList_tmp;
		public int[][] updateWorldMarchRoute_tmp;
		public int[][] worldMapRoadUpdateBegin_tmp;

		public static AppData GetInstance()
		{
			if (apdat_ == null) {
				apdat_ = new AppData();
				apdat_.Init();
			}
			return apdat_;
		}

		private AppData()
		{
			for (int i = 0; i < humans_.Length; i++) {
				humans_[i] = new FastVector();
			}
			for (int i = 0; i < recordReports_.Length; i++) {
				recordReports_[i] = new long[][] { new long[REPORTTEXT.Length], new long[REPORTTEXT.Length] };
			}
			for (int i = 0; i < gameObjects_.Length; i++) {
				gameObjects_[i] = new int[100][];
				for (int j = 0; j < gameObjects_[i].Length; j++) {
					gameObjects_[i][j] = new int[10];
				}
			}
			sysSave_ = new SaveData();
			// 初回起動の音量（最大）
			sysSave_.ints[3] = sysSave_.ints[4] = 5;
		}

		// フォームとリソースの作成（GetInstanceから一度だけ）
		private void Init()
		{
			canvas_ = Canvas.GetInstance();
			LoadResources();
			frmBoot_ = new BootForm();
			frmTitle_ = new TitleForm();
			frmGame_ = new GameForm();
			frmAction_ = new ActionForm();
		}

		//--------------------------------------------------------------------
		// リソース
		//--------------------------------------------------------------------
		// リソースのjar（レコード1の2番）。名前ごとに img名前.inf / seb名前.inf を持つ
		private const int REC_RESOURCE = 2;

		private static ResourceManager LoadResource(byte[] jar, string name)
		{
			ResourceManager res = new ResourceManager("img" + name + ".inf", "seb" + name + ".inf", null, null, null, null, null);
			res.Load(jar, 3);
			return res;
		}

		private void LoadResources()
		{
			byte[] jar = RecordStore.ReadRecord(1, REC_RESOURCE);
			resCom_ = LoadResource(jar, "com");
			resGame_ = LoadResource(jar, "game");
			resGadget_ = LoadResource(jar, "gadget");
			resBody_ = LoadResource(jar, "body");
			resHead_ = LoadResource(jar, "head");
			resResident_ = LoadResource(jar, "resident");
			resEquipAction_[0] = LoadResource(jar, "equip");
			resChip_[0] = LoadResource(jar, "chip");
			resBattle_ = LoadResource(jar, "battle");
			resFlight_ = LoadResource(jar, "flight");
			resStgObj_ = LoadResource(jar, "stage");
			resWorld_ = LoadResource(jar, "world");
			resSound_ = LoadResource(jar, "sound");

			// 体の頭の高さ
			bodyHeadHeight_ = new int[resBody_.seb.Length];
			for (int i = 0; i < bodyHeadHeight_.Length; i++) {
				if (resBody_.seb[i] != null && resBody_.seb[i].GetMaxFrame() > 0) {
					bodyHeadHeight_[i] = -resBody_.seb[i].GetBoundingRect(0)[1];
				}
			}
			playSeTable_ = new int[resSound_.sound.Length];
			playSeTime_ = new long[resSound_.sound.Length];
		}

		//--------------------------------------------------------------------
		// 汎用
		//--------------------------------------------------------------------
		// 比率に応じて添字を選ぶ（合計が0以下なら-1）
		public static int RandomChoice(int[] ratios)
		{
			int total = Sum(ratios);
			if (total <= 0) {
				return -1;
			}
			int r = Random(total);
			for (int i = 0; i < ratios.Length; i++) {
				if (ratios[i] <= 0) {
					continue;
				}
				r -= ratios[i];
				if (r < 0) {
					return i;
				}
			}
			return -1;
		}

		// <0>,<1>...をタブ区切りの引数で置き換える
		public string Replace(string text, string arg)
		{
			if (text == null || arg == null) {
				return text;
			}
			string[] args = StringUtil.Split(arg, "\t", false, false, false);
			for (int i = 0; i < args.Length; i++) {
				text = StringUtil.Replace(text, "<" + i + ">", args[i]);
			}
			return text;
		}

		public void Push(SubForm form)
		{
			FormManager.GetInstance().Push(form);
		}

		public void AddErrorLog(string msg)
		{
			if (Config.PRINT) {
				Log.Info(msg);
			}
			sysSave_.strs[11] += msg + "\n";
			int len = StringEx.Length(sysSave_.strs[11]);
			if (len > 1024) {
				sysSave_.strs[11] = StringEx.SubstringJ(sysSave_.strs[11], len - 1024);
			}
		}

		// 時間帯による暗さなどを表示するか
		public bool IsTimeEffectEnable()
		{
			return GetQualityLevel() == 0;
		}

		// 月々の維持費
		public int GetUpkeep()
		{
			int upkeep = 0;
			for (int i = 0; i < chipModels_.Length; i++) {
				if (chipModels_[i] == null || chipModels_[i].upkeep_ == 0) {
					continue;
				}
				upkeep += chipModels_[i].upkeep_ * map_.modelTable_[i].Size();
			}
			return upkeep;
		}

		// 2つの矩形(x,y,w,h)を包む矩形
		public short[] CompositeRect(short[] rect1, short[] rect2)
		{
			if (rect1 == null) {
				return rect2;
			}
			if (rect2 == null) {
				return rect1;
			}
			int x1 = Min(rect1[0], rect2[0]);
			int y1 = Min(rect1[1], rect2[1]);
			int x2 = Max(rect1[0] + rect1[2], rect2[0] + rect2[2]);
			int y2 = Max(rect1[1] + rect1[3], rect2[1] + rect2[3]);
			return new short[] { (short)x1, (short)y1, (short)(x2 - x1), (short)(y2 - y1) };
		}

		//--------------------------------------------------------------------
		// 人
		//--------------------------------------------------------------------
		public Human CreateHuman(int type, int chara)
		{
			Human human = new Human(type, chara);
			humans_[type].AddElement(human);
			allHumans_.AddElement(human);
			return human;
		}

		public void RemoveHuman(Human human)
		{
			human.Dispose();
			for (int i = 0; i < humans_.Length; i++) {
				humans_[i].RemoveElement(human);
			}
			allHumans_.RemoveElement(human);
		}

		// 同じ列（同じ建物か同じチップ）に並んでいるか
		private bool CheckSameQueue(Human h, int xi, int yi, Human human, int queueType)
		{
			if (h == human || h.queueType_ == -1) {
				return false;
			}
			if (queueType != -1 && h.queueType_ != queueType) {
				return false;
			}
			if (h.queueXi_ == xi && h.queueYi_ == yi) {
				return true;
			}
			MapChip[][] chips = map_.mapchips_;
			Building building = chips[yi][xi] == null ? null : chips[yi][xi].GetBuilding();
			MapChip from = chips[h.queueYi_][h.queueXi_];
			return building != null && from != null && building == from.GetBuilding();
		}

		public int GetQueueNum(int xi, int yi, int type)
		{
			return GetQueueNum(xi, yi, type, null, -1);
		}

		// 列に並んでいる人の数
		public int GetQueueNum(int xi, int yi, int type, Human human, int queueType)
		{
			FastVector list = humans_[type];
			int num = 0;
			for (int i = 0; i < list.elementCount; i++) {
				if (CheckSameQueue((Human)list.elementData[i], xi, yi, human, queueType)) {
					num++;
				}
			}
			return num;
		}

		public int GetLastQueueIndex(int xi, int yi, int type, int queueType)
		{
			return GetLastQueueIndex(xi, yi, type, null, queueType);
		}

		// 列の最後のインデックス（誰もいなければ-1）
		public int GetLastQueueIndex(int xi, int yi, int type, Human human, int queueType)
		{
			FastVector list = humans_[type];
			int last = -1;
			for (int i = 0; i < list.elementCount; i++) {
				Human h = (Human)list.elementData[i];
				if (CheckSameQueue(h, xi, yi, human, queueType) && h.queueIndex_ > last) {
					last = h.queueIndex_;
				}
			}
			return last;
		}

		// 列の位置 {x, y, 向き(-1:指定なし)}
		public int[] GetOrderPosition(int xi, int yi, int dir, int index, Human human, int queueType)
		{
			int[] center = GetCellCenter(xi, yi);
			int space = 5;
			getOrderNodePosition[0] = center[0] + DIRECT4[dir][0] * index * space * 2;
			getOrderNodePosition[1] = center[1] + DIRECT4[dir][1] * index * space;
			getOrderNodePosition[2] = -1;
			return getOrderNodePosition;
		}

		//--------------------------------------------------------------------
		// 体・モーション
		//--------------------------------------------------------------------
		public int GetBodyFrame(int seb, int frame)
		{
			int[] param = BODY_PARAMS[seb];
			int max = resBody_.seb[seb].GetMaxFrame();
			if (max <= 0) {
				return 0;
			}
			int n = frame / param[0];
			if (param[1] == 1) {
				return n % max;
			}
			return ClampMax(n, max - 1);
		}

		public MotionData GetMotion(Character chara, int motionSet, bool drow)
		{
			return motionSetData_[motionSet].motions_[chara.GetMotionType()][drow ? 1 : 0];
		}

		public int GetBodyFrame(Character chara, int motionSet, int frame, bool drow, int posture)
		{
			return GetBodyFrame(chara, motionSet, frame, drow, posture, 0);
		}

		// モーションのフレーム数からSEBのフレームを求める（speed 0:既定の速さ）
		public int GetBodyFrame(Character chara, int motionSet, int frame, bool drow, int posture, int speed)
		{
			MotionData motion = GetMotion(chara, motionSet, drow);
			int[] frames = motion.motionFrames_[posture];
			if (speed <= 0) {
				speed = ClampMin(motion.motionSpeed_[posture], 1);
			}
			int n = frame / speed;
			if ((motionSetData_[motionSet].flag_ & MotionSetData.FLAG_LOOP) != 0) {
				return frames[n % frames.Length];
			}
			return frames[ClampMax(n, frames.Length - 1)];
		}

		public void DrawHuman(Graphics g, int x, int y, int seb, int frame, int chara)
		{
			DrawHuman(g, x, y, seb, frame, chara, 0, -1, -1, null);
		}

		public void DrawHuman(Graphics g, int x, int y, int seb, int frame, Human human)
		{
			DrawHuman(g, x, y, seb, frame, human.characterIndex_, 0, -1, -1, null);
		}

		public void DrawHuman(Graphics g, int x, int y, int seb, int frame, battle.Fighter fighter)
		{
			int chara = fighter.GetCharacter().id_;
			// 乗り物のSEBならペットを描く
			if (fighter.pet_[2] != 0 && fighter.pet_[2] == seb) {
				chara = fighter.pet_[4];
			}
			DrawHuman(g, x, y, seb, frame, chara, 0, -1, -1, null);
		}

		public void DrawHuman(Graphics g, int x, int y, int seb, int frame, int chara, int mode, int head, int body)
		{
			DrawHuman(g, x, y, seb, frame, chara, mode, head, body, null);
		}

		// 体SEBのスプライトを頭・体・装備の画像で描く
		// 画像番号 0:頭(resHead_), 1-9:装備(equipImageData_), 10以上:体
		// pet {x, y, seb, frame, chara} があれば先に乗り物を描く
		public void DrawHuman(Graphics g, int x, int y, int seb, int frame, int chara, int mode, int head, int body, int[] pet)
		{
			if (pet != null && pet[2] != 0) {
				DrawHuman(g, pet[0], pet[1], pet[2], pet[3], pet[4], mode, -1, -1, null);
			}
			Character c = characters_[chara];
			if (head == -1) {
				head = c.head_;
			}
			int[][] sprites = resBody_.seb[seb].GetSprites(frame);
			for (int i = 0; i < sprites.Length; i++) {
				int[] spr = sprites[i];
				int imgId = spr[1];
				Image[] imgs = resBody_.img;
				if (imgId < 0) {
					continue;
				}
				if (imgId == 0) {
					imgs = resHead_.img;
					imgId = head;
				} else if (imgId < 10) {
					if (c.equipImages_ == null || c.equipImages_.Length < imgId || c.equipImages_[imgId - 1] == -1) {
						continue;
					}
					EquipImageData equip = equipImageData_[c.equipImages_[imgId - 1]];
					imgs = equip.resource_ == 0 ? resBody_.img : resEquipAction_[0].img;
					imgId = equip.image_;
				} else if (body != -1) {
					imgId = 10 + body;
				}
				if (imgId < 0 || imgs.Length <= imgId || imgs[imgId] == null) {
					continue;
				}
				DrawSebImage(g, x, y, spr, imgs[imgId]);
			}
		}

		// 住人（会話用の顔つき）を描く。画像番号0を住人の画像に差し替える
		public void DrawResident(Graphics g, int x, int y, int seb, int frame, int talk)
		{
			int[][] sprites = resResident_.seb[seb].GetSprites(frame);
			for (int i = 0; i < sprites.Length; i++) {
				int[] spr = sprites[i];
				int imgId = spr[1];
				if (imgId < 0) {
					continue;
				}
				if (imgId == 0) {
					imgId = talk;
				}
				if (imgId < 0 || resResident_.img.Length <= imgId || resResident_.img[imgId] == null) {
					continue;
				}
				DrawSebImage(g, x, y, spr, resResident_.img[imgId]);
			}
		}

		//--------------------------------------------------------------------
		// 数字画像
		//--------------------------------------------------------------------
		public void DrawNumImage(Graphics g, int seb, string header, long value, string footer, int x, int y, int padding, int anchor)
		{
			DrawNumImage(g, seb, header + value + footer, x, y, padding, anchor);
		}

		// 文字列を数字SEBで描く（フレーム番号 = 文字 - '0'）
		public void DrawNumImage(Graphics g, int seb, string str, int x, int y, int padding, int anchor)
		{
			Seb s = resCom_.seb[seb];
			int max = s.GetMaxFrame();
			int len = StringEx.Length(str);
			int w = 0;
			int h = 0;
			for (int i = 0; i < len; i++) {
				int f = StringEx.CharAt(str, i) - '0';
				if (f < 0 || max <= f) {
					continue;
				}
				short[] rect = s.GetBoundingRect(f);
				w += rect[2] + padding;
				h = Max(h, rect[3]);
			}
			if (w > 0) {
				w -= padding;
			}
			if ((anchor & 2) != 0) {
				x -= w / 2;
			} else if ((anchor & 4) != 0) {
				x -= w;
			}
			if ((anchor & 32) != 0) {
				y -= h / 2;
			} else if ((anchor & 64) != 0) {
				y -= h;
			}
			for (int i = 0; i < len; i++) {
				int f = StringEx.CharAt(str, i) - '0';
				if (f < 0 || max <= f) {
					continue;
				}
				short[] rect = s.GetBoundingRect(f);
				s.DrawFrame(g, x - rect[0], y - rect[1], resCom_.img, f, -1);
				x += rect[2] + padding;
			}
		}

		//--------------------------------------------------------------------
		// ポップアップメッセージ
		//--------------------------------------------------------------------
		private class PopupMessage
		{
			public int kind_;
			public string text_;
			public int id_;
			public int icon_;
			public int dialog_;
			public int arg_;
			public int time_;
		}

		public void AddPopupMessage(int kind, string text)
		{
			AddPopupMessage(kind, text, -1, -1, -1, 0);
		}

		// kind:種類, id:消去用の番号, icon:resCom_のSEB(-1:なし), dialog:関連するダイアログの種類, arg:アイコンのフレーム
		public void AddPopupMessage(int kind, string text, int id, int icon, int dialog, int arg)
		{
			PopupMessage msg = new PopupMessage();
			msg.kind_ = kind;
			msg.text_ = text;
			msg.id_ = id;
			msg.icon_ = icon;
			msg.dialog_ = dialog;
			msg.arg_ = arg;
			popupMessages_.AddElement(msg);
		}

		public void UpdatePopupMessage()
		{
			for (int i = popupMessages_.elementCount - 1; i >= 0; i--) {
				PopupMessage msg = (PopupMessage)popupMessages_.elementData[i];
				if (++msg.time_ >= POPUP_TIME) {
					popupMessages_.RemoveElementAt(i);
				}
			}
		}

		public void ClearPopupMessages()
		{
			popupMessages_.RemoveAllElements();
		}

		public void RemovePopupMessages(int id)
		{
			for (int i = popupMessages_.elementCount - 1; i >= 0; i--) {
				if (((PopupMessage)popupMessages_.elementData[i]).id_ == id) {
					popupMessages_.RemoveElementAt(i);
				}
			}
		}

		public void DrawPopupMessage(Graphics g, int bottom, int id)
		{
			DrawPopupMessage(g, bottom, false, id);
		}

		// 下から積み上げて表示（text false:枠、true:文字）。id -1 なら全て
		public void DrawPopupMessage(Graphics g, int bottom, bool text, int id)
		{
			int y = bottom;
			for (int i = popupMessages_.elementCount - 1; i >= 0; i--) {
				PopupMessage msg = (PopupMessage)popupMessages_.elementData[i];
				if (id != -1 && msg.id_ != id) {
					continue;
				}
				y -= POPUP_HEIGHT + 2;
				int x = 8;
				if (!text) {
					g.SetColor(msg.kind_ == 2 ? Graphics.GetColorOfRGB(255, 240, 200) : Graphics.GetColorOfRGB(250, 250, 240));
					g.FillRect(x, y, 224, POPUP_HEIGHT);
					g.SetColor(COLOR_RULED_LINE);
					g.DrawRect(x, y, 224, POPUP_HEIGHT);
				} else {
					int left = x + 4;
					if (msg.icon_ != -1) {
						resCom_.DrawSebAnchor(g, left, y + POPUP_HEIGHT / 2, msg.icon_, msg.arg_, 1 | 32);
						left += 16;
					}
					TextLayout.Draw(g, msg.text_, left, y + 4, x + 220 - left, 12, COLOR_FONT_BLACK, 0, 1 | 16);
				}
			}
		}

		//--------------------------------------------------------------------
		// 3Dエフェクト（Zソートに入れて描く） {種類, x, y, 高さ, 経過, 引数, 速さ}
		//--------------------------------------------------------------------
		private void AddEffect3D(int type, int x, int y, int height, int arg, int speed)
		{
			effect3D_.AddElement(new int[] { type, x, y, height, 0, arg, speed });
		}

		public void AddEffectConstructSmoke(int x, int y, int height)
		{
			AddEffect3D(0, x, y, height, 0, 1);
		}

		public void AddEffectMine(int x, int y, int height, int arg, int speed)
		{
			AddEffect3D(1, x + 30, y + 15, height, arg, ClampMin(speed, 1));
		}

		public void AddEffectSteam(int x, int y, int height)
		{
			AddEffect3D(2, x, y, height, 0, 1);
		}

		public void AddEffectTerritory(int x, int y, int height)
		{
			AddEffect3D(3, x + 30, y + 15, height, 0, 1);
		}

		public void AddEffectWorldSmoke(int x, int y, int size)
		{
			AddEffect3D(4, x, y, 0, size, 1);
		}

		public void AddEffectWorldExplosion(int x, int y, int arg)
		{
			AddEffect3D(5, x, y, 0, arg, 1);
		}

		public void UpdateEffect3D()
		{
			for (int i = effect3D_.elementCount - 1; i >= 0; i--) {
				int[] e = (int[])effect3D_.elementData[i];
				e[4] += e[6];
				if (e[4] / 2 >= resCom_.seb[EFFECT3D_INFO[e[0]][0]].GetMaxFrame()) {
					effect3D_.RemoveElementAt(i);
				}
			}
		}

		public void DrawEffect3D(int camX, int camY, int[] view)
		{
			DrawEffect3D(camX, camY, view, false);
		}

		// 表示範囲 view{x,y,w,h} のエフェクトをZソートリスト0に入れる（world: 世界地図のもの）
		public void DrawEffect3D(int camX, int camY, int[] view, bool world)
		{
			for (int i = 0; i < effect3D_.elementCount; i++) {
				int[] e = (int[])effect3D_.elementData[i];
				int[] info = EFFECT3D_INFO[e[0]];
				if ((info[1] == 1) != world) {
					continue;
				}
				int x = e[1] - camX;
				int y = e[2] - e[3] - camY;
				if (!world && !bririlin.unity.math.BririlinMath.CheckHitRect(view[0] - 60, view[1] - 60, view[2] + 120, view[3] + 120, x, y, 1, 1)) {
					continue;
				}
				InsertGameObject(0, 4, -1, e[2] * 100 + (world ? 20000 : 50), info[0], e[4] / 2, x, y);
			}
		}

		//--------------------------------------------------------------------
		// 乱数（java.util.Randomと同じ線形合同法）
		//--------------------------------------------------------------------
		private class RandomGenerator
		{
			private long seed_;

			public RandomGenerator(long seed)
			{
				SetSeed(seed);
			}

			public void SetSeed(long seed)
			{
				seed_ = (seed ^ 0x5DEECE66DL) & ((1L << 48) - 1);
			}

			public int NextInt()
			{
				seed_ = (seed_ * 0x5DEECE66DL + 0xBL) & ((1L << 48) - 1);
				return (int)((ulong)seed_ >> 16);
			}
		}
	}
}
