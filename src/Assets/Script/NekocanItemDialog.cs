/*
 * Shows the item won from a cat-food can. SetItemInfo fills in either the item icon or the coin
 * graphic, sets the count and starts the can animation. The close button stays inert from
 * StartOpen until FinishEffects is called. On close it reloads user data for rubies, removes the
 * cat food and queues an OK dialog that appears once this dialog has closed. A star particle
 * instance belongs to the dialog and is destroyed in FinishClose.
 */
using UnityEngine;

using System.Collections.Generic;

public class NekocanItemDialog : DialogBase
{
	public ItemIconSprite m_ItemSprite;
	public Transform m_Crackers;
	public BoxCollider m_CloseButton;
	public TextMeshHelper m_ItemCountFont;
	public exSpriteBorder m_ItemCountBg;
	public GameObject m_StarParticleBase;
	GameObject m_StarParticle;

    private ItemList m_Item = ItemList.COIN;
    private int m_ItemCount = 0;

    /// <summary>
    /// The close button collider is disabled here so the reward cannot be dismissed before
    /// FinishEffects turns it back on.
    /// </summary>
    protected override void StartOpen()
    {
		m_CloseButton.enabled = false;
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
        HideClackerParticle();
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
		// Null when ShowStarParticle has not run during this showing.
		if( m_StarParticle != null )
		{
			Destroy( m_StarParticle );
		}

		gameObject.SetActive(false);
    }

	public override void ButtonReleased(ButtonManager iButton)
	{

		switch(iButton.name){
			case "CloseButton":

				// A release while the collider is disabled is ignored, so nothing below runs
				// before the effects finish.
				if(m_CloseButton.enabled)
				{
					switch(m_Item)
					{
						case ItemList.COIN:
							break;

						case ItemList.RUBY:
			                // Only rubies trigger a user-data reload; coins need nothing extra
			                // here.
			                WebRequest.sInstance.GetUserData(null, null, true);
							break;
					}

					UIController.CloseDialog( this.name, "CloseNekocanItemDialog", () => {

						UIController.OpenOkDialogStartCoroutine( string.Empty, GameString.GetString("CATFOOD_GET_TEXT"), null, null, false);
					} );

					// ここでキャットフードを破棄する必要がある
					CatFood.sInstance.Remove();
				}
				break;
			default:
				break;
		}
	}

    public void SetItemInfo(CatfoodGetItemModel result)
	{
		m_Item = result.GetItemType();
		m_ItemCount = result.count;

        m_ItemCountFont.SetText(m_ItemCount.ToString());
        // The background widens by 31 per extra digit from a base of 90: a count of 250 has three
        // digits, giving 90 + 2 * 31 = 152.
        m_ItemCountBg.width = 90f + (m_ItemCount.ToString().Length - 1) * 31f;

		// Coins use a separate Coin child object instead of the item sprite, so the two are
		// switched in opposite directions.
		if (m_Item == ItemList.COIN)
		{
			m_ItemSprite.enabled = false;
			m_ItemSprite.GetComponent<exSprite>().enabled = false;

			m_ItemSprite.SetEnabled(false);
			transform.Find("NekocanBase/Item/Coin").gameObject.SetActive(true);
		}
		else
		{
			m_ItemSprite.GetComponent<exSprite>().enabled = true;
			m_ItemSprite.SetSprite(m_Item);
			m_ItemSprite.SetEnabled(true);
			m_ItemSprite.enabled = true;

			transform.Find("NekocanBase/Item/Coin").gameObject.SetActive(false);
        }

		// The animation starts last, after the count and graphic are set, so its first frame
		// already shows the result.
		transform.Find("NekocanBase").animation.Play( "NekocanAnimation" );
    }

	public void FinishEffects()
	{
		m_CloseButton.enabled = true;
	}

	void ShowClackerParticle()
	{
		UIController.sInstance.ShowClackerParticle();
	}

	void HideClackerParticle()
	{
		UIController.sInstance.HideClackerParticle();
	}

	void ShowStarParticle()
	{
		m_StarParticle = (GameObject)GameObject.Instantiate( m_StarParticleBase );
		m_StarParticle.transform.parent = transform;
		m_StarParticle.transform.localPosition = Vector3.zero;
	}

    private void PlayDrumroll()
    {
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLLSHORT, -1);
    }
    
    public override bool IsMoneyEnable()
    {
		return false;
	}
}
