/*
 * Shows the popup background, lays out the first iconCount icons of m_Icons from one of three
 * fixed position tables, and hides the rest. The icon count picks a row count, and that count
 * minus one indexes both the position table and the background scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopUpPositionSetter : MonoBehaviour {

	public exSprite[] m_Icons;														//「アイコンの集合」
	public exSprite m_Bg;

	private Dictionary<int,Vector3[]> m_IconPositions = new Dictionary<int,Vector3[]>(){
		{0, new Vector3[] {new Vector3(-100,200,-1),
						   new Vector3(-225,100,-1)}},
		{1, new Vector3[] {new Vector3(-100,275,-1),
						   new Vector3(-230,200,-1),
						   new Vector3(-330,90,-1),
						   new Vector3(-240,330,-1),
						   new Vector3(-360,215,-1)}},
		{2, new Vector3[] {new Vector3(-75,360,-1),
					       new Vector3(-180,315,-1),
					       new Vector3(-280,240,-1),
						   new Vector3(-390,170,-1),
						   new Vector3(-460,85,-1),
						   new Vector3(-120,465,-1),
						   new Vector3(-245,405,-1),
						   new Vector3(-345,345,-1),
						   new Vector3(-445,270,-1),
						   new Vector3(-545,185,-1),
						   new Vector3(-215,510,-1)}}
	};

	private Dictionary<int,Vector2> m_BgScales = new Dictionary<int,Vector2>(){
		{0,new Vector2(1,1)},
		{1,new Vector2(1.5f,1.5f)},
		{2,new Vector2(2f,2f)}
	};

	private static int ITEM_COUNT_OVER_THREEE_LINE = 5;
	private static int ITEM_COUNT_OVER_TWO_LINE = 2;
	private static int ITEM_COUNT_OVER_ONE_LINE = 1;
	
	public void SetPopUpIcon(int iconCount){

		//　アイコンの数を列数に変換する
		int lineCount = GetLineCount(iconCount);

		m_Bg.gameObject.SetActive(true);
		// With 4 icons, lineCount is 2, so the scale is 1.5 and the icons use the five-entry
		// table.
		m_Bg.scale = m_BgScales[lineCount -1];

		int setCount = 0;

		foreach ( exSprite icon in m_Icons ) {
			if ( setCount < iconCount ) {
				icon.gameObject.SetActive(true);
				icon.gameObject.transform.localScale = Vector3.one;
				// The tables hold 2, 5 and 11 positions, so while m_Icons has more icons than
				// that, iconCount may not exceed the chosen table's size or this index goes out of
				// range.
				icon.gameObject.transform.localPosition = this.m_IconPositions[lineCount - 1][setCount];
			}
			else {
				icon.gameObject.SetActive(false);
			}

			setCount++;
		}
	}

	private int GetLineCount(int iconCount) {
		if (iconCount > ITEM_COUNT_OVER_THREEE_LINE ) {
			return 3;
		}

		if (iconCount > ITEM_COUNT_OVER_TWO_LINE ) {
			return 2;
		}

		return 1;
	}
}
