/*
 * Decoration reply with the player's MyModel and own island entry.
 */
using System;

[Serializable]
public class FriendSetIslandDecoModel : BaseModel<FriendSetIslandDecoModel> {
	public MyModel my;
	public FriendListInfoModel myIsland;
}
