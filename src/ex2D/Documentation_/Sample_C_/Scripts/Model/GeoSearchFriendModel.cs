using System;
using System.Collections.Generic;

using GsonFx;

[Serializable]
public class GeoSearchFriendModel : BaseModel<GeoSearchFriendModel> {
	public List<FriendListInfoModel> userList;
}
