/*
 * Seats a visitor on an EatOnBench. The visitor walks part way toward the seat, slides into it,
 * then either eats three rounds of dango or just sits. Afterwards it stands up and walks back to
 * the entry point. The shadow is hidden and playing is true only while seated. OnDecopartsMoving
 * and OnFinished both show the dango for m_Index again, and OnFinished also releases the param's
 * useMask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// ベンチ食事モードステートクラス
/// </summary>
public class CharacterState_Decoparts_EatOnBench : CharacterState_DecopartsBase
{
	//------------------------------------------------------------------------
	//	メンバ変数
	//------------------------------------------------------------------------
	/// <summary>
	/// 装飾物
	/// </summary>
	EatOnBench	m_Deco;
	EatOnBench.RoutineParam	m_Param;		// パラメータ

	Vector3		m_BasePos;			// 装飾物基準座標
	Vector3		m_EntryPos;			// 入場座標
	Vector3		m_ActionPos;
	Vector3		m_ActionStartPos;

	int				m_Index;


	//------------------------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------------------------
	public CharacterState_Decoparts_EatOnBench( Character chara, CharacterAnimeManager anime )
		:base( chara, anime, CharacterState.Decoparts_EatOnBench )
	{
	}

	//-------------------------------------------------------------------------
	//	移動開始前ルーチン
	//-------------------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		playing = false;
		animeManager.SetActiveShadow( true );

		if( m_Deco != null ) {
			// Shows this seat's dango again, since eating ends with VanishDangoAll.
			m_Deco.AppearDango( m_Index );
		}

		yield return null;
	}

	//------------------------------------------------------------------------
	//	終了時の後処理
	//------------------------------------------------------------------------
	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow( true );

		if( m_Deco != null ) {
			m_Deco.Finish( m_Param.useMask );
			m_Deco.AppearDango( m_Index );
		}
	}

	//-------------------------------------------------------------------------
	//	任意装飾物ステートルーチン
	//-------------------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// パラメータキャスト
		m_Deco			= (EatOnBench)decoparts;
		m_Param			= (EatOnBench.RoutineParam)param_;
		m_BasePos		= decoparts.transform.localPosition;
		m_EntryPos		= m_BasePos + m_Param.entryPoint;
		m_ActionPos		= m_BasePos + m_Param.sitPoint;
		// sitStartTiming is a Lerp fraction between entry and seat. For example, 0.8 stops the
		// walk 80% of the way and leaves the last 20% to the sit-down slide; values outside 0 to 1
		// are clamped by Lerp.
		m_ActionStartPos = Vector3.Lerp( m_EntryPos, m_ActionPos, m_Param.sitStartTiming );

		m_Index			= m_Param.index;

		//	--------もやもや終了待ちまで移動
		KeepGotoNoNormalize( m_ActionStartPos );
		yield return null;

		//	------腰掛け開始
		SetDirection( false );
		animeManager.SetActiveShadow( false );
		playing = true;
		// Shadow off and playing on before the slide, so both cover the whole seated phase up to
		// the stand-up.
		RunAsyncAndBlockedResume( _SitDownToPos() );
		yield return null;

		//	------待機処理
		RunAsyncAndBlockedResume( _MainAction() );
		yield return null;

		// 腰から立ち上がるモーション
		RunAsyncAndBlockedResume( _SitUpToPos() );
		yield return null;

		//	------腰掛け終了
		playing = false;
		animeManager.SetActiveShadow( true );
		GotoWalkLinerNoNormalize( m_EntryPos );
		yield return null;
	}

	private IEnumerator _SitDownToPos() {
		animeManager.Play( CharaAnime.Sitdown );

		float total = 0f;
		float limit = m_Param.sitTime;

		while( total < limit ) {
			total += Time.deltaTime;
			// Lerp clamps total/limit at 1, so the last frame already lands on m_ActionPos.
			SetPosition( Vector3.Lerp( m_ActionStartPos, m_ActionPos, total / limit ) );
			yield return null;
		}

		// When sitTime is 0 the loop is skipped, and this snap alone places the character on the
		// seat.
		SetPosition( m_ActionPos );
		yield return null;
	}

	private IEnumerator _MainAction() {
		// Both branches end in break, so the body runs at most once; the while only keeps it from
		// starting when an abort is already requested.
		while( !RequestingAbort() ) {
			if( m_Param.isEatMode ) {
				// 肉の出現開始
				WaitForSecond( 2f );
				yield return null;
				PlayAnimeAsync( CharaAnime.EatBegin );
				// The deco clip index follows the eating stage: 0 for begin and wait, 1 and 2 for
				// the two middle bites, and 0 again for the end.
				m_Deco.PlayAnime( m_Index, 0, CharaAnime.EatBegin );
				yield return null;
				// 肉を食べて待機
				PlayLoop( CharaAnime.EatWait );
				m_Deco.PlayAnime( m_Index, 0, CharaAnime.EatWait );
				yield return null;
				// 肉がなくなりそう
				WaitForSecond( Random.Range( 1f, 3f ) );
				yield return null;
				PlayAnimeAsync( CharaAnime.EatMiddle );
				m_Deco.PlayAnime( m_Index, 1, CharaAnime.EatMiddle );
				yield return null;
				// 肉を食べて待機
				PlayLoop( CharaAnime.EatWait );
				m_Deco.PlayAnime( m_Index, 0, CharaAnime.EatWait );
				yield return null;
				// 肉がなくなりそう
				WaitForSecond( Random.Range( 1f, 3f ) );
				yield return null;
				PlayAnimeAsync( CharaAnime.EatMiddle );
				m_Deco.PlayAnime( m_Index, 2, CharaAnime.EatMiddle );
				yield return null;
				// 肉を食べて待機
				PlayLoop( CharaAnime.EatWait );
				m_Deco.PlayAnime( m_Index, 0, CharaAnime.EatWait );
				yield return null;
				// 肉がなくなりそう
				WaitForSecond( Random.Range( 1f, 3f ) );
				yield return null;
				PlayAnimeAsync( CharaAnime.EatEnd );
				m_Deco.PlayAnime( m_Index, 0, CharaAnime.EatEnd );
				yield return null;
				// 退場前のお尻のシワ伸ばし(本体は立っているため、表示順で遊び表現)
				PlayLoop( CharaAnime.Sit );
				// All dango for this seat are hidden once eating ends.
				m_Deco.VanishDangoAll( m_Index );
				yield return null;
				WaitForSecond( 1f );
				yield return null;

				// 待機を抜けたらワールドを去る
				WaitForSecondWithRequestingAbort( m_Param.minSittingTime );
				yield return null;
				break;
			}
			else {
				// 待機モーション
				animeManager.PlayLoop( CharaAnime.Sit );

				// Visitors that are not eating just sit for a random time between minSittingTime
				// and maxSittingTime, which an abort can cut short.
				WaitForSecondWithRequestingAbort( Random.Range( m_Param.minSittingTime, m_Param.maxSittingTime ) );
				yield return null;
				break;
			}
		}
		yield return null;
	}

	private IEnumerator _SitUpToPos() {
		// 立ち上がり
		animeManager.Play( CharaAnime.Situp );
		float total = 0f;
		float limit = m_Param.sitTime;

		while( total < limit ) {
			total += Time.deltaTime;
			// Reverses the sit-down slide over the same sitTime, moving from the seat back to
			// m_ActionStartPos.
			SetPosition( Vector3.Lerp( m_ActionPos, m_ActionStartPos, total / limit ) );
			yield return null;
		}

		// Like the sit-down snap, this covers a sitTime of 0, when the loop does not run.
		SetPosition( m_ActionStartPos );
		yield return null;
	}
}
