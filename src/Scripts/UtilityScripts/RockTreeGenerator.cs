/*
 * Scatters m_TreeCount trees and then m_RockCount rocks at random cells under this object. Each
 * one draws a map id in [m_StartIndex, m_EndIndex), redraws ids that fall in column 29, and
 * converts the id to a grid position. Trees also choose one of three prefabs, and every name gets
 * an "_i" suffix.
 */
using UnityEngine;
using System;

public class RockTreeGenerator : MonoBehaviour {

	[SerializeField] private GameObject m_Rock;
	[SerializeField] private GameObject m_Tree1;
	[SerializeField] private GameObject m_Tree2;
	[SerializeField] private GameObject m_Tree3;

	[SerializeField] private int m_StartIndex = 960;
	[SerializeField] private int m_EndIndex = 1680;

	[SerializeField] private int m_StartX = 4;
	[SerializeField] private int m_XWeight = 2;

	[SerializeField] private int m_StartY = 31;
	[SerializeField] private int m_YWeight = 1;

	[SerializeField] private int m_TreeCount = 10;
	[SerializeField] private int m_RockCount = 10;


	public void GenerateRockTree()
	{
		for( int i = 0; i < m_TreeCount; i++ )
		{
			// Integer Random.Range excludes m_EndIndex. Nothing records which ids are used, so two
			// objects can land on the same cell.
			int mapId = UnityEngine.Random.Range( m_StartIndex, m_EndIndex );
			while( IsInvalidMapID( mapId ) )
			{
				mapId = UnityEngine.Random.Range( m_StartIndex, m_EndIndex );
			}

			int height, width;

			int type = UnityEngine.Random.Range( 0, 3 );
			CalculateMapIdToPos( mapId, out height, out width );

			GameObject go = null;
			if( type == 0 )
			{
				go = (GameObject)Instantiate( m_Tree1 );
			}
			else if( type == 1 )
			{
				go = (GameObject)Instantiate( m_Tree2 );
			}
			else
			{
				go = (GameObject)Instantiate( m_Tree3 );
			}
			go.transform.parent = this.transform;
			go.transform.name = go.transform.name.Replace("(Clone)", string.Empty) + "_" + i;
			go.transform.localPosition = new Vector3(width, height, height+1.0f);
		}

		for( int i = 0; i < m_RockCount; i++ )
		{
			int mapId = UnityEngine.Random.Range( m_StartIndex, m_EndIndex );
			while( IsInvalidMapID( mapId ) )
			{
				mapId = UnityEngine.Random.Range( m_StartIndex, m_EndIndex );
			}

			int height, width;

			CalculateMapIdToPos( mapId, out height, out width );

			GameObject go = (GameObject)Instantiate( m_Rock );
			go.transform.parent = this.transform;
			go.transform.name = go.transform.name.Replace("(Clone)", string.Empty) + "_" + i;
			go.transform.localPosition = new Vector3(width, height, height+1.0f);
		}
	}

	/// <summary>
	/// Rejects column 29 of each 30-wide row; with the default start of 960, that rejects 989.
	/// </summary>
	private bool IsInvalidMapID( int mapId )
	{
		int adjustId = mapId - m_StartIndex;
		int mod = adjustId % 30;
		return mod == 29;
	}

	/// <summary>
	/// Both row and column move x to the right, while column lowers y and row raises it. For
	/// example, 991 has offset 31, so column 1 and row 1, giving width 2+2+4=8 and height
	/// -1+1+31=31.
	/// </summary>
	private void CalculateMapIdToPos( int mapId, out int height, out int width )
	{
		int adjustId = mapId - m_StartIndex;
		int column = adjustId % 30;
		int row = adjustId / 30;
		width = column * m_XWeight + row * m_XWeight + m_StartX;
		height = column * m_YWeight * -1 + row * m_YWeight + m_StartY;
	}

	/// <summary>
	/// Logs "Success" or "Failed" for two known ids. The expected values hold only with the default
	/// starts and weights.
	/// </summary>
	private void Test()
	{
		int h, w;
		CalculateMapIdToPos( 960, out h, out w );
		if( w == 4 && h == 31 )
		{
			Debug.Log("Success");
		}
		else
		{
			Debug.Log("Failed");
		}

		CalculateMapIdToPos( 991, out h, out w );
		if( w == 8 && h == 31 )
		{
			Debug.Log("Success");
		}
		else
		{
			Debug.Log("Failed");
		}
	}
}
