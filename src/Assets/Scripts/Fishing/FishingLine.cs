/*
 * Draws a line between two tracked transforms, each with an offset, through a LineRenderer. Setup
 * hooks Sync onto the character's OnAfterExecuteRoutine, and OnDestroy unhooks it. Tight mode
 * draws a straight two-point line. The dangle modes sample a quadratic Bezier whose control point
 * sits at a corner of the begin/end box, pulled toward the midpoint. Dangle2To1 animates from the
 * Dangle2 shape to the Dangle1 shape over a time that grows with distance, then sets Mode to
 * Dangle1 itself.
 */
using UnityEngine;

public class FishingLine : MonoBehaviour {

	private LineRenderer lineRenderer;
	private Transform beginTransform;
	private Transform endTransform;
	private Vector3 beginOffset = Vector3.zero;
	private Vector3 endOffset = Vector3.zero;
	private Character chara;
	
	// 汎用的に使用する光線の状態
	public enum MODE 
	{
		Dangle1,
		Dangle2,
		Dangle2To1,
		Tight,
	}
	
	public MODE Mode = MODE.Tight;
	/// <summary>
	/// Holds the Mode seen at the end of the previous Sync, so entering Dangle2To1 resets the
	/// animation timer only once.
	/// </summary>
	private MODE beforeMode = MODE.Tight;
	
	private Vector3 beginPoint = Vector3.zero;
	private Vector3 endPoint = Vector3.zero;
	
	[SerializeField]
	private float dangleParam = 0.3f;
	[SerializeField]
	private float dangle2Param = 0.3f;
	[SerializeField]
	private float dangleAnimeTimeParam = 0.1f;
	/// <summary>
	/// Sets the duration of the Dangle2To1 transition and counts the time elapsed in it.
	/// </summary>
	private float animeTime = 0;
	private float animeTimeCount = 0;
	
	private LineRenderer _GetLineRenderer()
	{
		if( lineRenderer == null )
		{
			lineRenderer = GetComponent<LineRenderer>();
		}
		return lineRenderer;
	}
	
	public void SetBeginPoint( Transform beginTransform, Vector3 beginOffset = default(Vector3) )
	{
		this.beginTransform = beginTransform;
		this.beginOffset    = beginOffset;
	}
	
	public void SetEndPoint( Transform endTransform, Vector3 endOffset = default(Vector3) )
	{
		this.endTransform = endTransform;
		this.endOffset    = endOffset;
	}
	
	public void Setup( Character chara )
	{
		this.chara  = chara;
		// Removing the handler before adding it keeps at most one Sync subscription when Setup is
		// called again.
		chara.OnAfterExecuteRoutine -= Sync;
		chara.OnAfterExecuteRoutine += Sync;
		SetActive( true );
	}
	
	void OnDestroy()
	{
		if( chara != null )
		{
			chara.OnAfterExecuteRoutine -= Sync;
		}
	}
	
	public void SetActive( bool active )
	{
		_GetLineRenderer().enabled = active;
	}
	
	public float GetLength()
	{
		return (_GetBeginPoint() - _GetEndPoint()).magnitude;
	}
	
	public float GetLength2D()
	{
		// The Vector2 conversion drops z, so only the x/y distance is measured.
		Vector2 p0 = _GetBeginPoint();
		Vector2 p1 = _GetEndPoint();
		return (p1 - p0).magnitude;
	}
	
	private Vector3 _GetBeginPoint()
	{
		if( beginTransform != null )
		{
			// The computed point is cached, so once the transform is cleared the last known point
			// is returned (zero if none was ever set).
			beginPoint = beginTransform.position + beginOffset;
		}
		return beginPoint;
	}
	
	private Vector3 _GetEndPoint()
	{
		if( endTransform != null )
		{
			endPoint = endTransform.position + endOffset;
		}
		return endPoint;
	}
	
	private void Sync()
	{
		if( beginTransform == null || endTransform == null )
		{
			return;
		}
		
		var lineRenderer = _GetLineRenderer();
		if( lineRenderer.enabled == false )
		{
			return;
		}
		
		var trans = transform;
		
		var beginPoint = _GetBeginPoint();
		var endPoint   = _GetEndPoint();
		
		switch( Mode )
		{
		case MODE.Tight:
			lineRenderer.SetVertexCount( 2 );
			lineRenderer.SetPosition( 0, beginPoint );
			lineRenderer.SetPosition( 1, endPoint   );
			break;
			
		case MODE.Dangle1:
		case MODE.Dangle2:
		case MODE.Dangle2To1:
			Vector3 controlPoint_ = beginPoint;
			// This is the midpoint. A param of 1 moves the control point here, which makes the
			// curve a straight line.
			Vector3 controlPoint2_ = (beginPoint + endPoint) * 0.5f;
			float param_ = 0f;
			float param1_ = dangleParam;
			float param2_ = dangle2Param;
			
			MODE mode_ = Mode;
			if( mode_ == MODE.Dangle2To1 )
			{
				// 変更した時点で算出する
				if( beforeMode != MODE.Dangle2To1 )
				{
					animeTimeCount = 0;
					// 距離に従ってアニメーション時間を決める
					animeTime = (endPoint - beginPoint).magnitude * dangleAnimeTimeParam;
				}
				
				animeTimeCount += Time.deltaTime;
				
				float timeRate_ = Mathf.Clamp01(animeTimeCount / animeTime);
				
				// In the first half, Dangle2 is straightened (param2 toward 1). In the second
				// half, Dangle1 goes from 1 back to dangleParam. At 0.5 both params are 1, so the
				// shape is straight at the switch and stays continuous.
				if( timeRate_ < 0.5f )
				{
					// ２から１へ変形
					param2_ = Mathf.Lerp(param2_, 1f, timeRate_ * 2f);
					mode_ = MODE.Dangle2;
				}
				else
				{
					// 弛んだ状態からピンとした状態に変形
					param1_ = Mathf.Lerp(1f, param1_, (timeRate_ - 0.5f) * 2f);
					mode_ = MODE.Dangle1;
				}
				// 制御点の制御を終了
				if(timeRate_ >= 1.0f)
				{
					// From the next Sync on, the line is drawn as plain Dangle1.
					Mode = MODE.Dangle1;
				}
			}
			
			
			switch( mode_ )
			{
			case MODE.Dangle1:
				// Dangle1 puts the corner at (begin.x, end.y, begin.z). Dangle2, below, uses
				// (end.x, begin.y, begin.z). A param of 0 keeps the full corner, which gives the
				// most sag.
				controlPoint_.y = endPoint.y;
				param_ = param1_;
				break;
				
			case MODE.Dangle2:
				controlPoint_.x = endPoint.x;
				param_ = param2_;
				break;
			}
			
			controlPoint_ = Vector3.Lerp( controlPoint_, controlPoint2_, param_ );

			
			Bezier2 bezier_ = new Bezier2( beginPoint, controlPoint_, endPoint );
			
			// There is roughly one segment per unit of curve length. For a length of 7.5: delta is
			// about 0.133, width is 8, and there are 9 vertices. The last time is clamped to 1, so
			// the curve ends exactly at endPoint.
			float delta = 1f / bezier_.GetLength();
			float time  = 0;
			int width   = Mathf.CeilToInt( 1f / delta );
			lineRenderer.SetVertexCount( width + 1 );
			for(int i=0; i<=width; i++)
			{
				Vector3 point = bezier_.GetPointAtTime( Mathf.Clamp01( time ) );
				lineRenderer.SetPosition( i, point );
				
				time += delta;
			}
			break;
		}
		
		beforeMode = Mode;
	}
}
