/*
 * Spawns shooting stars as children at random intervals and points in a local rectangle, each with
 * random speed, angle, scale and timings, and taps any that a touch or held mouse button hits.
 * Start takes the camera from ScreenPlacement, which serves the tap raycasts and is handed to
 * every star. Clearing emit stops both spawning and tap checks.
 */
using UnityEngine;


public class ShootingStarManager :
	MonoBehaviour
{
	// 光生成位置 //
	[SerializeField]
	private GameObject	shootingStarPrefab = null ;
	[SerializeField]
	private Rect	generatePositionRect = new Rect() ;

	// 生成した光に渡すカメラ //
	private Camera	targetCamera = null ;


	// 生成間隔計算用 //
	private float generateTime = 0f ;
	/// <summary>
	/// Seconds to wait before the next spawn, drawn anew after each one between minInterval and
	/// maxInterval.
	/// </summary>
	private float generateInterval = 0f ;

	// 生成間隔 //
	[SerializeField]
	private float	minInterval = 0.5f ;
	[SerializeField]
	private float	maxInterval = 2.0f ;

	// 生成時パラメータ //
	[SerializeField]
	private float	minSpeed = 50f ;
	[SerializeField]
	private float	maxSpeed = 100f ;

	[SerializeField]
	private float	minAngleRange = 10f ;
	[SerializeField]
	private float	maxAngleRange = 30f ;

	[SerializeField]
	private float	minScale = 0.5f ;
	[SerializeField]
	private float	maxScale = 1.0f ;

	[SerializeField]
	private float	minAliveTime = 1.5f ;
	[SerializeField]
	private float	maxAliveTime = 3.0f ;

	[SerializeField]
	private float	minFadeoutTime = 0.5f ;
	[SerializeField]
	private float	maxFadeoutTime = 0.5f ;

	[HideInInspector]
	public bool emit = true ;


	void Start()
	{
		_ResetInterval() ;
		ScreenPlacement placementRef = GetComponent<ScreenPlacement>() ;
		targetCamera = placementRef.m_Camera ;
	}

	void _GenerateShootingStar()
	{
		GameObject go = (GameObject)Instantiate( shootingStarPrefab ) ;
		go.transform.parent = transform ;

		Vector3 pos = _GetGeneratePosition() ;
		go.transform.localPosition = pos ;

		float	speed = UnityEngine.Random.Range( minSpeed, maxSpeed ) ;
		float	angle = UnityEngine.Random.Range( minAngleRange, maxAngleRange ) ;

		float	sx = pos.x - generatePositionRect.xMin ;

		// 少し右で生成されたら左へ流す
		if ( sx > 0.7f * generatePositionRect.width )
		{
		}
		// 少し左で生成されたら右へ流す
		// ランダムで左右対角線へ流す
		else if ( sx < 0.3f * generatePositionRect.width || UnityEngine.Random.Range( 0, 2 ) == 0 )
		{
			// Mirroring the angle turns a left-and-down path into a right-and-down one: in a
			// 100-wide rect, a star at offset 80 keeps angle 20 and flows left, one at offset 10
			// gets 160 and flows right, and the middle band goes either way by coin flip.
			angle = 180f - angle ;
		}

		float	scale = UnityEngine.Random.Range( minScale, maxScale ) ;
		float 	fadeoutTime = UnityEngine.Random.Range( minFadeoutTime, maxFadeoutTime ) ;
		float	aliveTime = UnityEngine.Random.Range( minAliveTime, maxAliveTime ) ;
		ShootingStar	shootingStar = go.GetComponent<ShootingStar>() ;
		shootingStar.SetParameter( aliveTime, fadeoutTime, speed, angle, scale, targetCamera ) ;
	}

	Vector3 _GetGeneratePosition()
	{
		float	x = UnityEngine.Random.Range( generatePositionRect.xMin, generatePositionRect.xMax ) ;
		float	y = UnityEngine.Random.Range( generatePositionRect.yMin, generatePositionRect.yMax ) ;
		return new Vector3( x, y, 0f ) ;
	}

	void _ResetInterval()
	{
		generateTime = 0f ;
		generateInterval = UnityEngine.Random.Range( minInterval, maxInterval ) ;
	}


	void Update()
	{
		if ( emit == false )
		{
			return ;
		}
		
		_CheckTap() ;
		
		generateTime += Time.deltaTime ;
		if ( generateTime < generateInterval )
		{
			return ;
		}
	
		_GenerateShootingStar() ;

		_ResetInterval() ;
	}

	public void AllStarTap()
	{
		// Taps every star under this object, including ones already fading.
		foreach ( var star in GetComponentsInChildren<ShootingStar>() )
		{
			star.Tap() ;
		}
	}


	private void _CheckTap()
	{
		Vector3	screenPos = Vector3.zero ;

		// Only the first touch is used; the mouse counts while button 0 is held, so taps are
		// checked on every frame of a press.
		if ( Input.touchCount > 0 )
		{
			screenPos = Input.touches[0].position ;
		}
		else if ( Input.GetMouseButton( 0 ) == true )
		{
			screenPos = Input.mousePosition ;
		}
		else
		{
			return ;
		}
		
		Ray	ray = targetCamera.ScreenPointToRay( screenPos );
		
		RaycastHit[]	hits = Physics.RaycastAll( ray ) ;

		foreach ( var hit in hits )
		{
			// Only hits whose object name begins with ShootingStar are taken, so the prefab's name
			// must begin with it.
			if ( hit.transform.name.IndexOf( "ShootingStar" ) != 0 )
			{
				continue ;
			}
			
			var shootingStar = hit.collider.gameObject.GetComponent<ShootingStar>() ;
			if ( shootingStar != null )
			{
				// A tapped star disables its collider, so a held press does not tap it twice.
				shootingStar.Tap() ;
			}

		}
	}


}
