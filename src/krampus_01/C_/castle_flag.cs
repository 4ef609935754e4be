/*
 * Swings a flag around its local Y axis in repeating cycles. Each cycle picks a random length, a
 * random peak angle and a turn-around time, eases out to the peak, eases back to zero, and snaps
 * to zero rotation when the cycle ends.
 */
using UnityEngine;


public class CastleFlag : MonoBehaviour
{

	// 左右に移動する角度
	[SerializeField] private float m_Min_Y_Rotation = 10f;
	[SerializeField] private float m_Max_Y_Rotation = 40f;
	private float m_To_Y_Rotation = 0f;


	//m_Total_Timeがこの値を超えたら0に戻ります
	private float m_Limit_Time = 0f;

	// このタイミングで逆回転
	[SerializeField] private float m_Fast_Leach_Rotation_Time = 0.4f;
	[SerializeField] private float m_Slow_Leach_Rotation_Time = 0.6f;
	private float m_Center_Time = 0f;

	//１度フラグを揺らしてから次揺れるまでの時間
	[SerializeField] private float m_Min_Interval_Time		= 1f;
	[SerializeField] private float m_Max_Interval_Time		= 2f;

	//一回1セット目のフラグ揺らしてからの経過時間
	private float m_Total_Time = 0f;


	void Update()
	{

		// A total time of zero marks the start of a new cycle. For example, a limit of 1.5 s and a
		// factor of 0.5 put the turn-around at 0.75 s.
		if (m_Total_Time == 0f)
		{
			m_Limit_Time				= Random.Range(m_Min_Interval_Time,m_Max_Interval_Time);
			m_Center_Time				= m_Limit_Time * Random.Range(m_Fast_Leach_Rotation_Time, m_Slow_Leach_Rotation_Time);
			m_To_Y_Rotation				= Random.Range(m_Min_Y_Rotation, m_Max_Y_Rotation);
		}

		//Timeを経過させる
		m_Total_Time += Time.deltaTime;

		if (m_Limit_Time < m_Total_Time)
		{
			// Setting the total back to zero makes the next frame start a new cycle with fresh
			// random values.
			m_Total_Time = 0f;
			// 角度を固定(最初に調整した角度で固定)
			transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}
		else if (m_Center_Time < m_Total_Time)
		{
			// After the turn-around, the angle eases from the peak back to zero across the rest of
			// the cycle.
			transform.localRotation = Quaternion.Euler(0f,
			                                           	Mathf.Lerp(m_To_Y_Rotation,
			                                           		0f,
			                                           		(m_Total_Time - m_Center_Time)/(m_Limit_Time - m_Center_Time)
			                                           		),
			                                           	0f);
		}
		else
		{
			// Before the turn-around, the angle eases from zero toward the peak, reaching it at
			// m_Center_Time.
			transform.localRotation = Quaternion.Euler(0f,
			                                           	Mathf.Lerp(0f,
			                                           		m_To_Y_Rotation,
			                                           		m_Total_Time / m_Center_Time
			                                           		),
			                                           	0f);
		}
	}
}
