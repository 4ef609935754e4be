// The core of the game scene: the cats, the butterfly, the experience gauge, the tutorial and the debug menu.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void Core(SceneBuilder b, GameObject island, GameObject ui)
	{
	}

	// The butterfly that appears on the island is a prefab: it flies between twelve points.
	static void Butterfly(SceneBuilder b, GameObject island)
	{
		ButterflyAnimationManager butterfly = (ButterflyAnimationManager)Resources.Load("start/Butterfly", typeof(ButterflyAnimationManager));
		var points = new List<Transform>();
		for (int i = 0; i < 12; i++) points.Add(b.Obj("Point" + i, butterfly.transform).transform);
		SceneBuilder.Set(butterfly, "m_EntryPoints", points);
		SceneBuilder.Set(butterfly, "m_TurnPoints", points);
		SceneBuilder.Set(butterfly, "m_WingColorSamples", new List<Color> { Color.white });
		island.transform.Find("AnimalController").GetComponent<AnimalController>().m_Butterfly = butterfly;
	}

	// The cats' sprite animations are art that is not here: each clip that a cat plays (CharacterAnimeManager's names) lasts a fifth of a second.
	static void CatClips(GameObject cat)
	{
		exSpriteAnimation anime = cat.GetComponent<exSpriteAnimation>();
		var names = (Dictionary<CharaAnime, string[]>)typeof(CharacterAnimeManager)
			.GetField("anime2names", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		foreach (string[] pair in names.Values)
			foreach (string name in pair) {
				exSpriteAnimClip clip = new exSpriteAnimClip { name = name };
				clip.frameInfos.Add(new ex2D.exFrameInfo { length = 0.2f });
				anime.animations.Add(clip);
			}
	}

	static void CoreWired(SceneBuilder b, GameObject island, GameObject ui)
	{
		CatClips(SceneBuilder.Get<GameObject>(island.transform.Find("CatController").GetComponent<CatController>(), "characterPrefab"));
		PopupPaths(b, ui.GetComponent<UIController>(), "m_ExperienceGauge:Experience:FriendIslandBG/FriendName");
	}
}
