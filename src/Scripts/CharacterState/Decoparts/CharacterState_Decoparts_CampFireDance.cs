/*
 * Makes a character join a campfire dance run by the decoration. It runs onto its route slot and
 * chases its moving position until close. It then registers a callback, so the decoration drives
 * its animation and position each frame until the dance ends. Finally it strikes a pose and walks
 * back to the entry point. characterIndex names the character's slot in every call to the
 * decoration.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CampFireDance : CharacterState_DecopartsBase
{
	/// <summary>
	/// 　パラメーター
	/// </summary>
	private CampFireDance.RoutineParam m_Param;



	public CharacterState_Decoparts_CampFireDance( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_CampFireDance )
	{
	}



	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null ) (( CampFireDance )( object )decoparts).Finish( m_Param.useMask );
	}



	protected override IEnumerator OnDecopartsMoving()
	{
		if( m_Param != null )
		{
			Vector3 basePosition = decoparts.transform.localPosition;
			SetPosition( basePosition + m_Param.entryPoint );
		}
		if( decoparts != null )
		{
			(( CampFireDance )( object )decoparts).UnregistSynchronize( m_Param.characterIndex );
			(( CampFireDance )( object )decoparts).StopSynchronize();
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
    }



	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{		
		m_Param = ( CampFireDance.RoutineParam )_param;

		playing = true;

		RunAsyncAndBlockedResume( MainRoutine() );
		yield return null;

		playing = false;
    }



	private IEnumerator MainRoutine()
	{
		var campFireDance = ( CampFireDance )( object )decoparts;
		Vector3 decopartsPos = decoparts.transform.localPosition;
		Vector3 entryPos = decopartsPos + m_Param.entryPoint;
		bool aborted = false;


		// ルートに踏み込む
		GotoRunningLiner( campFireDance.GetRoute( m_Param.characterIndex ), false, true );
		yield return null;

		// ポイントに到着するまで待つ
		Vector2 gap;
		do{

			// An abort during the approach skips the dance and the pose but still reaches the
			// unregister and walk home at the end.
			if( RequestingAbort() ) { aborted = true; break; }

			GotoRunningLiner( campFireDance.GetPositionFromRatio( m_Param.characterIndex ), false, true );
			yield return null;

			gap = ( Vector2 )character.transform.localPosition - ( Vector2 )campFireDance.GetPositionFromRatio( m_Param.characterIndex );

		} while( gap.sqrMagnitude > 0.1f );


		if( !aborted )
		{
			// 踊り手の演出を待つ。[ 踊り手が演出を終了しても終了は見送る？要望しだい ]
			bool isDancing = true;
			Vector3 reqPosition = Vector3.zero;
			CharaAnime reqAnime = CharaAnime.None;

			campFireDance.RegistSynchronize( m_Param.characterIndex,
					( bool isPlaying, CharaAnime anime, Vector3 position ) =>
					{
						// The callback only stores values; the loop below applies the latest ones
						// on its next frame.
						reqAnime = anime;
						reqPosition = position + decopartsPos;
						isDancing = isPlaying;
					} );

			campFireDance.StartSynchronize();

			while( isDancing )
			{
				// None means the decoration has not reported yet, so the loop just waits and does
				// not check for an abort.
				if( reqAnime == CharaAnime.None )
				{
					yield return null;
					continue;
				}

				// 行動中断リクエストを掴む
				if( RequestingAbort() ) { aborted = true; break; }


				// 再生
				animeManager.Play( reqAnime );
				SetLookDirection( reqPosition );
				SetPosition( reqPosition );
				yield return null;
			}

			if( !aborted )
			{
				// 確率で、決めポーズ。ここまで来たなら、終了を見送るか否か、おさだまりやでー！ 
				if( UnityEngine.Random.Range( 0, 100 ) < 50 )
				{
					PlayAnimeAsync( CharaAnime.FarmCare, 1, false );
					yield return null;
				} else {
					PlayAnimeAsync( CharaAnime.Glad, 3, false );
					yield return null;
				}
			}
		}

		// Runs on both the normal and the aborted path, so the decoration never keeps calling a
		// callback for a character that has left.
		campFireDance.UnregistSynchronize( m_Param.characterIndex );	// 同期を外しておく
		GotoWalkLiner( entryPos );
		yield return null;
	}
}
