/*
 * Emits bursts of ripple Drop objects at random intervals and pools inactive ones. When the
 * countdown runs out, the next wait is drawn between minEmitInterval and maxEmitInterval. The
 * burst size comes from the integer Random.Range, which excludes the maximum, so the defaults give
 * 3 to 5 drops. Each Drop gets this manager in Setup and hands itself back through Release.
 */
using UnityEngine;
using System.Collections.Generic;

// さざ波を発生させるマネージャ.
public class RippleManager : MonoBehaviour {
	[SerializeField]
	private GameObject			dropPrefab;				// DropオブジェクトのPrefab.
	
	[SerializeField]
	private List<GameObject>	drops;		// 解放済みのDropオブジェクト.
	[SerializeField]
	public int					minSameEmits = 3;		// 発生させる場合の最小発生波数.
	[SerializeField]
	public int					maxSameEmits = 6;		// 発生させる場合の最大発生波数.

	[SerializeField]
	public Vector3				speed = new Vector3(-2, 0, 3);		// 波の初速度.
	[SerializeField]
	public Vector3				gravity = new Vector3(0, 0, -5);	// 波にかかる重力.
	[SerializeField]
	public float				randomRange = 1.0f;		// 発生させる際、スピード・重力に補正がかかる幅.

	[SerializeField]
	public float				minFirstScale = 1;		// 最初のスケールの最小値.
	[SerializeField]
	public float				maxFirstScale = 2;		// 最初のスケールの最大値.
	[SerializeField]
	public float				lastScale = 1.5f;		// 最後の目標スケール(指定できるのはシンプルに全部一定です).

	[SerializeField]
	public float				minLifeTime		= 1.0f;			// 波が消えるまでの時間の最小値.
	[SerializeField]
	public float				maxLifeTime		= 2.0f;			// 波が消えるまでの時間の最大値.
	// 連続発生させる際の前後の待機時間.
	[SerializeField]
	float minEmitInterval;
	[SerializeField]
	float maxEmitInterval;
	// ローカルで考えて、波を出したい向き.
	[SerializeField]
	Vector3 worldRotateEuler;
	// 波の発生する座標のX座標.
	[SerializeField]
	public float				beginPositionX;
	// 波の発生する座標のX座標のオフセット. ローカル座標なので、左右反転の場合は気にしなくていいです.
	[SerializeField]
	public float				beginPositionOffsetX;
	// 波の発生する座標のY座標.
	[SerializeField]
	public float				beginPositionY;
	// 波の発生する座標のY座標のオフセット. ローカルで考えているので、.
	[SerializeField]
	public float				beginPositionOffsetY;
	// 波の発生の初期色.
	[SerializeField]
	public Color				beginColor;
	// 波の発生の最終色.
	[SerializeField]
	public Color				endColor;

	// 待機時間のカウンタ.
	// 起動した際、0になるので、直ぐに発生させるようになっています.
	private float				emitInterval = 0.0f;
    public Quaternion worldRotate;


	// Use this for initialization
	void Start () {
        this.worldRotate = Quaternion.Euler(this.worldRotateEuler);
		emitInterval = 0.0f;
	}

    public void Release(Drop drop)
    {
        drop.gameObject.SetActive(false);
        drops.Add(drop.gameObject);
    }
	
	// 更新.
	void Update () {
        // Rebuilt every frame so that a changed worldRotateEuler takes effect while running.
        this.worldRotate = Quaternion.Euler(this.worldRotateEuler);

		// The counter starts at 0, so the first frame already emits.
		emitInterval -= Time.deltaTime;
		// 発生させるまで待機.
		if (emitInterval > 0) {
			return;
		}
		// 次回の発生時間をセットしとく.
		emitInterval = Random.Range(minEmitInterval, maxEmitInterval);

		// 波の発生数を決定.
		int n = Random.Range(minSameEmits, maxSameEmits);
		// 波の発生数だけ、以下のイテレーション.
		for (; n-->0; ) {
			// 開放済みのDrop(波)がなければ、生成している.
			GameObject go;
			// Drops are reused from the end of the pool and reactivated; only newly made ones are
			// parented here.
			if (drops.Count > 0) {
				go = drops[drops.Count - 1];
				drops.RemoveAt(drops.Count - 1);
				go.gameObject.SetActive(true);
			}
			else {
				go = (GameObject)Instantiate(dropPrefab);
				go.transform.parent = this.transform;
			}

			Drop drop = go.GetComponent<Drop>();
			// 波の各種設定値をセットしている.
			drop.Setup(this);
		}
	}
}
