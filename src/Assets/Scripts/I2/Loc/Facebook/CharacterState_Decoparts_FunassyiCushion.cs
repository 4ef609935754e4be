/** クッション用のステート */
public class CharacterState_Decoparts_FunassyiCushion : CharacterState_DecopartsBase {
	/// <summary>
	/// Set in DecopartsRoutine and read by OnFinished for the decoration's Finish call.
	/// </summary>
	FunassyiCushion.RoutineParam routineParam = null;

	public CharacterState_Decoparts_FunassyiCushion( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_FunassyiCushion )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// The shadow is restored after the base finish, before the decoration is finished.
		RestoreShadow();
		if(decoparts != null){
			((FunassyiCushion)decoparts).Finish(routineParam.useFlag);
		}
	}

	/** デコパーツ演出 */
	protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (FunassyiCushion.RoutineParam)param_;
		UnityEngine.Vector3 basePosition = decoparts.transform.localPosition;
		FunassyiCushion cushion = decoparts.GetComponent<FunassyiCushion>();
		UnityEngine.Vector3 fromPosition = basePosition + routineParam.entryPoint;
		UnityEngine.Vector3 toPosition = basePosition + routineParam.actionPoint;
		// As with the chair, the dive starts from a point between entry and action set by
		// actionStartTiming.
		UnityEngine.Vector3 middlePosition = UnityEngine.Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);

		// 移動開始位置に移動する.
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		SetLookDirection(toPosition);
		// The arc height comes from the param's diveJumpHeight times JumpVector, at the midpoint
		// between start and cushion.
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
				// The clip switches from Jump2 to Dive once progress passes action2StartTiming.
				if(actionStartTiming < rateTime){
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}
			}
			SetPosition(bezier.GetPointAtTime(rateTime));
			yield return null;
		}
		// The sound and dust mark the landing on the cushion.
		cushion.PlaySE();
		if(cushion != null){
			cushion.EmmitDustParticle();
		}
		middlePosition = fromPosition + routineParam.diveLandingOffset;
		// Places the character exactly on the cushion, since the loop can stop short of progress
		// 1.
		SetPosition(toPosition);
		// Lies on the cushion for a random time between minSitTime and maxSitTime.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;
		PlayAnimeAsync(CharaAnime.Tumble2);
		yield return null;

		// 出入り口に移動する.
		SetLookDirection(fromPosition);
		// Unlike the chair, the cushion is left by jumping straight back to the entry point.
		PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}
}
