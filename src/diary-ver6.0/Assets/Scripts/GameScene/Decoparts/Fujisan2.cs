/*
 * Manages a climb-and-slide mountain decoration with the same bitmask claim scheme as the sibling
 * parts. IsUsable takes the first free entry point within reach, marks its bit in m_UseMask and
 * returns a param for the Decoparts_ClimbMt state; Finish clears the bit. Each param is a deep
 * copy of the serialized template param. The copy gets transformed points, and its slide route
 * points are transformed in place, so the template itself is not changed. Callers must hand the
 * returned useFlag back to Finish.
 */
using UnityEngine;


/// <summary>
/// フジサンマネージャ.
/// </summary>
public class Fujisan2 : DecopartsManager {
	public enum MoveType{
		Slide,
		DefaultOrPrevMoveType,
	}
	[System.Serializable]
	public class Route : System.ICloneable{
		public bool	front;
		public Vector3	p;
		public MoveType	moveType;
		public float	slideSpeed;
		public bool	end;
		public bool	reversePoint;
		public bool	reverseSuccess;
		public bool	reverseLR;
		public float	charaRotate;
		public object Clone(){ return MemberwiseClone();}
		public float runningSpeed = 1.0f;
	};

	public float reverseParsent = 100;
	public float endParsent = 30;

	/// <summary> 同時に複数の人が滑れるかどうか </summary>
	[SerializeField]
	bool	simultaneousUse;

	[SerializeField]
	public	Vector3[]	m_EntryPoints;

	[SerializeField]
	public	Vector3[]	m_ToActionPoints;
	[SerializeField]
	public	Vector3		m_ActionPoint;

	[SerializeField]
	public	Vector3		m_StartSlidePoint;
	[SerializeField]
	public	Vector3		m_ExitPoint;

	[SerializeField]
	public	int			m_ClimbTiredCount;

	/// <summary>
	/// Template for every use. Its slide array must be non-null, because RoutineParam.Clone reads
	/// its length.
	/// </summary>
	[SerializeField]
	public	RoutineParam	param;
	
	public Vector3	sitdownOffset;
	public float			sitdownTime;
	
	int		m_UseMask;

	[System.Serializable]
	public class RoutineParam
	{
		public	int			useFlag;
		public	Vector3		entryPoint;
		public	Vector3[]	toActionPoints;
		public	Vector3		actionPoint;
		public Vector3 startSlidePoint;
		public Vector3 exitPoint;
		public Fujisan2.Route[] slide;
		public MoveType moveType;
		public int climbTiredCount;

		/// <summary>
		/// Clones each Route one by one. MemberwiseClone on RoutineParam alone would leave the copy
		/// sharing the template's Route objects.
		/// </summary>
		static Route[] RoutesClone( Route[] routes )
		{
			var clone = new Route[routes.Length];
			for( var i=0; i<routes.Length; i++ ){
				clone[i] = (Route)routes[i].Clone();
			}
			return clone;
		}

		public object Clone(){
			RoutineParam clone = (RoutineParam)MemberwiseClone();
			clone.slide = RoutesClone( slide );
			return clone;
		}
	};

	/// <summary>
	/// エントリーポイントを取得する.
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints );
	}

	/// <summary>
	/// 使用中かどうか取得する.
	/// </summary>
	public override bool	IsBusy()
	{
		return !( m_UseMask == 0 );
	}

	/// <summary>
	/// 全部使用中かどうか取得する.
	/// </summary>
	public override bool IsAllBusy()
	{
		// Without simultaneous use, a single occupant makes the part fully busy; with it, every
		// entry bit must be set.
		return ( !simultaneousUse && m_UseMask != 0 ) || ( simultaneousUse && m_UseMask == ((1 << m_EntryPoints.Length) - 1) );
	}

	public override bool	IsPlayingAnimation()
	{
		return (simultaneousUse) ? IsAllBusy() : IsBusy();
	}

	public override bool	IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse) {
			return !((1 << entryPointIndex & m_UseMask) == 0);
		}
		return !(m_UseMask == 0);
	}

	protected override void Awake()
	{
		base.Awake();

		m_UseMask = 0;
	}

	public void	OnDecopartsMoving()
	{
	}

	/// <summary>
	/// 使用終了通知.
	/// </summary>
	public void Finish( int useFlag )
	{
		m_UseMask &= ~useFlag;
	}

	/// <summary>
	/// 使用可能かどうか.
	/// </summary>
	protected override Param		IsUsable( Character chara )
	{
		// 同時に滑る事を許さない施設は、もう使ってたら駄目
		if (!simultaneousUse && m_UseMask != 0) {
			return null;
		}

		// The character's offset from this part, compared with each turn-adjusted entry point.
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		for( int i=0 ; i<m_EntryPoints.Length ; i++) {
			Vector3 entryPointBase = RevisionTurn( m_EntryPoints[ i ] );
			int	newUseFlag = (1 << i);

			// 使用中
			if( (newUseFlag & m_UseMask) != 0 ) {
				continue;
			}
			// 入口から
			if( (entryPointBase - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}

			// 使用中に
			m_UseMask |= newUseFlag;

			// Param生成.
			var newParam = (Fujisan2.RoutineParam)param.Clone();
			newParam.useFlag				= newUseFlag;
			newParam.entryPoint				= TransformPoint( m_EntryPoints[ i ] );
			newParam.toActionPoints			= TransformPoint( m_ToActionPoints );
			newParam.actionPoint			= TransformPoint( m_ActionPoint );
			newParam.startSlidePoint		= TransformPoint( m_StartSlidePoint );
			newParam.exitPoint				= TransformPoint( m_ExitPoint );
			newParam.climbTiredCount		= m_ClimbTiredCount;
			// Always Slide for a new use, whatever the template holds.
			newParam.moveType				= MoveType.Slide;

			_NormalizeRoutes( newParam.slide );

			return CreateParam( CharacterState.Decoparts_ClimbMt, newParam );
		}

		return null;
	}

	/// <summary>
	/// Rewrites each route point in place through TransformPoint. It must only be applied to cloned
	/// routes; applied to the template, each use would transform the same points again.
	/// </summary>
	void	_NormalizeRoutes( Route[] routes )
	{
		for( var i=0; i<routes.Length; i++ ){
			routes[i].p = TransformPoint( routes[i].p );
		}
	}
}
