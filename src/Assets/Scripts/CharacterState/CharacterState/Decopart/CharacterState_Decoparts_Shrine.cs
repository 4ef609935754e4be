/*
 * Plays a character's visit to the Shrine decoration in one of two modes, chosen by
 * isEnteringMode. In entering mode it walks a path into the room, opens and closes the door around
 * itself, sits while BGM plays and then leaves along the exit route. In sitting mode it walks
 * threshold points, sits in place for a random time and retraces them. DecopartsRoutine fills
 * m_Decoparts, m_Param and m_EntryPos, which OnFinished and OnDecopartsMoving use later.
 * RequestLockAnimation(true) and (false) bracket each door sequence, and playing is true only
 * while the character sits inside the room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 神社
/// </summary>
public class CharacterState_Decoparts_Shrine : CharacterState_DecopartsBase
{
	private Shrine m_Decoparts;
	private Shrine.RoutineParam m_Param;

	/// <summary>
	/// 目標地点
	/// </summary>
	private Vector3 m_EntryPos;

	public CharacterState_Decoparts_Shrine( Character chara, CharacterAnimeManager anime )
		: base( chara, anime, CharacterState.Decoparts_Shrine )
	{}

	public override void OnFinished()
	{
		base.OnFinished();

		// 影を復帰
		RestoreShadow();

		if ( m_Decoparts != null )
		{
			m_Decoparts.Finish( m_Param.useMask );
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// When the part is moved, the character returns to the stored entry point with its shadow
		// restored, and the part's scale, rotation and door are reset before the base move
		// handling.
		SetPosition( m_EntryPos );
		RestoreShadow();

		if ( decoparts != null )
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
		
			// 扉閉じる
			m_Decoparts.ResetDoor();
		}

		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Decoparts = (Shrine)decoparts;
		m_Param = (Shrine.RoutineParam)param_;
		// Kept in a field so OnDecopartsMoving can put the character back here if the part is
		// moved while the routine runs.
		m_EntryPos = decoparts.transform.localPosition + m_Param.entryPoint;
		
		// 入るか入らないか
		if ( m_Param.isEnteringMode )
		{
			RunAsyncAndBlockedResume( _EnteringMode() );
			yield return null;
		}
		else
		{
			RunAsyncAndBlockedResume( _SitMode() );
			yield return null;
		}
	}

	/// <summary>
	/// 部屋に入るルーチン
	/// </summary>
	private IEnumerator _EnteringMode()
	{
		Vector3 stayPos = decoparts.transform.localPosition + m_Param.stayPoint;
		Vector3 exitPos = decoparts.transform.localPosition + m_Param.exitPoint;

		// 部屋に入るパスポイント
		List<Vector3> toStayPosList = new List<Vector3>();
		// Path points are offsets from the decoration, so each one is turned into a local position
		// once, before any movement.
		foreach ( Vector3 p in m_Param.toStayPoints )
		{
			toStayPosList.Add( decoparts.transform.localPosition + p );
		}

		// 部屋から出るルート。ここを外れた指定はしない。
		List<Vector3> m_ToExitPosList = new List<Vector3>();
		foreach ( Vector3 p in m_Param.toExitPoints )
		{
			m_ToExitPosList.Add( decoparts.transform.localPosition + p );
		}


		// 部屋の中に入る。位置指定
		GotoRunningLinerNoNormalize( toStayPosList.ToArray() );
		yield return null;

		// 部屋の中に入る。キャラ前後表示設定。
		UpdateCharacterDivision( true );
		animeManager.Play( CharaAnime.Wait );

		yield return new WaitForSeconds( 0.5f );

		// 扉が開くまで待つ
		m_Decoparts.RequestLockAnimation( true );
		// The door is only opened after any animation already running on the decoration has
		// finished.
		while ( m_Decoparts.IsAnimating() ) { yield return null; }

		// 扉を開ける
		RunAsyncAndBlockedResume( m_Decoparts.OpenDoor() );
		yield return null;

		// 部屋の真ん中に行く。
		GotoRunningLinerNoNormalize( stayPos );
		yield return null;

		// 扉を閉める
		RunAsyncAndBlockedResume( m_Decoparts.CloseDoor() );
		yield return null;
		
		m_Decoparts.RequestLockAnimation( false );

		playing = true;

		// 座る
		animeManager.Play( CharaAnime.Sit );
		Vector3 sitDownPosition = this.character.transform.localPosition;
		// Shifts the seated character 0.1 forward; the matching 0.1 step back after the music ends
		// returns it to where it stood.
		sitDownPosition += Vector3.forward * 0.1f; // 前のめりにするための調整
		SetPosition( sitDownPosition );

		// 音を鳴らして少し待つ。
		UpdateCharacterDivision( false );
		m_Decoparts.ReqPlayBGM();


		WaitForSecondWithRequestingAbort( m_Param.soundLength );
		yield return null;

		// 音鳴り終わったので立つ
		m_Decoparts.ReqStopBGM();
		m_Decoparts.RequestLockAnimation( true );
		// The lock is taken again, and the character stays seated until the decoration stops
		// animating and CanExitRoom reports true.
		while ( m_Decoparts.IsAnimating() ||// アニメーション終わるまでまって
			   !m_Decoparts.CanExitRoom() )	// みんな部屋の外に出るのを待つ
		{
			yield return null;
		}

		Vector3 sitUpPosition = this.character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f; // 元に戻しておく
		SetPosition( sitUpPosition ); // 座っている位置から戻す

		// 座っているフラグ戻す
		playing = false;

		// 扉を開ける
		RunAsyncAndBlockedResume( m_Decoparts.OpenDoor() );
		yield return null;
		
		// 部屋から退出するまで歩く
		int index = 0;
		// Exit points are walked in order; after the first one is reached the door is closed and
		// the lock released, so with an empty toExitPoints list that step does not run.
		while ( index < m_ToExitPosList.Count )
		{
			GotoRunningLinerNoNormalize( m_ToExitPosList[index] );
			yield return null;

			// 一つ目に到達したら扉を閉じる
			if ( index == 0 )
			{
				PlayLoop( CharaAnime.Wait );
				yield return null;
				RunAsyncAndBlockedResume( m_Decoparts.CloseDoor() );
				yield return null;

				m_Decoparts.RequestLockAnimation( false );
			}

			index++;
		}

		// 退出時の目的地に移動
		GotoRunningLinerNoNormalize( exitPos );
		yield return null;

		// 最後にまだ見ぬアニメーション
		switch ( Random.Range( 0, 4 ) )
		{
		// Random.Range(0, 4) returns 0 to 3; cases 0 to 2 each play a closing animation and 3
		// plays none, each outcome having a 1 in 4 chance.
		case 0:
			PlayAnimeAsync( CharaAnime.Glad );
			yield return null;
			break;

		case 1:
			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
			break;
		
		case 2:
			PlayAnimeAsync( CharaAnime.Tumble );
			yield return null;
			PlayAnimeAsync( CharaAnime.Surprise );
			yield return null;
			break;
		}
	}

	/// <summary>
	/// 部屋に入らないでその場で座る
	/// </summary>
	private IEnumerator _SitMode()
	{
		Vector3 sitPosition = decoparts.transform.localPosition + m_Param.sitPoint;

		// ベンチに座るデコパーツだと
		// 指定された閾値のポイントまで移動
		List<Vector3> sitThreasholdPoint = new List<Vector3>();
		foreach ( Vector3 p in m_Param.sitThreasholdPoint )
		{
			sitThreasholdPoint.Add( decoparts.transform.localPosition + p );
		}

		foreach(Vector3 p in sitThreasholdPoint )
		{
			GotoWalkLinerNoNormalize( p );
			yield return null;
		}

		// 座る
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength( CharaAnime.Sitdown ) );
		yield return null;

		// 影は隠しておく
		HideShadow();

		// 座り
		animeManager.Play( CharaAnime.Sit );
		WaitForSecondWithRequestingAbort( Random.Range( m_Param.minSitTimeSec, m_Param.maxSitTimeSec ) );	// 座る時間
		yield return null;

		// 閾値ポイント反転して逆順に移動
		sitThreasholdPoint.Reverse();
		// After Reverse, the point reached last sits at index 0, so standing up moves there and
		// the loop below walks the points back in reverse order; this indexing needs at least one
		// threshold point.
		PlayAnimeAndMoveAsync( CharaAnime.Situp, sitThreasholdPoint[0], animeManager.GetAnimeLength( CharaAnime.Situp ) );
		yield return null;

		// 影復帰しておく
		RestoreShadow();

		foreach (Vector3 p in sitThreasholdPoint)
		{
			GotoWalkLinerNoNormalize( p );
			yield return null;
		}
		
		// 入口に戻って終了
		GotoRunningLinerNoNormalize( m_EntryPos );
		yield return null;
	}

	/// <summary>
	/// キャラ前後表示設定
	/// </summary>
	/// <param name="IsEnteringRoom"></param>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		// Entering shows the character's back and faces it right, or left when TurnFlag is set;
		// leaving shows its front with the opposite side, so the two cases mirror each other.
		if ( IsEnteringRoom )
		{
			character.SetBack();
			
			if ( objManager.TurnFlag )
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
		else
		{
			character.SetFront();

			if ( objManager.TurnFlag )
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
	}
}
