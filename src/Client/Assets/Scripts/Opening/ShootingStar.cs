/*
 * Animates one shooting star: it moves along its own rotation each frame, fades after its alive
 * time, then starts a burst emitter and destroys itself once off screen. The spawner calls
 * SetParameter right after instantiating, before Start runs, so Start assigns the camera that
 * SetParameter stored.
 */
using UnityEngine;
using System;



public class ShootingStar :
	MonoBehaviour
{
	// パラメータ計算用 //
	private float	fadeTimeCount ;

	// シューティングスター表現用 //
	[SerializeField]
	private exSprite	sprite = null ;
	[SerializeField]
	private ParticleAnimator	particleAnimator = null ;
	[SerializeField]
	private ParticleEmitter		emitter = null ;

	// シューティングスター消滅表現用 //
	[SerializeField]
	private ParticleEmitter		destroyEmittor = null ;

	// フェードアルファ用 //
	private float	firstSpriteAlpha ;
	private float[]	firstAlphaColor ;

	// 初期化時パラメータ //
	[SerializeField]
	private float	aliveTime = 2.0f ;
	[SerializeField]
	private float	fadeTime = 1.0f ;

	[SerializeField]
	private float	particleFadeTiming = 0.3f ;

	// 初期化時必須パラメータ //
	private float	speed = 100f ;

	private Camera	targetCamera = null ;

	/// <summary>
	/// Counts down each frame; until it drops below zero the star is kept even while invisible.
	/// </summary>
	private float	noDestroyTime = 5f ;
	

	void Start()
	{
		firstSpriteAlpha = sprite.color.a ;
		firstAlphaColor = Array.ConvertAll<Color, float>( particleAnimator.colorAnimation, c => c.a ) ;

		fadeTimeCount = fadeTime ;

		sprite.renderCamera = targetCamera ;

		emitter = GetComponentInChildren<ParticleEmitter>() ;
	}

	void _SetAlpha( float a )
	{
		Color c = sprite.color ;

		c.a = a * firstSpriteAlpha ;

		sprite.color = c ;
	}

	public void SetParameter( float aliveTime_, float fadeTime_, float speed_, float angle, float scale, Camera targetCamera )
	{
		aliveTime /= scale ;
		aliveTime = aliveTime_ ;
		fadeTime = fadeTime_ ;
		// 進む密度は光の大きさで変更しない、あえて指数的に増やす
		if ( scale <= 1.0f )
		{
			// Small stars slow by the square of scale and large ones linearly: speed 100 at scale
			// 0.5 gives 25, at scale 2 gives 200.
			speed = speed_ * ( scale * scale ) ;
		}
		else
		{
			speed = speed_ * ( scale ) ;
		}
		transform.localRotation = Quaternion.Euler( 0f, 0f, angle ) ;
		transform.localScale = Vector3.one * scale ;
		
		// パーティクルは変形
		_SetParticleScale( emitter, scale ) ;
		_SetParticleScale( destroyEmittor, scale ) ;

		this.targetCamera = targetCamera ;
	}

	private static void _SetParticleScale( ParticleEmitter emitter, float scale )
	{
		// Multiplies the current values, so each call compounds on the last.
		emitter.minSize *= scale ;
		emitter.maxSize *= scale ;
		emitter.rndVelocity *= scale ;
	}

	void _SetParticleAlpha( float a )
	{
		Color[]	array = particleAnimator.colorAnimation ;

		for ( int i = 0 ; i < array.Length ; ++i )
		{
			array[i].a = a * firstAlphaColor[i] ;
		}

		particleAnimator.colorAnimation = array ;
	}

	public void Tap()
	{
		// Zero timers make the next Update fade the star out at once.
		aliveTime = 0f ;
		fadeTimeCount = 0f ;

		noDestroyTime = 5f ;

		if ( collider != null )
		{
			// Disabling the collider keeps raycasts from tapping the star again.
			collider.enabled = false ;
		}
	}

	public void Update()
	{
		float deltaTime = Time.deltaTime ;

		noDestroyTime -= deltaTime ;
		if ( noDestroyTime < 0f && renderer.isVisible == false )
		{
			Destroy( gameObject ) ;
			return ;
		}

		{
			// ローカル座標系移動
			Vector3	moveDelta = transform.localRotation * Vector3.left * ( Time.deltaTime * speed ) ;
			// Rotating Vector3.left by the z angle sets the heading: angle 20 moves left and down,
			// 160 right and down.
			transform.localPosition += moveDelta ;
		}

		aliveTime -= deltaTime ;
		if ( aliveTime > 0f )
		{
			return ;
		}

		fadeTimeCount -= deltaTime ;

		// Fraction of the fade left: with fadeTime 0.5 and 0.25 s spent fading, a is 0.5.
		float a = Mathf.Clamp01( fadeTimeCount / fadeTime ) ;

		_SetAlpha( a ) ;

		// At zero alpha the trail stops emitting and the burst object is switched on.
		if ( a <= 0f )
		{
			sprite.color = new Color( 1f, 1f, 1f, 0f ) ;
			if ( emitter != null )
			{
				emitter.emit = false ;
			}
			if ( destroyEmittor != null && destroyEmittor.gameObject != null )
			{
				destroyEmittor.gameObject.SetActive( true ) ;
			}
		}

		if ( fadeTimeCount > 0f )
		{
			return ;
		}

		if ( renderer.isVisible == false )
		{
			Destroy( gameObject ) ;
		}
	}
}
