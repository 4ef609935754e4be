/*
 * Invite reply carrying a single user id for the friend.
 */
using System;

[Serializable]
public class FriendInviteModel : BaseModel<FriendInviteModel> {
	public int FriendUserId;
}
