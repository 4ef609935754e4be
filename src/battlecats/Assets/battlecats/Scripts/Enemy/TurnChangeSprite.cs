/*
 * Keeps an exSprite on the same GameObject in step with that object's ObjectManager TurnFlag,
 * switching between a default and a turned texture through SpriteUtility. Start applies the
 * texture for the current flag. Update swaps it when the flag differs from the stored value, and
 * reports the sprite to DynamicSpriteManager once its load is complete.
 */
using UnityEngine;

using DynamicAtlas;

public class TurnChangeSprite : MonoBehaviour 
{
	[SerializeField] Vector2 textureScale;
	[SerializeField] string defaultTextureName;
	[SerializeField] string turnedTextureName;
	
	private	ObjectManager	m_ObjManager;

	private exSprite		m_Sprite;
    private exAtlas			m_Atlas;
    
    private	bool			m_UpdateFlg;
	

	void Awake()
	{
		m_ObjManager = transform.GetComponent < ObjectManager >();

        m_Sprite = transform.GetComponent < exSprite >();
        m_Atlas = m_Sprite.atlas;
	}

    void Start()
    {
        if (m_ObjManager != null)
        {
            m_UpdateFlg = m_ObjManager.TurnFlag;
        }

        if (m_ObjManager.TurnFlag)
        {
            SetSpriteFromName(turnedTextureName);
        }
        else
        {
            SetSpriteFromName(defaultTextureName);
        }

    }

	void Update()
	{
		m_Sprite.scale = textureScale;
		
		if( m_UpdateFlg != m_ObjManager.TurnFlag )
		{
			if( m_ObjManager.TurnFlag ) SetSpriteFromName( turnedTextureName );
			else SetSpriteFromName( defaultTextureName );

			m_UpdateFlg = m_ObjManager.TurnFlag;
		}


        if (m_Sprite != null)
        {
            if (m_Sprite.IsLoadComplete())
            {
                // This runs on every frame where the load is complete, not just the first one.
                DynamicSpriteManager.NotifyBlitComplete(m_Sprite);
            }
        }

	}
	
	
	void SetSpriteFromName( string name )
	{
		// Any load still in flight for the previous texture is cancelled before the new name is
		// assigned and requested.
		m_Sprite.CancelLoad();
		SpriteUtility.SetSpriteFromName( m_Sprite, name, ItemMaterialType.Default );
		m_Sprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.NORMAL );
	}
}
