using System;
using System.Collections.Generic;

using GsonFx;
	
[Serializable]
public class FriendFollowerListModel : BaseModel<FriendFollowerListModel> {
	public List<FriendListInfoModel> friends;
	public bool hasNext;
	public int followerCount;
}
