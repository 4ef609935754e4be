/*
 * Confirms the purchase of one item, showing its name, icon and a coin or ruby price, and reports
 * the choice through two callbacks. SetUI must run first: it stores the callbacks, picks the
 * currency and lays out the icon. Each button clears the callback that must not fire and then
 * closes the dialog. FinishClose runs whichever callbacks remain, cancel before complete, and
 * deactivates the object. FixedUpdate notifies the dynamic sprite manager once the icon's load has
 * finished.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class SuccessionBuyDialog : DialogBase
{
	public TextMeshHelper m_PurchaseText;
	public TextMeshHelper m_PriceText;
	public TextMeshHelper m_NameText;
	public exSprite m_IconTexture;
	public GameObject m_BuyButton;
	public GameObject m_NotBuyButton;
	public exSprite m_PriceIcon;

	int m_Price;
	bool m_IsRuby;
	System.Action m_OnComplete;
	System.Action m_OnCancel;

	#region Event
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
		CheckTouch();
	}
	
	protected override void StartClose()
	{
	}
	
	protected override void Close()
	{
	}
	
	protected override void FinishClose()
	{
		if( m_OnCancel != null ){
			m_OnCancel();
		}
		if( m_OnComplete != null ){
			m_OnComplete();
		}
		gameObject.SetActive( false );
	}
	
	
    public override void ButtonReleased( ButtonManager iButton )
	{
        // CloseButton runs neither callback, PurchaseButton runs only onComplete, and
        // NonPurchaseButton runs only onCancel.
        switch( iButton.name ){
		case "CloseButton":
			m_OnCancel = null;
			m_OnComplete = null;
            UIController.CloseDialog( this.name );
            break;
		case "PurchaseButton":
			if( m_IsRuby == true ){	//所持ルビーの判定はGameController.BuyFieldで行うので、今回は考慮しない
				m_OnCancel = null;
				UIController.CloseDialog( this.name );
			}else if( PlayerController.HasMoney( -m_Price ) == true ){
				m_OnCancel = null;
				UIController.CloseDialog( this.name );
			}else{//elseが入っていないとすぐに feedBackGetGemValue が呼ばれるのでモーダルでダイアログが GetGemDialog が開かない
				// Computes the shortfall shown to the player, and the dialog stays open. For
				// example, 300 coins against a price of 500 gives -200, which is passed as
				// LostMoney 200.
				int lostMoney = PlayerController.GetMoney() - m_Price;
				Dictionary<string, int> str = new Dictionary<string, int>();
				str.Add("LostMoney", Mathf.Abs( lostMoney ) );
				UIController.OpenCautionDialog( CautionDialog.CautionType.SHORTAGE_MONEY, str );
			}
			break;
		case "NonPurchaseButton":
			m_OnComplete = null;
            UIController.CloseDialog( this.name );
			break;
		}
	}
	#endregion
	public override bool IsMoneyEnable () { return true; }

	public void SetUI( ItemList item, System.Action onComplete, System.Action onCancel)
	{
		m_OnComplete = onComplete;
		m_OnCancel = onCancel;

		m_IconTexture.transform.localPosition = new Vector3(-120,-20,-1);
			
		ItemListParam param = GameController.sInstance.m_ItemList;
		m_PurchaseText.SetTextByKeyString("SUCCESSION_PURCHASE_TEXT", true, string.Empty );
		m_BuyButton.SetActive(true);
		m_BuyButton.transform.localPosition = new Vector3(150,-205,-1);
		m_NotBuyButton.SetActive(true);
		m_PriceIcon.gameObject.SetActive(true);
		m_PriceText.gameObject.SetActive(true);
		
		//価格・金額アイコンの設定
		int coinPrice = GameController.GetCoinPrice(item);
		int rubyPrice = GameController.GetRubyPrice(item);
		// A coin price of -1 marks an item sold only for rubies, so the ruby price and ruby icon
		// are used instead.
		m_IsRuby = (coinPrice == -1);
		if( m_IsRuby == true ){
			m_Price = rubyPrice;
			m_PriceIcon.SetSprite(m_PriceIcon.atlas, 
			                      m_PriceIcon.atlas.GetIndexByName("IconAtlasRuby"),
			                      false
			                      ); 
		}else{
			m_Price = coinPrice;
			m_PriceIcon.SetSprite(m_PriceIcon.atlas, 
			                      m_PriceIcon.atlas.GetIndexByName("IconAtlasCoin"),
			                      false
			                      );
		}
		 
		m_PriceText.SetText(m_Price.ToString());
			
		//アイテムの設定
		m_NameText.SetTextByKeyString(param.Param[(int)item].ObjectName.ToString(),true, string.Empty);
		m_NameText.transform.localPosition = new Vector3(0, 115, -2);
	
		m_IconTexture.CancelLoad();		//レイアウトの振り直し前に古いロードをキャンセル
		SpriteUtility.SetItemSprite(m_IconTexture,item,ItemMaterialType.Default);

		// 色情報を戻しておく
		m_IconTexture.color = Color.white;

		//カラバリ化
		GameController.ColorVariationDeco(item, m_IconTexture);

		m_IconTexture.LoadDynamicSprite();

		//アイテム表示サイズの調整
		float	iconSize;
		// Divides 180 by the icon's longer side so the icon fits a 180-unit box. When both sides
		// are equal, the width branch is taken.
		if( m_IconTexture.width - m_IconTexture.height < 0 ){
			// 高さいっぱいに表示
			iconSize = 180 / m_IconTexture.height;
		}
		else{
			// 横幅いっぱいに表示
			iconSize = 180 / m_IconTexture.width;
		}
		m_IconTexture.scale = new Vector2(iconSize, iconSize);
		m_IconTexture.gameObject.SetActive(true);
			
		m_PriceIcon.transform.localPosition = new Vector3(60,-20,-1);
	}

	/// <summary>
	/// Runs on each physics step while the icon exists and reports a finished load, so the
	/// dynamically blitted sprite is picked up.
	/// </summary>
	private void FixedUpdate () {
		// 非同期タイルの反映追従用
		if( m_IconTexture != null && m_IconTexture.IsLoadComplete() )
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( m_IconTexture );
		}
	}
}
