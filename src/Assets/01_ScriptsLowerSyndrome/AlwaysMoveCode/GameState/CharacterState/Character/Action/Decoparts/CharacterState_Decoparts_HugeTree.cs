/*
 * Drives a character through one of several visits to a large tree decoration, picked by the entry
 * slot it was given. DecopartsRoutine turns the routine parameter's offsets into positions in the
 * decoration's local space, maps entryIndex to an action type and repeatedly runs the matching
 * action coroutine. Each action coroutine sets actionType to END as its last step, and that ends
 * the routine loop. OnFinished and OnDecopartsMoving both release the entry slot on the tree and
 * stop the music if the action was singing, so the slot is freed however the visit ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_HugeTree : CharacterState_DecopartsBase
{
	/// <summary>
	/// Kept in a field so OnFinished and OnDecopartsMoving can release the same entryIndex the
	/// routine started with.
	/// </summary>
	private HugeTree.RoutineParam routineParam;
	/// <summary>
	/// Shared between the routine loop and the action coroutines, which set END to stop the loop.
	/// </summary>
	private HugeTree.ActionType   actionType;
	private Vector3               defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_HugeTree( Character chara, CharacterAnimeManager anime ):
		base( chara, anime, CharacterState.Decoparts_HugeTree )
	{
	}

	#region Override Methods
	public override void OnFinished()
	{
		base.OnFinished();

		if ( decoparts != null )
		{
			( decoparts as HugeTree ).Finish( routineParam.entryIndex );
			
			if ( actionType == HugeTree.ActionType.SING )
			{
				( decoparts as HugeTree ).ReqStopBGM();
			}
		}
		
		RestoreShadow();
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		// Snaps the character to the entry point so it leaves the tree from where it came in.
		SetPosition( decoparts.transform.localPosition + routineParam.entryPoint );

		if ( decoparts != null )
		{
			decoparts.transform.localScale    = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
            
			( decoparts as HugeTree ).Finish( routineParam.entryIndex );
			
			if ( actionType == HugeTree.ActionType.SING )
			{
				( decoparts as HugeTree ).ReqStopBGM();
			}
		}
		
		RestoreShadow();

		// Cleanup is done before handing over to the base moving behaviour.
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// entryPoint, actionPoint and exitPoint are offsets from the decoration's local position.
		routineParam = param_ as HugeTree.RoutineParam;

		HugeTree sakuraPond = decoparts as HugeTree;
		defaultPosition = GetPosition();

		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;

		// This is the parameter's own list, so the loop below writes the shifted positions back
		// into it rather than into a copy.
		List<Vector3> actionPosition = routineParam.actionPoint;
		int		actionNum = actionPosition.Count;
		for ( int i = 0; i < actionNum; i++ )
		{
			actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
		}

		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

		// Indices 0–1 sit under the tree, 2–3 and 9–11 sit on top, 4 jumps on top, 5–7 run around
		// and 8 sings; any other index leaves actionType as it was.
		switch ( routineParam.entryIndex )
		{
		case 0:
		case 1:
			actionType = HugeTree.ActionType.SIT_UNDER_TREE;
			break;
		case 2:
		case 3:
			actionType = HugeTree.ActionType.SIT_TOP_TREE;
			break;
		case 4:
			actionType = HugeTree.ActionType.JUMP_TOP_TREE;
			break;
		case 5:
		case 6:
		case 7:
			actionType = HugeTree.ActionType.RUNNING;
			break;
		case 8:
			actionType = HugeTree.ActionType.SING;
			break;
		case 9:
		case 10:
		case 11:
			actionType = HugeTree.ActionType.SIT_TOP_TREE;
			break;
		}

		// Each pass starts the current action; once an action sets END, the next pass breaks out.
		while( true )
		{
			if ( actionType == HugeTree.ActionType.SIT_UNDER_TREE )
			{
				RunAsyncAndBlockedResume( _ActionSitUnderTree( entryPosition, actionPosition, exitPosition ) );
			}
			else if ( actionType == HugeTree.ActionType.SIT_TOP_TREE )
			{
				RunAsyncAndBlockedResume( _ActionSitTopTree( entryPosition, actionPosition, exitPosition ) );
			}
			else if ( actionType == HugeTree.ActionType.JUMP_TOP_TREE )
			{
				RunAsyncAndBlockedResume( _ActionJumpTopTree( entryPosition, actionPosition, exitPosition ) );
			}
			else if ( actionType == HugeTree.ActionType.SING )
			{
				RunAsyncAndBlockedResume( _ActionSingUnderTree( entryPosition, actionPosition, exitPosition ) );
			}
			else if ( actionType == HugeTree.ActionType.RUNNING )
			{
				RunAsyncAndBlockedResume( _ActionRunning( entryPosition, actionPosition, exitPosition ) );
			}
			else if ( actionType == HugeTree.ActionType.END )
			{
				break;
			}

			yield return null;
		}
	}
	#endregion	// Override Methdos


	#region Local Methods
	/// <summary>
	/// Needs actionPosition[0] as the approach point and [1] as the seat. The character sits there
	/// for a random 20–60 seconds, for example 35 s counted up frame by frame from deltaTime, then
	/// returns to [0] and walks to the exit.
	/// </summary>
	protected IEnumerator _ActionSitUnderTree( Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition )
	{
		SetLookDirection( actionPosition[0] );
		GotoRunningLinerNoNormalize( actionPosition[0] );		yield return null;

		animeManager.PlayLoop( CharaAnime.Sit );
		SetLookDirection( exitPosition );

		// Placed directly on the seat point instead of moving there.
		SetPosition( actionPosition[1] );
		
		float time_sit = UnityEngine.Random.Range( 20.0f, 60.0f );

		float t_sit = 0.0f;
		while ( time_sit > t_sit )
		{
			t_sit += Time.deltaTime;
			yield return null;
		}

		SetPosition( actionPosition[0] );
		GotoWalkLinerNoNormalize( exitPosition );		yield return null;

		actionType = HugeTree.ActionType.END;
	}

	/// <summary>
	/// Needs at least three action points: runs to [0], jumps up to [1], is placed at [2] to sit
	/// for 20–60 seconds, then is placed back at [1] and jumps down to the exit.
	/// </summary>
	protected IEnumerator _ActionSitTopTree( Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition )
	{
		SetLookDirection( actionPosition[0] );
		GotoRunningLinerNoNormalize( actionPosition[0] );		yield return null;
		
		SetLookDirection( actionPosition[1] );
		PlayJumpMotionAsync( actionPosition[1], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );

		yield return null;
		
		animeManager.PlayLoop( CharaAnime.Sit );
		SetLookDirection( exitPosition );

		SetPosition( actionPosition[2] );
		
		float time_sit = UnityEngine.Random.Range( 20.0f, 60.0f );
		
		float t_sit = 0.0f;
		while ( time_sit > t_sit )
		{
			t_sit += Time.deltaTime;
			yield return null;
		}

		SetPosition( actionPosition[1] );

		PlayJumpMotionAsync( exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );

		yield return null;

		actionType = HugeTree.ActionType.END;
	}

	/// <summary>
	/// Jumps along every consecutive pair of action points, for example 0→1, 1→2, 2→3 with four
	/// points, then hops in place at [2], jumps back to [0] and walks to the exit; it needs at
	/// least three points.
	/// </summary>
	protected IEnumerator _ActionJumpTopTree( Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition )
	{
		SetLookDirection( actionPosition[0] );
		GotoRunningLinerNoNormalize( actionPosition[0] );		yield return null;
		
		for ( int i = 0; i < actionPosition.Count - 1; ++i )
		{
			Vector3 jumpStartPosition = actionPosition[i];
			Vector3 jumpEndPosition   = actionPosition[i+1];

			SetLookDirection( jumpEndPosition );
			PlayJumpMotionAsync( jumpEndPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
			yield return null;
		}
		
		SetDirection( true );
		character.SetFront();
		
		// The integer overload excludes the upper bound, so this gives 5 to 9 hops.
		int jumpCount = UnityEngine.Random.Range(5, 10);
		
		SetDirection( true );
		character.SetFront();
		for ( int i = 0; i < jumpCount; ++i )
		{
			PlayJumpMotionAsync( actionPosition[2], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
			yield return null;
		}
		
		SetLookDirection( actionPosition[0] );
		
		PlayJumpMotionAsync( actionPosition[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		
		yield return null;

		SetLookDirection( exitPosition );
		GotoWalkLinerNoNormalize( exitPosition );		yield return null;
		
		actionType = HugeTree.ActionType.END;
	}

	/// <summary>
	/// Sings until the tree's BGM length has passed or an abort is requested, then stops the music
	/// and walks to the exit.
	/// </summary>
	protected IEnumerator _ActionSingUnderTree( Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition )
	{
		SetLookDirection( actionPosition[0] );
		GotoRunningLinerNoNormalize( actionPosition[0] );		yield return null;

		SetDirection( true );
		character.SetFront();
		
		animeManager.PlayLoop( CharaAnime.Wait );
		WaitForSecond( 1.0f );
		
		yield return null;

		float nowTime   = 0.0f;

		(decoparts as HugeTree).ReqPlayBGM();

		while( nowTime < ( decoparts as HugeTree ).m_BGMTimeLength && !RequestingAbort() )
		{
			nowTime += Time.deltaTime;
			
			// The Sing animation is restarted whenever it stops playing, so it keeps looping for
			// as long as the music plays.
			if( animeManager.IsPlaying() == false )
			{
				animeManager.Play( CharaAnime.Sing );
			}
			
			yield return null;
		}
		
		(decoparts as HugeTree).ReqStopBGM();

		SetLookDirection( exitPosition );
		GotoWalkLinerNoNormalize( exitPosition );		yield return null;

		actionType = HugeTree.ActionType.END;
	}

	/// <summary>
	/// Runs through every action point in order 5 to 9 times, then runs to the exit.
	/// </summary>
	protected IEnumerator _ActionRunning( Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition )
	{
		int runCount = UnityEngine.Random.Range( 5, 10 );

		for( int i = 0; i < runCount; i++ )
		{
			foreach( Vector3 position in actionPosition )
			{
				SetLookDirection( position );
				GotoRunningLinerNoNormalize( position );
				
				yield return null;
			}
		}

		SetLookDirection( exitPosition );
		GotoRunningLinerNoNormalize( exitPosition );		yield return null;
	
		actionType = HugeTree.ActionType.END;
	}
	#endregion	// Local Methods
}
