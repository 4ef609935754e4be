/*
 * Throws a star sprite from a point to a random spot, then removes it. Init is called on a
 * template: it clones the template's own object under the parent, one unit in front of the
 * parent's z, and sets the end point and callback on the clone. The clone starts after count * 0.1
 * s, so count 3 waits 0.3 s and a batch is staggered. iTween drives a value from 0 to 1 over 0.7 s
 * through _StarAnimation, then _Finish shakes the grandparent, plays a sound, hides the star,
 * calls back and destroys the object 3 s later.
 */
using UnityEngine;
using System.Collections;

public class PointAnimation : MonoBehaviour {

	// 各サイコロの動作時間
	[SerializeField]
	private float m_AnimationTime = 0.0f;

	// 各サイコロの初期位置
	private Vector3 m_FirstPos;
	// 各サイコロの最終位置
	private Vector3 m_EndPos;

	// アニメーションが終了した時に呼ばれる処理
	private System.Action m_Callback;

	// 撒かれたサイコロの初期位置などを決める
	public void Init (Transform parent, Vector3 pos, int count, System.Action callback = null) {
		// Prefabを生成
		GameObject dice = (GameObject)Instantiate(this.gameObject);
		// 親をセット
		dice.SetParent(parent);
		dice.transform.position = new Vector3(pos.x, pos.y, parent.position.z - 1.0f);
		PointAnimation anim = dice.GetComponent<PointAnimation>();
		anim.m_FirstPos = dice.transform.localPosition;
		// The local end x is random in -0.8 to 0, and y and z are fixed at -2 and -1.
		anim.m_EndPos = new Vector3(Random.Range(-0.8f, 0), -2.0f, -1.0f);
		anim.m_Callback = callback;
		// コマ割り
		anim.Play(count * 0.1f);
	}

	// iTweenで動かす
	private void Play(float delay) {
		// iTween calls the onupdate and oncomplete methods by name on this object, so renaming
		// them breaks the animation.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0.0f,
			"to", 1.0f,
			"time", 0.7f,
			"delay", delay,
			"easetype", "easeInQuad",
			"onupdate", "_StarAnimation",
			"oncomplete", "_Finish"));
	}

	// iTween更新時の処理
	private void _StarAnimation(float time) {
		PointAnimation anim = this.GetComponent<PointAnimation>();
		anim.transform.localPosition = Vector3.Slerp(anim.m_FirstPos, anim.m_EndPos, time);
	}

	// 動かし終わった課に呼ばれる処理
	private void _Finish() {
		PointAnimation anim = this.GetComponent<PointAnimation>();
		// 画面をギュッとする
		iTween.ShakePosition(this.transform.parent.parent.gameObject, iTween.Hash("amount", new Vector3(30f, 30f, 0f), "time", 0.3f));
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ShopExperience, 0.4f);

		// サイコロが着いた時の演出中は一応、パーティクル切ったりしてる.
		anim.transform.Find("StarParticle").GetComponent<ParticleEmitter>().emit = false;
		anim.transform.Find("Point").GetComponent<exSprite>().color = Color.clear;
		if (anim.m_Callback != null) {
			anim.m_Callback();
		}

		StartCoroutine(DestroyThis());
	}

	private IEnumerator DestroyThis() {
		yield return new WaitForSeconds(3.0f);
		GameObject.Destroy(this.gameObject);
	}

}
