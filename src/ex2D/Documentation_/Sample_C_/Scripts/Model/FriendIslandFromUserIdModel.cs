/*
 * A friend's island, fetched by user id, as a list entry.
 */
using System;

[Serializable]
public class FriendIslandFromUserIdModel : BaseModel<FriendIslandFromUserIdModel> {
	public FriendListInfoModel friendIsland;
}
