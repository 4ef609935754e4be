/*
 * Fills in the shop level dialog before it opens and handles its close button. When opening
 * starts, TextSet writes localized labels and the remaining experience, then chooses between the
 * progress display and the MAX display by comparing the current shop level with the limit level.
 * It also refreshes the extension icons and the rank object. Closing goes through UIController,
 * and FinishClose deactivates the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopLevelDialog : DialogBase
{

	public TextMeshHelper									m_ShopPopularityText;
		
	public TextMeshHelper									m_ShopNyankoCountText;								//	持ち猫の数
		
	public TextMeshHelper									m_ShopCatLineText;									//	配置猫の数
		
	public TextMeshHelper									m_ShopHintText;										//	猫を集めるヒントのテキスト部分

	public TextMeshHelper									m_HintText;											//	ヒントのテキスト部分

	public TextMeshHelper									m_ShopLevelText;									//店ランク表示

	public TextMeshHelper									m_ShopLevelMeterText;								//経験値ゲージ　（〇/〇表記）

	public exSpriteBorder									m_ShopLevelMeter;									//経験値ゲージ

	public ExtendShopIconManager							m_ExtendShop;										//ショップ拡張時の

	public TextMeshHelper									m_RankText;											//（ランク　/101）←該当表示

	public RankObjectManager								m_RankObject;										//ランクアップでフルになったらＭＡＸ表示

	public TextMeshHelper									m_Ato;												//不変物
	
	public TextMeshHelper									m_De;												//不変物

	public TextMeshHelper									m_AddVisitorText;									//不変物

	public TextMeshHelper									m_ExtendFiendText;									//不変物

	public TextMeshHelper									m_CountText;										//残りの経験値（あと　〇　でショップランクＵＰ！）

	public TextMeshHelper									m_MaxText;											//ショップＬＶ最大時の表記（MAX）

	public GameObject										m_CountObjects;

	public GameObject										m_NextOpenObjects;									//次に空くもの　（MAXだとオフ）

	private static Dictionary<string,int>					bpi = null;

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name) {
		
		case "CloseButton":
		{
			// Closes the dialog by this object's own name, with no callback.
			UIController.CloseDialog (name, null);
			break;
		}
		}
	}

	protected override void StartOpen() 
	{
		// Text and visibility are set before the open sequence continues, so the dialog appears
		// already laid out.
		TextSet ();
		UISet ();
	}
		
	protected override void Open()
	{}	
		
	protected override void FinishOpen()
	{}
		
	protected override void Opened() 
	{
		CheckTouch();
	}

	protected override void StartClose()
	{}

	protected override void Close()
	{}

	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}

	//---------- 表示前にレイアウト完了させる
	//---------- Private method

	/// <summary>
	/// テキスト設置
	/// </summary>
	void TextSet()
	{
		int shopLevel = ShopLevelController.GetShopLevel ();

		// On by default; only the branch where the level equals the limit turns it off again.
		m_NextOpenObjects.SetActive (true);

		if(shopLevel < ShopLevelController.GetLimitLevel())
		{
			m_CountObjects.SetActive (true);
			m_MaxText.gameObject.SetActive (false);

		}
		else
		{
			// A level above the limit matches neither branch, so the count objects and the MAX
			// text keep whatever active state they had before.
			if(shopLevel == ShopLevelController.GetLimitLevel())
			{
				m_MaxText.gameObject.SetActive (true);

				m_CountObjects.SetActive (false);
				m_NextOpenObjects.SetActive (false);

				m_MaxText.SetTextByKeyString("SHOPLEVEL_MAX",true);
			}

		}
		m_AddVisitorText.SetTextByKeyString ("SHOPLEVEL_ADD_VISITOR", true);

		m_ExtendFiendText.SetTextByKeyString ("SHOPLEVEL_EXTEND_FIELD", true);

		m_De.SetTextByKeyString("SHOPLEVEL_DE",true);
		m_Ato.SetTextByKeyString("SHOPLEVEL_REST",true);

		// Written on every open, even at the limit where its container is hidden.
		m_CountText.SetText (ShopLevelController.GetRemainExperienceToNextLevel ().ToString ());

		m_ExtendShop.UISet ();
		m_RankObject.RankObjectUISet ();
	}

	/// <summary>
	/// UI設置
	/// </summary>
	void UISet()
	{
	}


	public override bool IsMoneyEnable ()
	{
		return false;
	}

}
