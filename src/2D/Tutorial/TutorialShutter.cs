/*
 * Shows or hides the shutter's assigned textObject, which must be set before either call.
 */
using UnityEngine;

/// <summary>
/// チュートリアルのシャッターを操作するクラスです。
/// </summary>
public class TutorialShutter : MonoBehaviour {
	public GameObject textObject;

	public void EnableTextObject() {
		textObject.SetActive(true);
	}

	public void DisableTextObject() {
		textObject.SetActive(false);
	}
}
