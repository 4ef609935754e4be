/*
 * Floating popup that shows an item's wait time and its required materials next to the player's
 * stock, placed near the latest touch or mouse press. Each frame, Update moves it to one of six
 * anchor positions chosen by where the input lies on screen. SetItemDetail fills the content from
 * the item table, using either the item's own four material slots or a flower recipe. sInstance
 * points to the instance that awoke most recently.
 */
using UnityEngine;

public class ProcessedGoodsPopup : MonoBehaviour
{
	public static ProcessedGoodsPopup sInstance;
	
	public exSpriteFont m_GrowTime;


	public exSprite[] m_Materials;
	
	private float m_DialogPos_X;
	private float m_DialogPos_Y;
	
	private float m_ScreenWidth;
	private float m_ScreenHeight;
    /// <summary>
    /// Keeps the last input position between frames, so the popup stays put while nothing is
    /// pressed.
    /// </summary>
    private Vector3 aInputPosition; 
	
	private void Awake()
	{
		sInstance = this;
	}
	
	
	private void Start() {
		
		m_ScreenWidth  = Screen.width;
		m_ScreenHeight = Screen.height;
	}
	private void Update()
	{
		
		SetDialogPosition();
	}
	
	
	private void SetDialogPosition()
	{
        if (Input.touchCount > 0)
        {
            aInputPosition = Input.GetTouch(0).position;
        }
        else if (Input.GetMouseButton(0))
        {
            aInputPosition = Input.mousePosition;
        }
		// By screen ratio: the left fifth gives x 260, the right fifth x -250, anything else 0;
		// the top half gives y -50, the bottom half 250. A touch 10% across and 70% up gives (260,
		// -50).
		if( aInputPosition.x / m_ScreenWidth < 0.2f )
		{
			m_DialogPos_X = 260.0f;
		}
		else if( aInputPosition.x / m_ScreenWidth < 0.8f )
		{
			m_DialogPos_X = 0.0f;
		}
		else
		{
			m_DialogPos_X = -250.0f;
		}
		
		if( aInputPosition.y / m_ScreenHeight > 0.5f )
		{
			m_DialogPos_Y = -50.0f;
		}
		else
		{
			m_DialogPos_Y = 250.0f;
		}
		
		sInstance.transform.localPosition = new Vector3(m_DialogPos_X, m_DialogPos_Y, -10.0f);
	}

	
	public void SetItemDetail(int itemIndex)
	{		
		ItemListParam.InnerClass detailData = GameController.sInstance.m_ItemList.Param[itemIndex];
		m_GrowTime.text = ConvertTimer((int)detailData.WaitTime);
		// Shop type NONE uses the item's four slots; an empty slot hides itself and the slots
		// after it, but a later filled slot is shown again by its own check.
		if (detailData.AnyThingShopType == ShopType.NONE)
		{
			if( detailData.Material_0 != ItemList.NONE )
			{

				m_Materials[0].gameObject.SetActive(true);
				SpriteUtility.SetItemSprite(m_Materials[0],detailData.Material_0,ItemMaterialType.Default);
				SetItemCount(m_Materials[0], detailData.Material_0, detailData.MaterialCount_0);
			}
			
			if( detailData.Material_1 != ItemList.NONE )
			{		
				m_Materials[1].gameObject.SetActive(true);
				SpriteUtility.SetItemSprite(m_Materials[1],detailData.Material_1,ItemMaterialType.Default);
				SetItemCount(m_Materials[1], detailData.Material_1, detailData.MaterialCount_1);
			}
			else
			{
				m_Materials[1].gameObject.SetActive(false);
				m_Materials[2].gameObject.SetActive(false);
				m_Materials[3].gameObject.SetActive(false);
			}
			
			if( detailData.Material_2 != ItemList.NONE )
			{
				m_Materials[2].gameObject.SetActive(true);
				SpriteUtility.SetItemSprite(m_Materials[2],detailData.Material_2,ItemMaterialType.Default);
				SetItemCount(m_Materials[2],detailData.Material_2, detailData.MaterialCount_2);
			}
			else
			{
				m_Materials[2].gameObject.SetActive(false);
				m_Materials[3].gameObject.SetActive(false);
			}
			
			if( detailData.Material_3 != ItemList.NONE )
			{
				m_Materials[3].gameObject.SetActive(true);
				SpriteUtility.SetItemSprite(m_Materials[3],detailData.Material_3,ItemMaterialType.Default);
				SetItemCount(m_Materials[3], detailData.Material_3, detailData.MaterialCount_3);
			}
			else
			{
				m_Materials[3].gameObject.SetActive(false);
			}
		}
		else if (detailData.AnyThingShopType == ShopType.FLOWER)
		{
			// Casts the row index to ItemList, so the row must match the enum value; materials
			// fill slots in order until a NONE key, and the remaining slots are hidden.
			ItemList itemList = (ItemList)itemIndex;
			var dic = FlowerBedSettingsUtil.I.LoadLotFloristGoods(itemList);

			int idx = 0;
			foreach (var pair in dic)
			{
				if (pair.Key == ItemList.NONE)
				{
					m_Materials[idx].gameObject.SetActive(false);
					break;
				}

				m_Materials[idx].gameObject.SetActive(true);
				SpriteUtility.SetItemSprite(m_Materials[idx], pair.Key, ItemMaterialType.Default);
				SetItemCount(m_Materials[idx], pair.Key, pair.Value);
				++idx;
			}
			for (; idx < m_Materials.Length; ++idx)
			{
				m_Materials[idx].gameObject.SetActive(false);
			}
		}
	}
	
	
	/// <summary>
	/// Shows the required count and the current stock, with the stock in red when it is below the
	/// need.
	/// </summary>
	private void SetItemCount( exSprite material, ItemList item, int needCount)
	{
		int count = PlayerController.GetItemCount(item);
		
		material.transform.FindChild("need").GetComponent<exSpriteFont>().text = needCount.ToString();

		exSpriteFont itemCount = material.transform.FindChild("count").GetComponent<exSpriteFont>();
		
		if( count < needCount ){
			itemCount.topColor = Color.red;
			itemCount.botColor = Color.red;
		} else {
			itemCount.topColor = Color.white;
			itemCount.botColor = Color.white;
		}
		
		itemCount.text = PlayerController.GetItemCount(item).ToString();
	}
	
	/// <summary>
	/// Formats seconds as 00:ss under a minute, mm:ss under an hour (125 gives 02:05) and hh:mm:ss
	/// from an hour up (3725 gives 01:02:05).
	/// </summary>
	private string ConvertTimer(int s) {
		
		int m = s/60;
		
		if(s <60) {
			return "00:"+ZeroCheck(s);
		}
		else if(s<60*60)
		{
			return ZeroCheck(m)+":"+ZeroCheck(s-60*m);
		}
		else
		{
			int h = m/60;
			m -= 60*h;
			return ZeroCheck(h)+":"+ZeroCheck(m)+":"+ZeroCheck(s % 60);
		}

	}
	
	/// <summary>
	/// Pads values below 10 with a leading zero.
	/// </summary>
	private string ZeroCheck(int num) {
		
		if(num < 10) {
			return "0"+num;
		}
		return num.ToString();
	}
}
