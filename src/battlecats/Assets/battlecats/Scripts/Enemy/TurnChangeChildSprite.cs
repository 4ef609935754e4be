/*
 * Swaps a child exSprite between two named textures whenever the TurnFlag of an assigned
 * ObjectManager changes, and reapplies a fixed scale every frame. Update compares the flag with
 * the last one it saw and calls SetSpriteFromName only on a change. That method resolves the
 * atlas, looks the name up through a shared index cache, then cancels any pending load, sets the
 * sprite and requests a dynamic load.
 */
using UnityEngine;
using System.Collections.Generic;

using DynamicAtlas;

public class TurnChangeChildSprite : MonoBehaviour
{
	[SerializeField] Vector2 textureScale;
	[SerializeField] string defaultTextureName;
	[SerializeField] string turnedTextureName;
	
    [SerializeField]
    ObjectManager objManager = null;
	
	
	exSprite m_Sprite;
    exAtlas m_Atlas;
	/// <summary>
	/// Null until the first Update, so the first comparison fails and a texture is applied on the
	/// first frame.
	/// </summary>
	bool? m_LastTurnFlag = null;
	
	
    /// <summary>
    /// Static, so every instance shares it. It is keyed by name alone, and the stored index is the
    /// one found in whichever atlas first resolved that name.
    /// </summary>
    static Dictionary<string, int>    m_CacheSpriteIndex = new Dictionary<string, int>();
    
	void Awake()
	{
		m_Sprite = transform.GetComponent < exSprite >();
		m_Atlas = m_Sprite.atlas;
	}

	void Update()
	{
		m_Sprite.scale = textureScale;
		
		bool turnFlag = objManager.TurnFlag;
		if( m_LastTurnFlag == turnFlag ) return;
		m_LastTurnFlag = turnFlag;
		
		if( turnFlag ) SetSpriteFromName( turnedTextureName );
		else SetSpriteFromName( defaultTextureName );
	}
	
	void SetSpriteFromName( string name )
	{
		int index               = -1;
		
		SpriteUtility.SpriteInfo spriteInfo  = SpriteUtility.SearchAtlas(name);
		if( spriteInfo.atlas != null ) 
		{
			m_Atlas     = spriteInfo.atlas;
		}
        if (m_CacheSpriteIndex.ContainsKey(name))
        {
        	index = m_CacheSpriteIndex [ name ];
        }
        else
        {
        	index = m_Atlas.GetIndexByName ( name );
        	// An unknown name leaves the sprite as it is and caches nothing, so a later call looks
        	// it up again.
        	if ( index == -1 ) return;
        	
        	m_CacheSpriteIndex.Add ( name, index ); 
        }
		
		if( index != -1) 
		{
			{
				m_Sprite.CancelLoad();
				m_Sprite.SetSprite( m_Atlas, index, false );
				m_Sprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.NORMAL );
			}
		}
	}
}
