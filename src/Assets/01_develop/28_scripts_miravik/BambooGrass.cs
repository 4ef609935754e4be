/*
 * Makes lanterns light up at random: each frame, every lamp not already playing AnimationName
 * starts it with a chance of RandomPercent in 100.
 */
using UnityEngine;

public class BambooGrass : MonoBehaviour {
	
	[SerializeField]
	private Animation[] lamp;

	[SerializeField]
	private string AnimationName;

	[SerializeField]
	private int RandomPercent;

	void Start () {
	}
	
	void Update () {
		RandomLamp();
	}

	// どのランタンを光らせるか抽選する
	public void RandomLamp() {
		for (int i = 0; i < lamp.Length; i++) {
			// Random.Range(0, 100) gives 0–99, so a RandomPercent of 5 means a 5% chance per lamp
			// per frame, and the rate rises with the frame rate.
			int random = Random.Range(0, 100);
			if(!lamp[i].IsPlaying(AnimationName) && random < RandomPercent) {
				lamp[i].Play(AnimationName);
			}
		}
	}
}
