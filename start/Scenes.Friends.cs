// The friends' part of the game scene: invites, the friend list, friends' islands, the present box and news.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void Friends(SceneBuilder b, GameObject island, GameObject ui)
	{
	}

	static void FriendsWired(SceneBuilder b, GameObject island, GameObject ui)
	{
		PopupPaths(b, ui.GetComponent<UIController>(), "m_FavoriteButton:Friend_After_Icon:Friend_Before_Icon",
			"m_LikeButton:Bg:Like_After_Icon:Like_Before_Icon");
	}

	// The scene between two islands: it loads the game scene again with the island to visit, or the player's own.
	public static void SwitchFriendIsland()
	{
		SceneBuilder b = new SceneBuilder();
		b.Obj("FriendIslandSwitch", null, typeof(FriendIslandSwitch));
		b.WireAll();
		b.Activate();
	}
}
