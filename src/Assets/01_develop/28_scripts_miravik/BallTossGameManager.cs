/*
 * Coordinates all ball-toss booths as one shared round. Booths join through EntryToGame and leave
 * through AbstentionGame. Update then walks the round through ACCEPTING, WAIT_ALL_READY,
 * COUNTDOWN, GAMING and RESULTING, driven by timers and by each booth's own m_State, and each
 * BallTossGame polls this m_State to follow along. The round ends when any booth's success
 * container reaches m_GameSetCount children or when no booth remains. The leader is fixed at that
 * moment, and the entry list is cleared after the result timer runs out.
 */
using UnityEngine;
using System.Collections.Generic;

// GameControllerに入れるとやりにくい
public class BallTossGameManager : Singleton<BallTossGameManager> {

	public BallTossGameManagerState m_State;

	/// <summary>
	/// Number of scored balls in a single booth that ends the round for every booth.
	/// </summary>
	[SerializeField]
	private int m_GameSetCount = 20;

	[SerializeField]
	private float m_AcceptCountDownLimit = 10.0f;
	[SerializeField]
	private float m_AcceptCountDown;

	[SerializeField]
	private float m_StartCountDownLimit = 10.0f;
	[SerializeField]
	private float m_StartCountDown;

	[SerializeField]
	private float m_ResultingCountDownLimit = 3.0f;
	[SerializeField]
	private float m_ResultingCountDown;

	[SerializeField]
	private List<BallTossGame> m_Entered;

	private BallTossGame m_Most;

	/// <summary>
	/// Starts in ACCEPTING with zero timers, so the first Update moves straight to WAIT_ALL_READY.
	/// If no booth has entered, it also moves on to COUNTDOWN in that same frame, because an empty
	/// list counts as all ready.
	/// </summary>
	protected override void Initialize() {
		m_State = BallTossGameManagerState.ACCEPTING;
		m_AcceptCountDown = 0.0f;
		m_StartCountDown = 0.0f;
		m_ResultingCountDown = 0.0f;
	}

	// ゲームにエントリすると取得したインスタンスのメソッドを実行する
	// →キャラの先手取りで複数BallTossが呼ばれることがある対処
	public void EntryToGame( BallTossGame ballTossGame) {
		// スレッド実行されてしまうので排他的にする
		lock(this) {
			// 誰もいない状態だったら受付状態から始める
			if (m_State == BallTossGameManagerState.ACCEPTING_NEVER) {
				// 初めての参加でAcceptに入る
				m_AcceptCountDown = m_AcceptCountDownLimit;
				// 受け付け開始状態に
				m_State = BallTossGameManagerState.ACCEPTING;
			}

			// もう入っているかチェック
			if(!m_Entered.Contains(ballTossGame)) {
				m_Entered.Add(ballTossGame);
			}
		}
	}

	/// <summary>
	/// Whole seconds left in the start countdown, rounded down: 9.99 gives 9, and anything under 1
	/// gives 0.
	/// </summary>
	public int GetCountDown() {
		return Mathf.FloorToInt( m_StartCountDown );
	}

	// ゲームから離脱する
	public bool AbstentionGame(BallTossGame ballTossGame) {
		lock(this) {
			// 離脱に成功
			if(m_Entered.Contains(ballTossGame)) {
				m_Entered.Remove(ballTossGame);
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Returns false until a leader has been judged; m_Most keeps the previous round's leader until
	/// the next switch to RESULTING.
	/// </summary>
	public bool IsMost(BallTossGame ballTossGame) {
		if(m_Most == null) {
			return false;
		}

		return m_Most == ballTossGame;
	}

	private void Update() {

		// 参加人数がいなくなって、WAIT ALL READY か GAMING か RESULTING のときだけ
		// ACCEPTING NEVER になる
		if(m_Entered.Count == 0) {
			// An empty list resets the round only in these three states; during ACCEPTING or
			// COUNTDOWN the timers keep running.
			if(m_State == BallTossGameManagerState.WAIT_ALL_READY || m_State == BallTossGameManagerState.GAMING || m_State == BallTossGameManagerState.RESULTING) {
				m_State = BallTossGameManagerState.ACCEPTING_NEVER;
			}
		}

		// 何か入場してくるまで不感状態
		if (m_State == BallTossGameManagerState.ACCEPTING_NEVER) {
		}

		// 受付状態
		if(m_State == BallTossGameManagerState.ACCEPTING) {
			// 参加受付待機中
			m_AcceptCountDown -= Time.deltaTime;
			if(m_AcceptCountDown <= 0.0f) {
				// 待機状態に移行
				m_State = BallTossGameManagerState.WAIT_ALL_READY;
			}
		}

		// 待機状態
		if ( m_State == BallTossGameManagerState.WAIT_ALL_READY ) {
			// 待機中
			bool allReady = true;	// まず全員が待機状態
			// The loop never breaks early and only ever lowers the flag, so an empty list leaves
			// it true.
			foreach ( var item in m_Entered ) {
				// 1人でも待機状態じゃないEntryがいたらそいつの行動が終わるまで待つ
				if( item.m_State != BallTossGameState.WAIT_READY ) {
					allReady = false;
				}
			}

			// すべてのEntryが待機状態であればカウントダウン開始
			if( allReady ) {
				m_StartCountDown = m_StartCountDownLimit;
				m_State = BallTossGameManagerState.COUNTDOWN;
			}
		}

		// ゲーム開始直前
		if (m_State == BallTossGameManagerState.COUNTDOWN) {
			m_StartCountDown -= Time.deltaTime;
			if (m_StartCountDown <= 0.0f) {
				// 本格スタート
				m_State = BallTossGameManagerState.GAMING;
			}
		}

		// ゲーム中
		if( m_State == BallTossGameManagerState.GAMING && IsGameEnd()) {
			// ゲーム終了
			m_ResultingCountDown = m_ResultingCountDownLimit;
			m_State = BallTossGameManagerState.RESULTING;
			// 1位を最初に判断しておかないと、落ちたボールが多くなって変わることがある
			m_Most = Judge1st();
		}

		// 結果表示中
		if (m_State == BallTossGameManagerState.RESULTING) {
			// 答え合わせ待機中
			m_ResultingCountDown -= Time.deltaTime;
			if (m_ResultingCountDown <= 0.0f) {
				// 答え合わせまで終了したら、Entryがいなくてもゲーム受付開始状態にする
				m_State = BallTossGameManagerState.ACCEPTING_NEVER;

				// Drops every booth from the list, including any booth whose characters have not
				// yet called Finish.
				m_Entered.Clear();
			}
		}
	}

	/// <summary>
	/// Returns true when no booth is entered, or when any booth's success container holds at least
	/// m_GameSetCount children; booths without a container are skipped.
	/// </summary>
	private bool IsGameEnd() {

		if( m_Entered.Count == 0 ) {
			return true;
		}

		foreach(var ball in m_Entered) {
			if(ball.m_SuccessBallPool != null) {
				if(m_GameSetCount <= ball.m_SuccessBallPool.transform.childCount) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Picks the booth whose success container has the most children. Booths without a container
	/// are skipped, and ties go to the later booth in m_Entered because the comparison uses &lt;=.
	/// For counts 5, 7 and 7 the third booth wins; if no booth has a container, the result is null.
	/// </summary>
	private BallTossGame Judge1st() {
		BallTossGame ballTossGame = null;

		foreach(var game in m_Entered) {
			if(ballTossGame == null && game.m_SuccessBallPool != null) {
				ballTossGame = game;
			}
			else if(game.m_SuccessBallPool != null && ballTossGame.m_SuccessBallPool.transform.childCount <= game.m_SuccessBallPool.transform.childCount) {
				ballTossGame = game;
			}
		}

		return ballTossGame;
	}
}
