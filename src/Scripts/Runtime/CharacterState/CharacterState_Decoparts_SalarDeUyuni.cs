/*
 * Walks a character to a middle point beside a SalarDeUyuni decoration. There it turns the
 * decoration's mask on and jumps along an arc to the action point while fading in a child sprite
 * named Reflection. The character holds a randomly chosen pose for a random time. It then fades
 * the reflection out, jumps back along a mirrored arc to the entry point and turns the mask off.
 * The three positions and the reflection sprite are fields so the two jump coroutines can share
 * them with DecopartsRoutine. OnFinished and OnDecopartsMoving call Finish with useFlag, and
 * OnDecopartsMoving also turns the mask off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SalarDeUyuni : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set only in DecopartsRoutine. Until then it is null, which the checks in OnFinished and
	/// OnDecopartsMoving depend on.
	/// </summary>
	private SalarDeUyuni uyuni;
	private SalarDeUyuni.RoutineParam routineParam;
	private Vector3 fromPosition;
	private Vector3 middlePosition;
	private Vector3 actionPosition;
	private exSprite reflection;
	/// <summary>
	/// Alpha 0.63 is the reflection's faded-in level. invisibleColor keeps the same white at zero
	/// alpha, so Lerp between the two changes only alpha.
	/// </summary>
	private Color visibleColor = new Color(1f ,1f ,1f, 0.63f);
	private Color invisibleColor = new Color(1f,1f,1f, 0f);

	public CharacterState_Decoparts_SalarDeUyuni (Character chara, CharacterAnimeManager anime)
		: base (chara, anime, CharacterState.Decoparts_SalarDeUyuni) {}

	public override void OnFinished ()
	{
		base.OnFinished ();

		RestoreShadow ();

		if (this.uyuni != null) {
			this.uyuni.Finish (this.routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		if (this.uyuni != null) {
			uyuni.SetActiveMask (false);
			RestoreShadow ();
			this.uyuni.Finish (this.routineParam.useFlag);
		}
		RunAsyncAndBlockedResume (base.OnDecopartsMoving ());
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine (System.Object param_, bool resumed)
	{
		// 情報取得
		this.uyuni = (SalarDeUyuni)this.decoparts;
		this.routineParam = (SalarDeUyuni.RoutineParam)param_;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		this.fromPosition = basePosition + this.routineParam.entryPoint;
		this.middlePosition = basePosition + this.routineParam.middlePoint;
		this.actionPosition = basePosition + this.routineParam.actionPoint;
		// Found by child name on each run; both jump coroutines write its color.
		reflection = character.gameObject.transform.FindChild ("Reflection").GetComponent<exSprite> ();

		GotoWalkLinerNoNormalize (this.middlePosition);
		yield return null;

		// 移動終了時の処理
		uyuni.SetActiveMask (true);
		animeManager.SetActiveShadow (false);
		RunAsyncAndBlockedResume (_ReflectionJumpTo ());
		yield return null;

		// 以下アニメ再生部分
		int animNum = UnityEngine.Random.Range (0, 6);
		// The int overload of Random.Range above excludes 6, so animNum is 0 to 5. Cases 0 to 3
		// each get one chance in six, and the default sig pose covers 4 and 5, two in six.
		float actionTime = UnityEngine.Random.Range (this.routineParam.minActionTime, this.routineParam.maxActionTime);
		switch(animNum) {
		case 0:
			animeManager.PlayLoop (CharaAnime.ReflectionWaitFront);
			WaitForSecondWithRequestingAbort (actionTime);
			yield return null;
			break;
		case 1:
			animeManager.PlayLoop (CharaAnime.ReflectionGlad);
			WaitForSecondWithRequestingAbort (actionTime);
			yield return null;
			break;
		case 2:
			animeManager.PlayLoop (CharaAnime.ReflectionCrouch);
			WaitForSecondWithRequestingAbort (actionTime);
			yield return null;
			break;
		case 3:
			PlayAnimeAsync (CharaAnime.ReflectionSleepBegin, false);
			yield return null;
			
			animeManager.PlayLoop (CharaAnime.ReflectionSleeping);
			WaitForSecondWithRequestingAbort (actionTime);
			yield return null;
			
			PlayAnimeAsync (CharaAnime.ReflectionSleepEnd, false);
			yield return null;
			break;
		default:
			PlayAnimeAndWaitTime (CharaAnime.ReflectionSigPoseReserve, false);
			yield return null;
			animeManager.PlayLoop (CharaAnime.ReflectionSigPose);
			// The sig pose holds for a third of the drawn time, so 6 seconds becomes 2.
			WaitForSecondWithRequestingAbort (actionTime / 3);
			yield return null;
			
			PlayAnimeAndWaitTime (CharaAnime.ReflectionSigPoseReserve, false);
			yield return null;
			break;
		}

		// 終了時の挙動
		SetLookDirection (this.middlePosition);
		// The shadow is hidden again for the return jump and shown once the jump lands.
		animeManager.SetActiveShadow (false);
		RunAsyncAndBlockedResume (_ReflectionJumpFrom ());
		yield return null;

		uyuni.SetActiveMask (false);
		this.GotoWalkLinerNoNormalize (this.fromPosition);
		yield return null;
	}

	private IEnumerator _ReflectionJumpTo () {
		// The control point is the midpoint raised by twice Character.JumpVector. A middle point
		// of (0,0,0) and an action point of (4,0,0) give (2,0,0) plus 2·JumpVector.
		Bezier2 bezier = new Bezier2 (middlePosition, (middlePosition + actionPosition) * 0.5f + Character.JumpVector * 2f, actionPosition);
		// Both branches pick the same side unless the two x values are equal, in which case turned
		// gives RIGHT and unturned gives LEFT.
		if (uyuni.IsTurned ()) {
			character.Direction = ((middlePosition.x > actionPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | Character.DIRECTION.BACK);
		} else {
			character.Direction = ((middlePosition.x < actionPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.BACK);
		}
		PlayAnimeAsync (CharaAnime.Jump1, false);
		yield return null;

		if (uyuni.IsTurned()) {
			character.Direction = ((middlePosition.x > actionPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | Character.DIRECTION.BACK);
		} else {
			character.Direction = ((middlePosition.x < actionPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.BACK);
		}
		animeManager.Play (CharaAnime.Jump2);
		// The flight lasts exactly one play of Jump2, so the arc and the animation end together.
		float limit = animeManager.GetAnimeLength (CharaAnime.Jump2);
		float now = 0.0f;
		while (now < limit) {
			SetPosition (bezier.GetPointAtTime (now / limit));
			now += Time.deltaTime;
			yield return null;
		}

		// now/limit only reaches values below 1 in the loop, so the curve is sampled at 1 here to
		// land exactly on actionPosition.
		SetPosition (bezier.GetPointAtTime (1.0f));
		yield return null;

		animeManager.SetActiveShadow (true);
		animeManager.PlayLoop (CharaAnime.ReflectionHalfSittingBack);
		float alphaSpeed = this.routineParam.colorAlphaSpeed;
		float time = 0.0f;
		// colorAlphaSpeed serves as a duration in seconds. Zero or less skips the fade and leaves
		// the color unchanged.
		while (time < alphaSpeed) {
			reflection.color = Color.Lerp(invisibleColor, visibleColor, time / alphaSpeed);
			time += Time.deltaTime;
			yield return null;
		}
	}

	private IEnumerator _ReflectionJumpFrom () {
		Bezier2 bezier = new Bezier2 (actionPosition, (actionPosition + fromPosition) * 0.5f + Character.JumpVector * 2f, fromPosition);
		if(uyuni.IsTurned ()) {
			character.Direction = ((fromPosition.x > actionPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.FRONT);
		} else {
			character.Direction = ((fromPosition.x < actionPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | Character.DIRECTION.FRONT);
		}
		// The reflection fades out while ReflectionJumpFront1 plays, before the character leaves
		// the ground.
		animeManager.Play (CharaAnime.ReflectionJumpFront1);
		float alphaSpeed = this.routineParam.colorAlphaSpeed;
		float time = 0.0f;
		while (time < alphaSpeed) {
			reflection.color = Color.Lerp(visibleColor, invisibleColor, time / alphaSpeed);
			time += Time.deltaTime;
			yield return null;
		}
		if(uyuni.IsTurned ()) {
			character.Direction = ((fromPosition.x > actionPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.FRONT);
		} else {
			character.Direction = ((fromPosition.x < actionPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | Character.DIRECTION.FRONT);
		}
		animeManager.Play (CharaAnime.Jump2);
		float limit = animeManager.GetAnimeLength (CharaAnime.Jump2);
		float now = 0.0f;
		while (now < limit) {
			SetPosition (bezier.GetPointAtTime (now / limit));
			now += Time.deltaTime;
			yield return null;
		}
		animeManager.SetActiveShadow (true);
		// Snaps to the end point, since the flight loop stops short of t = 1.
		SetPosition (fromPosition);
		PlayAnimeAsync (CharaAnime.Jump3, false);
		yield return null;
	}
}
