/*
 * Seeks the legacy Animation's default clip to the set time on every enable, and PreStart does the
 * same for a named clip.
 */
using UnityEngine;

/// <summary>
/// ReStartAnimation.
/// Animationが非表示の状態からアクティブになったとき最初から再生させるだけのスクリプト
/// あくまで強引にアニメーションを再生させる。
/// </summary>
public class ReStartAnimation : MonoBehaviour {

	[SerializeField]
	private float time = 0f;

	private void OnEnable () {
		// Animationが非表示の状態からアクティブになったとき最初から再生させるだけのスクリプト
		animation[animation.clip.name].time = time;
	}

	public void	PreStart ( string clipName ) {
		animation[clipName].time = time;
	}
}
