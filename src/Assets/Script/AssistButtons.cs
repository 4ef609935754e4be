/*
 * Drives the four assist buttons (cancel, decide, put away, turn) shown while an object is being
 * placed or moved. SetTargetObject stores the object being handled. One of the three pattern
 * methods then chooses which buttons are active and lays them out in a centred row. ButtonReleased
 * carries out the pressed button on that same stored target. Every pattern method and most button
 * actions read TargetObject, so a target must be set before any of them is called.
 */
using UnityEngine;

public class AssistButtons : MonoBehaviour
{
	private void Awake ()
	{
		// Whichever instance wakes last becomes the shared instance used by other code.
		sInstance = this;
	}
	
	public static AssistButtons sInstance;
	public GameObject	m_CancelButton;
	public GameObject	m_DecideButton;
	public GameObject	m_InBoxButton;
	public GameObject	m_TurnButton;

	// ポジション
	private Vector3			m_4PatternLeftPosition = new Vector3( -150,0,0 );
	/// <summary>
	/// The layouts are spaced 100 units apart on x and centred on the parent: four buttons span
	/// -150..150, three span -100..100 and two sit at -50 and 50.
	/// </summary>
	private Vector3			m_4PatternCenterLeftPosition = new Vector3( -50,0,0 );
	private Vector3			m_4PatternCenterRightPosition = new Vector3( 50,0,0 );
	private Vector3			m_4PatternRightPosition = new Vector3( 150,0,0 );
	private Vector3			m_3PatternLeftPosition = new Vector3( -100,0,0 );
	private Vector3			m_3PatternCenterPosition = new Vector3( 0,0,0 );
	private Vector3			m_3PatternRightPosition = new Vector3( 100,0,0 );
	private Vector3			m_2PatternLeftPosition = new Vector3( -50,0,0 );
	private Vector3			m_2PatternRightPosition = new Vector3( 50,0,0 );

	/// <summary>
	/// The object the buttons act on. It stays null until SetTargetObject finds an ObjectManager,
	/// and it is cleared after cancel, put-away or ClearTargetObject.
	/// </summary>
	private ObjectManager	m_TargetObject;

	public ObjectManager TargetObject { get { return m_TargetObject; } }

	public void	SetTargetObject( GameObject targetObject )
	{
		// If the GameObject has no ObjectManager, the previous target is kept rather than cleared.
		ObjectManager	objectManager = targetObject.GetComponent<ObjectManager>();

		if ( null != objectManager )
		{
			m_TargetObject = objectManager;
		}
	}

	/// <summary>
	/// 購入後のボタンに調整
	/// </summary>
	public void PurchasePattern()
	{
		// The fence check comes before the item checks, so a fence never reaches the FLOWERBED or
		// default layouts. Hidden buttons are not repositioned; they keep their last position
		// while inactive.
		if ( MapController.IsFenceObject( TargetObject.m_ObjectType ) )
		{
			m_DecideButton.SetActive( true );
			m_InBoxButton.SetActive( false );
			m_CancelButton.SetActive( true );
			m_TurnButton.SetActive( false );

			m_DecideButton.transform.localPosition = m_2PatternLeftPosition;
			m_CancelButton.transform.localPosition = m_2PatternRightPosition;
		}
		else if ( TargetObject.m_Item == ItemList.FLOWERBED )
		{
			m_DecideButton.SetActive( true );
			m_InBoxButton.SetActive( false );
			m_CancelButton.SetActive( true );
			m_TurnButton.SetActive( false );
			
			m_DecideButton.transform.localPosition = m_2PatternLeftPosition;
			m_CancelButton.transform.localPosition = m_2PatternRightPosition;
		}
		else
		{
			m_DecideButton.SetActive( true );
			m_InBoxButton.SetActive( false );
			m_CancelButton.SetActive( true );
			// For any other item the turn button is offered, giving a three-button row: decide at
			// -100, cancel at 0, turn at 100.
			m_TurnButton.SetActive( true );
			
			m_DecideButton.transform.localPosition = m_3PatternLeftPosition;
			m_CancelButton.transform.localPosition = m_3PatternCenterPosition;
			m_TurnButton.transform.localPosition = m_3PatternRightPosition;
		}
	}

	/// <summary>
	/// 家具の移動時のボタン配置調整
	/// </summary>
	public void MoveDecoPattern()
	{
		// Moving a placed fence offers put-away but no turn, so the row is decide, cancel, put
		// away.
		if ( MapController.IsFenceObject( TargetObject.m_ObjectType ) )
		{
			m_CancelButton.SetActive( true );
			m_DecideButton.SetActive( true );
			m_InBoxButton.SetActive( true );
			m_TurnButton.SetActive( false );
			
			m_DecideButton.transform.localPosition = m_3PatternLeftPosition;
			m_CancelButton.transform.localPosition = m_3PatternCenterPosition;
			m_InBoxButton.transform.localPosition = m_3PatternRightPosition;
		}
		else if ( TargetObject.m_Item == ItemList.FLOWERBED )
		{
			m_DecideButton.SetActive( true );
			m_InBoxButton.SetActive( false );
			m_CancelButton.SetActive( true );
			m_TurnButton.SetActive( false );
			
			m_DecideButton.transform.localPosition = m_2PatternLeftPosition;
			m_CancelButton.transform.localPosition = m_2PatternRightPosition;
		}
		else
		{
			m_CancelButton.SetActive( true );
			m_DecideButton.SetActive( true );
			m_InBoxButton.SetActive( true );
			// Any other placed item gets all four buttons, from left to right: decide, cancel, put
			// away, turn.
			m_TurnButton.SetActive( true );
			
			m_DecideButton.transform.localPosition = m_4PatternLeftPosition;
			m_CancelButton.transform.localPosition = m_4PatternCenterLeftPosition;
			m_InBoxButton.transform.localPosition = m_4PatternCenterRightPosition;
			m_TurnButton.transform.localPosition = m_4PatternRightPosition;
		}
	}

	public void MoveNonDecoPattern()
	{
		// This default set (put-away hidden, turn shown) is what the final else branch lays out.
		// The FIELD and FLOWERBED branches then adjust it.
		m_CancelButton.SetActive( true );
		m_DecideButton.SetActive( true );
		m_InBoxButton.SetActive( false );
		m_TurnButton.SetActive( true );

		// Fieldのステートがセット後じゃない場合しまうを表示する
		if ( TargetObject.m_Item == ItemList.FIELD )
		{
			FieldManager	fm = TargetObject.GetComponent<FieldManager>();

			// Put-away is offered only when the field has a FieldManager still in state NONE. A
			// field missing the component, or in any other state, gets the three-button row.
			if ( null != fm &&
			     FieldManager.FieldState.NONE == fm.m_State )
			{
				m_InBoxButton.SetActive( true );
				
				m_DecideButton.transform.localPosition = m_4PatternLeftPosition;
				m_CancelButton.transform.localPosition = m_4PatternCenterLeftPosition;
				m_InBoxButton.transform.localPosition = m_4PatternCenterRightPosition;
				m_TurnButton.transform.localPosition = m_4PatternRightPosition;
			}
			else
			{
				m_DecideButton.transform.localPosition = m_3PatternLeftPosition;
				m_CancelButton.transform.localPosition = m_3PatternCenterPosition;
				m_TurnButton.transform.localPosition = m_3PatternRightPosition;
			}
		}
		else if ( TargetObject.m_Item == ItemList.FLOWERBED )
		{
			m_DecideButton.SetActive( true );
			m_InBoxButton.SetActive( false );
			m_CancelButton.SetActive( true );
			m_TurnButton.SetActive( false );
			
			m_DecideButton.transform.localPosition = m_2PatternLeftPosition;
			m_CancelButton.transform.localPosition = m_2PatternRightPosition;
		}
		else
		{
			m_DecideButton.transform.localPosition = m_3PatternLeftPosition;
			m_CancelButton.transform.localPosition = m_3PatternCenterPosition;
			m_TurnButton.transform.localPosition = m_3PatternRightPosition;
		}
	}

	public void	ButtonReleased( ButtonManager iButton )
	{
        // The switch is on the pressed button's GameObject name, so the scene objects must be
        // named exactly CancelButton, DecideButton, InBoxButton and TurnButton.
        switch (iButton.name) {
        case "CancelButton":
            // During a purchase or a reposition the object under the buttons is a new placement,
            // so cancelling destroys it. Otherwise the object is moved back to where it was.
            if (TouchController.sInstance.GetPurchaseFlag() || TouchController.sInstance.GetRepositFlag()) {
                TouchController.SetMovingModeFlag(false);
                // The tutorial is told before the target is cleared, so it still receives the
                // object.
                TutorialController.OnAssistButtonCancel(m_TargetObject);
                TouchController.sInstance.CloseObjectMoveAssist();
                TouchController.SetRubyRubyPurchaseFlag(false);
                TouchController.sInstance.SetPurchaseFlag(false);
                TouchController.sInstance.SetRepositFlag(false);

                if (m_TargetObject != null) {
                    // Unity's Destroy takes effect at the end of the frame. Detaching first takes
                    // the object out of its parent's hierarchy right away.
                    m_TargetObject.transform.parent = null;
                }

                GameObject.Destroy(m_TargetObject.gameObject);
                m_TargetObject = null;
                // The shop dialog reopens unless a ShopDialog instance exists and still has
                // entries in SuccessionInfo.
                if (ShopDialog.sInstance == null || ShopDialog.sInstance.SuccessionInfo.Count == 0) {
                    UIController.OpenDialog("DialogSHOP", null);
                }
            } else {
                TouchController.SetMovingModeFlag(false);
                TutorialController.OnAssistButtonCancel(m_TargetObject);
                TouchController.sInstance.CloseObjectMoveAssist();
                TouchController.sInstance.ReturnOldPosithin(m_TargetObject);
                m_TargetObject = null;
            }
            // Both cancel paths recheck the decoration parts, because the object has either left
            // the map or moved.
            GameController.sInstance.m_ConnectDecoPart.AllDecoPartCheck();
            break;
        case "DecideButton":
            TouchController.sInstance.OnPushDecideButton();
            break;
        case "InBoxButton":
            TouchController.SetMovingModeFlag(false);
            m_TargetObject.ObjectPutAway();

            // The object's transform name must exactly equal an ItemList member name, or
            // Enum.Parse throws.
            ItemList item = (ItemList)System.Enum.Parse(typeof(ItemList), m_TargetObject.transform.name);

            // During a purchase the item was never owned, so it is not added to the box. Otherwise
            // one of the item goes back into the box.
            if (!TouchController.sInstance.GetPurchaseFlag()) {
                PlayerController.AddBoxItemList(item, 1);
            }

            m_TargetObject.Destroy();
            TouchController.sInstance.CloseObjectMoveAssist();
            m_TargetObject = null;

            // Putting the object away changes the map, so the decoration-part connections are
            // checked again.
            GameController.sInstance.m_ConnectDecoPart.AllDecoPartCheck();
            break;
        case "TurnButton":
            m_TargetObject.ObjectTurn();
            break;
        }
	}

	public void	ClearTargetObject()
	{
		m_TargetObject = null;
	}
}
