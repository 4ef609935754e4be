/*
 * Runs a character through a castle decoration as a coroutine. After walking to the relay point,
 * it plays one route's actions in turn, then picks the next route from a bit mask, and repeats
 * until it leaves. A route's bit is 1 << its index in castle.routes, so relayRouteMask, nextRoutes
 * and relationalRoute all select routes by index. _GetRandomRoute draws from a mask while skipping
 * single-use routes in use and recently played ones kept in routeHistory, and SetUsingRouteFlag
 * frees the old route and claims the new one. The castle is assigned at routine start and released
 * in OnFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Castle : CharacterState_DecopartsBase
{
	/// <summary>
	/// Action bits that play as one randomly chosen idle behaviour; when an action's type has
	/// several of them set, one is picked each time the action runs.
	/// </summary>
	private static readonly Castle.ActionType[] RandomActionTargets;
	/// <summary>
	/// OR of all RandomActionTargets, built once in the static constructor so that a single AND
	/// tells whether an action has any random behaviour.
	/// </summary>
	private static readonly Castle.ActionType randomActionTargetMask;

	Castle castle = null;
	Castle.RoutineParam routineParam;
	/// <summary>
	/// Indices of the last routes picked, oldest first and at most four after each pick; they are
	/// masked out when choosing so recent routes are not repeated.
	/// </summary>
	List<int> routeHistory = new List<int>();

	public CharacterState_Decoparts_Castle( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_Castle ) { }

	static CharacterState_Decoparts_Castle()
	{
		RandomActionTargets = new[]
		{
			Castle.ActionType.LookAround,
			Castle.ActionType.LookAt,
			Castle.ActionType.Wait,
			Castle.ActionType.Sleep,
			Castle.ActionType.Sit,
			Castle.ActionType.Pose,
			Castle.ActionType.Slide,
		};

		Castle.ActionType musk = 0;
		foreach( Castle.ActionType type in RandomActionTargets ) {
			musk |= type;
		}
		randomActionTargetMask = musk;
	}

	/// <summary>
	/// Clears the castle's usage flags and releases it, pairing with Assign in DecopartsRoutine;
	/// this is skipped when no castle was assigned.
	/// </summary>
	public override void OnFinished()
	{
		if( castle != null ) {
			castle.ResetUsingFlag();
			castle.Release();
		}
		base.OnFinished();
	}

	Vector3 _TransformPoint( Vector3 p )
	{
		return castle.TransformPoint( p );
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (Castle.RoutineParam)param_;
		castle = (Castle)decoparts;
		castle.Assign();

		GotoWalkLiner( castle.TransformPoint( castle.relayPoint ) );
		yield return null;

		// The first route is drawn from the relay mask; the loop below then chains routes through
		// each route's nextRoutes mask.
		Castle.Route route = _GetRandomRoute( castle.relayRouteMask );
		while( true ) {
			foreach( Castle.Action action in route.actions ) {
				// Stamped on every action so that _GetRandomRoute can redraw a route used less
				// than 1 unit of GetDiffTime ago.
				route.lastUseTime = GameController.GetNowTime();
				Castle.ActionType type = action.type;
				Vector3 p = _TransformPoint( action.point );
				// Scatters the target inside a circle of radius randomPosition, with z set to a
				// tenth of the y offset, e.g. an offset of (0.3, 0.5) becomes (0.3, 0.5, 0.05).
				if( action.randomPosition > 0 ) {
					Vector3 v = Random.insideUnitCircle * action.randomPosition;
					v.z = v.y * 0.1f;
					p += v;
				}
				// The door bits bracket the move: OpenDoor runs before the walk, run or jump, and
				// CloseDoor runs after it.
				if( (type & Castle.ActionType.OpenDoor) != 0 ) {
					castle.OpenDoor();
				}
				// Walk, Run and Jump are tested in that order, so only the first of the three that
				// is set moves the character.
				if( (type & Castle.ActionType.Walk) != 0 ) {
					GotoWalkLinerNoNormalize( p );
					yield return null;
				} else if( (type & Castle.ActionType.Run) != 0 ) {
					GotoRunningLinerNoNormalize( p );
					yield return null;
				} else if( (type & Castle.ActionType.Jump) != 0 ) {
					SetLookDirection( p );
					PlayJumpMotionAsync( p );
					yield return null;
				}
				if( (type & Castle.ActionType.CloseDoor) != 0 ) {
					castle.CloseDoor();
				}
				// Escape returns the character to the entry point and ends the routine, skipping
				// the remaining actions and any route selection.
				if( (type & Castle.ActionType.Escape) != 0 ) {
					GotoRunningOrWalkNoNormalizeIfAbort( routineParam.entryPoint );
					yield return null;
					yield break;
				}
				if( (type & randomActionTargetMask) != 0 ) {
					// On an abort request the idle behaviour and the gimmick are both skipped, so
					// the route finishes with its movements only.
					if( !RequestingAbort() ) {
						var randomActionList = new List<Castle.ActionType>();
						foreach( Castle.ActionType target in RandomActionTargets ) {
							if( (type & target) != 0 ) {
								randomActionList.Add( target );
							}
						}
						// One duration is drawn per action and shared by whichever behaviour is
						// chosen: Wait uses half of it, Sleep twice it, and the others use it as
						// is.
						float randomParam = Random.Range( action.paramFloat1, action.paramFloat2 );
						// Uniform pick among the set bits, e.g. a type with LookAround and Wait
						// set gives each a one-in-two chance.
						switch( randomActionList[Random.Range( 0, randomActionList.Count )] ) {
						case Castle.ActionType.LookAround:
							LookAround( randomParam );
							yield return null;
							break;
						case Castle.ActionType.LookAt:
							animeManager.PlayLoop( CharaAnime.Wait );
							SetLookDirection( _TransformPoint( action.paramPoint ) );
							WaitForSecondWithRequestingAbort( randomParam );
							yield return null;
							break;
						case Castle.ActionType.Wait:
							animeManager.PlayLoop( CharaAnime.Wait );
							WaitForSecondWithRequestingAbort( randomParam * 0.5f );
							yield return null;
							break;
						case Castle.ActionType.Sleep:
							PlayAnimeAsync( CharaAnime.SleepBegin );
							yield return null;
							PlaySleepingAnimeWithRequestingAbort( randomParam * 2 );
							yield return null;
							PlayAnimeAsync( CharaAnime.SleepEnd );
							yield return null;
							break;
						case Castle.ActionType.Sit:
							PlayAnimeAndWaitTime( CharaAnime.Sitdown2, false );
							yield return null;
							animeManager.PlayLoop( CharaAnime.Sit2 );
							WaitForSecondWithRequestingAbort( randomParam );
							yield return null;
							PlayAnimeAndWaitTime( CharaAnime.Situp2, false );
							yield return null;
							break;
						case Castle.ActionType.Pose: {
							// Pose offsets the character by paramPoint from where it currently
							// stands, instead of transforming that point through the castle.
							Vector3 basePosition = character.transform.localPosition;
							SetPosition( action.paramPoint + basePosition );
							PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve, false );
							yield return null;
							animeManager.PlayLoop( CharaAnime.SigPose );
							WaitForSecondWithRequestingAbort( randomParam );
							yield return null;
							PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve, false );
							yield return null;
							break;
						}
						case Castle.ActionType.Slide: {
							Vector3 basePosition = character.transform.localPosition;
							Vector3 pos = _TransformPoint( action.point );
							// A turned decoration mirrors the slide, so the sign of
							// route.charaRotate is flipped.
							float charaRotate = decoparts.IsTurned() ? -route.charaRotate : route.charaRotate;
							SetLookDirection( _TransformPoint( action.paramPoint ) );
							animeManager.SetActiveShadow( false );
							PlayAnimeAndTransformAsync( CharaAnime.Sit, pos, charaRotate, 0.6f );
							yield return null;
							break;
						}
						}

						// The gimmick plays only after a random behaviour has run, followed by a
						// 0.3 wait.
						if( action.gimik != Castle.GimikType.None ) {
							castle.PlayGimik( action.gimik );
							WaitAsync( 0.3f, true );
							yield return null;
						}
					}
				}
			}

			int nextRoutes = route.nextRoutes;

			// The character leaves only from a route with no next routes, and only on an abort
			// request or an exitParsent-percent roll, e.g. with 30 the values 0 to 29 of 0..99
			// exit. Otherwise a dead-end route falls back to the relay routes.
			if( RequestingAbort() || Random.Range( 0, 100 ) < castle.exitParsent ) {
				if( nextRoutes == 0 ) {
					GotoRunningOrWalkNoNormalizeIfAbort( routineParam.entryPoint );
					yield return null;
					QuitCurrentState();
					yield return null;
					yield break;
				}
			}

			if( nextRoutes == 0 ) {
				nextRoutes = castle.relayRouteMask;
			}
			// The current route is freed before the draw, so it can be chosen again if the history
			// allows; the new route is then claimed.
			SetUsingRouteFlag( route, false );
			route = _GetRandomRoute( nextRoutes );
			SetUsingRouteFlag( route, true );
		}
	}

	Castle.Route _GetRandomRoute( int mask )
	{
		int index = 0;
		var routes = castle.routes;
		// On an abort request, only routes in the mask that are flagged returnRoute are
		// candidates, e.g. mask 0b110 where only route 2 is a return route gives 0b100.
		if( RequestingAbort() ) {
			int returnRouteMask = 0;
			for( int i = 0, j = 1; i < routes.Length; i++, j += j ) {
				if( (j & mask) == 0 ) {
					continue;
				}
				if( routes[i].returnRoute ) {
					returnRouteMask |= j;
				}
			}
			index = _GetRandomRouteIndex( returnRouteMask );
		} else {
			// Up to three draws from the mask minus the history. A pick used less than 1 time unit
			// ago is redrawn while more than one candidate bit remains, which is what (tmp & (tmp
			// - 1)) != 0 tests; after the third draw the pick is kept.
			for( int retryCnt = 0; retryCnt < 3; retryCnt++ ) {
				int tmp = mask;
				foreach( int pastIndex in routeHistory ) {
					tmp &= ~(1 << (pastIndex & 31));
				}
				index = _GetRandomRouteIndex( tmp );
				if( index != -1 && (tmp & (tmp - 1)) != 0 && GameController.GetDiffTime( routes[index].lastUseTime ) < 1 ) {
					continue;
				}
				if( index != -1 ) {
					break;
				}
			}
		}

		// When the history or usage flags leave nothing, the full mask is tried; if that also
		// fails, the lowest-index route in the mask is taken whether or not it is in use.
		if( index == -1 ) {
			index = _GetRandomRouteIndex( mask );
		}
		if( index == -1 ) {
			for( int i = 0, j = 1; i < routes.Length; i++, j += j ) {
				if( (j & mask) != 0 ) {
					index = i;
					break;
				}
			}
		}


		Debug.Log( "Index:" + index );
		if( !routes[index].disableHistory ) {
			routeHistory.Add( index );
		}
		// At most one entry is added per call, so removing one keeps the history at four entries.
		if( routeHistory.Count > 4 ) {
			routeHistory.RemoveAt( 0 );
		}
		return routes[index];
	}

	/// <summary>
	/// Sets the in-use flag on the route itself only when it is usableSingle, but sets it on every
	/// route whose bit is in relationalRoute whatever their own usableSingle.
	/// </summary>
	void SetUsingRouteFlag( Castle.Route route, bool isUsing )
	{
		if( route.usableSingle ) {
			route.isUsing = isUsing;
		}
		if( route.relationalRoute > 0 ) {
			for( int i = 0, j = 1; i < castle.routes.Length; i++, j += j ) {
				if( (j & route.relationalRoute) == 0 ) {
					continue;
				}
				castle.routes[i].isUsing = isUsing;
			}
		}
	}

	/// <summary>
	/// Scratch buffer of candidate indices, shared by every instance and overwritten on each call.
	/// </summary>
	static int[] candidate = new int[32];
	/// <summary>
	/// Uniformly picks a route whose bit is in the mask, leaving out usableSingle routes that are
	/// in use; returns -1 for an empty mask or when no candidate remains.
	/// </summary>
	int _GetRandomRouteIndex( int mask )
	{
		if( mask == 0 ) {
			return -1;
		}

		int count = 0;
		var routes = castle.routes;
		for( int i = 0, j = 1; i < routes.Length; i++, j += j ) {
			if( (j & mask) == 0 ) {
				continue;
			}
			if( routes[i].usableSingle && routes[i].isUsing ) {
				continue;
			}
			candidate[count++] = i;
		}
		if( count == 0 ) {
			return -1;
		}

		return candidate[Random.Range( 0, count )];
	}
}
