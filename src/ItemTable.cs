/// <summary>
/// マップに置く物の種類の番号 (MapController.SetObjectType の objectType)。
/// </summary>
public static class ItemTable
{
	public static class ItemID
	{
		// 何も無い
		public const int REMOVED = MAP_ID.NONE;
		// 探検の木: 倒れるまで撤去予約として誰も入れない
		public const int EXPLORERTREE = MAP_ID.RESERVE_REMOVED;
	}
}
