/*
 * Drives a character at a chocolate fountain decoration. It goes to the entry point, then to a
 * middle point, and slides onto the action point. There it either sits for a random time or sits
 * sideways cycling idle and hand-shake animations, then slides back and walks to the entry point.
 * routineParam is kept as a field because OnFinished passes its useFlag to the fountain's Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ChocolateFountain : CharacterState_DecopartsBase
{
	private ChocolateFountain ChocolateFountain;
	private ChocolateFountain.RoutineParam routineParam;

	public CharacterState_Decoparts_ChocolateFountain( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_ChocolateFountain ) { }

	/// <summary>
	/// Restores the shadow before the base cleanup, then finishes the fountain with the flag from
	/// this run's parameters.
	/// </summary>
	public override void OnFinished()
	{
		this.RestoreShadow();
		base.OnFinished();

		if( decoparts != null ) {
			((ChocolateFountain)decoparts).Finish( routineParam.useFlag );
		}
	}

	/// <summary>
	/// Restores the shadow and resets the decoration's scale and rotation before the base moving
	/// logic runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		if( decoparts != null ) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (ChocolateFountain.RoutineParam)param_;
		ChocolateFountain = decoparts.GetComponent<ChocolateFountain>();
		Vector3 fromPosition = routineParam.entryPoint;
		Vector3 toPosition = routineParam.actionPoint;
		Vector3 middlePosition = routineParam.middlePoint;

		KeepGotoNoNormalize( fromPosition );
		yield return null;

		// playing stays true from arrival at the entry point until the character is back at the
		// middle point.
		playing = true;

		if( routineParam.actionType == ChocolateFountain.ActionType.SitAround ) {

			// poll state sit
			KeepGotoNoNormalize( middlePosition );

			yield return null;

			// Facing combines two flags, e.g. entry (0,0) and action (1,1) gives RIGHT because 0 <
			// 1 and BACK because 0 < 1.3; the 0.3 margin counts near-level points as behind.
			Character.DIRECTION sitDirection = (Character.DIRECTION)(
								(fromPosition.x < toPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
								(fromPosition.y < toPosition.y + 0.3f ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT)
								);

			character.Direction = sitDirection;
			animeManager.Play( CharaAnime.Sitdown2 );
			float t = 0;
			float time = routineParam.actionTime;
			// Slides from the middle to the action point over actionTime. The last step's t / time
			// can pass 1, which Vector3.Lerp clamps, and the SetPosition after the loop pins the
			// exact end.
			while( t < time ) {
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
				yield return null;
			}
			animeManager.PlayLoop( CharaAnime.Sit2 );
			SetPosition( toPosition );
			// The sit length is drawn between minSitTime and maxSitTime, and an abort request can
			// cut it short.
			WaitForSecondWithRequestingAbort( Random.Range( routineParam.minSitTime, routineParam.maxSitTime ) );

			yield return null;

			// sit back
			SetLookDirection( fromPosition );
			animeManager.Play( CharaAnime.Situp2 );
			t = 0f;
			// The return slide takes actionStartTiming seconds, not actionTime.
			time = routineParam.actionStartTiming;
			while( t < time ) {
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( toPosition, middlePosition, t / time ) );
				yield return null;
			}
			SetPosition( middlePosition );
			playing = false;

			GotoWalkLinerNoNormalize( fromPosition );
			yield return null;

		} else {

			// poll state touch

			KeepGotoNoNormalize( middlePosition );
			yield return null;

			// The shadow is hidden for the sideways pose and restored after the return slide
			// below.
			this.HideShadow();

			Character.DIRECTION sitDirection = (Character.DIRECTION)(
								(fromPosition.x < toPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
								(fromPosition.y < toPosition.y + 0.3f ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT)
								);

			character.Direction = sitDirection;

			animeManager.Play( CharaAnime.Sitdown2 );
			float t = 0;
			float time = routineParam.actionTime;
			while( t < time ) {
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
				yield return null;
			}
			SetPosition( toPosition );
			int count = 0;
			int limitCount = 10;
			// Up to ten rounds, each with a 60% chance of a 2.5-second SitSide loop and otherwise
			// one hand-shake animation; an abort request is checked only at the start of each
			// round.
			while( count < limitCount ) {
				if( RequestingAbort() ) {
					break;
				}
				if( Random.value < 0.6f ) {
					float nowTime = 0f;
					float endTime = 2.5f;
					animeManager.PlayLoop( CharaAnime.SitSide );
					while( nowTime < endTime ) {
						nowTime += Time.deltaTime;
						yield return null;
					}
				} else {
					PlayAnimeAsync( CharaAnime.SitSide_ShakeHand );
					yield return null;
				}
				count++;
			}


			// sit back
			SetLookDirection( fromPosition );
			animeManager.Play( CharaAnime.Situp2 );
			t = 0;
			time = routineParam.actionStartTiming;
			while( t < time ) {
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( toPosition, middlePosition, t / time ) );
				yield return null;
			}
			SetPosition( middlePosition );
			this.RestoreShadow();
			playing = false;

			GotoWalkLinerNoNormalize( fromPosition );
			yield return null;
		}
	}
	/// <summary>
	/// Spawns two copies of the ripple effect 0.5 units left and right of the given position,
	/// parents them to the decoration, and plays the ripple sound.
	/// </summary>
	void InstantiateRippleBesideNyanko( GameObject rippleeffect, Vector3 nyankoPosition )
	{

		GameObject rippleeffect_a = (GameObject)Object.Instantiate( rippleeffect );
		GameObject rippleeffect_b = (GameObject)Object.Instantiate( rippleeffect );
		rippleeffect_a.SetParent( decoparts.transform );
		rippleeffect_b.SetParent( decoparts.transform );


		rippleeffect_a.transform.position = nyankoPosition + new Vector3( -0.5f, 0f, 0f );
		rippleeffect_b.transform.position = nyankoPosition + new Vector3( 0.5f, 0f, 0f );

		EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Ripple, -1 );


	}
}
