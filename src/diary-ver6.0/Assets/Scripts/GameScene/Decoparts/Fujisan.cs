/*
 * Manages a mountain decoration that characters use through numbered entry points, and drives its
 * sun animation. IsUsable claims the first free entry point near a character by setting its bit in
 * m_UseMask, then returns a RoutineParam carrying that bit. Finish clears the bit again, so each
 * successful IsUsable must be matched by a Finish call with the returned useFlag. The busy queries
 * all read the same mask. The Request methods start the sun clips, but m_HasSunAppeared changes
 * only through OnAppearSun and OnHidSun.
 */
using UnityEngine;

/// <summary>
/// フジサンマネージャ.
/// </summary>
public class Fujisan : DecopartsManager {


	/// <summary> 同時に複数の人が滑れるかどうか </summary>
	[SerializeField]
	bool	simultaneousUse;

	[SerializeField]
	public	Vector3[]	entryPoints;
	[SerializeField]
	public	Vector3[]	actionPoints;
	[SerializeField]
	public	float		waitAppearTime;
	[SerializeField]
	public	float		waitHideTime;

	bool	m_HasSunAppeared;

	/// <summary>
	/// Bit i set means entry point i is taken. For example, with three entry points and entry 1 in
	/// use the mask is 2, and 7 means all three are taken.
	/// </summary>
	int		m_UseMask;

	/// <summary>
	/// Per-use data handed to the character state; useFlag is the single bit to pass back to
	/// Finish.
	/// </summary>
	public class RoutineParam
	{
		public	int			useFlag;
		public	Vector3		entryPoint;
		public	Vector3		actionPoint;
		public	float		waitAppearTime;
		public	float		waitHideTime;
	};

	readonly string ANIME_NAME_SUNLIZE_START		= "SunlizeStart";
	readonly string ANIME_NAME_SUNLIZE_TODEFAULT	= "SunlizeToDefault";
	readonly string ANIME_NAME_SUNLIZE_END			= "SunlizeEnd";

	/// <summary>
	/// エントリーポイントを取得する.
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	/// <summary>
	/// 使用中かどうか取得する.
	/// </summary>
	public override bool IsBusy()
	{
		return !( m_UseMask == 0 );
	}

	/// <summary>
	/// 全部使用中かどうか取得する.
	/// </summary>
	public override bool IsAllBusy()
	{
		// Without simultaneous use, one occupant makes the whole part busy. With it, every bit
		// below entryPoints.Length must be set, e.g. 3 entries need a mask of 7.
		return ( !simultaneousUse && m_UseMask != 0 ) || ( simultaneousUse && m_UseMask == ((1 << entryPoints.Length) - 1) );
	}

	public override bool	IsPlayingAnimation()
	{
		return (simultaneousUse) ? IsAllBusy() : IsBusy();
	}

	public override bool	IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse) {
			// Only the asked entry's bit counts here; without simultaneous use, any occupant makes
			// every entry busy.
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
		animation.Stop();
		animation.Play( ANIME_NAME_SUNLIZE_TODEFAULT );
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

		// The character's offset from this part, compared below with each turn-adjusted entry
		// point.
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;

		for( int i=0 ; i<entryPoints.Length ; i++) {
			Vector3 entryPointBase = RevisionTurn( entryPoints[ i ] );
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
			var param = new Fujisan.RoutineParam();
			param.useFlag			= newUseFlag;
			param.entryPoint		= TransformPoint( entryPoints[ i ] );
			param.actionPoint		= TransformPoint( actionPoints[ i ] );
			param.waitAppearTime	= waitAppearTime;
			param.waitHideTime		= waitHideTime;

			return CreateParam( CharacterState.Decoparts_Fujisan, param );
		}

		return null;
	}

	public bool HasSunAppeared()
	{
		return m_HasSunAppeared;
	}
	public void RequestAppearSunlize()
	{
		// Skips when the sun is already up or the start clip is still playing, so repeated
		// requests do not restart it.
		if( !m_HasSunAppeared && !animation.IsPlaying( ANIME_NAME_SUNLIZE_START ) ) {
			animation.Play( ANIME_NAME_SUNLIZE_START );
		}
	}
	public void RequestHideSunlize()
	{
		if( m_HasSunAppeared && !animation.IsPlaying( ANIME_NAME_SUNLIZE_END ) ) {
			animation.Play( ANIME_NAME_SUNLIZE_END );
		}
	}

	public void OnAppearSun()
	{
		m_HasSunAppeared = true;
	}
	public void OnHidSun()
	{
		m_HasSunAppeared = false;
	}
}
