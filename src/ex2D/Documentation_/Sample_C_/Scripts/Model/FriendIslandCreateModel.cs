/*
 * Island creation reply holding just a success flag.
 */
using System;

[Serializable]
public class FriendIslandCreateModel : BaseModel<FriendIslandCreateModel> {
	public bool success;
}
