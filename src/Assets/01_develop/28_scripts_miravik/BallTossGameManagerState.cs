/// <summary>
/// 玉入れ全体の進行状態
/// </summary>
public enum BallTossGameManagerState
{
	ACCEPTING,
	ACCEPTING_NEVER,
	WAIT_ALL_READY,
	COUNTDOWN,
	GAMING,
	RESULTING,
}
