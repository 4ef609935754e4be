/*
 * Opens a lid sprite while a dragged item is over this trash box and, while it is open, lets an
 * item be thrown away. Entering the trigger with a collider whose ShutterItemHitCheck holds an
 * item other than NONE calls OpenUI, which sets m_EnterFlag and moves the lid to its open pose.
 * Leaving the trigger calls CloseUI. DeleteItem spawns the item's sprite under this object and
 * subtracts the count from the player's stock only while the flag is set; otherwise it does
 * nothing.
 */
using UnityEngine;

public class TrashBoxManager : MonoBehaviour {
	public Transform m_TrashFuta;
	public GameObject m_UseItemUISprite;

	private bool m_EnterFlag;
	private OpenState m_OpenState;

	/// <summary>
	/// Lid poses are local to the lid's parent; the open pose shifts it right and down and turns it
	/// -120 degrees about Z.
	/// </summary>
	private Vector3 m_FutaDefaultPos = new Vector3(0, 55, -1);
	private Vector3 m_FutaOpenPos = new Vector3(60, 18, -1);

	private Vector3 m_FutaDefaultRotate = Vector3.zero;
	private Vector3 m_FutaOpenRotate = new Vector3(0, 0, -120f);

	enum OpenState : int
	{
		NONE = -1,
		OPEN,
	};

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	void OnTriggerEnter(Collider other)
	{
		if (null != other)
		{
			ShutterItemHitCheck shutterItemHitCheck = other.GetComponent<ShutterItemHitCheck>();
			if ((null != shutterItemHitCheck) && (ItemList.NONE != shutterItemHitCheck.m_Item))
			{
				OpenUI();
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (null != other)
		{
			ShutterItemHitCheck shutterItemHitCheck = other.GetComponent<ShutterItemHitCheck>();
			if ((null != shutterItemHitCheck) && (ItemList.NONE != shutterItemHitCheck.m_Item))
			{
				CloseUI();
			}
		}
	}

	public void OpenUI()
	{
		m_EnterFlag = true;
		this.m_TrashFuta.localPosition = m_FutaOpenPos;
		this.m_TrashFuta.localEulerAngles = m_FutaOpenRotate;
	}

	public void CloseUI()
	{
		m_EnterFlag = false;
		this.m_TrashFuta.localPosition = m_FutaDefaultPos;
		this.m_TrashFuta.localEulerAngles = m_FutaDefaultRotate;
	}

	public void DeleteItem(ItemList item, int count = 1)
	{
		if (m_EnterFlag)
		{
			CreateUseItems(this.transform, item);
			// A negative count is passed, so the default of 1 removes one item.
			PlayerController.AddItemCount(item, -count);
		}
	}

	private void CreateUseItems(Transform hitObj, ItemList itemName)
	{
		//エフェクト生成
		GameObject obj = (GameObject)Instantiate(m_UseItemUISprite);
		exSprite sprite = obj.GetComponent<exSprite>();
		
		obj.transform.parent = hitObj;

		SpriteUtility.SetItemSprite(sprite, itemName, ItemMaterialType.Default);
		sprite.scale = new Vector2(1.5f, 1.5f);
	}
}
