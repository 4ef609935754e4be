/*
 * A visited island: its save data as one string, plus flags for like, friendship, and the cat
 * food, butterfly and Funassyi visitors.
 */
using System;

[Serializable]
public class FriendIslandGetIslandModel : BaseModel<FriendIslandGetIslandModel> {
	public string saveData;
	//すでにいいねをしているかどうか.
	public bool alreadyLike;
	//すでに花友かどうか.
	public bool alreadyFriend;
	//ネコ缶を伴っているかどうか.
	public bool isCatfood;
	//蝶を伴っているかどうか.
	public bool isButterfly;
	//ファニャッシを伴っているかどうか.
	public bool isFunassyi;
}
