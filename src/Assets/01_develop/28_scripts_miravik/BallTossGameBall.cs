/*
 * Moves a thrown ball along a Bezier2 curve: each progress value t passed to OnUpdateBallPos
 * places the ball at GetPointAtTime(t) in local space. On completion the ball stays for one second
 * before it is deactivated and destroyed.
 */
using UnityEngine;
using System.Collections;

public class BallTossGameBall : MonoBehaviour {

	public Bezier2 m_BallPath;

	public float m_Time;

	public void SetBezier( Bezier2 bezier ) {
		m_BallPath = bezier;
	}

	private void OnUpdateBallPos(float t) {
		transform.localPosition = m_BallPath.GetPointAtTime(t);

		m_Time = t;
	}

	private void OnCompleteBallPos() {
		StartCoroutine(DeleteBall());
	}

	private IEnumerator DeleteBall() {
		yield return new WaitForSeconds(1.0f);
		gameObject.SetActive(false);
		Destroy(gameObject);
	}
}
