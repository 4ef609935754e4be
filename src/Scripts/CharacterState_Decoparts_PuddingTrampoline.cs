/// <summary>
/// Drives a character through a trampoline routine. It makes a Bezier hop from its current spot
/// onto the pad, then a random run of 4 to 9 spring-simulated bounces, then a Bezier hop off to one
/// randomly chosen entry point, and ends with a glad exit unless an abort is pending.
/// DecopartsRoutine caches the pad, the character transform and its "Shadow" child in fields that
/// the jump coroutines share, so it has to run before them. The bounce keeps positionY and velocity
/// across calls. OnDecopartsMoving and OnFinished undo the squash scale and the shadow offset.
/// </summary>
public class CharacterState_Decoparts_PuddingTrampoline : CharacterState_DecopartsBase {
	public CharacterState_Decoparts_PuddingTrampoline (Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_PuddingTrampoline) {}

	//  実行中に利用しない変数は使い終わったらnullにしてメモリリークに備える
	private PuddingTrampoline.RoutineParam routineParam = null;
	private UnityEngine.Transform charaTransform = null;
	private UnityEngine.Transform shadow = null;
	private UnityEngine.Vector3 shadowLocalPosition;
	private UnityEngine.Vector3 jumpPosition = UnityEngine.Vector3.zero;
	private UnityEngine.Vector3 beginPosition = UnityEngine.Vector3.zero;
	private UnityEngine.Vector3 basePositon = UnityEngine.Vector3.zero;

	private PuddingTrampoline trampoline = null;
	/// <summary>
	/// World-space end points between which _ShadowLeap slides the shadow during a Bezier hop;
	/// _ResetShadowParam fills them before each hop.
	/// </summary>
	private UnityEngine.Vector3 shadowBeginPositon;
	private UnityEngine.Vector3 shadowEndPosition;

	/// <summary>
	/// Bounce state integrated by _Jump(). positionY is the offset along Character.JumpVector from
	/// basePositon: positive in the air, zero or below while pressing into the pad.
	/// </summary>
	private float velocity;
	private float positionY;

	/// <summary>
	/// Set to true when a routine finishes its last hop outside FriendIslandController.In(); this
	/// class never sets it back to false.
	/// </summary>
	public static bool Used = false;

	// 状態が継続出来なくなった場合にも必ずこの関数が呼ばれる
	// 確実に開放したいメモリなどあったらここに書く
	public override void OnFinished() {
		base.OnFinished();

		if (decoparts != null) {
			((PuddingTrampoline)decoparts).childObject.transform.localScale = UnityEngine.Vector3.one;
			((PuddingTrampoline)decoparts).Finish();
		}
	}

	// Requested-Aborting
	// Charaの制御をキャンセルできる間即時返り値を返し続ける
	protected override System.Collections.IEnumerator OnDecopartsMoving() {
		// やめるためにbeginPositionを渡す
		// GetPosition()でbeginPositionに戻れる
		SetPosition(beginPosition);

		if (decoparts != null)
			trampoline.childObject.transform.localScale = UnityEngine.Vector3.one;

		if (shadow != null)
			shadow.localPosition = shadowLocalPosition;

		// 影を戻した後の行動規定を実行する場合は継続する
		// abortFromTransitionによる制御を受ける
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		
		yield return null;
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed) {
		// 渡された引数をキャストする
		// DecopartsManager側で作成して渡した引数と同値のため、キャストして安全
		routineParam = (PuddingTrampoline.RoutineParam)param_;
		// Pad position taken before any movement; jumpPosition and the final landing spot are both
		// offsets from it.
		UnityEngine.Vector3 basePosition = decoparts.transform.localPosition;

		// 行動前にDecopartsパラメータを記録する
		beginPosition = GetPosition();
		
		// デコパーツアニメ独自のインスタンスキャッシュ
		// decoparts.GetComponent<PuddingTrampoline>()みたいなフレーム毎に毎回呼んではいけないアクセスを減らすために使用
		// ここを抜けたら消える可能性もあるけれどメモリリークを避けるためにコードを追加してnullの利用を避ける
		trampoline = (PuddingTrampoline)decoparts;
		charaTransform = character.transform;
		shadow       = character.transform.Find("Shadow");

		// 高さ分下駄履かせる程度の座標計算にしておく
		jumpPosition   = basePosition + routineParam.jumpPosition;
		shadowLocalPosition = shadow.localPosition;

		// Requested-Aborting
		// 中断リクエストが無ければ終わるまで待てる処理
		// blockedResumeTransitionIfAborted: その間に中断リクエストがあった場合はそれを実行する
		// 中断リクエストがあった場合はそちらが優先の為ここでは待たずに続行...という体のもの
		RunAsyncAndBlockedResume(_FirstJump());
		yield return null;

		// The landing spot of the first hop becomes the rest point that every bounce offset is
		// added to, and each bounce run starts from rest.
		basePositon = GetPosition();
		positionY = 0;
		velocity = 0;
		character.SetFront();
		playing = true;
		trampoline.Jumping = true;

		// リズムを刻む処理
		int jumpCount = UnityEngine.Random.Range(4, 10);
		while (jumpCount > 0 && !RequestingAbort()) {
			// Requested-Aborting
			RunAsyncAndBlockedResume(_Jump());
			yield return null;
			jumpCount--;
		}
		playing = false;
		decoparts.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);

		// 最後のジャンプ
		RunAsyncAndBlockedResume(_LastJump(basePosition + routineParam.entryPoint [UnityEngine.Random.Range(0, routineParam.entryPoint.Length)]));
		yield return null;
		trampoline.Jumping = false;
		
		if (!FriendIslandController.In())
		{
			Used = true;
		}
		
		// 待機時間経過により退出する
		if (!RequestingAbort())
		{
			GladAndQuit();
			yield return null;
		}

	}

	protected System.Collections.IEnumerator _Jump() {
		bool quit1  = false;
		bool quit2  = false;
		// The two spring factors vary by up to 10% either way on each bounce, so consecutive
		// bounces differ.
		float param2 = trampoline.param2 * UnityEngine.Random.Range(0.9f, 1.1f);
		float param3 = trampoline.param3 * UnityEngine.Random.Range(0.9f, 1.1f);
		float minVelocity = 0;
		// The time step is read once when the bounce begins and is reused on every frame of that
		// bounce.
		float dt = UnityEngine.Time.deltaTime;
		while (true) {
			var position = GetPosition();

			// Each frame is integrated in 16 sub-steps of dt/16; for example dt = 0.016 gives
			// steps of 0.001.
			int partition = 16;
			float dt2 = dt / (float)(partition);
			for (int i = 0; i < partition; ++i) {
				// There are three phases. Above zero, only param1 acts. At or below zero while not
				// rising, param1 plus positionY times param2 acts. At or below zero while rising,
				// param3 alone acts. quit1 records that the body was airborne, and quit2 records
				// that it then came back and started rising. Leaving the pad after both are set
				// ends the call, so one call covers one full cycle.
				if (positionY > 0.0f) {
					velocity += trampoline.param1 * dt2;
					quit1  = true;
					if (quit2)
						yield break;
				} else if (0.0f >= velocity) {
					velocity += (trampoline.param1 + positionY * param2) * dt2;
				} else {
					velocity += (param3) * dt2;
					if (quit1) {
						quit2  = true;
					}
				}

				positionY += velocity * dt2;
			}

			UnityEngine.Vector3 jump = Character.JumpVector;

			if (positionY > 0.0f) {
				trampoline.childObject.transform.localScale = UnityEngine.Vector3.one;
			} else {
				// r is the depth divided by param4, capped at param5; the pad shrinks by r in
				// height and by r*param6 in width. For example, positionY = -0.3, param4 = -1 and
				// param5 = 0.2 give r = min(0.3, 0.2) = 0.2, which is a y scale of 0.8.
				float r = UnityEngine.Mathf.Min( positionY/trampoline.param4, trampoline.param5 );
				trampoline.childObject.transform.localScale = new UnityEngine.Vector3(1.0f - r * trampoline.param6, 1.0f - r, 1.0f);
				// The depth component is dropped while on the pad, so the pressed-down body moves
				// only in x and y.
				jump.z = 0;
			}

			UnityEngine.Vector3 pos = jump * positionY;
			SetPosition(pos + basePositon);
			// The shadow is a child of the character, so subtracting the same offset keeps it in
			// place while the body rises and falls.
			shadow.localPosition = shadowLocalPosition - pos;

			yield return null;
		}
	}

	private void _ResetShadowParam(UnityEngine.Vector3 target) {
		// The start is the shadow's current world spot, and the end is shifted by the local
		// displacement from the character to target, so the shadow follows the hop to its landing
		// point.
		shadowBeginPositon = character.transform.position + shadowLocalPosition;
		shadowEndPosition  = character.transform.position + (target - charaTransform.localPosition) + shadowLocalPosition;
	}

	private void _ShadowLeap(float a) {
		shadow.position = UnityEngine.Vector3.Lerp(shadowBeginPositon, shadowEndPosition, a);
	}

	private System.Collections.IEnumerator _FirstJump() {
		UnityEngine.Vector3 fromPosition = charaTransform.localPosition;

		// Turns toward a point one unit above the pad before hopping on.
		character.Direction = character.GetDirectionByVector(_GetCenter() - fromPosition);

		// ジャンプ前モーション再生
		PlayAnimeAsync(CharaAnime.Jump1, true);
		yield return null;

		RunAsyncAndBlockedResume(_Jump(fromPosition, jumpPosition));
		yield return null;
	}

	private UnityEngine.Vector3 _GetCenter() {
		return decoparts.transform.localPosition + new UnityEngine.Vector3(0, 1, 0);
	}

	private System.Collections.IEnumerator _LastJump(UnityEngine.Vector3 target) {
        // Faces along the line from the pad centre toward the chosen exit point before leaping
        // off.
        character.Direction = character.GetDirectionByVector(target - _GetCenter());
		RunAsyncAndBlockedResume( _Jump(jumpPosition, target));
		yield return null;

		// ジャンプ姿勢を解消させる
		PlayAnimeAsync(CharaAnime.Jump3, true);
		yield return null;
	}

	private System.Collections.IEnumerator _Jump(UnityEngine.Vector3 from, UnityEngine.Vector3 target) {
		_ResetShadowParam(target);

		animeManager.Play(CharaAnime.Jump2);
		float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
		// Quadratic curve whose control point sits JumpHeight along JumpVector above the midpoint;
		// the whole arc takes exactly one Jump2 clip length.
		Bezier2 bezier = new Bezier2(from, (from + target) * 0.5f + Character.JumpVector * character.JumpHeight, target);
		float t = 0;
		while (t <= time) {
			float a = UnityEngine.Mathf.Clamp01(t / time);
			charaTransform.localPosition = bezier.GetPointAtTime(a);
			_ShadowLeap(a);
			yield return null;
			t += UnityEngine.Time.deltaTime;
		}

		// The loop can stop before a reaches 1, so the end state is set explicitly: the body on
		// target and the shadow back under it.
		shadow.localPosition = shadowLocalPosition;
		charaTransform.localPosition = target;
	}

}
