/*
 * Location-based friend creation reply holding a success flag.
 */
using System;

[Serializable]
public class GeoCreateFriendModel : BaseModel<GeoCreateFriendModel> {
	public bool success;
}
