/*
 * Base for a row in the shop order line. A waiting row shows a countdown until its customer
 * returns, and a moving row shows the move text. SetOrderLineWait starts the countdown, and Update
 * fills the meter and updates the text each frame. At zero or below, the row switches itself to
 * the moving state. Subclasses supply order setup, buttons and time skipping; SetUpItem fills one
 * item child from the parallel item and count lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class OrderLineMenu : MonoBehaviour {
    public int m_OrderId;
    /// <summary>
    /// Parallel to m_OrderItemCount: entry i of each describes the same item.
    /// </summary>
    protected List<ItemList>	m_OrderItem			= new List<ItemList>();
	protected List<int>			m_OrderItemCount	= new List<int>();
	protected Color NORMAL_TEXT_COLOR		= new Color(0.596f, 0.525f, 0.443f);
	protected Color NORMAL_OUTLINE_COLOR	= new Color(0f, 0f, 0f, 0f);
	protected Color NORMAL_TITLE_COLOR		= new Color(0.757f, 0.714f, 0.647f);
	protected Color NORMAL_PAPER_COLOR		= new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
	protected Color INCREASE_TEXT_COLOR		= new Color(1.0f, 0.267f, 0.447f);
	protected Color DEFAULT_SHOP_LABEL_COLOR_BLUE	= new Color(77.0f / 255.0f, 196.0f / 255.0f, 1.0f, 1.0f);
	protected Color DEFAULT_SHOP_LABEL_COLOR_RED	= new Color(1.0f, 98.0f / 255.0f, 146.0f / 255.0f, 1.0f);
	protected 	 Color EVENT_SHOP_LABEL_COLOR		= new Color(1.0f, 150.0f / 255.0f, 72.0f / 255.0f, 1.0f);

	/// <summary>
	/// -1 means no wait is active; set by SetOrderLineWait and cleared when the wait ends.
	/// </summary>
	protected int	m_WaitId		= -1;
	public long m_RevisitMaxTime =  300;
	[SerializeField] private TextMeshHelper	m_TimerTextMesh;
	[SerializeField] private exSpriteBorder		m_TimerMeter;
	[SerializeField] private GameObject			m_ShortageButton;
	public exSpriteAnimation m_CatAnimation;
	public Transform	m_CatOptionList;
	
	public bool		m_TimeCountFlag;
	public long		m_RevisitTime;
	protected bool		m_MovingFlag;
	
	protected OrderShopCharaManager m_Manager;

	bool m_FlashFlag = false;
	public exSpriteAnimation m_FlashAnimation;

    public exGUIBorder m_NormalMemoBorder;
    public exGUIBorder m_SpecialMemoBorder;

    public virtual void ButtonReleased(ButtonManager iButton) { }

    protected void Update () {
		if(m_TimeCountFlag){
			long diff = GetDiffTime();
			// Elapsed fraction of the wait: with a maximum of 300 and 60 remaining, val is 0.8, so
			// the meter fills as the return nears. Values above 1 are capped at full width.
			float val = (float)(m_RevisitMaxTime - diff) / (float)m_RevisitMaxTime;
			m_TimerMeter.scale = new Vector2((val < 1.0f) ? val : 1.0f, 1.0f);
			m_TimerTextMesh.SetText(GameController.sInstance.ConvertTimer((int)diff));
			// Timeout shows the move text, hides the shortage button, stops counting and clears
			// the wait id.
			if(diff <= 0){
				m_TimerTextMesh.SetText(GameString.GetString("ORDERLINEMOVE", false, true));
				m_ShortageButton.SetActive(false);
				m_TimeCountFlag	= false;
				m_MovingFlag	= true;
				m_WaitId		= -1;
			}
		}
	}

	/// <summary>
	/// Waits a random 0.5 to 3 s, then shows the flash for 0.4 s. m_FlashFlag stays true for the
	/// whole run.
	/// </summary>
	IEnumerator FlashAnimation()
	{
		m_FlashFlag = true;
		yield return new WaitForSeconds(Random.Range(0.5f, 3.0f));
		m_FlashAnimation.gameObject.SetActive(true);
    	m_FlashAnimation.Play("FlashAnimation");
		yield return new WaitForSeconds(0.4f);
		m_FlashAnimation.gameObject.SetActive(false);
		m_FlashFlag = false;
	}

	/// <summary>
	/// Update reads this as the time left, ending the wait at zero or below.
	/// </summary>
	public long GetDiffTime () {
		return -GameController.GetDiffTime(m_RevisitTime);
	}

	public virtual void SkipTime () { }

	public virtual void SkipTimeAll () { }

	public virtual void SendSkipTimeActionLog (bool isSkipAll, string useRuby) { }

	public virtual void SetOrderLineMenu (OrderShopCharaManager order) { }

	/// <summary>
	/// Only the "Lines", "MemoTitle" and "Timer" children stay visible; every other child is hidden
	/// and the border drawn half transparent.
	/// </summary>
	public void SetOrderLineWait(int id, long revisitTime, long maxRevisitTime) {
		m_WaitId		= id;
		m_RevisitTime	= revisitTime;
		m_RevisitMaxTime	= maxRevisitTime;
		m_TimeCountFlag = true;
		m_MovingFlag	= false;
		m_ShortageButton.SetActive(true);
		foreach (Transform child in transform) {
			switch(child.name){
			case "Lines":
			case "MemoTitle":
			case "Timer":
				child.gameObject.SetActive(true);
				break;
			default:
				child.gameObject.SetActive(false);
				break;
			}
		}
		GetComponent<exSpriteBorder>().color = new Color(1,1,1,0.5f);
	}

	public void SetOrderLineMove () {
		m_TimeCountFlag	= false;
		m_MovingFlag	= true;
		m_ShortageButton.SetActive(false);
		foreach (Transform child in transform) {
			switch(child.name){
			case "Lines":
			case "MemoTitle":
			case "Timer":
				child.gameObject.SetActive(true);
				break;
			default:
				child.gameObject.SetActive(false);
				break;
			}
		}
		m_TimerMeter.scale = Vector2.one;
		m_TimerTextMesh.SetText(GameString.GetString("ORDERLINEMOVE", false, true));
		GetComponent<exSpriteBorder>().color = new Color(1,1,1,0.5f);
	}

	private bool IsFlowerBedOrder(ItemList item){
		ItemListParam.InnerClass itemInner;
		// An item not found by name counts as not a flower order.
		if (GameController.TryGetItemByName(item.ToString(), out itemInner) == false) {
			return false;
		}
		return itemInner.ShopType == ShopType.FLOWER;
	}

	/// <summary>
	/// Shows the item's sprite and required count, plus the check mark when the player holds at
	/// least that many. i must be a valid index in both lists.
	/// </summary>
	protected void SetUpItem(Transform child, int i)
	{
		child.gameObject.SetActive(true);
		child.GetComponent<ItemIconSprite>().SetSprite(m_OrderItem[i]);
		child.FindChild("Count").GetComponent<TextMeshHelper>().SetText(m_OrderItemCount[i].ToString());
		child.FindChild("Check").gameObject.SetActive(PlayerController.GetItemCount(m_OrderItem[i]) >= m_OrderItemCount[i]);
	}
}
