/*
 * Swings a bell around its Z axis while a bell sound plays. StartSwinging starts the
 * SwingAndRinging coroutine unless one is already marked as running. StopSE clears that mark,
 * stops the sound and the coroutine, and resets the rotation.
 */
using UnityEngine;
using System.Collections;

public class ChurchBell : MonoBehaviour
{
	[SerializeField] public SoundManager.SE m_BellSound;	//鐘を鳴らす動作で発生するSE
	private bool isAlreadyRinging = false;
	[SerializeField] public float AngleLimit;			//鐘の揺れの最大角度

	//一回鐘を鳴らす動作に要する時間
	[SerializeField] private float lambda;

	/// <summary>
	/// 鐘を鳴らす動作を開始する前にどれだけたかなって音をならしてるかを乱数化する
	/// </summary>
	[SerializeField] private int	m_MinSwingCount;
	[SerializeField] private int	m_MaxSwingCount;

	void Start()
	{
		isAlreadyRinging = false;
	}

	void Update()
	{
		
	}

	// This void is called by other scripts. for other way to start.
	public void StartSwinging()
	{
		// The flag prevents a second coroutine from starting while one is still swinging.
		if (!isAlreadyRinging)
        {
            Debug.Log("DingDong");
            StartCoroutine("SwingAndRinging");
        }
	}

	public void StopSE()
	{
		isAlreadyRinging = false;
		EL_Singleton<SoundManager>.GetInstance().StopSE(m_BellSound);
		StopCoroutine("SwingAndRinging");
		transform.rotation = Quaternion.Euler(Vector3.zero);
	}

	private IEnumerator SwingAndRinging()
	{
		isAlreadyRinging = true;
		float interval = 0.0f;
		float timer = 0.0f;
        float AngleRate = 1.0f;

		// The int Random.Range excludes its maximum, so the swing count runs from m_MinSwingCount
		// to m_MaxSwingCount minus one.
		int MaxSwingCount = Random.Range(m_MinSwingCount, m_MaxSwingCount);
		int swingCount = 0;

		AngleRate = 1.0f;

		EL_Singleton<SoundManager>.GetInstance().Play(m_BellSound, -1);

		timer = 0.0f;

		while (swingCount < MaxSwingCount)
		{
			timer += Time.deltaTime;

			if (swingCount > 2)
			{
				// From the fourth swing on, the amplitude shrinks by 0.55 per swing: swing 3 gives
				// 0.55 and swing 4 about 0.30 of AngleLimit.
				AngleRate = Mathf.Pow(0.55f, (swingCount - 2));
			}

			// A sine wave with a period of lambda seconds; swingCount below counts the whole
			// periods elapsed.
			float dTheta = AngleLimit * AngleRate * Mathf.Sin(2.0f * (float)Mathf.PI *(float)timer / lambda);

			Vector3 rot = new Vector3(0.0f,0.0f,dTheta);

			transform.rotation = Quaternion.Euler(rot);

			swingCount = Mathf.FloorToInt (timer / lambda);

			yield return null;
		}

		yield return null;

		// The flag is cleared when the coroutine ends, but the sound started above is only stopped
		// by StopSE.
		isAlreadyRinging = false;
	}
}
