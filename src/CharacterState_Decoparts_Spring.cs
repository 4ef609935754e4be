/*
 * Rides a character on a spring decoration. DecopartsRoutine jumps to the jump point. For the Sit
 * action it sits at the action point and, once per frame, integrates a swing angle and speed,
 * rotating the SpringView body and the character and offsetting the character's position. Driving
 * lasts for actionTime of integrated time or until an abort is requested, and the swing is then
 * damped until nearly still. The character then stands up and jumps to the exit point.
 * _ResetSpring, called from OnFinished and OnDecopartsMoving, zeroes both rotations once body has
 * been fetched.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Spring : CharacterState_DecopartsBase
{
	Spring.RoutineParam routineParam;
	/// <summary>
	/// Fetched by the routine. Until then _ResetSpring does nothing.
	/// </summary>
	SpringView body;

	public CharacterState_Decoparts_Spring( Character chara, CharacterAnimeManager anime )
	: base( chara, anime, CharacterState.Decoparts_Spring )
	{
		
	}
    
	public override void OnFinished()
	{
		base.OnFinished();
		_ResetSpring();
		if( decoparts != null ) {
			((Spring)decoparts).Finish(routineParam.useFlag);
		}
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		_ResetSpring();
		RestoreShadow();
		return base.OnDecopartsMoving();
	}
	
	void _ResetSpring()
	{
		if( body != null ) {
			SetRotate( 0 );
			body.SetSpringBodyRotate( 0 );
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
	{
		routineParam = (Spring.RoutineParam)param_;
		
		Vector3 basePosition = decoparts.transform.localPosition;
		Spring spring = (Spring)decoparts;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 jumpPosition = basePosition + routineParam.jumpPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		Vector3 middlePosition;

		middlePosition = Vector3.Lerp(fromPosition,toPosition,routineParam.actionStartTiming);

		body = (decoparts).GetComponent<SpringView>();

		SetDirection( false );
		PlayJumpMotionAsync( basePosition + routineParam.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;
		
		if( routineParam.actionType == Spring.ActionType.Sit ) {
			// playing stays true from the sit until after Situp.
			playing = true;
			SetDirection (true);
			// Direction is built from flag bits: LEFT when the entry lies left of the action
			// point, otherwise RIGHT, ORed with FRONT.
			Character.DIRECTION	sitDirection = (Character.DIRECTION)(((fromPosition.x < toPosition.x) ? (int)Character.DIRECTION.LEFT : (int)Character.DIRECTION.RIGHT) | (int)Character.DIRECTION.FRONT);
			character.Direction = sitDirection;
			PlayAnimeAndMoveAsync( CharaAnime.Sitdown, basePosition + routineParam.actionPoint, -1f );
			yield return null;

			float	t = 0f;
			float	time = routineParam.actionTime;
			float	sitTime = Random.Range( spring.minSitTime, spring.maxSitTime );
			Quaternion eyeRotate = Quaternion.Euler(30f,0f,0f) * Quaternion.Euler(0f,-45f,0);
			Vector3 rotateAxis = new Vector3(0f,0f,1f);
			Vector3 charaOffsetPositionBase = GetPosition();
			float	charaOffsetRotateBase = GetRotate();
			float	angle = 0f;
			// The first swing heads the opposite way when the decoration is turned.
			float	swingSpeed = (!decoparts.IsTurned()) ? spring.firstSwingSpeed : -spring.firstSwingSpeed;
			while(true) {

				Vector3	swingOffset = new Vector3(0f,spring.swingOffset,0f);
				Vector3	swingOffsetBase = eyeRotate * swingOffset;
				Vector3	swingCharaOffsetPositionBase = spring.springBody.transform.parent.localPosition;
				float swingCharaOffsetRotateBase = spring.springBody.transform.rotation.z;

				float	swingAccele = spring.swingAccele;
				float	swingCoefficient = spring.swingCoefficient;
				float	charaCoefficient = spring.charaCoefficient;
				float	dt = Time.deltaTime;
				int		partition = 8;
				// One step per frame with one eighth of the frame time, scaled by timeScale. For
				// example, 0.016 s at timeScale 1 gives 0.002 s. t sums these slices, so
				// actionTime 1 lasts about 8 s of real time.
				dt = dt / partition * spring.timeScale;
				// The force always pulls the angle back toward zero.
				float	f = ( angle > 0 ) ? -swingAccele : swingAccele;
				// While driving, a force that points along the motion is scaled by
				// swingCoefficient. Once driving stops, a force that opposes the motion is scaled
				// instead. The loop ends when both speed and angle are under 2 in magnitude.
				if( t < time && RequestingAbort() == false ) {
					if( f * swingSpeed > 0 ) {
						f *= swingCoefficient;
					}
				} else {
					if( f * swingSpeed < 0 ) {
						f *= swingCoefficient;
					}
					if( Mathf.Abs(swingSpeed) < 2f && Mathf.Abs(angle) < 2f ) {
						break;
					}
				}
				swingSpeed += f * dt;
				angle += swingSpeed * dt;
				// Clamping stops the step from exceeding maxSwingAngle or maxSwingSpeed.
				angle = Mathf.Clamp( angle, -spring.maxSwingAngle, spring.maxSwingAngle );
				swingSpeed = Mathf.Clamp( swingSpeed, -spring.maxSwingSpeed, spring.maxSwingSpeed );

				// The swing offset is turned about z by -angle, with x mirrored, and placed
				// relative to the spring body's parent position read again each frame.
				Vector3 offset = Quaternion.AngleAxis(-angle,rotateAxis) * (swingOffset) ;
				offset.x = -(offset.x) ;
				body.SetSpringBodyRotate(angle * swingCoefficient);
				SetRotate((charaOffsetRotateBase + angle) * charaCoefficient);
				offset.z = -0.015f;
				SetPosition(swingCharaOffsetPositionBase + offset);
				t += dt;
				yield return null;
			}
			// Puts back the rotation and position captured right after sitting down.
			SetRotate( charaOffsetRotateBase );
			SetPosition(charaOffsetPositionBase);
			body.SetSpringBodyRotate(0);
			yield return null;
		}
		// The stand-up plays for every action type, not only Sit.
		PlayAnimeAndMoveAsync( CharaAnime.Situp, basePosition + routineParam.jumpPoint, -1f );
		yield return null;
		playing = false;
		SetLookDirectionLR( toPosition, false );
		PlayJumpMotionAsync( exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;
	}
}
