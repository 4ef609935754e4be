/*
 * Drives a character through a rocking-reindeer decoration. It turns to face the jump point and
 * jumps there. For a RIDING action it then plays the ride animation, registers with the
 * RockingReindeer component and follows that component's per-frame transform for a random sitting
 * time. It then jumps off to the exit point and plays one of two closing animations.
 * DecopartsRoutine caches routineParam and rockingReindeer; OnFinished later uses both to call
 * GetOff and Finish, and OnDecopartsMoving runs OnFinished before returning the base moving
 * routine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_RockingReindeer : CharacterState_DecopartsBase
{
	/// <summary>
	/// Kept from the routine's parameter so OnFinished can hand the same object back to GetOff and
	/// Finish.
	/// </summary>
	private RockingReindeer.RoutineParam routineParam;
	private RockingReindeer rockingReindeer;
	
	public CharacterState_Decoparts_RockingReindeer (Character chara, CharacterAnimeManager anime)
		: base (chara, anime, CharacterState.Decoparts_RockingReindeer) {}
	
	/// <summary>
	/// Puts shadow, rotation and both progress flags back, then, when a decoration is attached,
	/// calls GetOff before Finish on the reindeer.
	/// </summary>
	public override void OnFinished ()
	{
		base.OnFinished ();
		animeManager.SetActiveShadow (true);
		RestoreShadow ();
		SetRotate (0f);

		Landing = false;
		Exit = false;

		if (this.decoparts != null) {
			rockingReindeer.GetOff (this.routineParam);
			rockingReindeer.Finish (this.routineParam);
		}
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		animeManager.SetActiveShadow (true);
		RestoreShadow ();
		SetRotate (0f);
		Exit = false;
		Landing = false;
		OnFinished ();
		// The base enumerator is returned rather than iterated here, so whoever called this method
		// runs it.
		return base.OnDecopartsMoving ();
	}

	private RockingReindeerManager.CharaTransform _GetTransform () {
		return this.rockingReindeer.GetCatTransform (routineParam);
	}

	/// <summary>
	/// Landing turns true once the character is seated on the reindeer, and Exit turns true when
	/// the exit jump begins; both reset in OnFinished.
	/// </summary>
	public bool Landing { get; private set; }
	public bool Exit { get; private set; }

	protected override IEnumerator DecopartsRoutine (System.Object param_, bool resumed)
	{
		this.routineParam = (RockingReindeer.RoutineParam)param_;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		this.rockingReindeer = this.decoparts.GetComponent<RockingReindeer> ();
		Vector3 fromPosition = basePosition + this.routineParam.entryPoint;
		Vector3 jumpPosition = basePosition + this.routineParam.jumpPoint;
		Vector3 exitPosition = basePosition + this.routineParam.exitPoint;
		Vector3 toPosition = basePosition + this.routineParam.actionPoint;
		// Turning the reindeer swaps front and back. With fromPosition.x 5 and jumpPosition.x 2
		// the character faces LEFT|BACK when turned and LEFT|FRONT otherwise.
		if (rockingReindeer.IsTurned ()) {
			character.Direction = ((fromPosition.x > jumpPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | (fromPosition.x > jumpPosition.x ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT));
		} else {
			character.Direction = ((fromPosition.x > jumpPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | (fromPosition.x > jumpPosition.x ? Character.DIRECTION.FRONT : Character.DIRECTION.BACK));
		}
		animeManager.SetActiveShadow (false);
		PlayJumpMotionAsync (jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		// Other action types skip the ride entirely and go straight to the exit jump without
		// setting Landing.
		if (this.routineParam.actionType == RockingReindeer.ActionType.RIDING) {
			Character.DIRECTION sitDirection = ((fromPosition.x < toPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | Character.DIRECTION.FRONT);
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Ride);
			yield return null;
			SetPosition (toPosition);
			rockingReindeer.GetOn (this, routineParam);
			Landing = true;
			float t = 0f;
			// Random.Range with float bounds can return either end. The loop below also stops
			// early once an abort is requested.
			float sitTime = UnityEngine.Random.Range (this.routineParam.minSitTime, this.routineParam.maxSitTime);
			while (t < sitTime && !RequestingAbort()) {
				PlayLoop (CharaAnime.Ride);
				// Each frame copies the reindeer's current position and rotation for the
				// character, so the rider rocks with it.
				var trans = _GetTransform ();
				SetPosition (trans.position);
				SetRotate (trans.rotate);
				t += Time.deltaTime;
				yield return null;
			}
		}
		Exit = true;
		SetPosition(toPosition);
		SetRotate(0f);
		if (rockingReindeer.IsTurned()) {
			character.Direction = ((fromPosition.x > jumpPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | (fromPosition.x > jumpPosition.x ? Character.DIRECTION.FRONT : Character.DIRECTION.BACK));
		} else {
			character.Direction = ((fromPosition.x > jumpPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | (fromPosition.x > jumpPosition.x ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT));
		}
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		// Random.Range(0, 100) yields 0 to 99, so 0 to 59 pick GladMute, a 60 percent chance, and
		// the rest pick FarmCare.
		if(UnityEngine.Random.Range(0, 100) < 60)
		{
			PlayAnimeAsync(CharaAnime.GladMute, 3, false);
			yield return null;
		}else{
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
		}
	}
}
