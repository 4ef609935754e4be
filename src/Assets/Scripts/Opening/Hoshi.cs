/*
 * Twinkling background star whose alpha rises and falls in a triangle wave over its own period,
 * scaled by a multiplier shared by all instances.
 */
using UnityEngine;

public class Hoshi : MonoBehaviour {
	public static float ColorA = 1.0f;
	[SerializeField] public exSprite sprite;
	private float freq;
	private float time;

	public void SetParam(float freq_, float scale_) {
		freq = freq_;
		exSprite es = gameObject.GetComponent<exSprite>();
		es.scale = Vector3.one * scale_;
		// A random start phase keeps stars created together from pulsing in step; freq stays zero,
		// and the modulo in Update gives NaN, until this runs.
		time = Random.Range(0, freq_);
	}

	private void Update() {
		time = (time + Time.deltaTime) % freq;
		float t = time / freq; // 0 ～ 1
		// Triangle wave over one period: t 0.25 gives 0.5, t 0.5 gives 1, t 0.75 gives 0.5.
		float x = (t < 0.5f) ? (t + t) : (2.0f - t - t);
		Color c = sprite.color;
		c.a = x * ColorA;
		sprite.color = c;
	}
}
