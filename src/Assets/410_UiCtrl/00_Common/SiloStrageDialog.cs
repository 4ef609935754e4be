/*
 * Lets the player drag an item list up and down inside a clipped area, and eases the list back
 * when it is pulled past either end. ButtonPressed, or the first ButtonScrolled, records where the
 * drag started. Later ButtonScrolled calls move the list by the pointer's vertical travel.
 * ButtonReleased computes the scroll limit and sets the over-scroll flag, and each later Opened
 * call runs OverScrollCheck to pull the list back in steps.
 */
using UnityEngine;

public class SiloStrageDialog : DialogBase
{
    #region Fields
	public exClipping       m_Clipping;
	public GameObject       m_ItemList; 
	public exSprite         m_MeterInner;

    /// <summary>
    /// Pointer position minus list position at drag start. ButtonScrolled sets list y to the
    /// pointer y minus this y, which keeps the list under the finger.
    /// </summary>
    private Vector3 m_InitMousePos;
    private bool    m_isOverScroll;
    private float   m_ScrollerEnd; 
    private bool    m_PressFlag;
    #endregion

    #region Event
    protected override void StartOpen()
    {
    }

    protected override void Open()
	{
		m_ItemList.transform.localPosition = new Vector3(0, 0, -10); 
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened() 
	{
		CheckTouch();

		if( m_isOverScroll == true ){
			OverScrollCheck();
		}
		// While the list is not being touched, the list keeps easing back. The drag offset is also
		// re-based, so the next drag starts from where the list now rests.
		if( DialogBase.sInstance.m_LastTouchObj != m_ItemList ){
		    OverScrollCheck();
			m_InitMousePos = Input.mousePosition - m_ItemList.transform.localPosition;
		}
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		m_MeterInner.offset = Vector2.zero;
	}

    public void ButtonPressed( ButtonManager iButton ){
		m_PressFlag = true;

		switch( iButton.name ){
		case "ItemList":
     		m_InitMousePos = Input.mousePosition - m_ItemList.transform.localPosition;
			break;
		}
    }	

	public void ButtonScrolled( ButtonManager iButton ){
		switch( iButton.name ){
		case "ItemList":
			if( m_PressFlag == true ){
    		    m_ItemList.transform.localPosition = new Vector3( 0, -( m_InitMousePos - Input.mousePosition ).y, -10 );
			}else{
     		    m_InitMousePos = Input.mousePosition - m_ItemList.transform.localPosition;
				m_PressFlag = true;
			}
			break;
		}		
	}

    public override void ButtonReleased( ButtonManager iButton )
	{
		m_PressFlag = false;
        switch (iButton.name) {
		case "CloseButton":
			UIController.CloseDialog(this.name);
			break;
		case "ItemList":
			m_isOverScroll = true;
			// The scroll range is the collider height minus the visible clip height, floored at 0.
			// For example, 800 - 500 gives 300, and a list shorter than the clip gets 0.
			m_ScrollerEnd = Mathf.Max(0f, m_ItemList.GetComponent<BoxCollider>().size.y - m_Clipping.height);
			OverScrollCheck();
			break;
		}
	}
    #endregion

	#region Utils
	public void Clipping( GameObject clipping )
	{
		// Walks every descendant depth-first and adds each exPlane it finds to m_Clipping. The
		// object passed in is not checked itself.
		foreach( Transform  child in clipping.transform ){
			exPlane plane = child.GetComponent<exPlane>();
			if( plane != null ){
				m_Clipping.AddPlane( plane );
			}
			Clipping( child.gameObject );
		}
	}

	public void OverScrollCheck()
	{
		// Each call closes 10% of the gap to the nearest limit, so y -50 becomes -45. Once the
		// list is within 0.1 of the limit, it snaps to it.
		Vector3 toPosition = m_ItemList.transform.localPosition;
		if( toPosition.y < 0 ){
			// 下にオーバーした場合
			m_ItemList.transform.localPosition = Vector3.Lerp( toPosition, new Vector3( 0, 0, -10 ), toPosition.y > -0.1f ? 1f : 0.1f );
		}else if( toPosition.y > m_ScrollerEnd ){
			// 上にオーバーした場合
			m_ItemList.transform.localPosition = Vector3.Lerp( toPosition, new Vector3( 0, m_ScrollerEnd, -10 ), (toPosition.y - m_ScrollerEnd) < 0.1f ? 1f : 0.1f );
		}else if(m_isOverScroll == true){
			// 完了または各切りON/OFF
			if( toPosition.y == 0f || toPosition.y == m_ScrollerEnd){
				m_isOverScroll = false;
			}
	 	}
	}

	public override bool IsMoneyEnable () { return false; }
	#endregion
}
