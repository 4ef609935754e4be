// The explorers' and events' part of the game scene: the explorer cave and its scoop factory, the events, the quiz and the ship.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void Explorer(SceneBuilder b, GameObject island, GameObject ui)
	{
		GameObject cave = b.Obj("ExplorerCave", b.Obj("ExplorerLocater", island.transform).transform);
		b.Obj("SCOOPFACTORY", cave.transform, typeof(ProcessingFacilityManager), typeof(ObjectManager));
	}

	static void ExplorerWired(SceneBuilder b, GameObject island, GameObject ui)
	{
	}
}
