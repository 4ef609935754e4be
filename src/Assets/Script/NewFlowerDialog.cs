/*
 * Announces a newly obtained flower. SetItem loads the flower sprite at high priority and sizes
 * its name text to the language and name length. An optional close callback runs once after the
 * dialog hides.
 */
using UnityEngine;


public class NewFlowerDialog : DialogBase
{
    public TextMeshHelper m_NameText;
    public exSprite m_FlowerSprite;
    public System.Action m_OnClose = null;

    public void SetItem(ItemList item)
    {
		// Any pending load from an earlier item is cancelled before the new sprite is assigned.
		m_FlowerSprite.CancelLoad();

		SpriteUtility.SetItemSprite(m_FlowerSprite, item, ItemMaterialType.Default);
		m_FlowerSprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.HIGH );

		int checkCount;
		// Character threshold for switching to the smaller font: 14 in English, 7 in every other
		// language.
		if( Property.LanguageIndex != Property.LANGUAGES.EN )
		{
			checkCount = 7;
		}
		else
		{
			checkCount = 14;
		}

		string name = GameString.GetString(item.ToString() + "_r");
        if (name != null)
        {
			// 日本語のとき花の名前を書き換える
			int index = 0;
			// In Japanese the reading in parentheses goes on a smaller second line, and only the
			// part before "(" counts toward the size check. With no "(" the index is -1, so the
			// larger size is used.
			if (Property.LanguageIndex == Property.LANGUAGES.JA)
			{
				index = name.IndexOf( "(" );
				if( index >= 0 )
				{
					name = name.Insert( index, "<size='24'>\n" ) + "</size>";
				}
			}
			else
			{
				index = name.Length;
			}

			// Example in Japanese: "(" at index 8 with threshold 7 gives size 7, while "(" at
			// index 5 gives size 8.
			m_NameText.GetComponent<TextMesh>().characterSize = (index < checkCount ? 8f : 7f);
        }
        else
        {
            // Without a reading entry the plain key is tried next, then the enum name itself.
            name = GameString.GetString(item.ToString());
            if (name == null)
            {
                name = item.ToString();
            }

			m_NameText.GetComponent<TextMesh>().characterSize = (name.Length < checkCount ? 8f : 7f);
        }
		m_NameText.SetText( name );
    }

	public void SetCallback(System.Action onClose)
	{
		m_OnClose = onClose;
    }

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(this.name, null);
				break;

			default:
				break;
		}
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
		gameObject.SetActive(false);

		if (null != m_OnClose)
		{
			m_OnClose();
            // Cleared after use, so the callback fires once for each SetCallback.
            m_OnClose = null;
		}
	}
    
    public override bool IsMoneyEnable()
    {
		return false;
	}
}
