/** 椅子用のステート */
public class CharacterState_Decoparts_FunassyiChair : CharacterState_DecopartsBase {
	/// <summary>
	/// Set in DecopartsRoutine and read by OnFinished for the decoration's Finish call.
	/// </summary>
	FunassyiChair.RoutineParam routineParam = null;

	public CharacterState_Decoparts_FunassyiChair( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_FunassyiChair )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if(decoparts != null){
			((FunassyiChair)decoparts).Finish(routineParam.useFlag);
		}
	}

	/** デコパーツ演出 */
	protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// All points are offsets from the decoration's local position.
		routineParam = (FunassyiChair.RoutineParam)param_;
		UnityEngine.Vector3 basePosition = decoparts.transform.localPosition;
		FunassyiChair chair = decoparts.GetComponent<FunassyiChair>();
		UnityEngine.Vector3 fromPosition = basePosition + routineParam.entryPoint;
		UnityEngine.Vector3 toPosition = basePosition + routineParam.actionPoint;
		// The approach point lies between entry and action, placed by actionStartTiming; 0.5 puts
		// it halfway.
		UnityEngine.Vector3 middlePosition = UnityEngine.Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);

		// 左右の位置に移動する.
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		if(routineParam.actionType == FunassyiChair.ActionType.Sit){
			UnityEngine.Vector3 sitPosition = toPosition;
			// The character faces LEFT|UP when it comes from smaller x than the seat, and RIGHT|UP
			// otherwise.
			Character.DIRECTION sitDirection = ((fromPosition.x < sitPosition.x)?Character.DIRECTION.LEFT:Character.DIRECTION.RIGHT) | Character.DIRECTION.UP;
			character.Direction = sitDirection;
			chair.PlaySE();
			animeManager.Play(CharaAnime.Sitdown);
			// t can pass the duration on the last frame, but Vector3.Lerp clamps its fraction to
			// 1, so the character ends on the seat.
			for(float t = 0.0f, time = routineParam.actionTime; t < time; ){
				t += UnityEngine.Time.deltaTime;
				SetPosition(UnityEngine.Vector3.Lerp(middlePosition, sitPosition, t / time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit);
		}else if(routineParam.actionType == FunassyiChair.ActionType.Dive){
			SetLookDirection(toPosition);
			// The dive arc's control point is the midpoint raised by JumpVector times
			// diveJumpHeight.
			Bezier2 bezier = new Bezier2(
				middlePosition,
				(toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight,
				toPosition
			);
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			animeManager.Play(CharaAnime.Jump2);
			float limit = routineParam.actionTime;
			bool switchAnime = false;
			float actionStartTiming = routineParam.action2StartTiming;
			for(float t = 0.0f; t < limit; t += UnityEngine.Time.deltaTime){
				float rateTime = UnityEngine.Mathf.Clamp01(t / limit);
				if(switchAnime == false)
				{
					// The animation switches to Dive once, when progress passes
					// action2StartTiming; 0.6 switches at 60% of actionTime.
					if(actionStartTiming < rateTime){
						animeManager.Play(CharaAnime.Dive);
						switchAnime = true;
					}
				}
				SetPosition(bezier.GetPointAtTime(rateTime));
				yield return null;
			}
			if(chair != null){
				chair.EmmitDustParticle();
			}
			// After a dive, the stand-up slide ends at the entry point plus diveLandingOffset
			// instead of the approach point.
			middlePosition = fromPosition + routineParam.diveLandingOffset;
		}
		// Both action types end placed exactly on the action point before the random sit time.
		SetPosition(toPosition);
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;
		// Faces left or right toward the entry point for the stand-up.
		SetLookDirectionLR(fromPosition);
		animeManager.Play(CharaAnime.Situp);
		// The character slides from the seat back to middlePosition over situpTime, then is placed
		// on it exactly.
		for(float t = 0.0f, time = routineParam.situpTime; t < time; ){
			t += UnityEngine.Time.deltaTime;
			SetPosition(UnityEngine.Vector3.Lerp(toPosition, middlePosition, t / time ));
			yield return null;
		}
		SetPosition(middlePosition);

		// 入場位置に向かって移動する.
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
