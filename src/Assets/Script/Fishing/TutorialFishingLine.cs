/*
 * Draws a straight two-point line between two transforms, each shifted by its own offset, and
 * rebuilds it every frame from Update. The points are written relative to this object's position.
 * Drawing stops while either transform is missing or while SetActive has disabled the
 * LineRenderer. The length getters reuse the point getters, which keep the last known point when a
 * transform is gone.
 */
using UnityEngine;

/// <summary>
/// 魚釣りのワイヤー表示クラス
/// </summary>
public class TutorialFishingLine : MonoBehaviour
{
	[SerializeField]
	private Transform	beginTransform;//+:始点オブジェクトのトランスフォーム
	[SerializeField]
	private Transform	endTransform;//+:終点オブジェクトのトランスフォーム

	[SerializeField]
	private Vector3		beginOffset = Vector3.zero;//+:始点のオフセット
	[SerializeField]
	private Vector3		endOffset = Vector3.zero;//+:終点のオフセット

	[SerializeField]
	private float		dangleParam = 0.3f;//+:釣り竿をたわませるパラメータ
	[SerializeField]
	private float		dangle2Param = 0.3f;//+:釣り竿をたわませるパラメータ
	[SerializeField]
	private float		dangleAnimeTimeParam = 0.1f;//+:釣り竿をたわませるアニメタイム

	/// <summary>
	/// LineRenderコンポーネントを取得する
	/// </summary>
	private LineRenderer _GetLineRenderer()
	{
		// The LineRenderer is looked up on first use and the cached reference is reused after
		// that.
		if( lineRenderer == null )
			lineRenderer = GetComponent<LineRenderer>();

		return lineRenderer;
	}

	private LineRenderer lineRenderer;

	/// <summary>
	/// フレーム更新
	/// </summary>
	void Update()
	{
		Sync();
	}

	/// <summary>
	/// アクティブ設定
	/// </summary>
	public void SetActive( bool active )
	{
		_GetLineRenderer().enabled = active;
	}

	/// <summary>
	/// 長さの取得
	/// </summary>
	public float GetLength()
	{
		return (_GetBeginPoint() - _GetEndPoint()).magnitude;
	}

	/// <summary>
	/// 2D長さの取得
	/// </summary>
	public float GetLength2D()
	{
		// Assigning to Vector2 drops z, so begin (0,0,5) and end (3,4,-5) give 5 here but about
		// 11.18 from GetLength.
		Vector2 beginPoint = _GetBeginPoint();
		Vector2 endPoint = _GetEndPoint();

		return (endPoint - beginPoint).magnitude;
	}

	private float animeTime;
	private float animeTimeCount;

	private Vector3 beginPoint = Vector3.zero;
	private Vector3 endPoint = Vector3.zero;

	/// <summary>
	/// 始点ポイントを取得
	/// </summary>
	private Vector3 _GetBeginPoint() {
		// With no begin transform the cached point is returned, and it stays Vector3.zero until a
		// transform has been seen.
		if( beginTransform != null ){
			beginPoint = beginTransform.position + beginOffset;
		}

		return beginPoint;
	}
	/// <summary>
	/// 終点ポイントを取得
	/// </summary>
	private Vector3 _GetEndPoint()
	{
		if( endTransform != null ){
			endPoint = endTransform.position + endOffset;
		}

		return endPoint;
	}

	/// <summary>
	/// LineRendererと同期
	/// </summary>
	private void Sync()
	{
		if( beginTransform == null || endTransform == null )
			return;

		LineRenderer renderer =  _GetLineRenderer();

		if( !renderer.enabled )
			return;

		// Subtracting this object's position makes both endpoints relative to its origin.
		Vector3 position = transform.position;
		Vector3 beginPoint = _GetBeginPoint() - position;
		Vector3 endPoint = _GetEndPoint() - position;
		
		renderer.SetVertexCount(2);
		renderer.SetPosition( 0, beginPoint );
		renderer.SetPosition( 1, endPoint );
		// The width is reset to 10 at both ends on every synced frame.
		renderer.SetWidth( 10, 10 );
	}
}
