namespace game {

	/**
	 * 待ちスクリプト.<br>
	 * 時刻(hour_)かカウント(wait_)で、スクリプト(delayId_)の指定行から実行を再開する.
	 */
	public class DelayEvent {
		/** 再開するスクリプトの番号(AppData.GetDelayScript). */
		public int delayId_;
		/** 再開する行. */
		public int line_;
		/** 残りカウント. */
		public int wait_;
		/** 起動する時(-1:指定なし). */
		public int hour_;
		/** 実行時のキャラクター. */
		public int rideChara_;
		public string args_;
		public int[] argi_;
	}
}
