/*
 * Drives a character through a visit to a decorative house, keeping m_Param, defaultPosition and
 * m_Shadow shared between the routine, the finish hook and the move hook. DecopartsRoutine chooses
 * between two paths by the parameter's type. In chimney stay mode the shadow is hidden and the
 * character jumps along curved arcs to a seat and back. Otherwise it waits for the door, walks in,
 * sits through a random number of stay animations, waits until the house lets it leave and walks
 * out. OnFinished and OnDecopartsMoving restore the house and character from whatever point the
 * routine reached, using the fields it set when it started.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_DecoHouseRunning : CharacterState_DecopartsBase {
	/// <summary>
	/// Position recorded when the ordinary visit starts, which OnDecopartsMoving returns the
	/// character to; for a chimney house with a chimney parameter that is then overridden by the
	/// entry warp.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;
	/// <summary>
	/// Parameter from the last DecopartsRoutine call; its runtime type picks which Finish call
	/// OnFinished makes and whether OnDecopartsMoving warps to the entry point.
	/// </summary>
	private object m_Param;
	private exSprite m_Shadow;

	public CharacterState_Decoparts_DecoHouseRunning(
			Character chara, CharacterAnimeManager anime)
	: base(chara, anime, CharacterState.Decoparts_DecoHouseRunning) {
	}

	/// <summary>
	/// The house is told to finish, with the seat index when the stored parameter is a chimney one,
	/// and the shadow alpha that stay mode set to zero is made opaque again.
	/// </summary>
	public override void OnFinished() {
		base.OnFinished();

		//終了時にはデフォ位置に戻す
		if (decoparts != null) {
			if (m_Param is DecoHouseWithChimney.RoutineParam) {
				DecoHouseWithChimney.RoutineParam p = ((DecoHouseWithChimney.RoutineParam)m_Param);
				((DecoHouseWithChimney)decoparts).Finish(p.sitIndex);
			} else {
				((DecoHouse)decoparts).Finish();
			}
		}

		if (m_Shadow != null) {
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Used when the decoration is moved mid-visit: the character snaps back to its recorded start,
	/// the decoration's scale and rotation are cleared, the door is reset, and for a chimney house
	/// the character is placed at the entry point instead, before the base move handling runs
	/// through RunAsyncAndBlockedResume.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving() {
		//元の位置に戻す
		SetPosition(defaultPosition);
		//ローテーション初期化
		if (decoparts != null) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		//出入口をデフォルトに戻す
		if (decoparts is DecoHouseWithChimney) {
			((DecoHouseWithChimney)decoparts).ResetDoor();

			//ワープ先を変更する
			if (m_Param != null && m_Param is DecoHouseWithChimney.RoutineParam) {
				//ベース位置を取得
				Vector3 basePosition = decoparts.transform.localPosition;

				//ワープ位置変更
				DecoHouseWithChimney.RoutineParam a = ((DecoHouseWithChimney.RoutineParam)m_Param);
				// The entry point is an offset, so it is added to the house's current local
				// position.
				SetPosition(basePosition + a.entryPoint);
			}
		} else if (decoparts != null) {
			((DecoHouse)decoparts).ResetDoor();
		}

		//通常に移行
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		//パラメータを記憶
		m_Param = param_;

		//エンド型
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();
		// Stay mode needs both a chimney parameter and isStayMode; any other parameter is cast to
		// DecoHouse.RoutineParam and the decoration to DecoHouse, and a parameter of another type
		// raises InvalidCastException.
		if ((m_Param is DecoHouseWithChimney.RoutineParam)
				&& ((DecoHouseWithChimney.RoutineParam)param_).isStayMode) {
			//影を隠して処理を回す
			m_Shadow.color = new Color(1f, 1f, 1f, 0f);
			RunAsyncAndBlockedResume(_WithChimneyStayAnimation(((DecoHouseWithChimney.RoutineParam)param_)));

			yield return null;

		//通常型
		} else {
			//処理を開始
			DecoHouse.RoutineParam param = (DecoHouse.RoutineParam)param_;
			DecoHouse house = (DecoHouse)decoparts;

			//現在位置を記憶
			defaultPosition = GetPosition();
			// All three points are offsets from the house's local position; the way in is
			// threshold then stay point, the way out threshold then entry point.
			Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
			Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
			Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;

			//入室時のキャラクターを設定
			UpdateCharacterDivision(true);

			//ドアが開くまで待つ
			animeManager.Play(CharaAnime.Wait);
			// Half a second of idling, then the house animation is locked and the door opens only
			// after any running house animation has ended.
			yield return new WaitForSeconds(0.5f);
			house.RequestLockAnimation(true);
			while (house.IsAnimating()) {
				yield return null;
			}
			house.OpenDoor();

			//移動予約
			GotoRunningLinerNoNormalize(thresholdPosition);
			yield return null;
			GotoRunningLinerNoNormalize(stayPosition);
			yield return null;

			//ドアを閉じる
			house.CloseDoor();
			house.RequestLockAnimation(false);
			// playing is raised only once the door has closed behind the character and lowered
			// again just before it reopens.
			playing = true;

			//座り状態にセット
			animeManager.Play(CharaAnime.Sit);
			//少し下にする
			Vector3 sitDownPosition = character.transform.localPosition;
			// The 0.1 shift along z while seated is undone by the same amount before leaving, so
			// the net offset is zero.
			sitDownPosition += Vector3.forward * 0.1f;
			SetPosition(sitDownPosition);

			//入室終了のキャラクターを設定
			UpdateCharacterDivision(false);

			//入室時のアニメーションを残り時間ループ
			RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime));
			yield return null;	//一旦待つ。

			//滞在時間を決め、経過するまで使う
			int stayCount = UnityEngine.Random.Range(param.minStayCount, param.maxStayCount);
			while (stayCount > 0 && !RequestingAbort()) {
				RunAsyncAndBlockedResume(_StayAnimation(param.stayAnimTime));
				yield return null;
				--stayCount;
			}

			//移動処理を制御する
			house.RequestLockAnimation(true);

			//ドアが開くまで待つ
			while (house.IsAnimating() || !house.CanExitRoom()) {
				yield return null;
			}

			//少し上にする
			Vector3 sitUpPosition = character.transform.localPosition;
			sitUpPosition += Vector3.back * 0.1f;
			SetPosition(sitUpPosition);

			playing = false;
			house.OpenDoor();

			//移動予約
			GotoRunningLinerNoNormalize(thresholdPosition);
			yield return null;
			GotoRunningLinerNoNormalize(entryPosition);
			yield return null;

			//ドアを閉じる
			house.CloseDoor();
			house.RequestLockAnimation(false);

			//スポーン時の行動
			switch (UnityEngine.Random.Range(0, 4)) {
			//嬉しそうにする
			case 0:
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
				break;

			//草むしり
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
				break;

			//転ぶ
			case 2:
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
			}
		}
	}

	/**
	 * 演出時間を考慮したアニメーションをループさせるコルーチン(一回目)
	 */
	protected IEnumerator _FirstStayAnimation(float animTime) {
		DecoHouse house = (DecoHouse)decoparts;
		float now = 0.0f, limit = animTime;

		//スポーン時のアニメーションを再生
		house.PlayTapAnimation();

		// Elapsed time is summed from deltaTime, so a stayAnimTime of 2 runs about two seconds of
		// whole frames before the fixed one-second pause.
		while(now < limit) {
			now += Time.deltaTime;
			yield return null;
		}

		//1秒ほど待機する
		yield return new WaitForSeconds(1.0f);
	}

	/**
	 * 演出時間を考慮したアニメーションをループさせるコルーチン
	 */
	protected IEnumerator _StayAnimation(float animTime) {
		DecoHouse house = (DecoHouse)decoparts;
		float now = 0.0f, limit = animTime;

		//スポーン時のアニメーションを再生
		house.PlayAnimation();

		// Same timing as the first stay, but with the house's regular animation and a random pause
		// of 0.1 to 0.5 seconds that spaces out the repeats in the stay loop.
		while(now < limit) {
			now += Time.deltaTime;
			yield return null;
		}

		//0.1s～0.5秒ほど待機する
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	/**
	 * キャラクターの向きを修正する
	 */
	private void UpdateCharacterDivision(bool IsEnteringRoom) {
		//入室時
		if (IsEnteringRoom) {
			// Entering sets the back pose with the side chosen by TurnFlag; leaving sets the front
			// pose with the opposite side.
			character.SetBack();

			if (objManager.TurnFlag) {
				character.SetLeft();
			} else {
				character.SetRight();
			}

		//退室時
		} else {
			character.SetFront();

			if (objManager.TurnFlag) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		}
	}

	/**
	 * 滞在モードで処理を行うコルーチン
	 */
	private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param) {
		//補正を含む、ポイントを取得
		Vector3 basePosition = decoparts.transform.localPosition;
		// All points are offsets from the chimney house's local position read once at the start of
		// the stay.
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;
		Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;
		Vector3 sitPosition = basePosition + m_Param.sitPoint;

		//着地までの処理
		{
			// Three-point curve whose middle point is the midpoint of entry and landing raised by
			// twice Character.JumpVector.
			Bezier2 bz = new Bezier2(
				entryPosition,
				((entryPosition + sitLandPosition) * 0.5f) + Character.JumpVector * 2f,
				sitLandPosition
			);

			//入り口から着地位置まで移動
			//向きを調整
			character.Direction = (Character.DIRECTION)(
					(((entryPosition.x < sitLandPosition.x) ? 1 : 0) << 0) | (1 << 1)
			);

			//最初のジャンプアニメだけ再生
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			//向きを修正
			character.Direction = (Character.DIRECTION)(
					(((entryPosition.x < sitLandPosition.x) ? 1 : 0) << 0) | (1 << 1)
			);

			//ベジェ曲線に沿って移動開始
			animeManager.Play(CharaAnime.Jump2);
			{
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				float t = 0;
				// t runs over the Jump2 clip length and is normalised to 0..1; the last sample
				// falls short of 1, so the landing point is set after the loop. Example: a 0.5 s
				// clip at 60 fps samples up to about 0.98 of the curve, then snaps to 1.
				while (t < limit) {
					SetPosition(bz.GetPointAtTime(t / limit));
					t += Time.deltaTime;
					yield return null;
				}
			}
			//着地させておく
			SetPosition(bz.GetPointAtTime(1f));
		}

		//ぬくぬくアニメ（初動作）
		PlayAnimeAsync(CharaAnime.HalfSitting);
		yield return null;
		//少し待つ
		WaitForSecond(0.2f);
		yield return null;

		//かがむ手前で袖から正面にする
		character.SetFront();

		//ぬくぬくアニメ（ループ）
		PlayAnimeAsync(CharaAnime.HalfSitting, true);
		yield return null;

		//位置取りをしれっと変更
		//少し待つ
		WaitForSecond(0.2f);
		yield return null;

		//向きを調整後、位置をずらす
		character.Direction = (Character.DIRECTION)(
				(((sitLandPosition.x < sitPosition.x) ? 1 : 0) << 0) | (0 << 1)
		);
		// The character jumps straight to the rotate point, then slides into the seat during
		// Sitdown.
		SetPosition(sitRotatePosition);
		WaitForSecond(0.4f);
		yield return null;

		//ズサ―しゃがみ込む
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;

		//ループして待つ
		animeManager.Play(CharaAnime.Sit);
		// The sit lasts a random float between minSitTime and maxSitTime, so both bounds can
		// occur.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minSitTime, m_Param.maxSitTime));
		yield return null;

		//立ち上がって出口に移動
		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;

		//着地までの処理
		{
			// The return arc mirrors the entry arc, and bit 0 of the direction is inverted for the
			// opposite travel.
			Bezier2 bz = new Bezier2(
				sitLandPosition,
				((sitLandPosition + entryPosition) * 0.5f) + Character.JumpVector * 2f,
				entryPosition
			);

			//出口から到着位置まで移動
			//向きを調整
			character.Direction = (Character.DIRECTION)(
					(((entryPosition.x < sitLandPosition.x) ? 0 : 1) << 0) | (0 << 1)
			);

			//最初のジャンプアニメだけ再生
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			//向きを修正
			character.Direction = (Character.DIRECTION)(
					(((entryPosition.x < sitLandPosition.x) ? 0 : 1) << 0) | (0 << 1)
			);
			//正面を向かせる
			character.SetFront();

			//ベジェ曲線に沿って移動開始
			animeManager.Play(CharaAnime.Jump2);
			{
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				float t = 0;
				while (t < limit) {
					SetPosition(bz.GetPointAtTime(t / limit));
					t += Time.deltaTime;
					yield return null;
				}
			}
		}
		//着地させておく
		SetPosition(entryPosition);

		//着地ポーズを強制する
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
}
