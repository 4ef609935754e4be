/*
 * Turns an iTween.EaseType into an easing function that blends start toward end by curved
 * progress. Curve reads the ease type's name. An easeIn shape comes straight from EaseIn, and
 * easeOut and easeInOut are built by mirroring the same shape, so they share one set of formulas.
 * Names with no match, such as linear, pass progress through unchanged.
 */
using UnityEngine;

/// <summary>
/// イージング関数 (iTween.EaseType ごと)。start から end へ value (0～1) の進み具合で補間する。
/// </summary>
public static class Tween
{
	public delegate float EasingFunction(float start, float end, float value);
	public delegate Vector3 EasingFunctionVector3(Vector3 start, Vector3 end, float value);

	public static EasingFunction GetEasingFunction(iTween.EaseType easeType)
	{
		// The enum name is turned into text and parsed on each call; e.g. easeOutCubic becomes
		// easeOut plus Cubic.
		return (start, end, value) => start + (end - start) * Curve(easeType.ToString(), value);
	}

	public static EasingFunctionVector3 GetEasingFunctionVector3(iTween.EaseType easeType)
	{
		return (start, end, value) => start + (end - start) * Curve(easeType.ToString(), value);
	}

	public static float linear(float start, float end, float value)
	{
		return GetEasingFunction(iTween.EaseType.linear)(start, end, value);
	}

	public static Vector3 linear(Vector3 start, Vector3 end, float value)
	{
		return GetEasingFunctionVector3(iTween.EaseType.linear)(start, end, value);
	}

	public static Vector3 easeInOutQuad(Vector3 start, Vector3 end, float value)
	{
		return GetEasingFunctionVector3(iTween.EaseType.easeInOutQuad)(start, end, value);
	}

	public static Vector3 easeInOutQuint(Vector3 start, Vector3 end, float value)
	{
		return GetEasingFunctionVector3(iTween.EaseType.easeInOutQuint)(start, end, value);
	}

	public static float easeOutCubic(float start, float end, float value)
	{
		return GetEasingFunction(iTween.EaseType.easeOutCubic)(start, end, value);
	}

	public static float easeOutElastic(float start, float end, float value)
	{
		return GetEasingFunction(iTween.EaseType.easeOutElastic)(start, end, value);
	}

	// 進み具合 t を名前の曲線で変換する (easeIn の曲線から easeOut / easeInOut を作る)
	private static float Curve(string name, float t)
	{
		// easeInOut is tested before easeIn because it also starts with easeIn.
		if (name.StartsWith("easeInOut")) {
			string curve = name.Substring("easeInOut".Length);
			// The first half runs the shape at double speed scaled to 0..0.5, and the second half
			// mirrors it. E.g. Quad at t = 0.25 gives 0.5² × 0.5 = 0.125, and at t = 0.75 gives
			// 0.875.
			return (t < 0.5f) ? EaseIn(curve, t * 2f) * 0.5f : 1f - EaseIn(curve, (1f - t) * 2f) * 0.5f;
		}
		if (name.StartsWith("easeOut")) {
			// Mirrors easeIn; e.g. Cubic at t = 0.5 gives 1 − 0.5³ = 0.875.
			return 1f - EaseIn(name.Substring("easeOut".Length), 1f - t);
		}
		if (name.StartsWith("easeIn")) {
			return EaseIn(name.Substring("easeIn".Length), t);
		}
		return t;
	}

	private static float EaseIn(string curve, float t)
	{
		switch (curve) {
		case "Quad": return t * t;
		case "Cubic": return t * t * t;
		case "Quart": return t * t * t * t;
		case "Quint": return t * t * t * t * t;
		case "Sine": return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
		// At t = 0 the formula would give 2^-10 ≈ 0.001, so exact zero is returned.
		case "Expo": return (t <= 0f) ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
		case "Circ": return 1f - Mathf.Sqrt(1f - t * t);
		// Dips below zero first; e.g. t = 0.5 gives 0.25 × (1.35079 − 1.70158) ≈ −0.088.
		case "Back": return t * t * (2.70158f * t - 1.70158f);
		case "Bounce": return 1f - BounceOut(1f - t);
		// The ends are passed through so the curve starts at exactly 0 and ends at 1.
		case "Elastic": return (t <= 0f || t >= 1f) ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
		}
		// Unknown curve names fall back to linear.
		return t;
	}

	private static float BounceOut(float t)
	{
		// Four parabola pieces meet at 1/2.75, 2/2.75 and 2.5/2.75. Later dips fall only to 0.75,
		// 0.9375 and 0.984375, and t = 1 lands exactly on 1.
		if (t < 1f / 2.75f) {
			return 7.5625f * t * t;
		}
		if (t < 2f / 2.75f) {
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f) {
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
