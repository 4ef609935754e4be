/*
 * Adds sprite effects to a circle. One is a color blink that swings back and forth, another is a
 * pulsing scale, and the last is an iTween fade that grows the sprite while it fades out. Awake
 * records the sprite's base color and scale, and every effect applies its result on top of those
 * bases. Update runs blinking and scaling only while they are switched on. Fadeout finishes by
 * deactivating the object.
 */
using UnityEngine;

public class CircleFadeout : MonoBehaviour
{
	private exSprite sprite;
	private Vector2 baseScale;
	private Color baseColor;

	[SerializeField]
	private float fadeoutTime;
	[SerializeField]
	private float fadeoutScale;
	[SerializeField]
	private Color blinkingColorBegin;
	[SerializeField]
	private Color blinkingColorEnd;
	[SerializeField]
	private float movingScaleRateBegin;
	[SerializeField]
	private float movingScaleRateEnd;

	private bool blinking = false;
	private float blinkingProgress;
	private float blinkingTurnTime;
	private bool scaling = false;
	private float scalingProgress;
	private float scalingTurnTime;

	private void Awake()
	{
		sprite = GetComponent<exSprite>();
		baseColor = sprite.color;
		baseScale = sprite.scale;
	}

	private void Update()
	{
		if (blinking)
			_UpdateBlinking();
		if (scaling)
			_UpdateScale();
	}

	private void _UpdateBlinking()
	{
		// Progress moves forward while the turn time is positive and backward while it is
		// negative. Flipping the sign at 1 and at 0 makes progress go back and forth between the
		// two ends.
		blinkingProgress += Time.deltaTime / blinkingTurnTime;
		Debug.Log(blinkingProgress);
		if (blinkingTurnTime > 0.0f)
		{
			if (blinkingProgress > 1.0f)
			{
				blinkingProgress = 1.0f;
				blinkingTurnTime = -blinkingTurnTime;
			}
		}
		else
		{
			if (blinkingProgress < 0.0f)
			{
				blinkingProgress = 0.0f;
				blinkingTurnTime = -blinkingTurnTime;
			}
		}
		sprite.color = baseColor * _GetBlinkingColor();
	}

	private void _UpdateScale()
	{
		scalingProgress += Time.deltaTime / scalingTurnTime;
		if (scalingTurnTime > 0.0)
		{
			if (scalingProgress > 1.0f)
			{
				scalingProgress = 1.0f;
				scalingTurnTime = -scalingTurnTime;
			}
		}
		else
		{
			if (scalingProgress < 0.0f)
			{
				scalingProgress = 0.0f;
				scalingTurnTime = -scalingTurnTime;
			}
		}
		sprite.scale = baseScale * _GetMovingScaleRate();
	}

	public void SetBlinking(bool on, float turnTime = 0.5f)
	{
		// Asking for the state the effect is already in returns early, so the current progress and
		// direction are kept.
		if (this.blinking == on) return;
		blinking = on;
		// Each direction takes half of turnTime. The default of 0.5 gives 0.25 s per direction and
		// 0.5 s for a full back-and-forth.
		this.blinkingTurnTime = turnTime * 0.5f;
		if (!on)
		{
			sprite.color = baseColor;
		}
	}
	public void SetScaling(bool on, float turnTime = 0.5f)
	{
		if (this.scaling == on) return;
		scaling = on;
		this.scalingTurnTime = turnTime * 0.5f;
		if (!on)
		{
			sprite.scale = baseScale;
		}
	}

	private Color _GetBlinkingColor()
	{
		return Color.Lerp(blinkingColorBegin, blinkingColorEnd, blinkingProgress);
	}
	private float _GetMovingScaleRate()
	{
		return Mathf.Lerp(movingScaleRateBegin, movingScaleRateEnd, scalingProgress);
	}


	public void Fadein()
	{
		this.gameObject.SetActive(true);
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0.0f,
			"to", 1.0f,
			"onupdatetarget", this.gameObject,
			"onupdate", "_Set",
			"time", fadeoutTime
			));
	}

	public void Fadeout()
	{
		// Fadeout takes the current scale as its base, so whatever pulse size the sprite has at
		// that moment becomes the starting size for the fade.
		baseScale = sprite.scale;
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 1.0f,
			"to", 0.0f,
			"onupdatetarget", this.gameObject,
			"onupdate", "_Set",
			"oncomplete", "_OnCompleted",
			"time", fadeoutTime
		));
	}

	private void _Set(float a)
	{
		Color c = baseColor;
		c.a *= a;
		sprite.color = c;
		if (blinking)
		{
			c *= _GetBlinkingColor();
		}
		// At a = 1 the scale factor is 1, and at a = 0 it is 1 + fadeoutScale; for example, with
		// fadeoutScale 0.5 the sprite ends 1.5 times its base size.
		float scale = fadeoutScale * (1.0f - a) + 1.0f;
		sprite.scale = baseScale * scale;
	}

	/// <summary>
	/// iTween calls this when the Fadeout tween completes; Fadein has no completion callback.
	/// </summary>
	private void _OnCompleted()
	{
		this.gameObject.SetActive(false);
	}

}
