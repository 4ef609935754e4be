using UnityEngine;

/// <summary>
/// こぶし
/// </summary>
public class Koboshi : DecopartsManager {

	/// <summary>
	/// タップ時のアニメーション再生
	/// </summary>
	public override void TapAction()
	{
		// 再生中なら止める
		if( animation.isPlaying ){
			// Play alone does not rewind a clip already playing, so stopping first makes each tap
			// start over.
			animation.Stop();
		}

		// 向いている方向に応じて再生アニメーションを切り替える
		if( objManager.TurnFlag ){
			animation.Play("KoboshiTap___turn");
		} else {
			animation.Play("KoboshiTap");
		}
	}
}
