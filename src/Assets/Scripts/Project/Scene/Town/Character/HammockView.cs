/*
 * Lets the hammock net move with the character sleeping in it. The offset is applied from the rest
 * position saved in Awake.
 */
using UnityEngine;

/// <summary>
/// ハンモックの網の表示（寝ているキャラと一緒に揺らす）
/// </summary>
public class HammockView : MonoBehaviour
{
	[SerializeField] private Transform	hammockNet;

	private Vector3	netDefaultPosition;

	void Awake()
	{
		netDefaultPosition = hammockNet.localPosition;
	}

	/// <summary>
	/// 網を基本位置からずらす
	/// </summary>
	public void SetHammockNetPositoin(Vector3 offset)
	{
		// The offset is not cumulative: two calls with (0,-0.1,0) leave the net at the same place.
		hammockNet.localPosition = netDefaultPosition + offset;
	}
}
