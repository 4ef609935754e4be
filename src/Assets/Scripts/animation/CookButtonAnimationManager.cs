/*
 * A cook button pulses in repeating two-second cycles: it rests for one second, then scales the
 * button sprite, the optional icon sprite and the optional text up by 10% and back down, twice, at
 * 0.2 seconds per phase. Awake stores this object in the static instance, so the object that woke
 * last wins. Start records the default scales and starts the loop. StartAnimate and StopAnimate
 * reset the timer and restore the default scales, turning the loop on or off.
 */
using UnityEngine;

public class CookButtonAnimationManager : MonoBehaviour
{
	public static CookButtonAnimationManager sInstance;

	public bool m_AnimateFlag;

	public exSprite m_ButtonSprite;

	public exSprite m_CookIconSprite;

	public Transform m_ButtonText;

	private Vector2 m_ButtonDefScale;

	private Vector2 m_IconDefScale;

	private Vector3 m_ButtonTextDefScale;

	private float m_Timer;

	/// <summary>
	/// Phase boundaries in seconds. The button is idle until 1, grows from 1 to 1.2, shrinks from
	/// 1.2 to 1.4, grows from 1.4 to 1.6, shrinks from 1.6 to 1.8, does nothing from 1.8 to 2, and
	/// then the timer resets.
	/// </summary>
	private float[] m_Key = new float[] { 1f, 1.2f, 1.4f, 1.6f, 1.8f, 2f };

	private void Awake()
	{
		CookButtonAnimationManager.sInstance = this;
	}

	private void Start()
	{
		this.m_ButtonDefScale = this.m_ButtonSprite.scale;
		if (this.m_CookIconSprite != null)
		{
			this.m_IconDefScale = this.m_CookIconSprite.scale;
		}
		// The text default is fixed at (1,1,1) rather than read from the transform, so every
		// restore sets that scale.
		this.m_ButtonTextDefScale = Vector3.one;
		this.m_AnimateFlag = true;
	}

	private void Update()
	{
		if (this.m_AnimateFlag)
		{
			this.Animate();
		}
	}

	private void Animate()
	{
		this.m_Timer += Time.deltaTime;
		// Each phase lerps by the fraction of its own span. At timer 1.3 the shrink phase applies
		// with t = (1.3 - 1.2) / 0.2 = 0.5, which gives 1.05 times the default scale.
		if (this.m_Timer < this.m_Key[0])
		{
			return;
		}
		if (this.m_Timer < this.m_Key[1])
		{
			this.m_ButtonSprite.scale = Vector2.Lerp(this.m_ButtonDefScale, this.m_ButtonDefScale * 1.1f, (this.m_Timer - this.m_Key[0]) / (this.m_Key[1] - this.m_Key[0]));
			if (this.m_CookIconSprite != null)
			{
				this.m_CookIconSprite.scale = Vector2.Lerp(this.m_IconDefScale, this.m_IconDefScale * 1.1f, (this.m_Timer - this.m_Key[0]) / (this.m_Key[1] - this.m_Key[0]));
			}
			if (this.m_ButtonText != null)
			{
				// The text keeps z at 1 while only x and y are scaled.
				this.m_ButtonText.localScale = Vector3.Lerp(this.m_ButtonTextDefScale, new Vector3(this.m_ButtonTextDefScale.x * 1.1f, this.m_ButtonTextDefScale.y * 1.1f, 1f), (this.m_Timer - this.m_Key[0]) / (this.m_Key[1] - this.m_Key[0]));
			}
		}
		else if (this.m_Timer < this.m_Key[2])
		{
			this.m_ButtonSprite.scale = Vector2.Lerp(this.m_ButtonDefScale * 1.1f, this.m_ButtonDefScale, (this.m_Timer - this.m_Key[1]) / (this.m_Key[2] - this.m_Key[1]));
			if (this.m_CookIconSprite != null)
			{
				this.m_CookIconSprite.scale = Vector2.Lerp(this.m_IconDefScale * 1.1f, this.m_IconDefScale, (this.m_Timer - this.m_Key[1]) / (this.m_Key[2] - this.m_Key[1]));
			}
			if (this.m_ButtonText != null)
			{
				this.m_ButtonText.localScale = Vector3.Lerp(new Vector3(this.m_ButtonTextDefScale.x * 1.1f, this.m_ButtonTextDefScale.y * 1.1f, 1f), this.m_ButtonTextDefScale, (this.m_Timer - this.m_Key[1]) / (this.m_Key[2] - this.m_Key[1]));
			}
		}
		else if (this.m_Timer < this.m_Key[3])
		{
			this.m_ButtonSprite.scale = Vector2.Lerp(this.m_ButtonDefScale, this.m_ButtonDefScale * 1.1f, (this.m_Timer - this.m_Key[2]) / (this.m_Key[3] - this.m_Key[2]));
			if (this.m_CookIconSprite != null)
			{
				this.m_CookIconSprite.scale = Vector2.Lerp(this.m_IconDefScale, this.m_IconDefScale * 1.1f, (this.m_Timer - this.m_Key[2]) / (this.m_Key[3] - this.m_Key[2]));
			}
			if (this.m_ButtonText != null)
			{
				this.m_ButtonText.localScale = Vector3.Lerp(this.m_ButtonTextDefScale, new Vector3(this.m_ButtonTextDefScale.x * 1.1f, this.m_ButtonTextDefScale.y * 1.1f, 1f), (this.m_Timer - this.m_Key[2]) / (this.m_Key[3] - this.m_Key[2]));
			}
		}
		else if (this.m_Timer < this.m_Key[4])
		{
			this.m_ButtonSprite.scale = Vector2.Lerp(this.m_ButtonDefScale * 1.1f, this.m_ButtonDefScale, (this.m_Timer - this.m_Key[3]) / (this.m_Key[4] - this.m_Key[3]));
			if (this.m_CookIconSprite != null)
			{
				this.m_CookIconSprite.scale = Vector2.Lerp(this.m_IconDefScale * 1.1f, this.m_IconDefScale, (this.m_Timer - this.m_Key[3]) / (this.m_Key[4] - this.m_Key[3]));
			}
			if (this.m_ButtonText != null)
			{
				this.m_ButtonText.localScale = Vector3.Lerp(new Vector3(this.m_ButtonTextDefScale.x * 1.1f, this.m_ButtonTextDefScale.y * 1.1f, 1f), this.m_ButtonTextDefScale, (this.m_Timer - this.m_Key[3]) / (this.m_Key[4] - this.m_Key[3]));
			}
		}
		else if (this.m_Timer >= this.m_Key[5])
		{
			this.m_Timer = 0f;
		}
	}

	/// <summary>
	/// This depends on Start having already recorded the defaults. Called earlier, it would set the
	/// scales to zero vectors.
	/// </summary>
	public void StartAnimate()
	{
		this.m_AnimateFlag = true;
		this.m_Timer = 0f;
		this.m_ButtonSprite.scale = this.m_ButtonDefScale;
		if (this.m_CookIconSprite != null)
		{
			this.m_CookIconSprite.scale = this.m_IconDefScale;
		}
		if (this.m_ButtonText != null)
		{
			this.m_ButtonText.localScale = this.m_ButtonTextDefScale;
		}
	}

	/// <summary>
	/// Clearing the flag means Update no longer runs Animate, and the restored scales then stay
	/// fixed.
	/// </summary>
	public void StopAnimate()
	{
		this.m_AnimateFlag = false;
		this.m_Timer = 0f;
		this.m_ButtonSprite.scale = this.m_ButtonDefScale;
		if (this.m_CookIconSprite != null)
		{
			this.m_CookIconSprite.scale = this.m_IconDefScale;
		}
		if (this.m_ButtonText != null)
		{
			this.m_ButtonText.localScale = this.m_ButtonTextDefScale;
		}
	}
}
