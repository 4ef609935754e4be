// The decoration part of the game scene: the decoration parts that cats play on, and the island deco shop.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static Dictionary<string, Type> s_PartClasses;

	static void Deco(SceneBuilder b, GameObject island, GameObject ui)
	{
	}

	// A decoration part's prefab holds the class of its name (SLOPE: Slope).
	static void DecoPrefab(string name, GameObject prefab)
	{
		if (s_PartClasses == null) {
			s_PartClasses = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
			foreach (Type t in typeof(DecopartsManager).Assembly.GetTypes())
				if (typeof(DecopartsManager).IsAssignableFrom(t) && !t.IsAbstract) s_PartClasses[t.Name] = t;
		}
		Type part;
		if (s_PartClasses.TryGetValue(name, out part)) prefab.GetComponent(part);
		// The pink flowers that the island starts with are rafflesias: their class holds their entry points.
		if (name == "FLOWERPINK") prefab.GetComponent<Rafflesia>();
	}

	static void DecoWired(SceneBuilder b, GameObject island, GameObject ui)
	{
	}
}
