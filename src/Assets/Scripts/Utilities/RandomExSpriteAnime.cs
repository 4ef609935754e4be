/*
 * Plays a random clip of the attached exSpriteAnimation at random intervals. Awake sets the first
 * wait. After each play, the wait becomes a random value from minInterval to maxInterval plus the
 * length of the current animation. The timer does not run while an animation is playing.
 */
using UnityEngine;

/// <summary>
/// ランダムにアニメーションを再生するコンポーネント
/// </summary>
public class RandomExSpriteAnime : MonoBehaviour {
	private exSpriteAnimation exAnimation;
	[SerializeField] private float firstMinInterval = 5f; // 最初に流れるまでの時間
	[SerializeField] private float firstMaxInterval = 5f; // 最初に流れるまでの時間
	[SerializeField] private float minInterval = 1f; // 次に流れるまでの最短時間
	[SerializeField] private float maxInterval = 3f; // 次に流れるまでの最大時間
	private float time;
	private float interval;

	private void Awake() {
		interval = Random.Range(firstMinInterval, firstMaxInterval);
		// Requires an exSpriteAnimation component on the same object.
		exAnimation = GetComponent<exSpriteAnimation>();
	}

	// 次の時間を決める
	private void _SetInterval() {
		float clipInterval = 0f;
		clipInterval = exAnimation.GetCurrentAnimation().length;
		interval = Random.Range(minInterval, maxInterval) + clipInterval;
	}

	/// <summary>
	/// ランダムにアニメーションのクリップを取得する
	/// </summary>
	/// <returns>アニメーションのクリップ</returns>
	private exSpriteAnimClip _GetRandomClip() {
		return exAnimation.animations[Random.Range(0, exAnimation.animations.Count - 1)];
	}

	private void Update() {
		// The timer pauses while any clip is playing.
		if (exAnimation.IsPlaying(string.Empty)) {
			return;
		}

		time += Time.deltaTime;
		if (time < interval) {
			return;
		}

		var ucp = _GetRandomClip();
		exAnimation.Play(ucp.name);

		// 再設定
		time = 0;
		// This runs right after Play, so GetCurrentAnimation gives the length of the clip just
		// started.
		_SetInterval();
	}

}
