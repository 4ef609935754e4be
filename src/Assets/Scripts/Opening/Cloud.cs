/*
 * Starts the named clip at a random point and at a random speed from 0.8 to 1.0.
 */
using UnityEngine;

public class Cloud : MonoBehaviour {
	[SerializeField] private string animeName;

	void Start() {
		animation[animeName].normalizedTime = Random.value;
		animation[animeName].speed = Random.Range(0.8f, 1.0f);
		animation.Play(animeName);
	}
}
