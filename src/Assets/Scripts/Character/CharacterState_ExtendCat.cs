/*
 * Runs a free worker that extends a field. Its parameter object picks a scripted route by
 * signboard, field and worker index. The worker runs that route, or snaps to its end after a
 * random wait when resumed, then loops tool and care animations forever. Once it is in place and
 * ExtendFieldManager reports the field extended, the registered interrupt celebrates, runs a
 * matching route back to the creation point and destroys the character.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 作業猫状態：拡張
/// </summary>
public class CharacterState_ExtendCat : CharacterStateBase
{
	/// <summary>
	/// Route parameters for Routine: the manager queried for completion, and the map-ID list that
	/// gives each worker its end cell. It also holds the turn point read by signboards 0 to 3, 5
	/// and 6, the worker index, and the signboard and field selectors.
	/// </summary>
	public class f
	{
		public ExtendFieldManager	extendFieldManager	= null;
		public List<int>			walkPointList		= null;
		public Vector3?				turnPoint			= null;
		public int					extendCharacterId	= 0;
		public int					signboardId			= 0;
		public int					fieldId				= 0;
	}

	/// <summary>
	/// param is kept for the interrupt, and setPosition becomes true only after arrival, so the
	/// quit check cannot pass mid-route.
	/// </summary>
	f		param		= null;
	bool	setPosition	= false;

	/// <summary>
	/// 状態の初期化
	/// </summary>
	public CharacterState_ExtendCat( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.ExtendCat, CharacterStateType.Free )
	{
		RegisterInterrupt( _IsQuit, _GoBack );
	}
	
	/// <summary>
	/// コルーチン
	/// </summary>
	public override IEnumerator Routine( object param_, bool resumed )
	{
		param = (f)param_;
		SetPosition( NormalizePosition( GetPosition() ) );

		int signboardId		= param.signboardId;
		int fieldId			= param.fieldId;
		// Stays empty when no branch matches the signboard, field and worker combination.
		Vector3[] path = new Vector3[0];
		if( signboardId == 0 || signboardId == 1 )
		{
			// The end cell is picked from the back of walkPointList, two entries per worker: with
			// 10 entries, worker 1 takes index 7.
			path = new Vector3[]
			{
				param.turnPoint.Value,
				MapController.GetPositionByMapID( param.walkPointList[ param.walkPointList.Count - 1 - ( param.extendCharacterId * 2 ) ] ) + new Vector3( -2, -1, 0 ),
			};
		}
		else if( signboardId == 2 || signboardId == 3 )
		{
			path = new Vector3[]
			{
				GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
				GetPositionByMapId( 465 ) + new Vector3( -0.5f, -0.25f, -0.25f ),
				param.turnPoint.Value,
				MapController.GetPositionByMapID( param.walkPointList[ param.walkPointList.Count - 1 - ( param.extendCharacterId * 2 ) ] ),
			};
		}
		else if( signboardId == 5 || signboardId == 6 )
		{
			path = new Vector3[]
			{
				GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
				GetPositionByMapId( 885 ),
				GetPositionByMapId( 974 ),
				param.turnPoint.Value,
				MapController.GetPositionByMapID( param.walkPointList[ param.walkPointList.Count - 1 - ( param.extendCharacterId * 2 ) ] ),
			};
		}
		else if( signboardId == 4 && fieldId == 20 )
		{
			// Signboard 4 uses a fixed route for each worker index 0 to 3; any other index leaves
			// the path empty.
			switch( param.extendCharacterId )
			{
			case 0: 
				path = new Vector3[]
				{
					GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
					GetPositionByMapId( 375 ),
					GetPositionByMapId( 375 ) + new Vector3( 0.8f, -0.2f, -0.5f ),
				}; 
				break;
			case 1:
				path = new Vector3[]
				{
					GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
					GetPositionByMapId( 375 ),
					GetPositionByMapId( 375 ) + new Vector3( -0.1f, 0.5f, 0.5f ),
				};
				break;
			case 2:
				path = new Vector3[]
				{
					GetPositionByMapId( 449 ) + new Vector3( 1, 0.5f, -0.5f ),
					GetPositionByMapId( 465 ) + new Vector3( -1, 0.5f, 0.5f ),
				}; 
				break;
			case 3:
				path = new Vector3[]
				{
					GetPositionByMapId( 449 ) + new Vector3( 1, 0.5f, -0.5f ),
					GetPositionByMapId( 465 ) + new Vector3( 1, -0.5f, -0.5f ),
				}; 
				break;
			}
		}
		else if( signboardId == 4 && fieldId == 21 )
		{
			switch( param.extendCharacterId )
			{
			case 0:
				path = new Vector3[]
				{
					GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
					GetPositionByMapId( 885 ),
					GetPositionByMapId( 885 ) + new Vector3( 0.8f, -0.2f, -1.0f ),
				};
				break;
			case 1:
				path = new Vector3[]
				{
					GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
					GetPositionByMapId( 885 ),
					GetPositionByMapId( 885 ) + new Vector3( -0.5f, 1.0f, 1 ),
				};
				break;
			case 2:
				path = new Vector3[]
				{
					GetPositionByMapId( 959 ) + new Vector3( 1, 0.5f, -0.5f ),
					GetPositionByMapId( 975 ),
					GetPositionByMapId( 945 ) + new Vector3( 0.75f, 1, -0.5f ),
				}; 
				break;
			case 3:
				path = new Vector3[]
				{
					GetPositionByMapId( 959 ) + new Vector3( 1, 0.5f, -0.5f ),
					GetPositionByMapId( 975 ),
					GetPositionByMapId( 945 ) + new Vector3( -0.5f, 1.5f, -0.5f ),
				}; 
				break;
			}
		}

		// Every waypoint is normalized, the same as the start position, before moving.
		for( int i=0; i<path.Length; ++i )
		{
			path[i] = NormalizePosition( path[i] );
		}

		if( !resumed )
		{
			GotoRunningLiner( path, false, false );
			yield return null;
		}
		else
		{
			// A resumed worker appears at its spot and waits a random time between 0 and 1 s
			// before working.
			SetPosition( path[path.Length - 1] );
			WaitAsync( UnityEngine.Random.value, true );
			yield return null;
		}

		// From here on, the interrupt may end the state.
		setPosition = true;

		while( true )
		{
			// Random.Range with ints excludes the upper bound, so the argument is 5 to 9 for the
			// hammer and 5 to 14 for the other tools.
			if( signboardId == 4 && fieldId == 20 )
			{
				PlayAnimeAsync( CharaAnime.Hammer, UnityEngine.Random.Range( 5, 10 ) );
				yield return null;
			}
			else if( signboardId == 4 && fieldId == 21 )
			{
				// The pickaxe worker faces the broken staircase sprite in the background before
				// each swing.
				Transform brokenStaircase = GameObject.Find( "BackGround" ).transform.Find( "BrokenStaircaseBase/BrokenStaircaseSprite" );
				SetLookDirection( brokenStaircase.position );
				PlayAnimeAsync( CharaAnime.PickaxeNoSE, UnityEngine.Random.Range( 5, 15 ) );
				yield return null;
			}
			else
			{
				PlayAnimeAsync( CharaAnime.Kuwa, UnityEngine.Random.Range( 5, 15 ));
				yield return null;
			}

			// A care animation follows every tool round.
			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
		}
	}

	/// <summary>
	/// Returns false until Routine has stored a parameter with a manager, and until the worker has
	/// reached its spot.
	/// </summary>
	bool _IsQuit()
	{
		if( param == null || param.extendFieldManager == null )
		{
			return false;
		}

		return setPosition && param.extendFieldManager.HasExtended( param.fieldId );
	}

	/// <summary>
	/// Celebrates, then walks a return route that roughly retraces the outbound route and ends at
	/// m_ExtendCharaCreatePoint. The route is chosen by worker index for signboard 4 and by turn
	/// point for the other signboards. The character is destroyed after arrival.
	/// </summary>
	IEnumerator _GoBack()
	{
		int signboardId		= param.signboardId;
		int fieldId			= param.fieldId;
		Vector3[] path = new Vector3[0];

		PlayAnimeAsync( CharaAnime.GladMute, 3, false );
		yield return null;

		if( signboardId == 4 )
		{
			if( fieldId == 20 )
			{
				switch( param.extendCharacterId )
				{
				case 0: path = new Vector3[]
					{
						GetPositionByMapId( 375 ) + new Vector3( -1f, -0.5f, -0.5f ),
						GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
						ExtendFieldManager.m_ExtendCharaCreatePoint,
					}; 
					break;
				case 1:
					path = new Vector3[]
					{
						GetPositionByMapId( 375 ) + new Vector3( 1, 0.5f, 0.5f ),
						GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
						ExtendFieldManager.m_ExtendCharaCreatePoint,
					};
					break;
				case 2:
					path = new Vector3[]
					{
						GetPositionByMapId( 465 ) + new Vector3( 0.5f, 0.25f, 0.25f ),
						GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
						ExtendFieldManager.m_ExtendCharaCreatePoint,
					}; 
					break;
				case 3:
					path = new Vector3[]
					{
						GetPositionByMapId( 465 ) + new Vector3( -0.5f, -0.25f, -0.25f ),
						GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
						ExtendFieldManager.m_ExtendCharaCreatePoint,
					}; 
					break;
				}
			}
			else if( fieldId == 21 )
			{
				switch( param.extendCharacterId )
				{
				case 0:
					path = new Vector3[]
					{
						GetPositionByMapId( 885 ),
						GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
						ExtendFieldManager.m_ExtendCharaCreatePoint,
					}; 
					break;
				case 1:
					path = new Vector3[]
					{
						GetPositionByMapId( 885 ),
						GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
						ExtendFieldManager.m_ExtendCharaCreatePoint,
					}; 
					break;
				case 2:
					path = new Vector3[]
					{
						GetPositionByMapId( 974 ),
						GetPositionByMapId( 885 ),
						GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
						ExtendFieldManager.m_ExtendCharaCreatePoint,
					}; 
					break;
				case 3:
					path = new Vector3[]
					{
						GetPositionByMapId( 974 ),
						GetPositionByMapId( 885 ),
						GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
						ExtendFieldManager.m_ExtendCharaCreatePoint,
					}; 
					break;
				}
			}
		}
		else
		{
			switch( signboardId )
			{
			case 0:
			case 1:
				path = new Vector3[]
				{
					param.turnPoint.Value,
					ExtendFieldManager.m_ExtendCharaCreatePoint,
				};
				break;
			case 2:
			case 3:
				path = new Vector3[]
				{
					param.turnPoint.Value,
					GetPositionByMapId( 465 ),
					GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
					ExtendFieldManager.m_ExtendCharaCreatePoint,
				};
				break;
			case 5:
			case 6:
				path = new Vector3[]
				{
					param.turnPoint.Value,
					GetPositionByMapId( 974 ),
					GetPositionByMapId( 885 ),
					GetPositionByMapId( 15 ) + new Vector3( -4, -2, -2 ),
					ExtendFieldManager.m_ExtendCharaCreatePoint,
				};
				break;
			}
		}


		for( int i=0; i<path.Length; ++i )
		{
			path[i] = NormalizePosition( path[i] );
		}

		// Destroy runs only after the return run and its yield.
		GotoRunningLiner( path, false, false );
		yield return null;

		character.Destroy();
	}
}
