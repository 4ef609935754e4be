/*
 * Shows a reward dialog for an item granted by a RockManager, with an item icon, a count badge and
 * child animations. SetItemInfo fills these in and starts every animation under the dialog. From
 * StartOpen until FinishEffects runs, the close collider is disabled. Closing credits coins
 * through PlayerController or reloads user data for rubies, then hides the dialog and the clacker
 * particles.
 */
using UnityEngine;
using ex2D;

public class RockStarItemDialog : DialogBase {
	public ItemIconSprite m_ItemSprite;
	public Transform m_Crackers;
	public BoxCollider m_CloseButton;
	
	public TextMeshHelper m_ItemCountFont;
	public exSpriteBorder m_ItemCountBg;
	
	
	private ItemList m_Item;
	private int m_ItemCount;

	protected override void StartOpen () {
		m_CloseButton.enabled = false;
	}
	protected override void Open () {
		
	}
	protected override void FinishOpen () {
		
	}
	protected override void Opened () {
		CheckTouch();
	}
	protected override void StartClose () {
		
	}
	protected override void Close () {
		
	}
	protected override void FinishClose () {
		gameObject.SetActive(false);
	}

	
	public override void ButtonReleased (ButtonManager iButton){
		switch (iButton.name) {
		case "CloseButton":
			// Presses are ignored until FinishEffects re-enables the collider; item types other
			// than coin and ruby are not credited here and the dialog just closes.
			if(m_CloseButton.enabled)
			{
				switch(m_Item)
				{
				case ItemList.COIN:
					PlayerController.AddDummyMoney(m_ItemCount, true);
					break;
				case ItemList.RUBY:
					WebRequest.sInstance.GetUserData(null, null, true);
					break;
				}
				UIController.CloseDialog(name);
				HideClackerParticle();
			}
			break;
		}
	}

	public void SetItemInfo(RockManager rockStar)
	{
		m_Item = rockStar.m_RockStarItem;
		m_ItemCount = rockStar.m_RockStarItemCount;
		
		m_ItemCountFont.SetText(m_ItemCount.ToString());
		// The badge widens by 20 for each digit beyond two: a count of 5 gives 100, 42 gives 120
		// and 1000 gives 160.
		m_ItemCountBg.width = 120f + ((m_ItemCount.ToString().Length-2) * 20f);
		
		m_ItemSprite.GetComponent<exSprite>().color = Color.white;
		switch(m_Item)
		{
		case ItemList.PINWHEELYELLOW:
		case ItemList.PINWHEELORANGE:
		case ItemList.PINWHEELRED:
		case ItemList.PINWHEELPINK:
		case ItemList.PINWHEELLIGHTPINK:
		case ItemList.PINWHEELPURPLE:
		case ItemList.PINWHEELBLUE:
		case ItemList.PINWHEELLIGHTBLUE:
		case ItemList.PINWHEELGREEN:
		case ItemList.PINWHEELWHITE:
			m_ItemSprite.SetSprite(m_Item, new Vector2(250,250));
			break;
		default:
			m_ItemSprite.SetSprite(m_Item, new Vector2(300,300));
			break;
		}
		m_ItemSprite.SetSprite(m_Item);	

		StartAnimation(transform);
	}
	
	public void FinishEffects(){
		m_CloseButton.enabled = true;
	}
	
	private void ShowClackerParticle()
	{
		UIController.sInstance.ShowClackerParticle();
		
	}
	
	private void HideClackerParticle()
	{
		UIController.sInstance.HideClackerParticle();
	}
	
	/// <summary>
	/// Walks the hierarchy depth-first and plays each descendant's default clip unless it is
	/// already playing; obj's own animation is never started, only its children's.
	/// </summary>
	public void StartAnimation( Transform obj ){
		foreach(Transform child in obj )
		{
			if( child.animation != null) 
			{
				AnimationClip anime = child.animation.clip;
				if( child.animation.isPlaying == false ){
					child.animation.Play(anime.name);
				}
			}
			StartAnimation(child);
		}
	}
	
	private void PlayDrumroll(){
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLLSHORT, -1);
	}
	
	
	public override bool IsMoneyEnable() {
		return false;
	}
}
