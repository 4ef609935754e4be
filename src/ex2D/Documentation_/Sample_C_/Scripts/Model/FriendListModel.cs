using System;
using System.Collections.Generic;

using GsonFx;

[Serializable]
public class FriendListModel : BaseModel<FriendListModel> {
	public List<FriendListInfoModel> friends;
	public FriendListInfoModel myIsland;
}
