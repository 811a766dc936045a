namespace game
{
/**
 * 経路探索のノード. Map.GetRouteMap / GetRouteMapDFS が地図の大きさだけ作る.
 */
public class RouteNode {

	/** 計算済み（到達した） */
	public const int FLAG_CALCURATED = 1;
	/** 探索キューに入っている */
	public const int FLAG_ON_Q = 2;
	/** 目標のマス */
	public const int FLAG_GOAL = 4;
	/** 決定した終点 */
	public const int FLAG_START = 8;

	/** マス目座標 */
	public int x_;
	public int y_;
	/** 始点からのコスト */
	public int cost_;
	/** コスト＋推定コスト */
	public int hcost_;
	public int flag_;
	/** 一つ前のマス（始点は-1） */
	public int fromX_;
	public int fromY_;

	public RouteNode(int x, int y) {
		x_ = x;
		y_ = y;
		fromX_ = fromY_ = -1;
		cost_ = hcost_ = int.MaxValue;
	}
}
}
