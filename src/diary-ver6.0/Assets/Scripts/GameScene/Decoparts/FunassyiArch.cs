/*
 * Adds sounds to a Woodgate: a tap plays a random entry of tapSE, and PlaySE plays a random entry
 * of actionSE only while objectRenderer is visible.
 */
using UnityEngine;
using System.Collections.Generic;
public class FunassyiArch : Woodgate {
	[SerializeField]
	protected List<SoundManager.SE> tapSE;
	[SerializeField]
	protected List<SoundManager.SE> actionSE;
	[SerializeField]
	private Renderer objectRenderer;
	/// <summary>
	/// 動作処理.
	/// </summary>
	public override void TapAction() {
		int idx = Random.Range(0, tapSE.Count);
		SoundManager.GetInstance().Play(tapSE[idx]);
		return;
	}
	public void PlaySE() {
		int idx = Random.Range(0, actionSE.Count);
		if(objectRenderer.isVisible){
		SoundManager.GetInstance().Play(actionSE[idx]);
		}
		return;
	}
}
