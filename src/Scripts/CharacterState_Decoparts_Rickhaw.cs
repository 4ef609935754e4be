/*
 * Drives a character that shares a rickshaw with partners. DecopartsRoutine walks to the jump
 * point, registers with the rickshaw, and waits in _Wait until the partner count reaches 3, the
 * wait time runs out or an abort comes. With a rider assigned and more than one partner, it jumps
 * aboard. characterIndex 0 runs the pulling turns and keeps rickhaw.m_IsPlaying true meanwhile,
 * while indexes 1 and 2 sit until that flag drops. Afterwards it jumps back, releases its slot and
 * walks to the entry point. OnFinished and OnDecopartsMoving also release and finish the rickshaw.
 */
using UnityEngine;
public class CharacterState_Decoparts_Rickhaw : CharacterState_DecopartsBase {
	public CharacterState_Decoparts_Rickhaw (Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_Rickhaw) {}
	
	//  実行中に利用しない変数は使い終わったらnullにしてメモリリークに備える
	private Rickhaw rickhaw = null;
	/// <summary>
	/// Seat parameters for this character, kept so the release and finish calls can pass them back.
	/// </summary>
	private Rickhaw.RoutineParam param;

	// 状態が継続出来なくなった場合にも必ずこの関数が呼ばれる
	// 確実に開放したいメモリなどあったらここに書く
	public override void OnFinished() {
		base.OnFinished();
		if (rickhaw != null) {
			rickhaw.Release(this, param);
			rickhaw.Finish(param);
		}
	}
	
	private CharacterState_Decoparts_Rickhaw _GetPartner(){
		return rickhaw.GetPartner(param);
	}
	
	private int _GetPartnerCount(){
		return rickhaw.GetPartnerCount(param);
	}

	private System.Collections.IEnumerator _Wait() {
		animeManager.PlayLoop(CharaAnime.Wait);

		// Starts at 0, so the first frame already runs the summon and look-around step.
		float actionTimer = 0;
		float limit = rickhaw.maxWaitTime;

		Debug.Log("rickhaw.m_IsRiderAssign:" + rickhaw.m_IsRiderAssign);
		
		// 規定人数以上になっていれば待つ必要が無い
		while (! RequestingAbort() && 0 < limit && _GetPartnerCount() != 3) {
			float dt = UnityEngine.Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;

			if (actionTimer < 0) {
				// When GetGotoDecopartsChara() returns 0, CatController.GotoFreeCatToDecoparts is
				// called. Otherwise the negative overshoot shortens the remaining wait by half of
				// itself; for example, actionTimer -0.04 takes 0.02 off limit.
				if (decoparts.GetGotoDecopartsChara() == 0) {
					CatController.GotoFreeCatToDecoparts (objManager, false, 1);
				} else {
					limit += actionTimer * 0.5f;
				}

				// 土台が脱落していた場合、顔を左右に向ける処理を入れて寂しさ演出を行う
				if (actionTimer < 0) {
					// 存在可否チェックする必要はない
					if (decoparts.GetGotoDecopartsChara() == 0){
						CatController.GotoFreeCatToDecoparts(objManager, false, 1);
					}else{
						limit += actionTimer * 0.5f;
					}
					// Random left/right and front/back facing, repeated every waitActionInterval.
					character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
					character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
					actionTimer = rickhaw.waitActionInterval;
				}
			}

			yield return null;
		}

		// Ending the wait with no partner plays Heartbroken.
		if (_GetPartner() == null) {
			PlayAnimeAsync( CharaAnime.Heartbroken, 3 );
			yield return null;
		}
		
	}

	// 次の分岐を実行する
	// Requested-Aborting
	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed) {
		param = (Rickhaw.RoutineParam)param_;
		rickhaw = (Rickhaw)decoparts;
		
		playing = true;

		// Requested-Aborting
		if (! RequestingAbort()) {
			KeepGotoNoNormalize(param.jumpPoint);
			yield return null;

			// Registration happens only after the character arrives at the jump point.
			rickhaw.Assign(this, param);

			// ここまでで目標はrideAssignに引かれた時（CharaData.Statusを変更した時）に中断可

			RunAsyncAndBlockedResume(_Wait());
			yield return null;

			// Boarding needs a rider assignment and more than one partner; otherwise the character
			// goes straight to release and leaves.
			if (! RequestingAbort() && rickhaw.m_IsRiderAssign && _GetPartnerCount() > 1) {
				character.SetFront();
				SetLookDirection(decoparts.GetCenter());
				// 重複しているので冗長だけど念の為
				SetLookDirection(param.ridePoint);
				PlayJumpMotionAsync(param.ridePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
				
				// 重複しているので冗長だけど念の為
				SetPosition(param.ridePoint);
				// Indexes 1 and 2 are passengers: they sit down and stay until the puller clears
				// m_IsPlaying or an abort comes.
				if (param.characterIndex == 1 || param.characterIndex == 2) {
					SetLookDirection(decoparts.GetCenter());
					PlayAnimeAndMoveAsync(CharaAnime.Sitdown, param.ridePoint, animeManager.GetAnimeLength (CharaAnime.Sitdown));
					yield return null;

					animeManager.Play(CharaAnime.Sit);

					while (! RequestingAbort() && rickhaw.m_IsPlaying) {
						yield return null;
					}

					PlayAnimeAndMoveAsync(CharaAnime.Situp, param.ridePoint, animeManager.GetAnimeLength (CharaAnime.Situp));
					yield return null;

					yield return null;
				}
				else if(param.characterIndex == 0) {
					// Integer Random.Range excludes maxTurm, so minTurm 1 and maxTurm 4 give 1 to
					// 3 turns.
					int randomTurm = UnityEngine.Random.Range (param.minTurm, param.maxTurm);
					int turmCount = 0;
					while (turmCount < randomTurm) {
						// Each turn sets m_IsPlaying, which keeps passengers seated, and switches
						// IsOnRickhaw on for the standby and pulling loops.
						rickhaw.m_IsPlaying = true;
						SetLookDirection (param.lookPoint);
						character.SetFront ();
						PlayAnimeAsync (CharaAnime.HalfSitting);
						yield return null;
						WaitForSecondWithRequestingAbort (0.5f);
						yield return null;
						rickhaw.IsOnRickhaw (true);
						PlayLoop (CharaAnime.Standby_Rickshaw);
						WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (2.0f, 5.0f));
						yield return null;
						PlayLoop (CharaAnime.Rickshaw);
						WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (param.minSitTime, param.maxSitTime));
						yield return null;
						rickhaw.IsOnRickhaw (false);
						PlayAnimeAsync (CharaAnime.HalfSitting);
						yield return null;
						WaitForSecondWithRequestingAbort (0.5f);
						yield return null;
						PlayAnimeAsync (CharaAnime.FarmCare);
						yield return null;
						turmCount ++;
					}
					// Both flags are cleared after the last turn, which lets the passengers stand
					// up.
					rickhaw.IsOnRickhaw (false);
					rickhaw.m_IsPlaying = false;
				}

				SetLookDirection(param.jumpPoint);
				PlayJumpMotionAsync(param.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
			}

			Debug.Log("characharacharacharacharacharacharacharacharachara:" + param.characterIndex);
			rickhaw.Release(this, param);

			playing = false;
			GotoWalkLinerNoNormalize(param.entryPoint);
			yield return null;

		} else {
			// An abort before the start skips the rickshaw entirely: the character plays
			// Heartbroken and walks back to the entry point.
			playing = false;
			PlayAnimeAsync( CharaAnime.Heartbroken, 3 );
			yield return null;

			GotoWalkLinerNoNormalize(param.entryPoint);
			yield return null;
		}
	}

	// Requested-Aborting
	// Charaの制御をキャンセルできる間即時返り値を返し続ける
	protected override System.Collections.IEnumerator OnDecopartsMoving() {

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;

		// Releases and finishes the rickshaw after the base handling, as OnFinished does.
		if (rickhaw != null) {
			rickhaw.Release(this, param);
			rickhaw.Finish(param);
		}
		yield return null;
	}
}
