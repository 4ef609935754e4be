using UnityEngine;

public class FacilityChildHitCheck : MonoBehaviour {

	public ProcessingFacilityUI2 m_FacilityUI;
	public ItemList m_Item;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// This runs on every physics step while the two overlap. It takes one from the shutter count
	/// each step, but only for the same item and only while this sprite's tint is not white.
	/// </summary>
	void OnTriggerStay(Collider other)
	{
		if(other != null)
		{
			var shutterSprite = other.GetComponent<ShutterItemHitCheck>();
			if(shutterSprite != null && shutterSprite.m_Item == m_Item && GetComponent<exSprite>().color!=Color.white)
			{
				shutterSprite.DecrementCount(1);
			}
		}
	}
};
