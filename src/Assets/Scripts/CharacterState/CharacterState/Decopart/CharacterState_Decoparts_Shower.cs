/*
 * Drives a character through one use of the SunFlowerShower decoration. It runs to the pour point
 * and starts the particles. It then reacts with either a surprise or a glad animation, waits a
 * random time, slows the particles and walks back to the entry point. DecopartsRoutine stores the
 * routine parameters in m_Param, which OnFinished and OnDecopartsMoving read later;
 * OnDecopartsMoving skips its repositioning while m_Param is still null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// おばけシャワー
/// </summary>
public class CharacterState_Decoparts_Shower : CharacterState_DecopartsBase
{
	private SunFlowerShower.RoutineParam m_Param;

	public CharacterState_Decoparts_Shower( Character chara, CharacterAnimeManager anime )
		: base( chara, anime, CharacterState.Decoparts_Shower )
	{}

	public override void OnFinished()
	{
		base.OnFinished();
		if( decoparts != null )
		{
			SunFlowerShower sunFlowerShower = (SunFlowerShower)decoparts;
			sunFlowerShower.Finish( m_Param.useMask );
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// When the decoration is moved, the character is placed at the entry point relative to the
		// part's current position, and the particles are stopped before the base move handling
		// runs.
		if ( m_Param != null )
		{
			Vector3 basePosition = decoparts.transform.localPosition;
			SetPosition( basePosition + m_Param.entryPoint );
		}

		if ( decoparts != null )
		{
			SunFlowerShower sunFlowerShower = (SunFlowerShower)decoparts;
			sunFlowerShower.StopParticle();
		}

		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object _param, bool resumed )
	{
		m_Param = (SunFlowerShower.RoutineParam)_param;
		Vector3 decopartsPos = decoparts.transform.localPosition;

		Vector3 entryPos = decopartsPos + m_Param.entryPoint;
		Vector3 pourPos = decopartsPos + m_Param.pourPoint;

		SunFlowerShower sunFlowerShower = (SunFlowerShower)decoparts;

		character.SetFront();
		SetLookDirectionLR( decopartsPos );
		GotoRunningLiner( pourPos );
		yield return null;
		character.SetBack();
		animeManager.PlayLoop( CharaAnime.Wait );
		yield return null;

		// *四角い枠の中に出現させる汚い演出用
		WaitForSecond( 0.5f );
		yield return null;

		sunFlowerShower.StartParticle();

		WaitForSecond( 0.5f );
		yield return null;

		// The int overload of Random.Range excludes its upper bound, so 0 to 99 are drawn; with
		// surprisePercent 30, values 0 to 29 take the surprise branch, a 30 in 100 chance.
		if (Random.Range( 0, 100 ) < m_Param.surprisePercent )
		{
			character.SetFront();
			PlayAnimeAsync( CharaAnime.Surprise, 1 );
			yield return null;
			animeManager.PlayLoop( CharaAnime.Wait );
			yield return null;
			character.SetFront();
			WaitForSecond( 1f );
			yield return null;
		}
		else
		{
			character.SetFront();
			WaitForSecond( 1f );
			yield return null;

			PlayAnimeAsync( CharaAnime.Glad, 2 );
			yield return null;
		}

		animeManager.PlayLoop( CharaAnime.Wait );
		// The float overload includes both ends, so the wait lies anywhere from minActionTime to
		// maxActionTime, and an abort request can cut it short.
		WaitForSecondWithRequestingAbort( Random.Range( m_Param.minActionTime, m_Param.maxActionTime ) );
		yield return null;

		PlayAnimeAsync( CharaAnime.FarmCare );
		yield return null;

		sunFlowerShower.SlowlyStopParticle();

		animeManager.PlayLoop( CharaAnime.Wait );
		WaitForSecond( 1f );
		yield return null;

		GotoWalkLiner( entryPos );
		yield return null;

		sunFlowerShower.StopParticle();
	}
}
