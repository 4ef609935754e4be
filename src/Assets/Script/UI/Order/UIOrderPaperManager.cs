using UnityEngine;

/// <summary>
/// Holds only the order id, and Start and Update are empty.
/// </summary>
public class UIOrderPaperManager : MonoBehaviour {

	//orderId
	public int m_OrderId;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
