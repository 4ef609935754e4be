/*
 * Edit-mode tool: ticking kick in the Inspector runs one pass and clears the flag. The pass counts
 * child sprites Bush0–Bush3, grouped by name and by y minus z, then logs each group with its
 * count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class BushEditor : MonoBehaviour
{
	[SerializeField]
	private bool kick = false;

	void Update()
	{
		if (!kick)
		{
			return;
		}
		kick = false;

		var atlasSet = new HashSet<String>();
		
		var table = new Dictionary<String, int>();
		foreach (var sprite in gameObject.GetComponentsInChildren<exSprite>())
		{
			var name = sprite.atlas.GetElementByGUID(sprite.textureGUID).name;
			if (name != "Bush0" &&
				name != "Bush1" &&
				name != "Bush2" &&
				name != "Bush3")
			{
				continue;
			}

			var pos = sprite.transform.position;
			int count;
			var difY = (pos.y - pos.z);
			// For example, Bush1 at y 2 and z 0.5 gets the key "Bush1 1.5".
			var key = name + " " + difY;
			if (!table.TryGetValue(key, out count))
			{
				table.Add(key, 0);
			}
			table[key] += 1;
		}
		foreach (var atlasName in atlasSet)
		{
			Debug.Log(atlasName);
		}
		foreach (var pair in table)
		{
			Debug.Log(pair.Key + " " + pair.Value);
		}
	}
}
