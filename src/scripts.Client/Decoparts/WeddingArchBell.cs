/*
 * Swings a bell with a decaying sine rotation for a random number of periods while its sound
 * plays. isAlreadyRinging keeps a second swing from starting until the first ends or StopSE resets
 * it.
 */
using UnityEngine;
using System.Collections;

public class WeddingArchBell : MonoBehaviour {
	[SerializeField]
	public SoundManager.SE m_BellSound;
	[SerializeField]
	public float AngleLimit;
	[SerializeField]
	private float lambda;
	[SerializeField]
	private int m_MinSwingCount;
	[SerializeField]
	private int m_MaxSwingCount;
	
	bool isAlreadyRinging;
	// Use this for initialization
	void Start () {
		isAlreadyRinging = false;
	}
	
	public void StartSwinging(){
		if (!isAlreadyRinging)
		{
			Debug.Log("DingDong");
			// The coroutine is started by name so that StopCoroutine with the same name can stop
			// it.
			StartCoroutine("SwingAndRinging");
		}
	}

	public void StopSE(){
		isAlreadyRinging = false;
		SoundManager.GetInstance().StopSE(m_BellSound);
		StopCoroutine("SwingAndRinging");
		transform.rotation = Quaternion.Euler(Vector3.zero);
	}

	IEnumerator SwingAndRinging(){
		isAlreadyRinging = true;
		float interval = 0;
		float timer = 0;
		float AngleRate = 1f;
		int MaxSwingCount = Random.Range(m_MinSwingCount,m_MaxSwingCount);
		int swingCount = 0;
		AngleRate = 1f;
		SoundManager.GetInstance().Play(m_BellSound,-1);
		timer = 0;
		while(swingCount < MaxSwingCount) {
			timer += Time.deltaTime;
			if (swingCount >2){
				// From the fourth period the amplitude shrinks by 0.55 per period: 0.55 at swing
				// 3, and about 0.30 at swing 4.
				AngleRate = Mathf.Pow(0.55f, swingCount-2);
			}
			float dTheta = AngleLimit*AngleRate * Mathf.Sin(2 * Mathf.PI * timer / lambda);
			Vector3 rot = new Vector3(0, 0, dTheta);
			transform.rotation = Quaternion.Euler(rot);
			swingCount = Mathf.FloorToInt(timer / lambda);
			yield return null;
		}
		yield return null;
		isAlreadyRinging = false;
	}
}
