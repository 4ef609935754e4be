/*
 * Holds an order id on a component whose Start and Update do nothing.
 */
using UnityEngine;

public class OrderPaperManager : MonoBehaviour
{
	public int m_OrderId;


	private void Start()
	{
	}


	private void Update()
	{
	}
}
