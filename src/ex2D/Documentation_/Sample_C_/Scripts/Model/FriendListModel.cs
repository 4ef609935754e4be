/*
 * Friend list entries together with the player's own island entry.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class FriendListModel : BaseModel<FriendListModel> {
	public List<FriendListInfoModel> friends;
	public FriendListInfoModel myIsland;
}
