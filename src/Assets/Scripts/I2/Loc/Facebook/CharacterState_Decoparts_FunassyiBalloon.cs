/*
 * Makes a character ride a FunassyiBalloon decoration with a partner. DecopartsRoutine walks to
 * the jump point, registers with the balloon through Assign, and runs _Wait, which calls a free
 * cat over until GetPartner returns one, time runs out, or an abort is requested. If still not
 * aborted, the character jumps onto the ride point and follows the balloon's height while the
 * "BalloonAnimation" clip plays, with one celebration about 10 s in, then jumps back down and
 * walks to the entry point. OnFinished and OnDecopartsMoving unregister with Release and end the
 * decoration's use with Finish.
 */
using System.Collections;

public class CharacterState_Decoparts_FunassyiBalloon : CharacterState_DecopartsBase {
	/// <summary>
	/// Assigned at the start of DecopartsRoutine; a null value makes OnFinished and
	/// OnDecopartsMoving skip the release.
	/// </summary>
	private FunassyiBalloon bal;
	private FunassyiBalloon.RoutineParam param;
	private UnityEngine.Vector3 defaultPosition = UnityEngine.Vector3.zero;

	public CharacterState_Decoparts_FunassyiBalloon( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_FunassyiBalloon )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if(bal != null){
			bal.Release(this, param);
			bal.Finish(param);
		}
	}

	CharacterState_Decoparts_FunassyiBalloon _GetPartner()
	{
		// The balloon decides the partner from the param this state registered with Assign.
		return bal.GetPartner(param);
	}

	IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		float actionTimer = 0.0f;
		// The total wait is capped by the balloon's maxWaitTime.
		float limit = bal.maxWaitTime;
		while(_GetPartner() == null && RequestingAbort() == false && limit > 0.0f){
			float dt = UnityEngine.Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			// actionTimer starts at 0, so the first frame already acts. Each act happens once the
			// timer has been counted below zero.
			if(actionTimer < 0.0f){
				// When no cat is heading for the decoration, one free cat is sent over. Otherwise
				// the limit changes by half the timer overshoot, which is negative: an overshoot
				// of -0.02 s lowers the limit by 0.01 s.
				if(decoparts.GetGotoDecopartsChara() == 0){
					CatController.GotoFreeCatToDecoparts(objManager, false, 1);
				}else {
					limit += actionTimer * 0.5f;
				}
				if(actionTimer < 0.0f){
					if(decoparts.GetGotoDecopartsChara() == 0){
						CatController.GotoFreeCatToDecoparts(objManager, false, 1);
					}else {
						limit += actionTimer * 0.5f;
					}
					character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
					character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
					// Random facing, and the timer is rearmed for the next waitActionInterval.
					actionTimer = bal.waitActionInterval;
				}
			}
			yield return null;
		}
		// Running out of time or aborting with no partner ends in the heartbroken animation.
		if(_GetPartner() == null){
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
		}
	}

	/** デコパーツ演出 */
	protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed)
	{
		param = (FunassyiBalloon.RoutineParam)param_;
		bal = (FunassyiBalloon)decoparts;
		playing = true;
		defaultPosition = GetPosition();	// 固定した方が安心！
		UnityEngine.Animation balloonAnimation = param.balloonAnimation;
		UnityEngine.Transform balloonObjects = param.balloonObjects;
		// The ride only starts if the balloon clip is not already playing; otherwise the else
		// branch leaves disappointed.
		if(balloonAnimation.IsPlaying("BalloonAnimation") == false && RequestingAbort() == false){
			// 風船さん待ちポジションへ向かう
			KeepGotoNoNormalize(param.jumpPoint);
			yield return null;

			// 必要分の処理を待機コルーチンから行う
			bal.Assign(this, param);
			// Assign comes before the wait so that the partner lookup in _Wait can find this
			// state.
			RunAsyncAndBlockedResume(_Wait());
			yield return null;
			if(RequestingAbort() == false){
				character.SetFront();
				SetLookDirection(decoparts.GetCenter());
				PlayJumpMotionAsync(param.ridePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
				SetPosition(param.ridePoint);
				PlayLoop(CharaAnime.Wait);

				// 風船いきます！
				balloonAnimation.Play("BalloonAnimation");

				// The ride point height serves as the lower bound for following the balloon.
				UnityEngine.Vector3 charadefaultPosition = GetPosition();
				float actionTimer = 0.0f;
				float gladTimer = 10.0f;
				bool gladFlag = true;
				exSprite balSprite = bal.GetComponent<exSprite>();
				while(balloonAnimation.IsPlaying("BalloonAnimation") == true){
					// The character's y follows the balloon plus charaOffset, kept between the
					// ride height and three units above the balloon. With a ride y of 0, a balloon
					// y of 2 and an offset of 1, clamp(3, 0, 5) gives 3.
					UnityEngine.Vector3 newPosition = new UnityEngine.Vector3(charadefaultPosition.x, UnityEngine.Mathf.Clamp(balloonObjects.position.y + param.charaOffset, charadefaultPosition.y, balloonObjects.position.y+3.0f), charadefaultPosition.z);
					if(balSprite != null){
						// The decoration sprite's offset follows the balloon's local height plus
						// one.
						balSprite.offset = new UnityEngine.Vector2(0.0f, balloonObjects.localPosition.y + 1.0f);
					}
					SetPosition(newPosition);
					float dt = UnityEngine.Time.deltaTime;
					actionTimer -= dt;
					gladTimer -= dt;
					// The facing is re-rolled every waitActionInterval plus one second.
					if(actionTimer < 0.0f){
						character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
						character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
						actionTimer = bal.waitActionInterval + 1.0f;
					}
					// gladFlag makes the celebration happen once per ride, after 10 s of
					// animation.
					if(gladFlag == true && gladTimer < 0.0f){
						// Only the character with index 0 plays the sound, so a pair riding
						// together triggers it once.
						if(param.characterIndex == 0){
							bal.PlaySE();
						}
						// Random.Range(0,5) returns 0 to 4: head-banging and pose each come up one
						// time in five, and GladMute takes the other three.
						switch(UnityEngine.Random.Range(0,5)){
							case 0:{
								PlayAnimeAsync(CharaAnime.FunassyiHeadBangingNyanko);
								break;
							}
							case 1:{
								PlayAnimeAsync(CharaAnime.FunassyiPoseNyanko);
								break;
							}
							default:{
								PlayAnimeAsync(CharaAnime.GladMute, 5);
								break;
							}
						}
						gladFlag = false;
						yield return null;
						PlayLoop(CharaAnime.Wait);
					}
					yield return null;
				}

				SetLookDirection(param.jumpPoint);
				character.SetBack();
				PlayJumpMotionAsync(param.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
			}
			playing = false;
			if(bal != null){
				// The lid is reset after the jump down, before the walk back.
				bal.LidSetDefault();
			}
			GotoWalkLinerNoNormalize(param.entryPoint);
			yield return null;
		}else {
			playing = false;
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
			GotoWalkLinerNoNormalize(param.entryPoint);
			yield return null;
		}
	}

		/** デコパーツ移動中 */
	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		// The base moving routine is started first; afterwards the state is released from the
		// balloon and the balloon is reset.
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		playing = false;
		if(bal != null){
			bal.Release(this, param);
			bal.Finish(param);
			bal.LidSetDefault();
		}
		yield return null;
	}
}
