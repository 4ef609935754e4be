/*
 * Plays a character's visit to a box decoration that has a lid animation. The character jumps in,
 * then either sleeps inside or crouches under the closed lid and rides it up. Finally it jumps
 * along a curve to the exit point and walks off. All points are offsets from the decoration's
 * local position. DecopartsRoutine sets defaultPosition and parentAnimation, and OnFinished and
 * OnDecopartsMoving rely on both to stop the box animation and turn the shadow back on.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ChristmasPresentBox : CharacterState_DecopartsBase
{
	private Animation parentAnimation;

	/// <summary>
	/// Character position when the routine started; OnFinished walks the character back to it.
	/// </summary>
	Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_ChristmasPresentBox( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_ChristmasPresentBox )
	{
	}

	/// <summary>
	/// Needs parentAnimation, which is set only inside DecopartsRoutine.
	/// </summary>
	public override void OnFinished()
	{
		parentAnimation.Stop();

		base.GotoWalkLiner( defaultPosition );
		animeManager.SetActiveShadow( true );
		RestoreShadow();

		base.OnFinished();
	}

	/// <summary>
	/// Stops the box animation, clears playing and restores the shadow before finishing the box.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		parentAnimation.Stop();
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		playing = false;
		animeManager.SetActiveShadow( true );
		RestoreShadow();

		if( decoparts != null ) {
			ChristmasPresentBox castle = (ChristmasPresentBox)decoparts;
			castle.Finish();
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		ChristmasPresentBox.RoutineParam routineParam = (ChristmasPresentBox.RoutineParam)param_;
		ChristmasPresentBox pool = (ChristmasPresentBox)decoparts;

		defaultPosition = GetPosition();

		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 jumpPosition = decoparts.transform.localPosition + routineParam.jumpPoint;
		Vector3 sleepPosition = decoparts.transform.localPosition + routineParam.sleepPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;


		Animation pumpkinBox_LidAnimation = routineParam.pumpkinBox_LidAnimation;
		parentAnimation = routineParam.parentAnimation;
		Log();

		float sleepMinTime = routineParam.sleepingMinTime;
		float sleepMaxTime = routineParam.sleepingMaxTime;
		float closeMinTime = routineParam.closeMinTime;
		float closeMaxTime = routineParam.closeMaxTime;
		int sleepCloseLibRate = routineParam.sleepLibCloseRate;
		int jumpRate = routineParam.jumpRate;

		playing = true;

		UpdateCharacterDivision( true );


		// Lid clips are looked up by the lid animation's name plus _open, _close or _jump.
		pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_open" );	


		yield return null;

		// Faces the box (back side) before the jump into it.
		SetDirection( true );
		character.SetBack();

		PlayJumpMotionAsync( jumpPosition );

		yield return null;

		// A value 0..99 above jumpRate picks the sleep branch, e.g. jumpRate 30 sends 31..99 (69%)
		// to sleep and 0..30 to the pop-out branch.
		int j_rate = Random.Range( 0, 100 );
		if( j_rate > jumpRate ) {
			


			SetPosition( sleepPosition );
			SetDirection( false );
			character.SetFront();

			animeManager.Play( CharaAnime.SleepBegin );

			while( animeManager.IsPlaying() ) {
				yield return null;
			}



			// The sleep loop's length is drawn from closeMinTime..closeMaxTime and is counted only
			// after any closed-lid period, so a closed lid adds to the total sleep.
			float sleep_time = Random.Range( closeMinTime, closeMaxTime );
			float sleep_deltatime = 0;
			animeManager.PlayLoop( CharaAnime.Sleeping );

			// With a sleepLibCloseRate percent chance, the lid closes and the box plays its
			// animation for a time drawn from sleepingMinTime..sleepingMaxTime, then the lid
			// reopens.
			int s_rate = Random.Range( 0, 100 );
			if( s_rate < sleepCloseLibRate ) {
				pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_close" );
				parentAnimation.Play( "HalloweenPumpkinBoxAnimation" );
				float close_time = Random.Range( sleepMinTime, sleepMaxTime );
				float close_deltatime = 0;
				while( close_deltatime < close_time ) {
					close_deltatime += Time.deltaTime;
					yield return null;
				}
				parentAnimation.Stop();
				pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_open" );
				if( pumpkinBox_LidAnimation.isPlaying ) {
					yield return null;
				}
			}


			while( sleep_deltatime < sleep_time ) {
				sleep_deltatime += Time.deltaTime;
				yield return null;
			}
			animeManager.Play( CharaAnime.SleepEnd );
			while( animeManager.IsPlaying() ) {
				yield return null;
			}




		} else {



			animeManager.PlayLoop( CharaAnime.Crouch );
			pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_close" );

			while( pumpkinBox_LidAnimation.IsPlaying( pumpkinBox_LidAnimation.name + "_close" ) ) {
				yield return null;
			}

			// Stays crouched under the closed lid for 3 to 6 seconds before the pop-out.
			float mozomozotime = Random.Range( 3f, 6f );
			float mozomozodeltatime = 0;

			while( mozomozodeltatime < mozomozotime ) {
				mozomozodeltatime += Time.deltaTime;
				yield return null;
			}
			animeManager.SetActiveShadow( false );
			pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_jump" );
			SetDirection( false );
			character.SetFront();
			animeManager.Play( CharaAnime.Jump2 );
			float nyankodefaultpos = character.transform.localPosition.y; 
			float time_j = 0;
			// While the lid's jump clip plays, the character rides 3.5 below the lid, clamped
			// between its starting height and the lid, e.g. a lid at y 5 from a start of 0 gives y
			// 1.5. Once back at the starting height after more than 1 second, it snaps to the jump
			// point and crouches.
			while( pumpkinBox_LidAnimation.IsPlaying( pumpkinBox_LidAnimation.name + "_jump" ) ) {
				time_j += Time.deltaTime;
				float y = 0;
				y = pumpkinBox_LidAnimation.transform.position.y - 3.5f;
				y = Mathf.Clamp( y, nyankodefaultpos, pumpkinBox_LidAnimation.transform.position.y );
				Vector3 pos = new Vector3( character.transform.localPosition.x, y, character.transform.localPosition.z );
				SetPosition( pos );
				Debug.Log( "time_j:" + time_j );
				if( y == nyankodefaultpos && time_j > 1 ) {
					SetPosition( jumpPosition );
					animeManager.Play( CharaAnime.Crouch );
				}
				yield return null;
			}

			// Lingers for 2 to 4 seconds, then crouches and waits for the lid to finish reopening.
			float yointime = Random.Range( 2f, 4f );
			float yoindeltatime = 0;
			while( yoindeltatime < yointime ) {
				yoindeltatime += Time.deltaTime;
				yield return null;
			}
			SetPosition( jumpPosition );
			animeManager.Play( CharaAnime.Crouch );
			while( animeManager.IsPlaying() ) {
				yield return null;
			}

			pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_open" );
			while( pumpkinBox_LidAnimation.isPlaying ) {
				yield return null;
			}
			yield return null;
		}
		yield return null;


		// Quadratic curve from the jump point to the exit point, whose control point is their
		// midpoint raised by twice Character.JumpVector.
		Bezier2 bezier_a = new Bezier2( jumpPosition, ( jumpPosition + exitPosition ) * 0.5f + Character.JumpVector * 2, exitPosition );
		SetDirection( false );
		character.SetFront();
		animeManager.Play( CharaAnime.Jump1 );
		while( animeManager.IsPlaying() ) {
			yield return null;
		}

		SetDirection( false );
		character.SetFront();
		animeManager.Play( CharaAnime.Jump2 );
		// The curve parameter is elapsed time over the Jump2 length, clamped to 1, so the
		// character reaches the exit as the clip ends; the exit point is then set exactly.
		float time_a = animeManager.GetAnimeLength( CharaAnime.Jump2 );
		float t_a = 0;
		while( animeManager.IsPlaying() ) {
			float t = Mathf.Clamp01( t_a / time_a );
			SetPosition( bezier_a.GetPointAtTime( t ) );
			t_a += Time.deltaTime;
			yield return null;
		}


		SetPosition( exitPosition );
		SetDirection( false );
		character.SetFront();
		animeManager.Play( CharaAnime.Jump3 );
		while( animeManager.IsPlaying() ) {
			yield return null;
		}
		yield return null;

		pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_close" );


		// playing ends and the box is finished before the final walk from the exit point.
		playing = false;
		if( decoparts != null ) {
			ChristmasPresentBox castle = (ChristmasPresentBox)decoparts;
			castle.Finish();
		}

		GotoWalkLinerNoNormalize( exitPosition );
		yield return null;
	}


	void Log()
	{
		Debug.Log( "animation:" + parentAnimation.animation );
	}

	/// <summary>
	/// Entering faces back and to the right when TurnFlag is set, otherwise left; leaving faces
	/// front and to the opposite side.
	/// </summary>
	void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		if( IsEnteringRoom ) {
			character.SetBack();
			if( objManager.TurnFlag ) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		} else {
			character.SetFront();
			if( objManager.TurnFlag ) {
				character.SetLeft();
			} else {
				character.SetRight();
			}
		}
	}
}
