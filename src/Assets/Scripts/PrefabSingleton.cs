/*
 * Placeholder that creates one instance of its prefab, shared through a static map keyed by
 * prefab, then destroys itself. Later copies reuse the entry and recreate the instance only when
 * the earlier one has been destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PrefabSingleton : UnityEngine.MonoBehaviour {

	[SerializeField]
	private GameObject prefab = null;

	private static Dictionary<GameObject, GameObject> alreadyInstantiate = new Dictionary<GameObject, GameObject>();

	private GameObject _Create() {
		var g = (GameObject)Instantiate(this.prefab);
		g.name = g.name.Replace("(Clone)", string.Empty);
		return g;
	}

	private void Awake(){
		GameObject g;
		if(!alreadyInstantiate.TryGetValue(this.prefab, out g)) {
			alreadyInstantiate.Add(this.prefab, _Create());
		}else if(g == null) {
			alreadyInstantiate[this.prefab] = _Create();
		}

		Destroy (this.gameObject);
	}
}
