/*
 * Handles a fish's approach to a Float owned by a FishingPoint, without feints. SetParam sets the
 * vision angle from fish parameters, and ApproachFloat enables or disables this component.
 * Visibility requires the point to be fishing and not already hit, the float to be active, and the
 * float to lie within the vision cone and discoveryRadius scaled by FishMover2's Vision. While
 * locked, the fish faces the float, swims at it, and reports FishHit once its head is within
 * pickLength. Losing sight hands control back to FishMover2.
 */
using UnityEngine;

/// <summary>
/// 魚の移動クラス
/// </summary>
public class FishMover5 : MonoBehaviour
{
	private Fish fish;
	private FishMover2 mover2;
	private LookToFront lookToFront;

	[SerializeField]
	private float discoveryRadius;
	[SerializeField]
	private float discoveryDegree;
	/// <summary>
	/// 感知角のcos
	/// </summary>
	private float discoveryRadianCos;

	/// <summary>
	/// 近場にいるか
	/// </summary>
	private bool enter;
	/// <summary>
	/// 浮きに執着しているか
	/// </summary>
	private bool locking;

	/// <summary>
	/// 突っつく速度
	/// </summary>
	[SerializeField]
	private float pickSpeed = 2f;

	/// <summary>
	/// 突っついたとして扱う距離
	/// </summary>
	[SerializeField]
	private float pickLength = 0.5f;

	private Float fishingFloat;
	private FishingPoint fishingPoint;

	public void SetParam( FishListParam.InnerClass param )
	{
		// Until this runs, discoveryRadianCos is 0, which accepts anything in the forward
		// half-plane.
		discoveryDegree = param.VisionDegree;
		discoveryRadianCos = Mathf.Cos( discoveryDegree * Mathf.Deg2Rad );
	}

	void Awake()
	{
		fish = GetComponent<Fish>();
		mover2 = GetComponent<FishMover2>();
		lookToFront = GetComponent<LookToFront>();
	}

	/// <summary>
	/// 浮きに近づいたことを受信する
	/// </summary>
	/// <param name="enter"></param>
	/// <param name="fishingFloat"></param>
	/// <param name="fishingPoint"></param>
	public void ApproachFloat( bool enter, Float fishingFloat, FishingPoint fishingPoint  )
	{
		this.enter = enter;
		this.fishingFloat = fishingFloat;
		this.fishingPoint = fishingPoint;
		if( !enter )
		{
			enabled = false;
			// Unlocking re-enables FishMover2 and sets the stay animation.
			_SetLocking( false );
		}
		else
		{
			enabled = true;
		}
	}

	/// <summary>
	/// 浮きに執着しているかを返す
	/// </summary>
	/// <returns></returns>
	private bool _IsLocking()
	{
		return locking;
	}

	private void _SetLocking( bool active )
	{
		locking = active;

		mover2.enabled = !active;
		// LookToFront is disabled in both states; Update turns the fish by calling
		// SetLookDirection itself.
		lookToFront.enabled = false;

		if( !active )
		{
			fish.SetAnime( FishShadow.AnimeType.stay );
		}
		else
		{
			fish.SetAnime( FishShadow.AnimeType.swim );
		}
	}

	/// <summary>
	/// 浮きが視野内にあるかを返す
	/// </summary>
	/// <returns></returns>
	private bool _IsFloatVisiable()
	{
		if (!fishingPoint.IsFishing () || fishingFloat == null || fishingFloat.gameObject.activeSelf == false || (fishingPoint != null && fishingPoint.IsAlreadyHiting ()) ) {
			return false;
		}

		var fishPos = transform.position;
		var floatPos = fishingFloat.transform.position;
		fishPos.z = 0;
		floatPos.z = 0;
		var diff = floatPos - fishPos;

		var distance = diff.magnitude;
		// The radius is scaled per move type. For example, radius 3 with Vision 1.5 reaches 4.5
		// units.
		if( distance > discoveryRadius * mover2.Param.Vision ) {
			return false;
		}

		var direction = transform.rotation * Vector3.up;
		// With facing as a unit vector, this keeps only floats within discoveryDegree of straight
		// ahead.
		if( Vector3.Dot( direction, diff ) < discoveryRadianCos * distance )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		var bLostVisual = !_IsFloatVisiable();

		if (!_IsLocking()) {
			if (bLostVisual) {
				return;
			}

			//浮きを見つけたら執着する
			_SetLocking( true );
		} else if (bLostVisual) {
			//不明瞭になったら解除する
			_SetLocking( false );
			return;
		}

		//対象の位置
		Vector2 targetPosition = fishingFloat.transform.position;
		//現在位置
		Vector2 nowPosition = _GetEyePosition();

		//経過時間
		var deltaTime = Time.deltaTime;

		//方角
		Vector2 diff = targetPosition - nowPosition;
		lookToFront.SetLookDirection( diff );

		//対象までの距離
		float diffLength = diff.magnitude;

		// The hit test uses the head position, while steering uses the position from
		// _GetEyePosition.
		var point2 = (Vector2)fish.GetHeadTransform ().position;

		if( (point2 - targetPosition).sqrMagnitude < pickLength * pickLength)
		{
			// This check runs every frame while locked.
			fishingPoint.FishHit( fish );
		}

		// The fish closes in at pickSpeed units per second along the unit direction to the float.
		transform.localPosition += (Vector3)(diff * (pickSpeed / diffLength * deltaTime));
	}

	Vector3 _GetEyePosition()
	{
		// Unlike FishMover3, no eye offset is applied here.
		return transform.position;
	}
}
