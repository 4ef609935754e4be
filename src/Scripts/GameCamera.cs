/*
 * Moves and zooms one orthographic camera through a static instance that Awake registers, and most
 * static calls do nothing when that instance is missing. In Tracking and Move modes, Update calls
 * _GetNextPosition each frame, which interpolates position and orthographic size over a duration
 * set by _ResetParam. Tracking follows a Transform through a five-frame moving average and never
 * ends by itself, while Move ends on arrival or on a touch. ShopExpEffect leaves the motion to
 * iTween, which moves out and back while an update callback derives the zoom from progress.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
	public static Vector3 POSITION_DEFAULT = new Vector3(-27.0f, -5.0f, -1000.0f);
	public static Vector3 POSITION_SEASIDE = new Vector3(-31.0f, -15.0f, -1000.0f);
	public static int DEFAULT_SIZE = 8;

	public static Camera Get()
	{
		if (sInstance == null)
		{
			return null;
		}
		else
		{
			return sInstance.camera;
		}
	}
	
	/// <summary>
	/// t in [0,1] is elapsed time over estimated time, and it drives both size and position, so the
	/// two finish together.
	/// </summary>
	Vector2 _GetNextPosition(Vector2 cur)
	{
		elapsedTime += Time.deltaTime;
		// When _ResetParam found nothing to move or resize, estimatedTime is 0, the division gives
		// infinity and Clamp01 returns 1, so the step completes on the first frame.
		float t = Mathf.Clamp01(elapsedTime / estimatedTime);
		Vector2 nextPos = cur;

		if (firstCameraSize != targetCameraSize)
		{
			camera.orthographicSize = Mathf.Lerp(firstCameraSize, targetCameraSize, t);
		}

		switch (mode)
		{
		case Mode.Tracking:
		{
			Vector2 p = (Vector2)trackingTarget.position;
			p += trackingOffset;

			// 前回のターゲット位置を履歴で取る
			sumTrackingTargetPosition -= trackingTargetPositionHistory[historyCount];
			// The oldest slot's point has just been subtracted, so adding the new point and
			// storing it in that slot keeps the sum equal to the total of the five-slot ring
			// buffer.
			sumTrackingTargetPosition += p;
			trackingTargetPositionHistory[historyCount] = p;
			
			historyCount = (historyCount + 1) % trackingTargetPositionHistory.Length;
			
			// Example: x values 0, 0, 0, 0, 10 average to 10 / 5 = 2, so a sudden jump of the
			// target reaches the camera over five frames.
			p = sumTrackingTargetPosition / trackingTargetPositionHistory.Length;
			
			// The start stays where tracking began while the end is this frame's smoothed point,
			// so once t reaches 1 the camera sits on that point every frame until something else
			// changes mode.
			nextPos = Tween.easeInOutQuad ((Vector3)firstCameraPosition, (Vector3)p, t);
		}
			break;
		case Mode.Move:
		{
			if (t >= 1.0f)
			{
				mode = Mode.None;
			}
			else if (TouchController.GetTouchingFlag())
			{
				// 移動中にタッチされたら中止
				mode = Mode.None;
			}
			
			// This runs even on the frame that sets mode to None: at t = 1 it lands exactly on
			// targetPosition, and a touch leaves the camera where the interpolation had reached.
			nextPos = Vector2.Lerp(firstCameraPosition, targetPosition, t);
		}
			break;
		}

		return nextPos;
	}
	
	/// <summary>
	/// ShopExpEffect does nothing here because iTween moves the transform itself during that mode.
	/// </summary>
	void Update()
	{
		switch (mode)
		{
		case Mode.None:
			return;
			
		case Mode.Tracking:
		case Mode.Move:
			{
				Vector3 p = transform.position;
				
				Vector3 np = (Vector3)_GetNextPosition((Vector2)p);
				np.z = p.z;
				transform.position = np;
			}
			return ;
			
		case Mode.ShopExpEffect:
			break;
		}
	}
	
	/// <summary>
	/// The duration is the larger of travel time and resize time, and resizing runs at speed times
	/// sizeMoveCoefficient. Example: distance 10 at speed 5 takes 2 s, and size 8 to 4 at 5 × 0.2 =
	/// 1 per second takes 4 s, so estimatedTime is 4. Callers must set targetCameraSize before
	/// calling this.
	/// </summary>
	void _ResetParam(Mode mode, Vector2 targetPosition, float speed)
	{
		this.mode = mode;
		elapsedTime = 0.0f;
		
		// 始点を更新
		firstCameraPosition = (Vector2)transform.position;
		firstCameraSize = camera.orthographicSize;

		float t_p = (firstCameraPosition - targetPosition).magnitude / speed;
		float t_s = Mathf.Abs (firstCameraSize - targetCameraSize) / (speed * sizeMoveCoefficient);
		estimatedTime = Mathf.Max(t_p, t_s);

		// カメラが動き始めたら吹き出しを閉じる
		UIController.AllPopUpClose();
	}
	
	void _StartTracking(Transform target, Vector2 offset)
	{
		_StartTracking(target, offset, trackingCameraSpeed, trackingCameraSize);
	}

	void _StartTrackingHighSpeed(Transform target, Vector2 offset)
	{
		_StartTracking (target, offset, trackingCameraHighSpeed, trackingCameraSize);
	}

	void _StartTrackingWithSpeed(Transform target, Vector2 offset, float speed, float size)
	{
		_StartTracking(target, offset, speed, size);
	}

	/// <summary>
	/// Every history slot gets the starting point and the sum is rebuilt from it, so the moving
	/// average equals the start at once and is not pulled toward stale or zero entries.
	/// </summary>
	void _StartTracking(Transform target, Vector2 offset, float cameraSpeed, float cameraSize)
	{
		Vector2 p = (Vector2)target.position;
		p += offset;
		sumTrackingTargetPosition = Vector3.zero;
		for (int i = 0; i < trackingTargetPositionHistory.Length; ++i)
		{
			sumTrackingTargetPosition += p;
			trackingTargetPositionHistory[i] = p;
		}
		
		_SetTargetCameraSize(cameraSize);

		_ResetParam(Mode.Tracking, p, cameraSpeed);
		
		trackingTarget = target;
		trackingOffset = offset;
	}

	void _StopTracking()
	{
		mode = Mode.None;
	}
	
	void _Move(Vector2 position, float cameraSize, bool highSpeed)
	{
		targetPosition = position;
		_SetTargetCameraSize(cameraSize);
		_ResetParam(Mode.Move, position, highSpeed ? moveCameraHighSpeed : moveCameraSpeed);
	}
	
	/// <summary>
	/// z comes from the given position. mode is left as it is, so an active Tracking or Move takes
	/// over again on the next Update, and a size of -1 keeps the current size.
	/// </summary>
	void _InstantMove(Vector3 position, float size)
	{
		transform.position = position;
		if (size != -1)
		{
			camera.orthographicSize = size;
		}
	}

	/// <summary>
	/// A negative size keeps the current orthographic size, so the -1 defaults of Move and
	/// trackingCameraSize mean no zoom.
	/// </summary>
	void _SetTargetCameraSize(float cameraSize)
	{
		if (cameraSize < 0.0f)
		{
			targetCameraSize = camera.orthographicSize;
		}
		else
		{
			targetCameraSize = cameraSize;
		}
	}

	void Awake()
	{
		sInstance = this;
	}

	/// <summary>
	/// 指定した座標にカメラを追従させる
	/// </summary>
	public static void StartTracking(Transform target, Vector2 offset)
	{
		// Unity's bool conversion is false for both null and destroyed objects, so calls made
		// after the camera is destroyed are ignored.
		if (!sInstance)
		{
			return;
		}
		
		sInstance._StartTracking(target, offset);
	}

	/// <summary>
	/// 指定した座標にカメラを追従させる(高速)
	/// </summary>
	public static void StartTrackingHighSpeed(Transform target, Vector2 offset)
	{
		if (!sInstance)
		{
			return;
		}
		
		sInstance._StartTrackingHighSpeed(target, offset);
	}

	/// <summary>
	/// 指定した座標にカメラを追従させる
	/// </summary>
	public static void StartTrackingToDefaultSize(Transform target, Vector2 offset)
	{
		if (!sInstance)
		{
			return;
		}

		sInstance._StartTrackingWithSpeed(target, offset, sInstance.trackingCameraSpeed, DEFAULT_SIZE);
	}

	public static void StartTrackingToDefaultSizeHighSpeed(Transform target, Vector2 offset)
	{
		if (!sInstance)
		{
			return;
		}

		sInstance._StartTrackingWithSpeed(target, offset, sInstance.trackingCameraHighSpeed, DEFAULT_SIZE);
	}

	/// <summary>
	/// 指定した座標にカメラを追従させる
	/// </summary>
	public static void StartTrackingWithDetail(Transform target, Vector2 offset, float speed, float size)
	{
		if (!sInstance)
		{
			return;
		}
		
		sInstance._StartTrackingWithSpeed(target, offset, speed, size);
	}

	/// <summary>
	/// トラッキングを停止する
	/// </summary>
	public static void StopTracking()
	{
		if (!sInstance)
		{
			return;
		}
		
		sInstance._StopTracking();
	}
	
	/// <summary>
	/// 指定した座標に移動する
	/// </summary>
	public static void Move(Vector2 position, float cameraSize = -1.0f)
	{
		if (!sInstance)
		{
			return;
		}
		
		sInstance._Move(position, cameraSize, false);
	}
	
	public static void MoveHighSpeed(Vector2 position, float cameraSize = -1.0f)
	{
		if (!sInstance)
		{
			return;
		}
		
		sInstance._Move(position, cameraSize, true);
	}

	/// <summary>
	/// 瞬時に移動する
	/// </summary>
	public static void InstantMove(Vector3 position, float size = -1.0f)
	{
		if (!sInstance)
		{
			return;
		}
		
		sInstance._InstantMove(position, size);
	}

	/// <summary>
	///  ムービング中かチェック。
	/// </summary>
	public static bool IsMoved(){
		// True in any active mode, including ShopExpEffect.
		if (sInstance) {
			return sInstance.mode != Mode.None;
		}
		return false;
	}

	public static Vector3 Position
	{
		get
		{
			if (sInstance == null)
			{
				return Vector3.zero;
			}

			return sInstance.transform.position;
		}
	}

	public static Ray GetRay(Vector3 screenPoint)
	{
		// There is no instance check here, so a registered camera is required.
		return sInstance.camera.ScreenPointToRay(screenPoint);
	}

	public static void ZoomShopExpEffect(Vector3 pos)
	{
		sInstance._ZoomShopExpEffect((Vector2)pos);
	}

	/// <summary>
	/// Widens the bounds of the collider on Game/CATHOUSE by expEffectMargin and returns the corner
	/// farthest from v. Example: bounds (0,0) to (4,2) with margin 2 give corners (-2,-2), (6,4),
	/// (-2,4) and (6,-2). Seen from v = (10,0) their squared distances are 148, 32, 160 and 20, so
	/// (-2,4) is returned. Ties keep the earlier corner, and v itself is returned when the object
	/// is not found.
	/// </summary>
	Vector2 _GetCatHouseFarPoint(Vector2 v)
	{
		GameObject catHouse = GameObject.Find("Game/CATHOUSE");
		if (catHouse == null)
		{
			return v;
		}

		Vector2 retVal = v;

		Vector3 margin = new Vector3(expEffectMargin, expEffectMargin);

		Vector2 min = (Vector2)(catHouse.collider.bounds.min - margin);
		Vector2 max = (Vector2)(catHouse.collider.bounds.max + margin);

		Vector2[] pointCandidates = new Vector2[]
		{
			min,
			max,
			new Vector2(min.x, max.y),
			new Vector2(max.x, min.y),
		};

		Vector2 maxCandidate = pointCandidates[0];
		float maxSqrLength = (maxCandidate - v).sqrMagnitude;
		for (int i = 1; i < pointCandidates.Length; ++i)
		{
			float sqr = (pointCandidates[i] - v).sqrMagnitude;
			if (maxSqrLength < sqr)
			{
				maxCandidate = pointCandidates[i];
				maxSqrLength = sqr;
			}
		}

		return maxCandidate;
	}

	[SerializeField] Vector3 expEffectCatHouseOffset = Vector3.zero;
	[SerializeField] float expEffectMargin = 2.0f;

	void _StopZoomShopEffect()
	{
		TouchController.m_TouchableFlag = true;
		iTween.Stop(gameObject);
	}

	public static bool IsPlayingShopExpEffect()
	{
		if (sInstance == null)
		{
			return false;
		}
		return sInstance.mode == Mode.ShopExpEffect;
	}

	/// <summary>
	/// ショップのゲットボタンを押したときにズームアウトすることでそこから経験値が飛んで行っているのを見せるエフェクト
	/// </summary>
	void _ZoomShopExpEffect(Vector2 pos)
	{
		if (mode != Mode.None)
		{
			// すでにカメラが移動中の場合はズームアウト処理を開始しない
			return;
		}

		mode = Mode.ShopExpEffect;

		// Touch stays disabled until the return leg's completion callback runs.
		TouchController.m_TouchableFlag = false;

		Vector2 catHouseFarPos = _GetCatHouseFarPoint(pos);

		// 押したボタンからネコハウスまでのベクトル上に少し移動して距離を遠くする
		pos += (pos - catHouseFarPos).normalized * (expEffectMargin + expEffectMargin);

		// Example: pos (0,0), far corner (10,0) and margin 2 move pos by (-1,0) × 4 to (-4,0), so
		// the midpoint toPos is (3,0).
		Vector3 toPos = (Vector3)((pos + catHouseFarPos) * 0.5f);

		Debug.Log(pos + " " + catHouseFarPos);

		expEffectFromCameraSize = camera.orthographicSize;

		// Orthographic size is half the view height, so the size needed is the larger of the
		// vertical gap and the horizontal gap scaled by height/width. In the example at 1920×1080,
		// a gap of 7 gives about 3.94, and a current size of 8 stays 8 because the result never
		// shrinks below it.
		float vertical = Mathf.Abs(catHouseFarPos.y - toPos.y);
		float horizontal = Mathf.Abs(catHouseFarPos.x - toPos.x) * camera.pixelHeight / camera.pixelWidth;

		expEffectToCameraSize = Mathf.Max(horizontal, vertical);
		expEffectToCameraSize = Mathf.Max(expEffectToCameraSize, expEffectFromCameraSize);
		
		zoomShopExpEffectBasePosition = transform.position;

		toPos.z = transform.position.z;
		cameraTargetPosition = toPos;

		// iTween finds both callbacks by name, so renaming those methods stops the zoom and the
		// return leg.
		iTween.MoveTo(gameObject,
		              iTween.Hash(
				"position"      , toPos,
				"time"          , expEffectTime,
				"easetype"      , expEffectEaseType,
                              "onupdatetarget", gameObject,
				"onupdate"      , "_UpdateZoomOutShopExpEffect",
                              "oncompletetarget", gameObject,
				"oncomplete"    , "_OnCompleteZoomOutShopExpEffect")
		              );
	}

	void _UpdateZoomOutShopExpEffect()
	{
		// Progress comes from distance, not time: 0 at the base position and 1 at the midpoint. On
		// the way out the zoom follows the move's easing, and on the return leg it shrinks back to
		// the starting size.
		float t = Mathf.Clamp01(1.0f - (transform.position - cameraTargetPosition).magnitude / (zoomShopExpEffectBasePosition - cameraTargetPosition).magnitude);

		camera.orthographicSize = Mathf.Lerp(expEffectFromCameraSize, expEffectToCameraSize, t);
	}

	void _OnCompleteZoomOutShopExpEffect()
	{
		iTween.MoveTo(gameObject,
		              iTween.Hash(
				"position"      , zoomShopExpEffectBasePosition,
				"time"          , expEffectReturnTime,
				"easetype"      , expEffectEaseType,
				"onupdate"      , "_UpdateZoomOutShopExpEffect",
				"onupdatetarget", gameObject,
				"oncomplete"    , "_OnCompleteZoomShopExpEffect",
				"oncompletetarget", gameObject,
				"delay", expEffectReturnDelay)
		              );
	}

	void _OnCompleteZoomShopExpEffect()
	{
		// Touch is restored and mode is cleared only if nothing else changed mode in the meantime.
		if (mode == Mode.ShopExpEffect){
			TouchController.m_TouchableFlag = true;
			mode = Mode.None;
		}
	}
	
	static GameCamera sInstance;

	enum Mode
	{
		None,
		Tracking,
		Move,
		ShopExpEffect
	}
	Mode mode;

	float elapsedTime;			// 経過時間
	float estimatedTime;		// 予想される所要時間

	float firstCameraSize;
	Transform trackingTarget;
	Vector2 sumTrackingTargetPosition;
	/// <summary>
	/// Index of the oldest history slot, which is the next one to be overwritten.
	/// </summary>
	int historyCount;
	
	Vector2 firstCameraPosition = Vector2.zero;
	
	Vector2 trackingOffset = Vector2.zero;

	Vector2 targetPosition;
	float targetCameraSize;

	Vector2[] trackingTargetPositionHistory = new Vector2[5];
	
	[SerializeField] float trackingCameraSpeed = 2.0f;		// 追従時カメラスピード
	[SerializeField] float trackingCameraHighSpeed = 6.0f;	// 追従時のうんち早い移動演出時のカメラスピード
	/// <summary>
	/// Used by StartTracking and StartTrackingHighSpeed; -1 keeps the current size.
	/// </summary>
	[SerializeField] float trackingCameraSize = -1.0f;		// 追従時カメラサイズ

	[SerializeField] float moveCameraSpeed = 5.0f;			// 移動時カメラスピード
	[SerializeField] float moveCameraHighSpeed = 5.0f;		// 移動時カメラスピード

	[SerializeField] float sizeMoveCoefficient = 0.2f;		// カメラの大きさが変わるときのカメラスピードとの係数

	[SerializeField] iTween.EaseType expEffectEaseType;
	[SerializeField] float expEffectTime;

	[SerializeField] float expEffectReturnTime;
	[SerializeField] float expEffectReturnDelay;

	Vector3 zoomShopExpEffectBasePosition = Vector3.zero;
	Vector3 cameraTargetPosition = Vector3.zero;
	float expEffectFromCameraSize;
	float expEffectToCameraSize;
}
