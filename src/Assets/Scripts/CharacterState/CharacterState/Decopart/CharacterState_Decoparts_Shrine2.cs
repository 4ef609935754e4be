/*
 * Moves a character through a shrine decoration visit. It runs along the sit-route points and
 * claims the Shrine2 decoration with Assign. It then waits until GetPartner reports a partner.
 * With a partner and no abort, it faces the decoration's turn side, requests BGM, crouches for
 * sitTimeSec, stops the BGM and nods. In every case it then releases the decoration, clears
 * playing and walks out along the exit points, while OnFinished repeats the release and calls
 * Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 狛犬
/// </summary>
public class CharacterState_Decoparts_Shrine2 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Cast from decoparts at the start of DecopartsRoutine and null until then, which OnFinished
	/// checks.
	/// </summary>
	private Shrine2 m_Decoparts;
	private Shrine2.RoutineParam m_Param;

	/// <summary>
	/// 目標地点
	/// </summary>
	private Vector3 m_EntryPos;

	public CharacterState_Decoparts_Shrine2( Character chara, CharacterAnimeManager anime )
		: base( chara, anime, CharacterState.Decoparts_Shrine2 )
	{}

	public override void OnFinished()
	{
		base.OnFinished();

		// 影を復帰
		RestoreShadow();

		// A decoration exists only once DecopartsRoutine has started, so release and Finish reuse
		// the parameters it received.
		if ( m_Decoparts != null )
		{
			m_Decoparts.Release( this, m_Param );

			m_Decoparts.Finish( m_Param.useMask, m_Param.characterIndex );
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// m_EntryPos is copied from the routine parameters and is the zero vector before
		// DecopartsRoutine runs.
		SetPosition( m_EntryPos );
		RestoreShadow();

		if ( decoparts != null )
		{
			// Scale and rotation are reset to identity before the base moving routine runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
		}


		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Decoparts = (Shrine2)decoparts;
		m_Param = (Shrine2.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;

		foreach ( Vector3 p in m_Param.toSitPoints )
		{
			GotoRunningLinerNoNormalize( p );
			yield return null;
		}

		GotoRunningLinerNoNormalize( m_Param.sitPoint );
		yield return null;

		// 狛犬取得
		m_Decoparts.Assign( this, m_Param );

		// ゲームオブジェクトを待っている所に行く
		RunAsyncAndBlockedResume( _Wait() );

		yield return null;

		CharacterState_Decoparts_Shrine2 partner = _GetPartner();

		// 正常に戻って来たりパートナーがいたら
		if ( !RequestingAbort() && partner != null )
		{
			// こっちの向きに合わせるようにする
			if ( m_Decoparts.IsTurned() )
			{
				// A turned decoration makes the character face left, otherwise right.
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}

			// 少し間をおいて座る
			WaitForSecondWithRequestingAbort( 1f );
			yield return null;

			// 音を鳴らす
			m_Decoparts.RequestPlayBGM();
			yield return null;

			// 座る
			animeManager.PlayLoop( CharaAnime.Crouch );

			WaitForSecondWithRequestingAbort( m_Param.sitTimeSec );	// 座る時間
			yield return null;

			// 音を止める
			m_Decoparts.RequestStopBGM();
			yield return null;

			// うなずく
			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
		}

		//  獲得解除
		m_Decoparts.Release( this, m_Param );

		// フラグを戻して出口へ歩いていく
		playing = false;

		// Exit points are walked in order, then the final exitPoint.
		foreach ( Vector3 p in m_Param.toExitPoints )
		{
			GotoWalkLinerNoNormalize( p );
			yield return null;
		}

		GotoWalkLinerNoNormalize( m_Param.exitPoint );
		yield return null;

		// 終了
	}

	/// <summary>
	/// 予約者を取得
	/// </summary>
	/// <returns></returns>
	private CharacterState_Decoparts_Shrine2 _GetPartner()
	{
		return m_Decoparts.GetPartner( m_Param );
	}

	/// <summary>
	/// 相手が見つかるまで待つ
	/// </summary>
	/// <returns></returns>
	private IEnumerator _Wait()
	{
		animeManager.PlayLoop( CharaAnime.Wait );

		// Starting at zero makes the first frame fire a wait action at once, because the timer
		// goes negative straight away.
		float actionTimer = 0;
		float limit = m_Param.maxWaitTimeSec;

		// Ends on a partner, an abort request, or when the budget from maxWaitTimeSec runs out.
		while ( _GetPartner() == null && !RequestingAbort() && limit > 0 )
		{
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			if ( actionTimer < 0 )
			{
				if ( decoparts.GetGotoDecopartsChara() == 0 )
				{
					// Runs when GetGotoDecopartsChara returns zero.
					CatController.GotoFreeCatToDecoparts( objManager, false, 1 );	// 犬7専用
				}
				else
				{
					// Here actionTimer holds the negative overshoot, so an overshoot of -0.02 s
					// takes a further 0.01 s off limit.
					limit += actionTimer * 0.5f; // 時間5割消費
				}


				// Each action picks a random left/right and front/back facing, then restarts the
				// timer at waitActionInterval.
				character.SetLeftOrRight( Random.Range( 0, 2 ) == 0 );
				character.SetFrontOrBack( Random.Range( 0, 2 ) == 0 );

				actionTimer = m_Param.waitActionInterval;
			}

			yield return null;
		}

		// マッチングしなかったら
		if ( _GetPartner() == null )
		{
			// Reached when the wait timed out or was aborted without a partner.
			PlayAnimeAsync( CharaAnime.Heartbroken, 3 );
			yield return null;
		}
	}
}
