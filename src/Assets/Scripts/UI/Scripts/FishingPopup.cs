/*
 * Shows a popup of bait icons at a world position. Only baits whose unlock level the player has
 * reached are shown, each with its held count. The layout and background size come from the
 * m_Icons entry picked by how many baits are shown. Pressing a bait plays a sound and notifies the
 * tutorial. Releasing it asks the onTapBait delegate, and the popup closes when that returns true.
 * Close runs onClose once and then clears both callbacks.
 */
using UnityEngine;

public class FishingPopup : Popup 
{
	/// <summary>
	/// Returning true closes the popup after the tap.
	/// </summary>
	public delegate bool OnTapBaitDelegate( string baitName );
	
	[System.Serializable]
	class BaitObject
	{
		public GameObject icon;
		public TextMeshHelper count;
	}
	
	[SerializeField]
	private BaitObject[] m_BaitObjects;
	[SerializeField]
	private PopUpPositionSetter positionSetter;
	
	//座標とサイズ格納用のStyle
	[System.Serializable]
	public class IconStyle
	{
		public Vector3 position;
		public Vector3 scale;
	}
	
	//使うStyle格納用のList
	[System.Serializable]
	public class IconList
	{
		/// <summary>
		/// m_Icons is indexed by the shown-bait count minus one. Each entry holds one style per
		/// shown icon plus the background scale.
		/// </summary>
		public IconStyle[] m_Styles;
		public Vector2 m_BgScale;
	}
	
	[SerializeField]
	private IconList[] m_Icons;
	
	private OnTapBaitDelegate onTapBait;
	private System.Action onClose;
	
	private void TapStart( ButtonManager button )
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap);
		// 釣りチュートリアル用
		Tutorial_LetsFishing.OnTapBait();
	}
	
	private void TapEnd( ButtonManager button )
	{
		if( onTapBait != null )
		{
			if( onTapBait.Invoke(button.name) )
			{
				Close();
			}
		}
	}
	
	public void Open( Vector3 worldPosition, OnTapBaitDelegate onTapBait, System.Action onClose, bool isMoveEnable=true )
	{
		_SetItem();
		OpenByWorldPosition( worldPosition, isMoveEnable );

		this.onClose    = onClose;
		this.onTapBait  = onTapBait;
		
	}
	
	public override void Close()
	{
		// The callback is cleared before it is invoked, so a Close triggered from inside onClose
		// does not run it again.
		System.Action onClose_ = this.onClose;
		this.onClose = null;
		if( onClose_ != null )
		{
			onClose_();
		}
		
		this.onTapBait  = null;
		
		base.Close();
	}
	
	private void _SetItem()
	{
		int index = 0;
		foreach( var bait_ in m_BaitObjects )
		{
			ItemList itemName = GameController.GetItemNameByName( bait_.icon.name );
			bait_.icon.SetActive( false );
			if( IsUnlocked( itemName ) )
			{
				// 表示する
				bait_.icon.SetActive( true );
				int itemCount_ = PlayerController.GetItemCount( itemName );
				bait_.count.SetText( UIController.GetItemCountText(itemCount_) );
				//itembgサイズ調整
				int barWidth = Mathf.Clamp( 30 + (Mathf.CeilToInt ( Mathf.Log10(itemCount_)) * 20) , 70, 100); 
				bait_.count.transform.parent.GetComponent<exSpriteBorder>().width = barWidth;
				index++;
			}
		}
		
		// index now equals the number of unlocked baits and selects the layout.
		_SetItemPosition( index );
		_SetBgSize( index );
		
	}
	
	private void _SetItemPosition(int unlockedCount)
	{
		for( int i=0; i < unlockedCount; i++ )
		{
			Transform itemPosition = m_BaitObjects[i].icon.transform;

			// With 3 unlocked baits, m_Icons[2] styles 0–2 are applied to the first three entries
			// of m_BaitObjects.
			itemPosition.localPosition = m_Icons[unlockedCount-1].m_Styles[i].position;
			itemPosition.localScale    = m_Icons[unlockedCount-1].m_Styles[i].scale;
		}
	}
	
	private void _SetBgSize(int unlockedCount)
	{
		exSprite bg_ = transform.FindChild("SizeLocater/Bg").GetComponent<exSprite>();
		
		bg_.scale    = m_Icons[unlockedCount-1].m_BgScale;
	}
	
	private bool IsUnlocked(ItemList bait)
	{
		// A bait is unlocked once the current level reaches its UnlockLevel. For example, unlock
		// level 5 at level 5 counts as unlocked.
		return FishingController.GetBaitParam( bait.ToString() ).UnlockLevel <= FishingController.GetLevel();
	}
	
	
	
	
}
