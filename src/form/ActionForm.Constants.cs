namespace form
{
    public partial class ActionForm : MyFormBase
    {
        // 合戦の状態（STATE_WAR_* と同じ）
        public const int STATE_START = STATE_WAR_READY; // 開戦前
        public const int STATE_READY = STATE_WAR_TURN; // ターンの準備
        public const int STATE_MAIN = STATE_WAR; // 合戦中
        public const int STATE_RESULT = STATE_WAR_RESULT; // 結果

        // フェードアウトして村へ戻る
        public const int FADE_END = FADE_OUT;

        // 合戦中の進行（warMode_）
        public const int WARMODE_FORMATION = 0; // 陣形（次の兵種へ）
        public const int WARMODE_SHOT = 1; // 射撃
        public const int WARMODE_ATTACK = 2; // 攻撃
        public const int WARMODE_DAMAGE = 3; // ダメージ割り振り
        public const int WARMODE_END = 4; // 終了
        public const int WARMODE_SKILL_POWERUP = 5; // 陣形効果の強化
    }
}
