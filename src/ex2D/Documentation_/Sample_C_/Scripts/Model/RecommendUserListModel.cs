/*
 * Recommended islands, split into a random users list and a top users list.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class RecommendUserListModel : BaseModel<RecommendUserListModel> {
	public List<FriendListInfoModel> randomUsers;
	public List<FriendListInfoModel> topUsers;
}
