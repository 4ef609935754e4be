/*
 * Runs a campfire dance decoration where several characters dance in step, one per entry point.
 * IsUsable claims a seat by setting that entry point's bit in m_PlayingBit, and Finish clears it
 * with the same mask. A CatSynchronizer is created on first use and runs one coroutine on this
 * component. Each frame it advances a shared clock along the timeline in the first dance parameter
 * set and calls every registered per-character callback with the current animation and a position
 * interpolated between that character's points. Synchronizer positions are relative to the part
 * and are mirrored in x when the ObjectManager's TurnFlag is set; the public wrappers add the
 * part's local position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// キャンプファイヤーダンスのデコパーツ。
/// </summary>
public class CampFireDance : DecopartsManager
{
	[SerializeField]
	Vector3[] m_EntryPoints;

	/// <summary>
	/// Bit i is set while entry point i is occupied; it is set in IsUsable and cleared by Finish.
	/// </summary>
	int m_PlayingBit;

	public override Vector3[] GetEntryPoints()
	{
		return this.RevisionTurn(this.m_EntryPoints);
	}

	public override bool IsBusy()
	{
		return this.m_PlayingBit != 0;
	}

	public override bool IsAllBusy()
	{
		// Builds a mask with one bit per entry point: with 3 points, (1 << 3) - 1 = 7 (binary
		// 111), so all are busy only when all three bits are set.
		var bits = (1 << this.m_EntryPoints.Length) - 1;

		return (m_PlayingBit & bits) == bits;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (this.m_PlayingBit & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		// Playing is reported only once every entry point is taken.
		return this.IsAllBusy();
	}

	public override bool IsAnimationEnable()
	{
		// A single occupied entry point is enough to disable the animation.
		return !this.IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		this.m_PlayingBit = 0;
		this.attractsWhenCall = 2;
	}

	public void Finish( int useMask )
	{
		// Clears only the bits in useMask; masks from IsUsable hold one bit, so other dancers keep
		// their seats.
		this.m_PlayingBit &= ~useMask;
	}

	[SerializeField]
	private CatSyncParams[] m_DanceParams;
	private CatSynchronizer m_CatSynchronizer;
	public void StartSynchronize()
	{
		// Every public sync method creates the synchronizer on first use, so any of them may be
		// called first; the constructor reads m_DanceParams[0], so that array must not be empty.
		if( null == m_CatSynchronizer ) m_CatSynchronizer = new CatSynchronizer( this, m_EntryPoints, m_DanceParams );
		m_CatSynchronizer.StartSynchronize();
	}
	public void StopSynchronize()
	{
		if( null == m_CatSynchronizer ) m_CatSynchronizer = new CatSynchronizer( this, m_EntryPoints, m_DanceParams );
		m_CatSynchronizer.StopSynchronize();
	}
	public void RegistSynchronize( int characterIndex, CatSynchronizer.OnUpdate onUpdate )
	{
		if( null == m_CatSynchronizer ) m_CatSynchronizer = new CatSynchronizer( this, m_EntryPoints, m_DanceParams );
		m_CatSynchronizer.RegistCallback( characterIndex, onUpdate );
	}
	public void UnregistSynchronize( int characterIndex )
	{
		if( null == m_CatSynchronizer ) m_CatSynchronizer = new CatSynchronizer( this, m_EntryPoints, m_DanceParams );
		m_CatSynchronizer.UnRegistCallback( characterIndex );
	}
	public Vector3[] GetRoute( int characterIndex )
	{
		if( null == m_CatSynchronizer ) m_CatSynchronizer = new CatSynchronizer( this, m_EntryPoints, m_DanceParams );
		List<Vector3> route = new List<Vector3>();
		foreach( Vector3 item in  m_CatSynchronizer.GetRoute( characterIndex ) )
		{
			// Synchronizer route points are relative to the part, so the part's local position is
			// added to give points in the parent's space.
			route.Add( transform.localPosition + item );
		}
		return route.ToArray();
	}
	public Vector3 GetPositionFromRatio( int characterIndex )
	{
		if( null == m_CatSynchronizer ) m_CatSynchronizer = new CatSynchronizer( this, m_EntryPoints, m_DanceParams );
		return transform.localPosition + m_CatSynchronizer.GetPositionFromRatio( characterIndex );
	}

	public class RoutineParam
	{
		public int characterIndex;

		public Vector3 entryPoint;

		public int useMask;
	}

	protected override Param IsUsable(Character chara)
	{
		var charaPosition = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < this.m_EntryPoints.Length; i++)
		{
			// Seats are tried in index order, and the first free one within
			// ENTRY_DISTANCE_LIMIT_SQR is taken.
			if (this.IsBusyByEntryPoint(i)) continue;

			var position = this.RevisionTurn(this.m_EntryPoints[i]);

			// Squared distance is compared with a squared limit, which avoids a square root.
			var sqrDistance = (position - charaPosition).sqrMagnitude;
			if (sqrDistance > ENTRY_DISTANCE_LIMIT_SQR) continue;

			var param = new RoutineParam();

			// The seat index also selects this character's m_DanceParams entry and its callback
			// key in the synchronizer.
			param.characterIndex = i;
			param.entryPoint = position;
			param.useMask = 1 << i;

			// The seat is claimed at once so a later character cannot take the same point;
			// Finish(useMask) releases it.
			this.m_PlayingBit |= param.useMask;

			return this.CreateParam(CharacterState.Decoparts_CampFireDance , param);
		}
		// Null means no free entry point is close enough.
		return null;
	}

	//-----------------------------------------------------
	// 同期システム
	//-----------------------------------------------------
	[Serializable]
	public class CatSyncParams
	{
		/// <summary>
		/// The three arrays are indexed by action step. Only the first set's charaAnimeTimes drives
		/// the shared clock, so every set needs at least that many animations and points.
		/// </summary>
		public Vector3[] charaAnimeToPoints;
		public CharaAnime[] charaAnimes;
		public float[] charaAnimeTimes;
	}

	public class CatSynchronizer
	{
		public delegate void OnUpdate( bool isPlaying, CharaAnime anime, Vector3 position );

		// 同期状態管理用
		public float nowTime;
		/// <summary>
		/// The sum of the first parameter set's durations: times 2, 3 and 1 give 6 seconds.
		/// </summary>
		public float endTime;
		public int actionIndex;
		public float ratio;
		public bool isTransacting;

		public DecopartsManager decopartsManager;
		public ObjectManager objectManager;

		public Vector3[] entryPoints;
		public CampFireDance.CatSyncParams[] catSyncParams;

		public Dictionary<int, OnUpdate> callbacks;

		/// <summary>
		/// Four fixed waypoints around the fire; GetRoute picks the nearest one to the character's
		/// current dance position.
		/// </summary>
		Vector3 TOP = new Vector3(   0.0f,  4.0f, 2.0f );
		Vector3 DOWN = new Vector3(  0.0f,  0.0f, -2.0f );
		Vector3 LEFT = new Vector3( -4.0f,  2.0f,  0.0f );
		Vector3 RIGHT = new Vector3( 4.0f,  2.0f,  0.0f );

		public CatSynchronizer( DecopartsManager decopartsManager, Vector3[] entryPoints, CatSyncParams[] catSyncParams )
		{
			this.decopartsManager = decopartsManager;
			// The ObjectManager on the same GameObject supplies TurnFlag for mirroring.
			this.objectManager = decopartsManager.gameObject.GetComponent<ObjectManager>();
			this.entryPoints = entryPoints;
			this.catSyncParams = catSyncParams;
			// 長さを計算する
			foreach( float time in catSyncParams[0].charaAnimeTimes )
			{
				this.endTime += time;
			}

			this.callbacks = new Dictionary<int, OnUpdate>();
		}

		public void StartSynchronize()
		{
			// A start request while the dance is running is ignored, so dancers who already joined
			// are not thrown back to time zero.
			if ( isTransacting == true ) return;
			isTransacting = true;

			nowTime = 0.0f;
			actionIndex = 0;
			ratio = 0.0f;

			// StopAllCoroutines stops every coroutine on the part, not only an earlier _Routine.
			decopartsManager.StopAllCoroutines();
			decopartsManager.StartCoroutine( _Routine() );
		}
		public void StopSynchronize()
		{
			isTransacting = false;
			nowTime = 0.0f;
			actionIndex = 0;
			ratio = 0.0f;

			// Stopping here does not send the final isPlaying false callbacks; only _Routine does
			// that when it finishes.
			decopartsManager.StopAllCoroutines();
		}

		public void RegistCallback( int characterIndex, OnUpdate callback )
		{
			// A second registration for the same index is ignored, and the first callback is kept.
			if( false == callbacks.ContainsKey( characterIndex ) )
			{
				callbacks.Add( characterIndex, callback );
			}
		}
		public void UnRegistCallback( int characterIndex )
		{
			if( callbacks.ContainsKey( characterIndex ) )
			{
				callbacks.Remove( characterIndex );
			}

			// When the last listener leaves, the dance stops.
			if( 0 == callbacks.Count )
			{
				this.StopSynchronize();
			}
		}

		/// <summary>
		/// 現在の座標から入場座標までのポイントを計算する.
		/// </summary>
		public Vector3[] GetRoute( int characterIndex )
		{
			// 入場地点を読み込む
			Vector3 entry = entryPoints[characterIndex];
			// The entry point is mirrored the same way as dance positions so both are in the same
			// frame.
			if( objectManager.TurnFlag )
			{
				entry = new Vector3( entry.x * -1, entry.y, entry.z );
			}

			// 近い左右座標を探す.
			Vector3 target = TOP;
			Vector3 current = GetPositionFromRatio( characterIndex );
			// Finds the nearest of the four waypoints. Because the comparisons are strict, ties
			// keep the earlier one in the order TOP, DOWN, LEFT, RIGHT.
			float score = Vector3.Distance( current, TOP );
			if( score > Vector3.Distance( current, DOWN ) )
			{
				target = DOWN;
				score = Vector3.Distance( current, DOWN );
			}
			if( score > Vector3.Distance( current, LEFT ) )
			{
				target = LEFT;
				score = Vector3.Distance( current, LEFT );
			}
			if( score > Vector3.Distance( current, RIGHT ) )
			{
				target = RIGHT;
				score = Vector3.Distance( current, RIGHT );
			}

			List<Vector3> routes = new List<Vector3>();
			// Shifting down by 2 in XY centres the waypoints: TOP (0,4) becomes (0,2) and then
			// (0,1), DOWN becomes (0,-1), and LEFT becomes (-1,0). The dot product is then -1 for
			// opposite, 0 for adjacent and 1 for the same direction. Any other value leaves the
			// route empty.
			float cross = Vector3.Dot( ( ( Vector2 )entry + ( new Vector2( 0.0f, -2.0f ) ) ).normalized, ( ( Vector2 )target + ( new Vector2( 0.0f, -2.0f ) ) ).normalized );
			// For opposite sides, a side waypoint is inserted so the path goes around the corner
			// instead of across the fire.
			if( -1.0f == cross )
			{
				// 真逆なら四隅の場合を考える
				if( target == TOP )
				{
					routes.Add( LEFT );
				}
				else if( target == DOWN )
				{
					routes.Add( RIGHT );
				}
				else if( target == LEFT )
				{
					routes.Add( DOWN );
				}
				else if( target == RIGHT )
				{
					routes.Add( TOP );
				}
			}
			else if( 0.0f == cross || 1.0f == cross )
			{
				// 同一、隣り合ってる場合は単純に求める
				routes.Add( target );
			}

			return routes.ToArray();
		}

		public Vector3 GetPositionFromRatio( int characterIndex )
		{
			Vector3 ret = Vector3.zero;

			// On the last action both ends of the Lerp are the same point, so the character holds
			// still there.
			if( actionIndex == catSyncParams[characterIndex].charaAnimeToPoints.Length - 1 )
			{
				ret = Vector3.Lerp( catSyncParams[characterIndex].charaAnimeToPoints[actionIndex], catSyncParams[characterIndex].charaAnimeToPoints[actionIndex], ratio );
			}
			else
			{
				ret = Vector3.Lerp( catSyncParams[characterIndex].charaAnimeToPoints[actionIndex], catSyncParams[characterIndex].charaAnimeToPoints[actionIndex + 1], ratio );
			}
			if( objectManager.TurnFlag )
			{
				ret =  new Vector3( ret.x * -1, ret.y, ret.z );
			}

			return ret;
		}

		IEnumerator _Routine()
		{
			while( nowTime < endTime )
			{
				// 現在のアニメデータを検索
				float first = 0.0f;
				// The step is recomputed from scratch each frame by walking cumulative durations.
				// With times 2 and 3 and nowTime 2.5, index becomes 1 and ratio is (2.5 - 2) / 3 ≈
				// 0.17.
				actionIndex = 0;
				foreach( float time in catSyncParams[0].charaAnimeTimes )
				{
					first += time;
					if( nowTime < first )
					{
						ratio = ( nowTime - ( first - time ) ) / catSyncParams[0].charaAnimeTimes[actionIndex];
						break;
					}

					actionIndex++;
				}

				// 更新処理呼び出し
				foreach( int characterIndex in callbacks.Keys )
				{
					CharaAnime anime = catSyncParams[ characterIndex ].charaAnimes[ actionIndex ];

					callbacks[ characterIndex ]( true, anime, GetPositionFromRatio( characterIndex ) );
				}

				// Time advances after the callbacks run, so the first frame reports time zero.
				nowTime += Time.deltaTime;
				yield return null;
			}

			// 終了処理呼び出し
			foreach( int characterIndex in callbacks.Keys )
			{
				// After the timeline ends, every listener gets isPlaying false, CharaAnime.None
				// and a zero position.
				callbacks[ characterIndex ]( false, CharaAnime.None, Vector3.zero );
			}

			// The state is reset so StartSynchronize can run the dance again.
			this.isTransacting = false;
			this.actionIndex = 0;
			this.ratio = 0;
			yield return null;
		}
	}
}
