/*
 * Walks a character into a church-house decoration, seats it while the house plays its animations
 * a random number of times, then walks it back out and plays a random reaction. DecopartsRoutine
 * drives the visit, locking the house's own animation around each door movement and waiting on
 * IsAnimating and CanExitRoom. The two stay coroutines time the house's animations.
 * OnDecopartsMoving and OnFinished put the house and character back into a resting state.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ChurchHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Character position recorded when DecopartsRoutine starts; it stays zero until then and is
	/// restored by OnDecopartsMoving.
	/// </summary>
	Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_ChurchHouse( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_DecoHouse )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// The house is told to finish only when one is attached; the base class runs its own
		// finish first.
		if( decoparts != null ) {
			ChurchHouse decoHouse = (ChurchHouse)decoparts;
			decoHouse.Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Before the base moving routine runs, the character returns to its recorded spot and the
		// house is reset to unit scale, zero rotation and its reset door state.
		SetPosition( defaultPosition );
		if( decoparts != null ) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
			((ChurchHouse)decoparts).ResetDoor();
			((ChurchHouse)decoparts).Finish();
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		ChurchHouse.RoutineParam routineParam = (ChurchHouse.RoutineParam)param_;
		ChurchHouse decoHouse = (ChurchHouse)decoparts;

		defaultPosition = GetPosition();

		// The three route points are offsets from the house's local position, walked in order on
		// the way in and in reverse on the way out.
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;

		UpdateCharacterDivision( true );
		animeManager.Play( CharaAnime.Wait );
		yield return new WaitForSeconds( 0.5f );

		// The house's animation is locked and the routine waits for any current animation to end
		// before the door opens.
		decoHouse.RequestLockAnimation( true );
		while( decoHouse.IsAnimating() ) {
			yield return null;
		}
		decoHouse.OpenDoor();
		decoHouse.DingDong();

		animeManager.Play( CharaAnime.Run );
		{
			float now = 0f;
			{
				float limit = routineParam.thresholdPointReachTime;
				// Lerp clamps its factor to 1, so an overshooting last frame still lands exactly
				// on the threshold; a limit of zero or less skips the walk entirely.
				while( now < limit ) {
					now += Time.deltaTime;
					Vector3 position = Vector3.Lerp( entryPosition, thresholdPosition, now / limit );
					SetPosition( position );
					yield return null;
				}
			}
		}
		yield return null;

		// stayPoint
		animeManager.Play( CharaAnime.Run );
		{
			float now = 0f;
			{
				float limit = routineParam.stayPointReachTime;
				while( now < limit ) {
					now += Time.deltaTime;
					Vector3 position = Vector3.Lerp( thresholdPosition, stayPosition, now / limit );
					SetPosition( position );
					yield return null;
				}
			}
		}
		yield return null;

		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation( false );
		// playing stays true only from the door closing until the character stands up again.
		playing = true;
		decoHouse.SetLight( true );

		animeManager.Play( CharaAnime.Sit );
		Vector3 sitDownPosition = character.transform.localPosition;
		// Sitting nudges the character 0.1 forward; standing at the exit undoes it with 0.1 back.
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition( sitDownPosition );
		UpdateCharacterDivision( false );

		RunAsyncAndBlockedResume( _FirstStayAnimation( routineParam.stayAnimTime ) );
		yield return null;

		// The integer maximum is exclusive, so min 2 and max 5 give 2, 3 or 4 stays; an abort
		// request ends the loop early.
		int stayCount = Random.Range( routineParam.minStayCount, routineParam.maxStayCount );
		while( stayCount > 0 && !RequestingAbort() ) {
			RunAsyncAndBlockedResume( _StayAnimation( routineParam.stayAnimTime ) );
			yield return null;
			--stayCount;
		}

		decoHouse.RequestLockAnimation( true );
		// Leaving needs both the house's animation to be done and the house to allow exit.
		while( decoHouse.IsAnimating() || !decoHouse.CanExitRoom() ) {
			yield return null;
		}

		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition( sitUpPosition );
		playing = false;
		decoHouse.SetLight( false );

		decoHouse.OpenDoor();

		animeManager.Play( CharaAnime.Run );
		{
			float now = 0f;
			{
				float limit = routineParam.stayPointReachTime;
				while( now < limit ) {
					now += Time.deltaTime;
					Vector3 position = Vector3.Lerp( stayPosition, thresholdPosition, now / limit );
					SetPosition( position );
					yield return null;
				}
			}
		}
		yield return null;

		SetNormalizePosition();
		animeManager.Play( CharaAnime.Run );
		{
			float now = 0f;
			{
				float limit = routineParam.thresholdPointReachTime;
				while( now < limit ) {
					now += Time.deltaTime;
					Vector3 position = Vector3.Lerp( thresholdPosition, entryPosition, now / limit );
					SetPosition( position );
					yield return null;
				}
			}
		}
		yield return null;


		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation( false );

		// The result is 0 to 3; a 3 matches no case and plays no reaction.
		switch( Random.Range( 0, 4 ) ) {
		case 0:
			PlayAnimeAsync( CharaAnime.Glad );
			yield return null;
			break;
		case 1:
			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
			break;
		case 2:
			PlayAnimeAsync( CharaAnime.Tumble );
			yield return null;
			PlayAnimeAsync( CharaAnime.Surprise );
			yield return null;
			break;
		}
	}


	protected IEnumerator _FirstStayAnimation( float animTime )
	{
		ChurchHouse decoHouse = (ChurchHouse)decoparts;

		float now = 0f;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		while( now < limit ) {
			now += Time.deltaTime;
			yield return null;
		}

		// One extra second is held after the tap animation's timed span.
		yield return new WaitForSeconds( 1f );
	}

	protected IEnumerator _StayAnimation( float animTime )
	{
		ChurchHouse decoHouse = (ChurchHouse)decoparts;

		float now = 0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while( now < limit ) {
			now += Time.deltaTime;
			yield return null;
		}

		// A random pause of 0.1 to 0.5 seconds separates repeated stays.
		yield return new WaitForSeconds( Random.Range( 0.1f, 0.5f ) );
	}


	/// <summary>
	/// Entering faces the character back, turned left when TurnFlag is set; leaving faces it front
	/// with the opposite side.
	/// </summary>
	void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		if( IsEnteringRoom ) {
			character.SetBack();
			if( objManager.TurnFlag ) {
				character.SetLeft();
			} else {
				character.SetRight();
			}
		} else {
			character.SetFront();
			if( objManager.TurnFlag ) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		}
	}
}
