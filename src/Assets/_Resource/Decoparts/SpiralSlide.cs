/*
 * Runs a spiral slide shared by up to `MAX_USE_COUNT` characters through a single entry point.
 * `IsUsable` checks the use count and the character's distance to the entry. It then deep-copies
 * the serialized `RoutineParam` template, converts the copy's landing, top and sliding points with
 * `TransformPoint`, raises the count and hands the copy to the character state. `Finish` lowers
 * the count again. `MoveState` names stages from heading to the landing point through the three
 * top points to sliding, finishing or aborting, and `Route` holds per-point sliding settings.
 */
using UnityEngine;

// らせん滑り台
public class SpiralSlide : DecopartsManager
{
	//-----------------------------------------------
	// 定数+列挙型
    //-----------------------------------------------

	private const int MAX_USE_COUNT = 5;

	/// <summary>
	/// Each GO_ stage is followed by its WAIT_ stage, and the top points count down from 3 to 1
	/// before SLIDING.
	/// </summary>
	public enum	MoveState
	{
		GO_LANDING_POINT = 0,
		WAIT_LANDING_POINT,

		GO_TOP_POINT_3,
		WAIT_TOP_POINT_3,

		GO_TOP_POINT_2,
		WAIT_TOP_POINT_2,

		GO_TOP_POINT_1,
		WAIT_TOP_POINT_1,

		SLIDING,

		FINISH,
		ABORT,
	};


	//-----------------------------------------------
	// SerializeField
    //-----------------------------------------------

	[SerializeField]						public	RoutineParam	param = null;			// 各ポイント等
											public	float 			jumpSpeed 		= 7.2f;	// 登りジャンプスピード
											public	float			slideSpeed		= 4.2f;	// 滑りジャンプスピード
											public	float			endParsent		= 30f;	// 終了滑り出現確立
											public	float			waitTimeOnTop	= 0.5f;	// 待機
											public	float			m_Speed			= 0.12f;// 速度
											public 	float			reverseParsent		= 100f;  // リバース確率
											public	float			slideParsent		= 85f; // リバース滑り出現確率
											public	float			jumpPath1Parsent		= 2.5f;
											public	float			jumpPath2Parsent		= 2.5f;

	//-----------------------------------------------
	// パブリック変数
    //-----------------------------------------------

	public							Vector3	m_EntryPoint;							// 入口
	public							Vector3 m_ExitPoint;							// 出口
	public							Vector3 sitdownOffset;
	public							float	sitdownTime;
	public							Vector3 tumbleOffset;
	public							float	tumbleTime;


	//-----------------------------------------------
	// プライベート変数
    //-----------------------------------------------

	private bool							m_IsBusy;
	/// <summary>
	/// Characters currently on the slide: `IsUsable` raises it, `Finish` lowers it.
	/// </summary>
	private int								m_UseCount;


	// entryPointをワールドへ変換
	public override Vector3[] GetEntryPoints()
	{
		return new Vector3[] { RevisionTurn( m_EntryPoint ) };
	}

	// どれか一つが使用中である
	public override bool IsBusy()
	{
		// Busy only once `MAX_USE_COUNT` users are on, e.g. with 4 users a fifth can still enter;
		// every busy query below returns this same value.
		return (MAX_USE_COUNT <= m_UseCount);
	}
	
	// すべて使用中である
	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	// アニメーション中
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return IsBusy();
	}


	// 終了通知(チャラが使用)
	public void Finish()
	{
		// Decremented on every call, so each accepted `IsUsable` must be matched by exactly one
		// `Finish`.
		m_UseCount--;
		m_IsBusy = false;
	}


	// チャラが使用するかどうかのチェック
	protected override Param IsUsable(Character chara)
	{
		if( IsBusy() )
			return null;
		// エントリーポイント
		Vector3 basePos = chara.transform.localPosition - transform.localPosition;
		// The slide has a single entry point, so there is no loop over entries.
		Vector3 entryPoint = RevisionTurn( m_EntryPoint );

		// 距離
		if ((entryPoint - basePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			return null;

		// Working on a clone leaves the Inspector template with its local points for the next
		// character.
		RoutineParam newParam = (RoutineParam)param.Clone();

		// The list overload rewrites each element in place inside the cloned list.
		_NormalizePositions( newParam.goLandingPoints );
		// `Vector3` is a value type, so converted single points are assigned back to the fields.
		newParam.landingPoint = TransformPoint( newParam.landingPoint );
		_NormalizePositions( newParam.goTop3Points );
		newParam.top3Point = TransformPoint( newParam.top3Point );
		_NormalizePositions( newParam.goTop2Points );
		newParam.top2Point = TransformPoint( newParam.top2Point );
		_NormalizePositions( newParam.goTop1Points );
		newParam.top1Point = TransformPoint( newParam.top1Point );

		// `ToArray` copies references to the cloned `Route` objects, so setting p through the
		// array changes the routes held in `newParam.slidingPoints`.
		_NormalizeRoutes( newParam.slidingPoints.ToArray() );
		// The exit comes from this part's `m_ExitPoint`, not from the template.
		newParam.exitPoint	= TransformPoint( m_ExitPoint );

		// Counted only after the busy and distance checks pass.
		m_UseCount++;

		return CreateParam(CharacterState.Decoparts_SpiralSlide, newParam);
	}

	private void _NormalizeRoutes( Route[] routes )
	{
		for( int i = 0; i < routes.Length; i++ )
			routes[i].p = TransformPoint( routes[i].p );
	}

	private void _NormalizePositions( Vector3 pos)
	{
		pos =  TransformPoint( pos );
	}

	private void _NormalizePositions( System.Collections.Generic.List<Vector3> poses)
	{
		for( int i = 0; i < poses.Count; i++ )
			poses[i] = TransformPoint( poses[i] );
	}

	// 滑りポイント
	[System.Serializable]
	public class Route : System.ICloneable
	{
		public	Vector3			p;									// 位置
		public	bool			isFront;							// カメラ
		public	bool			isRight;							// 右
		public	float			slideSpeed;							// 速度
		public	float			runningSpeed 	= 1f;				// モーション速度
		public	bool			end;								// 終了安否フラグ
		public	bool			reversePoint;						// リバースポイント判定
		public	bool			reverseSuccess;						// リバース成功判定
		public	bool			reverseLR;							// 左右
		public	float			charaRotate;						// キャラ回転 中止！

		/// <summary>
		/// `Route` holds only value-type fields, so this shallow copy is fully independent of the
		/// source.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}


	// 物理パラメータ
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public	System.Collections.Generic.List<Vector3>	goLandingPoints;					// 落下チェックポイント
		public	Vector3	landingPoint;								// 飛び降りポイント
		public	System.Collections.Generic.List<Vector3>	goTop3Points;						// 3段目チェック
		public	Vector3	top3Point;									// 3段目
		public	System.Collections.Generic.List<Vector3>	goTop2Points;						// 2段目チェック
		public	Vector3	top2Point;									// 2段目
		public	System.Collections.Generic.List<Vector3>	goTop1Points;						// 1段目チェック
		public	Vector3	top1Point;									// 1段目
		public	System.Collections.Generic.List<Route>	slidingPoints;						// 滑りポイント
		public	Vector3	exitPoint;									// 出口(終了後の場所)

		/// <summary>
		/// Each route is cloned separately so changes to a character's routes never reach the
		/// template.
		/// </summary>
		private static Route[] RoutesClone( Route[] routes )
		{
			Route[] newRoutes = new Route[routes.Length];

			for( int i = 0; i < newRoutes.Length; i++ )
				newRoutes[i] = (Route)routes[i].Clone();

			return newRoutes;
		}

		private static Vector3 PosClone( Vector3 pos )
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		public object Clone() { 
			// Shallow copy first, then every list is rebuilt so the copy's lists can be edited
			// without touching the template's.
			RoutineParam o = (RoutineParam)this.MemberwiseClone();
			
			o.goLandingPoints	= new System.Collections.Generic.List<Vector3>( goLandingPoints );
			o.landingPoint		= PosClone( landingPoint );
			o.goTop3Points		= new System.Collections.Generic.List<Vector3>( goTop3Points );
			o.top3Point			= PosClone( top3Point );
			o.goTop2Points		= new System.Collections.Generic.List<Vector3>( goTop2Points );
			o.top2Point			= PosClone( top2Point );
			o.goTop1Points		= new System.Collections.Generic.List<Vector3>( goTop1Points );
			o.top1Point			= PosClone( top1Point );
			// Routes are cloned one by one and wrapped in a fresh list.
			o.slidingPoints		= new System.Collections.Generic.List<Route>( RoutesClone(slidingPoints.ToArray()) );

			return o;
		}
	}

}
