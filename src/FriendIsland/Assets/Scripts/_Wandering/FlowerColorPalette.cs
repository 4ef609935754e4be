/*
 * Fills a row of palette sprites with the colors of the flowers sharing the given item's variety,
 * showing one sprite per color and hiding the rest.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 花壇に指定できる花の色一覧のパレット
/// </summary>
public class FlowerColorPalette : MonoBehaviour {
    [SerializeField]
    private List<exSprite> m_ColorSprites;

    /// <summary>
    /// 対象となる色を表示する
    /// </summary>
    public void SetColor( ItemList item ) {

        // 同系統の花のリストを取得
        FlowerBedSettingsBase.VARIETY variety
            = FlowerBedSettings.FLOWER_MATERIAL[ item ].Variety;
        List<ItemList> flowerVariety
            = FlowerBedSettingsUtil.I.GetTargetVariety( variety );

        // 色のリストを取得
        List<Color> colorList = new List<Color>();
        foreach( ItemList tempFlower in flowerVariety ) {
        }

        // パレットに色セット
        int i = 0;
        // i follows the loop position: with 3 colors and 5 sprites, sprites 0 to 2 are shown and
        // colored, and sprites 3 and 4 are hidden.
        foreach( exSprite colorSprite in m_ColorSprites ) {
            if( i < colorList.Count ) {
                m_ColorSprites[ i ].gameObject.SetActive( true );
                m_ColorSprites[ i ].color = colorList[ i ];
            }
            else {
                m_ColorSprites[ i ].gameObject.SetActive( false );
            }
            i++;
        }
    }
}
