/*
 * Tints the sprites under the active child's "Grid" transform: white when canput is true, red when
 * it is false. Both branches run the same search and differ only in the color they set.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssistArrow : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ColorChange( bool canput )
	{
		List<Transform> childList = new List<Transform>();
		List<Transform> searchList = new List<Transform>();
		Transform grid = null;

		// If several children are active, the last one found wins, because grid is overwritten on
		// each active match.
		if( true == canput )
		{
			foreach( Transform child in this.transform )
			{
				childList.Add(child);
			}

			for( int i = 0; i < childList.Count; i++ )
			{
				if( childList[i].gameObject.activeSelf )
				{
					grid = childList[i].FindChild("Grid");
				}
			}

			// With no active child, or no Grid under it, searchList stays empty and nothing is
			// recolored.
			if( null != grid )
			{
				searchList.Add( grid );
				foreach( Transform child in grid )
				{
					searchList.Add(child);
				}
			}

			// Only the grid itself and its direct children are checked, and any entry without an
			// exSprite is skipped.
			for( int i = 0; i < searchList.Count; i++ )
			{
				exSprite sprite = searchList[i].GetComponent<exSprite>();
				if( null != sprite )
				{
					sprite.color = Color.white;
				}
			}
		}
		else
		{
			foreach( Transform child in this.transform )
			{
				childList.Add(child);
			}

			for( int i = 0; i < childList.Count; i++ )
			{
				if( childList[i].gameObject.activeSelf )
				{
					grid = childList[i].FindChild("Grid");
				}
			}

			if( null != grid )
			{
				searchList.Add( grid );
				foreach( Transform child in grid )
				{
					searchList.Add(child);
				}
			}

			for( int i = 0; i < searchList.Count; i++ )
			{
				exSprite sprite = searchList[i].GetComponent<exSprite>();
				if( null != sprite )
				{
					sprite.color = Color.red;
				}
			}
		}
	}
}
