// The start's part of the Funassyi that visits the order shop: it tells where it stands on the screen each time it takes its place in
// the line (its WAITSHOP), so that a player (or a test) can touch it.
using System;
using UnityEngine;

public class FunassyiPlace : MonoBehaviour
{
	OrderShopCharaManager.State m_Was;

	void Update()
	{
		OrderShopCharaManager.State state = GetComponent<OrderShopFunassyiManager>().CharaState;
		if (state == OrderShopCharaManager.State.WAITSHOP && state != m_Was) {
			Vector3 at = Camera.main.WorldToScreenPoint(transform.position);
			Console.WriteLine("[start] the Funassyi stands at " + (int)at.x + " " + (int)at.y);
		}
		m_Was = state;
	}
}
