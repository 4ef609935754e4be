/// <summary>
/// 部屋・島の設定値。
/// </summary>
public static class ConfigRoom
{
	// 機能が解放されるプレイヤーレベル
	public enum UNLOCK_LEVEL
	{
		_10 = 10,
	}
}
