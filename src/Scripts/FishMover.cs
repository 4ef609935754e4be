/*
 * Moves a fish along a wandering route through points taken from a FishPath. Setup picks
 * GuidePoints distinct point indices. Each frame, unless stopped, t advances by delta time scaled
 * by SpeedScale and a random speed factor. An iTween path through guidePath is sampled at 1 -
 * t/changePathInterval, and the transform steps toward that sample. When the sample nears
 * guidePath[1] or the interval runs out, indices 0 and 1 shift down and a new index 0 is drawn.
 * Stop and Restart freeze and resume all of this.
 */
using UnityEngine;

/// <summary>
/// 魚の移動クラス
/// </summary>
public class FishMover : MonoBehaviour
{
	//拡大率参照に用いる移動速度係数
	[SerializeField]
	private float speedMultiplierFromScale = 0;

	//移動パス
	private FishPath fishPath;
	//一時停止状態か
	private bool stop;

	//参照する目標施設のインデックス
	private int[] guidePoint;
	//参照する目標施設の場所
	public Vector3[] guidePath;
	//現在目指している座標
	public Vector3 guide;
	//目標施設変更の間隔
	public float changePathInterval = 2.5f;
	//施設間経過時間
	public float t = 0f;
	//移動パスのスケール
	private float pathScale = 1f;
	//パスのスケールを変更するか
	private bool enablePathScale = false;

	//参照施設数（3以上）
	public int GuidePoints = 3;
	//移動パスへのスケール
	public float SpeedScale = 1f;

	//移動速力
	public float moveSpeed = 2f;
	//ランダム速力下限
	[SerializeField]
	private float minRandomSpeed = 0.8f;
	//ランダム速力上限
	[SerializeField]
	private float maxRandomSpeed = 1.6f;
	//ランダム速力変更時間下限
	[SerializeField]
	private float minChangeRandomSpeedInterval = 0.5f;
	//ランダム速力変更時間上限
	[SerializeField]
	private float maxChangeRandomSpeedInterval = 1.5f;

	//ランダム速力
	private float randomSpeed = 1f;
	//ランダム速力変更までの残り時間
	private float changeRandomSpeedInterval = float.MaxValue;

//-------

	/// <summary>
	/// サイズに応じて移動速度ファクタを伸縮する
	/// </summary>
	public void SetScale(float scale)
	{
		// The factor multiplies into SpeedScale, so repeated calls compound. For example, scale 2
		// with multiplier 0.5 gives 1.5; with the default multiplier 0 the factor is always 1.
		SpeedScale *= (scale - 1f) * speedMultiplierFromScale + 1f;
	}

	/// <summary>
	/// 移動停止
	/// </summary>
	public void Stop()
	{
		stop = true;
	}

	/// <summary>
	/// 移動再開
	/// </summary>
	public void Restart()
	{
		stop = false;
	}

	/// <summary>
	/// 渡されたパスのデータに従って参照施設をGuidePoints個指定する
	/// </summary>
	/// <param name="fishPath">移動パス</param>
	/// <param name="resetPosition">自身の位置を0番目の施設の位置に置くかどうか</param>
	public void Setup( FishPath fishPath, bool resetPosition )
	{
		this.fishPath = fishPath;
		var paths = fishPath.GetPath();

		//guidepoint 初期化
		guidePoint = new int[GuidePoints];
		// Both arrays are sized from GuidePoints at Setup; changing GuidePoints later does not
		// resize them.
		guidePath = new Vector3[GuidePoints];

		for (int i=0; i< guidePath.Length; i++) {
			guidePoint[i] = -1;
		}


		// Rejection sampling for distinct indices: a duplicate draw leaves i unchanged and redraws
		// slot i. The loop only finishes if the path has at least GuidePoints points.
		for (int i = 0; i < GuidePoints; ) {
			//この時はi番のグループはまだ抽選されていない
			//抽選したインデックスが他のグループと被らない限りi++
			guidePoint[i] = Random.Range(0, paths.Length);
			bool duplicated = false;
			for( int j = 0; j < i; ++j )
			{
				if( guidePoint[i] == guidePoint[j] )
				{
					duplicated = true;
					break;
				}
			}
			if( !duplicated )
			{
				i++;
			}
		}
			

		for (int i = 0; i < guidePoint.Length; i++) {
			// The initial positions come straight from the path, without the pathScale stretch
			// that _GetPoint applies to later picks.
			guidePath [i] = paths [guidePoint [i]];
		}
			
		// Reading guidePath[1] needs GuidePoints of at least 2.
		if( resetPosition )
		{
			//初期位置を参照施設の最初の値にする
			transform.position = guidePath[0];

			//目を前に向ける
			GetComponent<LookToFront>().SetLookDirection( guidePath[1] - guidePath[0] );
		}
	}

	/// <summary>
	/// 移動パスの拡大縮小倍率を入れる
	/// 1で無効
	/// </summary>
	/// <param name="scale">スケール</param>
	public void SetMovePathScale( float scale )
	{
		// Exactly 1 turns scaling off; the previous pathScale is kept but ignored.
		if( scale == 1f )
		{
			enablePathScale = false;
		}
		else
		{
			enablePathScale = true;
			pathScale = scale;
		}
	}

	/// <summary>
	/// pathScaleで設定された倍数でスケールしたパス上の座標を得る
	/// </summary>
	/// <param name="i"></param>
	/// <returns></returns>
	private Vector3 _GetPoint(int i)
	{
		var p = fishPath.GetPath()[i];
		if( enablePathScale )
		{
			var o = fishPath.transform.position;
			// Scales about the FishPath's position. For example, with origin (0,0), point (2,0)
			// and scale 1.5, the result is (3,0).
			p = ( p - o ) * pathScale + o;
		}
		return p;
	}

	/// <summary>
	/// 移動パスの数を得る
	/// </summary>
	/// <returns>移動パスの数</returns>
	private int _GetPointCount()
	{
		return fishPath.GetPath().Length;
	}
	/// <summary>
	/// 経路参照施設を更新する
	/// </summary>
	/// <returns>参照ポイント</returns>
	private Vector3 _UpdateGuidePoint()
	{
		//参照施設の変更間隔からの値を使って、新施設方面指定ベクトルの座標を得る
		float ratio = t / changePathInterval;
		// The path is sampled in reverse: t=0 gives the last guidePath entry, and progress runs
		// toward guidePath[0].
		var guide = iTween.PointOnPath(guidePath, Mathf.Clamp01(1f - ratio));

		// The switch happens within about 0.22 units (sqrt 0.05) of guidePath[1], or once t
		// exceeds the interval. The shift only moves slots 0 to 2, so with more than 3 guide
		// points the extra slots never change.
		if ((guide - guidePath [1]).sqrMagnitude < 0.05f || ratio > 1f) {
			//次の施設を確定
			guidePoint[2] = guidePoint[1];
			guidePoint[1] = guidePoint[0];

			bool again = false;

			int retry = 0;

			// point1 is the point just reached. direct points from it back toward the previous
			// point, so a positive dot product marks a candidate lying behind the fish.
			var point1 = _GetPoint( guidePoint[1] );
			var direct = _GetPoint( guidePoint[2] ) - point1;

			do
			{
				again = false;
				// A new index is redrawn while it equals any kept index. It is also redrawn while
				// it lies behind, but only for the first 12 such rejections, after which only
				// duplicates are refused. The path needs more points than GuidePoints for this to
				// end.
				guidePoint[0] = Random.Range(0, _GetPointCount());
				for( int i = 1; i < guidePoint.Length; ++i )
				{
					if (guidePoint [i] == guidePoint [0]) {
						again = true;
						break;
					}

					// 戻るような方向は参照施設にしない
					if (retry < 12 && Vector3.Dot (_GetPoint(guidePoint [0])-point1, direct) > 0f) {
						again = true;
						retry++;
						break;
					}
				}
			}while( again );


			//次の施設の座標をセットする
			for (int i = 0; i < guidePoint.Length; i++) {
				// Positions are recomputed through _GetPoint, so pathScale applies from here on.
				// After t resets, the sample at ratio 0 is the last entry, which is the point just
				// reached, so movement continues smoothly.
				guidePath [i] = _GetPoint( guidePoint [i] );
			}

			//経過時間リセット
			t = 0f;
		}

		// This returns the sample taken before any switch; the new points are used from the next
		// frame.
		return guide;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		//移動
		_UpdatePositoin();
	}

	/// <summary>
	/// 移動させる
	/// </summary>
	void _UpdatePositoin()
	{
		//移動停止処理
		if( stop )
		{
			// While stopped, t and the random speed timer are frozen too.
			return;
		}

		//ランダム速力を更新する
		_UpdateRandomSpeed();

		//速力を参照する
		var deltaMoveMagnitude = Time.deltaTime * SpeedScale * randomSpeed;

		//参照施設を目指す
		t += deltaMoveMagnitude;

		//現在の参照施設方面を取得する
		guide = _UpdateGuidePoint();

		//現在位置
		var wpos = transform.position;

		//参照施設方面に1フレームで移動するベクトル
		var dx = ( guide - wpos ).normalized * ( moveSpeed * deltaMoveMagnitude );

		//参照施設方面に移動する距離
		var dy = guide - wpos;

		//移動距離が移動方面より大きい場合修正
		wpos += dx.sqrMagnitude < dy.sqrMagnitude ?	dx : dy;

		//位置を更新
		transform.position = wpos;
	}

	/// <summary>
	/// ランダム速力の有効・無効を切り替える
	/// </summary>
	public void SetEnableRandomSpeed( bool enable )
	{
		if( enable )
		{
			// A zero timer makes the next frame reroll the speed immediately.
			changeRandomSpeedInterval = 0f;
		}
		else
		{
			randomSpeed = 1f;
			// A MaxValue timer never runs out, so the speed stays 1. This is also the state before
			// SetEnableRandomSpeed(true) is first called.
			changeRandomSpeedInterval = float.MaxValue;
		}
	}

	/// <summary>
	/// ランダム速力を更新する
	/// </summary>
	private void _UpdateRandomSpeed()
	{
		// This counts down in real delta time, not in the scaled time used for t.
		changeRandomSpeedInterval -= Time.deltaTime;

		if( changeRandomSpeedInterval > 0f )
		{
			return;
		}

		//インターバルをリセットする
		changeRandomSpeedInterval = Random.Range( minChangeRandomSpeedInterval, maxChangeRandomSpeedInterval );

		//乱数速力を再選出する
		randomSpeed = Random.Range( minRandomSpeed, maxRandomSpeed );
	}
}
