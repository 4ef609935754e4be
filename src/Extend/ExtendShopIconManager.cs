/*
 * Shows the shop-upgrade icon for a given shop level. SetIcon first hides every option item, then
 * for levels 0 to 4 shows the matching item and applies that level's icon scale and background
 * position, and picks the atlas sprite by level. UISet feeds it the level after the current
 * maximum.
 */
using UnityEngine;

public class ExtendShopIconManager : MonoBehaviour
{
    public exSprite m_ExtendShopIcon;
    public GameObject m_ShopBg;

    // 各ショップレベルに応じた拡大アイコン座標
    private Vector3[] m_ExtendShopIconPosition =
    {
        new Vector3(  -15f, 0f, -1f),
        new Vector3(  -15f, 0f, -1f),
        new Vector3(  -25f, 0f, -1f),
        new Vector3(  -45f, 0f, -1f),
        new Vector3(  -60f, 0f, -1f)
    };

    // 各ショップレベルに応じた拡大アイコンスケール
    private Vector2[] m_ExtendShopIconScale =
    {
        new Vector2( 0.8f, 0.8f ),
        new Vector2( 0.8f, 0.8f ),
        new Vector2( 0.7f, 0.7f ),
        new Vector2( 0.7f, 0.7f ),
        new Vector2( 0.6f, 0.6f )
    };

    // 各ショップレベルに応じたショップ背景の座標
    private Vector3[] m_ShopBgPosition =
    {
        new Vector3(  50f, 75f, 1f),
        new Vector3(  50f, 75f, 1f),
        new Vector3(  35f, 65f, 1f),
        new Vector3(  35f, 65f, 1f),
        new Vector3(  35f, 60f, 1f)
    };

    // 各ショップレベルに応じたオプションアイテム
    public GameObject[] m_OptionItem = new GameObject[5];


    /// <summary>
    /// UI初期化関連の処理。
    /// </summary>
    ///
    public void UISet()
    {
        // Uses the level after the highest one reached; e.g. a maximum level of 2 selects level 3.
        SetIcon( ShopLevelController.GetMaxShopLevel() + 1 );
    }

    /// <summary>
    /// ボタンを押せないよう設定する処理。
    /// </summary>
    ///
    public void DissableButton()
    {
        // The collider and the ButtonManager are each turned off only if present.
        Collider collider = GetComponent<Collider>();
        if( collider != null ) { collider.enabled = false;}
        ButtonManager button = GetComponent<ButtonManager>();
        if( button != null ) { button.enabled = false; }
    }

    /// <summary>
    /// オプションアイテムを非表示にする処理。
    /// </summary>
    ///
    public void SetHide()
    {
        for( int i = 0; i < m_OptionItem.Length; ++i){
            // Expects every slot of m_OptionItem to be assigned.
            m_OptionItem[i].SetActive( false );
        }
    }

    /// <summary>
    /// アイコンを設定する処理。
    /// </summary>
    ///
    public void SetIcon( int shopLevel )
    {
        for( int i = 0; i < m_OptionItem.Length; ++i){
            m_OptionItem[i].SetActive( false );
        }

        // Levels outside 0 to 4 leave every option item hidden and the scale and background
        // position unchanged.
        if( shopLevel >= 0 && shopLevel < m_ExtendShopIconScale.Length ){
            m_OptionItem[shopLevel].SetActive( true );
            m_ExtendShopIcon.scale = m_ExtendShopIconScale[shopLevel];
            m_ShopBg.transform.localPosition = m_ShopBgPosition[shopLevel];
        }

        switch( shopLevel )
        {
            case 0:
            case 1:
                m_ExtendShopIcon.SetSprite( m_ExtendShopIcon.atlas, m_ExtendShopIcon.atlas.GetIndexByName("OrderShop0"), false);
                break;

            case 2:
            case 3:
                m_ExtendShopIcon.SetSprite( m_ExtendShopIcon.atlas, m_ExtendShopIcon.atlas.GetIndexByName("OrderShop1"), false);
                break;

            case 4:
                m_ExtendShopIcon.SetSprite( m_ExtendShopIcon.atlas, m_ExtendShopIcon.atlas.GetIndexByName("OrderShop2"), false);
                break;

            // Level 5 has no table entry, so it reuses level 3's scale and background position
            // with the OrderShop2 sprite and no option item.
            case 5:
                m_ExtendShopIcon.SetSprite( m_ExtendShopIcon.atlas, m_ExtendShopIcon.atlas.GetIndexByName("OrderShop2"), false);
                m_ExtendShopIcon.scale = m_ExtendShopIconScale[3];
                m_ShopBg.transform.localPosition = m_ShopBgPosition[3];
                break;
        }

        // Commit runs for every level, including ones the switch does not match.
        m_ExtendShopIcon.Commit();
    }
}
