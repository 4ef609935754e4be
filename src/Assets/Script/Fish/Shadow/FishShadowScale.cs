/*
 * Squashes local y scale by facing: when up points sideways the scale is 1, and when it points
 * vertically the scale is minScale.
 */
using UnityEngine;

public class FishShadowScale : MonoBehaviour {
	[SerializeField]
	float minScale = 0.5f;
	Transform cache;
	
	void Awake(){
		cache = transform;
	}
	
	void Update() {
		float scaleX = Mathf.Abs(Vector3.Dot(cache.rotation * Vector3.up, Vector3.left));
		scaleX = scaleX * (1 - minScale) + minScale;
		cache.localScale = new Vector3(1, scaleX, 1);
	}
}
