/*
 * Unfollow reply whose single field carries the friendship flag.
 */
using System;

[Serializable]
public class FriendUnfollowModel : BaseModel<FriendUnfollowModel> {
	public bool alreadyFriend;
}
