/*
 * Follow reply whose only field reports an existing friendship.
 */
using System;

[Serializable]
public class FriendFollowModel : BaseModel<FriendFollowModel> {
	public bool alreadyFriend;
}
