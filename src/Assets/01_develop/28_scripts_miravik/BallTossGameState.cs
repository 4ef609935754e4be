/// <summary>
/// 玉入れに参加している猫（玉入れ台）の状態
/// </summary>
public enum BallTossGameState
{
	NONE,
	NOT_ENTRY,
	WAIT_READY,
	COUNTDOWN,
	GAMING,
	RESULTING,
}
