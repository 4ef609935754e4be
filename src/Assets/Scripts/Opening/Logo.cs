/*
 * Scales the logo characters in turn: each grows to a pop size, its first child grows and shifts
 * by an offset, then all return to normal size and position. The first round uses paramArray[0]
 * and later rounds use paramArray[1]. Rounds are separated by actionInterval2 seconds.
 */
using UnityEngine;

public class Logo : MonoBehaviour {
	[SerializeField] private GameObject[] charas;
	private Vector3[] charaLocalPosition;

	/// <summary>
	/// One timing preset; actionInterval is the gap between characters within a round.
	/// </summary>
	[System.Serializable] private class Param {
		[SerializeField] public iTween.EaseType easeType1;
		[SerializeField] public Vector3 scale;
		[SerializeField] public float time1;
		[SerializeField] public iTween.EaseType easeType2;
		[SerializeField] public float time2;
		[SerializeField] public float delay2;
		[SerializeField] public float actionInterval;
		[SerializeField] public Vector3 offset;
		[SerializeField] public Vector3 charaScale = new Vector3(1.1f, 1.1f, 1.0f);
	}
	[SerializeField] private Param[] paramArray;
	private Param param;
	//マスクの位置を変更するのに元位置が必要  
	// Use this for initialization

	void Start() {
		// Start records each character's first child local position, which _Action1 and _Action2
		// use as the return point for the child.
		charaLocalPosition = new Vector3[charas.Length];
		for (int i = 0; i < charas.Length; i++) {
			charaLocalPosition[i] = charas[i].transform.GetChild(0).localPosition;
		}

		// Characters start at zero width and height, so they stay hidden until their first
		// scale-up.
		foreach (GameObject chara in charas) {
			chara.transform.localScale = new Vector3(0, 0, 1);
		}
	}

	/// <summary>
	/// Plays the character's default Animation clip, if it has an Animation component; a null
	/// character is ignored.
	/// </summary>
	public void TapChara(GameObject chara) {
		if (chara == null) {
			return;
		}
		Animation anim = chara.animation;
		if (anim != null) {
			anim.Play();
		}
	}

	private void _Action1(GameObject chara) {
		// A character that still carries an iTween component is skipped, so a running scale is
		// never restarted.
		if (chara.GetComponent<iTween>() != null) {
			return;
		}
		// When this scale finishes, iTween calls _Action2 on this object with the same character.
		iTween.ScaleTo(chara, iTween.Hash("scale", param.scale, "time", param.time1, "easetype", param.easeType1, "oncomplete", "_Action2", "oncompletetarget", this.gameObject, "oncompleteparams", chara));
		GameObject chara_ = chara.transform.GetChild(0).gameObject;
		if (chara_ != null) {
			iTween.ScaleTo(chara_, iTween.Hash("scale", param.charaScale, "time", param.time1, "easetype", param.easeType1));
			iTween.MoveTo(chara_, iTween.Hash("position", param.offset + charaLocalPosition[System.Array.IndexOf(charas, chara)], "time", param.time1, "easetype", param.easeType1, "islocal", true));
		}
	}

	/// <summary>
	/// Returns the character and its child to unit scale and moves the child back to its recorded
	/// position, after delay2.
	/// </summary>
	private void _Action2(GameObject chara) {
		iTween.ScaleTo(chara, iTween.Hash("scale", Vector3.one, "time", param.time2, "easetype", param.easeType2, "delay", param.delay2));
		GameObject chara_ = chara.transform.GetChild(0).gameObject;
		if (chara_ != null) {
			iTween.ScaleTo(chara_, iTween.Hash("scale", Vector3.one, "time", param.time2, "easetype", param.easeType2, "delay", param.delay2));
			iTween.MoveTo(chara_, iTween.Hash("position", charaLocalPosition[System.Array.IndexOf(charas, chara)], "time", param.time2, "easetype", param.easeType2, "delay", param.delay2, "islocal", true));
		}
	}

	[SerializeField] private float actionInterval2 = 3f;
	private float actionTime = 0f; // 最後に確認してから何秒か
	private int actionCount = 0; // 最後に何番目を確認したか
	/// <summary>
	/// Starting at 999 lets the first round begin without waiting for actionInterval2.
	/// </summary>
	private float actionTime2 = 999f; // 三つ一周するのに何秒か
	private bool first = true;
	void Update() {
		param = (first) ? paramArray[0] : paramArray[1];

		// 次に始める間隔を調べる
		actionTime2 += Time.deltaTime;
		if (actionTime2 < actionInterval2) {
			return;
		}

		// 次に始める間隔を調べる
		actionTime += Time.deltaTime;
		// After the round pause, one character starts every param.actionInterval seconds.
		if (actionTime < param.actionInterval) {
			return;
		}

		_Action1(charas[actionCount]);

		// With three characters the index runs 0, 1, 2, 0, and the wrap to 0 marks the end of a
		// round.
		actionCount = (actionCount + 1) % charas.Length;
		actionTime = 0f;

		// 一周したら、次の間隔を調べる
		if (actionCount == 0) {
			if (first) {
				first = false; // 最初の周終了フラグ
			}
			// Resetting actionTime2 makes the next round wait actionInterval2 seconds.
			actionTime2 = 0f;
		}
	}
}
