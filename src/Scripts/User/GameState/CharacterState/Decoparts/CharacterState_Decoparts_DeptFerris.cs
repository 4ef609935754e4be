/*
 * Runs a character through a Ferris wheel visit as a chain of coroutines started from
 * DecopartsRoutine. The character queues at the reception until DeptFerris accepts it, then waits
 * in line reacting to others until GetOn stores a gondola and a callback. It then jumps onto a
 * seat and acts on board until the gondola allows leaving, and finally jumps off and follows the
 * return path. The gondola, seat, callback and ferris position are shared fields written by GetOn
 * and read by every later stage. An abort before boarding walks back along the return path; an
 * abort on board ends with a jump to an exit point.
 */
using System.Collections;
using System.Linq;
using UnityEngine;


public class CharacterState_Decoparts_DeptFerris
: CharacterState_DecopartsBase
{
	/// <summary>
	/// Ferris local position captured in GetOn, added to the gondola's local position to place the
	/// character.
	/// </summary>
	private Vector3 DeptFerrisPosition = Vector3.zero;
	private DeptFerris deptFerris;
	private DeptFerris.RoutineParam routineParam;

	//戻りのパス
	private Vector3[] returnPath;

	//乗り込みコールバック
	private System.Action getOnCallback;

	//ゴンドラ情報
	private DeptFerrisGondola gondola;
	/// <summary>
	/// Seat currently held; it is replaced when the character walks to another seat inside the
	/// gondola.
	/// </summary>
	private DeptFerrisGondola.Seat seat;
	private Transform gondolaTransform;

	public CharacterState_Decoparts_DeptFerris(
			Character chara, CharacterAnimeManager anime)
	: base(chara, anime, CharacterState.Decoparts_DeptFerris) {
	}

	/// <summary>
	/// Clears IsGlad and playing, fires or cancels the pending boarding, leaves the gondola if one
	/// was assigned and restores the shadow, whichever stage the visit reached.
	/// </summary>
	public override void OnFinished() {
		base.OnFinished();

		IsGlad = false;
		playing = false;

		//乗り込みコールバックをキャンセルする
		_CancelGetOn();

		//ゴンドラから降りる
		if (gondola != null) {
			gondola.GetOff(this, seat);
		}

		RestoreShadow();
	}

	protected override IEnumerator OnDecopartsMoving() {
		//アクティブ化
		animeManager.SetActiveShadow(true);
		RestoreShadow();

		//角度を元に戻す
		SetRotate(0f);

		//入口のコールバックより後のために…
		if (routineParam != null) {
			//何かが起こったらすぐに入口に飛ぶ
			SetPosition(routineParam.entryPoint + (Vector3)UnityEngine.Random.insideUnitCircle);
		}

		//通常に移行
		return base.OnDecopartsMoving();
	}

	private IEnumerator _Accept() {
		//受付が完了するまで待つ
		animeManager.PlayLoop(CharaAnime.Wait);
		Vector3 waitPosition;
		// Accept is polled every frame until the ferris takes this character and returns the wait
		// position to walk to.
		while (!deptFerris.Accept(this, out waitPosition)) {
			yield return null;
		}

		//待機位置まで歩く
		GotoWalkLinerNoNormalize(waitPosition, null, 1f);
		yield return null;
	}

	public bool IsGlad { get; private set; }

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		//処理を開始
		routineParam = (DeptFerris.RoutineParam)param_;
		deptFerris = (DeptFerris)decoparts;

		//受付処理
		playing = true;
		RunAsyncAndBlockedResume(_Accept());
		yield return null;

		//待機処理
		RunAsyncAndBlockedResume(_Wait());
		yield return null;

		//中止要求に対する処理
		if (RequestingAbort()) {
			_CancelGetOn();
			RunAsyncAndBlockedResume(_GotoWorkFromBeforeGetOn());
			yield return null;
		}

		//ゴンドラに乗り込む
		seat = gondola.AcquireSeat();
		SetLookDirection(_GetGondolaPosition());
		PlayJumpMotionToDynamicObjectAsync(_GetGondolaPosition, seat.offset, 5.1f, 0.1f);
		yield return null;

		//ゴンドラ処理
		RunAsyncAndBlockedResume(_OnGondola());
		yield return null;

		//戻りの処理
		returnPath = deptFerris.GetReturnPath();
		character.SetFront();
		character.SetLeftOrRight(!decoparts.IsTurned());
		// The jump lands on the first return point shifted by the seat offset; Random.Range(3, 5)
		// gives 3 or 4, and the rest of the path follows.
		PlayJumpMotionAsync(returnPath[0] + seat.offset, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		PlayAnimeAsync(CharaAnime.GladMute, UnityEngine.Random.Range(3, 5));
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort(returnPath.Skip(1).ToArray());
		yield return null;

		//終了
		yield return null;
	}

	/// <summary>
	/// Weighted pick by ratio. Example: ratios 2, 3, 5 give a sum of 10; z = 4 passes the first
	/// action (2 &lt;= 4, z becomes 2) and stops at the second because 3 &gt; 2. If every ratio is
	/// zero, z is 0, nothing is chosen and Glad is returned.
	/// </summary>
	private DeptFerris.ActionType _GetRandomActionOnGondola() {
		//抽選
		DeptFerris.Action[] actions = deptFerris.actions;
		int sum = 0;
		foreach (DeptFerris.Action a in actions) { sum += a.ratio; }

		//決定
		int z = UnityEngine.Random.Range(0, sum);
		DeptFerris.ActionType result = DeptFerris.ActionType.Glad;
		for (int i = 0; i < actions.Length; ++i) {
			int value = actions[i].ratio;
			if (value <= z) {
				z -= value;
			} else {
				result = actions[i].type;
				break;
			}
		}
		return result;
	}

	//イベントを中断させたか？
	public bool Abort { get; private set; }

	/// <summary>
	/// Starts the gondola and consumes the boarding callback, then loops each frame until the
	/// gondola allows getting off. Each frame handles an escape or starts one random action when
	/// the timer passes the interval, then places the character by its sitting, idle or walking
	/// state relative to the gondola.
	/// </summary>
	private IEnumerator _OnGondola() {
		//ゴンドラが動くようにする
		gondola.GetOn(this);
		_NotifyGetOnFinished();

		//喋る
		if (UnityEngine.Random.Range(0, 100) < 20) {
			PlayAnimeAndMoveAsync(CharaAnime.FarmCare, _GetGondolaPosition, seat.offset, -1);
			yield return null;
		}

		//ゴンドラの上で行う処理
		bool playAnime = false, moving = false;
		animeManager.PlayLoop(CharaAnime.Wait);
		Vector3 toMove = Vector3.zero;
		Vector3 fromMove = Vector3.zero;
		float moveTimeCount = 0.0f, moveTime = 0.0f;
		bool escape = false, playEscapeAnime = false;
		bool sit = false;
		float sitTime = 0.0f;
		// The timer starts at a random point in the interval, so the first action comes after
		// anything from zero to one full interval.
		float actionTimer = UnityEngine.Random.Range(0f, deptFerris.actionIntervalOnGondola);
		DeptFerris.ActionType beforeAction = DeptFerris.ActionType.Turn;
		while (!gondola.EnabledGetOff()) {
			//更新値
			float dt = Time.deltaTime;
			// The timer pauses while an animation plays, so intervals count only idle time.
			if (!playAnime) {
				actionTimer += dt;
			}

			//強制退場処理
			if (!sit && RequestingAbort()) {
				Abort = true;
				if (!escape) {
					escape = true;
					playAnime = true;
					playEscapeAnime = true;

					//アニメーション開始
					if (UnityEngine.Random.Range(0, 100) < 70) {
						// The completion callback resets to Wait only while playAnime is still
						// set, and clearing playEscapeAnime lets the exit step below begin.
						animeManager.Play(CharaAnime.Angry, () => {
							if (playAnime) {
								animeManager.PlayLoop(CharaAnime.Wait);
								playAnime = playEscapeAnime = false;
							}
						});
					} else {
						animeManager.Play(CharaAnime.Heartbroken, 5, () => {
							if (playAnime) {
								animeManager.PlayLoop(CharaAnime.Wait);
								playAnime = playEscapeAnime = false;
							}
						});
					}
				}
			}

			//ゴンドラから降りる処理
			if (escape) {
				//終盤で直接入口をコールして強制退張
				if (!playEscapeAnime) {
					// Exit points are polled each frame once the escape animation has ended; while
					// GetExitPoints returns null the character keeps riding.
					DeptFerris.ExitInfo exit = deptFerris.GetExitPoints(gondola);
					if (exit != null) {
						//ゴンドラから降りる
						gondola.GetOff(this, seat);

						//着地点を決める
						Vector3 landingPoint = deptFerris.TransformPoint(
								exit.exitPoints[UnityEngine.Random.Range(0, exit.exitPoints.Length)]);

						//着地方向を合わせておく
						character.SetLeftOrRight(deptFerris.IsTurned() ^ exit.left);
						character.SetFrontOrBack(exit.front);

						//ジャンプして着地させる
						PlayJumpMotionAsync(landingPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
						yield return null;

						//ゴンドラを向かせ、着地判定を待って元の状態に戻す
						SetLookDirection(decoparts.GetCenter());
						WaitAsync(0.8f, true);
						yield return null;

						//落ち込んでいる場合
						if (UnityEngine.Random.Range(0, 100) < 70) {
							PlayAnimeAsync(CharaAnime.Heartbroken, 5);
							yield return null;
						}

						//退場して終わり
						QuitCurrentState();
						yield return null;
					}
				}

			//独自の行動
			} else if (!sit && !moving && !playAnime && actionTimer > deptFerris.actionIntervalOnGondola) {
				//指定時間達したら、リセット

				actionTimer -= deptFerris.actionIntervalOnGondola;

				DeptFerris.ActionType actionType;
				//１つ前と座りがかぶっていたら、再度抽選
				do {
					// Sit is drawn again whenever the previous action was also Sit, so two sits
					// never run back to back.
					actionType = _GetRandomActionOnGondola();
				} while (actionType == DeptFerris.ActionType.Sit && beforeAction == DeptFerris.ActionType.Sit);

				//次の行動をメモる
				beforeAction = actionType;

				//行動の種類によって処理をコールする
				switch (actionType) {
				//なんかめっちゃ煩いアクションを行う
				case DeptFerris.ActionType.Glad:
					//ユーザーのタップに反応させる
					IsGlad = Character.IsFront(character.Direction);
					playAnime = true;
					animeManager.Play(CharaAnime.GladMute, 3, () => {
						IsGlad = false;
						if (playAnime && !playEscapeAnime) {
							//次の入力を待つために処理は直接いじる
							animeManager.PlayLoop(CharaAnime.Wait);
							playAnime = false;
						}
					});
					break;

				//移動
				case DeptFerris.ActionType.Move: {
					//次の移動位置を取得
					DeptFerrisGondola.Seat nextSeat = gondola.AcquireSeat();
					// Nothing happens when no seat is free; otherwise the old seat is released and
					// the walk time is distance over WalkSpeed, e.g. offsets 0.6 apart at speed 2
					// take 0.3 s.
					if (nextSeat != null) {
						//変更前の座席を離席させる
						gondola.ReleaseSeat(seat);
						//移動情報を作る
						fromMove = seat.offset;
						seat = nextSeat;
						toMove = seat.offset;
						moveTime = (toMove - fromMove).magnitude / character.WalkSpeed;
						moveTimeCount = 0f;

						//ゴンドラ内部の移動なので別途算出
						character.SetDirectionByVector(toMove - fromMove);
						animeManager.PlayLoop(CharaAnime.Walk);
						moving = true;
					}
					break;
				}

				//別方向を見る
				case DeptFerris.ActionType.Turn:
					if (UnityEngine.Random.Range(0, 100) < 75) {
						character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
						character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
					}
					break;

				//座席を取る
				case DeptFerris.ActionType.Sit: {
						//着座姿勢を決める
						character.SetLeftOrRight(seat.left);
						character.SetFrontOrBack(seat.front);

						//座りアニメを再生
						PlayAnimeAndMoveAsync(CharaAnime.Sitdown2,
								_GetGondolaPosition, deptFerris.sitdownOffset + seat.offset, -1);
						yield return null;

						//座る時間を設定
						sitTime = UnityEngine.Random.Range(deptFerris.minSitTime, deptFerris.maxSitTime);
						sit = true;
					}
					break;
				}
			}

			//着座している場合
			if (sit) {
				//時間経過した場合はあがる
				sitTime -= dt;
				// The position is reapplied every frame so the seated character follows the
				// gondola.
				SetPosition(_GetGondolaPosition() + seat.offset + deptFerris.sitdownOffset);
				if (sitTime <= 0f || RequestingAbort()) {
					PlayAnimeAndMoveAsync(CharaAnime.Situp2,
							_GetGondolaPosition, seat.offset, -1);
					yield return null;

					//まあ、演出が終わったら戻すんですが
					sitTime = 0f;
					sit = false;
				}

			//通常の計算
			} else if (!moving) {
				//ゴンドラ中継地点に足す形で位置を決定
				SetPosition(_GetGondolaPosition() + seat.offset);

			//移動中
			} else {
				//移動する
				moveTimeCount += dt;
				// Progress is clamped, so the walk ends exactly at the new seat offset even when
				// the last frame overshoots.
				float progress = Mathf.Clamp01(moveTimeCount / moveTime);
				SetPosition(_GetGondolaPosition() + Vector3.Lerp(fromMove, toMove, progress));

				//終了したら終わり
				if (progress >= 1.0f) {
					animeManager.PlayLoop(CharaAnime.Wait);
					moving = false;
				}
			}

			yield return null;
		}
		// Once the gondola allows leaving, any sitting pose is undone before GetOff.
		playAnime = false;

		//座っていたら姿勢を戻す
		if (sit) {
			PlayAnimeAndMoveAsync(CharaAnime.Situp2,
					_GetGondolaPosition, seat.offset, -1);
			yield return null;
			sit = false;
		}

		//ゴンドラから降りる
		gondola.GetOff(this, seat);
	}

	/// <summary>
	/// Stores the gondola and the callback; the callback ends the wait loop and is fired once
	/// boarding finishes or is cancelled. The ferris position is snapshotted here, so
	/// _GetGondolaPosition does not follow later ferris moves.
	/// </summary>
	public void GetOn(DeptFerrisGondola gondola, System.Action callback) {
		getOnCallback = callback;

		//ゴンドラを記憶
		this.gondola = gondola;
		DeptFerrisPosition = deptFerris.transform.localPosition;
		gondolaTransform = gondola.transform;
	}

	/// <summary>
	/// With a pending callback, cancelling means firing it; without one, the ferris is asked to
	/// drop this character, once the routine has set deptFerris.
	/// </summary>
	private void _CancelGetOn() {
		if (getOnCallback != null) {
			_NotifyGetOnFinished();
		} else {
			if (deptFerris != null) {
				deptFerris.CancelGetOn(this);
			}
		}
	}

	private void _NotifyGetOnFinished() {
		// The field is cleared before the call, so a callback that leads back here does not run
		// twice.
		System.Action callback = getOnCallback;
		getOnCallback = null;
		if (callback != null) {
			callback();
		}
	}

	/// <summary>
	/// Keeps the character in line until GetOn stores a callback or an abort is requested.
	/// </summary>
	private IEnumerator _Wait() {
		//待機アニメーション開始
		animeManager.PlayLoop(CharaAnime.Wait);
		float actionTimer = 0, actionInterval = deptFerris.waitActionInterval;
		int beforeOtherCharas = 0;
		bool playAnime = false;

		//ゴンドラに追加されるまで待ち行列を維持する
		while (getOnCallback == null && !RequestingAbort()) {
			//前のキャラが消失した場合は、落ち込む
			CharacterState_Decoparts_DeptFerris[] other = deptFerris.GetOtherWaitChara(this);
			// A drop in the count of other waiting characters triggers one Heartbroken play; the
			// count is refreshed every frame.
			if ((other.Length < beforeOtherCharas) && !playAnime) {
				playAnime = true;
				animeManager.Play(CharaAnime.Heartbroken, 3, () => {
					if (playAnime) {
						animeManager.PlayLoop(CharaAnime.Wait);
						playAnime = false;
					}
				});
			}
			beforeOtherCharas = other.Length;

			//ゴンドラを見ていて嬉しいキャラがいる場合は手拍子
			if (!playAnime && deptFerris.ExistGladChara) {
				//正面で行列で踊る
				character.SetBack();
				character.SetLeftOrRight(decoparts.IsTurned());
				playAnime = true;
				animeManager.Play(CharaAnime.GladMute2, 3, () => {
					if (playAnime) {
						animeManager.PlayLoop(CharaAnime.Wait);
						playAnime = false;
					}
				});
			}


			//指定時間達したら、リセット
			if (actionTimer > actionInterval && !playAnime) {
				//最初はゴンドラ観賞をさせる
				int random = UnityEngine.Random.Range(0, 100);
				// 70 percent: look at a random other waiting character, or face back toward the
				// side given by IsTurned when there is none; 30 percent: face a random side and
				// drum.
				if (random < 70) {
					//連番を見ているなら反応させる
					if (other.Length > 0) {
						SetLookDirection(other[UnityEngine.Random.Range(0, other.Length)].GetPosition());
					//そうでないならゴンドラを見る
					} else {
						character.SetBack();
						character.SetLeftOrRight(decoparts.IsTurned());
					}
				//踊る
				} else {
					playAnime = true;
					character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
					animeManager.Play(CharaAnime.DrumNoTool, 3, () => {
						if (playAnime) {
							animeManager.PlayLoop(CharaAnime.Wait);
							playAnime = false;
						}
					});
				}

				actionTimer -= actionInterval;
			}

			//更新
			actionTimer += Time.deltaTime;

			yield return null;
		}

		//なんかしてたら止める
		playAnime = false;
	}

	/// <summary>
	/// Walk home after an abort before boarding: 60 percent sulk and walk the path with
	/// HeartbrokenWalk; otherwise run it, with an 80 percent chance of Angry first. Both end by
	/// quitting the state.
	/// </summary>
	private IEnumerator _GotoWorkFromBeforeGetOn() {
		//直接枠組みに向かってもらう
		Vector3[] path = deptFerris.GetReturnPath();
		character.SetFront();
		if (UnityEngine.Random.Range(0, 100) < 60) {
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
			animeManager.PlayLoop(CharaAnime.HeartbrokenWalk);
			foreach (Vector3 p in path) {
				SetLookDirection(p);
				MoveLinearAsync(p, character.WalkSpeed);
				yield return null;
			}
		} else {
			if (UnityEngine.Random.Range(0, 100) < 80) {
				PlayAnimeAsync(CharaAnime.Angry);
				yield return null;
			}
			GotoRunningLinerNoNormalize(path);
			yield return null;
		}

		//終了して終わり
		QuitCurrentState();
		yield return null;
	}

	private Vector3 _GetGondolaPosition() {
		//ゴンドラをまだ取得できていない場合
		if (gondola == null) {
			// Zero until GetOn has supplied a gondola.
			return Vector3.zero;
		}
		return DeptFerrisPosition + gondolaTransform.localPosition;
	}
}
