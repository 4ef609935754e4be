using System;
using System.Collections.Generic;

using GsonFx;
	
[Serializable]
public class FriendFollowListModel : BaseModel<FriendFollowListModel> {
	public List<FriendListInfoModel> friends;
	public FriendListInfoModel myIsland;
}
