/*
 * Shows two exSprite tool icons and hides each renderer until its dynamic sprite has finished
 * loading. ToolOptionSpriteSet maps AX10 to the AX sprite and PICKAX10 to the PICKAX sprite on
 * both icons, and starts loads where needed. Any other item leaves the icons unchanged.
 * ToolOptionScale applies one scale to both icons.
 */
using UnityEngine;

public class ToolOption : MonoBehaviour {

    public exSprite m_ToolOption1;
    public exSprite m_ToolOption2;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame, so a renderer turns on in the frame its load completes and turns off
        // again if the sprite is reset to an unloaded one.
        if (m_ToolOption1.IsLoadComplete() == false)
        {
            m_ToolOption1.renderer.enabled = false;
        }
        else
        {
            m_ToolOption1.renderer.enabled = true;
        }

        if (m_ToolOption2.IsLoadComplete() == false)
        {
            m_ToolOption2.renderer.enabled = false;
        }
        else
        {
            m_ToolOption2.renderer.enabled = true;
        }
    }

    public void ToolOptionSpriteSet(ItemList item)
    {
        // The two checks are separate, but an item can match at most one of them.
        if (item == ItemList.AX10)
        {
            SpriteUtility.SetItemSprite(m_ToolOption1, ItemList.AX, ItemMaterialType.Default);
            SpriteUtility.SetItemSprite(m_ToolOption2, ItemList.AX, ItemMaterialType.Default);

            // A load is requested only when the newly set sprite is not already loaded.
            if (m_ToolOption1.IsLoadComplete() == false) { m_ToolOption1.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.NORMAL); }
            if (m_ToolOption2.IsLoadComplete() == false) { m_ToolOption2.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.NORMAL); }
        }

        if (item == ItemList.PICKAX10)
        {
            SpriteUtility.SetItemSprite(m_ToolOption1, ItemList.PICKAX, ItemMaterialType.Default);
            SpriteUtility.SetItemSprite(m_ToolOption2, ItemList.PICKAX, ItemMaterialType.Default);

            if (m_ToolOption1.IsLoadComplete() == false) { m_ToolOption1.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.NORMAL); }
            if (m_ToolOption2.IsLoadComplete() == false) { m_ToolOption2.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.NORMAL); }

        }
    }

    public void ToolOptionScale(Vector2 scale)
    {
        m_ToolOption1.scale = scale;
        m_ToolOption2.scale = scale;

    }
}
