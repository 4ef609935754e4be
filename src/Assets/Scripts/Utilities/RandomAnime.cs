/*
 * Plays a random clip from this object's Animation at random intervals, skipping clips named in
 * ignoreAnimes. The first wait comes from the first interval range. Each later wait is a random
 * value from minInterval to maxInterval plus the length of animation.clip. Time only accumulates
 * while nothing is playing.
 */
using UnityEngine;

/// <summary>
/// ランダムにアニメーションを再生するコンポーネント
/// </summary>
public class RandomAnime : MonoBehaviour {
    [SerializeField] private string[] ignoreAnimes;
    [SerializeField] private float firstMinInterval = 5f; // 最初に流れるまでの時間
    [SerializeField] private float firstMaxInterval = 5f; // 最初に流れるまでの時間
    [SerializeField] private float minInterval = 1f; // 次に流れるまでの最短時間
    [SerializeField] private float maxInterval = 3f; // 次に流れるまでの最大時間
    private float time;
    private float interval;

    private void Awake() {
        interval = Random.Range(firstMinInterval, firstMaxInterval);
    }

    // 流れさせたくないときに
    private bool _IsIgnoreAnime(string s) {
        // True when the name appears in ignoreAnimes.
        return (System.Array.IndexOf(ignoreAnimes, s) == -1) ? false : true;
    }

    // 次の時間を決める
    private void _SetInterval() {
        float clipInterval = 0f;
        clipInterval = animation.clip.length;
        // With a 2 s clip and the default range of 1 to 3, the next wait is 3 to 5 s.
        interval = Random.Range(minInterval, maxInterval) + clipInterval;
    }

    /// <summary>
    /// ランダムにアニメーションを取得する animation.GetClipCount メソッドがないため、
    /// AnimationState型の for を回して数を数えている。
    /// </summary>
    /// <returns>アニメーションのクリップ(不明な場合は空文字列)</returns>
    private string _GetRandomClip() {
        var clipNames = new System.Collections.Generic.List<string>();
        foreach (AnimationState state in animation) {
            var s = state.name;
            if (_IsIgnoreAnime(s)) {
                continue;
            }
            clipNames.Add(s);
        }
        // When every state is ignored, the empty string is returned.
        if (clipNames.Count == 0) {
            return string.Empty;
        }
        return clipNames[Random.Range(0, clipNames.Count)];
    }

    private void Update() {
        // The timer pauses while any clip plays.
        if (animation == null || animation.isPlaying) {
            return;
        }

        time += Time.deltaTime;
        if (time < interval) {
            return;
        }

        string clip = _GetRandomClip();
        animation.Play(clip);

        // 再設定
        time = 0;
        _SetInterval();
    }
}
