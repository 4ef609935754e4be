/*
 * Reply carrying only the player's own island list entry.
 */
using System;

[Serializable]
public class FriendMyIslandModel : BaseModel<FriendMyIslandModel> {
	public FriendListInfoModel myIsland;
}
