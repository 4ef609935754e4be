/*
 * Runs a character's behavior as a stack of coroutine routines, stepped by a single Unity
 * coroutine, _Routine. The current state object supplies the bottom routine. States and tap
 * reactions push more routines on top, and each pushed routine inherits the traits and tap
 * reaction of the one below it. A state change either replaces the stack at once or, while the top
 * routine has DelayMovedState, waits in nextStateParam until _Routine applies it. Two static sets
 * let stopped characters keep running interrupt checks. Facing is stored as a two-bit DIRECTION
 * value and changed through bitwise helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラクタ状態制御クラス
/// CharacterStateBaseを継承させて拡張する
/// </summary>
[RequireComponent(typeof(CharacterAnimeManager))]
public class Character : MonoBehaviour
{
	/// <summary>
	/// キャラクタの向き
	/// </summary>
	public enum DIRECTION
	{
		/// <summary>
		/// Facing uses two independent bits: bit 0 is left (0) or right (1), and bit 1 is front (0)
		/// or back (2), so FrontLeft is 0 and BackRight is 3. The names after the masks are aliases
		/// that share these values.
		/// </summary>
		Left = 0,
		Right = 1,
		Front = 0,
		Back = 2,

		LeftRightMask	= Right,
		FrontBackMask	= Back,

		FrontLeft	= Front | Left,
		FrontRight	= Front | Right,
		BackLeft	= Back | Left,
		BackRight	= Back | Right,

		Normal		= FrontRight,

		NONE = 0, LEFT = Left, RIGHT = Right, FRONT = Front, BACK = Back, BACKWARDS = Back, NORMALIZED = Normal,
		UP = Back, Up = Back, DOWN = Front, DIR_UP = Back, DIR_DOWN = Front, DIR_LEFT = Left, DIR_RIGHT = Right,
		BACK_LEFT = BackLeft, BACK_RIGHT = BackRight, LEFTBACK = BackLeft, RIGHTBACK = BackRight, LeftBack = BackLeft, RightBack = BackRight,
		LEFTFRONT = FrontLeft, RIGHTFRONT = FrontRight,
	}

	/// <summary>
	/// ルーチンの特性
	/// </summary>
	public enum ROUTINE_TRAITS
	{
		None					= 0,
		/// <summary>
		/// ペアレントのタップ反応をしない（現状ノーフラグでデフォルト。ペアレントを参照しないときに未使用を解除）
		/// </summary>
		LowLayerTapReactionNotUsed	= 1 << 0,
		/// <summary>
		/// 次のステートに変更するのを遅延させる
		/// </summary>
		DelayMovedState			= 1 << 1,
		/// <summary>
		/// 中断チェックをしない
		/// </summary>	
		NoCheckInterrupt		= 1 << 2,
		/// <summary>
		/// AllState is 7, the three flags above combined; the Can* flags start at 8 and are not
		/// part of it.
		/// </summary>
		AllState				= LowLayerTapReactionNotUsed | DelayMovedState | NoCheckInterrupt,
		CanTouching				= 1 << 3,
		CanMoving				= 1 << 4,
		CanLocked				= 1 << 5,
	}

	/// <summary>
	/// One entry of the routine stack: the enumerator being stepped, its traits, the tap reaction
	/// used while it is on top, and a finish callback. onCompleted stays writable so _Routine can
	/// clear it before calling it, so the callback fires at most once.
	/// </summary>
	class CONTEXT
	{
		public readonly IEnumerator routine;
		public readonly TapReactionContext reaction;
		public System.Action onCompleted;
		public readonly ROUTINE_TRAITS traits;

		public CONTEXT(IEnumerator context_, ROUTINE_TRAITS traits_, TapReactionContext reaction_, System.Action onCompleted_)
		{
			routine = context_;
			onCompleted = onCompleted_;
			traits = traits_;
			reaction = reaction_;
		}
	}

	[SerializeField]
	public CatParam Param;
	[SerializeField]
	[EnumProperty("CharacterState")]
	CharacterStateProperty StartState = CharacterState.Walk;

	/// <summary>
	/// ジャンプ時１秒間の上昇距離/mapUnit
	/// </summary>
	public float JumpHeight;
	public int UseDecopartsInterval;
	public long LastUseDecopartsTime;
	[System.NonSerialized]
	public bool Escaping;
	[System.NonSerialized]
	public DecopartsManager LastUseDecoparts;
	public bool Mute;

	/// <summary>
	/// キャラクタの向き
	/// </summary>
	public DIRECTION Direction;

	[SerializeField]
	public float slipAirParam1 = 0.5f;
	[SerializeField]
	public float slipAirParam2 = 0.5f;
	[SerializeField]
	public float slipParam1 = 0.5f;
	/// <summary>
	/// 滑った時の最小ダウン時間
	/// </summary>
	[SerializeField]
	public float slipMinDownTime = 0.5f;
	/// <summary>
	/// 滑った時の最大ダウン時間
	/// </summary>
	[SerializeField]
	public float slipMaxDownTime = 1.5f;

	/// <summary>
	/// When true, Start scales WalkSpeed and RunningSpeed by a random factor from 0.9 to 1.1, so
	/// the default walk speed of 0.7 lands between 0.63 and 0.77.
	/// </summary>
	public bool RandomMoveSpped = true;
	
	/// <summary>
	/// ステート変更でStartコールバック前にルーチンが入ってたとき用のバッファ
	/// </summary>
	private object startParam;
	private CharacterAnimeManager animeManager;
	private ObjectAnimationManager objectAnimeManager;
	public int CharaId;
	
	/// <summary>
	/// Per-instance number taken from the static generateId counter in Awake; it stays -1 until
	/// Awake runs.
	/// </summary>
	private int id = -1;
	/// <summary>
	/// Set by Resume so that Start skips StartState, because a restored state has already been set.
	/// </summary>
	private bool startResumed;
	
	/// <summary>
	/// 次にInactiveになったときに中断チェックをおこなうフラグ
	/// おにごっこでつかまったときにinactiveになってしまっても中断処理が必要
	/// </summary>
	public bool IsCheckInterruptInInactive;

	/// <summary>
	/// The top entry is the routine stepped by _Routine and the source of trait and tap reaction
	/// checks. _SetState and Exit clear the stack without running any onCompleted callbacks.
	/// </summary>
	Stack<CONTEXT> contextStack = new Stack<CONTEXT>();
	
	
	CharacterStateBase currentState;

	public float WalkSpeed = 0.7f;
	public float RunningSpeed = 4f;

	[System.NonSerialized]
	public int ForceTryUseDcopartsFrame = -1;

	/// <summary>
	/// ルーチンを1ステップ実行した後に呼ばれるイベント
	/// </summary>
	public System.Action OnAfterExecuteRoutine;
	
	/// <summary>
	/// Holds a state change requested while the top routine had DelayMovedState, until _Routine
	/// applies it through _SetNextState.
	/// </summary>
	class STATE_PARAM
	{
		public CharacterStateBase state;
		public object param;
		public bool resumed;
		public STATE_PARAM(CharacterStateBase state_, object param_, bool resumed_)
		{
			state = state_;
			param = param_;
			resumed = resumed_;
		}
	}
	/// <summary>
	/// Non-null means a deferred change is pending; a later ChangeState call overwrites an earlier
	/// reservation.
	/// </summary>
	STATE_PARAM nextStateParam;
	
	/// <summary>
	/// StartStateを変更する
	/// </summary>
	public void SetStartState(CharacterState state, object param = null)
	{
		StartState = state;
		startParam = param;
	}

	/// <summary>
	/// 状態がプレイ中であるかを判定する
	/// </summary>
	/// <returns>プレイ中の場合はtrue</returns>
	public bool IsPlaying()
	{
		return currentState != null && currentState.IsPlayState();
	}
	
	/// <summary>
	/// インスタンスを破棄する
	/// </summary>
	public void Destroy()
	{
		GameObject.Destroy(this.gameObject);
	}
	
	public void SetPositionByMapID(int mapid)
	{
		transform.localPosition = CharacterStateBase.GetPositionByMapId(mapid);
	}
	
	/// <summary>
	/// 停止する
	/// </summary>
	public void Stop()
	{
		// Stopping coroutines halts _Routine. Registering as inactive lets
		// CheckInterruptInactiveCharacter keep calling _CheckInterrupt while the object is off.
		StopAllCoroutines();
		gameObject.SetActive(false);
		_RegisterInactiveCharacter(this);
	}
	
	public bool IsStop()
	{
		return !gameObject.activeSelf;
	}
	
	public void Restart()
	{
		// Coroutines need an active object, so activation comes first; StopAllCoroutines makes
		// sure only one _Routine runs afterwards.
		gameObject.SetActive(true);
		StopAllCoroutines();
		_UnregisterInactiveCharacter(this);
		StartCoroutine(_Routine());
	}
	
	void Awake()
	{
		animeManager = GetComponent<CharacterAnimeManager>();
		objectAnimeManager = GetComponent<ObjectAnimationManager>();
		Direction = DIRECTION.Right;
		// Each instance takes the current counter value and then increments it, so the first three
		// characters get ids 0, 1 and 2.
		id = generateId++;
	}

	public int Id
	{
		get
		{
			return id;
		}
	}
	
	void Start()
	{
		if (RandomMoveSpped)
		{
			WalkSpeed *= UnityEngine.Random.Range(0.9f, 1.1f);
			RunningSpeed *= UnityEngine.Random.Range(0.9f, 1.1f);
		}

		// StartState is entered with startParam, which is cleared first so it is used only once;
		// Restart then starts _Routine.
		if (!startResumed)
		{
			var startParam_ = startParam;
			startParam = null;
			ChangeState(StartState, startParam_);
		}
		
		Restart();
	}
	
	public void Resume(CharacterState state, object param)
	{
		startResumed = true;
		startParam = param;
		// resumed=true reaches the state's Routine so it can restore progress; like any
		// ChangeState, this may be deferred.
		ChangeState(state, param, true);
	}
	
	void Update ()
	{
		if (currentState != null)
		{
			currentState.Update();
		}
	}

	void OnDestroy()
	{
		_UnregisterInactiveCharacter(this);
	}

	/// <summary>
	/// 画像を更新する
	/// </summary>
	public void UpdateImage()
	{
		animeManager.UpdateImage();
	}

	/// <summary>
	/// 静的な値をリセットする
	/// </summary>
	public static void ResetStaticValues()
	{
		inactiveCharacter.Clear();
		unregisterCharacter.Clear();
	}

	/// <summary>
	/// コルーチンを実行する一番下のレイヤーを持たせる
	/// 実際にルーチンを実行するコルーチン
	/// </summary>
	/// <returns>ルーチンを実行するコルーチン</returns>
	IEnumerator _Routine()
	{
		// Counts loop passes without a yield. Every 64th pass forces a yield of null, so a chain
		// of routines that finish or switch without yielding cannot stall the frame.
		int loopCount_ = 0;
		while(true)
		{
			if (++loopCount_ >= 64)
			{
				loopCount_ = 0;
				yield return null;
			}

			// With nothing to run, a pending state is applied, or the character falls back to
			// Walk; this is also the path taken after Exit empties the stack.
			if (contextStack.Count <= 0)
			{
				if (nextStateParam != null)
				{
					_SetNextState();
				}
				else
				{
					ChangeState(CharacterState.Walk);
				}
				continue;
			}

			// Interrupts are checked before the top is read, because the state's CheckInterrupt
			// may change state and replace the stack.
			_CheckInterrupt();

			var context = contextStack.Peek();

			if (nextStateParam != null && (context.traits & ROUTINE_TRAITS.DelayMovedState) == 0)
			{
				// 遅延させるトレイトがないなら即座にステートを変更する
				_SetNextState();
				continue;
			}
			
			var routine = context.routine;
			if (!routine.MoveNext())
			{
				// ルーチンの終了時処理
				if (context.onCompleted != null)
				{
					var completed = context.onCompleted;
					context.onCompleted = null;
					completed();
				}
				// The callback may push routines or change state, so the finished context is
				// popped only if it is still on top.
				if (contextStack.Count > 0 && context == contextStack.Peek())
				{
					contextStack.Pop();
				}
				continue;
			}
			if (contextStack.Count > 0 && context != contextStack.Peek())
			{
				// ルーチン実行中に中断されたらルーチン全体を実行する
				continue;
			}

			// Reached only when the same routine is still on top after being stepped.
			_AfterExecuteRoutine();
			loopCount_ = 0;

			// The inner routine's yielded value, such as a wait object, is passed out by this
			// Unity coroutine, so nested routines wait as if they ran directly.
			yield return routine.Current;
		}
	}

	/// <summary>
	/// ルーチン実行後の処理
	/// </summary>
	private void _AfterExecuteRoutine()
	{
		if (objectAnimeManager != null)
		{
			objectAnimeManager.Sync();
		}
		if (OnAfterExecuteRoutine != null)
		{
			OnAfterExecuteRoutine();
		}
	}
	
	public CharacterState State
	{
		get
		{
			if (currentState == null)
			{
				return CharacterState.None;
			}
			return currentState.State;
		}
	}
	
	/// <summary>
	/// Maps a state name to a class, e.g. CharacterState.Walk to CharacterState_Walk. The class
	/// needs a constructor taking (Character, CharacterAnimeManager).
	/// </summary>
	private CharacterStateBase _CreateState(string stateName)
	{
		var type = UnityEngine.Types.GetType("CharacterState_" + stateName, "Assembly-CSharp");	// Unityで動的に型を読む場合はtype名の後ろにアセンブリ名を付けるとよい
		return (CharacterStateBase)System.Activator.CreateInstance(type, new object[] {this, animeManager});
	}
	
	/// <summary>
	/// 現在のルーチンが指定特性を持っているかを返します。
	/// </summary>
	/// <returns>
	/// 指定特性を持っているならtrue、そうでなければfalse
	/// </returns>
	/// <param name='traits'>
	/// 判定する特性
	/// </param>
	private bool CheckRoutineTraits(ROUTINE_TRAITS traits)
	{
		// An empty stack counts as having none of the traits.
		if (contextStack.Count <= 0)
		{
			return false;
		}
		var context = contextStack.Peek();
		return (context.traits & traits) != 0;
	}
	/// <summary>
	/// ステートを変える
	/// </summary>
	/// <param name="state">変更するステート</param>
	/// <param name="param">起動時のパラメータ</param>
	/// <param name="resumed">データからの復帰か</param>
	public void ChangeState(CharacterState state, object param = null, bool resumed = false)
	{
		// The state object is built even when the change ends up deferred.
		var state_ = _CreateState(state.ToString());

		if (contextStack.Count > 0)
		{
			var context = contextStack.Peek();
			if (context != null && (context.traits & ROUTINE_TRAITS.DelayMovedState) != 0)
			{
				// 遅延させるトレイトがあるならステートの変更を予約する
				nextStateParam = new STATE_PARAM(state_, param, resumed);
				// BeginWork is called here, at reservation time; _SetNextState later passes
				// beginWork false so it is not called a second time.
				if (state_.IsWorkState())
				{
					CatController.BeginWork(this);
				}
				return;
			}
		}

		// 即座にステートを変更する
		_SetState(state_, param, resumed);
	}

	/// <summary>
	/// ステートを強制的に変える
	/// </summary>
	/// <param name="state">変更するステート</param>
	/// <param name="param">起動時のパラメータ</param>
	/// <param name="resumed">データからの復帰か</param>
	public void ForceChangeState(CharacterState state, object param = null, bool resumed = false)
	{
		// Unlike ChangeState, this ignores DelayMovedState and replaces the stack at once.
		var state_ = _CreateState(state.ToString());

		_SetState(state_, param, resumed);
	}

	/// <summary>
	/// Steps run in order: the old state finishes, its routines are dropped without their
	/// callbacks, and an old work state ends. The new state then begins work unless beginWork is
	/// false or it is Purchase. Its routine becomes the only stack entry, so it inherits no traits.
	/// </summary>
	private void _SetState(CharacterStateBase state, object param, bool resumed, bool beginWork = true)
	{
		if (currentState != null)
		{
			// ステート終了処理
			currentState.OnFinished();
		}
		// ルーチンを破棄する
		contextStack.Clear();
		if (currentState != null && currentState.IsWorkState())
		{
			CatController.EndWork(this);
		}
		if (beginWork && state.IsWorkState() && state.State != CharacterState.Purchase)
		{
			CatController.BeginWork(this);
		}
		currentState = state;
		_PushRoutine(state.Routine(param, resumed), state.RoutineTraits, state.DefaultTapReaction);
	}

	/// <summary>
	/// 中断要求されているかを調べます。
	/// </summary>
	/// <returns>
	/// 中断要求されているならtrue、そうでなければfalse
	/// </returns>
	public bool RequestingAbort()
	{
		// Routines running with DelayMovedState can poll this to end early once a change is
		// waiting.
		return nextStateParam != null;
	}
	/// <summary>
	/// 次のステートが仕事状態かを返します。
	/// </summary>
	/// <returns>
	/// 次のステートが仕事状態ならtrue、そうでなければfalse
	/// </returns>
	public bool IsNextStateWorking()
	{
		return nextStateParam != null && nextStateParam.state.IsWorkState();
	}

	/// <summary>
	/// 指定したスタックを空にして、登録されている終了処理を実行します。
	/// </summary>
	/// <param name='stack'>
	/// 指定したスタック
	/// </param>
	private void _ClearStack(Stack<CONTEXT> stack)
	{
		// Unlike the clears in _SetState and Exit, this runs the onCompleted of each popped
		// routine, from the top down.
		while (stack.Count > 0)
		{
			var context = stack.Pop();
			if (context.onCompleted != null)
			{
				context.onCompleted();
			}
		}
	}

	/// <summary>
	/// 指定したステートの実行を終了させます。
	/// </summary>
	/// <param name='state'>
	/// 指定したステート
	/// </param>
	public void Exit(CharacterStateBase state)
	{
		// Only the state that is still current is ended; a stale state calling Exit has no effect.
		// With the stack empty and currentState null, _Routine next applies a pending state or
		// enters Walk.
		if (currentState == state)
		{
			currentState.OnFinished();
			contextStack.Clear();
			currentState = null;
		}
	}

	/// <summary>
	/// ルーチン（シーケンス）を処理スタックに突っ込む
	/// </summary>
	/// <param name='context'>コルーチンルーチンを指定する</param>
	public void PushRoutine(IEnumerator context, ROUTINE_TRAITS traits = ROUTINE_TRAITS.None, TapReactionContext tapReaction = null, System.Action onCompleted = null)
	{
		_PushRoutine(context, traits, tapReaction, onCompleted);
	}

	private void _PushRoutine(IEnumerator routine, ROUTINE_TRAITS traits, TapReactionContext tapReaction, System.Action onCompleted = null)
	{
		if (contextStack.Count > 0)
		{
			var old = contextStack.Peek();
			// 上書きできないトレイトは上書きできないように修正
			traits |= old.traits & (ROUTINE_TRAITS)(~1);

			// A null reaction is inherited from below unless this routine itself has
			// LowLayerTapReactionNotUsed.
			if (tapReaction == null && (traits & ROUTINE_TRAITS.LowLayerTapReactionNotUsed) == 0)
			{
				tapReaction = old.reaction;
			}
		}

		var context = new CONTEXT(routine, traits, tapReaction, onCompleted);
		contextStack.Push(context);
	}

	private void _SetNextState()
	{
		// beginWork is false because ChangeState already called BeginWork when it reserved a work
		// state.
		_SetState(nextStateParam.state, nextStateParam.param, nextStateParam.resumed, false);
		nextStateParam = null;
	}

	/// <summary>
	/// 非アクティブなキャラクタ群
	/// </summary>
	static HashSet<Character> inactiveCharacter = new HashSet<Character>();
	/// <summary>
	/// inactiveCharacterから消去If用バッファ
	/// </summary>
	static HashSet<Character> unregisterCharacter = new HashSet<Character>();
	/// <summary>
	/// 非アクティブなキャラクタリストに追加する（削除バッファからは削除）
	/// </summary>
	/// <param name='character'>
	/// 対象とするキャラクタ
	/// </param>
	static void _RegisterInactiveCharacter(Character character)
	{
		// Dropping any pending removal first keeps a character registered when it is stopped again
		// before the next sweep.
		unregisterCharacter.Remove(character);
		inactiveCharacter.Add(character);
	}
	/// <summary>
	/// 非アクティブなキャラクタリストに削除バッファに追加する
	/// </summary>
	/// <param name='character'>
	/// 対象とするキャラクタ
	/// </param>
	static void _UnregisterInactiveCharacter(Character character)
	{
		// Removal is only buffered here, and CheckInterruptInactiveCharacter applies it, so this
		// call never changes the set that loop iterates.
		unregisterCharacter.Add(character);
	}

	/// <summary>
	/// 非アクティブなキャラクタに中断チェックをする
	/// </summary>
	public static void UpdateInactiveChara()
	{
		CheckInterruptInactiveCharacter();
	}
	
	/// <summary>
	/// 非アクティブなキャラクタリストに中断チェックをする
	/// </summary>
	public static void CheckInterruptInactiveCharacter()
	{
		// Buffered removals are applied before the loop, and again after it for characters found
		// reactivated or destroyed during it.
		inactiveCharacter.RemoveWhere(chara => unregisterCharacter.Contains(chara));
		unregisterCharacter.Clear();

		foreach (var chara in inactiveCharacter)
		{
			// The null test also catches destroyed objects through Unity's overloaded comparison.
			if (chara == null || !chara.IsStop())
			{
				_UnregisterInactiveCharacter(chara);
				continue;
			}

			if (chara.IsCheckInterruptInInactive)
			{
				chara._CheckInterrupt();
			}
		}
		
		inactiveCharacter.RemoveWhere(chara => unregisterCharacter.Contains(chara));
		unregisterCharacter.Clear();
	}
	
	/// <summary>
	/// 中断
	/// </summary>
	void _CheckInterrupt()
	{
		// A character with no state skips the check, as does one whose top routine has
		// NoCheckInterrupt; pushed routines inherit that flag.
		if (currentState == null)
		{
			return;
		}
		
		// 中断チェック無効時は何もしない
		if (contextStack.Count > 0 && (contextStack.Peek().traits & ROUTINE_TRAITS.NoCheckInterrupt) != 0)
		{
			return;
		}
		
		currentState.CheckInterrupt();
	}
	
	/// <summary>
	/// タップされたときの反応をおこなう
	/// </summary>
	public void TapReaction()
	{
		if (contextStack.Count <= 0)
		{
			return;
		}
		var c = contextStack.Peek();
		if (c == null)
		{
			return;
		}
		var reaction = c.reaction;
		if (reaction == null)
		{
			return;
		}

		// An immediate reaction runs and leaves the stack untouched.
		if (reaction.ImmediateTapReaction != null)
		{
			reaction.ImmediateTapReaction();
			return;
		}
		// Pushed with LowLayerTapReactionNotUsed and no reaction, the tap routine does not inherit
		// one. Further taps do nothing until it finishes, but it still inherits the other traits
		// from below.
		_PushRoutine(reaction.Routine(), ROUTINE_TRAITS.LowLayerTapReactionNotUsed, null);
	}

	/// <summary>
	/// ショップのカウンターへ向かわせる
	/// </summary>
	/// <param name='pos'>カウンターの位置</param>
	public void GoShopCounter(Vector3 pos)
	{
		var shopCat = currentState as CharacterState_ShopCat;
		if (shopCat != null)
		{
			shopCat.GoShopCounter(pos);
		}
	}

	/// <summary>
	/// 現在のステートを指定した型で取得する
	/// </summary>
	/// <returns>指定した型でなければnull</returns>
	public State GetStateClass<State>() where State : CharacterStateBase
	{
		// Returns null when there is no state or the state is not of type State.
		return currentState as State;
	}

	public void EndFacilityWorking()
	{
		var facility = currentState as CharacterState_Facility;
		if (facility != null)
		{
			facility.EndWorking();
		}
	}

	/// <summary>
	/// ループアニメを再生する
	/// </summary>
	/// <param name='anime'>アニメーションID</param>
	public void PlayLoopAnime(CharaAnime anime)
	{
		animeManager.PlayLoop(anime, false);
	}
	
	/// <summary>
	/// オプションを適用する
	/// </summary>
	/// <param name='option'>Option.</param>
	public void SetOption(CharaOption option)
	{
		animeManager.ActiveOption(option);
	}
	
	public CharacterStateBase CurrentState
	{
		get
		{
			return currentState;
		}
	}

	public static readonly Vector3 JumpVector = new Vector3(0f, 1.73205f, 0f);

	public void SetRight()
	{
		// Clears bit 0 and then sets it: BackLeft (2) becomes BackRight (3).
		Direction = (Direction & ~DIRECTION.LeftRightMask) | DIRECTION.Right;
	}

	public void SetLeft()
	{
		Direction = (Direction & ~DIRECTION.LeftRightMask) | DIRECTION.Left;
	}
	
	public void SetFront()
	{
		// Left and Front are both 0, so this only clears bit 1: BackRight (3) becomes FrontRight
		// (1).
		Direction = (Direction & ~DIRECTION.FrontBackMask) | DIRECTION.Left;
	}

	public void SetBack()
	{
		Direction = (Direction & ~DIRECTION.FrontBackMask) | DIRECTION.Back;
	}

	public void SetLeftOrRight(bool left)
	{
		if (left)
		{
			SetLeft();
			return;
		}
		SetRight();
	}

	public void SetFrontOrBack(bool front)
	{
		if (front)
		{
			SetFront();
			return;
		}
		SetBack();
	}

	public void SetLeftOrRight()
	{
		if (Random.Range(0, 2) == 0)
		{
			SetLeft();
		}
		else
		{
			SetRight();
		}
	}

	public void SetFrontOrBack()
	{
		if (Random.Range(0, 2) == 0)
		{
			SetFront();
		}
		else
		{
			SetBack();
		}
	}

	public void FlipFB()
	{
		// XOR toggles bit 1: BackRight (3) becomes FrontRight (1), and back again.
		Direction ^= DIRECTION.Back;
	}

	public void FlipLR()
	{
		Direction ^= DIRECTION.Right;
	}
	
	public static DIRECTION FlipFB(DIRECTION d)
	{
		return d ^ DIRECTION.Back;
	}

	public static DIRECTION FlipLR(DIRECTION d)
	{
		return d ^ DIRECTION.Right;
	}

	public static bool IsFront(DIRECTION direction)
	{
		// Only bit 1 is tested; when it is clear, the facing is front.
		return (direction & DIRECTION.Back) == DIRECTION.Front;
	}

	public static bool IsBack(DIRECTION direction)
	{
		return (direction & DIRECTION.Back) == DIRECTION.Back;
	}
	
	public static bool IsLeft(DIRECTION direction)
	{
		return (direction & DIRECTION.Right) == DIRECTION.Left;
	}
	
	public static bool IsRight(DIRECTION direction)
	{
		return (direction & DIRECTION.Right) == DIRECTION.Right;
	}

	public static bool IsEqualFrontBack(DIRECTION a, DIRECTION b)
	{
		// Compares bit 1 alone, so FrontLeft and FrontRight count as equal here.
		return ((int)a & (int)DIRECTION.FrontBackMask) == ((int)b & (int)DIRECTION.FrontBackMask);
	}

	public static bool IsEqualLeftRight(DIRECTION a, DIRECTION b)
	{
		return ((int)a & (int)DIRECTION.LeftRightMask) == ((int)b & (int)DIRECTION.LeftRightMask);
	}

	public void SetDirectionByVector(Vector3 v)
	{
		Direction = GetDirectionByVector(v);
	}

	public DIRECTION GetDirectionByVector(Vector3 v)
	{
		// Starts from the current facing, so a zero component keeps that axis: v=(-1,0,0) on
		// BackRight gives BackLeft. Positive y sets back; negative y clears bit 1, since Left is 0
		// like Front.
		var d = Direction;
		if (v.x > 0f)
		{
			d = (d & ~DIRECTION.LeftRightMask) | DIRECTION.Right;
		}
		else if (v.x < 0f)
		{
			d = (d & ~DIRECTION.LeftRightMask) | DIRECTION.Left;
		}

		if (v.y > 0f)
		{
			d = (d & ~DIRECTION.FrontBackMask) | DIRECTION.Back;
		}
		else if (v.y < 0f)
		{
			d = (d & ~DIRECTION.FrontBackMask) | DIRECTION.Left;
		}

		return d;
	}
	private static int generateId = 0;
}

/// <summary>
/// Serializable wrapper for CharacterState that stores the value and its name string; implicit
/// conversions let it be assigned and read like the enum. Equals and GetHashCode use only the enum
/// value.
/// </summary>
[System.Serializable]
public class CharacterStateProperty
{
	[SerializeField]
	string enumValueString;
	[SerializeField]
	CharacterState enumValue;

	public CharacterStateProperty(CharacterState value)
	{
		enumValue = value;
		enumValueString = value.ToString();
	}

	public override string ToString()
	{
		return enumValue.ToString();
	}

	public override int GetHashCode()
	{
		return enumValue.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		CharacterStateProperty property = obj as CharacterStateProperty;
		return property != null && enumValue == property.enumValue; 
	}

	public static implicit operator CharacterState(CharacterStateProperty property)
	{
		return property.enumValue;
	}
	public static implicit operator CharacterStateProperty(CharacterState value)
	{
		return new CharacterStateProperty(value);
	}
	public static implicit operator int(CharacterStateProperty property)
	{
		return (int)property.enumValue;
	}
}
