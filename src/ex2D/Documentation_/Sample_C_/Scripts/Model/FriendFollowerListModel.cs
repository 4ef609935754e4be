/*
 * Follower list entries, a flag for whether more exist, and the total follower count.
 */
using System;
using System.Collections.Generic;

	
[Serializable]
public class FriendFollowerListModel : BaseModel<FriendFollowerListModel> {
	public List<FriendListInfoModel> friends;
	public bool hasNext;
	public int followerCount;
}
