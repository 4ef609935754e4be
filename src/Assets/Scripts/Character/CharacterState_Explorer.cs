/*
 * Drives the exploring work state around an ExplorerManager's truck. The cat runs to the entry
 * grid and entry point, then jumps into the truck. While the explorer stays in TRUCK_MOVE, it
 * loops a ride into the cave, a wait of the truck's round time, and a ride out with a sandbag
 * throw. If the state leaves TRUCK_MOVE before boarding or during the wait, _FinishExploring
 * returns the cat to the entry point; otherwise the cat jumps down and does the same ending
 * inline. Either way the ending plays a glad animation, runs to the entry grid and clears
 * IsWorkingCat.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 作業猫状態：探索準備・探索完了
/// </summary>
public class CharacterState_Explorer : CharacterStateBase
{
	ExplorerManager		explorer	= null;
	ExplorerTruck		truck		= null;

	/// <summary>
	/// 状態の初期化
	/// </summary>
	public CharacterState_Explorer( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Explorer, CharacterStateType.Work )
	{
	}

	/// <summary>
	/// コルーチン
	/// </summary>
	public override IEnumerator Routine( object param, bool resumed )
	{
		explorer = param as ExplorerManager;
		// Resuming without an explorer only places the cat on a fixed map cell and ends.
		if( resumed && explorer == null )
		{
			SetPosition( GetPositionByMapId( 194 ) );
			yield break;
		}
		truck = explorer.transform.FindChild( "TruckParent" ).GetComponent<ExplorerTruck>();
		
		Vector3 pos = GetPosition();
		// Every truck-related point is the explorer parent's world position plus the truck offset
		// plus a per-point offset.
		Vector3 basePosition = explorer.transform.parent.position + explorer.m_TruckParam.offset;
		Vector3 entryPosition = basePosition + explorer.m_TruckParam.entryPoint;
		Vector3 ridePosition = basePosition + explorer.m_TruckParam.ridePoint;
		Vector3 jumpPosition = basePosition + explorer.m_TruckParam.jumpPoint;
		truck.Setup( character, pos );

		if( resumed )
		{
			if( explorer == null )
			{
				SetPosition( GetPositionByMapId( 194 ) );
			}
		}

		// A resumed state skips both runs and snaps straight onto the entry point.
		if( !resumed )
		{
			GotoRunning( explorer.m_EntryGrid );
			yield return null;
			GotoRunningLiner( entryPosition, false, true );
			yield return null;
		}
		else
		{
			SetNormalizePosition( entryPosition );
		}

		SetNormalizePosition( entryPosition );

		if( !resumed )
		{
			// On a fresh start, arriving while the explorer is not in TRUCK_MOVE ends the work
			// without boarding.
			if( explorer.m_ExplorerState != ExplorerManager.ExplorerState.TRUCK_MOVE )
			{
				RunAsyncAndBlockedResume( _FinishExploring( entryPosition ), null, null );
				yield break;
			}
		}

		// The ground shadow stays hidden for the whole ride and is shown again after the jump
		// down.
		animeManager.SetActiveShadow( false );

		SetLookDirection( ridePosition );
		PlayJumpMotionAsync( jumpPosition, 10.4f, 0.8f );
		yield return null;
		// Each pass rides in, counts the round time frame by frame, and rides out, so one pass is
		// one trip.
		while( explorer.m_ExplorerState == ExplorerManager.ExplorerState.TRUCK_MOVE )
		{
			SetPosition( ridePosition );
			RunAsyncAndBlockedResume( _IntoCave(), null, null );
			yield return null;

			float t = 0.0f;
			float time = truck.roundTime;
			// The state is polled every frame, so leaving TRUCK_MOVE mid-wait finishes at once
			// from inside the cave.
			while( t < time )
			{
				if( explorer.m_ExplorerState != ExplorerManager.ExplorerState.TRUCK_MOVE )
				{
					RunAsyncAndBlockedResume( _FinishExploring( entryPosition ), null, null );
					yield break;
				}

				t += Time.deltaTime;
				yield return null;
			}

			RunAsyncAndBlockedResume( _OutOfCave(), null, null );
			yield return null;

			truck.SetActiveSandbag( false );
		}

		if( explorer.m_ExplorerState != ExplorerManager.ExplorerState.TRUCK_MOVE )
		{
			truck.ResetParam();
		}

		SetLookDirection( entryPosition );
		pos = GetPosition();
		// The truck's charaOffset is applied before jumping down to the entry point.
		SetPosition(  pos + truck.charaOffset );
		PlayJumpMotionAsync( entryPosition, DEFAULT_JUMP_SPEED, 1.2f );
		yield return null;

		animeManager.SetActiveShadow( true );

		PlayAnimeAsync( CharaAnime.Glad, 2 );
		yield return null;

		GotoRunning( explorer.m_EntryGrid );
		yield return null;

		explorer.IsWorkingCat = false;
	}

	/// <summary>
	/// Resets the truck, faces the cat forward at the given point with zero rotation, restores the
	/// shadow, celebrates, returns to the entry grid and frees the explorer.
	/// </summary>
	IEnumerator _FinishExploring( Vector3 pos )
	{
		truck.ResetParam();

		SetLookDirection( pos );
		SetRotate( 0.0f );
		SetPosition( pos );

		animeManager.SetActiveShadow( true );

		PlayAnimeAsync( CharaAnime.Glad, 2 );
		yield return null;

		GotoRunning( explorer.m_EntryGrid );
		yield return null;

		explorer.IsWorkingCat = false;
	}

	/// <summary>
	/// Over truckSpeed seconds, the truck moves from startPoint to middlePoint in the first half
	/// and on to targetPoint in the second, and the cat is shifted by the same displacement. The
	/// cat tilts toward charaMaxRotate only during the first half. With truckSpeed 2, the first
	/// loop covers 0 to 1 s and the second uses (t-1)/1.
	/// </summary>
	IEnumerator _IntoCave()
	{
		Vector3 pos = GetPosition();
		PlayLoop( CharaAnime.TruckBegin );
		truck.PlayIntoCaveAnimation();
		
		float t = 0.0f;
		float time = truck.truckSpeed;
		Vector3 diff = truck.middlePoint - truck.startPoint;
		while( t < time / 2.0f )
		{
			t += Time.deltaTime;
			truck.transform.localPosition = Vector3.Lerp( truck.startPoint, truck.middlePoint, t / ( time / 2 ) );
			SetPosition( Vector3.Lerp( pos, diff + pos, t / ( time / 2 ) ) );
			SetRotate( Mathf.LerpAngle( 0.0f, truck.charaMaxRotate, ( t / ( time / 2 ) ) * truck.charaRotateCoefficient ) );
			yield return null;
		}

		pos = GetPosition();
		diff = truck.targetPoint - truck.middlePoint;
		while( t < time )
		{
			t += Time.deltaTime;
			truck.transform.localPosition = Vector3.Lerp( truck.middlePoint, truck.targetPoint, ( t - time / 2 ) / ( time / 2 ) );
			SetPosition( Vector3.Lerp( pos, diff + pos, ( ( t - time / 2 ) / ( time / 2 ) ) * truck.charaRotateCoefficient ) );
			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// Plays the explorer's clip and waits 2 s, then re-seats the cat by the middlePoint offset. It
	/// runs the truck back from targetPoint through middlePoint to startPoint, untilting the cat
	/// and jumping it by throwPoint at the midpoint. It ends with a throw, and the sandbag
	/// animation plays only if still in TRUCK_MOVE.
	/// </summary>
	IEnumerator _OutOfCave()
	{
		explorer.transform.animation.Play( explorer.animation.clip.name );
		yield return new WaitForSeconds( 2.0f );

		Vector3 pos = GetPosition();
		SetPosition( pos + explorer.m_TruckParam.middlePoint );
		pos = GetPosition();

		PlayLoop( CharaAnime.TruckEnd );
		truck.PlayOutOfCaveAnimation();

		float t = 0.0f;
		float speed = truck.truckSpeed;
		Vector3 diff = truck.middlePoint - truck.targetPoint;
		while( t < speed / 2.0f )
		{
			t += Time.deltaTime;
			truck.transform.localPosition = Vector3.Lerp( truck.targetPoint, truck.middlePoint, t / ( speed / 2 ) );
			SetPosition( Vector3.Lerp( pos, diff + pos, ( t / ( speed / 2 ) ) ) );
			SetRotate( Mathf.LerpAngle( truck.charaMaxRotate, 0.0f, ( t / ( speed / 2 ) ) * truck.charaRotateCoefficient ) );
			yield return null;
		}

		SetPosition( pos + explorer.m_TruckParam.throwPoint );
		pos = GetPosition();
		explorer.transform.animation.Play( explorer.animation.clip.name + "_Off" );
		yield return null;

		diff = truck.startPoint - truck.middlePoint;
		while( t < speed )
		{
			t += Time.deltaTime;
			truck.transform.localPosition = Vector3.Lerp( truck.middlePoint, truck.startPoint, ( t - speed / 2 ) / ( speed / 2 ) );
			SetPosition( Vector3.Lerp( pos, diff + pos, ( ( t - speed / 2 ) / ( speed / 2 ) ) * truck.charaRotateCoefficient ) );
			yield return null;
		}
		SetRotate( 0 );
		PlayAnimeAsync( CharaAnime.TruckThrow );
		truck.PlayThrowSandbagAnimation();
		yield return null;

		if( explorer.m_ExplorerState == ExplorerManager.ExplorerState.TRUCK_MOVE )
		{
			explorer.PlaySandbagAnimation( true );
		}
		yield return null;
	}
	
	/// <summary>
	/// The Bezier control point is halfway between the endpoints, raised jumpHeight above the
	/// higher one: from y=0 to y=2 with 3.4 it sits at y=5.4.
	/// </summary>
	void PlayJumpWithScoopMotionAsync( Vector3 toPosition, float moveSpeed = 7.2f, float jumpHeight = 3.4f )
	{
		Vector3 position = GetPosition();
		Vector3 middlePosition = ( position + toPosition ) * 0.5f;
		middlePosition.y = Mathf.Max( position.y, toPosition.y ) + jumpHeight;
		RunAsyncAndBlockedResume( _PlayJumpMotion( position, middlePosition, toPosition, moveSpeed ) );
	}
	IEnumerator _PlayJumpMotion( Vector3 fromPosition, Vector3 middlePosition, Vector3 toPosition, float moveSpeed )
	{
		Bezier2 path = new Bezier2( fromPosition, middlePosition, toPosition );

		PlayAnimeAsync( CharaAnime.Jump1, false );
		yield return null;

		animeManager.PlayLoop( CharaAnime.JumpWithScoop2, false );

		// Duration is the curve length divided by the speed, so longer jumps take longer at the
		// same pace.
		float time = path.GetLength() / moveSpeed;
		float invTime = 1.0f / time;
		float t = 0;

		Transform shadowTransform = animeManager.shadow.transform;
		exSprite sprite = shadowTransform.GetComponent<exSprite>();

		bool shadowActived = shadowTransform.gameObject.activeSelf;
		bool beginShadowActived = shadowActived;
		Vector3 beginShadow = character.transform.position + DEFAULT_SHADOW_LOCALPOSITION;
		Vector3 endShadow = beginShadow + ( toPosition - fromPosition );
		float r = 0.2f;

		while( t < time )
		{
			// An active shadow fades out over the first 20% of the jump and in over the last 20%,
			// and is hidden in between. At a=0.1 the alpha is 0.5, and at a=0.9 it is
			// (0.9-1+0.2)/0.2=0.5.
			float a = Mathf.Clamp01( t * invTime );
			bool active = false;
			if( a < r )
			{
				active = true;
				sprite.color = new Color( 1f, 1f, 1f, 1f - a / r );
			}
			else if( a > 1.0f - r )
			{
				active = true;
				sprite.color = new Color( 1f, 1f, 1f, ( a - 1 + r ) / r );
			}
			else
			{
				active = false;
			}

			if( beginShadowActived && shadowActived != active )
			{
				shadowActived = active;
				shadowTransform.gameObject.SetActive( active );
			}

			shadowTransform.position = Vector3.Lerp( beginShadow, endShadow, a );

			SetPosition( path.GetPointAtTime( a ) );
			t += Time.deltaTime;
			yield return null;
		}

		sprite.color = new Color( 1f, 1f, 1f, 1f );
		shadowTransform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;

		SetPosition( toPosition );

		PlayAnimeAsync( CharaAnime.Jump3, false );
		yield return null;
	}
}
