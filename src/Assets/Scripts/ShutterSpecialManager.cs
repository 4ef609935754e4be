/*
 * Rebuilds a vertical list of item boxes from a prefab, tells ShutterParentManager how far the
 * list may scroll, and registers the boxes' planes with a clipping object so they are cut to its
 * area. SetShutterItemCount refreshes the counts of boxes already built.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShutterSpecialManager : MonoBehaviour {

	public static ShutterSpecialManager sInstance;

	public GameObject m_ShutterBoxPrefab;
	public exClipping m_Clip;
	public Transform m_ItemListObject;
	
	// Use this for initialization
	void Awake()
	{
		sInstance = this;
	}
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void SetInnerShutter(List<ItemList> Items )									//Initで処理を行うと初回の呼び出し順が解らないのでStartで処理すること
	{
		foreach(Transform n in m_ItemListObject)
		{
			Destroy(n.gameObject);
		}

		// Boxes are stacked 180 units apart going down; Unity removes the children destroyed above
		// only at the end of the frame.
		for(int i = 0; i < Items.Count; i++ )
		{
			GameObject shutterBox = (GameObject)Instantiate(m_ShutterBoxPrefab);
			shutterBox.GetComponent<ShutterBoxManager>().SetShutterBoxParam(Items[i], PlayerController.GetItemCount(Items[i]));
			shutterBox.transform.parent = m_ItemListObject;
			shutterBox.transform.localPosition = new Vector3(0, -180.0f * i, 0);
		}
		
		m_ItemListObject.localPosition = Vector3.zero;
		// The scroll bound is 200 per item beyond four: 6 items give 400, and 3 give -200.
		ShutterParentManager.sInstance.SetLimit((200 * (Items.Count - 4)));

		Clipping(m_Clip.transform);
	}

	public void SetShutterItemCount()
	{
		foreach(Transform n in m_ItemListObject)
		{
			ShutterBoxManager shutterBox = n.GetComponent<ShutterBoxManager>();
			if(shutterBox != null)
			{
				shutterBox.SetShutterBoxParam(PlayerController.GetItemCount(shutterBox.m_ItemName));
			}
			
		}
	}
	public void Clipping(Transform clipping)
	{
		foreach( Transform t in clipping )
		{
			exPlane plane = t.GetComponent<exPlane>();
			if(plane != null && t.tag != "UIObject")
				m_Clip.AddPlane( plane );
			Clipping(t);
		}
	}
}
