/*
 * Drives a character through a visit to an ice pond decoration, either a crouching visit or one of
 * four randomly chosen skating routines. DecopartsRoutine caches the pond, its local position and
 * the entry and exit points in fields that the routine coroutines read. The skating routines move
 * the character along the pond's skate line with eased interpolation over random durations from
 * the parameter's time range. OnFinished and OnDecopartsMoving both release the pond with the same
 * useFlag, and playing is true only while a routine runs.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_IcePond : CharacterState_DecopartsBase
{
	private IcePond m_IcePond;
	private IcePond.RoutineParam m_Param;

	/// <summary>
	/// The pond's local position; every point in the parameter is an offset from it.
	/// </summary>
	private Vector3 m_BasePosition;
	private Vector3 m_EntryPoint;
	private Vector3 m_ExitPoint;
	/// <summary>
	/// Kept in a field because the tumble movement asks for its target through a method delegate.
	/// </summary>
	private Vector3 m_TumbleToPoint;

	/// <summary>
	/// Fractions of the skate line used by _TripleAxelSkateMode: the first leg ends halfway along
	/// it and the second leg starts 70% of the way along.
	/// </summary>
	private float first  = 0.5f;
	private float second = 0.7f;

	public CharacterState_Decoparts_IcePond( Character chara, CharacterAnimeManager anime ):
		base( chara, anime, CharacterState.Decoparts_IcePond )
	{
	}

	public override void OnFinished()
	{
		// Sends the character back toward the entry point before the pond is released.
		GotoWalkLiner( m_EntryPoint );
		m_IcePond.Finish( m_Param.useFlag );
		base.OnFinished();
	}

	/// <summary>
	/// The base behaviour runs first, then the shadow is turned back on and the pond released.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		playing = false;

		if ( m_IcePond != null )
		{
			animeManager.SetActiveShadow( true );
			m_IcePond.Finish( m_Param.useFlag );
		}

		yield return null;
	}

	/// <summary>
	/// Decides which side the mirrored tumble and slip offsets point toward.
	/// </summary>
	private bool IsLeftPosition()
	{
		return GetPosition().x < m_BasePosition.x;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Param        = param_ as IcePond.RoutineParam;
		m_IcePond      = decoparts as IcePond;
		m_BasePosition = decoparts.transform.localPosition;
		m_EntryPoint   = m_BasePosition + m_Param.entryPoint;
		m_ExitPoint    = m_BasePosition + m_Param.exitPoint;

		playing        = true;

		if ( m_Param.isSkateMode )
		{
			// A random integer from 0 to 99 gives each of the four skating routines an equal 25%
			// chance.
			int index = UnityEngine.Random.Range( 0, 100 );

			if ( 0 <= index && index < 25 )
			{
				RunAsyncAndBlockedResume( _SkateMode() );
			}
			else if ( 25 <= index && index < 50 )
			{
				RunAsyncAndBlockedResume( _TurnSkateMode() );
			}
			else if ( 50 <= index && index < 75 )
			{
				RunAsyncAndBlockedResume( _TumbleSkateMode() );
			}
			else
			{
				RunAsyncAndBlockedResume( _SlipSkateMode() );
			}

			yield return null;
		}
		else
		{
			RunAsyncAndBlockedResume( _SitMode() );
			yield return null;
		}

		playing = false;

		yield return null;
	}

	/// <summary>
	/// Runs to the start of the skate line, then eases out along it to the end over a random time
	/// between minActionTime and maxActionTime before cheering and running to the exit.
	/// </summary>
	private IEnumerator _SkateMode()
	{
		Vector3 skateFromPoint = m_BasePosition + m_Param.skateFromPoint;
		Vector3 skateToPoint   = m_BasePosition + m_Param.skateToPoint;
		
		character.SetFront();
		GotoRunningLinerNoNormalize( skateFromPoint );	yield return null;

		PlayLoop( CharaAnime.Wait );
		yield return null;

		Tween.EasingFunctionVector3 lerpEaseOutCubic = Tween.GetEasingFunctionVector3( iTween.EaseType.easeOutCubic );
		float now = 0.0f;
		float limit = UnityEngine.Random.Range( m_Param.minActionTime, m_Param.maxActionTime );

		while ( now < limit )
		{
			now += Time.deltaTime;
			// now / limit goes from 0 toward 1, so the ease-out curve covers the whole line in the
			// chosen time.
			SetPosition( lerpEaseOutCubic( skateFromPoint, skateToPoint, now / limit ) );
			yield return null;
		}

		PlayAnimeAsync( CharaAnime.Glad, 3 );	yield return null;
		GotoRunningLinerNoNormalize( m_ExitPoint );		yield return null;
	}

	/// <summary>
	/// The same glide as _SkateMode, but it starts with the fast-turn loop.
	/// </summary>
	private IEnumerator _TurnSkateMode()
	{
		Vector3 skateFromPoint = m_BasePosition + m_Param.skateFromPoint;
		Vector3 skateToPoint   = m_BasePosition + m_Param.skateToPoint;
		
		character.SetFront();
		GotoRunningLinerNoNormalize( skateFromPoint );		yield return null;

		PlayLoop( CharaAnime.FastTurn );
		yield return null;

		Tween.EasingFunctionVector3 lerpEaseOutCubic = Tween.GetEasingFunctionVector3( iTween.EaseType.easeOutCubic );
		float now = 0.0f;
		float limit = UnityEngine.Random.Range( m_Param.minActionTime, m_Param.maxActionTime );
		bool isFastTurn = true;

		while ( now < limit )
		{
			now += Time.deltaTime;
			SetPosition( lerpEaseOutCubic( skateFromPoint, skateToPoint, now / limit ) );

			// Switches once to the slower turn past the halfway time, for example after 2 s when
			// limit is 4 s; isFastTurn keeps the switch from repeating.
			if ( isFastTurn && now / limit > 0.5f )
			{
				PlayLoop( CharaAnime.Turn );
				isFastTurn = false;
			}

			yield return null;
		}

		PlayAnimeAsync( CharaAnime.Wait );	yield return null;
		WaitForSecondWithRequestingAbort( 0.5f );		yield return null;
		PlayAnimeAsync( CharaAnime.Glad, 3 );	yield return null;
		GotoRunningLinerNoNormalize( m_ExitPoint );		yield return null;
	}

	private IEnumerator _TumbleSkateMode()
	{
		Vector3 skateFromPoint = m_BasePosition + m_Param.skateFromPoint;
		// The offset is mirrored: it is added as given when the character is left of the pond and
		// negated otherwise.
		Vector3 offset         = ( IsLeftPosition() ) ? m_Param.tumbleModeOffset : m_Param.tumbleModeOffset * -1.0f;
		m_TumbleToPoint        = m_BasePosition + m_Param.skateToPoint + offset;

		character.SetFront();
		GotoRunningLinerNoNormalize( skateFromPoint );		yield return null;

		float limit = UnityEngine.Random.Range( m_Param.minActionTime, m_Param.maxActionTime );

		// The tumble moves the character toward m_TumbleToPoint with an ease-out curve over the
		// random time limit.
		PlayAnimeAndMoveAsync( CharaAnime.Tumble1, _GetTumbleSkateToPosition, Vector3.zero, iTween.EaseType.easeOutCubic, limit );	yield return null;
		PlayAnimeAsync( CharaAnime.Tumble2 );	yield return null;
		PlayAnimeAsync( CharaAnime.Surprise );	yield return null;
		PlayAnimeAsync( CharaAnime.Wait );		yield return null;
		WaitForSecondWithRequestingAbort( 0.5f );		yield return null;
		GotoRunningLinerNoNormalize( m_ExitPoint );		yield return null;
	}

	private Vector3 _GetTumbleSkateToPosition()
	{
		return m_TumbleToPoint;
	}

	private IEnumerator _SlipSkateMode()
	{
		// Mirrored by side in the same way as the tumble offset; subtracting it below moves the
		// start point back.
		Vector3 offset          = ( IsLeftPosition() ) ? m_Param.slipModeOffset : m_Param.slipModeOffset * -1.0f;
		Vector3 skateFromPoint  = m_BasePosition + m_Param.skateFromPoint - offset;
		Vector3 skateToPoint    = m_BasePosition + m_Param.skateToPoint;
		// The slip is split at this halfway point into a fast run-in and a short glide.
		Vector3 skateMiddlePoint = Vector3.Lerp( skateFromPoint, skateToPoint, 0.5f );

		character.SetFront();
		GotoWalkLinerNoNormalize( skateFromPoint );		yield return null;

		PlayAnimeAsync( CharaAnime.Wait );
		yield return null;

		WaitForSecondWithRequestingAbort( 1.0f );
		yield return null;

		SetLookDirection( m_ExitPoint );
		character.SetFront();

		PlayLoop( CharaAnime.Run );
		yield return null;
		float moveLimit = UnityEngine.Random.Range( m_Param.minActionTime, m_Param.maxActionTime );

		// The first leg accelerates with ease-in-quart from the start to the middle over
		// moveLimit.
		var ease = Tween.GetEasingFunctionVector3( iTween.EaseType.easeInQuart );
		{
			float now   = 0.0f;

			while ( now < moveLimit )
			{
				now += Time.deltaTime;

				SetPosition( ease( skateFromPoint, skateMiddlePoint, now / moveLimit ) );
				yield return null;
			}
		}

		PlayLoop( CharaAnime.Wait );
		yield return null;

		{
			float now   = 0.0f;
			// The glide takes moveLimit / 2.5, for example 2 s when moveLimit is 5 s, moving
			// linearly from the middle to the end of the line.
			float halfLimit = moveLimit / 2.5f;

			while ( now < halfLimit )
			{
				now += Time.deltaTime;

				SetPosition( Vector3.Lerp( skateMiddlePoint, skateToPoint, now / halfLimit ) );
				yield return null;
			}
		}

		// The tumble movement lasts three times the length of the Tumble1 animation and ends at
		// the skate line's end.
		float tumbleLimit = animeManager.GetAnimeLength( CharaAnime.Tumble1 );

		PlayAnimeAndMoveAsync( CharaAnime.Tumble1, _GetSlipSkateTumbleToPosition, Vector3.zero, tumbleLimit * 3.0f );	yield return null;
		PlayAnimeAsync( CharaAnime.Tumble2 );	yield return null;
		PlayAnimeAsync( CharaAnime.Angry );		yield return null;

		SetLookDirection( m_ExitPoint );
		character.SetFront();

		WaitForSecondWithRequestingAbort( 0.7f );
		yield return null;
		GotoRunningLinerNoNormalize( m_ExitPoint );		yield return null;
	}

	private Vector3 _GetSlipSkateTumbleToPosition()
	{
		return m_BasePosition + m_Param.skateToPoint;
	}

	/// <summary>
	/// Skates the line in two legs with separate random durations: from the start to the 50% point
	/// over the drawn time times first, then from the 70% point to the end over a new drawn time
	/// times (1 − second). The character is set straight to the 70% point when the second leg
	/// begins, because that leg's first SetPosition call starts there. For example, a draw of 4 s
	/// gives a first leg of 2 s, and a draw of 3 s gives a second leg of 0.9 s.
	/// </summary>
	private IEnumerator _TripleAxelSkateMode()
	{
		Vector3 skateFromPoint       = m_BasePosition + m_Param.skateFromPoint;
		Vector3 skateToPoint         = m_BasePosition + m_Param.skateToPoint;
		Vector3 skateFromPointFirst  = m_BasePosition + m_Param.skateFromPoint;
		Vector3 skateToPointFirst    = Vector3.Lerp( skateFromPoint, skateToPoint, first );
		Vector3 skateFromPointSecond = Vector3.Lerp( skateFromPoint, skateToPoint, second );
		Vector3 skateToPointSecond   = m_BasePosition + m_Param.skateToPoint;

		GotoRunningLinerNoNormalize( skateFromPoint );		yield return null;
		
		PlayLoop( CharaAnime.Wait );
		yield return null;
		
		{ 
			Tween.EasingFunctionVector3 lerpEaseOutCubic = Tween.GetEasingFunctionVector3( iTween.EaseType.easeOutCubic );
			float now = 0.0f;
			float limit = UnityEngine.Random.Range( m_Param.minActionTime, m_Param.maxActionTime ) * first;

			while ( now < limit )
			{
				now += Time.deltaTime;
				Vector3 pos = lerpEaseOutCubic( skateFromPointFirst, skateToPointFirst, now / limit );
				SetPosition( pos );
				yield return null;
			}
		}

		{
			Tween.EasingFunctionVector3 lerpEaseOutCubic = Tween.GetEasingFunctionVector3( iTween.EaseType.easeOutCubic );
			float now = 0.0f;
			float limit = UnityEngine.Random.Range( m_Param.minActionTime, m_Param.maxActionTime ) * (1.0f - second);
			
			while ( now < limit )
			{
				now += Time.deltaTime;
				Vector3 pos = lerpEaseOutCubic( skateFromPointSecond, skateToPointSecond, now / limit );
				SetPosition( pos );
				yield return null;
			}
		}

		Vector3 lowPos = Vector3.zero;

		PlayAnimeAsync( CharaAnime.Glad, 3 );
		yield return null;
		GotoRunningLinerNoNormalize( m_ExitPoint );		yield return null;
	}

	/// <summary>
	/// Walks to sitFromPoint and then to sitToPoint, crouches for a random time in the action range
	/// and waits 1 s, with both waits ending early on an abort request. It then walks back through
	/// sitFromPoint to the exit.
	/// </summary>
	private IEnumerator _SitMode()
	{
		Vector3 sitFromPoint = m_BasePosition + m_Param.sitFromPoint;
		Vector3 sitToPoint   = m_BasePosition + m_Param.sitToPoint;

		GotoWalkLinerNoNormalize( sitFromPoint );		yield return null;
		GotoWalkLinerNoNormalize( sitToPoint );		yield return null;

		PlayLoop( CharaAnime.Crouch );		WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( m_Param.minActionTime, m_Param.maxActionTime ) );		yield return null;
		
		PlayLoop( CharaAnime.Wait );		WaitForSecondWithRequestingAbort( 1.0f );		yield return null;
		
		GotoWalkLinerNoNormalize( sitFromPoint );		yield return null;
		
		GotoWalkLinerNoNormalize( m_ExitPoint );		yield return null;
	}
}
