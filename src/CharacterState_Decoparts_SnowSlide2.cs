/*
 * Walks a character onto a snow slide, then repeatedly rides it down and back up until an end
 * point, a failed reverse or an abort stops the loop. DecopartsRoutine plays the entry route with
 * _GoRoutes, waits in a loop until TrySetSemaphore(true) succeeds, and then picks one of three
 * route arrays with a weighted lottery. _GoRoutes plays a route point by point. It reports back
 * through the public flags exit, goReversePath and reverseSuccess, which the routine reads after
 * each pass. beforeMoveType carries the previous segment's move type across segments and across
 * calls, so sit-down, tumble and stand-up animations play only when the move type changes. The
 * semaphore is released after a successful reverse, at the end of the routine and in
 * OnDecopartsMoving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SnowSlide2 : CharacterState_DecopartsBase
{
	SnowSlide2.RoutineParam	routineParam;
	SnowSlide2				slide;
	/// <summary>
	/// Move type of the last completed segment. It is a field that is never reset here, so a pass
	/// that begins right after a sliding segment skips the sit-down intro.
	/// </summary>
	SnowSlide2.MoveType		beforeMoveType;
	
	/// <summary>
	/// Set by _GoRoutes when an end point's random roll passes. It makes DecopartsRoutine skip the
	/// GotoDecoparts hand-off.
	/// </summary>
	public bool				exit;
	/// <summary>
	/// Set by _GoRoutes at a reverse point; DecopartsRoutine clears it before running a reverse
	/// route.
	/// </summary>
	public bool				goReversePath;
	public bool				reverseSuccess;
	
	public CharacterState_Decoparts_SnowSlide2( Character chara, CharacterAnimeManager anime )
	: base( chara, anime, CharacterState.Decoparts_SnowSlide2 )
	{
		
	}
    
	/// <summary>
	/// Clears the character's rotation and tells the slide the ride is over.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		SetRotate( 0 );
		if( decoparts != null ) {
			((SnowSlide2)decoparts).Finish();
		}
	}
	
	/// <summary>
	/// Called when the decoration moves while in use: it releases the slide's semaphore and puts
	/// shadow and rotation back before the base handling runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		if( decoparts != null ) {
			((SnowSlide2)decoparts).TrySetSemaphore( false );
		}
		RestoreShadow();
		SetRotate( 0 );
		animeManager.SetActiveShadow( true );
		return base.OnDecopartsMoving();
	}
	
	
	IEnumerator _GoRoutes( SnowSlide2.Route[] routes, bool reverse = false )
	{
		SnowSlide2.MoveType	slideConvertTo = SnowSlide2.MoveType.Slide;
		
		// The int overload excludes its upper bound, giving 0..5. That is a 3/6 chance of Slide,
		// 2/6 of Tumble and 1/6 of Running, chosen once per call, so every Slide segment in one
		// pass turns into the same move.
		switch( Random.Range( 0, 6 ) ) {
		case 0:
		case 1:
		case 2:
			slideConvertTo = SnowSlide2.MoveType.Slide;
			break;
		case 3:
		case 4:
			slideConvertTo = SnowSlide2.MoveType.Tumble;
			break;
		case 5:
			slideConvertTo = SnowSlide2.MoveType.Running;
			break;
		}

		int	routeIndex = 0;
		while( routeIndex < routes.Length ) {
			SnowSlide2.Route	route = routes[routeIndex];
			
			Vector3	fromPosition = GetPosition();
			Vector3	toPosition = route.p;
			// The route's body rotation is mirrored when the decoration is turned.
			float	charaRotate = ( decoparts.IsTurned() ) ? -route.charaRotate : route.charaRotate;

			
			float	moveSpeed = character.WalkSpeed;
			CharaAnime		animeType = CharaAnime.Walk;
			Character.DIRECTION	beforeDirection = character.Direction;
			// Faces left when the target lies left of the character, and reverseLR inverts that.
			// For example, going from x=2 to x=1 gives true, and with reverseLR set it gives
			// false.
			character.SetLeftOrRight( (( fromPosition.x > toPosition.x ) ^ route.reverseLR ) );
			character.SetFrontOrBack( route.front );
			Character.DIRECTION	currentDirection = character.Direction;

			SnowSlide2.MoveType	moveType = route.moveType;
			if( moveType == SnowSlide2.MoveType.Slide ) {
				moveType = slideConvertTo;
			}
			bool	moved = false;
			// Running only changes speed and animation and then moves through the walking step
			// below. Move types with no case here keep Walk at WalkSpeed.
			switch( moveType ) {
			case SnowSlide2.MoveType.Running:
				moveSpeed = character.RunningSpeed * route.runningSpeed;
				animeType = CharaAnime.Run;
				break;
			case SnowSlide2.MoveType.Jump: {
					PlayJumpMotionAsync( toPosition, slide.jumpSpeed, DEFAULT_JUMP_HEIGHT );
					yield return null;
				}
				moved = true;
				break;
			case SnowSlide2.MoveType.Tumble: {
					// The Tumble1 intro plays only on entering a tumble. Reverse passes use no
					// offset, and the animation is then set to frame index 2 before the linear
					// move.
					if( beforeMoveType != SnowSlide2.MoveType.Tumble ) {
						Vector3	offset = ( reverse ) ? Vector3.zero : slide.RevisionTurn( slide.tumbleOffset );
						PlayAnimeAndTransformAsync( CharaAnime.Tumble1, fromPosition + offset, charaRotate, slide.tumbleTime);
						yield return null;
						animeManager.SetFrame( CharaAnime.Tumble1, 2 );
					}
					MoveRotateLinearAsync( toPosition, charaRotate, route.slideSpeed );
					yield return null;
				}
				moved = true;
				break;
			case SnowSlide2.MoveType.Slide: {
					if( beforeMoveType != SnowSlide2.MoveType.Slide ) {
						// The sit-down plays in the previous facing, with the shadow hidden, and
						// the new facing is applied afterwards.
						character.Direction = beforeDirection;
						animeManager.SetActiveShadow( false );
						PlayAnimeAndTransformAsync( CharaAnime.Sitdown, fromPosition + slide.RevisionTurn( slide.sitdownOffset ), charaRotate, slide.sitdownTime );
						yield return null;
						character.Direction = currentDirection;
					}
					// The duration is the 2D distance (z ignored) divided by slideSpeed. For
					// example, a 3-unit drop at slideSpeed 1.5 slides for 2 s.
					PlayAnimeAndTransformAsync( CharaAnime.Sit, toPosition + slide.RevisionTurn( slide.sitdownOffset ), charaRotate, ((Vector2)( toPosition - fromPosition )).magnitude / route.slideSpeed );
					yield return null;
				}
				moved = true;
				break;
			}
			// Only Walk and Running segments get here, because Jump, Tumble and Slide set moved.
			// Leaving a sit shows Situp at frame 1, and leaving a tumble plays Tumble2, both in
			// the old facing, before the shadow returns.
			if( !moved && ( beforeMoveType == SnowSlide2.MoveType.Slide || beforeMoveType == SnowSlide2.MoveType.Tumble ) ) {
				character.Direction = beforeDirection;
				switch( beforeMoveType ) {
				case SnowSlide2.MoveType.Slide:
					animeManager.SetFrame( CharaAnime.Situp, 1 );
					yield return null;
					break;
				case SnowSlide2.MoveType.Tumble:
					PlayAnimeAndTransformAsync( CharaAnime.Tumble2, GetPosition(), charaRotate, -1 );
					yield return null;
					break;
				}
				character.Direction = currentDirection;
				animeManager.SetActiveShadow( true );
			}
			if( !moved ) {
				// Walk or run duration is distance over speed. For example, 4 units at
				// RunningSpeed 2 and runningSpeed 1 takes 2 s.
				PlayAnimeAndTransformAsync( animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
				yield return null;
			}

		
			// An int roll of 0..99 under reverseParsent. For example, 30 gives a 30% chance. yield
			// break skips the updates of beforeMoveType and reverseSuccess and also the shadow
			// restore below.
			if( route.reversePoint && Random.Range( 0, 100) < slide.reverseParsent ) {
				goReversePath = true;
				yield break;
			}
			// break, unlike the reverse exit, still reaches the shadow restore after the loop.
			if( route.end && Random.Range( 0, 100) < slide.endParsent ) {
				exit = true;
				break;
			}
			beforeMoveType = moveType;
			// After a reverse pass, this holds the flag of the last segment completed, which
			// DecopartsRoutine then tests.
			reverseSuccess = route.reverseSuccess;
			routeIndex++;
		}
		animeManager.SetActiveShadow( true );
	}
	
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
	{
		slide = (SnowSlide2)decoparts;
		routineParam = (SnowSlide2.RoutineParam)param_;
		// The entry route runs once before the riding loop starts.
		RunAsyncAndBlockedResume( _GoRoutes( routineParam.routes ) );
		yield return null;

		bool	aborted = false;
		for(;;) {
			animeManager.PlayLoop( CharaAnime.Wait );
			while( !slide.TrySetSemaphore( true ) ) {
				yield return null;
			}

						// Route arrays are the keys and weights are the values. Duplicate arrays
						// make Add throw. The values are unboxed with (float), so they must be
						// stored as float. Hashtable order is unspecified, but each key still gets
						// a bucket as wide as its weight. For example, with 20, 30 and 50 a roll
						// of 45 falls in the 30-wide bucket whichever position it takes.
						Hashtable	param = new Hashtable();
						param.Add( routineParam.jumpPath1, slide.jumpPath1Parsent );
						param.Add( routineParam.jumpPath2, slide.jumpPath2Parsent );
						param.Add( routineParam.slide, slide.slideParsent );

						float	allPercentage = 0f;
						foreach( var value in param.Values ) {
							allPercentage += (float)value;
						}
						float	lotValue = Random.Range( 0f, allPercentage );
						
						float	baseValue = 0f;
						// Fallback when the roll lands past every bucket, for example when all
						// weights are 0 and Random.Range returns 0.
						SnowSlide2.Route[]	route = routineParam.slide;
						foreach( var key in param.Keys ) {
							if( lotValue < baseValue + (float)param[key] ) {
								route = (SnowSlide2.Route[])key;
								break;
							}
							baseValue += (float)param[key];
						}
			RunAsyncAndBlockedResume( _GoRoutes( route ) );
			Character.DIRECTION	directionOnTop = character.Direction;
			yield return null;
			if( RequestingAbort() ) {
				aborted = true;
				break;
			}
			if( goReversePath ) {
				goReversePath = false;
				// Reverse and reverse2 are equally likely. The reverse flag drops the tumble
				// offset.
				SnowSlide2.Route[][]	reverseRoutes = new SnowSlide2.Route[][] {
											routineParam.reverse,
											routineParam.reverse2,
										};
				RunAsyncAndBlockedResume( _GoRoutes( reverseRoutes[Random.Range(0,reverseRoutes.Length)], true ) );
				yield return null;
				// A reverse that ended on a reverseSuccess segment restores the facing captured
				// when the route started, celebrates, releases the semaphore and queues again. Any
				// other outcome falls to the break.
				if( reverseSuccess ) {
					reverseSuccess = false;
					character.Direction = directionOnTop;
					PlayAnimeAsync( CharaAnime.FarmCare );
					yield return null;
					slide.TrySetSemaphore( false );
					continue;
				}
			}
			break;
		}
		if( !aborted ) {
			// Without an end-point exit, the character is switched to GotoDecoparts and Exit is
			// called.
			if( exit == false ) {
				character.ChangeState( CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa( objManager ) );
				yield return null;
				Exit();
				yield return null;
			}
			// Picks 0 or 1 with equal chance.
			switch( Random.Range( 0, 2 ) ) {
			case 0:
				PlayAnimeAsync( CharaAnime.Glad, 3 );
				yield return null;
				break;
			case 1:
				PlayAnimeAsync( CharaAnime.FarmCare );
				yield return null;
				break;
			}
		}
		// Release on every path, aborts included. The returned value is not used.
		bool	dmy = slide.TrySetSemaphore( false );
		yield return null;
	}
}
