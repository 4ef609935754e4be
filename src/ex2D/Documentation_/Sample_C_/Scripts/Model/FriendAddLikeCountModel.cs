/*
 * Response to a like, carrying that friend island's list entry.
 */
using System;

[Serializable]
public class FriendAddLikeCountModel : BaseModel<FriendAddLikeCountModel> {
	public FriendListInfoModel friendIsland;
}
