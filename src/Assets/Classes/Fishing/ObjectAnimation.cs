using UnityEngine;

/// <summary>
/// キャラクターが持つ物 (釣り竿など) のアニメーション。value はアニメーションで動かす値 (竿のしなり)。
/// </summary>
public class ObjectAnimation : MonoBehaviour
{
	public float value = 0f;

	// 同じ名前のアニメーションがあれば再生する
	public void Play(string animeName)
	{
		Animation anime = GetComponent<Animation>();
		if (anime != null && anime[animeName] != null && !anime.IsPlaying(animeName)) {
			anime.Play(animeName);
		}
	}
}
