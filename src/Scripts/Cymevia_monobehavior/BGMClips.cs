// The background musics; the value indexes BGMClipPair.TABLE, in the same order.
public enum BGMClips
{
	BGM_Game = 0,
	BGM_Opening,
	BGM_MainTitle,
	BGM_FriendIsland,
	BGM_Dummy,
	BGM_Fishing,
	BGM_FishFight,
	BGM_FishDictionary,

	BGM_Fishing_DL,
	BGM_FishFight_DL,
	BGM_FishDictionary_DL,
	BGM_FriendIsland_DL,
	BGM_Game_DL,
}
