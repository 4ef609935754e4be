/*
 * Shakes z rotation by 15 degrees for 0.2 seconds after a random 2–5 second delay. The oncomplete
 * callback reschedules the shake, so it repeats indefinitely.
 */
using UnityEngine;

public class FishShake : MonoBehaviour {
	void Start() {
		_SetShacke();
	}
	
	private void _SetShacke() {
		iTween.ShakeRotation(gameObject, iTween.Hash(
			"x", 0f, "y", 0f, "z", 15f,
			"time", 0.2f,
			"delay", Random.Range(2f, 5f),
			"oncomplete","_OnComplete",
			"oncompletetarget", gameObject
		));
	}
	private void _OnComplete() {
		_SetShacke();
	}
}
