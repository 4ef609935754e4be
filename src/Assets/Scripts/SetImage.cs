/*
 * Caches the exSprite in Awake and, in Start, applies the inspector name through SpriteUtility; an
 * empty name or a missing sprite is ignored.
 */
using UnityEngine;

public class SetImage : MonoBehaviour {

	[SerializeField]
	private string NAME = string.Empty;

	private exSprite sprite;
	private void Awake() {
		sprite = GetComponent<exSprite>();
	}

	void Start () {
		SetImageByName(NAME);
	}

	public void SetImageByName(string name) {
		if(name == string.Empty || sprite == null) {
			return;
		}
		SpriteUtility.SetSpriteFromName(sprite, name, ItemMaterialType.Default);
	}
}
