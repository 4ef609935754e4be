/*
 * Moves one lift car around a closed loop of stop points. It waits stopTime at each point, glides
 * for moveTime to the next, and reports when it is standing at the exit point.
 */
using UnityEngine;

/// <summary>
/// スキー場のリフト（ポイントごとに止まりながら一周する）
/// </summary>
public class SkiLift : MonoBehaviour
{
	[SerializeField] public int	liftPointNum;		// 最後に着いたポイント
	[SerializeField] float		moveTime = 1.0f;	// 次のポイントまでの時間
	[SerializeField] float		stopTime = 1.0f;	// ポイントで止まる時間

	[HideInInspector] public bool	busy;		// 次のポイントへ移動中
	[HideInInspector] public bool	arrive;		// 降り場に着いている

	float timer;

	/// <summary>
	/// Ski から毎フレーム呼ばれる
	/// </summary>
	/// <param name="points">リフトのポイント（向き補正済み）</param>
	/// <param name="arrivePointNum">降り場のポイント</param>
	public void UpdateLift(Vector3[] points, int arrivePointNum)
	{
		timer += Time.deltaTime;
		// Wraps to the first point after the last one: with 10 points, point 9 leads to point 0.
		int next = (liftPointNum + 1) % points.Length;
		if (busy) {
			float t = Mathf.Clamp01(timer / moveTime);
			transform.localPosition = Vector3.Lerp(points[liftPointNum], points[next], t);
			if (t >= 1f) {
				liftPointNum = next;
				busy = false;
				// Any time past moveTime is dropped when the timer resets.
				timer = 0f;
			}
		} else if (timer >= stopTime) {
			busy = true;
			timer = 0f;
		}
		// True only while the car is stopped at arrivePointNum, never while it is moving away.
		arrive = !busy && liftPointNum == arrivePointNum;
	}
}
