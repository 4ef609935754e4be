/*
 * On tap, plays one random clip from animes on the target Animation, unless that Animation is
 * already playing or animes is empty.
 */
using UnityEngine;

public class NyankoTapAnimation : MonoBehaviour {
	[SerializeField] private Animation targetAnimation;
	[SerializeField] private AnimationClip[] animes;

	private void OnTap() {
		if (targetAnimation.isPlaying || animes.Length == 0) {
			return;
		}
		AnimationClip ac = animes[Random.Range(0, animes.Length)];
		targetAnimation.Play(ac.name);
	}
}
