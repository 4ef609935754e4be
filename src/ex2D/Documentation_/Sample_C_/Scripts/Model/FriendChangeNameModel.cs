/*
 * Response to a name change, carrying the player's own island entry.
 */
using System;

[Serializable]
public class FriendChangeNameModel : BaseModel<FriendChangeNameModel> {
	public FriendListInfoModel myIsland;
}
