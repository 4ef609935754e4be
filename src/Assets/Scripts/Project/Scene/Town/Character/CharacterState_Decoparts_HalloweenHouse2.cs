/*
 * Runs a character's visit to a Halloween house decoration as a coroutine: it stops the house's
 * own animation, opens the door, moves the character from the entry point to the threshold point
 * and on to the stay point, then closes the door, lights the room and sits. It then plays one tap
 * animation and a random number of stay animations, and walks the same path back out. The house is
 * reached by casting the base class's decoparts to HalloweenHouse2. Calls to
 * RequestLockAnimation(true) and RequestLockAnimation(false) bracket each door phase.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// ハロウィンハウスの滞在制御
/// </summary>
public class CharacterState_Decoparts_HalloweenHouse2 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set from the character's position at the start of DecopartsRoutine and restored by
	/// OnDecopartsMoving; until the routine has run it stays at the zero vector.
	/// </summary>
	Vector3 defaultPosition = Vector3.zero;

	//-----------------------------------------
	//
	// Publicメソッド群
	//
	//-----------------------------------------
	/// <summary>
	/// コンストラクター
	/// </summary>
	/// <param name="chara">キャラクタ</param>
	/// <param name="anime">アニメマネージャ</param>
	public CharacterState_Decoparts_HalloweenHouse2(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_DecoHouse)
	{

	}

	/// <summary>
	/// 当該制御での処理終了時の処理
	/// </summary>
	public override void OnFinished()
	{
		// The base cleanup runs before the house's Finish, and the null check skips Finish when no
		// decoration is attached.
		base.OnFinished();

		if (decoparts != null)
		{
			((HalloweenHouse2)decoparts).Finish();
		}
	}

	//-----------------------------------------
	//
	// Protected/Privateメソッド群
	//
	//-----------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		// Returns the character to the position saved when the visit began.
		SetPosition(defaultPosition);

		if (decoparts != null)
		{
			// Resets the house's scale and rotation to identity before its door state is reset.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

			//扉の状態をリセット
			((HalloweenHouse2)decoparts).ResetDoor();
		}

		//すぐに終わらないように、再帰的にコルーチンを起動させる
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	/// <summary>
	/// ハロウィンハウスの制御
	/// </summary>
	/// <param name="param_">パラメータ</param>
	/// <param name="resumed">レジューム再生中か</param>
	/// <returns>コルーチン</returns>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		//キャラに行動を行わせる
		//パラメータ
		HalloweenHouse2.RoutineParam routineParam = (HalloweenHouse2.RoutineParam)param_;
		//装飾品のスクリプト
		HalloweenHouse2 decoHouse = (HalloweenHouse2)decoparts;

		//開始位置を保存
		defaultPosition = GetPosition();

		//入口位置（絶対位置）
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		//境界位置（絶対位置）
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		//待機位置（絶対位置）
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;

		//キャラクターの見た目を部屋の外用のものにする
		UpdateCharacterDivision(true);

		//扉を開けるアニメーション（このアニメーションは振り向くためのコマンド）
		animeManager.Play(CharaAnime.Wait);
		// Gives the Wait animation half a second to turn the character before the door sequence
		// starts.
		yield return new WaitForSeconds(.5f);

		//扉の前に着いたら扉アニメ停止
		decoHouse.RequestLockAnimation(true);
		// Polls every frame until the house reports it has stopped animating, so OpenDoor never
		// starts over a running house animation.
		while (decoHouse.IsAnimating())
		{
			yield return null;
		}
		//扉を開ける
		decoHouse.OpenDoor();

		/*--------------------
		部屋の中へ移動
		--------------------*/
		//走りモーション
		animeManager.Play(CharaAnime.Run);

		//移動
		{
			// The final frame can push now past limit, for example limit 0.5 with 0.2-second
			// frames gives t of 0.4, 0.8, then 1.2, but Vector3.Lerp clamps t to 1, so the
			// character ends exactly on the target. If limit is zero or less the loop is skipped
			// and the character does not move.
			float now = 0.0f, limit = routineParam.thresholdPointReachTime;
			//境界地点まで移動
			while (now < limit)
			{
				//移動時間加算
				now += Time.deltaTime;

				//現在の時間から座標を出す
				Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);

				//座標設定
				SetPosition(position);

				yield return null;
			}
		}
		yield return null;

		//走りモーション
		animeManager.Play(CharaAnime.Run);

		//移動
		{
			float now = 0.0f, limit = routineParam.stayPointReachTime;
			//待機地点まで移動
			while (now < limit)
			{
				//移動時間加算
				now += Time.deltaTime;

				//現在の時間から座標を出す
				Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);

				//座標設定
				SetPosition(position);

				yield return null;
			}
		}
		yield return null;


		//扉を閉める
		decoHouse.CloseDoor();
		// The lock is released once the door is shut, so the house may animate again while the
		// character sits.
		decoHouse.RequestLockAnimation(false);

		//ライトを点ける
		playing = true;
		decoHouse.SetLight(true);

		//椅子に座る
		animeManager.Play(CharaAnime.Sit);

		//椅子に合わせて少し移動
		Vector3 sitDownPosition = character.transform.localPosition;
		//少し前へ
		sitDownPosition += Vector3.forward * .1f;
		// Moves 0.1 units forward to meet the chair; the matching 0.1 back step is taken before
		// standing up.
		SetPosition(sitDownPosition);

		//キャラクタの見え方を
		UpdateCharacterDivision(false);

		//最初の一回は必ず何かする
		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));

		yield return null;

		//一定回数、待機アニメーションを繰り返す
		int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
		while (stayCount > 0 && RequestingAbort() == false)
		{
			//待機アニメーションループ
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
			yield return null;

			//カウント消費
			stayCount--;
		}

		//扉の前に着いたら扉アニメ停止
		decoHouse.RequestLockAnimation(true);
		// Leaving waits both for the house animation to stop and for CanExitRoom to allow it.
		while (decoHouse.IsAnimating() || decoHouse.CanExitRoom() == false)
		{
			yield return null;
		}

		//椅子離れるモーションに合わせて少し移動
		Vector3 sitUpPosition = character.transform.localPosition;
		//少し後ろへ
		sitUpPosition += Vector3.back * .1f;
		SetPosition(sitUpPosition);


		//ライトを消す
		playing = false;
		decoHouse.SetLight(false);

		//扉を開ける
		decoHouse.OpenDoor();

		/*--------------------
		部屋の外へ移動
		--------------------*/
		//走りモーション
		animeManager.Play(CharaAnime.Run);

		//移動
		{
			// The exit reuses the entry durations in reverse order, so each leg takes as long as
			// it did on the way in.
			float now = 0.0f, limit = routineParam.stayPointReachTime;
			//境界地点まで移動
			while (now < limit)
			{
				//移動時間加算
				now += Time.deltaTime;

				//現在の時間から座標を出す
				Vector3 position = Vector3.Lerp(stayPosition, thresholdPosition, now / limit);

				//座標設定
				SetPosition(position);

				yield return null;
			}
		}
		yield return null;

		//位置をノーマライズする
		SetNormalizePosition();

		//走りモーション
		animeManager.Play(CharaAnime.Run);

		//移動
		{
			float now = 0.0f, limit = routineParam.thresholdPointReachTime;
			//入口地点まで移動
			while (now < limit)
			{
				//移動時間加算
				now += Time.deltaTime;

				//現在の時間から座標を出す
				Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, now / limit);

				//座標設定
				SetPosition(position);

				yield return null;
			}
		}
		yield return null;

		//扉の前に着いたら扉アニメ停止
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);

		//最後だけランダム
		switch(UnityEngine.Random.Range(0, 4))
		{
		// Range(0, 4) yields 0 to 3; a result of 3 matches no case, so no final animation plays.
		case 0:
			PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble, false);
			yield return null;

			// Tumble and Surprise are started one frame apart.
			PlayAnimeAsync(CharaAnime.Surprise, false);
			yield return null;

			break;
		}

	}

	/// <summary>
	/// タップされた時のアニメーションを再生して、終わるまで待つ
	/// </summary>
	/// <param name="animTime">アニメ</param>
	/// <returns>完了待ち</returns>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		HalloweenHouse2 decoHouse = (HalloweenHouse2)decoparts;

		float now = 0.0f, limit = animTime;

		//タップした時に再生される左右のコウモリ振る奴
		decoHouse.PlayTapAnimation();
		// Waits animTime after the tap animation starts, then one more second.
		while (now < limit)
		{
			now += Time.deltaTime;

			yield return null;
		}

		yield return new WaitForSeconds(1.0f);
	}

	/// <summary>
	/// 待機アニメーションを再生して、終わるまで待つ
	/// </summary>
	/// <param name="animTime">アニメ</param>
	/// <returns>完了待ち</returns>
	protected IEnumerator _StayAnimation(float animTime)
	{
		HalloweenHouse2 decoHouse = (HalloweenHouse2)decoparts;

		float now = 0.0f, limit = animTime;

		//待機アニメーションを再生
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;

			yield return null;
		}

		// The float overload includes both ends, so the extra pause is between 0.1 and 0.5
		// seconds.
		yield return new WaitForSeconds(UnityEngine.Random.Range(.1f, .5f));
	}

	/// <summary>
	/// キャラクターの番号・表示方向を更新する
	/// </summary>
	/// <param name="IsEnteringRoom">部屋に入るかどうか</param>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		// Outside the room the character shows its back, and inside it faces front. The same
		// TurnFlag picks opposite sides in the two views, so the character faces left on entry and
		// right when seated, or the reverse.
		if (IsEnteringRoom)
		{
			//キャラクターを後ろ向きに
			character.SetBack();

			if (objManager.TurnFlag)
			{
				//キャラクターを左向きに
				character.SetLeft();
			}
			else
			{
				//キャラクターを右向きに
				character.SetRight();
			}
		}
		else
		{
			//キャラクターを正面向きに
			character.SetFront();

			if (objManager.TurnFlag)
			{
				//キャラクターを右向きに
				character.SetRight();
			}
			else
			{
				//キャラクターを左向きに
				character.SetLeft();
			}
		}
	}

}
