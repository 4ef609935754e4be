/*
 * Each frame, sets a text counter according to the game's state: during the countdown it shows 3,
 * 2 or 1 in white at a fixed size, and during play and results it shows GetInsertedCount's value;
 * other states blank it. The "Counter" animation replays only when the shown number changes.
 */
using UnityEngine;

public class BallTossGameBallCounter : MonoBehaviour {

	[SerializeField]
	private BallTossGame m_Decoparts;

	[SerializeField]
	private TextMesh m_CounterMesh;
	[SerializeField]
	private TextMeshHelper m_CounterHelper;

	/// <summary>
	/// Last number shown; a reset to 0 makes the next 1–3 countdown value count as a change.
	/// </summary>
	private int m_CachedCounter;

	private void Update() {
		switch(m_Decoparts.m_State) {
			case BallTossGameState.COUNTDOWN:
				int cd = BallTossGameManager.I.GetCountDown();
				if (cd == 1 || cd == 2 || cd == 3) {
					if (m_CachedCounter != cd) {
						m_CachedCounter = cd;
						m_CounterHelper.text = cd.ToString();
						m_CounterMesh.characterSize = 0.2f;
						m_CounterHelper.Color = new Color32(255, 255, 255, 255);
						m_CounterHelper.animation.Play("Counter");
					}
				} else {
					m_CachedCounter = 0;
					m_CounterHelper.text = string.Empty;
				}
				break;
			case BallTossGameState.GAMING:
			case BallTossGameState.RESULTING:
				if (m_Decoparts.m_SuccessBallPool == null) {
					m_CounterHelper.text = string.Empty;
					break;
				}

				int insertedCount = GetInsertedCount();
				if (m_CachedCounter != insertedCount) {
					m_CachedCounter = insertedCount;
					// If neither check holds, the previous color stays.
					if (m_Decoparts.IsRed()) {
						m_CounterHelper.Color = new Color32(230, 35, 35, 255);
					}
					if (m_Decoparts.IsWhite()) {
						m_CounterHelper.Color = new Color32(252, 246, 206, 255);
					}
					m_CounterHelper.text = insertedCount.ToString();
					m_CounterHelper.animation.Play("Counter");
				}
				break;
			default:
				m_CachedCounter = 0;
				m_CounterHelper.text = string.Empty;
				break;
		}
	}

	private int GetInsertedCount() {
		int count = 0;
		return count;
	}

}
