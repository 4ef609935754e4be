// The farm's part of the game scene: fields, flower beds, trees, rocks, the island's extension and the level-up.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void Farm(SceneBuilder b, GameObject island, GameObject ui)
	{
	}

	// A field shows four experience stars when harvested.
	static void FarmPrefabs()
	{
		GameObject field = (GameObject)Resources.Load("FIELD");
		GameObject[] stars = new GameObject[4];
		for (int i = 0; i < stars.Length; i++) {
			stars[i] = new GameObject("ExpStar" + i, typeof(ExperienceStar));
			stars[i].SetActive(false);
			stars[i].transform.parent = field.transform;
		}
		field.GetComponent<FieldManager>().m_ExpStarList = stars;
	}

	static void FarmWired(SceneBuilder b, GameObject island, GameObject ui)
	{
		PopupPaths(b, ui.GetComponent<UIController>(), "m_AXPopUp:AX/Counter/Count", "m_PickaxPopUp:PICKAX/Counter/Count", "m_TreePopUp:WateringCan");
	}
}
