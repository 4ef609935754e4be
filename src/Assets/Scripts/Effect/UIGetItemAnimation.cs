/*
 * Shows an obtained item. SetItemSprite picks the icon size, the anchor and whether it spins,
 * based on the item's shop type. Each frame, the sprite and its option overlay then fly on an arc
 * toward m_UICropGoalPos while shrinking to half scale. When progress passes 1, both are hidden,
 * the parent's "StrageIconShake" clip plays if the parent has an Animation holding it, and a sound
 * plays. The object is destroyed after progress passes 2. Awake resolves the child sprites and the
 * particle transform so SetItemSprite can use them right after instantiation.
 */
using UnityEngine;


public class UIGetItemAnimation : MonoBehaviour {
	
	public ItemList m_GrowItem;
	
	private float m_DeltaTime;
	private float m_AddTime;
	private float m_AddTimeLimit;
	
	private Vector3 m_UIItemFirstPos;
	public Vector3 m_UICropGoalPos;
	private bool m_DisableFlag;

	private float m_RotateAngle;
	private exSprite m_ThisSprite;
	private Vector2 m_DefaultScale;
	private Vector2 m_GoalScale;
	private exSprite m_ItemOption;
	private exSprite m_BackLight;
	private Transform m_Particle;
	private float m_AddTime_W;

	void Awake()
	{
		// These children must exist in the object; the anchor helpers use m_BackLight and
		// m_Particle without checks.
		m_ItemOption = transform.Find("UIGetItemOption").GetComponent<exSprite>();
		m_BackLight = transform.Find("BackLight").GetComponent<exSprite>();
		m_Particle = transform.Find("Particle");
	}
	
	void Start () {
		m_ThisSprite = this.GetComponent<exSprite>();
		m_DefaultScale = m_ThisSprite.scale;
		m_UIItemFirstPos = this.transform.localPosition;
		// This overwrites any value set on the public field, so the item always ends at (1, 3, 0).
		m_UICropGoalPos = new Vector3(1f,3f,0);
		m_GoalScale = new Vector2(0.5f,0.5f);
		m_AddTime = 0.001f;
		m_AddTimeLimit = 0.02f;
		m_AddTime_W = 0.05f;
	}
	
	// Update is called once per frame
	void Update () {
		ItemAnimation();
	}
	
	
	public void SetItemSprite(ItemList item){
		if( m_ThisSprite == null ){
			m_ThisSprite = this.GetComponent<exSprite>();
		}

		ItemListParam param = GameController.sInstance.m_ItemList;
		ItemListParam.InnerClass inner = param.Param[(int)item];
		ItemIconSprite itemIcon = this.GetComponent<ItemIconSprite>();
		// Shop types other than DECORATION, SEASON and NONSEASON take this branch, and those items
		// also spin 720 degrees in flight.
		if( inner.ShopType != ShopType.DECORATION && inner.ShopType != ShopType.SEASON && inner.ShopType != ShopType.NONSEASON ){
			//報酬系はアイテムサイズ固定
			m_RotateAngle = 720f;
			itemIcon.SetSprite(item,new Vector2(150f,150f));
			SetAnchorMiddleCenter();
		}
		else{
			//ショップ系はアイテムサイズ可変
			m_RotateAngle = 0f;
			Vector2 itemSize = new Vector2(120f,120f);
			// Icon size follows DiamondSide: 1 gives 150, 4 gives 350, 9 gives 400 and 16 gives
			// 250, while any other value keeps 120. For example, DiamondSide 9 yields a 400 by 400
			// icon.
			switch( inner.DiamondSide ){
				case 1:
					itemSize = new Vector2(150f,150f);
					break;
				case 4:
					itemSize = new Vector2(350f,350f);
					break;
				case 9:
					itemSize = new Vector2(400f,400f);
					break;
				case 16:
					itemSize = new Vector2(250f,250f);
					break;
			}
			itemIcon.SetSprite(item,itemSize);
			SetAnchorBottomCenter();
		}
		
		// ItemAnimation shrinks from this scale, so it is read after SetSprite has resized the
		// sprite.
		m_DefaultScale = m_ThisSprite.scale;
	}

	public void WaitAnimation(){
		m_DeltaTime += m_AddTime_W;
		this.transform.localPosition = Vector3.Slerp(m_UIItemFirstPos,new Vector3(m_UIItemFirstPos.x - 20f, m_UIItemFirstPos.y - 5f, m_UIItemFirstPos.z) ,m_DeltaTime);
		if( m_DeltaTime >= 1f){
			m_DeltaTime=0f;
			m_UIItemFirstPos = this.transform.localPosition;
		}
	}
	
	public void ItemAnimation(){
		if( m_DeltaTime > 0.1f )m_AddTime *= 1.3f;
		if( m_AddTime > m_AddTimeLimit)m_AddTime = m_AddTimeLimit;

		m_DeltaTime += Time.deltaTime * 1.2f + m_AddTime;
		this.transform.localPosition = Vector3.Slerp(m_UIItemFirstPos,m_UICropGoalPos,m_DeltaTime);
		if( m_RotateAngle > 0f ){
			// Lerp clamps t at 1, so with m_RotateAngle at 720 the item turns twice and then holds
			// its angle.
			this.transform.localEulerAngles = Vector3.Lerp(Vector3.zero,new Vector3(0,0,m_RotateAngle),m_DeltaTime);
		}
		m_ThisSprite.scale = Vector2.Lerp(m_DefaultScale,m_GoalScale,m_DeltaTime);
		
		if( m_ItemOption != null ){
			m_ItemOption.scale = Vector2.Lerp(m_DefaultScale,m_GoalScale,m_DeltaTime);
		}
		
		if(m_DeltaTime > 1f && !m_DisableFlag){
			m_DisableFlag = true;
			this.GetComponent<exSprite>().color = Color.clear;
			
			if( m_ItemOption != null ){
				m_ItemOption.color = Color.clear;
			}
			
			//アイテムメニュー開いていてアニメーションないとエラーになる
			
			if( transform.parent.animation != null ){
				string animeName = "StrageIconShake";
				var animeSate = transform.parent.animation[animeName];
				if(animeSate != null  )
					transform.parent.animation.Play(animeName);
			}
			
			SoundManager.GetInstance().Play(SoundManager.SE.BarnEnter, -1);
			
		}else if(m_DeltaTime >  2f ){
			m_DeltaTime = 0f;
			DestroyThis();
		}
		
	}
	
	private void DestroyThis(){
		Destroy(this.gameObject);
	}

	private void SetAnchorBottomCenter(){
		m_ThisSprite.anchor = exPlane.Anchor.BotCenter;
		m_BackLight.anchor = exPlane.Anchor.BotCenter;
		m_Particle.transform.localPosition = new Vector3(m_Particle.transform.localPosition.x ,50f ,m_Particle.transform.localPosition.z);
	}

	private void SetAnchorMiddleCenter(){
		m_ThisSprite.anchor = exPlane.Anchor.MidCenter;
		m_BackLight.anchor = exPlane.Anchor.MidCenter;
		m_Particle.transform.localPosition = new Vector3(m_Particle.transform.localPosition.x ,0f ,m_Particle.transform.localPosition.z);
	}
}
