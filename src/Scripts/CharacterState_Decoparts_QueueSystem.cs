/// <summary>
/// Keeps a character waiting in a queue of wait points that QueueSystem manages. While no abort is
/// requested, DecopartsRoutine checks the queue at random intervals. At each check the character
/// may wake its neighbour or skip ahead, moves forward while the next wait point is free, and at
/// the head tries to take the parts. Between checks it draws an idle action once per
/// actionInterval, such as sleeping, looking around, turning or dancing. Once granted the parts, it
/// frees its wait point, walks to the entry point and changes to queue.transitionState. On abort it
/// may sulk, frees its point and quits. Taps and WakeUp reach the loops through the taped and
/// wakeup flags.
/// </summary>
public class CharacterState_Decoparts_QueueSystem : CharacterState_DecopartsBase {
	public CharacterState_Decoparts_QueueSystem (Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_QueueSystem) {}

	//  実行中に利用しない変数は使い終わったらnullにしてメモリリークに備える
	
	public int WaitPointIndex = -1;
	/// <summary>
	/// Queue taken from the routine parameter; the helper coroutines rely on DecopartsRoutine
	/// having set it.
	/// </summary>
	private QueueSystem queue = null;

	/// <summary>
	/// Set by TapReaction and consumed by the wait and sleep loops, which clear it when they react.
	/// </summary>
	private bool taped;
	private float sleepTime;

	public bool BeSkiped = false;
	/// <summary>
	/// Set by WakeUp; _Sleep clears it on entry, which drops a request made before sleep starts,
	/// and again when it acts on it.
	/// </summary>
	private bool wakeup = false;

	public override void OnFinished() {
		base.OnFinished();
		if (queue != null)
			queue.ReleaseWaitPointSafe(this);
		playing = false;
	}

	protected override void TapReaction() {
		taped = true;
	}

	public bool Sleeping {
		// True only while more than 3 seconds remain on the sleep countdown, so a character close
		// to waking counts as awake.
		get { return 3.0f < sleepTime; }
	}

	private System.Collections.IEnumerator _Sleep() {
		wakeup = false;

		sleepTime = UnityEngine.Random.Range(queue.minSleepTime, queue.maxSleepTime);
		if (queue.fixedSleepDirection) {
			// The XOR with IsTurned mirrors the configured side when the parts are turned; for
			// example, sleepDirection true and turned gives false.
			character.SetLeftOrRight(queue.sleepDirection ^ decoparts.IsTurned());
		}

		PlayAnimeAsync( CharaAnime.SleepBegin );
		yield return null;

		animeManager.PlayLoop( CharaAnime.Sleeping );
		while (0.0f < sleepTime && (! RequestingAbort())) {
			if (taped) {
				taped = false;
				// 80 of the 100 values wake the character with Surprise and end the coroutine at
				// once, skipping SleepEnd and the look-around. Otherwise it grumbles and falls
				// asleep again with a fresh duration.
				if (UnityEngine.Random.Range(0, 100) < 80) {
					sleepTime = 0;
					PlayAnimeAsync( CharaAnime.Surprise );
					yield return null;
					yield break;
				}

				PlayAnimeAsync( CharaAnime.Angry );
				yield return null;

				PlayAnimeAsync( CharaAnime.SleepBegin );
				yield return null;

				animeManager.PlayLoop( CharaAnime.Sleeping );
				sleepTime = UnityEngine.Random.Range(queue.minSleepTime, queue.maxSleepTime);
			} else if (wakeup) {
				// WakeUp ends the sleep through the normal path, so SleepEnd still plays.
				wakeup = false;
				sleepTime = 0;
				break;
			}

			float dt = UnityEngine.Time.deltaTime;

			sleepTime -= dt;
			yield return null;
		}

		PlayAnimeAsync( CharaAnime.SleepEnd );
		yield return null;

		// When BeSkiped is set, the wake-up is followed by a look-around unless an abort is
		// pending.
		if (BeSkiped && ! RequestingAbort()) {
			RunAsyncAndBlockedResume(_LookAround());
			yield return null;
		}
	}

	public void WakeUp() {
		wakeup = true;
	}

	private System.Collections.IEnumerator _LookAround() {
		animeManager.PlayLoop(CharaAnime.Wait);

		character.SetFront();

		float time = UnityEngine.Random.Range(queue.minLookAround, queue.maxLookAround);
		float action = 0;
		while (0 < time && ! RequestingAbort()) {
			// action accumulates frame time. Each time it passes 0.5, the character faces a random
			// side and 0.5 is subtracted, which keeps the remainder.
			if (0.5f < action) {
				character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
				action -= 0.5f;
			}

			float dt = UnityEngine.Time.deltaTime;
			time   -= dt;
			action += dt;
			yield return null;
		}
	}
	
	private bool _IsWaitedOnNext() {
		// At the head this returns false. Otherwise it reports whether the wait point after
		// WaitPointIndex is taken, and that stops the advance loop below.
		if (queue.IsTop(this))
			return false;
		return queue.IsWaited(queue.NextWaitPoint(WaitPointIndex));
	}
	
	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed) {
		playing = true;

		// お約束
		QueueSystem.RoutineParam param = param_ as QueueSystem.RoutineParam;

		// アクセス効率化のためキャッシュ
		queue = param.queueSystem;

		// 確保(失敗時は何もしない)
		if (! queue.Assign(this, param)) {
			// If the queue refuses the character, the routine ends here.
			yield break;
		}

		CharacterState_Decoparts_QueueSystem nextChara = queue.GetNextChara(this);
		float actionTimer = 0;
		float checkTimer = 0;
		bool useDecoparts = false;
		// first selects KeepGotoNoNormalize for the very first move and walking for later moves;
		// it is cleared after the first loop pass.
		bool first = true;
		int random;

		// 終了させる
		// 空きが出来た場合はすぐさま特権実行へ移行
		// 順番が待ちへ移行
		// 退出時間
		while (! RequestingAbort()) {
			float dt = UnityEngine.Time.deltaTime;

			var currentNext = queue.GetNextChara(this);
			// Angry plays when the character returned by GetNextChara changes between frames and
			// both are non-null. Setting nextChara to null elsewhere suppresses this for one
			// frame.
			if (nextChara != null && currentNext != null && nextChara != currentNext) {
				PlayAnimeAsync( CharaAnime.Angry );
				yield return null;
			}
			nextChara = currentNext;

			checkTimer -= dt;
			if (checkTimer <= 0) {

				// 列順が来ていない=skippable
				if (queue.IsSkippable(this)) {

					// Percent cascade: each share is subtracted from a value in 0..99, and the
					// first result that goes negative wins. With wakeupParsentOnSkippable 10 and
					// skippedParsentOnSkippable 20, values 0-9 wake, 10-29 skip and 30-99 do
					// nothing.
					random = UnityEngine.Random.Range(0, 100);
					if ((random -= queue.wakeupParsentOnSkippable) < 0) {

						// 起床反応
						PlayAnimeAsync( CharaAnime.GladMute2, 2 );
						yield return null;
						queue.WalkupNextChara(this);

					} else if ((random -= queue.skippedParsentOnSkippable) < 0) {

						// 先に行く
						//WaitPoint内のSkipWaitPoint関数内で次の人を起こすと自分のダブルコールなので、次の人を順番待ち位置へ移動してからそうする
						//SkipWaitPoint関数に切り返して何かをする処理へ変更する時は「次の人に対する参照」を参照しないように気をつける
						queue.SkipWaitPoint(this);

						UnityEngine.Vector3 p = queue.GetSkipPointPosition(this);

						// Cleared so that the change of neighbour caused by the skip does not
						// trigger Angry on the next frame.
						nextChara = null;

						PlayAnimeAsync( CharaAnime.Wait, 3 );
						yield return null;

						// Runs to the skip point first, then to the wait point the queue now
						// assigns.
						GotoRunningLinerNoNormalize(p);
						yield return null;

						p = queue.GetWaitPointPosition(this);

						GotoRunningLinerNoNormalize(p);
						yield return null;
					}
				}
				
				// Advances one wait point per pass while the next one is free. At the head it
				// tries to take the parts instead and leaves the loop either way; if refused, it
				// retries at the next check.
				while (! _IsWaitedOnNext()) {
					// 列順が来ている=デコパーツ利用権
					if (queue.IsTop(this)) {
						// チェックタイミングで利用できなくても次回も利用できない保証がないので当該next操作は不要
						// 競合回避に必要なキュートライはqueuefalseが返ってからブロックされるはずなのでここに残っているのは無意味
						if (decoparts.AcceptableFromQueue() && queue.TryAccept()) {
							useDecoparts = true;
						}
						break;
					}

					// Half of the time, a sleeping character at the previous point is woken before
					// this one moves on.
					if (queue.IsSleepingPrevChara(this) && UnityEngine.Random.Range(0, 100) < 50) {
						SetLookDirection(queue.GetPrevWaitPointPosition(this));

						PlayAnimeAsync( CharaAnime.GladMute2, 2 );
						yield return null;

						// 寝ぼすけチャンを起こす
						queue.WalkupPrevChara(this);
					}

					// 歩け述べ
					queue.MoveNextWaitPoint(this);
					
					UnityEngine.Vector3 p = queue.GetWaitPointPosition(this);
					if (first) {
						KeepGotoNoNormalize(p);
					} else {
						GotoWalkLinerNoNormalize(p);
					}
					
					yield return null;
				}

				if (useDecoparts) {
					break;
				}

				// The next queue check comes after a random interval between minCheckInterval and
				// maxCheckInterval.
				checkTimer = UnityEngine.Random.Range(queue.minCheckInterval, queue.maxCheckInterval);
			}

			animeManager.PlayLoop(CharaAnime.Wait);
			first = false;

			// ○行動時間経過で抽選
			// 抽選時間を短くしてパーセンテージを減らしてると考えてください(値がデカい程うるさいので)
			actionTimer += dt;

			// ○反応
			// タップに対する情報を灯す・受け取れたか判定する
			if (taped) {
				taped = false;
				PlayAnimeAsync( UnityEngine.Random.Range(0, 100) < 70 ? CharaAnime.Surprise : CharaAnime.Glad );
				yield return null;

				animeManager.PlayLoop(CharaAnime.Wait);
			}

			// ここまで処理待ち
			if (actionTimer < queue.actionInterval) {
				yield return null;
				continue;
			}

			actionTimer -= queue.actionInterval;

			// アクション取得
			random = UnityEngine.Random.Range(0, 100);

			// The subtraction happens even at the head, so there the sleep share falls through to
			// the look-around branch. After sleeping, checkTimer = 0 forces a queue check on the
			// next frame, and nextChara is cleared to avoid a false Angry.
			if ((random -= queue.sleepParsent) < 0 && ! queue.IsTop(this)) {
				RunAsyncAndBlockedResume(_Sleep());
				yield return null;
				checkTimer = 0;
				nextChara = null;

				animeManager.PlayLoop(CharaAnime.Wait);
			} else if ((random -= queue.lookAroundParsent) < 0) {
				RunAsyncAndBlockedResume(_LookAround());
				yield return null;
			} else if ((random -= queue.lookToDecoparts) < 0) {
				SetLookDirection(decoparts.GetCenter());

				if (decoparts != null && decoparts.Working) {
					PlayAnimeAsync( CharaAnime.GladMute2, UnityEngine.Random.Range(2, 4) );
					yield return null;

					animeManager.PlayLoop(CharaAnime.Wait);
				}
			} else if ((random -= queue.turnParsent) < 0) {
				character.SetLeftOrRight();
				PlayAnimeAsync( CharaAnime.FastTurn, UnityEngine.Random.Range(5, 10) );
				yield return null;
				PlayLoop( CharaAnime.Wait );
			} else if ((random -= queue.danceParsent) < 0) {
				bool left = Util.RandomBool();
				character.SetLeftOrRight(left);
				PlayAnimeAsync( CharaAnime.DrumNoTool, 3 );
				yield return null;
				character.SetLeftOrRight(! left);
				PlayAnimeAsync( CharaAnime.DrumNoTool, 3 );
				yield return null;
				PlayLoop( CharaAnime.Wait );
			} else if (queue.IsTop(this)) {
				SetLookDirection(decoparts.GetCenter());
			} else {
				SetLookDirection(queue.GetNextWaitPointPosition(this));
			}

			yield return null;
		}
		
		if (! RequestingAbort() && useDecoparts) {
			// The wait point is freed before the walk to the entry; the state changes to
			// queue.transitionState only if no abort arrived during the walk.
			queue.ReleaseWaitPointSafe(this);

			GotoWalkLinerNoNormalize(decoparts.TransformPoint(queue.entryPoint));
			yield return null;

			if (! RequestingAbort()) {
				ChangeState(queue.transitionState, new DecopartsManager.Param(decoparts, null, queue.transitionState));
				yield break;
			}
		}

		if (RequestingAbort()) {
			// 80 of the 100 values play an angry or heartbroken reaction before the character
			// leaves.
			if (UnityEngine.Random.Range(0, 100) < 80) {
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}

			queue.ReleaseWaitPointSafe(this);
			QuitCurrentState();
			yield return null;
		} else {
			queue.ReleaseWaitPointSafe(this);
		}
	}
}
