/*
 * Holds build-wide settings as public static fields, which other code reads as MyConfig.NAME.
 * DEBUG and PTW are the master switches, and many of the debug flags below are computed from them.
 * Those flags are computed only once, when the type is initialized, so reassigning DEBUG or PTW at
 * run time leaves them unchanged. The switches must therefore be set in source before building.
 */
using UnityEngine;

namespace cfg
{
    public class MyConfig :bririlin.common.cfg.Config
    {
		static public int APPLI_TYPE = 2;
		static public bool DEBUG = false;	//TRUE/FALSE
		static public bool PTW = false;	//日本国内PTW_TEST
		
		// プロジェクト切替に関する設定項目
		static public bool COUNT_ENABLE = DEBUG ? true : false;	//起動回数を取るか取らないか
		/// <summary>
		/// Static initializers run in declaration order, so DEBUG and PTW must stay above every
		/// flag that reads them. A flag placed above them would read the bool default of false.
		/// </summary>
		static public bool PRINT = DEBUG ? true : false;	// Debug.Log()とprintf(){}を出すか出さないか
		/// <summary>
		/// With DEBUG true and PTW true this gives false, so the check is off in PTW test builds.
		/// With DEBUG false it is false whatever PTW holds.
		/// </summary>
		static public bool USE_UNUSE_CHECK = DEBUG ? !PTW : false;
		static public int LANGUAGE = -1;	// -1:default
		
		//【低スペック検証】スペック低めタイトル向け、低スペック端末での動作試験モード
		static public bool LOWDEPTH_TEST = false;
		//イメージをフルスクリーンで表示するときはTRUEにしてください。ただしTRUEにすると画像が劣化します。
		static public bool FULLSCREEN = false;
		//AD：0:IPHONE 1:IPAD 2:IPAD2
		static public int AD_SIZE = 0;
		static public bool LOCALIZE_FONT_SCALE = false;	// 日英共用フォントのスケールをLocalize.textScaleに任せる
		// プロジェクト切替に関する設定項目
		static public bool ICLOUD = true;	//TRUE/FALSE　iCloudにバックアップしないコンテンツはFALSEにすること
		//公開鍵を平文で記述。この値はRSA暗号化された画像のチェック判定に使用
		static public string BASE64_PUBLIC_KEY = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAmp4nkTi9cXIfx3bxAtIiFKYtNPnXzkx01PkfcYaRHKsZYxsOfGwxoJtlZfgovAgn5m+OsX7d0xrGON+4/fYDgqw4Pfz8Gg//g0DV3JJ202wh07OykycemKTR7DXipiXnehEIajW8hX5gIFqFX730RBcDlF0aQAEMM7mYQEw/ZMxXh0dAwC3j1AWfgAzbx1gym86Mj1tTc2p0L/GO6WFKV5NY4cIQ45AX5Z85GELL52vlpFZ4nTy90Hsy3yguAVQ9SoXbE/cEu8139Cn2SjNoykiL3EKqUVx3ux///s0e1kqJcpWkm5mV/8VlsEdFJWOv8QY3lWU3bKLp7KdeYkbDQQIDAQAB";
		static public string AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000000";
		
		//DeviceCheckパラメータ//
		static public bool TRACE_URL = true;	//TRUE/FALSE
		static public bool DEBUG_UID = true;	//TRUE/FALSE
		static public string UID = "000000000000";
		static public bool REGIST_ENABLE = false;	// 年齢認証
		static public bool TRIAL_VERSION = false;	// trialでは広告を表示しない
		
		// admob enable
		static public bool ADMOB_ENABLE = false;	// TRUE=ADMOBを使用する:FALSE=ADMOBを使用しないで代わりにとりあえずのためのアフィリエイトを使用する

		/// <summary>
		/// With DEBUG false as declared, every flag derived from DEBUG evaluates to false,
		/// including the ones that also read PTW.
		/// </summary>
		public static bool DEBUG_CMD = DEBUG ? true : false;	// NINJA5.0 TRUE/FALSE デバック用の行動コマンドを付加する
		public static bool DEBUG_SEND_SC = (DEBUG ? 0 : 0) == 1;
		public static bool DEBUG_CMD_DEV = DEBUG ? true : false;	// 開発用バトル動作コマンド
		
		//デバッグ用メッセージの表示
		static public bool SHOW_DEBUG = DEBUG ? !PTW : false;	//TRUE/FALSE
		//デバッグ用FPS表示のON、OFF
		static public bool SHOW_FPS = DEBUG ? true : false;			//TRUE/FALSE
		static public bool SHOW_MEM = (DEBUG ? 0 : 0) == 1;			//TRUE/FALSE
		//サウンドをコンテンツ毎にOFFする。
		static public bool MUTE_SE = DEBUG ? !PTW : false;	//TRUE / FALSE
		//debug用fps無制限
		static public bool FPS_UNLIMITED = DEBUG ? !PTW : false;
		//ギミックポイントの見える化
		static public bool SHOW_GUIDEPOINT = DEBUG ? !PTW : false;
		//Debug用ゲームロジック　処理スピードを下げる
		static public bool DEBUG_SLOW = DEBUG ? !PTW : false;
		//Debug用ゲームロジック　処理スピードを上げる
		static public bool DEBUG_FAST = DEBUG ? true : false;
		//Debug用ゲームロジック　COINたくさん取得
		static public bool DEBUG_MONEYUP = DEBUG ? !PTW : false;
		//Debug用ウィンドウが開かないように軽くする
		static public bool DEBUGWINDOW_LITE = false;
		
		//Unityエディター中だけTRUEにすること
		static public bool UNITY_EDITOR = false;
		
		//ビルド前にプロモーションコードを変える
		static public int PID = 70;
		
		// NINJA6.0
		// 「二重化タイトル」用の定数
		static public string APPLI_NAME = "ninja_android_ja";	// 別タイトル用のファイル名文字列
		static public string OUTPUT_CSV_NAME = "Ninja Village"; // csv書き出し時の接尾辞
    }
}
