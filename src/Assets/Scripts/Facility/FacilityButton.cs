/*
 * Positions and sizes one slot button in a formation grid and plays its select and unselect
 * animations. A caller uses either SetDefaultPos overload to record a rest pose in m_DefPos,
 * m_DefScale and m_DefRotation. Both overloads end in ResetButtonStyle, which writes that pose
 * back to the transform, and ButtonSelect and ButtonUnSelect offset from the same m_DefPos. Awake
 * must run before the indexed overload because SetDefScale scales the sprites found there. SetItem
 * and GetItem only store and return the item shown in the slot.
 */
using UnityEngine;

public class FacilityButton : MonoBehaviour {

  private Vector3 m_DefScale = Vector3.one;
  //オブジェクトのデフォ座標
  [SerializeField]
  public Color DefaultColor = new Color(1, 1, 1, 1);
  [SerializeField]
  public Vector3 m_DefPos = Vector3.zero;
  private Vector3 m_DefRotation = Vector3.zero;

  //編成ボタンのスプライト位置
  Vector3[] buttonPosition_8 =
  {
    new Vector3(-200.0f, 300.0f, 0.0f),
    new Vector3(-70.0f, 300.0f, 0.0f),
    new Vector3(60.0f, 300.0f, 0.0f),
    new Vector3(190.0f, 300.0f, 0.0f),

    new Vector3(-200.0f, 140.0f, 0.0f),
    new Vector3(-70.0f, 140.0f, 0.0f),
    new Vector3(60.0f, 140.0f, 0.0f),
    new Vector3(190.0f, 140.0f, 0.0f),
  };

  //編成ボタンのスプライト位置
  Vector3[] buttonPosition_4 =
  {
    new Vector3(-200.0f, 215.0f, 0.0f),
    new Vector3(-70.0f, 215.0f, 0.0f),
    new Vector3(60.0f, 215.0f, 0.0f),
    new Vector3(190.0f, 215.0f, 0.0f),
  };

  //編成ボタンのスプライト位置
  Vector3[] buttonPosition_3 =
  {
    new Vector3(-175.0f, 215.0f, 0.0f),
    new Vector3(0.0f, 215.0f, 0.0f),
    new Vector3(175.0f, 215.0f, 0.0f),
  };

  //編成ボタンのスプライト位置
  Vector3[] buttonPosition_2 =
  {
    new Vector3(-125.0f, 215.0f, 0.0f),
    new Vector3(125.0f, 215.0f, 0.0f),
  };

  //編成ボタンのスプライト位置
  Vector3[] buttonPosition_1 =
  {
    new Vector3(0.0f, 215.0f, 0.0f),
  };

  //編成ボタンスケール
  Vector3 buttonScale_8 = new Vector2(1.5f, 1.5f);
  /// <summary>
  /// Sprite scales used by SetDefScale; the 4-button layout reuses buttonScale_8 and the 1-button
  /// layout reuses buttonScale_2.
  /// </summary>
  Vector2 buttonScale_3 = new Vector2(2f, 2f);
  Vector2 buttonScale_2 = new Vector2(2.3f, 2.3f);

  private ItemList m_SetItem;

  private exSpriteBorder m_Frame;
  private exSpriteBorder m_Bg;
  private exSprite m_ItemSprite;

  void Awake()
  {
    // Caches the frame on this object and the Bg and Item children; each lookup assumes that child
    // exists and carries that component.
    m_Frame = transform.GetComponent<exSpriteBorder>();

    m_Bg = transform.FindChild("Bg").GetComponent<exSpriteBorder>();
    m_ItemSprite = transform.FindChild("Item").GetComponent<exSprite>();
  }

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

  //このメソッドは、画面遷移後に開始する
  public void SetDefaultPos()
  {
    // Takes whatever pose the transform has right now as the rest pose, so later resets return
    // here.
    m_DefPos = transform.localPosition;
    m_DefScale = transform.localScale;
    m_DefRotation = transform.localEulerAngles;

    ResetButtonStyle();
  }

  //このメソッドは、画面遷移後に開始する
  public void SetDefaultPos( int allButtonCount, int buttonNum )
  {
    // Slot indices at or past the count are ignored. buttonNum must also be non-negative, and when
    // allButtonCount is above 4 it must be below 8, since those counts index the eight-slot table.
    if( allButtonCount <= buttonNum ){
      return;
    }

    Vector3 pos;
    Vector2 scale;
    // Picks the layout by button count. For example, 3 buttons and buttonNum 2 give position (175,
    // 215, 0) and sprite scale 2.
    switch( allButtonCount ){
    case 4:
      pos = buttonPosition_4[buttonNum];
      scale = buttonScale_8;
      break;
    case 3:
      pos = buttonPosition_3[buttonNum];
      scale = buttonScale_3;
      break;
    case 2:
      pos = buttonPosition_2[buttonNum];
      scale = buttonScale_2;
      break;
    case 1:
      pos = buttonPosition_1[buttonNum];
      scale = buttonScale_2;
      break;
    default:
      pos = buttonPosition_8[buttonNum];
      scale = buttonScale_8;
      break;
    }

    SetDefScale( scale );

    m_DefPos = pos;
    // Size comes from the sprite scales set above, so the transform scale is reset to one and
    // rotation is cleared.
    m_DefScale = Vector3.one;
    m_DefRotation = Vector3.zero;

    ResetButtonStyle();
  }

  public void ResetButtonStyle()
  {
    this.transform.localPosition = m_DefPos;
    this.transform.localScale = m_DefScale;
    this.transform.localEulerAngles = m_DefRotation;
  }


  /// <summary>
  /// Applies the same scale to frame, background and item sprite. When the item carries an
  /// ItemIconSprite, the icon gets 70% of the scaled frame size, e.g. a 100×100 frame at scale 2
  /// gives a 140×140 icon.
  /// </summary>
  private void SetDefScale( Vector2 buttonScale )
  {
    m_Frame.scale = buttonScale;
    m_Bg.scale = buttonScale;
    m_ItemSprite.scale = buttonScale;

    ItemIconSprite itemIcon = m_ItemSprite.GetComponent<ItemIconSprite>();
    if( itemIcon != null ){
      Vector2 iconSize = Vector2.Scale( new Vector2( m_Frame.width, m_Frame.height ), buttonScale ) * 0.7f;
      itemIcon.SetScale( iconSize );
    }
  }

  //ボタンを選択した時のアニメーション
  public void ButtonSelect()
  {
    animation.Play("ButtonSelect");

    //選択しているボタンを一番上に表示する
    transform.localPosition = m_DefPos + new Vector3(0, 0, -5); 
  }

  public void ButtonUnSelect()
  {
    animation.Play("ButtonUnSelect");

    // Unselected buttons sit at z -3, which is in front of the rest pose but behind a selected
    // button at -5.
    transform.localPosition = m_DefPos + new Vector3(0, 0, -3); 
  }

  public void SetItem( ItemList item )
  {
    // Stores the reference only; nothing here updates the sprites.
    m_SetItem = item; 
  }

  public ItemList GetItem()
  {
    return m_SetItem; 
  }
}
