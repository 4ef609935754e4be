/*
 * Rocks seven animated objects back and forth on their z rotation. Each object turns deltaTime /
 * m_SwingSpeed degrees per frame in its current direction. It reverses once its accumulated time
 * passes a random limit between m_MinSwing and m_MaxSwing. After every second reversal, which is
 * one full back-and-forth, it draws a new limit. Tapping plays the same tap clip on all objects.
 */
using UnityEngine;

public class BalloonWagon : DecopartsManager {

	/// <summary>
	/// The per-object arrays below are fixed at 7 entries, so this array must not grow past 7.
	/// </summary>
	public Animation[] ObjectAnimations = new Animation[7];

	[SerializeField]
	private float m_MaxSwing = 20f;

	[SerializeField]
	private float m_MinSwing = 10f;

	[SerializeField]
	private float m_SwingSpeed = 1f;

	private float[] m_SwingList = new float[7];

	private float[] m_DeltaTimeList = new float[7];

	private float[] m_SumDeltaTimeList = new float[7];
	
	private bool[] m_RFlag = new bool[7];

	private int[] m_TurnCount = new int[7];

	// 初期化
	private void Start() {
		for(int i=0; i<m_SwingList.Length; i++) {
			m_SwingList[i] = Random.Range(m_MinSwing, m_MaxSwing);
			// Random.Range(0, 100) gives 0–99, so 49 of the 100 possible values start an object
			// turning in the positive direction.
			m_RFlag[i] = (Random.Range(0, 100) > 50) ? true : false;
		}
	}

	private void Update() {
		for(int i=0; i<m_DeltaTimeList.Length; i++) {
			m_DeltaTimeList[i] = Time.deltaTime / m_SwingSpeed;
			m_SumDeltaTimeList[i] += Time.deltaTime / m_SwingSpeed;
		}
		DefaultAction();
	}

	public override void TapAction() {
		for(int i=0; i<ObjectAnimations.Length; i++){
			ObjectAnimations[i].Play("BalloonWagonAnimationTap");
		}
	}

	public void DefaultAction() {
		for(int i=0; i< ObjectAnimations.Length; i++){
			float nowAngle = ObjectAnimations[i].transform.localEulerAngles.z;
			float changeAngle = (m_RFlag[i] == true) ? m_DeltaTimeList[i] : -m_DeltaTimeList[i];
			ObjectAnimations[i].transform.localEulerAngles = new Vector3(0f, 0f, nowAngle+changeAngle);
			// With m_SwingSpeed 1 and a limit of 15, an object turns about 15 degrees over 15
			// seconds and then the same amount back.
			if(m_SumDeltaTimeList[i] > m_SwingList[i]){
				m_SumDeltaTimeList[i] = 0;
				m_RFlag[i] = (m_RFlag[i]==true) ? false : true;
				m_TurnCount[i]++;
				if(m_TurnCount[i] == 2){
					m_TurnCount[i] = 0;
					m_SwingList[i] = Random.Range(m_MinSwing, m_MaxSwing);
				}
			}
		}
	}
}
