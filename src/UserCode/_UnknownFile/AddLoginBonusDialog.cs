/*
 * Dialog that shows a single login bonus item. On opening it sets the icon sprite from
 * m_IconSpriteIndex, which also serves as the item type. Releasing the "ColliderBox" button closes
 * the dialog by name through UIController. Closing ends by deactivating the object, and
 * IsMoneyEnable returns false.
 */
using UnityEngine;

public class AddLoginBonusDialog : DialogBase
{
    public exSprite m_ItemIcon;
    public TextMesh m_ItemName;
    public LoginBonusModel m_LoginBonusModel;
    public int m_IconSpriteIndex;
    public exAtlas m_MainAtlas;

    protected override void StartOpen()
    {
        Debug.Log("STARTOPENADDLOGINBONUS");
        // The same index is cast to LoginBonusDialog.ItemType here and later used as the sprite
        // index.
        SetIconSprite((LoginBonusDialog.ItemType)m_IconSpriteIndex);
    }

    protected override void Open()
    {

    }

    protected override void FinishOpen()
    {
    }

    protected override void Opened()
    {
		// 演出に対するタッチのみ行えるように.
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
        gameObject.SetActive(false);
    }

    public void ButtonPressed(ButtonManager iButton)
    {
        
    }

    public void ButtonReleased(ButtonManager iButton)
    {
        Debug.Log("RELEASED BUTTON : " + iButton.name);
        switch(iButton.name)
        {
		    case "ColliderBox":
                UIController.CloseDialog(name);
                break;
		    // Releases of any other button are ignored.
		    default:
			    break;
        }
    }

    private void SetIconSprite(LoginBonusDialog.ItemType itemType)
    {
        // CATID items keep the icon sprite unchanged.
        if (itemType == LoginBonusDialog.ItemType.CATID)
        {
            return;
        }
        else
        {
            Debug.Log("INDEX : " + m_IconSpriteIndex);
            m_ItemIcon.SetSprite(m_ItemIcon.atlas, m_IconSpriteIndex);
        }
    }

    private void BackButtonLogic()
    {
          
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
