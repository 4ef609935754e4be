using UnityEngine;

public class FishMover4 : MonoBehaviour
{
	/// <summary>
	/// 移動速度
	/// </summary>
	[SerializeField]
	private float speed;

	/// <summary>
	/// 経路
	/// </summary>
	private Vector3[] points;
	/// <summary>
	/// 経路の長さ
	/// </summary>
	private float length;
	/// <summary>
	/// 経過した時間
	/// </summary>
	private float t;
	/// <summary>
	/// 経路1周にかかる時間
	/// </summary>
	private float loopTime;

//----------

	/// <summary>
	/// 経路の設定
	/// </summary>
	/// <param name="paths"></param>
	public void Setup( Vector3[] paths )
	{
		points = paths;
		length = iTween.PathLength( points );

		// Seconds per loop; speed must be nonzero. Example: length 10, speed 2 → 5 s.
		loopTime = length / speed;
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void Update()
	{
		if( points == null )
		{
			return;
		}

		t += Time.deltaTime;

		if( t > loopTime )
		{
			// Subtracting keeps the leftover time, so looping does not drift.
			t -= loopTime;
		}

		var ratio = t / loopTime;
		transform.transform.position = iTween.PointOnPath( points, Mathf.Clamp01( ratio ) );
	}
}
