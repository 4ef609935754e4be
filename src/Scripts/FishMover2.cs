/*
 * Wanders a fish in 2D by picking targets toward random FishPath points and steering at them with
 * a capped turn rate. Setup places the fish near a random path point and loads movement limits for
 * the fish's MoveType. It then calls _ResetRandomMoveParam, which sets a pause, a target, a turn
 * side, a speed and a speed boost. Update waits out the pause, then each frame turns toward the
 * target on the chosen side and moves along the new heading. It rerolls once the fish is close to
 * the target. Z is rewritten from Y after each move.
 */
using UnityEngine;

/// <summary>
/// 魚の移動クラス
/// </summary>
public class FishMover2 : MonoBehaviour
{
	/// <summary>
	/// Setup overwrites Param from FishingController, so an inspector value only matters before
	/// Setup runs.
	/// </summary>
	[SerializeField]
	public FishMoveParam.Param Param;
	[SerializeField]
	private iTween.EaseType moveEaseType;

	private FishPath path;
	private Vector2 targetPosition;
	[SerializeField]
	private float moveSpeed;
	[SerializeField]
	private float moveSpeedScale;

	/// <summary>
	/// Counts down each frame and keeps going negative after the pause. That negative value widens
	/// the turn limit the longer a move lasts.
	/// </summary>
	private float moveInterval;
	private Vector2 moveVector;
	private bool turnLeft = true;

	public void Setup( FishPath path, FishListParam.InnerClass param )
	{
		this.path = path;
		var points = path.GetPath();

		//座標・目的地選定
		var firstPosision = points[ Random.Range( 0, points.Length ) ];
		// The fish starts up to 2 units from a random path point.
		transform.position = firstPosision + (Vector3)Random.insideUnitCircle * 2f;
		targetPosition = firstPosision;

		Param = FishingController.GetFishMoveParam( param.MoveType );

		//角度・速度選定
		transform.localPosition = _NormalizePosition( transform.localPosition );
		// The starting heading is a random angle around Z.
		transform.localRotation = Quaternion.Euler( 0f, 0f, Random.Range( 0f, 360f ) );
		// This must come after Param is assigned, since it reads the Param ranges.
		_ResetRandomMoveParam();
	}

	/// <summary>
	/// ランダムで動かす必要がある変数を再選出する
	/// </summary>
	private void _ResetRandomMoveParam()
	{
		//次の動作までのインターバル
		moveInterval = Random.Range( Param.MinMoveInterval, Param.MaxMoveInterval );

		//現在位置、目的地（フィールド内）
		var points = path.GetPath();
		Vector2 presentVector = transform.position;
		Vector2 destinationVector = points[ Random.Range( 0, points.Length ) ];

		//フィールド内であることを前提に、距離を拡大する
		var moveLength = Random.Range( Param.MinMoveLength, Param.MaxMoveLength );
		Vector2 moveDirection = destinationVector - presentVector;
		// The target lies moveLength along the direction to a random path point. For example, if
		// the point is 4 units away and moveLength is 6, the target is 2 units past it.
		targetPosition = moveDirection.normalized * moveLength + presentVector;

		//左右どちらに曲がるか（最善経路計算）
		turnLeft = Vector3.Cross( transform.localRotation * Vector3.up, moveDirection ).z < 0.0f ;

		//移動時の加速度的速さ
		moveSpeed = Random.Range( Param.MinSpeed, Param.MaxSpeed );
		//移動し始めに急速に加速（恐怖し逃げる）
		moveSpeedScale = 2.0f;
	}

	/// <summary>
	/// 2Dで重なるとき、Z座標をYに比例させて描画優先度を調整する
	/// </summary>
	/// <param name="p"></param>
	/// <returns></returns>
	private Vector3 _NormalizePosition( Vector3 p )
	{
		// For example, y=3 gives z=103, so depth follows height on screen.
		p.z = p.y + 100f;
		return p;
	}

	/// <summary>
	/// 毎フレーム
	/// </summary>
	void Update()
	{
		//現在位置以外の更新処理の後、毎フレーム現在移動状態かを認識する
		var deltaTime = Time.deltaTime;

		//移動インターバル短縮（終わってたらリセット）
		moveInterval -= deltaTime;
		// Nothing moves until the pause ends.
		if( moveInterval > 0f )
		{
			return;
		}

		//目的地に近いとき、移動を中断してランダム検証
		Vector2 presentPosition = transform.position;
		// The reroll happens within about 0.71 units (sqrt 0.5) of the target.
		if( ( presentPosition - targetPosition ).sqrMagnitude < 0.5f )
		{
			_ResetRandomMoveParam();
			return;
		}

		//座標
		var position = transform.position;
		Vector2 positionVector = position;

		//加算角度
		var rotFrom = transform.localRotation;
		// FromToRotation from up yields the heading toward the target as a Z angle.
		var rotationTo = Quaternion.FromToRotation( Vector3.up, targetPosition - positionVector );

		//回転の処理
		float rotateNowAngle = rotFrom.eulerAngles.z;
		// Both angles are in [0,360). The frame limit grows as moveInterval goes negative: with
		// RotateLimit 90, RotateLimitTimeParam 10 and moveInterval -2, the limit is 110 degrees
		// per second.
		float rotateGoalAngle = rotationTo.eulerAngles.z;
		//1フレームで回転できるのは、回転制限かつ転回制限まで
		float rotateFrameLimit = (Param.RotateLimit - moveInterval * Param.RotateLimitTimeParam ) * deltaTime;

		//探査を左右最短で行うために数値を調整する
		if( Mathf.Abs( rotateNowAngle - rotateGoalAngle ) > 180f )
		{
			// Unwrapping for the short way round. For example, now 350 and goal 10 differ by 340,
			// so goal becomes 370 and the turn is 20.
			rotateGoalAngle += (rotateNowAngle > rotateGoalAngle) ? 360f : -360f;
		}

		//左右いずれかに回転してから別方向に回転する時は、回りは回っても不要
		//rotateFrameLimit を超えない限りそのまま回転し、こえた場合には切り替える
		float rotateTo;

		// A goal slightly on the opposite side (within 3 degrees) is snapped to instead of turning
		// all the way round.
		float camTurnLimitAngle = 3.0f; //逆方向に許容する角度の幅

		if( turnLeft )
		{
			// For example, with now 100 and a limit of 5, a goal of 97 lies in [95,103] and is
			// snapped to; a goal of 80 only gets 95 this frame.
			rotateTo = ((rotateNowAngle - rotateFrameLimit) <= rotateGoalAngle && rotateGoalAngle <= (rotateNowAngle + camTurnLimitAngle) ) ? rotateGoalAngle : rotateNowAngle - rotateFrameLimit;
		}
		else
		{
			rotateTo = ((rotateNowAngle - camTurnLimitAngle) <= rotateGoalAngle && rotateGoalAngle <= (rotateNowAngle + rotateFrameLimit) ) ? rotateGoalAngle : rotateNowAngle + rotateFrameLimit;
		}

		//回転角を Quaternion に戻す
		var rotationNow = Quaternion.Euler( 0f, 0f, rotateTo );

		//移動の処理
		position += ( rotationNow * Vector3.up ) * ( moveSpeed * deltaTime * moveSpeedScale );

		//更新
		transform.position = position;
		// Z is reapplied after the world-space move.
		transform.localPosition = _NormalizePosition( transform.localPosition );
		transform.localRotation = rotationNow;

		//移動開始は速く、徐々に通常移動へ
		if( moveSpeedScale > 0.5f )
		{
			// This decays per frame, not per second: from 2 it takes 1500 frames to reach 0.5,
			// where it stops.
			moveSpeedScale -= 0.001f;
		}
	}
}
