/*
 * Drives one character on an ice rink in one of two ways chosen by the param. Either it skates,
 * easing from fromPoint to toPoint, or it slips forward in steps and tumbles. Both ways end by
 * walking to toPoint, and OnFinished frees the rink's use mask through IceRink.Finish.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// スケートリンク（入口からリンクの端まで滑る・歩いて踏み込んだら慌てて転ぶ）
/// </summary>
public class CharacterState_Decoparts_IceRink : CharacterState_DecopartsBase
{
	private IceRink.RoutineParam m_Param;

	public CharacterState_Decoparts_IceRink( Character chara, CharacterAnimeManager anime ):
		base( chara, anime, CharacterState.Decoparts_IceRink )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Skipped when the routine never started and m_Param was never set.
		if ( decoparts != null && m_Param != null )
		{
			((IceRink)decoparts).Finish( m_Param.useMask );
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Param = (IceRink.RoutineParam)param_;
		playing = true;

		if ( m_Param.action == IceRink.Action.SKATE )
		{
			//リンクのマス数に応じた時間で端まで滑る
			SetLookDirection( m_Param.toPoint );
			PlayLoop( CharaAnime.Wait );
			yield return null;

			Tween.EasingFunctionVector3 ease = Tween.GetEasingFunctionVector3( iTween.EaseType.easeOutCubic );
			// The duration scales with the rink length: a random factor between 0.5 and 1.0 with
			// toPointLength 4 gives 2 to 4 seconds.
			float limit = UnityEngine.Random.Range( m_Param.minActionTime, m_Param.maxActionTime ) * m_Param.toPointLength;
			for ( float now = 0.0f; now < limit; )
			{
				now += Time.deltaTime;
				SetPosition( ease( m_Param.fromPoint, m_Param.toPoint, now / limit ) );
				yield return null;
			}

			PlayAnimeAsync( CharaAnime.Glad, 3 );	yield return null;
		}
		else
		{
			//足を取られながら何度か滑って転ぶ
			PlayAnimeAsync( CharaAnime.Surprise );	yield return null;
			// Picks 1 to maxWalkIndex steps, and at least 1 even when maxWalkIndex is 0 or less.
			// With steps = 2 the character stops at the halfway point and then at toPoint.
			int steps = UnityEngine.Random.Range( 1, Mathf.Max( 1, m_Param.maxWalkIndex ) + 1 );
			for ( int i = 1; i <= steps; i++ )
			{
				Vector3 to = Vector3.Lerp( m_Param.fromPoint, m_Param.toPoint, (float)i / steps );
				SetLookDirection( to );
				GotoRunningLinerNoNormalize( to );		yield return null;
				PlayAnimeAsync( CharaAnime.Tumble1 );	yield return null;
			}
			PlayAnimeAsync( CharaAnime.Tumble2 );	yield return null;
			PlayAnimeAsync( CharaAnime.Angry );		yield return null;
		}

		playing = false;
		GotoWalkLiner( m_Param.toPoint );
		yield return null;
	}
}
