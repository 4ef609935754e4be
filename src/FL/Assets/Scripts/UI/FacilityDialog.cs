/*
 * Builds the processing facility's crafting dialog. SetFacilityInfo lists every item made at the
 * given facility and shows one button per item. Pressing a button calls SelectFacilityItem, which
 * lays out the chosen item's required materials as black silhouettes. Each SetPlayerItemCount call
 * lights up the slots for one supplied material, and once all are lit it hands the item to the
 * facility manager and closes. SetFacilityInfo must run before any material is supplied, because
 * it sets m_Manager, and FinishClose resets the lists for the next opening.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacilityDialog : DialogBase
{
	public GameObject[]		m_FacilityItemBtnList;
	public exSprite[]		m_FacilityIconList;
	public exSpriteFont[]	m_FacilityTimeList;

	public List<ItemList>	m_ItemList;
	public List<ItemList>	m_MaterialList;

	public exSprite[]		m_FacilityMaterialList;

	public ItemList			m_SelectionItem;

	/// <summary>
	/// One flag per material slot, set once that slot's material has been supplied; slots line up
	/// with m_MaterialList by index.
	/// </summary>
	private bool[] m_ClearMaterial = new bool[6];

	private int m_FacilityId;

	private ProcessingFacilityManager m_Manager;

	protected override void StartOpen()
	{
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		base.CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		// m_ItemList is only ever appended to in SetFacilityInfo, so replacing it here is what
		// keeps button indices starting at zero on the next opening.
		m_ItemList = new List<ItemList>();
		m_MaterialList = new List<ItemList>();
		m_ClearMaterial = new bool[6];
	}

	public void ButtonPressed(ButtonManager iButton)
	{
		string text = iButton.name;
		if (text != null)
		{
		}
	}

	public void ButtonScrolled(ButtonManager iButton)
	{
		string text = iButton.name;
		if (text != null)
		{
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		// Button "Btn_i" maps to m_ItemList[i], because SetFacilityInfo fills the buttons and the
		// list in the same order.
		for (var i = 0; i < m_FacilityItemBtnList.Length; i++) {
			if (iButton.name == "Btn_"+i) {
				this.m_SelectionItem = m_ItemList[i];
				SelectFacilityItem(m_SelectionItem);
			}
		}

		string text = iButton.name;
		if (text != null)
		{
			if (text == "CloseButton")
			{
				UIController.CloseDialog(base.name, null);
			}
		}
	}

	public void SelectFacilityItem(ItemList parentItem)
	{
		// The enum value of the item is used directly as its row index in the item parameter
		// table.
		ItemListParam.InnerClass iparam = GameController.sInstance.m_ItemList.Param[(int)parentItem];
		m_MaterialList.Clear();
		// Clearing the flags together with the material list means a newly selected item starts
		// with no slots marked as supplied.
		System.Array.Clear(m_ClearMaterial, 0, m_ClearMaterial.Length);

		int count = 0;
		// For an ordinary item, each of the five material fields adds MaterialCount copies in
		// turn; for example Material_0 x2 then Material_1 x1 fills slots 0, 1 and 2. Any other
		// shop type adds nothing, so every slot ends up hidden.
		if (iparam.AnyThingShopType == ShopType.NONE) {
			if (iparam.Material_0 != ItemList.NONE) {
				for (int i=0; i < iparam.MaterialCount_0; i++) {
					m_FacilityMaterialList[count].gameObject.SetActive(true);
					SpriteUtility.SetItemSprite(m_FacilityMaterialList[count], iparam.Material_0, ItemMaterialType.Default);
					m_FacilityMaterialList[count].color = Color.black;
					m_MaterialList.Add(iparam.Material_0);
					count++;
				}
			}
			if (iparam.Material_1 != ItemList.NONE) {
				for (int i=0; i < iparam.MaterialCount_1; i++) {
					m_FacilityMaterialList[count].gameObject.SetActive(true);
					SpriteUtility.SetItemSprite(m_FacilityMaterialList[count], iparam.Material_1, ItemMaterialType.Default);
					m_FacilityMaterialList[count].color = Color.black;
					m_MaterialList.Add(iparam.Material_1);
					count++;
				}
			}
			if (iparam.Material_2 != ItemList.NONE) {
				for (int i=0; i < iparam.MaterialCount_2; i++) {
					m_FacilityMaterialList[count].gameObject.SetActive(true);
					SpriteUtility.SetItemSprite(m_FacilityMaterialList[count], iparam.Material_2, ItemMaterialType.Default);
					m_FacilityMaterialList[count].color = Color.black;
					m_MaterialList.Add(iparam.Material_2);
					count++;
				}
			}
			if (iparam.Material_3 != ItemList.NONE) {
				for (int i=0; i < iparam.MaterialCount_3; i++) {
					m_FacilityMaterialList[count].gameObject.SetActive(true);
					SpriteUtility.SetItemSprite(m_FacilityMaterialList[count], iparam.Material_3, ItemMaterialType.Default);
					m_FacilityMaterialList[count].color = Color.black;
					m_MaterialList.Add(iparam.Material_3);
					count++;
				}
			}
			if (iparam.Material_4 != ItemList.NONE) {
				for (int i=0; i < iparam.MaterialCount_4; i++) {
					m_FacilityMaterialList[count].gameObject.SetActive(true);
					SpriteUtility.SetItemSprite(m_FacilityMaterialList[count], iparam.Material_4, ItemMaterialType.Default);
					m_FacilityMaterialList[count].color = Color.black;
					m_MaterialList.Add(iparam.Material_4);
					count++;
				}
			}
		}else if (iparam.AnyThingShopType == ShopType.FLOWER) {
			// A flower item needs MaterialCount_0 florist slots in place of its listed materials.
			for (int i=0; i < iparam.MaterialCount_0; i++) {
				m_FacilityMaterialList[count].gameObject.SetActive(true);
				SpriteUtility.SetItemSprite(m_FacilityMaterialList[count], ItemList.FLORIST, ItemMaterialType.Default);
				m_FacilityMaterialList[count].color = Color.black;
				m_MaterialList.Add(ItemList.FLORIST);
				count++;
			}
		}
		// Slots left over after the last required material are hidden.
		for (int i = count; i < m_FacilityMaterialList.Length;i++) {
			m_FacilityMaterialList[i].gameObject.SetActive(false);
		}
	}

	public void SetPlayerItemCount(ItemList item)
	{
		var itemCount = PlayerController.GetItemCount(item);
		var count = 0;
		// Every slot holding the supplied item is marked at once, so with [A, A, B] supplying A
		// clears two slots and supplying B then completes the set of three.
		for (int i=0; i < m_MaterialList.Count; i++) {
			if (m_MaterialList[i] == item) {
				m_FacilityMaterialList[i].color = Color.white;
				m_ClearMaterial[i] = true;
			}
			if (m_ClearMaterial[i] == true) {
				count++;
			}
		}
		// Once every slot is cleared, the selected item is passed to the manager, the dialog
		// closes and the facility character starts its animation.
		if (m_MaterialList.Count == count) {
			m_Manager.SetItem((int)this.m_SelectionItem);
			UIController.CloseDialog(base.name, null);
			m_Manager.m_FacilityChara.gameObject.SetActive(true);
			m_Manager.m_FacilityChara.PlayAnimation(m_Manager.m_ProcessingFacilityId);
			TouchController.sInstance.GoCat("FACIRITY");
		}
	}

	public void SetFacilityInfo(ProcessingFacilityManager facility)
	{
		this.m_Manager = facility;
		this.m_FacilityId = facility.m_ProcessingFacilityId;
		ItemListParam iplist = GameController.sInstance.m_ItemList;
		exAtlas atlas = m_FacilityIconList[0].atlas;

		int count = 0;
		// Matches are packed into icon and time slots in table order, and count ends as the number
		// of items this facility makes.
		for (int i=0; i < iplist.Param.Length; i++) {
			if (iplist.Param[i].FacilityId == m_FacilityId) {
				SpriteUtility.SetItemSprite(m_FacilityIconList[count], iplist.Param[i].ObjectName, ItemMaterialType.Default);
				m_FacilityTimeList[count].text = GameController.sInstance.ConvertTimer((int)iplist.Param[i].WaitTime);
				m_ItemList.Add(iplist.Param[i].ObjectName);
				count++;
			}
		}
		for (int i=0; i < m_FacilityItemBtnList.Length; i++) {
			if (i < count) {
				m_FacilityItemBtnList[i].SetActive(true);
			}else {
				m_FacilityItemBtnList[i].SetActive(false);
			}
		}
	}
	/// <summary>
	/// Reports that money isn't enabled while this dialog is shown.
	/// </summary>
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
