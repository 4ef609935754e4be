/*
 * Shows the circular target that appears when a fish hits and scores how close the fish head is to
 * its centre. Init clones this component's GameObject, gives the clone a star count, lays out and
 * shows that many star points, and places the clone under a parent. HitCircleAction runs once per
 * circle and sends each active point flying to the UI gauge. It then starts a chain of iTween
 * callbacks (SetPointAnimation, _DestroyDelay, _DestroyThis) that shrinks the circle, asks the
 * fight controller for a new one and destroys it. InFish scores a position: a point inside any
 * configured triangle gives 1; otherwise the nearer the ring, the more stars it gives.
 */
using UnityEngine;
using System;

public class FishingCircleController : MonoBehaviour
{
    [SerializeField] Transform Points;
    [SerializeField] PointAnimation PointObject;

    bool m_AlreadyHit = false;

	public FightController fightController;

	Transform CircleList;
	Transform[] circles;

	/// <summary>
	/// Sets how many Points children Init turns on; only 1, 2 or 3 get a layout, and points past
	/// the count are hidden.
	/// </summary>
	int m_StarCount = 1;	// 難易度

	// 難易度
	[SerializeField]	FishDifficult[]		difficults;

	// 現在の半径
	[SerializeField]	float				radiusAspect = 2;
	[SerializeField]	float				circleRadius = 0.6f;
	/// <summary>
	/// Ring radii from inner to outer. Start replaces them with difficults[0].Radius, and InFish
	/// relies on this ascending order.
	/// </summary>
	float[]				radius			= new float[] { 0.6f, 1.1f, 1.6f };

	private void Start()
	{
		CircleList = transform.Find( "CircleList" );
		int circleCount = CircleList.childCount;

		Transform[] circles = new Transform[circleCount];
		int index = 0;
		foreach( Transform id in CircleList )
		{
			circles[ index++ ] = id;
		}
		this.circles = circles;

		// Start needs at least one entry in difficults.
		FishDifficult dif = difficults[0];
		radius = dif.Radius;
	}

	#region ヒット時の処理

	// Hit判定が来た時にフィッシュゲージを生成して、それを操作対象にする
	public void Init( FightController controller, Transform parent, Vector3 pos, int starCount = 1 )
	{
		// This is set before Instantiate so the clone's copy of this public field already holds
		// the controller; m_StarCount is private and not serialized, so it is set on the clone
		// directly.
		fightController = controller;

		GameObject circleObject = (GameObject)GameObject.Instantiate( gameObject );
		FishingCircleController script = circleObject.GetComponent<FishingCircleController>();
		script.m_StarCount = starCount;

		int index = 0;
		foreach( Transform transform in script.Points )
		{
			if( index < script.m_StarCount )
			{
				switch( script.m_StarCount )
				{
				case 1:	transform.localPosition = new Vector3(0, 0, 0); break;
				case 2:	transform.localPosition = new Vector3( (index == 0 ? -0.5f : 0.5f), 0, 0 ); break;
				// With three stars the middle point sits at y 0 and the two outer ones drop to y
				// -0.1.
				case 3:	transform.localPosition = new Vector3((index == 0 ? -0.7f : (index == 1) ? 0 : 0.7f) , (index == 1) ? 0 : -0.1f, 0); break;
				}
				transform.gameObject.SetActive(true);
			}
			else
			{
				transform.gameObject.SetActive(false);
			}
			index++;
		}

		circleObject.SetParent( parent );
		circleObject.transform.position = pos;
	}

	// オブジェクトが触られたら消えるように
	public void HitCircleAction( System.Action callback )
	{
		// Stops repeated taps from spawning point animations again and from restarting the destroy
		// chain.
		if( m_AlreadyHit )
			return;
		m_AlreadyHit = true;
		FishingCircleController script = transform.GetComponent<FishingCircleController>();
		// The index counts hidden points too, so each index passed to PointObject.Init matches the
		// point's position under Points.
		int index = 0;
		foreach( Transform circlePoint in script.Points )
		{
			if( circlePoint.gameObject.activeSelf == true )
			{
				PointObject.Init( FishingFightUI.sInstance.transform.Find( "FishGauge/FishIcon" ), _GetUIPosition( circlePoint ), index, callback );
				circlePoint.gameObject.SetActive( false );
			}
			index++;
		}

		SetPointAnimation();
		SoundManager.GetInstance().Play( SoundManager.SE.CoinEnter, -1 );
	}

	void SetPointAnimation()
	{
		transform.Find("HitParticle").GetComponent<ParticleEmitter>().emit = true;
		iTween.ShakePosition( gameObject, iTween.Hash( "amount", new Vector3( 0, 0.3f, 0 ), "time", 0.2f ) );
		// iTween calls oncomplete methods by name on gameObject, so renaming _DestroyDelay or
		// _DestroyThis breaks the chain.
		iTween.ScaleTo( transform.Find("Circle").gameObject, iTween.Hash( "scale", Vector3.zero, "time", 0.5f, "delay", 0.2f, "oncomplete", "_DestroyDelay", "oncompletetarget", gameObject ) );
	}

	void _DestroyDelay()
	{
		transform.Find("HitParticle").GetComponent<ParticleEmitter>().emit = false;
		iTween.ScaleTo( gameObject, iTween.Hash( "scale", Vector3.zero, "time", 0.3f, "easetype", "easeOutElastic", "oncomplete", "_DestroyThis", "oncompletetarget", gameObject ) );
	}
	void _DestroyThis()
	{
		// A replacement circle is requested before this one is destroyed.
		fightController._CreateCircle( 1 );
		Destroy(gameObject);
	}

	// 何故か座標が狂うのでとりあえず補正用メソッド
	Vector3 _GetUIPosition( Transform obj )
	{
		// Projects through the main camera to the screen, then back through the UI camera at depth
		// 0, giving a point in UI space.
		Vector3 pos = GameController.sInstance.m_MainCamera.WorldToScreenPoint( obj.position );
		return UIController.sInstance.m_UICamera.ScreenToWorldPoint( new Vector3( pos.x, pos.y, 0 ) );
	}
	#endregion
	// タップ時に取った星の数
	public int GetStarCount( Transform fish )
	{
		int starCount = InFish( fish.GetComponent<Fish>().GetHeadTransform().position );
		if( InFish( fish.GetComponent<Fish>().GetHeadTransform().position ) == 0 )
		{
			return 0;
		}

		return starCount;
	}

	/// <summary>
	/// True only when the point lies strictly on the same side of all three edges, that is, a
	/// negative cross product for each edge. The vertices must wind clockwise in x/y, and a point
	/// on an edge counts as outside.
	/// </summary>
	static bool _InTriangle(Vector3[] triangle, Vector3 p) {
		float p0X = p.x;
		float p0Y = p.y;
		for (int i = 0; i < 3; i++) {
			Vector2 p1 = new Vector2(triangle[i].x, triangle[i].y);
			Vector2 p2 = new Vector2(triangle[(i + 1) % 3].x, triangle[(i + 1) % 3].y);
			Vector2 e = p2 - p1;
			Vector2 q = new Vector2(p0X - p1.x, p0Y - p1.y);
			if (e.x * q.y - e.y * q.x >= 0) {
				return false;
			}
		}
		return true;
	}

	public Vector3[] extendPointArea;
	
	// 魚の位置から取れる星の数を取る
	public int InFish(Vector3 fishPosition)
	{
		// Reads extendPointArea as consecutive vertex triples, offset from this transform's
		// position.
		for(int i = 0; i < extendPointArea.Length; i += 3) {
			var triangle = new Vector3[] {
				extendPointArea[i],
				extendPointArea[i + 1],
				extendPointArea[i + 2],
			};
			if(_InTriangle(triangle, fishPosition - transform.position)) {
				return 1;
			}
		}
		float distance = _GetSqrDistanceToFish( fishPosition );

		if( radius == null || radius.Length <= 0 ) {
			return 0;
		}

		// Returns Length minus the first ring index that contains the point. With radii {0.6, 1.1,
		// 1.6} and a distance of 0.73: 0.36 is below it and 1.21 is not, so i is 1 and the result
		// is 2 stars.
		for(int i=0; i<radius.Length; ++i ) {
			if( radius[i] * radius[i] >= distance )
			{
				return radius.Length - i;
			}
		}

		return 0;
	}

	public float GetMaxRadius()
	{
		return radius[ radius.Length - 1 ];
	}

	public float GetRadius( int level )
	{
		return radius[ level ];
	}
	
	// 魚の座標から中心までの距離を計算
	float _GetSqrDistanceToFish( Vector3 fishPosition )
	{
		// Only x and y are kept, and y is stretched by radiusAspect so the rings are ellipses. An
		// offset of (0.3, 0.4) becomes (0.3, 0.8), giving a squared distance of 0.73.
		Vector2 trans = fishPosition - transform.position;
		trans.y = trans.y * radiusAspect;
		
		float dist = trans.sqrMagnitude;

		return dist;
	}

	/// <summary>
	/// 位置と色などのステータスを初期状態に戻す
	/// </summary>
	public void ResetCircleParam()
	{
		if( CircleList == null )
		{
		// Found here lazily because this method may run before Start has cached the list.
		CircleList = transform.Find( "CircleList" );
		}
		foreach(Transform circle in CircleList )
		{
			// Resets x and y but keeps each circle's own z.
			circle.localPosition = new Vector3( 0, 0, circle.localPosition.z );
			circle.localEulerAngles = Vector3.zero;
			circle.localScale = Vector3.one;
		}
	}

	/// 通常時のアニメーションを再生
	public void PlayDefaultAnimation()
	{
		if( CircleList.animation.isPlaying == false )
			CircleList.animation.Play( "FishingCircle_Default" );
	}

	/// ヒット数に応じたアニメーションを再生
	public void HitAnimation( int hitCount )
	{
		switch( hitCount )
		{
		case 3:
			CircleList.animation.Play( "FishingCircle_Hit_Mid" );
			break;
		case 4:
			CircleList.animation.Play( "FishingCircle_Hit_High" );
			break;
		// Hit counts other than 3 and 4 fall back to the default loop, which is only restarted if
		// nothing is playing.
		default :
			PlayDefaultAnimation();
			break;
		}
	}

	/// <summary>
	/// 魚のゲージの半径
	/// </summary>
	[Serializable]
	class FishDifficult
	{
        /// <summary>
        /// Radii per difficulty, listed inner to outer as InFish expects.
        /// </summary>
        public float[] Radius = new float[] { 0.6f, 1.1f, 1.6f };
	}
}
