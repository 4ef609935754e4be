/*
 * Location search result, returned as a list of friend island entries.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class GeoSearchFriendModel : BaseModel<GeoSearchFriendModel> {
	public List<FriendListInfoModel> userList;
}
