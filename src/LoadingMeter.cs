/*
 * Shows load progress as the meter's height and a whole-number percent. The loading indicator is
 * visible only while progress is strictly between 0 and 1.
 */
using UnityEngine;

public class LoadingMeter : MonoBehaviour {
	[SerializeField]
	TextMeshHelper parsentText;

	[SerializeField]
	exSpriteBorder meterSprite;

	[SerializeField]
	GameObject loading;
	
	// Use this for initialization
	public void Awake () {
		loading.SetActive(false);
	}
	
	public void SetMeter(float p) {
		p = Mathf.Clamp01(p);
		loading.SetActive(0f < p && p < 1f);
		meterSprite.scale = new Vector2(1, p);
		// The cast truncates, so 0.999 displays as 99.
		parsentText.SetText(((int)(p*100)).ToString());
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}
