/// <summary>
/// Walks a character into a pumpkin wagon and back out. DecopartsRoutine waits in front of the
/// wagon, locks the wagon's animation and waits for it to go idle, opens the door, and jumps in
/// with the shadow hidden. The character then sits at the stay point while a random number of stay
/// animations play. Leaving repeats the lock, waits until the wagon is idle and allows exit, jumps
/// out to the entry point and ends with a random reaction. OnDecopartsMoving and OnFinished restore
/// the recorded position, the wagon's transform and door, and the shadow.
/// </summary>
public class CharacterState_Decoparts_PumpkinWagon : CharacterState_DecopartsBase {
	public CharacterState_Decoparts_PumpkinWagon (Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_PumpkinWagon) {}

	//  実行中に利用しない変数は使い終わったらnullにしてメモリリークに備える
	private UnityEngine.Vector3 defaultPosition = UnityEngine.Vector3.zero;

	// 状態が継続出来なくなった場合にも必ずこの関数が呼ばれる
	// 確実に開放したいメモリなどあったらここに書く
	public override void OnFinished() {
		base.OnFinished();
		
		if (decoparts != null) {
			((PumpkinWagon)decoparts).Finish();
			// The shadow is shown again because the routine hides it during each jump through the
			// door.
			animeManager.SetActiveShadow(true);
		}
	}

	// Requested-Aborting
	// Charaの制御をキャンセルできる間即時返り値を返し続ける
	protected override System.Collections.IEnumerator OnDecopartsMoving() {
		// やめるためにbeginPositionを渡す
		SetPosition(defaultPosition);
		
		// 万が一対話中排斥された場合に初期値に戻す動作を入れている
		// これが不完全の為に起きる不具合は再入時のResetDoor()で解消するようにした
		if (decoparts != null) {
			decoparts.transform.localScale = UnityEngine.Vector3.one;
			decoparts.transform.localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0, 0, 0));
			((PumpkinWagon)decoparts).ResetDoor();
		}
		
		// 影を戻した後の行動規定を実行する場合は継続する
		// abortFromTransitionによる制御を受ける
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed) {
		// 渡された引数をキャストする
		// DecopartsManager側で作成して渡した引数と同値のため、キャストして安全
		PumpkinWagon.RoutineParam routineParam = (PumpkinWagon.RoutineParam)param_;
		
		PumpkinWagon decoHouse = (PumpkinWagon)decoparts;
		
		// 行動前にDecopartsパラメータを記録する
		defaultPosition = GetPosition();
		
		// All four points are offsets from the wagon's local position at the moment the routine
		// starts.
		UnityEngine.Vector3 entryPosition     = decoparts.transform.localPosition + routineParam.entryPoint;
		UnityEngine.Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		UnityEngine.Vector3 landingPosition   = decoparts.transform.localPosition + routineParam.landingPoint;
		UnityEngine.Vector3 stayPosition      = decoparts.transform.localPosition + routineParam.stayPoint;
		
		// ひたすら一方通行の為、move毎に_Back()と_Front()呼び出すことで足りる
		UpdateCharacterDivision(true);
		
		// 玄関前で待機姿勢
		animeManager.Play(CharaAnime.Wait);
		yield return new UnityEngine.WaitForSeconds(0.5f);
		
		// Locks the wagon's animation and then waits for any running animation to end before the
		// door opens; the lock is released after the door closes again.
		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating()) {
			yield return null;
		}
		
		decoHouse.OpenDoor();
		SetLookDirection(stayPosition);
		// The shadow stays hidden for the jump through the door and comes back once the jump ends.
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(landingPosition, DEFAULT_JUMP_SPEED, 0.1f);
		yield return null;
		animeManager.SetActiveShadow(true);
		
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		
		playing = true;
		SetPosition(stayPosition);
		
		animeManager.Play(CharaAnime.Sit);
		UnityEngine.Vector3 sitDownPosition = character.transform.localPosition;
		// The seated spot is stayPosition moved 0.1 along Vector3.forward, because the character
		// was snapped to stayPosition just before.
		sitDownPosition += UnityEngine.Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		// From here the character faces front, on the side opposite to the one used while
		// entering.
		UpdateCharacterDivision(false);
		
		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
		
		yield return null;
		
		// Integer Random.Range excludes the maximum, so minStayCount 2 and maxStayCount 5 give 2
		// to 4 stays; an abort stops the loop early.
		int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
		while (stayCount > 0 && (! RequestingAbort())) {
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
			yield return null;
			stayCount--;
		}
		
		// 退部時のみ待機
		decoHouse.RequestLockAnimation(true);
		// Leaving also waits for CanExitRoom, not only for the animation to end.
		while (decoHouse.IsAnimating() || decoHouse.CanExitRoom() == false) {
			yield return null;
		}
		
		// Snaps back to the landing point inside the wagon so the exit jump starts from there.
		SetPosition(landingPosition);
		
		playing = false;
		decoHouse.OpenDoor();
		SetLookDirection(entryPosition);
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, 0.1f);
		yield return null;
		animeManager.SetActiveShadow(true);
		
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		
		// Values 0 to 3 are drawn but only 0, 1 and 2 have a case, so one time in four no reaction
		// plays.
		switch (UnityEngine.Random.Range(0, 4)) {
			case 0:
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
				break;
				
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
				break;
				
			case 2:
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
		}
	}
	
	protected System.Collections.IEnumerator _FirstStayAnimation(float animTime) {
		PumpkinWagon decoHouse = (PumpkinWagon)decoparts;
		float now  = 0;
		float limit = animTime;
		// Taps the wagon, waits animTime of accumulated frame time, then waits one more second.
		decoHouse.PlayTapAnimation();
		while (now < limit) {
			now += UnityEngine.Time.deltaTime;
			yield return null;
		}
		yield return new UnityEngine.WaitForSeconds(1.0f);
	}
	
	protected System.Collections.IEnumerator _StayAnimation(float animTime) {
		PumpkinWagon decoHouse = (PumpkinWagon)decoparts;
		float now  = 0;
		float limit = animTime;
		// Plays the wagon animation, waits animTime, then pauses a random 0.1 to 0.5 seconds
		// before the next stay.
		decoHouse.PlayAnimation();
		
		while (now < limit) {
			now += UnityEngine.Time.deltaTime;
			yield return null;
		}
		
		yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	// キャラの配置を決めてしまう
	private void UpdateCharacterDivision(bool IsEnteringRoom) {
		//・Entering (入るリクエスト中、ポジションは抜けたい方向の反対にありたい)
		//back
		//	 left(x=22)...Bedroom		left
		//	 right(x=-21.82)...Stairs	right
		// 
		//・Quitting (階下へ帰る方向にありたい)
		//front
		//	 left(x=22)...Stairs		right
		//	 right(x=-21.82)...Bedroom	left
		
		if (IsEnteringRoom) {
			// 帰りは後ろを向けば良い
			character.SetBack();
			// エントリーポイントの位置関係で決まる
			if (objManager.TurnFlag) {
				// objManager.TurnFlag picks the side. While entering, the character faces back,
				// and the side is the mirror of the one chosen when leaving.
				character.SetLeft();
			} else {
				character.SetRight();
			}
		} else {
			// 帰りは前を向けば良い
			character.SetFront();
			// Leaving faces front, with the left and right choice swapped relative to entering.
			if (objManager.TurnFlag) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		}
	}
}
