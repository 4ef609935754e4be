/*
 * Handles a fish's approach to the float of a FishingCircle2. While enabled, it checks each frame
 * whether the float is within discoveryRadius and discoveryDegree of the fish's facing, measured
 * from an eye offset. On first sight it locks on, which disables FishMover2 and LookToFront. It
 * then alternates between darting at the float and backing away. Each touch reports a feint until
 * feintCount runs out; the next touch unregisters the fish from the StartCircle and starts the
 * hit. Update sees nothing until SetNearFloat supplies a circle.
 */
using UnityEngine;

/// <summary>
/// 魚の移動クラス
/// </summary>
public class FishMover3 : MonoBehaviour
{
	private FishingCircle2 circle;
	private Fish fish;
	private FishMover2 mover2;
	private StartCircle startCircle;

	private LookToFront lookToFront;

	[SerializeField]
	private float discoveryRadius;
	[SerializeField]
	private float discoveryDegree;
	/// <summary>
	/// 感知角のcos
	/// </summary>
	private float discoveryRadianCos;

	[SerializeField]
	private Mode mode;

	/// <summary>
	/// 魚の目の位置
	/// </summary>
	[SerializeField]
	private Vector3 eyePosition = new Vector3(0f, -0.5f, 0f);

	//フェイント回数上限下限
	[SerializeField]
	private int minFeintCount = 2;
	[SerializeField]
	private int maxFeintCount = 4;
	private int feintCount;

	/// <summary>
	/// 突っつく速度
	/// </summary>
	[SerializeField]
	private float pickSpeed = 2f;

	/// <summary>
	/// 戻る速度
	/// </summary>
	[SerializeField]
	private float backPickSpeed = 3f;

	/// <summary>
	/// 突っついたとして扱う距離
	/// </summary>
	[SerializeField]
	private float pickLength = 0.5f;
	/// <summary>
	/// 戻ったとして扱う距離
	/// </summary>
	[SerializeField]
	private float backPickLength = 2f;

	/// <summary>
	/// 近場にいるか
	/// </summary>
	private bool near;
	/// <summary>
	/// 浮きに執着しているか
	/// </summary>
	private bool locking;

	private enum Mode
	{
		Pick,
		BackPick,
	}

	void Awake()
	{
		// The cosine is computed once. For example, 45 degrees gives about 0.707.
		discoveryRadianCos = Mathf.Cos( discoveryDegree * Mathf.Deg2Rad );

		mover2 = GetComponent<FishMover2>();
		lookToFront = GetComponent<LookToFront>();
		fish = GetComponent<Fish>();

		// The integer Random.Range excludes its maximum, hence +1, giving 2 to 4 feints by
		// default.
		feintCount = Random.Range( minFeintCount, maxFeintCount + 1 );
	}

	public void SetNearFloat( bool near, StartCircle startCircle, FishingCircle2 circle  )
	{
		this.near = near;
		this.circle = circle;
		this.startCircle = startCircle;

		if( !near )
		{
			// Disabling stops Update. Unlocking gives control back to FishMover2 and LookToFront.
			enabled = false;
			_SetLocking( false  );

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

		// While locked, only this component moves and turns the fish.
		mover2.enabled = !active;
		lookToFront.enabled = !active;

		if( !active )
		{
			// With the circle cleared, the fish cannot lock again until SetNearFloat passes a
			// circle.
			circle = null;
			fish.SetAnime( FishShadow.AnimeType.stay );
		}
		else
		{
			fish.SetAnime( FishShadow.AnimeType.swim );
		}

		// Every lock change restarts in Pick mode.
		mode = Mode.Pick;
	}

	/// <summary>
	/// 浮きが視野内にあるかを返す
	/// </summary>
	/// <returns></returns>
	private bool _IsFloatVisiable()
	{
		if( circle == null )
		{
			return false;
		}

		// The eye offset turns with the fish.
		var eyePos = transform.position + transform.localRotation * eyePosition;

		var floatPos = circle.transform.position;
		// Z is dropped so the test is planar.
		eyePos.z = 0;
		floatPos.z = 0;
		var diff = floatPos - eyePos;

		var distance = diff.magnitude;
		if( distance > discoveryRadius )
		{
			return false;
		}

		var direction = transform.rotation * Vector3.up;
		// Facing is a unit vector, so this holds exactly when the angle to the float is within
		// discoveryDegree. For example, at 45 degrees, a float 2 units away needs a dot product of
		// at least 1.414.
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
			_SetLocking(true);

			//モードは最初必ずpickから
			mode = Mode.Pick;
			
		} else if (bLostVisual) {
			//不明瞭になったら解除する
			_SetLocking( false );
			return;
		}

		//対象の位置
		Vector2 targetPosition = circle.transform.position;
		//現在位置
		Vector2 nowPosition = transform.position;

		//経過時間
		var deltaTime = Time.deltaTime;

		//方角
		Vector2 diff = targetPosition - nowPosition;
		// Turning is limited to 90 degrees per second.
		lookToFront.SetLookDirectionWithLimit( diff, 90 * deltaTime );

		//対象までの距離
		float diffLength = diff.magnitude;

		//魚が浮きの真上に着いたとき
		if ( mode == Mode.BackPick ) {
			// Between pickLength and backPickLength the mode stays as it is, so the fish fully
			// backs off before darting again.
			if ( backPickLength < diffLength ) {
				mode = Mode.Pick;
			}
		} else if (mode == Mode.Pick) {
			if ( diffLength < pickLength ) {
				mode = Mode.BackPick;

				// The post-decrement means feintCount 3 gives three feints, and the hit comes on
				// the fourth touch.
				if(feintCount-- > 0) {
					circle.HitFeint ();
				} else {
					var wp = circle;

					startCircle.UnregisterFish();

					wp.HitStart (GetComponent<Fish>());
				}
			}
		}

		//モードに応じて浮きまで移動する
		switch (mode) {
		case Mode.Pick:
			// diff divided by its length is a unit vector, so the fish closes in at pickSpeed
			// units per second.
			transform.localPosition += (Vector3)(diff * (pickSpeed / diffLength * deltaTime));
			break;

		case Mode.BackPick:
			// Backs away along the same line at backPickSpeed units per second.
			transform.localPosition -= (Vector3)(diff * (backPickSpeed / diffLength * deltaTime));
			break;
		}
	}
}
